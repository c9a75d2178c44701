/*
 * Groups three boolean debug switches as public read-write properties, each false by default.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NVRClient
{
    public class DebugEnable
    {
        public bool Menu { get; set; }
        public bool NoSendEmapEventList { get; set; }
        public bool NoDecodingAll { get; set; }
    }
}
