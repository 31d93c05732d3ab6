/*
 * A progress window. The caller adds one row per job with AddItem, then calls PerformStep once per
 * finished job. PerformStep marks the current row done or failed, moves the row pointer on and
 * updates the total, finished and error counters in the status strip. One progress bar serves two
 * purposes: AddItem and PerformStep set its maximum to the row count, while InitProgress,
 * PerformProgressStep and CloseProgress reuse it for a finer sub-progress inside one job and show
 * or hide its panel. Row icons use the image keys wait, work, done and error. Finish turns the
 * control box back on, which starts disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AcObjectExtensions.StatusDialog
{
    public class StatusWindow : Form
    {

        /// <summary>
        /// Number of rows added; it is also the main bar maximum and the first status-strip number.
        /// </summary>
        private int _Gesamt = 0;
        /// <summary>
        /// Counts every PerformStep call, with or without error; it is not capped, only the bar
        /// value is clamped to _Gesamt.
        /// </summary>
        private int _Finished = 0;
        /// <summary>
        /// The part of _Finished that ended with an error.
        /// </summary>
        private int _FinishedWithFehler = 0;
        /// <summary>
        /// Key of the row being worked on; starts at 0, the first row added.
        /// </summary>
        private int _CurrentIndex = 0;
        
        /// <summary>
        /// Rows keyed by insertion order 0, 1, 2 and so on, because AddItem uses the current count
        /// as the key; SetStatus and PerformStep look rows up here.
        /// </summary>
        private Dictionary<int, ListViewItem> _Items;

        /// <summary>
        /// Each argument is trimmed, so none may be null. A blank one keeps the designer text for
        /// the caption, header label or column header. Unlike the single-title constructor, this
        /// window is not kept on top.
        /// </summary>
        public StatusWindow(string _DialogTitle, string _Title, string _TabTitle)
            : base()
        {
            InitializeComponent();
            this.Status_Gesamt.Text = "0";
            this.Status_Finished.Text = "0";
            this.Status_FinishedError.Text = "0";
            this.Height = 200;
            this.Width = 200;
            this._Items = new Dictionary<int, ListViewItem>();
            if (_DialogTitle.Trim() != "") this.Text = _DialogTitle;
            if (_Title.Trim() != "") this.lbl_Tool.Text = _Title;
            if (_TabTitle.Trim() != "") this.lvw.Columns[0].Text = _TabTitle;
            this.TopMost = false;
        }

        /// <summary>
        /// Sets only the header text and keeps the window on top; the status-strip labels keep
        /// their designer texts until a later call writes numbers into them.
        /// </summary>
        public StatusWindow(string _Title)
            : base()
        {
            InitializeComponent();
            this.Height = 200;
            this._Items = new Dictionary<int, ListViewItem>();
            this.lbl_Tool.Text = _Title;
            this.TopMost = true;
        }

        public void AddItem(string _Item)
        {
            this.AddItem(_Item,0);
        }

        /// <summary>
        /// Appends a row in the wait state and grows the form to fit it. Example: on the first call
        /// with "A" the counter becomes 1, the bar maximum 1, and the row gets key 0 with "0" in
        /// its second column. _Max is stored in Tag, and SetStatus(int, int) casts it back to int.
        /// </summary>
        public void AddItem(string _Item,int _Max)
        {
            this._Gesamt++;
            this.prg.Maximum = this._Gesamt;
            this.Status_Gesamt.Text = this._Gesamt.ToString();
            ListViewItem _added = new ListViewItem(_Item, "wait");
            _added.Tag = _Max;
            _added.SubItems.Add(this._Items.Count.ToString());
            this._Items.Add(this._Items.Count, _added);
            this.lvw.Items.Add(_added);
            // The first row's bounds set the growth steps: twice its height per vertical step, and
            // its width plus one per horizontal step.
            System.Drawing.Rectangle _firstItem = lvw.Items[0].Bounds;
            // Height limit: the space from the form's top edge to the bottom of the primary
            // screen, less 50 pixels.
            int _MaxPossibleHeight = Screen.PrimaryScreen.Bounds.Height - Location.Y - 50;
            Height = _MaxPossibleHeight;

            // Scrollbar visibility is read from the native window style after each resize, because
            // the list view decides for itself which bars to show.
            ScrollBars _Scroller = GetVisibleScrollbars(this.lvw);
            while (((_Scroller == ScrollBars.Both) || (_Scroller == ScrollBars.Vertical)) && (_MaxPossibleHeight > this.Height))
            {
                this.Height = this.Height + (_firstItem.Height * 2);
                _Scroller = GetVisibleScrollbars(this.lvw);
            }
            _Scroller = GetVisibleScrollbars(this.lvw);
            // If a vertical bar still shows, the view switches to List, which arranges items in
            // columns rather than one tall column.
            if ((_Scroller == ScrollBars.Both) || (_Scroller == ScrollBars.Vertical))
            {
                lvw.View = View.List;
            }
            _Scroller = GetVisibleScrollbars(this.lvw);
            // Then the form widens while a horizontal bar shows, bounded by the limit computed
            // above.
            while (((_Scroller == ScrollBars.Both) || (_Scroller == ScrollBars.Horizontal)) && (_MaxPossibleHeight > this.Width))
            {
                this.Width = this.Width + _firstItem.Width+1;
                _Scroller = GetVisibleScrollbars(this.lvw);
            }
        }

        /// <summary>
        /// Reuses the _Max stored with the row; an unknown index is ignored.
        /// </summary>
        public void SetStatus(int _Index, int _Status)
        {
            if (this._Items.ContainsKey(_Index))
            {
                this.SetStatus(_Index, _Status,(int)this._Items[_Index].Tag);
            }
        }

        public void SetStatus(int _Index, int _Status, int _Max)
        {
            if (this._Items.ContainsKey(_Index))
            {
                ListViewItem _toUpdate = this._Items[_Index];
                // -2 shows the error icon, -1 the done icon, and any other value the work icon.
                switch (_Status)
                {
                    case -2: 
                        _toUpdate.ImageKey = "error";
                        break;
                    case -1:
                        _toUpdate.ImageKey = "done";
                        break;
                    default:
                        _toUpdate.ImageKey = "work";
                        break;
                }
                // Scrolls so the changed row is the top visible row, then repaints the list at
                // once.
                lvw.TopItem = _toUpdate;
                this.lvw.Update();
                this.lvw.PerformLayout();
            }
        }

        /// <summary>
        /// Starts a sub-progress for the current row: marks it as in work, shows the bar panel and
        /// resets the bar to 0 of _Max. The bar keeps this maximum until the next AddItem or
        /// PerformStep sets it back to the row count.
        /// </summary>
        public void InitProgress(int _Max)
        {
            if (this._Items.ContainsKey(_CurrentIndex))
            {
                this.SetStatus(_CurrentIndex, 0);
            }
            this.pnl_progress.Visible = true;
            this.prg.Maximum = _Max;
            this.prg.Value = 0;
            this.prg.Step = 1;
            // Update paints pending changes at once instead of waiting for the message loop.
            this.Update();
            System.Threading.Thread.Sleep(10);
        }

        /// <summary>
        /// Advances the sub-progress by the step of 1 set in InitProgress; ProgressBar stops at its
        /// maximum, so extra calls leave it full.
        /// </summary>
        public void PerformProgressStep()
        {
            this.prg.PerformStep();
            this.prg.Update();
            this.prg.PerformLayout(); 
            this.Update();
            System.Threading.Thread.Sleep(10);
        }

        /// <summary>
        /// Hides the bar panel; the bar keeps its value and maximum.
        /// </summary>
        public void CloseProgress()
        {
            this.pnl_progress.Visible = false;
            this.Update();
            System.Threading.Thread.Sleep(10);
        }

        /// <summary>
        /// Ends the current row as done.
        /// </summary>
        public void PerformStep()
        {
            this.PerformStep(false);
        }

        /// <summary>
        /// Closes the current row as done or failed and moves on only if a next row exists. On the
        /// last row the index stays put, so a further call marks that row again while the counters
        /// still rise and the bar stays full.
        /// </summary>
        public void PerformStep(bool _EndWithError)
        {
            this._Finished++;
            this.Status_Finished.Text = this._Finished.ToString();
            // The maximum is restored to the row count in case InitProgress changed it. The value
            // is clamped because _Finished can pass _Gesamt: with 3 rows and 4 calls the value
            // stays 3.
            this.prg.Maximum = this._Gesamt;
            this.prg.Value = Math.Min(_Finished, this._Gesamt);
            if (_EndWithError)
            {
                this._FinishedWithFehler++;
                this.Status_FinishedError.Text = this._FinishedWithFehler.ToString();
            }
            int _Status = _EndWithError ? -2 : -1;
            if (this._Items.ContainsKey(_CurrentIndex))
            {
                this.SetStatus(_CurrentIndex, _Status);
                // The next row switches to the work icon right away.
                if (this._Items.ContainsKey(_CurrentIndex+1))
                {
                    this._CurrentIndex++;
                    this.SetStatus(_CurrentIndex, 0);
                }
                this.Update();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Restores the control box that InitializeComponent turns off, so the user can close the
        /// window.
        /// </summary>
        public void Finish()
        {
            this.ControlBox = true;
            this.Update();
        }

        /// <summary>
        /// Reads WS_HSCROLL and WS_VSCROLL from the control's window style and maps the pair to a
        /// ScrollBars value. Reading Handle creates the native window if it does not exist yet.
        /// </summary>
        protected static ScrollBars GetVisibleScrollbars(Control ctl)
        {
            int wndStyle = Win32.GetWindowLong(ctl.Handle, Win32.GWL_STYLE);            

            bool hsVisible = ((wndStyle & Win32.WS_HSCROLL) != 0);
            bool vsVisible = ((wndStyle & Win32.WS_VSCROLL) != 0);
            if (hsVisible)
            {
                if (!vsVisible)
                {
                    return ScrollBars.Horizontal;
                }
                else
                {
                    return ScrollBars.Both;
                }

            }
            else
            {
                if (!vsVisible)
                {
                    return ScrollBars.None;
                }
                return ScrollBars.Vertical;
            }
        }

        #region Initialisierung

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView lvw;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ImageList smallIcons;
        private System.Windows.Forms.Panel pnl_Header;
        private System.Windows.Forms.Label lbl_Tool;
        private System.Windows.Forms.Panel pnl_Steps;
        private System.Windows.Forms.Panel pnl_progress;
        private System.Windows.Forms.ProgressBar prg;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel Status_Gesamt;
        private System.Windows.Forms.ToolStripStatusLabel Status_Finished;
        private System.Windows.Forms.ToolStripStatusLabel Status_FinishedError;

        /// <summary>
        /// Disposes the container that owns the image list, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: the header sits on top, the status strip and progress panel at the bottom, and
        /// the list fills the rest. The image list keys set here are the ones AddItem and SetStatus
        /// use.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusWindow));
            this.lvw = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.smallIcons = new System.Windows.Forms.ImageList(this.components);
            this.pnl_Header = new System.Windows.Forms.Panel();
            this.lbl_Tool = new System.Windows.Forms.Label();
            this.pnl_Steps = new System.Windows.Forms.Panel();
            this.pnl_progress = new System.Windows.Forms.Panel();
            this.prg = new System.Windows.Forms.ProgressBar();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.Status_Gesamt = new System.Windows.Forms.ToolStripStatusLabel();
            this.Status_Finished = new System.Windows.Forms.ToolStripStatusLabel();
            this.Status_FinishedError = new System.Windows.Forms.ToolStripStatusLabel();
            this.pnl_Header.SuspendLayout();
            this.pnl_Steps.SuspendLayout();
            this.pnl_progress.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lvw
            // 
            this.lvw.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvw.Location = new System.Drawing.Point(0, 0);
            this.lvw.Name = "lvw";
            this.lvw.Size = new System.Drawing.Size(184, 179);
            this.lvw.SmallImageList = this.smallIcons;
            this.lvw.TabIndex = 0;
            this.lvw.UseCompatibleStateImageBehavior = false;
            this.lvw.UseWaitCursor = true;
            this.lvw.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Bearbeitung - Steps";
            this.columnHeader1.Width = 403;
            // 
            // smallIcons
            // 
            this.smallIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallIcons.ImageStream")));
            this.smallIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.smallIcons.Images.SetKeyName(0, "wait");
            this.smallIcons.Images.SetKeyName(1, "done");
            this.smallIcons.Images.SetKeyName(2, "error");
            this.smallIcons.Images.SetKeyName(3, "work");
            // 
            // pnl_Header
            // 
            this.pnl_Header.Controls.Add(this.lbl_Tool);
            this.pnl_Header.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl_Header.Location = new System.Drawing.Point(0, 0);
            this.pnl_Header.Name = "pnl_Header";
            this.pnl_Header.Size = new System.Drawing.Size(184, 32);
            this.pnl_Header.TabIndex = 1;
            this.pnl_Header.UseWaitCursor = true;
            // 
            // lbl_Tool
            // 
            this.lbl_Tool.AutoSize = true;
            this.lbl_Tool.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_Tool.Location = new System.Drawing.Point(7, 7);
            this.lbl_Tool.Name = "lbl_Tool";
            this.lbl_Tool.Size = new System.Drawing.Size(196, 20);
            this.lbl_Tool.TabIndex = 0;
            this.lbl_Tool.Text = "CALVEREX-Schriftfeld-Tausch";
            this.lbl_Tool.UseWaitCursor = true;
            // 
            // pnl_Steps
            // 
            this.pnl_Steps.Controls.Add(this.lvw);
            this.pnl_Steps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_Steps.Location = new System.Drawing.Point(0, 32);
            this.pnl_Steps.Name = "pnl_Steps";
            this.pnl_Steps.Size = new System.Drawing.Size(184, 179);
            this.pnl_Steps.TabIndex = 2;
            this.pnl_Steps.UseWaitCursor = true;
            // 
            // pnl_progress
            // 
            this.pnl_progress.Controls.Add(this.prg);
            this.pnl_progress.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_progress.Location = new System.Drawing.Point(0, 211);
            this.pnl_progress.Name = "pnl_progress";
            this.pnl_progress.Size = new System.Drawing.Size(184, 18);
            this.pnl_progress.TabIndex = 3;
            this.pnl_progress.UseWaitCursor = true;
            // 
            // prg
            // 
            this.prg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.prg.Location = new System.Drawing.Point(0, 0);
            this.prg.Name = "prg";
            this.prg.Size = new System.Drawing.Size(184, 18);
            this.prg.TabIndex = 0;
            this.prg.UseWaitCursor = true;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Status_Gesamt,
            this.Status_Finished,
            this.Status_FinishedError});
            this.statusStrip1.Location = new System.Drawing.Point(0, 229);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(184, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            this.statusStrip1.UseWaitCursor = true;
            // 
            // Status_Gesamt
            // 
            this.Status_Gesamt.Name = "Status_Gesamt";
            this.Status_Gesamt.Size = new System.Drawing.Size(53, 17);
            this.Status_Gesamt.Text = "GESAMT";
            // 
            // Status_Finished
            // 
            this.Status_Finished.Name = "Status_Finished";
            this.Status_Finished.Size = new System.Drawing.Size(60, 17);
            this.Status_Finished.Text = "Bearbeitet";
            // 
            // Status_FinishedError
            // 
            this.Status_FinishedError.Name = "Status_FinishedError";
            this.Status_FinishedError.Size = new System.Drawing.Size(57, 17);
            this.Status_FinishedError.Text = "MitFehler";
            // 
            // StatusWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(184, 251);
            this.ControlBox = false;
            this.Controls.Add(this.pnl_Steps);
            this.Controls.Add(this.pnl_progress);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.pnl_Header);
            this.Name = "StatusWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Programm-Status";
            this.UseWaitCursor = true;
            this.pnl_Header.ResumeLayout(false);
            this.pnl_Header.PerformLayout();
            this.pnl_Steps.ResumeLayout(false);
            this.pnl_progress.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion



    }

    /// <summary>
    /// P/Invoke access to GetWindowLong and the style bits GetVisibleScrollbars tests; GWL_STYLE
    /// selects the window style word.
    /// </summary>
    public class Win32
    {
        public const int GWL_STYLE = -16;
        public const int WS_VSCROLL = 0x200000;
        public const int WS_HSCROLL = 0x100000; 

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        internal static extern int GetWindowLong(IntPtr hWnd, int nIndex); 
    }
}
