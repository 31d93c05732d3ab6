using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace AcObjectExtensions
{
    public static class _EditorSelectionSet
    {
        /// <summary>
        /// The ids of a selection; empty when nothing was selected or the selection failed.
        /// </summary>
        public static ObjectIdCollection dtToObjectIdCollection(this PromptSelectionResult _Selection)
        {
            if (_Selection.Status != PromptStatus.OK || _Selection.Value == null)
            {
                return new ObjectIdCollection();
            }
            return new ObjectIdCollection(_Selection.Value.GetObjectIds());
        }
    }
}
