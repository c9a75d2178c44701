/*
 * Shows live video from up to four cameras in a topmost popup at the bottom-right of the primary
 * screen, each for a limited time. SetInfo claims a free slot for a camera and starts its
 * countdown. SetVideoData feeds frames to the matching slot. The one-second timer counts each slot
 * down, clears it when it runs out, and hides the form once no slot holds a camera. m_nTimeCnt,
 * the LiveOne list and their decoder indexes are kept in step by slot number, and the layout
 * switches between a single full view and a 2x2 grid whenever the camera count changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace NVRClient
{
    public partial class LiveEventForm : Form
    {
        private int MAX_LIVE_CH = 4;
        /// <summary>
        /// Seconds a slot stays live after SetInfo or SetEableTimeByCamera; SetMaxEnableTime
        /// replaces it, and only later countdowns use the new value.
        /// </summary>
        private int MAX_SEC = 5;
        /// <summary>
        /// Base decoder index: slot i gets CODEC_INIT + i, so DecoderIndex - CODEC_INIT gives back
        /// the slot number used to index m_nTimeCnt.
        /// </summary>
        private int CODEC_INIT = 130;
        private bool bBringToFront;
        private Timer timer1;
        private Timer timer1Sec;
        private List<LiveOne> liveList = new List<LiveOne>();

        int m_nLastSecond;
        bool m_bClose;
        bool m_bOneViewMode = false;
        /// <summary>
        /// Per-slot countdown in seconds; -1 marks a free slot, and GetCameraIndex relies on that.
        /// </summary>
        int[] m_nTimeCnt;
        public bool m_nInit = false;

        /// <summary>
        /// Lets SetInfo re-enter itself on the UI thread through Invoke.
        /// </summary>
        delegate void SafeSetInfo(Camera c);

        public LiveEventForm()
        {
            InitializeComponent();
            this.Text = String.Format("Event Popup View");
            CreateLiveWnd();
            SetLiveViewPosition(m_bOneViewMode);

            timer1 = new Timer();
            timer1.Tick += new EventHandler(timer1_Tick);
            timer1.Interval = 100;
            timer1.Start();

            timer1Sec = new Timer();
            timer1Sec.Tick += new EventHandler(timer1Sec_Tick);
            timer1Sec.Interval = 1000;
            timer1Sec.Start();

            m_nTimeCnt = new int[MAX_LIVE_CH];
            for (int i = 0; i < MAX_LIVE_CH; i++)
            {
                m_nTimeCnt[i] = -1;
            }
            m_bClose = false;

            //popup 
            int nMaxWidth, nMaxHeight;
            System.Drawing.Rectangle maxRect = Screen.PrimaryScreen.Bounds;
            nMaxWidth = maxRect.Width;
            nMaxHeight = Screen.PrimaryScreen.Bounds.Height;
            // Puts the form's bottom-right corner on the bottom-right corner of the full screen
            // bounds; the taskbar area is included.
            Location = new Point(nMaxWidth - this.Width, nMaxHeight - this.Height);

        }

        /// <summary>
        /// With bViewMode true, each slot that has a camera fills the whole form and empty slots
        /// are hidden; otherwise all four are shown as 320x240 tiles.
        /// </summary>
        private void SetLiveViewPosition(bool bViewMode)
        {
            int i;

            if (bViewMode == true)
            {
                foreach (NVRClient.LiveOne l in liveList)
                {
                    if (l.camera != null)
                    {
                        l.Location = new Point(0, 0);
                        l.Size = new System.Drawing.Size(this.Width, this.Height);
                    }
                    else
                    {
                        l.Hide();
                    }
                }
            }

            else
            {
                for (i = 0; i < MAX_LIVE_CH; i++)
                {
                    liveList[i].Show();
                    liveList[i].Size = new Size(320, 240);
                    // Two columns by row: slot 0 at (0,0), 1 at (320,0), 2 at (0,240), 3 at
                    // (320,240), which fits the 644x482 client area.
                    liveList[i].Location = new Point(320 * (i % 2), 240 * (i / 2));
                }
            }
        }

        /// <summary>
        /// Builds the fixed set of MAX_LIVE_CH views; later code indexes liveList by slot, so every
        /// one must be added.
        /// </summary>
        private void CreateLiveWnd()
        {
            try
            {
                for (int i = 0; i < MAX_LIVE_CH; i++)
                {
                    LiveOne l = new LiveOne();
                    l.Visible = true;
                    l.SetTitle("#" + (i + 1));
                    l.camera = null;
                    l.DecoderIndex = -1; // invalid decoder index
                    l.nEvent = 0;
                    l.ResetDecode = false; // by default the first decoder should be null
                    l.SkipDraw = false;    // draw every frame by default
                    l.UseD3D = 0; //use GDI, D3D can display less frame
                    l.UseHWCodec = 1;
                    //mini popup no fullscreen
                    l.DisableAllRatio = true;
                    l.DisableCBTranscoding = true;
                    l.DisableFullScreen = true;
                    l.DisableAutoDataSize = true;

                    l.resetDZoom();
                    liveList.Add(l);
                    Controls.Add(l);
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        public bool IsCamera(Camera c)
        {
            bool bfind = false;
            foreach (NVRClient.LiveOne l in liveList)
            {
                // A match needs the same camera number and the same server name; slots without a
                // camera or server are skipped.
                if (l.camera != null && l.camera.server != null && l.camera.No == c.No &&
                    l.camera.server.Name == c.server.Name)
                {
                    bfind = true;
                    break;
                }
            }
            return bfind;
        }
        public bool IsHDDError(Camera c)
        {
            bool bfind = false;
            foreach (NVRClient.LiveOne l in liveList)
            {
                // Matches only camera number 0 on the same server object, and only when both
                // cameras have bit 0x10 set in EventType.
                if (l != null && l.camera != null && l.camera.server != null && l.camera.No == 0 && c.No == 0 &&
                    l.camera.server == c.server && (l.camera.EventType & 0x10 /* EVENT_HDD */) == 0x10 &&
                    (c.EventType & 0x10 /* EVENT_HDD */) == 0x10)
                {
                    bfind = true;
                    break;
                }
            }
            return bfind;
        }
        /// <summary>
        /// Returns the first slot whose countdown is negative, or -1 when all four are busy.
        /// </summary>
        public int GetCameraIndex()
        {
            int nRet = -1;

            for (int i = 0; i < MAX_LIVE_CH; i++)
            {
                if (m_nTimeCnt[i] < 0)
                {
                    nRet = i;
                    break;
                }
            }
            return nRet;
        }
        public int GetCameraNum()
        {
            int nRet = 0;

            for (int i = 0; i < MAX_LIVE_CH; i++)
            {
                // Counts only slots with a camera and a decoder index set by SetInfo; cleared
                // slots have -1 and are not counted.
                if ((liveList[i].camera != null) && (liveList[i].DecoderIndex >= CODEC_INIT))
                {
                    nRet++;
                }
            }

            return nRet;
        }
        
        void timer1Sec_Tick(object sender, EventArgs e)
        {
            foreach (NVRClient.LiveOne l in liveList)
            {
                if (l != null && l.camera != null && l.DecoderIndex > -1)
                {
                    l.timer1sec_Tick();
                    // The slot counter drops by one each second; starting from MAX_SEC = 5 it
                    // passes 4, 3, 2, 1, 0 and reaches -1 on the sixth tick, which ends the slot.
                    m_nTimeCnt[l.DecoderIndex - CODEC_INIT]--;

                    if (m_nTimeCnt[l.DecoderIndex - CODEC_INIT] < 0)
                    {
                        // Blanks the view and resets its decoder and drawing before delInfo clears
                        // the slot, while l.camera is still set.
                        l.SetTitle("");
                        l.camera.Connected = false;
                        l.ResetDecoder(true);
                        l.ResetDraw(true);
                        l.Invalidate();
                        l.SetDefultDisplay();
                        m_nTimeCnt[l.DecoderIndex - CODEC_INIT] = -1;
                        delInfo(l.camera);
                        // Once the last camera is gone, the popup hides instead of showing empty
                        // tiles.
                        if (GetCameraNum() == 0)
                        {
                            DebugView.Out("==========Hide===========");
                            this.Hide();
                        }
                    }
                }
            }
        }

        void timer1_Tick(object sender, EventArgs e)
        {
            foreach (NVRClient.LiveOne l in liveList)
            {
                if (l != null && l.camera != null)
                {
                    l.timer100ms_Tick();
                    // Refreshes the recording-type display from the camera every 100 ms.
                    l.SetRecType(l.camera.RecordType); 
                }
            }
        }
        public void SetInfo(Camera c)
        {
            SafeSetInfo d;

            ////thread for camera info
            if (this.InvokeRequired)
            {
                d = new SafeSetInfo(SetInfo);
                this.Invoke(d, new object[] { c });
            }
            else
            {
                int nIndex;

                nIndex = GetCameraIndex();
                // When all four slots are busy, the camera is dropped.
                if (nIndex < 0) return;
                liveList[nIndex].camera = c;
                liveList[nIndex].DecoderIndex = CODEC_INIT + nIndex;
                liveList[nIndex].Tag = CODEC_INIT + nIndex;
                // Uses the form's caption as the slot title.
                liveList[nIndex].SetTitle(this.Text);
                m_nTimeCnt[nIndex] = MAX_SEC;
                liveList[nIndex].resetDZoom();

                // Exactly one live camera means full-form view; any other count means the grid.
                if(GetCameraNum() == 1)
                {
                    m_bOneViewMode = true;
                }
                else
                {
                    m_bOneViewMode = false;
                }  
                SetLiveViewPosition(m_bOneViewMode);
            }
        }
        /// <summary>
        /// Frees the first slot matching the camera by number and server name, then recomputes the
        /// layout; if nothing matches, only the layout is recomputed.
        /// </summary>
        public void delInfo(Camera c)
        {
            for (int i = 0; i < MAX_LIVE_CH; i++)
            {
                if (liveList[i].camera != null && liveList[i].camera.server != null &&
                    liveList[i].camera.No == c.No && liveList[i].camera.server.Name == c.server.Name)
                {
                    liveList[i].camera = null;
                    liveList[i].DecoderIndex = -1;
                    liveList[i].Tag = -1;
                    liveList[i].SetTitle("");
                    liveList[i].nEvent = 0;
                    m_nTimeCnt[i] = -1;
                    break;
                }
            }

            if (GetCameraNum() == 1)
            {
                m_bOneViewMode = true;
            }
            else
            {
                m_bOneViewMode = false;
            }
            SetLiveViewPosition(m_bOneViewMode);
        }

        public void SetVideoData(string strServerName, int camNo, byte[] data, int w, int h, int codec, int frameType, int size)
        {
            for (int i = 0; i < MAX_LIVE_CH; i++)
            {
                if (liveList[i].camera != null && liveList[i].camera.server != null &&
                    liveList[i].camera.server.Name == strServerName && liveList[i].camera.No - 1 == camNo)
                {
                    liveList[i].OnVideoDataSafe(camNo, data, w, h, (byte)codec, frameType, size);
                    break;
                }
            }
        }

        public void SetMaxEnableTime(int nTime)
        {
            MAX_SEC = nTime;
        }

        /// <summary>
        /// True only while the matched slot still has time left; a counter at 0 gives false even
        /// though the slot is still shown.
        /// </summary>
        public bool GetEableTimeByCamera(Camera c)
        {
            bool bRet = false;

            for (int i = 0; i < MAX_LIVE_CH; i++)
            {
                if (liveList[i].camera != null && liveList[i].camera.server != null &&
                    liveList[i].camera.No == c.No && liveList[i].camera.server.Name == c.server.Name)
                {
                    if (m_nTimeCnt[i] > 0)
                    {
                        bRet = true;
                    }
                    break;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Restarts the matching slot's countdown at MAX_SEC, so repeated events keep that camera
        /// on screen.
        /// </summary>
        public void SetEableTimeByCamera(Camera c)
        {
            for (int i = 0; i < MAX_LIVE_CH; i++)
            {
                if (liveList[i].camera != null && liveList[i].camera.server != null &&
                    liveList[i].camera.No == c.No && liveList[i].camera.server.Name == c.server.Name)
                {
                    m_nTimeCnt[i] = MAX_SEC;
                    break;
                }
            }
        }

        public void SetImageStateNoHDD(Camera c)
        {
            for (int i = 0; i < MAX_LIVE_CH; i++)
            {
                if (liveList[i].camera != null && liveList[i].camera.server != null &&
                    liveList[i].camera.No == c.No && liveList[i].camera.server.Name == c.server.Name)
                {
                    liveList[i].SetImageStateNoHDD();
                    break;
                }
            }
        }
        
        public void SetTitle(Camera c, string str)
        {
            for (int i = 0; i < MAX_LIVE_CH; i++)
            {
                if (liveList[i].camera != null && liveList[i].camera.server != null &&
                   liveList[i].camera.No == c.No && liveList[i].camera.server.Name == c.server.Name)
                {
                    liveList[i].SetTitle(str);
                    break;
                }
            }
        }
        /// <summary>
        /// Stops the 100 ms timer, frees each view and empties the list.
        /// </summary>
        public void Free()
        {
            timer1.Stop();
            foreach (NVRClient.LiveOne l in liveList)
            {
                l.Free();
            }
            liveList.Clear();
        }

        /// <summary>
        /// Closing is cancelled, so the form is only hidden and can be reused; m_bClose records
        /// that the user closed it.
        /// </summary>
        private void LiveEventForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_bClose = true;
            this.Hide();

            e.Cancel = true;
        }

        public bool GetClosed()
        {
            return m_bClose;
        }

        public void SetClosed(bool bClosed)
        {
            m_bClose = bClosed;
        }
    }
}
