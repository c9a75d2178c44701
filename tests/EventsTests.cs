using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NVRClient;
using NVRClient.Server;
using Xunit;

/// <summary>
/// Events of the recorder stand-in (its plan liveevents.txt, which each test writes into the
/// recorder's folder) on the tiles, in the Site page's tree, in the event viewer and in the event
/// popup; the alarm outputs switched from the tree's menu and the emergency button, both through
/// the recorder and back.
/// </summary>
[Collection("Client")]
public class EventsTests : IDisposable
{
    readonly ClientFixture m_client;
    readonly string m_strPlan;
    readonly string m_strPlanSaved;

    public EventsTests(ClientFixture client)
    {
        m_client = client;
        m_client.WaitUntil(() => m_client.Local() != null && m_client.Local().bConnected && m_client.Local().cameras != null && m_client.Local().cameras.Count >= 8, 30);
        m_client.Settle();
        string dir = Path.Combine(Path.GetDirectoryName(new Uri(typeof(EventsTests).Assembly.CodeBase).LocalPath), "recorder");
        m_strPlan = Path.Combine(dir, "127.0.0.1_" + m_client.Local().Port, "liveevents.txt");
        m_strPlanSaved = File.ReadAllText(Path.Combine(dir, "liveevents.txt"));
        Plan("");
    }

    public void Dispose()
    {
        File.WriteAllText(m_strPlan, m_strPlanSaved);
        m_client.Run(() =>
        {
            Main.setup.bEventPopupEn = false;
            Main.SetEventPopupClosed(false);
            Main.eventForm.Hide();
            EventViewer.ShowEventViewer(0);
            foreach (TreeNode node in Tree().Nodes.Cast<TreeNode>().Single(n => n.Tag == m_client.Local()).Nodes)
                node.Checked = false;
        });
    }

    NVRClientMain Main
    {
        get { return m_client.Main; }
    }

    TreeView Tree()
    {
        return (TreeView)Main.leftMenu1.Controls.Find("tvSite", true).Single();
    }

    TreeNode Node(int no)
    {
        return Tree().Nodes.Cast<TreeNode>().Single(n => n.Tag == m_client.Local()).Nodes.Cast<TreeNode>().Single(n => n.Tag == m_client.Cam(no));
    }

    /// <summary>
    /// The recorder's events from now on: lines of liveevents.txt.
    /// </summary>
    void Plan(params string[] lines)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(m_strPlan));
        File.WriteAllLines(m_strPlan, lines);
        File.SetLastWriteTimeUtc(m_strPlan, DateTime.UtcNow.AddSeconds(lines.Length));
    }

    /// <summary>
    /// Ticks cameras 1 to 4 in the Site page's tree and shows them in the four-tile layout, then
    /// waits until the motion and sensor events they had from the plan before have run out.
    /// </summary>
    void ShowFirstFour()
    {
        m_client.Run(() =>
        {
            foreach (int no in new[] { 1, 2, 3, 4 })
                Node(no).Checked = true;
            foreach (string layout in new[] { "tsb16View", "tsb4View" })
            {
                object button = typeof(NVRClientMain).GetField(layout, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main);
                typeof(NVRClientMain).GetMethod("tsbViewMode_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Main, new object[] { button, EventArgs.Empty });
            }
        });
        m_client.WaitUntil(() => Tile(2) != null && Tile(2).getfpsCount() > 0, 30);
        m_client.WaitUntil(() => new[] { 1, 2, 3, 4 }.All(no => (m_client.Cam(no).EventType & 3) == 0), 15);
    }

    LiveOne Tile(int no)
    {
        return Main.displayLive.Controls.OfType<LiveOne>().FirstOrDefault(t => t.Visible && t.camera == m_client.Cam(no));
    }

    string[][] ViewerRows()
    {
        Form viewer = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Event Viewer");
        if (viewer == null)
            return new string[0][];
        ListView list = viewer.Controls.OfType<ListView>().Single();
        return list.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
    }

    /// <summary>
    /// Opens the Site page's menu on camera no's node and clicks its alarm output item.
    /// </summary>
    void ClickAlarmOutput(int no)
    {
        m_client.Run(() =>
        {
            TreeNode node = Node(no);
            Cursor.Position = Tree().PointToScreen(new System.Drawing.Point(node.Bounds.X + 4, node.Bounds.Y + node.Bounds.Height / 2));
            ContextMenuStrip menu = (ContextMenuStrip)ClientFixture.Field(Main.leftMenu1, "cmsServer");
            menu.Show(Tree(), Tree().PointToClient(Cursor.Position));
            ToolStripMenuItem item = (ToolStripMenuItem)menu.Items["LM_MI_ALARM"];
            Assert.True(item.Visible && item.Enabled);
            item.PerformClick();
            menu.Close();
        });
    }

    /// <summary>
    /// The recorder's answer to 12090 (1211): the state bits of each camera by No.
    /// </summary>
    int[] CameraStates()
    {
        string packet = null;
        EventHandler handler = delegate(object sender, EventArgs e)
        {
            NetCmdEventArgs ev = (NetCmdEventArgs)e;
            if (ev.Cmd == 1211)
                packet = ev.strPacket;
        };
        Main.netCmd.Event_ReceivedData += handler;
        try
        {
            m_client.Run(() => Main.netCmd.Send_RelayCommand(m_client.Local(), "12090"));
            m_client.WaitUntil(() => packet != null, 10);
        }
        finally
        {
            Main.netCmd.Event_ReceivedData -= handler;
        }
        int[] states = new int[65];
        foreach (string cam in packet.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            states[int.Parse(cam.Split(',')[0])] = int.Parse(cam.Split(',')[1]);
        return states;
    }

    [Fact]
    public void AnEventOfTheRecorderReachesTheTileTheTreeAndTheEventViewer()
    {
        ShowFirstFour();
        m_client.Run(() =>
        {
            ToolStripMenuItem eventList = (ToolStripMenuItem)ClientFixture.Field(Main, "eventListToolStripMenuItem");
            eventList.PerformClick();
        });
        Assert.Equal(1, m_client.Run(() => EventViewer.IsShowEventViewer()));

        // The sensor input of camera 2 every 4 seconds, on for 2.
        Plan("2 S 4 0 2");
        m_client.WaitUntil(() => Node(2).ImageIndex == 1 && Tile(2).nEvent > 0 && Tile(2).Controls["lbTitle"].Text.Contains("[Sensor]"), 10);
        m_client.WaitUntil(() => ViewerRows().Any(r => r[0] == "Sensor" && r[1] == "LocalServer" && r[2] == m_client.Cam(2).Name), 10);
        // The event's end clears the tree's icon.
        m_client.WaitUntil(() => Node(2).ImageIndex == 0, 10);
        Assert.DoesNotContain(ViewerRows(), r => r[2] != m_client.Cam(2).Name);
    }

    [Fact]
    public void TheEmergencyButtonSwitchesTheRecordersEmergencyRecordingAndShowsItsState()
    {
        ToolStripButton button = m_client.Run(() => (ToolStripButton)ClientFixture.Field(Main, "tsBtnEmergency"));
        ToolStripLabel notice = m_client.Run(() => (ToolStripLabel)ClientFixture.Field(Main, "toolStripAlertLabel"));
        m_client.Run(() =>
        {
            button.PerformClick();
            // What the cameras record from now on comes from the recorder's camera states.
            foreach (Camera c in m_client.Local().cameras)
                c.Emergency = false;
        });
        m_client.WaitUntil(() => button.Checked && m_client.Local().cameras.All(c => c.Emergency) && notice.Text == "Emergency recording on", 10);
        Assert.All(CameraStates().Skip(1).Take(8), state => Assert.Equal(0x08, state & 0x08));

        m_client.Run(() => button.PerformClick());
        m_client.WaitUntil(() => !button.Checked && m_client.Local().cameras.All(c => !c.Emergency) && notice.Text == "Emergency recording off", 10);
        Assert.All(CameraStates().Skip(1).Take(8), state => Assert.Equal(0, state & 0x08));
        // The one-second tick keeps the button as the cameras' states are.
        System.Threading.Thread.Sleep(1500);
        Assert.False(m_client.Run(() => button.Checked));
    }

    [Fact]
    public void AnAlarmOutputSwitchedFromTheTreeIsOnAtTheRecorderUntilSwitchedOff()
    {
        ClickAlarmOutput(3);
        // The icon comes with the recorder's alarm event of camera 3.
        m_client.WaitUntil(() => Node(3).ImageIndex == 2, 10);
        Assert.Equal(0x04, CameraStates()[3] & 0x04);
        Assert.Equal(0, CameraStates()[2] & 0x04);

        ClickAlarmOutput(3);
        m_client.WaitUntil(() => Node(3).ImageIndex == 0, 10);
        Assert.Equal(0, CameraStates()[3] & 0x04);
    }

    [Fact]
    public void EventsPopUpOnlyWhileThePopupIsEnabled()
    {
        ShowFirstFour();
        m_client.Run(() =>
        {
            Main.setup.bEventPopupEn = false;
            Main.SetEventPopupClosed(false);
            Main.setup.nEventPopupTtime = 5;
        });
        Plan("1 M 2 0 0");
        m_client.WaitUntil(() => Tile(1).nEvent > 0, 10);
        System.Threading.Thread.Sleep(1000);
        Assert.False(m_client.Run(() => Main.eventForm.Visible));

        m_client.Run(() => Main.setup.bEventPopupEn = true);
        m_client.WaitUntil(() => Main.eventForm.Visible && Main.eventForm.IsCamera(m_client.Cam(1)), 10);

        // Closed by the user, it stays away.
        m_client.Run(() => Main.eventForm.Close());
        System.Threading.Thread.Sleep(3000);
        Assert.False(m_client.Run(() => Main.eventForm.Visible));
    }

    [Fact]
    public void VideoLossStartsAndEndsWithTheRecordersCameraStatesAndPopsUpFromTheSecondLoss()
    {
        ShowFirstFour();
        m_client.Run(() =>
        {
            Main.setup.bEventPopupEn = true;
            Main.SetEventPopupClosed(false);
            Main.setup.nEventPopupTtime = 5;
            m_client.Cam(4).nVideoLossState = 0;
        });
        // Camera 4 without video for 3 seconds of every 6.
        Plan("4 L 6 0 3");
        m_client.WaitUntil(() => m_client.Cam(4).bVideoLoss && !m_client.Cam(4).Connected, 10);
        // The first loss since the client connected does not pop up.
        Assert.Equal(-1, m_client.Run(() => m_client.Cam(4).nVideoLossState));
        Assert.False(m_client.Run(() => Main.eventForm.IsCamera(m_client.Cam(4))));

        m_client.WaitUntil(() => !m_client.Cam(4).bVideoLoss && m_client.Cam(4).Connected, 10);
        Assert.Equal(1, m_client.Run(() => m_client.Cam(4).nVideoLossState));
        // The recorder sends frames again.
        m_client.WaitUntil(() => Tile(4).getfpsCount() > 0, 10);

        m_client.WaitUntil(() => m_client.Cam(4).bVideoLoss && Main.eventForm.Visible && Main.eventForm.IsCamera(m_client.Cam(4)), 10);
        m_client.WaitUntil(() => Tile(4).getfpsCount() == 0, 5);
    }
}
