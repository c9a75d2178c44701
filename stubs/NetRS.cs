// Stand-in for NetRS, the relay library of the NVR network SDK (recorders of company ID 0), as
// NetCmd.cs calls it. The recorder it talks to is in Recorder.cs.
using System;

public static class NetRS
{
    static readonly SdkLink s_link = new SdkLink(false, 0);

    public static void Open()
    {
        // The library's thread starts with the first request.
    }

    public static void Close()
    {
        s_link.Close();
    }

    public static void NET_SetCB_ConnectResult(Delegate cb)
    {
        s_link.SetCallback("ConnectResult", cb);
    }

    public static void NET_SetCB_Disconnected(Delegate cb)
    {
        s_link.SetCallback("Disconnected", cb);
    }

    public static void NET_SetCB_RelayVideoData(Delegate cb)
    {
        s_link.SetCallback("RelayVideoData", cb);
    }

    public static void NET_SetCB_RelayAudioData(Delegate cb)
    {
        s_link.SetCallback("RelayAudioData", cb);
    }

    public static void NET_SetCB_RelayCommand(Delegate cb)
    {
        s_link.SetCallback("RelayCommand", cb);
    }

    /// <summary>
    /// Returns the socket index (-1: no recorder at that address); the connect result follows.
    /// </summary>
    public static int ConnectToHost(char[] ip, byte[] id, char[] pw, uint port, int cid)
    {
        return s_link.Connect(cid, ip, id, pw, port, null);
    }

    public static void DisconnectToHost(int sock)
    {
        s_link.Disconnect(sock);
    }

    public static void NET_SendCommand(int sock, byte[] buf, int len)
    {
        s_link.Send(sock, buf, len);
    }

    public static void SendSelectChannel(int sock, ulong mask)
    {
        s_link.SelectChannel(sock, mask);
    }

    public static void SendTranscodingType(int sock, int camera, int type)
    {
        s_link.SetTranscoding(sock, camera, type);
    }
}
