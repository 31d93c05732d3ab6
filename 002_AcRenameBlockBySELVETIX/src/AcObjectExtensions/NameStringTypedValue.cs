/*
 * Declares shared constants: the symbol table names as strings, and a short-backed enum that pairs
 * Lisp-style data kinds with numeric codes.
 */
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


namespace AcObjectExtensions
{
    /// <summary>
    /// Table names in upper case, such as LAYER and BLOCK, for lookups by name.
    /// </summary>
    public struct AcTableNames
    {
        public const string Layer = "LAYER";
        public const string Block = "BLOCK";
        public const string Style = "STYLE";
        public const string LTyp = "LTYPE";
        public const string Appid = "APPID";
        public const string DimStyle = "DIMSTYLE";
        public const string ViewPort = "VPORT";
        public const string View = "VIEW";
        public const string Ucs = "UCS";
    }

    /// <summary>
    /// The short underlying type lets values cast straight to and from short codes.
    /// </summary>
    public enum LispDataTypeXRecord : short
    {
        String = 1,
        T_atom = 5021,
        Nil = 5019,
        ListBegin = 5016,
        ListEnd = 5017,
        DottedPair = 5018,
        Int16 = 5003,
        Text = 1000,
        Double = 1040,
        Int32 = 1071,
        ObjetcId = 1005,
        Point2D = 1010,
        Point3D = 1011,
        LayerName = 1003
    }
}
