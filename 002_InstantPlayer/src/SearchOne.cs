using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using CydaVan;

using NVRClient;

namespace InstantPlayer
{
    /// <summary>
    /// The playback tile of InstantPlayer: the camera's title over the panel its recorded frames
    /// are drawn in. Frames come from the recorder (NetCmd's record data, asked for through NetFS)
    /// or, when the player runs on the recorder itself, from its disk (NvrFS); each is decoded
    /// (FFCoder) and drawn (DxDraw), or dewarped first for a fisheye camera (CameraInterface). While
    /// playing, the next frame is asked for PBInterval ms after the last one was shown: backwards
    /// with BackPlay, I-frames only with bOnlyIntra. Recorders of company ID 1000 and up play and
    /// draw by themselves (MainForm's play control); their frames only move the shown time.
    /// </summary>
    public class SearchOne : UserControl
    {
        public Camera camera;
        public int D3D;
        public bool BackPlay;
        public bool bOnlyIntra;
        public bool bDualDecoding;
        public string strPlaySpeed = "x1";
        public int PBInterval = 33;
        public int SaveFrameRate = 1;
        public string AviSaveDir;
        public CameraInterface cameraInterface;
        public IMV_Buffer imvOutputBuf = new IMV_Buffer();

        /// <summary>
        /// Where playback stands: the time asked for by a seek, then that of each frame read.
        /// </summary>
        public DateTime SeekDT { get; set; }

        /// <summary>
        /// The time of the frame shown last.
        /// </summary>
        public DateTime BaseDT { get; set; }

        /// <summary>
        /// The name of the camera set; null before one is.
        /// </summary>
        public string CameaName { get; private set; }

        /// <summary>
        /// Raised on the UI thread with the time (a boxed DateTime) of each frame read.
        /// </summary>
        public event EventHandler Event_ReadDataTime;

        /// <summary>
        /// Raised when an AVI file is complete, with its path (a string).
        /// </summary>
        public event EventHandler Event_AVIBackupDone;

        private Label lbName;
        private Panel panelDisplay;
        private IntPtr m_hDisplay;
        private NetCmd m_netCmd;
        private NetFS.NetFS m_netFS;
        private volatile bool m_bPlay;
        private string m_strTitle = "";
        private string m_strTime = "";

        private Thread m_thread;
        private volatile bool m_bExit;
        private AutoResetEvent m_WaitData = new AutoResetEvent(false);
        private volatile bool m_bRequested;
        private int m_nRequestTick;
        private int m_nShownTick;
        private byte[] m_byReadBuffer = new byte[4 * 1024 * 1024];

        private readonly object m_lockVideo = new object();
        private const int m_nDecoderIdx = 0;
        private int m_bDecoderInit = -1;
        private int m_nDisplayIdx = -1;
        private int m_nWidth;
        private int m_nHeight;
        private byte[] m_byVideoBuffer;
        private volatile bool m_bHasPicture;

        private bool m_bSaveAvi;
        private AviWriter m_avi;
        private DateTime m_tmAviLast;

        private IMVCtrlForm m_imvCtrlForm;
        private bool imvUseIMV;
        private eErrorCode imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
        private IMV_Buffer imvInputBuf = new IMV_Buffer();
        private IntPtr imvInPtr;
        private IntPtr imvOutPtr;
        private GCHandle imvInHandle;
        private GCHandle imvOutHandle;
        private byte[] imvVideo;
        private byte[] imvRgbBuff;
        private bool imvChangeMode;
        private bool imvChangePosition;
        private bool imvUpdatePtz;
        private bool imvLDown;
        private float imvZoom;
        private uint imvNumView = 1;

        private delegate IntPtr SafeGetDisplayHandle();
        private delegate void SafeSetTitle(string strTitle);

        public SearchOne()
        {
            this.BackColor = Color.FromArgb(50, 50, 50);

            lbName = new Label();
            lbName.Dock = DockStyle.Top;
            lbName.Height = 18;
            lbName.BackColor = Color.FromArgb(0xd4, 0xd4, 0xd4);
            lbName.ForeColor = Color.FromArgb(50, 50, 50);
            lbName.TextAlign = ContentAlignment.MiddleLeft;

            panelDisplay = new Panel();
            panelDisplay.Dock = DockStyle.Fill;
            panelDisplay.BackColor = Color.Black;
            panelDisplay.MouseDoubleClick += new MouseEventHandler(panelDisplay_MouseDoubleClick);
            panelDisplay.MouseClick += new MouseEventHandler(panelDisplay_MouseClick);
            panelDisplay.HandleCreated += new EventHandler(panelDisplay_HandleCreated);
            panelDisplay.Paint += new PaintEventHandler(panelDisplay_Paint);

            this.Controls.Add(panelDisplay);
            this.Controls.Add(lbName);

            m_thread = new Thread(new ThreadStart(WorkerThread));
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        private void panelDisplay_HandleCreated(object sender, EventArgs e)
        {
            m_hDisplay = panelDisplay.Handle;
        }

        /// <summary>
        /// The picture is drawn over the panel, so a repaint (a window that covered it) draws the
        /// last one again.
        /// </summary>
        private void panelDisplay_Paint(object sender, PaintEventArgs e)
        {
            lock (m_lockVideo)
            {
                if (!m_bHasPicture || m_nDisplayIdx == -1)
                    return;
                if (imvUseIMV && imvVideo != null)
                    DxDraw.DrawImage2(m_nDecoderIdx, (int)imvOutputBuf.width, (int)imvOutputBuf.height, imvVideo);
                else
                    DxDraw.DrawImage2(m_nDecoderIdx, m_nWidth, m_nHeight, m_byVideoBuffer);
            }
        }

        private void panelDisplay_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// A click on the picture of a fisheye camera opens its view control.
        /// </summary>
        private void panelDisplay_MouseClick(object sender, MouseEventArgs e)
        {
            this.OnMouseClick(e);
            if (imvUseIMV)
            {
                ShowPanomorphCtrl(true);
            }
        }

        public void SetCamera(Camera c)
        {
            lock (m_lockVideo)
            {
                this.camera = c;
                this.CameaName = (c != null) ? c.Name : null;
                FFCoder.Free(m_nDecoderIdx);
                m_bDecoderInit = -1;
                imvUseIMV = false;
                if (cameraInterface != null)
                {
                    cameraInterface.Close();
                    cameraInterface = null;
                }
                imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
            }
            if (m_imvCtrlForm != null)
            {
                m_imvCtrlForm.setCamera(c);
            }
            if (c != null)
            {
                m_strTime = "";
                SetTitle(c.Name + "-" + c.Ip);
            }
        }

        /// <summary>
        /// The recorder link the frames come from; netFS is null when the player reads the
        /// recorder's own disk.
        /// </summary>
        public void SetNetCmd(NetCmd netCmd, NetFS.NetFS netFS)
        {
            m_netCmd = netCmd;
            m_netFS = netFS;
            if (m_netFS != null)
            {
                m_netCmd.Event_RecvRecordData += new EventHandler(netCmd_Event_RecvRecordData);
            }
        }

        public IntPtr GetSafeDiplayHandle()
        {
            if (this.InvokeRequired)
            {
                SafeGetDisplayHandle method = new SafeGetDisplayHandle(GetSafeDiplayHandle);
                return (IntPtr)this.Invoke(method, new object[] { });
            }
            return panelDisplay.Handle;
        }

        /// <summary>
        /// The title, the time of the frame shown, and the play speed while playing.
        /// </summary>
        public void SetTitle(string strTitle)
        {
            if (this.InvokeRequired)
            {
                SafeSetTitle method = new SafeSetTitle(SetTitle);
                this.BeginInvoke(method, new object[] { strTitle });
                return;
            }
            m_strTitle = strTitle;
            lbName.Text = " " + strTitle + m_strTime + (m_bPlay ? "  [" + strPlaySpeed + "]" : "");
        }

        /// <summary>
        /// Starts or stops playing. Starting waits a moment for the frame a seek has just asked
        /// for before asking for the next one.
        /// </summary>
        public void StartPlay(bool enable)
        {
            if (enable && !m_bPlay)
            {
                m_nRequestTick = Environment.TickCount;
                m_bRequested = true;
            }
            m_bPlay = enable;
            SetTitle(m_strTitle);
        }

        public bool IsPlay()
        {
            return m_bPlay;
        }

        /// <summary>
        /// Empties the picture: nothing is recorded at the time asked.
        /// </summary>
        public void NoVideoDraw()
        {
            m_bHasPicture = false;
            m_strTime = "";
            SetTitle(m_strTitle);
            ClearBackGround();
        }

        public void ClearBackGround()
        {
            panelDisplay.Invalidate();
        }

        public void timer_100ms_Tick()
        {
            if (m_bPlay && lbName.Text.IndexOf(strPlaySpeed) < 0)
                SetTitle(m_strTitle);
        }

        public SystemTime getPlaybackTime()
        {
            DateTime dt = (BaseDT.Year > 1) ? BaseDT : SeekDT;
            SystemTime tm = new SystemTime();
            tm.year = (ushort)dt.Year;
            tm.month = (ushort)dt.Month;
            tm.day = (ushort)dt.Day;
            tm.hour = (ushort)dt.Hour;
            tm.minute = (ushort)dt.Minute;
            tm.second = (ushort)dt.Second;
            return tm;
        }

        public void scrollSizeUpdate(int nBottom)
        {
        }

        /// <summary>
        /// Ends playing for good (the player closes): the worker thread, an AVI file being written
        /// (closed without the done event), the decoder and the drawing.
        /// </summary>
        public void WaitForStop()
        {
            m_bPlay = false;
            m_bExit = true;
            m_WaitData.Set();
            if (m_thread != null && m_thread != Thread.CurrentThread)
            {
                m_thread.Join(2000);
            }
            lock (m_lockVideo)
            {
                if (m_avi != null)
                {
                    m_avi.Close();
                    m_avi = null;
                }
                FFCoder.Free(m_nDecoderIdx);
                DxDraw.FreeDraw2(m_nDecoderIdx);
                m_nDisplayIdx = -1;
                m_bDecoderInit = -1;
            }
        }

        #region Playback

        /// <summary>
        /// The recorder answered with no frame (the end of the recording): the frame waited for
        /// will not come.
        /// </summary>
        public void SetReceiveDataEvent()
        {
            m_bRequested = false;
            m_WaitData.Set();
        }

        /// <summary>
        /// Paces playing: asks for the next frame once the one asked for last has come and PBInterval
        /// ms have passed since it was shown; asks again when an answer does not come within a
        /// second.
        /// </summary>
        private void WorkerThread()
        {
            while (!m_bExit)
            {
                try
                {
                    if (!m_bPlay || camera == null || (m_netFS != null && m_netCmd.Server_COMPANYID >= 1000))
                    {
                        m_WaitData.WaitOne(20);
                        continue;
                    }
                    if (m_bRequested)
                    {
                        if (m_WaitData.WaitOne(5) || Environment.TickCount - m_nRequestTick > 1000)
                        {
                            m_bRequested = false;
                        }
                        continue;
                    }
                    int nWait = PBInterval - (Environment.TickCount - m_nShownTick);
                    if (nWait > 0)
                    {
                        Thread.Sleep(Math.Min(nWait, 10));
                        continue;
                    }
                    RequestNext();
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }

        private void RequestNext()
        {
            m_nRequestTick = Environment.TickCount;
            m_bRequested = true;
            if (m_netFS == null)
            {
                lock (m_byReadBuffer)
                {
                    int nSize = NvrFS.Read_NextData(CameraChars(), BackPlay, bOnlyIntra, m_byReadBuffer);
                    if (nSize < 0)
                    {
                        m_bPlay = false;
                        this.BeginInvoke((MethodInvoker)delegate { Program.mainWnd.Play(false); });
                        return;
                    }
                    OnData(m_byReadBuffer, nSize, Environment.TickCount);
                }
                return;
            }
            if (!BackPlay && !bOnlyIntra)
                m_netFS.RequestNextData(camera.No, SeekDT);
            else if (!BackPlay)
                m_netFS.RequestNextIFrameData(camera.No, SeekDT);
            else if (!bOnlyIntra)
                m_netFS.RequestPrevData(camera.No, SeekDT);
            else
                m_netFS.RequestPrevIFrameData(camera.No, SeekDT);
        }

        private char[] CameraChars()
        {
            return camera.No.ToString("00").ToCharArray();
        }

        /// <summary>
        /// Reads from the recorder's disk the first frame at or after dt and shows it.
        /// </summary>
        public void FS_ReadData(DateTime dt)
        {
            SeekDT = dt;
            if (camera == null)
                return;
            lock (m_byReadBuffer)
            {
                int nSize = NvrFS.Read_Data(CameraChars(), dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, m_byReadBuffer);
                if (nSize < 0)
                {
                    NoVideoDraw();
                    return;
                }
                OnData(m_byReadBuffer, nSize, Environment.TickCount);
            }
        }

        /// <summary>
        /// Reads from the recorder's disk the frame after the one shown and shows it.
        /// </summary>
        public void FS_ReadNextData()
        {
            if (camera == null)
                return;
            lock (m_byReadBuffer)
            {
                int nSize = NvrFS.Read_NextData(CameraChars(), false, false, m_byReadBuffer);
                if (nSize > 0)
                {
                    OnData(m_byReadBuffer, nSize, Environment.TickCount);
                }
            }
        }

        void netCmd_Event_RecvRecordData(object sender, EventArgs e)
        {
            NetSearchDataRelayArgs args = (NetSearchDataRelayArgs)e;
            byte[] block = new byte[52 + args.Size];
            Array.Copy(args.Header, block, 52);
            Array.Copy(args.Buffer, 0, block, 52, args.Size);
            block[36] = (byte)args.CamNo;
            OnData(block, block.Length, Environment.TickCount);
        }

        /// <summary>
        /// One block as the recorder keeps it: the 52-byte header (UTC and local time, payload
        /// size, camera, codec, frame type, data type 1 video or 2 sound, width, height), then the
        /// payload. Sound goes to MainForm's audio while playing forwards at a normal pace.
        /// </summary>
        private void OnData(byte[] block, int nSize, int nTick)
        {
            Camera c = camera;
            if (c == null || nSize < 52 || block[36] != c.No)
                return;
            int nPayload = Math.Min(BitConverter.ToInt32(block, 32), nSize - 52);
            ushort wDataType = BitConverter.ToUInt16(block, 40);
            int nCompanyID = (m_netCmd != null) ? m_netCmd.Server_COMPANYID : 0;
            if (wDataType == 2)
            {
                if (m_bPlay && !BackPlay && !bOnlyIntra && Program.mainWnd != null)
                {
                    Program.mainWnd.PlayAudio(block, nPayload, 52, nCompanyID);
                }
                return;
            }
            if (wDataType != 1)
                return;

            DateTime tm;
            try
            {
                tm = new DateTime(BitConverter.ToUInt16(block, 16), BitConverter.ToUInt16(block, 18), BitConverter.ToUInt16(block, 22),
                    BitConverter.ToUInt16(block, 24), BitConverter.ToUInt16(block, 26), BitConverter.ToUInt16(block, 28), BitConverter.ToUInt16(block, 30));
            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }
            if (m_netFS == null || nCompanyID < 1000)
            {
                Display(block, nPayload, block[38] == 1, BitConverter.ToUInt16(block, 42), BitConverter.ToUInt16(block, 44), tm);
            }
            SeekDT = tm;
            BaseDT = tm;
            m_nShownTick = nTick;
            m_bRequested = false;
            m_WaitData.Set();

            if (this.IsHandleCreated)
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    m_strTime = ", " + tm.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    SetTitle(m_strTitle);
                    if (Event_ReadDataTime != null)
                        Event_ReadDataTime(tm, new EventArgs());
                });
            }
        }

        /// <summary>
        /// Decodes one frame to YV12 (kept in m_byVideoBuffer: Y, V, U) and draws it.
        /// </summary>
        private unsafe void Display(byte[] block, int nPayload, bool bIFrame, int nWidth, int nHeight, DateTime tm)
        {
            lock (m_lockVideo)
            {
                if (nWidth != m_nWidth || nHeight != m_nHeight || m_byVideoBuffer == null)
                {
                    FFCoder.Free(m_nDecoderIdx);
                    DxDraw.FreeDraw2(m_nDecoderIdx);
                    m_bDecoderInit = -1;
                    m_nDisplayIdx = -1;
                    m_nWidth = nWidth;
                    m_nHeight = nHeight;
                    m_byVideoBuffer = new byte[m_nWidth * m_nHeight * 3 / 2];
                }
                if (bDualDecoding && bIFrame)
                {
                    bDualDecoding = false;
                    FFCoder.Free(m_nDecoderIdx);
                    m_bDecoderInit = -1;
                }
                int nInitOut = 0;
                if (m_bDecoderInit != 0 && bIFrame)
                {
                    m_bDecoderInit = FFCoder.Init(m_nDecoderIdx, 1, 0, &nInitOut, (uint)m_nWidth, (uint)m_nHeight);
                }
                if (m_bDecoderInit != 0)
                    return;

                uint uPtrY = 0, uPtrU = 0, uPtrV = 0;
                int nPitchY = 0, nPitchUV = 0;
                int errorCode;
                fixed (byte* pData = &block[52])
                {
                    errorCode = FFCoder.DecodingYV12Ex(m_nDecoderIdx, pData, (uint)nPayload, &uPtrY, &uPtrU, &uPtrV, &nPitchY, &nPitchUV);
                }
                if (errorCode != 0)
                {
                    DebugView.Out(string.Format("Search FFDecoder Error Code {0}", errorCode));
                    return;
                }
                int nOffset = 0, cw = m_nWidth / 2, ch = m_nHeight / 2;
                for (int i = 0; i < m_nHeight; i++, nOffset += m_nWidth)
                    Marshal.Copy(new IntPtr((long)uPtrY + i * nPitchY), m_byVideoBuffer, nOffset, m_nWidth);
                for (int i = 0; i < ch; i++, nOffset += cw)
                    Marshal.Copy(new IntPtr((long)uPtrV + i * nPitchUV), m_byVideoBuffer, nOffset, cw);
                for (int i = 0; i < ch; i++, nOffset += cw)
                    Marshal.Copy(new IntPtr((long)uPtrU + i * nPitchUV), m_byVideoBuffer, nOffset, cw);

                m_bHasPicture = true;
                if (m_nDisplayIdx == -1 && m_hDisplay != IntPtr.Zero)
                {
                    m_nDisplayIdx = DxDraw.InitDrawEx(m_nDecoderIdx, m_hDisplay, m_nWidth, m_nHeight, 3);
                    DxDraw.SetRatio(m_nDecoderIdx, 1);
                }

                imvUseIMV = camera.Model != null && camera.Model.ToUpper().Contains("MPC1070PN");
                if (imvUseIMV)
                {
                    DisplayIMV();
                }
                else if (m_nDisplayIdx != -1)
                {
                    DxDraw.DrawImage3(m_nDecoderIdx, m_nWidth, m_nHeight, (byte*)uPtrY, (byte*)uPtrU, (byte*)uPtrV, nPitchY);
                }

                if (m_bSaveAvi)
                {
                    WriteAvi(tm);
                }
            }
        }

        /// <summary>
        /// The picture shown: the dewarped one of a fisheye camera, else the decoded frame; null
        /// before the first frame.
        /// </summary>
        private Bitmap GetPicture()
        {
            lock (m_lockVideo)
            {
                bool bIMV = imvUseIMV && imvVideo != null;
                byte[] yv12 = bIMV ? imvVideo : m_byVideoBuffer;
                int w = bIMV ? (int)imvOutputBuf.width : m_nWidth;
                int h = bIMV ? (int)imvOutputBuf.height : m_nHeight;
                if (yv12 == null || w == 0 || h == 0)
                    return null;
                byte[] rgb = new byte[w * h * 3];
                DxDraw.YV12ToRGBEx(yv12, rgb, w, h);
                Bitmap bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb);
                BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                for (int row = 0; row < h; row++)
                    Marshal.Copy(rgb, row * w * 3, new IntPtr(bd.Scan0.ToInt64() + row * bd.Stride), w * 3);
                bmp.UnlockBits(bd);
                return bmp;
            }
        }

        #endregion

        #region AVI

        /// <summary>
        /// While set, the frames shown are written into an AVI file in AviSaveDir, SaveFrameRate
        /// of them a second of recording; clearing it completes the file (Event_AVIBackupDone).
        /// </summary>
        public bool SaveAvi
        {
            get { return m_bSaveAvi; }
            set
            {
                string path = null;
                lock (m_lockVideo)
                {
                    m_bSaveAvi = value;
                    if (!value && m_avi != null)
                    {
                        path = m_avi.Path;
                        m_avi.Close();
                        m_avi = null;
                    }
                }
                if (path != null && Event_AVIBackupDone != null)
                {
                    Event_AVIBackupDone(path, new EventArgs());
                }
            }
        }

        private void WriteAvi(DateTime tm)
        {
            int nRate = Math.Max(1, SaveFrameRate);
            try
            {
                if (m_avi == null)
                {
                    string dir = string.IsNullOrEmpty(AviSaveDir) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : AviSaveDir;
                    Directory.CreateDirectory(dir);
                    m_avi = new AviWriter(Path.Combine(dir, string.Format("{0}_{1:yyyyMMdd_HHmmss}.avi", camera.No, tm)), m_nWidth, m_nHeight, nRate);
                    m_tmAviLast = DateTime.MinValue;
                }
                if (Math.Abs((tm - m_tmAviLast).TotalMilliseconds) < 1000 / nRate - 1)
                    return;
                m_tmAviLast = tm;
                using (Bitmap bmp = GetPicture())
                using (MemoryStream ms = new MemoryStream())
                {
                    bmp.Save(ms, ImageFormat.Jpeg);
                    m_avi.AddFrame(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        #endregion

        #region Still image

        /// <summary>
        /// Saves the picture shown as a JPEG file in the user's documents folder, or prints it on
        /// the default printer.
        /// </summary>
        public void DoStillImage(bool print)
        {
            Bitmap bmp = GetPicture();
            if (bmp == null || camera == null)
                return;
            string strName = string.Format("{0}_{1:yyyyMMdd_HHmmss}", camera.No, BaseDT);
            if (!print)
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), strName + ".jpg");
                using (bmp)
                {
                    bmp.Save(path, ImageFormat.Jpeg);
                }
                TopMostMessageBox.Show("Still Image : " + path, "Still Image", MessageBoxButtons.OK);
                return;
            }

            string strCaption = string.Format("{0}  {1}", camera.Name, BaseDT);
            using (bmp)
            using (PrintDocument doc = new PrintDocument())
            {
                doc.DocumentName = strName;
                doc.PrintPage += delegate (object sender, PrintPageEventArgs e)
                {
                    Rectangle r = e.MarginBounds;
                    float scale = Math.Min((float)r.Width / bmp.Width, (float)(r.Height - 30) / bmp.Height);
                    e.Graphics.DrawString(strCaption, this.Font, Brushes.Black, r.Left, r.Top);
                    e.Graphics.DrawImage(bmp, r.Left, r.Top + 30, bmp.Width * scale, bmp.Height * scale);
                    e.HasMorePages = false;
                };
                try
                {
                    doc.Print();
                }
                catch (InvalidPrinterException ex)
                {
                    TopMostMessageBox.Show(ex.Message, "Print", MessageBoxButtons.OK);
                }
            }
        }

        #endregion

        #region Fisheye

        /// <summary>
        /// Shows the fisheye view control of this tile's camera (only for a fisheye camera), or
        /// hides it.
        /// </summary>
        public void ShowPanomorphCtrl(bool bShow)
        {
            if (!bShow)
            {
                if (m_imvCtrlForm != null && m_imvCtrlForm.Visible)
                    m_imvCtrlForm.Hide();
                return;
            }
            if (camera == null || !imvUseIMV)
                return;
            if (m_imvCtrlForm == null || m_imvCtrlForm.IsDisposed)
            {
                m_imvCtrlForm = new IMVCtrlForm();
            }
            m_imvCtrlForm.setSearchOne(this);
            m_imvCtrlForm.setCamera(camera);
            m_imvCtrlForm.Show();
        }

        /// <summary>
        /// The decoded frame (m_byVideoBuffer) is the fisheye library's input; its output, as big,
        /// is drawn instead, and handed to the view control as RGB while it shows.
        /// </summary>
        private unsafe void DisplayIMV()
        {
            if (cameraInterface == null)
            {
                cameraInterface = new CameraInterface();
                cameraInterface.SetLens(1);
                if (!camera.bUseIMV)
                {
                    camera.bUseIMV = true;
                    camera.CameraPosition = eCameraPosition.E_CPOS_CEILING;
                    camera.ViewType = eViewType.E_VTYPE_PERI;
                }
                imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
            }
            if (imvInputBuf.width != m_nWidth || imvInputBuf.height != m_nHeight || !imvInHandle.IsAllocated || imvInHandle.Target != m_byVideoBuffer)
            {
                SetInputBuffer(m_nWidth, m_nHeight, m_byVideoBuffer);
                SetOutputBuffer();
                imvErrorCode = eErrorCode.E_ERR_NOTINITALIZED;
            }
            if (imvChangeMode && imvErrorCode == eErrorCode.E_ERR_OK)
            {
                imvChangeMode = false;
                imvErrorCode = (eErrorCode)cameraInterface.SetViewType((uint)camera.ViewType);
            }
            else if (imvChangePosition && imvErrorCode == eErrorCode.E_ERR_OK)
            {
                imvChangePosition = false;
                imvErrorCode = (eErrorCode)cameraInterface.SetCameraPosition((uint)camera.CameraPosition);
                initImvQuadPos(true);
            }
            else if (imvErrorCode != eErrorCode.E_ERR_OK)
            {
                imvErrorCode = (eErrorCode)cameraInterface.SetVideoParams(imvInPtr.ToPointer(), imvOutPtr.ToPointer(), 9, (uint)camera.ViewType, (uint)camera.CameraPosition);
                if (imvErrorCode == eErrorCode.E_ERR_OK)
                {
                    cameraInterface.SetZoomLimits(20f, 180f);
                    cameraInterface.SetViewType((uint)camera.ViewType);
                    float pan = 0f, tilt = 0f, zoom = 40f;
                    if (camera.ViewType == eViewType.E_VTYPE_QUAD)
                        initImvQuadPos(false);
                    else
                        cameraInterface.SetPosition(&pan, &tilt, &zoom, 1, 1);
                }
            }
            if (!imvLDown)
            {
                imvDrawImage();
            }
            if (m_imvCtrlForm != null && m_imvCtrlForm.Visible)
            {
                if (imvRgbBuff == null || imvRgbBuff.Length != m_nWidth * m_nHeight * 3)
                    imvRgbBuff = new byte[m_nWidth * m_nHeight * 3];
                DxDraw.YV12ToRGBEx(m_byVideoBuffer, imvRgbBuff, m_nWidth, m_nHeight);
                m_imvCtrlForm.setBitmapBuff(imvRgbBuff, m_nWidth, m_nHeight);
            }
        }

        private unsafe void SetInputBuffer(int nWidth, int nHeight, byte[] byBuffer)
        {
            if (imvInHandle.IsAllocated)
                imvInHandle.Free();
            imvInHandle = GCHandle.Alloc(byBuffer, GCHandleType.Pinned);
            imvInputBuf.width = imvInputBuf.frameWidth = (uint)nWidth;
            imvInputBuf.height = imvInputBuf.frameHeight = (uint)nHeight;
            imvInputBuf.frameX = imvInputBuf.frameY = 0;
            imvInputBuf.data = imvInHandle.AddrOfPinnedObject().ToPointer();
            if (imvInPtr == IntPtr.Zero)
                imvInPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IMV_Buffer)));
            Marshal.StructureToPtr(imvInputBuf, imvInPtr, false);
        }

        private unsafe void SetOutputBuffer()
        {
            if (imvOutHandle.IsAllocated)
                imvOutHandle.Free();
            imvVideo = new byte[imvInputBuf.width * imvInputBuf.height * 3 / 2];
            imvOutHandle = GCHandle.Alloc(imvVideo, GCHandleType.Pinned);
            imvOutputBuf.width = imvOutputBuf.frameWidth = imvInputBuf.width;
            imvOutputBuf.height = imvOutputBuf.frameHeight = imvInputBuf.height;
            imvOutputBuf.frameX = imvOutputBuf.frameY = 0;
            imvOutputBuf.data = imvOutHandle.AddrOfPinnedObject().ToPointer();
            if (imvOutPtr == IntPtr.Zero)
                imvOutPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IMV_Buffer)));
            Marshal.StructureToPtr(imvOutputBuf, imvOutPtr, false);
        }

        /// <summary>
        /// The four views of the quad view: looking around at 60 degrees from the lens axis (a wall
        /// camera: up, right, down, left), kept with the camera; bForce sets them again.
        /// </summary>
        private unsafe void initImvQuadPos(bool bForce)
        {
            Camera c = camera;
            float[] pans, tilts;
            if (c.CameraPosition == eCameraPosition.E_CPOS_WALL)
            {
                pans = new float[] { 0f, 45f, 0f, -45f };
                tilts = new float[] { 60f, 0f, -60f, 0f };
            }
            else
            {
                int nSign = (c.CameraPosition == eCameraPosition.E_CPOS_CEILING) ? -1 : 1;
                pans = new float[] { 45 * nSign, -45 * nSign, 135 * nSign, -135 * nSign };
                tilts = new float[] { -60 * nSign, -60 * nSign, -60 * nSign, -60 * nSign };
            }
            if (c.imvZoom1 == 0f || bForce) { c.imvPan1 = pans[0]; c.imvTilt1 = tilts[0]; c.imvZoom1 = 90f; }
            if (c.imvZoom2 == 0f || bForce) { c.imvPan2 = pans[1]; c.imvTilt2 = tilts[1]; c.imvZoom2 = 90f; }
            if (c.imvZoom3 == 0f || bForce) { c.imvPan3 = pans[2]; c.imvTilt3 = tilts[2]; c.imvZoom3 = 90f; }
            if (c.imvZoom4 == 0f || bForce) { c.imvPan4 = pans[3]; c.imvTilt4 = tilts[3]; c.imvZoom4 = 90f; }
            float[] p = { c.imvPan1, c.imvPan2, c.imvPan3, c.imvPan4 };
            float[] t = { c.imvTilt1, c.imvTilt2, c.imvTilt3, c.imvTilt4 };
            float[] z = { c.imvZoom1, c.imvZoom2, c.imvZoom3, c.imvZoom4 };
            for (uint i = 0; i < 4; i++)
            {
                fixed (float* pan = &p[i], tilt = &t[i], zoom = &z[i])
                    cameraInterface.SetPosition(pan, tilt, zoom, 0, i + 1);
            }
        }

        /// <summary>
        /// Dewarps the frame into the output picture and draws it.
        /// </summary>
        private unsafe void imvDrawImage()
        {
            if (cameraInterface == null || imvErrorCode != eErrorCode.E_ERR_OK)
                return;
            if (imvUpdatePtz)
            {
                imvUpdatePtz = false;
                float pan = 0f, tilt = 0f, zoom = imvZoom;
                cameraInterface.SetPosition(&pan, &tilt, &zoom, 1, imvNumView);
            }
            imvErrorCode = (eErrorCode)cameraInterface.Update();
            if (imvErrorCode == eErrorCode.E_ERR_OK && imvVideo != null && m_nDisplayIdx != -1)
            {
                DxDraw.DrawImage2(m_nDecoderIdx, (int)imvOutputBuf.width, (int)imvOutputBuf.height, imvVideo);
            }
        }

        /// <summary>
        /// IMVCtrlForm's view buttons: a new view type ...
        /// </summary>
        public void setIMVChangeMode()
        {
            lock (m_lockVideo)
            {
                imvChangeMode = true;
                if (camera.ViewType == eViewType.E_VTYPE_QUAD && cameraInterface != null)
                    initImvQuadPos(false);
                if (cameraInterface != null && imvErrorCode == eErrorCode.E_ERR_OK)
                {
                    imvChangeMode = false;
                    imvErrorCode = (eErrorCode)cameraInterface.SetViewType((uint)camera.ViewType);
                    imvDrawImage();
                }
            }
        }

        /// <summary>
        /// ... and a new camera position (wall, ceiling, ground), which sets the quad views again.
        /// </summary>
        public void setIMVChangePosition()
        {
            lock (m_lockVideo)
            {
                imvChangePosition = true;
                if (cameraInterface != null && imvErrorCode == eErrorCode.E_ERR_OK)
                {
                    imvChangePosition = false;
                    imvErrorCode = (eErrorCode)cameraInterface.SetCameraPosition((uint)camera.CameraPosition);
                    initImvQuadPos(true);
                    imvDrawImage();
                }
            }
        }

        public void setMosuseDown(bool down)
        {
            imvLDown = down;
        }

        /// <summary>
        /// A drag on the view control's picture (p on a dpWidth x dpHeight panel) points view
        /// viewIdx at the place dragged to.
        /// </summary>
        public unsafe void setMouseMoveIMV(Point p, int dpWidth, int dpHeight, uint viewIdx)
        {
            lock (m_lockVideo)
            {
                if (cameraInterface == null || dpWidth <= 0 || dpHeight <= 0)
                    return;
                int nInputX = (int)(p.X * imvInputBuf.width / dpWidth);
                int nInputY = (int)(p.Y * imvInputBuf.height / dpHeight);
                imvNumView = viewIdx;
                float pan, tilt, curPan, curTilt, curZoom;
                cameraInterface.GetPositionFromInputVideoPoint(nInputX, nInputY, &pan, &tilt);
                cameraInterface.GetPosition(&curPan, &curTilt, &curZoom, imvNumView);
                cameraInterface.SetPosition(&pan, &tilt, &curZoom, 0, imvNumView);
                imvDrawImage();
            }
        }

        /// <summary>
        /// The wheel on the view control zooms view viewIndex ...
        /// </summary>
        public void setMouseWheel(int Delta, uint viewIndex)
        {
            lock (m_lockVideo)
            {
                if (!imvUseIMV)
                    return;
                imvUpdatePtz = true;
                imvNumView = viewIndex;
                imvZoom = -0.05f * Delta;
                imvDrawImage();
            }
        }

        /// <summary>
        /// ... and the wheel elsewhere on the screen the view of this tile under the pointer.
        /// </summary>
        public void setMouseWheel(int Delta, Point screenP)
        {
            lock (m_lockVideo)
            {
                if (!imvUseIMV)
                    return;
                Point point = panelDisplay.PointToClient(screenP);
                if (panelDisplay.ClientRectangle.Contains(point))
                {
                    imvUpdatePtz = true;
                    imvNumView = 1;
                    if (camera.ViewType == eViewType.E_VTYPE_QUAD)
                    {
                        if (point.Y >= panelDisplay.Height / 2)
                            imvNumView += 2;
                        if (point.X >= panelDisplay.Width / 2)
                            imvNumView++;
                    }
                }
                imvZoom = -0.05f * Delta;
                imvDrawImage();
            }
        }

        #endregion
    }
}
