// Stand-in for the recorder's answers to the file-system commands of InstantPlayer's NetFS on the
// media link (recorders of company ID 0), part of the recorder in Recorder.cs. They read the same
// recorded video as the search commands (Recorder.Search.cs), and the recorder's events from
// events.txt (kept per recorder like its other files). A request is "cccc<cam|YYYY-MM-DD HH:MM:SS
// dst>" (cam two digits, 00 month or day for a year or a month).
//   3005 / 3009   open (3009: open again) camera cam: "cccc<0>", <-1> for no such camera; 3006 closes it
//   3011          which months of a year hold video of cam: "3011<" twelve '1' or '0' ">"
//   3012          which days of a month hold video of cam: 31 '1' or '0'
//   3017          which of the 1440 minutes of a day hold video of cam
//   3031          go to the first I-frame at or after a time; 3022 / 3023 the next / previous frame,
//                 3032 / 3033 the next / previous I-frame. These send the frame through the
//                 record-data callback (Recorder.Search.cs) and answer only when there is none:
//                 "cccc<cam|-234>". A camera with <Audio>1</Audio> in device.xml sends with each
//                 next frame the sound recorded up to the frame after it (a block of data type 2:
//                 8 kHz 16-bit mono PCM, no tail).
//   3201<cam|YYYY-MM-DD SH:EH:00 dst|max>   how many events cam has that day from hour SH up to
//                 hour EH (at most max): "3201<cam>,count"
//   3212<cam> / 3213<cam>   those events, one packet each: "cccc<cam>,0,channel,type,local,utc,dst,
//                 size," (times in seconds since 1970), padded to 128 bytes, then (3213) the JPEG
//                 picture of the camera at that time, size bytes (3212: size 0)
//   3211<cam>     stops sending the events: "3211<cam>,0"
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

internal partial class Recorder
{
    const int AudioRate = 8000;

    /// <summary>
    /// The events a session asked for last with 3201, and whether it cancelled sending them.
    /// </summary>
    class EventRequest
    {
        public List<DateTime> Times = new List<DateTime>();
        public List<int> Types = new List<int>();
        public int Camera;
        public bool Cancel;
    }

    static readonly ConditionalWeakTable<Session, EventRequest> s_events = new ConditionalWeakTable<Session, EventRequest>();

    /// <summary>
    /// Answers one of InstantPlayer's file-system commands of a session.
    /// </summary>
    public void OnPlayerCommand(Session s, string code, string arg)
    {
        string[] f = arg.Trim('<', '>').Split('|');
        int camera;
        int.TryParse(f[0], out camera);
        int[] one = { camera };
        string cam = camera.ToString("00");
        SearchState st = s_search.GetOrCreateValue(s);
        DateTime t;
        switch (code)
        {
            case "3005":
            case "3009":
                PlayerReply(s, code, (camera < 1 || camera > GetCameraCount()) ? "-1" : "0");
                break;
            case "3006":
                PlayerReply(s, code, "0");
                break;
            case "3011":
                if (f.Length > 1 && ParseTime(f[1], out t, 1))
                    PlayerReply(s, code, RecordedFlags(one, new DateTime(t.Year, 1, 1), 12, 12, d => d.AddMonths(1)));
                break;
            case "3012":
                if (f.Length > 1 && ParseTime(f[1], out t, 2))
                    PlayerReply(s, code, RecordedFlags(one, new DateTime(t.Year, t.Month, 1), 31, DateTime.DaysInMonth(t.Year, t.Month), d => d.AddDays(1)));
                break;
            case "3017":
                if (f.Length > 1 && ParseTime(f[1], out t, 3))
                    PlayerReply(s, code, RecordedFlags(one, t.Date, 1440, 1440, d => d.AddMinutes(1)));
                break;
            case "3031":
                if (f.Length > 1 && ParseTime(f[1], out t, 3))
                    GoTo(s, st, code, cam, camera, FrameAtOrAfter(camera, t, true));
                break;
            case "3022":
            case "3032":
                DateTime? next = Next(st, camera, code == "3032");
                GoTo(s, st, code, cam, camera, next);
                if (next != null && code == "3022" && HasAudio(camera))
                    SendAudio(s, camera, next.Value);
                break;
            case "3023":
            case "3033":
                GoTo(s, st, code, cam, camera, Prev(st, camera, code == "3033"));
                break;
            case "3201":
                if (f.Length > 1 && ParseTime(f[1], out t, 3))
                    FindEvents(s, camera, t, f.Length > 2 ? f[2] : "");
                break;
            case "3211":
                s_events.GetOrCreateValue(s).Cancel = true;
                s.Reply(Encoding.ASCII.GetBytes(code + "<" + cam + ">,0"));
                break;
            case "3212":
            case "3213":
                EventRequest req = s_events.GetOrCreateValue(s);
                req.Cancel = false;
                SendEvent(s, code, req, 0);
                break;
        }
    }

    static void PlayerReply(Session s, string code, string answer)
    {
        s.Reply(Encoding.ASCII.GetBytes(code + "<" + answer + ">"));
    }

    /// <summary>
    /// True when the camera records sound: &lt;Audio&gt;1&lt;/Audio&gt; in its device.xml entry.
    /// </summary>
    bool HasAudio(int camera)
    {
        lock (this)
        {
            XmlDocument doc = LoadXml("device.xml");
            if (doc == null)
                return false;
            foreach (XmlNode dev in doc.DocumentElement.SelectNodes("device"))
            {
                if (dev["ChNo"] != null && dev["ChNo"].InnerText.Trim() == camera.ToString())
                    return dev["Audio"] != null && dev["Audio"].InnerText.Trim() == "1";
            }
            return false;
        }
    }

    /// <summary>
    /// The sound of a camera from frame t up to the next frame: a tone of the camera's own pitch,
    /// sent as a block of data type 2 through the record-data callback.
    /// </summary>
    void SendAudio(Session s, int camera, DateTime t)
    {
        int nSamples = AudioRate * (int)FrameStep.TotalMilliseconds / 1000;
        byte[] block = new byte[HeaderSize + nSamples * 2];
        PutTime(block, 0, t.ToUniversalTime());
        PutTime(block, 16, t);
        BitConverter.GetBytes(nSamples * 2).CopyTo(block, 32);
        block[36] = (byte)camera;
        BitConverter.GetBytes((ushort)2).CopyTo(block, 40);
        long first = t.Ticks / (TimeSpan.TicksPerSecond / AudioRate);
        for (int i = 0; i < nSamples; i++)
        {
            short v = (short)(6000 * Math.Sin(2 * Math.PI * (300 + 100 * camera) * (first + i) / AudioRate));
            BitConverter.GetBytes(v).CopyTo(block, HeaderSize + 2 * i);
        }
        s.Link.CallWithData("RelayRecordData", typeof(CB_RecordData), block, p => s.Link.Head(s, p, block.Length, camera));
    }

    /// <summary>
    /// The events of events.txt, one a line: camera, first and last day (counted from today),
    /// time and type; the event happens on each day of the range.
    /// </summary>
    List<object[]> ReadEvents()
    {
        List<object[]> list = new List<object[]>();
        string path;
        lock (this)
            path = FilePath("events.txt");
        if (path == null || !File.Exists(path))
            return list;
        foreach (string line in File.ReadAllLines(path))
        {
            string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int camera, first, last, type;
            TimeSpan at;
            if (f.Length < 5 || f[0].StartsWith("#") || !int.TryParse(f[0], out camera) || !int.TryParse(f[1], out first) ||
                !int.TryParse(f[2], out last) || !TimeSpan.TryParse(f[3], out at) || !int.TryParse(f[4], out type))
                continue;
            for (int d = first; d <= last; d++)
                list.Add(new object[] { camera, DateTime.Today.AddDays(d) + at, type });
        }
        return list;
    }

    /// <summary>
    /// 3201: keeps the camera's events of day t from hour t.Hour up to hour t.Minute, in time
    /// order, and answers how many there are.
    /// </summary>
    void FindEvents(Session s, int camera, DateTime t, string max)
    {
        EventRequest req = new EventRequest();
        req.Camera = camera;
        int nMax;
        if (!int.TryParse(max, out nMax))
            nMax = int.MaxValue;
        List<object[]> all = ReadEvents();
        all.Sort((a, b) => ((DateTime)a[1]).CompareTo((DateTime)b[1]));
        foreach (object[] e in all)
        {
            DateTime at = (DateTime)e[1];
            if ((int)e[0] == camera && at.Date == t.Date && at.Hour >= t.Hour && at.Hour < t.Minute && req.Times.Count < nMax)
            {
                req.Times.Add(at);
                req.Types.Add((int)e[2]);
            }
        }
        s_events.Remove(s);
        s_events.Add(s, req);
        s.Reply(Encoding.ASCII.GetBytes("3201<" + camera.ToString("00") + ">," + req.Times.Count));
    }

    /// <summary>
    /// Sends event i of the request, then the next one from the library's queue, so that a 3211
    /// sent meanwhile stops the rest.
    /// </summary>
    void SendEvent(Session s, string code, EventRequest req, int i)
    {
        if (req.Cancel || i >= req.Times.Count)
            return;
        DateTime at = req.Times[i];
        byte[] jpeg = code == "3213" ? DrawFrame(req.Camera, at) : new byte[0];
        long utc = (long)(at.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
        long local = (long)(at - new DateTime(1970, 1, 1)).TotalSeconds;
        string head = string.Format("{0}<{1:00}>,0,{1},{2},{3},{4},{5},{6},", code, req.Camera, req.Types[i], local, utc,
            TimeZoneInfo.Local.IsDaylightSavingTime(at) ? 1 : 0, jpeg.Length);
        byte[] packet = new byte[128 + jpeg.Length];
        Encoding.ASCII.GetBytes(head).CopyTo(packet, 0);
        jpeg.CopyTo(packet, 128);
        s.Reply(packet);
        s.Link.Post(delegate { SendEvent(s, code, req, i + 1); });
    }
}
