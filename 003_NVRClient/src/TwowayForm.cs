/*
 * Runs a small always-on-top dialog that opens a two-way audio session to a camera through the
 * main window's network command channel and streams microphone audio to it. Relay commands 1217,
 * 1218 and 1219 open the session, carry audio packets and close it, and bOpenTwoway gates all
 * three so each open or close is sent once. For servers with company ID 0, the Connect button also
 * starts an NAudio capture whose DataAvailable events are moved to the UI thread and sent by
 * SendTwowayAudio. With company ID 4000 no capture starts, and open and close results are reported
 * locally. SetCamera has to be given a camera before Connect does anything, and CloseAll is the
 * shared teardown for Disconnect, closing the form and switching cameras.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using NAudio;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics;

namespace NVRClient
{
    public class TwowayForm : Form
    {
        /// <summary>
        /// Delegate type used by SetStatus to re-enter itself on the UI thread through Invoke.
        /// </summary>
        private delegate void SetStatusSafe(int cmd, int status);
        const int DATA_SIZE = 2000;
        /// <summary>
        /// InitBuffer sizes byAudioBuffer from this value, so a change takes effect only at the
        /// next InitBuffer call.
        /// </summary>
        public int MAX_AUDIO_BUFFER = 32000;

        Camera camera;
        int nCount = 0;
        int nChannel = 0;
        EventWaitHandle exitThreadEvent = new ManualResetEvent(false);
        private Collection<MMDevice> devices;
        DateTime curTime = DateTime.Now;
        int COMPANY_ID = 0;

        IWaveIn waveIn;

        public byte[] byAudioBuffer;
        public int readOffset = 0;
        public int writeOffset = 0;

        Thread thread;
        byte[] sendBuffer;
        bool bOpenTwoway = false;
        int nSendCount;
        bool bNoMicDevice = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.TextBox tbStatus;
        
        public TwowayForm(int companyID)
        {
            COMPANY_ID = companyID;
            InitializeComponent();
            // Core Audio device enumeration needs Windows major version 6 or later; older systems
            // only get the TW_MSG8 notice, and the buttons stay disabled as InitializeComponent
            // left them.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // With company ID 4000 no capture device is listed; the buttons are enabled
                // directly and bNoMicDevice is set so that SetCamera opens the session at once.
                if (COMPANY_ID == 4000)
                {
                    btnConnect.Enabled = true; btnDisconnect.Enabled = true;
                    bNoMicDevice = true;
                }
                else
                    LoadWasapiDevices();
            }
            else
                tbStatus.Text = string.Format(Program.mainWnd.m_ResourceManager.GetString("TW_MSG8"));
            InitBuffer();

            this.Text = Program.mainWnd.m_ResourceManager.GetString("TW_TITLE");
        }

        private void LoadWasapiDevices()
        {
            try
            {
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                MMDeviceCollection endpoints = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                devices = new Collection<MMDevice>();
                // Every active capture endpoint is kept, but the status box ends up showing only
                // the last device's name; bNoMicDevice becomes true as soon as one device is
                // found.
                foreach (MMDevice dev in endpoints)
                {
                    devices.Add(dev);
                    tbStatus.Text = dev.FriendlyName;
                    bNoMicDevice = true;
                    DebugView.Out(" LoadWasapiDevices() FriendlyName {0}" + dev.FriendlyName);
                } 
                
                // With no device found, both buttons are disabled, so neither Connect nor
                // Disconnect can be pressed.
                if (devices.Count == 0)
                {
                    tbStatus.Text = string.Format(Program.mainWnd.m_ResourceManager.GetString("TW_MSG7"));
                    btnConnect.Enabled = false; btnDisconnect.Enabled = false;
                }
                else
                {
                    btnConnect.Enabled = true; btnDisconnect.Enabled = true;
                }
                DebugView.Out(" LoadWasapiDevices() {0}" + devices.Count);
            }
            catch (Exception error)
            {
                // Without the device list (no Core Audio, as under Mono) no microphone can be opened.
                tbStatus.Text = string.Format(Program.mainWnd.m_ResourceManager.GetString("TW_MSG7"));
                DebugView.Out(error.Message + Environment.NewLine + error.StackTrace);
            }
        }

        /// <summary>
        /// Switching to a different camera first tears down the old camera's capture and session
        /// through CloseAll. Passing the same camera again skips that step and only retries the
        /// open, which OpenTwowayAudio ignores while bOpenTwoway is set.
        /// </summary>
        public void SetCamera(Camera c)
        {
            if (camera != c)
            {
                if (camera != null)
                {
                    CloseAll();
                }
                camera = c;
            }
            // The session opens here automatically only when bNoMicDevice is true; otherwise it
            // waits for the Connect button.
            if (bNoMicDevice)
            {
                if (camera != null)
                {
                    OpenTwowayAudio(camera);
                }
            }
        }
        /// <summary>
        /// Dispatches on cmd: for 1217 a nonzero status re-enables Connect, 1218 shows the packet
        /// count passed as status, and for 1219 status 1 also tears down capture and session.
        /// </summary>
        public void SetStatus(int cmd, int status)
        {
            // Invoke runs the call on the UI thread and blocks the calling thread until it
            // finishes.
            if (this.InvokeRequired)
            {
                SetStatusSafe f = new SetStatusSafe(SetStatus);
                this.Invoke(f, new object[] { cmd, status });
                return;
            }
            System.Resources.ResourceManager rm = Program.mainWnd.m_ResourceManager;
            // With no camera nothing is shown, since every message is formatted with camera.Name.
            if (camera == null) return;
            if (cmd == 1217)
            {
                if (status == 0)
                {
                    tbStatus.Text = string.Format(rm.GetString("TW_MSG1"), camera.Name);
                }
                else
                {
                    tbStatus.Text = string.Format(rm.GetString("TW_MSG2"), camera.Name);
                    btnConnect.Enabled = true;
                }
            }
            else if (cmd == 1218)
            {
                tbStatus.Text = string.Format(rm.GetString("TW_MSG3"), status.ToString(), camera.Name);
            }
            else if (cmd == 1219)
            {
                if (status == 0)
                {
                    tbStatus.Text = string.Format(rm.GetString("TW_MSG4"), camera.Name);
                }
                else if (status == 1)
                {
                    tbStatus.Text = string.Format(rm.GetString("TW_MSG6"), camera.Name);

                    // CloseAll sends 1219 again only if bOpenTwoway is still set. The 100 ms sleep
                    // blocks the UI thread before the final message replaces TW_MSG6.
                    CloseAll();
                    Thread.Sleep(100);
                    tbStatus.Text = string.Format(rm.GetString("TW_MSG5"), camera.Name);
                }
                btnConnect.Enabled = true;
            }
            // When bNoMicDevice is false, the TW_MSG7 notice is appended after whatever message
            // the command produced.
            if (bNoMicDevice == false)
            {
                tbStatus.Text += "\r\n" + string.Format(rm.GetString("TW_MSG7"), camera.Name);
            }
        }

        /// <summary>
        /// bOpenTwoway is set before sending, so a second call does nothing until CloseTwowayAudio
        /// clears it. The command is "1217" plus the camera number as two digits; for example, No 3
        /// gives "121703".
        /// </summary>
        void OpenTwowayAudio(Camera c)
        {
            if (c == null || Program.mainWnd.netCmd == null) return;
            if (bOpenTwoway == true) return;
            bOpenTwoway = true;
            string szCmd = "1217" + c.No.ToString("00");
            Program.mainWnd.netCmd.Send_RelayCommand(c.server, szCmd);
            DebugView.Out(szCmd);
            nSendCount = 0;
            // For company ID 4000 the open result is reported locally as SetStatus(1217, 0).
            if (camera.server.CompanyID == 4000)
            {
                SetStatus(1217, 0);
            }
        }
        /// <summary>
        /// Blocks are dropped while no session is open, and empty blocks are only logged.
        /// </summary>
        void SendTwowayAudio(Camera c, byte[] buffer, int nSize)
        {
            if (bOpenTwoway == false) return;
            if (nSize == 0)
            {
                DebugView.Out("DataSize == 0======================>");
                return;
            }
            nCount++;
            // The packet in sendBuffer is the ASCII command (6 bytes for camera numbers 0–99), a
            // 4-byte length in the machine's byte order from BitConverter, then the PCM bytes. For
            // example, 1600 audio bytes give nPos = 6 + 4 + 1600 = 1610, the count passed to
            // SendBinaryCommand.
            string szCmd = "1218" + c.No.ToString("00");
            int size = nSize;
            int nPos = 0;

            byte[] cmdByte = Encoding.UTF8.GetBytes(szCmd);
            byte[] lenByte = BitConverter.GetBytes(size);
            Array.Copy(cmdByte, 0, sendBuffer, 0, szCmd.Length);
            nPos += szCmd.Length;
            
            Array.Copy(lenByte, 0, sendBuffer, nPos, 4);            
            nPos += 4;
            
            // sendBuffer holds 4000 bytes, so with a 6-byte command nSize can be at most 3990
            // before Array.Copy throws.
            Array.Copy(buffer, 0, sendBuffer, nPos, nSize);
            nPos += nSize;


            Program.mainWnd.netCmd.SendBinaryCommand(c.server, sendBuffer, nPos);

            // The post-increment tests the old value, so the status updates on the 1st, 11th and
            // 21st packets with counts 0, 10 and 20.
            if (nSendCount++ % 10 == 0)
            {
                SetStatus(1218, nSendCount - 1);
            }
            // nCount counts packets since the wall-clock second last changed; when the second
            // differs, the count is logged and restarted.
            if (curTime.Second != DateTime.Now.Second)
            {
                DebugView.Out(string.Format("SendAudio 1second count == {0}======================>{1}", nCount, nSize));
                nCount = 0;
                curTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Clears bOpenTwoway before sending, so repeated closes send "1219" plus the camera number
        /// only once.
        /// </summary>
        void CloseTwowayAudio(Camera c)
        {
            if (c == null || Program.mainWnd.netCmd == null) return;
            if (bOpenTwoway == false) return;
            bOpenTwoway = false;
            string szCmd = "1219" + c.No.ToString("00");
            Program.mainWnd.netCmd.Send_RelayCommand(c.server, szCmd);
            DebugView.Out(szCmd);

            if (camera.server.CompanyID == 4000)
            {
                SetStatus(1219, 0);
            }
        }
        /// <summary>
        /// Resets both offsets and allocates fresh buffers; byAudioBuffer gets MAX_AUDIO_BUFFER +
        /// 1000 bytes, which is 33000 with the default.
        /// </summary>
        public void InitBuffer()
        {
            readOffset = writeOffset = 0;
            byAudioBuffer = new byte[MAX_AUDIO_BUFFER + 1000];
            sendBuffer = new byte[4000];
        }
                 


        private void TwowayForm_Load(object sender, EventArgs e)
        {
        }

        private void TwowayForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseAll();
        }

        /// <summary>
        /// Connect always tries to open the relay session, but only a company ID 0 server also
        /// starts the microphone; with other IDs, or with no camera, it stops after the open
        /// attempt.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            if (bOpenTwoway == false)
            {
                OpenTwowayAudio(camera);
            }
            if( camera == null || camera.server.CompanyID != 0 )
                return;
            try
            {
                // The capture object is created once and reused until waveIn_RecordingStopped
                // disposes it and clears waveIn.
                if (waveIn == null)
                {
                    waveIn = new WaveInEvent();
                    // 8000 Hz, one channel; NAudio's two-argument WaveFormat is 16-bit PCM.
                    waveIn.WaveFormat = new WaveFormat(8000, 1);
                    waveIn.DataAvailable += waveIn_DataAvailable;
                    waveIn.RecordingStopped += waveIn_RecordingStopped;  
                }

                waveIn.StartRecording();
                // Connect stays disabled while recording, until RecordingStopped or a SetStatus
                // reply enables it again.
                btnConnect.Enabled = false;
            }
            catch (Exception error)
            {
                DebugView.Out(error.Message + Environment.NewLine + error.StackTrace);
            }
        }


        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            CloseAll();
        }

        /// <summary>
        /// Capture is stopped only for company ID 0 cameras, the only ones that start it; the
        /// session close follows in every case and is guarded inside CloseTwowayAudio.
        /// </summary>
        void CloseAll()
        {
            if (camera != null && camera.server.CompanyID == 0)
            {
                if (waveIn != null)
                {
                    // This only requests the stop; waveIn is disposed later in
                    // waveIn_RecordingStopped.
                    StopRecording();
                }
            }
            CloseTwowayAudio(camera);
        }


        #region naudio 마이크
        void waveIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            // WaveInEvent raises DataAvailable off the UI thread; BeginInvoke posts the block to
            // the UI thread without waiting, so the send and the bOpenTwoway check run there.
            if (InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<WaveInEventArgs>(waveIn_DataAvailable), new object[] { sender, e });
                return;
            }
            SendTwowayAudio(camera, e.Buffer, e.BytesRecorded);

        }

        void waveIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<StoppedEventArgs>(waveIn_RecordingStopped),
                      new object[] { sender, e });
                return;
            }
            // A stop notification that arrives after waveIn was already cleared is ignored.
            if (waveIn == null)
            {
                return;
            }

            // Disposing and clearing waveIn makes the next Connect build a new capture object.
            waveIn.Dispose();
            waveIn = null;
            btnConnect.Enabled = true;

            // A stop caused by a recording error is shown in a message box; a normal stop shows
            // nothing.
            if (e.Exception != null)
            {
                TopMostMessageBox.Show(string.Format("A problem was encountered during recording {0}",
                                                               e.Exception.Message));
            }
        }


        void StopRecording()
        {
            if (waveIn != null)
            {                
                System.Console.WriteLine("StopRecording");                
                waveIn.StopRecording();
            }
        }
        unsafe void PlayAudio(byte[] buffer, int size)
        {
            // fixed pins the array so the pointer stays valid during AUDIO.Play; &buffer[0] throws
            // on an empty array, so buffer must hold at least one byte.
            fixed (byte* pAudio = &buffer[0])
            {
                AUDIO.Play(pAudio, size);
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both buttons start disabled; the constructor or LoadWasapiDevices enables them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TwowayForm));
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.lbName = new System.Windows.Forms.Label();
            this.tbStatus = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnConnect
            // 
            this.btnConnect.Enabled = false;
            this.btnConnect.Image = ((System.Drawing.Image)(resources.GetObject("btnConnect.Image")));
            this.btnConnect.Location = new System.Drawing.Point(13, 116);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 42);
            this.btnConnect.TabIndex = 1;
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.Enabled = false;
            this.btnDisconnect.Image = ((System.Drawing.Image)(resources.GetObject("btnDisconnect.Image")));
            this.btnDisconnect.Location = new System.Drawing.Point(195, 116);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(88, 42);
            this.btnDisconnect.TabIndex = 1;
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // lbName
            // 
            this.lbName.AutoSize = true;
            this.lbName.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbName.Location = new System.Drawing.Point(10, 17);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(48, 12);
            this.lbName.TabIndex = 2;
            this.lbName.Text = "Status :";
            // 
            // tbStatus
            // 
            this.tbStatus.Location = new System.Drawing.Point(78, 12);
            this.tbStatus.Multiline = true;
            this.tbStatus.Name = "tbStatus";
            this.tbStatus.ReadOnly = true;
            this.tbStatus.Size = new System.Drawing.Size(205, 87);
            this.tbStatus.TabIndex = 3;
            // 
            // TwowayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(295, 170);
            this.Controls.Add(this.tbStatus);
            this.Controls.Add(this.lbName);
            this.Controls.Add(this.btnDisconnect);
            this.Controls.Add(this.btnConnect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TwowayForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Two-way Audio";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.TwowayForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TwowayForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
