using System.Drawing;

namespace AcRenameBlockBySELVETIX.ToolMain
{
    /// <summary>
    /// A command of the tool, as it is announced on load and shown on the ribbon.
    /// </summary>
    internal class CommandInfo
    {
        public CommandInfo(string _Name, string _Description, bool _CreateRibbonButton, Bitmap _ImageData = null)
        {
            Name = _Name;
            Description = _Description;
            CreateRibbonButton = _CreateRibbonButton;
            ImageData = _ImageData;
        }

        public string Name { get; }
        public string Description { get; }
        public bool CreateRibbonButton { get; }
        public Bitmap ImageData { get; }

        /// <summary>
        /// What the ribbon button sends to the command line; the trailing space ends the command.
        /// </summary>
        public string Command
        {
            get { return Name + " "; }
        }

        /// <summary>
        /// The command's line on the command line when the tool is loaded.
        /// </summary>
        public string LoadMessage
        {
            get { return Name + " - " + Description; }
        }
    }
}
