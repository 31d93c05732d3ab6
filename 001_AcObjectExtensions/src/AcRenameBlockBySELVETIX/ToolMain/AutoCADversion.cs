/*
 * Holds the AutoCAD version as a single constant string.
 */
using System;

namespace AcRenameBlockBySELVETIX.ToolMain
{
    public static class AutoCADversion
    {
        public const string Version = "R20.000";
    }
}
