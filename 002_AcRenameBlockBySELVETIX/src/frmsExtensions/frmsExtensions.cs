/*
 * Declares two int-backed enums: a color mode choice and a display style.
 */
using frmsExtensions;

namespace frmsExtensions
{
    public enum SelectedColorMode : int
    {
        ACI = 1,
        TrueColor = 2,
        Nothing = 0
    }

    public enum ShowStyle : int
    {
        Normal = 0,
        ListOnly = 1
    }
}
