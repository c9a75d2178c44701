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

        private System.Resources.ResourceManager m_ResourceManager = new System.Resources.ResourceManager("NVRClient.LangRes.Lang", System.Reflection.Assembly.GetExecutingAssembly());
        private FlowLayoutPanel panelButtons;
        private Button btnSite;
        private Button btnSearch;
        private Button btnPtz;
        private Button btnSetup;
        // 페이지: Site, Search, Ptz, Setup (버튼 이름 = NVRClientMain.curMenu 값)
        private Panel panelSite;
        private Panel panelSearch;
        private Panel panelPtz;
        private Panel panelSetup;

        public LeftMenu()
        {
            this.Size = new System.Drawing.Size(224, 760);
            panelButtons = new FlowLayoutPanel();
            panelButtons.Dock = DockStyle.Top;
            panelButtons.Height = 30;
            btnSite = AddMenuButton("Site", m_ResourceManager.GetString("LM_BTN_SITE"));
            btnSearch = AddMenuButton("Search", m_ResourceManager.GetString("LM_BTN_SEARCH"));
            btnPtz = AddMenuButton("Ptz", m_ResourceManager.GetString("LM_BTN_PTZ"));
            btnSetup = AddMenuButton("Setup", m_ResourceManager.GetString("LM_BTN_SETUP"));

            panelSite = AddPage("Site");
            panelSearch = AddPage("Search");
            panelPtz = AddPage("Ptz");
            panelSetup = AddPage("Setup");
            this.Controls.Add(panelButtons);

            InitSitePage();
            InitSearchPage();
            InitPtzPage();
            InitSetupPage();
            ShowPage("Site");
        }

        private Button AddMenuButton(string strName, string strText)
        {
            Button btn = new Button();
            btn.Name = strName;
            btn.Text = strText;
            btn.Size = new System.Drawing.Size(52, 24);
            btn.Click += new EventHandler(btnMenu_Click);
            panelButtons.Controls.Add(btn);
            return btn;
        }

        private Panel AddPage(string strName)
        {
            Panel panel = new Panel();
            panel.Name = strName;
            panel.Dock = DockStyle.Fill;
            panel.Visible = false;
            this.Controls.Add(panel);
            return panel;
        }

        private void ShowPage(string strMenu)
        {
            panelSite.Visible = strMenu == "Site";
            panelSearch.Visible = strMenu == "Search";
            panelPtz.Visible = strMenu == "Ptz";
            panelSetup.Visible = strMenu == "Setup";
        }

        private void btnMenu_Click(object sender, EventArgs e)
        {
            SetBtnMenu(((Button)sender).Name);
        }

        /// <summary>
        /// Shows the page of the button strMenu ("Site", "Search", "Ptz", "Setup") and tells the
        /// main window, which switches its own view.
        /// </summary>
        public void SetBtnMenu(string strMenu)
        {
            ShowPage(strMenu);
            if (Event_btnMenuClick != null)
                Event_btnMenuClick(strMenu, EventArgs.Empty);
        }

        private void InitSitePage() { }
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
