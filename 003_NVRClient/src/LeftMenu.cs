using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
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

        // Site 페이지: 서버 트리 (서버 노드 Tag = Server, 카메라 노드 Tag = Camera)
        private TreeViewEx tvSite;
        private Label lbTotalFps;
        private ContextMenuStrip cmsServer;
        private ToolStripMenuItem miAddServer;
        private ToolStripMenuItem miConnect;
        private ToolStripMenuItem miDisconnect;
        private ToolStripMenuItem miEdit;
        private ToolStripMenuItem miRemove;
        private ToolStripMenuItem miServerInfo;
        private ToolStripMenuItem miShowAll;
        private ToolStripMenuItem miHideAll;
        // The server the context menu was opened on (null: no server under the mouse).
        private Server.Server m_menuServer;
        // Tile places taken by the checked cameras (Camera.DisplayPos).
        private bool[] m_bDisplayIndex = new bool[64];
        // Set while the tree is changed by code, so its check and select events are not the user's.
        private bool m_bNoTreeEvent = false;

        private delegate void SafeUpdateServerStatus(Server.Server s);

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
            InitAppsMenu();
            InitSearchPage();
            InitPtzPage();
            InitSetupPage();
            InitEvents();
            ShowPage("Site");
        }

        private Button AddMenuButton(string strName, string strText)
        {
            Button btn = new Button();
            btn.Name = strName;
            btn.Text = strText;
            btn.Size = new System.Drawing.Size(52, 24);
            btn.Margin = new Padding(1);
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
        /// main window, which switches its own view. A page the logged-in user has no right to
        /// (search: a recorder account with the search right; setup: the client's setup right)
        /// is not opened.
        /// </summary>
        public void SetBtnMenu(string strMenu)
        {
            if (main != null)
            {
                if (strMenu == "Search" && !main.CheckPermission(main.curUser, USER_ATB.searchEventData))
                    return;
                if (strMenu == "Setup" && !main.CheckPermission(main.curUser, FuncName.AdminSetup))
                    return;
                if (strMenu == "Ptz" && !main.CheckPermission(main.curUser, (int)UserLevel.PTZControlEnable))
                    return;
            }
            ShowPage(strMenu);
            // The PTZ page steers the cameras of the live view, which stays (the main window's
            // live view works under "Site" only).
            if (Event_btnMenuClick != null)
                Event_btnMenuClick(strMenu == "Ptz" ? "Site" : strMenu, EventArgs.Empty);
        }

        public void btnEnable(bool bEnable)
        {
            btnSite.Enabled = bEnable;
            btnSearch.Enabled = bEnable;
            btnPtz.Enabled = bEnable;
            btnSetup.Enabled = bEnable;
        }

        #region Site page

        private void InitSitePage()
        {
            tvSite = new TreeViewEx();
            tvSite.Name = "tvSite";
            tvSite.Dock = DockStyle.Fill;
            tvSite.CheckBoxes = true;
            tvSite.HideSelection = false;
            tvSite.AfterCheck += new TreeViewEventHandler(tvSite_AfterCheck);
            tvSite.AfterSelect += new TreeViewEventHandler(tvSite_AfterSelect);

            lbTotalFps = new Label();
            lbTotalFps.Name = "lbTotalFps";
            lbTotalFps.Dock = DockStyle.Bottom;
            lbTotalFps.Height = 20;
            lbTotalFps.TextAlign = ContentAlignment.MiddleRight;

            cmsServer = new ContextMenuStrip();
            miAddServer = AddMenuItem("LM_MI_ADDSERVER");
            cmsServer.Items.Add(new ToolStripSeparator());
            miConnect = AddMenuItem("LM_MI_CON_SERVER");
            miDisconnect = AddMenuItem("LM_MI_DISCON_SERVER");
            miEdit = AddMenuItem("LM_MI_EDITSERVER");
            miRemove = AddMenuItem("LM_MI_REMOVESERVER");
            miServerInfo = AddMenuItem("LM_MI_SERV_INFO");
            cmsServer.Items.Add(new ToolStripSeparator());
            miShowAll = AddMenuItem("LM_MI_SHOWALL_CAMERA");
            miHideAll = AddMenuItem("LM_MI_HIDEALL_CAMERA");
            cmsServer.Opening += new System.ComponentModel.CancelEventHandler(cmsServer_Opening);
            tvSite.ContextMenuStrip = cmsServer;

            panelSite.Controls.Add(tvSite);
            panelSite.Controls.Add(lbTotalFps);
        }

        private ToolStripMenuItem AddMenuItem(string strKey)
        {
            ToolStripMenuItem mi = new ToolStripMenuItem(m_ResourceManager.GetString(strKey));
            mi.Name = strKey;
            mi.Click += new EventHandler(cmsServer_ItemClick);
            cmsServer.Items.Add(mi);
            return mi;
        }

        /// <summary>
        /// The menu is for the server under the mouse (or of the camera under it); without one only
        /// adding a server is offered.
        /// </summary>
        private void cmsServer_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node = tvSite.GetNodeAt(tvSite.PointToClient(Cursor.Position));
            m_menuServer = GetNodeServer(node);
            if (node != null)
            {
                m_bNoTreeEvent = true;
                tvSite.SelectedNode = node;
                m_bNoTreeEvent = false;
            }
            bool bServer = m_menuServer != null;
            miConnect.Enabled = bServer && !m_menuServer.bConnected;
            miDisconnect.Enabled = bServer && m_menuServer.bConnected;
            miEdit.Enabled = miRemove.Enabled = miServerInfo.Enabled = bServer;
            miShowAll.Enabled = miHideAll.Enabled = bServer && m_menuServer.cameras != null;
        }

        private void cmsServer_ItemClick(object sender, EventArgs e)
        {
            Server.Server s = m_menuServer;
            if (sender == miAddServer)
                menuAddServer();
            if (s == null)
                return;

            if (sender == miConnect)
            {
                // A connect the user asks for is made at once, also for a server that is not
                // connected automatically.
                s.bUserDisconnect = false;
                s.TryConnect = 0;
                main.netCmd.Init_RelayServerOne(s);
            }
            else if (sender == miDisconnect)
            {
                // Not connected again automatically until the user connects it.
                s.bUserDisconnect = true;
                main.netCmd.Close_RelayServerOne(s);
            }
            else if (sender == miEdit)
            {
                EditServer(s);
            }
            else if (sender == miRemove)
            {
                RemoveServer(s);
            }
            else if (sender == miServerInfo)
            {
                ShowServerInfo(s);
            }
            else if (sender == miShowAll || sender == miHideAll)
            {
                TreeNode sn = FindServerNode(s);
                if (sn != null)
                    CheckServerNode(sn, sender == miShowAll);
            }
        }

        private void ShowServerInfo(Server.Server s)
        {
            System.Resources.ResourceManager res = m_ResourceManager;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(res.GetString("SF_LB_NAME") + " : " + s.Name);
            sb.AppendLine(res.GetString("SF_LB_MODELNAME") + " : " + s.ModelName);
            sb.AppendLine(res.GetString("SF_LB_IP") + " : " + s.IP);
            sb.AppendLine(res.GetString("SF_LB_PORT") + " : " + s.Port);
            sb.AppendLine(res.GetString("SF_LB_HTTPPORT") + " : " + s.WebPort);
            sb.AppendLine(res.GetString("SF_LB_ID") + " : " + s.ServerID);
            sb.AppendLine(res.GetString("SF_LB_CONNECTED") + " : " + (s.bConnected ? "O" : "X"));
            sb.AppendLine(res.GetString("SU_LB_CAMERA_INFO") + " : " + (s.cameras == null ? 0 : s.cameras.Count));
            TopMostMessageBox.Show(sb.ToString(), res.GetString("LM_MI_SERV_INFO"));
        }

        private Server.Server GetNodeServer(TreeNode node)
        {
            if (node == null)
                return null;
            if (node.Tag is Server.Server)
                return (Server.Server)node.Tag;
            if (node.Tag is Camera)
                return ((Camera)node.Tag).server;
            return null;
        }

        private TreeNode FindServerNode(Server.Server s)
        {
            foreach (TreeNode sn in tvSite.Nodes)
            {
                if (sn.Tag == s)
                    return sn;
            }
            return null;
        }

        private TreeNode FindCameraNode(Camera c)
        {
            if (c == null)
                return null;
            TreeNode sn = FindServerNode(c.server);
            if (sn == null)
                return null;
            foreach (TreeNode cn in sn.Nodes)
            {
                if (cn.Tag == c)
                    return cn;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the tree from the server list. Checked cameras of servers no longer in the
        /// list are unchecked.
        /// </summary>
        public void InitServerList(List<Server.Server> list)
        {
            if (SelectedCameras == null)
                SelectedCameras = new List<Camera>();

            bool bChanged = false;
            foreach (Camera c in SelectedCameras.ToArray())
            {
                if (list == null || !list.Contains(c.server))
                    bChanged |= CheckCamera(c, false);
            }
            if (SelectedServer != null && (list == null || !list.Contains(SelectedServer)))
                SelectedServer = null;

            m_bNoTreeEvent = true;
            tvSite.BeginUpdate();
            tvSite.Nodes.Clear();
            if (list != null)
            {
                foreach (Server.Server s in list)
                {
                    TreeNode sn = new TreeNode(s.Name);
                    sn.Tag = s;
                    tvSite.Nodes.Add(sn);
                    FillServerNode(sn, s.cameras);
                }
            }
            tvSite.EndUpdate();
            m_bNoTreeEvent = false;

            if (bChanged)
                RaiseCameraSelected(false);
        }

        /// <summary>
        /// The server's camera nodes, from the cameras the recorder user may see (s.cameras holds
        /// only those). A checked camera stays checked when the list is read again.
        /// </summary>
        public void SetCameras(List<Camera> cameras, Server.Server s)
        {
            if (s == null)
                return;
            if (SelectedCameras == null)
                SelectedCameras = new List<Camera>();

            TreeNode sn = FindServerNode(s);
            if (sn == null)
            {
                sn = new TreeNode(s.Name);
                sn.Tag = s;
                tvSite.Nodes.Add(sn);
            }

            // A camera read again is a new object: it takes the place of the old one in the
            // selection and keeps its tile. One that is gone is unchecked.
            bool bChanged = false;
            foreach (Camera old in SelectedCameras.ToArray())
            {
                if (old.server != s || (cameras != null && cameras.Contains(old)))
                    continue;
                Camera cam = null;
                if (cameras != null)
                    cam = cameras.Find(c => c.No == old.No);
                if (cam == null)
                {
                    CheckCamera(old, false);
                }
                else
                {
                    cam.DisplayPos = old.DisplayPos;
                    SelectedCameras[SelectedCameras.IndexOf(old)] = cam;
                }
                bChanged = true;
            }
            if (FocusedCamera != null && FocusedCamera.server == s && (cameras == null || !cameras.Contains(FocusedCamera)))
                FocusedCamera = null;

            m_bNoTreeEvent = true;
            FillServerNode(sn, cameras);
            m_bNoTreeEvent = false;

            if (bChanged && main != null && main.curMenu == "Site")
                RaiseCameraSelected(false);
        }

        private void FillServerNode(TreeNode sn, List<Camera> cameras)
        {
            Server.Server s = (Server.Server)sn.Tag;
            sn.Nodes.Clear();
            if (cameras != null)
            {
                foreach (Camera c in cameras)
                {
                    TreeNode cn = new TreeNode(c.Name);
                    cn.Tag = c;
                    cn.Checked = SelectedCameras.Contains(c);
                    sn.Nodes.Add(cn);
                }
            }
            UpdateNodeStatus(sn, s);
            sn.Expand();
        }

        private void UpdateNodeStatus(TreeNode sn, Server.Server s)
        {
            sn.Text = s.Name;
            sn.ForeColor = s.bConnected ? Color.Black : Color.Gray;
            bool bAll = sn.Nodes.Count > 0;
            foreach (TreeNode cn in sn.Nodes)
            {
                Camera c = (Camera)cn.Tag;
                cn.Text = c.Name;
                cn.ForeColor = s.bConnected && c.Connected ? Color.Black : Color.Gray;
                bAll &= cn.Checked;
            }
            sn.Checked = bAll;
        }

        /// <summary>
        /// Shows whether the server is connected (black) or not (gray). Called from the SDK's
        /// threads too.
        /// </summary>
        public void UpdateServerStatus(Server.Server s)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SafeUpdateServerStatus(UpdateServerStatus), new object[] { s });
                return;
            }
            TreeNode sn = FindServerNode(s);
            if (sn == null)
                return;
            m_bNoTreeEvent = true;
            UpdateNodeStatus(sn, s);
            m_bNoTreeEvent = false;
        }

        /// <summary>
        /// The server's address or port changed on the recorder (network setup): the server list
        /// keeps it, and the server is connected again there.
        /// </summary>
        public void ChangeServerInfo(Server.Server s)
        {
            SaveServerList();
            UpdateServerStatus(s);
            if (s.bConnected)
                main.netCmd.Close_RelayServerOne(s);
            s.TryConnect = 0;
            main.bDoConnectServer = true;
        }

        private void tvSite_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (m_bNoTreeEvent || e.Node == null)
                return;
            SelectedServer = GetNodeServer(e.Node);
            if (e.Node.Tag is Camera)
            {
                FocusedCamera = (Camera)e.Node.Tag;
                if (Event_CameraFocused != null)
                    Event_CameraFocused(FocusedCamera, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A checked camera is shown in the live view at the first free tile; checking a server
        /// checks all its cameras.
        /// </summary>
        private void tvSite_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (m_bNoTreeEvent || e.Node == null)
                return;
            SelectedServer = GetNodeServer(e.Node);
            if (e.Node.Tag is Server.Server)
            {
                CheckServerNode(e.Node, e.Node.Checked);
                return;
            }

            Camera c = (Camera)e.Node.Tag;
            if (!CheckCamera(c, e.Node.Checked) && e.Node.Checked && !SelectedCameras.Contains(c))
            {
                m_bNoTreeEvent = true;
                e.Node.Checked = false;
                m_bNoTreeEvent = false;
                TopMostMessageBox.Show(m_ResourceManager.GetString("MSG_OVER_MAX_CHANNEL"));
            }
            m_bNoTreeEvent = true;
            UpdateNodeStatus(e.Node.Parent, (Server.Server)e.Node.Parent.Tag);
            m_bNoTreeEvent = false;
            RaiseCameraSelected(true);
        }

        /// <summary>
        /// Checks or unchecks every camera of the server (show all / hide all).
        /// </summary>
        private void CheckServerNode(TreeNode sn, bool bCheck)
        {
            bool bFull = false;
            m_bNoTreeEvent = true;
            foreach (TreeNode cn in sn.Nodes)
            {
                if (CheckCamera((Camera)cn.Tag, bCheck) || !bCheck)
                    cn.Checked = bCheck;
                else if (!SelectedCameras.Contains((Camera)cn.Tag))
                    bFull = true;
            }
            UpdateNodeStatus(sn, (Server.Server)sn.Tag);
            m_bNoTreeEvent = false;
            if (bFull)
                TopMostMessageBox.Show(m_ResourceManager.GetString("MSG_OVER_MAX_CHANNEL"));
            RaiseCameraSelected(true);
        }

        /// <summary>
        /// Adds the camera to the selection at its DisplayPos when that tile is free, else at the
        /// first free tile, or takes it out and frees its tile. False when nothing changed (already
        /// so, or every tile taken).
        /// </summary>
        private bool CheckCamera(Camera c, bool bCheck)
        {
            int nMax = Math.Min(m_bDisplayIndex.Length, main != null ? main.MAX_LIVE_CH : m_bDisplayIndex.Length);
            if (bCheck)
            {
                if (SelectedCameras.Contains(c))
                    return false;
                int pos = c.DisplayPos;
                if (pos < 0 || pos >= nMax || m_bDisplayIndex[pos])
                    pos = Array.IndexOf(m_bDisplayIndex, false, 0, nMax);
                if (pos < 0)
                    return false;
                c.DisplayPos = pos;
                m_bDisplayIndex[pos] = true;
                SelectedCameras.Add(c);
                return true;
            }
            if (!SelectedCameras.Remove(c))
                return false;
            ResetDisplayIndex(c.DisplayPos);
            c.DisplayPos = -1;
            return true;
        }

        /// <summary>
        /// Tells the main window the checked cameras changed; bSave keeps them as the last screen
        /// (the user's own choice).
        /// </summary>
        private void RaiseCameraSelected(bool bSave)
        {
            if (Event_CameraSelected != null)
                Event_CameraSelected(this, EventArgs.Empty);
            if (bSave && main != null)
                main.SaveLastScreen();
        }

        /// <summary>
        /// Checks or unchecks every camera; the main window, which calls it when it changes page,
        /// updates the views itself.
        /// </summary>
        public void TreeViewCamera_CheckAll(bool bCheck)
        {
            if (SelectedCameras == null)
                SelectedCameras = new List<Camera>();
            if (!bCheck)
            {
                foreach (Camera c in SelectedCameras)
                    c.DisplayPos = -1;
                SelectedCameras.Clear();
                Array.Clear(m_bDisplayIndex, 0, m_bDisplayIndex.Length);
            }
            m_bNoTreeEvent = true;
            foreach (TreeNode sn in tvSite.Nodes)
            {
                foreach (TreeNode cn in sn.Nodes)
                {
                    if (bCheck)
                        CheckCamera((Camera)cn.Tag, true);
                    cn.Checked = SelectedCameras.Contains((Camera)cn.Tag);
                }
                UpdateNodeStatus(sn, (Server.Server)sn.Tag);
            }
            m_bNoTreeEvent = false;
        }

        /// <summary>
        /// The server's cameras leave the live view (it was disconnected): they are unchecked and
        /// their tiles freed. The last screen keeps them, so they come back when it is loaded
        /// again after the server reconnects.
        /// </summary>
        public void ClearCameraDisplayIndex(Server.Server s)
        {
            if (SelectedCameras == null)
                return;
            foreach (Camera c in SelectedCameras.ToArray())
            {
                if (c.server == s)
                    CheckCamera(c, false);
            }
            TreeNode sn = FindServerNode(s);
            if (sn == null)
                return;
            m_bNoTreeEvent = true;
            foreach (TreeNode cn in sn.Nodes)
                cn.Checked = false;
            UpdateNodeStatus(sn, s);
            m_bNoTreeEvent = false;
        }

        public void SetDisplayIndex(int nIndex)
        {
            if (nIndex >= 0 && nIndex < m_bDisplayIndex.Length)
                m_bDisplayIndex[nIndex] = true;
        }

        public void ResetDisplayIndex(int nIndex)
        {
            if (nIndex >= 0 && nIndex < m_bDisplayIndex.Length)
                m_bDisplayIndex[nIndex] = false;
        }

        /// <summary>
        /// The focused camera of the live view, selected in the tree without raising
        /// Event_CameraFocused again; the PTZ page controls it.
        /// </summary>
        public void SetFocusedCamera(Camera c)
        {
            FocusedCamera = c;
            SetPtzCamera(c);
            m_bNoTreeEvent = true;
            tvSite.SelectedNode = FindCameraNode(c);
            m_bNoTreeEvent = false;
        }

        /// <summary>
        /// The cameras and their tiles as "server:No:tile," each (the tile of the second window
        /// with bMulti); LoadLastScreen reads it back.
        /// </summary>
        public string GetMultiCameraString(List<Camera> cameras, bool bMulti)
        {
            StringBuilder sb = new StringBuilder();
            if (cameras == null)
                return "";
            foreach (Camera c in cameras)
            {
                if (c.server != null)
                    sb.Append(c.server.Name + ":" + c.No + ":" + (bMulti ? c.DisplayPos2nd : c.DisplayPos) + ",");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Checks the cameras of the last screen (GetMultiCameraString) at their tiles and unchecks
        /// the others. Cameras of servers that have not listed them yet follow when it is loaded
        /// again, after their server's cameras are read.
        /// </summary>
        public void LoadLastScreen(LastScreen last)
        {
            if (last == null || main == null || main.serverList == null)
                return;
            if (SelectedCameras == null)
                SelectedCameras = new List<Camera>();

            List<Camera> cameras = new List<Camera>();
            List<int> positions = new List<int>();
            foreach (string strItem in (last.Cameras ?? "").Split(','))
            {
                // The server name comes first and may hold ':', so the numbers are read from the end.
                int n2 = strItem.LastIndexOf(':');
                int n1 = n2 > 0 ? strItem.LastIndexOf(':', n2 - 1) : -1;
                int no, pos;
                if (n1 <= 0 || !int.TryParse(strItem.Substring(n1 + 1, n2 - n1 - 1), out no) || !int.TryParse(strItem.Substring(n2 + 1), out pos))
                    continue;
                string strServer = strItem.Substring(0, n1);
                foreach (Server.Server s in main.serverList)
                {
                    if (s.Name == strServer && s.cameras != null)
                    {
                        Camera c = s.cameras.Find(x => x.No == no);
                        if (c != null && !cameras.Contains(c))
                        {
                            cameras.Add(c);
                            positions.Add(pos);
                        }
                    }
                }
            }

            bool bChanged = false;
            foreach (Camera c in SelectedCameras.ToArray())
            {
                if (!cameras.Contains(c))
                    bChanged |= CheckCamera(c, false);
            }
            for (int i = 0; i < cameras.Count; i++)
            {
                if (SelectedCameras.Contains(cameras[i]))
                    continue;
                cameras[i].DisplayPos = positions[i];
                bChanged |= CheckCamera(cameras[i], true);
            }

            m_bNoTreeEvent = true;
            foreach (TreeNode sn in tvSite.Nodes)
            {
                foreach (TreeNode cn in sn.Nodes)
                    cn.Checked = SelectedCameras.Contains((Camera)cn.Tag);
                UpdateNodeStatus(sn, (Server.Server)sn.Tag);
            }
            m_bNoTreeEvent = false;

            if (bChanged)
                RaiseCameraSelected(false);
        }

        public void SetTotalFPS(string strFps)
        {
            lbTotalFps.Text = strFps;
        }

        /// <summary>
        /// The local server of an embedded recorder shows all its cameras while none is checked.
        /// </summary>
        public void InitLocalServer(Server.Server s)
        {
            if (SelectedCameras == null || SelectedCameras.Exists(c => c.server == s))
                return;
            TreeNode sn = FindServerNode(s);
            if (sn != null)
                CheckServerNode(sn, true);
        }

        #endregion

        #region Server list

        /// <summary>
        /// The server dialog for a new server.
        /// </summary>
        public void menuAddServer()
        {
            if (main.serverList.Count >= main.MAX_SERVER)
            {
                TopMostMessageBox.Show(m_ResourceManager.GetString("MSG32"));
                return;
            }
            EditServer(null);
        }

        /// <summary>
        /// The server dialog for s (null: a new server). What it keeps goes into the server list
        /// and the user's account for the server (the ID and password it connects with), both
        /// saved; the dialog closes the server's link when it changes it, and the server is
        /// connected (again) on the next timer tick.
        /// </summary>
        private void EditServer(Server.Server s)
        {
            string strOldName = s == null ? null : s.Name;
            int nCount = main.serverList.Count;
            sf = new Server.ServerForm(strOldName);
            sf.SetServerList(main.serverList, strOldName);
            DialogResult result = sf.ShowDialog(main);
            bool bReconnect = sf.bReconnect;
            sf.Dispose();
            sf = null;

            if (result == DialogResult.OK)
            {
                if (s == null && main.serverList.Count > nCount)
                    s = main.serverList[main.serverList.Count - 1];
                if (s != null)
                {
                    ServerAccount sa = null;
                    foreach (ServerAccount a in main.curUser.ServerAccounts)
                    {
                        if (a.Name == (strOldName ?? s.Name))
                            sa = a;
                    }
                    if (sa == null)
                    {
                        sa = new ServerAccount();
                        main.curUser.ServerAccounts.Add(sa);
                    }
                    sa.Name = s.Name;
                    sa.ID = s.ServerID;
                    sa.PW = s.ServerPW;
                    // New login details get a new try, also after a refused one.
                    if (bReconnect)
                        s.IsAuthReject = false;
                    s.TryConnect = 0;
                    main.SaveClientUserList();
                    SaveServerList();
                    if (strOldName != null && strOldName != s.Name)
                        RenameLastScreen(strOldName, s.Name);
                    InitServerList(main.serverList);
                }
            }
            main.bDoConnectServer = true;
        }

        /// <summary>
        /// Asks, then takes the server out of the live view, disconnects it and removes it from the
        /// server list and the user's accounts. The local server stays.
        /// </summary>
        private void RemoveServer(Server.Server s)
        {
            if (s.Name == main.mainServer)
            {
                TopMostMessageBox.Show(m_ResourceManager.GetString("MSG_LOCALSERVER"));
                return;
            }
            if (TopMostMessageBox.Show(m_ResourceManager.GetString("MSG35"), "NVRClient", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            s.bUserDisconnect = true;
            main.serverList.Remove(s);
            InitServerList(main.serverList);
            main.netCmd.Close_RelayServerOne(s);
            main.curUser.ServerAccounts.RemoveAll(a => a.Name == s.Name);
            if (main.SelectedServer == s)
                main.SelectedServer = main.serverList.Count > 0 ? main.serverList[0] : null;
            main.SaveClientUserList();
            SaveServerList();
            main.SaveLastScreen();
        }

        private void SaveServerList()
        {
            Server.ServerXml xml = new Server.ServerXml();
            xml.Init(main.curUser.ID);
            xml.SaveServerList(main.serverList);
        }

        /// <summary>
        /// The last screen names the cameras by server name: a renamed server keeps its cameras.
        /// </summary>
        private void RenameLastScreen(string strOldName, string strNewName)
        {
            LastScreen last = main.setup.lastScreen;
            if (last == null || string.IsNullOrEmpty(last.Cameras))
                return;
            StringBuilder sb = new StringBuilder();
            foreach (string strItem in last.Cameras.Split(','))
            {
                if (strItem.StartsWith(strOldName + ":") && strItem.IndexOf(':', strOldName.Length + 1) > 0)
                    sb.Append(strNewName + strItem.Substring(strOldName.Length) + ",");
                else if (strItem != "")
                    sb.Append(strItem + ",");
            }
            main.SaveLastScreen(last.ViewInterval, last.ViewIndex, sb.ToString());
        }

        #endregion

        #region Search page play buttons, second live window

        /// <summary>
        /// The play buttons of the search page (LeftMenu.Search.cs) that the server of the
        /// selected cameras supports.
        /// </summary>
        public void DisableControl(int cid)
        {
            playControls.DisableControl(cid);
        }

        /// <summary>
        /// Playback stopped by itself (end of the recording).
        /// </summary>
        public void SetStop()
        {
            SetControlStop();
        }

        public void SetControlStop()
        {
            playControls.SetControlStop();
        }

        public void SetRecvData(object sender, EventArgs e)
        {
            if (multiForm != null)
                multiForm.SetRecvData(sender, e);
        }

        public void SetRecvVideoData(object sender, EventArgs e)
        {
            if (multiForm != null)
                multiForm.SetRecvVideoData(sender, e);
        }

        public void SeRecvAudioData(object sender, EventArgs e)
        {
            if (multiForm != null)
                multiForm.SeRecvAudioData(sender, e);
        }

        #endregion

        /// <summary>
        /// On closing: the server dialog and the second live window close, the selection is
        /// dropped.
        /// </summary>
        public void Free()
        {
            if (sf != null)
                sf.Close();
            if (multiForm != null)
                multiForm.Close();
            multiForm = null;
            if (SelectedCameras != null)
                SelectedCameras.Clear();
            Array.Clear(m_bDisplayIndex, 0, m_bDisplayIndex.Length);
        }
    }
}
