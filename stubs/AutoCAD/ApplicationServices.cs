// Stand-in for AutoCAD's application, document, editor, right-click menu and InfoCenter API; AutoCAD is
// not here. Alerts, command-line messages and balloons are printed to standard output. Members marked
// "stand-in's own" are for the example host and the tests: AutoCAD does these itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> _SystemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "TRUSTEDPATHS", "" }
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static event EventHandler Idle;

        /// <summary>Null for a name that is not a system variable.</summary>
        public static object GetSystemVariable(string name)
        {
            object value;
            return _SystemVariables.TryGetValue(name, out value) ? value : null;
        }

        public static void SetSystemVariable(string name, object value) { _SystemVariables[name] = value; }

        public static void ShowAlertDialog(string message) { Console.WriteLine("\n[Alert] " + message); }

        /// <summary>The stand-in's own: the host is idle, waiting for input.</summary>
        public static void RaiseIdle() { Idle?.Invoke(null, EventArgs.Empty); }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        private static readonly List<KeyValuePair<RXClass, ContextMenuExtension>> _ObjectContextMenus = new List<KeyValuePair<RXClass, ContextMenuExtension>>();

        public static void ShowAlertDialog(string message) { Core.Application.ShowAlertDialog(message); }

        public static void AddObjectContextMenuExtension(RXClass rxClass, ContextMenuExtension extension)
        {
            _ObjectContextMenus.Add(new KeyValuePair<RXClass, ContextMenuExtension>(rxClass, extension));
        }

        /// <summary>
        /// The stand-in's own: the entries that the right-click menu shows for the active document's
        /// implied selection, those of every class that all selected objects belong to.
        /// </summary>
        public static List<MenuItem> GetObjectContextMenuItems()
        {
            SelectionSet selected = Core.Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied().Value;
            if (selected == null) return new List<MenuItem>();
            return _ObjectContextMenus.Where(m => selected.GetObjectIds().All(id => id.ObjectClass.IsDerivedFrom(m.Key)))
                .SelectMany(m => m.Value.MenuItems).ToList();
        }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; private set; }

        /// <summary>The stand-in's own: reads a drawing file and makes it the active document.</summary>
        public Document Open(string fileName)
        {
            Database database = new Database(false, false);
            database.ReadDwgFile(fileName, FileShare.Read, true, "");
            HostApplicationServices.WorkingDatabase = database;
            return MdiActiveDocument = new Document(Path.GetFullPath(fileName), database);
        }
    }

    public class Document
    {
        internal Document(string name, Database database)
        {
            Name = name;
            Database = database;
            Editor = new Editor();
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }

        public DocumentLock LockDocument() { return new DocumentLock(); }

        /// <summary>No command runs in the stand-in: the command is echoed on the command line.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            Editor.WriteMessage("\nCommand: " + command);
        }
    }

    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, OK = 5100, Error = -5001 }

    public class SelectionSet
    {
        private readonly ObjectId[] _Ids;
        internal SelectionSet(ObjectId[] ids) { _Ids = ids; }
        public int Count { get { return _Ids.Length; } }
        public ObjectId[] GetObjectIds() { return (ObjectId[])_Ids.Clone(); }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class Editor
    {
        private ObjectId[] _Implied = new ObjectId[0];

        public void WriteMessage(string message) { Console.Write(message); }

        /// <summary>The pickfirst selection; with nothing selected the status is Error and there is no value.</summary>
        public PromptSelectionResult SelectImplied()
        {
            return _Implied.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(_Implied));
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects) { _Implied = (ObjectId[])selectedObjects.Clone(); }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public class MenuItem
    {
        public MenuItem(string value) { Text = value; }
        public string Text { get; set; }
        public event EventHandler Click;

        /// <summary>The stand-in's own: the user clicks the entry.</summary>
        public void PerformClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ContextMenuExtension
    {
        public string Title { get; set; }
        public List<MenuItem> MenuItems { get; } = new List<MenuItem>();
    }
}

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class InfoCenterManager
    {
        public Autodesk.Internal.InfoCenter.PaletteManager PaletteManager { get; } = new Autodesk.Internal.InfoCenter.PaletteManager();
    }
}

namespace Autodesk.Internal.InfoCenter
{
    public class PaletteManager
    {
        public void ShowBalloon(ResultItem resultItem) { Console.WriteLine("\n[InfoCenter] " + resultItem.Category + ": " + resultItem.Title); }
    }

    public class ResultItem
    {
        public string Category { get; set; }
        public string Title { get; set; }
    }
}
