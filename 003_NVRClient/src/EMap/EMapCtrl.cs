/*
 * Declares entry points into the native emap.dll for creating and destroying a map window, showing
 * it, moving its dialog, loading device info, setting authority, passing camera events and
 * forwarding video frames. It also holds ready, shown, changed-camera and fix flags plus the
 * server name, number and name of one camera.
 */
using System.Runtime.InteropServices;
using System;

namespace NVRClient.EMap
{
    public class EMapCtrl
    {
        /// <summary>
        /// CharSet.Auto marshals strPath as Unicode on NT-based Windows, so the native export must
        /// accept wide strings.
        /// </summary>
        [DllImport("emap.dll", CharSet = CharSet.Auto)]
        public static extern int CreateEMap(IntPtr hWnd, string strPath);

        /// <summary>
        /// Binds to the native export named VideoData; the frame travels as a byte array and nSize
        /// gives its length.
        /// </summary>
        [DllImport("emap.dll", EntryPoint = "VideoData")]
        public static extern int SendVideoData(int codecid, uint width, uint height, byte[] pData, int nSize);

        [DllImport("emap.dll")]
        public static extern int DestroyEMap();

        [DllImport("emap.dll", CharSet = CharSet.Auto)]
        public static extern void SetCameraEvent(int nEventType, string lpServerName, int nChannel, int nStatus);

        [DllImport("emap.dll")]
        public static extern void ShowEMap(int bShow);

        [DllImport("emap.dll")]
        public static extern void LoadDeviceInfo();
        
        [DllImport("emap.dll")]
        public static extern void MoveDlg();

        [DllImport("emap.dll")]
        public static extern void SetAuthority(int bAuth);

        public bool bReady { get; set; }
        public bool bShow { get; set; }
        public bool bChangedCamera { get; set; }
        public bool bFix { get; set; }

        public string serverName;
        public int cameraNo;
        public string cameraName;



    }
}
