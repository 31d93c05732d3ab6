/*
 * Loads the tool into AutoCAD. Initialize runs when AutoCAD loads the extension through
 * IExtensionApplication: it writes demand-loading registry entries, starts the license check,
 * lists the commands, prints a banner, adds the assembly folder to TRUSTEDPATHS if missing and
 * adds five right-click menu items. Ribbon buttons are built later in an Idle handler, which
 * unsubscribes itself after a successful run. Every menu handler applies the same gate on shared
 * volatile flags: an alert while _LizenzInProgress is set, the tool when _IsLizensiert is set,
 * otherwise a license error. Terminate hands the license back on shutdown.
 */
using System;
using System.Collections.Generic;
using AcRenameBlockBySELVETIX.RenlaDexServiceClient;
using AcRenameBlockBySELVETIX.AssemblyInfo;
using AcRenameBlockBySELVETIX.ToolMain;
using AcRenameBlockBySELVETIX.Properties;
using AcRenameBlockBySELVETIX.Resources;
using AcObjectExtensions.MenuExtensions;
using Autodesk.AutoCAD.Windows;
using AcObjectExtensions;

namespace AcRenameBlockBySELVETIX.ToolMain
{
    public class mInitialize : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        protected static string ApplicationName = "";
        protected static string ApplicationLocation = "";
        protected static string ApplicationFilenBaseName = "";
        /// <summary>
        /// These three lists are passed to CreateDemandLoadingEntries as they stand; Initialize
        /// adds nothing to them.
        /// </summary>
        protected static List<string> CommandsGlobal = new List<string>();
        protected static List<string> CommandsLocal = new List<string>();
        protected static List<string> CommandGroups = new List<string>();
        /// <summary>
        /// Banner lines printed at load; because the list is static, lines from an earlier
        /// Initialize in the same process stay in it.
        /// </summary>
        private static List<string> _CommandsDisplayed = new List<string>();
        protected const string _Company = "Example Software Ltd.";
        /// <summary>
        /// Ausgabe bei Netload
        /// </summary>
        protected const string _ApplicationNameDisplayed = "Example-SELVETIX-Extensions - New context menu for Rename Blocks";
        public const string _ToolName = "Example-SELVETIX-Extensions"; 
        public const bool IsFreeware = true;
        public const string _ToolVersion = "0.0";
        public const bool _ShowTestLizenzDialogs = true;
        /// <summary>
        /// License id handed back in Terminate. Volatile makes a write on one thread visible to
        /// reads on another.
        /// </summary>
        protected static volatile int _ToolLizenzId = 1;
        public static volatile string _AutoCADVersion = "";
        /// <summary>
        /// Set to true before the license worker is shown; while it is true, every menu handler
        /// shows only an alert.
        /// </summary>
        public static volatile bool _LizenzInProgress = false;
        /// <summary>
        /// Every menu handler reads this to choose between running the tool and showing the license
        /// error.
        /// </summary>
        public static volatile bool _IsLizensiert = false;
        protected static Autodesk.AutoCAD.DatabaseServices.Database _db = null;
        protected static Autodesk.AutoCAD.ApplicationServices.Document _doc = null;
        protected static Autodesk.AutoCAD.EditorInput.Editor _ed = null;
        /// <summary>
        /// Tab and panel that receive the ribbon buttons on the first idle.
        /// </summary>
        private const string _RibbonTabName = "CALVEREX-Tools";
        private const string _RibbonPanelName = "ProgrammKategorie";
        /// <summary>
        /// Filled in Initialize; Application_Idle reads it to build the ribbon buttons.
        /// </summary>
        private List<CommandInfo> _commands = new List<CommandInfo>();
        /// <summary>
        /// Kept so the same delegate can be removed from Application.Idle once the buttons exist.
        /// </summary>
        private System.EventHandler _Application_Idle;

        //Initialisierung
        public void Initialize()
        {
            // Fallback value passed to the license release in Terminate when nothing has set a
            // version.
            if (_AutoCADVersion == "")
            {
                _AutoCADVersion = "R20.000";
            }
            // Runs before any resource text from commands or Res is read below.
            LanguageHandling.SetCurrentLanguageRessources();
            // Title, folder and file base name come from the loaded assembly's info; the folder
            // serves both the registry DLL path and the trusted-path check.
            AssemblyInfo.AssemblyInfo _App = new AssemblyInfo.AssemblyInfo();
            ApplicationName = _App.Title;
            ApplicationLocation = _App.Folder;
            ApplicationFilenBaseName = _App.FileBaseName;
            #region RegistryEinträge

            // The DLL path is plain concatenation, so it relies on Folder already ending in a
            // separator; the trusted-path step below adds one itself.
            RegistryUpdate.CreateDemandLoadingEntries(
                ApplicationName,
                ApplicationLocation + ApplicationFilenBaseName + ".dll",
                CommandsGlobal,
                CommandsLocal,
                CommandGroups,
                2,
                true
                );

            #endregion

            #region Lizenzierung

            // The flag is raised before Show, so menu clicks during the license check get the
            // in-progress alert, not a license error.
            AcRenameBlockBySELVETIX.RenlaDexServiceClient.LicenseWorker w = new AcRenameBlockBySELVETIX.RenlaDexServiceClient.LicenseWorker(new Autodesk.AutoCAD.AcInfoCenterConn.InfoCenterManager());
            _LizenzInProgress = true;
            w.Show();

            #endregion

            #region Commands laden

            // The list is recreated and filled with five commands. The first two get true and an
            // icon; the other three get false and no icon. Application_Idle adds buttons only for
            // entries whose CreateRibbonButton is set.
            _commands = new List<CommandInfo>();
            _commands.Add(new CommandInfo(commands.cmdAcRenameBlockBySELVETIX, commands.cmdAcRenameBlockBySELVETIX_Description, true, Properties.Resources.cmdIcon));
            _commands.Add(new CommandInfo(commands.cmdAcRenameBlockBySELVETIXBatch, commands.cmdAcRenameBlockBySELVETIXBatch_Description, true, Properties.Resources.cmdIcon));
            _commands.Add(new CommandInfo(commands.cmdAcRenameBlockBySELVETIXStandardConfig, commands.cmdAcRenameBlockBySELVETIXStandardConfig_Description, false));           
            _commands.Add(new CommandInfo("LizenzInfo-AcRenameBlockBySELVETIX", "Lizenzinformationen anzeigen", false));
            _commands.Add(new CommandInfo(commands.cmdAcRenameBlockBySELVETIXUnregister, commands.cmdAcRenameBlockBySELVETIXUnregister_Description, false));
            // Each command's LoadMessage becomes one banner line, and a separator follows them.
            foreach (CommandInfo i in _commands)
            {
                _CommandsDisplayed.Add(i.LoadMessage);
            }
            _CommandsDisplayed.Add("-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+");

            #endregion

            #region AutoCADMessages

            Autodesk.AutoCAD.DatabaseServices.Database _Database = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
            // Precondition: a drawing is open, since the editor is taken from MdiActiveDocument.
            Autodesk.AutoCAD.ApplicationServices.Document _ActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor _ActEditor = _ActiveDocument.Editor;
            _ActEditor.WriteMessage("\n-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+");
            _ActEditor.WriteMessage("\n" + _ApplicationNameDisplayed);
            foreach (string _Line in _CommandsDisplayed)
            {
                _ActEditor.WriteMessage("\n" + _Line);
            }

            #endregion

            #region TrustedPaths

            // Adds the assembly folder to TRUSTEDPATHS unless it is already listed. Both sides are
            // uppercased and given a trailing backslash, so the match ignores case and a trailing
            // separator; entries are not trimmed. Example: value "C:\A;D:\B\" and folder
            // "C:\Tools" are checked against "C:\A\" and "D:\B\", nothing matches, and
            // "C:\A;D:\B\;C:\Tools\" is written. An empty value splits into one empty entry,
            // giving ";C:\Tools\".
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS") != null)
            {
                string _AppPath = ApplicationLocation;
                _AppPath += _AppPath.EndsWith("\\") ? "" : "\\";
                string _TrustedPaths = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS").ToString().ToUpper();
                string[] _Paths = _TrustedPaths.Split(new char[] { ';' });
                bool _IsTrusted = false;
                foreach (string _Path in _Paths)
                {
                    string _CheckPath = _Path.EndsWith("\\") ? _Path : _Path + "\\";
                    if (_CheckPath == _AppPath.ToUpper())
                    {
                        _IsTrusted = true;
                        break;
                    }
                }
                if (!_IsTrusted)
                {
                    _TrustedPaths += _TrustedPaths.EndsWith(";") ? "" : ";";
                    _TrustedPaths += _AppPath;
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TRUSTEDPATHS", _TrustedPaths);
                }
            }

            #endregion

            #region Kontextmenüs

            // Three items go on the menu for block references and two on the menu for any entity.
            // ContextMenuInsert receives each item together with the runtime class it applies to.
            Autodesk.AutoCAD.Windows.MenuItem _miRenameContextMenu = new Autodesk.AutoCAD.Windows.MenuItem(Res.BlockRename);
            _miRenameContextMenu.Click += new EventHandler(_miRename_Click);
            MenuExtensions.ContextMenuInsert(_miRenameContextMenu, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference)));
            Autodesk.AutoCAD.Windows.MenuItem _miReplaceContextMenu = new Autodesk.AutoCAD.Windows.MenuItem(Res.Blockreplace);
            _miReplaceContextMenu.Click += new EventHandler(_miReplace_Click);
            MenuExtensions.ContextMenuInsert(_miReplaceContextMenu, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference)));
            Autodesk.AutoCAD.Windows.MenuItem _miCloneContextMenu = new Autodesk.AutoCAD.Windows.MenuItem(Res.BlockClone);
            _miCloneContextMenu.Click += new EventHandler(_miClone_Click);
            MenuExtensions.ContextMenuInsert(_miCloneContextMenu, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference)));
            //_miToXRefContext
            Autodesk.AutoCAD.Windows.MenuItem _miToXRefContext = new Autodesk.AutoCAD.Windows.MenuItem(Res.ToXRef);
            // Both entity items call RunToolToXRef: this one passes true, the WBlock item passes
            // false.
            _miToXRefContext.Click += new EventHandler(_miToXref_Click);
            MenuExtensions.ContextMenuInsert(_miToXRefContext, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Entity)));
            //_miToWBlockContext
            Autodesk.AutoCAD.Windows.MenuItem _miToWBlockContext = new Autodesk.AutoCAD.Windows.MenuItem(Res.BlockWBlock);
            _miToWBlockContext.Click += new EventHandler(_miToWBlock_Click);
            MenuExtensions.ContextMenuInsert(_miToWBlockContext, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Entity)));

            #endregion

            // The ribbon is made on the first idle, once AutoCAD has loaded it.
            _Application_Idle = Application_Idle;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += _Application_Idle;

            }

            #region _misToWBlock_Context
            ///<summary>
            ///Eventhandler des SubMenuitem zum Context-Menü
            ///</summary>
        private void _miToWBlock_Click(object sender, EventArgs e)
        {
            // This gate is shared by all five handlers. The in-progress check comes first, so a
            // license check that is still running never ends in a license error message.
            if (_LizenzInProgress)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(_ToolName+"\n"+Res.LicenseInProgress);
                return;
            }
            if (_IsLizensiert)
            {
                Tool.RunToolToXRef(false);
            }
            else
            {
                AcRenameBlockBySELVETIX.RenlaDexServiceClient.License.showLicenseError(_ToolName);
            }
        }
            #endregion 

            #region _misToXRefContext
            ///<summary>
            ///Eventhandler des SubMenuitem zum Context-Menü
            ///</summary>
        private void _miToXref_Click(object sender, EventArgs e)
        {
            // Same gate; passes true where the WBlock handler passes false.
            if (_LizenzInProgress)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(_ToolName + "\n" + Res.LicenseInProgress);
                return;
            }
            if (_IsLizensiert)
            {
                Tool.RunToolToXRef(true);
            }
            else
            {
                AcRenameBlockBySELVETIX.RenlaDexServiceClient.License.showLicenseError(_ToolName);
            }
        }
        #endregion

            #region _miCloneContext
        ///<summary>
        ///Eventhandler des SubMenuitem zum Context-Menü
        ///</summary>
        private void _miClone_Click(object sender, EventArgs e)
        {
            // Same gate, running the clone tool.
            if (_LizenzInProgress)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(_ToolName + "\n" + Res.LicenseInProgress);
                return;
            }
            if (_IsLizensiert)
            {
                Tool.RunToolClone();
            }
            else
            {
                AcRenameBlockBySELVETIX.RenlaDexServiceClient.License.showLicenseError(_ToolName);
            }
        }

        #endregion

            #region _miReplaceContext
        ///<summary>
        ///Eventhandler des SubMenuitem zum Context-Menü
        ///</summary>
        private void _miReplace_Click(object sender, EventArgs e)
        {
            // Same gate, running the replace tool.
            if (_LizenzInProgress)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(_ToolName + "\n" + Res.LicenseInProgress);
                return;
            }
            if (_IsLizensiert)
            {
                Tool.RunToolReplace();
            }
            else
            {
                AcRenameBlockBySELVETIX.RenlaDexServiceClient.License.showLicenseError(_ToolName);
            }
        }
        #endregion

            #region _miRenameContext
        ///<summary>
        ///Eventhandler des SubMenuitem zum Context-Menü
        ///</summary>
        private void _miRename_Click(object sender, EventArgs e)
        {
            // Same gate, running the rename tool.
            if (_LizenzInProgress)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(_ToolName + "\n" + Res.LicenseInProgress);
                return;
            }
            if (_IsLizensiert)
            {
                Tool.RunToolRename();
            }
            else
            {
                AcRenameBlockBySELVETIX.RenlaDexServiceClient.License.showLicenseError(_ToolName);
            }
        }
        #endregion

        #region _Application_Idle
        ///<summary>
        ///Eventhandler für die Idle-Methode hier wird das RibbonMenu erzeugt 
        ///</summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            // Same open-drawing precondition as in Initialize; the separator lines frame the list
            // of created buttons.
            Autodesk.AutoCAD.ApplicationServices.Document _ActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor _ActEditor = _ActiveDocument.Editor;
            _ActEditor.WriteMessage("\n-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+");

            // The executing assembly goes to dtAddRibbonButton together with tab, panel, name,
            // command, description and image.
            System.Reflection.Assembly _executing = System.Reflection.Assembly.GetExecutingAssembly();

            // If any step throws, the empty catch swallows it and the unsubscribe is skipped. The
            // next idle event then runs the whole handler again, including buttons already added
            // and the banner lines.
            try
            {
                #region RibbonButtons
                foreach (CommandInfo i in _commands)
                {
                    if (i.CreateRibbonButton)
                    {
                        AcObjectExtensions._Ribbon.dtAddRibbonButton(_executing, _RibbonTabName, _RibbonPanelName, i.Name, i.Command, i.Description, i.ImageData);
                        _ActEditor.WriteMessage("\nRibbon-Button erzeugt für: " + i.Name);
                    }
                }
                #endregion

                _ActEditor.WriteMessage("\n-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+");
                // Removing the stored delegate stops further idle calls, so the buttons are built
                // once on success.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= _Application_Idle;
            }
            catch
            { }
        }
        #endregion

        #region Terminate
        ///<summary>
        ///Terminate-Methode liefert Lizenzplatz zurück 
        /// </summary>
        public void Terminate()
        {
            // Hands back the license with the id field, the tool name and the version from
            // Initialize or its fallback.
            AcRenameBlockBySELVETIX.RenlaDexServiceClient.License.terminateLicenseUsage(_ToolLizenzId, _ToolName, _AutoCADVersion);
        }
        #endregion
    }
}
