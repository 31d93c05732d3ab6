// The example host: does AutoCAD's part for the plug-in and no more (AutoCAD is not here). It opens a
// drawing file, NETLOADs the plug-in, raises Idle, then reads commands from standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace AcadHost
{
    static class Program
    {
        /// <summary>
        /// Printed for an empty or unknown command line.
        /// </summary>
        const string Help = "select <handle>... | menu | click <number> | list | quit";

        /// <summary>Arguments: the drawing file, the plug-in's DLL.</summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The plug-in reaches this drawing through MdiActiveDocument.
            Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(args[0]);
            // The first exported non-abstract type implementing IExtensionApplication is taken as
            // the plug-in's entry point; First throws when there is none.
            Type start = Assembly.LoadFrom(args[1]).GetExportedTypes()
                .First(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
            IExtensionApplication plugin = (IExtensionApplication)Activator.CreateInstance(start);
            plugin.Initialize();
            // Raising Idle once lets handlers that Initialize hooked to Idle run before the first
            // prompt.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.RaiseIdle();
            // Holds the menu last listed; "click" indexes into it, so "menu" must come first, or
            // the empty list makes "click" throw.
            List<MenuItem> entries = new List<MenuItem>();
            Console.Write("\nCommand (" + Help + "): ");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                switch (words.FirstOrDefault())
                {
                    case "select":
                        // Handles are read as hexadecimal, so "select 2A" looks up handle 42;
                        // handles without an object give null ids and are dropped, while text that
                        // is not hexadecimal throws.
                        document.Editor.SetImpliedSelection(words.Skip(1)
                            .Select(h => document.Database.GetObjectId(false, new Handle(Convert.ToInt64(h, 16)), 0))
                            .Where(id => !id.IsNull).ToArray());
                        break;
                    case "menu":
                        // Only entries registered for classes that every selected object derives
                        // from are listed; with no selection the list is empty.
                        entries = Application.GetObjectContextMenuItems();
                        for (int i = 0; i < entries.Count; i++) Console.WriteLine("  " + i + ": " + entries[i].Text);
                        break;
                    case "click":
                        // The number is the index printed by "menu"; a missing or out-of-range
                        // number throws.
                        entries[int.Parse(words[1])].PerformClick();
                        break;
                    case "list":
                        Console.Write(document.Database.ToText());
                        break;
                    default:
                        Console.WriteLine(Help);
                        break;
                }
                // Idle is raised after every command line, as when the host waits for the next
                // one.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.RaiseIdle();
                Console.Write("\nCommand: ");
            }
            // Reached on "quit" or at the end of input, so the plug-in gets its unload call before
            // the host exits.
            plugin.Terminate();
        }
    }
}
