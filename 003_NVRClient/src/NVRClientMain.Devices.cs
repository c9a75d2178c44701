/*
 * Drives the main window's device-facing actions: connecting and disconnecting relay servers,
 * looking up cameras, and sending numbered relay commands for alarms, thumbnails and emergency
 * recording. It also handles camera status packets from the network layer, opens the search view,
 * the e-map, and helper programs and forms. Most actions read or change the shared serverList,
 * each Server's cameras and bit masks, and curMenu, which decides which modes act at all.
 * ConnectServer runs DoConnectProc on a new thread. The packet handlers find their camera through
 * GetCameraBySockAndNo using a zero-based channel number.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Diagnostics;

using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using NVRClient.EMap;

namespace NVRClient
{
    public partial class NVRClientMain : System.Windows.Forms.Form
    {

        #region EventViewer





        private void CreateEmap()
        {
            // The e-map is built from the server list XML under NVR_REMOTEPATH and is owned by the
            // main window handle, not this form's handle.
            string FilePath = NVR_REMOTEPATH + "ServerList_root.xml";

            IntPtr hWnd = Program.mainWnd.Handle;
            emapCtrl.bShow = true;
            EMapCtrl.CreateEMap(hWnd, FilePath);
        }



        /// <summary>
        /// Finds a server by matching Name, IP and Port together. If nothing matches, the loop runs
        /// to the end and returns serverList.Count, so callers must range-check the result; an
        /// empty list gives 0.
        /// </summary>
        public int GetServerIndex(Server.Server s)
        {
            int i = 0;

            for (i = 0; i < this.serverList.Count; i++)
            {
                if (this.serverList[i].Name == s.Name && this.serverList[i].IP == s.IP && this.serverList[i].Port == s.Port)
                {
                    break;
                }
            }

            return i;
        }

        private void eventViewerToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // Without the EventViewer permission nothing is created or shown.
            if (CheckPermission(curUser, FuncName.EventViewer) == false)
            {
                return;
            }

            if (m_imvCtrlForm != null)
            {
                this.ShowPanomorphCtrl(false);
            }

            // The viewer is created with this form's handle and then opened with authority 1 and
            // show flag 1.
            EventViewer.CreateEventViewer(this.Handle);
            EventViewer.SetAuthority(1);
            EventViewer.ShowEventViewer(1);


        }


        /// <summary>
        /// Runs on the worker thread started by ConnectServer. On each pass it connects
        /// auto-connect servers that are not yet connected, links search media, and refreshes
        /// cameras whose video size is still unknown. It returns at once when the main window is
        /// missing or NetworkStatus reports no network. Any exception stops the remaining servers
        /// and is only logged.
        /// </summary>
        public void DoConnectProc()
        {


            if (Program.mainWnd == null || !NetworkStatus.IsNetworkAvailable())
                return;

            // A missing NVRNetWrapper.dll is only logged; the connect pass still goes ahead.
            if (Module.IsModuleLoaded("NVRNetWrapper.dll") == false)
            {
                DebugView.Out("Moudle Failed 3. NVRNetWrapper");
            }

            try
            {

                DebugView.Out("DoConnectProc start....");

                foreach (Server.Server s in Program.mainWnd.serverList)
                {
                    DebugView.Out("Try connecting DoConnectProc Server...." + s.Name + " || Connected :" + s.bConnected + " || bAutoConnect :" + s.bAutoConnect + " || bUserDisconnect :" + s.bUserDisconnect);
                    // A server is skipped if auto-connect is off or the user disconnected it. It
                    // is also skipped if it is already connected, its authentication was rejected,
                    // or there is no netCmd to connect with.
                    if (s.bAutoConnect && !s.bConnected && Program.mainWnd.netCmd != null && !s.IsAuthReject && !s.bUserDisconnect)
                    {

                        // The status 1 set here for the server named "LocalServer" is raised to 2
                        // further down once that server reports bConnected.
                        if (this.displayLive != null && s.Name == "LocalServer")
                        {
                            this.displayLive.setDisplayStatus(1);
                        }

                        if (s.bUserDisconnect == false)
                        {
                            DebugView.Out("DoConnectProc Server1...." + "start " + s.Name);

                            // CompanyID 0 always connects. IDs of 1000 and above connect only
                            // while curMenu is "Site" or "Setup". IDs from 1 to 999 are not
                            // connected here.
                            if (s.CompanyID == 0)
                            {
                                Program.mainWnd.netCmd.Init_RelayServerOne(s);
                            }
                            else if (s.CompanyID >= 1000)
                            {
                                if (curMenu == "Site" || curMenu == "Setup")
                                { // used only live mode.
                                    Program.mainWnd.netCmd.Init_RelayServerOne(s);
                                }
                            }


                            DebugView.Out("DoConnectProc Server1...." + "end " + s.Name);
                        }
                    }

                    // In the Search menu, an auto-connect server with CompanyID 0 that has no
                    // media connection makes the search view reconnect media. This happens once
                    // for each such server in the loop.
                    if (s.CompanyID == 0 && s.bAutoConnect && !s.bMediaConnected && curMenu == "Search" && !s.IsAuthReject)
                    {
                        displaySearch.ConnectServersWithMedia();
                    }

                    if (s.bConnected && s.cameras != null)
                    {
                        DebugView.Out("DoConnectProc Server2..." + "start " + s.Name);
                        bool bNeedRefresh = false;
                        // One connected camera with a zero OrgWidth or OrgHeight is enough to flag
                        // the server; the loop stops at the first one.
                        foreach (Camera cam in s.cameras)
                        {
                            if (cam.Connected)
                            {
                                if (cam.OrgHeight == 0 || cam.OrgWidth == 0)
                                {
                                    bNeedRefresh = true;
                                    break;
                                }
                            }
                        }

                        // The refresh command "1204" is sent at most once per server per pass, and
                        // only while the Site menu is active.
                        if (bNeedRefresh && this.curMenu.Equals("Site"))
                        {
                            Program.mainWnd.netCmd.Send_RelayCommand(s, "1204");
                        }

                        if (this.displayLive != null && s.Name == "LocalServer")
                        {
                            this.displayLive.setDisplayStatus(2);
                        }

                        DebugView.Out("DoConnectProc Server2..." + "end " + s.Name);
                    }

                }
            }
            catch (Exception ex)
            {
                DebugView.Out("DoConnectProc end1 ....");
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }

            DebugView.Out("DoConnectProc end2 ....");

        }


        #endregion

        #region Mouse events

        /// <summary>
        /// Clearing the reference lets the next request build a new log window instead of reusing a
        /// closed one.
        /// </summary>
        private void showLog_FormClosed(object sender, FormClosedEventArgs e)
        {
            showLog = null;
        }
        #endregion

        #region Search


        /// <summary>
        /// Shows or hides the search view in the right panel. The view is built once and kept
        /// across toggles; only its Controls membership and visibility change. On show it stops
        /// rotation, closes the instant player, and picks the first server if none is selected. It
        /// also disables several toolbar buttons and connects media.
        /// </summary>
        private void ShowSearch(bool bShow)
        {
            // All camera checkboxes in the left tree are cleared on both show and hide.
            this.leftMenu1.TreeViewCamera_CheckAll(false);

            this.Cursor = Cursors.WaitCursor;

            if (displaySearch == null)
            {
                // The view is created hidden with MAX_SEARCH_CH channels, and its full-screen,
                // focus and stop events are wired here. Because of that, repeated toggles do not
                // subscribe the handlers again.
                displaySearch = new DisplaySearch();
                displaySearch.SetMaxCamera(MAX_SEARCH_CH);
                displaySearch.Hide();
                displaySearch.Dock = System.Windows.Forms.DockStyle.Fill;
                displaySearch.ResumeLayout();
                displaySearch.Set_ClientMain(this);
                displaySearch.Event_FullScreen += new EventHandler(displaySearch_Event_FullScreen);
                displaySearch.Event_FocusCamera += new EventHandler(displaySearch_Event_FocusCamera);
                displaySearch.Event_StopNotified += new EventHandler(displaySearch_Event_StopNotified);
            }
            if (bShow)
            {
                // A nonzero m_nRotateTime means rotation is running, so it is stopped before
                // search opens.
                if (m_nRotateTime != 0)
                {
                    rotate(0, false);
                }

                Program.mainWnd.InstantPlayerExit();

                if (SelectedServer == null)
                    SelectedServer = (this.serverList.Count > 0)? this.serverList[0] : null;

                DebugView.Out(DebugView.LOG_TYPE.OPENCLOSEAPP, "IDS_APPOPEN", "Search");

                // With 16 or fewer search channels, the 25-, 32-, 36- and 64-view layout buttons
                // are hidden.
                if (MAX_SEARCH_CH <= 16)
                {
                    tsb25View.Visible = false;
                    tsb32View.Visible = false;
                    tsb36View.Visible = false;
                    tsb64View.Visible = false;
                }

                tsBtnAddServer.Enabled = false;
                tsBtnEmap.Enabled = false;
                tsBtnEmergency.Enabled = false;
                tsBtnMenu.Enabled = false;

                this.splitContainer1.Panel2.Controls.Add(this.displaySearch);
                displaySearch.Show();
                displaySearch.SetServerList(serverList);

                displaySearch.ConnectServersWithMedia();
                displaySearch.ResetTitle();

                // m_bReInitSearch is set in the hide branch, so every show after the first one
                // re-initialises the search view's thread.
                if (m_bReInitSearch)
                    displaySearch.Thread_Reinit();

                this.tsBtnSearch.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnSearch_2.png");
            }
            else
            {
                ShowPanomorphCtrl(false);

                DebugView.Out(DebugView.LOG_TYPE.OPENCLOSEAPP, "IDS_APPCLOSE", "Search");

                // Marks the view for re-initialisation on the next show, since Close is called on
                // it here while the object itself is kept.
                m_bReInitSearch = true;
                displaySearch.Close();
                leftMenu1.ResetCalendar();

                leftMenu1.ClearTvSearch();

                this.splitContainer1.Panel2.Controls.Remove(this.displaySearch);

                this.tsBtnSearch.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnSearch.png");

                // The 3-unit wait is skipped when the application is shutting down (bNowClosing).
                if (!bNowClosing)
                    Utils.Waiting(3);
            }

            this.tsBtnSearch.Checked = bShow;
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The sender is the focused camera. The panomorph control is shown only for a camera that
        /// uses IMV and is open; otherwise the control's camera is cleared and the control hidden.
        /// </summary>
        void displaySearch_Event_FocusCamera(object sender, EventArgs e)
        {
            Camera cam = (Camera)sender;

            if (cam != null && cam.bUseIMV == true && cam.OpenCamera == true)
            {
                if (m_imvCtrlForm != null)
                {
                    this.m_imvCtrlForm.setCamera((Camera)sender);
                }
                this.ShowPanomorphCtrl(true);
            }
            else
            {
                if (m_imvCtrlForm != null)
                {
                    this.m_imvCtrlForm.setCamera(null);
                }

                this.ShowPanomorphCtrl(false);
            }

        }

        /// <summary>
        /// Search full screen goes through the same handler as live view.
        /// </summary>
        void displaySearch_Event_FullScreen(object sender, EventArgs e)
        {
            displayLive_Event_FullScreen(sender, e);
        }

        #endregion

        #region Calendar Func
        public void Reset_Calendar()
        {
            leftMenu1.ResetCalendar();
        }

        public void ClearSelectionCalendar()
        {
            leftMenu1.ClearSelectionCalendar();
            // 캘린다에 날짜만 선택해제하고 , 데이탑은 그대로 놔둔다.
        }


        /// <summary>
        /// byDay is passed through to the left menu's calendar for the given year and month.
        /// </summary>
        public void MarkingCalendar(int nYear, int nMonth, byte[] byDay)
        {
            leftMenu1.MarkingCalendar(nYear, nMonth, byDay);
        }

        public void SelectDate(DateTime dt)
        {
            leftMenu1.SelectDate(dt);
        }
        #endregion


        public void SetControlStop()
        {
            leftMenu1.SetControlStop();
        }

        public void DisableControl(int cid)
        {
            leftMenu1.DisableControl(cid);
        }

        /// <summary>
        /// Each call starts a new thread, so overlapping calls can run DoConnectProc at the same
        /// time. The Thread is not marked as a background thread.
        /// </summary>
        public void ConnectServer()
        {
            Thread t = new Thread(new ThreadStart(DoConnectProc));
            t.Start();
        }

        /// <summary>
        /// Collects connected servers that have a camera list first, then closes each through
        /// netCmd. A failure ends the remaining closes and is only logged.
        /// </summary>
        public void DisconnectServer()
        {
            try
            {
                DebugView.Out(string.Format("DisconnectServer Start"));
                List<Server.Server> listServer = new List<Server.Server>();

                foreach (Server.Server s in serverList)
                {
                    if (s != null)
                    {
                        if (s.cameras != null)
                        {
                            if (s.bConnected == true)
                            {
                                listServer.Add(s);
                            }
                        }
                    }
                }

                for (int i = 0; i < listServer.Count; i++)
                {
                    DebugView.Out(string.Format("DisconnectServer {0} - {1}", i, listServer[i].Name));
                    netCmd.Close_RelayServerOne(listServer[i]);
                }
                DebugView.Out(string.Format("DisconnectServer End"));
                DebugView.Out(string.Format("DisconnectServer End"));
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #region Stop Consoles
        /// <summary>
        /// strParam is "server;camera;x;y"-style, split on ';'. The first two fields locate the
        /// camera, and fields 2 and 3 are passed through to InstantPlayer unchanged. Fewer than
        /// four fields throws before the try block.
        /// </summary>
        public void RunInstantPlayer(string strParam)
        {
            string[] split = strParam.Split(';');

            Camera cam = GetCameraByServer(split[0], split[1]);

            if (cam == null)
            {
                DebugView.Out(string.Format("Failed to run instantplayer --->{0}", strParam));
                return;
            }

            try
            {
                Program.mainWnd.ShowPanomorphCtrl(false);
                // The argument string is "Remote <No> <IP> <Port> <field2> <field3>", and the
                // company ID, server ID and ServerPW are appended. The logged copy leaves out
                // ServerPW.
                string strArg = string.Format("Remote {0} {1} {2} {3} {4}", cam.No, cam.server.IP, cam.server.Port, split[2], split[3]);
                string strLog = strArg + string.Format(" {0} {1}", cam.server.CompanyID, cam.server.ServerID);
                strArg += string.Format(" {0} {1} {2}", cam.server.CompanyID, cam.server.ServerID, cam.server.ServerPW);

                // Every started process is kept in m_listInstantPlayer.
                m_listInstantPlayer.Add(System.Diagnostics.Process.Start(NVR_PROGRAM_PATH + "InstantPlayer.exe", strArg));
                DebugView.Out(strLog);
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens one reusable live-view form for the camera named in "server;camera;x;y". The form
        /// is created once and reused; its FormClosed handler is attached only when it is created.
        /// </summary>
        public void RunLiveOneForm(string strParam)
        {
            try
            {
                if (liveOneForm == null)
                {
                    DebugView.Out("liveOneForm = new LiveOneForm().........");
                    liveOneForm = new LiveOneForm();
                    // Ready stays false while the form is being reconfigured and is set true only
                    // after Show.
                    liveOneForm.Ready = false;
                    liveOneForm.FormClosed += new FormClosedEventHandler(liveOneForm_FormClosed);
                }
                string[] split = strParam.Split(';');
                liveOneForm.ServerName = split[0];
                liveOneForm.CamName = split[1];

                Camera cam = GetCameraByServer(split[0], split[1]);

                if (cam == null)
                {
                    DebugView.Out(string.Format("Failed to run LiveOneForm --->{0}", strParam));
                    // On a lookup miss, ServerName and CamName have already been changed, but the
                    // form is not shown.
                    return;
                }

                // Sets the camera's bit in ThirdMask (camera No 5 sets bit 4, 0x10) and then sends
                // the updated channel selection to the server.
                cam.server.ThirdMask = cam.server.ThirdMask | (((ulong)1) << (cam.No - 1));
                netCmd.SendSelectChannel(cam.server);

                liveOneForm.CamNo = cam.No;

                liveOneForm.Show();
                liveOneForm.Ready = true;
                liveOneForm.TopMost = true;
                // Fields 2 and 3 are the screen position; a non-numeric value throws
                // FormatException, which is caught and logged below.
                liveOneForm.Location = new Point(int.Parse(split[2]), int.Parse(split[3]));
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        #endregion

        /// <summary>
        /// Returns the first camera whose server Name and camera Name both match, or null.
        /// Duplicate names resolve to the earliest server in serverList.
        /// </summary>
        public Camera GetCameraByServer(string serv, string cam)
        {
            if (serverList == null || serverList.Count == 0) return null;
            foreach (Server.Server s in serverList)
            {
                if (s.cameras != null)
                {
                    foreach (Camera c in s.cameras)
                    {
                        if (s.Name == serv && c.Name == cam)
                        {
                            return c;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetCameraByServer but matches the one-based camera No instead of the
        /// name.
        /// </summary>
        public Camera GetCameraByServerByNo(string serv, int cam)
        {
            if (serverList == null || serverList.Count == 0) return null;
            foreach (Server.Server s in serverList)
            {
                if (s.cameras != null)
                {
                    foreach (Camera c in s.cameras)
                    {
                        if (s.Name == serv && c.No == cam)
                        {
                            return c;
                        }
                    }
                }
            }

            return null;
        }


        public void SetSensorStatus(Camera c, bool bStatus)
        {
            leftMenu1.SetSensorStatus(c, bStatus);
        }

        /// <summary>
        /// Alarm state reaches the tree only in the Site menu; in other menus the call is ignored.
        /// </summary>
        public void SetAlarmStatus(Camera c, bool bStatus)
        {
            if (this.curMenu.Equals("Site") && c != null)
            {
                leftMenu1.SetAlarmStatus(c, bStatus);
            }
        }
        /// <summary>
        /// Sends "1206" plus the camera number, then ",1" or ",0": camera 3 switched on gives
        /// "12063,1". Unlike the overload below, only netCmd is checked, so c and c.server must be
        /// non-null.
        /// </summary>
        public void SetAlarmAction(Camera c, bool bStatus)
        {
            if (netCmd == null) return;

            string strCmd = string.Format("{0}{1}", 1206, c.No);

            if (bStatus)
            {
                strCmd += ",1";
            }
            else
            {
                strCmd += ",0";
            }

            netCmd.Send_RelayCommand(c.server, strCmd);
        }

        /// <summary>
        /// Same command built from an explicit server and number, for callers without a Camera
        /// object; a null server is ignored.
        /// </summary>
        public void SetAlarmAction(Server.Server s, int No, bool bStatus)
        {
            if (netCmd == null || s == null) return;

            string strCmd = string.Format("{0}{1}", 1206, No);

            if (bStatus)
            {
                strCmd += ",1";
            }
            else
            {
                strCmd += ",0";
            }

            netCmd.Send_RelayCommand(s, strCmd);
        }

        /// <summary>
        /// Sends "1207" followed by each camera's number, for example "12074" for camera 4. It
        /// sleeps 10 ms after each send, so the calling thread is blocked for about 10 ms per
        /// camera.
        /// </summary>
        public void GetThumbnailImage(Server.Server s)
        {
            if (netCmd == null || s == null || s.cameras == null) return;

            foreach (Camera c in s.cameras)
            {
                string strCmd = "1207" + ((int)c.No);

                netCmd.Send_RelayCommand(s, strCmd);

                System.Threading.Thread.Sleep(10);
            }
        }

        #region Emergency Viewing
        private void tsBtnEmergency_Click(object sender, EventArgs e)
        {
            if (LoginUser == null)
            {
                return;
            }

            // All 32 bits set means every channel records; zero turns all of them off.
            uint nMask = 0xffffffff;

            // The new state is the opposite of the button's current check, so each click toggles
            // it.
            bool bEmergency = !tsBtnEmergency.Checked;

            if (bEmergency)
            {
                nMask = 0xffffffff;
            }
            else
            {
                nMask = 0x00000000;
            }

            // The mask is written as eight hex digits after "1208": "1208FFFFFFFF" to turn on and
            // "120800000000" to turn off.
            string strCmd = string.Format("{0}{1}", 1208, nMask.ToString("X8"));

            foreach (Server.Server s in serverList)
            {
                if (s.bConnected)
                {
                    // Only connected servers with CompanyID below 1000 get the command, the stored
                    // mask and the per-camera Emergency flag.
                    if (s.CompanyID < 1000)
                    {
                        s.EmergencyMask = nMask;
                        netCmd.Send_RelayCommand(s, strCmd);

                        if (s.cameras != null)
                        {
                            foreach (Camera c in s.cameras)
                            {
                                c.Emergency = bEmergency;
                            }
                        }
                    }
                }
            }

            this.tsBtnEmergency.Checked = bEmergency;

            if (bEmergency)
            {
                DebugView.Out(DebugView.LOG_TYPE.CONFIG, "IDS_EMERGENCY_REC_ALL", " ");
                this.tsBtnEmergency.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmergency_2.png");
            }
            else
            {
                DebugView.Out(DebugView.LOG_TYPE.CONFIG, "IDS_EMERGENCY_NOREC_ALL", " ");
                this.tsBtnEmergency.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmergency.png");
            }
        }

        /// <summary>
        /// Updates the button, its image and the log without sending any command. This keeps the
        /// toolbar in step when emergency state changes from elsewhere.
        /// </summary>
        public void SetCheckBtnEmergency(bool bChecked)
        {
            this.tsBtnEmergency.Checked = bChecked;

            if (bChecked)
            {
                DebugView.Out(DebugView.LOG_TYPE.CONFIG, "IDS_EMERGENCY_REC_ALL", " ");
                this.tsBtnEmergency.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmergency_2.png");
            }
            else
            {
                DebugView.Out(DebugView.LOG_TYPE.CONFIG, "IDS_EMERGENCY_NOREC_ALL", " ");
                this.tsBtnEmergency.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmergency.png");
            }
        }

        /// <summary>
        /// Changes one camera's bit in its server's EmergencyMask and resends the whole mask.
        /// Camera 3 gives bit 0x4; with an old mask of 0x1, turning it on gives 0x5 and
        /// "120800000005". The mask is updated even when the server is offline, but it is sent only
        /// when the server is connected.
        /// </summary>
        public void SetEmergencyRecording(Camera c)
        {
            try
            {
                uint nMask = (uint)(1 << (c.No - 1));
                if (c.Emergency)
                {
                    c.server.EmergencyMask |= nMask;
                }
                else
                {
                    c.server.EmergencyMask &= ~((uint)nMask);
                }

                string strCmd = string.Format("{0}{1}", 1208, c.server.EmergencyMask.ToString("X8"));

                if (c.server.bConnected)
                {
                    netCmd.Send_RelayCommand(c.server, strCmd);
                }
                DebugView.Out(string.Format(" {0}", strCmd));
                if (c.Emergency)
                {
                    DebugView.Out(DebugView.LOG_TYPE.CONFIG, "IDS_EMERGENCY_REC", c.Name);
                }
                else
                {
                    DebugView.Out(DebugView.LOG_TYPE.CONFIG, "IDS_EMERGENCY_NOREC", c.Name);
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }


        #endregion

        #region Menu

        private void systemInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (LoginUser == null)
            {
                return;
            }

            if (m_imvCtrlForm != null)
            {
                this.ShowPanomorphCtrl(false);
            }

            // SystemInfo.exe is started only when no window titled "SystemInfo" exists, so a
            // second click does not open another copy.
            IntPtr hWnd = AUDIO_DATA.FindWindow(null, "SystemInfo");
            if (hWnd == IntPtr.Zero)
            {
                try
                {
                    Process.Start(Program.mainWnd.NVR_PROGRAM_PATH + "SystemInfo.exe");
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }
        #endregion

        #region Authority


        /// <summary>
        /// Called from other threads. Invoke runs it again on the UI thread and blocks until it
        /// finishes; true restores the default cursor and false shows the wait cursor.
        /// </summary>
        public void CursorEable(bool bFlag)
        {
            if (this.InvokeRequired)
            {
                CursorEable_invoked fn = new CursorEable_invoked(CursorEable);
                this.Invoke(fn, new object[] { bFlag });
                return;
            }

            if (bFlag)
            {
                this.Cursor = Cursors.Default;
            }
            else
            {
                this.Cursor = Cursors.WaitCursor;
            }
        }


        /// <summary>
        /// Enables or disables the main toolbar buttons and the left menu together. This includes
        /// the left menu's setup-tree mouse-click flag.
        /// </summary>
        public void MainControlEnable(bool bEnable)
        {
            tsBtnLive.Enabled = bEnable;
            tsBtnSearch.Enabled = bEnable;

            tsBtnExit.Enabled = bEnable;
            tsBtnEmap.Enabled = bEnable;
            tsBtnEmergency.Enabled = bEnable;
            tsBtnMenuHideShow.Enabled = bEnable;
            leftMenu1.m_btvSetupMouseClieck = bEnable;
            leftMenu1.btnEnable(bEnable);
        }

        #endregion

        #region Device Setup
        public void changePort(Server.Server s)
        {
            leftMenu1.ChangeServerInfo(s);
        }

        /// <summary>
        /// Handles a "No,State" packet for a single camera, for example "3,9". Bit 0x1 of State
        /// means connected and bit 0x08 means emergency. A non-numeric field becomes 0 through
        /// TryParse, which finds no camera because the lookup uses No-1. A packet without a comma
        /// throws on split[1] and is logged.
        /// </summary>
        private void SetCameraStatus(EventArgs e)
        {
            NetCmdEventArgs cmdEvent = (NetCmdEventArgs)e;

            try
            {
                DebugView.Out("1209 SetCameraStatus : " + cmdEvent.strPacket);

                string[] split = cmdEvent.strPacket.Split(',');

                int No_ = 0;
                int.TryParse(split[0], out No_);

                int nState = 0;
                int.TryParse(split[1], out nState);

                DebugView.Out("1209 : CAM -" + No_ + " | State - " + nState + "sockIdx: " + cmdEvent.SockIdx + " | Company: " + cmdEvent.CompanyID);

                // GetCameraBySockAndNo takes a zero-based channel, so the one-based packet number
                // is reduced by 1.
                Camera cam = GetCameraBySockAndNo(cmdEvent.CompanyID, cmdEvent.SockIdx, No_ - 1);

                if (cam != null)
                {
                    uint mask = (uint)(1 << (cam.No - 1));
                    if ((nState & 0x1) > 0)
                    {
                        cam.Connected = true;

                        // A camera that was live-playing and had lost video is restarted on
                        // CompanyID 1000 or above. It uses stream 0 when bMainStream is set and
                        // stream 1 otherwise.
                        if (cam.bLivePlay && cam.bVideoLoss && cam.server.CompanyID >= 1000)
                        {
                            DebugView.Out("1209 c.No : " + cam.No + " --- LivePlay");
                            int nStream = (cam.bMainStream == true) ? 0 : 1;

                            NetSDVR.LivePlay(cam.server.CompanyID, cam.server.SockIdx, cam.No - 1, cam.HWnd, nStream);
                        }

                        cam.bVideoLoss = false;
                    }
                    else
                    {
                        // Only CompanyID 1000 and 2000 stop live play on loss; bLivePlay is left
                        // as it was here.
                        if (cam.server.CompanyID == 1000 || cam.server.CompanyID == 2000)
                        {
                            if (cam.bLivePlay)
                            {
                                NetSDVR.LiveStop(cam.server.CompanyID, cam.server.SockIdx, cam.No - 1);
                            }
                        }

                        cam.bVideoLoss = true;
                        cam.Connected = false;
                        cam.Emergency = false;
                    }

                    // The 0x08 bit is checked after the connection bits and decides the final
                    // Emergency value. It also sets or clears 0x08 in RecordType.
                    if ((nState & 0x08) == 0x08)
                    {
                        cam.Emergency = true;
                        cam.RecordType |= 0x08;
                    }
                    else
                    {
                        cam.Emergency = false;
                        cam.RecordType &= ~0x08;
                    }

                    // The server's EmergencyMask bit for this camera then follows cam.Emergency.
                    if (cam.Emergency)
                    {
                        cam.server.EmergencyMask |= ((uint)mask);
                    }
                    else
                    {
                        cam.server.EmergencyMask &= ~((uint)mask);
                    }

                }

            }
            catch (Exception ex)
            {
                DebugView.Out("1209 SetCameraStatus  error");
                DebugView.Out(cmdEvent.Cmd + " " + cmdEvent.strPacket + " " + cmdEvent.Size);
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// Only a packet of exactly "101" acts: it records "device.xml" as the pending request on
        /// SelectedServer and sends "1002device.xml". Anything else is ignored.
        /// </summary>
        private void SetupDeviceAdd(EventArgs e)
        {
            NetCmdEventArgs cmdEvent = (NetCmdEventArgs)e;

            if (cmdEvent.strPacket == "101")
            {
                SelectedServer.RequestXml = "device.xml";
                netCmd.Send_RelayCommand(SelectedServer, "1002device.xml");
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Handles a batch of "No,State" entries separated by ';', for example "1,1;2,8". It acts
        /// only in the Site menu. Entries that do not split into exactly two fields are skipped,
        /// and one bad entry's exception stops the rest of the batch.
        /// </summary>
        private void SetCameraStatusAll(EventArgs e)
        {
            try
            {
                if (this.curMenu.Equals("Site") == false)
                    return;

                NetCmdEventArgs cmdEvent = (NetCmdEventArgs)e;

                string[] cam = cmdEvent.strPacket.Split(';');
                foreach (string c in cam)
                {
                    string[] split = c.Split(',');
                    if (split.Length == 2)
                    {
                        int No_ = 0;
                        int.TryParse(split[0], out No_);

                        int nState = 0;
                        int.TryParse(split[1], out nState);

                        Camera cam_ = GetCameraBySockAndNo(cmdEvent.CompanyID, cmdEvent.SockIdx, No_ - 1);

                        if (cam_ != null)
                        {
                            uint mask = (uint)(1 << (cam_.No - 1));


                            // The previous loss flag is kept so that only real transitions change
                            // nVideoLossState and restart or report.
                            bool bLossFlag = cam_.bVideoLoss;
                            if ((nState & 0x1) > 0)
                            {
                                cam_.Connected = true;

                                // Same restart as in SetCameraStatus: for a camera still marked
                                // live-playing and in loss on CompanyID 1000 or above.
                                if (cam_.bLivePlay && cam_.bVideoLoss && cam_.server.CompanyID >= 1000)
                                {
                                    int nStream = (cam_.bMainStream) ? 0 : 1;
                                    NetSDVR.LivePlay(cam_.server.CompanyID, cam_.server.SockIdx, cam_.No - 1, cam_.HWnd, nStream);
                                }

                                cam_.bVideoLoss = false;
                                // On a loss-to-connected transition, nVideoLossState becomes 1.
                                // For CompanyID 1000, LivePlay is called with a null window
                                // handle; for 2000 and 3000, it is called with the camera's own
                                // window.
                                if (bLossFlag != cam_.bVideoLoss)
                                {
                                    cam_.nVideoLossState = 1;

                                    if (cam_.server.CompanyID == 1000)
                                    {
                                        int nStream = (cam_.bMainStream == true) ? 0 : 1;
                                        NetSDVR.LivePlay(cam_.server.CompanyID, cam_.server.SockIdx, cam_.No - 1, IntPtr.Zero, nStream);
                                    }

                                    if (cam_.server.CompanyID == 2000 || cam_.server.CompanyID == 3000)
                                    {
                                        int nStream = (cam_.bMainStream == true) ? 0 : 1;
                                        NetSDVR.LivePlay(cam_.server.CompanyID, cam_.server.SockIdx, cam_.No - 1, cam_.HWnd, nStream);
                                    }
                                }
                            }
                            else
                            {
                                if (cam_.server.CompanyID == 1000 || cam_.server.CompanyID == 2000)
                                {
                                    if (cam_.bLivePlay)
                                    {
                                        NetSDVR.LiveStop(cam_.server.CompanyID, cam_.server.SockIdx, cam_.No - 1);
                                        // Unlike SetCameraStatus, the batch path also clears
                                        // bLivePlay after stopping.
                                        cam_.bLivePlay = false;
                                    }
                                }

                                cam_.bVideoLoss = true;
                                cam_.Connected = false;
                                cam_.Emergency = false;

                                // On a connected-to-loss transition, the state becomes -1. The
                                // video-loss event form is raised only when the state was not 0
                                // before, so a camera whose state is still 0 changes state without
                                // raising the event.
                                if (bLossFlag != cam_.bVideoLoss)
                                {
                                    if (cam_.nVideoLossState == 0)
                                    {
                                        cam_.nVideoLossState = -1;
                                    }
                                    else
                                    {
                                        cam_.nVideoLossState = -1;
                                        this.SetEventFormVideoLoss(cam_);
                                    }
                                }
                            }

                            // As in SetCameraStatus, the 0x08 bit has the last word on Emergency
                            // and on the server's mask bit. Here RecordType is not touched.
                            if ((nState & 0x08) == 0x08)
                            {
                                cam_.Emergency = true;
                            }
                            else
                            {
                                cam_.Emergency = false;
                            }

                            if (cam_.Emergency)
                            {
                                cam_.server.EmergencyMask |= ((uint)mask);
                            }
                            else
                            {
                                cam_.server.EmergencyMask &= ~((uint)mask);
                            }

                        }
                    }

                }


            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        #region Import notify message
        /// <summary>
        /// Expects "value,text". The value goes to m_nImportActiveTime, reset to 0 first, and the
        /// text is shown in the alert label. Text that itself contains a comma splits into more
        /// than two fields and is ignored. Calls from other threads are re-run on the UI thread
        /// through Invoke.
        /// </summary>
        private void SetImportNotify(EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SetImportNotifySafe fn = new SetImportNotifySafe(SetImportNotify);
                this.Invoke(fn, new object[] { e });
                return;
            }

            try
            {
                NetCmdEventArgs cmdEvent = (NetCmdEventArgs)e;

                string[] split = cmdEvent.strPacket.Split(',');
                if (split.Length == 2)
                {
                    this.toolStripAlertLabel.Font = new System.Drawing.Font("Gulim", 12F, System.Drawing.FontStyle.Regular);
                    this.toolStripAlertLabel.TextAlign = ContentAlignment.MiddleCenter;
                    m_nImportActiveTime = 0;
                    int.TryParse(split[0], out m_nImportActiveTime);
                    this.toolStripAlertLabel.Text = split[1];
                    this.toolStripAlertLabel.Visible = true;
                    DebugView.Out(this.toolStripAlertLabel.Text);
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// Finds a camera by company ID, socket index and zero-based channel (c.No - 1). It returns
        /// the first match or null. For company IDs other than 2000, the scan runs while holding a
        /// lock on this form.
        /// </summary>
        private Camera GetCameraBySockAndNo(int cid, int sockIdx, int No)
        {

            if (cid == 2000)
            {
                foreach (Server.Server s in serverList)
                {
                    if (s.cameras != null)
                    {
                        if (s.CompanyID == cid && s.SockIdx == sockIdx)
                        {
                            foreach (Camera c in s.cameras)
                            {
                                if ((c.No - 1) == No)
                                {
                                    return c;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                lock (this)
                {
                    foreach (Server.Server s in serverList)
                    {
                        if (s.cameras != null)
                        {
                            if (s.CompanyID == cid && s.SockIdx == sockIdx)
                            {
                                foreach (Camera c in s.cameras)
                                {
                                    if ((c.No - 1) == No)
                                    {
                                        return c;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tests the camera's bit in its server's FirstMask: camera 1 is bit 0 and camera 10 is bit
        /// 9.
        /// </summary>
        public bool GetLiveSelectChannel(Camera c)
        {
            ulong mask = 1UL << (c.No - 1);
            if ((mask & c.server.FirstMask) > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Reloads camera info for SelectedServer and pushes its cameras to the left tree.
        /// SelectedServer must be set.
        /// </summary>
        public void SetupDeviceTreeUpdate()
        {
            LoadCameraInfo(SelectedServer);
            leftMenu1.SetCameras(SelectedServer.cameras, SelectedServer);
        }

        /// <summary>
        /// Refreshes the tree only for a connected server; errors are logged rather than thrown.
        /// </summary>
        public void SetupDeviceTreeUpdate(Server.Server s)
        {
            try
            {
                if (s.bConnected == true)
                {
                    LoadCameraInfo(s);
                    leftMenu1.SetCameras(s.cameras, s);
                }

            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts the SSDPSRV Windows service if it is not running. A failure to start is written
        /// to the console and otherwise ignored.
        /// </summary>
        private void serviceControlRunning()
        {
            ServiceController ctrl = new ServiceController("SSDPSRV");

            try
            {
                if (ctrl.Status != ServiceControllerStatus.Running)
                    ctrl.Start();
            }
            catch (Exception ee)
            {
                Console.Write(ee.StackTrace);
            }
        }

        private void tsBtnFullScreen_Click(object sender, EventArgs e)
        {
            if (LoginUser == null)
            {
                return;
            }

            if (curMenu.Equals("Site"))
            {
                // The boxed true is passed as the sender to the full-screen handler, and the
                // matching display's status is then set. Menus other than Site and Search do
                // nothing.
                displayLive_Event_FullScreen(true, new EventArgs());
                displayLive.SetFullScreenStatus(true);
            }
            else
                if (curMenu.Equals("Search"))
                {
                    displaySearch_Event_FullScreen(true, new EventArgs());
                    displaySearch.SetFullScreenStatus(true);
                }
        }

        /// <summary>
        /// Writes the given server list to the current user's server XML and has the e-map load it.
        /// The file is deleted only after LoadDeviceInfo returns, so the load must not be moved
        /// after the delete.
        /// </summary>
        public void reloadDeviceInfo(List<Server.Server> serverList)
        {
            Server.ServerXml Sxml = new Server.ServerXml();
            Sxml.Init(Program.mainWnd.curUser.ID);
            Sxml.SaveServerList(serverList);

            EMapCtrl.LoadDeviceInfo();
            System.IO.File.Delete(Sxml.xmlFile);
        }

        private void tsBtnEmap_Click(object sender, EventArgs e)
        {

            if (LoginUser == null)
            {
                return;
            }


            // Opening or closing the e-map needs the EmapEdit permission.
            if (CheckPermission(curUser, FuncName.EmapEdit) == false)
            {
                return;
            }


            // The toolbar button and menu item are toggled together before the e-map work, so they
            // stay checked even if the work below throws.
            tsBtnEmap.Checked = !tsBtnEmap.Checked;
            eMapToolStripMenuItem.Checked = tsBtnEmap.Checked;

            try
            {

                if (m_imvCtrlForm != null)
                {
                    this.ShowPanomorphCtrl(false);
                }

                if (liveOneForm != null)
                {
                    liveOneForm.Close();
                }


                if (tsBtnEmap.Checked == true)
                {
                    // On open, the map is created before device info is reloaded, and only then
                    // shown with authority 1. Closing only hides it with ShowEMap(0).
                    CreateEmap();
                    this.reloadDeviceInfo(this.serverList);
                    tsBtnEmap.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmap_2.png");

                    EMapCtrl.ShowEMap(1);
                    EMapCtrl.SetAuthority(1);
                }
                else
                {
                    EMapCtrl.ShowEMap(0);
                    tsBtnEmap.Image = Image.FromFile(NVRCLIENT_SKINSPATH + "tsBtnEmap.png");
                }

            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void tsBtnMenu_ButtonClick(object sender, EventArgs e)
        {
            if (LoginUser == null)
            {
                return;
            }

            this.tsBtnMenu.ShowDropDown();

        }

        private void tsmiEventViewer_Click(object sender, EventArgs e)
        {

            // This viewer needs FindEventViewer, a different permission from the built-in viewer
            // opened by eventViewerToolStripMenuItem_Click.
            if (CheckPermission(curUser, FuncName.FindEventViewer) == false)
            {
                return;
            }

            if (m_imvCtrlForm != null)
            {
                this.ShowPanomorphCtrl(false);
            }

            try
            {
                Process.Start(NVR_PROGRAM_PATH + "NVRELViewer.exe");
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void NVRClientMain_KeyDown(object sender, KeyEventArgs e)
        {

            // Escape leaves full screen only when bFullScreen is set. The live handler is always
            // called, since search full screen goes through it too; then the active display's
            // status is cleared.
            if (e.KeyCode == Keys.Escape && bFullScreen)
            {
                displayLive_Event_FullScreen(false, new EventArgs());
                if (curMenu == "Site")
                {
                    displayLive.SetFullScreenStatus(false);
                }
                else
                    if (curMenu == "Search")
                    {
                        displaySearch.SetFullScreenStatus(false);
                    }
            }
        }


        private void setupToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // Needs AdminSetup, then switches the left menu to its "Setup" page.
            if (CheckPermission(curUser, FuncName.AdminSetup) == false)
            {
                return;
            }

            this.leftMenu1.SetBtnMenu("Setup");
        }
    }
}
