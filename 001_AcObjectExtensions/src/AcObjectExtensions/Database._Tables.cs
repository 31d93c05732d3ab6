using System;
using System.Collections.Generic;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace AcObjectExtensions
{
    /// <summary>
    /// Namen der Symboltabellen
    /// </summary>
    /// <remarks>
    /// Beispiel-Aufruf (VB .NET)
    /// <code>
    /// Dim _GraphicText As New AcObjectExtensions.AcTableNames
    /// Console.WriteLine(_GraphicText.Layer)
    /// </code>
    /// </remarks>
    public struct AcTableNames {
        /// <summary>AcDbLayerTable</summary>
        /// <remarks>aNameLayerTable = AcTableNames.Layer;</remarks>
        public const String Layer = "LAYER";
        /// <summary>AcDbBlockTable</summary>
        /// <remarks>aNameBlockTable = AcTableNames.Block;</remarks>
        public const String Block = "BLOCK";
        /// <summary>AcDbTextStyleTable</summary>
        /// <remarks>aNameTextStyleTable = AcTableNames.Style;</remarks>
        public const String Style = "STYLE";
        /// <summary>AcDbLinetypeTableRecord</summary>
        /// <remarks>aNameLineTypeTableRecordd = AcTableNames.LTyp;</remarks>
        public const String LTyp = "LTYPE";
        /// <summary>AcDbRegAppTable</summary>
        /// <remarks>aNameRegAppTable = AcTableNames.Appid;</remarks>
        public const String Appid = "APPID";
        /// <summary>AcDbDimStyleTable</summary>
        /// <remarks>aNameDimStyleTable = AcTableNames.DimStyle;</remarks>
        public const String DimStyle = "DIMSTYLE";
        /// <summary>AcDbViewportTable</summary>
        /// <remarks>aNameViewportTable = AcTableNames.ViewPort;</remarks>
        public const String ViewPort = "VPORT";
        /// <summary>AcDbViewTable</summary>
        /// <remarks>aNameViewTable = AcTableNames.View;</remarks>
        public const String View = "VIEW";
        /// <summary>AcDbUCSTable</summary>
        /// <remarks>aNameUcsTable = AcTableNames.Ucs;</remarks>
        public const String Ucs = "UCS";
    }

    /// <summary>
    /// Block table lookups. Block names are compared without regard to case, as AutoCAD does.
    /// With _WithAnonymous false, anonymous blocks (dynamic copies, names beginning with '*') and the
    /// layout blocks are left out.
    /// </summary>
    public static class _Tables
    {
        public static bool dtBlockExists(this Database _Database, Transaction _Transaction, String _Name, bool _WithAnonymous)
        {
            return _Database.dtGetBlockNames(_Transaction, _WithAnonymous).Exists(n => String.Equals(n, _Name, StringComparison.OrdinalIgnoreCase));
        }

        public static List<String> dtGetBlockNames(this Database _Database, Transaction _Transaction, bool _WithAnonymous)
        {
            List<String> _Names = new List<String>();
            BlockTable _BlockTable = (BlockTable)_Transaction.GetObject(_Database.BlockTableId, OpenMode.ForRead);
            foreach (ObjectId _Id in _BlockTable)
            {
                BlockTableRecord _Record = (BlockTableRecord)_Transaction.GetObject(_Id, OpenMode.ForRead);
                if (_WithAnonymous || !(_Record.IsAnonymous || _Record.IsLayout))
                {
                    _Names.Add(_Record.Name);
                }
            }
            return _Names;
        }

        /// <summary>
        /// ObjectId.Null when the drawing has no block of that name.
        /// </summary>
        public static ObjectId dtGetBlockTableRecordId(this Database _Database, Transaction _Transaction, String _Name)
        {
            BlockTable _BlockTable = (BlockTable)_Transaction.GetObject(_Database.BlockTableId, OpenMode.ForRead);
            return _BlockTable.Has(_Name) ? _BlockTable[_Name] : ObjectId.Null;
        }
    }
}
