// Events of the recorder stand-in (Recorder.cs), pushed to every client connected through NetRS or
// NetSDVR. Once a second the recorder reads its plan, liveevents.txt (kept per recorder like its
// other files: camera, type, how often), and sends what starts or ends in that second:
//   1200  an event: "pos,type,0,0,0,size,value;" (pos the camera's No - 1; type M motion, S sensor
//         input, A alarm output, H disk error; value 1 when it starts, 0 when it ends), padded to
//         128 bytes, then the camera's picture at that moment (a JPEG of size bytes; none at an end)
//   1211  the camera states (as the answer to 12090, Recorder.Site.cs) when a camera loses its video
//         or gets it back (type L); a camera without video sends no live frames meanwhile
// It also keeps what the clients switch:
//   1206<No>,<1|0>   alarm output No on or off: answered "1206<No>,<1|0>"; every client gets the
//                    camera's alarm event (1200 A) and the camera states
//   1208<mask>       emergency recording of the cameras whose bits (No - 1) the hexadecimal mask
//                    sets: every client gets the camera states and a notice (1212 "seconds,text")
// The camera states carry them all: 0x1 the camera has video, 0x04 its alarm output is on, 0x08 it
// records in emergency mode.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

internal partial class Recorder
{
    /// <summary>The size of an event's picture.</summary>
    const int EventWidth = 320;
    const int EventHeight = 240;
    /// <summary>How long a client shows a notice.</summary>
    const int NoticeSeconds = 10;

    /// <summary>
    /// One line of liveevents.txt.
    /// </summary>
    internal class PlannedEvent
    {
        public int No;
        public char Type;
        public long Every;
        public long At;
        public long Lasts;

        /// <summary>Seconds since the event last started, at time t (seconds since 1970).</summary>
        public long Phase(long t)
        {
            return ((t - At) % Every + Every) % Every;
        }

        public bool IsActive(long t)
        {
            return Lasts > 0 && Phase(t) < Lasts;
        }
    }

    static readonly List<Session> s_eventSessions = new List<Session>();
    static Thread s_eventThread;

    List<PlannedEvent> m_plan = new List<PlannedEvent>();
    DateTime m_tmPlanFile;
    /// <summary>The alarm outputs switched on (bit No - 1).</summary>
    ulong m_alarmOutputs;
    /// <summary>The cameras recording in emergency mode (bit No - 1).</summary>
    uint m_emergencyMask;

    static long Now()
    {
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    /// <summary>
    /// The events of liveevents.txt, read again when the file changes.
    /// </summary>
    List<PlannedEvent> Plan()
    {
        lock (this)
        {
            string path = FilePath("liveevents.txt");
            DateTime tm = path != null && File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (tm == m_tmPlanFile)
                return m_plan;
            m_tmPlanFile = tm;
            m_plan = new List<PlannedEvent>();
            if (tm == DateTime.MinValue)
                return m_plan;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                PlannedEvent e = new PlannedEvent();
                if (f.Length < 5 || f[0].StartsWith("#") || !int.TryParse(f[0], out e.No) || f[1].Length != 1 || "MSAHL".IndexOf(f[1][0]) < 0 ||
                    !long.TryParse(f[2], out e.Every) || !long.TryParse(f[3], out e.At) || !long.TryParse(f[4], out e.Lasts) || e.Every <= 0)
                    continue;
                e.Type = f[1][0];
                e.Lasts = Math.Min(e.Lasts, e.Every - 1);
                m_plan.Add(e);
            }
            return m_plan;
        }
    }

    bool IsVideoLost(int no, long t)
    {
        foreach (PlannedEvent e in Plan())
        {
            if (e.Type == 'L' && e.No == no && e.IsActive(t))
                return true;
        }
        return false;
    }

    /// <summary>
    /// True while camera no has lost its video.
    /// </summary>
    public bool IsVideoLost(int no)
    {
        return IsVideoLost(no, Now());
    }

    bool IsAlarmOn(int no, long t)
    {
        lock (this)
        {
            if (no >= 1 && no <= 64 && (m_alarmOutputs & (1UL << (no - 1))) != 0)
                return true;
        }
        foreach (PlannedEvent e in Plan())
        {
            if (e.Type == 'A' && e.No == no && e.IsActive(t))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Camera no's state bits with its video, alarm output and emergency recording.
    /// </summary>
    public int EventState(int no, int state)
    {
        long t = Now();
        if (IsVideoLost(no, t))
            state &= ~0x1;
        if (IsAlarmOn(no, t))
            state |= 0x04;
        lock (this)
        {
            if (no >= 1 && no <= 32 && (m_emergencyMask & (1u << (no - 1))) != 0)
                state |= 0x08;
        }
        return state;
    }

    /// <summary>
    /// Session s (a client's NetRS or NetSDVR connection) gets the recorder's events from now on.
    /// </summary>
    public static void AddEventSession(Session s)
    {
        lock (s_eventSessions)
        {
            s_eventSessions.Add(s);
            if (s_eventThread != null)
                return;
            s_eventThread = new Thread(EventRun);
            s_eventThread.IsBackground = true;
            s_eventThread.Start();
        }
    }

    /// <summary>
    /// The open connections to this recorder that get its events.
    /// </summary>
    List<Session> EventSessions()
    {
        List<Session> list = new List<Session>();
        lock (s_eventSessions)
        {
            s_eventSessions.RemoveAll(s => !s.Link.IsOpen(s));
            foreach (Session s in s_eventSessions)
            {
                if (s.Recorder == this)
                    list.Add(s);
            }
        }
        return list;
    }

    /// <summary>
    /// Wakes at each whole second and pushes that second's events (at most the last few seconds
    /// when it was held up).
    /// </summary>
    static void EventRun()
    {
        long last = Now();
        while (true)
        {
            Thread.Sleep(1005 - DateTime.UtcNow.Millisecond);
            long now = Now();
            List<Session> sessions;
            lock (s_eventSessions)
            {
                s_eventSessions.RemoveAll(s => !s.Link.IsOpen(s));
                sessions = new List<Session>(s_eventSessions);
            }
            for (long t = Math.Max(last + 1, now - 5); t <= now; t++)
            {
                foreach (Session s in sessions)
                {
                    try
                    {
                        s.Recorder.PushEvents(s, t);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                    }
                }
            }
            last = Math.Max(last, now);
        }
    }

    /// <summary>
    /// The events of the plan that start or end in second t.
    /// </summary>
    void PushEvents(Session s, long t)
    {
        bool bStates = false;
        foreach (PlannedEvent e in Plan())
        {
            long phase = e.Phase(t);
            bool bStart = phase == 0;
            if (!bStart && !(e.Lasts > 0 && phase == e.Lasts && e.Type != 'M'))
                continue;
            if (e.Type == 'L')
            {
                bStates = true;
            }
            else if (e.Type == 'A')
            {
                SendEvent(s, e.No, 'A', IsAlarmOn(e.No, t));
                bStates = true;
            }
            else
            {
                SendEvent(s, e.No, e.Type, bStart);
            }
        }
        if (bStates)
            s.Link.Post(delegate { AnswerCameraStates(s, "0"); });
    }

    /// <summary>
    /// A 1200 event of camera no; one that starts carries the camera's picture.
    /// </summary>
    void SendEvent(Session s, int no, char type, bool bOn)
    {
        LiveCamera c = FindLiveCamera(no);
        if (c == null)
            return;
        byte[] jpeg = bOn ? DrawJpeg(EventWidth, EventHeight, no, c.Name, DateTime.Now) : new byte[0];
        string head = string.Format("1200{0},{1},0,0,0,{2},{3};", no - 1, type, jpeg.Length, bOn ? 1 : 0);
        byte[] packet = new byte[128 + jpeg.Length];
        Encoding.ASCII.GetBytes(head).CopyTo(packet, 0);
        jpeg.CopyTo(packet, 128);
        s.Link.Post(delegate
        {
            if (s.Link.IsOpen(s))
                s.Reply(packet);
        });
    }

    /// <summary>
    /// 1206No,1|0: alarm output No on or off.
    /// </summary>
    void SwitchAlarmOutput(Session s, string arg)
    {
        string[] f = arg.Split(',');
        int no, on;
        if (f.Length != 2 || !int.TryParse(f[0], out no) || !int.TryParse(f[1], out on) || no < 1 || no > 64)
            return;
        lock (this)
        {
            if (on != 0)
                m_alarmOutputs |= 1UL << (no - 1);
            else
                m_alarmOutputs &= ~(1UL << (no - 1));
        }
        s.Reply(Encoding.ASCII.GetBytes("1206" + no + "," + (on != 0 ? 1 : 0)));
        bool bOn = IsAlarmOn(no, Now());
        foreach (Session other in EventSessions())
        {
            Session o = other;
            SendEvent(o, no, 'A', bOn);
            o.Link.Post(delegate { AnswerCameraStates(o, "0"); });
        }
    }

    /// <summary>
    /// 1208mask: the cameras that record in emergency mode.
    /// </summary>
    void SetEmergency(Session s, string arg)
    {
        uint mask;
        if (!uint.TryParse(arg.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out mask))
            return;
        lock (this)
            m_emergencyMask = mask;
        byte[] notice = Encoding.ASCII.GetBytes("1212" + NoticeSeconds + ",Emergency recording " + (mask != 0 ? "on" : "off"));
        foreach (Session other in EventSessions())
        {
            Session o = other;
            o.Link.Post(delegate
            {
                AnswerCameraStates(o, "0");
                o.Reply(notice);
            });
        }
    }
}

internal partial class SdkLink
{
    /// <summary>
    /// True while s is one of this library's connections.
    /// </summary>
    public bool IsOpen(Session s)
    {
        return Find(s.Sock) == s;
    }
}
