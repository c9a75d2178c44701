/*
 * Shows one camera's live video in a topmost window. A caller assigns the camera with SetInfo,
 * then pushes encoded frames through SetVideoData, which forwards them to the embedded LiveOne
 * control. The timer calls the control's 100 ms tick handler on every fire and its one-second
 * handler whenever the clock second changes. Closing sets a flag that drops later frames, stops
 * the timer and frees the control.
 */
using System;
using System.Windows.Forms;

namespace NVRClient
{
    public partial class LiveOneForm : Form
    {
        /// <summary>
        /// Written to both DecoderIndex and Tag when a camera is set and again before every frame.
        /// </summary>
        int CODEC_INIT = 128;

        bool bBringToFront;
        int m_nLastSecond;
        /// <summary>
        /// Set when closing begins; SetVideoData checks it so no frame reaches the control after
        /// Free.
        /// </summary>
        bool m_bClose;

        public string ServerName { get; set; }
        public string CamName { get; set; }
        public int CamNo { get; set; }
        public bool Ready { get; set; }
  

        public LiveOneForm()
        {
            
            InitializeComponent();
            liveOne1.ShowTitle(false);
            timer1.Start();
            liveOne1.DisableAllRatio = true;
            liveOne1.DisableCBTranscoding = true;
            liveOne1.DisableFullScreen = true;
            liveOne1.DisableAutoDataSize = true;

            this.liveOne1.SetFocusCamera(true);
            this.liveOne1.resetDZoom();
            m_nLastSecond = DateTime.Now.Second;
            m_bClose = false;

            Console.WriteLine("LiveOneForm() create.........");
        }

        public Camera GetCamera()
        {
            return this.liveOne1.camera;
        }

        private delegate void SafeSetInfo(Camera c);

        /// <summary>
        /// When called off the UI thread, re-enters itself through Invoke, so the control and title
        /// are only changed on the owning thread.
        /// </summary>
        public void SetInfo(Camera c)
        {
            if (this.InvokeRequired == true)
            {
                SafeSetInfo d = new SafeSetInfo(SetInfo);
                this.Invoke(d, new object[] { c });
            }
            else
            {

            this.liveOne1.camera = c;
            this.liveOne1.DecoderIndex = CODEC_INIT;
            this.liveOne1.Tag = CODEC_INIT;   
            this.liveOne1.m_bDual = true;
            this.Text = string.Format("#{0} ({1})", c.Name, c.server.Name);
            this.liveOne1.SetTitle(this.Text);
            this.bBringToFront = true;
            this.liveOne1.resetDZoom();
            }
        }


        public void SetVideoData(int camNo, byte[] data, int w, int h, int codec, int frameType, int size)
        {
            if(m_bClose)
                return;
            this.liveOne1.DecoderIndex = CODEC_INIT;
            this.liveOne1.Tag = CODEC_INIT; ;
            this.liveOne1.OnVideoDataSafe( camNo, data, w, h, (byte)codec, frameType, size);
            
        }


      
        private void LiveOneForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_bClose = true;
            timer1.Stop();
            this.liveOne1.Free();

            DebugView.Out("LiveOneForm_FormClosing...");

        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Only the second field is compared, so this runs once per change; e.g. going from 4
            // to 5 runs the one-second tick and, since 5 % 5 == 0, also brings the form forward.
            if (m_nLastSecond != DateTime.Now.Second)
            {
                this.liveOne1.timer1sec_Tick();
                m_nLastSecond = DateTime.Now.Second;
                if (m_nLastSecond % 5 == 0)
                {
                    this.bBringToFront = true;
                    this.BringToFront();
                    DebugView.Out("LiveOneForm...this.TopMost = true;");
                }

              
            }

            if (this.liveOne1 != null)
                this.liveOne1.timer100ms_Tick();

            
        }

        protected override void OnActivated(EventArgs e)
        {
            this.bBringToFront = true;
            DebugView.Out("LiveOneForm...OnActivated");
            base.OnActivated(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            // Cleared on losing focus; set again by activation, SetInfo or the five-second tick.
            this.bBringToFront = false;
            DebugView.Out("LiveOneForm...OnDeactivate");
            base.OnDeactivate(e);
        }
  
     
       
  
    }
}
