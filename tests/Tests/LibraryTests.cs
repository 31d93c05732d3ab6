/*
 * Exercises the AcObjectExtensions and frmsExtensions extension methods against a freshly opened
 * fixture drawing, and also tests the StatusWindow dialog. Each drawing test calls Drawing.Open
 * first so that it starts from the same objects. It then turns fixed handles into ids through Id
 * and reads or changes them inside a transaction that is disposed without Commit. The dialog tests
 * queue scripted answers with Dialogs, and these are used in the order the dialogs open, so the
 * calls inside each using block must follow the order of the answers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AcObjectExtensions;
using AcObjectExtensions.StatusDialog;
using Autodesk.AutoCAD.DatabaseServices;
using frmsExtensions;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// The property reads the active document on every access, so it follows whichever drawing
        /// is active at the moment of the call instead of holding one database across tests.
        /// </summary>
        private static Database Db { get { return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database; } }

        /// <summary>
        /// The false argument keeps GetObjectId from creating an id for a handle the database does
        /// not know.
        /// </summary>
        private static ObjectId Id(long handle) { return Db.GetObjectId(false, new Handle(handle), 0); }

        [Fact]
        public void BlockTableLookupsIgnoreCaseAndLeaveOutAnonymousAndLayoutBlocksUnlessAsked()
        {
            Drawing.Open();
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                // With false, the list holds only the ordinary named blocks in table order. With
                // true, the model space record and the anonymous block *U1 join them.
                Assert.Equal(new[] { "Door", "Window", "Valve" }, Db.dtGetBlockNames(tr, false));
                Assert.Equal(new[] { "*Model_Space", "Door", "Window", "Valve", "*U1" }, Db.dtGetBlockNames(tr, true));
                // The name match ignores case, so "door" finds Door and "*u1" finds *U1, but an
                // anonymous name only counts when the last argument allows anonymous blocks.
                Assert.True(Db.dtBlockExists(tr, "door", false));
                Assert.False(Db.dtBlockExists(tr, "*U1", false));
                Assert.True(Db.dtBlockExists(tr, "*u1", true));
                // A name in any case gives the record id, here handle 4 for Window, while an
                // absent name gives ObjectId.Null instead of an exception.
                Assert.Equal(Id(4), Db.dtGetBlockTableRecordId(tr, "WINDOW"));
                Assert.Equal(ObjectId.Null, Db.dtGetBlockTableRecordId(tr, "Gate"));
            }
        }

        [Fact]
        public void SelectionGivesItsIdsAndNothingSelectedGivesNone()
        {
            Drawing.Open();
            var editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // With no implied selection, the conversion yields an empty collection rather than
            // null.
            Assert.Equal(0, editor.SelectImplied().dtToObjectIdCollection().Count);
            Drawing.Select(0x20, 0x27);
            // The same method is called as a static method here, and the ids come back in
            // selection order.
            Assert.Equal(new[] { Id(0x20), Id(0x27) }, _EditorSelectionSet.dtToObjectIdCollection(editor.SelectImplied()).Cast<ObjectId>());
        }

        [Fact]
        public void ADynamicReferenceIsNamedAfterItsDynamicDefinition()
        {
            Drawing.Open();
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                // The reference at 0x26 is dynamic, so the reported name is that of its dynamic
                // definition, Valve, while the plain reference at 0x20 simply gives Door.
                Assert.Equal("Valve", ((BlockReference)tr.GetObject(Id(0x26), OpenMode.ForRead)).dtGetName(tr));
                Assert.Equal("Door", ((BlockReference)tr.GetObject(Id(0x20), OpenMode.ForRead)).dtGetName(tr));
            }
        }

        [Fact]
        public void AttsyncAddsMissingAttributesErasesOrphansAndKeepsValuesOnlyWhenAsked()
        {
            Drawing.Open();
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                // The reference is opened for write because dtAttsync changes its attribute
                // collection.
                BlockReference door = (BlockReference)tr.GetObject(Id(0x20), OpenMode.ForWrite);
                // With true, the value "1" of the attribute at 0x21 survives the sync; with false,
                // it is replaced and reads "0" afterwards.
                door.dtAttsync(tr, true);
                Assert.Equal("1", ((AttributeReference)tr.GetObject(Id(0x21), OpenMode.ForRead)).TextString);
                door.dtAttsync(tr, false);
                Assert.Equal("0", ((AttributeReference)tr.GetObject(Id(0x21), OpenMode.ForRead)).TextString);
                // Pointing the reference at Window (handle 4) leaves the NUMBER attribute without
                // a matching definition, so the next sync has to erase it and add a single WIDTH
                // attribute.
                door.BlockTableRecord = Id(4);
                door.dtAttsync(tr, true);
                AttributeReference width = (AttributeReference)tr.GetObject(door.AttributeCollection.Cast<ObjectId>().Single(), OpenMode.ForRead);
                Assert.Equal(new[] { "WIDTH", "1" }, new[] { width.Tag, width.TextString });
                // The overload with openErased set to true is needed to open the erased attribute
                // at all.
                Assert.True(tr.GetObject(Id(0x21), OpenMode.ForRead, true, false).IsErased);
            }
        }

        [Fact]
        public void CloneCopiesTheDefinitionWithItsObjectsUnderTheNewName()
        {
            Drawing.Open();
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                // Copies the Door definition (handle 3) as DoorB, then checks that the copy holds
                // the attribute definition and the line, that the source still has its two
                // objects, and that reference 0x20 still points at the source.
                ObjectId copyId = ((BlockTableRecord)tr.GetObject(Id(3), OpenMode.ForRead)).dtCloneBlockTableRecord(tr, "DoorB");
                BlockTableRecord copy = (BlockTableRecord)tr.GetObject(copyId, OpenMode.ForRead);
                Assert.Equal("DoorB", copy.Name);
                Assert.Equal(new[] { "AttributeDefinition", "Line" }, copy.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead).GetType().Name));
                Assert.Equal(2, ((BlockTableRecord)tr.GetObject(Id(3), OpenMode.ForRead)).Cast<ObjectId>().Count());
                Assert.Equal(Id(3), ((BlockReference)tr.GetObject(Id(0x20), OpenMode.ForRead)).BlockTableRecord);
            }
        }

        [Fact]
        public void ToXRefWritesTheObjectsWithTheirDefinitionsAndWhenAskedAttachesTheFileInTheirPlace()
        {
            Drawing.Open();
            string folder = Path.GetDirectoryName(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Name);
            // With both flags false, only the Valve reference and its dynamic definition are
            // written, nothing of Door is written, and the INSERT stays in the open drawing.
            new ObjectIdCollection(new[] { Id(0x26) }).dtToXRef(Path.Combine(folder, "Out.dwg"), false, false);
            string written = File.ReadAllText(Path.Combine(folder, "Out.dwg"));
            Assert.Contains("name=Valve\tdynamic=1", written);
            Assert.Contains("INSERT\t26\towner=2\tblock=6", written);
            Assert.DoesNotContain("Door", written);
            Assert.Contains("INSERT\t26", Drawing.Text);

            new ObjectIdCollection(new[] { Id(0x20), Id(0x27) }).dtToXRef(Path.Combine(folder, "Part.dwg"), true, true);
            Assert.Contains("ATTRIB\t21\towner=20\ttag=NUMBER\ttext=1", File.ReadAllText(Path.Combine(folder, "Part.dwg")));
            Assert.Matches("BLOCK\t(\\w+)\tname=Part\txref=" + Path.Combine(folder, "Part.dwg"), Drawing.Text);
            Assert.DoesNotContain("INSERT\t20", Drawing.Text);
            Assert.DoesNotContain("LINE\t27", Drawing.Text);
            Assert.Contains("INSERT\t22", Drawing.Text);
        }

        [Fact]
        public void InputDialogsGiveWhatIsEnteredOrNullWhenCancelled()
        {
            var editor = Drawing.Open().Editor;
            // There are four answers for the four calls: type Gate, cancel, pick b after checking
            // that the default a is preselected, and cancel.
            using (new Dialogs(Dialogs.Type("Gate"), Dialogs.Cancel, Dialogs.Pick("b", l => Assert.Equal("a", l.SelectedItem)), Dialogs.Cancel))
            {
                Assert.Equal("Gate", editor.dtGetStringEditBox("Title", "Name", "Door", 31));
                // A cancelled box gives null, not the default text Door.
                Assert.Null(editor.dtGetStringEditBox("Title", "Name", "Door", 31));
                Assert.Equal("b", editor.dtCombolist("Title", "Block", new List<object> { "a", "b" }, "a"));
                Assert.Null(editor.dtCombolist("Title", "Block", new List<object> { "a", "b" }, "a"));
            }
        }

        [Fact]
        public void SaveDialogSuggestsTheDefaultPathAndGivesNullWhenCancelled()
        {
            string suggested = Path.Combine(Path.GetTempPath(), "plan_XREF.dwg");
            using (new Dialogs(Dialogs.Save(), Dialogs.Cancel))
            {
                // Save() with no file name accepts the suggestion, so the full suggested path
                // comes back; the next, cancelled call gives null.
                Assert.Equal(suggested, StandardDialogs.dtSaveFileDialog(Assembly.GetExecutingAssembly(), StandardFileExtensions.AutoCADDrawing, suggested));
                Assert.Null(StandardDialogs.dtSaveFileDialog(Assembly.GetExecutingAssembly(), StandardFileExtensions.AutoCADDrawing, suggested));
            }
        }

        [Fact]
        public void StatusWindowCountsStepsAndMarksEachRowWaitingWorkingDoneOrFailed()
        {
            using (StatusWindow window = new StatusWindow("Dialog", "Tool", "Steps"))
            {
                window.Show();
                ListView rows = (ListView)window.Controls.Find("lvw", true).Single();
                StatusStrip counters = window.Controls.OfType<StatusStrip>().Single();
                window.AddItem("one");
                window.AddItem("two", 5);
                window.AddItem("three");
                // Every row added with AddItem starts with the wait image.
                Assert.Equal(new[] { "wait", "wait", "wait" }, rows.Items.Cast<ListViewItem>().Select(r => r.ImageKey));
                // The first PerformStep marks row one done; the progress calls run inside row two,
                // and PerformStep(true) then marks row two as failed and moves the work image to
                // row three.
                window.PerformStep();
                window.InitProgress(1);
                window.PerformProgressStep();
                window.CloseProgress();
                window.PerformStep(true);
                Assert.Equal(new[] { "done", "error", "work" }, rows.Items.Cast<ListViewItem>().Select(r => r.ImageKey));
                // SetStatus with index 2 sets the third row to done, while index 7 lies past the
                // three rows and changes nothing, as the next assert shows.
                window.SetStatus(2, -1);
                window.SetStatus(7, -2);
                Assert.Equal("done", rows.Items[2].ImageKey);
                window.PerformStep();
                window.PerformStep();
                // After the two further steps, the three status strip items read 3, 4 and 1.
                Assert.Equal(new[] { "3", "4", "1" }, counters.Items.Cast<ToolStripItem>().Select(i => i.Text));
                window.Finish();
                // Finish turns the window's control box on.
                Assert.True(window.ControlBox);
            }
        }
    }
}
