using System.Windows.Forms;

namespace frmsExtensions
{
    /// <summary>
    /// The explicit values let a stored or compared number map back to the same mode; Nothing is
    /// zero so a default value means no color.
    /// </summary>
    public enum SelectedColorMode { ACI = 1, TrueColor = 2, Nothing = 0 };
    public enum ShowStyle { Normal = 0, ListOnly = 1 };
    /// <summary>
    /// The kinds of file that the standard file dialogs offer.
    /// </summary>
    public enum StandardFileExtensions { AutoCADDrawing };
}
