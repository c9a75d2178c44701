/*
 * Shows one camera's live video in a tile. OnVideoDataSafe copies each received frame into a queue
 * of at most MAX_QUEUE frames and wakes a background thread. That thread takes the frames one by
 * one and, under m_decodeLock, starts an FFCoder decoder at an I-frame, decodes to YV12 and draws
 * through a DxDraw surface, or, for a fisheye camera, through CameraInterface in DisplayIMV.
 * UI-thread methods that change the decoder, the surface or the fisheye state take the same lock,
 * and Free stops the thread and releases both. Title, event blink, audio mark and no-video picture
 * follow timer1sec_Tick and timer100ms_Tick, called from outside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CydaVan;

namespace NVRClient
{
    /// <summary>
    /// One live-video tile of the live view: decodes the frames DisplayLive hands it on its own
    /// thread through FFCoder and draws them through DxDraw into its display panel, under a title
    /// with the camera's name and state.
    /// </summary>
    public partial class LiveOne : UserControl
    {
        private Camera m_camera;
        /// <summary>
        /// Setting the same camera again keeps the queue and the decoder's readiness.
        /// </summary>
        public Camera camera
        {
            get
            {
                return this.m_camera;
            }
            set
            {
                // Another camera: decoding starts again at its next I-frame.
                if (this.m_camera != value)
                {
                    this.ReadyFrameType = false;
                    // Locked because the receiving thread enqueues and the decoding thread
                    // dequeues.
                    lock (this.mQueue)
                        this.mQueue.Clear();
                }
                this.m_camera = value;
            }
        }
        /// <summary>
        /// -1 until assigned; Display ignores frames while it is negative, and a new value makes
        /// Display start a new decoder at the next I-frame.
        /// </summary>
        public int DecoderIndex { get; set; }
        public int nEvent { get; set; }
        public int UseD3D { get; set; }
        public int UseHWCodec { get; set; }
        /// <summary>
        /// ResetDecode makes Display free and restart the decoder at the next I-frame, and Display
        /// clears it again.
        /// </summary>
        public bool ResetDecode { get; set; }
        /// <summary>
        /// SkipDraw decodes without drawing, as for a hidden tile.
        /// </summary>
        public bool SkipDraw { get; set; }

        /// <summary>
        /// Set by the caller when audio arrives; timer1sec_Tick shows the audio mark for a second
        /// in which it was above 0 and then resets it.
        /// </summary>
        public int AudioCount = 0;
        /// <summary>
        /// Only marks the checked transcoding item when the menu opens; the choice itself goes out
        /// through Event_TranscodingType.
        /// </summary>
        public int nTranscodingType = 0;
        /// <summary>
        /// Toggled by the audio mark and turned off when the tile loses focus.
        /// </summary>
        public bool PlayAudio = false;
        /// <summary>
        /// False until an I-frame came after a camera or transcoding change; frames before it are
        /// dropped.
        /// </summary>
        public bool ReadyFrameType = false;
        /// <summary>
        /// Set while a new transcoding type is on its way; the next I-frame clears it.
        /// </summary>
        public bool NoDraw = false;
        public bool bAutoVideoSize = false;
        public bool bShowLog = false;
        public bool m_bDual = false;
        public bool DisableAllRatio = false;
        public bool DisableAutoDataSize = false;
        public bool DisableCBTranscoding = false;
        public bool DisableFullScreen = false;
        /// <summary>
        /// Created on the first fisheye frame and kept; DisplayIMV and imvDrawImage need it.
        /// </summary>
        public CameraInterface cameraInterface;
        /// <summary>
        /// Describes the output picture to the fisheye library; its data points at the pinned
        /// imvVideo array.
        /// </summary>
        public IMV_Buffer imvOutputBuf;

        public event EventHandler Event_AdjustDisplayRatio;
        public event EventHandler Event_AutoVideoSize;
        public event EventHandler Event_FullScreen;
        public event EventHandler Event_MicEnable;
        public event EventHandler Event_NoDecoding;
        public event EventHandler Event_NoDrawing;
        public event EventHandler Event_TranscodingType;

        /// <summary>Frames queued for decoding beyond this are dropped up to the next I-frame.</summary>
        private const int MAX_QUEUE = 30;
        /// <summary>Seconds without a frame before the no-video picture comes back.</summary>
        private const int NO_VIDEO_SEC = 3;

        private IContainer components;
        private Label lbTitle;
        private Label lbAudio;
        private Panel panelDisplay;
        private ContextMenuStrip LiveCamMenu;
        private ToolStripMenuItem tsmiDisplayRatio;
        private ToolStripMenuItem tsmiDisplayRatioAll;
        private ToolStripMenuItem tsmiAutoVideoSize;
        private ToolStripMenuItem tsmiTranscoding;
        private ToolStripMenuItem tsmiTranscodingNone;
        private ToolStripMenuItem tsmiTranscoding720P;
        private ToolStripMenuItem tsmiTranscoding480P;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tsmiFullScreen;
        private ToolStripMenuItem tsmiNoDecoding;
        private ToolStripMenuItem tsmiNoDrawing;
        private ToolStripMenuItem tsmiTwoway;
        /// <summary>
        /// Null when the skin has no NoVideo.png; the panel is then plain black.
        /// </summary>
        private Image m_imgNoVideo;

        /// <summary>
        /// A private copy of one received frame; size equals data.Length, and frameType 1 is an
        /// I-frame.
        /// </summary>
        private class LiveFrame
        {
            public byte[] data;
            public int size;
            public int width;
            public int height;
            public byte codec;
            public int frameType;
        }

        private readonly Queue<LiveFrame> mQueue = new Queue<LiveFrame>();
        /// <summary>
        /// Held while one frame is decoded and drawn, and by every UI-thread call that frees or
        /// changes the decoder, the surface or the fisheye state, so none of them runs in the
        /// middle of a frame.
        /// </summary>
        private readonly object m_decodeLock = new object();
        /// <summary>
        /// Auto-reset: one Set wakes the decoding thread once, and it then drains the whole queue.
        /// </summary>
        private AutoResetEvent m_WaitData = new AutoResetEvent(false);
        private Thread m_thread;
        /// <summary>
        /// Once set it stays set: the thread ends and OnVideoDataSafe ignores every later frame.
        /// </summary>
        private volatile bool m_bExit;
        /// <summary>
        /// 0 when the decoder is ready; -1 when freed or never started; any other value is
        /// FFCoder.Init's failure result.
        /// </summary>
        private volatile int m_nDecoderInit = -1;
        /// <summary>
        /// The decoder index Display last started with; compared with DecoderIndex to notice a
        /// change.
        /// </summary>
        private int m_nDecoderIdx = -1;
        /// <summary>
        /// -1 while no DxDraw surface exists; Display makes one at the next frame it draws.
        /// </summary>
        private int m_nDisplayIdx = -1;
        /// <summary>
        /// The size the decoder and surface were made for; a frame of another size restarts them.
        /// </summary>
        private int m_nWidth;
        private int m_nHeight;
        /// <summary>
        /// Consecutive decoding failures; reset by the next good frame.
        /// </summary>
        private int FailedDecCount;
        /// <summary>
        /// Cached in HandleCreated so the decoding thread never reads panelDisplay.Handle itself;
        /// zero before the handle exists, which stops drawing.
        /// </summary>
        private IntPtr drawHandle;
        private volatile bool m_bNoDecoding;
        private volatile bool m_bNoDrawing;
        private volatile bool m_bShowVideo;
        /// <summary>
        /// Raised per frame by the receiving thread and swapped to 0 each second by timer1sec_Tick,
        /// both through Interlocked.
        /// </summary>
        private int m_nFrameCount;
        private int m_nFps;
        /// <summary>
        /// Seconds in a row without a frame.
        /// </summary>
        private int m_nNoVideoSec;
        private string m_strTitle = "";
        private int m_nRecType;
        private bool m_bFocused;
        private bool m_bRatio = true;
        private bool m_bNoHDD;
        /// <summary>
        /// Digital zoom step, 0 for none up to 8.
        /// </summary>
        private int m_nZoomStep;
        /// <summary>
        /// Counts timer100ms_Tick calls and so sets the blink phase.
        /// </summary>
        private int m_nTick;
        private int m_nViewMode;
        /// <summary>
        /// 1 to 4; only stored here, for the callers that read it.
        /// </summary>
        private uint imvViewIndex = 1;
        /// <summary>
        /// Anything but E_ERR_OK makes DisplayIMV set the library up again at the next frame and
        /// stops imvDrawImage from drawing.
        /// </summary>
        private eErrorCode imvErrorCode = eErrorCode.E_ERR_OK;
        private IMV_Buffer imvInputBuf;
        /// <summary>
        /// Unmanaged copies of imvInputBuf and imvOutputBuf, allocated once and overwritten
        /// whenever the sizes change.
        /// </summary>
        private IntPtr imvInPtr;
        private IntPtr imvOutPtr;
        /// <summary>
        /// These pin imvInput and imvVideo so the addresses handed to the fisheye library stay
        /// valid.
        /// </summary>
        private GCHandle imvInHandle;
        private GCHandle imvOutHandle;
        private byte[] imvInput;
        private byte[] imvVideo;
        private byte[] imvRgbBuff;
        /// <summary>
        /// A view type change waiting for the library to be ready; DisplayIMV applies it at a later
        /// frame, and the position flag below works the same way.
        /// </summary>
        private bool imvChangeMode;
        private bool imvChangePosition;
        /// <summary>
        /// A wheel zoom waiting in imvZoom.
        /// </summary>
        private bool imvUpdatePtz;
        private bool imvLDown;
        private int imvMoveX;
        private int imvMoveY;
        private float imvZoom;
        /// <summary>
        /// The view (1-4) that held-button moves, drags and wheel zooms act on.
        /// </summary>
        private uint imvNumView = 1;

        public LiveOne()
        {
            this.DecoderIndex = -1;
            this.InitializeComponent();
            // The handle may be made again later; every creation updates drawHandle.
            this.panelDisplay.HandleCreated += new EventHandler(this.panelDisplay_HandleCreated);
            // The children cover the whole tile, so their mouse events and the context menu are
            // routed to the tile.
            foreach (Control c in new Control[] { this.panelDisplay, this.lbTitle, this.lbAudio })
            {
                c.MouseDown += new MouseEventHandler(this.Child_MouseDown);
                c.MouseUp += new MouseEventHandler(this.Child_MouseUp);
                c.MouseMove += new MouseEventHandler(this.Child_MouseMove);
                c.ContextMenuStrip = this.LiveCamMenu;
            }
            this.panelDisplay.MouseDoubleClick += new MouseEventHandler(this.Child_MouseDoubleClick);
            this.lbTitle.MouseDoubleClick += new MouseEventHandler(this.Child_MouseDoubleClick);
            this.ContextMenuStrip = this.LiveCamMenu;
            // The wheel goes to the focused control; Child_MouseDown focuses the tile so that this
            // handler gets it.
            this.MouseWheel += new MouseEventHandler(this.LiveOne_MouseWheel);
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the context menu, which was created with it as its container.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the title bar docked at the top, with the audio mark docked right inside it, the
        /// black display panel that fills the rest, and the context menu. The Tag 0, 1 or 2 of each
        /// transcoding item is the value tsmiTranscoding_Click sends.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.lbTitle = new Label();
            this.lbAudio = new Label();
            this.panelDisplay = new Panel();
            this.LiveCamMenu = new ContextMenuStrip(this.components);
            this.tsmiDisplayRatio = new ToolStripMenuItem();
            this.tsmiDisplayRatioAll = new ToolStripMenuItem();
            this.tsmiAutoVideoSize = new ToolStripMenuItem();
            this.tsmiTranscoding = new ToolStripMenuItem();
            this.tsmiTranscodingNone = new ToolStripMenuItem();
            this.tsmiTranscoding720P = new ToolStripMenuItem();
            this.tsmiTranscoding480P = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsmiFullScreen = new ToolStripMenuItem();
            this.tsmiNoDecoding = new ToolStripMenuItem();
            this.tsmiNoDrawing = new ToolStripMenuItem();
            this.tsmiTwoway = new ToolStripMenuItem();
            this.LiveCamMenu.SuspendLayout();
            base.SuspendLayout();
            this.lbTitle.BackColor = Color.Silver;
            this.lbTitle.Dock = DockStyle.Top;
            this.lbTitle.Font = new Font("Microsoft Sans Serif", 8.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lbTitle.ForeColor = Color.FromArgb(50, 50, 50);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new Size(0x17a, 0x12);
            this.lbTitle.TextAlign = ContentAlignment.MiddleLeft;
            this.lbAudio.Dock = DockStyle.Right;
            this.lbAudio.BackColor = Color.Silver;
            this.lbAudio.Font = new Font("Microsoft Sans Serif", 8.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lbAudio.Name = "lbAudio";
            this.lbAudio.Size = new Size(0x14, 0x12);
            this.lbAudio.Text = "\u266a";
            this.lbAudio.TextAlign = ContentAlignment.MiddleCenter;
            this.lbAudio.Visible = false;
            this.lbAudio.Click += new EventHandler(this.lbAudio_Click);
            this.panelDisplay.BackColor = Color.Black;
            this.panelDisplay.BackgroundImageLayout = ImageLayout.Zoom;
            this.panelDisplay.Dock = DockStyle.Fill;
            this.panelDisplay.Margin = new Padding(0);
            this.panelDisplay.Name = "panelDisplay";
            this.LiveCamMenu.Items.AddRange(new ToolStripItem[] { this.tsmiDisplayRatio, this.tsmiDisplayRatioAll, this.tsmiAutoVideoSize, this.tsmiTranscoding, this.toolStripSeparator1, this.tsmiFullScreen, this.tsmiTwoway, this.tsmiNoDecoding, this.tsmiNoDrawing });
            this.LiveCamMenu.Name = "LiveCamMenu";
            this.LiveCamMenu.Opening += new CancelEventHandler(this.LiveCamMenu_Opening);
            this.tsmiDisplayRatio.Checked = true;
            this.tsmiDisplayRatio.Name = "tsmiDisplayRatio";
            this.tsmiDisplayRatio.Text = "Adjust Display Ratio";
            this.tsmiDisplayRatio.Click += new EventHandler(this.DisplayRatio_Click);
            this.tsmiDisplayRatioAll.Checked = true;
            this.tsmiDisplayRatioAll.Name = "tsmiDisplayRatioAll";
            this.tsmiDisplayRatioAll.Text = "Adjust Display Ratio (All)";
            this.tsmiDisplayRatioAll.Click += new EventHandler(this.AllDisplayRatio_Click);
            this.tsmiAutoVideoSize.Name = "tsmiAutoVideoSize";
            this.tsmiAutoVideoSize.Text = "Auto Video Size";
            this.tsmiAutoVideoSize.Click += new EventHandler(this.tsmiAutoVideoSize_Click);
            this.tsmiTranscoding.DropDownItems.AddRange(new ToolStripItem[] { this.tsmiTranscodingNone, this.tsmiTranscoding720P, this.tsmiTranscoding480P });
            this.tsmiTranscoding.Name = "tsmiTranscoding";
            this.tsmiTranscoding.Text = "Transcoding";
            this.tsmiTranscodingNone.Name = "tsmiTranscodingNone";
            this.tsmiTranscodingNone.Tag = 0;
            this.tsmiTranscodingNone.Text = "Original";
            this.tsmiTranscodingNone.Click += new EventHandler(this.tsmiTranscoding_Click);
            this.tsmiTranscoding720P.Name = "tsmiTranscoding720P";
            this.tsmiTranscoding720P.Tag = 1;
            this.tsmiTranscoding720P.Text = "720P";
            this.tsmiTranscoding720P.Click += new EventHandler(this.tsmiTranscoding_Click);
            this.tsmiTranscoding480P.Name = "tsmiTranscoding480P";
            this.tsmiTranscoding480P.Tag = 2;
            this.tsmiTranscoding480P.Text = "480P";
            this.tsmiTranscoding480P.Click += new EventHandler(this.tsmiTranscoding_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.tsmiFullScreen.Name = "tsmiFullScreen";
            this.tsmiFullScreen.Text = "Full Screen";
            this.tsmiFullScreen.Click += new EventHandler(this.tsmiFullScreen_Click);
            this.tsmiNoDecoding.Name = "tsmiNoDecoding";
            this.tsmiNoDecoding.Text = "No Decoding";
            this.tsmiNoDecoding.Click += new EventHandler(this.tsmiNoDecoding_Click);
            this.tsmiNoDrawing.Name = "tsmiNoDrawing";
            this.tsmiNoDrawing.Text = "No Drawing";
            this.tsmiNoDrawing.Click += new EventHandler(this.tsmiNoDrawing_Click);
            this.tsmiTwoway.Name = "tsmiTwoway";
            this.tsmiTwoway.Text = "Two-way Audio";
            this.tsmiTwoway.Click += new EventHandler(this.tsmiTwoway_Click);
            base.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Black;
            base.Controls.Add(this.panelDisplay);
            this.lbTitle.Controls.Add(this.lbAudio);
            base.Controls.Add(this.lbTitle);
            base.Name = "LiveOne";
            base.Size = new Size(0x17a, 0x13f);
            base.Load += new EventHandler(this.LiveOne_Load);
            this.LiveCamMenu.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private void LiveOne_Load(object sender, EventArgs e)
        {
            this.LoadSkins();
            this.UpdateLanguage();
            this.UpdateTitle();
        }

        private void LoadSkins()
        {
            try
            {
                // The no-video picture replaces the black panel only while no video is shown.
                if (Program.mainWnd != null && File.Exists(Program.mainWnd.NVRCLIENT_SKINSPATH + "NoVideo.png"))
                {
                    this.m_imgNoVideo = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "NoVideo.png");
                    if (!this.m_bShowVideo)
                        this.panelDisplay.BackgroundImage = this.m_imgNoVideo;
                }
            }
            catch (Exception exception)
            {
                DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
            }
        }

        private void UpdateLanguage()
        {
            try
            {
                if (Program.mainWnd == null)
                    return;
                // The transcoding items and the two debug items keep their built-in English text.
                ResourceManager rm = Program.mainWnd.m_ResourceManager;
                this.tsmiDisplayRatio.Text = rm.GetString("LM_MI_DIPLAY_RATIO");
                this.tsmiDisplayRatioAll.Text = rm.GetString("LM_MI_DIPLAY_RATIO_ALL");
                this.tsmiAutoVideoSize.Text = rm.GetString("LM_MI_AUTOVIDEOSIZE");
                this.tsmiFullScreen.Text = rm.GetString("MAIN_FULLSCREEN");
                this.tsmiTwoway.Text = rm.GetString("TW_TITLE");
            }
            catch (Exception exception)
            {
                DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
            }
        }

        private void panelDisplay_HandleCreated(object sender, EventArgs e)
        {
            this.drawHandle = this.panelDisplay.Handle;
        }

        #region Video

        /// <summary>
        /// Takes one frame (a copy: the caller reuses its buffer) for the decoding thread. Before
        /// the first I-frame of a camera, and while decoding is off, frames are only counted.
        /// </summary>
        public void OnVideoDataSafe(int nCameraNo, byte[] buffer, int nWidth, int nHeight, byte byCodec, int nFrameType, int nSize)
        {
            // Frames after Free, before a camera is set, or with a size outside the buffer are
            // dropped without being counted.
            if (this.m_bExit || this.m_camera == null || buffer == null || nSize <= 0 || nSize > buffer.Length)
                return;
            // Counted even while decoding is off or an I-frame is awaited, so the fps and the
            // no-video timer follow what is received, not what is decoded.
            Interlocked.Increment(ref this.m_nFrameCount);
            if (this.m_camera.bInsertEvent)
            {
                this.m_camera.bInsertEvent = false;
                // Restarts the blink so that a new event begins with a red title: tick 0 falls in
                // the red phase.
                this.m_nTick = 0;
            }
            if (this.m_bNoDecoding || this.m_camera.NoDecoding)
                return;
            if (!this.ReadyFrameType)
            {
                // While waiting, a frame that is not an I-frame cannot start a decoder, so it is
                // dropped.
                if (nFrameType != 1)
                    return;
                this.ReadyFrameType = true;
                // A pending transcoding change ends with the first I-frame of the new stream.
                this.NoDraw = false;
            }

            LiveFrame frame = new LiveFrame();
            // The copy is made before taking the lock, which keeps the lock short.
            frame.data = new byte[nSize];
            Buffer.BlockCopy(buffer, 0, frame.data, 0, nSize);
            frame.size = nSize;
            frame.width = nWidth;
            frame.height = nHeight;
            frame.codec = byCodec;
            frame.frameType = nFrameType;
            lock (this.mQueue)
            {
                // With 30 frames waiting, a P-frame empties the queue and makes the tile wait for
                // an I-frame, while an I-frame empties it and becomes its first frame.
                if (this.mQueue.Count >= MAX_QUEUE)
                {
                    // Decoding fell behind: start again at the next I-frame.
                    this.mQueue.Clear();
                    if (nFrameType != 1)
                    {
                        this.ReadyFrameType = false;
                        return;
                    }
                }
                this.mQueue.Enqueue(frame);
                // The thread starts lazily, inside the lock, so only one is made; after Free,
                // m_bExit stops new frames and no thread is made again.
                if (this.m_thread == null)
                {
                    this.m_thread = new Thread(new ThreadStart(this.WorkerThread));
                    this.m_thread.IsBackground = true;
                    this.m_thread.Start();
                }
            }
            // Set outside the lock; a wake-up that finds the queue empty only makes the thread
            // wait again.
            this.m_WaitData.Set();
        }

        private void WorkerThread()
        {
            while (!this.m_bExit)
            {
                // The 500 ms timeout lets the thread notice m_bExit even when no frame arrives.
                this.m_WaitData.WaitOne(500);
                while (!this.m_bExit)
                {
                    LiveFrame frame;
                    lock (this.mQueue)
                    {
                        // The lock covers only the dequeue, so frames keep arriving while one is
                        // being decoded.
                        if (this.mQueue.Count == 0)
                            break;
                        frame = this.mQueue.Dequeue();
                    }
                    try
                    {
                        // One frame is decoded and drawn under m_decodeLock, so UI-thread calls
                        // that free the decoder or surface wait for it to finish.
                        lock (this.m_decodeLock)
                            this.Display(frame);
                    }
                    catch (Exception exception)
                    {
                        // A failing frame is logged and the loop goes on with the next one.
                        DebugView.Out(exception.Message + Environment.NewLine + exception.StackTrace);
                    }
                }
            }
            DebugView.Out(string.Format("Live WorkerThread....End...{0}", this.DecoderIndex));
        }

        /// <summary>
        /// The recorder's codec numbers (1 MPEG4, 2 H.264, 3 MJPEG, 4) in FFCoder's numbering.
        /// </summary>
        private static int GetCodecType(byte byCodec)
        {
            switch (byCodec)
            {
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 1;
                case 4:
                    return 4;
            }
            // Any other byte is treated like 1: 0, for example, gives 2.
            return 2;
        }

        private unsafe void Display(LiveFrame frame)
        {
            // Without a decoder index frames are dropped.
            if (this.DecoderIndex < 0)
                return;
            // A restart is needed when the decoder is not ready, a reset was asked for, the
            // decoder index changed or the frame size changed. It can only begin at an I-frame, so
            // other frames are dropped until one arrives.
            if (this.m_nDecoderInit != 0 || this.ResetDecode || this.m_nDecoderIdx != this.DecoderIndex || frame.width != this.m_nWidth || frame.height != this.m_nHeight)
            {
                if (frame.frameType != 1)
                    return;
                this.FreeDecoder();
                // The surface was sized to the old frame, so it goes with the decoder and is made
                // again at the new size.
                this.FreeDrawSurface();
                this.ResetDecode = false;
                this.m_nDecoderIdx = this.DecoderIndex;
                this.m_nWidth = frame.width;
                this.m_nHeight = frame.height;
                int nInitOut = 0;
                this.m_nDecoderInit = FFCoder.Init(this.m_nDecoderIdx, GetCodecType(frame.codec), 0, &nInitOut, (uint)frame.width, (uint)frame.height);
                if (this.m_nDecoderInit != 0)
                {
                    DebugView.Out(string.Format("Live Decoder init failed. idx={0} {1}x{2}", this.m_nDecoderIdx, frame.width, frame.height));
                    // Makes OnVideoDataSafe wait for a fresh I-frame before queueing again.
                    this.ReadyFrameType = false;
                    return;
                }
            }

            // The decoder returns three plane addresses and their row pitches, and a pitch can be
            // larger than the plane's width.
            int nPitchY = 0;
            int nPitchUV = 0;
            uint uPtrY = 0;
            uint uPtrU = 0;
            uint uPtrV = 0;
            int errorCode;
            fixed (byte* pData = frame.data)
            {
                errorCode = FFCoder.DecodingYV12Ex(this.m_nDecoderIdx, pData, (uint)frame.size, &uPtrY, &uPtrU, &uPtrV, &nPitchY, &nPitchUV);
            }
            if (errorCode != 0)
            {
                DebugView.Out(string.Format("Live FFDecoder Error Code {0} DecoderIdx={1} ErrorCnt={2}", errorCode, this.m_nDecoderIdx, ++this.FailedDecCount));
                // A decoder that keeps failing is restarted: failures 1-9 are only logged, the
                // 10th frees it and waits for an I-frame, which then starts a new one.
                if ((this.FailedDecCount % 10) == 0)
                {
                    this.FreeDecoder();
                    this.ReadyFrameType = false;
                }
                return;
            }
            this.FailedDecCount = 0;

            // A hidden tile only keeps its decoder going.
            if (this.m_bNoDrawing || this.SkipDraw || this.NoDraw || this.drawHandle == IntPtr.Zero || !this.Visible)
                return;
            if (this.m_nDisplayIdx == -1)
            {
                // The surface is made lazily, on the first drawn frame after a start or a free.
                this.m_nDisplayIdx = DxDraw.InitDrawEx(this.m_nDecoderIdx, this.drawHandle, this.m_nWidth, this.m_nHeight, 3);
                if (this.m_nDisplayIdx == -1)
                    return;
                // A new surface gets the ratio and zoom chosen before it existed. A wheel pointer
                // at the panel's centre gives the offset n, so (n, n, n) zooms on the middle.
                DxDraw.SetRatio(this.m_nDecoderIdx, this.m_bRatio ? 1 : 0);
                DxDraw.SetDZoomInfo(this.m_nDecoderIdx, this.m_nZoomStep, this.m_nZoomStep, this.m_nZoomStep);
            }
            if (this.m_camera != null && this.m_camera.bUseIMV)
            {
                // A fisheye camera's planes go through DisplayIMV, which draws the dewarped output
                // itself.
                this.DisplayIMV((byte*)uPtrY, (byte*)uPtrU, (byte*)uPtrV, nPitchY, nPitchUV);
                if (!this.m_bShowVideo)
                    this.ShowVideo(true);
            }
            else if (DxDraw.DrawImage3(this.m_nDecoderIdx, this.m_nWidth, this.m_nHeight, (byte*)uPtrY, (byte*)uPtrU, (byte*)uPtrV, nPitchY) == 0)
            {
                // A failed draw drops the surface; the next frame makes a new one.
                DebugView.Out(string.Format("Live DrawImage3 error......{0}", this.m_nDecoderIdx));
                this.FreeDrawSurface();
            }
            else if (!this.m_bShowVideo)
            {
                // Called from the decoding thread, so ShowVideo posts itself to the UI thread.
                this.ShowVideo(true);
            }
        }

        private void FreeDecoder()
        {
            // The index is kept so Display can still compare it with DecoderIndex, and
            // m_nDecoderInit -1 forces a new Init.
            if (this.m_nDecoderIdx != -1)
                FFCoder.Free(this.m_nDecoderIdx);
            this.m_nDecoderInit = -1;
        }

        private void FreeDrawSurface()
        {
            if (this.m_nDisplayIdx != -1)
                DxDraw.FreeDraw2(this.m_nDisplayIdx);
            this.m_nDisplayIdx = -1;
        }

        /// <summary>
        /// Stops the decoding thread and frees the decoder and the drawing surface.
        /// </summary>
        public void Free()
        {
            this.m_bExit = true;
            this.m_WaitData.Set();
            // Waits up to a second for the thread, but not for itself: called from the decoding
            // thread, Free would otherwise wait for its own end.
            if (this.m_thread != null && this.m_thread != Thread.CurrentThread)
                this.m_thread.Join(1000);
            this.m_thread = null;
            // The lock lets a frame still inside Display finish before the decoder and surface go
            // away.
            lock (this.m_decodeLock)
            {
                this.FreeDecoder();
                this.FreeDrawSurface();
            }
        }

        public void ResetDecoder(bool bReset)
        {
            lock (this.m_decodeLock)
            {
                this.FreeDecoder();
                this.ReadyFrameType = false;
                // With the size zeroed as well, the next I-frame starts the decoder anew.
                this.m_nWidth = 0;
                this.m_nHeight = 0;
            }
            if (bReset)
                this.ShowVideo(false);
        }

        public void ResetDraw(bool bReset)
        {
            // The surface is made again on the next drawn frame.
            lock (this.m_decodeLock)
                this.FreeDrawSurface();
            if (bReset)
                this.ShowVideo(false);
        }

        /// <summary>
        /// Switches between the picture (black behind it) and the no-video picture.
        /// </summary>
        private void ShowVideo(bool bShow)
        {
            if (base.InvokeRequired)
            {
                try
                {
                    // BeginInvoke does not wait, so the decoding thread never blocks on the UI
                    // thread. It throws InvalidOperationException while the control has no window
                    // handle, and the change is then dropped.
                    base.BeginInvoke(new SafeShowVideo(this.ShowVideo), new object[] { bShow });
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }
            this.m_bShowVideo = bShow;
            this.panelDisplay.BackgroundImage = bShow ? null : this.m_imgNoVideo;
            this.panelDisplay.Invalidate();
        }

        public void SetNoDecoding(bool bNoDecoding)
        {
            // Read by the receiving thread, which still counts frames but no longer queues them.
            this.m_bNoDecoding = bNoDecoding;
            this.tsmiNoDecoding.Checked = bNoDecoding;
        }

        public void SetNoDrawing(bool bNoDrawing)
        {
            // Decoding goes on, so drawing can start again without waiting for an I-frame.
            this.m_bNoDrawing = bNoDrawing;
            this.tsmiNoDrawing.Checked = bNoDrawing;
        }

        public IntPtr GetDisplayHandle()
        {
            if (base.InvokeRequired)
            {
                SafeGetDisplayHandle method = new SafeGetDisplayHandle(this.GetDisplayHandle);
                // Invoke waits until the UI thread has returned the handle.
                return (IntPtr)base.Invoke(method, new object[0]);
            }
            return this.panelDisplay.Handle;
        }

        /// <summary>
        /// Frames received in the last second.
        /// </summary>
        public int getfpsCount()
        {
            return this.m_nFps;
        }

        /// <summary>
        /// 1 while a picture is shown, 0 while the no-video picture is.
        /// </summary>
        public int GetshowNoVideo()
        {
            return this.m_bShowVideo ? 1 : 0;
        }

        #endregion

        #region Title

        public void SetTitle(string strTitle)
        {
            if (base.InvokeRequired)
            {
                SafeSetTitle method = new SafeSetTitle(this.SetTitle);
                // Invoke is synchronous: the caller resumes after the title is updated.
                base.Invoke(method, new object[] { strTitle });
                return;
            }
            this.m_strTitle = strTitle != null ? strTitle : "";
            this.UpdateTitle();
        }

        public void ShowTitle(bool bShow)
        {
            this.lbTitle.Visible = bShow;
            // The audio mark only shows together with the title.
            this.lbAudio.Visible = bShow && this.AudioCount > 0;
        }

        public void SetRecType(int nRecType)
        {
            // An unchanged type skips the title rebuild.
            if (this.m_nRecType != nRecType)
            {
                this.m_nRecType = nRecType;
                this.UpdateTitle();
            }
        }

        /// <summary>
        /// The title: the tile's own text, the camera's name, then its state (recording,
        /// emergency, event, video loss, no HDD).
        /// </summary>
        private void UpdateTitle()
        {
            string strText = this.m_strTitle;
            Camera c = this.m_camera;
            if (c != null)
            {
                // The camera name is added once. Title "1" and camera "Door" give "1  Door", an
                // empty title gives "Door", and a title already holding "Door" stays as it is.
                if (c.Name != null && !strText.Contains(c.Name))
                    strText = strText.Trim().Length > 0 ? strText + "  " + c.Name : c.Name;
                // Bit 8 of the record type, or the camera's emergency flag, takes the place of the
                // plain recording mark.
                if ((this.m_nRecType & 8) == 8 || c.Emergency)
                    strText += "  \u25cf EMERGENCY";
                else if (this.m_nRecType != 0)
                    strText += "  \u25cf REC";
                if (this.nEvent > 0)
                {
                    // EventType 3, for example, adds "  [Motion]  [Sensor]".
                    if ((c.EventType & 1) == 1)
                        strText += "  [Motion]";
                    if ((c.EventType & 2) == 2)
                        strText += "  [Sensor]";
                    if ((c.EventType & 4) == 4)
                        strText += "  [Alarm]";
                }
                if (c.bVideoLoss)
                    strText += "  - Video Loss";
            }
            if (this.m_bNoHDD)
                strText += "  - No HDD";
            // The text is only set when it changes, so the title is not repainted every second.
            if (this.lbTitle.Text != strText)
                this.lbTitle.Text = strText;
            this.RefreshTitleColor();
        }

        /// <summary>
        /// Focused tiles have a blue title; an event makes it blink red while nEvent counts down.
        /// </summary>
        private void RefreshTitleColor()
        {
            Color back = this.m_bFocused ? Color.SkyBlue : Color.Silver;
            // Blinks in blocks of five ticks: ticks 0-4 red, 5-9 the normal color, 10-14 red
            // again.
            if (this.nEvent > 0 && (this.m_nTick / 5) % 2 == 0)
                back = Color.OrangeRed;
            // The audio mark sits inside the title bar and takes its color.
            if (this.lbTitle.BackColor != back)
            {
                this.lbTitle.BackColor = back;
                this.lbAudio.BackColor = back;
            }
        }

        public void clearTitleColor()
        {
            this.nEvent = 0;
            this.m_bNoHDD = false;
            this.UpdateTitle();
        }

        public void SetFocusCamera(bool bFocus)
        {
            this.m_bFocused = bFocus;
            // Only a focused tile plays audio, so losing the focus turns it off.
            if (!bFocus)
                this.PlayAudio = false;
            this.RefreshAudio();
            this.RefreshTitleColor();
        }

        public void SetDefultDisplay()
        {
            this.m_bNoHDD = false;
            this.nEvent = 0;
            // Back to the no-video picture, with no event or HDD marks.
            this.ShowVideo(false);
            this.UpdateTitle();
        }

        public void SetImageStateNoHDD()
        {
            this.m_bNoHDD = true;
            this.ShowVideo(false);
            this.UpdateTitle();
        }

        /// <summary>
        /// Layouts of 25 tiles and more get a smaller title.
        /// </summary>
        public void SetViewMode(int nViewMode)
        {
            if (this.m_nViewMode == nViewMode)
                return;
            this.m_nViewMode = nViewMode;
            // Mode 36 gives 7 pt and a 14 px title; mode 16 gives 8.75 pt and 0x12 px.
            float size = nViewMode >= 25 ? 7f : 8.75f;
            if (this.lbTitle.Font.Size != size)
                this.lbTitle.Font = new Font(this.lbTitle.Font.FontFamily, size, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lbTitle.Height = nViewMode >= 25 ? 14 : 0x12;
        }

        public void RefreshBackColor()
        {
            if (base.InvokeRequired)
            {
                // Invoke waits for the UI thread.
                base.Invoke(new SafeRefreshBackColor(this.RefreshBackColor));
                return;
            }
            this.UpdateTitle();
            this.panelDisplay.Invalidate();
            base.Invalidate();
        }

        #endregion

        #region Audio

        private void RefreshAudio()
        {
            // Green only while audio is on and the tile is focused, gray otherwise.
            this.lbAudio.ForeColor = (this.PlayAudio && this.m_bFocused) ? Color.Green : Color.Gray;
        }

        /// <summary>
        /// Turns the tile's audio on or off; on, it also takes the focus, as only the focused
        /// tile is heard.
        /// </summary>
        private void lbAudio_Click(object sender, EventArgs e)
        {
            // Without a camera or the camera's audio permission the click does nothing.
            if (this.m_camera == null || !this.m_camera.AudioPermission)
                return;
            this.PlayAudio = !this.PlayAudio;
            this.RefreshAudio();
        }

        #endregion

        #region Timers

        /// <summary>
        /// Per second: the fps count, the no-video picture after NO_VIDEO_SEC seconds without a
        /// frame (at once without a camera), the event countdowns, the audio mark and the title.
        /// </summary>
        public void timer1sec_Tick()
        {
            if (this.m_bExit)
                return;
            // Exchange reads and zeroes the count in one step, so no frame counted by the
            // receiving thread in between is lost.
            this.m_nFps = Interlocked.Exchange(ref this.m_nFrameCount, 0);
            // With no frames, the 1st and 2nd empty seconds only count and the 3rd switches to the
            // no-video picture; a single frame resets the count.
            if (this.m_nFps > 0)
                this.m_nNoVideoSec = 0;
            else if ((++this.m_nNoVideoSec >= NO_VIDEO_SEC || this.m_camera == null) && this.m_bShowVideo)
                this.ShowVideo(false);

            Camera c = this.m_camera;
            if (c != null)
            {
                // An event ends when its keep time has run out.
                if (c.MotionEventKeepTime > 0 && --c.MotionEventKeepTime == 0)
                    c.EventType &= ~1;
                // A keep time of 2 reaches 0 on the second tick and clears its bit; 0 means no
                // countdown is running.
                if (c.SensorEventKeepTime > 0 && --c.SensorEventKeepTime == 0)
                    c.EventType &= ~2;
                if (c.AlarmEventKeepTime > 0 && --c.AlarmEventKeepTime == 0)
                    c.EventType &= ~4;
                // The record type is copied from the camera every second, so the UpdateTitle below
                // shows it.
                this.m_nRecType = c.RecordType;
            }
            if (this.nEvent > 0)
                this.nEvent--;

            // AudioCount acts as a flag for the last second: above 0 the mark shows with the
            // title, 0 or less it hides, and either way the next second starts at 0.
            if (this.AudioCount-- <= 0)
            {
                this.lbAudio.Hide();
                this.AudioCount = 0;
            }
            else
            {
                this.lbAudio.Visible = this.lbTitle.Visible;
                this.RefreshAudio();
                this.AudioCount = 0;
            }
            this.UpdateTitle();
        }

        /// <summary>
        /// Only events blink here; other color changes come from UpdateTitle and focus changes.
        /// </summary>
        public void timer100ms_Tick()
        {
            this.m_nTick++;
            if (this.nEvent > 0)
                this.RefreshTitleColor();
        }

        #endregion

        #region Mouse

        /// <summary>
        /// The child controls' mouse events reach the tile's own handlers (DisplayLive's), in the
        /// tile's coordinates.
        /// </summary>
        private MouseEventArgs ToTile(object sender, MouseEventArgs e)
        {
            Control c = (Control)sender;
            // Adds the child's position: a click at (10, 5) in a panel whose Top is 18 becomes
            // (10, 23). The audio mark's position is inside the title bar, which sits at the
            // tile's corner.
            return new MouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);
        }

        private void Child_MouseDown(object sender, MouseEventArgs e)
        {
            // Focus lets the tile receive the wheel events LiveOne_MouseWheel handles.
            this.Focus();
            this.OnMouseDown(this.ToTile(sender, e));
        }

        private void Child_MouseUp(object sender, MouseEventArgs e)
        {
            this.OnMouseUp(this.ToTile(sender, e));
        }

        private void Child_MouseMove(object sender, MouseEventArgs e)
        {
            this.OnMouseMove(this.ToTile(sender, e));
        }

        private void Child_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // While digitally zoomed, a double click does not reach the tile's handlers.
            if (this.m_nZoomStep <= 0)
                this.OnMouseDoubleClick(this.ToTile(sender, e));
        }

        /// <summary>
        /// Digital zoom of the focused tile, toward the mouse, in 8 steps.
        /// </summary>
        private void LiveOne_MouseWheel(object sender, MouseEventArgs e)
        {
            // Only a focused tile showing video zooms; the size test keeps the divisions below
            // from dividing by zero.
            if (!this.m_bFocused || !this.m_bShowVideo || this.panelDisplay.Width <= 0 || this.panelDisplay.Height <= 0)
                return;
            this.m_nZoomStep = Math.Max(0, Math.Min(8, this.m_nZoomStep + (e.Delta > 0 ? 1 : -1)));
            // The wheel point is in tile coordinates; the zoom offsets need panel coordinates.
            Point p = this.panelDisplay.PointToClient(this.PointToScreen(e.Location));
            // Offsets run from 0 to 2 x step: step 2 on a 400 px panel at x 300 gives 300 x 4 /
            // 400 = 3, and the centre x 200 gives 2.
            int h = Math.Max(0, Math.Min(2 * this.m_nZoomStep, p.X * 2 * this.m_nZoomStep / this.panelDisplay.Width));
            int v = Math.Max(0, Math.Min(2 * this.m_nZoomStep, p.Y * 2 * this.m_nZoomStep / this.panelDisplay.Height));
            DxDraw.SetDZoomInfo(this.m_nDecoderIdx, this.m_nZoomStep, h, v);
        }

        public void resetDZoom()
        {
            this.m_nZoomStep = 0;
            // Without a decoder index only the step is reset.
            if (this.m_nDecoderIdx != -1)
                DxDraw.SetDZoomInfo(this.m_nDecoderIdx, 0, 0, 0);
        }

        #endregion

        #region Menu

        private void LiveCamMenu_Opening(object sender, CancelEventArgs e)
        {
            this.tsmiDisplayRatio.Visible = !this.DisableAllRatio;
            this.tsmiDisplayRatioAll.Visible = !this.DisableAllRatio;
            this.tsmiAutoVideoSize.Visible = !this.DisableAutoDataSize;
            this.tsmiAutoVideoSize.Checked = this.bAutoVideoSize;
            this.tsmiTranscoding.Visible = !this.DisableCBTranscoding;
            this.tsmiTranscoding.Enabled = !this.bAutoVideoSize;
            this.tsmiTranscodingNone.Checked = this.nTranscodingType == 0;
            this.tsmiTranscoding720P.Checked = this.nTranscodingType == 1;
            this.tsmiTranscoding480P.Checked = this.nTranscodingType == 2;
            this.toolStripSeparator1.Visible = !this.DisableFullScreen;
            this.tsmiFullScreen.Visible = !this.DisableFullScreen;
            // The debug items only show when the main window's debug menu is enabled.
            bool bDebug = Program.mainWnd != null && Program.mainWnd.debugEnable != null && Program.mainWnd.debugEnable.Menu;
            this.tsmiNoDecoding.Visible = bDebug;
            this.tsmiNoDrawing.Visible = bDebug;
            // The microphone of the tile's camera, for the views that open the two-way form.
            this.tsmiTwoway.Visible = this.Event_MicEnable != null && this.m_camera != null;
            // Available: Visible reads false while the menu is not shown yet.
            if (!this.tsmiDisplayRatio.Available && !this.tsmiAutoVideoSize.Available && !this.tsmiTranscoding.Available && !this.tsmiFullScreen.Available && !this.tsmiTwoway.Available && !bDebug)
                e.Cancel = true;
        }

        private void DisplayRatio_Click(object sender, EventArgs e)
        {
            this.m_bRatio = !this.m_bRatio;
            this.tsmiDisplayRatio.Checked = this.m_bRatio;
            // Without a surface the ratio is applied when Display creates one.
            if (this.m_nDisplayIdx != -1)
                DxDraw.SetRatio(this.m_nDecoderIdx, this.m_bRatio ? 1 : 0);
            this.RefreshBackColor();
        }

        private void AllDisplayRatio_Click(object sender, EventArgs e)
        {
            this.tsmiDisplayRatioAll.Checked = !this.tsmiDisplayRatioAll.Checked;
            // The event's sender is the new checked state as a bool, not the tile.
            if (this.Event_AdjustDisplayRatio != null)
                this.Event_AdjustDisplayRatio(this.tsmiDisplayRatioAll.Checked, e);
        }

        public void SetDisplayRatio(bool bRatio)
        {
            this.m_bRatio = bRatio;
            this.tsmiDisplayRatio.Checked = bRatio;
            this.tsmiDisplayRatioAll.Checked = bRatio;
            if (this.m_nDisplayIdx != -1)
                DxDraw.SetRatio(this.m_nDecoderIdx, bRatio ? 1 : 0);
            this.RefreshBackColor();
        }

        private void tsmiAutoVideoSize_Click(object sender, EventArgs e)
        {
            // Sends the requested state; the check only changes when SetAutoVideoSize is called
            // back.
            if (this.Event_AutoVideoSize != null)
                this.Event_AutoVideoSize(!this.bAutoVideoSize, e);
        }

        public void SetAutoVideoSize(bool bEnable)
        {
            this.bAutoVideoSize = bEnable;
            this.tsmiAutoVideoSize.Checked = bEnable;
        }

        private void tsmiTranscoding_Click(object sender, EventArgs e)
        {
            // Sends the item's Tag (0, 1 or 2) as the sender.
            if (this.Event_TranscodingType != null)
                this.Event_TranscodingType((int)((ToolStripMenuItem)sender).Tag, e);
        }

        private void tsmiFullScreen_Click(object sender, EventArgs e)
        {
            this.tsmiFullScreen.Checked = !this.tsmiFullScreen.Checked;
            if (this.Event_FullScreen != null)
                this.Event_FullScreen(this.tsmiFullScreen.Checked, e);
        }

        public void SetFullScreenStatus(bool bFull)
        {
            this.tsmiFullScreen.Checked = bFull;
        }

        private void tsmiNoDecoding_Click(object sender, EventArgs e)
        {
            // Sends the requested state; SetNoDecoding then updates the check.
            if (this.Event_NoDecoding != null)
                this.Event_NoDecoding(!this.tsmiNoDecoding.Checked, e);
        }

        private void tsmiNoDrawing_Click(object sender, EventArgs e)
        {
            if (this.Event_NoDrawing != null)
                this.Event_NoDrawing(!this.tsmiNoDrawing.Checked, e);
        }

        private void tsmiTwoway_Click(object sender, EventArgs e)
        {
            if (this.Event_MicEnable != null && this.m_camera != null)
                this.Event_MicEnable(this, e);
        }

        #endregion

        #region Fisheye (IMV)

        public eErrorCode GetImvErrorCode()
        {
            return this.imvErrorCode;
        }

        /// <summary>
        /// The view (1-4) the PTZ page steers, picked by the PTZ keyboard.
        /// </summary>
        public uint getImvViewIndex()
        {
            return this.imvViewIndex;
        }

        public void setImvViewIndex(int nIndex)
        {
            this.imvViewIndex = (uint)nIndex;
        }

        /// <summary>
        /// A fisheye camera's decoded frame (its planes) is the fisheye library's input; its output,
        /// as big, is drawn instead, and the frame goes to the view control as RGB while the control
        /// shows this focused tile. Runs on the decoding thread.
        /// </summary>
        private unsafe void DisplayIMV(byte* pY, byte* pU, byte* pV, int nPitchY, int nPitchUV)
        {
            // The chroma planes are half size each way: 1920x1080 gives 960x540.
            int w = this.m_nWidth, h = this.m_nHeight, cw = w / 2, ch = h / 2;
            if (this.cameraInterface == null)
            {
                this.cameraInterface = new CameraInterface();
                this.cameraInterface.SetLens(1);
            }
            // A new or resized picture gets new pinned buffers and E_ERR_NOTINITALIZED, so the
            // set-up branch below runs again.
            if (this.imvInput == null || this.imvInputBuf.width != w || this.imvInputBuf.height != h)
            {
                // Room for YV12: 1920x1080 needs 2,073,600 bytes of Y and 2 x 518,400 of chroma,
                // 3,110,400 in all.
                this.imvInput = new byte[w * h + 2 * cw * ch];
                this.SetInputBuffer(w, h, this.imvInput);
                this.SetOutputBuffer();
                this.imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
            }
            // One YV12 buffer: Y, then V, then U.
            for (int y = 0; y < h; y++)
                Marshal.Copy(new IntPtr(pY + y * nPitchY), this.imvInput, y * w, w);
            // Rows are copied one by one because a decoded row is nPitchY or nPitchUV bytes long,
            // which can exceed the w or cw bytes kept; V lands at w*h and U after it at w*h +
            // cw*ch.
            for (int y = 0; y < ch; y++)
            {
                Marshal.Copy(new IntPtr(pV + y * nPitchUV), this.imvInput, w * h + y * cw, cw);
                Marshal.Copy(new IntPtr(pU + y * nPitchUV), this.imvInput, w * h + cw * ch + y * cw, cw);
            }

            Camera camera = this.m_camera;
            // Only one pending step runs per frame, tried in this order: a view type change, a
            // position change, then the set-up of a library that is not yet ready.
            if (this.imvChangeMode && this.imvErrorCode == eErrorCode.E_ERR_OK)
            {
                this.imvChangeMode = false;
                this.imvErrorCode = (eErrorCode)this.cameraInterface.SetViewType((uint)camera.ViewType);
            }
            else if (this.imvChangePosition && this.imvErrorCode == eErrorCode.E_ERR_OK)
            {
                this.imvChangePosition = false;
                this.imvErrorCode = (eErrorCode)this.cameraInterface.SetCameraPosition((uint)camera.CameraPosition);
                // A new position replaces the stored quad views.
                this.initImvQuadPos(true);
            }
            else if (this.imvErrorCode != eErrorCode.E_ERR_OK)
            {
                // Hands the library the input and output buffer descriptions with the camera's
                // view type and position.
                this.imvErrorCode = (eErrorCode)this.cameraInterface.SetVideoParams(this.imvInPtr.ToPointer(), this.imvOutPtr.ToPointer(), 9, (uint)camera.ViewType, (uint)camera.CameraPosition);
                DebugView.Out(string.Format("Live cameraInterface.SetVideoParams......{0}", this.imvErrorCode));
                if (this.imvErrorCode == eErrorCode.E_ERR_OK)
                {
                    this.cameraInterface.SetZoomLimits(20f, 180f);
                    this.cameraInterface.SetViewType((uint)camera.ViewType);
                    float pan = 0f, tilt = 0f, zoom = 40f;
                    // Stored quad views are kept; only views with zoom 0 get defaults.
                    this.initImvQuadPos(false);
                    // Outside the quad view, view 1 starts at pan 0, tilt 0 and zoom 40.
                    if (camera.ViewType != eViewType.E_VTYPE_QUAD)
                        this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 1, 1);
                }
            }
            // A held PTZ page button turns its view a step with every frame.
            if (this.imvLDown && (this.imvMoveX != 0 || this.imvMoveY != 0))
            {
                // moveX 8 pans by -0.5 and moveY 8 tilts by +0.5 per frame, so the turn speed
                // follows the frame rate.
                float pan = -this.imvMoveX / 16f, tilt = this.imvMoveY / 16f, zoom = 0f;
                this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 1, this.imvNumView);
            }
            // Draws whatever the steps above left in place; while the library is not ready
            // imvDrawImage does nothing.
            this.imvDrawImage();

            IMVCtrlForm form = Program.mainWnd != null ? Program.mainWnd.m_imvCtrlForm : null;
            // Only the focused tile feeds the view control, which is switched to this tile when it
            // shows another.
            if (form != null && form.Visible && this.m_bFocused)
            {
                if (form.getLiveOne() != this)
                    form.setLiveOne(this);
                if (this.imvRgbBuff == null || this.imvRgbBuff.Length != w * h * 3)
                    this.imvRgbBuff = new byte[w * h * 3];
                // The control gets the fisheye input, not the dewarped output, as w x h x 3 bytes:
                // 6,220,800 for 1920x1080.
                DxDraw.YV12ToRGBEx(this.imvInput, this.imvRgbBuff, w, h);
                form.setBitmapBuff(this.imvRgbBuff, w, h);
            }
        }

        private unsafe void SetInputBuffer(int nWidth, int nHeight, byte[] byBuffer)
        {
            // The old buffer is unpinned before the new one is pinned.
            if (this.imvInHandle.IsAllocated)
                this.imvInHandle.Free();
            this.imvInHandle = GCHandle.Alloc(byBuffer, GCHandleType.Pinned);
            this.imvInputBuf.width = this.imvInputBuf.frameWidth = (uint)nWidth;
            this.imvInputBuf.height = this.imvInputBuf.frameHeight = (uint)nHeight;
            this.imvInputBuf.frameX = this.imvInputBuf.frameY = 0;
            this.imvInputBuf.data = this.imvInHandle.AddrOfPinnedObject().ToPointer();
            // Allocated once: the struct's size is fixed, and each call overwrites it.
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
            // Reads imvInput and imvInputBuf, so SetInputBuffer must run first.
            this.imvVideo = new byte[this.imvInput.Length];
            this.imvOutHandle = GCHandle.Alloc(this.imvVideo, GCHandleType.Pinned);
            this.imvOutputBuf.width = this.imvOutputBuf.frameWidth = this.imvInputBuf.width;
            this.imvOutputBuf.height = this.imvOutputBuf.frameHeight = this.imvInputBuf.height;
            this.imvOutputBuf.frameX = this.imvOutputBuf.frameY = 0;
            this.imvOutputBuf.data = this.imvOutHandle.AddrOfPinnedObject().ToPointer();
            if (this.imvOutPtr == IntPtr.Zero)
                this.imvOutPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IMV_Buffer)));
            Marshal.StructureToPtr(this.imvOutputBuf, this.imvOutPtr, false);
        }

        /// <summary>
        /// The four views of the quad view, kept with the camera: 60 degrees from the lens axis (a
        /// wall camera: up, right, down, left); bForce sets them again.
        /// </summary>
        private unsafe void initImvQuadPos(bool bForce)
        {
            Camera c = this.m_camera;
            float[] pans, tilts;
            if (c.CameraPosition == eCameraPosition.E_CPOS_WALL)
            {
                pans = new float[] { 0f, 45f, 0f, -45f };
                tilts = new float[] { 60f, 0f, -60f, 0f };
            }
            else
            {
                int nSign = (c.CameraPosition == eCameraPosition.E_CPOS_CEILING) ? -1 : 1;
                // A ceiling camera (sign -1) gets pans -45, 45, -135, 135 with tilts 60; any other
                // non-wall position gets pans 45, -45, 135, -135 with tilts -60.
                pans = new float[] { 45 * nSign, -45 * nSign, 135 * nSign, -135 * nSign };
                tilts = new float[] { -60 * nSign, -60 * nSign, -60 * nSign, -60 * nSign };
            }
            // Zoom 0 marks a view that was never set or loaded.
            if (c.imvZoom1 == 0f || bForce) { c.imvPan1 = pans[0]; c.imvTilt1 = tilts[0]; c.imvZoom1 = 90f; }
            if (c.imvZoom2 == 0f || bForce) { c.imvPan2 = pans[1]; c.imvTilt2 = tilts[1]; c.imvZoom2 = 90f; }
            if (c.imvZoom3 == 0f || bForce) { c.imvPan3 = pans[2]; c.imvTilt3 = tilts[2]; c.imvZoom3 = 90f; }
            if (c.imvZoom4 == 0f || bForce) { c.imvPan4 = pans[3]; c.imvTilt4 = tilts[3]; c.imvZoom4 = 90f; }
            // The values are kept with the camera in every view type but only sent to the library
            // in the quad view.
            if (c.ViewType != eViewType.E_VTYPE_QUAD)
                return;
            float[] p = { c.imvPan1, c.imvPan2, c.imvPan3, c.imvPan4 };
            float[] t = { c.imvTilt1, c.imvTilt2, c.imvTilt3, c.imvTilt4 };
            float[] z = { c.imvZoom1, c.imvZoom2, c.imvZoom3, c.imvZoom4 };
            for (uint i = 0; i < 4; i++)
            {
                // fixed pins each array element for the pointer call.
                fixed (float* pan = &p[i], tilt = &t[i], zoom = &z[i])
                    this.cameraInterface.SetPosition(pan, tilt, zoom, 0, i + 1);
            }
        }

        /// <summary>
        /// Dewarps the last frame into the output picture and draws it.
        /// </summary>
        private unsafe void imvDrawImage()
        {
            if (this.cameraInterface == null || this.imvErrorCode != eErrorCode.E_ERR_OK)
                return;
            if (this.imvUpdatePtz)
            {
                this.imvUpdatePtz = false;
                float pan = 0f, tilt = 0f, zoom = this.imvZoom;
                // Applied once, then cleared; while the library is not ready imvDrawImage returns
                // above and the zoom stays pending.
                this.cameraInterface.SetPosition(&pan, &tilt, &zoom, 1, this.imvNumView);
            }
            // A failed update becomes the error code, which makes DisplayIMV set the library up
            // again at the next frame.
            this.imvErrorCode = (eErrorCode)this.cameraInterface.Update();
            // Needs a surface; the output has the input picture's size.
            if (this.imvErrorCode == eErrorCode.E_ERR_OK && this.m_nDisplayIdx != -1)
                DxDraw.DrawImage2(this.m_nDecoderIdx, (int)this.imvOutputBuf.width, (int)this.imvOutputBuf.height, this.imvVideo);
        }

        /// <summary>
        /// The view control's view buttons (PTZ, quad, perimeter): the camera's new view type.
        /// </summary>
        public void setIMVChangeMode()
        {
            // Under the lock, so it cannot run in the middle of a frame on the decoding thread.
            lock (this.m_decodeLock)
            {
                this.imvChangeMode = true;
                // While the library is not ready the flag stays set, and DisplayIMV applies the
                // change at a later frame.
                if (this.cameraInterface != null && this.imvErrorCode == eErrorCode.E_ERR_OK)
                {
                    this.initImvQuadPos(false);
                    this.imvChangeMode = false;
                    this.imvErrorCode = (eErrorCode)this.cameraInterface.SetViewType((uint)this.m_camera.ViewType);
                    this.imvDrawImage();
                }
            }
        }

        /// <summary>
        /// The view control's position buttons (wall, ceiling, ground), which set the quad views
        /// again.
        /// </summary>
        public void setIMVChangePosition()
        {
            lock (this.m_decodeLock)
            {
                this.imvChangePosition = true;
                if (this.cameraInterface != null && this.imvErrorCode == eErrorCode.E_ERR_OK)
                {
                    this.imvChangePosition = false;
                    this.imvErrorCode = (eErrorCode)this.cameraInterface.SetCameraPosition((uint)this.m_camera.CameraPosition);
                    // Unlike a view type change, a position change replaces the stored quad views.
                    this.initImvQuadPos(true);
                    this.imvDrawImage();
                }
            }
        }

        /// <summary>
        /// A PTZ page button or the view control's mouse button held down (true) until its release.
        /// </summary>
        public void setMosuseDown(bool down)
        {
            this.imvLDown = down;
            // Both press and release clear the direction, so a new press never reuses the last
            // one.
            this.imvMoveX = this.imvMoveY = 0;
        }

        /// <summary>
        /// A PTZ page direction button: view viewIdx turns by moveX (left) and moveY (up) sixteenths
        /// of a degree with every frame while the button is held.
        /// </summary>
        public void setMouseMoveIMV(int moveX, int moveY, uint viewIdx)
        {
            DebugView.Out(string.Format("setMouseMoveIMV {0} {1} {2} imvLDown=>{3}", moveX, moveY, viewIdx, this.imvLDown));
            // Nothing moves here: DisplayIMV uses these values at each frame while imvLDown is
            // set.
            this.imvNumView = viewIdx;
            this.imvMoveX = moveX;
            this.imvMoveY = moveY;
        }

        /// <summary>
        /// A drag on the view control's picture (p on a dpWidth x dpHeight panel) points view
        /// viewIdx at the place dragged to.
        /// </summary>
        public unsafe void setMouseMoveIMV(Point p, int dpWidth, int dpHeight, uint viewIdx)
        {
            lock (this.m_decodeLock)
            {
                if (this.cameraInterface == null || dpWidth <= 0 || dpHeight <= 0)
                    return;
                // Scales the panel point to the input picture: x 320 on a 640 px panel for 1920 px
                // video gives 960.
                int nInputX = (int)(p.X * this.imvInputBuf.width / dpWidth);
                int nInputY = (int)(p.Y * this.imvInputBuf.height / dpHeight);
                this.imvNumView = viewIdx;
                float pan, tilt, curPan, curTilt, curZoom;
                this.cameraInterface.GetPositionFromInputVideoPoint(nInputX, nInputY, &pan, &tilt);
                this.cameraInterface.GetPosition(&curPan, &curTilt, &curZoom, this.imvNumView);
                // Only pan and tilt change; the view keeps its current zoom.
                this.cameraInterface.SetPosition(&pan, &tilt, &curZoom, 0, this.imvNumView);
                this.imvDrawImage();
            }
        }

        /// <summary>
        /// The wheel zooms view viewIndex: a notch (120) up narrows it by 6 degrees.
        /// </summary>
        public void setMouseWheel(int Delta, uint viewIndex)
        {
            lock (this.m_decodeLock)
            {
                this.imvUpdatePtz = true;
                this.imvNumView = viewIndex;
                // Notches that arrive before the zoom is applied replace each other; only the last
                // counts.
                this.imvZoom = -0.05f * Delta;
                this.imvDrawImage();
            }
        }

        /// <summary>
        /// The wheel at screenP (a screen point) zooms the view under it when it is over this
        /// tile's picture: in the quad view the quarter it is in.
        /// </summary>
        public void setMouseWheel(int Delta, Point screenP)
        {
            Point point = this.panelDisplay.PointToClient(screenP);
            if (this.m_camera == null || !this.panelDisplay.ClientRectangle.Contains(point))
                return;
            uint nView = 1;
            // Quarters are numbered 1 top left, 2 top right, 3 bottom left and 4 bottom right: on
            // a 400x300 panel, (250, 200) gives 1 + 2 + 1 = 4.
            if (this.m_camera.ViewType == eViewType.E_VTYPE_QUAD)
            {
                if (point.Y >= this.panelDisplay.Height / 2)
                    nView += 2;
                if (point.X >= this.panelDisplay.Width / 2)
                    nView++;
            }
            this.setMouseWheel(Delta, nView);
        }

        #endregion

        /// <summary>
        /// Delegates for Invoke and BeginInvoke calls from other threads.
        /// </summary>
        private delegate IntPtr SafeGetDisplayHandle();

        private delegate void SafeRefreshBackColor();

        private delegate void SafeSetTitle(string strTitle);

        private delegate void SafeShowVideo(bool bShow);
    }
}
