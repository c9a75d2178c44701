using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CydaVan;

using NVRClient;

namespace InstantPlayer
{
    /// <summary>
    /// The playback tile of InstantPlayer: the camera's title over the panel its recorded frames
    /// are drawn in, and the playback state MainForm sets (direction, speed, seek and shown time).
    /// The frames themselves (receiving, decoding, pacing, AVI, still image, fisheye) come with
    /// issue 13; those members have their signatures only.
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
        public bool SaveAvi;
        public string AviSaveDir;
        public CameraInterface cameraInterface;
        public IMV_Buffer imvOutputBuf = new IMV_Buffer();

        /// <summary>
        /// The time playback started from (a seek or a step).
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
        /// Raised with the time (a boxed DateTime) of each frame read.
        /// </summary>
        public event EventHandler Event_ReadDataTime;

        private Label lbName;
        private Panel panelDisplay;
        private NetCmd m_netCmd;
        private NetFS.NetFS m_netFS;
        private volatile bool m_bPlay;
        private string m_strTitle = "";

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

            this.Controls.Add(panelDisplay);
            this.Controls.Add(lbName);
        }

        private void panelDisplay_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.OnMouseDoubleClick(e);
        }

        public void SetCamera(Camera c)
        {
            this.camera = c;
            this.CameaName = (c != null) ? c.Name : null;
        }

        public void SetNetCmd(NetCmd netCmd, NetFS.NetFS netFS)
        {
            m_netCmd = netCmd;
            m_netFS = netFS;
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
        /// The title, followed by the play speed while playing.
        /// </summary>
        public void SetTitle(string strTitle)
        {
            if (this.InvokeRequired)
            {
                SafeSetTitle method = new SafeSetTitle(SetTitle);
                this.Invoke(method, new object[] { strTitle });
                return;
            }
            m_strTitle = strTitle;
            lbName.Text = " " + strTitle + (m_bPlay ? "  [" + strPlaySpeed + "]" : "");
        }

        public void StartPlay(bool enable)
        {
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

        public void WaitForStop()
        {
            m_bPlay = false;
        }

        #region Playback (issue 13)

        public void SetReceiveDataEvent()
        {
        }

        public void FS_ReadData(DateTime dt)
        {
            SeekDT = dt;
        }

        public void FS_ReadNextData()
        {
        }

        public void DoStillImage(bool print)
        {
        }

        public void ShowPanomorphCtrl(bool bShow)
        {
        }

        public void setIMVChangeMode()
        {
        }

        public void setIMVChangePosition()
        {
        }

        public void setMosuseDown(bool down)
        {
        }

        public void setMouseMoveIMV(Point p, int dpWidth, int dpHeight, uint viewIdx)
        {
        }

        public void setMouseWheel(int Delta, uint viewIndex)
        {
        }

        public void setMouseWheel(int Delta, Point screenP)
        {
        }

        #endregion
    }
}
