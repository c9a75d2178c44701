/*
 * Holds the client's settings types and stores two of them as XML under the common application
 * data folder: SetupXml handles Setup.xml and LastScreenXml handles LastScreen.xml. Each loader
 * returns null when its file is missing or cannot be read. Each create method writes a file of
 * defaults through the matching save method. Optional elements get defaults when absent, and saved
 * booleans use the True/False text that the loaders read back. Setup's lastScreen field is not
 * part of Setup.xml; LastScreen state lives only in its own file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using System.IO;

namespace NVRClient
{
    #region PTZ Event data
    /// <summary>
    /// Carries a camera and a PTZ command string together as event data.
    /// </summary>
    internal class PtzCmdEventArgs : EventArgs
    {
        public Camera cam;
        public string Command;

        public PtzCmdEventArgs(Camera c, string cmd)
        {
            cam = c;
            Command = cmd;
        }
    }
    #endregion PTZ Event data

    /// <summary>
    /// The constructor starts with an empty string, a null object and state 0; all three fields are
    /// public and writable.
    /// </summary>
    public class listPTZ
    {
        public listPTZ()
        {
            this.ptzString = "";
            this.ptzObject = null;
            this.ptState = 0;
        }
        public string ptzString;
        public Object ptzObject;
        public int ptState;
    }
    /// <summary>
    /// interface parameters
    /// </summary>
    public class Setup{
        /// <summary>
        /// LogDelete and LogSavedDays have no default in LoadSetup; the remaining settings fall
        /// back to defaults when their elements are absent.
        /// </summary>
        public bool LogDelete { get; set; }
        public int LogSavedDays { get; set; }
        public bool RunStatus { get; set;}
        public bool bLastScreen { get; set; }
        public bool bEmbeddedType { get; set; }
        public bool bPTZKeyboardEn { get; set; }
        public bool bEventPopupEn { get; set; }
        public int nEventPopupTtime { get; set; }
        /// <summary>
        /// Neither written by SaveSetup nor read by LoadSetup, so it stays null after loading.
        /// </summary>
        public LastScreen lastScreen;

        public Setup()
        {
        }
    }

    public class SetupXml{
        public List<UserAuthority> cliUsers;
	    public string xmlFile;

	    public SetupXml()
	    {
		    Init();
	    }
	    /// <summary>
	    /// Points xmlFile at Setup.xml in the common application data folder; the folder is not
	    /// created here.
	    /// </summary>
	    public void Init()
	    {
		    this.xmlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "NVRClient", "Setup.xml");
	    }
        
        public Setup LoadSetup()
        {
            // A missing file returns null rather than a Setup filled with defaults.
            if (!File.Exists(this.xmlFile)) return null;
            Setup setup = new Setup();
            try
            {
                XElement xElement = XElement.Load(this.xmlFile);
                if (xElement == null) return null;
                // LogDelete and LogSavedDays are required. If either element is absent, .Value
                // throws, the catch logs it and the method returns null. Convert.ToBoolean accepts
                // True or False in any letter case and throws on other text.
                setup.LogDelete = Convert.ToBoolean(xElement.Element("LogDelete").Value);
                setup.LogSavedDays = int.Parse(xElement.Element("LogSavedDays").Value);
                if (xElement.Element("RunStatus") == null)
                    setup.RunStatus = true;
                else
                    setup.RunStatus = Convert.ToBoolean(xElement.Element("RunStatus").Value);
                // The bool bLastScreen is read from an element named LastScreen inside Setup.xml,
                // not from LastScreen.xml; when absent it is true.
                if (xElement.Element("LastScreen") == null)
                    setup.bLastScreen = true;
                else
                    setup.bLastScreen = Convert.ToBoolean(xElement.Element("LastScreen").Value);
                if (xElement.Element("EmbeddedType") == null)
                    setup.bEmbeddedType = false;
                else
                    setup.bEmbeddedType = Convert.ToBoolean(xElement.Element("EmbeddedType").Value);
                if (xElement.Element("PTZKeyboardEn") == null)
                    setup.bPTZKeyboardEn = false;
                else
                    setup.bPTZKeyboardEn = Convert.ToBoolean(xElement.Element("PTZKeyboardEn").Value);
                if (xElement.Element("EventPopupEn") == null)
                    setup.bEventPopupEn = false;
                else
                    setup.bEventPopupEn = Convert.ToBoolean(xElement.Element("EventPopupEn").Value);
                // An absent EventPopupTime means 5, the same value createSetup writes.
                if (xElement.Element("EventPopupTime") == null)
                    setup.nEventPopupTtime = 5;
                else
                    setup.nEventPopupTtime = Convert.ToInt32(xElement.Element("EventPopupTime").Value);
            }
            catch (Exception ex){
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                return null;
            }
            return setup;
        }

        /// <summary>
        /// Overwrites the whole file with all eight elements. Exceptions, such as a missing folder,
        /// are not caught and reach the caller.
        /// </summary>
        public void SaveSetup(Setup setup)
        {
            XElement xElement = new XElement("Setup",
                new XElement("LogDelete", setup.LogDelete.ToString()),
                new XElement("LogSavedDays", setup.LogSavedDays.ToString()),
                new XElement("RunStatus", setup.RunStatus.ToString()),
                new XElement("LastScreen", setup.bLastScreen.ToString()),
                new XElement("EmbeddedType", setup.bEmbeddedType.ToString()),
                new XElement("PTZKeyboardEn", setup.bPTZKeyboardEn.ToString()),
                new XElement("EventPopupEn", setup.bEventPopupEn.ToString()),
                new XElement("EventPopupTime", setup.nEventPopupTtime.ToString())
                );
            xElement.Save(this.xmlFile);
        }

        /// <summary>
        /// The PTZ keyboard and event popup flags stay false; the popup time is the 5 seconds that
        /// LoadSetup uses when the element is missing.
        /// </summary>
        public void createSetup()
        {
            // Writes over any existing Setup.xml, so previously saved settings are replaced by
            // these defaults.
            Setup setup = new Setup();
            setup.LogDelete = true;
            setup.LogSavedDays = 30;
            setup.RunStatus = true;
            setup.bLastScreen = true;
            setup.bEmbeddedType = false;
            setup.nEventPopupTtime = 5;
            SaveSetup(setup);
        }
    };

    /// <summary>
    /// Window and view state kept between runs; positions are stored as text, defaulting to
    /// 0,0,1024,768.
    /// </summary>
    public class LastScreen
    {
        //////////////////////////////////////////////////////////
        // Last Screen
        public int ViewInterval {get; set;}
        public int ViewIndex {get; set;}
        public int ViewMode {get; set;}
        public string Cameras {get; set;}
        public bool FullScreen {get; set;}
        public bool ShowMenu {get; set;}
        public bool AutoVideoSize {get; set;}
        public bool MultiView {get; set;}
        public string MultiCameras { get; set; }
        public string MainPosition { get; set;}
        public string MultiPosition { get; set;}
        /// <summary>
        /// Read with UInt64.Parse, so a negative or non-numeric value fails the whole load.
        /// </summary>
        public UInt64 CurMask { get; set; }
    };

    public class LastScreenXml
    {
        //////////////////////////////////////////////////////////
        // Last Screen
        public LastScreenXml()
        {
            Init();
        }
        /// <summary>
        /// The constructor calls this after the field initializer has already set the same path, so
        /// this assignment is the one in effect.
        /// </summary>
        public void Init()
        {
            this.xmlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "NVRClient", "LastScreen.xml");
        }

        public LastScreen LoadLastScreen()
        {
            // A missing file returns null.
            if (!File.Exists(this.xmlFile)) return null;
            LastScreen last = new LastScreen();

            try
            {
                XElement xElement = XElement.Load(this.xmlFile);
                if (xElement == null) return null;

                // Every element is optional. Absent numbers become 0, absent camera lists become
                // empty, FullScreen and MultiView default to false, ShowMenu and AutoVideoSize to
                // true, and positions to 0,0,1024,768. A value that is present but malformed
                // throws, and the whole load returns null.
                last.ViewInterval = xElement.Element("ViewInterval") == null ? 0 : int.Parse(xElement.Element("ViewInterval").Value);
                last.ViewIndex = xElement.Element("ViewIndex") == null ? 0 : int.Parse(xElement.Element("ViewIndex").Value);
                last.ViewMode = xElement.Element("ViewMode") == null ? 0 : int.Parse(xElement.Element("ViewMode").Value);
                last.Cameras = xElement.Element("Cameras") == null ? "" : xElement.Element("Cameras").Value;
                last.FullScreen = Convert.ToBoolean(xElement.Element("FullScreen") == null ? "false" : xElement.Element("FullScreen").Value);
                last.ShowMenu = Convert.ToBoolean(xElement.Element("ShowMenu") == null ? "true" : xElement.Element("ShowMenu").Value);
                last.AutoVideoSize = Convert.ToBoolean(xElement.Element("AutoVideoSize") == null ? "true" : xElement.Element("AutoVideoSize").Value);
                last.MultiView = Convert.ToBoolean(xElement.Element("MultiView") == null ? "false" : xElement.Element("MultiView").Value);
                last.MultiCameras = xElement.Element("MultiCameras") == null ? "" : xElement.Element("MultiCameras").Value;
                last.MainPosition = xElement.Element("MainPosition") == null ? "0,0,1024,768" : xElement.Element("MainPosition").Value;
                last.MultiPosition = xElement.Element("MultiPosition") == null ? "0,0,1024,768" : xElement.Element("MultiPosition").Value;
                last.CurMask = xElement.Element("CurMask") == null? 0:UInt64.Parse(xElement.Element("CurMask").Value);

            }
            catch (Exception ex)
            {
                last.ViewInterval = 0;
                last.ViewIndex = -1;
                last.ViewMode = 32;
                last.Cameras = "";
                last.FullScreen = false;
                last.ShowMenu = true;
                last.AutoVideoSize = true;
                last.MultiView = false;
                last.MultiCameras = "";
                last.MainPosition = "0,0,1024,768";
                last.MultiPosition = "0,0,1024,768";
                last.CurMask = 0x0L;

                // Logs the error; the method then returns null, as it does for a missing file.
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                return null;
            }
            return last;
        }

        public void SaveLastScreen(LastScreen last)
        {
            try
            {
                // Writes all twelve properties. A null Cameras, MultiCameras or position string
                // gives an empty element instead of throwing.
                XElement xElement = new XElement("LastScreen",
                    new XElement("ViewInterval", last.ViewInterval.ToString()),
                    new XElement("ViewIndex", last.ViewIndex.ToString()),
                    new XElement("ViewMode", last.ViewMode.ToString()),
                    new XElement("Cameras", last.Cameras),
                    new XElement("FullScreen", last.FullScreen.ToString()),
                    new XElement("ShowMenu", last.ShowMenu.ToString()),
                    new XElement("AutoVideoSize", last.AutoVideoSize.ToString()),
                    new XElement("MultiView", last.MultiView.ToString()),
                    new XElement("MultiCameras", last.MultiCameras),
                    new XElement("MainPosition", last.MainPosition),
                    new XElement("MultiPosition", last.MultiPosition),
                    new XElement("CurMask", last.CurMask)
                    );
                FileStream fs;
                    // File.Create truncates an existing file, and WriteThrough asks the system to
                    // write through its cache to disk. The XML declaration is written by hand
                    // because XElement.ToString omits it.
                    fs = File.Create( this.xmlFile,1024,FileOptions.WriteThrough);
                      string header = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
                      // GetBytes does not emit the byte order mark, so the file starts directly
                      // with the declaration text. The declaration and the root element follow
                      // each other with no line break.
                      UTF8Encoding temp = new UTF8Encoding(true);
                      Byte[] encodedBytes = temp.GetBytes(header);
                      fs.Write(encodedBytes, 0, encodedBytes.Length);
                      encodedBytes = temp.GetBytes(xElement.ToString());
                      fs.Write(encodedBytes, 0, encodedBytes.Length);
                      fs.Close();
              
            }
            catch (Exception ex)
            {
                // Write errors are only logged, so the caller cannot tell whether the file was
                // saved.
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
          
        }

        /// <summary>
        /// Writes default view state over any existing LastScreen.xml; CurMask is not set and is
        /// saved as 0.
        /// </summary>
        public void createLastScreen()
        {
            LastScreen last = new LastScreen();
            last.ViewInterval = 0;
            last.ViewIndex = -1;
            last.ViewMode = 16;
            last.Cameras = "";
            last.FullScreen = false;
            last.ShowMenu = true;
            last.AutoVideoSize = true;
            last.MultiView = false;
            last.MultiCameras = "";
            last.MainPosition = "0,0,1024,768";
            last.MultiPosition = "0,0,1024,768";
            SaveLastScreen(last);
        }

        public string xmlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "NVRClient", "LastScreen.xml");
    };
}
