/*
 * Shows one camera's recorded video inside a user control. Frames arrive through SetData, SetData2
 * or SetData3, are decoded to YV12 planes by FFCoder and are drawn by DxDraw into panelDisplay;
 * cameras marked bUseIMV also pass through a dewarping step in cameraInterface. A worker thread
 * started by Start runs WorkerThread. For most servers it waits for a frame handed over through
 * m_WaitData and m_DecodingDone; for CompanyID 4000 it drains a queue of reusable PlaybackData
 * slots. An m_nDisplayIdx of -1, or an m_bDecoderInit other than 0, means the draw surface or the
 * decoder is not set up, and each is rebuilt when a suitable frame arrives. Mouse and wheel input
 * drive a stepped digital zoom with two custom scroll bars, or the pan, tilt and zoom of dewarped
 * views, and context-menu items raise events for still capture, aspect ratio and full screen.
 */
namespace NVRClient
{
    using DOALibrary;
    using CydaVan;
    using NVRClient.Live;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    public partial class SearchOne : UserControl
    {
        /// <summary>
        /// Countdown read by timer1sec_Tick to decide whether the audio icon lbAudio is shown;
        /// SetCamera sets it back to 0.
        /// </summary>
        public int AudioCount;
        /// <summary>
        /// Suffixes indexed by PlaySpeed in SetTitle; index 4 gives "[x1]", so PlaySpeed must stay
        /// between 0 and 8 or the title lookup throws.
        /// </summary>
        private string[] arStrPlaySpeed;
        /// <summary>
        /// Cleared whenever a dual-decode re-initialisation starts in Display or DisplayDVR; it is
        /// not read in this class.
        /// </summary>
        public bool bChangeDayDecoderInit;
        /// <summary>
        /// When set, the next frame of type 1 frees and re-creates the decoder, and that frame is
        /// then decoded a second time before the flag is cleared again.
        /// </summary>
        public bool bDualDecoding;
        public bool bPlayAudio;
        public Camera m_csCamera;
        /// <summary>
        /// Copy of the latest packet handed to the worker thread by SetData or SetData2; Start
        /// allocates it at 0x100000 bytes, and it grows when a larger packet comes in.
        /// </summary>
        public byte[] m_byDataBuffer;
        /// <summary>
        /// Holds the last decoded picture as packed YV12 (Y plane, then V, then U). It is sized
        /// width * height * 2 whenever the resolution changes. Redraw, updateDZoom and still
        /// capture read it, and the dewarper reads it through a pinned handle.
        /// </summary>
        public byte[] m_byVideoBuffer;
        /// <summary>
        /// Header of the packet held in m_byDataBuffer; saveStillImageToolStripMenuItem_Click takes
        /// its tmLocal as the capture time.
        /// </summary>
        public CS_DATA_REF m_DataRef;
        public Thread m_thread;
        public event EventHandler Event_AdjustDisplayRatio;
        public event EventHandler Event_FullScreen;
        public event EventHandler Event_RequestStillCapture;
        /// <summary>
        /// Same value as the 0x12 height given to the title strip textOnImage in the constructor.
        /// </summary>
        public const int Scroll_y_magin = 0x12;
        private IContainer components;
        private Label lbName;
        private ContextMenuStrip SearchCamMenu;
        private ToolStripMenuItem saveStiToolStripMenuItem;
        private ToolStripMenuItem saveStillImageToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem adjustDisplayRatioToolStripMenuItem;
        private ToolStripMenuItem adjustDisplayRatioAllToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tsmiFullScreen;
        private Label lbAudio;
        private ImageList ilAudioStatus;
        private scrollbar.scroll hScrollBar1;
        private scrollbar.scroll vScrollBar1;
        private Panel Panel1EmptySpace;
        private Panel panelDisplay;
        public bool m_bIntelCodec;
        /// <summary>
        /// Set by the still-image menu and cleared by the decode path once the next frame's planes
        /// have been copied into m_byVideoBuffer. The menu handler polls it to know when the buffer
        /// holds a fresh frame.
        /// </summary>
        public volatile bool m_bStillCapture;
        private DOATransparentLabel textOnImage;
        /// <summary>
        /// Consecutive decode failures; Display frees the decoder every 3 and DisplayDVR every 10.
        /// </summary>
        private int FailedDecCount;
        /// <summary>
        /// Counts failed DrawImage3 calls; once it has gone past 10, the time of the first such
        /// failure is kept in tmDrawFailed.
        /// </summary>
        private int FailedDrawCount;
        /// <summary>
        /// Unix time of the first draw failure in the current failing run, or 0.0 when the last
        /// draw succeeded.
        /// </summary>
        private double tmDrawFailed;
        /// <summary>
        /// Guard so that only one draw through DxDraw runs at a time between the decode thread and
        /// Redraw.
        /// </summary>
        private volatile bool bNowDrawing;
        /// <summary>
        /// Digital zoom level, kept between 0 (off) and 8 by the mouse wheel; each scroll bar then
        /// ranges from 0 to twice this value.
        /// </summary>
        private int m_nZoomStep;
        /// <summary>
        /// True while the left button is held on a zoomed picture, so timer100ms_Tick keeps panning
        /// one step per tick.
        /// </summary>
        private bool m_bNowMoseDown;
        /// <summary>
        /// Set by SetFocusCamera; the mouse wheel only zooms a control that has this flag set.
        /// </summary>
        public bool m_bFocused;
        private int nD3d;
        /// <summary>
        /// Window handle of panelDisplay, taken in SearchOne_Load and passed to DxDraw.InitDrawEx
        /// and to drawBitmap.
        /// </summary>
        private IntPtr drawHandle;
        private int mouseX;
        private int mouseY;
        private int nSetDataCount;
        /// <summary>
        /// Set when decoder initialisation fails. SetData3 then drops every frame until one of
        /// frame type 1 arrives, and displayQtum empties the PlaybackData pool.
        /// </summary>
        public volatile bool m_bWaitIFrame;
        public CameraInterface cameraInterface;
        private IntPtr imvOutPtr;
        private IntPtr imvInPtr;
        private byte[] imvVideo;
        private byte[] imvRgbBuff;
        private Bitmap imvOutBm;
        private Bitmap imvTempOutBm;
        /// <summary>
        /// Result of the last dewarper call. 0 means ready; any other value makes the next decoded
        /// frame run camera detection and SetVideoParams again.
        /// </summary>
        private eErrorCode imvErrorCode;
        /// <summary>
        /// Requests queued by setIMVChangeMode, setIMVChangePosition and updateIMVPtz; each is
        /// applied on the decode thread, or at once when no decode is running.
        /// </summary>
        private bool imvChangeMode;
        private bool imvChangePosition;
        private bool imvUpdatePtz;
        /// <summary>
        /// Left button held on a dewarped picture. While it is set, timer100ms_Tick pans the view
        /// and Display skips its own imvDrawImage call.
        /// </summary>
        private bool imvLDown;
        /// <summary>
        /// Static, so all SearchOne instances share these press positions and drag offsets.
        /// </summary>
        private static int imvMouseX;
        private static int imvMouseY;
        private static int imvMoveX;
        private static int imvMoveY;
        /// <summary>
        /// Zoom step sent with the next PTZ update, computed as -0.05 times the wheel delta; a
        /// delta of 120 gives -6.
        /// </summary>
        private float imvZoom;
        private volatile bool IsDrawing;
        /// <summary>
        /// Refreshed from Camera.bUseIMV on every frame in Display and selects dewarped drawing
        /// instead of plain DxDraw drawing.
        /// </summary>
        private bool imvUseIMV;
        private SyncEvents _syncEvents;
        /// <summary>
        /// Manual-reset pair for the SetData handshake: SetData sets m_WaitData to wake
        /// displayNvr2, which sets m_DecodingDone when it has finished.
        /// </summary>
        public EventWaitHandle m_WaitData;
        public EventWaitHandle m_DecodingDone;
        /// <summary>
        /// True while a frame is being decoded. SetData, SetData2, SetCamera and the IMV setters
        /// check it so they do not touch the decoder at the same time.
        /// </summary>
        public volatile bool m_bNowDecode;
        /// <summary>
        /// Byte count of the packet in m_byDataBuffer.
        /// </summary>
        public int m_nDataSize;
        public int m_nHeight;
        public int m_nWidth;
        public bool m_bExit;
        public SystemTime m_tmLast;
        /// <summary>
        /// Handle of panelDisplay taken in the constructor; the drawing code uses drawHandle
        /// instead.
        /// </summary>
        public IntPtr diplayWnd;
        /// <summary>
        /// Index returned by DxDraw.InitDrawEx, or -1 when no draw surface exists. Several methods
        /// test it to tell whether drawing has been set up.
        /// </summary>
        public int m_nDisplayIdx;
        public int m_nDecoderIdx;
        private Stopwatch m_StopWatch = new Stopwatch();
        /// <summary>
        /// Result of the last FFCoder.Init: 0 means the decoder is ready, and -1 means it was freed
        /// or never created.
        /// </summary>
        private volatile int m_bDecoderInit;
        /// <summary>
        /// Time of the last per-second rate log in the SetData methods.
        /// </summary>
        private DateTime lastDT;
        public Color Scroll_backColor;
        public Color Scroll_curserColor;
        /// <summary>
        /// Frame descriptors given to the dewarper; SetInputBuffer and SetOutputBuffer fill them
        /// and copy them to unmanaged memory.
        /// </summary>
        private IMV_Buffer imvInputBuf;
        public IMV_Buffer imvOutputBuf;
        /// <summary>
        /// Dewarped view that PTZ input applies to: 1 for a single view, or 1 to 4 in quad mode.
        /// </summary>
        private uint imvNumView;
        /// <summary>
        /// FIFO of filled PlaybackData slots. SetData3 adds to it and displayQtum takes from it,
        /// both under the queue's SyncRoot.
        /// </summary>
        private Queue<PlaybackData> mQueue;
        /// <summary>
        /// Pool of PlaybackData slots that are reused once bFill is false; it is locked on itself
        /// while filled or cleared.
        /// </summary>
        private List<PlaybackData> mLstVideoData;
        /// <summary>
        /// Set by Paint; timer1sec_Tick clears it and redraws the last picture.
        /// </summary>
        public bool m_bReDraw { get; set; }
        /// <summary>
        /// Index into arStrPlaySpeed; reset to 4, the "[x1]" entry, by the constructor and
        /// ResetTitle.
        /// </summary>
        public int PlaySpeed { get; set; }
        public int D3D
        {
            get
            {
                return this.nD3d;
            }
            set
            {
                this.nD3d = value;
                // Changing the value disconnects the live decoder of this slot, but only once a
                // draw surface exists.
                if (this.m_nDisplayIdx != -1)
                {
                    Decoder.LiveDecoder_DISCONNECT(this.m_nDecoderIdx);
                }
            }
        }
        public SearchOne()
        {
            // Both indexes start at -1 so the first frame builds the draw surface, and no D3D
            // change disconnects anything before that.
            this.m_nDisplayIdx = -1;
            this.m_nDecoderIdx = -1;
            this.arStrPlaySpeed = new string[] { "[1/16]", "[1/8]", "[1/4]", "[1/2]", "[x1]", "[x2]", "[x4]", "[x8]", "[x16]" };
            // -1 marks the decoder as not initialised, so the first frame of type 1 runs
            // FFCoder.Init.
            this.m_bDecoderInit = -1;
            this.lastDT = DateTime.Now;
            this.Scroll_backColor = Color.Orange;
            this.Scroll_curserColor = Color.LawnGreen;
            this.imvInputBuf = new IMV_Buffer();
            this.imvOutputBuf = new IMV_Buffer();
            this.imvNumView = 1;
            this.mQueue = new Queue<PlaybackData>();
            this.mLstVideoData = new List<PlaybackData>();
            // Creates the child controls; every line after this uses panelDisplay, the scroll bars
            // or the menu, so it must come first.
            this.InitializeComponent();
            this.PlaySpeed = 4;
            // Reading Handle here forces the panel's window to be created.
            this.diplayWnd = this.panelDisplay.Handle;
            this.panelDisplay.MouseDoubleClick += new MouseEventHandler(this.Panel2_MouseDoubleClick);
            this.panelDisplay.MouseClick += new MouseEventHandler(this.Panel2_MouseClick);
            // Right-clicking anywhere on the control opens the still, ratio and full-screen menu.
            this.ContextMenuStrip = this.SearchCamMenu;
            // The title strip is created in code and added straight to the control, above
            // panelDisplay, which starts 0x12 pixels down.
            this.textOnImage = new DOATransparentLabel();
            this.textOnImage.Visible = true;
            this.textOnImage.BackColor = Color.FromArgb(0xd4, 0xd4, 0xd4);
            this.textOnImage.Caption = " ";
            this.textOnImage.DimmedColor = Color.Yellow;
            this.textOnImage.Font = new Font("Microsoft Sans Serif", 8.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.textOnImage.ForeColor = Color.FromArgb(50, 50, 50);
            this.textOnImage.Location = new Point(0, 0);
            this.textOnImage.Margin = new Padding(1, 1, 1, 1);
            this.textOnImage.Moving = DOATransparentLabel.MoveType.MoveTypeNone;
            this.textOnImage.MovingActive = false;
            // m_nDisplayIdx is still -1 here, so every instance gets the same control name.
            this.textOnImage.Name = "textOnImage" + this.m_nDisplayIdx.ToString();
            this.textOnImage.Radius = 0;
            this.textOnImage.ShapeBorderStyle = DOATransparentLabel.ShapeBorderStyles.ShapeBorderRectangle;
            // 0x400 wide by 0x12 high; SearchOne_Resize later sets the width to the control width.
            this.textOnImage.Size = new Size(0x400, 0x12);
            this.textOnImage.TabIndex = 0;
            this.textOnImage.Opacity = 0xff;
            this.textOnImage.TextAlign = DOATransparentLabel.TextAlignment.TextAlignLeft;
            base.Controls.Add(this.textOnImage);
            this.MouseWheel += new MouseEventHandler(this.SearchOne_MouseWheel);
            // Both bars start hidden and only appear when the wheel zoom goes above step 0.
            this.vScrollBar1.setInit(true, 100, 2, 0, 10);
            this.vScrollBar1.setColor(this.Scroll_backColor, this.Scroll_curserColor);
            // Puts the vertical bar at the bottom-right corner, raised by its own width so it does
            // not overlap the horizontal bar.
            this.vScrollBar1.Location = new Point(base.Location.X + (base.Width - this.vScrollBar1.Width), (base.Location.Y + base.Height) - this.vScrollBar1.Height - this.vScrollBar1.Width);
            this.vScrollBar1.Scroll += new EventHandler(this.vScrollBar1_Scroll);
            this.vScrollBar1.Hide();
            this.hScrollBar1.setInit(false, 100, 2, 0, 10);
            this.hScrollBar1.setColor(this.Scroll_backColor, this.Scroll_curserColor);
            // The horizontal bar sits along the bottom, 0x12 above the lower edge, ending where
            // the vertical bar begins.
            this.hScrollBar1.Location = new Point(((base.Location.X + base.Width) - this.hScrollBar1.Width) - this.hScrollBar1.Height, ((base.Location.Y + base.Height) - this.hScrollBar1.Height) - 0x12);
            this.hScrollBar1.Scroll += new EventHandler(this.hScrollBar1_Scroll);
            this.hScrollBar1.Hide();
            this.Panel1EmptySpace.BackColor = this.Scroll_backColor;
            this.Panel1EmptySpace.Size = new Size(2, 2);
            // The small square fills the corner where the two bars meet and is shown and hidden
            // together with them.
            this.Panel1EmptySpace.Location = new Point(this.hScrollBar1.Location.X + this.hScrollBar1.Width, this.vScrollBar1.Location.Y + this.vScrollBar1.Height);
            this.Panel1EmptySpace.Hide();
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer's container needs disposing here; the pinned GC handles and
            // HGlobal blocks of the dewarping path are not released in this method.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout: builds the name label, the audio icon with its five images, the
        /// context menu and panelDisplay, which holds the scroll bars, and wires the mouse, resize,
        /// load and paint handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SearchOne));
            this.lbName = new Label();
            this.Panel1EmptySpace = new Panel();
            this.hScrollBar1 = new scrollbar.scroll();
            this.vScrollBar1 = new scrollbar.scroll();
            this.lbAudio = new Label();
            this.ilAudioStatus = new ImageList(this.components);
            this.SearchCamMenu = new ContextMenuStrip(this.components);
            this.saveStillImageToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.adjustDisplayRatioToolStripMenuItem = new ToolStripMenuItem();
            this.adjustDisplayRatioAllToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsmiFullScreen = new ToolStripMenuItem();
            this.saveStiToolStripMenuItem = new ToolStripMenuItem();
            this.panelDisplay = new Panel();
            this.SearchCamMenu.SuspendLayout();
            this.panelDisplay.SuspendLayout();
            base.SuspendLayout();
            this.lbName.AutoSize = true;
            this.lbName.Location = new Point(4, 5);
            this.lbName.Name = "lbName";
            this.lbName.Size = new Size(0x4a, 12);
            this.lbName.TabIndex = 0;
            this.lbName.Text = "Display One";
            this.Panel1EmptySpace.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Panel1EmptySpace.BackColor = Color.Transparent;
            this.Panel1EmptySpace.Location = new Point(0x12b, 0x10b);
            this.Panel1EmptySpace.Name = "Panel1EmptySpace";
            this.Panel1EmptySpace.Size = new Size(0x1a, 0x11);
            this.Panel1EmptySpace.TabIndex = 6;
            this.hScrollBar1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.hScrollBar1.BackColor = Color.Transparent;
            this.hScrollBar1.Location = new Point(0x92, 0xf2);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new Size(100, 8);
            this.hScrollBar1.TabIndex = 5;
            this.vScrollBar1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.vScrollBar1.BackColor = Color.Transparent;
            this.vScrollBar1.Location = new Point(0xe1, 0x44);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new Size(100, 8);
            this.vScrollBar1.TabIndex = 4;
            this.lbAudio.ImageIndex = 0;
            this.lbAudio.ImageList = this.ilAudioStatus;
            this.lbAudio.Location = new Point(0x164, 4);
            this.lbAudio.Margin = new Padding(0);
            this.lbAudio.Name = "lbAudio";
            this.lbAudio.Size = new Size(0x10, 0x10);
            this.lbAudio.TabIndex = 1;
            this.lbAudio.Click += new EventHandler(this.lbAudio_Click);
            this.ilAudioStatus.ImageStream = (ImageListStreamer) resources.GetObject("ilAudioStatus.ImageStream");
            this.ilAudioStatus.TransparentColor = Color.Transparent;
            this.ilAudioStatus.Images.SetKeyName(0, "speeker-2.png");
            this.ilAudioStatus.Images.SetKeyName(1, "speeker-1.png");
            this.ilAudioStatus.Images.SetKeyName(2, "speaker-off.png");
            this.ilAudioStatus.Images.SetKeyName(3, "speaker-on.png");
            this.ilAudioStatus.Images.SetKeyName(4, "speaker-off.png");
            this.SearchCamMenu.Items.AddRange(new ToolStripItem[] { this.saveStillImageToolStripMenuItem, this.toolStripMenuItem1, this.adjustDisplayRatioToolStripMenuItem, this.adjustDisplayRatioAllToolStripMenuItem, this.toolStripSeparator1, this.tsmiFullScreen });
            this.SearchCamMenu.Name = "SearchCamMenu";
            this.SearchCamMenu.Size = new Size(0xc9, 0x68);
            this.SearchCamMenu.Opening += new CancelEventHandler(this.SearchCamMenu_Opening);
            this.saveStillImageToolStripMenuItem.Name = "saveStillImageToolStripMenuItem";
            this.saveStillImageToolStripMenuItem.Size = new Size(200, 0x16);
            this.saveStillImageToolStripMenuItem.Text = "Save Still Image";
            this.saveStillImageToolStripMenuItem.Click += new EventHandler(this.saveStillImageToolStripMenuItem_Click);
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(0xc5, 6);
            this.adjustDisplayRatioToolStripMenuItem.Checked = true;
            this.adjustDisplayRatioToolStripMenuItem.CheckState = CheckState.Checked;
            this.adjustDisplayRatioToolStripMenuItem.Name = "adjustDisplayRatioToolStripMenuItem";
            this.adjustDisplayRatioToolStripMenuItem.Size = new Size(200, 0x16);
            this.adjustDisplayRatioToolStripMenuItem.Text = "Adjust Display Ratio";
            this.adjustDisplayRatioToolStripMenuItem.Click += new EventHandler(this.DisplayRatio_Click);
            this.adjustDisplayRatioAllToolStripMenuItem.Checked = true;
            this.adjustDisplayRatioAllToolStripMenuItem.CheckState = CheckState.Checked;
            this.adjustDisplayRatioAllToolStripMenuItem.Name = "adjustDisplayRatioAllToolStripMenuItem";
            this.adjustDisplayRatioAllToolStripMenuItem.Size = new Size(200, 0x16);
            this.adjustDisplayRatioAllToolStripMenuItem.Text = "Adjust Display Ratio All";
            this.adjustDisplayRatioAllToolStripMenuItem.Click += new EventHandler(this.AllDisplayRatio_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(0xc5, 6);
            this.tsmiFullScreen.Name = "tsmiFullScreen";
            this.tsmiFullScreen.Size = new Size(200, 0x16);
            this.tsmiFullScreen.Text = "Full Screen";
            this.tsmiFullScreen.Click += new EventHandler(this.tsmiFullScreen_Click);
            this.saveStiToolStripMenuItem.Name = "saveStiToolStripMenuItem";
            this.saveStiToolStripMenuItem.Size = new Size(0x20, 0x13);
            this.panelDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panelDisplay.BackColor = Color.Black;
            this.panelDisplay.BackgroundImage = (Image) resources.GetObject("panelDisplay.BackgroundImage");
            this.panelDisplay.BackgroundImageLayout = ImageLayout.Center;
            this.panelDisplay.Controls.Add(this.Panel1EmptySpace);
            this.panelDisplay.Controls.Add(this.hScrollBar1);
            this.panelDisplay.Controls.Add(this.vScrollBar1);
            this.panelDisplay.Controls.Add(this.lbAudio);
            this.panelDisplay.Location = new Point(0, 0x12);
            this.panelDisplay.Margin = new Padding(0);
            this.panelDisplay.Name = "panelDisplay";
            this.panelDisplay.Size = new Size(0x17a, 0x12d);
            this.panelDisplay.TabIndex = 1;
            this.panelDisplay.MouseMove += new MouseEventHandler(this.panelDisplay_MouseMove);
            this.panelDisplay.MouseDown += new MouseEventHandler(this.panelDisplay_MouseDown);
            this.panelDisplay.Resize += new EventHandler(this.panelDisplay_Resize);
            this.panelDisplay.MouseUp += new MouseEventHandler(this.panelDisplay_MouseUp);
            base.AutoScaleDimensions = new SizeF(7f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            base.Controls.Add(this.panelDisplay);
            base.Name = "SearchOne";
            base.Size = new Size(0x17a, 0x13f);
            base.Load += new EventHandler(this.SearchOne_Load);
            base.Paint += new PaintEventHandler(this.SearchOne_Paint);
            base.Resize += new EventHandler(this.SearchOne_Resize);
            this.SearchCamMenu.ResumeLayout(false);
            this.panelDisplay.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Wheel handler. Without dewarping it changes the digital zoom step; with dewarping it
        /// zooms the view under the cursor.
        /// </summary>
        private void SearchOne_MouseWheel(object sender, MouseEventArgs e)
        {
            // Zooming needs a draw surface, a decoded picture and the focus given by
            // SetFocusCamera.
            if (((this.m_nDisplayIdx >= 0) && (this.m_byVideoBuffer != null)) && this.m_bFocused)
            {
                Rectangle rect = new Rectangle(0, 0, base.Width, base.Height);
                if (rect.Contains(e.Location))
                {
                    // Digital zoom path: one wheel notch up or down moves one step between 0 and
                    // 8.
                    if (!this.imvUseIMV)
                    {
                        if (e.Delta > 0)
                        {
                            this.m_nZoomStep++;
                            if (this.m_nZoomStep > 8)
                            {
                                this.m_nZoomStep = 8;
                            }
                        }
                        else
                        {
                            this.m_nZoomStep--;
                            if (this.m_nZoomStep < 0)
                            {
                                this.m_nZoomStep = 0;
                            }
                        }
                        // At step 0 the whole picture is visible, so the scroll bars and the
                        // corner square are hidden.
                        if (this.m_nZoomStep == 0)
                        {
                            this.vScrollBar1.Hide();
                            this.hScrollBar1.Hide();
                            this.Panel1EmptySpace.Hide();
                        }
                        else
                        {
                            this.vScrollBar1.Show();
                            this.hScrollBar1.Show();
                            this.Panel1EmptySpace.Show();
                        }
                        // Each bar ranges from 0 to twice the step and starts centred. At step 3
                        // the range is 0 to 6 and the value 3, assuming getMaximum returns the
                        // maximum set here.
                        this.vScrollBar1.setRange(0, this.m_nZoomStep * 2);
                        this.vScrollBar1.setValue(this.vScrollBar1.getMaximum() / 2);
                        this.hScrollBar1.setRange(0, this.m_nZoomStep * 2);
                        this.hScrollBar1.setValue(this.hScrollBar1.getMaximum() / 2);
                        if (this.m_nZoomStep == 0)
                        {
                            base.Cursor = Cursors.Arrow;
                        }
                        // Passes step and scroll position to DxDraw, then redraws the held frame
                        // so the change shows without waiting for the next decode.
                        DxDraw.SetDZoomInfo(this.m_nDisplayIdx, this.m_nZoomStep, this.hScrollBar1.getValue(), this.vScrollBar1.getValue());
                        this.updateDZoom();
                    }
                    else if (this.m_csCamera.ViewType == eViewType.E_VTYPE_PERI)
                    {
                        return;
                    }
                    else
                    {
                        // Picks the quad view under the cursor: top-left is 1, top-right 2,
                        // bottom-left 3, bottom-right 4. For example, a point in the lower-right
                        // quarter gives 1 + 2 + 1 = 4.
                        this.imvNumView = 1;
                        imvMouseX = e.X;
                        imvMouseY = e.Y;
                        if (this.m_csCamera.ViewType == eViewType.E_VTYPE_QUAD)
                        {
                            if (imvMouseY >= (this.panelDisplay.Height / 2))
                            {
                                this.imvNumView += 2;
                            }
                            if (imvMouseX >= (this.panelDisplay.Width / 2))
                            {
                                this.imvNumView++;
                            }
                        }
                        // A forward notch (delta 120) gives -6 and a backward notch gives +6,
                        // passed to SetPosition by imvDrawImage.
                        this.imvZoom = -0.05f * e.Delta;
                        this.updateIMVPtz();
                    }
                }
            }
        }

        /// <summary>
        /// Turns the digital zoom off: step 0, empty scroll ranges, bars hidden and arrow cursor.
        /// It does nothing for dewarped cameras or when no camera is set.
        /// </summary>
        public void resetDZoom()
        {
            if ((this.m_csCamera != null) && !this.imvUseIMV)
            {
                this.m_nZoomStep = 0;
                this.vScrollBar1.setValue(0);
                this.hScrollBar1.setValue(0);
                this.vScrollBar1.setRange(0, 0);
                this.hScrollBar1.setRange(0, 0);
                DxDraw.SetDZoomInfo(this.m_nDisplayIdx, this.m_nZoomStep, this.hScrollBar1.getValue(), this.vScrollBar1.getValue());
                this.vScrollBar1.Hide();
                this.hScrollBar1.Hide();
                this.Panel1EmptySpace.Hide();
                base.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Redraws the held YV12 frame through DrawImage2 so that new zoom settings show at once.
        /// It skips dewarped cameras, missing surfaces, a null server and CompanyID 4000.
        /// </summary>
        private void updateDZoom()
        {
            if (!this.imvUseIMV && ((this.m_byVideoBuffer != null) && (this.m_nDisplayIdx != -1)))
            {
                if ((this.m_csCamera.server != null) && (this.m_csCamera.server.CompanyID != 4000))
                {
                    DxDraw.DrawImage2(this.m_nDisplayIdx, this.m_nWidth, this.m_nHeight, this.m_byVideoBuffer);
                }
            }
        }

        /// <summary>
        /// Marks this slot as focused or not, recolours the title strip and, for certain server
        /// types, starts or stops audio for camera number 1.
        /// </summary>
        public void SetFocusCamera(bool enable)
        {
            this.textOnImage.BackColor = enable ? Color.SkyBlue : Color.Silver;
            this.m_bFocused = enable;
            DebugView.Out(string.Format("SetFocusCamera {0}", enable));
            if (enable)
            {
                // For CompanyID 2000 and 3000 the audio stream is switched through NetSDVR; only
                // camera No 1 plays, and any other camera stops it.
                if (((this.m_csCamera != null) && (this.m_csCamera.server != null)) && ((this.m_csCamera.server.CompanyID == 2000) || (this.m_csCamera.server.CompanyID == 3000)))
                {
                    if (this.m_csCamera.No == 1)
                    {
                        this.bPlayAudio = true;
                        NetSDVR.AudioPlay(this.m_csCamera.server.CompanyID, this.m_csCamera.server.SockIdx, 0, 1);
                    }
                    else
                    {
                        this.bPlayAudio = false;
                        NetSDVR.AudioStop(this.m_csCamera.server.CompanyID, this.m_csCamera.server.SockIdx, 0, 1);
                    }
                    // Icon 1 is shown only when audio plays and the control has Windows Forms
                    // focus; m_bFocused is not used for this.
                    this.lbAudio.ImageIndex = (this.bPlayAudio && this.Focused) ? 1 : 0;
                }
                else if (((this.m_csCamera != null) && (this.m_csCamera.server != null)) && (this.m_csCamera.server.CompanyID == 1000))
                {
                    if (this.m_csCamera.No == 1)
                    {
                        this.bPlayAudio = true;
                    }
                    else
                    {
                        this.bPlayAudio = false;
                    }
                    this.lbAudio.ImageIndex = (this.bPlayAudio && this.Focused) ? 1 : 0;
                }
            }
            else
            {
                // Losing focus always mutes the icon state; the audio stream itself is not stopped
                // here.
                this.bPlayAudio = false;
                this.lbAudio.ImageIndex = (this.bPlayAudio && this.Focused) ? 1 : 0;
            }
        }

        /// <summary>
        /// Forwards the click to the control, then either attaches this slot to the dewarp control
        /// form or hands that form an RGB copy of the current frame.
        /// </summary>
        private void Panel2_MouseClick(object sender, MouseEventArgs e)
        {
            this.OnMouseClick(e);
            try
            {
                // Servers with CompanyID of 1000 or more skip the dewarp control form.
                if (((this.m_csCamera != null) && (this.m_csCamera.server != null)) && (this.m_csCamera.server.CompanyID >= 1000))
                {
                    return;
                }
                // A dewarped camera with the form open registers this slot as the form's target,
                // but only if it is focused.
                if (((this.m_csCamera != null) && this.imvUseIMV) && Program.mainWnd.m_imvCtrlForm.Visible)
                {
                    if (this.m_bFocused)
                    {
                        Program.mainWnd.m_imvCtrlForm.setSearchOne(this);
                    }
                }
                else if (Program.mainWnd.m_imvCtrlForm != null)
                {
                    // The RGB buffer is 3 bytes per pixel and is allocated once per camera;
                    // FreeDraw and Display clear it so it is rebuilt at the new size.
                    if (this.imvRgbBuff == null)
                    {
                        this.imvRgbBuff = new byte[(this.m_nWidth * this.m_nHeight) * 3];
                    }
                    DxDraw.YV12ToRGBEx(this.m_byVideoBuffer, this.imvRgbBuff, this.m_nWidth, this.m_nHeight);
                    Program.mainWnd.m_imvCtrlForm.setBitmapBuff(this.imvRgbBuff, this.m_nWidth, this.m_nHeight);
                }
            }
            catch (Exception exception)
            {
                DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
            }
        }

        /// <summary>
        /// A double-click only reaches the host when the digital zoom is off, so double-clicks
        /// while zoomed do not trigger the host's handler.
        /// </summary>
        private void Panel2_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (this.m_nZoomStep <= 0)
            {
                this.OnMouseDoubleClick(e);
            }
        }

        /// <summary>
        /// Saves a still image. Servers with CompanyID 1000 or more, other than 4000, write a BMP
        /// through the host and this method waits for the file. All others wait for the decode
        /// thread to refresh m_byVideoBuffer and then pass the raw frame to the still-image form.
        /// </summary>
        private void saveStillImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StillImageForm form = Program.mainWnd.m_siForm;
            this.m_bStillCapture = true;
            // File-based path, used when the server itself produces the still.
            if ((this.m_csCamera.server.CompanyID >= 1000) && (this.m_csCamera.server.CompanyID != 4000))
            {
                // The BMP is expected under the common application data folder, named from server
                // IP, camera number and socket index, so each camera gets its own file name.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", string.Format("{0}_{1}_{2}.bmp", this.m_csCamera.server.IP, this.m_csCamera.No, this.m_csCamera.server.SockIdx));
                // An old file is deleted first, so the wait below can only end when a new file has
                // appeared.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (this.Event_RequestStillCapture != null)
                {
                    this.Event_RequestStillCapture(this.m_csCamera, new EventArgs());
                }
                // Polls every 100 ms for up to about 3 seconds, running DoEvents so the host can
                // write the file. A count below 30 afterwards means the file appeared.
                int nWaitCount = 0;
                do
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                    if (File.Exists(path))
                    {
                        break;
                    }
                }
                while (nWaitCount++ < 30);
                // The capture time comes from the header of the last packet received; without a
                // header the form is not shown.
                if ((this.m_DataRef != null) && (this.m_DataRef.tmLocal != null))
                {
                    DateTime time = new DateTime(this.m_DataRef.tmLocal.year, (int) this.m_DataRef.tmLocal.month, (int) this.m_DataRef.tmLocal.day, (int) this.m_DataRef.tmLocal.hour, (int) this.m_DataRef.tmLocal.minute, (int) this.m_DataRef.tmLocal.second, (int) this.m_DataRef.tmLocal.millisecond, DateTimeKind.Local);
                    if (nWaitCount < 30)
                    {
                        form.SetInfo(time, this.m_csCamera, path);
                        if (!form.Visible)
                        {
                            form.ShowDialog();
                        }
                    }
                }
            }
            else
            {
                // Frame-based path: there must already be a decoded picture.
                if (this.m_byVideoBuffer == null)
                {
                    return;
                }
                // m_bStillCapture was set at the top. The decode path clears it after copying the
                // next frame, so this waits up to 300 x 10 ms = 3 s for a fresh frame.
                int nStillWait = 0;
                while (this.m_bStillCapture && (nStillWait++ < 300))
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                    Application.DoEvents();
                }
                if ((this.m_DataRef != null) && (this.m_DataRef.tmLocal != null))
                {
                    DateTime dateTime = new DateTime(this.m_DataRef.tmLocal.year, (int) this.m_DataRef.tmLocal.month, (int) this.m_DataRef.tmLocal.day, (int) this.m_DataRef.tmLocal.hour, (int) this.m_DataRef.tmLocal.minute, (int) this.m_DataRef.tmLocal.second, (int) this.m_DataRef.tmLocal.millisecond, DateTimeKind.Local);
                    // Dewarped cameras save the dewarped output imvVideo at the output buffer size
                    // instead of the raw frame.
                    if ((this.m_csCamera != null) && (this.imvUseIMV && (this.imvVideo != null)))
                    {
                        form.SetInfo(this.imvVideo, 0, (int) this.imvOutputBuf.width, (int) this.imvOutputBuf.height, this.m_csCamera, 0);
                    }
                    else
                    {
                        form.SetInfo(dateTime, this.m_byVideoBuffer, 0, this.m_nWidth, this.m_nHeight, this.m_csCamera, 0);
                    }
                }
                // The dialog opens even when no header is available to give it new information.
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Switches the camera shown in this slot. It waits up to about 99 ms for a running decode
        /// to finish, then clears capture and audio state.
        /// </summary>
        public void SetCamera(Camera csCamera)
        {
            int nWaitCount = 0;
            while (((++nWaitCount < 100) && this.m_bNowDecode))
            {
                Thread.Sleep(1);
                Application.DoEvents();
            }
            this.m_csCamera = csCamera;
            this.m_bStillCapture = false;
            this.AudioCount = 0;
            this.lbAudio.Hide();
            DebugView.Out(string.Format("m_nDecoderIdx={0}", this.m_nDecoderIdx));
            if (this.m_csCamera != null)
            {
                DebugView.Out(string.Format("No={0}, Model={1}, {2}", this.m_csCamera.No, this.m_csCamera.Model, this.imvUseIMV));
            }
            else
            {
                // With no camera, m_WaitData is set so a worker blocked in displayNvr2 wakes up
                // and finishes its cycle.
                this.m_WaitData.Set();
            }
        }

        /// <summary>
        /// Returns panelDisplay's handle, marshalling to the UI thread through Invoke when called
        /// from another thread.
        /// </summary>
        public IntPtr GetDisplayHandle()
        {
            if (base.InvokeRequired)
            {
                SafeGetDisplayHandle method = new SafeGetDisplayHandle(this.GetDisplayHandle);
                return (IntPtr) base.Invoke(method, new object[0]);
            }
            else
            {
                return this.panelDisplay.Handle;
            }
        }

        /// <summary>
        /// Sets the caption of the title strip; called from decode threads, so it goes through
        /// Invoke when needed.
        /// </summary>
        public void SetTitle(string strTitle)
        {
            if (base.InvokeRequired)
            {
                SafeSetTitle method = new SafeSetTitle(this.SetTitle);
                base.Invoke(method, new object[] { strTitle });
            }
            else
            {
                // Only titles longer than 10 characters, such as the timestamped ones from
                // Display, get the play-speed suffix. The short "n. name" title from ResetTitle
                // gets none.
                if (strTitle.Length > 10)
                {
                    strTitle = strTitle + "  " + this.arStrPlaySpeed[this.PlaySpeed];
                }
                this.textOnImage.Caption = " " + strTitle;
            }
        }

        /// <summary>
        /// Frees the decoder so the next frame of type 1 creates it again. Clearing the size also
        /// makes the next frame rebuild the video buffer and draw surface.
        /// </summary>
        public void ResetDecoder()
        {
            if (this.m_nDisplayIdx != -1)
            {
                try
                {
                    this.m_bDecoderInit = -1;
                    // The decoder is freed through the library selected by m_bIntelCodec; Display
                    // sets that flag to false for every frame.
                    if (this.m_bIntelCodec)
                    {
                        IntelCoder.Free(this.m_nDecoderIdx);
                    }
                    else
                    {
                        FFCoder.Free(this.m_nDecoderIdx);
                    }
                    this.m_nWidth = 0;
                    this.m_nHeight = 0;
                    // Repaints without redrawing, so the panel shows its background instead of the
                    // last frame.
                    this.RefreshBackColor(false);
                    DebugView.Out(string.Format("NoVideoDraw.......idx={0}", this.m_nDecoderIdx));
                    return;
                }
                catch (Exception exception)
                {
                    DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
                    return;
                }
            }
        }

        /// <summary>
        /// Releases the DxDraw surface, resets the digital zoom and closes any dewarper.
        /// m_nDisplayIdx becomes -1, so the next good frame calls InitDrawEx again.
        /// </summary>
        public void FreeDraw()
        {
            try
            {
                DebugView.Out(string.Format("start FreeDraw()........ {0}", this.m_nDisplayIdx));
                if (this.m_nDisplayIdx != -1)
                {
                    this.m_nZoomStep = 0;
                    // Both DxDraw calls here are keyed by m_nDecoderIdx, the same key the drawing
                    // calls use.
                    DxDraw.SetDZoomInfo(this.m_nDecoderIdx, this.m_nZoomStep, this.hScrollBar1.getValue(), this.vScrollBar1.getValue());
                    DxDraw.FreeDraw2(this.m_nDecoderIdx);
                    this.m_nDisplayIdx = -1;
                }
                if (this.cameraInterface != null)
                {
                    DebugView.Out(string.Format("before cameraInterface.Close() {0}", this.m_nDisplayIdx));
                    this.cameraInterface.Close();
                    this.cameraInterface = null;
                    DebugView.Out(string.Format("after cameraInterface.Close() {0}", this.m_nDisplayIdx));
                    // Dropping the RGB buffer makes the next user allocate it at the then-current
                    // frame size.
                    this.imvRgbBuff = null;
                }
            }
            catch (Exception exception)
            {
                DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
            }
        }

        /// <summary>
        /// Accepts sizes from 0 up to the array length. With a null array only 0 is accepted; for
        /// example, length 1000 accepts 0 to 1000 and rejects -1 or 1001.
        /// </summary>
        private static bool IsFrameSizeValid(byte[] byData, int nSize)
        {
            return (nSize >= 0) && (nSize <= ((byData != null) ? byData.Length : 0));
        }

        /// <summary>
        /// Decodes and draws one frame for the DVR path. It follows the same steps as Display, but
        /// always sets the title, never dewarps, retries up to 5 times and frees the decoder after
        /// every 10 failures.
        /// </summary>
        public unsafe void DisplayDVR(CS_DATA_REF DataRef, byte[] byData, int nSize)
        {
            if ((!this.m_bExit && (this.m_csCamera != null)) && (DataRef != null) && IsFrameSizeValid(byData, nSize))
            {
                DebugView.Out(string.Format("DisplayDVR CH{0} byFrameType {1} ", DataRef.byChannel, DataRef.byFrameType));
                SystemTime tmLocal = DataRef.tmLocal;
                // The title is "slot. name, yyyy-MM-dd HH:mm:ss.fff". The slot number is
                // m_nDecoderIdx + 1, so index 0 shows as "1.".
                string strTitle = string.Format("{0}. {1}, {2}-{3:00}-{4:00} {5:00}:{6:00}:{7:00}.{8:000}", new object[] { this.m_nDecoderIdx + 1, this.m_csCamera.Name.Trim(), tmLocal.year, tmLocal.month, tmLocal.day, tmLocal.hour, tmLocal.minute, tmLocal.second, tmLocal.millisecond });
                this.SetTitle(strTitle);
                // A change of resolution, or no buffer yet, throws away the draw surface and sizes
                // a new buffer at 2 bytes per pixel. For example, 1920x1080 gives 4,147,200 bytes,
                // of which YV12 uses 3,110,400.
                if (((this.m_nWidth != DataRef.wDataInfo1) || (this.m_nHeight != DataRef.wDataInfo2)) || (this.m_byVideoBuffer == null))
                {
                    this.FreeDraw();
                    this.m_byVideoBuffer = null;
                    this.m_nWidth = DataRef.wDataInfo1;
                    this.m_nHeight = DataRef.wDataInfo2;
                    this.m_byVideoBuffer = new byte[(this.m_nWidth * this.m_nHeight) * 2];
                    this.m_nDisplayIdx = -1;
                    this.RefreshBackColor(true);
                }
                try
                {
                    // Packets for another channel are only logged, so a slot never decodes a
                    // different camera's stream.
                    if (this.m_csCamera.No != DataRef.byChannel)
                    {
                        DebugView.Out("Not same Camera No " + this.m_csCamera.No.ToString() + " " + DataRef.byChannel.ToString());
                    }
                    else
                    {
                        // Maps the packet's codec byte to the decoder's type number: 1 to 2, 2 to
                        // 3, 3 to 1, 4 to 4. Any other byte keeps the default 2.
                        int nCodecType = 2;
                        switch (DataRef.byCodec)
                        {
                            case 1:
                                nCodecType = 2;
                                break;

                            case 2:
                                nCodecType = 3;
                                break;

                            case 3:
                                nCodecType = 1;
                                break;

                            case 4:
                                nCodecType = 4;
                                break;
                        }
                        // Pins the packet for the duration of the native decode calls.
                        fixed (byte* pData = byData)
                        {
                            int nInitOut = 0;
                            int nPitchY = 0;
                            int nPitchUV = 0;
                            uint uPtrY = 0;
                            uint uPtrU = 0;
                            uint uPtrV = 0;
                            int nRetry = 0;
                            // Dual decoding throws the current decoder away on a frame of type 1,
                            // so it is rebuilt from that frame.
                            if (this.bDualDecoding && (DataRef.byFrameType == 1))
                            {
                                this.bChangeDayDecoderInit = false;
                                FFCoder.Free(this.m_nDecoderIdx);
                                this.m_bDecoderInit = -1;
                            }
                            // The decoder is only created on a frame of type 1. Other frames
                            // arriving while it is not ready fall through to the failure branch
                            // below and set m_bWaitIFrame.
                            if ((this.m_bDecoderInit != 0) && (DataRef.byFrameType == 1))
                            {
                                DebugView.Out(string.Format("Try Decoder init. idx={0} retrayCount={1} {2}x{3} ", new object[] { this.m_nDecoderIdx, nRetry, this.m_nWidth, this.m_nHeight }));
                                do
                                {
                                    this.m_bDecoderInit = FFCoder.Init(this.m_nDecoderIdx, nCodecType, 0, &nInitOut, (uint) this.m_nWidth, (uint) this.m_nHeight);
                                    if (this.m_bDecoderInit == 0)
                                    {
                                        break;
                                    }
                                }
                                while (++nRetry < 5);
                                DebugView.Out(string.Format("result m_bDecoderInit={0}  idx={1} retrayCount={2} {3}x{4}", new object[] { this.m_bDecoderInit, this.m_nDecoderIdx, nRetry, this.m_nWidth, this.m_nHeight }));
                            }
                            // Still not initialised: m_bWaitIFrame makes SetData3 discard frames
                            // until the next frame of type 1.
                            if (this.m_bDecoderInit != 0)
                            {
                                this.m_bWaitIFrame = true;
                                DebugView.Out(string.Format("m_bDecoderInit={0} failed {1} retrayCount={2} {3}x{4}", new object[] { this.m_bDecoderInit, this.m_nDecoderIdx, nRetry, this.m_nWidth, this.m_nHeight }));
                            }
                            else
                            {
                                nRetry = 0;
                                DebugView.Out(string.Format("Decode Time -- 1 ", new object[0]));
                                int errorCode = 0;
                                // Only a frame of type 1 is retried, up to 5 attempts; any other
                                // frame gets a single attempt.
                                do
                                {
                                    errorCode = FFCoder.DecodingYV12Ex(this.m_nDecoderIdx, pData, (uint) nSize, &uPtrY, &uPtrU, &uPtrV, &nPitchY, &nPitchUV);
                                    if (errorCode == 0)
                                    {
                                        break;
                                    }
                                }
                                while ((++nRetry < 5) && (DataRef.byFrameType == 1));
                                DebugView.Out(string.Format("Decode Time -- 2 ", new object[0]));
                                // In dual-decode mode the same packet is decoded a second time. If
                                // that fails, the decoder is recreated and the packet retried,
                                // with the same retry rule as above.
                                if (this.bDualDecoding)
                                {
                                    this.bDualDecoding = false;
                                    errorCode = FFCoder.DecodingYV12Ex(this.m_nDecoderIdx, pData, (uint) nSize, &uPtrY, &uPtrU, &uPtrV, &nPitchY, &nPitchUV);
                                    if (errorCode != 0)
                                    {
                                        FFCoder.Free(this.m_nDecoderIdx);
                                        this.m_bDecoderInit = FFCoder.Init(this.m_nDecoderIdx, nCodecType, 0, &nInitOut, (uint) this.m_nWidth, (uint) this.m_nHeight);
                                        nRetry = 0;
                                        do
                                        {
                                            errorCode = FFCoder.DecodingYV12Ex(this.m_nDecoderIdx, pData, (uint) nSize, &uPtrY, &uPtrU, &uPtrV, &nPitchY, &nPitchUV);
                                            if (errorCode == 0)
                                            {
                                                break;
                                            }
                                        }
                                        while ((++nRetry < 5) && (DataRef.byFrameType == 1));
                                        DebugView.Out(string.Format("1. Search FFDecoder Error Code {0} DecoderIdx={1}  modified..........", errorCode, this.m_nDecoderIdx));
                                    }
                                }
                                // The counter is logged before it is increased. Every tenth
                                // consecutive failure frees the decoder, so the next frame of type
                                // 1 starts it fresh.
                                if (errorCode != 0)
                                {
                                    DebugView.Out(string.Format("2. Search FFDecoder Error Code {0} DecoderIdx={1}  ErrorCnt={2}", errorCode, this.m_nDecoderIdx, this.FailedDecCount++));
                                    if ((this.FailedDecCount % 10) == 0)
                                    {
                                        DebugView.Out(string.Format("Search Decoder Free......{0}  FailedDecCount > {1}", this.m_nDecoderIdx, this.FailedDecCount));
                                        FFCoder.Free(this.m_nDecoderIdx);
                                        this.m_bDecoderInit = -1;
                                        this.FailedDecCount = 0;
                                        Application.DoEvents();
                                    }
                                }
                                else
                                {
                                    this.FailedDecCount = 0;
                                    if (errorCode == 0)
                                    {
                                        // The decoder reports plane addresses as uint; they become
                                        // pointers here and for the row copies below.
                                        IntPtr ptrY = new IntPtr((long) uPtrY);
                                        IntPtr ptrU = new IntPtr((long) uPtrU);
                                        IntPtr ptrV = new IntPtr((long) uPtrV);
                                        // Drawing is skipped while another draw is in progress;
                                        // the frame is still copied below if a still capture is
                                        // pending.
                                        if (!this.bNowDrawing)
                                        {
                                            // The draw surface is created lazily at the current
                                            // frame size, with ratio mode 1. On failure the method
                                            // returns and clears m_bNowDecode.
                                            if (this.m_nDisplayIdx == -1)
                                            {
                                                try
                                                {
                                                    this.m_nDisplayIdx = DxDraw.InitDrawEx(this.m_nDecoderIdx, this.drawHandle, this.m_nWidth, this.m_nHeight, 3);
                                                    DxDraw.SetRatio(this.m_nDecoderIdx, 1);
                                                }
                                                catch (Exception exception)
                                                {
                                                    this.m_bNowDecode = false;
                                                    DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
                                                    return;
                                                }
                                            }
                                            if (!this.imvUseIMV)
                                            {
                                                this.bNowDrawing = true;
                                                // A return of 0 from DrawImage3 is treated as a
                                                // failed draw: the surface is released and rebuilt
                                                // on a later frame.
                                                if ((this.m_nDisplayIdx != -1) && (DxDraw.DrawImage3(this.m_nDecoderIdx, this.m_nWidth, this.m_nHeight, (byte*) ((void*) ptrY), (byte*) ((void*) ptrU), (byte*) ((void*) ptrV), nPitchY) == 0))
                                                {
                                                    DebugView.Out(string.Format("Search DrawImage3 error......{0}  ", this.m_nDecoderIdx));
                                                    this.FreeDraw();
                                                    // From the twelfth failure on, the time of the first
                                                    // one is kept. If failures go on for more than 30
                                                    // seconds, the main window gets restart reason 1 and
                                                    // bNoSendKeepAlive is set.
                                                    if (this.FailedDrawCount++ > 10)
                                                    {
                                                        double unixTimestamp = CTime.ConvertToUnixTimestamp(DateTime.Now);
                                                        if (this.tmDrawFailed == 0.0)
                                                        {
                                                            this.tmDrawFailed = unixTimestamp;
                                                        }
                                                        if ((unixTimestamp - this.tmDrawFailed) > 30.0)
                                                        {
                                                            Program.mainWnd.m_RestartReason = 1;
                                                            DebugView.Out("Search bNoSendKeepAlive = true");
                                                            Program.mainWnd.bNoSendKeepAlive = true;
                                                        }
                                                        else if (Program.mainWnd.bNoSendKeepAlive)
                                                        {
                                                            Program.mainWnd.bNoSendKeepAlive = false;
                                                        }
                                                    }
                                                    this.bNowDrawing = false;
                                                    return;
                                                }
                                                else
                                                {
                                                    // A successful draw clears the failure time, so the
                                                    // next failure starts a new 30-second window.
                                                    this.bNowDrawing = false;
                                                    this.tmDrawFailed = 0.0;
                                                }
                                            }
                                        }
                                        DebugView.Out(string.Format("Decode Time -- 4 ", new object[0]));
                                        int startIndex = 0;
                                        int nOffset = 0;
                                        // The planes are copied out only when a still is requested
                                        // or the dewarper needs the frame; plain drawing works
                                        // from the decoder's own planes.
                                        if (this.m_bStillCapture || this.imvUseIMV)
                                        {
                                            Application.DoEvents();
                                            // Copies row by row, stepping the source by the pitch
                                            // so any padding after each row is skipped. For
                                            // 640x480 the Y plane takes 307,200 bytes, V then
                                            // starts at 307,200 and U at 384,000, each 76,800
                                            // bytes.
                                            for (int i = 0; i < this.m_nHeight; i++)
                                            {
                                                Marshal.Copy(ptrY, this.m_byVideoBuffer, startIndex, this.m_nWidth);
                                                startIndex += this.m_nWidth;
                                                nOffset += nPitchY;
                                                ptrY = new IntPtr(uPtrY + nOffset);
                                            }
                                            nOffset = 0;
                                            for (int j = 0; j < (this.m_nHeight / 2); j++)
                                            {
                                                Marshal.Copy(ptrV, this.m_byVideoBuffer, startIndex, this.m_nWidth / 2);
                                                startIndex += this.m_nWidth / 2;
                                                nOffset += nPitchUV;
                                                ptrV = new IntPtr(uPtrV + nOffset);
                                            }
                                            nOffset = 0;
                                            for (int k = 0; k < (this.m_nHeight / 2); k++)
                                            {
                                                Marshal.Copy(ptrU, this.m_byVideoBuffer, startIndex, this.m_nWidth / 2);
                                                startIndex += this.m_nWidth / 2;
                                                nOffset += nPitchUV;
                                                ptrU = new IntPtr(uPtrU + nOffset);
                                            }
                                            // Clearing the flag tells
                                            // saveStillImageToolStripMenuItem_Click that
                                            // m_byVideoBuffer now holds a fresh frame.
                                            this.m_bStillCapture = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exception2)
                {
                    this.bNowDrawing = false;
                    DebugView.Out(exception2.Message + Environment.NewLine + exception2.StackTrace);
                }
            }
        }

        /// <summary>
        /// Decodes one frame, draws it through DxDraw or through the dewarper, and keeps decoder,
        /// draw surface and dewarper state in step with the frame size. It is called by
        /// displayNvr2, displayQtum and SetData2; init and decode retries stop at 3 attempts.
        /// </summary>
        public unsafe void Display(CS_DATA_REF DataRef, byte[] byData, int nSize)
        {
            if ((!this.m_bExit && (this.m_csCamera != null)) && (DataRef != null) && IsFrameSizeValid(byData, nSize))
            {
                SystemTime tmLocal = DataRef.tmLocal;
                string strTitle = string.Format("{0}. {1}, {2}-{3:00}-{4:00} {5:00}:{6:00}:{7:00}.{8:000}", new object[] { this.m_nDecoderIdx + 1, this.m_csCamera.Name.Trim(), tmLocal.year, tmLocal.month, tmLocal.day, tmLocal.hour, tmLocal.minute, tmLocal.second, tmLocal.millisecond });
                // The title only changes for CompanyID 0, 3000 and 4000 with media connected. Any
                // other server at 1000 or above that is connected leaves without decoding.
                // Everything else, including a 3000 or 4000 server without media, falls through
                // with the title unchanged.
                if ((((this.m_csCamera.server.CompanyID == 0) || (this.m_csCamera.server.CompanyID == 3000)) || (this.m_csCamera.server.CompanyID == 4000)) && this.m_csCamera.server.bMediaConnected)
                {
                    this.SetTitle(strTitle);
                }
                else if ((this.m_csCamera.server.CompanyID >= 1000) && this.m_csCamera.server.bConnected)
                {
                    return;
                }
                // Same rebuild on a size change as in DisplayDVR: a new buffer of width * height *
                // 2 bytes and no draw surface.
                if (((this.m_nWidth != DataRef.wDataInfo1) || (this.m_nHeight != DataRef.wDataInfo2)) || (this.m_byVideoBuffer == null))
                {
                    this.FreeDraw();
                    this.m_byVideoBuffer = null;
                    this.m_nWidth = DataRef.wDataInfo1;
                    this.m_nHeight = DataRef.wDataInfo2;
                    this.m_byVideoBuffer = new byte[(this.m_nWidth * this.m_nHeight) * 2];
                    this.m_nDisplayIdx = -1;
                    this.RefreshBackColor(true);
                }
                // The RGB copy is dropped on every frame, so the dewarp control form always gets a
                // buffer at the current size.
                this.imvRgbBuff = null;
                this.imvUseIMV = this.m_csCamera.bUseIMV;
                // Frames of 0xa20 x 0x798 switch dewarping on only when the model string contains
                // the one model checked here; that choice is stored on the Camera.
                if (((this.m_nWidth == 0xa20) && (this.m_nHeight == 0x798)) && !this.m_csCamera.bUseIMV)
                {
                    if (this.m_csCamera.Model.ToUpper().Contains("MPC1070PN"))
                    {
                        this.m_csCamera.bUseIMV = this.imvUseIMV = true;
                    }
                    else
                    {
                        this.imvUseIMV = false;
                    }
                }
                else if ((this.m_nWidth != 0xa20) || (this.m_nHeight != 0x798))
                {
                    this.m_csCamera.bUseIMV = this.imvUseIMV = false;
                    if (this.cameraInterface != null)
                    {
                        FFCoder.Free(this.m_nDecoderIdx);
                        this.m_bDecoderInit = -1;
                        this.cameraInterface.Close();
                        this.cameraInterface = null;
                    }
                }
                int errorCode = 0;
                // This path always uses FFCoder, so ResetDecoder frees through FFCoder afterwards.
                this.m_bIntelCodec = false;
                try
                {
                    if (this.m_csCamera.No != DataRef.byChannel)
                    {
                        DebugView.Out("Not same Camera No " + this.m_csCamera.No.ToString() + " " + DataRef.byChannel.ToString());
                    }
                    else
                    {
                        int nCodecType = 2;
                        switch (DataRef.byCodec)
                        {
                            case 1:
                                nCodecType = 2;
                                break;

                            case 2:
                                nCodecType = 3;
                                break;

                            case 3:
                                nCodecType = 1;
                                break;

                            case 4:
                                nCodecType = 4;
                                break;
                        }
                        fixed (byte* pData = byData)
                        {
                            int nInitOut = 0;
                            int nPitchY = 0;
                            int nPitchUV = 0;
                            uint uPtrY = 0;
                            uint uPtrU = 0;
                            uint uPtrV = 0;
                            int nRetry = 0;
                            if (this.bDualDecoding && (DataRef.byFrameType == 1))
                            {
                                this.bChangeDayDecoderInit = false;
                                FFCoder.Free(this.m_nDecoderIdx);
                                this.m_bDecoderInit = -1;
                            }
                            if ((this.m_bDecoderInit != 0) && (DataRef.byFrameType == 1))
                            {
                                DebugView.Out(string.Format("Try Decoder init. idx={0} retrayCount={1} {2}x{3} ", new object[] { this.m_nDecoderIdx, nRetry, this.m_nWidth, this.m_nHeight }));
                                do
                                {
                                    this.m_bDecoderInit = FFCoder.Init(this.m_nDecoderIdx, nCodecType, 0, &nInitOut, (uint) this.m_nWidth, (uint) this.m_nHeight);
                                    if (this.m_bDecoderInit == 0)
                                    {
                                        break;
                                    }
                                }
                                while (++nRetry < 3);
                                DebugView.Out(string.Format("result m_bDecoderInit={0}  idx={1} retrayCount={2} {3}x{4}", new object[] { this.m_bDecoderInit, this.m_nDecoderIdx, nRetry, this.m_nWidth, this.m_nHeight }));
                            }
                            if (this.m_bDecoderInit != 0)
                            {
                                this.m_bWaitIFrame = true;
                                DebugView.Out(string.Format("m_bDecoderInit={0} failed {1} retrayCount={2} {3}x{4}", new object[] { this.m_bDecoderInit, this.m_nDecoderIdx, nRetry, this.m_nWidth, this.m_nHeight }));
                            }
                            else
                            {
                                nRetry = 0;
                                do
                                {
                                    errorCode = FFCoder.DecodingYV12Ex(this.m_nDecoderIdx, pData, (uint) nSize, &uPtrY, &uPtrU, &uPtrV, &nPitchY, &nPitchUV);
                                    if (errorCode == 0)
                                    {
                                        break;
                                    }
                                }
                                while ((++nRetry < 3) && (DataRef.byFrameType == 1));
                                if (this.bDualDecoding)
                                {
                                    this.bDualDecoding = false;
                                    errorCode = FFCoder.DecodingYV12Ex(this.m_nDecoderIdx, pData, (uint) nSize, &uPtrY, &uPtrU, &uPtrV, &nPitchY, &nPitchUV);
                                    if (errorCode != 0)
                                    {
                                        FFCoder.Free(this.m_nDecoderIdx);
                                        this.m_bDecoderInit = FFCoder.Init(this.m_nDecoderIdx, nCodecType, 0, &nInitOut, (uint) this.m_nWidth, (uint) this.m_nHeight);
                                        nRetry = 0;
                                        do
                                        {
                                            errorCode = FFCoder.DecodingYV12Ex(this.m_nDecoderIdx, pData, (uint) nSize, &uPtrY, &uPtrU, &uPtrV, &nPitchY, &nPitchUV);
                                            if (errorCode == 0)
                                            {
                                                break;
                                            }
                                        }
                                        while ((++nRetry < 3) && (DataRef.byFrameType == 1));
                                        DebugView.Out(string.Format("1. Search FFDecoder Error Code {0} DecoderIdx={1}  modified..........", errorCode, this.m_nDecoderIdx));
                                    }
                                }
                                if (errorCode != 0)
                                {
                                    DebugView.Out(string.Format("2. Search FFDecoder Error Code {0} DecoderIdx={1}  ErrorCnt={2}", errorCode, this.m_nDecoderIdx, this.FailedDecCount++));
                                    // Every third consecutive failure frees the decoder; for
                                    // example, failures 1 and 2 only log, and failure 3 frees it
                                    // and resets the count.
                                    if ((this.FailedDecCount % 3) == 0)
                                    {
                                        DebugView.Out(string.Format("Search Decoder Free......{0}  FailedDecCount > {1}", this.m_nDecoderIdx, this.FailedDecCount));
                                        FFCoder.Free(this.m_nDecoderIdx);
                                        this.m_bDecoderInit = -1;
                                        this.FailedDecCount = 0;
                                        Application.DoEvents();
                                    }
                                }
                                else
                                {
                                    this.FailedDecCount = 0;
                                    if (errorCode == 0)
                                    {
                                        IntPtr ptrY = new IntPtr((long) uPtrY);
                                        IntPtr ptrU = new IntPtr((long) uPtrU);
                                        IntPtr ptrV = new IntPtr((long) uPtrV);
                                        // Creates the dewarper on the first dewarped frame and
                                        // pins m_byVideoBuffer as its input.
                                        if (this.imvUseIMV)
                                        {
                                            if (this.cameraInterface == null)
                                            {
                                                this.cameraInterface = new CameraInterface();
                                                if (this.cameraInterface != null)
                                                {
                                                    DebugView.Out(string.Format("cameraInterface.SetLens......{0}", this.cameraInterface.SetLens(1)));
                                                    this.SetInputBuffer(this.m_nWidth, this.m_nHeight, this.m_byVideoBuffer);
                                                    this.SetOutputBuffer();
                                                }
                                            }
                                            else if ((this.m_nWidth != this.imvInputBuf.width) || (this.m_nHeight != this.imvInputBuf.height))
                                            {
                                                this.SetInputBuffer(this.m_nWidth, this.m_nHeight, this.m_byVideoBuffer);
                                                this.imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
                                            }
                                        }
                                        if (!this.bNowDrawing)
                                        {
                                            if (this.m_nDisplayIdx == -1)
                                            {
                                                try
                                                {
                                                    this.m_nDisplayIdx = DxDraw.InitDrawEx(this.m_nDecoderIdx, this.drawHandle, this.m_nWidth, this.m_nHeight, 3);
                                                    DxDraw.SetRatio(this.m_nDecoderIdx, 1);
                                                }
                                                catch (Exception exception)
                                                {
                                                    this.m_bNowDecode = false;
                                                    DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
                                                    return;
                                                }
                                            }
                                            // Dewarped frames are not drawn here; imvDrawImage
                                            // draws them after the planes have been copied.
                                            if (!this.imvUseIMV)
                                            {
                                                this.bNowDrawing = true;
                                                int nDrawHeight = this.m_nHeight;
                                                // For CompanyID 4000 a 1088-row frame is drawn with
                                                // only 0x438 rows.
                                                if ((this.m_csCamera.server.CompanyID == 4000) && (this.m_nHeight == 1088))
                                                {
                                                    nDrawHeight = 0x438;
                                                }
                                                if ((this.m_nDisplayIdx != -1) && (DxDraw.DrawImage3(this.m_nDecoderIdx, this.m_nWidth, nDrawHeight, (byte*) ((void*) ptrY), (byte*) ((void*) ptrU), (byte*) ((void*) ptrV), nPitchY) == 0))
                                                {
                                                    DebugView.Out(string.Format("Search DrawImage3 error......{0}  ", this.m_nDecoderIdx));
                                                    this.FreeDraw();
                                                    if (this.FailedDrawCount++ > 10)
                                                    {
                                                        double unixTimestamp = CTime.ConvertToUnixTimestamp(DateTime.Now);
                                                        if (this.tmDrawFailed == 0.0)
                                                        {
                                                            this.tmDrawFailed = unixTimestamp;
                                                        }
                                                        if ((unixTimestamp - this.tmDrawFailed) > 30.0)
                                                        {
                                                            Program.mainWnd.m_RestartReason = 1;
                                                            DebugView.Out("Search bNoSendKeepAlive = true");
                                                            Program.mainWnd.bNoSendKeepAlive = true;
                                                        }
                                                        else if (Program.mainWnd.bNoSendKeepAlive)
                                                        {
                                                            Program.mainWnd.bNoSendKeepAlive = false;
                                                        }
                                                    }
                                                    this.bNowDrawing = false;
                                                    return;
                                                }
                                                else
                                                {
                                                    this.bNowDrawing = false;
                                                    this.tmDrawFailed = 0.0;
                                                }
                                            }
                                        }
                                        int startIndex = 0;
                                        int nOffset = 0;
                                        // Dewarping reads m_byVideoBuffer through the pinned input
                                        // buffer, so the planes must be copied on every dewarped
                                        // frame.
                                        if (this.m_bStillCapture || this.imvUseIMV)
                                        {
                                            Application.DoEvents();
                                            for (int i = 0; i < this.m_nHeight; i++)
                                            {
                                                Marshal.Copy(ptrY, this.m_byVideoBuffer, startIndex, this.m_nWidth);
                                                startIndex += this.m_nWidth;
                                                nOffset += nPitchY;
                                                ptrY = new IntPtr(uPtrY + nOffset);
                                            }
                                            nOffset = 0;
                                            for (int j = 0; j < (this.m_nHeight / 2); j++)
                                            {
                                                Marshal.Copy(ptrV, this.m_byVideoBuffer, startIndex, this.m_nWidth / 2);
                                                startIndex += this.m_nWidth / 2;
                                                nOffset += nPitchUV;
                                                ptrV = new IntPtr(uPtrV + nOffset);
                                            }
                                            nOffset = 0;
                                            for (int k = 0; k < (this.m_nHeight / 2); k++)
                                            {
                                                Marshal.Copy(ptrU, this.m_byVideoBuffer, startIndex, this.m_nWidth / 2);
                                                startIndex += this.m_nWidth / 2;
                                                nOffset += nPitchUV;
                                                ptrU = new IntPtr(uPtrU + nOffset);
                                            }
                                            this.m_bStillCapture = false;
                                        }
                                        if (this.imvUseIMV)
                                        {
                                            // Pending mode and position changes are applied here,
                                            // on the decode thread, and only while the dewarper is
                                            // ready. Each sets the not-initialised code first, so
                                            // an exception leaves it unready.
                                            if (this.imvChangeMode && (this.imvErrorCode == 0))
                                            {
                                                this.imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
                                                this.imvChangeMode = false;
                                                DebugView.Out(string.Format("Search ChangeMode imvChangeMode......{0}, SetViewType......{1}", this.m_csCamera.CameraPosition, this.m_csCamera.ViewType));
                                                this.imvErrorCode = (eErrorCode) this.cameraInterface.SetViewType((uint) this.m_csCamera.ViewType);
                                            }
                                            else if (this.imvChangePosition && (this.imvErrorCode == 0))
                                            {
                                                this.imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
                                                this.imvChangePosition = false;
                                                DebugView.Out(string.Format("Search ChangeMode imvChangePosition......{0}, SetViewType......{1}", this.m_csCamera.CameraPosition, this.m_csCamera.ViewType));
                                                this.imvErrorCode = (eErrorCode) this.cameraInterface.SetCameraPosition((uint) this.m_csCamera.CameraPosition);
                                                // After a new mounting position, the four quad views
                                                // are forced back to their default angles.
                                                this.initImvQuadPos(true);
                                            }
                                            else if (this.imvErrorCode != 0)
                                            {
                                                this.imvErrorCode = (eErrorCode) this.cameraInterface.CheckCameraType(this.imvInPtr.ToPointer(), 9);
                                                DebugView.Out(string.Format("Search cameraInterface.CheckCameraType......{0}", this.imvErrorCode));
                                                bool bSampleUsed = false;
                                                byte[] backupBuffer = null;
                                                string samplePath = Program.mainWnd.NVRCLIENT_PATH + "PanomorhSample.dat";
                                                // If detection fails and a stored sample frame
                                                // exists, the sample is loaded into the video buffer
                                                // for the check and SetVideoParams. The live frame
                                                // is then restored from the backup.
                                                if ((this.imvErrorCode == eErrorCode.E_ERR_NOTPANOMORPH) && File.Exists(samplePath))
                                                {
                                                    bSampleUsed = true;
                                                    backupBuffer = new byte[(this.m_nWidth * this.m_nHeight) * 2];
                                                    Array.Copy(this.m_byVideoBuffer, backupBuffer, this.m_byVideoBuffer.Length);
                                                    FileStream stream = new FileStream(samplePath, FileMode.Open);
                                                    stream.Read(this.m_byVideoBuffer, 0, this.m_byVideoBuffer.Length);
                                                    stream.Close();
                                                    this.imvErrorCode = (eErrorCode) this.cameraInterface.CheckCameraType(this.imvInPtr.ToPointer(), 9);
                                                    DebugView.Out(string.Format("Search cameraInterface.CheckCameraType......{0}", this.imvErrorCode));
                                                }
                                                this.imvErrorCode = (eErrorCode) this.cameraInterface.SetVideoParams(this.imvInPtr.ToPointer(), this.imvOutPtr.ToPointer(), 9, (uint) this.m_csCamera.ViewType, (uint) this.m_csCamera.CameraPosition);
                                                DebugView.Out(string.Format("Search cameraInterface.SetVideoParams......{0}", this.imvErrorCode));
                                                if (bSampleUsed && (backupBuffer != null))
                                                {
                                                    Array.Copy(backupBuffer, this.m_byVideoBuffer, this.m_byVideoBuffer.Length);
                                                }
                                                // The first successful setup stores the current
                                                // frame as the sample file for later use.
                                                if ((this.imvErrorCode == 0) && !File.Exists(samplePath))
                                                {
                                                    FileStream stream2 = new FileStream(samplePath, FileMode.Create, FileAccess.Write, FileShare.None);
                                                    stream2.Write(this.m_byVideoBuffer, 0, this.m_byVideoBuffer.Length);
                                                    stream2.Close();
                                                }
                                                // Once set up, zoom is limited to 20 to 180. Quad
                                                // mode restores the four per-view angles saved on
                                                // the Camera with absolute mode 0; a single view
                                                // starts at pan 0, tilt 0, zoom 40 with mode 1.
                                                if (this.imvErrorCode == 0)
                                                {
                                                    DebugView.Out(string.Format("cameraInterface.SetZoomLimits......{0}", this.cameraInterface.SetZoomLimits(20f, 180f)));
                                                    this.cameraInterface.SetViewType((uint) this.m_csCamera.ViewType);
                                                    float pan = 0f;
                                                    float tilt = 0f;
                                                    float zoom = 40f;
                                                    Camera camera = this.m_csCamera;
                                                    if (camera.ViewType == eViewType.E_VTYPE_QUAD)
                                                    {
                                                        pan = camera.imvPan1;
                                                        tilt = camera.imvTilt1;
                                                        zoom = camera.imvZoom1;
                                                        this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 1);
                                                        pan = camera.imvPan2;
                                                        tilt = camera.imvTilt2;
                                                        zoom = camera.imvZoom2;
                                                        this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 2);
                                                        pan = camera.imvPan3;
                                                        tilt = camera.imvTilt3;
                                                        zoom = camera.imvZoom3;
                                                        this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 3);
                                                        pan = camera.imvPan4;
                                                        tilt = camera.imvTilt4;
                                                        zoom = camera.imvZoom4;
                                                        this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 4);
                                                    }
                                                    else
                                                    {
                                                        this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 1, 1);
                                                    }
                                                }
                                            }
                                            // While the left button is held, timer100ms_Tick draws
                                            // instead, so decode and drag do not both call Update.
                                            if (!this.imvLDown)
                                            {
                                                this.imvDrawImage();
                                            }
                                            // The open dewarp control form gets an RGB copy of
                                            // every dewarped frame.
                                            if (Program.mainWnd.m_imvCtrlForm.Visible)
                                            {
                                                if (this.imvRgbBuff == null)
                                                {
                                                    this.imvRgbBuff = new byte[(this.m_nWidth * this.m_nHeight) * 3];
                                                }
                                                DxDraw.YV12ToRGBEx(this.m_byVideoBuffer, this.imvRgbBuff, this.m_nWidth, this.m_nHeight);
                                                Program.mainWnd.m_imvCtrlForm.setBitmapBuff(this.imvRgbBuff, this.m_nWidth, this.m_nHeight);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exception2)
                {
                    this.bNowDrawing = false;
                    DebugView.Out(exception2.Message + Environment.NewLine + exception2.StackTrace);
                }
            }
        }

        /// <summary>
        /// Draws the held frame again, for example after a paint. It is skipped when there is no
        /// surface, no picture, or a draw is already running.
        /// </summary>
        public void Redraw()
        {
            if (this.m_nDisplayIdx >= 0)
            {
                if ((this.m_byVideoBuffer == null) || ((this.m_nWidth == 0) || (this.m_nHeight == 0)))
                {
                    DebugView.Out("Redraw........failed 2");
                    return;
                }
                try
                {
                    if (!this.bNowDrawing)
                    {
                        this.bNowDrawing = true;
                        Application.DoEvents();
                        if (this.imvUseIMV)
                        {
                            // A buffer whose first four bytes are all zero is taken as holding no
                            // picture and is not drawn.
                            if ((((this.imvVideo[0] != 0) || (this.imvVideo[1] != 0)) || (this.imvVideo[2] != 0)) || (this.imvVideo[3] != 0))
                            {
                                DxDraw.DrawImage2(this.m_nDecoderIdx, (int) this.imvOutputBuf.width, (int) this.imvOutputBuf.height, this.imvVideo);
                                DebugView.Out(string.Format("Redraw........imvUseIMV idx={0}", this.m_nDecoderIdx));
                            }
                        }
                        else if ((((this.m_byVideoBuffer[0] != 0) || (this.m_byVideoBuffer[1] != 0)) || (this.m_byVideoBuffer[2] != 0)) || (this.m_byVideoBuffer[3] != 0))
                        {
                            DxDraw.DrawImage2(this.m_nDecoderIdx, this.m_nWidth, this.m_nHeight, this.m_byVideoBuffer);
                        }
                        this.bNowDrawing = false;
                    }
                }
                catch (Exception exception)
                {
                    DebugView.Out("Redraw........failed 3");
                    DebugView.Out(exception.Message + Environment.NewLine + exception.Message);
                }
            }
        }

        /// <summary>
        /// Clears the frame buffer and size, so the next frame rebuilds buffer and surface, and
        /// resets the title, speed and focus.
        /// </summary>
        public void ResetTitle(int nIdx)
        {
            this.PlaySpeed = 4;
            this.m_byVideoBuffer = null;
            this.m_nWidth = 0;
            this.m_nHeight = 0;
            string strTitle = string.Format("{0}. {1}", nIdx + 1, (this.m_csCamera != null) ? this.m_csCamera.Name : " ");
            this.SetTitle(strTitle);
            this.SetFocusCamera(false);
        }

        /// <summary>
        /// Keeps the audio icon at the right edge, just below the title strip.
        /// </summary>
        private void panelDisplay_Resize(object sender, EventArgs e)
        {
            if ((this.lbAudio != null) && (this.textOnImage != null))
            {
                this.lbAudio.Location = new Point((this.panelDisplay.Width - this.lbAudio.Width) - 2, this.textOnImage.Height + 2);
            }
        }

        /// <summary>
        /// Except for CompanyID 0 and 4000, whose ratio is handled inside DxDraw, the panel is
        /// re-fitted to the new size. The title strip follows the width, and any open dewarp
        /// control panel is hidden.
        /// </summary>
        private void SearchOne_Resize(object sender, EventArgs e)
        {
            if (((this.m_csCamera != null) && (this.m_csCamera.server.CompanyID != 0)) && (this.m_csCamera.server.CompanyID != 4000))
            {
                this.setResizePanelDisplay(!this.adjustDisplayRatioToolStripMenuItem.Checked);
            }
            if ((this.textOnImage != null) && (base.Width != this.textOnImage.Width))
            {
                this.textOnImage.Size = new Size(base.Width, 0x12);
            }
            if (Program.mainWnd.m_imvCtrlForm != null)
            {
                Program.mainWnd.ShowPanomorphCtrl(false);
            }
        }

        /// <summary>
        /// One cycle of the handshake worker: blocks until SetData sets m_WaitData, decodes if the
        /// server is CompanyID 0, then resets m_WaitData and signals m_DecodingDone.
        /// </summary>
        public void displayNvr2()
        {
            if ((this.m_csCamera == null) || (this.m_csCamera.server.CompanyID != 4000))
            {
                this.m_WaitData.WaitOne();
                if (!this.m_bExit)
                {
                    this.m_bNowDecode = true;
                    if (((this.m_csCamera != null) && (this.m_csCamera.server.CompanyID == 0)) && (this.m_DataRef != null))
                    {
                        // Drops the last 4 bytes of the stored packet before decoding.
                        this.Display(this.m_DataRef, this.m_byDataBuffer, this.m_nDataSize - 4);
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                    // m_WaitData is reset before m_DecodingDone is set, so the waiting SetData
                    // caller can hand over the next frame at once.
                    this.m_WaitData.Reset();
                    this.m_DecodingDone.Set();
                    this.m_bNowDecode = false;
                }
            }
        }

        /// <summary>
        /// Drains the PlaybackData queue for CompanyID 4000. InputEvent is polled without waiting,
        /// and each queued slot is decoded and then marked free for reuse.
        /// </summary>
        public void displayQtum()
        {
            if (this._syncEvents.InputEvent.WaitOne(0))
            {
                if ((this.m_csCamera != null) && (this.m_csCamera.server.CompanyID == 4000))
                {
                    int count;
                    do
                    {
                        PlaybackData data;
                        object syncRoot = ((ICollection) this.mQueue).SyncRoot;
                        Monitor.Enter(syncRoot);
                        try
                        {
                            // The queue lock is held only for the count and the dequeue, so
                            // SetData3 can keep adding while a frame decodes.
                            count = this.mQueue.Count;
                            if (count == 0)
                            {
                                // An empty queue ends the loop here, so the Reset below is not
                                // reached this way, and InputEvent stays set for the next poll.
                                return;
                            }
                            data = this.mQueue.Dequeue();
                        }
                        finally
                        {
                            Monitor.Exit(syncRoot);
                        }
                        this.m_bNowDecode = true;
                        this.Display(data.dataRef, data.data, data.dataSize);
                        data.bFill = false;
                        this.m_bNowDecode = false;
                        // A failed decoder init throws away the whole slot pool, including any
                        // queued data, so that buffers are not kept while frames are skipped.
                        if (this.m_bWaitIFrame)
                        {
                            this.FreePlaybackData();
                        }
                    }
                    while (count > 0);
                    this._syncEvents.InputEvent.Reset();
                }
                else
                {
                    Thread.Sleep(10);
                    this.m_bNowDecode = false;
                }
            }
            else
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs until m_bExit is set, picking the queue path for CompanyID 4000 and the handshake
        /// path otherwise. Exceptions are logged and the loop goes on.
        /// </summary>
        public void WorkerThread()
        {
            while (true)
            {
                if (this.m_bExit)
                {
                    this.m_bNowDecode = false;
                    Thread.Sleep(10);
                    break;
                }
                try
                {
                    if (this.m_csCamera == null)
                    {
                        Thread.Sleep(100);
                    }
                    else if (this.m_csCamera.server.CompanyID == 4000)
                    {
                        this.displayQtum();
                        Thread.Sleep(1);
                    }
                    else
                    {
                        this.displayNvr2();
                    }
                }
                catch (Exception exception)
                {
                    DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
                    DebugView.Out(string.Format("Live WorkerThread....Exception...{0}", this.m_nDecoderIdx));
                }
            }
            DebugView.Out(string.Format("Live WorkerThread....End...{0}", this.m_nDecoderIdx));
        }

        /// <summary>
        /// Prepares the buffers and events and starts the worker thread once. The receive buffer
        /// starts at 0x100000 bytes and m_DecodingDone starts set, so the first SetData does not
        /// wait.
        /// </summary>
        public void Start()
        {
            this.m_bExit = false;
            this.m_byDataBuffer = new byte[0x100000];
            this.m_nDataSize = 0;
            this.m_WaitData = new ManualResetEvent(false);
            this.m_DecodingDone = new ManualResetEvent(true);
            this.m_WaitData.Reset();
            this.m_bStillCapture = false;
            if (this._syncEvents == null)
            {
                this._syncEvents = new SyncEvents();
            }
            if (this.m_thread == null)
            {
                this.m_thread = new Thread(new ThreadStart(this.WorkerThread));
                this.m_thread.Start();
            }
        }

        /// <summary>
        /// Asks the worker to leave through m_bExit, waits briefly, then aborts the thread and
        /// drops the events. Start must be called again before SetData is used.
        /// </summary>
        public void Stop()
        {
            this.m_bExit = true;
            Application.DoEvents();
            Thread.Sleep(50);
            try
            {
                if (this.m_thread != null)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                    Application.DoEvents();
                    this.m_thread.Abort();
                    this.m_thread = null;
                    this.m_WaitData = null;
                    this.m_DecodingDone = null;
                }
            }
            catch (Exception exception)
            {
                DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
            }
        }

        /// <summary>
        /// Returns the first slot that is not filled, or adds a new one. The caller must hold the
        /// lock on mLstVideoData, as SetData3 does.
        /// </summary>
        public PlaybackData GetPlaybackData()
        {
            if (this.mLstVideoData.Count > 0)
            {
                foreach (PlaybackData data in this.mLstVideoData)
                {
                    if (!data.bFill)
                    {
                        return data;
                    }
                }
            }
            PlaybackData item = new PlaybackData();
            this.mLstVideoData.Add(item);
            return item;
        }

        /// <summary>
        /// Empties the slot pool under its lock. Slots still in mQueue stay reachable from the
        /// queue.
        /// </summary>
        private void FreePlaybackData()
        {
            lock (this.mLstVideoData)
            {
                for (int i = 0; i < this.mLstVideoData.Count; i++)
                {
                    this.mLstVideoData[i].data = null;
                    this.mLstVideoData[i] = null;
                }
                this.mLstVideoData.Clear();
            }
        }

        /// <summary>
        /// Queue-based input for the CompanyID 4000 path. It copies the packet into a pooled slot,
        /// enqueues it and sets InputEvent for displayQtum.
        /// </summary>
        public void SetData3(CS_DATA_REF DataRef, byte[] pbyData, int nDataSize)
        {
            this.nSetDataCount++;
            // Once per change of the wall-clock second, the number of packets received since the
            // last log is logged and reset.
            int second = this.lastDT.Second;
            DateTime now = DateTime.Now;
            if (second != now.Second)
            {
                this.lastDT = DateTime.Now;
                DebugView.Out(string.Format("SetData3 C#{0} : Counts={1} m_bNowDecode={2} DataRef.byFrameType={3}", new object[] { DataRef.byChannel, this.nSetDataCount, this.m_bNowDecode, DataRef.byFrameType }));
                this.nSetDataCount = 0;
            }
            // After a decoder failure only a frame of type 1 is accepted; it clears the wait, and
            // later frames are queued again.
            if (!this.m_bWaitIFrame || (DataRef.byFrameType == 1))
            {
                this.m_bWaitIFrame = false;
                PlaybackData playbackData;
                lock (this.mLstVideoData)
                {
                    playbackData = this.GetPlaybackData();
                    playbackData.dataRef = DataRef.Clone();
                    // A slot's array only grows, when the new packet is larger than the size last
                    // stored, so reused slots keep their larger arrays.
                    if ((playbackData.data == null) || (playbackData.dataSize < nDataSize))
                    {
                        playbackData.data = new byte[nDataSize];
                    }
                    playbackData.bFill = true;
                    playbackData.dataSize = nDataSize;
                    Array.Copy(pbyData, playbackData.data, nDataSize);
                }
                object syncRoot = ((ICollection) this.mQueue).SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    this.mQueue.Enqueue(playbackData);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
                this._syncEvents.InputEvent.Set();
            }
        }

        /// <summary>
        /// Decodes directly on the calling thread when no decode is running; otherwise the packet
        /// is only stored in m_byDataBuffer and not drawn.
        /// </summary>
        public void SetData2(CS_DATA_REF DataRef, byte[] pbyData, int nDataSize)
        {
            this.nSetDataCount++;
            if (this.lastDT.Second != DateTime.Now.Second)
            {
                this.lastDT = DateTime.Now;
                DebugView.Out(string.Format("SetData2 C#{0} : Counts={1} m_bNowDecode={2} DataRef.byFrameType={3}", new object[] { DataRef.byChannel, this.nSetDataCount, this.m_bNowDecode, DataRef.byFrameType }));
                this.nSetDataCount = 0;
            }
            if (nDataSize > this.m_byDataBuffer.Length)
            {
                this.m_byDataBuffer = new byte[nDataSize];
            }
            Array.Copy(pbyData, this.m_byDataBuffer, nDataSize);
            this.m_DataRef = DataRef;
            this.m_nDataSize = nDataSize;
            if (!this.m_bNowDecode)
            {
                this.m_bNowDecode = true;
                this.Display(this.m_DataRef, pbyData, this.m_nDataSize);
                this.m_bNowDecode = false;
            }
        }

        /// <summary>
        /// Hands a packet to the worker thread. It waits up to about 5 ms for a running decode,
        /// drops non-type-1 frames while the decoder is not ready, then signals displayNvr2 and
        /// waits up to one second for it to finish.
        /// </summary>
        public void SetData(CS_DATA_REF DataRef, byte[] pbyData, int nDataSize)
        {
            this.nSetDataCount++;
            if (this.lastDT.Second != DateTime.Now.Second)
            {
                this.lastDT = DateTime.Now;
                DebugView.Out(string.Format("SetData C#{0} : Counts={1} {2}", DataRef.byChannel, this.nSetDataCount, this.m_bNowDecode));
                this.nSetDataCount = 0;
            }
            int nWaitCount = 0;
            while ((nWaitCount++ < 5) && this.m_bNowDecode)
            {
                Thread.Sleep(1);
                Application.DoEvents();
                if (nWaitCount == 1)
                {
                    DebugView.Out("Search Now decoding.........");
                }
            }
            // Until the decoder is ready, only a frame of type 1 is passed on, since Display only
            // initialises on that type.
            if ((this.m_bDecoderInit != 0) && (DataRef.byFrameType != 1))
            {
                DebugView.Out(string.Format("SetData Skip return idx={0}, FrameType={1}, {2}x{3}", new object[] { this.m_nDecoderIdx, DataRef.byFrameType, DataRef.wDataInfo1, DataRef.wDataInfo2 }));
            }
            else
            {
                if (nDataSize > this.m_byDataBuffer.Length)
                {
                    this.m_byDataBuffer = new byte[nDataSize];
                }
                Array.Copy(pbyData, this.m_byDataBuffer, nDataSize);
                this.m_DataRef = DataRef;
                this.m_nDataSize = nDataSize;
                this.m_WaitData.Set();
                // After the wait, m_DecodingDone is reset whether the decode finished or the
                // second ran out, so the next call waits again.
                this.m_DecodingDone.WaitOne(1000);
                this.m_DecodingDone.Reset();
            }
        }

        /// <summary>
        /// Repaints panel and control on the UI thread and, if asked, draws the held frame again.
        /// </summary>
        public void RefreshBackColor(bool bRedraw)
        {
            if (base.InvokeRequired)
            {
                SafeRefreshBackColor method = new SafeRefreshBackColor(this.RefreshBackColor);
                base.Invoke(method, new object[] { bRedraw });
            }
            else
            {
                this.panelDisplay.Refresh();
                base.Refresh();
                if (bRedraw)
                {
                    this.Redraw();
                }
            }
        }

        /// <summary>
        /// Toggles keeping the aspect ratio. For CompanyID 0 and 4000 DxDraw scales inside the
        /// panel; for other servers the panel itself is resized.
        /// </summary>
        private void DisplayRatio_Click(object sender, EventArgs e)
        {
            if (this.m_csCamera != null)
            {
                if ((this.m_csCamera.server.CompanyID == 0) || (this.m_csCamera.server.CompanyID == 4000))
                {
                    if (this.adjustDisplayRatioToolStripMenuItem.Checked)
                    {
                        this.adjustDisplayRatioToolStripMenuItem.Checked = false;
                        DxDraw.SetRatio(this.m_nDecoderIdx, 0);
                    }
                    else
                    {
                        this.adjustDisplayRatioToolStripMenuItem.Checked = true;
                        DxDraw.SetRatio(this.m_nDecoderIdx, 1);
                    }
                }
                else
                {
                    this.adjustDisplayRatioToolStripMenuItem.Checked = !this.adjustDisplayRatioToolStripMenuItem.Checked;
                    // Checked means keep the ratio, so the panel is letterboxed; unchecked
                    // stretches it to the full control.
                    this.setResizePanelDisplay(!this.adjustDisplayRatioToolStripMenuItem.Checked);
                }
            }
            this.RefreshBackColor(true);
        }

        /// <summary>
        /// Toggles the all-slots option and raises Event_AdjustDisplayRatio with the new state
        /// boxed as the sender, for the host to apply to every slot.
        /// </summary>
        private void AllDisplayRatio_Click(object sender, EventArgs e)
        {
            if (this.adjustDisplayRatioAllToolStripMenuItem.Checked)
            {
                this.adjustDisplayRatioAllToolStripMenuItem.Checked = false;
            }
            else
            {
                this.adjustDisplayRatioAllToolStripMenuItem.Checked = true;
            }
            if (this.Event_AdjustDisplayRatio != null)
            {
                this.Event_AdjustDisplayRatio(this.adjustDisplayRatioAllToolStripMenuItem.Checked, e);
            }
        }

        /// <summary>
        /// Applies a ratio setting pushed by the host, such as the result of
        /// Event_AdjustDisplayRatio, to both menu items and to the drawing.
        /// </summary>
        public void SetDisplayRatio(bool bRatio)
        {
            this.adjustDisplayRatioToolStripMenuItem.Checked = bRatio;
            this.adjustDisplayRatioAllToolStripMenuItem.Checked = bRatio;
            if (this.m_csCamera != null)
            {
                if ((this.m_csCamera.server.CompanyID == 0) || (this.m_csCamera.server.CompanyID == 4000))
                {
                    if (bRatio)
                    {
                        DxDraw.SetRatio(this.m_nDecoderIdx, 1);
                    }
                    else
                    {
                        DxDraw.SetRatio(this.m_nDecoderIdx, 0);
                    }
                    this.RefreshBackColor(true);
                }
                else
                {
                    this.setResizePanelDisplay(!this.adjustDisplayRatioToolStripMenuItem.Checked);
                }
            }
        }

        /// <summary>
        /// Called every 100 ms by the host. It repeats the zoom-pan step while the button is held
        /// and, for dewarped cameras, turns a drag into relative pan and tilt or refreshes the
        /// control form's RGB copy.
        /// </summary>
        public unsafe void timer100ms_Tick()
        {
            if (this.m_bNowMoseDown)
            {
                this.m_bReDraw = false;
                this.DZoomAdjust(this.mouseX, this.mouseY);
            }
            // Does nothing with the dewarper while a mode or position change is still pending.
            if (!this.imvChangeMode && !this.imvChangePosition)
            {
                try
                {
                    if (((this.m_csCamera != null) && this.imvUseIMV) && (this.cameraInterface != null))
                    {
                        if (this.imvLDown)
                        {
                            // Pan grows with the square of the drag: the sign of moveX times moveX
                            // squared over the control width. Dragging 40 px left on a 400 px
                            // control gives -4.
                            float fPan = imvMoveX * (((float) imvMoveX) / ((float) base.Width));
                            if (imvMoveX < 0)
                            {
                                fPan *= -1f;
                            }
                            // Tilt is a tenth of the vertical drag with inverted sign; dragging 20
                            // px down gives -2.
                            float fTilt = -imvMoveY * 0.1f;
                            float fZoom = 0f;
                            if (this.imvErrorCode == 0)
                            {
                                // Mode 1 applies the values as changes to the current view, so
                                // holding still past the start point keeps panning on each tick.
                                this.cameraInterface.SetPosition(&fPan, &fTilt, &fZoom, 1, this.imvNumView);
                                this.imvDrawImage();
                            }
                        }
                        else if (((this.cameraInterface != null) && (Program.mainWnd.m_imvCtrlForm != null)) && Program.mainWnd.m_imvCtrlForm.Visible)
                        {
                            if (this.imvRgbBuff == null)
                            {
                                this.imvRgbBuff = new byte[(this.m_nWidth * this.m_nHeight) * 3];
                            }
                            DxDraw.YV12ToRGBEx(this.m_byVideoBuffer, this.imvRgbBuff, this.m_nWidth, this.m_nHeight);
                            Program.mainWnd.m_imvCtrlForm.setBitmapBuff(this.imvRgbBuff, this.m_nWidth, this.m_nHeight);
                        }
                    }
                }
                catch (Exception exception)
                {
                    DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
                }
            }
        }

        /// <summary>
        /// Called every second by the host. It redraws after a paint (except for CompanyID 4000)
        /// and shows or hides the audio icon.
        /// </summary>
        public void timer1sec_Tick()
        {
            if (!this.m_bExit)
            {
                if (this.m_bReDraw)
                {
                    this.m_bReDraw = false;
                    if ((this.m_csCamera != null) && (this.m_csCamera.server.CompanyID != 4000))
                    {
                        this.Redraw();
                    }
                }
                // Zero or less hides the icon. A positive count shows it and resets the count to
                // 1, so the icon stays visible on later ticks until AudioCount is set back to 0,
                // as SetCamera does.
                if (this.AudioCount-- <= 0)
                {
                    this.lbAudio.Hide();
                    this.AudioCount = 0;
                }
                else
                {
                    this.lbAudio.Show();
                    this.lbAudio.ImageIndex = this.bPlayAudio ? 1 : 0;
                    this.AudioCount = 1;
                }
            }
        }

        /// <summary>
        /// Takes drawHandle only here, after the panel exists; frames decoded before Load would
        /// pass a zero handle to InitDrawEx.
        /// </summary>
        private void SearchOne_Load(object sender, EventArgs e)
        {
            this.LoadSkins();
            this.UpdateLanguage();
            this.drawHandle = this.panelDisplay.Handle;
        }

        /// <summary>
        /// Replaces the menu texts with strings from the main window's resources; a missing
        /// resource only logs.
        /// </summary>
        private void UpdateLanguage()
        {
            try
            {
                ResourceManager rm = Program.mainWnd.m_ResourceManager;
                this.saveStillImageToolStripMenuItem.Text = rm.GetString("LM_MI_SAVE_STILLIMAGE");
                this.adjustDisplayRatioToolStripMenuItem.Text = rm.GetString("LM_MI_DIPLAY_RATIO");
                this.adjustDisplayRatioAllToolStripMenuItem.Text = rm.GetString("LM_MI_DIPLAY_RATIO_ALL");
                this.tsmiFullScreen.Text = rm.GetString("MAIN_FULLSCREEN");
            }
            catch (Exception exception)
            {
                DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
            }
        }

        /// <summary>
        /// Replaces the designer background of panelDisplay with the NoVideo image from the skins
        /// folder; the picture shows whenever no frame is drawn.
        /// </summary>
        private void LoadSkins()
        {
            string str = Program.mainWnd.NVRCLIENT_SKINSPATH;
            this.panelDisplay.BackgroundImage = Image.FromFile(str + "NoVideo.png");
        }

        /// <summary>
        /// Toggles the check mark and raises Event_FullScreen with the new state boxed as the
        /// sender.
        /// </summary>
        private void tsmiFullScreen_Click(object sender, EventArgs e)
        {
            this.tsmiFullScreen.Checked = !this.tsmiFullScreen.Checked;
            if (this.Event_FullScreen != null)
            {
                this.Event_FullScreen(this.tsmiFullScreen.Checked, e);
            }
        }

        public void SetFullScreenStatus(bool bChecked)
        {
            this.tsmiFullScreen.Checked = bChecked;
        }

        public void lbAudio_Clear()
        {
            this.bPlayAudio = false;
            this.lbAudio.ImageIndex = 0;
        }

        public void lbAudio_On()
        {
            this.bPlayAudio = true;
            this.lbAudio.ImageIndex = (this.bPlayAudio && this.Focused) ? 1 : 0;
        }

        /// <summary>
        /// Toggles audio for this slot. Only CompanyID 2000 and 3000 servers get the NetSDVR play
        /// or stop call.
        /// </summary>
        private void lbAudio_Click(object sender, EventArgs e)
        {
            this.bPlayAudio = !this.bPlayAudio;
            this.lbAudio.ImageIndex = (this.bPlayAudio && this.Focused) ? 1 : 0;
            if (((this.m_csCamera != null) && (this.m_csCamera.server != null)) && ((this.m_csCamera.server.CompanyID == 2000) || (this.m_csCamera.server.CompanyID == 3000)))
            {
                if (!this.bPlayAudio)
                {
                    DebugView.Out(string.Format("SetFocusCamera bPlayAudio Stop {0}", this.bPlayAudio));
                    NetSDVR.AudioStop(this.m_csCamera.server.CompanyID, this.m_csCamera.server.SockIdx, 0, 1);
                }
                else
                {
                    NetSDVR.AudioPlay(this.m_csCamera.server.CompanyID, this.m_csCamera.server.SockIdx, 0, 1);
                }
            }
        }

        /// <summary>
        /// Enables Save Still Image whenever a camera with a server is set. The second branch, for
        /// a pending capture with a picture, also re-enables both ratio items.
        /// </summary>
        private void SearchCamMenu_Opening(object sender, CancelEventArgs e)
        {
            if ((this.m_byVideoBuffer == null) || (!this.m_bStillCapture || (this.m_csCamera == null)))
            {
                if ((this.m_csCamera != null) && (this.m_csCamera.server != null))
                {
                    this.saveStillImageToolStripMenuItem.Enabled = true;
                }
                else
                {
                    this.saveStillImageToolStripMenuItem.Enabled = false;
                }
            }
            else
            {
                this.saveStillImageToolStripMenuItem.Enabled = true;
                this.adjustDisplayRatioAllToolStripMenuItem.Enabled = true;
                this.adjustDisplayRatioToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// True means the picture is stretched to the full control, because ratio adjustment is
        /// off.
        /// </summary>
        public bool getRatioStatus()
        {
            return !this.adjustDisplayRatioToolStripMenuItem.Checked;
        }

        /// <summary>
        /// Sizes and places panelDisplay on the UI thread, either filling the area below the title
        /// strip or letterboxed to the video ratio. Nothing happens before a frame size is known.
        /// </summary>
        public void setResizePanelDisplay(bool bFull)
        {
            if (base.InvokeRequired)
            {
                SafesetResizePanelDisplay method = new SafesetResizePanelDisplay(this.setResizePanelDisplay);
                base.Invoke(method, new object[] { bFull });
            }
            else
            {
                int width;
                int height;
                int nDispWidth;
                int nDispHeight;
                if ((this.m_nWidth != 0) && (this.m_nHeight != 0))
                {
                    width = this.m_nWidth;
                    height = this.m_nHeight;
                    if (bFull)
                    {
                        this.panelDisplay.Location = new Point(0, this.textOnImage.Height);
                        this.panelDisplay.Width = base.Width;
                        this.panelDisplay.Height = base.Height - this.textOnImage.Height;
                    }
                    else
                    {
                        // The area is cut down to multiples of 8, and half of the cut-off is added
                        // back as margin so the picture stays centred.
                        int nAreaWidth = base.Width;
                        int nAreaHeight = base.Height - this.textOnImage.Height;
                        int nRemainW = nAreaWidth % 8;
                        int nRemainH = nAreaHeight % 8;
                        nAreaWidth -= nRemainW;
                        nAreaHeight -= nRemainH;
                        float fAreaRatio = ((float) nAreaWidth) / ((float) nAreaHeight);
                        float fVideoRatio = ((float) width) / ((float) height);
                        float fScale = 0f;
                        nDispWidth = 0;
                        nDispHeight = 0;
                        int nPosX = 0;
                        int nPosY = 0;
                        // Fits the tighter side. For example, a 640x498 control with an 18 px
                        // title gives a 640x480 area (ratio 1.33); a 1280x720 video (1.78) scales
                        // by 0.5 to 640x360, placed at y = (480 - 360) / 2 + 18 = 78.
                        if (fAreaRatio > fVideoRatio)
                        {
                            fScale = ((float) nAreaHeight) / ((float) height);
                            nDispWidth = (int) (width * fScale);
                            nDispHeight = nAreaHeight;
                            nPosX = (nAreaWidth - nDispWidth) / 2;
                        }
                        else
                        {
                            fScale = ((float) nAreaWidth) / ((float) width);
                            nDispHeight = (int) (height * fScale);
                            nDispWidth = nAreaWidth;
                            nPosY = (nAreaHeight - nDispHeight) / 2;
                        }
                        nPosX += nRemainW / 2;
                        nPosY += (nRemainH / 2) + this.textOnImage.Height;
                        this.panelDisplay.Location = new Point(nPosX, nPosY);
                        this.panelDisplay.Width = nDispWidth;
                        this.panelDisplay.Height = nDispHeight;
                        DebugView.Out(string.Format("PandelDisplay StartPos({0},{1}), {2}x{3}", new object[] { nPosX, nPosY, nDispWidth, nDispHeight }));
                    }
                }
            }
        }

        /// <summary>
        /// Either bar sends the new scroll position to DxDraw and redraws the held frame at once.
        /// </summary>
        private void vScrollBar1_Scroll(object sender, EventArgs e)
        {
            if ((this.m_nDecoderIdx >= 0) && !this.imvUseIMV)
            {
                DebugView.Out(string.Format("1. LiveOne ZoomStep={0} hStep={1} vStep={2}", this.m_nZoomStep, this.hScrollBar1.getValue(), this.vScrollBar1.getValue()));
                DxDraw.SetDZoomInfo(this.m_nDecoderIdx, this.m_nZoomStep, this.hScrollBar1.getValue(), this.vScrollBar1.getValue());
                this.updateDZoom();
            }
        }

        private void hScrollBar1_Scroll(object sender, EventArgs e)
        {
            if ((this.m_nDecoderIdx >= 0) && !this.imvUseIMV)
            {
                DebugView.Out(string.Format("2. LiveOne ZoomStep={0} hStep={1} vStep={2}", this.m_nZoomStep, this.hScrollBar1.getValue(), this.vScrollBar1.getValue()));
                DxDraw.SetDZoomInfo(this.m_nDecoderIdx, this.m_nZoomStep, this.hScrollBar1.getValue(), this.vScrollBar1.getValue());
                this.updateDZoom();
            }
        }

        /// <summary>
        /// Starts a drag. Dewarped cameras pick the quad view under the cursor and start PTZ
        /// dragging; a zoomed plain picture starts stepping its scroll position toward the cursor.
        /// </summary>
        private void panelDisplay_MouseDown(object sender, MouseEventArgs e)
        {
            this.mouseX = e.X;
            this.mouseY = e.Y;
            if ((this.m_csCamera != null) && this.imvUseIMV)
            {
                imvMouseX = e.X;
                imvMouseY = e.Y;
                this.imvNumView = 1;
                if (this.m_csCamera.ViewType == eViewType.E_VTYPE_QUAD)
                {
                    if (imvMouseY >= (this.panelDisplay.Height / 2))
                    {
                        this.imvNumView += 2;
                    }
                    if (imvMouseX >= (this.panelDisplay.Width / 2))
                    {
                        this.imvNumView++;
                    }
                }
                // The dewarp control form is pointed at this slot on every press.
                if (this.imvUseIMV && (Program.mainWnd.m_imvCtrlForm != null))
                {
                    Program.mainWnd.m_imvCtrlForm.setSearchOne(this);
                }
                if (e.Button == MouseButtons.Left)
                {
                    this.imvLDown = true;
                }
            }
            else if ((this.m_nZoomStep > 0) && (e.Button == MouseButtons.Left))
            {
                this.m_bNowMoseDown = true;
                this.DZoomAdjust(this.mouseX, this.mouseY);
            }
            // The press is forwarded so the host sees it, whichever path ran.
            this.OnMouseDown(e);
        }

        /// <summary>
        /// Ends a drag. The host only gets MouseUp when the pointer moved more than 10 px, with the
        /// position moved into this control's coordinates by adding the panel offset.
        /// </summary>
        private void panelDisplay_MouseUp(object sender, MouseEventArgs e)
        {
            this.m_bNowMoseDown = false;
            if ((this.m_csCamera != null) && this.imvUseIMV)
            {
                if (e.Button == MouseButtons.Left)
                {
                    this.imvLDown = false;
                }
                imvMoveX = 0;
                imvMoveY = 0;
            }
            if ((Math.Abs((int) (this.mouseX - e.X)) > 10) || (Math.Abs((int) (this.mouseY - e.Y)) > 10))
            {
                DebugView.Out(string.Format("{0}x{1}, {2}x{3}", new object[] { e.X, e.Y, e.X + this.panelDisplay.Location.X, e.Y + this.panelDisplay.Location.Y }));
                MouseEventArgs args = new MouseEventArgs(e.Button, e.Clicks, e.X + this.panelDisplay.Location.X, e.Y + this.panelDisplay.Location.Y, e.Delta);
                this.OnMouseUp(args);
            }
        }

        /// <summary>
        /// Chooses a pan cursor by the larger distance from the control centre. On a 400 px wide
        /// control, X = 50 gives a horizontal distance of 150, so PanWest is chosen unless the
        /// vertical distance is larger.
        /// </summary>
        private void setDZoomCursors(int X, int Y)
        {
            int nDiffX = (this.Width / 2) - X;
            int nDiffY = (this.Height / 2) - Y;
            if (Math.Abs(nDiffX) > Math.Abs(nDiffY))
            {
                if (nDiffX > 0)
                {
                    this.Cursor = Cursors.PanWest;
                }
                else
                {
                    this.Cursor = Cursors.PanEast;
                }
            }
            else if (nDiffY > 0)
            {
                this.Cursor = Cursors.PanNorth;
            }
            else
            {
                this.Cursor = Cursors.PanSouth;
            }
        }

        /// <summary>
        /// Moves the zoom window one scroll step toward the side of the centre where the point
        /// lies, within the bar range, then redraws. With Width 400 and X = 50, the horizontal
        /// value drops by 1.
        /// </summary>
        private void DZoomAdjust(int X, int Y)
        {
            if (!this.imvUseIMV)
            {
                int nDiffX = (this.Width / 2) - X;
                int nDiffY = (this.Height / 2) - Y;
                if (Math.Abs(nDiffX) > Math.Abs(nDiffY))
                {
                    if (nDiffX > 0)
                    {
                        if (this.hScrollBar1.getValue() > 0)
                        {
                            this.hScrollBar1.setValue(this.hScrollBar1.getValue() - 1);
                        }
                    }
                    else if (this.hScrollBar1.getValue() < this.hScrollBar1.getMaximum())
                    {
                        this.hScrollBar1.setValue(this.hScrollBar1.getValue() + 1);
                    }
                }
                else if (nDiffY > 0)
                {
                    if (this.vScrollBar1.getValue() > 0)
                    {
                        this.vScrollBar1.setValue(this.vScrollBar1.getValue() - 1);
                    }
                }
                else if (this.vScrollBar1.getValue() < this.vScrollBar1.getMaximum())
                {
                    this.vScrollBar1.setValue(this.vScrollBar1.getValue() + 1);
                }
                DxDraw.SetDZoomInfo(this.m_nDecoderIdx, this.m_nZoomStep, this.hScrollBar1.getValue(), this.vScrollBar1.getValue());
                this.updateDZoom();
            }
        }

        /// <summary>
        /// Moving over the panel takes keyboard focus, so wheel events reach this control. It shows
        /// the pan cursor when zoomed and records the drag offset for timer100ms_Tick.
        /// </summary>
        private void panelDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            this.Focus();
            if (this.m_nZoomStep > 0)
            {
                this.setDZoomCursors(e.X, e.Y);
            }
            if (((this.m_csCamera != null) && this.imvUseIMV) && this.imvLDown)
            {
                imvMoveX = e.X - imvMouseX;
                imvMoveY = e.Y - imvMouseY;
            }
        }

        private void vScrollBar1_MouseEnter(object sender, EventArgs e)
        {
            base.Cursor = Cursors.Arrow;
        }

        private void hScrollBar1_MouseEnter(object sender, EventArgs e)
        {
            base.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// 0 means the dewarper is set up and drawing; other codes come from the last dewarper
        /// call.
        /// </summary>
        public eErrorCode GetImvErrorCode()
        {
            return this.imvErrorCode;
        }

        private GCHandle imvInHandle;
        private GCHandle imvOutHandle;

        /// <summary>
        /// Hands the decoded YV12 picture (nWidth x nHeight in byBuffer) to the fisheye library as
        /// its input: the buffer is pinned and imvInPtr points to its IMV_Buffer.
        /// </summary>
        private unsafe void SetInputBuffer(int nWidth, int nHeight, byte[] byBuffer)
        {
            // The old pin is released before the new buffer is pinned, so only the current buffer
            // stays fixed in memory.
            if (this.imvInHandle.IsAllocated)
                this.imvInHandle.Free();
            this.imvInHandle = GCHandle.Alloc(byBuffer, GCHandleType.Pinned);
            this.imvInputBuf.width = this.imvInputBuf.frameWidth = (uint) nWidth;
            this.imvInputBuf.height = this.imvInputBuf.frameHeight = (uint) nHeight;
            this.imvInputBuf.frameX = this.imvInputBuf.frameY = 0;
            this.imvInputBuf.data = this.imvInHandle.AddrOfPinnedObject().ToPointer();
            // The unmanaged struct block is allocated once and then overwritten, so imvInPtr stays
            // the same address for CheckCameraType and SetVideoParams.
            if (this.imvInPtr == IntPtr.Zero)
                this.imvInPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IMV_Buffer)));
            Marshal.StructureToPtr(this.imvInputBuf, this.imvInPtr, false);
        }

        /// <summary>
        /// The dewarped picture (imvVideo, YV12) has the size of the input picture.
        /// </summary>
        private unsafe void SetOutputBuffer()
        {
            if (this.imvOutHandle.IsAllocated)
                this.imvOutHandle.Free();
            // YV12 needs 1.5 bytes per pixel; for example, 640x480 gives 460,800 bytes.
            this.imvVideo = new byte[(this.imvInputBuf.width * this.imvInputBuf.height * 3) / 2];
            this.imvOutHandle = GCHandle.Alloc(this.imvVideo, GCHandleType.Pinned);
            this.imvOutputBuf.width = this.imvOutputBuf.frameWidth = this.imvInputBuf.width;
            this.imvOutputBuf.height = this.imvOutputBuf.frameHeight = this.imvInputBuf.height;
            this.imvOutputBuf.frameX = this.imvOutputBuf.frameY = 0;
            this.imvOutputBuf.data = this.imvOutHandle.AddrOfPinnedObject().ToPointer();
            // Like the input block, this is allocated once and its contents replaced on each call.
            if (this.imvOutPtr == IntPtr.Zero)
                this.imvOutPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IMV_Buffer)));
            Marshal.StructureToPtr(this.imvOutputBuf, this.imvOutPtr, false);
        }

        /// <summary>
        /// Gives the four quad views default angles. A view whose saved zoom is 0 counts as unset;
        /// bForce resets all four. The values are stored on the Camera and sent with absolute mode
        /// 0.
        /// </summary>
        public unsafe void initImvQuadPos(bool bForce)
        {
            DebugView.Out(string.Format("initImvQuadPos....{0}", bForce));
            int nSign = 1;
            Camera camera = this.m_csCamera;
            // Position 0 spreads the views up, right, down and left around the horizon.
            if (camera.CameraPosition == 0)
            {
                float pan;
                float tilt;
                float zoom;
                if ((camera.imvZoom1 == 0f) || bForce)
                {
                    pan = camera.imvPan1 = 0f;
                    tilt = camera.imvTilt1 = 60f;
                    zoom = camera.imvZoom1 = 90f;
                    this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 1);
                }
                if ((camera.imvZoom2 == 0f) || bForce)
                {
                    pan = camera.imvPan2 = 45f;
                    tilt = camera.imvTilt2 = 0f;
                    zoom = camera.imvZoom2 = 90f;
                    this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 2);
                }
                if ((camera.imvZoom3 == 0f) || bForce)
                {
                    pan = camera.imvPan3 = 0f;
                    tilt = camera.imvTilt3 = -60f;
                    zoom = camera.imvZoom3 = 90f;
                    this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 3);
                }
                if ((camera.imvZoom4 == 0f) || bForce)
                {
                    pan = camera.imvPan4 = -45f;
                    tilt = camera.imvTilt4 = 0f;
                    zoom = camera.imvZoom4 = 90f;
                    this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 4);
                }
            }
            else
            {
                // Other positions look 60 degrees down at pans 45, -45, 135 and -135. A ceiling
                // mount flips every sign, for example pan -45 and tilt 60 for view 1.
                if (camera.CameraPosition == eCameraPosition.E_CPOS_CEILING)
                {
                    nSign = -1;
                }
                float pan;
                float tilt;
                float zoom;
                if ((camera.imvZoom1 == 0f) || bForce)
                {
                    pan = camera.imvPan1 = 0x2d * nSign;
                    tilt = camera.imvTilt1 = -60 * nSign;
                    zoom = camera.imvZoom1 = 90f;
                    this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 1);
                }
                if ((camera.imvZoom2 == 0f) || bForce)
                {
                    pan = camera.imvPan2 = -45 * nSign;
                    tilt = camera.imvTilt2 = -60 * nSign;
                    zoom = camera.imvZoom2 = 90f;
                    this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 2);
                }
                if ((camera.imvZoom3 == 0f) || bForce)
                {
                    pan = camera.imvPan3 = 0x87 * nSign;
                    tilt = camera.imvTilt3 = -60 * nSign;
                    zoom = camera.imvZoom3 = 90f;
                    this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 3);
                }
                if ((camera.imvZoom4 == 0f) || bForce)
                {
                    pan = camera.imvPan4 = -135 * nSign;
                    tilt = camera.imvTilt4 = -60 * nSign;
                    zoom = camera.imvZoom4 = 90f;
                    this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 0, 4);
                }
            }
        }

        /// <summary>
        /// Queues a view-type change. Quad mode first fills in any unset view angles; if no decode
        /// is running the change is applied and drawn at once, otherwise Display applies it.
        /// </summary>
        public void setIMVChangeMode()
        {
            this.imvChangeMode = true;
            if (this.m_csCamera.ViewType == eViewType.E_VTYPE_QUAD)
            {
                this.initImvQuadPos(false);
            }
            if (!this.m_bNowDecode)
            {
                if (this.imvChangeMode && (this.imvErrorCode == 0))
                {
                    this.imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
                    this.imvChangeMode = false;
                    DebugView.Out(string.Format("Search ChangeMode imvChangeMode......{0}, SetViewType......{1}", this.m_csCamera.CameraPosition, this.m_csCamera.ViewType));
                    this.imvErrorCode = (eErrorCode) this.cameraInterface.SetViewType((uint) this.m_csCamera.ViewType);
                }
                this.imvDrawImage();
            }
        }

        /// <summary>
        /// Queues a mounting-position change. When idle and the dewarper is ready, it applies the
        /// position, resets the quad angles and draws.
        /// </summary>
        public void setIMVChangePosition()
        {
            try
            {
                this.imvChangePosition = true;
                if (!this.m_bNowDecode && (this.imvErrorCode == 0))
                {
                    this.imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
                    this.imvChangePosition = false;
                    DebugView.Out(string.Format("Search ChangeMode imvChangePosition......{0}, SetViewType......{1}", this.m_csCamera.CameraPosition, this.m_csCamera.ViewType));
                    this.imvErrorCode = (eErrorCode) this.cameraInterface.SetCameraPosition((uint) this.m_csCamera.CameraPosition);
                    this.initImvQuadPos(true);
                    this.imvDrawImage();
                }
            }
            catch (Exception exception)
            {
                DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
            }
        }

        /// <summary>
        /// Marks a pending PTZ zoom and draws at once unless a decode is running, which will pick
        /// it up.
        /// </summary>
        public void updateIMVPtz()
        {
            this.imvUpdatePtz = true;
            if (!this.m_bNowDecode)
            {
                this.imvDrawImage();
            }
        }

        /// <summary>
        /// Sends any pending wheel zoom, lets the dewarper render into imvVideo, and draws that
        /// with DrawImage2. A draw returning 0 releases the surface.
        /// </summary>
        private unsafe void imvDrawImage()
        {
            if (this.imvErrorCode == 0)
            {
                if (this.imvUpdatePtz)
                {
                    this.imvUpdatePtz = false;
                    float pan = 0f;
                    float tilt = 0f;
                    float zoom = this.imvZoom;
                    this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 1, this.imvNumView);
                }
                try
                {
                    // Update's result becomes the new ready state, so a failed update makes the
                    // next frame set the dewarper up again.
                    this.imvErrorCode = (eErrorCode) this.cameraInterface.Update();
                }
                catch (Exception exception)
                {
                    DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
                }
                if (((this.imvErrorCode == 0) && (this.imvVideo != null)) && ((this.m_nDecoderIdx != -1) && (DxDraw.DrawImage2(this.m_nDecoderIdx, (int) this.imvOutputBuf.width, (int) this.imvOutputBuf.height, this.imvVideo) == 0)))
                {
                    this.FreeDraw();
                }
            }
        }

        /// <summary>
        /// Draws a 24-bit RGB buffer of w x h pixels onto the panel, scaled to its size, with a red
        /// line across the middle. The bitmap is only re-created when the size changes.
        /// </summary>
        public void drawBitmap(byte[] buff, int w, int h)
        {
            Graphics graphics = Graphics.FromHwnd(this.drawHandle);
            if (this.imvTempOutBm == null)
            {
                this.imvTempOutBm = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            }
            else if ((this.imvTempOutBm.Width != w) || (this.imvTempOutBm.Height != h))
            {
                this.imvTempOutBm = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            }
            BitmapData bitmapdata = this.imvTempOutBm.LockBits(new Rectangle(0, 0, this.imvTempOutBm.Width, this.imvTempOutBm.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            // Copies w * h * 3 bytes, so buff must hold at least that many.
            Marshal.Copy(buff, 0, bitmapdata.Scan0, (bitmapdata.Width * bitmapdata.Height) * 3);
            this.imvTempOutBm.UnlockBits(bitmapdata);
            graphics.DrawImage(this.imvTempOutBm, 0, 0, this.panelDisplay.Width, this.panelDisplay.Height);
            Pen pen = new Pen(Color.Red);
            graphics.DrawLine(pen, new Point(0, this.panelDisplay.Height / 2), new Point(this.panelDisplay.Width - 1, this.panelDisplay.Height / 2));
        }

        /// <summary>
        /// Lets the dewarp control form start or end a drag on this slot.
        /// </summary>
        public void setMosuseDown(bool down)
        {
            this.imvLDown = down;
        }

        /// <summary>
        /// Drag offsets and view index from the control form; timer100ms_Tick turns them into pan
        /// and tilt.
        /// </summary>
        public void setMouseMoveIMV(int moveX, int moveY, uint viewIdx)
        {
            DebugView.Out(string.Format("setMouseMoveIMV {0} {1} {2} lmvLDown=>{3}", new object[] { moveX, moveY, viewIdx, this.imvLDown }));
            this.imvNumView = viewIdx;
            imvMoveX = moveX;
            imvMoveY = moveY;
        }

        /// <summary>
        /// Points a view at a spot picked on the form's picture. The point is scaled to input
        /// pixels, converted to angles, and applied with the view's current zoom. For example, X
        /// 100 on a 400 px display with a 2000 px input gives 500.
        /// </summary>
        public unsafe void setMouseMoveIMV(Point p, int dpWidth, int dpHeight, uint viewIdx)
        {
            int nInputX = (int) ((p.X * this.imvInputBuf.width) / dpWidth);
            int nInputY = (int) ((p.Y * this.imvInputBuf.height) / dpHeight);
            this.imvNumView = viewIdx;
            if (this.cameraInterface != null)
            {
                float pan;
                float tilt;
                this.cameraInterface.GetPositionFromInputVideoPoint(nInputX, nInputY, &pan, &tilt);
                float curPan;
                float curTilt;
                float curZoom;
                this.cameraInterface.GetPosition(&curPan, &curTilt, &curZoom, this.imvNumView);
                this.cameraInterface.SetPosition(&pan, &tilt, &curZoom, 0, this.imvNumView);
                if (!this.m_bNowDecode)
                {
                    this.imvDrawImage();
                }
            }
        }

        /// <summary>
        /// Wheel zoom for a given view from the control form; it draws at once unless IsDrawing is
        /// set.
        /// </summary>
        public void setMouseWheel(int Delta, uint viewIndex)
        {
            if (this.imvUseIMV)
            {
                this.imvUpdatePtz = true;
                this.imvNumView = viewIndex;
                this.imvZoom = -0.05f * Delta;
                if (!this.IsDrawing)
                {
                    this.imvDrawImage();
                }
            }
        }

        /// <summary>
        /// Wheel zoom given a screen point. Inside the panel it picks the quad view under the
        /// point; outside it keeps the previous view but still applies the zoom.
        /// </summary>
        public void setMouseWheel(int Delta, Point screenP)
        {
            if (this.imvUseIMV)
            {
                Point point = this.panelDisplay.PointToClient(screenP);
                if (this.panelDisplay.ClientRectangle.Contains(point))
                {
                    this.imvUpdatePtz = true;
                    this.imvNumView = 1;
                    imvMouseX = point.X;
                    imvMouseY = point.Y;
                    if (this.m_csCamera.ViewType == eViewType.E_VTYPE_QUAD)
                    {
                        if (imvMouseY >= (this.panelDisplay.Height / 2))
                        {
                            this.imvNumView += 2;
                        }
                        if (imvMouseX >= (this.panelDisplay.Width / 2))
                        {
                            this.imvNumView++;
                        }
                    }
                }
                this.imvZoom = -0.05f * Delta;
                if (!this.IsDrawing)
                {
                    this.imvDrawImage();
                }
            }
        }

        /// <summary>
        /// Painting only marks the picture for redraw; timer1sec_Tick does the redraw later.
        /// </summary>
        private void SearchOne_Paint(object sender, PaintEventArgs e)
        {
            if (this.m_csCamera != null)
            {
                this.m_bReDraw = true;
            }
        }

        /// <summary>
        /// Delegate types used with Invoke so the matching methods run on the UI thread.
        /// </summary>
        private delegate IntPtr SafeGetDisplayHandle();

        private delegate void SafeRefreshBackColor(bool bRedraw);

        private delegate void SafesetResizePanelDisplay(bool bFull);

        private delegate void SafeSetTitle(string strTitle);
    }
}
