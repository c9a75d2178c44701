using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// LeftMenu's setup page: the tree of the client's and each recorder's setup pages.
    /// </summary>
    public partial class LeftMenu : UserControl
    {
        public bool m_btvSetupMouseClieck = true;

        public event EventHandler Event_SetupClientGeneral;
        public event EventHandler Event_SetupClientUsers;
        public event EventHandler Event_SetupDeice;
        public event EventHandler Event_SetupStorage;
        public event EventHandler Event_SetupSchedules;
        public event EventHandler Event_SetupNetwork;
        public event EventHandler Event_SetupCameraSetting;
        public event TreeViewEventHandler Event_SetupCameraCondition;
        public event EventHandler Event_SetupUser;

        public void tvSetup_ExpandAll(Server.Server s, string strPage) { }
        public void tvSetup_ImageInit() { }
        public void tvSetup_PageCheckDVR() { }

        private void InitSetupPage() { }
    }
}
