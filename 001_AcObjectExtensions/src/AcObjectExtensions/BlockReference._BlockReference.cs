using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace AcObjectExtensions
{
    public static class _BlockReference
    {
        /// <summary>
        /// The name of the reference's definition; a dynamic reference gives its dynamic definition's
        /// name, not that of the anonymous copy it shows.
        /// </summary>
        public static string dtGetName(this BlockReference _Reference, Transaction _Transaction)
        {
            ObjectId _Definition = _Reference.IsDynamicBlock ? _Reference.DynamicBlockTableRecord : _Reference.BlockTableRecord;
            return ((BlockTableRecord)_Transaction.GetObject(_Definition, OpenMode.ForRead)).Name;
        }

        /// <summary>
        /// Brings the attribute references in line with the definition's attribute definitions: one
        /// reference per definition tag, missing ones added with the definition's text, those without a
        /// definition erased. With _KeepValues the texts already entered stay, else they are reset to the
        /// definition's. The reference must be open for write.
        /// </summary>
        public static void dtAttsync(this BlockReference _Reference, Transaction _Transaction, bool _KeepValues)
        {
            Dictionary<string, AttributeReference> _Existing = new Dictionary<string, AttributeReference>();
            foreach (ObjectId _Id in _Reference.AttributeCollection)
            {
                AttributeReference _Attribute = (AttributeReference)_Transaction.GetObject(_Id, OpenMode.ForWrite);
                _Existing[_Attribute.Tag.ToUpper()] = _Attribute;
            }
            BlockTableRecord _Definition = (BlockTableRecord)_Transaction.GetObject(_Reference.BlockTableRecord, OpenMode.ForRead);
            foreach (ObjectId _Id in _Definition)
            {
                AttributeDefinition _AttDef = _Transaction.GetObject(_Id, OpenMode.ForRead) as AttributeDefinition;
                if (_AttDef == null)
                {
                    continue;
                }
                AttributeReference _Attribute;
                if (_Existing.TryGetValue(_AttDef.Tag.ToUpper(), out _Attribute))
                {
                    _Existing.Remove(_AttDef.Tag.ToUpper());
                    if (!_KeepValues)
                    {
                        _Attribute.TextString = _AttDef.TextString;
                    }
                }
                else
                {
                    _Attribute = new AttributeReference { Tag = _AttDef.Tag, TextString = _AttDef.TextString };
                    _Reference.AttributeCollection.AppendAttribute(_Attribute);
                    _Transaction.AddNewlyCreatedDBObject(_Attribute, true);
                }
            }
            foreach (AttributeReference _Orphan in _Existing.Values)
            {
                _Orphan.Erase();
            }
        }
    }
}
