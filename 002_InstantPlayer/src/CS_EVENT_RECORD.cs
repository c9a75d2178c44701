namespace InstantPlayer
{
    /// <summary>
    /// One event of the recorder's event list (3212/3213): camera, type (1 motion, 2 sensor,
    /// 4 alarm, 8 continuous), its local and UTC time stamps in seconds, and the DST flag.
    /// </summary>
    public class CS_EVENT_RECORD
    {
        public uint dwChannel;
        public uint dwType;
        public uint dwLocal;
        public uint dwSystem;
        public uint bDST;
    }
}
