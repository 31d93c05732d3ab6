/*
 * Builds AutoCAD ribbon buttons on demand. dtAddRibbonButton finds or creates the tab and panel by
 * name, then adds a button that stores its command string in CommandParameter. When the button is
 * clicked, the ribbon calls _RibbonCommandHandler, which reads that string back and sends it to
 * the active drawing. ToImageSource turns a GDI+ Bitmap into the WPF image that the ribbon shows.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Autodesk.Windows;

namespace AcObjectExtensions
{
    public static class _Ribbon
    {
        /// <summary>
        /// Adds a button that runs _Command to the panel of the ribbon tab, making the tab and the panel
        /// when they are not there yet. Throws while the ribbon is not loaded.
        /// </summary>
        public static void dtAddRibbonButton(Assembly _Assembly, string _TabName, string _PanelName, string _Name, string _Command, string _Description, Bitmap _Image)
        {
            RibbonControl _RibbonControl = ComponentManager.Ribbon;
            // New tabs get their title as Id, so a later call with the same tab name finds the tab
            // that an earlier call made.
            RibbonTab _Tab = _RibbonControl.FindTab(_TabName);
            if (_Tab == null)
            {
                _Tab = new RibbonTab { Title = _TabName, Id = _TabName };
                _RibbonControl.Tabs.Add(_Tab);
            }
            // Panels are matched by their source's title, so repeated calls with one panel name
            // fill a single panel.
            RibbonPanel _Panel = _Tab.Panels.FirstOrDefault(p => p.Source.Title == _PanelName);
            if (_Panel == null)
            {
                _Panel = new RibbonPanel { Source = new RibbonPanelSource { Title = _PanelName } };
                _Tab.Panels.Add(_Panel);
            }
            // The Id joins the assembly name and the button name, e.g. "Tool" and "Rename" give
            // "Tool.Rename"; CommandParameter is what Execute sends on click.
            RibbonButton _Button = new RibbonButton
            {
                Id = _Assembly.GetName().Name + "." + _Name,
                Text = _Name,
                Description = _Description,
                ShowText = true,
                CommandParameter = _Command,
                CommandHandler = new _RibbonCommandHandler()
            };
            // Without an image the button keeps its default size and shows only its text.
            if (_Image != null)
            {
                _Button.LargeImage = ToImageSource(_Image);
                _Button.ShowImage = true;
                _Button.Size = RibbonItemSize.Large;
            }
            _Panel.Source.Items.Add(_Button);
        }

        private static BitmapImage ToImageSource(Bitmap _Image)
        {
            using (MemoryStream _Stream = new MemoryStream())
            {
                _Image.Save(_Stream, ImageFormat.Png);
                // Rewinding is needed because Save leaves the position at the end, where
                // BitmapImage would find nothing to read.
                _Stream.Position = 0;
                BitmapImage _Source = new BitmapImage();
                _Source.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the image still works after
                // the using block disposes the stream.
                _Source.CacheOption = BitmapCacheOption.OnLoad;
                _Source.StreamSource = _Stream;
                _Source.EndInit();
                return _Source;
            }
        }

        /// <summary>
        /// Sends the clicked button's command to the active drawing's command line.
        /// </summary>
        private class _RibbonCommandHandler : ICommand
        {
            /// <summary>
            /// CanExecute is constantly true, so the event is never raised and empty accessors are
            /// enough.
            /// </summary>
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // The ribbon passes the clicked button as the parameter; any other parameter does
                // nothing.
                RibbonButton _Button = parameter as RibbonButton;
                if (_Button != null)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute((string)_Button.CommandParameter, true, false, true);
                }
            }
        }
    }
}
