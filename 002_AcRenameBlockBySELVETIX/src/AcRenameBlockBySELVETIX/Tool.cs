/*
 * Provides four block commands that act on the objects selected before the command starts: rename
 * their shared block definition, switch them to another existing definition, copy the definition
 * under a new name and switch them to the copy, or export them to a drawing file. Each entry point
 * loads the settings, calls the inherited _myInit, locks the document, turns the implied selection
 * into an ObjectIdCollection and opens one transaction. The first three require every selected
 * reference to resolve to one definition and commit only if the user finishes the dialog. Rename,
 * clone and export share one retry loop for names: a character check, then a duplicate-name check.
 */
using System;
using System.Reflection;
using System.Drawing.Printing;
using System.IO;
using System.Collections.Generic;
using acMain;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcObjectExtensions;
using frmsExtensions;

namespace AcRenameBlockBySELVETIX
{
    /// <summary>
    /// Every entry point is static and uses _doc, _ed and _db, which this class does not declare
    /// and which come through the acMain base. Each method opens its own lock and transaction.
    /// </summary>
    class Tool : acMain.acMain
    {
        // Some local Settings
        internal static Properties.Settings _Settings;

        #region Tools

        //START ======= Tool_Rename = ACCMRENAME =========================================================================
        public static void RunToolRename()
        {
            // Nothing is changed unless the user confirms a name that passes both checks;
            // otherwise the transaction is disposed without commit and rolls back.
            _Settings = Properties.Settings.Default;
            _myInit();


            // Lock the document
            using (_doc.LockDocument())
            {
                // SelectImplied returns the pickfirst set, so the user must select the references
                // before running the command.
                PromptSelectionResult _SelRes = _ed.SelectImplied();
                ObjectIdCollection _IDFromSelection = _SelRes.dtToObjectIdCollection();

                // Check the blocks to update...
                using (Transaction _lTransaction = _db.TransactionManager.StartTransaction())
                {
                    bool _doEdit = true;
                    string _BlockName = "";
                    ObjectId _ActiveBlockTableRecordID = ObjectId.Null;
                    // Every selected object is cast to BlockReference, so the selection must hold
                    // only block references; any other entity throws here, before anything is
                    // committed.
                    foreach (ObjectId _BlkRef in _IDFromSelection)
                    {
                        ObjectId _OriBTR = ObjectId.Null;
                        using (BlockReference lBlockRef = (BlockReference)_lTransaction.GetObject(_BlkRef, OpenMode.ForRead))
                        {
                            _BlockName = lBlockRef.dtGetName(_lTransaction);
                            _OriBTR = (ObjectId)lBlockRef.BlockTableRecord;

                            // A dynamic reference may point at an anonymous per-variant
                            // definition; using DynamicBlockTableRecord makes all variants of one
                            // dynamic block count as the same definition, and that base definition
                            // is the one renamed.
                            if (lBlockRef.IsDynamicBlock)
                            {
                                _OriBTR = lBlockRef.DynamicBlockTableRecord;
                            }
                        }

                        // ObjectId.Null means no definition has been seen yet, so the first
                        // reference sets the one the others are compared with.
                        if (_ActiveBlockTableRecordID == ObjectId.Null)
                        {
                            _ActiveBlockTableRecordID = _OriBTR;
                        }

                        // Mixed definitions stop the whole command: one alert, _doEdit false, no
                        // dialog and no commit.
                        if (_OriBTR != _ActiveBlockTableRecordID)
                        {
                            Application.ShowAlertDialog(Resources.Res.selectSameNamedReferences);
                            _doEdit = false;
                            break;
                        }
                    }


                    // With an empty selection the id stays Null, so no dialog opens, but _doEdit
                    // stays true and the empty transaction is committed.
                    if (_doEdit && _ActiveBlockTableRecordID != ObjectId.Null)
                    {
                        // _BlockName holds the name read from the last reference; it is the box's
                        // starting text and is part of the prompt.
                        string _BlockNewName = _BlockName;
                        bool Loop = true;
                        while (Loop)
                        {
                            // Each pass reopens the box with the previous input and allows up to
                            // 255 characters; null means the user cancelled.
                            _BlockNewName = _ed.dtGetStringEditBox(Resources.Res.BlockRename, Resources.Res.insertNewName + _BlockName, _BlockNewName, 255);

                            if (_BlockNewName == null)
                            {
                                Loop = false;
                                break;
                            }

                            // RULES:
                            string lRepaired = SymbolUtilityServices.RepairPreExtendedSymbolName(_BlockNewName, false);
                            // If the only change the repair made was turning spaces into
                            // underscores and upper-casing, the input is kept as typed, so names
                            // with spaces are accepted.
                            if (_BlockNewName.Replace(" ", "_").ToUpper() == lRepaired)
                            {
                                lRepaired = _BlockNewName;
                            }

                            // Loop stays true, and the box reopens, when the repair changed
                            // anything other than case and spaces. Example: if "Door A" repairs to
                            // "DOOR_A", the replaced, upper-cased input equals it, lRepaired
                            // becomes "Door A" and the check passes.
                            Loop = lRepaired.ToUpper() != _BlockNewName.ToUpper();
                            if (Loop)
                            {
                                Application.ShowAlertDialog(Resources.Res.wrongCharacter);
                            }
                            else if (!Loop)
                            {
                                // Only a name that passed the character check is looked up; if a
                                // block of that name already exists, Loop stays true and the user
                                // is asked again.
                                Loop = _db.dtBlockExists(_lTransaction, _BlockNewName, false);

                                if (Loop)
                                {
                                    Application.ShowAlertDialog(Resources.Res.BlockExists);
                                }
                            }
                        }

                        // A non-null name here has passed both checks; null means the user
                        // cancelled.
                        if (_BlockNewName != null)
                        {
                            // Change Data
                            using (BlockTableRecord lBlockTableRecord = (BlockTableRecord)_lTransaction.GetObject(_ActiveBlockTableRecordID, OpenMode.ForWrite))
                            {
                                // Only the definition is renamed; references follow it because
                                // they hold its ObjectId, not its name.
                                lBlockTableRecord.Name = _BlockNewName;
                            }
                        }
                        else
                        {
                            // After a cancel, _doEdit false keeps the transaction from being
                            // committed.
                            _doEdit = false;
                        }
                    }

                    // Commit all Changes. If there was an earlier exception nothing will have happened
                    if (_doEdit)
                    {
                        _lTransaction.Commit();
                    }
                } // using
            } //lock
        }

        //START ======= Tool_Replace = ACCMREPLACE =========================================================================
        public static void RunToolReplace()
        {
            // Switches every selected reference, all of which must share one definition, to a
            // definition the user picks from the drawing's block names.
            _Settings = Properties.Settings.Default;
            _myInit();

            // Lock the document
            using (_doc.LockDocument())
            {
                PromptSelectionResult _SelRes = _ed.SelectImplied();
                ObjectIdCollection _IDFromSelection = _SelRes.dtToObjectIdCollection();

                // Check the blocks to update...
                using (Transaction _lTransaction = _db.TransactionManager.StartTransaction())
                {
                    bool _doEdit = true;
                    string _BlockName = "";
                    ObjectId _ActiveBlockTableRecordID = ObjectId.Null;
                    // Same single-definition check as in RunToolRename; _BlockName ends as the
                    // last reference's name and becomes the list's preselected entry.
                    foreach (ObjectId _BlkRef in _IDFromSelection)
                    {
                        ObjectId _OriBTR = ObjectId.Null;
                        using (BlockReference lBlockRef = (BlockReference)_lTransaction.GetObject(_BlkRef, OpenMode.ForRead))
                        {
                            _BlockName = lBlockRef.dtGetName(_lTransaction);
                            _OriBTR = (ObjectId)lBlockRef.BlockTableRecord;

                            if (lBlockRef.IsDynamicBlock)
                            {
                                _OriBTR = lBlockRef.DynamicBlockTableRecord;
                            }
                        }

                        if (_ActiveBlockTableRecordID == ObjectId.Null)
                        {
                            _ActiveBlockTableRecordID = _OriBTR;
                        }

                        if (_OriBTR != _ActiveBlockTableRecordID)
                        {
                            Application.ShowAlertDialog(Resources.Res.selectSameNamedReferences);
                            _doEdit = false;
                            break;
                        }
                    }


                    if (_doEdit && _ActiveBlockTableRecordID != ObjectId.Null)
                    {
                        // Ask for new block name...
                        List<object> BlockNameList = new List<object>();
                        foreach (string _bN in _db.dtGetBlockNames(_lTransaction, false))
                        {
                            BlockNameList.Add(_bN);
                        }
                        // Sort on object items uses each string's own comparison, so the names
                        // appear in culture-sensitive alphabetical order.
                        BlockNameList.Sort();

                        string _BlockNewName = _BlockName;
                        bool Loop = true;

                        // Null from the combo list means cancel. There is no retry here; Loop only
                        // records whether to go on.
                        object _SelectedName = _ed.dtCombolist(Resources.Res.Blockreplace, Resources.Res.ReplaceNewName, BlockNameList, _BlockNewName);
                        if (_SelectedName == null)
                        {
                            Loop = false;
                        }
                        else
                        {
                            _BlockNewName = _SelectedName.ToString();
                        }

                        if (Loop)
                        {
                            // The picked name is looked up once, and the id is reused for every
                            // reference.
                            ObjectId _NewBTR = _db.dtGetBlockTableRecordId(_lTransaction, _BlockNewName);

                            foreach (ObjectId _BlkRef in _IDFromSelection)
                            {
                                // openErased false and forceOpenOnLockedLayer true, so references
                                // on locked layers are still opened for write.
                                using (BlockReference lBlockRef = (BlockReference)_lTransaction.GetObject(_BlkRef, OpenMode.ForWrite, false, true))
                                {
                                    if (lBlockRef.IsDynamicBlock)
                                    {
                                        // ResetBlock returns a dynamic reference to its default
                                        // property values before it is pointed at a different
                                        // definition.
                                        lBlockRef.ResetBlock();
                                    }

                                    // Only the definition id changes; position and other reference
                                    // properties are not touched. dtAttsync is then called on the
                                    // reference within the same transaction.
                                    lBlockRef.BlockTableRecord = _NewBTR;
                                    lBlockRef.dtAttsync(_lTransaction, true);
                                }
                            }
                        }
                        else
                        {
                            // A cancelled pick leaves the transaction uncommitted.
                            _doEdit = false;
                        }
                    }

                    // Commit all Changes. If there was an earlier exception nothing will have happened
                    if (_doEdit)
                    {
                        _lTransaction.Commit();
                    }
                } // using
            } //lock
        }

        //START ======= Tool_Clone = ACCMCLONE =========================================================================
        public static void RunToolClone()
        {
            // Copies the shared definition under a new name and switches every selected reference
            // to the copy; the original definition and any references not selected stay as they
            // were.
            _Settings = Properties.Settings.Default;
            _myInit();

            // Lock the document
            using (_doc.LockDocument())
            {
                PromptSelectionResult _SelRes = _ed.SelectImplied();
                ObjectIdCollection _IDFromSelection = _SelRes.dtToObjectIdCollection();

                // Check the blocks to update...
                using (Transaction _lTransaction = _db.TransactionManager.StartTransaction())
                {
                    bool _doEdit = true;
                    string _BlockName = "";
                    ObjectId _ActiveBlockTableRecordID = ObjectId.Null;
                    // Same single-definition check as in the other commands.
                    foreach (ObjectId _BlkRef in _IDFromSelection)
                    {
                        ObjectId _OriBTR = ObjectId.Null;
                        using (BlockReference lBlockRef = (BlockReference)_lTransaction.GetObject(_BlkRef, OpenMode.ForRead))
                        {
                            _BlockName = lBlockRef.dtGetName(_lTransaction);
                            _OriBTR = (ObjectId)lBlockRef.BlockTableRecord;

                            if (lBlockRef.IsDynamicBlock)
                            {
                                _OriBTR = lBlockRef.DynamicBlockTableRecord;
                            }
                        }

                        if (_ActiveBlockTableRecordID == ObjectId.Null)
                        {
                            _ActiveBlockTableRecordID = _OriBTR;
                        }

                        if (_OriBTR != _ActiveBlockTableRecordID)
                        {
                            Application.ShowAlertDialog(Resources.Res.selectSameNamedReferences);
                            _doEdit = false;
                            break;
                        }
                    }


                    if (_doEdit && _ActiveBlockTableRecordID != ObjectId.Null)
                    {
                        string _BlockNewName = _BlockName;
                        bool Loop = true;
                        while (Loop)
                        {
                            // Unlike in the rename command, the box allows only 31 characters, and
                            // the length is checked again below.
                            _BlockNewName = _ed.dtGetStringEditBox(Resources.Res.BlockRename, Resources.Res.insertNewName + _BlockName, _BlockNewName, 31);

                            if (_BlockNewName == null)
                            {
                                Loop = false;
                                _BlockNewName = null;
                                break;
                            }

                            // A name of 32 or more characters raises an alert and sets the name to
                            // null while Loop stays true, so the box reopens with null as its
                            // starting text.
                            if (_BlockNewName.Length >= 32)
                            {
                                Application.ShowAlertDialog(Resources.Res.NameToLong);
                                _BlockNewName = null;
                            }
                            else
                            {
                                // RULES:
                                string lRepaired = SymbolUtilityServices.RepairPreExtendedSymbolName(_BlockNewName, false);
                                // Same character and duplicate checks as in RunToolRename.
                                if (_BlockNewName.Replace(" ", "_").ToUpper() == lRepaired)
                                {
                                    lRepaired = _BlockNewName;
                                }

                                Loop = lRepaired.ToUpper() != _BlockNewName.ToUpper();
                                if (Loop == true)
                                {
                                    Application.ShowAlertDialog(Resources.Res.wrongCharacter);
                                }
                                else if (Loop == false)
                                {
                                    Loop = _db.dtBlockExists(_lTransaction, _BlockNewName, false);

                                    if (Loop)
                                    {
                                        Application.ShowAlertDialog(Resources.Res.BlockExists);
                                    }
                                }
                            }
                        }

                        if (_BlockNewName != null)
                        {
                            // Change Data
                            using (BlockTableRecord lBlockTableRecord = (BlockTableRecord)_lTransaction.GetObject(_ActiveBlockTableRecordID, OpenMode.ForWrite))
                            {
                                // The original definition is open for write while
                                // dtCloneBlockTableRecord makes the copy; the id it returns is the
                                // one the references are switched to.
                                ObjectId _NewBlockTableRecordID = lBlockTableRecord.dtCloneBlockTableRecord(_lTransaction, _BlockNewName);

                                foreach (ObjectId _BlkRef in _IDFromSelection)
                                {
                                    using (BlockReference lBlockRef = (BlockReference)_lTransaction.GetObject(_BlkRef, OpenMode.ForWrite, false, true))
                                    {
                                        if (lBlockRef.IsDynamicBlock)
                                        {
                                            lBlockRef.ResetBlock();
                                        }
                                        // Each reference, reset first if it is dynamic, now points
                                        // at the copy; unlike in RunToolReplace, no dtAttsync call
                                        // follows.
                                        lBlockRef.BlockTableRecord = _NewBlockTableRecordID;
                                    }
                                }
                            }
                        }
                        else
                        {
                            _doEdit = false;
                        }
                    }

                    // Commit all Changes. If there was an earlier exception nothing will have happened
                    if (_doEdit)
                    {
                        _lTransaction.Commit();
                    }
                } // using
            } //lock
        }

        //START ======= Tool_ToXREF =========================================================================
        public static void RunToolToXRef(bool _AsXRef)
        {
            // Exports the selected objects to a drawing file the user picks. The file name without
            // its extension must also be a valid block name that is not already in use, and
            // _AsXRef is passed as both flag arguments of dtToXRef.
            _Settings = Properties.Settings.Default;
            _myInit();

            // Lock the document
            using (_doc.LockDocument())
            {
                // There is no single-definition check here; the selection is passed on as a whole.
                PromptSelectionResult _SelRes = _ed.SelectImplied();
                ObjectIdCollection _IDFromSelection = _SelRes.dtToObjectIdCollection();

                using (Transaction _lTransaction = _db.TransactionManager.StartTransaction())
                {
                    //--------------------- getting name of the output file
                    string _exportDrawingPath = "";
                    string _BlockNewName = "";
                    bool Loop = true;
                    while (Loop)
                    {
                        // The suggested file is the drawing name with ".dwg" replaced,
                        // case-sensitively, by "_XREF.dwg": "Plan.dwg" gives "Plan_XREF.dwg",
                        // while "PLAN.DWG" is left as it is.
                        _exportDrawingPath = StandardDialogs.dtSaveFileDialog(Assembly.GetExecutingAssembly(), StandardFileExtensions.AutoCADDrawing, _doc.Name.Replace(".dwg", "_XREF.dwg"));
                        // Null or empty from the dialog means cancel: the name becomes null and
                        // nothing is exported.
                        if (_exportDrawingPath == null || _exportDrawingPath == "")
                        {
                            Loop = false;
                            _BlockNewName = null;
                            break;
                        }

                        System.IO.FileInfo f1 = new System.IO.FileInfo(_exportDrawingPath);
                        // Drops the last four characters, which assumes an extension such as
                        // ".dwg": "Plan_XREF.dwg" gives the block name "Plan_XREF".
                        _BlockNewName = f1.Name.Substring(0, (f1.Name.Length - 4));

                        // A name that is too long raises an alert and sets the name to null while
                        // Loop stays true, so the save dialog opens again.
                        if (_BlockNewName.Length >= 32)
                        {
                            Application.ShowAlertDialog(Resources.Res.NameToLong);
                            _BlockNewName = null;
                        }
                        else
                        {
                            // RULES:
                            string lRepaired = SymbolUtilityServices.RepairPreExtendedSymbolName(_BlockNewName, false);
                            // Spaces are compared as underscores, matching how the repair treats
                            // them.
                            if (_BlockNewName.Replace(" ", "_").ToUpper() == lRepaired)
                            {
                                lRepaired = _BlockNewName;
                            }

                            Loop = lRepaired.ToUpper() != _BlockNewName.ToUpper();
                            if (Loop == true)
                            {
                                Application.ShowAlertDialog(Resources.Res.wrongCharacter);
                            }
                            else if (Loop == false)
                            {
                                // If a block already has the file's name, the user is sent back to
                                // the save dialog.
                                Loop = _db.dtBlockExists(_lTransaction, _BlockNewName, false);

                                if (Loop)
                                {
                                    Application.ShowAlertDialog(Resources.Res.BlockExists);
                                }
                            }
                        }
                    }


                    if (_BlockNewName != null)
                    {
                        // Runs only with a name that passed every check; the path is passed on,
                        // but the name derived from it is not.
                        _IDFromSelection.dtToXRef(_exportDrawingPath, _AsXRef, _AsXRef);
                    }

                    // Unlike in the other commands, this commit always runs, even after a cancel.
                    _lTransaction.Commit();
                }
            }
        }
        #endregion
    }
}
