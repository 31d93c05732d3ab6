/*
 * Drives the AcRenameBlockBySELVETIX plug-in: loading through mInitialize, the language switch,
 * the licence check, and the Rename, Replace, Clone, ToXRef and WBlock tools run through Tool on a
 * freshly opened fixture drawing. Load starts the licence service and initialises the plug-in
 * once, keeping the command-line output of that first load in a static field for later tests. Tool
 * tests queue dialog answers with Dialogs, then compare Drawing.Text before and after or search it
 * for the record lines of the changed objects. The licence tests set the static flags of
 * mInitialize directly to force each licence state.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AcRenameBlockBySELVETIX;
using AcRenameBlockBySELVETIX.Lizenz;
using AcRenameBlockBySELVETIX.Resources;
using AcRenameBlockBySELVETIX.ToolMain;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using Xunit;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Menus = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests
{
    public class PluginTests
    {
        /// <summary>
        /// This is the address at which the licence service is started and to which the plug-in
        /// settings point; tests that change the setting put this value back.
        /// </summary>
        private const string TestLicenseService = "http://localhost:8734/CyveLio/";
        /// <summary>
        /// The field stays null until the first Load and serves as the guard that keeps Load from
        /// running twice.
        /// </summary>
        private static string _LoadOutput;

        /// <summary>
        /// Loads the plug-in once, as NETLOAD does, against the licence server stand-in at a test address;
        /// the command line of that load is kept.
        /// </summary>
        private static void Load()
        {
            // A later call returns at once, so the service is started only once at this address
            // and the output of the first load is kept.
            if (_LoadOutput != null) return;
            LicenseServer.Program.Start(TestLicenseService);
            AcRenameBlockBySELVETIX.Properties.Settings.Default.LicenseServiceAddress = TestLicenseService;
            // TRUSTEDPATHS is seeded with an unrelated entry so the test can check that
            // initialisation appends the plug-in folder instead of overwriting the setting.
            AcadApp.SetSystemVariable("TRUSTEDPATHS", @"C:\OTHER");
            Drawing.Open();
            _LoadOutput = Drawing.Output(() => new mInitialize().Initialize());
        }

        private static void Click(string entry)
        {
            // Clicks the first context menu entry whose text matches exactly; First throws if no
            // such entry exists.
            Menus.GetObjectContextMenuItems().First(i => i.Text == entry).PerformClick();
        }

        [Fact]
        public void LoadRegistersTrustsAnnouncesAndAddsTheFiveEntries()
        {
            Load();
            // The folder is given a trailing separator so that the file name can be appended
            // directly.
            string folder = Path.GetDirectoryName(typeof(mInitialize).Assembly.Location) + Path.DirectorySeparatorChar;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.UserRegistryProductRootKey + @"\Applications\AcRenameBlockBySELVETIX"))
            {
                Assert.Equal(folder + "AcRenameBlockBySELVETIX.dll", key.GetValue("LOADER"));
                Assert.Equal(new object[] { 2, 1 }, new[] { key.GetValue("LOADCTRLS"), key.GetValue("MANAGED") });
            }
            // The expected value ends in a doubled separator, because the folder already ends in
            // one and a further backslash follows.
            Assert.Equal(@"C:\OTHER;" + folder + @"\", AcadApp.GetSystemVariable("TRUSTEDPATHS"));
            Assert.Contains("Example-SELVETIX-Extensions - New context menu for Rename Blocks\nAcRenameBlockBySELVETIX - ", _LoadOutput);
            Assert.Contains("AcRenameBlockBySELVETIXUnregister - ", _LoadOutput);
            // Part of the announcement is written on the Idle event rather than during Initialize,
            // so the test raises Idle to capture it.
            Assert.Contains("\n-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+-+", Drawing.Output(AcadApp.RaiseIdle));

            Drawing.Open();
            Drawing.Select(0x20, 0x26);
            Assert.Equal(new[] { Res.BlockRename, Res.Blockreplace, Res.BlockClone, Res.ToXRef, Res.BlockWBlock }, Menus.GetObjectContextMenuItems().Select(i => i.Text).Take(5));
            Drawing.Select(0x20, 0x27);
            Assert.Equal(new[] { Res.ToXRef, Res.BlockWBlock }, Menus.GetObjectContextMenuItems().Select(i => i.Text).Take(2));

            // A second Initialize must not append the folder to TRUSTEDPATHS again.
            Drawing.Output(() => new mInitialize().Initialize());
            Assert.Equal(@"C:\OTHER;" + folder + @"\", AcadApp.GetSystemVariable("TRUSTEDPATHS"));
        }

        [Fact]
        public void GermanProductLanguageSwitchesBothResourceSets()
        {
            // The UI culture is thread state, so it is saved here and restored in finally.
            CultureInfo ui = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                LanguageHandling.SetCurrentLanguageRessources();
                Assert.Equal(new[] { "Block umbenennen", "Nicht lizenziert" }, new[] { Res.BlockRename, CommonRes.NotLicensed });
                // A culture other than German falls back to the English texts in both resource
                // sets.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
                LanguageHandling.SetCurrentLanguageRessources();
                Assert.Equal(new[] { "Rename block", "Not licensed" }, new[] { Res.BlockRename, CommonRes.NotLicensed });
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = ui;
            }
        }

        [Fact]
        public void EntriesWaitForTheLicenceCheckThenRefuseWhatTheServerRefusesAndTheSeatIsGivenBack()
        {
            Load();
            // Waits at most 300 × 100 ms, that is 30 seconds, for the check started by Load to
            // finish.
            for (int i = 0; i < 300 && mInitialize._LizenzInProgress; i++) Thread.Sleep(100);
            Drawing.Open();
            Drawing.Select(0x20);
            string before = Drawing.Text;
            using (new Dialogs())
            {
                // The server refuses this seat, so the entry only shows the licence error alert
                // and leaves the drawing unchanged.
                Assert.Contains("[Alert] Example-SELVETIX-Extensions\n" + CommonRes.LicenseError, Drawing.Output(() => Click(Res.BlockRename)));
                // Forcing the in-progress flag makes an entry show the wait message instead of
                // running.
                mInitialize._LizenzInProgress = true;
                Assert.Contains("[Alert] Example-SELVETIX-Extensions\n" + Res.LicenseInProgress, Drawing.Output(() => Click(Res.BlockWBlock)));
                mInitialize._LizenzInProgress = false;
            }
            Assert.Equal(before, Drawing.Text);
            // Terminate gives the seat back, which shows up in the output as the killLicenseUsage
            // line.
            Assert.Contains("killLicenseUsage(1, Example-SELVETIX-Extensions, R20.000, ", Drawing.Output(() => new mInitialize().Terminate()));
        }

        [Fact]
        public void AnUnreachableLicenceServiceCountsAsNotLicensedAndDoesNotStopUnloading()
        {
            Load();
            // Points the settings at a port on which no service answers.
            AcRenameBlockBySELVETIX.Properties.Settings.Default.LicenseServiceAddress = "http://localhost:1/CyveLio/";
            try
            {
                // Both flags start true, so the asserts below prove that the worker cleared them.
                mInitialize._LizenzInProgress = true;
                mInitialize._IsLizensiert = true;
                new AcRenameBlockBySELVETIX.RenlaDexServiceClient.LicenseWorker(new Autodesk.AutoCAD.AcInfoCenterConn.InfoCenterManager()).Show();
                for (int i = 0; i < 300 && mInitialize._LizenzInProgress; i++) Thread.Sleep(100);
                // A failed connection has to clear both the in-progress and the licensed flag.
                Assert.False(mInitialize._LizenzInProgress || mInitialize._IsLizensiert);
                // Unloading must still complete when the service cannot be reached.
                new mInitialize().Terminate();
            }
            finally
            {
                AcRenameBlockBySELVETIX.Properties.Settings.Default.LicenseServiceAddress = TestLicenseService;
            }
        }

        [Fact]
        public void RenameRefusesBadCharactersAndExistingNamesThenRenamesTheDefinition()
        {
            Drawing.Open();
            // 0x20 and 0x22 are both references of Door, so they count as a same-named selection.
            Drawing.Select(0x20, 0x22);
            string output;
            // The answers are a name with a bad character, an existing name written in another
            // case, and then a valid name.
            using (new Dialogs(Dialogs.Type("bad name!"), Dialogs.Type("window"), Dialogs.Type("Front Gate")))
            {
                output = Drawing.Output(Tool.RunToolRename);
            }
            // The order of the messages shows that each rejected answer reopened the box before
            // the next answer was used.
            Assert.True(output.IndexOf(Res.wrongCharacter) < output.IndexOf(Res.BlockExists));
            // The definition at handle 3 is renamed in place, so the reference keeps pointing at
            // the same record.
            Assert.Contains("BLOCK\t3\tname=Front Gate\n", Drawing.Text);
            Assert.Contains("INSERT\t20\towner=2\tblock=3", Drawing.Text);
        }

        [Fact]
        public void RenameOfADynamicReferenceRenamesTheDynamicDefinition()
        {
            Drawing.Open();
            Drawing.Select(0x26);
            using (new Dialogs(Dialogs.Type("Tap")))
            {
                Tool.RunToolRename();
            }
            // The dynamic definition at handle 5 is renamed, not the reference's own record.
            Assert.Contains("BLOCK\t5\tname=Tap\tdynamic=1", Drawing.Text);
        }

        [Fact]
        public void ToolsRefuseAMixedSelectionAndACancelLeavesTheDrawingAsItWas()
        {
            Drawing.Open();
            string before = Drawing.Text;
            // 0x20 and 0x24 are not references of the same block, so each tool refuses the
            // selection with the same message.
            Drawing.Select(0x20, 0x24);
            using (new Dialogs())
            {
                Assert.Contains(Res.selectSameNamedReferences, Drawing.Output(Tool.RunToolRename));
                Assert.Contains(Res.selectSameNamedReferences, Drawing.Output(Tool.RunToolReplace));
                Assert.Contains(Res.selectSameNamedReferences, Drawing.Output(Tool.RunToolClone));
            }
            Drawing.Select(0x20);
            // One cancel is queued for the first dialog of each of the four tools.
            using (new Dialogs(Dialogs.Cancel, Dialogs.Cancel, Dialogs.Cancel, Dialogs.Cancel))
            {
                Tool.RunToolRename();
                Tool.RunToolReplace();
                Tool.RunToolClone();
                Tool.RunToolToXRef(true);
            }
            Assert.Equal(before, Drawing.Text);
        }

        [Fact]
        public void ReplacePointsTheReferencesAtTheChosenBlockAndSyncsTheirAttributes()
        {
            Drawing.Open();
            Drawing.Select(0x26);
            // The pick also asserts that the list offers the three ordinary blocks sorted by name.
            using (new Dialogs(Dialogs.Pick("Window", list => Assert.Equal(new object[] { "Door", "Valve", "Window" }, list.Items.Cast<object>()))))
            {
                Tool.RunToolReplace();
            }
            // The reference now points at Window (handle 4) and has gained a WIDTH attribute with
            // text 1.
            Assert.Contains("INSERT\t26\towner=2\tblock=4", Drawing.Text);
            Assert.Matches("ATTRIB\t\\w+\towner=26\ttag=WIDTH\ttext=1\n", Drawing.Text);
        }

        [Fact]
        public void CloneRefusesLongAndExistingNamesThenMovesOnlyTheSelectedReferencesToTheCopy()
        {
            Drawing.Open();
            Drawing.Select(0x20);
            string output;
            // The answers are a 32-character name, which is too long, then the existing name Door,
            // then Door B, which is accepted.
            using (new Dialogs(Dialogs.Type(new string('D', 32)), Dialogs.Type("Door"), Dialogs.Type("Door B")))
            {
                output = Drawing.Output(Tool.RunToolClone);
            }
            Assert.True(output.IndexOf(Res.NameToLong) < output.IndexOf(Res.BlockExists));
            // The handle of the new record is taken from its BLOCK line so that the later checks
            // can refer to it.
            string copy = Regex.Match(Drawing.Text, "BLOCK\t(\\w+)\tname=Door B\n").Groups[1].Value;
            Assert.Contains("INSERT\t20\towner=2\tblock=" + copy, Drawing.Text);
            // Only the selected reference moves to the copy; 0x22 still points at the original,
            // handle 3.
            Assert.Contains("INSERT\t22\towner=2\tblock=3", Drawing.Text);
            Assert.Matches("ATTDEF\t\\w+\towner=" + copy + "\ttag=NUMBER", Drawing.Text);
        }

        [Fact]
        public void ToXRefRefusesExistingAndLongNamesThenReplacesTheSelectionByTheWrittenDrawing()
        {
            // The drawing is named plan.dwg, which gives the default file name plan_XREF.dwg.
            string folder = Path.GetDirectoryName(Drawing.Open("plan.dwg").Name);
            Drawing.Select(0x20, 0x27);
            string output;
            // Door.dwg is refused because a block named Door exists, the 32-character name is
            // refused as too long, and Save() then accepts the default.
            using (new Dialogs(Dialogs.Save("Door.dwg"), Dialogs.Save(new string('x', 32) + ".dwg"), Dialogs.Save()))
            {
                output = Drawing.Output(() => Tool.RunToolToXRef(true));
            }
            // The existing-name check comes before the length check in the order of the messages.
            Assert.True(output.IndexOf(Res.BlockExists) < output.IndexOf(Res.NameToLong));
            Assert.Contains("INSERT\t20\towner=2\tblock=3", File.ReadAllText(Path.Combine(folder, "plan_XREF.dwg")));
            string xref = Regex.Match(Drawing.Text, "BLOCK\t(\\w+)\tname=plan_XREF\txref=").Groups[1].Value;
            // The new xref is inserted at the origin, and the selected reference is gone from the
            // drawing.
            Assert.Contains("\tblock=" + xref + "\tat=0,0,0", Drawing.Text);
            Assert.DoesNotContain("INSERT\t20", Drawing.Text);
            // A refused name must leave no file behind.
            Assert.False(File.Exists(Path.Combine(folder, "Door.dwg")));
        }

        [Fact]
        public void WriteBlockWritesTheSelectionAndLeavesTheDrawingAsItWas()
        {
            string folder = Path.GetDirectoryName(Drawing.Open("plan.dwg").Name);
            string before = Drawing.Text;
            Drawing.Select(0x27);
            using (new Dialogs(Dialogs.Save("Line.dwg")))
            {
                // With false, the tool only writes the file and leaves the drawing unchanged.
                Tool.RunToolToXRef(false);
            }
            Assert.Contains("LINE\t27\towner=2", File.ReadAllText(Path.Combine(folder, "Line.dwg")));
            Assert.Equal(before, Drawing.Text);
        }
    }
}
