/*
 * Reads camera definitions from an XML file whose root holds one "device" element per camera, and
 * maps each element's children onto Camera properties. Load returns the mapped sequence.
 * GetDeviceCount counts the same elements through an identical mapping, so both react the same way
 * to a malformed entry. A missing file gives null from Load and 0 from GetDeviceCount.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace NVRClient
{
    public class CameraInfo {

        public CameraInfo() {
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the file does not exist, so callers must check
        /// for null before enumerating.
        /// </summary>
        public IEnumerable<Camera> Load(string fileName) {

            if (File.Exists(fileName)) {

                XElement xElement = XElement.Load(fileName);
                if (xElement == null) return null;
                // The query is deferred. A device that lacks a child element, or holds a
                // non-numeric ChNo or CamPort, throws only when the result is enumerated, not
                // here. Each enumeration builds new Camera objects.
                IEnumerable<Camera> list = from c in xElement.Elements("device")
                                           select new Camera() {
                                               No = int.Parse(c.Element("ChNo").Value),
                                               Name = c.Element("CamName").Value,
                                               Ip = c.Element("CamAddr").Value,
                                               Mac = c.Element("CamMacAddress").Value,
                                               Port = int.Parse(c.Element("CamPort").Value),
                                               Model = c.Element("CamModel").Value,
                                               Protocol = c.Element("CamProtocol").Value,
                                               Id = c.Element("UserID").Value,
                                               Pw = c.Element("UserPW").Value,
                                           };
                return list;
            }
            return null;
        }

        public int GetDeviceCount(string fileName)
        {
            int count = 0;
            if (File.Exists(fileName))
            {

                XElement xElement = XElement.Load(fileName);
                if (xElement == null) return 0;
                IEnumerable<Camera> list = from c in xElement.Elements("device")
                                           select new Camera()
                                           {
                                               No = int.Parse(c.Element("ChNo").Value),
                                               Name = c.Element("CamName").Value,
                                               Ip = c.Element("CamAddr").Value,
                                               Mac = c.Element("CamMacAddress").Value,
                                               Port = int.Parse(c.Element("CamPort").Value),
                                               Model = c.Element("CamModel").Value,
                                               Protocol = c.Element("CamProtocol").Value,
                                               Id = c.Element("UserID").Value,
                                               Pw = c.Element("UserPW").Value,
                                           };
                // Counting by enumeration runs the full mapping, so a device element that cannot
                // be mapped makes this throw instead of being counted. For three well-formed
                // devices the result is 3.
                foreach (Camera d in list)
                    count ++;
            }
            return count;
        }
    }
}
