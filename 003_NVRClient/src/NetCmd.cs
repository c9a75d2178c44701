/*
 * Connects the client to recording servers through two native libraries, NetRS for servers whose
 * CompanyID is 0 and NetSDVR for servers whose CompanyID is 1000 or more, and turns their
 * callbacks into .NET events. Init_RelayServer must run first: it opens both libraries, allocates
 * the shared receive buffers and registers every callback. Init_RelayServerOne and
 * Close_RelayServerOne then connect or disconnect one entry of serverList, and the native connect
 * result callbacks later mark that entry connected. Incoming video, audio, command, device and
 * playback data is copied into reused buffers under a lock and matched to its server by CompanyID
 * and socket index before the event is raised. The Send and Set methods route outgoing commands to
 * whichever library the server's CompanyID selects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using NVRClient.Server;


namespace NVRClient
{
    /// <summary>
    /// Holds one set of receive buffers and event argument objects per data kind, shared by all
    /// servers, so a handler sees data only until the next callback of the same kind overwrites it.
    /// </summary>
    public class NetCmd
    {
        /// <summary>
        /// Codes of the relay commands and their replies (the first four characters of a packet).
        /// A reply has the code of its request: CurrentPreset answers PtzControl's "1251No" with
        /// the camera's PTZ id, "No,PtzId".
        /// </summary>
        public enum CmdType1200
        {
            /// <summary>
            /// The callbacks compare parsed codes against plain integers such as 1200, 1209 and
            /// 1000, not against these members, so a changed value here does not change their
            /// filtering.
            /// </summary>
            RequestXml = 1000, NotifyChanged = 1001, RequestOneFile = 1002,
            IFRAME = 1200, CurrentPreset = 1251, Resolution = 1204, SCHEDULE_TYPE = 1205, MANUAL_TRANSFER = 1207,
            CameraStatus = 1209, CameraStatusAll = 1211, ResponseImportXml = 1212, DeviceRoutineStatus = 1213,
            DeviceAdd = 1221, DeviceDelete = 1222, DeviceUpdate = 1223, DeviceEmergency = 1224,
            StorageInit = 1225, StorageRead = 1226, StorageWrite = 1227, ScheduleRead = 1228, ScheduleWrite = 1229,
            NetworkSettingRead = 1231, NetworkSettingWrite = 1232, UserSettingWrite = 1233,
            UserAdd = 1236, UserDelete = 1237, UserChange = 1238, UserGroupChange = 1239,
            CameraSettingGet = 1242, CameraSettingSet = 1243, DeviceConnect = 1244, ExceptionReceive = 1999
        };

        #region Delegates

        /// <summary>
        /// The delegates are kept in static fields and also pinned by the GCHandles below, so the
        /// function pointers given to the native libraries stay reachable for as long as they can
        /// be called.
        /// </summary>
        public static ConnectResult connectResult = null;
        public static DisconnectResult disconnectResult = null;
        public static RelayVideoData relayVideoData = null;
        public static RelayAudioData relayAudioData = null;
        public static RelayCommand relayCommand = null;
        /// <summary>
        /// Each handle is allocated in Init_RelayServer right after its delegate is registered;
        /// Close_RelayServer frees a handle only when IsAllocated is true, so freeing twice or
        /// before init does not throw.
        /// </summary>
        GCHandle gc_connectResult;
        GCHandle gc_disconnectResult;
        GCHandle gc_relayVideoData;
        GCHandle gc_relayAudioData;
        GCHandle gc_relayCommand;
        public static ConnectDvrResult connectDvrResult = null;
        public static DisconnectDvrResult disconnectDvrResult = null;
        public static RelayVideoDvrData relayVideoDvrData = null;
        public static RelayAudioDvrData relayAudioDvrData = null;
        public static RelayCommandDvr relayCommandDvr = null;
        public static DvrDeviceInfo dvrDeviceInfo = null;
        public static DvrDeviceDiscover dvrDeviceDiscover = null;
        public static PlaybackRecordData playbackRecordData = null;
        GCHandle gc_connectDvrResult;
        GCHandle gc_disconnectDvrResult;
        GCHandle gc_relayVideoDvrData;
        GCHandle gc_relayAudioDvrData;
        GCHandle gc_relayCommandDvr;
        GCHandle gc_dvrDeviceInfo;
        GCHandle gc_dvrDeviceDiscover;
        GCHandle gc_playbackRecordData;

        /// <summary>
        /// Filled from the server being connected in Init_RelayServerOne and passed as character
        /// arrays to ConnectToHost.
        /// </summary>
        char[] NVR_IP;
        char[] NVR_ID;
        char[] NVR_PW;

        #endregion
       
        #region Private Members

        // command data
        private const uint CMD_BUF_LENGTH = 1024;
        /// <summary>
        /// Starting capacities; each callback enlarges its buffer when a packet is larger and never
        /// shrinks it.
        /// </summary>
        private const uint CMD_DVR_BUF_LENGTH = 1024;
        
        // Video data
        private const uint VID_BUF_LENGTH = 1280 * 720 * 16 / 8;
        /// <summary>
        /// The relay video size is a 1280 by 720 frame at 16 bits per pixel, 1,843,200 bytes, while
        /// the DVR video buffer starts at 327,680 bytes.
        /// </summary>
        private const uint VID_DVR_BUF_LENGTH = 327680;

        // Audio data
        private const uint AUD_BUF_LENGTH = 1280;
        
        /// <summary>
        /// Current capacity of each buffer, updated together with the buffer whenever a larger
        /// packet forces a reallocation.
        /// </summary>
        uint CmdBuffLength = CMD_BUF_LENGTH;
        uint CmdDvrBuffLength = CMD_DVR_BUF_LENGTH;
        uint VidBuffLength = VID_BUF_LENGTH;
        uint VidDvrBuffLength = VID_DVR_BUF_LENGTH;
        uint AudBuffLength = AUD_BUF_LENGTH;


        // Buffers
        byte[] CmdBuff = null;
        byte[] CmdDvrBuff = null;
        byte[] VidBuff = null;
        byte[] VidDvrBuff = null;
        byte[] AudBuff = null;
        /// <summary>
        /// Playback buffers start as null with length 0, so the first playback callback with any
        /// positive size allocates them.
        /// </summary>
        byte[] DataBuff = null;
        byte[] DataHeader = null;
        uint DataBuffLength = 0;

        #endregion

        #region Public Members

        /// <summary>
        /// Specify the NVR's IP address to be connected.
        /// </summary>
        public string Server_IP { get; set; }

        /// <summary>
        /// Specify the NVR's port to be connected. Default value is 7500.
        /// </summary>
        public uint Server_Port { get; set; }

        /// <summary>
        /// The callbacks enumerate this list without a null check to map a (CompanyID, SockIdx)
        /// pair to its server, so it must be set before any connection is started.
        /// </summary>
        public List<Server.Server> serverList { get; set; }

        /// <summary>
        /// While true, the video and audio callbacks and the DVR command callback drop their data,
        /// and the relay command callback drops every code except 1000.
        /// </summary>
        public bool AddEventPublishing { set; get; }
        
        /// <summary>
        /// Connected and Disconnected are raised with the Server as sender, video with this NetCmd
        /// as sender, and device discovery with the boxed CompanyID as sender.
        /// </summary>
        public event EventHandler Event_Connected;
        public event EventHandler Event_Disconnected;
        public event EventHandler Event_RecvVideoData;
        public event EventHandler Event_RecvAudioData;
        public event EventHandler Event_ReceivedData;
        public event EventHandler Event_CameraInfo;
        public event EventHandler Event_DeviceDiscover;
        public event EventHandler Event_RecvCommandData;
        public event EventHandler Event_PlaybackRecordData;
        public event EventHandler Event_ReceivedDataDvr;

        #endregion

        /// <summary>
        /// Defaults point at the local machine on port 7500; no native call is made until
        /// Init_RelayServer.
        /// </summary>
        public NetCmd()
        {
            
            Server_IP = "127.0.0.1";
            Server_Port = 7500;
        }
		
        /// <summary>
        /// Opens both native libraries, sizes the command and video buffers one byte past their
        /// capacity so a terminating zero fits, builds the camera status timer, and registers every
        /// callback before NetSDVR.Open is called.
        /// </summary>
        public unsafe void Init_RelayServer()
        {
            //-------------------------------
            // RelayServerForNVRClient 초기화
            //-------------------------------
            DebugView.Out("Init_RelayServer..... - 0");
            try{
                // A failure to load NetRS is only logged, and initialization carries on to the
                // buffers and NetSDVR registration.
                NetRS.Open();
            }catch(BadImageFormatException exc){
                Console.WriteLine(exc.StackTrace);
            }catch(Exception exc){
                DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
            }
            DebugView.Out("Init_RelayServer..... - 1");
            // The extra byte holds the zero that CB_RelayCommand writes at CmdBuff[size].
            CmdBuff = new byte[CmdBuffLength + 1];
            VidBuff = new byte[VidBuffLength + 1];

            CmdDvrBuff = new byte[CmdDvrBuffLength + 1];
            VidDvrBuff = new byte[VidDvrBuffLength + 1];

            // Each tick, every 5000 ms once the timer runs, asks connected servers with CompanyID
            // 2000 for their camera status.
            timerGetConnectCamera = new System.Windows.Forms.Timer();
            timerGetConnectCamera.Tick += new EventHandler(timerGetConnectCamera_Tick);
            timerGetConnectCamera.Interval = 5000;

            AudBuff = new byte[AudBuffLength];
            

            // The same pattern repeats for every callback: store the delegate, hand it to the
            // library, then pin it with a GCHandle.
            connectResult = CB_ConnectResult;
            NetRS.NET_SetCB_ConnectResult(connectResult);
            // GCHandle.Alloc with the default Normal type keeps the delegate from being collected
            // while native code holds its pointer.
            gc_connectResult = GCHandle.Alloc(connectResult);
            
            disconnectResult = CB_DisconnectResult;
            NetRS.NET_SetCB_Disconnected(disconnectResult);
            gc_disconnectResult = GCHandle.Alloc(disconnectResult);
            DebugView.Out("Init_RelayServer..... - 2");
            //-------------------------------
            // RelayServer 초기화
            //-------------------------------
           
            relayVideoData = CB_RelayVideoData;
            relayAudioData = CB_RelayAudioData;
            relayCommand = CB_RelayCommand;

            // Relay video, audio and command callbacks all report a socket index only; they match
            // servers with CompanyID 0.
            NetRS.NET_SetCB_RelayVideoData(relayVideoData);   
                    gc_relayVideoData = GCHandle.Alloc(relayVideoData);
            NetRS.NET_SetCB_RelayAudioData(relayAudioData);
                    gc_relayAudioData = GCHandle.Alloc(relayAudioData);
            NetRS.NET_SetCB_RelayCommand(relayCommand);
                    gc_relayCommand = GCHandle.Alloc(relayCommand);
            DebugView.Out("Init_RelayServer..... - 3");
            //-------------------------------
            // DVR 초기화
            //-------------------------------
            connectDvrResult = CB_ConnectDvrResult;
            // The DVR callbacks add a cid argument, which is compared against Server.CompanyID
            // alongside the socket index.
            NetSDVR.SetCB_ConnectResult(connectDvrResult);
            gc_connectDvrResult = GCHandle.Alloc(connectDvrResult);

            disconnectDvrResult = CB_DisconnectDvrResult;
            NetSDVR.SetCB_Disconnected(disconnectDvrResult);
            gc_disconnectDvrResult = GCHandle.Alloc(disconnectDvrResult);
            DebugView.Out("Init_RelayServer..... - 4");
            //-------------------------------
            // SDVR 초기화
            //-------------------------------
            relayVideoDvrData = CB_RelayVideoDvrData;
            relayAudioDvrData = CB_RelayAudioDvrData;
            relayCommandDvr = CB_RelayCommandDvr;
            dvrDeviceDiscover = CB_DeviceDiscover;
            playbackRecordData = CB_PlaybackRecordData;
            dvrDeviceInfo = CB_DeviceInfo;
            DebugView.Out("Init_RelayServer..... - 5");
            // Each SDVR callback is registered before NetSDVR.Open so no early event can reach an
            // unset callback.
            NetSDVR.SetCB_RelayVideoData(relayVideoDvrData);
                    gc_relayVideoDvrData = GCHandle.Alloc(relayVideoDvrData);
            NetSDVR.SetCB_RelayAudioData(relayAudioDvrData);
                    gc_relayAudioDvrData = GCHandle.Alloc(relayAudioDvrData);
            NetSDVR.SetCB_RelayCommand(relayCommandDvr);
                    gc_relayCommandDvr = GCHandle.Alloc(relayCommandDvr);
            NetSDVR.SetCB_DeviceDiscover(dvrDeviceDiscover);
                    gc_dvrDeviceDiscover = GCHandle.Alloc(dvrDeviceDiscover);
            NetSDVR.SetCB_PlaybackData(playbackRecordData);
                    gc_playbackRecordData = GCHandle.Alloc(playbackRecordData);
            NetSDVR.SetCB_DeviceInfo(dvrDeviceInfo);
                    gc_dvrDeviceInfo = GCHandle.Alloc(dvrDeviceInfo);
            DebugView.Out("Init_RelayServer..... - 6");
            // NetSDVR is opened and later closed with the same argument, 4000.
            NetSDVR.Open(4000);
            DebugView.Out("Init_RelayServer..... - 7");
        }

        /// <summary>
        /// Starts a connection for one server unless it is already connected or a recent attempt is
        /// still pending; the result arrives later through CB_ConnectResult or CB_ConnectDvrResult.
        /// </summary>
        public void Init_RelayServerOne(Server.Server s)
        {
            DebugView.Out("Try connecting Server Init_RelayServerOne....." + s.Name);
                

            // A server already marked connected is left alone, so repeated calls do not open a
            // second socket.
            if (s == null || s.bConnected == true) { DebugView.Out("Try connecting Server...." + s.Name+" || Connected :"+s.bConnected); return; }
            DebugView.Out("Try connecting Server....." + s.Name);

            // The IP and password are passed as character arrays, while the ID is sent as UTF-8
            // bytes.
            NVR_IP = s.IP.ToCharArray();
            byte[] Id = UnicodeEncoding.UTF8.GetBytes(s.ServerID);
            NVR_PW = s.ServerPW.ToCharArray();
            
            // TryConnect holds the Unix timestamp of the last attempt in seconds, as produced by
            // CTime.ConvertToUnixTimestamp.
            double curTime = CTime.ConvertToUnixTimestamp(DateTime.Now);

            DebugView.Out(string.Format("try con Init_RelayServerOne dwCur [{0}] - SelectedServer.TryConnect[{1}] = [{2}] || SelectedServer.bTryConectting [{3}]", curTime, s.TryConnect, (curTime - s.TryConnect), s.nTryConnectting));
            DebugView.Out(string.Format("-- s.nTryConnectting : [{0}]",s.Name));
            
            // The decrement runs only when the time window has passed, because || short-circuits.
            // Example for an SDVR server left at 3: the next three calls after the window give 2,
            // 1 and 0, so the first two return and the third connects. A connect callback sets the
            // count to 0, making the next decrement -1 and letting the call through.
            if ((curTime - s.TryConnect < Program.mainWnd.TRYCONNECT_TIME) || ((s.nTryConnectting = s.nTryConnectting - 1) > 0))              
            {
                DebugView.Out(string.Format("이미 서버와 접속을 시도중입니다.[{0}]", s.Name));
                return;
            }

            // The attempt time and count are recorded before calling the library, so a failing
            // connect still throttles the next try.
            s.TryConnect = curTime;
            s.nTryConnectting = 3;
            try
            {
                // CompanyID 0 goes to NetRS and 1000 or more to NetSDVR; values from 1 to 999 make
                // no connection but still update TryConnect and the count.
                if (s.CompanyID == 0)
                {
					
                    s.SockIdx = NetRS.ConnectToHost(NVR_IP, Id, NVR_PW, s.Port, s.CompanyID);
					// Relay server attempts clear the count at once, so only the time window
					// throttles them.
					s.nTryConnectting = 0;
				} else if (s.CompanyID >= 1000)
                {
                    DebugView.Out(string.Format("Login.............{0}", s.ToString()));
                    // The returned socket index is what every callback later compares against
                    // SockIdx.
                    s.SockIdx = NetSDVR.ConnectToHost(s.CompanyID, NVR_IP, Id, NVR_PW, s.Port);
                }
                DebugView.Out(string.Format("After ConnectToServer.............{0} ,SockIdx={1}", s.ToString(), s.SockIdx));
            }
            catch (Exception exc)
            {
                DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
            }
        }

        System.Windows.Forms.Timer timerGetConnectCamera = null;


        /// <summary>
        /// Sends "12090", the CameraStatus code 1209 followed by 0, to each connected server with
        /// CompanyID 2000; Send_RelayCommand itself skips servers without a valid socket.
        /// </summary>
        public void timerGetConnectCamera_Tick(object sender, EventArgs e)
        {
            DebugView.Out(string.Format("timerGetConnectCamera_Tick "));
            foreach (Server.Server s in serverList)
            {
                if (s != null && s.CompanyID == 2000 && s.bConnected == true)
                {
                    DebugView.Out(string.Format("timerGetConnectCamera_Tick Name={0} s,Sock={1}", s.Name, s.SockIdx));
                    Send_RelayCommand(s, "12090");
                }
            }
        }
        /// <summary>
        /// Closing before initializing clears a connected socket first; because
        /// Close_RelayServerOne does not reset bConnected, Init_RelayServerOne returns early for a
        /// server that was marked connected.
        /// </summary>
        public void Reinit_RelayServerOne(Server.Server s)
        {
            Close_RelayServerOne(s);
            Init_RelayServerOne(s);
            DebugView.Out(string.Format("Reinit_RelayServerOne End"));
        }
        /// <summary>
        /// Disconnects every connected server through its library, waits briefly, closes both
        /// libraries and then frees the callback handles.
        /// </summary>
        public void Close_RelayServer()
        {
            if (serverList == null) return;

			foreach (Server.Server s in serverList)
			{
                // Only servers with a valid socket and bConnected set are disconnected; their flag
                // is cleared here rather than waiting for a disconnect callback.
                if (s.SockIdx != -1 && s.bConnected == true)
                {
                    DebugView.Out(string.Format("netCmd before Disconnect! {0} {1}", s.Name, s.SockIdx));

                    if (s.CompanyID == 0)
                        NetRS.DisconnectToHost(s.SockIdx);
                    else if (s.CompanyID >= 1000)
                        NetSDVR.DisconnectToHost(s.CompanyID, s.SockIdx);

                    DebugView.Out(string.Format("netCmd after Disconnect! {0} ", s.Name));
                    s.bConnected = false;
				}
			}

            // The short sleep gives the disconnect calls a moment before the libraries are closed.
            Thread.Sleep(10);
            //-------------------------------
            // RelayServer 해제
            //-------------------------------
			NetRS.Close();
            //-------------------------------
            // DVR 해제
            //-------------------------------
            NetSDVR.Close(4000);

            //-------------------------------
            // Mem 해제
            //-------------------------------
            if (gc_connectDvrResult.IsAllocated) { gc_connectDvrResult.Free(); }
            if (gc_disconnectDvrResult.IsAllocated) { gc_disconnectDvrResult.Free(); }
            if (gc_relayCommandDvr.IsAllocated) { gc_relayCommandDvr.Free(); }           
            if (gc_dvrDeviceInfo.IsAllocated) { gc_dvrDeviceInfo.Free(); }
            

            // Handles are freed only after both libraries are closed, so no native callback should
            // still reach the delegates.
            if (gc_connectResult.IsAllocated) { gc_connectResult.Free(); }
            if (gc_disconnectResult.IsAllocated) { gc_disconnectResult.Free(); }
            if (gc_relayCommand.IsAllocated) { gc_relayCommand.Free(); }

            

        }

        /// <summary>
        /// Disconnects one server while telling the callbacks to ignore data from its socket, then
        /// clears the ignore markers.
        /// </summary>
        public void Close_RelayServerOne(Server.Server s)
        {
            if (s == null) return;

            if (s.SockIdx != -1 && s.bConnected == true)
            {
                // While these two markers match a callback's socket and CompanyID, the media and
                // command callbacks return before touching any buffer.
                bIgnoreRelay = s.SockIdx;
                bIgnoreCid = s.CompanyID;
                // Pumping messages and sleeping 100 ms lets queued work run with the ignore
                // markers already in place, before DisconnectToHost is called.
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
                Application.DoEvents();
                DebugView.Out(string.Format("Close_RelayServerOne before Disconnect! {0} {1}", s.Name, s.SockIdx));
                // The same CompanyID routing as Init_RelayServerOne decides which library closes
                // the socket.
                if (s.CompanyID == 0)
                    NetRS.DisconnectToHost(s.SockIdx);
                else if (s.CompanyID >= 1000)
                    NetSDVR.DisconnectToHost(s.CompanyID, s.SockIdx);
					
				DebugView.Out(string.Format("DisconnectToHost End" ));
				// Resetting to -1 matches no real socket, so callbacks resume normal handling.
				bIgnoreRelay = -1;
                bIgnoreCid = -1;
            }
			DebugView.Out(string.Format("Close_RelayServerOne End"));
        }


        /// <summary>
        /// Marked volatile so a callback reads the latest value written by Close_RelayServerOne
        /// instead of a cached one.
        /// </summary>
        private volatile int bIgnoreRelay = -1;
        private volatile int bIgnoreCid = -1;

        #region Callback Methods

        /// <summary>
        /// Handles the NetRS connect result for the server whose socket index matches and whose
        /// CompanyID is 0; reason 1 means connected and 2, 3 and 4 are failures with their own
        /// message.
        /// </summary>
        public void CB_ConnectResult(int iSockidx, int reason)
        {
            DebugView.Out(string.Format("CB_ConnectResult SockIdx={0} reason={1}", iSockidx, reason));
            try
            {
                foreach (NVRClient.Server.Server s in serverList)
                {
                    DebugView.Out(string.Format("CheckSock Name={0} s,Sock={1} iSockidx={2}", s.Name, s.SockIdx, iSockidx));
                    // Socket indexes are compared together with CompanyID 0 because the SDVR
                    // library can hand out the same index numbers.
                    if (s.SockIdx == iSockidx && s.CompanyID == 0)
                    {
                        // Any reported result ends the pending attempt, so Init_RelayServerOne may
                        // try again once its time window passes.
                        s.nTryConnectting = 0;
                        // Only reason 1 stops the loop; a failure keeps scanning, but after
                        // SockIdx is set to -1 the same server cannot match again.
                        if (reason == 1)
                        {
                            DebugView.Out(DebugView.LOG_TYPE.CONNECT, "IDS_CONNECTTOSERVER", s.ToString());
                            s.bConnected = true;
                            s.TryConnect = 0;
                            s.IsAuthReject = false;
                            if (Event_Connected != null) Event_Connected(s, new EventArgs());
                            break;
                        }
                        else if (reason == 2) //이미 연결된 ID 거부 
						{
							// Setting SockIdx to -1 makes the Send and Select methods skip this
							// server and flags the rejection through IsAuthReject.
							s.SockIdx = -1;
                            s.IsAuthReject = true;
                            Program.mainWnd.ShowMessageForm("NVRClient", Program.mainWnd.m_ResourceManager.GetString("MSG17") + "-" + s.Name);
						}
						else if (reason == 3)
						{
							s.SockIdx = -1;
                            Program.mainWnd.ShowMessageForm("NVRClient", Program.mainWnd.m_ResourceManager.GetString("MSG24") + "-" + s.Name);
						}
						else if (reason == 4)
                        { 
                            s.SockIdx = -1;
							Program.mainWnd.ShowMessageForm("NVRClient", Program.mainWnd.m_ResourceManager.GetString("MSG25") + "-" + s.Name);
						}
                    }
                }
            }
            catch (Exception exc)
            {
                DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
            }
        }
        
        /// <summary>
        /// Marks the matching relay server disconnected, raises Event_Disconnected while SockIdx
        /// still holds the old value, then clears SockIdx.
        /// </summary>
        public void CB_DisconnectResult(int iSockidx, int reason)
        {
            DebugView.Out(string.Format("SockIdx={0} reason={1}", iSockidx, reason));
            foreach (NVRClient.Server.Server s in serverList)
            {
                // Only CompanyID 0 servers match here; SDVR disconnects come through
                // CB_DisconnectDvrResult.
                if (s.SockIdx == iSockidx && s.CompanyID == 0)
                {
					DebugView.Out(DebugView.LOG_TYPE.CONNECT, "IDS_DISCONNECTWITHSERVER", s.ToString());
					s.bConnected = false;
                    s.TryConnect = 0;
                    if (Event_Disconnected != null) Event_Disconnected(s, new EventArgs());
                    // SockIdx is cleared after the event so handlers can still see which socket
                    // was lost.
                    s.SockIdx = -1;
                    break;
                }
            }
        }

        /// <summary>
        /// One argument object is reused for every relay video frame, so handlers must copy any
        /// values they keep.
        /// </summary>
        NetVidEventArgs vidEventArgs = null;
        /// <summary>
        /// Copies one relay video frame into VidBuff under vidSync and raises Event_RecvVideoData
        /// with this NetCmd as sender and CompanyID 0.
        /// </summary>
        public unsafe void CB_RelayVideoData(
                int iSockidx,
                int camera,
                [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                byte* data,
                int size,
                int codec,
                int frameType,
                int widht,
                int height,
                int dwReserved)
        {
            // Frames arriving while the main window is closing are dropped before any buffer is
            // touched.
            if (NVRClient.Program.mainWnd != null && NVRClient.Program.mainWnd.bNowClosing) return;

            // Only relay sockets are ignored here, so the check also requires the ignore CompanyID
            // to be 0.
            if (bIgnoreRelay == iSockidx && bIgnoreCid == 0)
            {
                Console.WriteLine("Server...Ignore VideoData");
                return;
            }
            // DoEvents lets the UI process messages while the frame is discarded.
            if (AddEventPublishing == true)
            {
                Application.DoEvents();
                DebugView.Out("Return because AddEventPublishing..........");
                return;
            }
            if (VidBuff == null)
                return;

            // vidSync guards VidBuff and vidEventArgs, which are reused across frames, and stays
            // held while handlers run.
            Monitor.Enter(vidSync);
            
            // The buffer grows to exactly the frame size and never shrinks; a 2,000,000 byte frame
            // replaces the 1,843,200 byte buffer with one of 2,000,000 bytes.
            if (size > VidBuffLength)
            {
                VidBuff = null;
                VidBuff = new byte[size];
                VidBuffLength = (uint)size;
            }
            IntPtr pData = new IntPtr(data);
            Marshal.Copy(pData, VidBuff, 0, size);

            // CameraNo is passed through as the library reports it, unlike the audio callbacks
            // which add one.
            if (vidEventArgs == null)
                vidEventArgs = new NetVidEventArgs();
            vidEventArgs.CameraNo = camera;
            vidEventArgs.Size = size;
            vidEventArgs.Codec = codec;
            vidEventArgs.FrameType = frameType;
            vidEventArgs.Width = widht;
            vidEventArgs.Hieght= height;
            vidEventArgs.Buffer = VidBuff;
            vidEventArgs.SockIdx = iSockidx;
            vidEventArgs.CompanyID = 0;
            // The Buffer handed to handlers is VidBuff itself, valid only until the next relay
            // frame is copied in.
            if (Event_RecvVideoData != null) Event_RecvVideoData(this, vidEventArgs);

            Monitor.Exit(vidSync);
        }
        readonly object vidSync = new object();
        NetAudEventArgs audEventArgs = null;
        NetCmdEventArgs netEventArgs = null;
        DeviceDiscoverEventArgs deviceDiscoverEventArgs = null;
        /// <summary>
        /// Copies one relay audio packet into the shared AudBuff and raises Event_RecvAudioData
        /// with the matching server as sender.
        /// </summary>
        public unsafe void CB_RelayAudioData(
                int iSockidx, 
                int camera, 
                [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                byte* data,
                int size, 
                int codec, 
                int reserved)
        {
            if (NVRClient.Program.mainWnd != null && NVRClient.Program.mainWnd.bNowClosing) return;
            if (bIgnoreRelay == iSockidx && bIgnoreCid == 0)
            {
                Console.WriteLine("disconnecting Server...Ignore AudioData");
                return;
            }
            
            if (AddEventPublishing == true)
            {
                Application.DoEvents();
                DebugView.Out("Return because AddEventPublishing..........");
                return;
            }
            // Audio takes the lock on this instance, the same one CB_RelayCommand and the DVR
            // audio callback use.
            Monitor.Enter(this);

            if (size > AudBuffLength)
            {
                AudBuff = null;
                AudBuff = new byte[size];
                AudBuffLength = (uint)size;
            }
            IntPtr pData = new IntPtr(data);
            Marshal.Copy(pData, AudBuff, 0, size);

            if (audEventArgs == null)
                audEventArgs = new NetAudEventArgs();

            // The camera number becomes one-based here, e.g. library camera 0 is reported as 1.
            audEventArgs.CameraNo = camera + 1;
            audEventArgs.Size = size;
            audEventArgs.Codec = codec;
            audEventArgs.SockIdx = iSockidx;
            audEventArgs.Buffer = AudBuff;
            // The event is raised only when a server with this socket index exists; the CompanyID
            // is not compared here.
            foreach (Server.Server s in serverList)
            {
                if (s.SockIdx == iSockidx)
                {
                    if (Event_RecvAudioData != null) Event_RecvAudioData(s, audEventArgs);
                    break;
                }
            }
            Monitor.Exit(this);
        }

        /// <summary>
        /// Decodes one relay command packet, whose first four ASCII characters are the command
        /// code, filters it by the current menu and flags, and raises Event_ReceivedData or
        /// Event_ReceivedDataDvr for the matching CompanyID 0 server.
        /// </summary>
        public unsafe void CB_RelayCommand(
								int iSockidx,
								[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                char* data,
                                int size)
        {
            if (NVRClient.Program.mainWnd != null && NVRClient.Program.mainWnd.bNowClosing) return;
            
            if (bIgnoreRelay == iSockidx && bIgnoreCid == 0)
            {
                Console.WriteLine("disconnecting Server...Ignore MultiCommand");
                return;
            }
            
            Monitor.Enter(this);
            // Growth allocates one byte more than the packet so the terminating zero below always
            // fits.
            if (size > CmdBuffLength)
            {
                CmdBuffLength = (uint)size;
                CmdBuff = null;
                CmdBuff = new byte[CmdBuffLength + 1];
            }
            IntPtr pData = new IntPtr(data);
            Marshal.Copy(pData, CmdBuff, 0, size);
            // The zero after the packet ends the text for readers of the raw buffer.
            CmdBuff[size] = 0;
            // Packets shorter than the four-character code are logged and dropped, releasing the
            // lock on this early return as on every other.
            if (size < 4)
            {
                DebugView.Out("Protocol size is less than 4. -->" + size.ToString());
                Monitor.Exit(this);
                return;
            }
            // ASCII to UTF-16 conversion keeps one character per byte, so string positions in
            // strData equal byte offsets in CmdBuff.
            byte[] uni = UnicodeEncoding.Convert(Encoding.ASCII, Encoding.Unicode, CmdBuff, 0, size);
            string strData = UnicodeEncoding.Unicode.GetString(uni);

            #region < 데이타 파싱 >


            // For example "1209..." yields the code "1209", which must parse as an integer or the
            // packet is dropped.
            string strCmd = strData.Substring(0, 4);



            NetCmdEventArgs nArgs = new NetCmdEventArgs();
            nArgs.Size = size;
            nArgs.SockIdx = iSockidx;
            nArgs.Buffer = CmdBuff;
            nArgs.CompanyID = 0;
            int cmd = 0;

            if (!int.TryParse(strCmd, out cmd))
            {
                Console.WriteLine("Cmd Parse Error...............");
                Monitor.Exit(this);

                return;
            }

            // In the Setup menu, codes 1200, 1209, 1210 and 1211 are discarded before any server
            // lookup.
            if (Program.mainWnd.curMenu == "Setup")//응답대기 상태가 아니면 무시
            {
                if (cmd == 1200 || cmd == 1209 || cmd == 1211 || cmd == 1210)
                {
                    Monitor.Exit(this);
                    return;
                }
            }

            // While IgnoreMultiCommand is set, codes 1244, 1213 and 1227 are discarded.
            if (Program.mainWnd.IgnoreMultiCommand)
            {
                if (cmd == 1244 || cmd == 1213 || cmd == 1227)
                {
                    Console.WriteLine("Ignore MultiCommand.....1244 1213 1227");
                    Monitor.Exit(this);
                    return;
                }
            }

            if (strCmd != "1200") DebugView.Out(strCmd);
            nArgs.Cmd = cmd;

            // dataBegin is -1 when there is no "<?"; such a 1000/1002 is passed on like any
            // other command.
            int dataBegin = strData.IndexOf("<?");

            foreach (Server.Server s in serverList)
            {
                if (s.SockIdx == iSockidx && s.CompanyID == 0)
                {
                    // A 1000 or 1002 reply carrying an XML declaration keeps the text from "<?"
                    // onward as strPacket and writes the same bytes to disk.
                    if ((nArgs.Cmd == 1000 || nArgs.Cmd == 1002) && dataBegin >= 0)
                    {
						nArgs.strPacket = strData.Substring(dataBegin, strData.Length - dataBegin);
						string strFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", s.IP + "_" + s.Port + ".xml");
						using (FileStream fs = File.Open(strFileName, FileMode.Create, FileAccess.Write))
						{
							// Because of the one-to-one ASCII mapping, dataBegin is also the byte
							// offset, so size - dataBegin bytes from there form the XML.
							fs.Write(CmdBuff, dataBegin, (int)(size - dataBegin));
						}
					}
					else
						nArgs.strPacket = strData.Substring(4, strData.Length - 4);
                    
                    
                    // The check comes after the file write, so a 1000 reply is both saved and
                    // published even while AddEventPublishing is on.
                    if (AddEventPublishing == true && nArgs.Cmd != 1000)
                    {
                        Application.DoEvents();
                        DebugView.Out("Return because AddEventPublishing..........");
                        Monitor.Exit(this);
                        return;
                    }
                    // In the Search menu the same four status codes as in Setup are dropped, but
                    // only after the packet has been parsed.
                    if (Program.mainWnd.curMenu == "Search")
                    {
                        if(cmd == 1200 || cmd == 1209 || cmd == 1211 || cmd == 1210)
                        {
                            Monitor.Exit(this);
                            return;
                        }
                    }

                    DebugView.Out(string.Format("CB_RelayCommand  {0} - {1}", nArgs.Cmd, s.Name));

                    // Code 1200 goes to Event_ReceivedDataDvr and every other code to
                    // Event_ReceivedData, both with the server as sender and the lock still held.
                    if (nArgs.Cmd == 1200)
                    {
                        if (Event_ReceivedDataDvr != null) Event_ReceivedDataDvr(s, nArgs);
                    }
                    else
                    {
                        if (Event_ReceivedData != null) Event_ReceivedData(s, nArgs);
                    }
                    
                    break;
                }
            }
            #endregion

            Monitor.Exit(this);
        }

        #endregion
         
        #region Callback Methods

        //DVR

        public void CB_ConnectDvrResult(int cid, int iSockidx, int reason)
        {
            DebugView.Out(string.Format("cid={0} SockIdx={1} reason={2}", cid, iSockidx, reason));
            try 
	        {	        
                // Handles the SDVR connect result, matching on both CompanyID and socket index;
                // reason 1 connects, reasons 2 and 4 clear the socket without a message and reason
                // 3 shows MSG24.
                foreach (NVRClient.Server.Server s in serverList)
                {
                    if (s.SockIdx == iSockidx && s.CompanyID == cid)
                    {
                        DebugView.Out(string.Format("CheckSock Name={0} s,Sock={1} iSockidx={2} reason={3}", s.Name, s.SockIdx, iSockidx, reason));


                        s.nTryConnectting = 0;
                        if (reason == 1)
                        {
                            DebugView.Out(DebugView.LOG_TYPE.CONNECT, "IDS_CONNECTTOSERVER", s.ToString());
                            // A DVR connection also sets bMediaConnected, which the relay path
                            // leaves untouched.
                            s.bConnected = s.bMediaConnected = true;
                            s.TryConnect = 0;
                            s.IsAuthReject = false;
                            if (Event_Connected != null) Event_Connected(s, new EventArgs());
                            break;
                        }
                        else if (reason == 2)//이미 연결된 ID 거부
                        {
                            // As in the relay path, a cleared SockIdx makes the sending methods
                            // skip this server.
                            s.SockIdx = -1;
                            s.IsAuthReject = true;
                        }
						else if (reason == 3)
						{
							s.SockIdx = -1;
                            Program.mainWnd.ShowMessageForm("NVRClient", Program.mainWnd.m_ResourceManager.GetString("MSG24") + "-" + s.Name);
						}
						else if (reason == 4)
						{
							s.SockIdx = -1;
						}
                    }
                }
	        }
	        catch (Exception exc)
	        {
		        DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
	        }	        
        }

        /// <summary>
        /// Marks the matching SDVR server disconnected and raises Event_Disconnected before
        /// clearing its socket index.
        /// </summary>
        public void CB_DisconnectDvrResult(int cid, int iSockidx, int reason)
        {
            DebugView.Out(string.Format("cid={0} SockIdx={1} reason={2}", cid, iSockidx, reason));
			// Rotation is reset on every DVR disconnect report, before and regardless of whether a
			// server matches.
			if (Program.mainWnd.m_nRotateTime != 0)
			{
				Program.mainWnd.rotate(0, true);
			}
			foreach (NVRClient.Server.Server s in serverList)
            {
                if (s.SockIdx == iSockidx && s.CompanyID == cid)
                {
					DebugView.Out(string.Format("2222 cid={0} SockIdx={1} reason={2}", cid, iSockidx, reason));
					DebugView.Out(DebugView.LOG_TYPE.CONNECT, "IDS_DISCONNECTWITHSERVER", s.ToString());
					s.bConnected = false;
                    s.TryConnect = 0;
                    if (Event_Disconnected != null) Event_Disconnected(s, new EventArgs());
                    s.SockIdx = -1;
                    break;
                }
            }
        }

        /// <summary>
        /// Copies one DVR video frame into VidDvrBuff under vidDvrSync, raises Event_RecvVideoData,
        /// then records the server's time and deinterlace flag.
        /// </summary>
        public unsafe void CB_RelayVideoDvrData(
                            int cid,
                            int iSockidx,
                            int camera,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                            byte* data,
                            int size,
                            int codec,
                            int frameType,
                            int widht,
                            int height,
                            int dwReserved)
        {
            if (NVRClient.Program.mainWnd != null && NVRClient.Program.mainWnd.bNowClosing) return;
            if (bIgnoreRelay == iSockidx && bIgnoreCid == cid)
            {
                Console.WriteLine("disconnecting Server...Ignore VideoData");
                return;
            }
            if (AddEventPublishing == true)
            {
                Application.DoEvents();
                DebugView.Out("Return because AddEventPublishing..........");
                return;
            }
            if (VidDvrBuff == null)
                return;

            Monitor.Enter(vidDvrSync);

            // Growth follows the relay video rule: exactly the frame size, never smaller.
            if (size > VidDvrBuffLength)
            {
                VidDvrBuff = null;
                VidDvrBuff = new byte[size];
                VidDvrBuffLength = (uint)size;
            }
            IntPtr pData = new IntPtr(data);
            Marshal.Copy(pData, VidDvrBuff, 0, size);

            #region transform flag

            int transform = 0;
            int quadcontrol = 2;



            int flag;
            // Only for CompanyID 4000 are two bits of frameType read. Example: frameType 3 sets
            // transform to 1 and quadcontrol to 1; frameType 0 leaves transform 0 and quadcontrol
            // 2.
            if (cid == 4000) //DVR만 있는 장비
            {
                flag = frameType & 1;
                if (flag == 1)
                    transform = 1;

                flag = frameType & 2;
                if (flag == 2)
                    quadcontrol = 1;
            }
            #endregion
                        
            if (vidDvrEventArgs == null)
                vidDvrEventArgs = new NetVidEventArgs();
            vidDvrEventArgs.CameraNo = camera;
            vidDvrEventArgs.Size = size;
            vidDvrEventArgs.Codec = codec;
            vidDvrEventArgs.FrameType = frameType;
            vidDvrEventArgs.Width = widht;
            vidDvrEventArgs.Hieght = height;
            vidDvrEventArgs.Buffer = VidDvrBuff;
            vidDvrEventArgs.SockIdx = iSockidx;
            vidDvrEventArgs.CompanyID = cid;

            // For CompanyID 4000 the published FrameType is replaced by quadcontrol, 1 or 2,
            // instead of the raw flags.
            if (cid == 4000)
            {
                vidDvrEventArgs.FrameType = quadcontrol;
            }
            if (Event_RecvVideoData != null) Event_RecvVideoData(this, vidDvrEventArgs);                        
            

            foreach (Server.Server s in serverList)
            {
                if (s.SockIdx == iSockidx && s.CompanyID == cid)
                {
                    // dwReserved is stored as the server's DVR time for each frame.
                    s.DVRTime = (uint)dwReserved;

                    for (int idx = 0; idx < s.cameras.Count; idx++)
                    {
                        // Cameras are one-based, so library camera 0 matches the entry with No 1;
                        // the flag is only ever set here, never cleared.
                        if (s.cameras[idx].No == camera + 1 && transform == 1)
                        {
                            s.cameras[idx].bDeinterace = true;
                            break;
                        }
                    }
                    break;
                }
            }

            Monitor.Exit(vidDvrSync);
        }

        readonly object vidDvrSync = new object();
        readonly object dataDvrSync = new object();
        NetVidEventArgs vidDvrEventArgs = null;
        /// <summary>
        /// Copies one DVR audio packet into AudBuff and raises Event_RecvAudioData for the server
        /// matching both CompanyID and socket index.
        /// </summary>
        public unsafe void CB_RelayAudioDvrData(
                                int cid,
                                int iSockidx,
                                int camera,
                                [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                byte* data,
                                int size,
                                int codec,
                                int reserved)
        {
            if (NVRClient.Program.mainWnd != null && NVRClient.Program.mainWnd.bNowClosing) return;
            if (bIgnoreRelay == iSockidx && bIgnoreCid == cid)
            {
                Console.WriteLine("disconnecting Server...Ignore AudioData");
                return;
            }
            if (AddEventPublishing == true)
            {
                Application.DoEvents();
                DebugView.Out("Return because AddEventPublishing..........");
                return;
            }

            Monitor.Enter(this);

            // DVR audio shares AudBuff and audEventArgs with relay audio, so it takes the same
            // lock on this instance.
            if (size > AudBuffLength)
            {
                AudBuff = null;
                AudBuff = new byte[size];
                AudBuffLength = (uint)size;
            }
            IntPtr pData = new IntPtr(data);
            Marshal.Copy(pData, AudBuff, 0, size);

            if (audEventArgs == null)
                audEventArgs = new NetAudEventArgs();

            // Like relay audio, the camera number is reported one-based.
            audEventArgs.CameraNo = camera + 1;
            audEventArgs.Size = size;
            audEventArgs.Codec = codec;
            audEventArgs.SockIdx = iSockidx;
            audEventArgs.CompanyID = cid;
            audEventArgs.Buffer = AudBuff;
            foreach (Server.Server s in serverList )
            {
                if (s.CompanyID == cid && s.SockIdx == iSockidx)
                {
                    if (Event_RecvAudioData != null) Event_RecvAudioData(s, audEventArgs);
                    break;
                }
            }
            Monitor.Exit(this);
        }

        /// <summary>
        /// Decodes one SDVR command packet; in the Search menu codes 3000 to 3999 go to
        /// Event_RecvCommandData as search replies, and otherwise the packet goes to
        /// Event_ReceivedDataDvr for a connected matching server.
        /// </summary>
        public unsafe void CB_RelayCommandDvr(
                        int cid,
                        int iSockidx,
						[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                        char* data,
                        int size)
        {
            if (NVRClient.Program.mainWnd != null && NVRClient.Program.mainWnd.bNowClosing) return;
            if (bIgnoreRelay == iSockidx && bIgnoreCid == cid)
            {
                Console.WriteLine("disconnecting Server...Ignore MultiCommand");
                return;
            }

            if (AddEventPublishing == true)
            {
                Application.DoEvents();
                DebugView.Out("Return because AddEventPublishing..........");
                return;
            }
            // DVR commands use their own lock, so they do not wait on relay command or audio
            // handling.
            Monitor.Enter(dataDvrSync);
            if (size > CmdDvrBuffLength)
            {
                CmdDvrBuffLength = (uint)size;
                CmdDvrBuff = null;
                // After growth the buffer keeps 32 spare bytes, enough for the zero written at
                // CmdDvrBuff[size].
                CmdDvrBuff = new byte[CmdDvrBuffLength + 32];
            }
			IntPtr pData = new IntPtr(data);
			Marshal.Copy(pData, CmdDvrBuff, 0, size);
            CmdDvrBuff[size] = 0;
            if (size < 4)
            {
                DebugView.Out("Protocol size is less than 4. -->" + size.ToString());
                Monitor.Exit( dataDvrSync);
                return;
            }
            byte[] uni = UnicodeEncoding.Convert(Encoding.ASCII, Encoding.Unicode, CmdDvrBuff, 0, size);
            string strData = UnicodeEncoding.Unicode.GetString(uni);

            #region < 데이타 파싱 >
            // The code is the first four characters, as in the relay command callback.
            string strCmd = strData.Substring(0, 4);

            int cmd = 0;

            if (!int.TryParse(strCmd, out cmd))
            {
                Console.WriteLine("Cmd Parse Error...............");
                Monitor.Exit(dataDvrSync);
	            return;
            }

            if (Program.mainWnd.curMenu == "Setup")//응답대기 상태가 아니면 무시
            {
                if (cmd == 1200 || cmd == 1209 || cmd == 1211 || cmd == 1210)
                {
                    Monitor.Exit(dataDvrSync);
                    return;
                }
            }
            
            // Code 1999 skips the Search branch even in the Search menu and is published through
            // Event_ReceivedDataDvr.
            if(Program.mainWnd.curMenu.Equals("Search") && cmd != 1999 )
            {
                if (cmd < 3000 || cmd >= 4000)
                {
                    Monitor.Exit(dataDvrSync);
                    return;
                }

                NetSearchCmdRelayArgs sargs = new NetSearchCmdRelayArgs();
                sargs.Cmd = cmd;
                sargs.iSockIdx = iSockidx;
                sargs.CompanyID = cid;
                // The camera field runs from index 5 to the first '|'. Example "3001|2|abcX":
                // camera is "2" and the packet is "abc", since the last character is left out.
                // With no '|' after index 5, neither field is set.
                if (strData.Length > 4)
                {
                    int camIdx = 5;
                    for (; camIdx < strData.Length; camIdx++)
                        if (strData[camIdx] == '|')
                        {
                            sargs.strCamera = strData.Substring(5, camIdx - 5);
                            break;
                        }

                    // Math.Max keeps the length from going negative when '|' is the last or
                    // next-to-last character.
                    if (camIdx < strData.Length)
                        sargs.strPacket = strData.Substring(camIdx + 1, Math.Max(0, strData.Length - (camIdx + 2)));
                }
                else
                    sargs.strPacket = "";
                
                foreach (NVRClient.Server.Server s in serverList)
                    if (s.SockIdx == iSockidx && s.CompanyID == cid)
                    {
                        if (Event_RecvCommandData != null) Event_RecvCommandData(s, sargs);
                        break;
                    }
            }
            else
            {

                // The reply goes only to a server still marked connected; strPacket is the text
                // after the four-character code.
                NetCmdEventArgs nArgs = new NetCmdEventArgs();
                nArgs.Size = size;
                nArgs.SockIdx = iSockidx;
                nArgs.Buffer = CmdBuff;
                nArgs.CompanyID = cid;
                nArgs.Cmd = cmd;

                foreach (NVRClient.Server.Server s in serverList)
                {
                    if (s.SockIdx == iSockidx && s.CompanyID == cid && s.bConnected)
                    {
                        nArgs.strPacket = strData.Substring(4, strData.Length - 4);
                        if (Event_ReceivedDataDvr != null) Event_ReceivedDataDvr(s, nArgs);

                        break;
                    }
                }
            }
            #endregion

            Monitor.Exit(dataDvrSync);
        }

        
	        
        /// <summary>
        /// Reports the camera, sensor and alarm counts and the camera name string of a connected
        /// device through Event_CameraInfo.
        /// </summary>
        public unsafe void CB_DeviceInfo(
                                            int cid,
                                            int iSockidx,
                                            int maxCamera,
                                            int maxSensor,
                                            int maxAlarm,
		                                    [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                            char* szCameraName)
        {
            DebugView.Out(string.Format("CB_DeviceInfo In  cid={0} iSockidx={1} maxCamera={2} maxSensor={3} maxAlarm={4}", cid, iSockidx, maxCamera, maxSensor, maxAlarm));
            foreach (NVRClient.Server.Server s in serverList)
            {
                DebugView.Out(string.Format("CheckSock Name={0} s,Sock={1} iSockidx={2}", s.Name, s.SockIdx, iSockidx));
                if (s.SockIdx == iSockidx && s.CompanyID == cid)
                {
                    DebugView.Out(string.Format("CB_DeviceInfo {0} {1} {2} {3} {4}", cid, iSockidx, maxCamera, maxSensor, maxAlarm ));
                    CameraInfoEventArgs e = new CameraInfoEventArgs();
					e.MaxCamera = maxCamera;
					e.MaxSensor = maxSensor;
					e.MaxAlarm = maxAlarm;
					e.CompanyID = cid;
					e.SockIdx = iSockidx;
			        // new string(char*) reads 16-bit characters up to the first zero character.
			        e.strCameraName = new string(szCameraName);
                    if (Event_CameraInfo != null) Event_CameraInfo(s, e);
                    break;
                }
            }
        }

		/// <summary>
		/// Publishes the discovery result with the CompanyID as sender, since a discovered device
		/// has no server entry yet; the argument object is reused between calls.
		/// </summary>
		public unsafe void CB_DeviceDiscover(
                                        int cid,
                                        int maxDevices,
                                        [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                                        char* szDevices,
                                        int size)
        {
			DebugView.Out(string.Format("CB_DeviceDiscover {0},{1},{2}", cid, maxDevices, size));
            if (deviceDiscoverEventArgs == null)
				deviceDiscoverEventArgs = new DeviceDiscoverEventArgs();

			deviceDiscoverEventArgs.CompanyID = cid;
			deviceDiscoverEventArgs.MaxDevices = maxDevices;
			deviceDiscoverEventArgs.StrDevices = new string(szDevices);
			DebugView.Out(string.Format("CB_DeviceDiscover {0}", deviceDiscoverEventArgs.StrDevices));
			if (Event_DeviceDiscover != null)
			{
				DebugView.Out(string.Format("CB_DeviceDiscover Evenet go" ));
				Event_DeviceDiscover(cid, deviceDiscoverEventArgs);
			}
				
        }

        /// <summary>
        /// Sends a text command to one server through its library, skipping servers that are null,
        /// disconnected or without a socket, and any call while the main window is closing.
        /// </summary>
        public void Send_RelayCommand(Server.Server s, string str)
        {
            if (s == null || Program.mainWnd.bNowClosing || s.SockIdx < 0)
                return;

            if (!s.bConnected)
            {
                return;
            }
            // Converting to ASCII replaces any character outside ASCII with '?', so commands must
            // be plain ASCII text.
            byte[] uni = UnicodeEncoding.Unicode.GetBytes(str);
            byte[] asc = UnicodeEncoding.Convert(UnicodeEncoding.Unicode, Encoding.ASCII, uni);

            // CompanyID 0 goes to NetRS, 1000 or more to NetSDVR, and anything else sends nothing.
            if (s.CompanyID == 0)
            {
                DebugView.Out(string.Format("Send_RelayCommand NVR :  {0}==>{1}", s.Name, str));
                NetRS.NET_SendCommand(s.SockIdx, asc, asc.Length);
            }

            else if (s.CompanyID >= 1000)
            {
                DebugView.Out(string.Format("{0}==>{1}", s.Name, str));
                NetSDVR.SendCommand(s.CompanyID, s.SockIdx, asc, asc.Length);
            }
                
        }

		/// <summary>
		/// Sends raw bytes only to relay servers with CompanyID 0; for any other server the call
		/// does nothing.
		/// </summary>
		public void SendBinaryCommand(Server.Server s, byte[] buffer, int nSize)
        {
            if (s.CompanyID == 0)
            {
                NetRS.NET_SendCommand(s.SockIdx, buffer, nSize);
            }
        }

        /// <summary>
        /// Sends the caller's 64-bit channel mask unchanged, bit n standing for channel n, to
        /// whichever library owns the server.
        /// </summary>
        public void SendSelectChannel(Server.Server s, UInt64 mask)
        {
            if (s == null) return;
            if (!s.bConnected)
            {
                return;
            }
            if (s.CompanyID == 0)
            {
                NetRS.SendSelectChannel(s.SockIdx, mask);
            }
            else if (s.CompanyID >= 1000)
            {
                NetSDVR.SendSelectChannel(s.CompanyID, s.SockIdx, mask);
            }

            DebugView.Out(string.Format("SendSelectChannel Server[{0}], Mask[{1:X}]]", s.Name, mask));
        }

        /// <summary>
        /// Starts live video only for a connected server with CompanyID 1000, using channel No - 1
        /// and stream 0 for main or 1 for sub; the library's return value is passed back, otherwise
        /// 0.
        /// </summary>
        public int SetLiveStream(Server.Server s, Camera c)
        {
            if( s.bConnected && s.CompanyID == 1000 )
                return NetSDVR.LivePlay(s.CompanyID, s.SockIdx, c.No - 1, IntPtr.Zero, c.bMainStream == true ? 0 : 1);

            return 0;
        }

        /// <summary>
        /// Applies the server's stored masks: relay servers get the OR of all three masks,
        /// CompanyID 4000 stops channel 0 then gets the same OR, and other SDVR servers get
        /// per-camera LivePlay or LiveStop calls.
        /// </summary>
        public void SendSelectChannel(Server.Server s)
        {
            if (s == null)
                return;

            if (!s.bConnected || s.bExceptionDisconnected)
            {
                return;
            }
			if (s.CompanyID == 0)
			{
				// All three masks are combined into one selection for the relay server.
				NetRS.SendSelectChannel(s.SockIdx, s.FirstMask | s.SecondMask | s.ThirdMask);
				DebugView.Out(string.Format("Server[{0}], 1stMask[{1:X}] 2ndMask[{2:X}], 3rdMask[{3:X}]", s.Name, s.FirstMask, s.SecondMask, s.ThirdMask));

			}
			else if (s.CompanyID >= 1000 && s.CompanyID != 4000)
			{
                int stm = 0;
                
                IntPtr lpData = IntPtr.Zero;

                // Per-camera calls happen only when FirstMask | SecondMask differs from PrevMask
                // or bForceUpdate is set; ThirdMask plays no part in this branch.
                if (s.PrevMask != (s.FirstMask | s.SecondMask) || s.bForceUpdate )
				{
                    s.bForceUpdate = false;

                    //비유일채널 해제
                    
					foreach (Camera c in s.cameras)
					{
						if (c != null && c.Connected)
                        {
                            // Bit No-1 of the mask is the camera's channel, e.g. camera 3 goes
                            // with bit 2 (0x4); the masks are 64 bits wide.
                            if (((s.FirstMask | s.SecondMask) & (1UL << (c.No-1))) != 0)
                            {
                                // Main stream maps to 0 and sub stream to 1, as in SetLiveStream.
                                // Example: with mask 0x5 cameras 1 and 3 play while a connected
                                // camera 2 gets bLivePlay false.
                                stm = c.bMainStream == true ? 0 : 1;

                                // 유일 채널 처리
                                int cCur              = c.No;

                                lpData = IntPtr.Zero;
                                
                                c.bLivePlay = true;
                                NetSDVR.LivePlay(s.CompanyID, s.SockIdx,  cCur - 1 , lpData , stm );
                            }
                            else
                            {
                                // Deselected cameras always lose bLivePlay, but an explicit
                                // LiveStop is sent only for CompanyID 2000.
                                c.bLivePlay = false;
                                if (s.CompanyID == 2000 )
                                {
                                    NetSDVR.LiveStop(s.CompanyID, s.SockIdx, c.No - 1 );
                                }
                            }
                        }
                    }
				}
				// PrevMask is updated on every call in this branch, so an unchanged mask sends
				// nothing next time.
				s.PrevMask = (s.FirstMask | s.SecondMask);
			}
            else if (s.CompanyID == 4000)
            {
                // Channel 0 is stopped before the new selection is sent.
                NetSDVR.LiveStop(s.CompanyID, s.SockIdx, 0);
                NetSDVR.SendSelectChannel(s.CompanyID, s.SockIdx, s.FirstMask | s.SecondMask | s.ThirdMask);
            }
        }

        /// <summary>
        /// Only relay servers with a socket take a transcoding type; SDVR servers and servers
        /// without a socket are skipped.
        /// </summary>
        public void SendTranscodingType(Server.Server s, int camera, int type)
        {
			if (s == null || s.SockIdx == -1 || s.CompanyID >= 1000)
                return;

			DebugView.Out(string.Format("{0}--->{1}-->{2:X}", s.Name, camera, type));
			NetRS.SendTranscodingType(s.SockIdx, camera, type);
			
        }

        /// <summary>
        /// Asks an SDVR server with a valid socket for its recording dates; relay servers are
        /// skipped.
        /// </summary>
        public void FindRecDate(Server.Server s)
        {
            if (s == null || s.SockIdx == -1 || s.CompanyID < 1000) return;
            NetSDVR.FindRecDate(s.CompanyID, s.SockIdx);
        }
        
        /// <summary>
        /// Splits each playback packet into a 52-byte header and the following payload and raises
        /// Event_PlaybackRecordData. Example: size 1052 copies 52 header bytes and reports Size
        /// 1000.
        /// </summary>
        public unsafe void CB_PlaybackRecordData(
                            int cid,
                            int iSockidx,
                            int camera,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]
                            void* data,
                            int size)
        {
            // Both buffers are reallocated together only when a larger packet arrives, and
            // DataBuff is sized to the whole packet, more than the payload needs.
            if (size > DataBuffLength)
            {
                DataBuff = null;
                DataBuff = new byte[size];
                DataHeader = null;
                DataHeader = new byte[52];
                DataBuffLength = (uint)size;
            }

            // Playback shares vidDvrSync with DVR video, so the two never run their handlers at
            // the same time.
            Monitor.Enter(vidDvrSync);

            IntPtr pData = new IntPtr((int)data);
            IntPtr pHeader = new IntPtr((int)data + 52);
            try
            {
                // When size is under 52, the second copy gets a negative length, Marshal.Copy
                // throws, and the catch only logs it.
                Marshal.Copy(pData, DataHeader, 0, 52);
                // The payload starts 52 bytes past the packet start and fills DataBuff from index
                // 0.
                Marshal.Copy(pHeader, DataBuff, 0, size - 52);
                NetSearchDataRelayArgs nArgs = new NetSearchDataRelayArgs();
                nArgs.CamNo = camera + 1;
                nArgs.Size = (int)(size - 52);
                nArgs.Buffer = DataBuff;

				nArgs.Header = DataHeader;
                nArgs.iSockIdx = iSockidx;
                nArgs.CompanyID = cid;

                if (Event_PlaybackRecordData != null) Event_PlaybackRecordData(this, nArgs);

                nArgs = null;
            }
            catch (Exception exc)
            {
                DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
            }
            finally
            {
                Monitor.Exit(vidDvrSync);
            }
        }

        #endregion
    }
}
