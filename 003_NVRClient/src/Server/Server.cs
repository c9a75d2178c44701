using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace NVRClient.Server
{
    /// <summary>
    /// Holds saved connection settings plus live connection state; only the settings part is
    /// written to the server list file.
    /// </summary>
    public class Server 
    {
        // TCP connection Properties
        public string Name { get; set; }
        public string IP { get; set; }        
        public uint Port { get; set; }
        // ServerID = UserID
        public string ServerID { get; set; }
        public string ServerPW { get; set; }

        // 업체 ID 2013.2.12 추가
        public int     CompanyID { get; set; }

        // For Web Server Connection
        public uint WebPort { get; set; }

        // 이 장비의 모델명(IMV 어답터의 문제로 추가됨)
        public string ModelName { get; set; }

        /////////////////////////////////////////////
        // Real Time Server Information
        /////////////////////////////////////////////
        public volatile bool bConnected = false;       // Server와의 Connection Flags
        public volatile bool bMediaConnected = false;  // Media Thread와의 Connection Flags
        public bool bForceUpdate { get; set; }      // Xsettings ApplyX 를 했는지..
        public uint DVRTime { get; set; }
        public ulong FirstMask { get; set; }  // See Enum NetCapabilityFlags1 in Model.Const
        public ulong SecondMask { get; set; }  // See Enum NetCapabilityFlags1 in Model.Const
        public ulong ThirdMask { get; set; }  // See Enum NetCapabilityFlags1 in Model.Const
        public ulong PrevMask { get; set; }
        public ulong tmp1stMask { get; set; }
        public ulong tmp2ndMask { get; set; }
        public int MediaMask { get; set; }          // Media Tcp Control and Flags Mask
        /// <summary>
        /// Set to the time this object is created.
        /// </summary>
        public DateTime dtLiveUpdated = DateTime.Now;


        public double TryConnect { get; set; }
        public double TryMediaConnect { get; set; }
        /// <summary>
        /// -1 means no socket is assigned yet.
        /// </summary>
        public int SockIdx = -1;
        public int SockIdxMedia = -1;
        public long tmGeneralResponse = 0;  // General Command Response Time
        public volatile bool bOpenFileSystem = false;
        public volatile bool bCheckedSearch = false;
        public volatile bool bCloseCameraAllResponse;
        public volatile bool bExceptionDisconnected = false;
        /// <summary>
        /// Zero means no camera is playing.
        /// </summary>
        public long playbackMask = 0; // 어떤 카메라가 play중인지 표시한다 0이면 stop
        /// <summary>
        /// Control Command가 완전히 적용되지 않았을 때 풀거나 O/X Set하거나...
        /// </summary>
        public volatile bool TryOpenFileSystem = false;
        public volatile bool bReLoad = false;
        public volatile bool bAutoConnect;
        public List<Camera> cameras;
        public uint EmergencyMask = 0;
        public USER_DATA[] userData { get; set; }
        public USER_DATA UserData { get; set; }
        public string[] GroupName { get; set; }
        // distributor permission test
        public bool IsAuthReject { get; set; }
        public bool bExceedSession;

        // client max device max camera
        public int MaxCamera;
        public int MaxSensor;
        public int MaxAlarm;
        // client disconnected message box 수가 많아서 2014.05.19
        public bool bUserDisconnect;
        public int nTryConnectting = 0;
        // Query.cs 보내는것이 Exception으로 bConnect = true일 때...
        public string RequestXml = null;

        public override string ToString()
        {
            // The password is left out of this text.
            return Name+","+IP+","+Port+","+ServerID+","+SockIdx;
        }
    }    
    /// <summary>
    /// Keeps one server list per user, stored as an encrypted .dat file; a plain .xml file is
    /// used only briefly while reading or writing it.
    /// </summary>
    class ServerXml
    {
        public List<Server> serverList;
        public string xmlFile;
        public string datFile;

        /// <summary>
        /// Must be called before loading or saving; it sets both file paths and starts an empty
        /// list.
        /// </summary>
        public void Init( string userID )
        {
            // The user ID becomes part of the file name, so each user gets separate files.
            this.xmlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", String.Format("ServerList_{0}.xml", userID));
            this.datFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", String.Format("ServerList_{0}.dat", userID));

            serverList = new List<Server>();
        }
         /// <summary>
         /// DAT 파일을 Xml로 풀어서 Server List를 읽는 함수
         /// </summary>
         /// <returns></returns>
        public System.Collections.Generic.IEnumerable<Server> LoadServerList()
        {
            var result = default(System.Collections.Generic.IEnumerable<Server>);
            try
            {
                // Decrypts the .dat file into the .xml file, which is then read.
                Crypto.MakeCrypto("D", this.datFile, this.xmlFile);

                XElement root = XElement.Load(xmlFile);
                File.Delete(xmlFile);

                if (root == null)
                    return null;

                // This query runs lazily, so parse errors in elements that do occur are raised on
                // enumeration, outside this try block, rather than returning null.
                result = from s in root.Elements("Server")
                         select new Server()
                         {
                             Name = s.Element("Name").Value,
                             IP = s.Element("IP").Value,
                             Port = uint.Parse(s.Element("Port").Value),
                             ServerID = s.Element("ServerID").Value,
                             ServerPW = s.Element("ServerPW").Value,
                             bAutoConnect = bool.Parse(s.Element("AutoConnect").Value),
                             CompanyID = int.Parse(s.Element("Company") == null ? "0" : s.Element("Company").Value),
                             ModelName = s.Element("ModelName") == null ? "0" : s.Element("ModelName").Value,
                             WebPort = uint.Parse(s.Element("Webport") == null ? "0" : s.Element("Webport").Value),
                         };
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                // Null, not an empty sequence, means the list could not be read.
                return null;
            }
            return result;
        }

        /// <summary>
        /// Xml Server List를 DAT 형식으로 바꿔서 파일에 쓰는 함수
        /// </summary>
        /// <param name="sList"></param>
        public void SaveServerList(List<Server> sList)
        {
            // 정보에 실수가 있으면 이 함수는 자주 일어날 수 밖에 없음.

            try
            {
                // Writes every field LoadServerList reads, under the same element names.
                XElement root = new XElement("Servers");
                foreach (Server server in sList)
                {
                    XElement xServer;
                    xServer = new XElement("Server",
                        new XElement("Name", server.Name),
                        new XElement("IP", server.IP),
                        new XElement("Port", server.Port.ToString()),
                        new XElement("ServerID", server.ServerID),
                        new XElement("ServerPW", server.ServerPW),
                        new XElement("AutoConnect", server.bAutoConnect),
                        new XElement("Company",server.CompanyID),
                        new XElement("ModelName", server.ModelName),
                        new XElement("Webport", server.WebPort)
                    );
                    root.Add(xServer);
                }
                root.Save(xmlFile);
                // The plain .xml is written first, encrypted into the .dat file and then removed;
                // the backup below copies only the .dat.
                Crypto.MakeCrypto("E", this.xmlFile, this.datFile);
                File.Delete(xmlFile);

                // Skips the backup during startup, before the main window exists.
                if (Program.mainWnd != null)
                    Program.backupSetupFile(datFile, true);
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        public void createLocalServer()
        {
            DebugView.Out("create Default LocalServer Info................");

            Server sv = new Server();
            // Needs Program.mainWnd to be set already, or this line throws.
            sv.Name = Program.mainWnd.mainServer;
            sv.IP = "127.0.0.1";
            sv.Port = 7500;
            sv.ServerID = "root";
            sv.ServerPW = "admin";
            sv.bAutoConnect = true;
            sv.CompanyID = 0;
            sv.ModelName = "0";     //  아직 안들어옴
            sv.WebPort = 80;        // Web Connect에서 업데이트 예정

            // Replaces the default 7500 with the port from the NVR web settings.
            sv.Port = GetNvrServerPort();

            serverList.Add(sv);

            // Saves the whole list, including servers already held in it.
            SaveServerList(serverList);
        }

        /// <summary>
        /// NVR 서버 포트 설정 불러옴 
        /// </summary>
        /// <returns></returns>
        public uint GetNvrServerPort()
        {
            //c:\programdata\xnetpro\web\xml\system.xml 파일에서 정보를 읽어와 적용 시킨다
            string filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Web", "xml", "system.xml");
            // Returned when the settings file is missing, has no root, or cannot be read.
            uint serverPort = 7500; // 기본 값
            if (!File.Exists(filename))
                return serverPort;

            try
            {
                XElement root = XElement.Load(filename);

                if (root == null)
                    return serverPort;


                // A missing NVRServer element yields "false", which Convert rejects; the catch
                // then returns 7500.
                serverPort = Convert.ToUInt32(root.Element("NVRServer") == null ? "false" : root.Element("NVRServer").Value);
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                return serverPort;
            }
            return serverPort;
        }


    }
}

namespace NVRClient
{
}
