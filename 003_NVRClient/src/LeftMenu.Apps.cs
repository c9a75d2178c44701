using System;
using System.Drawing;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// The Site page's camera menu item that plays the camera's recordings in InstantPlayer.
    /// </summary>
    public partial class LeftMenu
    {
        private ToolStripMenuItem miInstantPlayer;
        // The camera the menu was opened on.
        private Camera m_menuPlayCamera;

        private void InitAppsMenu()
        {
            miInstantPlayer = new ToolStripMenuItem(m_ResourceManager.GetString("LM_MI_INSTANTPLAYER"));
            miInstantPlayer.Name = "LM_MI_INSTANTPLAYER";
            miInstantPlayer.Click += new EventHandler(miInstantPlayer_Click);
            cmsServer.Items.Add(new ToolStripSeparator());
            cmsServer.Items.Add(miInstantPlayer);
            cmsServer.Opening += new System.ComponentModel.CancelEventHandler(cmsServer_AppsOpening);
        }

        private void cmsServer_AppsOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode node = tvSite.GetNodeAt(tvSite.PointToClient(Cursor.Position));
            m_menuPlayCamera = node != null ? node.Tag as Camera : null;
            miInstantPlayer.Enabled = main != null && m_menuPlayCamera != null;
        }

        private void miInstantPlayer_Click(object sender, EventArgs e)
        {
            PlayCamera(m_menuPlayCamera);
        }

        /// <summary>
        /// The camera's recordings in InstantPlayer, its window at the mouse (LM_MI_INSTANTPLAYER).
        /// </summary>
        public void PlayCamera(Camera c)
        {
            if (c == null || c.server == null)
                return;
            Point p = Cursor.Position;
            main.RunInstantPlayer(string.Format("{0};{1};{2};{3}", c.server.Name, c.Name, p.X, p.Y));
        }
    }
}
