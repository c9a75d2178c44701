// Stand-in for the recorder's recorded video, part of the recorder in Recorder.cs: which minutes each
// camera holds (recordings.txt, kept per recorder like its other files), the frames of those minutes
// (drawn when asked for: the camera's name and the frame's time, FramesPerSecond a second, the first of
// each second an I-frame), and the search and playback commands of the media link (MediaRS, recorders
// of company ID 0) and of the SDVR link (NetSDVR).
//
// A request is "cccc", "cccc<args>" or "cccc<cam|args>"; the answer is "cccc<cam|answer>", cam as the
// request names it ("" when it names none). Times are "YYYY-MM-DD HH:MM:SS dst" (a 00 month or day for
// a whole year or month).
//   3001 / 3002   open / close the file system: 0
//   3101 / 3102   open / close camera cam (SDVR: cam|window to draw into): 0, -1 for no such camera;
//                 3103 closes every camera
//   3111 - 3115   which months of a year, days of a month, hours of a day, minutes of an hour, seconds
//                 of a minute hold video of cam: one '1' or '0' each; 3117 the 1440 minutes of a day
//   3118          the days of a month that hold video of an open camera (of any camera when none is)
//   3131 / 3141   go to the first frame (3141: I-frame) at or after a time
//   3132 / 3133   go to the next / previous frame; 3142 / 3143 the next / previous I-frame
//   3134          the rest of the current second, up to the first frame of a later second
//   3135 / 3136   the I-frame of the next / previous second that holds video
//   3151 / 3152   go to the first I-frame at or after, the last at or before a time
//                 These send the frames they pass through the record-data callback (NetSDVR: the
//                 playback callback, and drawn into the camera's window) and answer only when there
//                 is none: -234, the end of the recording (SDVR: no answer).
//   3160,m,s,     (SDVR) plays the open cameras from where they are: m 0 stop, 1 play, 2 fast,
//                 3 backwards (I-frames), 4 one frame; s the speed, 0 normal, each step doubling it
//   3301<No>      (SDVR) writes camera No's current frame as <data root>/<ip>_<No>_<sock>.bmp
// A frame, as the callbacks hand it: a 52-byte header, of which 47 bytes are used (little-endian:
// SYSTEMTIME of the frame in UTC, SYSTEMTIME in local time, u32 size of the payload, u8 channel
// (1-based; SDVR 0-based), u8 codec (3, JPEG), u8 frame type (1 I-frame, 0 other), u8 flag, u16 data
// type (1 video), u16 width, u16 height, u8 DST), then the payload: the JPEG picture, followed on the
// media link by a 4-byte tail (the picture's size).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

internal partial class Recorder
{
    public const int FramesPerSecond = 5;
    public const int FrameWidth = 320;
    public const int FrameHeight = 240;
    public const int HeaderSize = 52;
    const int EndOfData = -234;
    static readonly TimeSpan FrameStep = TimeSpan.FromMilliseconds(1000 / FramesPerSecond);
    static readonly TimeSpan SecondStep = TimeSpan.FromSeconds(1);

    /// <summary>
    /// A client's search state on one connection: the cameras it opened (with the window an SDVR
    /// recorder draws into), where each stands, and the SDVR play.
    /// </summary>
    class SearchState
    {
        public readonly Dictionary<int, IntPtr> Cameras = new Dictionary<int, IntPtr>();
        public readonly Dictionary<int, DateTime> Pos = new Dictionary<int, DateTime>();
        public System.Threading.Timer PlayTimer;
        public int PlayMode;
    }

    static readonly ConditionalWeakTable<Session, SearchState> s_search = new ConditionalWeakTable<Session, SearchState>();
    Dictionary<int, List<DateTime[]>> m_recorded;
    DateTime m_recordedStamp;
    DateTime m_recordedDay;

    #region Recorded data

    /// <summary>
    /// The recorded stretches of a camera, [start, end) in local time, in order, none touching;
    /// read again when recordings.txt changes or the day does.
    /// </summary>
    public List<DateTime[]> Recorded(int camera)
    {
        lock (this)
        {
            string path = FilePath("recordings.txt");
            DateTime stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (m_recorded == null || stamp != m_recordedStamp || DateTime.Today != m_recordedDay)
            {
                m_recordedStamp = stamp;
                m_recordedDay = DateTime.Today;
                m_recorded = ReadRecordings(path, m_recordedDay);
            }
            List<DateTime[]> list;
            return m_recorded.TryGetValue(camera, out list) ? list : new List<DateTime[]>();
        }
    }

    static Dictionary<int, List<DateTime[]>> ReadRecordings(string path, DateTime today)
    {
        Dictionary<int, List<DateTime[]>> all = new Dictionary<int, List<DateTime[]>>();
        if (!File.Exists(path))
            return all;
        foreach (string line in File.ReadAllLines(path))
        {
            string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int camera, first, last;
            TimeSpan from, to;
            if (f.Length < 5 || f[0].StartsWith("#") || !int.TryParse(f[0], out camera) || !int.TryParse(f[1], out first) ||
                !int.TryParse(f[2], out last) || !TimeSpan.TryParse(f[3], out from) || !TimeSpan.TryParse(f[4], out to))
                continue;
            if (!all.ContainsKey(camera))
                all[camera] = new List<DateTime[]>();
            for (int d = first; d <= last; d++)
                all[camera].Add(new DateTime[] { today.AddDays(d) + from, today.AddDays(d) + to + TimeSpan.FromMinutes(1) });
        }
        foreach (List<DateTime[]> list in all.Values)
        {
            list.Sort((a, b) => a[0].CompareTo(b[0]));
            for (int i = list.Count - 1; i > 0; i--)
            {
                if (list[i][0] <= list[i - 1][1])
                {
                    if (list[i][1] > list[i - 1][1])
                        list[i - 1][1] = list[i][1];
                    list.RemoveAt(i);
                }
            }
        }
        return all;
    }

    /// <summary>
    /// True when one of the cameras holds video in [from, to).
    /// </summary>
    public bool IsRecorded(IEnumerable<int> cameras, DateTime from, DateTime to)
    {
        foreach (int camera in cameras)
        {
            foreach (DateTime[] r in Recorded(camera))
            {
                if (r[0] < to && from < r[1])
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One '1' or '0' for each of count units from start (next gives a unit's end), whether one of
    /// the cameras holds video in it; '0' from valid units on.
    /// </summary>
    public string RecordedFlags(IEnumerable<int> cameras, DateTime start, int count, int valid, Func<DateTime, DateTime> next)
    {
        StringBuilder sb = new StringBuilder(count);
        for (int i = 0; i < count; i++)
        {
            DateTime end = next(start);
            sb.Append(i < valid && IsRecorded(cameras, start, end) ? '1' : '0');
            start = end;
        }
        return sb.ToString();
    }

    /// <summary>
    /// The first frame (iOnly: I-frame) of a camera at or after t, null when none is.
    /// </summary>
    public DateTime? FrameAtOrAfter(int camera, DateTime t, bool iOnly)
    {
        long step = (iOnly ? SecondStep : FrameStep).Ticks;
        foreach (DateTime[] r in Recorded(camera))
        {
            if (r[1] <= t)
                continue;
            long ticks = Math.Max(t.Ticks, r[0].Ticks);
            DateTime f = new DateTime((ticks + step - 1) / step * step);
            if (f < r[1])
                return f;
        }
        return null;
    }

    /// <summary>
    /// The last frame (iOnly: I-frame) of a camera at or before t, null when none is.
    /// </summary>
    public DateTime? FrameAtOrBefore(int camera, DateTime t, bool iOnly)
    {
        long step = (iOnly ? SecondStep : FrameStep).Ticks;
        List<DateTime[]> list = Recorded(camera);
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i][0] > t)
                continue;
            long ticks = Math.Min(t.Ticks, list[i][1].Ticks - 1);
            DateTime f = new DateTime(ticks / step * step);
            if (f >= list[i][0])
                return f;
        }
        return null;
    }

    public static bool IsIFrame(DateTime t)
    {
        return t.Ticks % SecondStep.Ticks == 0;
    }

    /// <summary>
    /// The picture of a camera at time t, as JPEG: its name, the date and time, and a mark that
    /// crosses the picture each second; at the size the camera is recorded at (RecordedSize).
    /// </summary>
    public byte[] DrawFrame(int camera, DateTime t)
    {
        int maxSensor, maxAlarm;
        List<string> names = GetCameras(out maxSensor, out maxAlarm);
        string name = camera >= 1 && camera <= names.Count ? names[camera - 1] : "CH " + camera;
        Size size = RecordedSize(camera);
        using (Bitmap bmp = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb))
        {
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.ScaleTransform(size.Width / (float)FrameWidth, size.Height / (float)FrameHeight);
                g.Clear(Color.FromArgb(30 + camera * 23 % 60, 40 + camera * 37 % 70, 70 + camera * 53 % 80));
                DrawText(g, camera + ". " + name, Brushes.White, 10, 20, 22f);
                DrawText(g, t.ToString("yyyy-MM-dd"), Brushes.White, 10, 90, 18f);
                DrawText(g, t.ToString("HH:mm:ss.fff"), Brushes.Yellow, 10, 120, 22f);
                g.FillRectangle(Brushes.Orange, (FrameWidth - 20) * t.Millisecond / 1000, FrameHeight - 30, 20, 20);
            }
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// A frame as the SDK hands it: the 52-byte header, the picture and, when tail, its size.
    /// </summary>
    public byte[] FrameBlock(int camera, DateTime t, bool zeroBasedChannel, bool tail)
    {
        byte[] jpeg = DrawFrame(camera, t);
        int size = jpeg.Length + (tail ? 4 : 0);
        byte[] block = new byte[HeaderSize + size];
        PutTime(block, 0, t.ToUniversalTime());
        PutTime(block, 16, t);
        BitConverter.GetBytes(size).CopyTo(block, 32);
        block[36] = (byte)(zeroBasedChannel ? camera - 1 : camera);
        block[37] = 3;
        block[38] = (byte)(IsIFrame(t) ? 1 : 0);
        BitConverter.GetBytes((ushort)1).CopyTo(block, 40);
        Size picture = RecordedSize(camera);
        BitConverter.GetBytes((ushort)picture.Width).CopyTo(block, 42);
        BitConverter.GetBytes((ushort)picture.Height).CopyTo(block, 44);
        jpeg.CopyTo(block, HeaderSize);
        if (tail)
            BitConverter.GetBytes(jpeg.Length).CopyTo(block, HeaderSize + jpeg.Length);
        return block;
    }

    static void PutTime(byte[] b, int pos, DateTime t)
    {
        ushort[] v = { (ushort)t.Year, (ushort)t.Month, (ushort)t.DayOfWeek, (ushort)t.Day, (ushort)t.Hour, (ushort)t.Minute, (ushort)t.Second, (ushort)t.Millisecond };
        for (int i = 0; i < v.Length; i++)
            BitConverter.GetBytes(v[i]).CopyTo(b, pos + 2 * i);
    }

    #endregion

    #region Commands

    /// <summary>
    /// Answers a search or playback command (code 3001 - 3301) of a session.
    /// </summary>
    public void OnSearchCommand(Session s, string code, string arg)
    {
        SearchState st = s_search.GetOrCreateValue(s);
        string cam = "", rest = arg.Trim('<', '>');
        int bar = rest.IndexOf('|');
        if (bar >= 0)
        {
            cam = rest.Substring(0, bar);
            rest = rest.Substring(bar + 1);
        }
        else if (code != "3118" && code != "3160")
        {
            cam = rest;
        }
        int camera;
        int.TryParse(cam, out camera);
        DateTime t;
        int[] one = { camera };
        switch (code)
        {
            case "3001":
                SearchReply(s, code, cam, "0");
                break;
            case "3002":
                CloseCameras(st);
                SearchReply(s, code, cam, "0");
                break;
            case "3101":
                if (camera < 1 || camera > GetCameraCount())
                {
                    SearchReply(s, code, cam, "-1");
                    break;
                }
                long hWnd;
                long.TryParse(bar >= 0 ? rest : "", out hWnd);
                st.Cameras[camera] = new IntPtr(hWnd);
                SearchReply(s, code, cam, "0");
                break;
            case "3102":
                st.Cameras.Remove(camera);
                st.Pos.Remove(camera);
                SearchReply(s, code, cam, "0");
                break;
            case "3103":
                CloseCameras(st);
                SearchReply(s, code, cam, "0");
                break;
            case "3111":
                if (ParseTime(rest, out t, 1))
                    SearchReply(s, code, cam, RecordedFlags(one, new DateTime(t.Year, 1, 1), 12, 12, d => d.AddMonths(1)));
                break;
            case "3112":
            case "3118":
                if (ParseTime(rest, out t, 2))
                {
                    ICollection<int> cams = code == "3112" ? one : (st.Cameras.Count > 0 ? (ICollection<int>)st.Cameras.Keys : AllCameras());
                    DateTime first = new DateTime(t.Year, t.Month, 1);
                    // 3118 names no camera; its reply names all of them ("99"), as 3103's does.
                    SearchReply(s, code, code == "3118" ? "99" : cam, RecordedFlags(cams, first, 31, DateTime.DaysInMonth(t.Year, t.Month), d => d.AddDays(1)));
                }
                break;
            case "3113":
                if (ParseTime(rest, out t, 3))
                    SearchReply(s, code, cam, RecordedFlags(one, t.Date, 24, 24, d => d.AddHours(1)));
                break;
            case "3114":
                if (ParseTime(rest, out t, 3))
                    SearchReply(s, code, cam, RecordedFlags(one, t.Date.AddHours(t.Hour), 60, 60, d => d.AddMinutes(1)));
                break;
            case "3115":
                if (ParseTime(rest, out t, 3))
                    SearchReply(s, code, cam, RecordedFlags(one, t.Date.AddHours(t.Hour).AddMinutes(t.Minute), 60, 60, d => d.AddSeconds(1)));
                break;
            case "3117":
                if (ParseTime(rest, out t, 3))
                    SearchReply(s, code, cam, RecordedFlags(one, t.Date, 1440, 1440, d => d.AddMinutes(1)));
                break;
            case "3131":
            case "3141":
            case "3151":
                if (ParseTime(rest, out t, 3))
                    GoTo(s, st, code, cam, camera, FrameAtOrAfter(camera, t, code != "3131"));
                break;
            case "3152":
                if (ParseTime(rest, out t, 3))
                    GoTo(s, st, code, cam, camera, FrameAtOrBefore(camera, t, true));
                break;
            case "3132":
            case "3142":
            case "3135":
                GoTo(s, st, code, cam, camera, Next(st, camera, code != "3132"));
                break;
            case "3133":
            case "3143":
            case "3136":
                GoTo(s, st, code, cam, camera, Prev(st, camera, code != "3133"));
                break;
            case "3134":
                NextSecond(s, st, code, cam, camera);
                break;
            case "3160":
                Play(s, st, rest);
                break;
            case "3301":
                WriteStill(s, st, camera);
                break;
        }
    }

    int GetCameraCount()
    {
        int maxSensor, maxAlarm;
        return GetCameras(out maxSensor, out maxAlarm).Count;
    }

    List<int> AllCameras()
    {
        List<int> all = new List<int>();
        for (int i = 1; i <= GetCameraCount(); i++)
            all.Add(i);
        return all;
    }

    static void CloseCameras(SearchState st)
    {
        st.Cameras.Clear();
        st.Pos.Clear();
        if (st.PlayTimer != null)
            st.PlayTimer.Dispose();
        st.PlayTimer = null;
    }

    /// <summary>
    /// Reads "YYYY-MM-DD HH:MM:SS dst"; parts is how many of year, month, day must be set.
    /// </summary>
    static bool ParseTime(string text, out DateTime t, int parts)
    {
        t = DateTime.MinValue;
        string[] f = text.Split('-', ' ', ':');
        int[] v = new int[6];
        if (f.Length < 6)
            return false;
        for (int i = 0; i < 6; i++)
        {
            if (!int.TryParse(f[i], out v[i]))
                return false;
        }
        try
        {
            t = new DateTime(v[0], parts >= 2 ? v[1] : 1, parts >= 3 ? v[2] : 1, v[3], v[4], v[5]);
            return true;
        }
        catch (ArgumentOutOfRangeException)
        {
            return false;
        }
    }

    static void SearchReply(Session s, string code, string cam, string answer)
    {
        s.Reply(Encoding.ASCII.GetBytes(code + "<" + cam + "|" + answer + ">"));
    }

    DateTime? Next(SearchState st, int camera, bool iOnly)
    {
        DateTime pos;
        if (!st.Pos.TryGetValue(camera, out pos))
            return null;
        return FrameAtOrAfter(camera, pos.AddTicks(1), iOnly);
    }

    DateTime? Prev(SearchState st, int camera, bool iOnly)
    {
        DateTime pos;
        if (!st.Pos.TryGetValue(camera, out pos))
            return null;
        return FrameAtOrBefore(camera, pos.AddTicks(-1), iOnly);
    }

    /// <summary>
    /// Moves the camera to the frame and sends it, or answers the end of the recording.
    /// </summary>
    void GoTo(Session s, SearchState st, string code, string cam, int camera, DateTime? frame)
    {
        if (frame == null)
        {
            if (!s.Link.HasCid)
                SearchReply(s, code, cam, EndOfData.ToString());
            return;
        }
        st.Pos[camera] = frame.Value;
        SendFrame(s, st, camera, frame.Value);
    }

    /// <summary>
    /// 3134: the frames after the current one up to the first of a later second, which becomes the
    /// current one; the end of the recording when there is no later second.
    /// </summary>
    void NextSecond(Session s, SearchState st, string code, string cam, int camera)
    {
        DateTime? f = Next(st, camera, false);
        while (f != null)
        {
            st.Pos[camera] = f.Value;
            SendFrame(s, st, camera, f.Value);
            if (IsIFrame(f.Value))
                return;
            f = Next(st, camera, false);
        }
        if (!s.Link.HasCid)
            SearchReply(s, code, cam, EndOfData.ToString());
    }

    void SendFrame(Session s, SearchState st, int camera, DateTime t)
    {
        byte[] block = FrameBlock(camera, t, s.Link.HasCid, !s.Link.HasCid);
        if (!s.Link.HasCid)
        {
            s.Link.CallWithData("RelayRecordData", typeof(CB_RecordData), block, p => s.Link.Head(s, p, block.Length, camera));
            return;
        }
        s.Link.CallWithData("PlaybackData", typeof(CB_PlaybackData), block, p => s.Link.Head(s, camera - 1, p, block.Length));
        IntPtr hWnd;
        if (st.Cameras.TryGetValue(camera, out hWnd) && hWnd != IntPtr.Zero)
            DrawInto(hWnd, block);
    }

    /// <summary>
    /// Draws the frame's picture over the control behind hWnd, as the SDVR library does for the
    /// windows it is given.
    /// </summary>
    static void DrawInto(IntPtr hWnd, byte[] block)
    {
        Control c = Control.FromHandle(hWnd);
        if (c == null || !c.IsHandleCreated)
            return;
        Image img = Image.FromStream(new MemoryStream(block, HeaderSize, block.Length - HeaderSize));
        c.BeginInvoke((MethodInvoker)delegate
        {
            using (Graphics g = c.CreateGraphics())
                g.DrawImage(img, c.ClientRectangle);
            img.Dispose();
        });
    }

    /// <summary>
    /// 3160,m,s,: plays the open cameras on a timer of the library's thread, a frame at a time
    /// forwards (an I-frame a second backwards), at 2^s times the normal pace.
    /// </summary>
    void Play(Session s, SearchState st, string arg)
    {
        string[] f = arg.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        int mode, speed;
        if (f.Length < 2 || !int.TryParse(f[0], out mode) || !int.TryParse(f[1], out speed))
            return;
        if (st.PlayTimer != null)
            st.PlayTimer.Dispose();
        st.PlayTimer = null;
        st.PlayMode = mode;
        if (mode == 0)
            return;
        if (mode == 4)
        {
            PlayStep(s, st);
            return;
        }
        double ms = (mode == 3 ? SecondStep : FrameStep).TotalMilliseconds / Math.Pow(2, Math.Max(-4, Math.Min(4, speed)));
        st.PlayTimer = new System.Threading.Timer(delegate { s.Link.Post(delegate { PlayStep(s, st); }); }, null, 0, Math.Max(10, (int)ms));
    }

    void PlayStep(Session s, SearchState st)
    {
        foreach (int camera in new List<int>(st.Cameras.Keys))
        {
            DateTime? f = st.PlayMode == 3 ? Prev(st, camera, true) : Next(st, camera, false);
            if (f != null)
                GoTo(s, st, "", "", camera, f);
        }
    }

    /// <summary>
    /// 3301<No>: the camera's current frame as a bitmap where the SDVR library leaves stills.
    /// </summary>
    void WriteStill(Session s, SearchState st, int camera)
    {
        DateTime pos;
        if (!st.Pos.TryGetValue(camera, out pos))
            return;
        string key = Path.GetFileName(Folder);
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix",
            string.Format("{0}_{1}_{2}.bmp", key.Substring(0, key.LastIndexOf('_')).Replace('-', ':'), camera, s.Sock));
        using (Image img = Image.FromStream(new MemoryStream(DrawFrame(camera, pos))))
            img.Save(path, ImageFormat.Bmp);
    }

    #endregion
}

// The record-data callbacks, as the clients declare them (pointers travel as IntPtr).
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_RecordData(int iSockidx, IntPtr data, int size, int channel);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_PlaybackData(int cid, int iSockidx, int channel, IntPtr data, int size);
