// Stand-in for the recorder (see Recorder.cs): the answers the client's server list and live view
// need once connected (1204 camera resolutions, 1205 record types, 1209 camera states), and the
// device discovery of the SDVR library, which finds the recorders listed in recorder/discovery.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

internal partial class Recorder
{
    /// <summary>
    /// The width and height of camera no: its device.xml CamResolution (a name such as 1080P),
    /// looked up in the REF_RESOLUTIOIN_STRING list ("1080P/1920x1080") of cameraSetting.xml.
    /// </summary>
    public bool GetResolution(int no, out int width, out int height)
    {
        width = height = 0;
        lock (this)
        {
            XmlDocument device = LoadXml("device.xml");
            XmlDocument setting = LoadXml("cameraSetting.xml");
            if (device == null || setting == null)
                return false;
            string name = null;
            foreach (XmlNode dev in device.DocumentElement.SelectNodes("device"))
            {
                if (dev["ChNo"] != null && dev["CamResolution"] != null && dev["ChNo"].InnerText == no.ToString())
                    name = dev["CamResolution"].InnerText;
            }
            foreach (XmlNode res in setting.SelectNodes("/PRODUCTS/REF_RESOLUTIOIN_STRING/*"))
            {
                string[] parts = res.InnerText.Split('/');
                if (name == null || parts.Length != 2 || parts[0] != name)
                    continue;
                string[] size = parts[1].Split('x');
                return size.Length == 2 && int.TryParse(size[0], out width) && int.TryParse(size[1], out height);
            }
        }
        return false;
    }

    /// <summary>
    /// 1204: "No,width,height;" for each camera whose resolution is known, "No,width,height,1;" for
    /// a fisheye camera.
    /// </summary>
    void AnswerResolutions(Session s)
    {
        int maxSensor, maxAlarm;
        List<string> names = GetCameras(out maxSensor, out maxAlarm);
        StringBuilder sb = new StringBuilder();
        for (int no = 1; no <= names.Count; no++)
        {
            int w, h;
            if (names[no - 1] != "" && GetResolution(no, out w, out h))
                sb.AppendFormat(IsFisheye(no) ? "{0},{1},{2},1;" : "{0},{1},{2};", no, w, h);
        }
        s.Reply(Encoding.ASCII.GetBytes("1204" + sb));
    }

    /// <summary>
    /// The schedule.xml entries by channel: record type and post-event time.
    /// </summary>
    Dictionary<int, int[]> GetSchedules()
    {
        Dictionary<int, int[]> list = new Dictionary<int, int[]>();
        lock (this)
        {
            XmlDocument doc = LoadXml("schedule.xml");
            if (doc == null)
                return list;
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("schedule"))
            {
                int no, type, post;
                if (node["ChNo"] != null && int.TryParse(node["ChNo"].InnerText, out no)
                    && node["RecType"] != null && int.TryParse(node["RecType"].InnerText, out type))
                {
                    if (node["PostEvent"] == null || !int.TryParse(node["PostEvent"].InnerText, out post))
                        post = 0;
                    list[no] = new int[] { type, post };
                }
            }
        }
        return list;
    }

    /// <summary>
    /// 1205: "No,recType,postEvent;" for each channel of schedule.xml.
    /// </summary>
    void AnswerScheduleTypes(Session s)
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<int, int[]> kv in GetSchedules())
            sb.AppendFormat("{0},{1},{2};", kv.Key, kv.Value[0], kv.Value[1]);
        s.Reply(Encoding.ASCII.GetBytes("1205" + sb));
    }

    /// <summary>
    /// 1209&lt;No&gt;: the state of camera No as 1209 "No,state", or of every camera as 1211
    /// "No,state;..." for No 0. Every camera of device.xml is connected (0x1) unless it lost its
    /// video; one whose record type has the alarm bit (8) or that the client switched to it records
    /// in emergency mode (0x08); 0x04 marks its alarm output on (Recorder.Events.cs).
    /// </summary>
    void AnswerCameraStates(Session s, string arg)
    {
        int no;
        if (!int.TryParse(arg, out no))
            return;
        int maxSensor, maxAlarm;
        List<string> names = GetCameras(out maxSensor, out maxAlarm);
        Dictionary<int, int[]> schedules = GetSchedules();
        StringBuilder sb = new StringBuilder();
        for (int i = 1; i <= names.Count; i++)
        {
            if (names[i - 1] == "" || (no != 0 && no != i))
                continue;
            int state = 0x1;
            if (schedules.ContainsKey(i))
                state |= schedules[i][0] & 0x08;
            state = EventState(i, state);
            sb.AppendFormat(no == 0 ? "{0},{1};" : "{0},{1}", i, state);
        }
        if (no == 0)
            s.Reply(Encoding.ASCII.GetBytes("1211" + sb));
        else if (sb.Length > 0)
            s.Reply(Encoding.ASCII.GetBytes("1209" + sb));
    }

    /// <summary>
    /// The recorders of company cid that answer a device search: the entries of
    /// recorder/discovery.xml, as "model;address;port;type;httpPort," each.
    /// </summary>
    public static string Discover(int cid, out int count)
    {
        StringBuilder sb = new StringBuilder();
        count = 0;
        string path = Path.Combine(DataDir, "discovery.xml");
        if (!File.Exists(path))
            return "";
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        foreach (XmlNode node in doc.SelectNodes("/recorders/recorder"))
        {
            if (node.Attributes["company"] == null || node.Attributes["company"].Value != cid.ToString())
                continue;
            sb.AppendFormat("{0};{1};{2};{3};{4},", node.Attributes["model"].Value, node.Attributes["address"].Value,
                node.Attributes["port"].Value, node.Attributes["type"].Value, node.Attributes["httpPort"].Value);
            count++;
        }
        return sb.ToString();
    }
}

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void CB_DeviceDiscover(int cid, int maxDevices, IntPtr szDevices, int size);
