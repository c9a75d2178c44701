/*
 * Saves and restores the fisheye settings of the cameras that use IMV in one XML file. SaveIMV
 * writes a Camera element per such camera, keyed by server name and camera number. Position and
 * view type go in as integer attributes and the twelve pan/tilt/zoom values as comma-separated
 * text. LoadIMV reads them back onto the cameras of the current server list. Both walk
 * Program.mainWnd.serverList, so it must be filled first, and both only log their failures.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace NVRClient
{
    /// <summary>
    /// Keeps the fisheye (IMV) settings of the cameras of every server - lens position, view type
    /// and the four pan/tilt/zoom sets, one per lens view - in IMV.xml beside Setup.xml, so they
    /// survive a restart.
    /// </summary>
    public class IMVXml
    {
        /// <summary>
        /// A folder tree under the machine-wide common application data folder, shared by all users
        /// of the machine.
        /// </summary>
        private string xmlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "NVRClient", "IMV.xml");

        /// <summary>
        /// Gives the fisheye cameras of the server list the settings saved for them.
        /// </summary>
        public void LoadIMV()
        {
            // Without a file the cameras keep the values they have.
            if (!File.Exists(xmlFile)) return;
            try
            {
                XElement root = XElement.Load(xmlFile);
                foreach (Server.Server s in Program.mainWnd.serverList)
                {
                    if (s.cameras == null) continue;
                    foreach (Camera c in s.cameras)
                    {
                        if (!c.bUseIMV) continue;
                        foreach (XElement e in root.Elements("Camera"))
                        {
                            // Every matching element is applied, so with duplicates the last one
                            // wins; a missing attribute throws and ends the whole load, leaving
                            // the cameras not yet reached unchanged.
                            if ((string)e.Attribute("Server") != s.Name || (int)e.Attribute("No") != c.No) continue;
                            c.CameraPosition = (eCameraPosition)(int)e.Attribute("CameraPosition");
                            c.ViewType = (eViewType)(int)e.Attribute("ViewType");
                            // Invariant culture, as in SaveIMV; fewer than twelve values throws at
                            // the indexing below and is only logged.
                            float[] v = Array.ConvertAll(e.Value.Split(','), x => float.Parse(x, CultureInfo.InvariantCulture));
                            c.imvPan1 = v[0]; c.imvTilt1 = v[1]; c.imvZoom1 = v[2];
                            c.imvPan2 = v[3]; c.imvTilt2 = v[4]; c.imvZoom2 = v[5];
                            c.imvPan3 = v[6]; c.imvTilt3 = v[7]; c.imvZoom3 = v[8];
                            c.imvPan4 = v[9]; c.imvTilt4 = v[10]; c.imvZoom4 = v[11];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Writes the settings of every fisheye camera of the server list.
        /// </summary>
        public void SaveIMV()
        {
            try
            {
                // The file is rewritten whole: settings of cameras or servers not in the current
                // list are not kept.
                XElement root = new XElement("IMV");
                foreach (Server.Server s in Program.mainWnd.serverList)
                {
                    if (s.cameras == null) continue;
                    foreach (Camera c in s.cameras)
                    {
                        if (!c.bUseIMV) continue;
                        float[] v = { c.imvPan1, c.imvTilt1, c.imvZoom1, c.imvPan2, c.imvTilt2, c.imvZoom2,
                                      c.imvPan3, c.imvTilt3, c.imvZoom3, c.imvPan4, c.imvTilt4, c.imvZoom4 };
                        // Values are written in invariant culture, giving 0.5 and never 0,5, which
                        // would break the comma-separated list.
                        root.Add(new XElement("Camera",
                            new XAttribute("Server", s.Name), new XAttribute("No", c.No),
                            new XAttribute("CameraPosition", (int)c.CameraPosition), new XAttribute("ViewType", (int)c.ViewType),
                            string.Join(",", Array.ConvertAll(v, x => x.ToString(CultureInfo.InvariantCulture)))));
                    }
                }
                // A missing folder or a locked file throws here and is only logged.
                root.Save(xmlFile);
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
    }
}
