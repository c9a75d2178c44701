/*
 * Runs the playback search page of the left menu: a check-box tree of the connected servers'
 * cameras above the PlayControls calendar and buttons. The tree is refilled each time the page
 * becomes visible. Checking nodes sets SelectedCameras and SelectedServer, capped at
 * main.MAX_SEARCH_CH, and is announced through Event_CameraSelected. PlayControls' own events are
 * passed on through this class's events, and the calendar methods only hand their calls to it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// LeftMenu's search page: the cameras of the connected servers to play back, the calendar and
    /// the play buttons (PlayControls).
    /// </summary>
    public partial class LeftMenu : UserControl
    {
        public event EventHandler Event_DaySelected;
        public event EventHandler Event_MonthChanged;
        public event EventHandler Event_btnPlayControl;

        private TreeView tvSearch;
        private PlayControls playControls;
        /// <summary>
        /// Set while the page checks or unchecks nodes itself, so that no selection is sent.
        /// </summary>
        private bool m_bSearchTreeUpdate;

        /// <summary>
        /// Must run once before the page is used, since every other method here works on tvSearch
        /// and playControls.
        /// </summary>
        private void InitSearchPage()
        {
            tvSearch = new TreeView();
            tvSearch.Name = "tvSearch";
            tvSearch.CheckBoxes = true;
            tvSearch.Dock = DockStyle.Fill;
            tvSearch.AfterCheck += new TreeViewEventHandler(tvSearch_AfterCheck);

            playControls = new PlayControls();
            playControls.Name = "playControls";
            playControls.Dock = DockStyle.Bottom;
            // The relays keep PlayControls as the sender and do nothing while no one has
            // subscribed to this class's event.
            playControls.Event_DaySelected += delegate(object sender, EventArgs e) { if (Event_DaySelected != null) Event_DaySelected(sender, e); };
            playControls.Event_MonthChanged += delegate(object sender, EventArgs e) { if (Event_MonthChanged != null) Event_MonthChanged(sender, e); };
            playControls.Event_btnPlayControl += delegate(object sender, EventArgs e) { if (Event_btnPlayControl != null) Event_btnPlayControl(sender, e); };
            // 스킨 이미지가 없을 때 버튼 구별용
            string[,] captions = { { "btnSlow", "Slow" }, { "btnBack", "Back" }, { "btnStop", "Stop" }, { "btnPlay", "Play" },
                                   { "btnFast", "Fast" }, { "btnPrev", "-1s" }, { "btnNextS", "Step" }, { "btnNext", "+1s" } };
            for (int i = 0; i < captions.GetLength(0); i++)
            {
                // Buttons are looked up by name among PlayControls' direct child controls; a name
                // not found gives null and the next line throws.
                Control btn = playControls.Controls[captions[i, 0]];
                btn.Text = captions[i, 1];
                btn.Font = new System.Drawing.Font(btn.Font.FontFamily, 7F);
            }

            // The fill-docked tree is added first so that PlayControls, docked before it, keeps
            // its height at the bottom and the tree takes the rest.
            panelSearch.Controls.Add(tvSearch);
            panelSearch.Controls.Add(playControls);
            panelSearch.VisibleChanged += new EventHandler(panelSearch_VisibleChanged);
        }

        private void panelSearch_VisibleChanged(object sender, EventArgs e)
        {
            // The nodes are rebuilt, and so start unchecked, every time the page is shown.
            if (panelSearch.Visible)
                FillSearchTree();
        }

        /// <summary>
        /// One node per connected server, with its cameras under it.
        /// </summary>
        private void FillSearchTree()
        {
            // Before the main window or its server list exists this does nothing.
            if (main == null || main.serverList == null)
                return;
            m_bSearchTreeUpdate = true;
            tvSearch.BeginUpdate();
            tvSearch.Nodes.Clear();
            foreach (Server.Server s in main.serverList)
            {
                // Servers that are disconnected or have no camera list get no node.
                if (!s.bConnected || s.cameras == null)
                    continue;
                TreeNode serverNode = tvSearch.Nodes.Add(s.Name);
                serverNode.Tag = s;
                foreach (Camera c in s.cameras)
                {
                    // Camera 3 named "Door" shows as "3. Door"; the Tag is what
                    // tvSearch_AfterCheck reads back.
                    TreeNode node = serverNode.Nodes.Add(string.Format("{0}. {1}", c.No, c.Name));
                    node.Tag = c;
                }
                serverNode.Expand();
            }
            tvSearch.EndUpdate();
            m_bSearchTreeUpdate = false;
        }

        /// <summary>
        /// A server node checks or unchecks its cameras; the checked cameras, up to the search
        /// channels, become the selection.
        /// </summary>
        private void tvSearch_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Setting node.Checked below raises AfterCheck again; the flag makes those nested
            // calls return at once.
            if (m_bSearchTreeUpdate)
                return;
            m_bSearchTreeUpdate = true;
            if (e.Node.Tag is Server.Server)
            {
                // Checking a single camera does not change its server node's box.
                foreach (TreeNode node in e.Node.Nodes)
                    node.Checked = e.Node.Checked;
            }

            List<Camera> cameras = new List<Camera>();
            // Cameras are taken in tree order, so the cap keeps the first ones. With MAX_SEARCH_CH
            // 4 and a checked server of six cameras, cameras 1-4 stay checked and 5-6 are
            // unchecked again.
            foreach (TreeNode serverNode in tvSearch.Nodes)
            {
                foreach (TreeNode node in serverNode.Nodes)
                {
                    if (!node.Checked)
                        continue;
                    if (cameras.Count >= main.MAX_SEARCH_CH)
                        node.Checked = false;
                    else
                        cameras.Add((Camera)node.Tag);
                }
            }
            m_bSearchTreeUpdate = false;

            SelectedCameras = cameras;
            // The first selected camera decides the server; with no camera there is none.
            SelectedServer = (cameras.Count > 0) ? cameras[0].server : null;
            if (Event_CameraSelected != null)
                Event_CameraSelected(this, e);
        }

        /// <summary>
        /// Unchecks a camera whose server went away, without a new selection.
        /// </summary>
        public void ClearSearchNode(Camera c)
        {
            m_bSearchTreeUpdate = true;
            foreach (TreeNode serverNode in tvSearch.Nodes)
            {
                foreach (TreeNode node in serverNode.Nodes)
                {
                    if (node.Tag == c)
                        node.Checked = false;
                }
            }
            // Only c is taken out of SelectedCameras; Event_CameraSelected is not raised.
            SelectedCameras.Remove(c);
            m_bSearchTreeUpdate = false;
        }

        public void MarkingCalendar(int nYear, int nMonth, byte[] byDay)
        {
            // byDay goes to PlayControls unchanged.
            playControls.MarkingCalendar(nYear, nMonth, byDay);
        }

        public void SelectDate(DateTime dt)
        {
            playControls.SelectDate(dt);
        }

        public void ResetCalendar()
        {
            playControls.ResetCalendar();
        }

        public void ClearSelectionCalendar()
        {
            playControls.ClearSelectionCalendar();
        }

        /// <summary>
        /// Leaving the search: no camera stays checked or selected.
        /// </summary>
        public void ClearTvSearch()
        {
            m_bSearchTreeUpdate = true;
            tvSearch.Nodes.Clear();
            m_bSearchTreeUpdate = false;
            // A new empty list replaces SelectedCameras instead of clearing the old one, and no
            // event is raised.
            SelectedCameras = new List<Camera>();
        }
    }
}
