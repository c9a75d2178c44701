/*
 * Shows live video from a chosen set of cameras in an always-on-top window, through a DisplayLive
 * control that fills the form. Each SetInfo method clears the previous selection and numbers the
 * new cameras into display slots through DisplayPos2nd. It then hands the network command object
 * and the camera list to the control and marks it ready. The main window pushes received command,
 * video and audio data through the SetRecv methods, which drop it once the control is hidden or
 * the form is closing. Closing unselects channels on every connected server, resets slots and
 * disposes the control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NVRClient.Server;

namespace NVRClient
{
    public class LiveMultiForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;
        List<NVRClient.Camera> SelectedCameras = new List<NVRClient.Camera>();
        private NVRClient.DisplayLive displayLive1;
        /// <summary>
        /// bRestorePos is set when full screen is left and consumed by timer1_Tick, which returns
        /// the window to Normal state.
        /// </summary>
        bool bFullScreen = false;
        System.Drawing.Point restorePosition;
        int restoreWidth;
        int restoreHeight;
        bool bRestorePos = false;
        NVRClient.Camera focusedCamera = null;		

		/// <summary>
		/// Set when closing starts so the SetRecv methods stop forwarding data; volatile so a read
		/// on another thread sees the write.
		/// </summary>
		private volatile bool m_bExit;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LiveMultiForm));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // LiveMultiForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(784, 562);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LiveMultiForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "LiveMultiForm";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.LiveMultiForm_Load);
            this.SizeChanged += new EventHandler(LiveMultiForm_SizeChanged);
            this.Activated += new EventHandler(LiveMultiForm_Activated);
            this.FormClosing += new FormClosingEventHandler(LiveMultiForm_FormClosing);
            this.Resize += new System.EventHandler(this.LiveMultiForm_Resize);
            this.ResumeLayout(false);

        }

        public LiveMultiForm()
        {
            InitializeComponent();
            
            // The control is built here rather than in InitializeComponent; it is not Ready until
            // one of the SetInfo methods runs.
            if (displayLive1 == null)
            {
                displayLive1 = new DisplayLive(true);
                displayLive1.Dock = DockStyle.Fill;
                displayLive1.Event_FocusCamera += new System.EventHandler(this.displayLive1_Event_FocusCamera);
                displayLive1.Event_FullScreen += new System.EventHandler(this.displayLive1_Event_FullScreen);
            }
            
            this.Controls.Add(displayLive1);

            m_bExit = false;
        }

        /// <summary>
        /// The sender is a boxed bool: true enters full screen, false leaves it. Entering records
        /// location and size and maximizes the form. Leaving only sets bRestorePos, so the Normal
        /// state is applied on the next timer tick. The form stays hidden while its layout changes.
        /// </summary>
        void displayLive1_Event_FullScreen(object sender, EventArgs e)
        {
            bFullScreen = (bool)sender;
            this.Hide();
            this.SuspendLayout();
            if (bFullScreen)
            {
                restorePosition = this.Location;
                restoreWidth = this.Width;
                restoreHeight = this.Height;

                this.WindowState = FormWindowState.Maximized;
            }
            else
            {
                bRestorePos = true;
            }

            this.ResumeLayout(true);
            this.PerformLayout();
            this.Show();
        }

        private void LiveMultiForm_Load(object sender, EventArgs e)
        {
            timer1.Start();
        }

        /// <summary>
        /// The sender is the focused Camera. For an IMV camera, the main window's IMV control form
        /// gets the control's focused camera and the panomorph controls are shown. Otherwise the
        /// IMV form, if it exists, loses its camera and ShowPanomorphCtrl(false) is called.
        /// </summary>
        void displayLive1_Event_FocusCamera(object sender, EventArgs e)
        {
            focusedCamera = (Camera)sender;
       
            if (((Camera)sender).bUseIMV == true)
            {
                NVRClient.Program.mainWnd.ClearFocusCameraDisplayLive();
                NVRClient.Program.mainWnd.m_imvCtrlForm.setLiveOne(displayLive1.FocusedCamera);

                NVRClient.Program.mainWnd.ShowPanomorphCtrl(true);
            }
            else
            {
                if (NVRClient.Program.mainWnd.m_imvCtrlForm != null)
                {
                    NVRClient.Program.mainWnd.m_imvCtrlForm.setCamera(null);
                }
                NVRClient.Program.mainWnd.ShowPanomorphCtrl(false);
            }
        }

        public void ClearFocusCameraAll()
        {
            if (displayLive1 != null)
            {
                displayLive1.ClearFocusCameraAll();
            }
        }

        public void SetInfo(Live.View view, NetCmd netCmd)
        {
            // Cameras of the previous selection get DisplayPos2nd -1 so they no longer claim a
            // slot in this window.
            if (SelectedCameras != null && SelectedCameras.Count > 0)
            {
                foreach (Camera cam in SelectedCameras)
                {
                    cam.DisplayPos2nd = -1;
                }
                SelectedCameras.Clear();
            }

            // Entries are comma separated; "server:name:No" looks the camera up by channel number,
            // "server:name" by name. For "A:Door:3,B:Hall," the first entry finds channel 3 on A,
            // the second finds Hall on B, and the empty entry after the trailing comma is skipped.
            string[] cams = view.Cameras.Split(',');
            int index = 0;

            foreach (string cam in cams)
            {
                int channel = -1;
                Camera camera = null;

                string[] info = cam.Split(':');
                if (info.Length > 2)
                {
                    if (info[0] == null || info[2] == null)
                        continue;
                    
                    // A channel that does not parse leaves camera null, so the entry is skipped.
                    if (int.TryParse(info[2], out channel))
                        camera = NVRClient.Program.mainWnd.GetCameraByServerByNo(info[0], channel);
                    
                }
                else if (info.Length == 2)
                {
                    if (info[0] == null || info[1] == null) 
                        continue;

                    camera = NVRClient.Program.mainWnd.GetCameraByServer(info[0], info[1]);
                }

                if (camera == null) 
                    continue;

                // Resets SecondMask on the matched camera's server to 0.
                camera.server.SecondMask = 0;
                
                // Slots are numbered only for found cameras, so skipped entries leave no gaps: 0,
                // 1, 2 in list order.
                camera.DisplayPos2nd = index++;
                SelectedCameras.Add(camera);                
            }

            displayLive1.SetNetCmd(netCmd);
            displayLive1.SetCameras(SelectedCameras);
            displayLive1.ShowLive(true);

            displayLive1.Ready = true;
        }

        public void SetInfoByCameras(Server.Server s, List<Camera> list, NetCmd netCmd)
        {
            // Does nothing unless the server has cameras and the list is non-empty. The server is
            // not used further, and list order becomes slot order. Unlike SetInfo, this leaves
            // SecondMask untouched.
            if (s == null 
                || s.cameras == null || s.cameras.Count == 0 
                || list == null || list.Count == 0)
                return;

            if (SelectedCameras != null && SelectedCameras.Count > 0)
            {
                foreach (Camera cam in SelectedCameras)
                {
                    cam.DisplayPos2nd = -1;
                }
                SelectedCameras.Clear();
            }

            int index = 0;

            foreach (NVRClient.Camera cam in list)
            {
                SelectedCameras.Add(cam);
                cam.DisplayPos2nd = index++;
            }

            displayLive1.SetNetCmd(netCmd);
            displayLive1.SetCameras(SelectedCameras);
            displayLive1.ShowLive(true);

            displayLive1.Ready = true;
        }

        public void SetInfoByCamera(Server.Server s, Camera cam, NetCmd netCmd)
        {
            if (s == null 
                || s.cameras == null || s.cameras.Count == 0 
                || cam == null) 
                return;

            if (SelectedCameras != null && SelectedCameras.Count > 0)
            {
                foreach (Camera tmp in SelectedCameras)
                {
                    tmp.DisplayPos2nd = -1;
                }
                SelectedCameras.Clear();
            }

            // A single camera always takes slot 0.
            cam.DisplayPos2nd = 0;
            SelectedCameras.Add(cam);

            displayLive1.SetNetCmd(netCmd);
            displayLive1.SetCameras(SelectedCameras);
            displayLive1.ShowLive(true);

            displayLive1.Ready = true;
        }

        private void LiveMultiForm_FormClosing(object sender, FormClosingEventArgs e)
        {
			// Set first so data arriving during teardown is no longer forwarded.
			m_bExit = true;

            if (focusedCamera != null && focusedCamera.bUseIMV == true)
            {
                NVRClient.Program.mainWnd.m_imvCtrlForm.setCamera(null);
                NVRClient.Program.mainWnd.ShowPanomorphCtrl(false);
            }
            
            timer1.Stop();

            if (displayLive1 != null)
            {
                displayLive1.Ready = false;			
            }
			
            try
            {
                // For each connected server, SecondMask is zeroed and SendSelectChannel sent, and
                // every camera of that server loses its slot.
                if (displayLive1.servList != null && displayLive1.servList.Count > 0)
                {
                    foreach (NVRClient.Server.Server server in displayLive1.servList)
                    {
                        if (server.bConnected)
                        {
                            // Send Channel Unselect.
                            server.SecondMask = 0;
                            NVRClient.Program.mainWnd.netCmd.SendSelectChannel(server);

                            foreach (Camera cam in server.cameras)
                            {
                                if (cam != null)
                                {
                                    cam.DisplayPos2nd = -1;
                                }
                            }
                        }
                    }
                }
                    
                // Blocks the UI thread for half a second, then processes pending messages, before
                // the control is detached from the command object and closed.
                System.Threading.Thread.Sleep(500);
                Application.DoEvents();
                
                if (displayLive1 != null)
                {
                    displayLive1.SetNetCmd(null);
                    displayLive1.ShowLive(false);

                    displayLive1.Close();
                    displayLive1.Dispose();
                }

            }
            catch (Exception err)
            {
                // Any failure during teardown is only logged; closing continues.
                DebugView.Out(err.Message + Environment.NewLine + err.StackTrace);
            }
        }

        private void LiveMultiForm_Resize(object sender, EventArgs e)
        {
            // Minimizing tells the control its parent is minimized; any other window state clears
            // that flag.
            if (this.WindowState == FormWindowState.Minimized)
            {
                if (displayLive1 != null)
                {
                    displayLive1.ParentFormMinimized = true;
                }	
            }
            else
            {
                if (displayLive1 != null)
                {
                    displayLive1.ParentFormMinimized = false;
                }
            }

        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Runs on every tick of timer1, which Load starts; it applies the Normal state
            // requested when full screen ends.
            if (bRestorePos)
            {
                bRestorePos = false;
                this.WindowState = FormWindowState.Normal;
            }
        }



        void LiveMultiForm_SizeChanged(object sender, EventArgs e)
        {
        }

        void LiveMultiForm_Activated(object sender, EventArgs e)
        {
            DebugView.Out("LiveMultiForm_Activated.......................");
        }

        public void SetRecvData(object sender, System.EventArgs e)
        {
            // Forwards only while the control is visible and the form is not closing; otherwise
            // the data is dropped here.
            if (displayLive1.Visible && !m_bExit)
            {
                displayLive1.netCmd_Event_ReceivedData(sender, e);
            }
        }

        public void SetRecvVideoData(object sender, System.EventArgs e)
        {
            if (displayLive1.Visible && !m_bExit)
            {
                displayLive1.netCmd_Event_RecvVideoData(sender, e);
            }
        }

        public void SeRecvAudioData(object sender, System.EventArgs e)
        {
            if (displayLive1.Visible && !m_bExit)
            {
                displayLive1.netCmd_Event_RecvAudioData(sender, e);
            }
        }

        /// <summary>
        /// The cameras shown, as SetInfo reads them: "server:name:No," each.
        /// </summary>
        public string GetViewCameras()
        {
            // Each camera is written with a trailing comma in slot order, for example "A:Door:3,",
            // which SetInfo's three-part branch reads back; with no cameras the result is empty.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (Camera cam in SelectedCameras)
            {
                sb.AppendFormat("{0}:{1}:{2},", cam.server.Name, cam.Name, cam.No);
            }
            return sb.ToString();
        }

        public void setMinimized(bool bMinimized)
        {
            // Same gating as the SetRecv methods: ignored once the control is hidden or the form
            // is closing.
            if (displayLive1.Visible && !m_bExit)
            {
                displayLive1.ParentFormMinimized = bMinimized;
            }
        }

    }
}
