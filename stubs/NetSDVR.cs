// Stand-in for NetSDVR, the SDVR library of the NVR network SDK (recorders of company ID 1000 and
// up), as NetCmd.cs, NVRClientMain, ServerForm, DisplayLive, DisplaySearch, SearchOne and
// InstantPlayer's NetFS call it. The recorder it talks to is in Recorder.cs; its callbacks start
// with the company ID.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class NetSDVR
{
    static readonly SdkLink s_link = new SdkLink(true, 0);

    public static void Open(int cid)
    {
        // The library's thread starts with the first request.
    }

    public static void Close(int cid)
    {
        s_link.Close();
    }

    public static void SetCB_ConnectResult(Delegate cb)
    {
        s_link.SetCallback("ConnectResult", cb);
    }

    public static void SetCB_Disconnected(Delegate cb)
    {
        s_link.SetCallback("Disconnected", cb);
    }

    public static void SetCB_RelayVideoData(Delegate cb)
    {
        s_link.SetCallback("RelayVideoData", cb);
    }

    public static void SetCB_RelayAudioData(Delegate cb)
    {
        s_link.SetCallback("RelayAudioData", cb);
    }

    public static void SetCB_RelayCommand(Delegate cb)
    {
        s_link.SetCallback("RelayCommand", cb);
    }

    public static void SetCB_DeviceDiscover(Delegate cb)
    {
        s_link.SetCallback("DeviceDiscover", cb);
    }

    public static void SetCB_PlaybackData(Delegate cb)
    {
        s_link.SetCallback("PlaybackData", cb);
    }

    public static void SetCB_DeviceInfo(Delegate cb)
    {
        s_link.SetCallback("DeviceInfo", cb);
    }

    /// <summary>
    /// Returns the socket index (-1: no recorder at that address); the connect result follows,
    /// and once connected the recorder's cameras through the device-info callback.
    /// </summary>
    public static int ConnectToHost(int cid, char[] ip, byte[] id, char[] pw, uint port)
    {
        return s_link.Connect(cid, ip, id, pw, port, SendDeviceInfo);
    }

    /// <summary>
    /// The cameras of device.xml: their names in UTF-16, each followed by ';'.
    /// </summary>
    static void SendDeviceInfo(Session s)
    {
        int maxSensor, maxAlarm;
        List<string> names = s.Recorder.GetCameras(out maxSensor, out maxAlarm);
        IntPtr p = Marshal.StringToHGlobalUni(string.Join(";", names.ToArray()) + ";");
        try
        {
            s_link.Call("DeviceInfo", typeof(CB_DeviceInfo), s.Cid, s.Sock, names.Count, maxSensor, maxAlarm, p);
        }
        finally
        {
            Marshal.FreeHGlobal(p);
        }
    }

    public static void DisconnectToHost(int cid, int sock)
    {
        s_link.Disconnect(sock);
    }

    public static void SendCommand(int cid, int sock, byte[] buf, int len)
    {
        s_link.Send(sock, buf, len);
    }

    public static void SendSelectChannel(int cid, int sock, ulong mask)
    {
        s_link.SelectChannel(sock, mask);
    }

    public static int LivePlay(int cid, int sock, int channel, IntPtr hWnd, int stream)
    {
        return 0;
    }

    public static void LiveStop(int cid, int sock, int channel)
    {
    }

    public static void LiveStopAll(int cid, int sock)
    {
    }

    public static void AudioPlay(int cid, int sock, int channel, int flag)
    {
    }

    public static void AudioStop(int cid, int sock, int channel, int flag)
    {
    }

    public static void FindRecDate(int cid, int sock)
    {
    }

    /// <summary>
    /// Searches for the recorders of company cid; they follow through the discovery callback
    /// (Recorder.Discover), in UTF-16.
    /// </summary>
    public static void DeviceDiscover(int cid)
    {
        s_link.Post(delegate
        {
            int count;
            string devices = Recorder.Discover(cid, out count);
            IntPtr p = Marshal.StringToHGlobalUni(devices);
            try
            {
                s_link.Call("DeviceDiscover", typeof(CB_DeviceDiscover), cid, count, p, devices.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
        });
    }
}
