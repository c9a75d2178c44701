/*
 * Handles start-up and once-a-second housekeeping for the main client window. NVRClientMain_Load
 * reads the server list, shows the live view through ShowSite, applies language strings and skin
 * images, subscribes to session, power and display events, and starts a one-second timer.
 * timer_Tick then does most of the ongoing work on the UI thread. It acts on one-shot flags (some
 * raised by ShowSite, some by itself) and clears each as it handles it, reconnects lost servers,
 * keeps the emergency button in step with camera states, watches memory and sends watchdog
 * keep-alives. Session lock and suspend raise displayLive.NoDrawCount, and unlock, resume or a
 * display change set it back to 5.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using NVRClient;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.IO;
using System.Xml.XPath;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Xml.Linq;
using System.Management;
using System.Diagnostics;
using System.Runtime.InteropServices.ComTypes;
using System.ComponentModel;
using NVRClient.Server;
using System.Security.Cryptography;

namespace NVRClient
{
    public partial class NVRClientMain : Form
    {
        /// <summary>
        /// Swaps the live view into or out of the right-hand split panel and starts or stops live
        /// streaming on each server. displayLive.ShowLive(bShow) runs last in both branches, after
        /// the panel and network command object have been set up or torn down.
        /// </summary>
        private void ShowSite(bool bShow)
        {
            if (bShow)
            {
                // One-shot flag read by timer_Tick on its next tick, which restores the saved
                // layout and then clears the flag.
                bLoadLastScreen = true;
                DebugView.Out(DebugView.LOG_TYPE.OPENCLOSEAPP, "IDS_APPOPEN", "Live");

                // The 25, 32, 36 and 64 layout buttons are made visible here only when
                // MAX_SEARCH_CH is 16 or less; this branch never hides them.
                if (MAX_SEARCH_CH <= 16)
                {
                    tsb25View.Visible = true;
                    tsb32View.Visible = true;
                    tsb36View.Visible = true;
                    tsb64View.Visible = true;
                }

                tsBtnAddServer.Enabled = true;
                tsBtnEmap.Enabled = true;
                tsBtnEmergency.Enabled = true;
                tsBtnMenu.Enabled = true;

                // Attaches the live view to the panel and gives it the shared netCmd; the hide
                // branch reverses both.
                splitContainer1.Panel2.Controls.Add(displayLive);
                displayLive.SetNetCmd(netCmd);
                // One-shot: the next timer_Tick calls ConnectServer if NetworkStatus reports a
                // network, and clears the flag either way.
                bDoConnectServer = true;

                // Only servers that are already connected get their status refreshed and the
                // "12090" relay command; the others are left to the connection pass triggered by
                // bDoConnectServer.
                foreach (Server.Server s in serverList)
                {
                    if (s.bConnected)
                    {
                        leftMenu1.UpdateServerStatus(s);
                        netCmd.Send_RelayCommand(s, "12090");
                    }
                }

                tsBtnLive.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnLive_2.png");
            }
            else
            {
                // Rotation is touched only while m_nRotateTime is non-zero.
                if (m_nRotateTime != 0)
                {
                    rotate(0, false);
                }

                ShowPanomorphCtrl(false);
                DebugView.Out(DebugView.LOG_TYPE.OPENCLOSEAPP, "IDS_APPCLOSE", "Live");
                splitContainer1.Panel2.Controls.Remove(displayLive);
                // While the form is closing, netCmd is left on displayLive. Otherwise the hidden
                // live view is cut off from network commands until the show branch hands netCmd
                // back.
                if (!bNowClosing)
                    displayLive.SetNetCmd(null);
                displayLive.SetCameras(null);
                // Per-server teardown, chosen by CompanyID. Every server has FirstMask cleared.
                // Servers with CompanyID 0 then get channel selection re-sent. Those with
                // CompanyID 1000 or more stop all live streams through NetSDVR, but only with a
                // valid socket index and a live connection. Those from 1 to 999 get nothing more.
                foreach (Server.Server s in serverList)
                {
                    s.FirstMask = 0;
                    if (s.CompanyID == 0)
                    {
                        netCmd.SendSelectChannel(s);
                    }
                    else if (s.CompanyID >= 1000 && s.SockIdx >= 0 && s.bConnected)
                    {
                        NetSDVR.LiveStopAll(s.CompanyID, s.SockIdx);
                    }
                }
                tsBtnLive.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnLive.png");
            }

            displayLive.ShowLive(bShow);
        }


        /// <summary>
        /// Routes a focus change in the live grid. The panomorph control panel is shown only for a
        /// camera that uses IMV and whose server is connected. In every other case, including a
        /// null sender, that panel gets no camera and is hidden. The left menu is told about the
        /// focused camera either way, even when it is null.
        /// </summary>
        private void displayLive_Event_FocusCamera(object sender, EventArgs e)
        {
            // A null sender casts to a null Camera; a sender of any other type would throw
            // InvalidCastException.
            Camera camera = (Camera)sender;

            if ((camera != null) && (camera.bUseIMV) && (camera.server != null) && (camera.server.bConnected == true))
            {
                ClearFocusMultiForm();

                m_imvCtrlForm.setCamera(((Camera)sender));
                ShowPanomorphCtrl(true);
            }
            else
            {
                if (m_imvCtrlForm != null)
                {
                    m_imvCtrlForm.setCamera(null);
                }

                ShowPanomorphCtrl(false);
            }
            
            if(leftMenu1 != null)
                leftMenu1.SetFocusedCamera((Camera)sender);
        }

        private void splitContainer1_Resize(object sender, EventArgs e)
        {
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExitProgram();
        }

        private void searchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            leftMenu1.SetBtnMenu("Search");
        }

        private void tsBtnExit_Click(object sender, EventArgs e)
        {
            ExitProgram();
        }

        
        /// <summary>
        /// Both the Exit menu item and the Exit toolbar button end here, so exiting always goes
        /// through the form's normal Close sequence.
        /// </summary>
        private void ExitProgram()
        {
            Close();
        }

        /// <summary>
        /// Start-up sequence run when the form loads, and its order matters. The server list is
        /// read before ShowSite(true) walks serverList. The splash is released after the live view
        /// is up. The one-second timer that drives timer_Tick starts only after language, skins and
        /// the jpg folder are ready.
        /// </summary>
        private void NVRClientMain_Load(object sender, EventArgs e)
        {
            Process NVRClient = Process.GetCurrentProcess();
            try
            {
                System.Console.WriteLine("Start NVRClient Module....List.......");
                // Process.Modules can throw Win32Exception when module information cannot be read;
                // that exception is caught and printed so start-up continues.
                foreach (ProcessModule myProcessModule in NVRClient.Modules)
                {
                    System.Console.WriteLine(myProcessModule.FileName);
                }
                System.Console.WriteLine("End NVRClient Module....List.......");
            }
            catch (System.ComponentModel.Win32Exception wine)
            {
                System.Console.WriteLine(wine.Message);
            }

            // A missing NVRNetWrapper.dll is only logged, and loading continues.
            if (!Module.IsModuleLoaded("NVRNetWrapper.dll"))
            {
                DebugView.Out("Moudle Failed 2. NVRNetWrapper");
            }
            SetUAC(false);
            
            ShowPanomorphCtrl(false);
			
			// SystemEvents events are static, so these handlers stay attached until they are
			// removed with -=.
			SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
			SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
            SystemEvents.DisplaySettingsChanging += new EventHandler(SystemEvents_DisplaySettingsChanging);
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            
            SetSplashMsg("Load XML File for Server List.....");
            InitServerList();
			
            SetSplashMsg("Add Server List.....");
            DebugView.Out("==================>" + System.Windows.Forms.Application.StartupPath);
            DebugView.Out(string.Format("{0}", System.Environment.OSVersion.Platform));
            DebugView.Out(string.Format("OS Version MajorID={0}, MinorID={1} ", System.Environment.OSVersion.Version.Major, System.Environment.OSVersion.Version.Minor));

            // KeyPreview lets the form see key events before the focused control does.
            this.KeyPreview = true;

            SetSplashMsg("GetVersion Info...");
            Assembly asm = Assembly.GetExecutingAssembly();
            // Stores the assembly version on Program.mainWnd as major.minor.build.revision text.
            Program.mainWnd.VersionInfo = asm.GetName().Version.ToString();
            SetSplashMsg("Display Xnet PRO...");
            // ShowSite(true) sets bLoadLastScreen and bDoConnectServer, which take effect only
            // once the timer below starts ticking.
            ShowSite(true);
            // Shown here whatever MAX_SEARCH_CH is, unlike the 25, 32 and 36 buttons inside
            // ShowSite.
            tsb64View.Visible = true;
            EventViewer.CreateEventViewer(this.Handle);
            SetSplashMsg("Created Event List.......");

            try
            {
                // Setting splashThread and audioThread to null only drops the references; it does
                // not stop or join those threads. audioThread is given a new thread further down.
                splahDone = true;

                Thread.Sleep(100);
                splashThread = null;
                audioThread = null;
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }

            // UpdateLanguage runs before LoadSkins. LoadSkins also sets tsBtnLive back to the
            // tsBtnLive_2.png image that ShowSite(true) has already applied.
            UpdateLanguage();
            LoadSkins();
            
            // template_path ends with a directory separator. CreateDirectory also creates any
            // missing parent folders of NVR_REMOTEPATH.
            string template_path = Path.Combine(NVR_REMOTEPATH, "jpg") + Path.DirectorySeparatorChar;

            if (Directory.Exists(template_path) == false)
            {
                Directory.CreateDirectory(template_path);
            }

            // A Windows Forms timer raises Tick on the UI thread, so timer_Tick can touch controls
            // directly; ticks are delayed while the UI thread is busy.
            timer = new System.Windows.Forms.Timer();

            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = 1000; // in miliseconds
            timer.Start();

            ShowMenuToolBar(true);

            WindowState = FormWindowState.Maximized;
            tsBtnMenu.DropDown.Height = 200;
            PowerCtrl(false);

            DebugView.Out("Load ......1");
            DebugView.Out("Load ......2");

            if (setup.bEmbeddedType)
            {
                InitializeEmbedded();
            }

            DebugView.Out("Load ......3");
            // AudioInitFunc runs on its own thread, so audio set-up does not hold up the rest of
            // Load.
            audioThread = new Thread(AudioInitFunc);
            audioThread.Start();
            DebugView.Out("Load ......4");
            // The PTZ keyboard timer polls every 10 ms; PTZKeyboardCheckTimerEn is passed
            // setup.bPTZKeyboardEn to turn it on or off.
            timerPTZKeyboard = new System.Windows.Forms.Timer();
            timerPTZKeyboard.Tick += new EventHandler(timerPTZKeyboard_Tick);
            timerPTZKeyboard.Interval = 10; // in miliseconds
            PTZKeyboardCheckTimerEn(setup.bPTZKeyboardEn);

            // timerRotate is created with a 10 ms interval but is not started in this method.
            timerRotate = new System.Windows.Forms.Timer();
            timerRotate.Tick += new EventHandler(timerRotate_Tick);
            timerRotate.Interval = 10; // in miliseconds

            // SelectOrgCameras is created only when it is still null, so an existing list is kept.
            if(SelectOrgCameras == null)
            {
                SelectOrgCameras = new List<Camera>();
            }
            
            // Created once here, with eventForm_FormClosing attached.
            eventForm = new LiveEventForm();
            eventForm.FormClosing += new FormClosingEventHandler(eventForm_FormClosing);
        }

        private void SystemEvents_DisplaySettingsChanged (object sender, EventArgs e)
        {
            DebugView.Out("SystemEvents_DisplaySettingsChanged");

            displayLive.NoDrawCount = 5;
        }

        /// <summary>
        /// Only logs; NoDrawCount is reset in DisplaySettingsChanged once the change is done.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanging(object sender, EventArgs e)
        {
            DebugView.Out("SystemEvents_DisplaySettingsChanging");
        }

		/// <summary>
		/// Returns without doing anything when displayLive is null. Only SessionLock and
		/// SessionUnlock change NoDrawCount; every other reason is just logged.
		/// </summary>
		private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
		{
            if (displayLive == null)
                return;

            try
            {
                DebugView.Out("SystemEvents_SessionSwitch ==>" + e.Reason.ToString());
                if (e.Reason == SessionSwitchReason.SessionLock)
                {
                    // A very large count stops drawing for as long as the session is locked.
                    // Unlock sets it back to 5. Resuming from suspend or a display change also
                    // sets it back to 5.
                    displayLive.NoDrawCount = 99999999;
                }
                else if(e.Reason == SessionSwitchReason.SessionUnlock)
                {
                    displayLive.NoDrawCount = 5;
                }
            }

            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
		}

		/// <summary>
		/// Only Suspend and Resume change NoDrawCount, and other modes such as StatusChange are
		/// just logged. Any exception is logged and swallowed, so it never leaves the handler.
		/// </summary>
		private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
            DebugView.Out("SystemEvents_SessionSwitch ==>" + e.Mode.ToString());
            try
            {
                if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
                {
                    displayLive.NoDrawCount = 99999999;
                }
                else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
                {
                    displayLive.NoDrawCount = 5;
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
		}

        /// <summary>
        /// Logs both cultures, then makes the thread's formatting culture follow the UI culture, so
        /// number and date formatting on the UI thread match the language of the resource strings.
        /// </summary>
        private void UpdateLanguage()
        {
            try
            {
                CultureInfo ci;

                ci = Thread.CurrentThread.CurrentCulture;
                DebugView.Out(String.Format("Current culture: \"{0}\"\n", ci.Name));
                ci = Thread.CurrentThread.CurrentUICulture;
                DebugView.Out(String.Format("Current UICulture: \"{0}\"\n", ci.Name));

                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;

                // Strings come from m_ResourceManager for the current UI culture. If any lookup or
                // assignment throws, the catch logs it and every later label keeps its previous
                // text.
                System.Resources.ResourceManager res = m_ResourceManager;
                searchToolStripMenuItem.Text = res.GetString("LM_BTN_SEARCH");
                backupToolStripMenuItem.Text = res.GetString("MAIN_BACKUP");
                setupToolStripMenuItem.Text = res.GetString("LM_BTN_SETUP");
                eMapToolStripMenuItem.Text = res.GetString("MAIN_EMAP");
                tsBtnEmergency.Text = res.GetString("MAIN_EM_RECORDING");
                eventListToolStripMenuItem.Text = res.GetString("MAIN_EVENTLIST");
                tsmiEventViewer.Text = res.GetString("MAIN_EVENTVIEWER");
                systemInfoToolStripMenuItem.Text = res.GetString("MAIN_INFORMATION");
                tsBtnLive.Text = res.GetString("LM_BTN_SITE");
                tsBtnAddServer.Text = res.GetString("LM_MI_ADDSERVER");
                tsBtnSearch.Text = res.GetString("LM_BTN_SEARCH");
                exitToolStripMenuItem.Text = res.GetString("MAIN_EXIT");

                tsBtnMenuHideShow.Text = res.GetString("MAIN_HIDE_MENU");
                tsBtnExit.Text = res.GetString("MAIN_EXIT");
                tsBtnFullScreen.Text = res.GetString("MAIN_FULLSCREEN");
                tsBtnEmap.Text = res.GetString("MAIN_EMAP");
                tsBtnMenu.Text = res.GetString("MAIN_MENU");
                // Each layout button shows its tile count followed by the localized MAIN_VIEW
                // suffix. A missing key makes GetString return null, and concatenating null leaves
                // just the number.
                tsb4View.Text = "4" + res.GetString("MAIN_VIEW");
                tsb6View.Text = "6" + res.GetString("MAIN_VIEW");
                tsb8View.Text = "8" + res.GetString("MAIN_VIEW");
                tsb9View.Text = "9" + res.GetString("MAIN_VIEW");
                tsb10View.Text = "10" + res.GetString("MAIN_VIEW");
                tsb12View.Text = "12" + res.GetString("MAIN_VIEW");
                tsb16View.Text = "16" + res.GetString("MAIN_VIEW");
                tsb25View.Text = "25" + res.GetString("MAIN_VIEW");
                tsb32View.Text = "32" + res.GetString("MAIN_VIEW");
                tsb36View.Text = "36" + res.GetString("MAIN_VIEW");
                tsb64View.Text = "64" + res.GetString("MAIN_VIEW");
            }
            catch(Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Loads every toolbar and menu icon from NVRCLIENT_SKINSPATH. Image.FromFile throws when a
        /// file is missing and nothing here catches it, so every skin file other than the logo must
        /// exist or loading stops at that point.
        /// </summary>
        private void LoadSkins()
        {
            tsb4View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb4View.png");
            tsb6View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb6View.png");
            tsb8View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb8View.png");
            tsb9View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb9View.png");
            tsb10View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb10View.png");
            tsb12View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb12View.png");
            tsb16View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb16View.png");
            tsb25View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb25View.png");
            tsb32View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb32View.png");
            tsb36View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb36View.png");
            tsb64View.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsb64View.png");

            // The logo button is shown only when both tsBtnLogo.png and
            // NVR_PATH\NVRClient\WebSite.txt exist; if either is missing, the button is hidden and
            // its tooltip cleared.
            if (File.Exists(NVRCLIENT_SKINSPATH + "tsBtnLogo.png") == true)
            {
                tsBtnDALTALINLogo.Visible = true;
                tsBtnDALTALINLogo.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnLogo.png");
                if (File.Exists(Path.Combine(NVR_PATH, "NVRClient", "WebSite.txt")) == true)
                {
                    string linkUrl = "";
                    try
                    {
                        string line;
                        using (StreamReader file = new StreamReader(Path.Combine(NVR_PATH, "NVRClient", "WebSite.txt")))
                        {
                            // The first line that contains "http" anywhere (case-sensitive)
                            // becomes the tooltip text; if no line matches, the tooltip is set to
                            // an empty string. A read error is logged and leaves the logo visible
                            // with its old tooltip.
                            while ((line = file.ReadLine()) != null)
                            {
                                if (line.IndexOf("http") >= 0)
                                {
                                    linkUrl = line;
                                    break;
                                }
                            }
                        }
                        tsBtnDALTALINLogo.ToolTipText = linkUrl;
                    }
                    catch (Exception ex)
                    {
                        DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
                else
                {
                    tsBtnDALTALINLogo.Visible = false;
                    tsBtnDALTALINLogo.ToolTipText = "";
                }

            }
            else
            {
                tsBtnDALTALINLogo.Visible = false;
                tsBtnDALTALINLogo.ToolTipText = "";
            }

            tsBtnEmergency.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmergency.png");
            tsBtnExit.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnExit.png");

             tsBtnMenuHideShow.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnMenuHideShow.png");

            tsBtnLive.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnLive_2.png");
            tsBtnSearch.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnSearch.png");
            tsBtnFullScreen.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnFullScreen.png");
            tsBtnEmap.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmap.png");
            tsBtnAddServer.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnAdd.png");

            searchToolStripMenuItem.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnSearch.png");
            eMapToolStripMenuItem.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmap.png");
            exitToolStripMenuItem.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnExit.png");
            tsmiEventViewer.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "menu_eventviewer.png");
            backupToolStripMenuItem.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "menu_backup.png");
            setupToolStripMenuItem.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "menu_setting.png");
            systemInfoToolStripMenuItem.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "menu_info.png");
            eventListToolStripMenuItem.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "menu_btn_event_list.png");
        }

        /// <summary>
        /// Runs when the single-camera form closes. It marks the form not ready, clears ThirdMask
        /// on the camera's server, re-sends channel selection, then drops the reference. It reads
        /// ServerName and CamNo from liveOneForm, so the field must still hold the form when this
        /// fires. If no camera matches, only the reference is dropped.
        /// </summary>
        private void liveOneForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            liveOneForm.Ready = false;
            Camera CamInfo = GetCameraByServerByNo(liveOneForm.ServerName, liveOneForm.CamNo);
            if (CamInfo != null)
            {
                CamInfo.server.ThirdMask = 0;
                netCmd.SendSelectChannel(CamInfo.server);
            }
            
            liveOneForm = null;
            DebugView.Out("liveOneForm_FormClosed.........");
        }

        /// <summary>
        /// Refreshes the left menu's camera list for one server, and only while the Site menu is
        /// active. A null server is ignored. Called from another thread, it re-enters itself on the
        /// UI thread through Invoke, which blocks the caller until that call finishes.
        /// </summary>
        private void Initialize(Server.Server s)
        {
            if (s == null)
                return;

            if (this.InvokeRequired)
            {
                SafeInitialize d = new SafeInitialize(Initialize);
                this.Invoke(d, new object[] { s });
            }
            else
            {
                try
                {
                    if (curMenu == "Site")
                    {
                        leftMenu1.SetCameras(s.cameras, s);
                    }
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Runs about once a second on the UI thread and does most of the form's periodic work in a
        /// fixed order. The checks keyed to a particular second (%30, %10, %5, 01:00:05) fire only
        /// if a tick lands in that second, and a Windows Forms timer can be delayed.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Nothing is done once closing has begun.
            if (bNowClosing)
                return;

            DateTime dtNow = DateTime.Now;

            SetDVRTime();
            // Runs at seconds 29 and 59 for servers with CompanyID 1000 or more while the Site
            // menu is active. 600,000,000 ticks is 60 s and the integer quotient must exceed 1, so
            // at least 120 s since dtLiveUpdated is needed. For example, 90 s gives 1 and does
            // nothing, while 125 s gives 2 and stops all live streams. dtLiveUpdated is reset
            // first, so the next stop waits a full interval again.
            if (dtNow.Second % 30 == 29)
            {
                foreach (Server.Server s in serverList)
                {
                    if (s.CompanyID >= 1000 && curMenu.Equals("Site") && s.bConnected && s.SockIdx >= 0)
                    {
                        if ((DateTime.Now.Ticks - s.dtLiveUpdated.Ticks) / 600000000 > 1) // one min
                        {
                            DebugView.Out("LiveStopAll -> " + s.Name +" "+ s.IP);
                            s.dtLiveUpdated = DateTime.Now;
                            if (s.bConnected)
                            {
                                NetSDVR.LiveStopAll(s.CompanyID, s.SockIdx);
                            }
                        }
                    }
                }
            }

            // While m_bNeedRestart is above 100, each tick returns here, so every step below is
            // suspended, keep-alives and reconnects included.
            if (m_bNeedRestart > 100)
            {
                try
                {
                    if (m_bNeedRestart == 11)
                    {
                        Process.Start("lodctr", "/R");
                    }
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }

                return;
            }

            // m_nDisconnectExceptionProcess is a countdown lowered once per tick. Relay
            // connections of servers flagged bExceptionDisconnected are closed only on the tick
            // that sees the count at 1. For example, set to 3, the ticks see 3, 2 and 1; the close
            // happens on the third, and the count then stays at 0.
            if (m_nDisconnectExceptionProcess > 0)
            {
                foreach (Server.Server s in serverList)
                {
                    if (s.bExceptionDisconnected && m_nDisconnectExceptionProcess == 1)
                    {
                        s.bExceptionDisconnected = false;
                        DebugView.Out("disconnect : 11");
                        netCmd.Close_RelayServerOne(s);
                        DebugView.Out("disconnect : 22");
                    }
                }
                m_nDisconnectExceptionProcess--;
                DebugView.Out("m_nDisconnectExceptionProcess :" + m_nDisconnectExceptionProcess);
            }
            // One-shot request to go back to the Site menu, ignored if that menu is already
            // active.
            if (m_bRestoreLiveDisplay == true)
            {
                m_bRestoreLiveDisplay = false;
                if (curMenu != "Site")
                {
                    leftMenu1.SetBtnMenu("Site");
                }
            }
            // Unless the menu is pinned, the toolbar hides once nShowMenuCount is 5 or more before
            // its increment. Counting from 0, that is the sixth tick, and the toolbar is hidden
            // again on every later tick because the count keeps rising.
            if (!bFixedMenu)
            {
                //hide menu timer
                if (nShowMenuCount++ >= 5)
                {
                    ShowMenuToolBar(false);
                }
            }

            {
                // Keeps the emergency button in step with the cameras of connected servers whose
                // CompanyID is 0. While checked, it unchecks if any connected camera is not in
                // emergency, e.g. 4 connected with 3 in emergency. While unchecked, it checks when
                // every connected camera is in emergency and there is at least one. With no
                // connected cameras both counts are 0, so the button keeps whatever state it had.
                if (tsBtnEmergency.Checked == true)
                {
                    int tt = 0, tts = 0;
                    foreach (Server.Server s in serverList)
                    {
                        if (s.bConnected && s.CompanyID == 0 && s.cameras != null && s.cameras.Count > 0)
                        {
                            for (int ii = 0; ii < s.cameras.Count; ii++)
                            {
                                if (s.cameras[ii].Connected)
                                {
                                    tt++;
                                }
                                if (s.cameras[ii].Connected && s.cameras[ii].Emergency)
                                {
                                    tts++;
                                }
                            }
                        }
                    }
                    if (tt != tts)
                    {
                        tsBtnEmergency.Checked = false;
                        DebugView.Out(DebugView.LOG_TYPE.CONFIG, "IDS_EMERGENCY_NOREC_ALL", " ");
                        tsBtnEmergency.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmergency.png");
                    }
                }
                // Also runs right after an uncheck in the same tick, but then finds the same
                // mismatched counts and leaves the button unchecked.
                if (!tsBtnEmergency.Checked)
                {
                    int tt1 = 0, tts1 = 0;
                    foreach (Server.Server s in serverList)
                    {
                        if (s.bConnected && s.CompanyID == 0 && s.cameras != null && s.cameras.Count > 0)
                        {
                            for (int ii = 0; ii < s.cameras.Count; ii++)
                            {
                                if (s.cameras[ii].Connected)
                                {
                                    tt1++;
                                }
                                if (s.cameras[ii].Connected && s.cameras[ii].Emergency)
                                {
                                    tts1++;
                                }
                            }
                        }
                    }
                    if (tt1 == tts1 && tt1 > 0 && tts1 > 0)
                    {
                        tsBtnEmergency.Checked = true;
                        DebugView.Out(DebugView.LOG_TYPE.CONFIG, "IDS_EMERGENCY_REC_ALL", " ");
                        tsBtnEmergency.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmergency_2.png");
                    }
                }
            }


            // The flag is cleared even when no network is available, so this one-shot never
            // retries; the check at seconds 0 and 30 below handles later reconnects.
            if (bDoConnectServer == true)
            {
                bDoConnectServer = false;
                if (NetworkStatus.IsNetworkAvailable() == true)
                {
                    ConnectServer();
                }
            }

            // m_nImportActiveTime counts down once per tick. While it is positive the alert label
            // blinks, blue on even seconds and red on odd ones; once it reaches 0 the label is
            // hidden.
            if (m_nImportActiveTime > 0)
            {
                toolStripAlertLabel.Font = new Font("Gulim", 12, FontStyle.Regular);
                toolStripAlertLabel.TextAlign = ContentAlignment.MiddleCenter;
                m_nImportActiveTime--;
                if (dtNow.Second % 2 == 0)
                {
                    toolStripAlertLabel.ForeColor = Color.Blue;
                }
                else
                {
                    toolStripAlertLabel.ForeColor = Color.Red;
                }
            }

            else
            {
                if (toolStripAlertLabel.Visible)
                {
                    toolStripAlertLabel.Visible = false;
                }
            }
            // At seconds 0 and 30, a single server missing either its control or its media
            // connection is enough to call ConnectServer.
            if (dtNow.Second % 30 == 0 && serverList != null)
            {
                bool server_lost = false;
                foreach (Server.Server s in serverList)
                {
                    if (!s.bConnected || !s.bMediaConnected)
                    {
                        server_lost = true;
                    }
                }

                if (server_lost)
                {
                    ConnectServer();
                }

                try
                {
                    Process currentProcess = Process.GetCurrentProcess();
                    {
                        // Integer division by 1,000,000 gives decimal megabytes. A working set of
                        // 1,350,000,000 bytes is 1350 MB, which is above 1280, so restart reason 0
                        // is recorded and keep-alives are suppressed from then on.
                        double memUsed = 0;
                        long memSize = currentProcess.WorkingSet64;
                        memUsed = memSize / 1000000;

                        DebugView.Out(string.Format("NVRClient VM Memory : {0} MB, Working Set {1} MB", (currentProcess.PrivateMemorySize64 / 1000000), memUsed));
                        if (memUsed > 1280) // working set check
                        {
                            m_RestartReason = 0; // working set
                            bNoSendKeepAlive = true;
                            DebugView.Out("restart NVRClient after 1 minute.");
                        }

                    }
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }

            // At seconds 10 and 40 the tick calls PowerCtrl(false) instead of sending a
            // keep-alive. Otherwise a keep-alive goes out once at least 10 s have passed since
            // LastSentKeepAlive, unless keep-alives are suppressed.
            if (dtNow.Second % 30 == 10)
            {
                PowerCtrl(false);
            }
            else if (CTime.ConvertToUnixTimestamp(dtNow) - LastSentKeepAlive >= 10 && !bNoSendKeepAlive)
            {
                LastSentKeepAlive = CTime.ConvertToUnixTimestamp(dtNow);
                // watchdog
                IntPtr hWnd = AUDIO_DATA.FindWindow(null, "WakeUP");
                if (hWnd != IntPtr.Zero)
                {
                    // 2000 miliseconds
                    AUDIO_DATA.SendKeepAliveMessage(hWnd, 2000);
                }
            }

            // Once keep-alives are suppressed, the message for the recorded restart reason is
            // shown every 10 s: MSG37 for reason 0 and MSG36 for reason 1. Any other reason shows
            // nothing.
            if(bNoSendKeepAlive && dtNow.Second % 10 == 0)
            {
                switch(m_RestartReason)
                {
                    case 0:
                        ShowMessageForm("NVRClient", m_ResourceManager.GetString("MSG37"));
                        break;
                    case 1:
                        ShowMessageForm("NVRClient", m_ResourceManager.GetString("MSG36"));
                        break;
                }
            }

            // One-shot restore of the saved screen. It is raised by ShowSite and by the reload
            // step below, so a reload leads to a restore on the following tick. With bLastScreen
            // off, only the embedded LocalServer set-up runs.
            if (bLoadLastScreen)
            {
                Console.WriteLine("bLoadLastScreen {0}", bLoadLastScreen);
                bLoadLastScreen = false;
                if (setup.bLastScreen == true)
                {

                    // ViewMode is captured before LoadLastScreen and LoadMultiScreen. If
                    // setup.lastScreen.ViewMode differs afterwards and the captured mode is
                    // positive, the captured mode is put back and applied. bMustLoadLastScreen
                    // forces the layout to be applied once even when nothing changed.
                    if (setup.lastScreen.ViewInterval == 0 && setup.lastScreen.ViewIndex == -1) // if single CamView or GroupView(start)
                    {
                        int ViewMode = setup.lastScreen.ViewMode;
                        displayLive.SetAutoVideoSize(setup.lastScreen.AutoVideoSize);
                        leftMenu1.LoadLastScreen(setup.lastScreen);
                        leftMenu1.LoadMultiScreen(setup.lastScreen);
                        bFullScreen = setup.lastScreen.FullScreen;

                        if ((ViewMode > 0) && (ViewMode != setup.lastScreen.ViewMode))
                        {
                            setup.lastScreen.ViewMode = ViewMode;
                            viewModeForm_Event_SelectedLayout(setup.lastScreen.ViewMode, e);
                        }

                        if (bMustLoadLastScreen)
                        {
                            setup.lastScreen.ViewMode = ViewMode;
                            viewModeForm_Event_SelectedLayout(setup.lastScreen.ViewMode, e);
                            bMustLoadLastScreen = false;
                        }
                    }
                    else
                    {
                        // Same restore for the other saved cases, with three differences. A full
                        // screen that is already active wins over the saved setting and is written
                        // back into it. The layout is reapplied without the positive-mode check.
                        // Full screen and a hidden menu are then applied from the saved screen.
                        int ViewMode = setup.lastScreen.ViewMode;
                        displayLive.SetAutoVideoSize(setup.lastScreen.AutoVideoSize);
                        leftMenu1.LoadLastScreen(setup.lastScreen);
                        leftMenu1.LoadMultiScreen(setup.lastScreen);

                        if (bFullScreen)
                        {
                            setup.lastScreen.FullScreen = bFullScreen;
                        }
                        else
                        {
                            bFullScreen = setup.lastScreen.FullScreen;
                        }

                        if (ViewMode != setup.lastScreen.ViewMode)
                        {
                            setup.lastScreen.ViewMode = ViewMode;
                            viewModeForm_Event_SelectedLayout(setup.lastScreen.ViewMode, e);
                        }

                        if (bMustLoadLastScreen)
                        {
                            setup.lastScreen.ViewMode = ViewMode;
                            viewModeForm_Event_SelectedLayout(setup.lastScreen.ViewMode, e);
                            bMustLoadLastScreen = false;
                        }

                        if (setup.lastScreen.FullScreen)
                        {
                            displaySearch_Event_FullScreen(true, new EventArgs());
                        }

                        if (!setup.lastScreen.ShowMenu)
                        {
                            tsBtnMenuHideShow.Checked = true;
                        }
                    }
                    // On embedded installs the server named LocalServer is set up in the left menu
                    // once it is connected; this runs whether or not a last screen was restored.
                    if (setup.bEmbeddedType)
                    {
                        foreach (Server.Server s in serverList)
                        {
                            if (s.Name=="LocalServer" && s.bConnected)
                            {
                                leftMenu1.InitLocalServer(s);
                            }
                        }
                    }
                }
                else
                {
                    if (setup.bEmbeddedType)
                    {
                        foreach (Server.Server s in serverList)
                        {
                            if (s.Name=="LocalServer" && s.bConnected)
                            {
                                leftMenu1.InitLocalServer(s);
                            }
                        }
                    }
                }
            }
            // Runs before the full reload below and clears bReLoad on connected servers with
            // CompanyID 1000 or more. If both flags are set in one tick, those servers get only
            // the "12090" command and are skipped by the full reload.
            if (bReloadCameraInfo && serverList != null)
            {
                bReloadCameraInfo = false;
                foreach (Server.Server s in serverList)
                {
                    if (s.bConnected && s.bReLoad && s.CompanyID >= 1000)
                    {
                        s.bReLoad = false;
                        netCmd.Send_RelayCommand(s, "12090");
                    }
                }
            }
            // Full reload for each connected server with bReLoad set. Camera info is reloaded and
            // the left menu refreshed. When the Setup menu is open, its tree is rebuilt between
            // ShowSetup(false) and ShowSetup(true). On the Site menu, the "1204" and "12090" relay
            // commands are sent.
            if (bReLoadInfo && serverList != null)
            {
                bReLoadInfo = false;
                foreach (Server.Server s in serverList)
                {
                    DebugView.Out(string.Format("ServerInfo Reload.....Con-{0} Reload-{1}-s.Name={2}", s.bConnected, s.bReLoad, s.Name));
                    if (s.bConnected && s.bReLoad)
                    {
                        DebugView.Out(string.Format("ServerInfo Reload.....{0}", s.Name));
                        LoadCameraInfo(s);
                        Initialize(s);
                        if (curMenu == "Setup")
                        {
                            leftMenu1.SetCameras(s.cameras, s);
                            ShowSetup(false);
                            if (m_strSelectedSetup == "")
                            {
                                m_strSelectedSetup = "Device";
                            }
                            if (m_strSelectedSetup == "")
                            {
                                m_strSelectedSetup = "ClientGeneral";
                            }
                            // Only servers with CompanyID below 1000 get their Device tree
                            // expanded.
                            if (s.CompanyID < 1000)
                            {
                                leftMenu1.tvSetup_ExpandAll(s, "Device");
                            }
                            leftMenu1.tvSetup_ImageInit();
                            leftMenu1.TreeViewCamera_CheckAll(false);
                            ShowSetup(true);
                        }
                        if (curMenu.Equals("Site"))
                        {
                            netCmd.Send_RelayCommand(s, "1204");
                            netCmd.Send_RelayCommand(s, "12090");
                        }
                        s.bReLoad = false;
                    }
                }
                // Set after the loop, so the saved screen is restored on the next tick, after the
                // reloaded cameras are in place.
                bLoadLastScreen = true;
            }

            // Outside the Site menu the FPS readout shows 0.
            if (curMenu != "Site")
            {
                leftMenu1.SetTotalFPS("0");
            }
            // The flag is cleared even when the form is minimized; otherwise the top toolbar is
            // sized 16 pixels narrower than the form.
            if (bResizeWindow)
            {
                bResizeWindow = false;
                {
                    if (WindowState != FormWindowState.Minimized)
                    {
                        toolStripTop.Width = this.Width - 16;
                        Console.WriteLine("toolstripTop {0}x{1}, main {2}x{3}", toolStripTop.Width, toolStripTop.Height, this.Width, this.Height);
                    }
                }
            }

            {
                if (debugEnable.Menu)
                {
                    // Debug-only auto switching. At seconds 1, 6, 11 and so on, it applies the
                    // next layout from the list and wraps the index, e.g. after 32 (index 8) it
                    // goes back to 4 (index 0). 64 is not in this cycle.
                    if (tsmiAutoSwitchingMode.Checked)
                    {
                        int[] displayMode = { 4, 6, 8, 9, 10, 12, 16, 25, 32 };
                        if (dtNow.Second % 5 == 1)
                        {
                            viewModeForm_Event_SelectedLayout(displayMode[nDisplayMode], e);
                            if (++nDisplayMode >= displayMode.Length)
                                nDisplayMode = 0;
                        }
                    }
                }
                // The debug context menu is attached to the top toolbar only while
                // debugEnable.Menu is on, and removed when it is off.
                if (!debugEnable.Menu)
                {
                    if (toolStripTop.ContextMenuStrip != null)
                        toolStripTop.ContextMenuStrip = null;
                }
                else
                {
                    if (toolStripTop.ContextMenuStrip == null)
                    {
                        toolStripTop.ContextMenuStrip = debugMenu;
                    }
                }
                // At 01:00:05, if LogDelete is enabled, DebugView.Init is called with
                // setup.LogSavedDays.
                if (dtNow.Hour == 1 && dtNow.Minute == 0 && dtNow.Second == 5 && setup != null && setup.LogDelete)
                {
                    DebugView.Init(setup.LogSavedDays);
                }
            }
        }
    }

}
