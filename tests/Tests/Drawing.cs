using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The sample drawing (example/AcadHost/sample.dwg) opened as the active document. Its handles:
    /// model space 2, Door 3, Window 4, dynamic Valve 5 with its anonymous copy *U1 6; Door references
    /// 20 (NUMBER=1) and 22 (NUMBER=2), Window reference 24, *U1 reference 26, line 27.
    /// </summary>
    static class Drawing
    {
        public static Document Open(string fileName = "plan.dwg")
        {
            string folder = Path.Combine(Path.GetTempPath(), "acrename-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.dwg"), Path.Combine(folder, fileName));
            return AcadApp.DocumentManager.Open(Path.Combine(folder, fileName));
        }

        public static void Select(params long[] handles)
        {
            Document document = AcadApp.DocumentManager.MdiActiveDocument;
            document.Editor.SetImpliedSelection(handles.Select(h => document.Database.GetObjectId(false, new Handle(h), 0)).ToArray());
        }

        public static string Text { get { return AcadApp.DocumentManager.MdiActiveDocument.Database.ToText(); } }

        /// <summary>What the action writes to standard output: command line, alerts, balloons.</summary>
        public static string Output(Action action)
        {
            TextWriter standard = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(output));
            try { action(); }
            finally { Console.SetOut(standard); }
            return output.ToString();
        }
    }

    /// <summary>
    /// Answers the dialogs that the code under test opens, in order, from a WinForms timer on the
    /// test's thread. Disposing checks that every answer was used and that no other dialog opened.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        private readonly Queue<Action<Form>> _Answers;
        private readonly Timer _Timer = new Timer { Interval = 50 };
        private readonly HashSet<Form> _Seen = new HashSet<Form>();
        private bool _Unexpected;

        public Dialogs(params Action<Form>[] answers)
        {
            _Answers = new Queue<Action<Form>>(answers);
            _Timer.Tick += (s, e) =>
            {
                Form open = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (open == null || !_Seen.Add(open)) return;
                if (_Answers.Count == 0) { _Unexpected = true; Cancel(open); return; }
                _Answers.Dequeue()(open);
            };
            _Timer.Start();
        }

        public void Dispose()
        {
            _Timer.Dispose();
            Assert.False(_Unexpected, "a dialog opened that the test did not expect");
            Assert.Empty(_Answers);
        }

        public static void Cancel(Form form) { ((Button)form.CancelButton).PerformClick(); }

        public static Action<Form> Type(string text)
        {
            return form => { form.Controls.OfType<TextBox>().Single().Text = text; ((Button)form.AcceptButton).PerformClick(); };
        }

        public static Action<Form> Pick(object item, Action<ComboBox> check = null)
        {
            return form =>
            {
                ComboBox list = form.Controls.OfType<ComboBox>().Single();
                check?.Invoke(list);
                list.SelectedItem = item;
                ((Button)form.AcceptButton).PerformClick();
            };
        }

        /// <summary>Save dialog: the file name field is set when a name is given, then Save is pressed.</summary>
        public static Action<Form> Save(string fileName = null)
        {
            return form =>
            {
                if (fileName != null) form.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && !c.Text.Contains("(")).Text = fileName;
                ((Button)form.AcceptButton).PerformClick();
            };
        }
    }
}
