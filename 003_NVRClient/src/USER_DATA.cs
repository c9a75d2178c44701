/*
 * Holds one user's access rights: group flags for the common, left-tab and setup features,
 * per-camera video and audio enable arrays, and the user's ID, password and group name.
 * USER_DATA's constructor creates every group object, so none of them is null afterwards.
 */
namespace NVRClient
{
    public class CommonCheck
    {
        public bool m_bBackup;
    }

    public class LeftTabCheck
    {
        public bool m_bSite;
        public bool m_bSearch;
        public bool m_bPTZ;
        public bool m_bSetup;

    }

    public class CameraEnable
    {
        /// <summary>
        /// Sets the length of both enable arrays at construction; changing it afterwards does not
        /// resize arrays already created.
        /// </summary>
        public int m_nCameraNum = 64;
        public bool[] m_bCameraEnable = null;
        public bool[] m_bAudioEnable = null;

    }

    public class SetupCheck
    {
        public bool m_bDevice;
        public bool m_bStorage;
        public bool m_bSchedule;
        public bool m_bNetwork;
        public bool m_bCameraSetting;
        public bool m_bCameraCondition;
        public bool m_bUser;
               
    }

    public class USER_DATA
    {
        public CommonCheck commCheck = null;
        public LeftTabCheck leftTabCheck = null;
        public CameraEnable cameraEnable = null;
        public SetupCheck setupCheck = null;
        public string m_strUserID = "";
        public string m_strUstrPW = "";
        public string m_strGroupName = "";

        public USER_DATA()
        {
            commCheck = new CommonCheck();
            leftTabCheck = new LeftTabCheck();
            cameraEnable = new CameraEnable();
            setupCheck = new SetupCheck();
            // One entry per camera, sized from m_nCameraNum (64 by default); all entries start
            // false, so every camera starts disabled.
            cameraEnable.m_bCameraEnable = new bool[cameraEnable.m_nCameraNum];
            cameraEnable.m_bAudioEnable = new bool[cameraEnable.m_nCameraNum];
            

        }
    }


    
}
