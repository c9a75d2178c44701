/*
 * Draws and drives a zoomable 24-hour timeline for several channels, each with a 1440-byte state
 * buffer indexed by minute, beside a name column, a cursor strip on top, and scroll bars and zoom
 * buttons in the side and bottom strips. timeDataMapping turns the hour range into a virtual
 * full-day strip of axis-width pages: m_npPix2Time maps each strip pixel to a minute, and
 * findTimeToPix maps a minute back to a pixel. The visible part starts at timeDataDispIndex, and
 * the row list skips timeBarCurIndex enabled channels. The shared cursor minute timeDataIndex is
 * set by setTimeIndex, by clicks and by dragging, and UpdateRange recenters the window on it. In
 * separate mode each channel gets its own marker and label instead of the shared seek bar.
 * timeDataMapping must run again after any change of range or axis width, before pixels are
 * computed or painted.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;


namespace TimeBarUserControl
{
	/// <summary>
	/// Owns all layout, channel data and mouse handling for the timeline; host code feeds it
	/// channel states and cursor minutes through the public methods and listens to the Event_
	/// members.
	/// </summary>
	public class TimeBar : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Channel count that bounds every channel loop. init and setModeOneChannel replace it
        /// together with the data array, so the two must stay in step.
        /// </summary>
        public int m_nCameraNum = 16;    // number of cameras

        /// <summary>
        /// Lays out the panels from the margin fields, creates 16 placeholder channels that are on
        /// but have no state, builds the pixel map for the default 12-hour range, and wires mouse
        /// handlers, buttons, scroll bars and the tooltip timer. The timer is created here but is
        /// started only by panelAxisMouseMove.
        /// </summary>
        public TimeBar()
		{
			InitializeComponent();			

			// 操作バーの配置設定
            panelAxis.Location = new System.Drawing.Point(this.Location.X + marginName, this.Location.Y + marginCursor);
            // The axis gets what the name column, the button column, the cursor strip and the
            // bottom strip leave: with the designer size of 759x176 that is 759-100-50 = 609 by
            // 176-20-30 = 126 pixels.
            panelAxis.Size = new System.Drawing.Size(this.Width - marginName - marginButton, this.Height - marginCursor - marginBottom);
            panelName.Location = new System.Drawing.Point(this.Location.X + 0, this.Location.Y + marginCursor);
            panelName.Size = new System.Drawing.Size(marginName, this.Height - marginCursor - marginBottom);
            // The button column starts where the axis ends, at 100 + 609 = 709 with the default
            // sizes.
            panelButton.Location = new System.Drawing.Point(this.Location.X + panelName.Width + panelAxis.Width, this.Location.Y + marginCursor);
            panelButton.Size = new System.Drawing.Size(marginButton, this.Height - marginCursor - marginBottom);
            panelCursor.Location = new System.Drawing.Point(this.Location.X + 0, this.Location.Y + 0);
            panelCursor.Size = new System.Drawing.Size(this.Width, marginCursor);
            // The bottom strip sits right under the axis, at y = 20 + 126 = 146 by default.
            panelBottom.Location = new System.Drawing.Point(this.Location.X + 0, marginCursor + panelAxis.Height);
            panelBottom.Size = new System.Drawing.Size(this.Width, marginBottom);

            // シークバーの配置設定
            panelSeek.Size = new System.Drawing.Size(3, this.Height - marginCursor - marginBottom);
            // marginName is the control x of the axis's left column, so centering the seek bar
            // there puts it on the window's first minute.
            panelSeek.Location = new System.Drawing.Point(this.Location.X + marginName - panelSeek.Width / 2, this.Location.Y + marginCursor);
            panelSeek.BackColor = Color.Purple;

            // 仮想線の配置を設定
            panelVirtualLine.Size = new System.Drawing.Size(1, panelSeek.Size.Height);
            // The virtual line starts on the same column as the seek bar and is hidden below until
            // the mouse moves over the axis.
            panelVirtualLine.Location = new System.Drawing.Point(this.Location.X + marginName - panelSeek.Width / 2, panelCursor.Height);
            panelVirtualLine.BackColor = Color.Purple;

            // 時刻インジケータの配置設定
            panelCursorPoint.Location = new System.Drawing.Point(marginName - panelCursorPoint.Width / 2, marginCursor - panelCursorPoint.Height - 1);

            // グローバル変数の初期化
            data = new TimeBarData[m_nCameraNum];
            // Placeholder names are channel_0 to channel_15; with timeState null the axis paint
            // draws no bar for them until init or initChannel supplies data.
            for (int i = 0; i < m_nCameraNum; i++)
            {
                data[i].m_strCamName = "channel_" + i;
                data[i].m_bCamOn = true;
                data[i].timeState = null;

                data[i].timeDataDispIndex = 0;
                data[i].timeDataIndex = 0;
            }

            // Rows that fit under the axis: (126 - 20) / 20 = 5 with the default sizes;
            // settimeBarDispNum computes the same value again.
            timeBarDispNum = (panelAxis.Height - marginAxisMarking) / marginTimebar;

            settimeBarDispNum();
            timeBarCurIndex = 0;
            // The pixel map must exist before findTimeToPix or any paint uses m_npPix2Time.
            timeDataMapping();
            timeDataIndex = 0;

            // 時刻インジケータの表示時間の配置設定
            labelTime.Location = new System.Drawing.Point(marginName + panelCursorPoint.Width, panelCursor.Height - 15);

            panelCursor.Invalidate();

            // パネルのイベントを追加
            panelCursor.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelCursorMouseClick);
            // The wheel zooms the range; panelAxisMouseMove focuses panelAxis so that it receives
            // these wheel events.
            panelAxis.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.panelAxisMouseWheel);
            panelAxis.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelAxisMouseClick);
            panelAxis.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelAxisMouseMove);
            panelAxis.MouseLeave += new System.EventHandler(this.panelAxisMouseLeave);
            panelAxis.MouseHover += new System.EventHandler(this.panelAxisMouseHover);
            panelVirtualLine.MouseLeave += new System.EventHandler(this.panelVirtualLineMouseLeave);
            panelVirtualLine.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelVirtualLineMouseClick);

            panelName.MouseHover += new System.EventHandler(this.panelNameMouseHover);
            panelName.MouseMove  += new System.Windows.Forms.MouseEventHandler(this.panelNameMouseMove);
            panelCursor.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelCursorMouseMove);
            panelButton.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelButtonMouseMove);
            panelBottom.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelBottomMouseMove);
            panelCursorPoint.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelCursorPointMouseDown);
            panelCursorPoint.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelCursorPointMouseMove);
            panelCursorPoint.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelCursorPointMouseUp);
            // Shown again by panelAxisMouseMove when the mouse is over the axis.
            panelVirtualLine.Hide();

            // Channel up/down buttons sit right of the scroll bar in panelButton; range up/down
            // buttons sit in the empty left margin of panelBottom.
            this.buttonUp = AddButton(panelButton, "▲", 22, 0, this.buttonUp_Click);
            // The channel buttons sit at x 22, right of the 20-pixel vertical scroller that
            // panelButton_Paint places at x 0. The "+" button narrows the range through
            // buttonRDown and "-" widens it through buttonRUp; both sit left of the horizontal
            // scroller, which starts at marginName.
            this.buttonDown = AddButton(panelButton, "▼", 22, 22, this.buttonDown_Click);
            this.buttonRDown = AddButton(panelBottom, "+", marginName - 48, 0, this.buttonRDown_Click);
            this.buttonRUp = AddButton(panelBottom, "-", marginName - 24, 0, this.buttonRUp_Click);

            // HScroller
            this.hScroller = new System.Windows.Forms.HScrollBar();
            // Size, position and limits of the horizontal scroller are set on each paint of
            // panelBottom, not here.
            this.panelBottom.Controls.Add(this.hScroller);
            this.hScroller.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScroller_Scroll);
            this.hScroller.MouseHover += new System.EventHandler(this.hScroller_ScrollMouseHover);
            
            // VScroller
            this.vScroller = new System.Windows.Forms.VScrollBar();
            // Likewise sized and limited by panelButton_Paint.
            this.panelButton.Controls.Add(this.vScroller);
            this.vScroller.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScroller_Scroll);
            this.vScroller.MouseHover += new System.EventHandler(this.vScroller_ScrollMouseHover);

            // TimerControl
            this.timer = new System.Windows.Forms.Timer();
            // One tick per second; timer_Tick counts the ticks on which the pointer has not moved
            // to decide when to show the zoom hint.
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(timer_Tick);
		}

        /// <summary>
        /// Each event is raised with the control as sender and the triggering EventArgs. Cursor
        /// click and drag events fire after timeDataIndex has been updated, so handlers can read
        /// getTimeIndex.
        /// </summary>
        public event EventHandler Event_panelCursorMouseClick; //シークバークリックイベント
        /// <summary>
        /// Raised from two paths: a plain axis click raises it without touching the cursor, while a
        /// click on the virtual line first moves the cursor.
        /// </summary>
        public event EventHandler Event_panelAxisMouseClick; //タイムバークリックイベント
        public event EventHandler Event_panelCursorMouseDrag; //シークバードラッグイベント
        /// <summary>
        /// The channel and range button events are raised even when the control refused the move
        /// and showed its range message.
        /// </summary>
        public event EventHandler Event_panelButtonChannelUp;  //チャンネルアップボタンイベント
        public event EventHandler Event_panelButtonChannelDown; //チャンネルダウンボタンイベント
        public event EventHandler Event_panelButtonRangeUp;    //レンジアップボタンイベント
        public event EventHandler Event_panelButtonRangeDown; //レンジダウンボタンイベント     

        // Properties the hosts' designers set; Value raises ValueChanged when it changes.
        public enum HairlineAlignment { CenterRight }
        public bool AutoOrientation { get; set; }
        public int Borderwidth { get; set; }
        public string DisplayString { get; set; }
        public bool FatMode { get; set; }
        public bool OscilloscopeMode { get; set; }
        public bool ShowBorder { get; set; }
        public HairlineAlignment TimeIndicatorAlign { get; set; }
        public event EventHandler ValueChanged;
        private int m_nValue;
        public int Value
        {
            get { return m_nValue; }
            set
            {
                // Assigning the current value returns at once, so ValueChanged is raised only on
                // an actual change.
                if (m_nValue == value)
                    return;
                m_nValue = value;
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Creates a 22x20 button with a 7-point face of the control's font at (x, y) in parent,
        /// hooks click, and returns it for the caller to keep in its field.
        /// </summary>
        private Button AddButton(Control parent, string text, int x, int y, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.Font = new Font(this.Font.FontFamily, 7F);
            button.Location = new System.Drawing.Point(x, y);
            button.Size = new System.Drawing.Size(22, 20);
            button.Click += click;
            parent.Controls.Add(button);
            return button;
        }
		
		/// <summary>
		/// Per-channel record. Being a struct, it is updated through data[i].field on the array
		/// element; changing a copy held in a local would leave the array unchanged.
		/// </summary>
		struct TimeBarData
		{
			public string m_strCamName;
			public bool m_bCamOn;
            /// <summary>
            /// One state byte per minute of the day, 1440 in all, or null when no data has been
            /// given; panelAxis_Paint reads bits of it to pick the bar color.
            /// </summary>
            public byte[] timeState;
			/// <summary>
			/// This channel's own cursor minute, used in separate mode; the shared cursor is the
			/// timeDataIndex field.
			/// </summary>
			public uint timeDataIndex;
			public uint timeDataDispIndex;
          /// <summary>
          /// Marker and time label that InitSeekBar_SeparateMode creates on demand; code that
          /// disposes them sets the fields to null so they can be created again.
          /// </summary>
          public DoubleBufferPanel myPanelSeekBar;
          public Label myLabelTime;
		}

		/// <summary>
		/// Width of the name column, and the offset that turns an axis column into a control x for
		/// the seek bar, cursor point and virtual line; setModeOneChannel cuts it to 10.
		/// </summary>
		private int marginName = 100;
        private int marginCursor = 20;
        private int marginBottom = 30;
        private int marginButton = 50;
        /// <summary>
        /// Row pitch of the bars: row j is drawn at y = (j + 1) * marginTimebar. It is 20 in normal
        /// mode and 18 in separate mode.
        /// </summary>
        private int marginTimebar = 20;
        /// <summary>
        /// Height kept free at the bottom of the axis for the hour labels, left out of the row
        /// count.
        /// </summary>
        private int marginAxisMarking = 20;
        /// <summary>
        /// Disposing components also disposes the two tooltips built on it.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Designer layout; the constructor and TimeBar_Resize then recompute the sizes and
		/// positions of the panels from the margin fields, so these values mainly set the child
		/// order and the paint handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            this.labelTime = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panelCursor = new TimeBarUserControl.DoubleBufferPanel();
            this.panelName = new TimeBarUserControl.DoubleBufferPanel();
            this.panelAxis = new TimeBarUserControl.DoubleBufferPanel();
            this.panelButton = new TimeBarUserControl.DoubleBufferPanel();
            this.panelSeek = new TimeBarUserControl.DoubleBufferPanel();
            this.panelVirtualLine = new TimeBarUserControl.DoubleBufferPanel();
            this.panelBottom = new TimeBarUserControl.DoubleBufferPanel();
            this.panelCursorPoint = new TimeBarUserControl.DoubleBufferPanel();
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.buttonRange = new System.Windows.Forms.Button();
            this.panelBottom.SuspendLayout();
            this.panelCursor.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelCursorPoint
            // 
            this.panelCursorPoint.Location = new System.Drawing.Point(702, 32);
            this.panelCursorPoint.Name = "panelCursorPoint";
            this.panelCursorPoint.Size = new System.Drawing.Size(11, 11);
            this.panelCursorPoint.TabIndex = 7;
            this.panelCursorPoint.Paint += new System.Windows.Forms.PaintEventHandler(this.panelCursorPoint_Paint);
            // 
            // panelBottom
            // 
            this.panelBottom.BackColor = System.Drawing.Color.Transparent;
            this.panelBottom.Controls.Add(this.buttonRange);
            this.panelBottom.Location = new System.Drawing.Point(20, 120);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(705, 42);
            this.panelBottom.TabIndex = 6;
            this.panelBottom.Paint += new System.Windows.Forms.PaintEventHandler(this.panelBottom_Paint);
            // 
            // buttonRange
            // 
            this.buttonRange.Location = new System.Drawing.Point(675, 21);
            this.buttonRange.Name = "buttonRange";
            this.buttonRange.Size = new System.Drawing.Size(27, 21);
            this.buttonRange.TabIndex = 8;
            this.buttonRange.UseVisualStyleBackColor = true;
            this.buttonRange.MouseLeave += new System.EventHandler(this.buttonRange_MouseLeave);
            this.buttonRange.Click += new System.EventHandler(this.buttonRange_Click);
            this.buttonRange.MouseHover += new System.EventHandler(this.buttonRange_MouseHover);
            // 
            // panelVirtualLine
            // 
            this.panelVirtualLine.Location = new System.Drawing.Point(745, 0);
            this.panelVirtualLine.Name = "panelVirtualLine";
            this.panelVirtualLine.Size = new System.Drawing.Size(3, 176);
            this.panelVirtualLine.TabIndex = 5;
            // 
            // panelButton
            // 
            this.panelButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.panelButton.BackColor = System.Drawing.Color.Transparent;
            this.panelButton.Location = new System.Drawing.Point(581, 30);
            this.panelButton.Name = "panelButton";
            this.panelButton.Size = new System.Drawing.Size(97, 75);
            this.panelButton.TabIndex = 4;
            this.panelButton.Paint += new System.Windows.Forms.PaintEventHandler(this.panelButton_Paint);
            // 
            // panelSeek
            // 
            this.panelSeek.Location = new System.Drawing.Point(753, 0);
            this.panelSeek.Name = "panelSeek";
            this.panelSeek.Size = new System.Drawing.Size(3, 176);
            this.panelSeek.TabIndex = 3;
            // 
            // panelAxis
            // 
            this.panelAxis.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.panelAxis.BackColor = System.Drawing.Color.Transparent;
            this.panelAxis.Location = new System.Drawing.Point(130, 30);
            this.panelAxis.Name = "panelAxis";
            this.panelAxis.Size = new System.Drawing.Size(445, 75);
            this.panelAxis.TabIndex = 2;
            this.panelAxis.Paint += new System.Windows.Forms.PaintEventHandler(this.panelAxis_Paint);
            this.panelAxis.Resize += new System.EventHandler(this.panelAxis_Resize);
            // 
            // panelName
            // 
            this.panelName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.panelName.Location = new System.Drawing.Point(11, 30);
            this.panelName.Name = "panelName";
            this.panelName.Size = new System.Drawing.Size(113, 75);
            this.panelName.TabIndex = 1;
            this.panelName.Paint += new System.Windows.Forms.PaintEventHandler(this.panelName_Paint);
            // 
            // panelCursor
            // 
            this.panelCursor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelCursor.Controls.Add(this.labelTime);
            this.panelCursor.Location = new System.Drawing.Point(10, 5);
            this.panelCursor.Name = "panelCursor";
            this.panelCursor.Size = new System.Drawing.Size(668, 18);
            this.panelCursor.TabIndex = 0;
            this.panelCursor.Paint += new System.Windows.Forms.PaintEventHandler(this.panelCursor_Paint);
            // 
            // labelTime
            // 
            this.labelTime.AutoSize = true;
            this.labelTime.Location = new System.Drawing.Point(115, 19);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(45, 14);
            this.labelTime.TabIndex = 1;
            this.labelTime.Text = "label1";
            // 
            // TimeBar
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panelCursorPoint);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelVirtualLine);
            this.Controls.Add(this.panelButton);
            this.Controls.Add(this.panelSeek);
            this.Controls.Add(this.panelAxis);
            this.Controls.Add(this.panelName);
            this.Controls.Add(this.panelCursor);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "TimeBar";
            this.Size = new System.Drawing.Size(759, 176);
            this.Resize += new System.EventHandler(this.TimeBar_Resize);
            this.panelBottom.ResumeLayout(false);
            this.panelCursor.ResumeLayout(false);
            this.panelCursor.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

        #region Local Variables

        /// <summary>
        /// Localized strings are looked up by key here: BTN_RANGE_OVER, TOOLTIP_ADJUST_RANGE and
        /// TOOLTIP_RANGE_BACK.
        /// </summary>
        private ResourceManager m_ResourceManager = new ResourceManager("TimeBarUserControl.LangRes.Lang", Assembly.GetExecutingAssembly());
        /// <summary>
        /// MousePointAxisPre holds the screen pointer position from the previous timer tick.
        /// MousePointAxis holds the last mouse position in panelAxis coordinates and places the
        /// zoom hint.
        /// </summary>
        private System.Drawing.Point MousePointAxisPre = new System.Drawing.Point();
        private System.Drawing.Point MousePointAxis = new System.Drawing.Point();

        /// <summary>
        /// Step sizes of the horizontal scroller in minutes; panelBottom_Paint picks them from
        /// displayRange.
        /// </summary>
        private int m_nHScrollerSmallChange = 10;
        private int m_nHScrollerLargeChange = 20;

        #endregion

        #region VScroller and HScroller Methods

        /// <summary>
        /// Hovering either scroller clears both the time tooltip and the name tooltip.
        /// </summary>
        private void hScroller_ScrollMouseHover(object sender, System.EventArgs e)
        {
            toolTip1.RemoveAll();
            toolTip2.RemoveAll();
        }

        private void vScroller_ScrollMouseHover(object sender, System.EventArgs e)
        {
            toolTip1.RemoveAll();
            toolTip2.RemoveAll();
        }

      /// <summary>
      /// Creates this channel's purple marker and transparent label as children of panelAxis when
      /// they are missing, both m_nTimebarTick pixels tall to match the bar thickness. Existing
      /// controls are reused, so after disposing them the caller must null the fields to get new
      /// ones.
      /// </summary>
      public void InitSeekBar_SeparateMode(int index)
      {
        if (data[index].myPanelSeekBar == null)
        {
          data[index].myPanelSeekBar = new DoubleBufferPanel();
          data[index].myPanelSeekBar.Parent = panelAxis;
          data[index].myPanelSeekBar.BackColor = Color.Purple;
          data[index].myPanelSeekBar.Size = new System.Drawing.Size(3, m_nTimebarTick);
        }

        if (data[index].myLabelTime == null)
        {
          data[index].myLabelTime = new System.Windows.Forms.Label();
          data[index].myLabelTime.Parent = panelAxis;
          data[index].myLabelTime.BackColor = Color.Transparent;
          data[index].myLabelTime.Size = new System.Drawing.Size(35, m_nTimebarTick);
        }
      }

      /// <summary>
      /// Shows the channel's cursor minute as HH:MM beside its marker in row y. If the label would
      /// run past the axis's right edge it is placed left of x instead: with an axis of 609, a
      /// label of 35 and x of 590, 625 &gt; 609, so the label goes to 555.
      /// </summary>
      private void SetTimeDisp_SeparateMode(int index, int x, int y)
      {
        // TimeIndex2TimeString writes the shared timeDataString field, which the next line reads
        // at once.
        TimeIndex2TimeString(data[index].timeDataIndex);
        data[index].myLabelTime.Text = timeDataString;
        if (x + data[index].myLabelTime.Width > panelAxis.Width)
        {
          int xMove = x - data[index].myLabelTime.Width;
          data[index].myLabelTime.Location = new System.Drawing.Point(xMove, y);
        }
        else
        {
          data[index].myLabelTime.Location = new System.Drawing.Point(x + 3, y);
        }
      }

        /// <summary>
        /// Separate-mode scroll: takes the scroll value as the window start, then handles each
        /// enabled channel in turn. Channels scrolled above the visible rows lose their marker. A
        /// channel whose cursor is at or past the window end is pinned to the right edge, one
        /// inside the window goes to its pixel offset, and one at or before the start goes to x 0.
        /// </summary>
        private void hScroller_ScrollBySeparateMode(int timeDispIndex)
        {
          int pos = 0;
          // Counts down the enabled channels that still lie above the first visible row.
          int curIndex = timeBarCurIndex;

          for (int i = 0; i < m_nCameraNum; i++)
          {
            if (data[i].m_bCamOn == true)
            {
              // Creating first means the controls exist even for channels about to be disposed, so
              // the Dispose calls below always have an object.
              InitSeekBar_SeparateMode(i);
              if (i == 0)
              {
                timeDataDispIndex = (uint)timeDispIndex;
              }
              if (curIndex > 0)
              {
                curIndex--;
                data[i].myPanelSeekBar.Dispose();
                data[i].myLabelTime.Dispose();
                data[i].myPanelSeekBar = null;
                data[i].myLabelTime = null;
                continue;
              }

              // The window covers displayRange * 60 minutes from its start; start 300 with 12
              // hours ends at 1020.
              if (data[i].timeDataIndex >= timeDataDispIndex + displayRange * 60)
              {
                int x = panelAxis.Width - data[i].myPanelSeekBar.Width;
                // Centers the marker on row pos: with a pitch of 18 and a height of 13, row 0
                // gives 18 - 6 = 12.
                int y = (pos + 1) * marginTimebar - data[i].myPanelSeekBar.Height / 2;
                System.Diagnostics.Trace.TraceInformation("TimeBar hScroller_ScrollBySeparateMode mode 1 ch:{0} x{1} - y{2} ", i, x, y);
                data[i].myPanelSeekBar.Location = new System.Drawing.Point(x, y);
                SetTimeDisp_SeparateMode(i, x, y);
              }
              else if (data[i].timeDataIndex > timeDataDispIndex)
              {
                data[i].timeDataDispIndex = (uint)timeDispIndex;
                // The offset in axis columns is the strip pixel of the channel's minute minus the
                // strip pixel of the window start.
                int value = findTimeToPix(data[i].timeDataIndex) - findTimeToPix(data[i].timeDataDispIndex);
                int x = value;
                int y = (pos + 1) * marginTimebar - data[i].myPanelSeekBar.Height / 2;
                System.Diagnostics.Trace.TraceInformation("TimeBar hScroller_ScrollBySeparateMode mode 2 ch:{0} x{1} - y{2} ", i, x, y);
                data[i].myPanelSeekBar.Location = new System.Drawing.Point(x, y);
                SetTimeDisp_SeparateMode(i, x, y);
              }
              else if (data[i].timeDataIndex <= timeDataDispIndex)
              {
                int x = 0;
                int y = (pos + 1) * marginTimebar - data[i].myPanelSeekBar.Height / 2;
                System.Diagnostics.Trace.TraceInformation("TimeBar hScroller_ScrollBySeparateMode mode 3  ch:{0} x{1} - y{2} ", i, x, y);
                data[i].myPanelSeekBar.Location = new System.Drawing.Point(x, y);
                SetTimeDisp_SeparateMode(i, x, y);
              }
              // pos advances only for enabled, visible channels, so rows stack without gaps for
              // channels that are off.
              pos++;
            }
          }
          panelAxis.Invalidate();
        }
       private void hScroller_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // The scroll value is the window's start minute; panelBottom_Paint sets it from
            // timeDataDispIndex so the two match.
            int timeDispIndex = hScroller.Value;
            if (m_bSeparateMode == true)
            {
              hScroller_ScrollBySeparateMode(timeDispIndex);
              return;
            }

            timeDataDispIndex = (uint)timeDispIndex;

            // Normal mode: the seek bar, virtual line and cursor point follow the cursor minute.
            // They are pinned to the right edge when it is at or past the window end and to the
            // left edge when it is at or before the start.
            if (timeDataIndex >= timeDataDispIndex + displayRange * 60)
            {                
                // marginName plus the axis width is the control x just right of the last axis
                // column.
                panelSeek.Location = new Point(marginName - panelSeek.Width / 2 + panelAxis.Width, panelSeek.Location.Y);
                panelVirtualLine.Location = panelSeek.Location;
                panelVirtualLine.Hide();
                panelCursorPoint.Location = new Point(marginName - panelCursorPoint.Width / 2 + panelAxis.Width, panelCursorPoint.Location.Y);
                panelCursor.Invalidate();
            }
            else if (timeDataIndex > timeDataDispIndex)
            {
                // With an axis of 609 and a 12-hour range, minute 600 is strip pixel 508 and a
                // window start of 300 is pixel 254, so x = 254 columns into the axis.
                int x = findTimeToPix(timeDataIndex) - findTimeToPix(timeDataDispIndex);
                panelSeek.Location = new Point(x + marginName - panelSeek.Width / 2, panelSeek.Location.Y);
                panelVirtualLine.Location = panelSeek.Location;
                Point p = new Point(x + marginName - panelCursorPoint.Width / 2, panelCursorPoint.Location.Y);
                panelCursorPoint.Location = p;
                panelCursor.Invalidate();
            }
            else if (timeDataIndex <= timeDataDispIndex)
            {
                panelSeek.Location = new Point(marginName - panelSeek.Width / 2, panelSeek.Location.Y);
                panelVirtualLine.Location = panelSeek.Location;
                panelVirtualLine.Hide();
                panelCursorPoint.Location = new Point(marginName - panelCursorPoint.Width / 2, panelCursorPoint.Location.Y);
                panelCursor.Invalidate();
            }
            panelAxis.Invalidate();
        }

        private void vScroller_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            // The row offset moves by the difference between the new and old scroll values rather
            // than being set to the new value.
            int vScrollerValue = e.NewValue - e.OldValue;
            timeBarCurIndex += vScrollerValue;
            panelAxis.Invalidate();
            panelName.Invalidate();

            if (m_bSeparateMode == true)
            {
              // In separate mode the per-channel markers must move with their rows, which
              // UpdateRange does through UpdateRangeSeparateMode.
              UpdateRange();
            }
        }
        #endregion Scroller

        #region Public Methods
        /// <summary>
        /// When called from another thread it re-runs itself on the UI thread through Invoke, then
        /// shows the whole day and recomputes the window and strip through UpdateRange.
        /// </summary>
        public void DispRange24Hours()
        {
          if (this.InvokeRequired)
          {
            SafeDispRange24Hours deleg = new SafeDispRange24Hours(DispRange24Hours);
            this.Invoke(deleg);
          }
          else
          {
            displayRange = 24;
            UpdateRange();
          }
        }

        private delegate void SafeDispRange24Hours();

        /// <summary>
        /// Switches to a one-channel layout. The name and button margins shrink to 10, the panels
        /// are resized to match, data becomes a single channel that is on but has no state, the
        /// strip is rebuilt for the wider axis, and the vertical scroller is hidden. Fill the
        /// channel afterwards with initChannel(0, ...).
        /// </summary>
        public void setModeOneChannel()
        {
            m_bModeOneChannel = true;
            m_nCameraNum = 1;
            marginName = 10;
            marginButton = 10;
            panelAxis.Size = new System.Drawing.Size(this.Width - marginName - marginButton, this.Height - marginCursor - marginBottom);
            panelAxis.Location = new System.Drawing.Point(marginName, panelAxis.Location.Y);
            panelName.Size = new System.Drawing.Size(marginName, this.Height - marginCursor - marginBottom);
            panelButton.Size = new System.Drawing.Size(marginButton, this.Height - marginCursor - marginBottom);
            panelButton.Location = new System.Drawing.Point(this.Location.X + marginName + panelAxis.Width, panelButton.Location.Y);
            panelCursor.Size = new System.Drawing.Size(this.Width, marginCursor);
            panelBottom.Size = new System.Drawing.Size(this.Width, marginBottom);
            panelBottom.Location = new System.Drawing.Point(panelBottom.Location.X, this.Height- marginBottom);
            panelSeek.Size = new System.Drawing.Size(panelSeek.Width, panelAxis.Height);
            panelVirtualLine.Size = new System.Drawing.Size(panelVirtualLine.Width, panelAxis.Height);

            // The new array drops the states and the separate-mode control references of all
            // earlier channels.
            data = new TimeBarData[m_nCameraNum];
            int i = 0;
            for (i = 0; i < m_nCameraNum; i++)
            {
                data[i].m_strCamName = "";
                data[i].m_bCamOn = true;
                data[i].timeState = null;
            }
            // The axis width just changed and finalPix depends on it, so the map is rebuilt before
            // any pixel lookup.
            timeDataMapping();
            settimeBarDispNum();

            vScroller.Enabled = false;
            vScroller.Hide();
        }

        /// <summary>
        /// Sets one channel's name, on/off flag and state. It copies exactly 1440 bytes into the
        /// channel's own buffer, creating the buffer on first use. A cameraState shorter than 1440
        /// bytes makes Buffer.BlockCopy throw ArgumentException, and a channelIndex outside data
        /// throws IndexOutOfRangeException.
        /// </summary>
        public void initChannel(int channelIndex, string cameraName, bool cameraOn, byte[] cameraState)
        {
            System.Diagnostics.Trace.TraceInformation("TimeBar initChannel   ");

            // In one-channel mode only index 0 is stored; other indexes return without any change.
            if (m_bModeOneChannel == true)
            {
                if (channelIndex != 0)
                {
                    return;
                }
            }

            data[channelIndex].m_strCamName = cameraName;
            data[channelIndex].m_bCamOn = cameraOn;
            if (data[channelIndex].timeState == null)
            {
                data[channelIndex].timeState = new byte[1440];
            }
            System.Array.Clear(data[channelIndex].timeState, 0, 1440);
            System.Buffer.BlockCopy(cameraState, 0, data[channelIndex].timeState, 0, 1440);

            // Name, bar, cursor, button and bottom strips can all depend on channel data, so all
            // five repaint.
            panelAxis.Invalidate();
            panelName.Invalidate();
            panelCursor.Invalidate();
            panelButton.Invalidate();
            panelBottom.Invalidate();
        }

        private delegate void clearAllSafe();
        /// <summary>
        /// Resets the control on the UI thread: stops the hint timer, clears the tooltips, disposes
        /// the separate-mode markers, blanks and switches off each channel, then returns the cursor
        /// to minute 0 with a 24-hour window.
        /// </summary>
        public void clearAll()
        {
          if (this.InvokeRequired)
          {
            clearAllSafe deleg = new clearAllSafe(clearAll);
            this.Invoke(deleg);            
          }
          else
          {
            System.Diagnostics.Trace.TraceInformation("TimeBar ClearAll  ");
            if (this.timer.Enabled == true)
            {
              this.timer.Stop();
            }
            toolTip1.RemoveAll();
            toolTip2.RemoveAll();
            int i = 0;

            if (m_bSeparateMode == true)
            {
              for (i = 0; i < m_nCameraNum; i++)
              {
                if (data[i].m_bCamOn == true)
                {
                  if (data[i].myPanelSeekBar != null)
                  {
                    data[i].myPanelSeekBar.Dispose();
                    data[i].myPanelSeekBar = null;
                  }
                  if (data[i].myLabelTime != null)
                  {
                    data[i].myLabelTime.Dispose();
                    data[i].myLabelTime = null;
                  }
                }
              }
              panelAxis.Invalidate();
            }


            for (i = 0; i < m_nCameraNum; i++)
            {
                data[i].m_strCamName = "";
                // Channels marked off are skipped by each row loop until initChannel or
                // setChannelOnOff turns them on again.
                data[i].m_bCamOn = false;
                data[i].timeState = null;
            }

            // Separate mode is switched off while the cursor is reset, so setTimeIndex(0) moves
            // the shared seek bar through the normal path; then the caller's mode is restored.
            // setSeparateMode only changes visibility and tick sizes, so this restores the mode
            // without moving anything.
            bool backup = m_bSeparateMode;
            setSeparateMode(false);
            DispRange24Hours();
            setTimeIndex(0);
            setSeparateMode(backup);
            timeDataMapping();
            settimeBarDispNum();
            panelName.Invalidate();
            panelAxis.Invalidate();
            panelCursor.Invalidate();
            panelButton.Invalidate();
            panelBottom.Invalidate();
          }
        }
        /// <summary>
        /// Only stores the new name-column width and repaints; panel sizes are recomputed from
        /// marginName when the control is next resized.
        /// </summary>
        public void setMarginName(int margin)
        {
            marginName = margin;
            this.upDateScreen();
        }
        /// <summary>
        /// Channels that are off are skipped in each row loop, so the channels after one that goes
        /// off move up a row. channelNum must be within data.
        /// </summary>
        public void setChannelOnOff(int channelNum, bool cameraOn)
        {
            data[channelNum].m_bCamOn = cameraOn;
            panelName.Invalidate();
            panelAxis.Invalidate();
        }

        public void upDateScreen()
        {
            panelAxis.Invalidate();
            panelCursor.Invalidate();
            panelName.Invalidate();
            panelButton.Invalidate();
            panelBottom.Invalidate();
        }

        /// <summary>
        /// Switches between one shared cursor (cursor strip, seek bar, virtual line, point) and
        /// per-channel markers. Separate mode hides the shared pieces and uses 13-pixel bars on an
        /// 18-pixel pitch; normal mode uses 8 on 20. Nothing is moved or repainted here, and the
        /// row count changes only at the next settimeBarDispNum.
        /// </summary>
        public void setSeparateMode(bool bSeparate)
        {
          m_bSeparateMode = bSeparate;

          if (m_bSeparateMode == true)
          {
            panelCursor.Visible = false;
            panelSeek.Visible = false;
            panelVirtualLine.Visible = false;
            panelCursorPoint.Visible = false;
            m_nTimebarTick = 13;
            marginTimebar = 18;
          }
          else
          {
            panelCursor.Visible = true;
            panelSeek.Visible = true;
            panelVirtualLine.Visible = true;
            panelCursorPoint.Visible = true;
            m_nTimebarTick = 8;
            marginTimebar = 20;
          }
        }

        /// <summary>
        /// Replaces all channels at once. cameraName, cameraOn and the first dimension of
        /// cameraState need at least channelNum entries, and cameraState needs 1440 columns. After
        /// the strip is built for displayHourRange, DispRange24Hours sets the range to 24 hours
        /// before the method returns.
        /// </summary>
        public void init(int channelNum, int displayHourRange, string[] cameraName, bool[] cameraOn, byte[,] cameraState)
        {
            m_nCameraNum = channelNum;
            displayRange = displayHourRange;

            data = new TimeBarData[m_nCameraNum];
            int max = 0;
            int i = 0;
            int j = 0;

            for (i = 0; i < m_nCameraNum; i++)
            {
                data[i].m_strCamName = cameraName[i];
                data[i].m_bCamOn = cameraOn[i];
                if (data[i].timeState == null)
                {
                    data[i].timeState = new byte[1440];
                }
                if (max < data[i].m_strCamName.Length)
                {
                    max = data[i].m_strCamName.Length;
                }
                for (j = 0; j < 1440; j++)
                {
                    data[i].timeState[j] = cameraState[i,j];
                }
            }

            timeDataMapping();

            // Puts the cursor point and seek bar on the axis's left column, the position of minute
            // 0 when the window starts at 0.
            panelCursorPoint.Location = new System.Drawing.Point(marginName - panelCursorPoint.Width / 2, panelCursor.Height - panelCursorPoint.Height);
            panelSeek.Location = new System.Drawing.Point(this.Location.X + marginName - panelSeek.Width / 2, this.Location.Y + marginCursor);

            DispRange24Hours();
            // With a 24-hour range UpdateRange puts the window start at 0 for any cursor minute
            // (cursor 1000: start 280, end 1720, shifted back by 280 to 0), so resetting the
            // cursor here leaves the window unchanged.
            timeDataIndex = 0;
            settimeBarDispNum();
            panelAxis.Invalidate();
            panelName.Invalidate();
        }

        /// <summary>
        /// Takes any hour count, while rangeControl steps only through 1, 2, 3, 4, 6, 8, 12 and 24
        /// and leaves any other value as it is. timeDataMapping divides 24 by this value, and its
        /// catch swallows the exception a range of 0 raises there.
        /// </summary>
        public void setDispRange(int range)
        {
            displayRange = range;

            UpdateRange();
        }

        /// <summary>
        /// Changes the width only; the x of the seek bar is computed elsewhere from panelSeek.Width
        /// / 2 at the next move.
        /// </summary>
        public void setSeekBarThickness(int th)
        {
            panelSeek.Size = new System.Drawing.Size(th, panelSeek.Height);
        }

        public void setCameraName(int index, string name)
        {
            data[index].m_strCamName = name;
            panelName.Invalidate();
        }

        /// <summary>
        /// The shared cursor minute, 0 to 1439.
        /// </summary>
        public uint getTimeIndex()
        {
            return this.timeDataIndex;
        }
        /// <summary>
        /// Returns the raw state byte of a channel for a minute, or 0 when that channel has no
        /// state buffer yet. time indexes the 1440-byte buffer directly, so it must be 0 to 1439.
        /// </summary>
        public int getCameraEvent(int channel, int time)
        {
          if (data[channel].timeState == null)
          {
            return 0;
          }

          if (channel > -1 && channel < m_nCameraNum)
            return data[channel].timeState[time];
            return -1;
        }

        /// <summary>
        /// Counts the enabled channels before nCh, which is nCh's row among enabled channels before
        /// scrolling; with channels 0 and 2 on and 1 off, enabledRank(3) is 2.
        /// </summary>
        private int enabledRank(uint nCh)
        {
          int rank = 0;
          for (int i = 0; i < (int)nCh; i++)
          {
            if (data[i].m_bCamOn == true)
            {
              rank++;
            }
          }
          return rank;
        }

        private delegate void setTimeIndexByChannelSafe(uint time, uint nCh_0);
        /// <summary>
        /// Updates one channel's cursor in separate mode. An enabled channel stores a time below
        /// 1440, and its marker and label are then placed in its row, or disposed when the channel
        /// is scrolled above the visible rows. A time of 1440 or more keeps the previous minute but
        /// still repositions the marker.
        /// </summary>
        public void setTimeIndexByChannel(uint time, uint nCh_0)
        {
          if (this.InvokeRequired)
          {
            setTimeIndexByChannelSafe deleg = new setTimeIndexByChannelSafe(setTimeIndexByChannel);
            this.Invoke(deleg, new object[] { time, nCh_0 });
          }
          else
          {
            if (time < 0)
            {
              return;
            }

            // Repeating the current minute of an enabled channel returns before any relayout.
            if (data[nCh_0].m_bCamOn == true &&
                data[nCh_0].timeDataIndex == time)
            {
              return;
            }

            System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndexByChannel Time :ch {0}, time {1} ", nCh_0, time);

            if (time < 1440)
            {
              if (data[nCh_0].m_bCamOn == true)
              {
                data[nCh_0].timeDataIndex = time;
              }
              else
              {
                return;
              }
            }

            // The channel's minute lies inside the window [start, start + range * 60).
            if (data[nCh_0].timeDataIndex >= timeDataDispIndex && data[nCh_0].timeDataIndex < timeDataDispIndex + displayRange * 60)
            {
              int pix_channel = findTimeToPix(data[nCh_0].timeDataIndex);
              int pix_timedisp = findTimeToPix(this.timeDataDispIndex);
              int index = pix_channel - pix_timedisp;
              // A negative offset recenters the whole window through UpdateRange instead of
              // placing this marker.
              if (index < 0)
              {
                panelCursor.Invalidate();
                UpdateRange();
              }
              else
              {
                if (data[nCh_0].m_bCamOn == true)
                {
                  InitSeekBar_SeparateMode((int)nCh_0);
                  // Channels whose rank is below the scroll offset are off screen: with an offset
                  // of 2, ranks 0 and 1 lose their markers.
                  if (enabledRank(nCh_0) < timeBarCurIndex)
                  {
										data[nCh_0].myPanelSeekBar.Dispose();
										data[nCh_0].myLabelTime.Dispose();

										data[nCh_0].myPanelSeekBar = null;
										data[nCh_0].myLabelTime = null;
                    return;
                  }
                    int x1 = (index) - data[nCh_0].myPanelSeekBar.Width / 2;
                    // Row y from rank and offset: rank 3, offset 1, pitch 18 and height 13 give 3
                    // * 18 - 6 = 48.
                    int y1 = (enabledRank(nCh_0) - this.timeBarCurIndex + 1) * marginTimebar - data[nCh_0].myPanelSeekBar.Height / 2;

                    System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndexByChannel Move 1  ch {0}, time {1} {2}", nCh_0, x1, y1);

                    data[nCh_0].myPanelSeekBar.Location = new System.Drawing.Point(x1, y1);

                    SetTimeDisp_SeparateMode((int)nCh_0, x1, y1);
                }
              }
            }
            else if (data[nCh_0].timeDataIndex == timeDataDispIndex + displayRange * 60)
            {
                  if (data[nCh_0].m_bCamOn == true)
                  {
                      InitSeekBar_SeparateMode((int)nCh_0);
                      if (enabledRank(nCh_0) < timeBarCurIndex)
                      {
												data[nCh_0].myPanelSeekBar.Dispose();
												data[nCh_0].myLabelTime.Dispose();

												data[nCh_0].myPanelSeekBar = null;
												data[nCh_0].myLabelTime = null;
                      return;
                      
                      }
                      int x1 = panelAxis.Width - data[nCh_0].myPanelSeekBar.Width;
                      int y1 = (enabledRank(nCh_0) - this.timeBarCurIndex + 1) * marginTimebar - data[nCh_0].myPanelSeekBar.Height / 2;

                      System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndexByChannel Move 2  ch {0}, time {1} {2} ", nCh_0, x1, y1);

                      data[nCh_0].myPanelSeekBar.Location = new System.Drawing.Point(x1, y1);

                      SetTimeDisp_SeparateMode((int)nCh_0, x1, y1);
                  }
            }
            else if (data[nCh_0].timeDataIndex > timeDataDispIndex + displayRange * 60)
            {
                  if (data[nCh_0].m_bCamOn == true)
                  {
                      InitSeekBar_SeparateMode((int)nCh_0);
                      if (enabledRank(nCh_0) < timeBarCurIndex)
                      {
												data[nCh_0].myPanelSeekBar.Dispose();
												data[nCh_0].myLabelTime.Dispose();

												data[nCh_0].myPanelSeekBar = null;
												data[nCh_0].myLabelTime = null;
                      return;
                      }
                      int x1 = panelAxis.Width - data[nCh_0].myPanelSeekBar.Width;
                      int y1 = (enabledRank(nCh_0) - this.timeBarCurIndex + 1) * marginTimebar - data[nCh_0].myPanelSeekBar.Height / 2;

                      System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndexByChannel Move 3  ch {0}, time {1} {2} ", nCh_0, x1, y1);

                      data[nCh_0].myPanelSeekBar.Location = new System.Drawing.Point(x1, y1);

                      SetTimeDisp_SeparateMode((int)nCh_0, x1, y1);
                  }
            }
            else
            {
                // A minute before the window start only logs; the marker keeps its last place.
                System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndexByChannel Move 4  ch {0} ",nCh_0);
            }
          }
        }

        /// <summary>
        /// Shows the wait cursor over the whole control while the host loads data.
        /// </summary>
        public void SetLoadingCursor(bool bState)
        {
          if (bState == true)
          {
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
          }
          else
          {
            this.Cursor = System.Windows.Forms.Cursors.Default;
          }
        }
        /// <summary>
        /// Reports the loading state by comparing the control's cursor with the wait cursor.
        /// </summary>
        public bool GetLoadingState()
        {
          if (this.Cursor == System.Windows.Forms.Cursors.WaitCursor)
          {
            return true;
          }
          return false;
        }


     private delegate void setTimeIndexSafe(uint time);
        /// <summary>
        /// Main entry for moving the shared cursor. It clamps 1440 and above to 1439, copies the
        /// minute to each enabled channel in separate mode, and places the cursor pieces. Every
        /// branch ends in UpdateRange, so the window recenters on the new minute.
        /// </summary>
        public void setTimeIndex(uint time)
        {
          if (this.InvokeRequired)
          {
            setTimeIndexSafe deleg = new setTimeIndexSafe(setTimeIndex);
            this.Invoke(deleg, new object[]{time});
          }
          else
          {
            System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndex Time :{0} ", time);

            if (time < 0)
            {
              return;
            }

            if (time < 1440)
            {
              timeDataIndex = time;
              if (m_bSeparateMode == true)
              {
                System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndex m_bSeparateMode ");
                for (int i = 0; i < m_nCameraNum; i++)
                {
                  if (data[i].m_bCamOn == true)
                  {
                    System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndex m_bSeparateMode {0} data in ", i);
                    data[i].timeDataIndex = time;
                  }
                }
              }
            }
            else
            {
              // Out-of-day times go to the last minute: 1500 becomes 1439.
              timeDataIndex = 1440 - 1;
              if (m_bSeparateMode == true)
              {
                for (int i = 0; i < m_nCameraNum; i++)
                {
                  if (data[i].m_bCamOn == true)
                  {
                    data[i].timeDataIndex = 1440 - 1;
                  }
                }
              }
            }

            // The cursor lies inside the visible window.
            if (timeDataIndex >= timeDataDispIndex && timeDataIndex < timeDataDispIndex + displayRange * 60)
            {
              int pix_channel = findTimeToPix(timeDataIndex);
              int pix_timedisp = findTimeToPix(this.timeDataDispIndex);
              int index = pix_channel - pix_timedisp;
              if (index < 0)
              {
                panelCursor.Invalidate();
                UpdateRange();
              }
              else if (m_bSeparateMode == true)
              {
                System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndex Move 1");
                panelAxis.Invalidate();

                UpdateRange();
              }
              else
              {
                // x is the axis column; adding marginName turns it into the control x the cursor
                // pieces use.
                int x = pix_channel - pix_timedisp;
                panelSeek.Location = new System.Drawing.Point(x + marginName - panelSeek.Width / 2, panelSeek.Location.Y);
                panelVirtualLine.Location = new System.Drawing.Point(x + marginName - panelVirtualLine.Width / 2, panelVirtualLine.Location.Y);
                panelCursorPoint.Location = new System.Drawing.Point(x + marginName - panelCursorPoint.Width / 2, panelCursorPoint.Location.Y);
                panelCursor.Invalidate();

                // UpdateRange recenters the window and places these three pieces again, so their
                // final position comes from there.
                UpdateRange();
              }
            }
            else if (timeDataIndex == timeDataDispIndex + displayRange * 60)
            {
              if (m_bSeparateMode == true)
              {
                int index = 0;
                // method counts the rows still to skip: with an offset of 2 the first two enabled
                // channels are disposed (method 2 to 1 to 0) and the third shows at row 0.
                int method = timeBarCurIndex;
                for (int i = 0; i < m_nCameraNum; i++)
                {
                  if (data[i].m_bCamOn == true)
                  {
                    if (index < method)
                    {
                      method--;
                      InitSeekBar_SeparateMode(i);
											data[i].myPanelSeekBar.Dispose();
											data[i].myLabelTime.Dispose();

											data[i].myPanelSeekBar = null;
                      data[i].myLabelTime = null;
                    }
                    else
                    {
                      InitSeekBar_SeparateMode(i);

                      // Placed at the left edge for now; UpdateRange below repositions each
                      // visible marker.
                      int x1 = data[i].myPanelSeekBar.Width / 2;
                      int y1 = ((int)index - (int)timeBarCurIndex + 1) * marginTimebar - data[i].myPanelSeekBar.Height / 2;

                      System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndex Move 2 {0} {1}", i, x1);
                      data[i].myPanelSeekBar.Location = new System.Drawing.Point(x1, y1);

                      index++;
                    }
                  }
                }
                panelAxis.Invalidate();

                UpdateRange();
              }
              else
              {
                System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndex Move 3");
                // The window start jumps to the cursor, and UpdateRange then centers on it.
                timeDataDispIndex = timeDataIndex;
                panelSeek.Location = new System.Drawing.Point(marginName - panelSeek.Width / 2, panelSeek.Location.Y);
                panelVirtualLine.Location = new System.Drawing.Point(marginName - panelVirtualLine.Width / 2, panelVirtualLine.Location.Y);
                panelCursorPoint.Location = new System.Drawing.Point(marginName - panelCursorPoint.Width / 2, panelCursorPoint.Location.Y);
                panelCursor.Invalidate();
                panelAxis.Invalidate();

                UpdateRange();
              }
            }
            else
            {
                System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndex Move 4");
                UpdateRange();
            }
            System.Diagnostics.Trace.TraceInformation("TimeBar setTimeIndex Time End ");
          }
        }
        #endregion Public Methods

        #region Event Handlers

        /// <summary>
        /// Resizes the panels to the new control size from the margins. Setting panelAxis.Size
        /// raises its own Resize event, which rebuilds the strip and moves the cursor. The row
        /// count is refreshed last because it depends on the new axis height.
        /// </summary>
        private void TimeBar_Resize(object sender, System.EventArgs e)
        {
            System.Diagnostics.Trace.TraceInformation("TimeBar Resize ");

            panelAxis.Size = new System.Drawing.Size(this.Width - marginName - marginButton, this.Height - marginCursor - marginBottom);
            panelName.Size = new System.Drawing.Size(marginName, this.Height - marginCursor - marginBottom);
            panelButton.Size = new System.Drawing.Size(marginButton, this.Height - marginCursor - marginBottom);
            panelButton.Location = new System.Drawing.Point(marginName + panelAxis.Width, panelName.Location.Y);
            panelCursor.Size = new System.Drawing.Size(this.Width, marginCursor);
            panelBottom.Size = new System.Drawing.Size(this.Width, marginBottom);
            // Keeps the bottom strip against the control's lower edge.
            panelBottom.Location = new System.Drawing.Point(panelBottom.Location.X, this.Height - marginBottom);
            panelSeek.Size = new System.Drawing.Size(panelSeek.Width, panelAxis.Height);
            panelVirtualLine.Size = new System.Drawing.Size(panelVirtualLine.Width, panelAxis.Height);
            panelCursorPoint.Invalidate();
            panelBottom.Invalidate();
            panelButton.Invalidate();

            settimeBarDispNum();
        }

        /// <summary>
        /// The axis width sets finalPix, so the strip is rebuilt before minutes are turned into
        /// pixels; then the cursor pieces move and UpdateRange recenters.
        /// </summary>
        private void panelAxis_Resize(object sender, System.EventArgs e)
        {
            timeDataMapping();
            int x = findTimeToPix(timeDataIndex) - findTimeToPix(timeDataDispIndex);
            panelSeek.Location = new Point(marginName + x - panelSeek.Width / 2, panelSeek.Location.Y);
            panelVirtualLine.Location = new Point(marginName + x - panelVirtualLine.Width / 2, panelVirtualLine.Location.Y);
            panelCursorPoint.Location = new Point(marginName + x - panelCursorPoint.Width / 2, panelCursorPoint.Location.Y);
            panelCursor.Invalidate();
            UpdateRange();
        }

        /// <summary>
        /// Paints the visible window: a gray frame, dashed hour lines with two-digit labels, short
        /// minute ticks, then one bar per visible enabled channel with each column colored by the
        /// state byte of its minute. Any exception is written to the console and ends the paint.
        /// </summary>
        private void panelAxis_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            int i = 0;

            int j = 0;
            try
            {
                Pen p = new Pen(Color.Gray, 3);
                Rectangle rect = this.panelAxis.ClientRectangle;

                this.panelAxis.BackColor = Color.White;
                e.Graphics.DrawRectangle(p, rect);

                int width = this.panelAxis.Width;
                int indexOffset = 0;

                // Strip pixel of the window start; axis column j1 shows strip pixel indexOffset +
                // j1.
                indexOffset = findTimeToPix(timeDataDispIndex);
                if (indexOffset == -1)
                {
                    return;
                }

                Pen p2 = new Pen(Color.Gray, 1);
                p2.DashPattern = new float[] { 5, 5, 5, 5 };
                Pen p3 = new Pen(Color.Gray, 1);
                p3.DashPattern = new float[] { 10, 1, 10, 5 };
                i = indexOffset;

                for (; i < indexOffset + width; i++)
                {
                    int j1 = i - indexOffset;
                    // Value 1 marks the first strip pixel of an hour and 2 the first pixel of a
                    // minute tick, as laid out by timeDataMapping.
                    if (m_npTimePixIndex[i] == 1)
                    {
                        uint time = m_npPix2Time[i];
                        // The hour is the minute divided by 60, so minute 605 gives hour 10 and
                        // the label "10".
                        uint hour = (uint)(int)(time / 60.0);
                        e.Graphics.DrawLine(p2, rect.X + j1, rect.Location.Y + rect.Height, rect.Location.X + j1, rect.Location.Y);

                        string strHour;
                        if (hour < 10)
                        {
                            strHour = "0" + hour;
                        }
                        else
                        {
                            strHour = "" + hour;
                        }

                        System.Drawing.Font font = new System.Drawing.Font("Verdana", 8);
                        e.Graphics.DrawString(strHour, font, System.Drawing.Brushes.Black, rect.Location.X + j1, rect.Height - 15);
                                                
                    }
                    else if (m_npTimePixIndex[i] == 2)
                    {
                        e.Graphics.DrawLine(p3, rect.X + j1, rect.Height, rect.Location.X + j1, rect.Height - 5);

                        // Minute
                        uint time = m_npPix2Time[i];
                        uint min = (time % 60);                        
                                                
						// Minute labels go on every tick for ranges up to 3 hours, only on the
						// half hour up to 8 hours, and not at all for wider ranges.
						if (displayRange <= 3)
						{
							System.Drawing.Font font = new System.Drawing.Font("Verdana", 6);
							string minstr = "" + min;
							e.Graphics.DrawString(minstr, font, System.Drawing.Brushes.Black, rect.Location.X + j1, rect.Height - 10);							
						}
						else if (displayRange <= 8 && min == 30)
						{           
							System.Drawing.Font font = new System.Drawing.Font("Verdana", 6);
							string minstr = "" + min;
							e.Graphics.DrawString(minstr, font, System.Drawing.Brushes.Black, rect.Location.X + j1, rect.Height - 10);							
						}
                    }
                }

                Pen p1 = new Pen(Color.Gray, 3);
                int curIndex = timeBarCurIndex;

                int tChannel = 0;
                if (m_bModeOneChannel == false)
                {
                    for (tChannel = 0; tChannel < m_nCameraNum; tChannel++)
                    {
                        if (data[tChannel].m_bCamOn == true)
                        {
                            // Drawing stops after timeBarDispNum rows, matching the name column.
                            if (j == timeBarDispNum)
                            {
                                break;
                            }
                            // The first timeBarCurIndex enabled channels are skipped so the list
                            // scrolls by rows.
                            if (curIndex <= 0)
                            {
                                p1.Width = m_nTimebarTick;
                                p1.Color = Color.Gray;
                                int k1;
                                for (k1 = 0; k1 < width; k1++)
                                {
                                    int k2 = k1 + indexOffset;
                                    uint time = m_npPix2Time[k2];
                                    if (data[tChannel].timeState != null)
                                    {
                                        // Color priority per minute: bit 64 blue, else bit 8
                                        // orange-red, else bit 1 orange, else bit 2 green-yellow,
                                        // else gray. A byte with several of these set takes the
                                        // first match, so 9 (8 and 1) draws orange-red.
                                        int record1 = data[tChannel].timeState[time] & 64;
                                        int record2 = data[tChannel].timeState[time] & 8;
                                        int record3 = data[tChannel].timeState[time] & 1;
                                        int record4 = data[tChannel].timeState[time] & 2;
                                        int record6 = 0;
                                        if (record1 == 64)
                                        {
                                            p1.Color = Color.Blue;
                                        }
                                        else if (record2 == 8)
                                        {
                                            p1.Color = Color.OrangeRed;
                                        }
                                        else if (record3 == 1)
                                        {
                                            p1.Color = Color.Orange;
                                        }
                                        else if (record4 == 2)
                                        {
                                            p1.Color = Color.GreenYellow;
                                        }
                                        else if (record6 == 0)
                                        {
                                            p1.Color = Color.Gray;
                                        }

                                        // A one-pixel-long segment, m_nTimebarTick thick, centered
                                        // on row line (j + 1) * marginTimebar.
                                        e.Graphics.DrawLine(p1, rect.X + k1, rect.Y + (j + 1) * marginTimebar, rect.X + k1 + 1, rect.Y + (j + 1) * marginTimebar);
                                    }
                                }
                                j++;
                            }
                            else
                            {
                                curIndex--;
                            }
                        }
                    }
                }
                else
                {
                    // One-channel mode draws a single bar at mid-height of the area above the hour
                    // labels.
                    if (data[0].m_bCamOn == true)
                    {
                        p1.Width = m_nTimebarTick;
                        p1.Color = Color.Gray;
                        int k;
                        for (k = 0; k < width; k++)
                        {
                            int k2 = k + indexOffset;
                            uint time = m_npPix2Time[k2];
                            if (data[0].timeState != null)
                            {
                                int record1 = data[0].timeState[time] & 64;
                                int record2 = data[0].timeState[time] & 8;
                                int record3 = data[0].timeState[time] & 1;
                                int record4 = data[0].timeState[time] & 2;

                                int record6 = 0;
                                if (record1 == 64)
                                {
                                    p1.Color = Color.Blue;
                                }
                                else if (record2 == 8)
                                {
                                    p1.Color = Color.OrangeRed;
                                }
                                else if (record3 == 1)
                                {
                                    p1.Color = Color.Orange;
                                }
                                else if (record4 == 2)
                                {
                                    p1.Color = Color.GreenYellow;
                                }
                                else if (record6 == 0)
                                {
                                    p1.Color = Color.Gray;
                                }
                            }
                          // y = (axis height - 20) / 2 + 5, so 58 for an axis of 126. This line is
                          // drawn even without state data, in the last color set.
                          e.Graphics.DrawLine(p1, rect.X + k, ((panelAxis.Height - marginAxisMarking) / 2) + 5, rect.X + k + 1, ((panelAxis.Height - marginAxisMarking) / 2) + 5);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + Environment.NewLine);
            }
        }
        /// <summary>
        /// チャンネルの名前を表示
        /// </summary>
        private void panelName_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Names use the same row skipping and row limit as panelAxis_Paint so each name lines
            // up with its bar; one-channel mode draws no names.
            Pen myPen = new Pen(Color.Gray);
            myPen.Width = 3;

            if (m_bModeOneChannel == false)
            {
                int index = 0;
                int overIndex = timeBarCurIndex;

                for (int i = 0; i < m_nCameraNum; i++)
                {
                    if (data[i].m_bCamOn == true)
                    {
                        if (index == timeBarDispNum)
                        {
                            return;
                        }
                        if (overIndex <= 0)
                        {
                            SizeF size = e.Graphics.MeasureString(data[i].m_strCamName, this.Font);

                            // A name wider than the column minus 10 is cut and padded with dots.
                            if (marginName - 10 < size.Width)
                            {
                                int length = data[i].m_strCamName.Length;
                                // The character count kept scales by the average character width:
                                // marginName 100 and a 20-character name measuring 160 pixels keep
                                // 80 / 160 * 20 = 10 characters and add 10 dots.
                                int maxono = (int)((marginName - 20) / size.Width * length);
                                string str = data[i].m_strCamName.Remove(maxono, length - maxono);
                                for (int j = maxono; j < length; j++)
                                {
                                    str += ".";
                                }
                                // panelName's own Y is used as the offset; with Y 20 and a pitch
                                // of 20, row 0 text starts at 12, about the line y 20 where
                                // panelAxis draws its bar.
                                e.Graphics.DrawString(str, this.Font, System.Drawing.Brushes.Black, panelName.Location.X + 5, panelName.Location.Y + index * marginTimebar - 8);

                            }
                            else
                            {
                                e.Graphics.DrawString(data[i].m_strCamName, this.Font, System.Drawing.Brushes.Black, panelName.Location.X + 5, panelName.Location.Y + index * marginTimebar - 8);
                            }
                            index++;
                        }
                        else
                        {
                            overIndex--;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Moves the cursor time label beside the cursor point and refreshes its text each time the
		/// strip repaints, which is why moving code invalidates panelCursor.
		/// </summary>
		private void panelCursor_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
            TimeIndex2TimeString(this.timeDataIndex);
            if (m_bModeOneChannel == false)
            {
                labelTime.Location = new System.Drawing.Point(panelCursorPoint.Location.X + panelCursorPoint.Width + 5, panelCursorPoint.Location.Y - 5);
            }
            else
            {
                SizeF size = e.Graphics.MeasureString(timeDataString, this.Font);
                // In one-channel mode the label flips left of the point when its right end would
                // reach the control's edge.
                if (panelCursorPoint.Location.X + panelCursorPoint.Width + 5 + (int)size.Width >= this.Width)
                {
                    labelTime.Location = new System.Drawing.Point(panelCursorPoint.Location.X + panelCursorPoint.Width + 5 - (int)size.Width - 20, panelCursorPoint.Location.Y - 5);
                }
                else
                {
                    labelTime.Location = new System.Drawing.Point(panelCursorPoint.Location.X + panelCursorPoint.Width + 5, panelCursorPoint.Location.Y - 5);
                }
            }
            labelTime.Text = timeDataString;
        }

        /// <summary>
        /// Lays out the horizontal scroller and the reset button and reconfigures the scroller on
        /// each paint. Maximum is 1440 - range * 60 + LargeChange - 1, so the highest value a user
        /// can reach is 1440 - range * 60, a window that ends at midnight: 720 for 12 hours.
        /// </summary>
        private void panelBottom_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                hScroller.Height = 20;
                hScroller.Width = this.Width - marginName - marginButton;
                hScroller.Location = new System.Drawing.Point(marginName, 0);

                buttonRange.Height = hScroller.Height;
                buttonRange.Width = vScroller.Width;
                buttonRange.Location = new System.Drawing.Point(marginName + hScroller.Width, 0);

                // Large steps of 20 minutes for 8 hours or more, 15 from 3 hours, and 10 below.
                if (displayRange >= 8)
                {
                    this.m_nHScrollerSmallChange = 10;
                    this.m_nHScrollerLargeChange = 20;
                }
                else if (displayRange >= 3)
                {
                    this.m_nHScrollerSmallChange = 10;
                    this.m_nHScrollerLargeChange = 15;
                }
                else
                {
                    this.m_nHScrollerSmallChange = 10;
                    this.m_nHScrollerLargeChange = 10;
                }
                hScroller.SmallChange = this.m_nHScrollerSmallChange;
                hScroller.LargeChange = this.m_nHScrollerLargeChange;
                hScroller.Minimum = 0;
                hScroller.Maximum = 1440 - displayRange * 60 + (int)(this.m_nHScrollerLargeChange - 1);

                // A Value outside Minimum..Maximum throws ArgumentOutOfRangeException, which the
                // catch prints.
                hScroller.Value = (int)timeDataDispIndex;
            }
            catch (System.Exception ee)
            {
                System.Console.WriteLine(ee.StackTrace);
            }
        }


        /// <summary>
        /// Paints the cursor point as a purple stem over a downward triangle whose tip is at the
        /// bottom center, so it points down at the axis.
        /// </summary>
        private void panelCursorPoint_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Color c = Color.Purple;
            Pen p = new Pen(c);
            p.Width = 3;
            e.Graphics.DrawLine(p, panelCursorPoint.Width / 2, 0, panelCursorPoint.Width / 2, panelCursorPoint.Height / 2);

            Point[] pointArray = { new System.Drawing.Point(panelCursorPoint.Width / 2, panelCursorPoint.Height), 
                                              new System.Drawing.Point(0, panelCursorPoint.Height/2), 
                                              new System.Drawing.Point(panelCursorPoint.Width, panelCursorPoint.Height/2)};
            SolidBrush myBrush = new SolidBrush(c);
            e.Graphics.FillPolygon(myBrush, pointArray);
        }

        #endregion Event Handlers

        #region Local Methods

        /// <summary>
        /// Rows that fit: (axis height - label margin) / pitch, e.g. (126 - 20) / 20 = 5.
        /// </summary>
        private void settimeBarDispNum()
        {
            timeBarDispNum = (panelAxis.Height - marginAxisMarking) / marginTimebar;
        }

        /// <summary>
        /// Builds the full-day strip. finalPix is the axis width times 24 / displayRange pages.
        /// m_npPix2Time gives the minute under each strip pixel, and m_npTimePixIndex marks with 1
        /// the first pixel of each hour and with 2 the first pixel of each tick interval. The
        /// arrays are replaced with new ones rather than edited.
        /// </summary>
        private void timeDataMapping()
        {
            int i = 0, j = 0;

            try
            {
                int axisWidth = panelAxis.Width;
                finalPageNum = 24 / displayRange;
                finalPix = axisWidth * finalPageNum;
                // minPerPix is the rounded-up number of minutes per pixel: a width of 609 with 12
                // hours gives 1440 / 1218 = 1.18, so 2.
                double minPerPix2 = 1440.0 / finalPix;
                minPerPix2 = System.Math.Ceiling(minPerPix2);
                minPerPix = (int)minPerPix2;

                m_npPix2Time = new uint[finalPix];
                System.Array.Clear(m_npPix2Time, 0, finalPix);
                i = 0;
                for (; i < finalPix; i++)
                {
                    // Minute of pixel i is floor(i * 1440 / finalPix): pixel 508 of 1218 holds
                    // minute 600 and pixel 507 holds 599.
                    double t = (((double)i / (double)finalPix) * 1440);
                    m_npPix2Time[i] = (uint)t;
                }

                bool[] timePixIndex = new bool[24];
                m_npTimePixIndex = new int[finalPix];
                System.Array.Clear(timePixIndex, 0, 24);
                System.Array.Clear(m_npTimePixIndex, 0, finalPix);

                i = 0;
                // Pass i accepts pixels whose minute is i past the hour, up to minPerPix. When no
                // pixel holds :00 exactly, a later minute of that hour still gets the mark, and
                // timePixIndex allows one mark per hour.
                for (; i < minPerPix + 1; i++)
                {
                    j = 0;
                    for (; j < finalPix; j++)
                    {
                        uint cur = m_npPix2Time[j];
                        uint hour = (uint)(cur / 60.0);

                        if (cur % 60 == i && timePixIndex[hour] == false)
                        {
                            timePixIndex[hour] = true;
                            m_npTimePixIndex[j] = 1;
                        }
                    }
                }


                // hourMinInt is minutes per tick: 10 when displayMinRange is 6 and 5 when it is
                // 12. minIndexNum is the number of ticks in a day, 144 or 288.
                int hourMinInt = 60 / displayMinRange;
                int minIndexNum = 24 * displayMinRange;
                timePixIndex = new bool[minIndexNum];
                System.Array.Clear(timePixIndex, 0, minIndexNum);
                i = 0;
                for (; i < minPerPix + 1; i++)
                {
                    j = 0;
                    for (; j < finalPix; j++)
                    {
                        uint cur = m_npPix2Time[j];
                        uint index = (uint)(cur / (double)hourMinInt);

                        if (cur % hourMinInt == i && timePixIndex[index] == false)
                        {
                            timePixIndex[index] = true;
                            // A pixel already marked as an hour keeps that mark.
                            if (m_npTimePixIndex[j] == 0)
                            {
                                m_npTimePixIndex[j] = 2;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Scrolls the rows up by one channel, or shows the range message at the top. The host
        /// event is raised either way.
        /// </summary>
        private void buttonUp_Click(object sender, System.EventArgs e)
        {
            if (timeBarCurIndex - 1 >= 0)
            {
                timeBarCurIndex--;
                panelAxis.Invalidate();
                panelName.Invalidate();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show((string)m_ResourceManager.GetString("BTN_RANGE_OVER"));
            }

            if (Event_panelButtonChannelUp != null)
            {
                Event_panelButtonChannelUp(this, e);
            }
        }

        private void buttonDown_Click(object sender, System.EventArgs e)
        {
            // The down limit depends on the visible row count, not the channel count: with 5 rows
            // the offset can reach 3.
            if (timeBarCurIndex + 2 < timeBarDispNum)
            {
                timeBarCurIndex++;
                panelAxis.Invalidate();
                panelName.Invalidate();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show((string)m_ResourceManager.GetString("BTN_RANGE_OVER"));
            }

            if (Event_panelButtonChannelDown != null)
            {
                Event_panelButtonChannelDown(this, e);
            }
        }

        /// <summary>
        /// Steps the visible hours through 1, 2, 3, 4, 6, 8, 12 and 24: up widens and stops at 24,
        /// down narrows and stops at 1, and any other current value stays as it is. Ranges of 6
        /// hours or less get 5-minute ticks and wider ones 10-minute ticks, and UpdateRange then
        /// rebuilds the strip and recenters.
        /// </summary>
        public void rangeControl(bool up)
        {
            if (up == true)
            {
                if (displayRange == 1)
                {
                    displayRange = 2;
                }
                else if (displayRange == 2)
                {
                    displayRange = 3;
                }
                else if (displayRange == 3)
                {
                    displayRange = 4;
                }
                else if (displayRange == 4)
                {
                    displayRange = 6;
                }
                else if (displayRange == 6)
                {
                    displayRange = 8;
                }
                else if (displayRange == 8)
                {
                    displayRange = 12;
                }
                else if (displayRange == 12)
                {
                    displayRange = 24;
                }
                else if (displayRange == 24)
                {
                    displayRange = 24;
                }
            }
            else
            {
                if (displayRange == 1)
                {
                    displayRange = 1;
                }
                else if (displayRange == 2)
                {
                    displayRange = 1;
                }
                else if (displayRange == 3)
                {
                    displayRange = 2;
                }
                else if (displayRange == 4)
                {
                    displayRange = 3;
                }
                else if (displayRange == 6)
                {
                    displayRange = 4;
                }
                else if (displayRange == 8)
                {
                    displayRange = 6;
                }
                else if (displayRange == 12)
                {
                    displayRange = 8;
                }
                else if (displayRange == 24)
                {
                    displayRange = 12;
                }
            }

            if (displayRange <= 6)
            {
                displayMinRange = 12;
            }
            else
            {
                displayMinRange = 6;
            }

            UpdateRange();
        }

        /// <summary>
        /// Separate-mode counterpart of UpdateRange: centers the window on the shared cursor
        /// minute, then either disposes each enabled channel's marker when it is scrolled above the
        /// visible rows or places marker and label at that channel's own minute in row pos.
        /// </summary>
        private void UpdateRangeSeparateMode()
        {
            timeDataMapping();
            settimeBarDispNum();

            int i = 0;
            int pos = 0;
            int curIndex = timeBarCurIndex;
            
            // Half the window in minutes, the distance kept on each side of the cursor.
            int front = displayRange * 60/2;
            int start = (int)timeDataIndex - front;
            int end = (int)timeDataIndex + front;
            // Near the start of the day the window shifts right: cursor 100 with 12 hours gives
            // start -260, end 460, and then start 0, end 720.
            if (start < 0)
            {
              end += start * -1;
              start = 0;
            }
            // Near the end it shifts left: cursor 1300 gives start 940, end 1660, and start 940 -
            // 220 = 720.
            if (end >= 1440)
            {
              start -= (end - 1440);
              end = 1340 - 1;
            }
            timeDataDispIndex = (uint)start;


            i = 0;
            for (; i < m_nCameraNum; i++)
            {
              if (data[i].m_bCamOn == true)
              {
                InitSeekBar_SeparateMode(i);
                // Same skipping pattern as setTimeIndex: with an offset of 2 the first two enabled
                // channels lose their markers.
                if (pos < curIndex)
                {
                  curIndex--;
  								data[i].myPanelSeekBar.Dispose();
  								data[i].myLabelTime.Dispose();

  								data[i].myPanelSeekBar = null;
                  data[i].myLabelTime = null;
                }
                else
                {
                  // Each visible channel records the shared window start it was placed against.
                  data[i].timeDataDispIndex = timeDataDispIndex;
                  int pix_channel = findTimeToPix(data[i].timeDataIndex);
                  int pix_timedisp = findTimeToPix(this.timeDataDispIndex);
                  int x2 = pix_channel - pix_timedisp;
                  int x1 = x2 - data[i].myPanelSeekBar.Width / 2;
                  int y1 = (pos + 1) * marginTimebar - data[i].myPanelSeekBar.Height / 2;

                  data[i].myPanelSeekBar.Location = new System.Drawing.Point(x1, y1);

                  SetTimeDisp_SeparateMode(i, x1, y1);
                  pos++;
                }
              }
            }

            panelBottom.Invalidate();
            panelAxis.Invalidate();
            panelCursor.Invalidate();

        }

        /// <summary>
        /// Rebuilds the strip, moves the window so the cursor minute sits in its middle, shifted to
        /// stay inside the day, and places the seek bar, virtual line and cursor point on it. The
        /// repaint of panelBottom then brings the scroller value in line with the new start.
        /// </summary>
        private void UpdateRange()
        {
          if (m_bSeparateMode == true)
          {
            UpdateRangeSeparateMode();
            return;
          }

            timeDataMapping();

            int front = displayRange * 60/2;
            int start = (int)timeDataIndex - front;
            int end = (int)timeDataIndex + front;
            if (start < 0)
            {
                end += start * -1;
                start = 0;
            }
            if (end >= 1440)
            {
                start -= (end - 1440);
                end = 1340 - 1;
            }
            timeDataDispIndex = (uint)start;
            // Cursor 600 with 12 hours gives start 240, so the seek bar lands on the axis column
            // of minute 600 minus that of minute 240.
            int seekbarindex = findTimeToPix(timeDataIndex) - findTimeToPix(timeDataDispIndex);
            panelSeek.Location = new Point(marginName + seekbarindex - panelSeek.Width / 2, panelSeek.Location.Y);
            panelVirtualLine.Location = new Point(marginName + seekbarindex - panelVirtualLine.Width / 2, panelVirtualLine.Location.Y);
            panelCursorPoint.Location = new Point(marginName + seekbarindex - panelCursorPoint.Width / 2, panelCursorPoint.Location.Y);
            panelBottom.Invalidate();
            panelAxis.Invalidate();
            panelCursor.Invalidate();
        }

        /// <summary>
        /// Widens the range by one step, then tells the host.
        /// </summary>
        private void buttonRUp_Click(object sender, System.EventArgs e)
        {
            this.rangeControl(true);
            if (Event_panelButtonRangeUp != null)
            {
                Event_panelButtonRangeUp(this, e);
            }
        }

        /// <summary>
        /// Narrows the range by one step, then tells the host.
        /// </summary>
        private void buttonRDown_Click(object sender, System.EventArgs e)
        {
            this.rangeControl(false);
            if (Event_panelButtonRangeDown != null)
            {
                Event_panelButtonRangeDown(this, e);
            }
        }

        /// <summary>
        /// csrアイコンのマウスムーブイベント
        /// クリック位置に依存しない
        /// 
        /// </summary>
        private void panelCursorMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Moving over the cursor strip removes the time tooltip and resets the stillness
            // count. The button and bottom strips below do the same.
            if (m_bToolTip == true)
            {
                toolTip1.RemoveAll();
                m_bToolTip = false;
                timer.Stop();  //TOOLTIP
                timerCnt = 0;
            }
        }

        private void panelButtonMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (m_bToolTip == true)
            {
                toolTip1.RemoveAll();
                m_bToolTip = false;
                timer.Stop();  //TOOLTIP
                timerCnt = 0;
            }
        }

        private void panelBottomMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (m_bToolTip == true)
            {
                toolTip1.RemoveAll();
                m_bToolTip = false;
                timer.Stop();  //TOOLTIP
                timerCnt = 0;
            }
        }

        /// <summary>
        /// Hit-tests the pointer against each visible name row and sets the name tooltip when it
        /// enters a row. m_bToolTipName is cleared when the pointer is over no row, so the next row
        /// can set it.
        /// </summary>
        private void panelNameMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Rectangle rect = this.panelAxis.ClientRectangle;
            if (m_bToolTip == true)
            {
                toolTip1.RemoveAll();
                m_bToolTip = false;
                timer.Stop();  //TOOLTIP
                timerCnt = 0;
            }

            int curIndex = timeBarCurIndex;

            int i = 0;
            int index = 0;
            int retIdx = -1;
            bool bfound = false;
            for (i = 0; i < m_nCameraNum; i++)
            {
                if (data[i].m_bCamOn == true)
                {
                    if (index == timeBarDispNum)
                    {
                        break;
                    }
                    if (curIndex <= 0)
                    {
                        Graphics gp = panelName.CreateGraphics();
                        SizeF size = gp.MeasureString(data[index].m_strCamName, this.Font);
                        Rectangle rec = new Rectangle(panelName.Location.X, panelName.Location.Y + index * marginTimebar, panelName.Location.X + panelName.Width, (int)size.Height);
                        if (e.X > rec.Location.X && e.X < (rec.Location.X + rec.Width))
                        {
                            if (e.Y > rec.Location.Y && e.Y < (rec.Location.Y + rec.Height))
                            {
                                // The row number plus the scroll offset is used directly as an
                                // index into data to fetch the name.
                                retIdx = index + timeBarCurIndex; //인덱스잡아주는곳
                                bfound = true;
                                break;
                            }
                        }
                        index++;
                    }
                    else
                    {
                        curIndex--;
                    }
                }
            }
            if (m_bToolTipName == false)
            {
                if (bfound)
                {
                    // The name shows after 500 ms and stays for one second.
                    toolTip2.AutoPopDelay = 1000;
                    toolTip2.InitialDelay = 500;
                    toolTip2.ReshowDelay = 300;

                    toolTip2.SetToolTip(panelName, data[retIdx].m_strCamName);
                    m_bToolTipName = true;
                }
            }
            else
            {
                if (bfound == false)
                {
                    m_bToolTipName = false;
                }
            }
        }

        private void panelNameMouseHover(object sender, System.EventArgs e)
        {
            toolTip1.RemoveAll();
        }

        private void panelCursorMouseHover(object sender, System.EventArgs e)
        {
            toolTip1.RemoveAll();
        }

        private void panelButtonMouseHover(object sender, System.EventArgs e)
        {
            toolTip1.RemoveAll();
        }

        private void panelBottomMouseHover(object sender, System.EventArgs e)
        {
            toolTip1.RemoveAll();
        }

        /// <summary>
        /// Clicking the strip above the axis jumps the cursor: the point, seek bar and virtual line
        /// move to the click column, the minute under it becomes the cursor minute, and
        /// Event_panelCursorMouseClick is raised. Clicks outside the axis columns do nothing, and
        /// the catch swallows a strip index past the end.
        /// </summary>
        private void panelCursorMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
          try
          {
            int minX = marginName - panelCursorPoint.Width / 2;
            int maxX = minX + panelAxis.Width;
            // With marginName 100, point width 11 and axis 609, clicks are taken for x from 100 to
            // 708 inclusive.
            if (e.X >= minX + panelCursorPoint.Size.Width / 2 && e.X < maxX + panelCursorPoint.Size.Width / 2 && e.Y >= panelCursor.Location.Y && e.Y < panelCursor.Location.Y + panelCursor.Height)
            {
              Point p = new Point(e.X - panelCursorPoint.Size.Width / 2, panelCursorPoint.Location.Y);
              panelCursorPoint.Location = p;
              panelSeek.Location = new Point(p.X + panelCursorPoint.Size.Width / 2 - panelSeek.Width / 2, panelCursor.Height);
              panelVirtualLine.Location = panelSeek.Location;
              // Back to the axis column: (e.X - 5) - 100 + 5 = e.X - 100.
              int X = panelCursorPoint.Location.X - marginName + panelCursorPoint.Size.Width / 2;
              // The strip pixel is the window start pixel plus the column.
              int index = findTimeToPix(timeDataDispIndex) + X;
              timeDataIndex = m_npPix2Time[index];
              panelCursor.Invalidate();

              if (Event_panelCursorMouseClick != null)
              {
                Event_panelCursorMouseClick(this, e);
              }
            }
          }
          catch (Exception)
          {
          }
        }

        // The time indicator can be dragged along the axis; on release the cursor takes the minute
        // under it and Event_panelCursorMouseDrag is raised.
        private void panelCursorPointMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Set while the button is held on the cursor point; MouseMove and MouseUp act only
            // while it is set.
            m_bpanelCursorPoint = true;
        }

        private void panelCursorPointMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (m_bpanelCursorPoint == false)
            {
                return;
            }
            // e.X is relative to the point, so adding its left edge gives a control x, clamped to
            // the axis columns marginName .. marginName + width - 1.
            int x = System.Math.Max(marginName, System.Math.Min(marginName + panelAxis.Width - 1, panelCursorPoint.Location.X + e.X));
            panelCursorPoint.Location = new Point(x - panelCursorPoint.Width / 2, panelCursorPoint.Location.Y);
            panelSeek.Location = new Point(x - panelSeek.Width / 2, panelCursor.Height);
            panelVirtualLine.Location = panelSeek.Location;
            panelCursor.Invalidate();
        }

        private void panelCursorPointMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (m_bpanelCursorPoint == false)
            {
                return;
            }
            m_bpanelCursorPoint = false;
            try
            {
                // Same column-to-minute conversion as the strip click, done once on release rather
                // than during the drag.
                int X = panelCursorPoint.Location.X - marginName + panelCursorPoint.Size.Width / 2;
                timeDataIndex = m_npPix2Time[findTimeToPix(timeDataDispIndex) + X];
                panelCursor.Invalidate();

                if (Event_panelCursorMouseDrag != null)
                {
                    Event_panelCursorMouseDrag(this, e);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Blocks re-entry into the two axis click handlers while a handler of
        /// Event_panelAxisMouseClick is still running; it is reset on both the normal and the
        /// exception path.
        /// </summary>
        private volatile bool m_bLimitDoubleClick = false;
        private void panelAxisMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (m_bLimitDoubleClick == true)
            {
                return;
            }

            try
            {
                m_bLimitDoubleClick = true;

                if (Event_panelAxisMouseClick != null)
                {
                    Event_panelAxisMouseClick(this, e);
                }
                m_bLimitDoubleClick = false;
            }
            catch (Exception)
            {
                m_bLimitDoubleClick = false;
            }
        }

        /// <summary>
        /// Tracks the mouse over the axis with the virtual line and an HH:MM tooltip of the minute
        /// under it, and starts the stillness timer when no tooltip is up. Focusing panelAxis lets
        /// it receive wheel events for zooming.
        /// </summary>
        private void panelAxisMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (e.X <= panelAxis.Width)
                {
                    MousePointAxis = e.Location;
                    panelVirtualLine.Show();
                    // The virtual line's left edge is placed at the control x of the mouse column.
                    panelVirtualLine.Location = new Point(e.X + marginName, panelCursor.Height);
                    panelAxis.Focus();


                    if (this.m_bToolTip == false)
                    {
                        this.timer.Start();
                        timerCnt = 0;
                    }
                    int timeDispIndex = findTimeToPix(timeDataDispIndex);
                    int timeDataIndex = findTimeToPix(this.timeDataIndex);


                    // The column becomes a strip pixel by adding the window start pixel.
                    if (timeDispIndex + e.X <= finalPix)
                    {
                        uint time = m_npPix2Time[timeDispIndex + e.X];
                        uint hour = (uint)(int)(time / 60.0);
                        uint min = (time % 60);
                        string strHour;
                        if (hour < 10)
                        {
                            strHour = "0" + hour;
                        }
                        else
                        {
                            strHour = "" + hour;
                        }
                        string strMin;
                        if (min < 10)
                        {
                            strMin = "0" + min;
                        }
                        else
                        {
                            strMin = "" + min;
                        }
                        string strTime = strHour + ":" + strMin;

                        // Marks the tooltip as showing so that mouse moves over the other strips
                        // clear it.
                        m_bToolTip = true;
                        toolTip1.Show(strTime, panelAxis, e.X + 10, e.Y);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The virtual line lies over the axis, so the pointer entering it raises MouseLeave here;
        /// the line stays shown and is hidden by its own MouseLeave handler.
        /// </summary>
        private void panelAxisMouseLeave(object sender, System.EventArgs e)
        {
            panelVirtualLine.Show();
        }

        private void panelAxisMouseHover(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// A click on the virtual line sets the cursor minute from the line's column, subject to
        /// timeCheck_click's 3-second limit. It moves the cursor point and seek bar there when any
        /// channel has state data, repaints and raises Event_panelAxisMouseClick.
        /// </summary>
        private void panelVirtualLineMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (m_bLimitDoubleClick == true)
            {
                return;
            }

            m_bLimitDoubleClick = true;
            try
            {

              // A click less than 3 seconds after the last accepted one is dropped, and the
              // re-entry flag is cleared.
              if (this.timeCheck_click() == false)
              {
                m_bLimitDoubleClick = false;
                return;
              }

                Point point = panelVirtualLine.Location;

                // The line's x was set to the mouse column plus marginName, so this gives back the
                // column, plus half the line width (0 for the 1-pixel line).
                int indexX = point.X - marginName + panelVirtualLine.Size.Width / 2;
                int index = findTimeToPix(timeDataDispIndex) + indexX;
                
                timeDataIndex = m_npPix2Time[index];
				
				// isData becomes true when at least one channel has a state buffer.
				bool isData = false;
				bool[] isDataArray = new bool[data.Length];
				for (int i = 0; i < data.Length; i++)
				{
					if (data[i].timeState != null)
					{
						isDataArray[i] = true;
					}
					else
					{
						isDataArray[i] = false;
					}
				}

				for (int i = 0; i < data.Length; i++)
				{					
					if (isDataArray[i] == true)
					{
						isData = true;
					}
				}
	
                if (isData == true)
                {
					// The marginName terms cancel, so the point is centered on the virtual line's
					// x.
					panelCursorPoint.Location = new Point(marginName + panelVirtualLine.Location.X - marginName - panelCursorPoint.Size.Width / 2, panelCursorPoint.Location.Y);
					panelSeek.Location = new Point(panelCursorPoint.Location.X + panelCursorPoint.Size.Width / 2 - panelSeek.Width / 2, panelCursor.Height);
					panelCursor.Invalidate();
                }			
                panelAxis.Invalidate();

                //Raising Event..
                if (Event_panelAxisMouseClick != null)
                {
                    Event_panelAxisMouseClick(this, e);
                }

                m_bLimitDoubleClick = false;
            }
            catch (Exception)
            {
                m_bLimitDoubleClick = false;
            }
        }
        private void panelVirtualLineMouseLeave(object sender, System.EventArgs e)
        {
            panelVirtualLine.Hide();
        }

        /// <summary>
        /// Returns the first strip pixel holding exactly this minute, else the first holding time +
        /// 1, and so on up to time + minPerPix; if none does, it returns finalPix, one past the
        /// last pixel. With an axis of 609 and a 24-hour range, minute 1439 finds no pixel (the
        /// last holds 1437), so the result is 609.
        /// </summary>
        private int findTimeToPix(uint time)
        {
            int i = 0;
            int rn = -1;
            bool b = false;
            try
            {
                for (int j = 0; j < minPerPix + 1; j++)
                {
                    for (i = 0; i < finalPix; i++)
                    {
                        uint cTime = m_npPix2Time[i];
                        // The subtraction is in uint, so a pixel minute below time wraps to a
                        // large number before the cast to long; only pixels at or after the minute
                        // can match.
                        if (System.Math.Abs((long)(cTime - time)) == j)
                        {
                            rn = i; 
                            b = true;
                            break;
                        }
                    }
                    if (b == true)
                    {
                        break;
                    }
                }
                if (b == false || rn == -1)
                {
                    rn = finalPix;
                }
            }
            catch (Exception)
            {
            }
            return rn;
        }

        /// <summary>
        /// Formats a minute as zero-padded HH:MM into timeDataString, e.g. 605 becomes "10:05".
        /// </summary>
        private void TimeIndex2TimeString(uint timeindex)
        {
            uint hour = (uint)(int)(timeindex / 60.0);
            uint min = (timeindex % 60);
            string strHour;
            if (hour < 10)
            {
                strHour = "0" + hour;
            }
            else
            {
                strHour = "" + hour;
            }
            string strMin;
            if (min < 10)
            {
                strMin = "0" + min;
            }
            else
            {
                strMin = "" + min;
            }
            timeDataString = strHour + ":" + strMin;
        }

        private void panelAxisMouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Integer division means only a delta of 120 or more widens the range; any smaller
            // delta, positive ones included, narrows it.
            if (e.Delta / 120 > 0)
            {
                rangeControl(true);
            }
            else
            {
                rangeControl(false);
            }
        }


        private void cursorTimePaint()
        {
            TimeIndex2TimeString(timeDataIndex);

            labelTime.Location = new System.Drawing.Point(panelCursorPoint.Location.X + panelCursorPoint.Width + 5, panelCursorPoint.Location.Y - 5);

            labelTime.Text = timeDataString;
        }

        /// <summary>
        /// Counts the ticks on which the screen pointer has not moved since the previous tick. At
        /// the second such tick it shows the zoom hint at the last axis mouse position and starts
        /// the count again.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            Point ptNow = Cursor.Position;
            if (ptNow == MousePointAxisPre)
            {
                timerCnt++;
            }
            else
            {
                timerCnt = 0;
            }

            if (timerCnt == 2)
            {
                string strZoomInOut = m_ResourceManager.GetString("TOOLTIP_ADJUST_RANGE");
                toolTip1.Show(strZoomInOut, panelAxis, MousePointAxis.X + 10, MousePointAxis.Y);
                timerCnt = 0;
            }
            MousePointAxisPre = Cursor.Position;
        }

        /// <summary>
        /// Sizes the vertical scroller to the axis height on each paint. Maximum is the channel
        /// count with LargeChange 1, so its value can reach m_nCameraNum.
        /// </summary>
        private void panelButton_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                vScroller.Height = panelAxis.Height;
                vScroller.Width = 20;
                vScroller.Location = new System.Drawing.Point(0, 0);
                vScroller.Minimum = 0;
                vScroller.Maximum = m_nCameraNum;
                vScroller.SmallChange = 1;
                vScroller.LargeChange = 1;
            }
            catch (System.Exception ee)
            {
                System.Console.WriteLine(ee.StackTrace);
            }
        }

        /// <summary>
        /// Jumps straight back to the 24-hour view without changing the tick spacing and without
        /// raising a host event.
        /// </summary>
        private void buttonRange_Click(object sender, System.EventArgs e)
        {
            this.displayRange = 24;
            this.UpdateRange();
        }

        /// <summary>
        /// The hint is placed in control coordinates: the button's x plus 10, lowered by the axis
        /// height because the button's y is relative to the bottom strip.
        /// </summary>
        private void buttonRange_MouseHover(object sender, System.EventArgs e)
        {
            m_bToolTip = true;
            string strZoomInOut = m_ResourceManager.GetString("TOOLTIP_RANGE_BACK");
            toolTip1.Show(strZoomInOut, this, buttonRange.Location.X + 10, buttonRange.Location.Y + panelAxis.Height);
        }
        private void buttonRange_MouseLeave(object sender, System.EventArgs e)
        {
            toolTip1.RemoveAll();
            m_bToolTip = false;
        }
        #endregion Local Methods

        /// <summary>
        /// Rate-limits clicks: returns false when less than 3 seconds have passed since the last
        /// accepted call, otherwise stores the current time in tickTime and returns true.
        /// </summary>
        public bool timeCheck_click()
        {
            DateTime now = DateTime.Now;

            if (tickTime != 0)
            {
                // DateTime ticks are 100-nanosecond units, which TimeSpan turns into seconds.
                long totalMs = now.Ticks - tickTime;

                System.TimeSpan t = new TimeSpan(totalMs);
                if (t.TotalSeconds < 3)
                {
                    return false;
                }
            }
            tickTime = now.Ticks;
            return true;
        }

        /// <summary>
        /// 0 means no click has been accepted yet; host code can set it back to 0 so the next click
        /// passes at once.
        /// </summary>
        public long tickTime = 0;
        private int timeBarDispNum; // チャンネル数
        /// <summary>
        /// Number of enabled channels scrolled off above the first row; the paint, name, hit-test
        /// and separate-mode loops all skip this many.
        /// </summary>
        private int timeBarCurIndex; // 表示しているバーの位置
        TimeBarData[] data; // 時刻バーのデータ
        private string[] m_strCamNameDisp;
        private int[] m_npTimePixIndex;
        /// <summary>
        /// Public strip arrays; a reference taken before timeDataMapping runs keeps the old
        /// contents, because each rebuild assigns new arrays.
        /// </summary>
        public uint[] m_npPix2Time;  //ほかのユーザーコントロールからつかわれているのでtrue

        public int finalPageNum;  //ほかのユーザーコントロールからつかわれているのでtrue
        public int finalPix;  //ほかのユーザーコントロールからつかわれているのでtrue
        /// <summary>
        /// Minutes per strip pixel rounded up; it also bounds the search passes in timeDataMapping
        /// and findTimeToPix.
        /// </summary>
        public int minPerPix;  //ほかのユーザーコントロールからつかわれているのでtrue
        /// <summary>
        /// Shared cursor minute, kept within 0 to 1439 by setTimeIndex.
        /// </summary>
        private uint timeDataIndex; // 時刻インデックス
        /// <summary>
        /// Minute at the left edge of the visible window; the horizontal scroller value mirrors it.
        /// </summary>
        private uint timeDataDispIndex; // 時刻表示インデックス
        /// <summary>
        /// Scratch output of TimeIndex2TimeString, read right after each call.
        /// </summary>
        private string timeDataString; // 時刻表示の文字列

        private bool m_bpanelCursorPoint = false;
        public System.Windows.Forms.Timer timer;
        /// <summary>
        /// Ticks in a row without pointer movement, reset by mouse moves over the other strips.
        /// </summary>
        private int timerCnt = 0;

        /// <summary>
        /// Set by setModeOneChannel; it limits initChannel to index 0 and switches the paint code
        /// to a single centered bar without names.
        /// </summary>
        private bool m_bModeOneChannel = false;

        /// <summary>
        /// Bar thickness in pixels, also the height of the separate-mode markers: 8 in normal mode
        /// and 13 in separate mode.
        /// </summary>
        private int m_nTimebarTick = 8;

        /// <summary>
        /// Visible hours, 12 at start. displayMinRange is the number of ticks per hour: 6 means
        /// 10-minute ticks and 12 means 5-minute ticks.
        /// </summary>
        private int displayRange = 12;
        private int displayMinRange = 6;
        /// <summary>
        /// Chooses per-channel markers over the shared seek bar; read by the scroll, update and
        /// clear paths.
        /// </summary>
        private bool m_bSeparateMode = false;

        private System.Windows.Forms.VScrollBar vScroller;
        private System.Windows.Forms.HScrollBar hScroller;

        #region Local Variables

        private IContainer components;

        /// <summary>
        /// カーソル時刻表示ラベル
        /// </summary>
        private Label labelTime;

        private bool m_bWheelMessage = false;
        /// <summary>
        /// True while toolTip1 shows the time or the range hint; mouse moves over the other strips
        /// clear it and stop the timer.
        /// </summary>
        private bool m_bToolTip = false;
        /// <summary>
        /// True once the name tooltip is set for the row under the pointer, so moving within the
        /// row does not set it again.
        /// </summary>
        private bool m_bToolTipName = false;

        /// <summary>
        /// ツールチップ
        /// </summary>
        private ToolTip toolTip1;

        private DoubleBufferPanel panelCursor;  //シークバー部分
        private DoubleBufferPanel panelName;    //チャンネル名部分
        private DoubleBufferPanel panelAxis;     //ヒストグラム部分
        private DoubleBufferPanel panelButton;   //チャンネルアップダウンボタン部分
        private DoubleBufferPanel panelSeek;     //シークバー部分
        private DoubleBufferPanel panelVirtualLine;   //マウスオーバー時に表示される縦線
        private DoubleBufferPanel panelBottom;  //ズームボタン部分
        private DoubleBufferPanel panelCursorPoint;  //ポイント部分

        /// <summary>
        /// Holds the channel-name tooltip, kept apart from toolTip1 so clearing the time tooltip
        /// leaves it alone.
        /// </summary>
        private ToolTip toolTip2;
        /// <summary>
        /// The designer creates the range reset button; the four arrow and zoom buttons are made by
        /// AddButton in the constructor.
        /// </summary>
        private System.Windows.Forms.Button buttonRange;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonRUp;
        private System.Windows.Forms.Button buttonRDown;

        #endregion
    }
}
