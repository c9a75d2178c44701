/*
 * Holds one NetFS reply: query kind, the character slice, its length, and a success flag.
 */
using System;

namespace InstantPlayer.NetFS
{
    class NetFSEventArgs : EventArgs
    {
        /// <summary>
        /// 0 month, 1 days, 2 hours or minutes of a day, 3 minutes, 4 seconds.
        /// </summary>
        public int type;
        public string data;
        public int size;
        public bool bSuccess;
    }
}
