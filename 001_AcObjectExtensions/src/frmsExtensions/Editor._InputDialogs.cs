/*
 * Small modal input dialogs. Each public method builds one input control and hands it to
 * ShowInputForm, which lays it out under a prompt label with OK and Cancel buttons and reports
 * whether OK ended the dialog. The caller reads the control's value only after OK and returns null
 * otherwise.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;

namespace frmsExtensions
{
    /// <summary>
    /// Small modal input dialogs opened from the editor; each returns null when cancelled.
    /// </summary>
    public static class _InputDialogs
    {
        /// <summary>
        /// Input box for one line of text of at most _MaxLength characters, filled with _Default.
        /// </summary>
        public static string dtGetStringEditBox(this Editor _Editor, string _Title, string _Prompt, string _Default, int _MaxLength)
        {
            // A null default gives an empty box.
            TextBox _Input = new TextBox { MaxLength = _MaxLength, Text = _Default ?? "" };
            return ShowInputForm(_Title, _Prompt, _Input) ? _Input.Text : null;
        }

        /// <summary>
        /// Drop-down list of _Items with _Selected chosen; returns the chosen item.
        /// </summary>
        public static object dtCombolist(this Editor _Editor, string _Title, string _Prompt, List<object> _Items, object _Selected)
        {
            ComboBox _Input = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            // DropDownList lets the user pick only one of these items, in list order, and not type
            // text.
            _Input.Items.AddRange(_Items.ToArray());
            // If _Selected is not in the list, nothing is selected, and OK then also returns null.
            _Input.SelectedItem = _Selected;
            return ShowInputForm(_Title, _Prompt, _Input) ? _Input.SelectedItem : null;
        }

        /// <summary>
        /// True only when the dialog was closed with OK.
        /// </summary>
        private static bool ShowInputForm(string _Title, string _Prompt, Control _Input)
        {
            using (Form _Form = new Form())
            {
                _Form.Text = _Title;
                _Form.FormBorderStyle = FormBorderStyle.FixedDialog;
                _Form.MinimizeBox = false;
                _Form.MaximizeBox = false;
                _Form.StartPosition = FormStartPosition.CenterScreen;
                // 360 by 105 fits the label at y 10, the 340-wide input at y 35 and the buttons at
                // y 70, with 10-pixel margins.
                _Form.ClientSize = new Size(360, 105);
                Label _Label = new Label { Text = _Prompt, Location = new Point(10, 10), Size = new Size(340, 20) };
                _Input.Location = new Point(10, 35);
                _Input.Width = 340;
                Button _Ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(190, 70) };
                Button _Cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(275, 70) };
                _Form.Controls.AddRange(new Control[] { _Label, _Input, _Ok, _Cancel });
                // Enter and Escape act as OK and Cancel; the buttons' DialogResult values close
                // the modal form.
                _Form.AcceptButton = _Ok;
                _Form.CancelButton = _Cancel;
                // Closing the window from its title bar gives Cancel, so it counts as cancelled.
                return _Form.ShowDialog() == DialogResult.OK;
            }
        }
    }
}
