using System;
using System.Collections.Generic;

namespace NVRClient
{
    /// <summary>
    /// The media link to each relay recorder (its media port) that the search and playback
    /// commands and the recorded frames go over.
    /// </summary>
    public class NetSearchCmd
    {
        public List<Server.Server> serverList;

        public event EventHandler Event_Connected;
        public event EventHandler Event_Disconnected;
        public event EventHandler Event_RecvCommandData;
        public event EventHandler Event_RecvRecordData;

        public void Init_RelayMedia() { }
        public void Init_RelayMediaOne(Server.Server s) { }
        public void Close_RelayMediaOne(Server.Server s) { }
        public void Send_RelayCommand(int iSockIdx, string strCmd) { }
    }
}
