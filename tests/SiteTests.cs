/*
 * Drives the client's Site page through its own controls, the way a user would. Each test adds a
 * server by opening the server dialog and filling it in. It then waits for the connection and the
 * camera nodes in the tree, uses the tree's context menu, and removes the server again in a
 * finally block. WithDialog holds this together: the show action blocks while a modal window is
 * open, and meanwhile a WinForms timer hands each open window to a callback such as Fill or
 * ClickYes. Work on controls goes through m_client.Run, and conditions are polled with
 * m_client.WaitUntil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using NVRClient;
using NVRClient.Server;
using Xunit;

/// <summary>
/// The Site page: servers added, edited and removed through the server dialog and the tree's menu,
/// connected to the recorder stand-ins, and their cameras in the tree. Every test removes the
/// servers it added.
/// </summary>
[Collection("Client")]
public class SiteTests
{
    readonly ClientFixture m_client;

    public SiteTests(ClientFixture client)
    {
        m_client = client;
        // Every test starts with the first listed server connected, waiting up to 30 for it; the
        // rename test restores this state in its finally block.
        m_client.WaitUntil(() => Main.serverList.Count > 0 && Main.serverList[0].bConnected, 30);
    }

    NVRClientMain Main { get { return m_client.Main; } }

    /// <summary>
    /// The tree is found by control name, searching nested controls; indexing [0] throws if no
    /// control named tvSite exists.
    /// </summary>
    TreeView Tree { get { return (TreeView)Main.leftMenu1.Controls.Find("tvSite", true)[0]; } }

    Server Find(string name)
    {
        return Main.serverList.FirstOrDefault(s => s.Name == name);
    }

    TreeNode Node(string name)
    {
        // Only top-level nodes, one per server, are searched, and camera nodes hang below them; a
        // missing server gives null, which the removal checks rely on.
        return Tree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == name);
    }

    /// <summary>
    /// Runs show (which opens a modal window) while a timer hands each window that opens to act.
    /// </summary>
    static void WithDialog(Action show, Func<Form, bool> act)
    {
        // The timer ticks every 200 ms, so 150 ticks is the 30 s limit.
        int ticks = 0;
        Timer timer = new Timer();
        timer.Interval = 200;
        timer.Tick += delegate
        {
            // A window left open after 30 s is closed, and the test fails.
            ticks++;
            // The open forms are copied with ToList because act may close a form while the
            // collection is being walked; returning after the first form that act handles limits
            // each tick to one window.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (ticks > 150 && f.Modal)
                    f.Close();
                else if (f.Visible && act(f))
                    return;
            }
        };
        // The timer must start before show, because show does not return until the modal window
        // closes; the modal loop keeps pumping messages, so the ticks still run.
        timer.Start();
        show();
        timer.Stop();
        // A forced close leaves ticks above 150, so this assert fails the test.
        Assert.True(ticks <= 150, "a window stayed open");
    }

    /// <summary>
    /// Fills the server dialog and clicks its Add/Save button; a blank value leaves the field.
    /// </summary>
    static Func<Form, bool> Fill(string name, string ip, string model, string id, string pw)
    {
        return f =>
        {
            // Returning false lets WithDialog offer the other open forms, and the same form again
            // on a later tick.
            if (!(f is ServerForm))
                return false;
            if (model != null)
                ((ComboBox)f.Controls["cbBoxCompany"]).SelectedItem = model;
            // Each entry maps a text box's control name to its new value, and a null value skips
            // that box.
            foreach (KeyValuePair<string, string> kv in new Dictionary<string, string>() { { "tbName", name }, { "tbIP", ip }, { "tbServerID", id }, { "tbServerPW", pw } })
            {
                if (kv.Value != null)
                    f.Controls[kv.Key].Text = kv.Value;
            }
            ((Button)f.Controls["btnAdd"]).PerformClick();
            return true;
        };
    }

    Server Add(string name, string ip, string model, string id, string pw)
    {
        // Find returns null if the dialog added no server with this name.
        m_client.Run(() => WithDialog(() => Main.leftMenu1.menuAddServer(), Fill(name, ip, model, id, pw)));
        return m_client.Run(() => Find(name));
    }

    /// <summary>
    /// Opens the tree's menu over the server's node, as a right click does, and clicks the item.
    /// </summary>
    void MenuClick(string server, string item, Func<Form, bool> dialog)
    {
        m_client.Run(() =>
        {
            TreeNode node = Node(server);
            // The point is 5 px inside the node's left edge at half its height, and the cursor is
            // moved there as a right click would leave it.
            System.Drawing.Point p = new System.Drawing.Point(node.Bounds.X + 5, node.Bounds.Y + node.Bounds.Height / 2);
            Cursor.Position = Tree.PointToScreen(p);
            ContextMenuStrip menu = Tree.ContextMenuStrip;
            menu.Show(Tree, p);
            ToolStripItem mi = menu.Items[item];
            // Enabled is read while the menu is open, and the menu is closed before the click, so
            // no menu is left showing when the item's dialog opens.
            bool enabled = mi.Enabled;
            menu.Close();
            Assert.True(enabled, item + " disabled");
            // A null dialog becomes a callback that never acts, so a window opened by the click is
            // closed at the limit and the test fails.
            WithDialog(() => mi.PerformClick(), dialog ?? (f => false));
        });
    }

    static bool ClickYes(Form f)
    {
        // Mono's message box gives its buttons no DialogResult.
        Button yes = f.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == DialogResult.Yes || b.Text.Replace("&", "") == "Yes");
        if (yes == null)
            return false;
        yes.PerformClick();
        return true;
    }

    void Remove(params string[] names)
    {
        foreach (string name in names)
        {
            // Servers not in the list are skipped, so a finally block can call Remove after the
            // test already removed the server, or for a name that was never added.
            if (m_client.Run(() => Find(name)) != null)
                MenuClick(name, "LM_MI_REMOVESERVER", ClickYes);
        }
    }

    [Fact]
    public void AddedRelayServerConnectsListsItsCamerasAndShowsTheChecked()
    {
        // The saved camera string is restored in the finally block.
        string last = m_client.Run(() => Main.setup.lastScreen.Cameras);
        m_client.Run(() =>
        {
            // Clearing and saving first means the later camera string holds only this test's
            // entries.
            Main.leftMenu1.TreeViewCamera_CheckAll(false);
            Main.SaveLastScreen();
        });
        try
        {
            Server s = Add("T5Relay", "127.0.0.2", "NVR", "root", "admin");
            Assert.Equal(0, s.CompanyID);
            m_client.WaitUntil(() => s.bConnected && Node("T5Relay").Nodes.Count == 8, 30);
            Assert.Equal("Entrance", Node("T5Relay").Nodes[0].Text);
            // 1204: the resolutions of the recorder's device.xml.
            m_client.WaitUntil(() => s.cameras[0].OrgWidth == 1920 && s.cameras[7].OrgHeight == 720, 10);

            m_client.Run(() =>
            {
                // Checking camera No 2 before No 1 gives tiles in check order: No 2 at tile 0 and
                // No 1 at tile 1, stored as name:No:tile with a trailing comma for each.
                Node("T5Relay").Nodes[1].Checked = true;
                Node("T5Relay").Nodes[0].Checked = true;
                Assert.Equal(new[] { 2, 1 }, Main.leftMenu1.SelectedCameras.Select(c => c.No));
                Assert.Equal(new[] { 0, 1 }, Main.leftMenu1.SelectedCameras.Select(c => c.DisplayPos));
                Assert.Equal("T5Relay:2:0,T5Relay:1:1,", Main.setup.lastScreen.Cameras);

                // Leaving the page unchecks all; the last screen brings them back at their tiles.
                Main.leftMenu1.TreeViewCamera_CheckAll(false);
                Assert.Empty(Main.leftMenu1.SelectedCameras);
                Main.leftMenu1.LoadLastScreen(Main.setup.lastScreen);
                Assert.Equal(new[] { 2, 1 }, Main.leftMenu1.SelectedCameras.Select(c => c.No));
                // cameras[1] is camera No 2, back at tile 0.
                Assert.Equal(0, s.cameras[1].DisplayPos);
                Assert.True(Node("T5Relay").Nodes[0].Checked);
            });

            // Disconnected by the user: its cameras leave the view and it stays disconnected.
            MenuClick("T5Relay", "LM_MI_DISCON_SERVER", null);
            m_client.WaitUntil(() => !s.bConnected && Main.leftMenu1.SelectedCameras.Count == 0, 10);
            // ConnectServer is called and a second passes, yet the server must still be
            // disconnected: a disconnect made by the user is not retried.
            m_client.Run(() => Main.ConnectServer());
            System.Threading.Thread.Sleep(1000);
            Assert.False(s.bConnected);
            MenuClick("T5Relay", "LM_MI_CON_SERVER", null);
            m_client.WaitUntil(() => s.bConnected, 10);

            Remove("T5Relay");
            Assert.Null(m_client.Run(() => Find("T5Relay")));
            Assert.Null(Node("T5Relay"));
            // A fresh UserAuthorityXml reads the user file, so this checks that root's account for
            // the server was removed from the file as well.
            Assert.DoesNotContain(new UserAuthorityXml().LoadUserList().Single(u => u.ID == "root").ServerAccounts, a => a.Name == "T5Relay");
        }
        finally
        {
            Remove("T5Relay");
            m_client.Run(() =>
            {
                Main.SaveLastScreen(0, -1, last);
                Main.leftMenu1.LoadLastScreen(Main.setup.lastScreen);
            });
        }
    }

    [Fact]
    public void SdvrServerListsTheCamerasOfItsDeviceInfo()
    {
        try
        {
            Server s = Add("T5Sdvr", "127.0.0.3", "SDVR 1000", "admin", "admin");
            // The SDVR 1000 model sets CompanyID 1000 and port 9000.
            Assert.Equal(1000, s.CompanyID);
            Assert.Equal(9000u, s.Port);
            m_client.WaitUntil(() => s.bConnected && s.MaxCamera == 8 && Node("T5Sdvr").Nodes.Count == 8, 30);
            Assert.Equal("Server Room", Node("T5Sdvr").Nodes[7].Text);
            Assert.Null(s.UserData);
            // The camera file kept for the server holds its user but not its password.
            XElement device = XElement.Load(Path.Combine(Main.NVR_REMOTEPATH + "127.0.0.3_9000", "device.xml"));
            Assert.Equal(new[] { "admin", "" }, new[] { "UserID", "UserPW" }.Select(n => device.Element("device").Element(n).Value).ToArray());
        }
        finally
        {
            Remove("T5Sdvr");
        }
    }

    [Fact]
    public void RefusedLoginIsShownOnceAndNotRetriedUntilTheLoginIsEdited()
    {
        try
        {
            Server s = Add("T5Guard", "127.0.0.2", "NVR", "guard", "wrong");
            m_client.WaitUntil(() => s.IsAuthReject && Application.OpenForms.OfType<MessageForm>().Any(), 10);
            m_client.Run(() =>
            {
                Application.OpenForms.OfType<MessageForm>().ToList().ForEach(f => f.Close());
                // TryConnect is reset to 0 and a connection pass is run; a second later it must
                // still be 0, with no new message, so the refused server is not tried again.
                s.TryConnect = 0;
                Main.ConnectServer();
            });
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(0, m_client.Run(() => s.TryConnect));
            Assert.Empty(m_client.Run(() => Application.OpenForms.OfType<MessageForm>().ToList()));

            // The right password: guard sees the cameras its CameraEnable (11110000) allows.
            MenuClick("T5Guard", "LM_MI_EDITSERVER", Fill(null, null, null, null, "guard"));
            m_client.WaitUntil(() => s.bConnected && Node("T5Guard").Nodes.Count == 4, 30);
            Assert.Equal(new[] { 1, 2, 3, 4 }, m_client.Run(() => s.cameras.Select(c => c.No).ToArray()));
        }
        finally
        {
            Remove("T5Guard");
        }
    }

    [Fact]
    public void ServerWithNoRecorderStaysNotConnectedAndIsTriedAgain()
    {
        try
        {
            Server s = Add("T5Far", "10.1.2.3", "NVR", "root", "admin");
            // TryConnect becomes positive after the first failed attempt.
            m_client.WaitUntil(() => s.TryConnect > 0, 10);
            m_client.Run(() =>
            {
                Assert.False(s.bConnected);
                // SockIdx -1 and a gray node mark the server as not connected.
                Assert.Equal(-1, s.SockIdx);
                Assert.Equal(System.Drawing.Color.Gray, Node("T5Far").ForeColor);
                // The next try once TRYCONNECT_TIME has passed.
                s.TryConnect -= Main.TRYCONNECT_TIME;
            });
            // After moving TryConnect back by TRYCONNECT_TIME, the next connection pass is due; a
            // new attempt raises TryConnect above this value.
            double tried = m_client.Run(() => s.TryConnect);
            m_client.Run(() => Main.ConnectServer());
            m_client.WaitUntil(() => s.TryConnect > tried, 10);
            Assert.False(s.bConnected);
        }
        finally
        {
            Remove("T5Far");
        }
    }

    [Fact]
    public void RenamedServerAndItsAccountAreReadBackFromTheirFiles()
    {
        try
        {
            Add("T5Edit", "127.0.0.2", "NVR", "root", "admin");
            MenuClick("T5Edit", "LM_MI_EDITSERVER", Fill("T5Renamed", null, null, null, null));
            // After the rename the old name is gone, and root's account list carries the new name.
            Assert.Null(m_client.Run(() => Find("T5Edit")));
            Assert.Contains(new UserAuthorityXml().LoadUserList().Single(u => u.ID == "root").ServerAccounts, a => a.Name == "T5Renamed");

            // Read again from the files, as at the next start.
            m_client.Run(() => Main.ReloadServerList());
            Server s = m_client.Run(() => Find("T5Renamed"));
            Assert.Equal("127.0.0.2", s.IP);
            m_client.WaitUntil(() => s.bConnected && Node("T5Renamed").Nodes.Count == 8, 30);
        }
        finally
        {
            // Both names are removed, because which one exists depends on where the test stopped.
            Remove("T5Edit", "T5Renamed");
            // This waits again for the connected first server that the next test expects.
            m_client.WaitUntil(() => Main.serverList[0].bConnected, 30);
        }
    }

    [Fact]
    public void DiscoveryListsTheRecordersOfEachCompany()
    {
        List<string> rows = new List<string>();
        m_client.Run(() => WithDialog(() => Main.leftMenu1.menuAddServer(), f =>
        {
            if (!(f is ServerForm))
                return false;
            DataGridView grid = (DataGridView)f.Controls["dataGridViewSearch"];
            // The first tick clicks Search while the grid is empty. While the search runs the
            // button is disabled and nothing happens; once it is enabled again, the rows are read
            // and the dialog is cancelled.
            if (rows.Count == 0 && grid.Rows.Count == 0 && f.Controls["btnSearch"].Enabled)
                ((Button)f.Controls["btnSearch"]).PerformClick();
            else if (f.Controls["btnSearch"].Enabled)
            {
                // Every company has answered: the search button is back.
                foreach (DataGridViewRow r in grid.Rows)
                    rows.Add(r.Cells[2].Value + ":" + r.Cells[3].Value + " " + r.Cells[6].Value + " " + r.Cells[7].Value);
                ((Button)f.Controls["btnCancel"]).PerformClick();
            }
            // Returning true while the search runs keeps the main window from being handed to this
            // callback.
            return true;
        }));
        Assert.Equal(new[] { "127.0.0.3:9000 1000 X", "127.0.0.4:9000 2000 X" }, rows);
        // After Cancel, the menu's reference to the server dialog must be null.
        Assert.Null(Main.leftMenu1.sf);
    }
}
