/*
 * Keeps a list of per-camera bookmarks in an XML file for each recorder. Init builds the file path
 * from the recorder's ip and port, and it must run before any load, save or delete.
 * LoadBookMarkList parses every BookMark element into a list. SaveBookMarkList rewrites the whole
 * file from the list it is given. Failures are logged through DebugView and never thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using NVRClient;

namespace InstantPlayer
{
    /// <summary>
    /// A time of one camera the user marked, with the name of the camera and his comment.
    /// </summary>
    public class BookMark
    {
        public int Index { get; set; }
        public int CameraNo { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public DateTime tmBookMark { get; set; }

        public BookMark(int index, int cameraNo, string name, DateTime tm)
        {
            Index = index;
            CameraNo = cameraNo;
            Name = name;
            tmBookMark = tm;
        }
    }

    /// <summary>
    /// The bookmarks of one recorder, kept in Remote/&lt;ip&gt;_&lt;port&gt;/BookMark.xml.
    /// </summary>
    public class BookMarkXml
    {
        /// <summary>
        /// This stays unset until Init runs.
        /// </summary>
        public string xmlFile;

        public void Init(string ip, uint port)
        {
            // Each ip and port pair gets its own folder, named ip_port, under the common
            // application data folder.
            this.xmlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", ip + "_" + port, "BookMark.xml");
        }

        /// <summary>
        /// Null when there is no file or it cannot be read.
        /// </summary>
        public IEnumerable<BookMark> LoadBookMarkList()
        {
            // A missing file gives null, the same result as an unreadable one, so callers cannot
            // tell the two apart.
            if (!File.Exists(xmlFile))
                return null;
            try
            {
                XElement root = XElement.Load(xmlFile);
                // ToList runs the query inside the try block. A lazy query would fail later,
                // outside the catch, on a missing element or a bad number.
                return (from b in root.Elements("BookMark")
                        select new BookMark(int.Parse(b.Element("Index").Value), int.Parse(b.Element("CameraNo").Value),
                            b.Element("Name").Value, DateTime.Parse(b.Element("Time").Value))
                        {
                            // Every bookmark must have all five child elements. If any one is
                            // missing, the whole load returns null.
                            Comment = b.Element("Comment").Value,
                        }).ToList();
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                return null;
            }
        }

        public void SaveBookMarkList(List<BookMark> list)
        {
            try
            {
                // The file is rebuilt from scratch each time, so bookmarks left out of the list
                // are dropped from it.
                XElement root = new XElement("BookMarks");
                foreach (BookMark b in list)
                {
                    root.Add(new XElement("BookMark",
                        new XElement("Index", b.Index),
                        new XElement("CameraNo", b.CameraNo),
                        new XElement("Name", b.Name),
                        new XElement("Comment", b.Comment ?? ""),
                        new XElement("Time", b.tmBookMark.ToString("s"))));
                }
                // This creates the ip_port folder and its parents on the first save.
                Directory.CreateDirectory(Path.GetDirectoryName(xmlFile));
                root.Save(xmlFile);
            }
            catch (Exception ex)
            {
                // A failed save is only logged, so the caller gets no sign that the file was not
                // written.
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        public void DeleteFile()
        {
            // This deletes the file only; the folder is left in place.
            if (File.Exists(xmlFile))
                File.Delete(xmlFile);
        }
    }
}
