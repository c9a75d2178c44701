/*
 * Part of the main client form: the toolbar and left-menu handlers, the close sequence, the window
 * procedure for custom messages, and the code that builds each server's camera list. Menu handlers
 * find the target server from the clicked tree node and store it in SelectedServer. They then
 * check permission and connection and swap the panel shown by ShowSetup, with m_strSelectedSetup
 * naming which one. The ShowSetupX methods create each panel once, dock it into
 * splitContainer1.Panel2 and call its start or hide method. FormClosing either cancels the close
 * or runs a staged teardown behind a splash thread, setting bNowClosing first so WndProc stops
 * acting on custom messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using NVRClient.Server;
using System.IO;
using NVRClient.EMap;
using NVRClient.Splash;
using System.Diagnostics;

namespace NVRClient
{
    public partial class NVRClientMain : Form
    {
        /// <summary>
        /// Rebuilds s.cameras from the camera entries loaded from strPath, keeping only those the
        /// current user may view. Nothing changes when no user is set or the load returns null.
        /// Otherwise the list is cleared before SetCurrentServerUser is tried, so a failed attempt
        /// leaves the server with an empty camera list.
        /// </summary>
        private void GetCameraInfo(string strPath, Server.Server s)
        {
            if (curUser == null) return;

            CameraInfo Info = new CameraInfo();
            IEnumerable<Camera> cache = Info.Load(strPath);

            if (cache == null)
                return;
            
            if (s.cameras == null)
            {
                s.cameras = new List<Camera>();
            }

            // The existing list object is cleared rather than replaced, so anything already
            // holding s.cameras sees the refreshed contents.
            s.cameras.Clear();
            if (curUser != null &&  
                SetCurrentServerUser(curUser, s) == true) 
            {
                foreach (Camera i in cache)
                {
                    // The root account gets every loaded camera's enable flag set before the test
                    // below, so root keeps every camera in the file. Camera numbers are 1-based:
                    // No 1 maps to index 0 of m_bCameraEnable and m_bAudioEnable.
                    if (s.UserData.m_strUserID == "root")
                    {
                        s.UserData.cameraEnable.m_bCameraEnable[i.No - 1] = true;
                    }
                    if (s.UserData.cameraEnable.m_bCameraEnable[i.No - 1])
                    {
                        // Audio permission is read from the same 1-based slot, e.g. camera 3 reads
                        // m_bAudioEnable[2]. The camera also gets a reference to its server, which
                        // WndProc later follows through c.server.
                        i.AudioPermission = s.UserData.cameraEnable.m_bAudioEnable[i.No - 1];
                        s.cameras.Add(i); 
                        i.server = s;                              
                    }
                    else
                    {
                        // A disabled camera is only logged and left out of s.cameras.
                        DebugView.Out(String.Format("{0}'s disabled Camera {1}", s.Name, i.No));
                    }
                }
            }
            else
            {
                // s.bConnected가 true일떄만 메시지창을 출력한다.
                if (s.bConnected == true)
                    TopMostMessageBox.Show(m_ResourceManager.GetString("MSG17"));
            }    
		
        }
		
        /// <summary>
        /// Handles every close request in stages. A user close that does not follow a failed login
        /// first goes through CheckAuth(2). With auth type 0 the close becomes a possible re-login,
        /// with type 1 a return to the Site menu, and when the check fails the close is cancelled.
        /// Embedded setups then minimise instead of closing. Only past these exits does the
        /// shutdown run, releasing timers, forms, the relay server, event viewer and e-map while a
        /// splash window reports progress.
        /// </summary>
        private void NVRClientMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // The control form is hidden for every user close, even when the close is later
                // cancelled.
                if (m_imvCtrlForm != null && m_imvCtrlForm.Visible)
                    m_imvCtrlForm.Hide();

                if (bLoginFailedExit == false)
                {
                    // LoginUser is captured before CheckAuth(2) so that a change of account during
                    // the check can be detected by comparing afterwards.
                    string loginUser = LoginUser;
                    if (CheckAuth(2))
                    {
                        if (AUTHUSER.GetAuthType() == 0)
                        {
                            // Only when the account changed are the sessions rebuilt: the old
                            // connections are closed before curUser and the server list are
                            // replaced for the new user, and the servers are then reconnected.
                            if (loginUser != LoginUser)
                            {
                                if (curMenu == "Site")
                                {
                                    //set default rotate  
                                    if (m_nRotateTime != 0)
                                    {
                                        // An active rotation is reset to 0 before disconnecting;
                                        // here rotate gets false, while tsbViewMode_Click passes
                                        // true.
                                        rotate(0, false);
                                    }

                                    DisconnectServer();

                                    // get user right..                        
                                    curUser = SetCurrentUser(LoginUser);
                                    InitServerList();
                                    // connect server
                                    ConnectServer();
                                }
                                else
                                {
                                    DisconnectServer();

                                    // get user right..                        
                                    curUser = SetCurrentUser(LoginUser);
                                    InitServerList();
                                    // connect server
                                    ConnectServer();

                                    // Outside the Site menu, the same rebuild is followed by
                                    // switching the left menu back to Site.
                                    leftMenu1.SetBtnMenu("Site");
                                }
                            }
                            // Auth type 0 never closes the form, whether or not the account
                            // changed.
                            e.Cancel = true;
                            return;
                        }
                        else if (AUTHUSER.GetAuthType() == 1)   // 로그인창 취소시
                        {
                            e.Cancel = true;
                            // The Site menu is selected only if another menu is open.
                            if (curMenu != "Site")
                                leftMenu1.SetBtnMenu("Site");
                            return;
                        }
                    }
                    else            // 닫기 버튼후 로그인창 취소시 
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
			
            // Even after the authorization block lets a user close through, an embedded setup
            // stays running, minimised. Closes for other reasons fall through to the shutdown.
            if( this.setup.bEmbeddedType == true && e.CloseReason == CloseReason.UserClosing) {
                e.Cancel = true;
                this.WindowState = FormWindowState.Minimized;                
                return;
            }
            
            // hWnd holds the external window found near the end of shutdown, and hWnd2 the lParam
            // of the close message sent to it.
            IntPtr hWnd, hWnd2;
            

            // begin closing process. it affects the process of drawing
            lock (this) { bNowClosing = true; }
            
            // Shutdown starts with SetUAC, the instant player exit and hiding the form. Pumping
            // messages around a short sleep lets the hide be processed before audio is released.
            SetUAC(true);
            Program.mainWnd.InstantPlayerExit();

            Hide();
            Application.DoEvents();
            Thread.Sleep(100);
            Application.DoEvents();
            AUDIO.FreeAudio();

            // After a failed login no splash is shown. Otherwise SplashForm runs on its own
            // thread, and this thread pumps messages every 100 ms until the splashForm field
            // becomes non-null, before sending the first splash message.
            if (bLoginFailedExit == false)
            {
                // splahDone is cleared before the splash thread starts and set again near the end
                // of shutdown.
                splahDone = false;
                splashThread = new Thread(new ThreadStart(this.SplashForm));
                splashThread.Start();
                while (splashForm == null)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                    Application.DoEvents();
                }

                SetSplashMsg("Closing NVRClient....");
            }
            Cursor = Cursors.WaitCursor;
            Application.DoEvents();
            Thread.Sleep(100);
			
			#region "Free Timer"
            // Free Timer
            if (timer != null && timer.Enabled == true)
            {
                // The main timer is stopped and disposed only if it was running; a stopped timer
                // is just dropped by nulling the field.
                timer.Enabled = false;
                timer.Stop();
                timer.Dispose();
            }
            timer = null;
            // The PTZ keyboard timer is stopped and disposed whenever it exists, regardless of
            // whether it is running.
            if (timerPTZKeyboard != null)
            {
                timerPTZKeyboard.Stop();
                timerPTZKeyboard.Dispose();
            }
            timerPTZKeyboard = null;
            SetSplashMsg("Stop Timer....");
			#endregion "Free Timer"
		
            // Free leftMenu
            leftMenu1.Free();
            SetSplashMsg("Free leftMenu....");

            // Free liveOneForm
            if (liveOneForm != null) liveOneForm.Close();
			
			#region "Free EventForm"			
            // The event form is freed and closed, but the field keeps its reference.
            if( eventForm != null ) {
				eventForm.Free();
				eventForm.Close();
            }
			#endregion "Free EventForm"
					
            if (bLoginFailedExit == false)
            {
                SetSplashMsg("Free liveOneForm....");
            }

            // Free DisplaySearch
            SetSplashMsg("Free DisplaySearch....");
            // Each display is closed and disposed, then its field is nulled so that no later code
            // reaches a disposed control.
            if (displaySearch != null)
            {
                displaySearch.Close();
                displaySearch.Dispose();
            }
            displaySearch = null;


            // Free DisplayLive
            SetSplashMsg("Free DisplayLive....");
            if (displayLive != null)
            {
                // Live site display is switched off before its form closes, with a 10 ms pause in
                // between.
                ShowSite(false);

                Thread.Sleep(10);
                displayLive.Close();
                displayLive.Dispose();
            }
            displayLive = null;


            if (bLoginFailedExit == false)
            {
                SetSplashMsg("Close RelayServer....");
                // The relay server, event viewer and e-map are torn down only after a normal
                // session; after a failed login these steps are skipped.
                netCmd.Close_RelayServer();
                
                #region "Free EventViewer"
	                // Free EventViewer
	                SetSplashMsg("Free EventViewer....");
	                EventViewer.DestroyEventViewer();
                #endregion
	                        
                #region "Free EMap"
	                // Free EMap
	                SetSplashMsg("Free Emap....");
	                EMapCtrl.DestroyEMap();
                #endregion

                Cursor = Cursors.Arrow;
                SetSplashMsg("Exit....");
            }

            


            // A top-level window titled "WakeUP" is looked up. If it exists and the error-message
            // menu item is unchecked, it gets a keep-alive message now and WM_CLOSE after
            // splahDone is set.
            hWnd = AUDIO_DATA.FindWindow(null, "WakeUP");
            if (hWnd != System.IntPtr.Zero && errorMessageToolStripMenuItem.Checked == false)
            {
                AUDIO_DATA.SendKeepAliveMessage(hWnd, 2001);
            }

            // splahDone is set only after every teardown step, followed by a 50 ms message pump
            // before the external window is closed.
            splahDone = true;
            Application.DoEvents();
            Thread.Sleep(50);
            Application.DoEvents();

            if (hWnd != System.IntPtr.Zero && errorMessageToolStripMenuItem.Checked == false)
            {
                hWnd2 = new IntPtr(9999);
                AUDIO_DATA.SendMessage(hWnd, AUDIO_DATA.WM_CLOSE, IntPtr.Zero, hWnd2);
            }

            // PowerCtrl(true) is the final step of the shutdown.
            PowerCtrl(true);
        }               
        
        /// <summary>
        /// Shows the layout picker just below the top toolbar, 140 px right of its left edge. For
        /// example, a toolbar at client (0,0) with height 25, on a form whose client origin is at
        /// screen (100,50), places the picker at (240,75). The picker is created once and reused,
        /// and is recreated only after disposal. The selection handler is attached only on
        /// creation, so it is never subscribed twice.
        /// </summary>
        private void tsBtnLayout_Click(object sender, EventArgs e)
        {
            if (LoginUser == null)
                return;

            if (viewModeForm == null || viewModeForm.IsDisposed)
            {
                viewModeForm = new ViewModeForm();
                viewModeForm.Event_SelectedLayout += new EventHandler(viewModeForm_Event_SelectedLayout);
            }

            Point p = this.PointToScreen(toolStripTop.Location);
            p.X += 140;
            p.Y += toolStripTop.Height;

            Console.WriteLine("tsBtnLayout Position({0}, {1})", p.X, p.Y);
            viewModeForm.Location = p;
            viewModeForm.Show();
        }

        private void tsBtnMenuHideShow_Click(object sender, EventArgs e)
        {
            if (LoginUser == null)
                return;

            // The button's checked state before the click becomes bShowMenu and is then inverted.
            // A checked button therefore means the menu panel is collapsed: unchecked before the
            // click means hide now.
            bShowMenu = this.tsBtnMenuHideShow.Checked;
            this.tsBtnMenuHideShow.Checked = !bShowMenu;

            if (bShowMenu == false)
            {
                this.splitContainer1.Panel1Collapsed = true;
                this.tsBtnMenuHideShow.Image = Image.FromFile(this.NVRCLIENT_SKINSPATH + "tsBtnMenuHideShow_2.png");
            }
            else
            {
                this.splitContainer1.Panel1Collapsed = false;
                this.tsBtnMenuHideShow.Image = Image.FromFile(this.NVRCLIENT_SKINSPATH + "tsBtnMenuHideShow.png");
            }
            // The new menu state is saved with the last-screen settings after the panel and image
            // change.
            SaveLastScreen();
        }

        private void m_imvCtrlForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Nulling the field lets the null checks in ShowPanomorphCtrl and FormClosing skip a
            // form that is already closed.
            this.m_imvCtrlForm = null;
        }

        /// <summary>
        /// Callable from any thread. Off the UI thread it calls itself again through Invoke, which
        /// is synchronous, so the caller waits until the show or hide has run on the UI thread.
        /// </summary>
        public void ShowPanomorphCtrl(bool bShow)
        {
            if (this.InvokeRequired)
            {
                SafeShowPanomorphCtrl d = new SafeShowPanomorphCtrl(ShowPanomorphCtrl);
                this.Invoke(d, new object[] { bShow });
            }
            else
            {
                // Asking to show the control after its form has closed and the field has been
                // cleared does nothing.
                if (bShow == true)
                {
                    if (m_imvCtrlForm != null)
                        m_imvCtrlForm.Show();
                }
                else
                {
                    if (m_imvCtrlForm != null)
                        m_imvCtrlForm.Hide();
                }
            }
        }
                
        private void tsBtnSearch_Click(object sender, EventArgs e)
        {
            if (LoginUser == null)
                return;

            // Search needs the searchEventData permission for the current user; the view switch
            // itself is done by the left menu.
            if (CheckPermission(curUser, USER_ATB.searchEventData) == false) return ;

            leftMenu1.SetBtnMenu("Search");
        }

        private void tsBtnAddServer_Click(object sender, EventArgs e)
        {
            if (LoginUser == null)
                return;
            leftMenu1.menuAddServer();
        }

        private void tsBtnLive_Click(object sender, EventArgs e)
        {
            if (LoginUser == null)
                return;
            leftMenu1.SetBtnMenu("Site");
        }

        private void tsBtnFixMenu_Click(object sender, EventArgs e)
        {
        }

        private void ShowMenuToolBar(bool bShow)
        {
            // The early return keeps toolStripTop from being added twice while it is already
            // visible. Both branches reset Dock to Fill so the split container takes up whatever
            // space the toolbar leaves.
            if (toolStripTop.Visible == bShow)
                return;
            if (bShow == true)
            {
                Controls.Add(toolStripTop);
                splitContainer1.Dock = DockStyle.Fill;
            }
            else
            {
                Controls.Remove(toolStripTop);
                splitContainer1.Dock = DockStyle.Fill;
            }
            toolStripTop.Visible = bShow;
        }

        /// <summary>
        /// Every ShowSetup panel method follows the same lifecycle. It creates the panel on first
        /// use and keeps it for the form's lifetime. Showing adds it to Panel2 and calls its start
        /// method, and hiding removes it and calls its hide method without disposing it. Panel
        /// state therefore carries over between visits.
        /// </summary>
        public void ShowSetupDevice(bool bShow)
        {
            if (setupDevice == null)
            {
                setupDevice = new SetupDevice(this);
                setupDevice.Dock = DockStyle.Fill;
            }
            if (bShow == true)
            {
                splitContainer1.Panel2.Controls.Add(setupDevice);
                setupDevice.StartDevice();
            }
            else
            {
                splitContainer1.Panel2.Controls.Remove(setupDevice);
                setupDevice.HideDevice();
            }
        }

        /// <summary>
        /// Storage panel, same lifecycle as the device panel, using StartStorage and HideStorage.
        /// </summary>
        public void ShowSetupStorage(bool bShow)
        {
            if (setupStorage == null)
            {
                setupStorage = new SetupStorage(this);
                setupStorage.Dock = DockStyle.Fill;
            }
            if (bShow == true)
            {
                splitContainer1.Panel2.Controls.Add(setupStorage);
                setupStorage.StartStorage();
            }
            else
            {
                splitContainer1.Panel2.Controls.Remove(setupStorage);
                setupStorage.HideStorage();
            }
        }
        

        /// <summary>
        /// Schedule panel, same lifecycle, using StartSchedule and HideSchedule.
        /// </summary>
        public void ShowSetupSchedules(bool bShow)
        {
            if (setupSchedules == null)
            {
                setupSchedules = new SetupSchedules(this);
                setupSchedules.Dock = DockStyle.Fill;
            }
            if (bShow == true)
            {
                splitContainer1.Panel2.Controls.Add(setupSchedules);
                setupSchedules.StartSchedule();
            }
            else
            {
                splitContainer1.Panel2.Controls.Remove(setupSchedules);
                setupSchedules.HideSchedule();
            }
        }

        /// <summary>
        /// Network panel, same lifecycle; its menu handler selects it under the key "System".
        /// </summary>
        public void ShowSetupNetwork(bool bShow)
        {
            if (setupNetwork == null)
            {
                setupNetwork = new SetupNetwork(this);
                setupNetwork.Dock = DockStyle.Fill;
            }
            if (bShow == true)
            {
                splitContainer1.Panel2.Controls.Add(setupNetwork);
                setupNetwork.StartNetwork();
            }
            else
            {
                splitContainer1.Panel2.Controls.Remove(setupNetwork);
                setupNetwork.HideNetwork();
            }
        }
        /// <summary>
        /// Camera setting panel, same lifecycle, using StartCameraSetting and HideCameraSetting.
        /// </summary>
        public void ShowSetupCameraSetting(bool bShow)
        {
            if (setupCameraSetting == null)
            {
                setupCameraSetting = new SetupCameraSetting(this);
                setupCameraSetting.Dock = DockStyle.Fill;
            }
            if (bShow == true)
            {
                splitContainer1.Panel2.Controls.Add(setupCameraSetting);
                setupCameraSetting.StartCameraSetting();
            }
            else
            {
                splitContainer1.Panel2.Controls.Remove(setupCameraSetting);
                setupCameraSetting.HideCameraSetting();
            }
        }
        /// <summary>
        /// When shown, finds the camera whose Name equals treeText and passes its No to the panel.
        /// If several names match, the last one wins; if none does, m_nTreeTextIndex keeps its old
        /// value. The load source is then chosen: a server with positive CompanyID whose own name
        /// is treeText loads from the device over its web port with its stored credentials.
        /// Anything else loads from XML. Example: treeText "A" on server "A" with CompanyID 3 takes
        /// the device path, while a camera name under it takes the XML path.
        /// </summary>
        public void ShowSetupCameraCondition(bool bShow, string treeText)
        {
            if (setupCameraCondition == null)
            {
                setupCameraCondition = new SetupCameraCondition(this);
                setupCameraCondition.Dock = DockStyle.Fill;
            }
            if (bShow == true)
            {
                splitContainer1.Panel2.Controls.Add(setupCameraCondition);
                for(int i=0; i<SelectedServer.cameras.Count; i++)
                {
                    if(SelectedServer.cameras[i].Name == treeText)
                    {
                        setupCameraCondition.m_nTreeTextIndex = SelectedServer.cameras[i].No;
                    }
                }
                if (SelectedServer != null)
                {
                    if (SelectedServer.CompanyID > 0 &&
                        SelectedServer.Name == treeText)
                    {
                        setupCameraCondition.treeText = treeText;
                        setupCameraCondition.LoadDVRCameraCondition(SelectedServer.CompanyID,
                                SelectedServer.IP,
                                (int)SelectedServer.WebPort,
                                SelectedServer.ServerID,
                                SelectedServer.ServerPW);
                    }
                    else
                    {
                        setupCameraCondition.treeText = treeText;
                        setupCameraCondition.LoadXMLCameraCondition();
                    }
                }
            }
            else
            {
                splitContainer1.Panel2.Controls.Remove(setupCameraCondition);
                setupCameraCondition.HideCameraCondition();
            }
        }
        /// <summary>
        /// User panel, same lifecycle, using StartUser and HideUser.
        /// </summary>
        public void ShowSetupUser(bool bShow)
        {
            if (setupUser == null)
            {
                setupUser = new SetupUser(this);
                setupUser.Dock = DockStyle.Fill;
            }
            if (bShow == true)
            {
                splitContainer1.Panel2.Controls.Add(setupUser);
                setupUser.StartUser();
            }
            else
            {
                splitContainer1.Panel2.Controls.Remove(setupUser);
                setupUser.HideUser();
            }
        }

        /// <summary>
        /// Unlike the server panels, this one takes no owner, runs Initialize on every show and
        /// calls nothing when hidden.
        /// </summary>
        public void ShowSetupClientGeneral(bool bShow)
        {
            if (clientGeneral == null)
            {
                clientGeneral = new ClientGeneral();
                clientGeneral.Dock = DockStyle.Fill;
            }
            if (bShow == true)
            {
                splitContainer1.Panel2.Controls.Add(clientGeneral);
                clientGeneral.Initialize();
            }
            else
            {
                splitContainer1.Panel2.Controls.Remove(clientGeneral);
            }
        }

        /// <summary>
        /// The user list is pushed from userList on every show, so the panel reflects changes made
        /// while it was hidden.
        /// </summary>
        public void ShowSetupClientUsers(bool bShow)
        {
            if (clientUsers == null)
            {
                clientUsers = new ClientUsers();
                clientUsers.Dock = DockStyle.Fill;
            }

            if (bShow == true)
            {
                splitContainer1.Panel2.Controls.Add(clientUsers);
                clientUsers.SetUserList(userList);
            }
            else
            {
                splitContainer1.Panel2.Controls.Remove(clientUsers);
            }
        }

        // ------------------------------------------------------------------------------
        // setup menu event handler
        private void leftMenu1_Event_SetupDevice(object sender, EventArgs e)
        {
            #region "check permission"
            // The permission test uses SelectedServer as it stands before this click resolves a
            // new one.
            if (!CheckPermissionServer(SelectedServer, USER_ATB.serverSetDevice)) return;
            #endregion

            // TreeNode.ToString() yields "TreeNode: " plus the node text, so each server whose
            // name occurs anywhere in that string is assigned in turn. With names "Cam" and "Cam2"
            // both matching, the later one in serverList wins. With no match, the previous
            // SelectedServer stays.
            TreeViewEventArgs args = (TreeViewEventArgs)e;
            for (int i = 0; i < serverList.Count; i++)
            {
                if (args.Node.Parent.ToString().IndexOf(serverList[i].Name) >= 0)
                {
                    SelectedServer = serverList[i];
                }
            }

            if (SelectedServer.bConnected == false)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG2"));// "Not Connected Server!!!");
                return;
            }

            // ShowSetup(false) runs while m_strSelectedSetup still holds the previous key, then
            // the key is switched and ShowSetup(true) runs with the new one.
            ShowSetup(false);
            m_strSelectedSetup = "Device";
            ShowSetup(true);
        }
        private void leftMenu1_Event_SetupStorage(object sender, EventArgs e)
        {
            #region "check permission"
            // Same flow as the device handler, with the serverSetStorageInfo permission and the
            // "Storage" key.
            if (!CheckPermissionServer(SelectedServer, USER_ATB.serverSetStorageInfo)) return;
            #endregion

            TreeViewEventArgs args = (TreeViewEventArgs)e;
            for (int i = 0; i < serverList.Count; i++)
            {
                if (args.Node.Parent.ToString().IndexOf(serverList[i].Name) >= 0)
                {
                    SelectedServer = serverList[i];
                }
            }

            if (SelectedServer.bConnected == false)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG2"));// "Not Connected Server!!!");
                return;
            }
                        
            ShowSetup(false);
            m_strSelectedSetup = "Storage";
            ShowSetup(true);
        }
        private void leftMenu1_Event_SetupSchedules(object sender, EventArgs e)
        {
            #region "check permission"
            // Same flow, with the serverSetSchedule permission and the "Schedule" key.
            if (!CheckPermissionServer(SelectedServer, USER_ATB.serverSetSchedule)) return;
            #endregion

            TreeViewEventArgs args = (TreeViewEventArgs)e;
            for (int i = 0; i < serverList.Count; i++)
            {
                if (args.Node.Parent.ToString().IndexOf(serverList[i].Name) >= 0)
                {
                    SelectedServer = serverList[i];
                }
            }

            if (SelectedServer.bConnected == false)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG2"));// "Not Connected Server!!!");
                return;
            }

            ShowSetup(false);
            m_strSelectedSetup = "Schedule";
            ShowSetup(true);
            
        }
        private void leftMenu1_Event_SetupNetwork(object sender, EventArgs e)
        {
            #region "check permission"
            // Same flow, with the serverSetNetwork permission; the network panel is selected under
            // the key "System".
            if (!CheckPermissionServer(SelectedServer, USER_ATB.serverSetNetwork)) return;
            #endregion

            TreeViewEventArgs args = (TreeViewEventArgs)e;
            for (int i = 0; i < serverList.Count; i++)
            {
                if (args.Node.Parent.ToString().IndexOf(serverList[i].Name) >= 0)
                {
                    SelectedServer = serverList[i];
                }
            }

            if (SelectedServer.bConnected == false)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG2"));// "Not Connected Server!!!");
                return;
            }

            ShowSetup(false);
            m_strSelectedSetup = "System";
            ShowSetup(true);
        }
        private void leftMenu1_Event_SetupCameraSetting(object sender, EventArgs e)
        {
            #region "check permission"
            // Same flow, with the serverSetCameraInfo permission and the "CameraSetting" key.
            if (!CheckPermissionServer(SelectedServer, USER_ATB.serverSetCameraInfo)) return;
            #endregion

            TreeViewEventArgs args = (TreeViewEventArgs)e;
            for (int i = 0; i < serverList.Count; i++)
            {
                if (args.Node.Parent.ToString().IndexOf(serverList[i].Name) >= 0)
                {
                    SelectedServer = serverList[i];
                }
            }

            if (SelectedServer.bConnected == false)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG2"));// "Not Connected Server!!!");
                return;
            }

            ShowSetup(false);
            m_strSelectedSetup = "CameraSetting";
            ShowSetup(true);
        }

        private void leftMenu1_Event_SetupCameraCondition(object sender, TreeViewEventArgs e)
        {
            #region "check permission"
            // Servers with a positive CompanyID skip the permission test; all others need
            // serverSetCameraCondition.
            if (SelectedServer.CompanyID <= 0 && !CheckPermissionServer(SelectedServer, USER_ATB.serverSetCameraCondition)) 
                return;
            #endregion

            // Unlike the other handlers, this one compares whole node texts and stops at the first
            // match. A root node is matched as the server itself, and a deeper node by its
            // grandparent's text. The clicked node's text is kept in
            // m_strSetupCameraConditionTreeText.
            TreeViewEventArgs args = (TreeViewEventArgs)e;
            for (int i = 0; i < serverList.Count; i++)
            {
                if (args.Node.Parent == null)
                {
                    if (args.Node.Text.CompareTo(serverList[i].Name) == 0)
                    {
                        SelectedServer = serverList[i];
                        m_strSetupCameraConditionTreeText = args.Node.Text;
                        break;
                    }
                }
                else if (args.Node.Parent.Parent.Text.CompareTo(serverList[i].Name) == 0)
                {
                    SelectedServer = serverList[i];
                    m_strSetupCameraConditionTreeText = args.Node.Text;
                    break;
                }                
            }

            if (SelectedServer.bConnected == false)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG2"));// "Not Connected Server!!!");
                return;
            }

            ShowSetup(false);
            m_strSelectedSetup = "CameraCondition";
            ShowSetup(true);
        }
        private void leftMenu1_Event_SetupUser(object sender, EventArgs e)
        {
            #region "check permission"
            if (!CheckPermissionServer(SelectedServer, USER_ATB.serverSetUserAdmin)) return;
            #endregion

            TreeViewEventArgs args = (TreeViewEventArgs)e;
            for (int i = 0; i < serverList.Count; i++)
            {
                if (args.Node.Parent.ToString().IndexOf(serverList[i].Name) >= 0)
                {
                    SelectedServer = serverList[i];
                }
            }

            if (SelectedServer.bConnected == false)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG2"));// "Not Connected Server!!!");
                return;
            }           
            ShowSetup(false);
            m_strSelectedSetup = "User";
            ShowSetup(true);
        }
        
        // ------------------------------------------------------------------------------
        // WndProc
        protected override void WndProc(ref Message msg)
        {
            // Custom messages from the e-map and other windows are handled here before default
            // processing. Branches that end with break still reach base.WndProc. Branches that
            // return without calling it skip default processing: the duplicate live-view case and
            // the auth request. Exceptions are logged instead of leaving the window procedure.
            try
            {
                
                // ignore all message
                if (bNowClosing == true)
                {
                    // Once closing has started, no custom message is acted on; everything goes
                    // straight to default handling.
                    base.WndProc(ref msg);
                    return;
                }

                switch (msg.Msg)
                {
                    case 3030:          //AXM_EMAPMSG
                        // LParam 1 sets bFix; any other value clears it.
                        emapCtrl.bFix = (msg.LParam.ToInt32() == 1) ? true : false;
                        break;

                    case 3031:          //AXM_SELECTITEM
                        lock (this)
                        {
                            // WParam is read as a pointer to the server name string and LParam as
                            // the 1-based camera number.
                            string serverName = Marshal.PtrToStringAuto(msg.WParam);
                            int no = msg.LParam.ToInt32();

                            // bChangedCamera is raised only when the camera or server differs from
                            // the last selection; this branch never clears it.
                            if (emapCtrl.cameraNo != no ||
                                emapCtrl.serverName != serverName)
                            {
                                emapCtrl.bChangedCamera = true;
                            }

                            emapCtrl.cameraNo = no;
                            emapCtrl.serverName = serverName;

                            Camera c = GetCameraByServerByNo(serverName, no);
                            if (c != null)
                            {
                                // Sets bit No-1 of ThirdMask: camera 5 sets bit 4 (value 16). The
                                // whole updated mask is then sent to that server. Camera numbers 1
                                // to 64 map to distinct bits.
                                c.server.ThirdMask |= (UInt64) ((UInt64)1 << (c.No - 1));
                                netCmd.SendSelectChannel(c.server);
                            }
                            DebugView.Out(String.Format("emap message! {0}: {1}->{2}", msg.Msg, emapCtrl.serverName, emapCtrl.cameraNo));
                        }
                        break;
                    case 3032:          //AXM_UNSELECTITEM
                        lock (this)
                        {
                            string serverName = Marshal.PtrToStringAuto(msg.WParam);
                            int no = msg.LParam.ToInt32();
                            Camera c = GetCameraByServerByNo(serverName, no);

                            // The e-map selection is cleared whether or not the camera lookup
                            // succeeded.
                            emapCtrl.serverName = null;
                            emapCtrl.cameraNo = -1;

                            DebugView.Out(String.Format("emap message! {0}", msg.Msg));

                            if (c != null)
                            {
                                // to avoid the duplication running instant player.
                                if (liveOneForm != null && liveOneForm.ServerName == c.server.Name &&
                                    liveOneForm.CamNo == c.No)
                                    return;

                                // Clears only that camera's bit: camera 5 gives mask 16, and
                                // ANDing with ~mask leaves all other bits alone. The early return
                                // above leaves the bit set while the single live view shows that
                                // camera.
                                UInt64 mask = (UInt64)((UInt64)1 << (c.No - 1));
                                c.server.ThirdMask &= ~mask;
                                netCmd.SendSelectChannel(c.server);
                            }
                        }
                        break;



                    case 3033:          //WM_RUNLIVE_EVENT
                        lock (this)
                        {
                            string name = Marshal.PtrToStringAuto(msg.WParam);
                            // WParam is read as a name string and handed to RunLiveOneForm under
                            // the form lock.
                            RunLiveOneForm(name);
                        }
                        break;

                    case 4024:
                        lock (this)
                        {
                            string str = Marshal.PtrToStringAuto(msg.WParam);
                            // WParam is read as a string and handed to RunInstantPlayer under the
                            // form lock.
                            RunInstantPlayer(str);
                        }
                        break;
                    case 4025:
                        emapCtrl.bReady = true;
                        break;

                    case 4027:          //AXM_ALARMACTION
                        {
                            string str = Marshal.PtrToStringAuto(msg.WParam);
                            // WParam holds fields separated by ';': the first is passed as the
                            // server, the second as the camera, e.g. "S1;2" looks up ("S1", "2").
                            // A string without ';' makes s[1] throw, which the catch logs.
                            string[] s = str.Split(';');

                            Camera c = GetCameraByServer(s[0], s[1]);
                            if (c != null)
                            {
                                SetAlarmAction(c, true);
                            }
                        }
                        break;
                    case 4028:          //AXM_ALARMCLEAR
                        {
                            string str = Marshal.PtrToStringAuto(msg.WParam);
                            string[] s = str.Split(';');

                            // Same string format as the alarm action, here switching the alarm
                            // action off.
                            Camera c = GetCameraByServer(s[0], s[1]);
                            if (c != null)
                            {
                                SetAlarmAction(c, false);
                            }
                        }
                        break;

                    case 4029:          //WM_CLOSE_LIVEONE
                        // Closing the live view also resets the e-map button and menu item to the
                        // unchecked image and state.
                        if (liveOneForm != null)
                            liveOneForm.Close();

                        // when sent from liveone form
                        tsBtnEmap.Image = Image.FromFile(this.NVRCLIENT_SKINSPATH + "tsBtnEmap.png");
                        tsBtnEmap.Checked = false;

                        eMapToolStripMenuItem.Image = Image.FromFile(this.NVRCLIENT_SKINSPATH + "tsBtnEmap.png");
                        eMapToolStripMenuItem.Checked = false;
                        break;

                    case 4030:          //WM_REQUESTAUTH
                        // Both returns in this branch skip base.WndProc; only a passing
                        // CheckAuth(0) reaches the break.
                        if (bNowClosing == true)
                            return;
                        DebugView.Out("Request auth......................");
                        if (CheckAuth(0) == false)	return;

                        
                        break;

                    case Win32API.WM_COPYDATA:      // server list refresh message
                        {
                            Win32API.COPYDATASTRUCT data = (Win32API.COPYDATASTRUCT)msg.GetLParam(typeof(Win32API.COPYDATASTRUCT));
                            Win32API.COPYDATASTRUCT nn = (Win32API.COPYDATASTRUCT)Marshal.PtrToStructure(msg.LParam, typeof(Win32API.COPYDATASTRUCT));

                            // A dwData of 1230 rebuilds the server list. The lpData codes are
                            // tested separately, so one message can trigger both.
                            if ((int)data.dwData == 1230)
                            {
                                InitServerList();
                            }

                            // Codes 101 to 103 log the finished add, edit or remove on the device
                            // panel and call buttonEnable(0); code 201 restarts the storage panel.
                            if (data.lpData == "101")
                            {
                                this.setupDevice.LogPrint(" Add ok");
                                this.setupDevice.buttonEnable(0);
                            }
                            else if (data.lpData == "102") {
                                this.setupDevice.LogPrint(" Edit ok");
                                this.setupDevice.buttonEnable(0);
                                } 
                            else if (data.lpData == "103") {
                                this.setupDevice.LogPrint(" Remove ok");
                                this.setupDevice.buttonEnable(0);
                                }
                            if (data.lpData == "201")
                            {
                                setupStorage.StartStorage();
                            }
                        }
                        break;

                    case 0x0020:        //WM_SETCURSOR
                        // Any cursor update over the form brings the toolbar back and resets
                        // nShowMenuCount to 0, unless the menu is fixed or the view is full
                        // screen.
                        if (bFixedMenu == true || bFullScreen == true)
                            break;
                        ShowMenuToolBar(true);
                        nShowMenuCount = 0;
                        break;

                    case Win32API.WM_DISPLAYCHANGE:
                        DebugView.Out(String.Format("WM_DISPLAYCHANGE <<<<<<<<<<<<< wparam {0} lparam {1} >>>>>>>>>>>", msg.WParam, msg.LParam));
                        break;

                    case Win32API.WM_DEVICECHANGE:
                        DebugView.Out(String.Format("WM_DEVICECHANGE <<<<<<<<<<<<<  wparam {0} lparam {1} >>>>>>>>>>>", msg.WParam, msg.LParam));
                        break;
                    case Win32API.WM_POWERBROADCAST:
                        DebugView.Out("WM_POWERBROADCAST  ......................................");
                        // Suspend query and suspend are only logged; the message still goes on to
                        // default handling.
                        if (msg.WParam == new IntPtr(Win32API.PBT_APMQUERYSUSPEND))
                        {
                            DebugView.Out("WM_POWERBROADCAST  PBT_APMQUERYSUSPEND................");
                        }
                        else if (msg.WParam == new IntPtr(Win32API.PBT_APMSUSPEND))
                        {
                            DebugView.Out("WM_POWERBROADCAST  PBT_APMSUSPEND................");
                        }
                        break;

                    default:
                        break;
                }

                base.WndProc(ref msg);
            }
            catch (System.Exception Ex)
            {
                // An exception thrown before the end of the try block also skips base.WndProc for
                // that message.
                DebugView.Out(Ex.Message + Environment.NewLine + Ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the first line of NVRClient\WebSite.txt under NVR_PATH that contains "http"
        /// anywhere. A missing file returns silently. A file with no such line sends an empty
        /// string to runExplore, and read errors are logged.
        /// </summary>
        private void tsBtnDALTALINLogo_Click(object sender, EventArgs e)
        {
            if (File.Exists(Path.Combine(NVR_PATH, "NVRClient", "WebSite.txt")) == false)
                return;
            try
            {
                string str = "";
                using (StreamReader file = new StreamReader(Path.Combine(NVR_PATH, "NVRClient", "WebSite.txt")))
                {
                    string line;
                    while ((line = file.ReadLine()) != null)
                    {
                        if (line.IndexOf("http") >= 0)
                        {
                            str = line;
                            break;
                        }
                    }
                }
                runExplore(str);
                
            }
            catch (Exception Ex)
            {
                DebugView.Out(Ex.Message + Environment.NewLine + Ex.StackTrace);
            }
        }

        /// <summary>
        /// The panomorph control is hidden first. In embedded mode the browser comes from the
        /// InternetExplorer.Application COM ProgID, with address bar, menu bar and toolbar off, and
        /// is brought to the foreground. If the ProgID is not registered or the cast fails, nothing
        /// opens. Otherwise iexplore.exe is started with the url as its argument.
        /// </summary>
        void runExplore(string url)
        {
            Program.mainWnd.ShowPanomorphCtrl(false);

            if (Program.mainWnd.setup.bEmbeddedType == true)
            {
                Type IEType = Type.GetTypeFromProgID("InternetExplorer.Application");
                if (IEType != null)
                {

                    SHDocVw.InternetExplorer ie = Activator.CreateInstance(IEType) as SHDocVw.InternetExplorer;

                    if (ie != null)
                    {
                        // Navigate2 takes its arguments by ref as objects, so the url and an empty
                        // string are boxed into locals, and the one empty object fills all four
                        // optional arguments.
                        object a = string.Empty, b = url;
                        ie.AddressBar = false;
                        ie.MenuBar = false;
                        ie.ToolBar = 0;
                        ie.Visible = true;
                        ie.Navigate2(ref b, ref a, ref a, ref a, ref a);
                        Program.SetForegroundWindow(ie.HWND);
                        
                    }

                }
            }
            else
            {
                System.Diagnostics.Process.Start("iexplore.exe", url);
            }            
        }

        private void tsbViewMode_Click(object sender, EventArgs e)
        {            
            if (LoginUser == null)
                return;
            try
            {
                //set default rotate  
                if (m_nRotateTime != 0)
                {
                    // An active rotation is reset to 0 before the layout changes.
                    rotate(0, true);
                }
                Program.mainWnd.bLoadFirstLastScreen = false;
                ToolStripButton b = (ToolStripButton)sender;
                // The layout number comes from the clicked button's Tag: a Tag of "4" passes 4 as
                // the sender argument of the layout handler. A non-numeric Tag throws after the
                // rotation reset has already happened, and the error is logged.
                int nLayoutType = Int32.Parse(b.Tag.ToString());
                viewModeForm_Event_SelectedLayout(nLayoutType, e);
            }
            catch (Exception Ex)
            {
                DebugView.Out(Ex.Message + Environment.NewLine + Ex.StackTrace);
            }
        }

        /// <summary>
        /// Steps the form's fade on each tick. While aniShow is false opacity drops by 0.02; once
        /// it falls below 0.5 the form is shown and aniShow turns true, and it then rises by 0.01
        /// per tick. Starting at 0.9, about 21 ticks bring it below 0.5, and then about 50 more
        /// bring it back. The Opacity setter clamps values above 1 to 1, which lets the equality
        /// test end the animation through EndAnimationEffect.
        /// </summary>
        private void timer_animation_Tick(object sender, EventArgs e)
        {
            if (this.Opacity != 1)
            {
                if (Opacity < 0.5)
                {
                    aniShow = true;
                    this.Show();
                }

                if (aniShow == false)
                {
                    this.Opacity -= 0.02;
                }
                else
                {
                    this.Opacity += 0.01;
                }
            }
            else
            {
                EndAnimationEffect();
            }
        }
    }
}
