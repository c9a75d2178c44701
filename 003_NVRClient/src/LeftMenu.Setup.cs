using System;
using System.Drawing;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// LeftMenu's setup page: the tree of the client's and each recorder's setup pages. The client
    /// node holds General and Users; each connected server's node (its text is the server name)
    /// holds the recorder's pages, the camera condition page with one node per camera. A node's Tag
    /// names its page as NVRClientMain.m_strSelectedSetup does.
    /// </summary>
    public partial class LeftMenu : UserControl
    {
        /// <summary>
        /// False while a setup page waits for a reply (MainControlEnable): clicks in the tree are
        /// ignored until it is true again.
        /// </summary>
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

        private TreeViewEx tvSetup;
        private TreeNode m_nodeClient;

        private void InitSetupPage()
        {
            tvSetup = new TreeViewEx();
            tvSetup.Name = "tvSetup";
            tvSetup.Dock = DockStyle.Fill;
            tvSetup.HideSelection = false;
            tvSetup.BackColor = Color.White;
            tvSetup.NodeMouseClick += new TreeNodeMouseClickEventHandler(tvSetup_NodeMouseClick);
            panelSetup.Controls.Add(tvSetup);

            m_nodeClient = new TreeNode(m_ResourceManager.GetString("SU_TR_COMMON"));
            m_nodeClient.Tag = "Client";
            m_nodeClient.Nodes.Add(SetupNode("SU_TR_GENERAL", "ClientGeneral"));
            m_nodeClient.Nodes.Add(SetupNode("SU_LB_USER_MAIN", "ClientUsers"));
            tvSetup.Nodes.Add(m_nodeClient);
            m_nodeClient.Expand();
        }

        private TreeNode SetupNode(string strTextKey, string strPage)
        {
            TreeNode node = new TreeNode(m_ResourceManager.GetString(strTextKey));
            node.Tag = strPage;
            return node;
        }

        private TreeNode FindSetupServerNode(Server.Server s)
        {
            foreach (TreeNode node in tvSetup.Nodes)
            {
                if (node != m_nodeClient && node.Text == s.Name)
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Expands the server's node; its page strPage ("Device", ...) becomes the selected node
        /// when it is the page the main window shows.
        /// </summary>
        public void tvSetup_ExpandAll(Server.Server s, string strPage)
        {
            if (s == null)
                return;
            TreeNode node = FindSetupServerNode(s);
            if (node == null)
                return;
            node.Expand();
            foreach (TreeNode page in node.Nodes)
            {
                if ((string)page.Tag == strPage && main.m_strSelectedSetup == strPage)
                    tvSetup.SelectedNode = page;
            }
        }

        /// <summary>
        /// Brings the tree up to the server list: one node for each connected server, shown in the
        /// list's order after the client's node, with the recorder's pages and, under the camera
        /// condition page, its cameras. The nodes of a server that is no longer connected go.
        /// </summary>
        public void tvSetup_ImageInit()
        {
            if (main == null || main.serverList == null)
                return;

            tvSetup.BeginUpdate();
            for (int i = tvSetup.Nodes.Count - 1; i >= 0; i--)
            {
                TreeNode node = tvSetup.Nodes[i];
                if (node == m_nodeClient)
                    continue;
                Server.Server s = (Server.Server)node.Tag;
                if (!main.serverList.Contains(s) || !s.bConnected)
                    tvSetup.Nodes.Remove(node);
            }

            int nIndex = 1;
            foreach (Server.Server s in main.serverList)
            {
                if (!s.bConnected)
                    continue;
                TreeNode node = FindSetupServerNode(s);
                if (node == null)
                {
                    node = new TreeNode(s.Name);
                    node.Tag = s;
                    tvSetup.Nodes.Insert(nIndex, node);
                }
                nIndex++;

                if (s.CompanyID > 0)
                {
                    // The recorder's own web page is its only setup page.
                    node.Nodes.Clear();
                    continue;
                }
                if (node.Nodes.Count == 0)
                {
                    node.Nodes.Add(SetupNode("SU_TR_DEVICE_MANAGER", "Device"));
                    node.Nodes.Add(SetupNode("SU_TR_STORAGE_MANAGER", "Storage"));
                    node.Nodes.Add(SetupNode("SU_TR_SCHEDULT_MANAGER", "Schedule"));
                    node.Nodes.Add(SetupNode("SU_TR_SYSTEM_MANAGER", "System"));
                    node.Nodes.Add(SetupNode("SU_TR_CAMERA_MAIN_SETTING", "CameraSetting"));
                    node.Nodes.Add(SetupNode("SU_TR_CAMERA_CONDITION", "CameraCondition"));
                    node.Nodes.Add(SetupNode("SU_TR_USER_MANAGER", "User"));
                }

                TreeNode nodeCondition = node.Nodes[5];
                nodeCondition.Nodes.Clear();
                if (s.cameras != null)
                {
                    foreach (Camera c in s.cameras)
                    {
                        TreeNode nodeCamera = new TreeNode(c.Name);
                        nodeCamera.Tag = "Camera";
                        nodeCondition.Nodes.Add(nodeCamera);
                    }
                }
            }
            tvSetup.EndUpdate();
        }

        /// <summary>
        /// Shown with the client's general page: the tree is brought up to date and the general
        /// page is the selected node.
        /// </summary>
        public void tvSetup_PageCheckDVR()
        {
            tvSetup_ImageInit();
            tvSetup.SelectedNode = m_nodeClient.Nodes[0];
        }

        /// <summary>
        /// Opens the page of the clicked node. A recorder's page is opened for the server of the
        /// node's top node, which becomes the selected server first, so that the main window checks
        /// that server's rights.
        /// </summary>
        private void tvSetup_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (!m_btvSetupMouseClieck || e.Button != MouseButtons.Left)
                return;

            TreeNode root = e.Node;
            while (root.Parent != null)
                root = root.Parent;
            Server.Server s = root.Tag as Server.Server;
            if (s != null)
            {
                SelectedServer = s;
                main.SelectedServer = s;
            }
            tvSetup.SelectedNode = e.Node;

            TreeViewEventArgs args = new TreeViewEventArgs(e.Node);
            string strPage = e.Node.Tag as string;
            if (e.Node == root)
            {
                if (s != null && s.CompanyID > 0 && Event_SetupCameraCondition != null)
                    Event_SetupCameraCondition(this, args);
                return;
            }

            switch (strPage)
            {
                case "ClientGeneral":
                    if (Event_SetupClientGeneral != null) Event_SetupClientGeneral(this, args);
                    break;
                case "ClientUsers":
                    if (Event_SetupClientUsers != null) Event_SetupClientUsers(this, args);
                    break;
                case "Device":
                    if (Event_SetupDeice != null) Event_SetupDeice(this, args);
                    break;
                case "Storage":
                    if (Event_SetupStorage != null) Event_SetupStorage(this, args);
                    break;
                case "Schedule":
                    if (Event_SetupSchedules != null) Event_SetupSchedules(this, args);
                    break;
                case "System":
                    if (Event_SetupNetwork != null) Event_SetupNetwork(this, args);
                    break;
                case "CameraSetting":
                    if (Event_SetupCameraSetting != null) Event_SetupCameraSetting(this, args);
                    break;
                case "Camera":
                    if (Event_SetupCameraCondition != null) Event_SetupCameraCondition(this, args);
                    break;
                case "User":
                    if (Event_SetupUser != null) Event_SetupUser(this, args);
                    break;
            }
        }
    }
}
