/*
 * Four AutoCAD commands act on the objects the user selected before starting them: rename a block
 * definition, point the selected references at another block, clone the definition under a new
 * name and point the references at the clone, and write the selection to a drawing file. Each
 * command reloads the settings, locks the document, turns the implied selection into object ids
 * and works inside one transaction. The first three commands share two steps. One check requires
 * every selected reference to use the same definition. One loop asks for a name until it is valid
 * and unused, or until the user cancels. These three commands commit only when those steps
 * succeed. The file export always commits.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using AcObjectExtensions;
using frmsExtensions;

namespace AcRenameBlockBySELVETIX
{
    class Tool : acMain.acMain
    {
        /// <summary>
        /// Set from the default settings at the start of every command, so it holds whatever the
        /// most recently run command loaded.
        /// </summary>
        internal static Properties.Settings _Settings;
        //Renamer
        public static void RunToolRename()
        {
            _Settings = AcRenameBlockBySELVETIX.Properties.Settings.Default;
            acMain.acMain._myInit();
            
            // The lock is held for the whole command, so the selection read, every change and the
            // commit all happen while the drawing is locked for this code.
            using (DocumentLock acLckDoc = ToolMain.mInitialize._doc.LockDocument())
            {
                // SelectImplied reads the objects that were already selected when the command
                // started. The command prompts for no new selection.
                PromptSelectionResult _Selection = ToolMain.mInitialize._ed.SelectImplied();
                ObjectIdCollection _Collection = _EditorSelectionSet.dtToObjectIdCollection(_Selection);
                using (Transaction acT = ToolMain.mInitialize._db.TransactionManager.StartTransaction())
                {
                    Boolean goOn = true;
                    String BlockName = "";
                    ObjectId _ObjectId = ObjectId.Null;
                    // Only block references are expected in the selection, because each object is
                    // cast to BlockReference.
                    foreach (ObjectId _Id in _Collection)
                    {
                        ObjectId _BTRId = ObjectId.Null;
                        using (BlockReference _BrefItem = (BlockReference)acT.GetObject(_Id, OpenMode.ForRead))
                        {
                            // After the loop, BlockName holds the name given by the last reference
                            // read. It is shown in the prompt and offered as the default name.
                            BlockName = _BrefItem.dtGetName(acT);
                            _BTRId = _BrefItem.BlockTableRecord;
                            // A dynamic reference whose properties were changed points to an
                            // anonymous copy of its block. Taking DynamicBlockTableRecord makes
                            // all variants of one dynamic block compare as the same definition.
                            if (_BrefItem.IsDynamicBlock)
                            {
                                _BTRId = _BrefItem.DynamicBlockTableRecord;
                            }// if
                        }// using
                        // The first reference sets the definition the others must match. For
                        // example, ids A, A, B: the third differs, so an alert is shown, goOn
                        // becomes false and the loop stops.
                        if (_ObjectId == ObjectId.Null)
                        {
                            _ObjectId = _BTRId;
                        }// if
                        if (_BTRId != _ObjectId)
                        {
                            acApp.ShowAlertDialog(Resources.Res.selectSameNamedReferences);
                            goOn = false;
                            break;
                        }// if
                    }// foreach

                    // With an empty selection, _ObjectId stays Null, so nothing is renamed. goOn
                    // is still true, so an unchanged transaction is committed.
                    if (goOn && _ObjectId != ObjectId.Null)
                    {
                        String newName = BlockName;
                        Boolean _Continue = true;

                        while (_Continue == true)
                        {
                            // The previous entry is passed back as the default, so after a
                            // rejected name the user edits that attempt instead of starting again.
                            newName = ToolMain.mInitialize._ed.dtGetStringEditBox(Resources.Res.BlockRename, Resources.Res.insertNewName + BlockName, newName, 255);

                            // Cancelling leaves newName null, and the null check after the loop
                            // then stops the commit.
                            if (newName == null)
                            {
                                _Continue = false;
                                break;
                            }
                            // A name is rejected when repairing it would change it. If the only
                            // difference is that spaces became underscores and the rest upper-cased,
                            // the name still counts as valid, so "my block" is allowed.
                            string UnExtended = SymbolUtilityServices.RepairPreExtendedSymbolName(newName, false);
                            if (newName.Replace(" ","_").ToUpper() == UnExtended) {
                                UnExtended = newName;
                            }// if
                            // Both sides are upper-cased, so a difference in case alone never
                            // rejects a name. Only characters that the repair actually changed
                            // cause a rejection.
                            if (UnExtended.ToUpper() != newName.ToUpper())
                            {
                                acApp.ShowAlertDialog( Resources.Res.wrongCharacter);
                                _Continue = true;
                            }
                            else if (UnExtended.ToUpper() == newName.ToUpper())
                            {
                                // The loop repeats while the name is taken, ignoring case and not
                                // counting anonymous or layout blocks. Accepting the offered
                                // default unchanged therefore usually shows BlockExists, because
                                // the block's own current name is found.
                                _Continue = ToolMain.mInitialize._db.dtBlockExists(acT, newName, false);
                                if (_Continue == true)
                                { 
                                    acApp.ShowAlertDialog(Resources.Res.BlockExists);
                                }// if
                            }// if
                        }// while

                        if (newName != null)
                        {
                            // The name is changed on the definition itself, so every reference to
                            // it shows the new name, selected or not. For a dynamic block this is
                            // the base definition.
                            using (BlockTableRecord _BTRBlock = (BlockTableRecord)acT.GetObject(_ObjectId, OpenMode.ForWrite))
                            {
                                _BTRBlock.Name = newName;
                            }// using
                        }
                        else
                        {
                            goOn = false;
                        }// if
                    }// if

                    // Without Commit, disposing the transaction aborts it, so a mixed selection or
                    // a cancelled prompt leaves the drawing unchanged.
                    if (goOn)
                    {
                        acT.Commit();
                    }// if
                }//using
            }// using            
        }// RunToolRename

        //Replacer
        public static void RunToolReplace()
        {
            _Settings = AcRenameBlockBySELVETIX.Properties.Settings.Default;
            acMain.acMain._myInit();
            using (DocumentLock acLckDoc = ToolMain.mInitialize._doc.LockDocument())
            {
                PromptSelectionResult _Selection = ToolMain.mInitialize._ed.SelectImplied();
                ObjectIdCollection _Collection = _EditorSelectionSet.dtToObjectIdCollection(_Selection);
                using (Transaction acT = ToolMain.mInitialize._db.TransactionManager.StartTransaction())
                {
                    Boolean goOn = true;
                    String BlockName = "";
                    ObjectId _ObjectId = ObjectId.Null;
                    foreach (ObjectId _Id in _Collection)
                    {
                        ObjectId _BTRId = ObjectId.Null;
                        using (BlockReference _BrefItem = (BlockReference)acT.GetObject(_Id, OpenMode.ForRead))
                        {
                            BlockName = _BrefItem.dtGetName(acT);
                            _BTRId = _BrefItem.BlockTableRecord;
                            if (_BrefItem.IsDynamicBlock)
                            {
                                _BTRId = _BrefItem.DynamicBlockTableRecord;
                            }// if
                        }//using
                        if (_ObjectId == ObjectId.Null)
                        {
                            _ObjectId = _BTRId;
                        }// if
                        if (_BTRId != _ObjectId)
                        {
                            acApp.ShowAlertDialog(Resources.Res.selectSameNamedReferences);
                            goOn = false;
                            break;
                        }// if
                    }// foreach


                    if (goOn && _ObjectId != ObjectId.Null)
                    {
                        // The list offers every non-anonymous, non-layout block. It holds plain
                        // objects, and since every item is a string, sorting uses string
                        // comparison.
                        List<Object> BlockList = new List<Object>();
                        foreach (String str in ToolMain.mInitialize._db.dtGetBlockNames(acT, false))
                            BlockList.Add(str);
                        BlockList.Sort();

                        String newName = BlockName;
                        Boolean _Continue = true;
                        // The current name is preselected. A null result means the user cancelled,
                        // and nothing is committed.
                        Object _BlockRefNewId = ToolMain.mInitialize._ed.dtCombolist(Resources.Res.Blockreplace, Resources.Res.ReplaceNewName, BlockList, newName);
                        if(_BlockRefNewId == null){
                            _Continue = false;
                        }
                        else
                        {
                            // The chosen item comes back as an object, so its text is taken with
                            // ToString before looking up the block.
                            newName = _BlockRefNewId.ToString();
                        }
                        if (_Continue)
                        {
                            ObjectId newIds = ToolMain.mInitialize._db.dtGetBlockTableRecordId(acT, newName);
                            foreach (ObjectId _Id in _Collection)
                            {
                                // The fourth argument opens references on locked layers for
                                // writing as well, so these are also switched.
                                using (BlockReference _BrefItem = (BlockReference)acT.GetObject(_Id, OpenMode.ForWrite, false, true))
                                {
                                    // A dynamic reference is set back to its default state first,
                                    // so its dynamic property values are not carried over to the
                                    // new block.
                                    if (_BrefItem.IsDynamicBlock)
                                    {
                                        _BrefItem.ResetBlock();
                                    }// if
                                    // Only the definition is swapped. Position, scale and rotation
                                    // belong to the reference and stay as they were.
                                    _BrefItem.BlockTableRecord = newIds;
                                    // Called after the switch, so it runs against the newly
                                    // assigned definition.
                                    _BrefItem.dtAttsync(acT, true);
                                }// using
                            }// foreach
                        }
                        else { 
                            goOn = false;
                        }// if
                    }// if

                    if (goOn)
                    {
                        acT.Commit();
                    }// if
                }// using
            }// using
        }// RunToolReplace

        //BlockCloner
        public static void RunToolClone()
        {
            _Settings = AcRenameBlockBySELVETIX.Properties.Settings.Default;
            acMain.acMain._myInit();
            using (DocumentLock acLckDoc = ToolMain.mInitialize._doc.LockDocument())
            {
                PromptSelectionResult _Selection = ToolMain.mInitialize._ed.SelectImplied();
                ObjectIdCollection _Collection = _EditorSelectionSet.dtToObjectIdCollection(_Selection);
                using (Transaction acT = ToolMain.mInitialize._db.TransactionManager.StartTransaction())
                {
                    Boolean goOn = true;
                    String BlockName = "";
                    ObjectId _ObjectId = ObjectId.Null;
                    foreach (ObjectId _Id in _Collection)
                    {
                        ObjectId _BTRId = ObjectId.Null;
                        using (BlockReference _BrefItem = (BlockReference)acT.GetObject(_Id, OpenMode.ForRead))
                        {
                            BlockName = _BrefItem.dtGetName(acT);
                            _BTRId = _BrefItem.BlockTableRecord;
                            if (_BrefItem.IsDynamicBlock)
                            {
                                _BTRId = _BrefItem.DynamicBlockTableRecord;
                            }// if
                        }//using
                        if (_ObjectId == ObjectId.Null)
                        {
                            _ObjectId = _BTRId;
                        }// if
                        if (_BTRId != _ObjectId)
                        {
                            acApp.ShowAlertDialog(Resources.Res.selectSameNamedReferences);
                            goOn = false;
                            break;
                        }// if
                    }// foreach

                    if (goOn && _ObjectId != ObjectId.Null)
                    {
                        String newName = BlockName;
                        Boolean _Continue = true;

                        while (_Continue == true)
                        {
                            // Here the limit passed is 31, where the rename command passes 255.
                            newName = ToolMain.mInitialize._ed.dtGetStringEditBox(Resources.Res.BlockRename, Resources.Res.insertNewName + BlockName, newName, 31);

                            if (newName == null)
                            {
                                _Continue = false;
                                newName = null;
                                break;
                            }
                            // test new size properties
                            if (newName.Length >= 32)
                            {
                                // A name of 32 or more characters is rejected. Setting newName to
                                // null means the next prompt opens with no default text. _Continue
                                // is still true, so the loop asks again.
                                acApp.ShowAlertDialog(Resources.Res.NameToLong);
                                newName = null;
                            }
                            else
                            {
                                string UnExtended = SymbolUtilityServices.RepairPreExtendedSymbolName(newName, false);
                                if (newName.Replace(" ", "_").ToUpper() == UnExtended)
                                {
                                    UnExtended = newName;
                                }// if
                                if (UnExtended.ToUpper() != newName.ToUpper())
                                {
                                    acApp.ShowAlertDialog(Resources.Res.wrongCharacter);
                                    _Continue = true;
                                }
                                else if (UnExtended.ToUpper() == newName.ToUpper())
                                {
                                    _Continue = ToolMain.mInitialize._db.dtBlockExists(acT, newName, false);
                                    if (_Continue == true)
                                    {
                                        acApp.ShowAlertDialog(Resources.Res.BlockExists);
                                    }// if
                                }// if
                            }// if
                        }// while

                        if (newName != null)
                        {
                            using (BlockTableRecord _BTRBlock = (BlockTableRecord)acT.GetObject(_ObjectId, OpenMode.ForWrite))
                            {
                                // The original definition is kept. Only the selected references
                                // move to the clone, and references that were not selected still
                                // use the original.
                                ObjectId _BTRIdClone = _BTRBlock.dtCloneBlockTableRecord(acT, newName);
                                foreach (ObjectId _Id in _Collection)
                                {
                                    using (BlockReference _BrefItem = (BlockReference)acT.GetObject(_Id, OpenMode.ForWrite, false, true))
                                    {
                                        if (_BrefItem.IsDynamicBlock)
                                        {
                                            // As in the replace command, dynamic references are
                                            // reset before they are pointed at the clone.
                                            _BrefItem.ResetBlock();
                                        }// if
                                        _BrefItem.BlockTableRecord = _BTRIdClone;
                                    }// using
                                }// foreach
                            }// using
                        }
                        else
                        {
                            goOn = false;
                        }// if
                    }// if

                    if (goOn)
                    {
                        acT.Commit();
                    }// if
                }//using
            }// using            
        }// RunToolClone

        // ToXREF
        public static void RunToolToXRef(bool _AsXRef)
        {
            _Settings = AcRenameBlockBySELVETIX.Properties.Settings.Default;
            acMain.acMain._myInit();
            using (DocumentLock acLckDoc = ToolMain.mInitialize._doc.LockDocument())
            {
                PromptSelectionResult _Selection = ToolMain.mInitialize._ed.SelectImplied();
                ObjectIdCollection _Collection = _EditorSelectionSet.dtToObjectIdCollection(_Selection);
                using (Transaction acT = ToolMain.mInitialize._db.TransactionManager.StartTransaction())
                {

                    string newGraph = "";
                    String newName = "";
                    Boolean goOn = true;

                    // In this loop, goOn means "ask again". It stays true while the chosen name is
                    // rejected and becomes false on cancel or on a valid, unused name.
                    while (goOn == true)
                    {
                        // The suggestion is the drawing's name with ".dwg" replaced by
                        // "_XREF.dwg", so "floor.dwg" becomes "floor_XREF.dwg". Replace is
                        // case-sensitive, so "FLOOR.DWG" stays unchanged.
                        newGraph = StandardDialogs.dtSaveFileDialog(System.Reflection.Assembly.GetExecutingAssembly(), StandardFileExtensions.AutoCADDrawing, ToolMain.mInitialize._doc.Name.Replace(".dwg", "_XREF.dwg"));


                        // A null or empty result is treated as a cancel. newName is set to null so
                        // that no export happens.
                        if (newGraph == null || newGraph=="")
                        {
                            goOn = false;
                            newName = null;
                            break;
                        }

                        FileInfo _FileInfoNew = new FileInfo(newGraph);
                        // The last four characters are cut off as the extension: "floor_XREF.dwg"
                        // gives "floor_XREF".
                        newName = _FileInfoNew.Name.Substring(0, _FileInfoNew.Name.Length - 4);

                        // test new size properties
                        if (newName.Length >= 32)
                        {
                            // The name is cleared, but goOn is still true, so the file dialog
                            // opens again.
                            acApp.ShowAlertDialog(Resources.Res.NameToLong);
                            newName = null;
                        }
                        else
                        {

                            string UnExtended = SymbolUtilityServices.RepairPreExtendedSymbolName(newName, false);
                            // Spaces are compared as underscores, because the file name later
                            // becomes the external reference block name.
                            if (newName.Replace(" ", "_").ToUpper() == UnExtended)
                            {
                                UnExtended = newName;
                            }// if
                            if (UnExtended.ToUpper() != newName.ToUpper())
                            {
                                acApp.ShowAlertDialog(Resources.Res.wrongCharacter);
                                goOn = true;
                            }
                            else if (UnExtended.ToUpper() == newName.ToUpper())
                            {
                                // A free name sets goOn to false and ends the loop. A taken name
                                // keeps the dialog coming back.
                                goOn = ToolMain.mInitialize._db.dtBlockExists(acT, newName, false);
                                if (goOn == true)
                                {
                                    acApp.ShowAlertDialog(Resources.Res.BlockExists);
                                }// if
                            }// if
                        }// if
                    }// while

                    // The loop ends only on a cancel or on an accepted name, so a null here always
                    // means the user cancelled.
                    if (newName != null)
                    {
                        // _AsXRef is passed for both flags of the export.
                        _Collection.dtToXRef(newGraph, _AsXRef, _AsXRef);
                    }// if

                    // This commit runs unconditionally, including after a cancel.
                    acT.Commit();
                }//using
            }// using            
        }// RunToolToXRef
    }
}
