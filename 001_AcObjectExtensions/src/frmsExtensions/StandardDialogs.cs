using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace frmsExtensions
{
    /// <summary>
    /// The standard file dialogs, titled with the calling tool's name.
    /// </summary>
    public static class StandardDialogs
    {
        /// <summary>
        /// Save dialog for one kind of file, opened on the default path's folder with its file name
        /// suggested. Returns the chosen path, or null when the dialog is cancelled.
        /// </summary>
        public static string dtSaveFileDialog(Assembly _Assembly, StandardFileExtensions _Extension, string _DefaultPath)
        {
            using (SaveFileDialog _Dialog = new SaveFileDialog())
            {
                _Dialog.Title = _Assembly.GetName().Name;
                switch (_Extension)
                {
                    case StandardFileExtensions.AutoCADDrawing:
                        _Dialog.Filter = "AutoCAD drawing (*.dwg)|*.dwg";
                        _Dialog.DefaultExt = "dwg";
                        break;
                }
                _Dialog.InitialDirectory = Path.GetDirectoryName(_DefaultPath);
                _Dialog.FileName = Path.GetFileName(_DefaultPath);
                return _Dialog.ShowDialog() == DialogResult.OK ? _Dialog.FileName : null;
            }
        }
    }
}
