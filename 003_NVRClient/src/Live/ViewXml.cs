/*
 * Stores a list of saved views in an XML file, each a View element with Name, Mode and Cameras
 * children under a Views root. Init must run first, because it sets the path that LoadViewList
 * reads and SaveViewList overwrites. Errors are logged and swallowed, so a caller sees null or an
 * unchanged file instead of an exception.
 */
namespace NVRClient.Live {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;


    public class ViewXml {
        public System.Collections.Generic.List<View> ViewList;
        private string xmlFile;

        /// <summary>
        /// With a null path the file goes under the user's roaming application data folder.
        /// ViewList starts empty here, and neither the load nor the save method fills it.
        /// </summary>
        public void Init(string path) {
            if (path == null) {
                xmlFile = System.Environment.GetEnvironmentVariable("APPDATA") + @"\GaltaLix\Web\xml\views.xml";
            } else {
                xmlFile = path;
            }
            ViewList = new List<View>();
        }

        /// <summary>
        /// Returns null when the file is missing or loading fails. Otherwise the sequence is lazy,
        /// so the View children are read only when the caller enumerates it.
        /// </summary>
        public IEnumerable<View> LoadViewList() {
            try {
                if (!System.IO.File.Exists(xmlFile))
                {
                    return null;
                }

                XElement xElement = XElement.Load(xmlFile);
                if (xElement == null)
                {
                    return null;
                }

                
                    return xElement.Elements("View").Select(v => new View
                        {
                            Name = v.Element("Name").Value,
                            Mode = v.Element("Mode").Value,
                            Cameras = v.Element("Cameras").Value,
                        });
                
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return null;
        }

        public void SaveViewList(List<View> vList) {
            try {
                XElement myXml = new XElement("Views");
                // A null or empty list still writes a bare Views root, and CreateViews relies on
                // this to start an empty file.
                if (vList != null && vList.Count > 0) {
                    XElement view;
                    foreach (View vi in vList) {
                        view = new XElement("View",
                            new XElement("Name", vi.Name),
                            new XElement("Mode", vi.Mode),
                            new XElement("Cameras", vi.Cameras));
                        myXml.Add(view);
                    }
                }
                // Saving replaces any existing file at the path.
                myXml.Save(xmlFile);
            } catch (Exception ex) {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        public void CreateViews() {
            SaveViewList(null);
        }
    }
}
