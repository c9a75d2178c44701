// Stand-in for MediaRS, the media (search and playback) link of the NVR network SDK. It connects
// to the recorder's port + 2 (InstantPlayer's MainForm.cs computes that port) and mirrors NetRS:
// InstantPlayer's NetCmd and NVRClient's NetSearchCmd call it. The recorder is in Recorder.cs, its
// search and playback commands in Recorder.Search.cs.
using System;

public static class MediaRS
{
    static readonly SdkLink s_link = new SdkLink(false, 2);

    public static void Open()
    {
        // The library's thread starts with the first request.
    }

    public static void Close()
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

    public static void SetCB_RelayCommand(Delegate cb)
    {
        s_link.SetCallback("RelayCommand", cb);
    }

    /// <summary>
    /// The callback for recorded frames: (int sock, void* data, int size, int channel); data is the
    /// frame's 52-byte header and its picture (Recorder.Search.cs), channel the camera's number.
    /// </summary>
    public static void SetCB_RelayRecordData(Delegate cb)
    {
        s_link.SetCallback("RelayRecordData", cb);
    }

    /// <summary>
    /// Returns the socket index (-1: no recorder at that address); the connect result follows.
    /// port is the media port, the recorder's port + 2.
    /// </summary>
    public static int ConnectToHost(char[] ip, byte[] id, char[] pw, uint port, int cid)
    {
        return s_link.Connect(cid, ip, id, pw, port, null);
    }

    public static void DisconnectToHost(int sock)
    {
        s_link.Disconnect(sock);
    }

    public static void SendCommand(int sock, byte[] buf, int len)
    {
        s_link.Send(sock, buf, len);
    }

    public static void SendSelectChannel(int sock, uint mask)
    {
        s_link.SelectChannel(sock, mask);
    }
}
