using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace AcObjectExtensions.MenuExtensions
{
    public static class MenuExtensions
    {
        /// <summary>
        /// Adds the entry to the right-click menu that AutoCAD shows when objects of the class (or of a
        /// class derived from it) are selected.
        /// </summary>
        public static void ContextMenuInsert(MenuItem _Item, RXClass _Class)
        {
            ContextMenuExtension _Extension = new ContextMenuExtension();
            _Extension.MenuItems.Add(_Item);
            Application.AddObjectContextMenuExtension(_Class, _Extension);
        }
    }
}
