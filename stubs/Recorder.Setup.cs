// Stand-in for the setup side of the recorder behind the NVR network SDK: the commands of the
// client's setup pages (camera states and cameras, storage, schedules, network, users, the cameras'
// video settings, log days). What a client applies goes into the recorder's files, so that the next
// read shows it. Each camera of device.xml at a loopback address runs a small web server of its own
// (the camera's setup page), as a camera on the network does; the recorder counts a camera as
// connected when it answers there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;

internal partial class Recorder
{
    static readonly Dictionary<string, TcpListener> s_cameraWeb = new Dictionary<string, TcpListener>();

    /// <summary>The port the recorder answers on (the end of its folder's name).</summary>
    uint Port
    {
        get
        {
            string name = Path.GetFileName(Folder);
            return uint.Parse(name.Substring(name.LastIndexOf('_') + 1));
        }
    }

    /// <summary>
    /// Answers one setup command (code, then its text arg); replies go back as code + text, one
    /// for each line of the answer.
    /// </summary>
    public void OnSetupCommand(Session s, string code, string arg)
    {
        string reply;
        lock (this)
        {
            reply = SetupReply(code, arg);
        }
        if (reply == null)
            return;
        foreach (string line in reply.Split('\n'))
            s.Reply(Encoding.ASCII.GetBytes(code + line));
    }

    string SetupReply(string code, string arg)
    {
        switch (code)
        {
            case "1213":    // → "No,state;..." (1 connected, 4 not connected)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (XmlNode dev in Devices(LoadXml("device.xml")))
                        sb.Append(dev["ChNo"].InnerText + "," + (CameraOnline(dev) ? 1 : 4) + ";");
                    return sb.ToString();
                }
            case "1216":    // 1216<days>: the recorder keeps its logs that many days (0: for ever)
                SetSystemValue("LogSavedDays", arg);
                return null;
            case "1221":    // 1221Name,Addr,MAC,Port,Model,Protocol,ID,PW → "101"
            case "1223":    // 1223No,Name,Addr,MAC,Port,Model,Protocol,ID,PW → "102"
            case "1222":    // 1222No → "103"
                return DeviceCommand(code, arg);
            case "1225":    // → "1" + "drive,used,free,total;..."
                {
                    StringBuilder sb = new StringBuilder("1");
                    foreach (XmlNode drv in LoadXml("storage.xml").SelectNodes("/storages/storage"))
                        sb.Append(drv["DrvName"].InnerText + "," + drv["DrvEn"].InnerText + "," + drv["DrvRes"].InnerText + "," + drv["DrvCap"].InnerText + ";");
                    return sb.ToString();
                }
            case "1226":    // 1226DrvName=<names>&DrvEn=<0|1 each>&DiskRecyleEn=<0|1>&SavedDays=<n|n+1000> → "201"
                return StorageWrite(arg);
            case "1227":    // 1227<names> → "drive,start,end;..." ("00" when the drive holds no recording)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (XmlNode drv in LoadXml("storage.xml").SelectNodes("/storages/storage"))
                    {
                        if (!arg.Contains(drv["DrvName"].InnerText))
                            continue;
                        bool bRec = drv["RecStart"] != null && drv["RecEnd"] != null;
                        sb.Append(drv["DrvName"].InnerText + "," + (bRec ? drv["RecStart"].InnerText + "," + drv["RecEnd"].InnerText : "00,00") + ";");
                    }
                    return sb.ToString();
                }
            case "1228":    // → "No,recType,post;..."
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (XmlNode sch in LoadXml("schedule.xml").SelectNodes("/schedules/schedule"))
                        sb.Append(sch["ChNo"].InnerText + "," + sch["RecType"].InnerText + "," + sch["PostEvent"].InnerText + ";");
                    return sb.ToString();
                }
            case "1229":    // 1229No,recType,post;... → "201"
                return ScheduleWrite(arg);
            case "1231":    // → "webPort,ddnsEn,ddnsHost,serverPort"
                {
                    XmlDocument doc = LoadXml("system.xml");
                    return SystemValue(doc, "WebServer", "80") + "," + SystemValue(doc, "DdnsEn", "0") + "," + SystemValue(doc, "DdnsHost", "") + "," + Port;
                }
            case "1232":    // 1232webPort,ddnsEn,ddnsHost → "201"
                {
                    string[] f = arg.Split(',');
                    int nWeb;
                    if (f.Length != 3 || !int.TryParse(f[0], out nWeb) || nWeb < 1 || nWeb > 65535 || (f[1] != "0" && f[1] != "1"))
                        return "-1";
                    SetSystemValue("WebServer", f[0]);
                    SetSystemValue("DdnsEn", f[1]);
                    SetSystemValue("DdnsHost", f[2]);
                    return "201";
                }
            case "1233":    // 1233serverPort → "serverPort" (the port it answers on from now on)
                return MovePort(arg);
            case "1236":    // 1236ID,PW,GROUP,CommonCheck,LeftTabCheck,CameraEnable,SetupCheck → "ID,1|0"
            case "1237":    // 1237ID → "ID,1|0"
            case "1238":    // as 1236, for a user that exists
            case "1239":    // 1239GROUP,CommonCheck,LeftTabCheck,CameraEnable,SetupCheck → "GROUP,1|0"
                return UserCommand(code, arg);
            case "1242":    // → "No,codec,WxH,fps,format;..." (codec -1, 0x0, 0 when not connected)
                {
                    XmlDocument setting = LoadXml("cameraSetting.xml");
                    StringBuilder sb = new StringBuilder();
                    foreach (XmlNode dev in Devices(LoadXml("device.xml")))
                    {
                        if (!CameraOnline(dev))
                        {
                            sb.Append(dev["ChNo"].InnerText + ",-1,0x0,0,NTSC;");
                            continue;
                        }
                        string[] v = CameraVideo(setting, dev);
                        sb.Append(dev["ChNo"].InnerText + "," + v[0] + "," + v[1] + "," + v[2] + ",NTSC;");
                    }
                    return sb.ToString();
                }
            case "1243":    // 1243No,codecIdx,resIdx,fps;... → one "No,1|0" per camera
                return CameraVideoWrite(arg);
        }
        return null;
    }

    static XmlNodeList Devices(XmlDocument doc)
    {
        return doc.DocumentElement.SelectNodes("device");
    }

    static string SystemValue(XmlDocument doc, string name, string def)
    {
        XmlElement e = doc.DocumentElement[name];
        return e == null ? def : e.InnerText;
    }

    void SetSystemValue(string name, string value)
    {
        XmlDocument doc = LoadXml("system.xml");
        SetChild(doc.DocumentElement, name, value);
        doc.Save(FilePath("system.xml"));
    }

    static void SetChild(XmlNode parent, string name, string value)
    {
        XmlElement e = parent[name];
        if (e == null)
            e = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        e.InnerText = value;
    }

    string DeviceCommand(string code, string arg)
    {
        XmlDocument doc = LoadXml("device.xml");
        string[] f = arg.Split(',');
        string[] names = { "CamName", "CamAddr", "CamMacAddress", "CamPort", "CamModel", "CamProtocol", "UserID", "UserPW" };
        XmlNode dev = null;
        if (code != "1221")
        {
            foreach (XmlNode d in Devices(doc))
            {
                if (d["ChNo"].InnerText == f[0])
                    dev = d;
            }
            if (dev == null)
                return "-1";
        }

        if (code == "1222")
        {
            doc.DocumentElement.RemoveChild(dev);
            doc.Save(FilePath("device.xml"));
            return "103";
        }

        int nOffset = code == "1221" ? 0 : 1;
        int nPort;
        IPAddress addr;
        if (f.Length != names.Length + nOffset || f[nOffset] == "" || !IPAddress.TryParse(f[nOffset + 1], out addr) ||
            !int.TryParse(f[nOffset + 3], out nPort) || nPort < 1 || nPort > 65535)
            return "-1";

        if (code == "1221")
        {
            // The first free number; the MAC address follows from the address, the protocol is the
            // one the recorder's other cameras use.
            List<string> used = new List<string>();
            foreach (XmlNode d in Devices(doc))
                used.Add(d["ChNo"].InnerText);
            int no = 1;
            while (used.Contains(no.ToString()))
                no++;
            if (no > 64)
                return "-2";
            dev = doc.CreateElement("device");
            SetChild(dev, "ChNo", no.ToString());
            byte[] b = addr.GetAddressBytes();
            f[2] = string.Format("00-00-{0:X2}-{1:X2}-{2:X2}-{3:X2}", b[0], b[1], b[2], b[3]);
            XmlNode first = doc.DocumentElement.SelectSingleNode("device/CamProtocol");
            f[5] = first != null ? first.InnerText : "TRANSFER_RTPTCP";
            // In the order of the numbers.
            XmlNode next = null;
            foreach (XmlNode d in Devices(doc))
            {
                if (next == null && int.Parse(d["ChNo"].InnerText) > no)
                    next = d;
            }
            doc.DocumentElement.InsertBefore(dev, next);
        }
        for (int i = 0; i < names.Length; i++)
            SetChild(dev, names[i], f[nOffset + i]);
        doc.Save(FilePath("device.xml"));
        return code == "1221" ? "101" : "102";
    }

    string StorageWrite(string arg)
    {
        Dictionary<string, string> v = new Dictionary<string, string>();
        foreach (string pair in arg.Split('&'))
        {
            int i = pair.IndexOf('=');
            if (i > 0)
                v[pair.Substring(0, i)] = pair.Substring(i + 1);
        }
        int nDays;
        if (!v.ContainsKey("DrvName") || !v.ContainsKey("DrvEn") || !v.ContainsKey("DiskRecyleEn") || !v.ContainsKey("SavedDays") ||
            !int.TryParse(v["SavedDays"], out nDays))
            return "-1";

        // The names come one after the other, in the order of storage.xml.
        XmlDocument doc = LoadXml("storage.xml");
        XmlNodeList drives = doc.SelectNodes("/storages/storage");
        string names = v["DrvName"];
        int pos = 0;
        if (v["DrvEn"].Length != drives.Count)
            return "-1";
        for (int i = 0; i < drives.Count; i++)
        {
            string name = drives[i]["DrvName"].InnerText;
            if (string.CompareOrdinal(names, pos, name, 0, name.Length) != 0)
                return "-1";
            pos += name.Length;
            drives[i]["DrvEn"].InnerText = v["DrvEn"].Substring(i, 1);
        }
        doc.Save(FilePath("storage.xml"));

        // n + 1000: keep n days and delete what is older at once.
        SetSystemValue("DiskRecycleEn", v["DiskRecyleEn"]);
        SetSystemValue("SavedDays", (nDays >= 1000 ? nDays - 1000 : nDays).ToString());
        return "201";
    }

    string ScheduleWrite(string arg)
    {
        XmlDocument doc = LoadXml("schedule.xml");
        foreach (string entry in arg.Split(';'))
        {
            if (entry == "")
                continue;
            string[] f = entry.Split(',');
            int no, type, post;
            if (f.Length != 3 || !int.TryParse(f[0], out no) || !int.TryParse(f[1], out type) || !int.TryParse(f[2], out post) ||
                no < 1 || no > 64 || type < 0 || post < 0)
                return "-1";
            XmlNode sch = doc.SelectSingleNode("/schedules/schedule[ChNo='" + no + "']");
            if (sch == null)
            {
                sch = doc.DocumentElement.AppendChild(doc.CreateElement("schedule"));
                SetChild(sch, "ChNo", no.ToString());
            }
            SetChild(sch, "RecType", type.ToString());
            SetChild(sch, "PostEvent", post.ToString());
        }
        doc.Save(FilePath("schedule.xml"));
        return "201";
    }

    /// <summary>
    /// The recorder answers on another port from now on: its folder and its place in the list of
    /// recorders follow. Refused when another recorder has that port.
    /// </summary>
    string MovePort(string arg)
    {
        uint port;
        if (!uint.TryParse(arg, out port) || port < 1 || port > 65532)
            return "-1";
        if (port == Port)
            return arg;
        string key = Path.GetFileName(Folder);
        string newKey = key.Substring(0, key.LastIndexOf('_') + 1) + port;
        string newFolder = Path.Combine(DataDir, newKey);
        lock (s_recorders)
        {
            // The port answers for this recorder from now on: the one that answered there (every
            // port answers) gives way, its folder included.
            s_recorders.Remove(newKey);
            if (Directory.Exists(newFolder))
                Directory.Delete(newFolder, true);
            if (Directory.Exists(Folder))
                Directory.Move(Folder, newFolder);
            Folder = newFolder;
            s_recorders.Remove(key);
            s_recorders[newKey] = this;
        }
        return port.ToString();
    }

    string UserCommand(string code, string arg)
    {
        XmlDocument doc = LoadXml("user.xml");
        string[] f = arg.Split(',');
        string[] names = { "ID", "PW", "GROUP", "CommonCheck", "LeftTabCheck", "CameraEnable", "SetupCheck" };
        bool ok = false;

        if (code == "1239")
        {
            foreach (XmlNode u in doc.SelectNodes("/User/UserData"))
            {
                if (f.Length == 5 && u["GROUP"].InnerText == f[0])
                {
                    for (int i = 1; i < 5; i++)
                        u[names[i + 2]].InnerText = f[i];
                    ok = true;
                }
            }
        }
        else
        {
            XmlNode user = null;
            foreach (XmlNode u in doc.SelectNodes("/User/UserData"))
            {
                if (u["ID"].InnerText == f[0])
                    user = u;
            }
            if (code == "1237")
            {
                // root is the recorder's own administrator and stays.
                ok = user != null && f[0] != "root";
                if (ok)
                    doc.DocumentElement.RemoveChild(user);
            }
            else if (f.Length == names.Length && f[0] != "" && f[1] != "" && (code == "1236" ? user == null : user != null))
            {
                if (user == null)
                    user = doc.DocumentElement.AppendChild(doc.CreateElement("UserData"));
                for (int i = 0; i < names.Length; i++)
                    SetChild(user, names[i], f[i]);
                ok = true;
            }
        }
        if (ok)
            doc.Save(FilePath("user.xml"));
        return f[0] + "," + (ok ? 1 : 0);
    }

    /// <summary>
    /// The camera's codec code, resolution (WxH) and frame rate: the ones of its device.xml entry
    /// (CamCodec, CamResolution as a name such as 1080P, CamFrameRate), else the first its model
    /// offers in cameraSetting.xml.
    /// </summary>
    static string[] CameraVideo(XmlDocument setting, XmlNode dev)
    {
        XmlNode codecs = ModelCodecs(setting, dev["CamModel"].InnerText, null);
        if (codecs == null)
            return new string[] { "-1", "0x0", "0" };
        string codec = setting.DocumentElement["REF_CODEC_INDEX"][codecs["CODEC"].InnerText].InnerText;
        string res = codecs["RESOLUTION"].InnerText.Split('/')[0];
        string[] rates = codecs["FRAMERATE"].InnerText.Split('/', '~');
        return new string[] { dev["CamCodec"] != null ? dev["CamCodec"].InnerText : codec,
            ResolutionSize(setting, dev["CamResolution"] != null ? dev["CamResolution"].InnerText : res),
            dev["CamFrameRate"] != null ? dev["CamFrameRate"].InnerText : rates[rates.Length - 1] };
    }

    /// <summary>
    /// The CODECS entry of cameraSetting.xml for the model and codec (the first one for a null
    /// codec), or null.
    /// </summary>
    static XmlNode ModelCodecs(XmlDocument setting, string model, string codec)
    {
        foreach (XmlNode group in setting.SelectNodes("/PRODUCTS/CAMERA_GROUP"))
        {
            if (Array.IndexOf(group.ChildNodes[0].InnerText.Split('/'), model) < 0)
                continue;
            foreach (XmlNode codecs in group.SelectNodes("CODECS"))
            {
                if (codec == null || codecs["CODEC"].InnerText == codec)
                    return codecs;
            }
        }
        return null;
    }

    /// <summary>"720P" → "1280x720" (REF_RESOLUTIOIN_STRING holds "name/size").</summary>
    static string ResolutionSize(XmlDocument setting, string name)
    {
        foreach (XmlNode r in setting.DocumentElement["REF_RESOLUTIOIN_STRING"].ChildNodes)
        {
            string[] p = r.InnerText.Split('/');
            if (p.Length == 2 && p[0] == name)
                return p[1];
        }
        return null;
    }

    string CameraVideoWrite(string arg)
    {
        List<string> replies = new List<string>();
        XmlDocument doc = LoadXml("device.xml");
        XmlDocument setting = LoadXml("cameraSetting.xml");
        foreach (string entry in arg.Split(';'))
        {
            string[] f = entry.Split(',');
            if (f.Length != 4)
                continue;
            XmlNode dev = doc.DocumentElement.SelectSingleNode("device[ChNo='" + f[0] + "']");
            string codec = null, res = null;
            foreach (XmlNode c in setting.DocumentElement["REF_CODEC_INDEX"].ChildNodes)
            {
                if (c.InnerText == f[1])
                    codec = c.Name;
            }
            foreach (XmlNode r in setting.DocumentElement["REF_RESOLUTIOIN_INDEX"].ChildNodes)
            {
                if (r.InnerText == f[2])
                    res = r.Name.Substring(4);
            }
            XmlNode codecs = dev == null || codec == null ? null : ModelCodecs(setting, dev["CamModel"].InnerText, codec);
            int fps;
            bool ok = codecs != null && res != null && Array.IndexOf(codecs["RESOLUTION"].InnerText.Split('/'), res) >= 0 &&
                int.TryParse(f[3], out fps) && fps > 0 && CameraOnline(dev);
            if (ok)
            {
                SetChild(dev, "CamCodec", f[1]);
                SetChild(dev, "CamResolution", res);
                SetChild(dev, "CamFrameRate", f[3]);
            }
            replies.Add(f[0] + "," + (ok ? 1 : 0));
        }
        doc.Save(FilePath("device.xml"));
        return replies.Count == 0 ? null : string.Join("\n", replies);
    }

    /// <summary>
    /// Whether the camera answers at its address and port. A camera at a loopback address is this
    /// recorder's own: its web server starts with the first look at it.
    /// </summary>
    static bool CameraOnline(XmlNode dev)
    {
        IPAddress addr;
        int port;
        if (!IPAddress.TryParse(dev["CamAddr"].InnerText, out addr) || !int.TryParse(dev["CamPort"].InnerText, out port))
            return false;
        string key = addr + ":" + port;
        lock (s_cameraWeb)
        {
            if (IPAddress.IsLoopback(addr) && !s_cameraWeb.ContainsKey(key))
            {
                TcpListener l = new TcpListener(addr, port);
                try
                {
                    l.Start();
                    l.BeginAcceptTcpClient(OnCameraWeb, l);
                }
                catch (SocketException)
                {
                    l = null;
                }
                s_cameraWeb[key] = l;
            }
        }
        using (TcpClient c = new TcpClient())
        {
            try
            {
                IAsyncResult ar = c.BeginConnect(addr, port, null, null);
                return ar.AsyncWaitHandle.WaitOne(500) && c.Connected;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The camera's web server: every request gets its setup page.
    /// </summary>
    static void OnCameraWeb(IAsyncResult ar)
    {
        TcpListener l = (TcpListener)ar.AsyncState;
        try
        {
            using (TcpClient c = l.EndAcceptTcpClient(ar))
            {
                l.BeginAcceptTcpClient(OnCameraWeb, l);
                NetworkStream ns = c.GetStream();
                ns.ReadTimeout = 1000;
                byte[] buf = new byte[4096];
                int n = ns.Read(buf, 0, buf.Length);
                string request = Encoding.ASCII.GetString(buf, 0, Math.Max(n, 0)).Split('\r')[0];
                string body = "<html><body>Camera " + l.LocalEndpoint + ": " + WebUtility.HtmlEncode(request) + "</body></html>";
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/html\r\nContent-Length: " + body.Length + "\r\n\r\n" + body);
                ns.Write(answer, 0, answer.Length);
            }
        }
        catch (Exception)
        {
            // A client that leaves without a request.
        }
    }
}
