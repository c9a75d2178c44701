// Stand-in for NvrFS, the recorder's local file-system library that InstantPlayer reads when it
// runs on the recorder itself (not "Remote"). The recorder on this machine is the recorder stand-in
// at 127.0.0.1:7500 (Recorder.cs): its recorded video (recordings.txt, Recorder.Search.cs) is what
// the disk holds. Cameras are named by their number as text ("01"); the reads answer 0 on success.
using System;
using System.Collections.Generic;

public static class NvrFS
{
    static Recorder s_recorder;
    static readonly Dictionary<int, DateTime> s_pos = new Dictionary<int, DateTime>();

    /// <summary>
    /// Opens the recorder's disk: 1 on success.
    /// </summary>
    public static int Open(int mode)
    {
        lock (s_pos)
        {
            s_recorder = Recorder.Find("127.0.0.1", 7500);
            s_pos.Clear();
            return s_recorder != null ? 1 : 0;
        }
    }

    public static void Close()
    {
        lock (s_pos)
        {
            s_recorder = null;
            s_pos.Clear();
        }
    }

    static int Camera(char[] camera)
    {
        int no;
        return camera != null && int.TryParse(new string(camera).Trim('\0', ' '), out no) ? no : 0;
    }

    /// <summary>
    /// 0 when the disk is open and the recorder has the camera, -1 otherwise.
    /// </summary>
    public static int CameraOpen(char[] camera)
    {
        int maxSensor, maxAlarm;
        Recorder r = s_recorder;
        int no = Camera(camera);
        return r != null && no >= 1 && no <= r.GetCameras(out maxSensor, out maxAlarm).Count ? 0 : -1;
    }

    /// <summary>
    /// Fills count flags from start, one per unit (next gives its end), 1 when the camera holds
    /// video in it; 0 from valid units on.
    /// </summary>
    static int Flags(char[] camera, DateTime start, int count, int valid, Func<DateTime, DateTime> next, byte[] flags)
    {
        Recorder r = s_recorder;
        if (r == null || CameraOpen(camera) != 0 || flags == null || flags.Length < count)
            return -1;
        string s = r.RecordedFlags(new int[] { Camera(camera) }, start, count, valid, next);
        for (int i = 0; i < count; i++)
            flags[i] = (byte)(s[i] == '1' ? 1 : 0);
        return 0;
    }

    /// <summary>
    /// The days of a month that hold video of the camera, one byte each (days[0] the 1st).
    /// </summary>
    public static int Read_Day(char[] camera, int year, int month, byte[] days)
    {
        return Flags(camera, new DateTime(year, month, 1), 31, DateTime.DaysInMonth(year, month), d => d.AddDays(1), days);
    }

    public static int Read_Hour(char[] camera, int year, int month, int day, byte[] hours)
    {
        return Flags(camera, new DateTime(year, month, day), 24, 24, d => d.AddHours(1), hours);
    }

    /// <summary>
    /// The minutes of an hour that hold video; nDay tells the two days of an hour that occurs
    /// twice, which this disk does not keep apart.
    /// </summary>
    public static int Read_Minute(char[] camera, int year, int month, int day, int hour, int nDay, byte[] minutes)
    {
        return Flags(camera, new DateTime(year, month, day, hour, 0, 0), 60, 60, d => d.AddMinutes(1), minutes);
    }

    /// <summary>
    /// Reads into data the first I-frame of the camera at or after the time, as the recorder
    /// keeps it (its 52-byte header and its JPEG picture, Recorder.Search.cs), and makes it the
    /// camera's position. Returns its size, -1 when there is none, -2 when data is too small.
    /// </summary>
    public static int Read_Data(char[] camera, int year, int month, int day, int hour, int minute, int second, byte[] data)
    {
        Recorder r = s_recorder;
        if (r == null || CameraOpen(camera) != 0)
            return -1;
        return Read(r, Camera(camera), r.FrameAtOrAfter(Camera(camera), new DateTime(year, month, day, hour, minute, second), true), data);
    }

    /// <summary>
    /// Reads the frame after the camera's position (backward: before it; iFrameOnly: the next
    /// I-frame), as Read_Data does.
    /// </summary>
    public static int Read_NextData(char[] camera, bool backward, bool iFrameOnly, byte[] data)
    {
        Recorder r = s_recorder;
        int no = Camera(camera);
        DateTime pos;
        lock (s_pos)
        {
            if (r == null || !s_pos.TryGetValue(no, out pos))
                return -1;
        }
        return Read(r, no, backward ? r.FrameAtOrBefore(no, pos.AddTicks(-1), iFrameOnly) : r.FrameAtOrAfter(no, pos.AddTicks(1), iFrameOnly), data);
    }

    static int Read(Recorder r, int no, DateTime? frame, byte[] data)
    {
        if (frame == null)
            return -1;
        byte[] block = r.FrameBlock(no, frame.Value, false, false);
        if (data == null || data.Length < block.Length)
            return -2;
        lock (s_pos)
            s_pos[no] = frame.Value;
        block.CopyTo(data, 0);
        return block.Length;
    }
}
