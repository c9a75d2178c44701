/*
 * Connects the playback search view to the network layer: a NetSearchCmd relay for media sockets,
 * a NetSearchFS object that sends filesystem queries, and the main window's shared command object,
 * which delivers playback frames. The NVRFS_REQUEST_* methods send requests through m_netSearchFS.
 * The event handlers store result codes in m_nRemoteRet and '0'/'1' availability maps in the
 * shared m_byRemoteRet buffer, which the day, hour and minute wrappers copy out once their request
 * call returns true. Frame handlers decode headers into m_ChDataRef, update tiles and the time
 * bar, and release waiting readers through m_WaitFrame, m_WaitProcess or the per-channel
 * m_MultiHandles. netSearchInit must run before any connect or request method, because those
 * dereference m_netSearchCmd and m_netSearchFS.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Diagnostics;
using NVRClient.Server;
using NVRClient;
using System.Threading;
using TimeBarUserControl;
using System.Net.Sockets;
using System.Media;
using System.Resources;
namespace NVRClient
{
    public partial class DisplaySearch : UserControl
    {
        #region

        /// <summary>
        /// Creates the search command and filesystem objects and attaches every handler in this
        /// file. Calling it again builds fresh NetSearchCmd and NetSearchFS objects but adds a
        /// second copy of the playback handler to the shared m_netCmd, because += on an event adds
        /// another subscriber.
        /// </summary>
        void netSearchInit()
        {
            DebugView.Out("== 1");
            // Borrows the main window's command object only when none is set yet, so an existing
            // one is kept.
            if (m_netCmd == null)
            {
                m_netCmd = Program.mainWnd.netCmd;
            }
            DebugView.Out("== 1-1");
            m_netCmd.Event_PlaybackRecordData += new EventHandler(netCmd_Event_PlaybackRecordData);

            DebugView.Out("== 2");
            m_netSearchCmd = new NetSearchCmd();
            m_netSearchCmd.Event_Connected += new EventHandler(netSearchCmd_Event_Connected);
            m_netSearchCmd.Event_Disconnected += new EventHandler(netSearchCmd_Event_Disconnected);
            m_netSearchCmd.Event_RecvRecordData += new EventHandler(netSearchCmd_Event_RecvRecordData);
            // The three relay handlers are attached before the relay is initialised.
            m_netSearchCmd.Init_RelayMedia();

            DebugView.Out("== 3");
            // NetSearchFS sends its queries over both the relay object and the shared command
            // object.
            m_netSearchFS = new NetSearchFS(m_netSearchCmd, m_netCmd);

            DebugView.Out("== 4");
            m_netSearchFS.Event_Filesystem_OpenClose += new EventHandler(netSearchFS_Filesystem_OpenClose);
            m_netSearchFS.Event_Camera_OpenClose += new EventHandler(netSearchFS_Camera_OpenClose);
            m_netSearchFS.Event_Result_Month += new EventHandler(netSearchFS_Result_Month);
            m_netSearchFS.Event_Result_Day += new EventHandler(netSearchFS_Result_Day);
            m_netSearchFS.Event_Result_Hour += new EventHandler(netSearchFS_Result_Hour);
            m_netSearchFS.Event_Result_Minute += new EventHandler(netSearchFS_Result_Minute);
            m_netSearchFS.Event_Result_ReadData += new EventHandler(netSearchFS_Result_ReadData);
            m_netSearchFS.Event_Result_1DayMinute += new EventHandler(netSearchFS_Result_1DayMinute);

            DebugView.Out("== 5");
            // 1440 entries is one flag per minute of a day (24 × 60), the largest result. The
            // month, day, hour and minute results reuse only the front 12, 31, 24 or 60 entries.
            m_byRemoteRet = new byte[1440];
            Array.Clear(m_byRemoteRet, 0, 1*1440);
        }
        #endregion

        #region

        /// <summary>
        /// Runs when a relay media socket connects. It picks the first server whose media socket
        /// index matches, whose media link is up and whose filesystem is not yet open, marks it for
        /// a filesystem open and refreshes its status. The break ensures that only one server is
        /// flagged per event.
        /// </summary>
        void netSearchCmd_Event_Connected(object sender, EventArgs e)
        {
            DebugView.Out(">> 1");
            NetSearchCmdRelayArgs evt = (NetSearchCmdRelayArgs)e;

            foreach (NVRClient.Server.Server s in servList)
            {
                if ((evt.iSockIdx == s.SockIdxMedia) && (s.bMediaConnected) && (!s.bOpenFileSystem))
                {
                    s.TryOpenFileSystem  = true;
                    Program.mainWnd.UpdateServerStatus(s,true);
                    break;
                }
            }
        }
        /// <summary>
        /// Resets the whole search view when server s drops. It clears every camera in
        /// m_listCameras, not just the cameras of s, along with the playback state, the time bar,
        /// the tiles and the calendar.
        /// </summary>
        public void DisconectServerProc(NVRClient.Server.Server s)
        {
            s.bOpenFileSystem = false;
            foreach (Camera c in m_listCameras)
            {
                c.OpenCamera = false;
                m_pClientMain.ClearSearchNode(c);
            }
            m_listCameras.Clear();

            Program.mainWnd.UpdateServerStatus(s, true);
            m_pClientMain.SetControlStop();	// Initialize Control
            // Stops playback in order: clear m_bPlayNow, pause 50 ms, then raise m_bFillStop and
            // wait at most MAX_DELAY_TIME for m_WaitFill before lowering the flag again. The wait
            // is bounded, so a fill loop that never signals delays the reset by at most
            // MAX_DELAY_TIME.
            if (m_bPlayNow)
            {
                m_bPlayNow = false;
                Thread.Sleep(50);

                m_bFillStop = true;
                m_WaitFill.WaitOne(MAX_DELAY_TIME);
                m_bFillStop = false;

            }
            // Restores the defaults: forward direction, all frames rather than I-frames only,
            // speed index 4 and the STOP state.
            m_bForward = true;
            m_bOnly_IFrame = false;
            m_nPlaySpeed = 4;
            m_PlayStatus = PLAYCTRL.STOP;

            timeBar1.clearAll();
            timeBar1.setTimeIndex(0);
            // -1 matches no bar position, so the next position is always treated as a change.
            m_nPrevBarPos = -1;
            int nCh = 0;
            // Tiles are renamed with 1-based numbers, giving "1.", "2.", and so on.
            foreach (SearchOne dis in m_displayList)
            {
                nCh++;
                dis.RefreshBackColor(false); ;
                dis.SetTitle(nCh.ToString() + ".");
            }
            m_pClientMain.Reset_Calendar();
            DebugView.Out(Program.mainWnd.m_ResourceManager.GetString("MSG18") + " " + s.Name);
            // The popup appears only when m_bCloseMessage is true. NVRFS_REQUEST_CLOSE and the
            // session-limit path set it false before closing relays, so those closes only write to
            // the log.
            if (m_bCloseMessage == true)
            {
                Program.mainWnd.ShowMessageForm("NVRClient", (Program.mainWnd.m_ResourceManager.GetString("MSG18") + "-" + s.Name));
            }
        }

        /// <summary>
        /// Relay disconnect. On a worker thread it first sets m_WaitProcess, which releases the
        /// bounded wait in NVRFS_REQUEST_CLOSE, and then re-runs itself on the UI thread through
        /// Invoke. On the UI thread, sender must be the Server that dropped. A null sender or
        /// m_bExit skips the reset.
        /// </summary>
        void netSearchCmd_Event_Disconnected(object sender, EventArgs e)
        {
            DebugView.Out(">> 2");
            if (this.InvokeRequired)
            {
                m_WaitProcess.Set();
                SafenetSearchCmd_Event_Disconnected dt = new SafenetSearchCmd_Event_Disconnected(netSearchCmd_Event_Disconnected);
                this.Invoke(dt, new object[] { sender, e });
                return;
            }
            if (sender == null || m_bExit)
            {
                return;
            }

            DisconectServerProc((NVRClient.Server.Server)sender);
        }
        #endregion

        #region

        /// <summary>
        /// Handles the reply to a filesystem open or close for the server whose media socket index
        /// matches. For an open, size 0 means success. Any other size is logged, and -5 (session
        /// limit reached) additionally marks the server, shows a message, queries results,
        /// suppresses the disconnect popup and closes that server's relay. Any other reply type
        /// marks the filesystem closed.
        /// </summary>
        void netSearchFS_Filesystem_OpenClose(object sender, EventArgs e)
        {
            DebugView.Out(">>OpenClose 1");
            NetFSEventArgs evt = (NetFSEventArgs)(e);

            foreach (NVRClient.Server.Server s in servList)
            {
                if (s.SockIdxMedia == evt.iSockIdx)
                {
                    if (evt.type == (int)NVRNET_CMD_TYPE.NVRNET_REQUEST_OPEN_FILESYSTEM)
                    {
                        if (evt.size == 0)
                        {
                            s.bOpenFileSystem = true;
                        }
                        else
                        {
                            DebugView.Out(string.Format("{0}({1}) ", m_ResourceManager.GetString("MSG12"), s.Name));

                            if (evt.size == -5)//  exceed session count
                            {
                                s.bOpenFileSystem = false;
                                s.bExceedSession = true;
                                TopMostMessageBox.Show(m_ResourceManager.GetString("MSG24") + "(" + s.Name + ")");
                                
                                m_netSearchFS.RESULT_QUERY(new EventArgs());
                                m_bCloseMessage = false;
                                m_netSearchCmd.Close_RelayMediaOne(s);
                            }

                        }
                    }
                    else
                    {
                        s.bOpenFileSystem = false;
                    }
                    break;
                }

            }
            // m_WaitProcess is set even when no server matched, so a waiter is released on every
            // reply.
            m_WaitProcess.Set();

        }
        /// <summary>
        /// Re-lays out the display grid on the UI thread after a camera opens. It refreshes the day
        /// list, then does nothing if there are no cameras or more cameras than MAX_SEARCH_CH.
        /// </summary>
        private void test()
        {
            if (this.InvokeRequired)
            {
                Safetest dt = new Safetest(test);
                this.Invoke(dt, new object[] { });
                return;
            }
            this.GetDays();

            ulong bMaxCh = 0;

            if (m_listCameras.Count > MAX_SEARCH_CH)
            {
                return;
            }
            if (m_listCameras.Count > 0)
            {
                // The smallest grid that holds the cameras.
                int nView = Array.Find(viewForcameras, v => v >= m_listCameras.Count);
                // Sets one bit per visible tile. For example, nView 4 sets bits 0 to 3, giving a
                // mask of 0xF.
                for (int ch = 0; ch < MAX_SEARCH_CH; ch++)
                {
                    if (ch < nView)
                    {
                        bMaxCh |= (((ulong)1) << ch);
                    }
                }
                SetPosDisplayWnd(bMaxCh, nView);
            }
        }
        /// <summary>
        /// Camera open and close replies. An open stores the result and re-lays out the grid. A
        /// close resets every tile's title with its 0-based index, its decoder and its background.
        /// A search-device open clears the response timer of CompanyID 1000+ servers. It matches on
        /// the main SockIdx, not SockIdxMedia.
        /// </summary>
        void netSearchFS_Camera_OpenClose(object sender, EventArgs e)
        {
            DebugView.Out("netSearchFS_Camera_OpenClose start");
            NetFSEventArgs evt = (NetFSEventArgs)(e);
            DebugView.Out("netSearchFS_Camera_OpenClose type :" + evt.type );
            int nCh = 0;
            switch (evt.type)
            {

                case (int)NVRNET_CMD_TYPE.NVRNET_RESULT_OPEN_CAMERA:
                    m_nRemoteRet = evt.nResult;
                    test();
                    break;
                case (int)NVRNET_CMD_TYPE.NVRNET_RESULT_CLOSE_CAMERA:
                    m_nRemoteRet = evt.nResult;
                    foreach (SearchOne dis in m_displayList)
                    {
                        dis.ResetTitle(nCh++);
                        dis.ResetDecoder();
                        dis.RefreshBackColor(true);

                    }
                    break;
                case (int)NVRNET_CMD_TYPE.NVRNET_REQUEST_SEARCH_DEVICE_OPEN:
                    m_nRemoteRet = 0;

                    foreach (NVRClient.Server.Server s in servList)
                    {
                        if ((s.CompanyID >= 1000) && (s.SockIdx == evt.iSockIdx))
                        {
                            s.tmGeneralResponse = 0;
                        }
                    }
                    break;
            }
            DebugView.Out("netSearchFS_Camera_OpenClose End");
        }

        /// <summary>
        /// Month availability reply for an open filesystem. The payload is a string of characters,
        /// where '1' marks a month that has recordings and any other character means none. For
        /// example, "100000000001" sets entries 0 and 11. With fewer than 12 characters, only the
        /// result code is kept and the front of the buffer is zeroed.
        /// </summary>
        void netSearchFS_Result_Month(object sender, EventArgs e)
        {
            NetFSEventArgs evt = (NetFSEventArgs)(e);

            NVRClient.Server.Server s = GetServerBySockIdx(evt.CompanyID, evt.iSockIdx);
            if ((s == null) || (!s.bOpenFileSystem) )
            {
                return;
            }
            if (evt.size < 1 * 12)
            {
                m_nRemoteRet = evt.nResult;

                Array.Clear(m_byRemoteRet, 0, 1 * 60);
                return;
            }
            m_nRemoteRet = 0;
            for (int ch = 0; ch < 12; ch++)
            {
                m_byRemoteRet[ch] = (byte)((evt.data[ch] == '1') ? 1 : 0);
            }
        }

        /// <summary>
        /// Day availability reply. It is ignored unless the server's filesystem is open and at
        /// least one camera is listed. It resets the response timer. A negative result is logged
        /// and returns before the buffer or calendar is touched. Otherwise it fills 31 day flags,
        /// or zeros for a short payload, and marks the calendar.
        /// </summary>
        void netSearchFS_Result_Day(object sender, EventArgs e)
        {
            NetFSEventArgs evt = (NetFSEventArgs)(e);
            NVRClient.Server.Server s = GetServerBySockIdx(evt.CompanyID, evt.iSockIdx);
            if ((s == null) || (!s.bOpenFileSystem) || (m_listCameras.Count == 0))
            {
                return;
            }
            s.tmGeneralResponse = 0;
            if (evt.nResult < 0)
            {
                DebugView.Out(string.Format("FileSystem Open Error -->{0} {1}", evt.type, evt.nResult.ToString()));
                return;
            }
            if (evt.size < 1 * 31)
            {
                m_nRemoteRet = evt.nResult;
                Array.Clear(m_byRemoteRet, 0, 1*31);
            }
            else
            {
                m_nRemoteRet = 0;

                for (int ch = 0; ch < 31; ch++)
                {
                    m_byRemoteRet[ch] = (byte)((evt.data[ch] == '1') ? 1 : 0);
                }
            }

            // Pumps pending UI messages before the calendar is redrawn from m_byRemoteRet.
            Application.DoEvents();

            SetMarkCalendar(m_byRemoteRet,new EventArgs());
            // m_nDay = 0 makes the next one-day minute reply only decrement m_requestPB, without
            // computing an end time or drawing the time bar.
            m_nDay = 0;

        }
        /// <summary>
        /// Hour availability reply: 24 flags, one per hour, decoded the same way as the month
        /// reply.
        /// </summary>
        void netSearchFS_Result_Hour(object sender, EventArgs e)
        {
            NetFSEventArgs evt = (NetFSEventArgs)(e);
            NVRClient.Server.Server s = GetServerBySockIdx(evt.CompanyID, evt.iSockIdx);
            if ((s == null) || (!s.bOpenFileSystem))
            {
                return;
            }
            if (evt.size < 24)
            {
                m_nRemoteRet = evt.nResult;
                Array.Clear(m_byRemoteRet, 0, 1 * 60);
                return;
            }
            m_nRemoteRet = 0;

            for (int ch = 0; ch < 24; ch++)
            {
                m_byRemoteRet[ch] = (byte)((evt.data[ch] == '1') ? 1 : 0);
            }
        }
        /// <summary>
        /// Minute availability reply: 60 flags for one hour. Unlike the other replies, it does not
        /// look up the server or check that its filesystem is open.
        /// </summary>
        void netSearchFS_Result_Minute(object sender, EventArgs e)
        {
            NetFSEventArgs evt = (NetFSEventArgs)(e);
            if (evt.size < 60)
            {
                m_nRemoteRet = evt.nResult;
                Array.Clear(m_byRemoteRet, 0, 1 * 60);

                return;
            }
            m_nRemoteRet = 0;

            for (int ch = 0; ch < 60; ch++)
            {
                m_byRemoteRet[ch] = (byte)((evt.data[ch] == '1') ? 1 : 0);
            }
        }


        #endregion

        #region
        /// <summary>
        /// Starts relay media links. It hands servList to m_netSearchCmd only if the relay has no
        /// list yet. A server qualifies only when it is connected, has no media link, has not hit
        /// the session limit, and has CompanyID 0.
        /// </summary>
        public void ConnectServersWithMedia()
        {
            if ((servList == null) || (servList.Count == 0) )
            {
                return;
            }

            if (m_netSearchCmd == null)
            {
                return;
            }

            if (m_netSearchCmd.serverList == null)
            {
                m_netSearchCmd.serverList = servList;
            }
            foreach (NVRClient.Server.Server s in servList)
            {
                if ((s.bMediaConnected==false)&& (s.bConnected) && (s.bExceedSession==false) && (s.CompanyID==0))
                {
                    // Clearing the flag first lets the Connected handler select this server for a
                    // filesystem open once its media socket comes up.
                    s.bOpenFileSystem = false;
                    m_netSearchCmd.Init_RelayMediaOne(s);


                }
            }
        }
        #endregion

        /// <summary>
        /// Opens the filesystem on a media-connected server and stores the outcome in
        /// s.bOpenFileSystem. It returns false for a null server or one without a media link.
        /// </summary>
        public bool NVRFS_REQUEST_OPEN_FILESYSTEM(NVRClient.Server.Server s)
        {
            bool bRet = false;
            if (s == null)
            {
                return false;
            }
            if (s.bMediaConnected )
            {
                DebugView.Out("NVRFS_REQUEST_OPEN_FILESYSTEM ->>> " + s.Name + " " + DateTime.Now.ToShortTimeString());
                if (m_netSearchFS.REQUEST_OPEN_FILESYSTEM(s) == false)
                {
                    s.bOpenFileSystem = false;
                }
                else
                {
                    s.bOpenFileSystem = true;
                }
                DebugView.Out("NVRFS_REQUEST_OPEN_FILESYSTEM <<<<- " + s.Name + " " + DateTime.Now.ToShortTimeString());
                return s.bOpenFileSystem;
            }
            return bRet;
        }

        /// <summary>
        /// Opens every camera of SelectedServer whose number equals strCamera. int.Parse throws on
        /// non-numeric text. m_nRemoteRet is zeroed first, so the return value is non-zero only if
        /// an open-camera reply stored a result before this method returns.
        /// </summary>
        public int NVRFS_REQUEST_OPEN_CAMERA(string strCamera)
        {
            m_nRemoteRet = 0;
            if (SelectedServer.cameras != null)
            {
                foreach (Camera c in SelectedServer.cameras)
                {
                    if (c.No == int.Parse(strCamera))
                    {
                        m_netSearchFS.REQUEST_OPEN_CAMERA(SelectedServer, c);
                    }
                }
            }

            return m_nRemoteRet;
        }
        /// <summary>
        /// Closes one camera by its number string and returns m_nRemoteRet, which is zeroed first
        /// like the open call.
        /// </summary>
        public int NVRFS_REQUEST_CLOSE_CAMERA(string strCamera)
        {
            m_nRemoteRet = 0;

            m_netSearchFS.REQUEST_CLOSE_CAMERA( SelectedServer, strCamera);
            return m_nRemoteRet;
        }
        /// <summary>
        /// Closes search sessions on all servers. A CompanyID 0 server with media closes its
        /// cameras, filesystem and relay, then waits at most MAX_DELAY_TIME for m_WaitProcess,
        /// which the disconnect and filesystem handlers set. A CompanyID 1000+ connected server
        /// only closes its cameras and calls Utils.Waiting with 15. Its relay is left alone.
        /// </summary>
        public void NVRFS_REQUEST_CLOSE()
        {
            foreach (NVRClient.Server.Server s in servList)
            {

                if ((s.CompanyID == 0) && (s.bMediaConnected))
                {
                    m_netSearchFS.REQUEST_CLOSE_CAMERA_ALL(s) ;
                    m_netSearchFS.REQUEST_CLOSE_FILESYSTEM(s);
                    m_bCloseMessage = false;
                    m_netSearchCmd.Close_RelayMediaOne(s); 
                    s.bOpenFileSystem = false;
                    m_WaitProcess.WaitOne(MAX_DELAY_TIME);
                }
                else if ((s.CompanyID >=1000) && (s.bConnected))
                {
                    m_netSearchFS.REQUEST_CLOSE_CAMERA_ALL(s);
                    Utils.Waiting(s, 15);
                    DebugView.Out( s.Name + "====================>");
                    m_bCloseMessage = false;
                    s.bOpenFileSystem = false;
                }
            }
        }
        /// <summary>
        /// Requests the day map for one month and copies the first 31 bytes of m_byRemoteRet into
        /// pbyDay, which must hold at least 31 elements. It returns false and leaves pbyDay
        /// untouched when the request call fails.
        /// </summary>
        public bool NVRFS_REQUEST_DAY(char[] szCamera, int nYear, int nMonth, ref byte[] pbyDay)
        {
            m_nRemoteRet = 0;
            if (m_netSearchFS.REQUEST_DAY(SelectedServer, szCamera, nYear, nMonth) == false)
            {
                return false;
            }
            Array.Copy(m_byRemoteRet, pbyDay, 1 * 31);

            return true;
        }
        /// <summary>
        /// Same pattern as the day request: copies 24 hour flags into pbyHour.
        /// </summary>
        public bool NVRFS_REQUEST_HOUR(char[] szCamera, int nYear, int nMonth, int nDay, ref byte[] pbyHour)
        {
            m_nRemoteRet = 0;
            if (m_netSearchFS.REQUEST_HOUR(SelectedServer, szCamera, nYear, nMonth, nDay) == false)
                return false;
            Array.Copy(m_byRemoteRet, pbyHour, 1 * 24);
            return true;
        }
        /// <summary>
        /// Same pattern: copies 60 minute flags into pbyMinute.
        /// </summary>
        public bool NVRFS_REQUEST_MINUTE(char[] szCamera, int nYear, int nMonth, int nDay, int nHour, ref byte[] pbyMinute)
        {
            m_nRemoteRet = 0;
            if (m_netSearchFS.REQUEST_MINUTE(SelectedServer, szCamera, nYear, nMonth, nDay, nHour) == false)
                return false;
            Array.Copy(m_byRemoteRet, pbyMinute, 1 * 60);
            return true;
        }

        /// <summary>
        /// Starts an I-frame read at the time in wTime, whose six elements are passed in order. It
        /// always returns 0 and leaves pbyData and wData1 untouched. Frames arrive later through
        /// the read-data and record-data handlers.
        /// </summary>
        public int NVRFS_REQUEST_READ(char[] szCamera, ushort[] wTime, ref byte[] pbyData, ref ushort[] wData1,bool bIsDST)
        {
            int nSize = 0;
            m_nRemoteRet = 0;
            m_netSearchFS.REQUEST_READ_I(SelectedServer, szCamera, (int)wTime[0], (int)wTime[1], (int)wTime[2], (int)wTime[3], (int)wTime[4], (int)wTime[5],bIsDST);


            return nSize;
        }
        /// <summary>
        /// Asks for the next frame. nOnlyIntra and the ref buffers are unused, and the return value
        /// is always 0.
        /// </summary>
        public int NVRFS_REQUEST_NEXT(char[] szCamera, ref byte[] pbyData, ref ushort[] wData1, int nOnlyIntra)
        {
            int nSize = 0;

            m_nRemoteRet = 0;
            m_netSearchFS.REQUEST_NEXT(SelectedServer, szCamera);

            return nSize;
        }
        /// <summary>
        /// Asks for the next I-frame. It returns 0, like the other step requests.
        /// </summary>
        public int NVRFS_REQUEST_NEXT_I(char[] szCamera, ref byte[] pbyData, ref ushort[] wData1, int nOnlyIntra)
        {
            int nSize = 0;


            m_nRemoteRet = 0;
            m_netSearchFS.REQUEST_NEXT_I(SelectedServer, szCamera);

            return nSize;
        }
        /// <summary>
        /// Steps backwards using REQUEST_PREV_I and returns 0.
        /// </summary>
        public int NVRFS_REQUEST_PREV(char[] szCamera, ref byte[] pbyData, ref ushort[] wData1, int nOnlyIntra)
        {
            int nSize = 0;

            m_nRemoteRet = 0;
            m_netSearchFS.REQUEST_PREV_I(SelectedServer, szCamera);
            return nSize;
        }
        #region
        /// <summary>
        /// Draws one camera's 24-hour strip on the time bar, on the UI thread. The row index i is
        /// the camera's position in m_listCameras. If no camera matches the CompanyID and number, c
        /// stays null and nothing is drawn.
        /// </summary>
        public void SetTimebar(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafeSetTimebar dt = new SafeSetTimebar(SetTimebar);
                this.Invoke(dt, new object[] { sender, e });
                return;
            }
            NetFSEventArgs evt = (NetFSEventArgs)(e);
            int i = 0;
            byte[] grid = new byte[1440];
            Camera c = null;
            int no;
            foreach (Camera cam in m_listCameras)
            {
                // int.Parse runs on every pass and throws if strCamera is not numeric.
                no = int.Parse(evt.strCamera);
                if ((cam.server.CompanyID == evt.CompanyID) && (no == cam.No))
                {
                    c = cam;
                    break;
                }
                i++;
            }

            Array.Clear(grid, 0, 1 * 1440);
            if (evt.data.Length >= 1440)
            {
                // '0' and '1' become 0 and 1. Any other character keeps its character code as its
                // byte value, so '2' becomes 50. That value is drawn as a non-zero minute.
                for (int count = 0; count < 1440; count++)
                {
                    grid[count] = (byte)evt.data[count];
                    if ((evt.data[count] == '0') || (evt.data[count] == '1'))
                    {
                        grid[count] = (byte)(evt.data[count] - '0');
                    }
                    if (grid[count] > 0xff)
                        return;
                }

            }
            else
            {
                Array.Clear(grid, 0, 1 * 1440);
                DebugView.Out(string.Format("Length less ={0} Ch:{1} ======>ZZZZ", evt.data.Length, evt.strCamera, (c != null) ? c.Name : null));
            }
            if (c != null)
            {
                timeBar1.initChannel(i, c.Name, true, grid);

                // For these two companies, the channel's cursor is also moved to minute 0.
                if ((evt.CompanyID == (int)MultiCompany.ISONAS)
                    || (evt.CompanyID == (int)MultiCompany.Onlylook))
                {
                    timeBar1.setTimeIndexByChannel(0, (UInt32)i);
                }
            }

            return;
        }
        #endregion
        #region
        /// <summary>
        /// One-day minute map for a camera, handled on the UI thread. It resets the response timers
        /// of matching CompanyID 1000+ servers, decodes 1440 entries as SetTimebar does, and
        /// records end, the index of the last non-zero minute. For example, a last hit at index
        /// 1000 means 16:40. A short payload or a negative result zeros the buffer and leaves end
        /// at 0.
        /// </summary>
        void netSearchFS_Result_1DayMinute(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafenetSearchFS_Result_1DayMinute dt = new SafenetSearchFS_Result_1DayMinute(netSearchFS_Result_1DayMinute);
                this.Invoke(dt, new object[] { sender, e });
                return;
            }
            try
            {
                NetFSEventArgs evt = (NetFSEventArgs)(e);
                foreach (NVRClient.Server.Server s in servList)
                {
                    if ((s.CompanyID >= 1000) && (s.SockIdx == evt.iSockIdx))
                    {
                        s.tmGeneralResponse = 0;
                    }
                }

                int end = 0;
                if ((evt.size < 1440) || (evt.nResult < 0))
                {
                    m_nRemoteRet = evt.nResult;
                    Array.Clear(m_byRemoteRet, 0, 1440);
                }
                else
                {
                    m_nRemoteRet = 0;
                    for (int ch = 0; ch < 1440; ch++)
                    {
                        m_byRemoteRet[ch] = (byte)evt.data[ch];
                        if ((evt.data[ch] == '0') || (evt.data[ch] == '1'))
                        {
                            m_byRemoteRet[ch] = (byte)(evt.data[ch] - '0');
                        }

                        if (m_byRemoteRet[ch] > 0)
                        {
                            end = ch;
                            if (m_byRemoteRet[ch] > 0xff)
                                return;
                        }
                    }
                }
                // While m_nDay is 0, which the day reply sets, the reply only counts down
                // m_requestPB and draws nothing.
                if (m_nDay == 0)
                {
                    DebugView.Out(string.Format(" {0}-{1}-{2} {3}:{4}~~~", m_nYear, m_nMonth, m_nDay, end / 60, end % 60));
                    this.m_requestPB--;
                    return;
                }
                // Builds the time of the day's last recorded minute. m_dtSearchEnd keeps the
                // latest one across replies, and the playback handler compares against it to
                // re-issue a read one minute later.
                DateTime dt = new DateTime(m_nYear, m_nMonth, m_nDay, end / 60, end % 60, 0, 0);
                double lastTime = (double)CTime.ConvertToUnixTimestamp(dt);
                if (lastTime > m_lastSearchTime)
                {
                    m_lastSearchTime = lastTime;
                    m_dtSearchEnd = dt;
                }
                SetTimebar(sender, e);
                // m_requestPB counts replies still outstanding. The wait cursor stays until it
                // reaches 0 or below.
                this.m_requestPB--;
                if (this.m_requestPB <= 0)
                {
                    Program.mainWnd.Cursor = Cursors.Arrow;
                }
                else
                {
                    Program.mainWnd.Cursor = Cursors.WaitCursor;
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }


        }

        /// <summary>
        /// Read result for one camera. It clears that camera's bit in SelectedServer.playbackMask
        /// (camera 1 is bit 0) before checking the handle index. It then stores the result in
        /// m_nChError and wakes the reader. In queue mode it signals the channel's handle, and a
        /// -234 result records the last camera time in the current direction. Otherwise it signals
        /// m_WaitFrame.
        /// </summary>
        void netSearchFS_Result_ReadData(object sender, EventArgs e)
        {
            NetFSEventArgs evt = (NetFSEventArgs)(e);
            if (evt.strCamera != null)
            {
                int index = GetIndexHandleByCameraNo(int.Parse(evt.strCamera), evt.iSockIdx);
                if (SelectedServer != null && SelectedServer.SockIdx == evt.iSockIdx)
                {
                    SelectedServer.playbackMask &= ~(1 << (int.Parse(evt.strCamera) - 1));
                }
                if (index == -1) return;
                m_nChError[index] = evt.nResult;
                if (m_bUseQueue)
                {
                    ((AutoResetEvent)m_MultiHandles[index]).Set();
                    if (evt.nResult == -234)
                    {
                        m_dbChTime[index] = GetLastCameraTime(m_bForward);
                    }
                }
                else
                {
                    m_WaitFrame.Set();
                }
            }
            else
            {
                m_WaitFrame.Set();
            }

            DebugView.Out("m_WaitFrame.Set()");

        }
        #endregion

        #region

        /// <summary>
        /// Each m_MultiHandleIndexs entry packs the socket index in the upper 16 bits and the
        /// camera number in the lower 16. Socket 2, camera 5 is 0x00020005. It returns the first
        /// matching slot, or -1.
        /// </summary>
        int GetIndexHandleByCameraNo(int nCam, int iSockIdx)
        {
            for( int i=0; i<m_MultiHandleIndexs.Length ; ++i)
            {
                if( nCam == (m_MultiHandleIndexs[i]&0xffff) && iSockIdx == (m_MultiHandleIndexs[i] >> 16))
                {
                    return i;
                }
            }
            return -1;

        }

        /// <summary>
        /// True only when both arrays exist and size is between 0 and both lengths. It guards the
        /// payload copies so that Array.Copy cannot throw.
        /// </summary>
        private static bool CopyFits(Array src, Array dst, long size)
        {
            return src != null && dst != null && size >= 0
                && size <= src.LongLength && size <= dst.LongLength;
        }

        /// <summary>
        /// Returns the DisplayPos of the first listed camera matching the number, company and
        /// socket, for CompanyID values at or above Dahua only. When none matches it returns 0, not
        /// -1.
        /// </summary>
        int GetIndexHandleByCameraNoCid(int cid, int nCam, int iSockIdx)
        {
            Camera c= null;
            for (int i = 0; i < this.m_listCameras.Count; i++)
            {
                c = m_listCameras[i];
                if (c.No == nCam && c.server.CompanyID >= (int)MultiCompany.Dahua && c.server.CompanyID == cid && c.server.SockIdx == iSockIdx)
                {
                    return c.DisplayPos;
                }
            }
            return 0;

        }

        #endregion

        #region
        /// <summary>
        /// Playback frame from the shared command object, handled on the UI thread. m_WaitFrame is
        /// set before any check. The header is decoded into m_ChDataRef[index], and a 0 result
        /// drops the frame.
        /// </summary>
        void netCmd_Event_PlaybackRecordData(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafenetCmd_Event_PlaybackRecordData dt = new SafenetCmd_Event_PlaybackRecordData(netCmd_Event_PlaybackRecordData);
                this.Invoke(dt, new object[] { sender, e });
                return;
            }
            if (m_bExit)
            {
                return;
            }

            NetSearchDataRelayArgs evt = (NetSearchDataRelayArgs)(e);
            m_WaitFrame.Set();

            int index = GetIndexHandleByCameraNoCid(evt.CompanyID,evt.CamNo,evt.iSockIdx);
            if (index == -1)
            {
                return;
            }

            // get ref        	
            if (this.GetDataRefInfo(evt.Header, index) == 0)
            {
                return;
            }

            // Near a day boundary (a new day, minute 59, second below 50), it re-issues a read
            // instead of showing the frame.
            if ((m_nDay != m_ChDataRef[index].tmLocal.day) && (m_ChDataRef[index].tmLocal.minute == 59) && (m_ChDataRef[index].tmLocal.second < 50))
            {
                DebugView.Out(string.Format("ReadTime changed day {0}:{1}", m_nDay, m_ChDataRef[index].tmLocal.day));
                PlayControl((int)NetAPIWrapper.NVRCMD.NVRCMD_READ);
                return;
            }
            // For CompanyID 1000+, a frame one minute past the recorded end of the day also
            // triggers a new read.
            if ((evt.CompanyID >= 1000) && (m_dtSearchEnd.Hour == m_ChDataRef[index].tmLocal.hour) && (m_dtSearchEnd.Minute + 1 == m_ChDataRef[index].tmLocal.minute))
            {
                DebugView.Out(string.Format("Day End Recording Time  {0}:{1}", m_dtSearchEnd.Hour, m_dtSearchEnd.Minute));
                PlayControl((int)NetAPIWrapper.NVRCMD.NVRCMD_READ);
                return;
            }
            if (evt.CompanyID >= 1000 )
            {
                // Shifts byChannel up by one before it is compared with s.m_csCamera.No in the
                // audio branch below.
                m_ChDataRef[index].byChannel += 1;
            }
            // Only JPEG (1) and audio (2) payloads are copied, and only when CopyFits passes.
            if ((m_ChDataRef[index].wDataType == 1) ||// jpeg
                (m_ChDataRef[index].wDataType == 2))// audio
            {
                if (!CopyFits(evt.Buffer, m_ChDataRef[index].data, evt.Size))
                {
                    return;
                }
                Array.Copy(evt.Buffer, m_ChDataRef[index].data, evt.Size);
            }
            if (evt.CompanyID == (int)MultiCompany.Dahua )
            {
                if (Cursor == Cursors.WaitCursor)
                {
                    Cursor = Cursors.Arrow;
                }
            }
            else if (evt.CompanyID == (int)MultiCompany.ISONAS || evt.CompanyID == (int)MultiCompany.Onlylook)
            {
                if (Cursor == Cursors.WaitCursor)
                {
                    Cursor = Cursors.Arrow;
                }
            }
            else if (evt.CompanyID == (int)MultiCompany.Hanwha)
            {
                if (Cursor == Cursors.WaitCursor)
                {
                    Cursor = Cursors.Arrow;
                }
            }

            // Once every camera bit of playbackMask has been cleared by arriving frames, the
            // server's response timer is reset.
            if (SelectedServer != null && SelectedServer.playbackMask > 0 && SelectedServer.SockIdx == evt.iSockIdx)
            {
                SelectedServer.playbackMask &= ~(1 << (evt.CamNo - 1));
                if (SelectedServer.playbackMask == 0)
                {
                    SelectedServer.tmGeneralResponse = 0;
                }
            }

            // Routes the frame to each tile showing this camera. For video, Hanwha frames go to
            // SetData3. Other video sets a title such as "3. Lobby, " plus a zero-padded date and
            // time ending in "09:05:07.250", and resizes the panel when the width or height
            // changes.
            foreach (SearchOne s in m_displayList)
            {
                if (s.m_csCamera != null && s.m_csCamera.server != null && 
                    s.m_csCamera.server.CompanyID == evt.CompanyID && 
                    s.m_csCamera.server.SockIdx == evt.iSockIdx && 
                    s.m_csCamera.No == evt.CamNo)
                {
                    SystemTime tmL = m_ChDataRef[index].tmLocal;
                    s.m_DataRef = m_ChDataRef[index];
                    CS_DATA_REF csData = m_ChDataRef[index];

                    if (m_ChDataRef[index].wDataType == 1)
                    {
                        string str = string.Format("{0}. {1}, {2}-{3:00}-{4:00} {5:00}:{6:00}:{7:00}.{8:000}", s.m_csCamera.No, s.m_csCamera.Name, tmL.year, tmL.month, tmL.day, tmL.hour, tmL.minute, tmL.second, tmL.millisecond);
                        if (evt.CompanyID == (int)MultiCompany.Hanwha )
                        {
                            
                            s.SetData3(csData, csData.data, csData.dwSize);
                        }
                        else
                        {
                            s.SetTitle(str);
                            if (s.m_nWidth != (int)csData.wDataInfo1 || s.m_nHeight != (int)csData.wDataInfo2)
                            {
                                s.m_nWidth = (int)csData.wDataInfo1;
                                s.m_nHeight = (int)csData.wDataInfo2;
                                s.setResizePanelDisplay(s.getRatioStatus());
                            }
                        }
                        ((AutoResetEvent)m_MultiHandles[index]).Set();
                        // The break leaves the loop before the time-tracking code at the end of
                        // the loop body, so a video frame that reaches its tile does not move the
                        // time bar. That code runs for each tile the loop passes over.
                        break;
                    }
                    else if ((m_ChDataRef[index].byChannel == s.m_csCamera.No) &&
                        (m_ChDataRef[index].wDataType == 2))
                    {
                        // Audio plays only on the focused tile with audio enabled. ISONAS and
                        // Onlylook play through NetSDVR.AudioPlay, and the rest decode the copied
                        // buffer through PlayAudio.
                        s.AudioCount++;

                        if (s.m_bFocused && s.bPlayAudio)
                        {
                            if (evt.CompanyID == (int)MultiCompany.Dahua || evt.CompanyID == (int)MultiCompany.Hanwha)
                            {
                                PlayAudio(m_ChDataRef[index].data, m_ChDataRef[index].dwSize, evt.CompanyID);
                            }
                            else if (evt.CompanyID == (int)MultiCompany.ISONAS || evt.CompanyID == (int)MultiCompany.Onlylook)
                            {
                                NetSDVR.AudioPlay(evt.CompanyID, evt.iSockIdx, 0, 1);
                            }
                            else
                            {
                                PlayAudio(m_ChDataRef[index].data, m_ChDataRef[index].dwSize, evt.CompanyID);
                            }
                        }
                    }
                }
                // The time bar position is hour*60+minute, so 14:30 gives 870. NVR, Dahua and
                // Hanwha move the shared cursor only when the hour or minute changes. ISONAS and
                // Onlylook move the channel cursor on every pass.
                SystemTime tm = m_ChDataRef[index].tmLocal;

                if ((tm.hour != m_nHour) || (tm.minute != m_nMinute))
                {
                    if ((evt.CompanyID == (int)MultiCompany.NVR) || 
                        (evt.CompanyID == (int)MultiCompany.Dahua) || 
                        (evt.CompanyID == (int)MultiCompany.Hanwha))
                    {

                        timeBar1.setTimeIndex((uint)(tm.hour * 60 + tm.minute));
                    }


                }
                if ((evt.CompanyID == (int)MultiCompany.ISONAS) || (evt.CompanyID == (int)MultiCompany.Onlylook))
                {
                    timeBar1.setTimeIndexByChannel((uint)(tm.hour * 60 + tm.minute), (uint)(index));
                }
                // The stored date and time feed the day-boundary check above and the end-time
                // calculation in the one-day minute handler.
                m_nYear = tm.year;
                m_nMonth = tm.month;
                m_nDay = tm.day;
                m_nHour = tm.hour;
                m_nMinute = tm.minute;
                m_nSecond = tm.second;

            }
        }
        /// <summary>
        /// Frame from the relay media socket. It is not marshalled to the UI thread. The camera is
        /// located through the packed handle table, and the header and payload are decoded as in
        /// the playback handler.
        /// </summary>
        void netSearchCmd_Event_RecvRecordData(object sender, EventArgs e)
        {
            
            NetSearchDataRelayArgs evt = (NetSearchDataRelayArgs)(e);
            int index;

            index = GetIndexHandleByCameraNo(evt.CamNo, evt.iSockIdx);
            if (index == -1)
            {
                return;
            }

            // get ref        	
            if (this.GetDataRefInfo(evt.Header, index) == 0)
            {
                return;
            }
            if ((m_ChDataRef[index].wDataType == 1) ||// jpeg
                (m_ChDataRef[index].wDataType == 2))// audio
            {
                if (!CopyFits(evt.Buffer, m_ChDataRef[index].data, evt.Size))
                {
                    return;
                }
                Array.Copy(evt.Buffer, m_ChDataRef[index].data, evt.Size);
            }

            Application.DoEvents();
            // In queue mode, the frame is queued for its channel. If AddQueue fails, the channel's
            // handle is signalled directly. Without queueing, m_WaitFrame is set.
            if (m_bUseQueue)
            {
                if (AddQueue(m_ChDataRef[index], evt.iSockIdx, 0) == false)
                {
                    ((AutoResetEvent)m_MultiHandles[index]).Set();
                    return;
                }

            }
            else
            {
                m_WaitFrame.Set();
            }

            return;
        }
        #endregion
    }
}
