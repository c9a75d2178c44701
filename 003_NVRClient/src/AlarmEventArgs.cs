/*
 * Event data holding a boolean flag, an integer and a server object.
 */
using System;

namespace NVRClient
{
    class AlarmEventArgs : EventArgs
    {
        public Boolean bStatus;
        public Int32 No;
        public Server.Server s;
    }
}
