using System;

namespace NVRClient
{
	/// <summary>
	/// Plain field holders for network events. Nothing checks Size against the length of Buffer.
	/// </summary>
	public class NetCmdEventArgs : EventArgs
	{
		public int	  Cmd;		// CMD
		public int	  Size;		// Body Size	
		public string strPacket;// Body String

        public int SockIdx;
        public byte[] Buffer;
        public int CompanyID;
        
		public NetCmdEventArgs()
		{
		}
	}

	/// <summary>
	/// Video frame event with codec, frame type and frame size alongside the raw body.
	/// </summary>
	internal class NetVidEventArgs : EventArgs
	{		
		public int	  CameraNo;
		public int	  Size;		// Body Size				
		public byte[] Buffer;	

	    public int	  Codec;
		public int	  FrameType;
		public int	  Width;
		public int	  Hieght;
		public int SockIdx;
        public int CompanyID;

		public NetVidEventArgs()
		{
		}
	}

	internal class NetAudEventArgs : EventArgs
	{		
		public int	  CameraNo;		
		public int	  Size;		// Body Size				
		public byte[] Buffer;	

	    public int	  Codec;      
		public int SockIdx;
        public int CompanyID;

		public NetAudEventArgs()
		{
		}
	}

	public class CameraInfoEventArgs : EventArgs
	{
        public int MaxCamera;
        public int MaxSensor;
        public int MaxAlarm;
		public int SockIdx;
        public int CompanyID;
        public string strCameraName;

		public CameraInfoEventArgs()
		{
		}
	}

    /// <summary>
    /// StrDevices is carried as one unparsed string next to the MaxDevices count.
    /// </summary>
    internal class DeviceDiscoverEventArgs : EventArgs
    {
        public int CompanyID;
        public int MaxDevices;
        public string StrDevices;

        public DeviceDiscoverEventArgs()
        {
        }
    }
    /// <summary>
    /// A search reply: its code, the camera it names and the text after the camera.
    /// </summary>
    internal class NetSearchCmdRelayArgs : EventArgs
    {
        public int Cmd;
        public int CompanyID;
        public int iSockIdx;
        public string strCamera;
        public string strPacket;
    }

    /// <summary>
    /// One recorded frame: its header as received and its data.
    /// </summary>
    public class NetSearchDataRelayArgs : EventArgs
    {
        public int CamNo;       // 1-based
        public int Size;
        public byte[] Buffer;
        public byte[] Header;
        public int iSockIdx;
        public int CompanyID;
    }

    /// <summary>
    /// The two tiles a drag has swapped.
    /// </summary>
    public class SwapEventArgs : EventArgs
    {
        public LiveOne orgOne;
        public LiveOne newOne;
    }
}
