// PTZ and fisheye cameras of the recorder stand-in (Recorder.cs). The recorder passes the client's
// PTZ commands ("1203No,cmd=N&id=PtzId&ps=..&ts=..&pr=..") to the PTZ head of camera No, which it
// simulates: a move turns the head at the speed sent (pan ps, tilt ts; 8-64, half as many degrees a
// second) and a zoom changes its zoom until the matching stop (the start code + 1), home brings it
// back to the middle, a preset stores the head's position under its number (pr) and a recall brings
// it back. The last two commands and the head's position are drawn into the camera's live frames
// (Recorder.Live.cs). "1251No" asks for the camera's PTZ id, answered "1251No,PtzId": the channel
// number, the camera's address on the recorder's PTZ line. A camera of the fisheye model is marked
// as such in the 1204 answer (Recorder.Site.cs) and recorded at its whole picture, 2592x1944
// (Recorder.Search.cs).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;

internal partial class Recorder
{
    /// <summary>The client's PTZ command codes (cmd=) the head acts on; each stop code is its
    /// start code + 1, and 1024 more is the camera's own menu.</summary>
    const int PtzHome = 1, PtzPresetSet = 9, PtzPresetDel = 10, PtzPresetGo = 11, PtzStop = 17;
    const int PtzZoomWide = 53, PtzZoomTele = 55, PtzTiltUp = 65, PtzRightDown = 79, PtzMenu = 1024;
    /// <summary>The camera models that are fisheye (panomorph) cameras.</summary>
    static readonly string[] FisheyeModels = { "MPC1070PN" };
    /// <summary>Pan and tilt of the moves 65 (up) to 79 (right down), in steps of 2.</summary>
    static readonly int[,] PtzMoves = { { 0, 1 }, { 0, -1 }, { -1, 0 }, { 1, 0 }, { -1, 1 }, { 1, 1 }, { -1, -1 }, { 1, -1 } };
    static readonly string[] PtzMoveNames = { "Up", "Down", "Left", "Right", "Left up", "Right up", "Left down", "Right down" };

    /// <summary>
    /// The PTZ head of one camera: its position, the motion under way, the presets it keeps.
    /// </summary>
    class PtzHead
    {
        public float Pan, Tilt, Zoom = 1f;
        public int PanDir, TiltDir, ZoomDir;
        public float PanSpeed, TiltSpeed;
        public DateTime Since;
        public string Last = "";
        public string Previous = "";
        public readonly Dictionary<int, float[]> Presets = new Dictionary<int, float[]>();

        /// <summary>
        /// Moves the head on to now: degrees a second for pan and tilt, 2x a second for zoom.
        /// </summary>
        public void Advance(DateTime now)
        {
            float sec = (float)(now - Since).TotalSeconds;
            Since = now;
            if (sec <= 0)
                return;
            Pan += PanDir * PanSpeed * sec;
            while (Pan > 180f)
                Pan -= 360f;
            while (Pan < -180f)
                Pan += 360f;
            Tilt = Math.Max(-90f, Math.Min(90f, Tilt + TiltDir * TiltSpeed * sec));
            Zoom = Math.Max(1f, Math.Min(20f, Zoom + ZoomDir * 2f * sec));
        }
    }

    readonly Dictionary<int, PtzHead> m_ptzHeads = new Dictionary<int, PtzHead>();

    /// <summary>
    /// 1203 (a PTZ command) and 1251 (the PTZ id of a camera).
    /// </summary>
    void OnPtzCommand(Session s, string code, string arg)
    {
        int no, maxSensor, maxAlarm;
        if (code == "1251")
        {
            if (int.TryParse(arg, out no) && no >= 1 && no <= GetCameras(out maxSensor, out maxAlarm).Count)
                s.Reply(Encoding.ASCII.GetBytes(string.Format("1251{0},{0}", no)));
            return;
        }
        int comma = arg.IndexOf(',');
        if (comma < 0 || !int.TryParse(arg.Substring(0, comma), out no) || no < 1 || no > 64)
            return;
        Dictionary<string, int> query = new Dictionary<string, int>();
        foreach (string item in arg.Substring(comma + 1).Split('&'))
        {
            string[] kv = item.Split('=');
            int value;
            if (kv.Length == 2 && int.TryParse(kv[1], out value))
                query[kv[0]] = value;
        }
        int cmd, ps, ts, pr;
        if (!query.TryGetValue("cmd", out cmd))
            return;
        query.TryGetValue("ps", out ps);
        query.TryGetValue("ts", out ts);
        query.TryGetValue("pr", out pr);

        lock (m_ptzHeads)
        {
            PtzHead head;
            if (!m_ptzHeads.TryGetValue(no, out head))
            {
                head = new PtzHead();
                head.Since = DateTime.Now;
                m_ptzHeads[no] = head;
            }
            head.Advance(DateTime.Now);
            string strName = "cmd " + cmd;
            if (cmd >= PtzTiltUp && cmd <= PtzRightDown + 1)
            {
                int i = (cmd - PtzTiltUp) / 2;
                strName = PtzMoveNames[i];
                if ((cmd - PtzTiltUp) % 2 == 0)
                {
                    head.PanDir = PtzMoves[i, 0];
                    head.TiltDir = PtzMoves[i, 1];
                    head.PanSpeed = ps / 2f;
                    head.TiltSpeed = ts / 2f;
                    strName += string.Format(" (pan {0}, tilt {1})", ps, ts);
                }
                else
                {
                    head.PanDir = head.TiltDir = 0;
                    strName += " stop";
                }
            }
            else if (cmd >= PtzZoomWide && cmd <= PtzZoomTele + 1)
            {
                strName = cmd < PtzZoomTele ? "Zoom wide" : "Zoom tele";
                if ((cmd - PtzZoomWide) % 2 == 0)
                    head.ZoomDir = cmd == PtzZoomWide ? -1 : 1;
                else
                {
                    head.ZoomDir = 0;
                    strName += " stop";
                }
            }
            else if (cmd == PtzStop)
            {
                head.PanDir = head.TiltDir = head.ZoomDir = 0;
                strName = "Stop";
            }
            else if (cmd == PtzHome)
            {
                head.PanDir = head.TiltDir = head.ZoomDir = 0;
                head.Pan = head.Tilt = 0f;
                head.Zoom = 1f;
                strName = "Home";
            }
            else if (cmd == PtzPresetSet)
            {
                head.Presets[pr] = new float[] { head.Pan, head.Tilt, head.Zoom };
                strName = "Preset " + pr + " set";
            }
            else if (cmd == PtzPresetDel)
            {
                strName = head.Presets.Remove(pr) ? "Preset " + pr + " deleted" : "Preset " + pr + " not set";
            }
            else if (cmd == PtzPresetGo)
            {
                float[] p;
                if (head.Presets.TryGetValue(pr, out p))
                {
                    head.PanDir = head.TiltDir = head.ZoomDir = 0;
                    head.Pan = p[0];
                    head.Tilt = p[1];
                    head.Zoom = p[2];
                    strName = "Preset " + pr;
                }
                else
                    strName = "Preset " + pr + " not set";
            }
            else if (cmd > PtzMenu)
                strName = "Menu cmd " + cmd;
            head.Previous = head.Last;
            head.Last = strName;
        }
    }

    /// <summary>
    /// What camera no's live frames show of its PTZ head: null before its first command.
    /// </summary>
    public string PtzText(int no, DateTime now)
    {
        lock (m_ptzHeads)
        {
            PtzHead head;
            if (!m_ptzHeads.TryGetValue(no, out head))
                return null;
            head.Advance(now);
            return string.Format("PTZ {0}{1}  |  pan {2:0} tilt {3:0} zoom {4:0.0}x", head.Previous != "" ? head.Previous + ", " : "", head.Last, head.Pan, head.Tilt, head.Zoom);
        }
    }

    /// <summary>
    /// Draws the PTZ text in a band under the camera's name.
    /// </summary>
    public static void DrawPtz(Graphics g, int width, int height, string strPtz)
    {
        float em = Math.Max(8f, height / 20f);
        using (SolidBrush back = new SolidBrush(Color.FromArgb(180, 0, 0, 0)))
        {
            g.FillRectangle(back, 0, height / 2 - em, width, em * 2);
            DrawText(g, strPtz, Brushes.Yellow, em / 2, height / 2 - em / 2, em);
        }
    }

    /// <summary>
    /// The size the recorder records camera no at: a fisheye camera's whole picture, 2592x1944,
    /// the others at FrameWidth x FrameHeight.
    /// </summary>
    public Size RecordedSize(int no)
    {
        return IsFisheye(no) ? new Size(2592, 1944) : new Size(FrameWidth, FrameHeight);
    }

    /// <summary>
    /// True when camera no of device.xml is of a fisheye model.
    /// </summary>
    public bool IsFisheye(int no)
    {
        lock (this)
        {
            XmlDocument device = LoadXml("device.xml");
            if (device == null)
                return false;
            foreach (XmlNode dev in device.DocumentElement.SelectNodes("device"))
            {
                if (dev["ChNo"] != null && dev["CamModel"] != null && dev["ChNo"].InnerText == no.ToString())
                    return Array.IndexOf(FisheyeModels, dev["CamModel"].InnerText) >= 0;
            }
        }
        return false;
    }
}
