// Live video and audio of the recorder stand-in (Recorder.cs). Every connection gets, five times a
// second, a JPEG frame for each channel the client selected (SendSelectChannel masks) or started
// with NetSDVR.LivePlay: the camera's picture drawn with its name and the running time, at the
// resolution of its device data (device.xml <CamResolution>, a name from cameraSetting.xml's
// REF_RESOLUTIOIN_STRING), reduced to 720 or 480 lines when the client asked for that transcoding
// type. Cameras with <Audio>1</Audio> also send 8 kHz 16-bit mono PCM (a tone). A LivePlay with a
// window draws the picture into that window instead. All of it goes out from the library's live
// thread.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

internal partial class Recorder
{
    /// <summary>
    /// One camera of device.xml as live video shows it.
    /// </summary>
    internal class LiveCamera
    {
        public int No;
        public string Name;
        public int Width;
        public int Height;
        public bool Audio;
    }

    List<LiveCamera> m_liveCameras = new List<LiveCamera>();
    DateTime m_tmLiveFile;

    /// <summary>
    /// The cameras of device.xml, read again when the file changes; a camera without a known
    /// resolution has 720P.
    /// </summary>
    public List<LiveCamera> LiveCameras()
    {
        lock (this)
        {
            string path = FilePath("device.xml");
            DateTime tm = path != null && File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (tm != m_tmLiveFile)
            {
                m_tmLiveFile = tm;
                m_liveCameras = ReadLiveCameras();
            }
            return m_liveCameras;
        }
    }

    List<LiveCamera> ReadLiveCameras()
    {
        List<LiveCamera> list = new List<LiveCamera>();
        XmlDocument doc = LoadXml("device.xml");
        if (doc == null)
            return list;
        foreach (XmlNode dev in doc.DocumentElement.SelectNodes("device"))
        {
            int no;
            if (dev["ChNo"] == null || !int.TryParse(dev["ChNo"].InnerText, out no) || no < 1 || no > 64)
                continue;
            LiveCamera c = new LiveCamera();
            c.No = no;
            c.Name = dev["CamName"] != null ? dev["CamName"].InnerText : "";
            if (!GetResolution(no, out c.Width, out c.Height))
            {
                c.Width = 1280;
                c.Height = 720;
            }
            c.Audio = dev["Audio"] != null && dev["Audio"].InnerText == "1";
            list.Add(c);
        }
        return list;
    }

    public LiveCamera FindLiveCamera(int no)
    {
        foreach (LiveCamera c in LiveCameras())
        {
            if (c.No == no)
                return c;
        }
        return null;
    }

    /// <summary>
    /// Draws camera no's picture at time: a background of the camera's own colour, a bar that
    /// crosses it every four seconds, the name, the channel and size, the time, and the camera's
    /// PTZ text when it has one (Recorder.Ptz.cs).
    /// </summary>
    public static void DrawPicture(Graphics g, int width, int height, int no, string name, DateTime time, string strPtz = null)
    {
        Color back = Color.FromArgb(40 + (no * 53) % 80, 50 + (no * 97) % 90, 70 + (no * 31) % 100);
        using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, width, height), back, Color.Black, 90f))
            g.FillRectangle(brush, 0, 0, width, height);
        int x = (int)(time.TimeOfDay.TotalMilliseconds % 4000 * width / 4000);
        using (SolidBrush bar = new SolidBrush(Color.FromArgb(160, 255, 220, 0)))
            g.FillRectangle(bar, x, height / 3, Math.Max(4, width / 40), height / 3);
        float em = Math.Max(6f, height / 12f);
        DrawText(g, name, Brushes.White, em / 2, em / 2, em);
        DrawText(g, string.Format("CH{0}  {1}x{2}", no, width, height), Brushes.LightGray, em / 2, em * 2, Math.Max(6f, em / 2));
        DrawText(g, time.ToString("yyyy-MM-dd HH:mm:ss.f"), Brushes.White, em / 2, height - em * 2, em);
        if (strPtz != null)
            DrawPtz(g, width, height, strPtz);
    }

    /// <summary>The dots of the characters ' ' to '~', 5 wide and 7 high: seven rows a character,
    /// top first, each the character '0' plus a number whose bits 4 to 0 are its dots from left
    /// to right.</summary>
    const string DotFont = "00000004444404:::0000::O:O::4?D>5N4HI248C3<BD8EB=44400002488842842224804E>E40044O4400000<48000O00000000<<01248@0>ACEIA>4<4444>>A1248OO2421A>26:BO22O@N11A>68@NAA>O124888>AA>AA>>AA?12<0<<0<<00<<0<48248@84200O0O008421248>A12404>A1=EE>>AAOAAANAANAAN>A@@@A>LBAAABLO@@N@@OO@@N@@@>A@GAA?AAAOAAA>44444>72222B<ABDHDBA@@@@@@OAKEEAAAAAIECAA>AAAAA>NAAN@@@>AAAEB=NAANDBA?@@>11NO444444AAAAAA>AAAAA:4AAAEEE:AA:4:AAAAA:444O1248@O>88888>0@84210>22222>4:A0000000000O842000000>1?A?@@FIAAN00>@@A>11=CAA?00>AO@>698L8880?AA?1>@@FIAAA40<444>20622B<@@BDHDB<44444>00JEEAA00FIAAA00>AAA>00NAN@@00=C?1100FI@@@00>@>1N88L889600AAAC=00AAA:400AAEE:00A:4:A00AA?1>00O248O244844244444448442448008E200";

    /// <summary>
    /// Draws text at (x, y) in dots of em / 8, a character 6 dots apart; other characters as '?'.
    /// The frames' text is drawn from these dots, not from the system's fonts: the SDK's threads
    /// draw frames while the program's UI thread draws its text, and libgdiplus's text layout is
    /// not safe across threads.
    /// </summary>
    public static void DrawText(Graphics g, string text, Brush brush, float x, float y, float em)
    {
        float dot = em / 8;
        List<RectangleF> dots = new List<RectangleF>();
        for (int i = 0; i < text.Length; i++)
        {
            int c = text[i] >= ' ' && text[i] <= '~' ? text[i] - ' ' : '?' - ' ';
            for (int row = 0; row < 7; row++)
            {
                int bits = DotFont[c * 7 + row] - '0';
                for (int col = 0; col < 5; col++)
                {
                    if ((bits & (16 >> col)) != 0)
                        dots.Add(new RectangleF(x + (i * 6 + col) * dot, y + row * dot, dot, dot));
                }
            }
        }
        if (dots.Count > 0)
            g.FillRectangles(brush, dots.ToArray());
    }

    static ImageCodecInfo s_jpegCodec;

    /// <summary>
    /// The picture of DrawPicture as a JPEG file.
    /// </summary>
    public static byte[] DrawJpeg(int width, int height, int no, string name, DateTime time, string strPtz = null)
    {
        if (s_jpegCodec == null)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
            {
                if (codec.FormatID == ImageFormat.Jpeg.Guid)
                    s_jpegCodec = codec;
            }
        }
        using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb))
        using (MemoryStream ms = new MemoryStream())
        {
            using (Graphics g = Graphics.FromImage(bmp))
                DrawPicture(g, width, height, no, name, time, strPtz);
            EncoderParameters ep = new EncoderParameters(1);
            ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 70L);
            bmp.Save(ms, s_jpegCodec, ep);
            return ms.ToArray();
        }
    }
}

internal partial class Session
{
    /// <summary>The transcoding type per channel (index No-1): 0 as recorded, 1 at most 720
    /// lines, 2 at most 480.</summary>
    public readonly int[] Transcoding = new int[64];
    /// <summary>The channels started by LivePlay without a window (bit ch).</summary>
    public ulong PlayMask;
    /// <summary>The channels started by LivePlay into a window, and that window.</summary>
    public readonly Dictionary<int, IntPtr> PlayWindows = new Dictionary<int, IntPtr>();
    /// <summary>The audio samples sent so far per channel (index ch).</summary>
    public readonly long[] AudioSamples = new long[64];
}

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_Video(int iSockidx, int channel, IntPtr data, int size, int codec, int frameType, int width, int height, int reserved);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_DvrVideo(int cid, int iSockidx, int channel, IntPtr data, int size, int codec, int frameType, int width, int height, int reserved);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_Audio(int iSockidx, int channel, IntPtr data, int size, int codec, int reserved);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_DvrAudio(int cid, int iSockidx, int channel, IntPtr data, int size, int codec, int reserved);

internal partial class SdkLink
{
    /// <summary>Five frames a second.</summary>
    const int LiveIntervalMs = 200;
    /// <summary>The codec number of a JPEG frame.</summary>
    const int CodecMjpeg = 3;
    const int AudioRate = 8000;
    /// <summary>Audio goes out in packets of 40 ms.</summary>
    const int AudioPacketBytes = 640;

    Thread m_liveThread;

    /// <summary>
    /// camera is 1-based; type 0, 1 or 2.
    /// </summary>
    public void SetTranscoding(int sock, int camera, int type)
    {
        Session s = Find(sock);
        if (s != null && camera >= 1 && camera <= 64)
            s.Transcoding[camera - 1] = type;
    }

    /// <summary>
    /// Starts channel ch (0-based): into the window hWnd, or through the video callback when it is
    /// zero.
    /// </summary>
    public int LivePlay(int sock, int ch, IntPtr hWnd)
    {
        Session s = Find(sock);
        if (s == null || ch < 0 || ch >= 64)
            return -1;
        lock (s)
        {
            if (hWnd == IntPtr.Zero)
            {
                s.PlayMask |= 1UL << ch;
                s.PlayWindows.Remove(ch);
            }
            else
            {
                s.PlayWindows[ch] = hWnd;
                s.PlayMask &= ~(1UL << ch);
            }
        }
        StartLive();
        return 0;
    }

    /// <summary>
    /// Stops channel ch (0-based), or every channel when ch is -1.
    /// </summary>
    public void LiveStop(int sock, int ch)
    {
        Session s = Find(sock);
        if (s == null)
            return;
        lock (s)
        {
            if (ch < 0)
            {
                s.PlayMask = 0;
                s.PlayWindows.Clear();
            }
            else if (ch < 64)
            {
                s.PlayMask &= ~(1UL << ch);
                s.PlayWindows.Remove(ch);
            }
        }
    }

    void StartLive()
    {
        lock (m_sessions)
        {
            if (m_liveThread != null)
                return;
            m_liveThread = new Thread(LiveRun);
            m_liveThread.IsBackground = true;
            m_liveThread.Start();
        }
    }

    void LiveRun()
    {
        DateTime next = DateTime.UtcNow;
        while (true)
        {
            next = next.AddMilliseconds(LiveIntervalMs);
            int wait = (int)(next - DateTime.UtcNow).TotalMilliseconds;
            if (wait < 10)
            {
                // Behind: start again from now rather than catch up.
                wait = 10;
                next = DateTime.UtcNow;
            }
            Thread.Sleep(wait);

            List<Session> sessions;
            lock (m_sessions)
                sessions = new List<Session>(m_sessions.Values);
            foreach (Session s in sessions)
            {
                try
                {
                    SendLive(s, DateTime.Now);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }
    }

    /// <summary>
    /// One round of live data for a session: a frame (and audio) for each channel it selected or
    /// plays, a picture for each window.
    /// </summary>
    void SendLive(Session s, DateTime now)
    {
        ulong mask;
        Dictionary<int, IntPtr> windows;
        lock (s)
        {
            mask = s.Mask | s.PlayMask;
            windows = new Dictionary<int, IntPtr>(s.PlayWindows);
        }
        foreach (Recorder.LiveCamera c in s.Recorder.LiveCameras())
        {
            int ch = c.No - 1;
            if (Find(s.Sock) != s)
                return;
            if ((mask & (1UL << ch)) != 0 && !s.Recorder.IsVideoLost(c.No))
            {
                int max = s.Transcoding[ch] == 1 ? 720 : (s.Transcoding[ch] == 2 ? 480 : int.MaxValue);
                int w = c.Width, h = c.Height;
                if (h > max)
                {
                    w = (w * max / h) & ~1;
                    h = max;
                }
                byte[] jpg = Recorder.DrawJpeg(w, h, c.No, c.Name, now, s.Recorder.PtzText(c.No, now));
                int time = (int)((now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds);
                CallWithData("RelayVideoData", HasCid ? typeof(CB_DvrVideo) : typeof(CB_Video), jpg,
                    p => Head(s, ch, p, jpg.Length, CodecMjpeg, 1, w, h, time));
                if (c.Audio)
                    SendAudio(s, ch);
            }
            IntPtr hWnd;
            if (windows.TryGetValue(ch, out hWnd))
                DrawInto(hWnd, c, now);
        }
    }

    /// <summary>
    /// One round's worth of a tone of its own for the channel, in 40 ms packets.
    /// </summary>
    void SendAudio(Session s, int ch)
    {
        double freq = 300 + 50 * ch;
        for (int n = 0; n < AudioRate * LiveIntervalMs / 1000 * 2 / AudioPacketBytes; n++)
        {
            byte[] pcm = new byte[AudioPacketBytes];
            for (int i = 0; i < pcm.Length / 2; i++)
            {
                short v = (short)(6000 * Math.Sin(2 * Math.PI * freq * s.AudioSamples[ch]++ / AudioRate));
                pcm[2 * i] = (byte)v;
                pcm[2 * i + 1] = (byte)(v >> 8);
            }
            CallWithData("RelayAudioData", HasCid ? typeof(CB_DvrAudio) : typeof(CB_Audio), pcm,
                p => Head(s, ch, p, pcm.Length, 0, 0));
        }
    }

    /// <summary>
    /// Draws the camera's picture over the window behind hWnd, on that window's thread.
    /// </summary>
    static void DrawInto(IntPtr hWnd, Recorder.LiveCamera c, DateTime now)
    {
        Control target = Control.FromHandle(hWnd);
        if (target == null || target.IsDisposed || !target.IsHandleCreated)
            return;
        Size size = target.ClientSize;
        if (size.Width <= 0 || size.Height <= 0)
            return;
        Bitmap bmp = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
        using (Graphics g = Graphics.FromImage(bmp))
            Recorder.DrawPicture(g, size.Width, size.Height, c.No, c.Name, now);
        try
        {
            target.BeginInvoke((MethodInvoker)delegate
            {
                using (bmp)
                {
                    if (!target.IsDisposed)
                    {
                        using (Graphics g = target.CreateGraphics())
                            g.DrawImage(bmp, 0, 0);
                    }
                }
            });
        }
        catch (InvalidOperationException)
        {
            bmp.Dispose();
        }
    }
}
