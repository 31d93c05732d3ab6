using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace AcObjectExtensions
{
    public static class _XRef
    {
        /// <summary>
        /// Writes the objects out to a new drawing at _Path. With _AttachAsXRef that drawing is attached
        /// back as an external reference named after the file (without extension) and inserted at the
        /// origin of the current space; with _EraseOriginals the written objects are erased.
        /// </summary>
        public static void dtToXRef(this ObjectIdCollection _Ids, string _Path, bool _AttachAsXRef, bool _EraseOriginals)
        {
            if (_Ids.Count == 0)
            {
                return;
            }
            Database _Database = _Ids[0].Database;
            using (Database _Written = _Database.Wblock(_Ids, Point3d.Origin))
            {
                _Written.SaveAs(_Path, DwgVersion.Current);
            }
            using (Transaction _Transaction = _Database.TransactionManager.StartTransaction())
            {
                if (_AttachAsXRef)
                {
                    ObjectId _XRefId = _Database.AttachXref(_Path, Path.GetFileNameWithoutExtension(_Path));
                    BlockTableRecord _Space = (BlockTableRecord)_Transaction.GetObject(_Database.CurrentSpaceId, OpenMode.ForWrite);
                    BlockReference _Reference = new BlockReference(Point3d.Origin, _XRefId);
                    _Space.AppendEntity(_Reference);
                    _Transaction.AddNewlyCreatedDBObject(_Reference, true);
                }
                if (_EraseOriginals)
                {
                    foreach (ObjectId _Id in _Ids)
                    {
                        _Transaction.GetObject(_Id, OpenMode.ForWrite).Erase();
                    }
                }
                _Transaction.Commit();
            }
        }
    }
}
