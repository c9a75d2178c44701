using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// The left panel of the main window: the page buttons and the Site page (servers and their
    /// cameras). The search, setup and PTZ pages are in LeftMenu.Search.cs, LeftMenu.Setup.cs and
    /// LeftMenu.Ptz.cs.
    /// </summary>
    public partial class LeftMenu : UserControl
    {
        public NVRClientMain main;
        public Server.ServerForm sf;
        public List<Camera> SelectedCameras = new List<Camera>();
        public Server.Server SelectedServer;
        public Camera FocusedCamera;
        public int switchingViewInterval = 0;
        public LiveMultiForm multiForm;

        public event EventHandler Event_btnMenuClick;
        public event EventHandler Event_CameraSelected;
        public event EventHandler Event_CameraFocused;
        public event EventHandler Event_ViewMode;
        public event EventHandler Event_AlarmAction;

        public LeftMenu()
        {
        }

        public void SetBtnMenu(string strMenu) { }
        public void InitServerList(List<Server.Server> list) { }
        public void InitLocalServer(Server.Server s) { }
        public void UpdateServerStatus(Server.Server s) { }
        public void ChangeServerInfo(Server.Server s) { }
        public void SetCameras(List<Camera> cameras, Server.Server s) { }
        public void ClearCameraDisplayIndex(Server.Server s) { }
        public void SetDisplayIndex(int nIndex) { }
        public void ResetDisplayIndex(int nIndex) { }
        public void TreeViewCamera_CheckAll(bool bCheck) { }
        public void SetFocusedCamera(Camera c) { }
        public void DisableControl(int cid) { }
        public void btnEnable(bool bEnable) { }
        public string GetMultiCameraString(List<Camera> cameras, bool bMulti) { return ""; }
        public void LoadLastScreen(LastScreen last) { }
        public void SetTotalFPS(string strFps) { }
        public void menuAddServer() { }
        public void SetSensorStatus(Camera c, bool bStatus) { }
        public void SetAlarmStatus(Camera c, bool bStatus) { }
        public void SetRecvData(object sender, EventArgs e) { }
        public void SetRecvVideoData(object sender, EventArgs e) { }
        public void SeRecvAudioData(object sender, EventArgs e) { }
        public void SetStop() { }
        public void SetControlStop() { }
        public void Free() { }
    }
}
