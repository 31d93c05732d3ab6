using System;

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
        public const String LTyp = "LTYP";
        /// <summary>AcDbRegAppTable</summary>
        /// <remarks>aNameRegAppTable = AcTableNames.Appid;</remarks>
        public const String Appid = "APPID";
        /// <summary>AcDbDimStyleTable</summary>
        /// <remarks>aNameDimStyleTable = AcTableNames.DimStyle;</remarks>
        public const String DimStyle = "DIMSTYLE";
        /// <summary>AcDbViewportTable</summary>
        /// <remarks>aNameViewportTable = AcTableNames.ViewPort;</remarks>
        public const String ViewPort = "VIEWPORT";
        /// <summary>AcDbViewTable</summary>
        /// <remarks>aNameViewTable = AcTableNames.View;</remarks>
        public const String View = "VIEW";
        /// <summary>AcDbUCSTable</summary>
        /// <remarks>aNameUcsTable = AcTableNames.Ucs;</remarks>
        public const String Ucs = "UCS";
    }
}
