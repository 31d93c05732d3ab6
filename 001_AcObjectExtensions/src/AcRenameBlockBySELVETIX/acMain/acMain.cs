using Autodesk.AutoCAD.ApplicationServices.Core;

namespace acMain
{
    /// <summary>
    /// Base of the tool bodies: they work on the drawing that _myInit takes from the active document.
    /// </summary>
    public abstract class acMain : AcRenameBlockBySELVETIX.ToolMain.mInitialize
    {
        protected static void _myInit()
        {
            _doc = Application.DocumentManager.MdiActiveDocument;
            _ed = _doc.Editor;
            _db = _doc.Database;
        }
    }
}
