/*
 * Manages media links to relay recorders through the native MediaRS library. Init_RelayMedia opens
 * the library, sizes the buffers and registers four callbacks, so it must run before any connect
 * or send. Init_RelayMediaOne and Close_RelayMediaOne then start and drop a server's link. The
 * library answers through the callbacks, which look up the server in serverList by its media
 * socket index, update its flags and raise the matching event. Command replies are split into a
 * code, an optional camera and a packet; recorded frames are split into a header and data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace NVRClient
{
    /// <summary>
    /// The media link to each relay recorder (its media port, the server port + 2) that the search
    /// and playback commands and the recorded frames go over.
    /// </summary>
    public class NetSearchCmd
    {
        #region Delegates

        /// <summary>
        /// These are static, so every instance shares one set, and a later Init_RelayMedia call
        /// overwrites the delegates stored by an earlier one.
        /// </summary>
        public static ConnectResult connectResult = null;
        public static DisconnectResult disconnectResult = null;
        public static RelayCommand relayCommand = null;
        public static RelayRecordData relayRecordData = null;
        GCHandle gc_connectResult;
        GCHandle gc_disconnectResult;
        GCHandle gc_relayCommand;
        GCHandle gc_relayRecordData;

        #endregion

        // 녹화 데이타: 헤더 52 bytes + 데이타
        private const int DATA_HEADER_LENGTH = 52;
        private const uint CMD_BUF_LENGTH = 2048;

        /// <summary>
        /// Starts at CMD_BUF_LENGTH and only grows, to the largest reply seen so far; CmdBuff is
        /// always one byte longer than this.
        /// </summary>
        uint CmdBuffLength = CMD_BUF_LENGTH;
        byte[] CmdBuff = null;
        /// <summary>
        /// Allocated at 1 MiB and only grows, so it can be longer than the current frame; handlers
        /// must read just the Size bytes in the event args.
        /// </summary>
        byte[] DataBuff = null;
        byte[] DataHeader = null;
        /// <summary>
        /// Guards DataBuff and DataHeader. Command replies lock on the instance instead, so the two
        /// callbacks never wait on each other.
        /// </summary>
        readonly object dataSync = new object();

        /// <summary>
        /// Assigned from outside. While it is null, GetServer finds nothing and the callbacks drop
        /// every connect, disconnect and reply.
        /// </summary>
        public List<Server.Server> serverList;

        public event EventHandler Event_Connected;
        public event EventHandler Event_Disconnected;
        public event EventHandler Event_RecvCommandData;
        public event EventHandler Event_RecvRecordData;

        public unsafe void Init_RelayMedia()
        {
            try
            {
                MediaRS.Open();
            }
            catch (Exception exc)
            {
                // A failed open is only logged, and setup continues with buffers and callbacks
                // anyway.
                DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
            }
            CmdBuff = new byte[CmdBuffLength + 1];
            DataHeader = new byte[DATA_HEADER_LENGTH];
            DataBuff = new byte[1024 * 1024];

            // Each delegate is kept in a static field and a GCHandle while the library holds its
            // function pointer.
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
        }

        /// <summary>
        /// Connects the media link of a relay recorder; the connect result follows.
        /// </summary>
        public void Init_RelayMediaOne(Server.Server s)
        {
            // Only servers with CompanyID 0 are connected here, which matches the filter GetServer
            // uses to route the callbacks back.
            if (s == null || s.bMediaConnected || s.CompanyID != 0)
                return;
            DebugView.Out("Try connecting Media....." + s.Name);
            // Stamps the attempt time; CB_ConnectResult resets it to 0 on success.
            s.TryMediaConnect = CTime.ConvertToUnixTimestamp(DateTime.Now);
            try
            {
                // The media port is the server port plus 2, so port 9000 connects to 9002. The
                // returned index is what GetServer later matches; if the call throws, SockIdxMedia
                // keeps its earlier value.
                s.SockIdxMedia = MediaRS.ConnectToHost(s.IP.ToCharArray(), UnicodeEncoding.UTF8.GetBytes(s.ServerID), s.ServerPW.ToCharArray(), s.Port + 2, s.CompanyID);
            }
            catch (Exception exc)
            {
                DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
            }
        }

        /// <summary>
        /// Closes the media link; the disconnect callback clears the server's media state.
        /// </summary>
        public void Close_RelayMediaOne(Server.Server s)
        {
            if (s == null || s.SockIdxMedia == -1)
                return;
            DebugView.Out(string.Format("Close_RelayMediaOne {0} {1}", s.Name, s.SockIdxMedia));
            // SockIdxMedia is not reset here; CB_DisconnectResult does that when the library
            // reports the drop.
            MediaRS.DisconnectToHost(s.SockIdxMedia);
        }

        public void Send_RelayCommand(int iSockIdx, string strCmd)
        {
            if (iSockIdx == -1 || strCmd == null)
                return;
            // ASCII encoding turns any non-ASCII character into '?'.
            byte[] buf = Encoding.ASCII.GetBytes(strCmd);
            MediaRS.SendCommand(iSockIdx, buf, buf.Length);
        }

        /// <summary>
        /// Returns the first server with CompanyID 0 using this media socket index, or null when
        /// none matches.
        /// </summary>
        private Server.Server GetServer(int iSockIdx)
        {
            if (serverList == null)
                return null;
            foreach (Server.Server s in serverList)
            {
                if (s.SockIdxMedia == iSockIdx && s.CompanyID == 0)
                    return s;
            }
            return null;
        }

        #region Callback Methods

        public void CB_ConnectResult(int iSockidx, int reason)
        {
            DebugView.Out(string.Format("Media CB_ConnectResult SockIdx={0} reason={1}", iSockidx, reason));
            Server.Server s = GetServer(iSockidx);
            if (s == null)
                return;
            // Only reason 1 counts as connected. Any other reason resets the index to -1, so
            // Close_RelayMediaOne then ignores the server.
            if (reason == 1)
            {
                s.bMediaConnected = true;
                s.TryMediaConnect = 0;
                NetSearchCmdRelayArgs args = new NetSearchCmdRelayArgs();
                args.iSockIdx = iSockidx;
                args.CompanyID = s.CompanyID;
                if (Event_Connected != null) Event_Connected(s, args);
            }
            else
            {
                s.SockIdxMedia = -1;
            }
        }

        public void CB_DisconnectResult(int iSockidx, int reason)
        {
            DebugView.Out(string.Format("Media CB_DisconnectResult SockIdx={0} reason={1}", iSockidx, reason));
            Server.Server s = GetServer(iSockidx);
            if (s == null)
                return;
            s.bMediaConnected = false;
            // The file-system-open flag goes down with the link.
            s.bOpenFileSystem = false;
            if (Event_Disconnected != null) Event_Disconnected(s, new EventArgs());
            // The socket index is cleared after the event, so handlers still see the old one.
            s.SockIdxMedia = -1;
        }

        /// <summary>
        /// A reply: four digits of code, then "&lt;camera|packet&gt;" or the packet alone.
        /// </summary>
        public unsafe void CB_RelayCommand(int iSockidx, char* data, int size)
        {
            // A reply shorter than 4 bytes cannot hold the code.
            if (size < 4)
                return;
            NetSearchCmdRelayArgs args = new NetSearchCmdRelayArgs();
            Server.Server s;
            Monitor.Enter(this);
            try
            {
                // A 3000-byte reply raises CmdBuffLength to 3000 and reallocates a 3001-byte
                // buffer, which later replies reuse.
                if (size > CmdBuffLength)
                {
                    CmdBuffLength = (uint)size;
                    CmdBuff = new byte[CmdBuffLength + 1];
                }
                Marshal.Copy(new IntPtr(data), CmdBuff, 0, size);
                string strData = Encoding.ASCII.GetString(CmdBuff, 0, size);
                // Replies whose first four characters are not a number are dropped; this return
                // still goes through finally, so the lock is released.
                if (!int.TryParse(strData.Substring(0, 4), out args.Cmd))
                    return;
                args.iSockIdx = iSockidx;
                string strPacket = strData.Substring(4);
                // With "0012<3|abc>", Cmd is 12, bar is 2, strCamera becomes "3" and strPacket
                // becomes "abc". Without a leading '<' or a '|' after it, the whole remainder is
                // the packet and strCamera stays unset.
                int bar = strPacket.IndexOf('|');
                if (strPacket.StartsWith("<") && bar > 0)
                {
                    args.strCamera = strPacket.Substring(1, bar - 1);
                    strPacket = strPacket.Substring(bar + 1).TrimEnd('>');
                }
                args.strPacket = strPacket;
                s = GetServer(iSockidx);
                if (s == null)
                    return;
                args.CompanyID = s.CompanyID;
                // The handler runs while the lock is held, so the next reply waits until it
                // returns.
                if (Event_RecvCommandData != null) Event_RecvCommandData(s, args);
            }
            catch (Exception exc)
            {
                DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A recorded frame: its 52-byte header, then its data; channel is the camera number.
        /// </summary>
        public unsafe void CB_RelayRecordData(int iSockidx, void* data, int size, int channel)
        {
            // Frames shorter than the header are dropped.
            if (size < DATA_HEADER_LENGTH)
                return;
            Monitor.Enter(dataSync);
            try
            {
                // When a payload is larger than the buffer, the buffer is replaced with one of
                // exactly that payload size.
                if (size - DATA_HEADER_LENGTH > DataBuff.Length)
                    DataBuff = new byte[size - DATA_HEADER_LENGTH];
                IntPtr pData = new IntPtr(data);
                Marshal.Copy(pData, DataHeader, 0, DATA_HEADER_LENGTH);
                Marshal.Copy(IntPtr.Add(pData, DATA_HEADER_LENGTH), DataBuff, 0, size - DATA_HEADER_LENGTH);
                NetSearchDataRelayArgs args = new NetSearchDataRelayArgs();
                args.CamNo = channel;
                args.Size = size - DATA_HEADER_LENGTH;
                // Handlers get the shared arrays, which the next frame overwrites. Anything kept
                // past the event must be copied.
                args.Buffer = DataBuff;
                args.Header = DataHeader;
                args.iSockIdx = iSockidx;
                // CompanyID is always 0 here, and the sender is this object rather than a server.
                args.CompanyID = 0;
                if (Event_RecvRecordData != null) Event_RecvRecordData(this, args);
            }
            catch (Exception exc)
            {
                DebugView.Out(exc.Message + Environment.NewLine + exc.StackTrace);
            }
            finally
            {
                Monitor.Exit(dataSync);
            }
        }

        #endregion
    }
}
