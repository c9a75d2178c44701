/*
 * Wraps the connection to one recorder over two native libraries, chosen by company ID.
 * Init_RelayMedia registers the callbacks, pins them with GCHandles and connects, storing the
 * socket index. Every callback compares its socket index with SockIdx and ignores any mismatch.
 * Command packets are parsed into NetCmdEventArgs, and record frames are split into a header and
 * data. Close_RelayMedia disconnects, closes the library and frees the handles. It should follow
 * Init_RelayMedia, and the delegates must stay alive until then.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using NVRClient;

namespace InstantPlayer
{
    /// <summary>
    /// The one recorder InstantPlayer plays from: the media link (MediaRS, on the recorder's port
    /// + 2) for recorders of company ID 0, the SDVR library (NetSDVR) for 1000 and up. Replies come
    /// from the library's thread as Event_RecvCommandData with NetCmdEventArgs (Cmd, the text after
    /// the four-digit code, the whole packet in Buffer).
    /// </summary>
    public class NetCmd
    {
        #region Delegates

        /// <summary>
        /// Both the static fields and the GCHandles keep the delegates passed to native code
        /// reachable, so the garbage collector cannot reclaim them while the library may still call
        /// them.
        /// </summary>
        public static ConnectResult connectResult = null;
        public static DisconnectResult disconnectResult = null;
        public static RelayCommand relayCommand = null;
        public static ConnectDvrResult connectDvrResult = null;
        public static DisconnectDvrResult disconnectDvrResult = null;
        public static RelayCommandDvr relayCommandDvr = null;
        public static DvrDeviceInfo dvrDeviceInfo = null;
        public static RelayRecordData relayRecordData = null;
        public static PlaybackRecordData playbackRecordData = null;
        /// <summary>
        /// Each handle is allocated in Init_RelayMedia and freed in Close_RelayMedia. The
        /// IsAllocated checks there let Close run even if Init never allocated a given handle.
        /// </summary>
        GCHandle gc_connectResult;
        GCHandle gc_disconnectResult;
        GCHandle gc_relayCommand;
        GCHandle gc_connectDvrResult;
        GCHandle gc_disconnectDvrResult;
        GCHandle gc_relayCommandDvr;
        GCHandle gc_dvrDeviceInfo;
        GCHandle gc_relayRecordData;
        GCHandle gc_playbackRecordData;

        #endregion

        public int Server_COMPANYID { get; set; }
        public string Server_ID { get; set; }
        public string Server_PW { get; set; }
        public string Server_IP { get; set; }
        public uint Server_MediaPort { get; set; }

        /// <summary>
        /// The connection's socket index; -1 while there is none.
        /// </summary>
        public int SockIdx { get; set; }

        public event EventHandler Event_Connected;
        public event EventHandler Event_Disconnected;
        public event EventHandler Event_RecvCommandData;
        public event EventHandler Event_CameraInfo;

        /// <summary>
        /// One recorded frame or sound block (NetSearchDataRelayArgs: its 52-byte header and data),
        /// from the library's thread.
        /// </summary>
        public event EventHandler Event_RecvRecordData;

        public NetCmd()
        {
            // These defaults apply until the caller sets the real address and port before
            // Init_RelayMedia.
            Server_IP = "127.0.0.1";
            Server_MediaPort = 7502;
            SockIdx = -1;
        }

        /// <summary>
        /// Registers the callbacks and connects; Event_Connected follows once the recorder has
        /// accepted the ID and password.
        /// </summary>
        public unsafe void Init_RelayMedia()
        {
            DebugView.Out(string.Format("Init_RelayMedia {0}:{1} cid={2}", Server_IP, Server_MediaPort, Server_COMPANYID));
            // Null ID and password become empty. The ID is sent as UTF-8 bytes, while the ip and
            // password are sent as char arrays.
            char[] ip = Server_IP.ToCharArray();
            byte[] id = UnicodeEncoding.UTF8.GetBytes(Server_ID ?? "");
            char[] pw = (Server_PW ?? "").ToCharArray();
            try
            {
                // A company ID from 1 to 999 matches neither branch, so nothing connects and
                // SockIdx stays -1.
                if (Server_COMPANYID == 0)
                {
                    MediaRS.Open();
                    connectResult = CB_ConnectResult;
                    MediaRS.SetCB_ConnectResult(connectResult);
                    gc_connectResult = GCHandle.Alloc(connectResult);
                    disconnectResult = CB_DisconnectResult;
                    MediaRS.SetCB_Disconnected(disconnectResult);
                    gc_disconnectResult = GCHandle.Alloc(disconnectResult);
                    relayCommand = CB_RelayCommand;
                    MediaRS.SetCB_RelayCommand(relayCommand);
                    gc_relayCommand = GCHandle.Alloc(relayCommand);
                    relayRecordData = CB_RelayRecordData;
                    MediaRS.SetCB_RelayRecordData(relayRecordData);
                    gc_relayRecordData = GCHandle.Alloc(relayRecordData);

                    // SockIdx is stored only after the call returns. A callback carrying this
                    // index is accepted only once SockIdx matches it.
                    SockIdx = MediaRS.ConnectToHost(ip, id, pw, Server_MediaPort, Server_COMPANYID);
                }
                else if (Server_COMPANYID >= 1000)
                {
                    connectDvrResult = CB_ConnectDvrResult;
                    NetSDVR.SetCB_ConnectResult(connectDvrResult);
                    gc_connectDvrResult = GCHandle.Alloc(connectDvrResult);
                    disconnectDvrResult = CB_DisconnectDvrResult;
                    NetSDVR.SetCB_Disconnected(disconnectDvrResult);
                    gc_disconnectDvrResult = GCHandle.Alloc(disconnectDvrResult);
                    relayCommandDvr = CB_RelayCommandDvr;
                    NetSDVR.SetCB_RelayCommand(relayCommandDvr);
                    gc_relayCommandDvr = GCHandle.Alloc(relayCommandDvr);
                    dvrDeviceInfo = CB_DeviceInfo;
                    NetSDVR.SetCB_DeviceInfo(dvrDeviceInfo);
                    gc_dvrDeviceInfo = GCHandle.Alloc(dvrDeviceInfo);
                    playbackRecordData = CB_PlaybackRecordData;
                    NetSDVR.SetCB_PlaybackData(playbackRecordData);
                    gc_playbackRecordData = GCHandle.Alloc(playbackRecordData);
                    // For the SDVR library, every callback is registered before Open, whereas
                    // MediaRS is opened before its callbacks are set.
                    NetSDVR.Open(Server_COMPANYID);

                    // The SDVR library connects to the recorder's own port, the media port less 2.
                    SockIdx = NetSDVR.ConnectToHost(Server_COMPANYID, ip, id, pw, Server_MediaPort - 2);
                }
            }
            catch (Exception exc)
            {
                // A failure is only logged, and SockIdx keeps whatever value it held before.
                DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
            }
            DebugView.Out(string.Format("Init_RelayMedia SockIdx={0}", SockIdx));
        }

        public void Close_RelayMedia()
        {
            // Disconnect runs only when there is a connection.
            if (SockIdx != -1)
            {
                if (Server_COMPANYID == 0)
                    MediaRS.DisconnectToHost(SockIdx);
                else if (Server_COMPANYID >= 1000)
                    NetSDVR.DisconnectToHost(Server_COMPANYID, SockIdx);
                // Resetting SockIdx first makes any late callback for the old socket fail the
                // index check and be ignored.
                SockIdx = -1;
            }
            // There is a short pause between disconnecting and closing the library.
            Thread.Sleep(10);
            if (Server_COMPANYID == 0)
                MediaRS.Close();
            else if (Server_COMPANYID >= 1000)
                NetSDVR.Close(Server_COMPANYID);

            // The handles are freed only after the library is closed, so they are not released
            // while it may still call back.
            if (gc_connectResult.IsAllocated) { gc_connectResult.Free(); }
            if (gc_disconnectResult.IsAllocated) { gc_disconnectResult.Free(); }
            if (gc_relayCommand.IsAllocated) { gc_relayCommand.Free(); }
            if (gc_connectDvrResult.IsAllocated) { gc_connectDvrResult.Free(); }
            if (gc_disconnectDvrResult.IsAllocated) { gc_disconnectDvrResult.Free(); }
            if (gc_relayCommandDvr.IsAllocated) { gc_relayCommandDvr.Free(); }
            if (gc_dvrDeviceInfo.IsAllocated) { gc_dvrDeviceInfo.Free(); }
            if (gc_relayRecordData.IsAllocated) { gc_relayRecordData.Free(); }
            if (gc_playbackRecordData.IsAllocated) { gc_playbackRecordData.Free(); }
        }

        /// <summary>
        /// Sends a relay command ("3001", "3012&lt;01|...&gt;", ...); nothing without a connection.
        /// </summary>
        public void Send_RelayCommand(string str)
        {
            // Nothing is sent when there is no connection or no text.
            if (SockIdx < 0 || str == null)
                return;
            // ASCII encoding replaces any non-ASCII character with '?'.
            byte[] buf = Encoding.ASCII.GetBytes(str);
            if (Server_COMPANYID == 0)
                MediaRS.SendCommand(SockIdx, buf, buf.Length);
            else if (Server_COMPANYID >= 1000)
                NetSDVR.SendCommand(Server_COMPANYID, SockIdx, buf, buf.Length);
        }

        /// <summary>
        /// Play control of the SDVR recorders ("3160,mode,speed,"); the speed goes out less 4, the
        /// index of x1 in MainForm's speed list.
        /// </summary>
        public void REQUEST_PLAYCONTROL(PLAYCTRL playCtrl, int speed)
        {
            // Only SDVR recorders (1000 and up) take this command. For the media link it does
            // nothing.
            if (Server_COMPANYID < 1000)
                return;
            string strCmd = string.Empty;
            switch (playCtrl)
            {
                case PLAYCTRL.STOP: strCmd = "3160,0,0,"; break;
                // The speed is shifted by 4, so an index of 4 sends 0 and an index of 6 sends 2.
                case PLAYCTRL.PLAY: strCmd = string.Format("3160,1,{0},", speed - 4); break;
                case PLAYCTRL.FAST: strCmd = string.Format("3160,2,{0},", speed - 4); break;
                case PLAYCTRL.BACK: strCmd = string.Format("3160,3,{0},", speed - 4); break;
                case PLAYCTRL.NEXT: strCmd = "3160,4,0,"; break;
            }
            // A PLAYCTRL value without a case leaves the string empty, so nothing is sent.
            if (strCmd.Length > 4)
                Send_RelayCommand(strCmd);
        }

        #region Callback Methods

        /// <summary>
        /// reason 1: connected; any other (2: ID or password refused) leaves no connection.
        /// </summary>
        public void CB_ConnectResult(int iSockidx, int reason)
        {
            DebugView.Out(string.Format("CB_ConnectResult SockIdx={0} reason={1}", iSockidx, reason));
            // Results for any other socket, such as an older connection, are ignored.
            if (iSockidx != SockIdx)
                return;
            if (reason == 1)
            {
                if (Event_Connected != null) Event_Connected(this, new EventArgs());
            }
            else
            {
                // A refused login is reported through Event_Disconnected, so one handler covers
                // both a lost connection and a failed one.
                SockIdx = -1;
                if (Event_Disconnected != null) Event_Disconnected(this, new EventArgs());
            }
        }

        public void CB_DisconnectResult(int iSockidx, int reason)
        {
            DebugView.Out(string.Format("CB_DisconnectResult SockIdx={0} reason={1}", iSockidx, reason));
            if (iSockidx != SockIdx)
                return;
            SockIdx = -1;
            if (Event_Disconnected != null) Event_Disconnected(this, new EventArgs());
        }

        public void CB_ConnectDvrResult(int cid, int iSockidx, int reason)
        {
            // The company ID is dropped here, because this object serves only one recorder.
            CB_ConnectResult(iSockidx, reason);
        }

        public void CB_DisconnectDvrResult(int cid, int iSockidx, int reason)
        {
            CB_DisconnectResult(iSockidx, reason);
        }

        public unsafe void CB_RelayCommand(int iSockidx, char* data, int size)
        {
            // The index check keeps packets from a closed or different connection out of
            // OnCommand.
            if (iSockidx != SockIdx)
                return;
            OnCommand(new IntPtr(data), size);
        }

        public unsafe void CB_RelayCommandDvr(int cid, int iSockidx, char* data, int size)
        {
            if (iSockidx != SockIdx)
                return;
            OnCommand(new IntPtr(data), size);
        }

        /// <summary>
        /// A recorded frame of the media link: the 52-byte header, then its data; channel is the
        /// camera's number.
        /// </summary>
        public unsafe void CB_RelayRecordData(int iSockidx, void* data, int size, int channel)
        {
            if (iSockidx != SockIdx)
                return;
            OnRecordData(new IntPtr(data), size, channel);
        }

        /// <summary>
        /// A recorded frame of the SDVR library, which counts its channels from 0.
        /// </summary>
        public unsafe void CB_PlaybackRecordData(int cid, int iSockidx, int channel, void* data, int size)
        {
            if (iSockidx != SockIdx)
                return;
            // Adding 1 puts SDVR channels on the same numbering as the media link, so channel 0
            // becomes camera 1.
            OnRecordData(new IntPtr(data), size, channel + 1);
        }

        void OnRecordData(IntPtr pData, int size, int camera)
        {
            // Anything shorter than the 52-byte header is dropped without an event.
            if (size < 52)
                return;
            NetSearchDataRelayArgs nArgs = new NetSearchDataRelayArgs();
            nArgs.CamNo = camera;
            nArgs.Header = new byte[52];
            Marshal.Copy(pData, nArgs.Header, 0, 52);
            // For example, a 1052-byte block gives a 52-byte Header and a 1000-byte Buffer.
            // Exactly 52 bytes gives an empty Buffer.
            nArgs.Size = size - 52;
            nArgs.Buffer = new byte[nArgs.Size];
            Marshal.Copy(new IntPtr(pData.ToInt64() + 52), nArgs.Buffer, 0, nArgs.Size);
            // Both arrays are copies, so the event arguments own their bytes whatever becomes of
            // the native buffer afterwards.
            nArgs.iSockIdx = SockIdx;
            nArgs.CompanyID = Server_COMPANYID;
            if (Event_RecvRecordData != null) Event_RecvRecordData(this, nArgs);
        }

        public unsafe void CB_DeviceInfo(int cid, int iSockidx, int maxCamera, int maxSensor, int maxAlarm, char* szCameraName)
        {
            DebugView.Out(string.Format("CB_DeviceInfo cid={0} SockIdx={1} maxCamera={2}", cid, iSockidx, maxCamera));
            if (iSockidx != SockIdx)
                return;
            CameraInfoEventArgs e = new CameraInfoEventArgs();
            e.MaxCamera = maxCamera;
            e.MaxSensor = maxSensor;
            e.MaxAlarm = maxAlarm;
            e.CompanyID = cid;
            e.SockIdx = iSockidx;
            // The camera names are read from the native pointer up to its terminating null
            // character.
            e.strCameraName = new string(szCameraName);
            if (Event_CameraInfo != null) Event_CameraInfo(this, e);
        }

        /// <summary>
        /// One packet: a four-digit code, then its text; 1000 and 1002 carry an XML file, passed on
        /// from its "&lt;?". Packets shorter than the code, or not starting with one, are dropped.
        /// </summary>
        void OnCommand(IntPtr pData, int size)
        {
            if (size < 4)
            {
                DebugView.Out("Protocol size is less than 4. -->" + size.ToString());
                return;
            }
            byte[] buff = new byte[size];
            // Buffer keeps the whole packet, code included, and Size is the full length.
            Marshal.Copy(pData, buff, 0, size);
            string strData = Encoding.ASCII.GetString(buff);
            int cmd;
            // The first four characters must parse as an integer, or the packet is dropped.
            if (!int.TryParse(strData.Substring(0, 4), out cmd))
            {
                Console.WriteLine("Cmd Parse Error...............");
                return;
            }

            NetCmdEventArgs nArgs = new NetCmdEventArgs();
            nArgs.Cmd = cmd;
            nArgs.Size = size;
            nArgs.SockIdx = SockIdx;
            nArgs.Buffer = buff;
            nArgs.CompanyID = Server_COMPANYID;
            // For example, "3001abc" gives Cmd 3001 and strPacket "abc". A 1000 or 1002 packet
            // without "<?" falls back to the text after the code.
            int dataBegin = strData.IndexOf("<?");
            if ((cmd == 1000 || cmd == 1002) && dataBegin >= 0)
                nArgs.strPacket = strData.Substring(dataBegin);
            else
                nArgs.strPacket = strData.Substring(4);

            // Subscribers run on the library's thread, so a form must Invoke before touching its
            // controls.
            if (Event_RecvCommandData != null) Event_RecvCommandData(this, nArgs);
        }

        #endregion
    }
}
