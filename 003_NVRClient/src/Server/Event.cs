namespace NVRClient.Server
{
    /// <summary>
    /// Event kinds as bits of Camera.EventType (the 1200 event's M, S, A, H types set 1, 2, 4 and
    /// 16), and the video-loss states of Camera.nVideoLossState.
    /// </summary>
    public class Event
    {
        public enum Event_Type { EVENT_Motion = 1, EVENT_Sensor = 2 };

        // Recovery sets nVideoLossState to 1; a new loss to VideoLoss_Start, which the live view
        // moves on to VideoLoss_Decoded once the popup has shown it.
        public enum Event_Value { VideoLoss_Decoded = -2, VideoLoss_Start = -1 };
    }

    /// <summary>
    /// One recorder model of dvrDB.xml: its company ID and default ports.
    /// </summary>
    public class Dvr
    {
        public string ModelName { get; set; }
        public int CompanyID { get; set; }
        public int Port { get; set; }
        public int HttpPort { get; set; }
    }
}
