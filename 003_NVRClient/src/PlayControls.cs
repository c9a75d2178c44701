/*
 * A playback panel of eight transport buttons and a month calendar for a video client. A button
 * click turns into a PLAYCTRL value held in m_CtrlStatus, and that value is raised through
 * Event_btnPlayControl as the event's sender. MarkingCalendar marks the days of the shown month
 * that have data and keeps one flag per day in m_byDays. A calendar day click is forwarded only if
 * its flag is set, no load is in progress and SelectDate is not changing the selection in code.
 * Skin images come from the main window's skins folder.
 */
namespace NVRClient {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using Pabo.Calendar;

    public class PlayControls : UserControl {
        private IContainer components;
        private Button btnPlay;
        private Button btnFast;
        private Button btnSlow;
        private Button btnNext;
        private Pabo.Calendar.MonthCalendar monthCalendar1;
        private EventHandler monthChangedHandler;
        private EventHandler daySelectedHandler;
        private EventHandler playControlHandler;
        private Button btnPrev;
        private Button btnStop;
        private Button btnBack;
        private Button btnNextS;
        /// <summary>
        /// The button last clicked, compared by reference against each button field.
        /// </summary>
        private object m_pCtrl;
        /// <summary>
        /// Playback state last chosen. Play and Back act as toggles against it, and a month change
        /// resets it to STOP.
        /// </summary>
        private PLAYCTRL m_CtrlStatus = PLAYCTRL.STOP;
        /// <summary>
        /// One flag per day of the month, indexed by day minus one, copied from MarkingCalendar.
        /// Zero means a click on that day is ignored.
        /// </summary>
        private byte[] m_byDays;
        /// <summary>
        /// Set only while SelectDate runs, so a selection made in code is not raised as
        /// Event_DaySelected.
        /// </summary>
        private bool m_bNoSendEvent;
        /// <summary>
        /// Last day accepted by the day handler, restored when a click arrives during a load.
        /// </summary>
        private DateTime dtPrev;
        /// <summary>
        /// Counts the warnings shown for clicks made during a load, in the range 0 to 3.
        /// </summary>
        private int msgShowCount;
        /// <summary>
        /// Sent boxed as the sender of Event_btnPlayControl, so handlers cast the sender back to
        /// this enum.
        /// </summary>
        public enum PLAYCTRL {
            PLAY = 0,
            STOP = 1,
            FAST = 2,
            SLOW = 3,
            NEXT = 4,
            PREV_I = 5,
            BACK = 6,
            NEXT_I = 7,
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NVRClient.PlayControls));
            this.btnPlay = new System.Windows.Forms.Button();
            this.btnFast = new System.Windows.Forms.Button();
            this.btnSlow = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnPrev = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNextS = new System.Windows.Forms.Button();
            this.monthCalendar1 = new Pabo.Calendar.MonthCalendar();
            this.SuspendLayout();
            // 
            // btnPlay
            // 
            this.btnPlay.Image = ((System.Drawing.Image)(resources.GetObject("btnPlay.Image")));
            this.btnPlay.Location = new System.Drawing.Point(134, 5);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(39, 36);
            this.btnPlay.TabIndex = 0;
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new System.EventHandler(this.btnPlayCtrl_Click);
            // 
            // btnFast
            // 
            this.btnFast.Image = ((System.Drawing.Image)(resources.GetObject("btnFast.Image")));
            this.btnFast.Location = new System.Drawing.Point(176, 5);
            this.btnFast.Name = "btnFast";
            this.btnFast.Size = new System.Drawing.Size(39, 36);
            this.btnFast.TabIndex = 0;
            this.btnFast.UseVisualStyleBackColor = true;
            this.btnFast.Click += new System.EventHandler(this.btnPlayCtrl_Click);
            // 
            // btnSlow
            // 
            this.btnSlow.Image = ((System.Drawing.Image)(resources.GetObject("btnSlow.Image")));
            this.btnSlow.Location = new System.Drawing.Point(8, 5);
            this.btnSlow.Name = "btnSlow";
            this.btnSlow.Size = new System.Drawing.Size(39, 36);
            this.btnSlow.TabIndex = 0;
            this.btnSlow.UseVisualStyleBackColor = true;
            this.btnSlow.Click += new System.EventHandler(this.btnPlayCtrl_Click);
            // 
            // btnNext
            // 
            this.btnNext.Image = ((System.Drawing.Image)(resources.GetObject("btnNext.Image")));
            this.btnNext.Location = new System.Drawing.Point(134, 47);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(39, 36);
            this.btnNext.TabIndex = 0;
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnPlayCtrl_Click);
            // 
            // btnPrev
            // 
            this.btnPrev.Image = ((System.Drawing.Image)(resources.GetObject("btnPrev.Image")));
            this.btnPrev.Location = new System.Drawing.Point(50, 47);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(39, 36);
            this.btnPrev.TabIndex = 1;
            this.btnPrev.UseVisualStyleBackColor = true;
            this.btnPrev.Click += new System.EventHandler(this.btnPlayCtrl_Click);
            // 
            // btnStop
            // 
            this.btnStop.Image = ((System.Drawing.Image)(resources.GetObject("btnStop.Image")));
            this.btnStop.Location = new System.Drawing.Point(92, 5);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(39, 36);
            this.btnStop.TabIndex = 2;
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnPlayCtrl_Click);
            // 
            // btnBack
            // 
            this.btnBack.Image = ((System.Drawing.Image)(resources.GetObject("btnBack.Image")));
            this.btnBack.Location = new System.Drawing.Point(50, 5);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(39, 36);
            this.btnBack.TabIndex = 3;
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnPlayCtrl_Click);
            // 
            // btnNextS
            // 
            this.btnNextS.Image = ((System.Drawing.Image)(resources.GetObject("btnNextS.Image")));
            this.btnNextS.Location = new System.Drawing.Point(92, 47);
            this.btnNextS.Name = "btnNextS";
            this.btnNextS.Size = new System.Drawing.Size(39, 36);
            this.btnNextS.TabIndex = 4;
            this.btnNextS.UseVisualStyleBackColor = true;
            this.btnNextS.Click += new System.EventHandler(this.btnPlayCtrl_Click);
            // 
            // monthCalendar1
            //
            this.monthCalendar1.ActiveMonth.Month = 9;
            this.monthCalendar1.ActiveMonth.Year = 2011;
            this.monthCalendar1.Footer.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.monthCalendar1.Footer.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.monthCalendar1.Footer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.monthCalendar1.Footer.TextColor = System.Drawing.Color.Gainsboro;
            this.monthCalendar1.Header.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.monthCalendar1.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold);
            this.monthCalendar1.Header.TextColor = System.Drawing.Color.White;
            this.monthCalendar1.ImageList = null;
            this.monthCalendar1.Location = new System.Drawing.Point(6, 90);
            this.monthCalendar1.MaxDate = new System.DateTime(2100, 9, 15, 0, 0, 0, 0);
            this.monthCalendar1.MinDate = new System.DateTime(2001, 9, 15, 11, 44, 18, 204);
            this.monthCalendar1.Month.BackgroundImage = null;
            this.monthCalendar1.Month.Colors.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.monthCalendar1.Month.Colors.Days.BackColor1 = System.Drawing.Color.Transparent;
            this.monthCalendar1.Month.Colors.Days.Date = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(235)))), ((int)(((byte)(235)))));
            this.monthCalendar1.Month.Colors.Days.Text = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(235)))), ((int)(((byte)(235)))));
            this.monthCalendar1.Month.Colors.Focus.BackColor = System.Drawing.Color.DarkBlue;
            this.monthCalendar1.Month.Colors.Focus.Border = System.Drawing.Color.Yellow;
            this.monthCalendar1.Month.Colors.Selected.BackColor = System.Drawing.Color.DarkBlue;
            this.monthCalendar1.Month.Colors.Selected.Border = System.Drawing.Color.Yellow;
            this.monthCalendar1.Month.Colors.Weekend.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.monthCalendar1.Month.Colors.Weekend.Date = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(55)))), ((int)(((byte)(33)))));
            this.monthCalendar1.Month.Colors.Weekend.Saturday = false;
            this.monthCalendar1.Month.DateFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.monthCalendar1.Month.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.monthCalendar1.Name = "monthCalendar1";
            this.monthCalendar1.SelectionMode = Pabo.Calendar.mcSelectionMode.One;
            this.monthCalendar1.SelectTrailingDates = false;
            this.monthCalendar1.ShowToday = false;
            this.monthCalendar1.ShowTrailingDates = false;
            this.monthCalendar1.Size = new System.Drawing.Size(213, 170);
            this.monthCalendar1.TabIndex = 1;
            this.monthCalendar1.Weekdays.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.monthCalendar1.Weekdays.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F);
            this.monthCalendar1.Weekdays.TextColor = System.Drawing.Color.White;
            this.monthCalendar1.Weeknumbers.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            // 
            // PlayControls
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.Controls.Add(this.monthCalendar1);
            this.Controls.Add(this.btnNextS);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnSlow);
            this.Controls.Add(this.btnFast);
            this.Controls.Add(this.btnPlay);
            this.Name = "PlayControls";
            this.Size = new System.Drawing.Size(223, 270);
            this.Load += new System.EventHandler(this.PlayControls_Load);
            this.Resize += new System.EventHandler(this.PlayControls_Resize);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Handlers are kept in private fields so the class can test them for null and call them
        /// directly.
        /// </summary>
        public event EventHandler Event_MonthChanged {
            add {
                this.monthChangedHandler = (EventHandler)Delegate.Combine(this.monthChangedHandler, value);
            }
            remove {
                this.monthChangedHandler = (EventHandler)Delegate.Remove(this.monthChangedHandler, value);
            }
        }

        public event EventHandler Event_DaySelected {
            add {
                this.daySelectedHandler = (EventHandler)Delegate.Combine(this.daySelectedHandler, value);
            }
            remove {
                this.daySelectedHandler = (EventHandler)Delegate.Remove(this.daySelectedHandler, value);
            }
        }

        public event EventHandler Event_btnPlayControl {
            add {
                this.playControlHandler = (EventHandler)Delegate.Combine(this.playControlHandler, value);
            }
            remove {
                this.playControlHandler = (EventHandler)Delegate.Remove(this.playControlHandler, value);
            }
        }

        /// <summary>
        /// m_byDays starts all zero, so every day is ignored until MarkingCalendar supplies flags.
        /// </summary>
        public PlayControls() {
            InitializeComponent();
            m_byDays = new byte[32];
            Array.Clear(m_byDays, 0, 32);
        }

        private void PlayControls_Load(object sender, EventArgs e) {
            LoadSkins();
 
            // The calendar handlers are attached at Load, after the skins, and the calendar is
            // then moved to the current month in place of the design-time month.
            monthCalendar1.DaySelected += new Pabo.Calendar.DaySelectedEventHandler(monthCalendar1_DaySelected);
            monthCalendar1.MonthChanged += new Pabo.Calendar.MonthChangedEventHandler(monthCalendar1_MonthChanged);
            monthCalendar1.ActiveMonth.Year = DateTime.Now.Year;
            monthCalendar1.ActiveMonth.Month = DateTime.Now.Month;
        }

        /// <summary>
        /// A null skins path keeps the embedded resource images. If a file fails to load, the
        /// images set before it stay and the rest keep their old ones, because the exception is
        /// swallowed.
        /// </summary>
        private void LoadSkins() {
            try {
                string dirSkins = Program.mainWnd.NVRCLIENT_SKINSPATH;
                if (dirSkins == null)
                    return;
                btnBack.Image = System.Drawing.Image.FromFile(dirSkins + "btnBack.Image.png");
                btnFast.Image = System.Drawing.Image.FromFile(dirSkins + "btnFast.Image.png");
                btnNext.Image = System.Drawing.Image.FromFile(dirSkins + "btnNext.Image.png");
                btnNextS.Image = System.Drawing.Image.FromFile(dirSkins + "btnNextS.Image.png");
                btnPlay.Image = System.Drawing.Image.FromFile(dirSkins + "btnPlay.Image.png");
                btnPrev.Image = System.Drawing.Image.FromFile(dirSkins + "btnPrev.Image.png");
                btnSlow.Image = System.Drawing.Image.FromFile(dirSkins + "btnSlow.Image.png");
                btnStop.Image = System.Drawing.Image.FromFile(dirSkins + "btnStop.Image.png");
            } catch (Exception) {}
        }

        private void monthCalendar1_MonthChanged(object sender, Pabo.Calendar.MonthChangedEventArgs e) {
            // A month change counts as a stop: listeners get STOP first and then the month-changed
            // event.
            m_CtrlStatus = PLAYCTRL.STOP;
            if (this.playControlHandler != null) {
                playControlHandler((object)m_CtrlStatus, e);
            }
            if (this.monthChangedHandler != null) {
                this.monthChangedHandler(sender, e);
            }
        }

        private void monthCalendar1_DaySelected(object sender, Pabo.Calendar.DaySelectedEventArgs e) {
            try {
                // While the main window is loading day data, a click shows a warning instead. On
                // the first click only (msgShowCount 0, then 1) the previous date is reselected.
                // The second and third clicks just warn, raising the count to 3. A fourth click
                // falls through, is handled normally and resets the count to 0.
                if (Program.mainWnd.getDayInfoLoading() == true && msgShowCount < 3) {
                    MessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG40"));
                    if (msgShowCount++ == 0) {
                        monthCalendar1.ClearSelection();
                        monthCalendar1.SelectDate(dtPrev);
                    }
                    return;
                }
                msgShowCount = 0;
                // Only the first selected day is used, since the calendar allows one selection.
                DateTime dtSel = DateTime.Parse(e.Days[0]);
                dtPrev = dtSel;
                // A day with no data stays selected but raises no event.
                if (m_byDays[dtSel.Day - 1] == 0) {
                    return;
                }
                DebugView.Out(dtSel.ToLongDateString() + " " + m_bNoSendEvent.ToString());
                if (this.daySelectedHandler != null && m_bNoSendEvent == false) {
                    this.daySelectedHandler(sender, e);
                }
            } catch (Exception ex) {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Restores the idle Play and Back images without changing m_CtrlStatus.
        /// </summary>
        public void resetPlayCtrl() {
            string dirSkins = Program.mainWnd.NVRCLIENT_SKINSPATH;
            btnPlay.Image = System.Drawing.Image.FromFile(dirSkins + "btnPlay.Image.png");
            btnBack.Image = System.Drawing.Image.FromFile(dirSkins + "btnBack.Image.png");
        }

        private void btnPlayCtrl_Click(object sender, EventArgs e) {
            if (sender == null)
                return;
            // Stored before the permission check, so m_pCtrl changes even when the main window
            // refuses control.
            m_pCtrl = sender;
            if (!Program.mainWnd.IsCanPlayCtrl())
                return;
            string dirSkins = Program.mainWnd.NVRCLIENT_SKINSPATH;
            // Any other button ends the Play or Back toggle, so its highlighted image is reset
            // first.
            if (!m_pCtrl.Equals(btnPlay))
                btnPlay.Image = System.Drawing.Image.FromFile(dirSkins + "btnPlay.Image.png");
            if (!m_pCtrl.Equals(btnBack))
                btnBack.Image = System.Drawing.Image.FromFile(dirSkins + "btnBack.Image.png");

            if (m_pCtrl.Equals(btnPlay)) {
                // Clicking Play again while playing does nothing and raises no event. Back behaves
                // the same way.
                if (m_CtrlStatus == PLAYCTRL.PLAY)
                    return;
                m_CtrlStatus = PLAYCTRL.PLAY;
                btnPlay.Image = System.Drawing.Image.FromFile(dirSkins + "btnPlay.Image2.png");
            } else if (m_pCtrl.Equals(btnFast)) {
                m_CtrlStatus = PLAYCTRL.FAST;
            } else if (m_pCtrl.Equals(btnNext)) {
                m_CtrlStatus = PLAYCTRL.NEXT_I;
            } else if (m_pCtrl.Equals(btnSlow)) {
                m_CtrlStatus = PLAYCTRL.SLOW;
            } else if (m_pCtrl.Equals(btnPrev)) {
                m_CtrlStatus = PLAYCTRL.PREV_I;
            } else if (m_pCtrl.Equals(btnStop)) {
                m_CtrlStatus = PLAYCTRL.STOP;
            } else if (m_pCtrl.Equals(btnBack)) {
                if (m_CtrlStatus == PLAYCTRL.BACK)
                    return;
                btnBack.Image = System.Drawing.Image.FromFile(dirSkins + "btnBack.Image2.png");
                m_CtrlStatus = PLAYCTRL.BACK;
            } else if (m_pCtrl.Equals(btnNextS)) {
                m_CtrlStatus = PLAYCTRL.NEXT;
            }

            if (this.playControlHandler != null) {
                playControlHandler((object)m_CtrlStatus, e);
            }
        }

        public void ResetCalendar() {
            monthCalendar1.ResetDateInfo();
            Array.Clear(m_byDays, 0, 32);
        }

        public void ClearSelectionCalendar() {
            monthCalendar1.ClearSelection();
        }

        private delegate void SafeMarkingCalendar(int nYear, int nMonth, byte[] byDay);
        /// <summary>
        /// Called from any thread. Off the UI thread it queues itself with BeginInvoke and returns
        /// at once. byDay needs at least 31 entries, with entry i standing for day i+1: a nonzero
        /// entry at 28 in a 28-day month makes the DateTime constructor throw, which is logged, and
        /// m_byDays keeps its old flags.
        /// </summary>
        public void MarkingCalendar(int nYear, int nMonth, byte[] byDay) {
            if (this.InvokeRequired) {
                SafeMarkingCalendar d = new SafeMarkingCalendar(MarkingCalendar);
                this.BeginInvoke(d, new object[] { nYear, nMonth, byDay });
                return;
            }
            if (byDay == null)
                return;
            try {
                int i = 0;
                bool bCal = false;
                // Earlier marks are cleared first, so the calendar shows only the marks from this
                // call.
                monthCalendar1.ResetDateInfo();
                monthCalendar1.ActiveMonth.Year = nYear;
                monthCalendar1.ActiveMonth.Month = nMonth;
                List<DateItem> dis = new List<DateItem>();
                for (i = 0; i < 31; i++) {
                    if (byDay[i] != 0) {
                        DateItem di = new DateItem();
                        di.Date = new DateTime(nYear, nMonth, i + 1);
                        di.BackColor1 = Color.DarkGray;
                        di.Enabled = true;
                        di.BoldedDate = true;
                        dis.Add(di);
                        bCal = true;
                        Console.WriteLine(di.Date.ToShortDateString());
                    }
                }
                if (bCal)
                    monthCalendar1.AddDateInfo(dis.ToArray());
                // The flags are copied only after marking succeeds. Index 31 of m_byDays is never
                // written.
                Array.Copy(byDay, m_byDays, 31);
                monthCalendar1.Refresh();
            } catch (Exception ex) {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private delegate void SafeSelectDate(DateTime dt);
        /// <summary>
        /// Runs synchronously through Invoke when called off the UI thread, so the flag below is
        /// set around the selection on the UI thread.
        /// </summary>
        public void SelectDate(DateTime dt) {
            if (this.InvokeRequired) {
                SafeSelectDate d = new SafeSelectDate(SelectDate);
                this.Invoke(d, new object[] { dt });
                return;
            }
            m_bNoSendEvent = true;
            monthCalendar1.ClearSelection();
            monthCalendar1.SelectDate(dt);
            m_bNoSendEvent = false;
        }

        /// <summary>
        /// Puts the panel in the stopped state without raising Event_btnPlayControl, and restores
        /// only the image of the toggle that was active.
        /// </summary>
        public void SetControlStop() {
            string dirSkins = Program.mainWnd.NVRCLIENT_SKINSPATH;
            if (m_CtrlStatus == PLAYCTRL.PLAY)
                btnPlay.Image = System.Drawing.Image.FromFile(dirSkins + "btnPlay.Image.png");
            if (m_CtrlStatus == PLAYCTRL.BACK)
                btnBack.Image = System.Drawing.Image.FromFile(dirSkins + "btnBack.Image.png");
            m_CtrlStatus = PLAYCTRL.STOP;
        }

        /// <summary>
        /// 0 enables every button. 1000 and 4000 enable every button except Prev and NextS. 2000
        /// leaves Stop, Play, Fast and NextS on. 3000 leaves only Stop, Play and Fast on. Any other
        /// value leaves every button as it is.
        /// </summary>
        public void DisableControl(int cid) {
            switch (cid) {
            case 0:
                btnSlow.Enabled = btnBack.Enabled = btnStop.Enabled = btnPlay.Enabled = btnFast.Enabled = true;
                btnPrev.Enabled = btnNextS.Enabled = btnNext.Enabled = true;
                return;
            case 1000:
                btnSlow.Enabled = btnBack.Enabled = btnStop.Enabled = btnPlay.Enabled = btnFast.Enabled = btnNext.Enabled = true;
                btnPrev.Enabled = btnNextS.Enabled = false;
                return;
            case 2000:
                btnSlow.Enabled = btnBack.Enabled = false;
                btnStop.Enabled = btnPlay.Enabled = btnFast.Enabled = btnNextS.Enabled = true;
                btnPrev.Enabled = btnNext.Enabled = false;
                return;
            case 3000:
                btnSlow.Enabled = btnBack.Enabled = false;
                btnStop.Enabled = btnPlay.Enabled = btnFast.Enabled = true;
                btnPrev.Enabled = btnNextS.Enabled = btnNext.Enabled = false;
                return;
            case 4000:
                btnSlow.Enabled = btnBack.Enabled = btnStop.Enabled = btnPlay.Enabled = btnFast.Enabled = btnNext.Enabled = true;
                btnPrev.Enabled = btnNextS.Enabled = false;
                return;
            default:
                return;
            }
        }

        private void PlayControls_Resize(object sender, EventArgs e) {
            // The calendar sits 6 pixels from the left, so this keeps its right edge on the
            // panel's right edge.
            monthCalendar1.Width = this.Width - 6;
        }
    }
}
