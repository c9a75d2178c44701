// Stand-in for the network video recorder behind the NVR network SDK (NetRS, NetSDVR, MediaRS), and
// for the SDK's own plumbing. A recorder answers on every loopback address and port; each one keeps
// its files (user.xml, device.xml, ...) in recorder/<address>_<port>/ beside Stubs.dll, copied from
// the files in recorder/ when first needed, so that what a client writes there persists. Deleting
// that folder resets the recorder. The SDK keeps the client's callbacks as function pointers, as a
// native library does, and calls them from its own thread, a network round trip after the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;

/// <summary>
/// One recorder, named by its loopback address and its port (the port the control link connects
/// to; the media link connects to that port + 2).
/// </summary>
internal partial class Recorder
{
    /// <summary>recorder/ beside Stubs.dll (CodeBase: where it was loaded from, even when the test
    /// runner runs a shadow copy).</summary>
    public static readonly string DataDir = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Recorder).Assembly.CodeBase).LocalPath), "recorder");
    static readonly Dictionary<string, Recorder> s_recorders = new Dictionary<string, Recorder>();

    public string Folder;

    private Recorder(string folder)
    {
        Folder = folder;
    }

    /// <summary>
    /// The recorder at ip:port, or null when ip is not a loopback address (no recorder there).
    /// </summary>
    public static Recorder Find(string ip, uint port)
    {
        IPAddress addr;
        if (string.Equals(ip, "localhost", StringComparison.OrdinalIgnoreCase))
            addr = IPAddress.Loopback;
        else if (!IPAddress.TryParse(ip, out addr) || !IPAddress.IsLoopback(addr))
            return null;

        string key = addr.ToString().Replace(':', '-') + "_" + port;
        lock (s_recorders)
        {
            Recorder r;
            if (!s_recorders.TryGetValue(key, out r))
            {
                r = new Recorder(Path.Combine(DataDir, key));
                s_recorders[key] = r;
            }
            return r;
        }
    }

    /// <summary>
    /// The path of one of the recorder's files, copied from the shipped file when it has none yet;
    /// null for a name that is not a plain file name.
    /// </summary>
    public string FilePath(string name)
    {
        if (name.Length == 0 || Path.GetFileName(name) != name)
            return null;
        string path = Path.Combine(Folder, name);
        string shipped = Path.Combine(DataDir, name);
        if (!File.Exists(path) && File.Exists(shipped))
        {
            Directory.CreateDirectory(Folder);
            File.Copy(shipped, path);
        }
        return path;
    }

    public XmlDocument LoadXml(string name)
    {
        string path = FilePath(name);
        if (path == null || !File.Exists(path))
            return null;
        XmlDocument doc = new XmlDocument();
        using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            doc.Load(stream);
        return doc;
    }

    /// <summary>
    /// True when id and pw are the ID and PW of one of the users in user.xml.
    /// </summary>
    public bool CheckUser(string id, string pw)
    {
        lock (this)
        {
            XmlDocument doc = LoadXml("user.xml");
            if (doc == null)
                return false;
            foreach (XmlNode user in doc.SelectNodes("/User/UserData"))
            {
                if (user["ID"] != null && user["PW"] != null && user["ID"].InnerText == id && user["PW"].InnerText == pw)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The camera names of device.xml by channel (index ChNo - 1; "" for a channel it lacks), and
    /// the sensor and alarm inputs its root declares.
    /// </summary>
    public List<string> GetCameras(out int maxSensor, out int maxAlarm)
    {
        List<string> names = new List<string>();
        maxSensor = maxAlarm = 0;
        lock (this)
        {
            XmlDocument doc = LoadXml("device.xml");
            if (doc == null)
                return names;
            int.TryParse(doc.DocumentElement.GetAttribute("sensors"), out maxSensor);
            int.TryParse(doc.DocumentElement.GetAttribute("alarms"), out maxAlarm);
            foreach (XmlNode dev in doc.DocumentElement.SelectNodes("device"))
            {
                int no;
                if (dev["ChNo"] == null || dev["CamName"] == null || !int.TryParse(dev["ChNo"].InnerText, out no) || no < 1 || no > 64)
                    continue;
                while (names.Count < no)
                    names.Add("");
                names[no - 1] = dev["CamName"].InnerText;
            }
        }
        return names;
    }

    /// <summary>
    /// Answers one command of a session. The first four characters are the command code; the
    /// answer, if any, goes back through the session's link. Each command the recorder knows has
    /// its case here.
    /// </summary>
    public void OnCommand(Session s, byte[] cmd)
    {
        if (cmd.Length < 4)
            return;
        string code = Encoding.ASCII.GetString(cmd, 0, 4);
        string arg = Encoding.ASCII.GetString(cmd, 4, cmd.Length - 4);
        switch (code)
        {
            case "1000":    // 1000<file>: the file, asked for by the client
            case "1002":    // 1002<file>: the file, asked for by a setup page
                lock (this)
                {
                    string path = FilePath(arg);
                    if (path != null && arg.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) && File.Exists(path))
                        s.Reply(Concat(Encoding.ASCII.GetBytes(code), File.ReadAllBytes(path)));
                }
                break;
            case "1217": OnTwowayCommand(s, code, cmd); break;  // two-way audio: open (Recorder.Twoway.cs)
            case "1218": OnTwowayCommand(s, code, cmd); break;  // sound
            case "1219": OnTwowayCommand(s, code, cmd); break;  // close
            case "1213":
            case "1216":
            case "1221":
            case "1222":
            case "1223":
            case "1225":
            case "1226":
            case "1227":
            case "1228":
            case "1229":
            case "1231":
            case "1232":
            case "1233":
            case "1236":
            case "1237":
            case "1238":
            case "1239":
            case "1242":
            case "1243":
                OnSetupCommand(s, code, arg);   // Recorder.Setup.cs
                break;
            case "1204": AnswerResolutions(s); break;           // camera resolutions (Recorder.Site.cs)
            case "1205": AnswerScheduleTypes(s); break;         // record types
            case "1209": AnswerCameraStates(s, arg); break;     // camera states: 1209, or 1211 for "0"
            case "1203":    // a PTZ command, and the PTZ id of a camera (Recorder.Ptz.cs)
            case "1251": OnPtzCommand(s, code, arg); break;
            case "1206": SwitchAlarmOutput(s, arg); break;      // alarm output on/off (Recorder.Events.cs)
            case "1208": SetEmergency(s, arg); break;           // emergency recording mask
            case "3001":
            case "3002":
            case "3101":
            case "3102":
            case "3103":
            case "3111":
            case "3112":
            case "3113":
            case "3114":
            case "3115":
            case "3117":
            case "3118":
            case "3131":
            case "3132":
            case "3133":
            case "3134":
            case "3135":
            case "3136":
            case "3141":
            case "3142":
            case "3143":
            case "3151":
            case "3152":
            case "3160":
            case "3301":
                OnSearchCommand(s, code, arg);
                break;
            case "3005":    // InstantPlayer's file-system commands (Recorder.Player.cs)
            case "3006":
            case "3009":
            case "3011":
            case "3012":
            case "3017":
            case "3031":
            case "3022":
            case "3023":
            case "3032":
            case "3033":
            case "3201":
            case "3211":
            case "3212":
            case "3213":
                OnPlayerCommand(s, code, arg);
                break;
        }
    }

    static byte[] Concat(byte[] a, byte[] b)
    {
        byte[] r = new byte[a.Length + b.Length];
        Buffer.BlockCopy(a, 0, r, 0, a.Length);
        Buffer.BlockCopy(b, 0, r, a.Length, b.Length);
        return r;
    }
}

/// <summary>
/// One connection of a client to a recorder, through one library.
/// </summary>
internal partial class Session
{
    public readonly SdkLink Link;
    public readonly int Sock;
    public readonly int Cid;
    public readonly Recorder Recorder;
    /// <summary>The channels the client selected (bit No-1).</summary>
    public ulong Mask;

    public Session(SdkLink link, int sock, int cid, Recorder recorder)
    {
        Link = link;
        Sock = sock;
        Cid = cid;
        Recorder = recorder;
    }

    /// <summary>
    /// Sends a command packet to the client (the relay-command callback).
    /// </summary>
    public void Reply(byte[] packet)
    {
        Link.CallWithData("RelayCommand", Link.HasCid ? typeof(CB_DvrCommand) : typeof(CB_Command), packet,
            p => Link.Head(this, p, packet.Length));
    }
}

// The callback signatures the library calls, the same as the client's delegates. Pointer
// parameters travel as IntPtr.
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_Result(int iSockidx, int reason);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_DvrResult(int cid, int iSockidx, int reason);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_Command(int iSockidx, IntPtr data, int size);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_DvrCommand(int cid, int iSockidx, IntPtr data, int size);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_DeviceInfo(int cid, int iSockidx, int maxCamera, int maxSensor, int maxAlarm, IntPtr szCameraName);

/// <summary>
/// One library of the SDK (NetRS, NetSDVR or MediaRS): the callbacks the client registered, the
/// connections it holds, and the thread it calls back from.
/// </summary>
internal partial class SdkLink
{
    /// <summary>Every answer arrives this long after the request, as over a network.</summary>
    const int LatencyMs = 30;

    /// <summary>True for NetSDVR, whose callbacks start with the company ID.</summary>
    public readonly bool HasCid;
    /// <summary>The recorder's port less the port this link connects to.</summary>
    readonly uint m_nPortOffset;
    readonly Dictionary<string, IntPtr> m_callbacks = new Dictionary<string, IntPtr>();
    readonly Dictionary<int, Session> m_sessions = new Dictionary<int, Session>();
    readonly List<KeyValuePair<DateTime, Action>> m_queue = new List<KeyValuePair<DateTime, Action>>();
    Thread m_thread;
    int m_nNextSock;

    public SdkLink(bool hasCid, uint portOffset)
    {
        HasCid = hasCid;
        m_nPortOffset = portOffset;
    }

    /// <summary>
    /// Keeps the callback as the function pointer a native library would get.
    /// </summary>
    public void SetCallback(string name, Delegate cb)
    {
        lock (m_callbacks)
            m_callbacks[name] = cb == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(cb);
    }

    /// <summary>
    /// Calls a callback through its function pointer, with a delegate of the same signature.
    /// </summary>
    public void Call(string name, Type type, params object[] args)
    {
        IntPtr fp;
        lock (m_callbacks)
        {
            if (!m_callbacks.TryGetValue(name, out fp) || fp == IntPtr.Zero)
                return;
        }
        // Mono hands back the client's own delegate for a pointer made from one, so the call goes
        // through Delegate rather than a cast to the stand-in's type.
        Marshal.GetDelegateForFunctionPointer(fp, type).DynamicInvoke(args);
    }

    /// <summary>
    /// Calls a callback with a pointer to data, valid during the call only.
    /// </summary>
    public void CallWithData(string name, Type type, byte[] data, Func<IntPtr, object[]> args)
    {
        GCHandle h = GCHandle.Alloc(data, GCHandleType.Pinned);
        try
        {
            Call(name, type, args(h.AddrOfPinnedObject()));
        }
        finally
        {
            h.Free();
        }
    }

    /// <summary>
    /// The leading callback arguments for a session, (cid,) sock, then the rest.
    /// </summary>
    public object[] Head(Session s, params object[] rest)
    {
        List<object> args = new List<object>();
        if (HasCid)
            args.Add(s.Cid);
        args.Add(s.Sock);
        args.AddRange(rest);
        return args.ToArray();
    }

    /// <summary>
    /// Runs work on the library's thread, after the network latency, in the order posted.
    /// </summary>
    public void Post(Action work)
    {
        lock (m_queue)
        {
            m_queue.Add(new KeyValuePair<DateTime, Action>(DateTime.UtcNow.AddMilliseconds(LatencyMs), work));
            if (m_thread == null)
            {
                m_thread = new Thread(Run);
                m_thread.IsBackground = true;
                m_thread.Start();
            }
            Monitor.Pulse(m_queue);
        }
    }

    void Run()
    {
        while (true)
        {
            Action work;
            lock (m_queue)
            {
                while (m_thread == Thread.CurrentThread && (m_queue.Count == 0 || m_queue[0].Key > DateTime.UtcNow))
                {
                    if (m_queue.Count == 0)
                        Monitor.Wait(m_queue);
                    else
                        Monitor.Wait(m_queue, TimeSpan.FromTicks(Math.Max(TimeSpan.TicksPerMillisecond, (m_queue[0].Key - DateTime.UtcNow).Ticks)));
                }
                if (m_thread != Thread.CurrentThread)
                    return;
                work = m_queue[0].Value;
                m_queue.RemoveAt(0);
            }
            try
            {
                work();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }
    }

    /// <summary>
    /// Drops every connection and every pending callback; the client frees its callbacks next.
    /// </summary>
    public void Close()
    {
        lock (m_sessions)
            m_sessions.Clear();
        lock (m_queue)
        {
            m_queue.Clear();
            m_thread = null;
            Monitor.PulseAll(m_queue);
        }
    }

    Session Find(int sock)
    {
        Session s;
        lock (m_sessions)
            return m_sessions.TryGetValue(sock, out s) ? s : null;
    }

    /// <summary>
    /// Starts connecting and returns the socket index, or -1 when no recorder is at that address.
    /// The connect result follows: 1 connected, 2 refused (wrong ID or password); onConnected then
    /// runs on the library's thread.
    /// </summary>
    public int Connect(int cid, char[] ip, byte[] id, char[] pw, uint port, Action<Session> onConnected)
    {
        Recorder r = Recorder.Find(new string(ip), port - m_nPortOffset);
        if (r == null)
            return -1;
        Session s;
        lock (m_sessions)
        {
            s = new Session(this, m_nNextSock++, cid, r);
            m_sessions[s.Sock] = s;
        }
        string user = Encoding.UTF8.GetString(id);
        string pass = new string(pw);
        Post(delegate
        {
            bool ok = r.CheckUser(user, pass);
            if (!ok)
            {
                lock (m_sessions)
                    m_sessions.Remove(s.Sock);
            }
            Call("ConnectResult", HasCid ? typeof(CB_DvrResult) : typeof(CB_Result), Head(s, ok ? 1 : 2));
            if (ok && onConnected != null)
                onConnected(s);
            if (ok && m_nPortOffset == 0)
                Recorder.AddEventSession(s);    // the recorder's events (Recorder.Events.cs)
        });
        return s.Sock;
    }

    /// <summary>
    /// Closes a connection; the disconnect callback follows.
    /// </summary>
    public void Disconnect(int sock)
    {
        Session s;
        lock (m_sessions)
        {
            if (!m_sessions.TryGetValue(sock, out s))
                return;
            m_sessions.Remove(sock);
        }
        Post(delegate
        {
            Call("Disconnected", HasCid ? typeof(CB_DvrResult) : typeof(CB_Result), Head(s, 0));
        });
    }

    /// <summary>
    /// Sends len bytes of buf to the recorder, which answers on the library's thread.
    /// </summary>
    public void Send(int sock, byte[] buf, int len)
    {
        Session s = Find(sock);
        if (s == null || buf == null)
            return;
        byte[] cmd = new byte[Math.Min(len, buf.Length)];
        Buffer.BlockCopy(buf, 0, cmd, 0, cmd.Length);
        Post(delegate
        {
            if (Find(sock) == s)
                s.Recorder.OnCommand(s, cmd);
        });
    }

    public void SelectChannel(int sock, ulong mask)
    {
        Session s = Find(sock);
        if (s != null)
            s.Mask = mask;
        StartLive();
    }
}
