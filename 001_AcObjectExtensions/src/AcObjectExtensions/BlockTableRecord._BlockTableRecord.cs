using Autodesk.AutoCAD.DatabaseServices;

namespace AcObjectExtensions
{
    public static class _BlockTableRecord
    {
        /// <summary>
        /// Adds a copy of the definition, with copies of all its objects, under the new name and
        /// returns the copy's id. References stay with the original.
        /// </summary>
        public static ObjectId dtCloneBlockTableRecord(this BlockTableRecord _Record, Transaction _Transaction, string _NewName)
        {
            BlockTable _BlockTable = (BlockTable)_Transaction.GetObject(_Record.Database.BlockTableId, OpenMode.ForWrite);
            BlockTableRecord _Copy = new BlockTableRecord { Name = _NewName };
            ObjectId _CopyId = _BlockTable.Add(_Copy);
            _Transaction.AddNewlyCreatedDBObject(_Copy, true);
            foreach (ObjectId _Id in _Record)
            {
                Entity _Entity = (Entity)((Entity)_Transaction.GetObject(_Id, OpenMode.ForRead)).Clone();
                _Copy.AppendEntity(_Entity);
                _Transaction.AddNewlyCreatedDBObject(_Entity, true);
            }
            return _CopyId;
        }
    }
}
