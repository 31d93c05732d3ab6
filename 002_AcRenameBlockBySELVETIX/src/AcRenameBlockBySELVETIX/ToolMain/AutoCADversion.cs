/*
 * Holds one public version string constant, "R20.000", as AutoCADversion.Version.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime.SystemObjects;

namespace AcRenameBlockBySELVETIX.ToolMain
{
    public static class AutoCADversion
    {
        public const string Version = "R20.000";
    }
}
