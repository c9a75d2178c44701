/*
 * Holds the settings and live state of one camera: its address and login, stream and view options,
 * display positions and event keep times. It also links the camera to the server it belongs to.
 * Its only logic is CompareTo, which gives the order used when cameras are sorted.
 */
using System;

namespace NVRClient
{
    public class Camera : IComparable<Camera>
    {
        public int No { get; set; }
        public string Name { get; set; }
        public string Ip { get; set; }
        public string Mac { get; set; }
        public int Port { get; set; }
        public string Desc { get; set; }
        public string Manufacture { get; set; }
        public string Model { get; set; }
        public string VideoType { get; set; }
        public string Protocol { get; set; }
        public string Id { get; set; }
        public string Pw { get; set; }

        public bool OpenCamera { get; set; }

        public bool bUseIMV { get; set; }

        public eCameraPosition CameraPosition { get; set; }

        public eViewType ViewType { get; set; }

        /// <summary>
        /// Four sets of pan, tilt and zoom values follow, numbered 1 to 4; this class only stores
        /// them.
        /// </summary>
        public float imvPan1 { get; set; }

        public float imvTilt1 { get; set; }

        public float imvZoom1 { get; set; }

        public float imvPan2 { get; set; }

        public float imvTilt2 { get; set; }

        public float imvZoom2 { get; set; }

        public float imvPan3 { get; set; }

        public float imvTilt3 { get; set; }

        public float imvZoom3 { get; set; }

        public float imvPan4 { get; set; }

        public float imvTilt4 { get; set; }

        public float imvZoom4 { get; set; }

        /// <summary>
        /// Window handle, which is IntPtr.Zero until set.
        /// </summary>
        public IntPtr HWnd { get; set; }

        /// <summary>
        /// The server the camera belongs to; set when the camera list of a server is built.
        /// </summary>
        public Server.Server server { get; set; }

        /// <summary>
        /// The flags from Connected through bVideoLoss are only stored here; this class neither
        /// sets nor reads them.
        /// </summary>
        public bool Connected { get; set; }
        public bool Emergency { get; set; }
        public bool NoDecoding { get; set; }
        public bool NoRequestData { get; set; }
        public bool AudioPermission { get; set; }
        public bool Show { get; set; }
        public bool bDeinterace { get; set; }
        public bool bInsertEvent { get; set; }
        public bool bLivePlay { get; set; }
        public bool bMainStream { get; set; }
        public bool bVideoLoss { get; set; }

        /// <summary>
        /// Tile index in the live view and in the second live window; -1 when not shown.
        /// </summary>
        public int DisplayPos { get; set; } = -1;
        public int DisplayPos2nd { get; set; } = -1;

        public int EventType { get; set; }
        public int PostEventValue { get; set; }
        public int MotionEventKeepTime { get; set; }
        public int SensorEventKeepTime { get; set; }
        public int AlarmEventKeepTime { get; set; }
        public int OrgWidth { get; set; }
        public int OrgHeight { get; set; }
        public int PtzId { get; set; }
        public int RecordType { get; set; }
        public int nVideoLossState { get; set; }

        /// <summary>
        /// The order of the cameras picked for a search (DisplaySearch sorts them): by server name,
        /// then by number.
        /// </summary>
        public int CompareTo(Camera other)
        {
            // A camera without a server compares as an empty name, so it sorts before cameras
            // whose server has a non-empty name. The comparison is ordinal, going by character
            // code, so "B" comes before "a".
            int n = string.CompareOrdinal(server != null ? server.Name : "", other.server != null ? other.server.Name : "");
            // Within one server name, cameras sort by No in ascending order; for example, 2 comes
            // before 10.
            return (n != 0) ? n : No.CompareTo(other.No);
        }



    }
}
