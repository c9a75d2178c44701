/*
 * Each test drives the running client through m_client: it clicks menu items, sends window
 * messages straight to NVRClientMain's WndProc and calls handlers by reflection. It then reads the
 * client's state, or the test recorder's counters found by reflection in NetRS's assembly. The
 * constructor waits for the connected local recorder with at least eight cameras and saves
 * LastScreen.xml. Dispose closes what the tests opened and restores that file and the setup's copy
 * of it, so the order of the tests does not matter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NAudio.Wave;
using NVRClient;
using NVRClient.Server;
using Xunit;

/// <summary>
/// Two-way audio from a live tile, the e-map (its button and the window messages the map sends the
/// main window), InstantPlayer started from the camera menu and from the map, and the other menu
/// items, against the recorder stand-in.
/// </summary>
[Collection("Client")]
public class AppsTests : IDisposable
{
    readonly ClientFixture m_client;
    readonly string m_strLastScreen = Path.Combine(ClientFixture.DataRoot, "NVRClient", "LastScreen.xml");
    /// <summary>
    /// Null when no file existed; Dispose then leaves whatever the test wrote.
    /// </summary>
    readonly string m_strLastScreenSaved;

    public AppsTests(ClientFixture client)
    {
        m_client = client;
        m_strLastScreenSaved = File.Exists(m_strLastScreen) ? File.ReadAllText(m_strLastScreen) : null;
        // Tests address cameras up to number 7, so eight must be known before any test runs; the
        // wait is up to 30 seconds.
        m_client.WaitUntil(() => m_client.Local() != null && m_client.Local().bConnected && m_client.Local().cameras != null && m_client.Local().cameras.Count >= 8, 30);
    }

    public void Dispose()
    {
        // Closed through Run on the client's side; bReady is cleared so the next test starts with
        // the map not ready.
        m_client.Run(() =>
        {
            if (Main.twForm != null)
                Main.twForm.Close();
            if (Main.liveOneForm != null)
                Main.liveOneForm.Close();
            Main.InstantPlayerExit();
            Main.emapCtrl.bReady = false;
        });
        m_client.Select();
        if (m_strLastScreenSaved != null)
            File.WriteAllText(m_strLastScreen, m_strLastScreenSaved);
        // Reloaded so the setup's copy matches the restored file.
        m_client.Run(() => { Main.setup.lastScreen = new LastScreenXml().LoadLastScreen(); });
    }

    NVRClientMain Main
    {
        get { return m_client.Main; }
    }

    string Res(string key)
    {
        return Main.m_ResourceManager.GetString(key);
    }

    /// <summary>
    /// Opens the menu of control c at a point, as a right click there does, and clicks its item.
    /// </summary>
    static void MenuClick(Control c, System.Drawing.Point p, string item)
    {
        // The cursor goes where a real right click would be before the menu opens.
        Cursor.Position = c.PointToScreen(p);
        ContextMenuStrip menu = c.ContextMenuStrip;
        // Availability is read while the menu is shown, then the menu closes before the click, so
        // the item's handler runs with no menu open.
        menu.Show(c, p);
        ToolStripItem mi = menu.Items[item];
        bool bAvailable = mi.Available && mi.Enabled;
        menu.Close();
        Assert.True(bAvailable, item + " not offered");
        mi.PerformClick();
    }

    /// <summary>
    /// Sends the main window a message as the map does: wParam a string, lParam a number.
    /// </summary>
    void Send(int msg, string wParam, int lParam)
    {
        // The string goes into unmanaged memory, where the message's pointer can reach it; Zero
        // means no string. It is freed in finally after Run returns, even when the handler throws.
        IntPtr w = wParam != null ? Marshal.StringToHGlobalAuto(wParam) : IntPtr.Zero;
        try
        {
            m_client.Run(() =>
            {
                Message m = Message.Create(Main.Handle, msg, w, new IntPtr(lParam));
                // WndProc is protected, so it is called by reflection with the built Message, the
                // same method a message from the message loop reaches.
                typeof(NVRClientMain).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Main, new object[] { m });
            });
        }
        finally
        {
            Marshal.FreeHGlobal(w);
        }
    }

    /// <summary>The bytes of sound the recorder stand-in's camera no played.</summary>
    long TalkBytes(int no)
    {
        Type recorder = typeof(NetRS).Assembly.GetType("Recorder");
        object r = recorder.GetMethod("Find").Invoke(null, new object[] { m_client.Local().IP, m_client.Local().Port });
        // Indexed by camera number minus one, so camera 1 is element 0.
        return ((long[])ClientFixture.Field(r, "TalkBytes"))[no - 1];
    }

    string TwowayStatus()
    {
        return m_client.Run(() => Main.twForm.Controls["tbStatus"].Text);
    }

    [Fact]
    public void TwowayAudioFromATileOpensTheLinkSendsSoundAndClosesIt()
    {
        m_client.Select(1);
        m_client.WaitUntil(() => Main.displayLive.Controls.OfType<LiveOne>().Any(t => t.camera == m_client.Cam(1)), 30);
        // The right click at (20, 40) lands inside camera 1's tile.
        m_client.Run(() => MenuClick(Main.displayLive.Controls.OfType<LiveOne>().Single(t => t.camera == m_client.Cam(1)), new System.Drawing.Point(20, 40), "tsmiTwoway"));
        TwowayForm form = m_client.Run(() => Main.twForm);
        Assert.True(m_client.Run(() => form.Visible));
        // No microphone here (Mono has no Core Audio device list): the form says so.
        Assert.Equal(Res("TW_MSG7"), TwowayStatus());

        long played = TalkBytes(1);
        m_client.Run(() => ClientFixture.Call(form, "btnConnect_Click", null, EventArgs.Empty));
        m_client.WaitUntil(() => TwowayStatus().StartsWith(string.Format(Res("TW_MSG1"), m_client.Cam(1).Name)), 10);
        // 1600 zero bytes are fed as if they came from the microphone; the recorder's count must
        // grow by exactly that.
        m_client.Run(() => ClientFixture.Call(form, "waveIn_DataAvailable", null, new WaveInEventArgs(new byte[1600], 1600)));
        m_client.WaitUntil(() => TalkBytes(1) == played + 1600, 10);
        m_client.Run(() => ClientFixture.Call(form, "btnDisconnect_Click", null, EventArgs.Empty));
        m_client.WaitUntil(() => TwowayStatus().StartsWith(string.Format(Res("TW_MSG4"), m_client.Cam(1).Name)), 10);
        // Closed, the link takes no more sound.
        m_client.Run(() => ClientFixture.Call(form, "waveIn_DataAvailable", null, new WaveInEventArgs(new byte[1600], 1600)));
        // A fixed wait, since nothing is expected to arrive; the count must still be where it was.
        System.Threading.Thread.Sleep(300);
        Assert.Equal(played + 1600, TalkBytes(1));

        // A camera without sound refuses the link.
        m_client.Run(() => { form.SetCamera(m_client.Cam(3)); ClientFixture.Call(form, "btnConnect_Click", null, EventArgs.Empty); });
        m_client.WaitUntil(() => TwowayStatus().StartsWith(string.Format(Res("TW_MSG2"), m_client.Cam(3).Name)), 10);
        // After the refusal, Connect is enabled again.
        Assert.True(m_client.Run(() => ((Button)form.Controls["btnConnect"]).Enabled));
        m_client.Run(() => form.Close());
        // Closing the form clears Main.twForm.
        Assert.Null(Main.twForm);
    }

    [Fact]
    public void MapButtonShowsAndHidesTheMapAndExitEndsIt()
    {
        ToolStripButton button = (ToolStripButton)ClientFixture.Field(Main, "tsBtnEmap");
        ToolStripMenuItem item = (ToolStripMenuItem)ClientFixture.Field(Main, "eMapToolStripMenuItem");
        m_client.Run(() => button.PerformClick());
        // The toolbar button and the menu item stay in step both ways.
        Assert.True(button.Checked && item.Checked && Main.emapCtrl.bShow);
        // The map read the server list from the file it was given, which is not left behind.
        Assert.False(File.Exists(Path.Combine(Main.NVR_REMOTEPATH, "ServerList_root.xml")));
        m_client.Run(() => item.PerformClick());
        Assert.False(button.Checked || item.Checked);

        m_client.Run(() => button.PerformClick());
        // Message 4025 sets bReady.
        Send(4025, null, 0);
        Assert.True(Main.emapCtrl.bReady);
        // EMapExit clears all three and unchecks the button.
        m_client.Run(() => Main.EMapExit());
        Assert.False(button.Checked || Main.emapCtrl.bShow || Main.emapCtrl.bReady);
    }

    [Fact]
    public void MapMessagesSelectACameraWhoseFramesGoToTheMapAndUnselectIt()
    {
        m_client.Select();
        // lParam 1 sets bFix and 0 clears it.
        Send(3030, null, 1);
        Assert.True(Main.emapCtrl.bFix);
        Send(3030, null, 0);
        Assert.False(Main.emapCtrl.bFix);

        Send(3031, "LocalServer", 6);
        Assert.Equal("LocalServer", Main.emapCtrl.serverName);
        Assert.Equal(6, Main.emapCtrl.cameraNo);
        // ThirdMask uses bit No-1, so camera 6 sets 1<<5, 0x20. Message 3032 for the same camera
        // clears it to 0 and drops the server name.
        Assert.Equal(1UL << 5, m_client.Run(() => m_client.Local().ThirdMask));
        // The recorder sends the camera's video; from its first I-frame on it goes to the map.
        m_client.WaitUntil(() => !Main.emapCtrl.bChangedCamera, 10);

        Send(3032, "LocalServer", 6);
        Assert.Null(Main.emapCtrl.serverName);
        Assert.Equal(0UL, m_client.Run(() => m_client.Local().ThirdMask));
    }

    [Fact]
    public void MapMessagesOpenTheCameraWindowAndCloseIt()
    {
        // wParam is "server;camera name;x;y": camera 7's window opens at (50, 60) and its bit 6 is
        // set.
        Send(3033, "LocalServer;" + m_client.Cam(7).Name + ";50;60", 0);
        m_client.WaitUntil(() => Main.liveOneForm != null && Main.liveOneForm.GetCamera() == m_client.Cam(7), 30);
        Assert.Equal(new System.Drawing.Point(50, 60), m_client.Run(() => Main.liveOneForm.Location));
        Assert.Equal(1UL << 6, m_client.Run(() => m_client.Local().ThirdMask));

        ToolStripButton button = (ToolStripButton)ClientFixture.Field(Main, "tsBtnEmap");
        m_client.Run(() => button.Checked = true);
        // 4029 closes the window, clears the camera's bit and unchecks the map button checked just
        // before.
        Send(4029, null, 0);
        Assert.Null(Main.liveOneForm);
        Assert.Equal(0UL, m_client.Run(() => m_client.Local().ThirdMask));
        Assert.False(button.Checked);
    }

    /// <summary>The recorder stand-in's alarm outputs (bit No-1).</summary>
    ulong AlarmOutputs()
    {
        Type recorder = typeof(NetRS).Assembly.GetType("Recorder");
        object r = recorder.GetMethod("Find").Invoke(null, new object[] { m_client.Local().IP, m_client.Local().Port });
        return (ulong)ClientFixture.Field(r, "m_alarmOutputs");
    }

    [Fact]
    public void MapAlarmMessagesSwitchTheCamerasAlarmOutput()
    {
        Send(4027, "LocalServer;" + m_client.Cam(4).Name, 0);
        // Camera 4's output is bit 3, 0x8: 4027 sets it and 4028 clears it.
        m_client.WaitUntil(() => (AlarmOutputs() & 0x8) != 0, 10);
        Send(4028, "LocalServer;" + m_client.Cam(4).Name, 0);
        m_client.WaitUntil(() => (AlarmOutputs() & 0x8) == 0, 10);
    }

    /// <summary>
    /// The InstantPlayer programs the client started and has not ended.
    /// </summary>
    List<Process> Players()
    {
        // Exited processes are left out, so after InstantPlayerExit the list is empty.
        return m_client.Run(() => Main.m_listInstantPlayer.Where(p => !p.HasExited).ToList());
    }

    [Fact]
    public void InstantPlayerPlaysTheCameraOfTheMenuAndOfTheMapAndEndsWithTheClient()
    {
        // The program's folder, as NVRClient.exe has it (the test host runs elsewhere).
        string folder = Path.GetDirectoryName(new Uri(typeof(NVRClientMain).Assembly.CodeBase).LocalPath) + Path.DirectorySeparatorChar;
        string saved = Main.NVR_PROGRAM_PATH;
        // Swapped on the test thread and put back in finally, so later tests see the client's own
        // path.
        Main.NVR_PROGRAM_PATH = folder;
        try
        {
            PlayTheCameraOfTheMenuAndOfTheMap(folder);
        }
        finally
        {
            Main.NVR_PROGRAM_PATH = saved;
        }
    }

    void PlayTheCameraOfTheMenuAndOfTheMap(string folder)
    {
        m_client.Run(() =>
        {
            TreeView tree = (TreeView)Main.leftMenu1.Controls.Find("tvSite", true).Single();
            // The camera 2 node under the local recorder's node; the click lands 5 pixels in, at
            // the middle of its row.
            TreeNode node = tree.Nodes.Cast<TreeNode>().Single(n => n.Tag == m_client.Local()).Nodes.Cast<TreeNode>().Single(n => n.Tag == m_client.Cam(2));
            MenuClick(tree, new System.Drawing.Point(node.Bounds.X + 5, node.Bounds.Y + node.Bounds.Height / 2), "LM_MI_INSTANTPLAYER");
        });
        Process player = Players().Single();
        Assert.Equal(folder + "InstantPlayer.exe", player.StartInfo.FileName);
        string[] args = player.StartInfo.Arguments.Split(' ');
        // Arguments 4 and 5 are skipped in the menu case; the map case below compares the whole
        // line, with its 10 20.
        Assert.Equal(new[] { "Remote", "2", "127.0.0.1", m_client.Local().Port.ToString() }, args.Take(4));
        Assert.Equal(new[] { "0", "root", "admin" }, args.Skip(6));
        // It runs (and plays, PlayerTests) until the client ends it.
        System.Threading.Thread.Sleep(2000);
        Assert.False(player.HasExited);
        m_client.Run(() => Main.InstantPlayerExit());
        // The process has ended by the time InstantPlayerExit returns.
        Assert.True(player.HasExited);

        Send(4024, "LocalServer;" + m_client.Cam(3).Name + ";10;20", 0);
        Assert.Equal("Remote 3 127.0.0.1 " + m_client.Local().Port + " 10 20 0 root admin", Players().Single().StartInfo.Arguments);
        m_client.Run(() => Main.InstantPlayerExit());
        Assert.Empty(Players());
        // No camera of that name: nothing starts.
        Send(4024, "LocalServer;nobody;10;20", 0);
        Assert.Empty(Players());
    }

    [Fact]
    public void MenuItemsOpenTheirPagesAndMissingProgramsAreReportedNotThrown()
    {
        // The backup item opens Setup on its ClientGeneral page; the left menu is then put back to
        // Site.
        m_client.Run(() => ClientFixture.Call(Main, "backupToolStripMenuItem_Click", null, EventArgs.Empty));
        Assert.Equal("Setup", Main.curMenu);
        Assert.Equal("ClientGeneral", ClientFixture.Field(Main, "m_strSelectedSetup"));
        m_client.Run(() => Main.leftMenu1.SetBtnMenu("Site"));

        m_client.Run(() => ClientFixture.Call(Main, "eventViewerToolStripMenuItem_Click", null, EventArgs.Empty));
        // Afterwards ShowEventViewer(0) is called to put the viewer back.
        Assert.Equal(1, EventViewer.IsShowEventViewer());
        m_client.Run(() => EventViewer.ShowEventViewer(0));

        // The event viewer program, SystemInfo and the browser are not here: each handler logs it.
        StringWriter trace = new StringWriter();
        // Removed in finally, so later Trace output does not go into this writer.
        TextWriterTraceListener listener = new TextWriterTraceListener(trace);
        Trace.Listeners.Add(listener);
        string[] handlers = { "tsmiEventViewer_Click", "systemInfoToolStripMenuItem_Click", "tsBtnDALTALINLogo_Click" };
        try
        {
            foreach (string handler in handlers)
                m_client.Run(() => ClientFixture.Call(Main, handler, null, EventArgs.Empty));
        }
        finally
        {
            Trace.Listeners.Remove(listener);
        }
        foreach (string handler in handlers)
            Assert.Contains(" " + handler + ": ", trace.ToString());
    }
}
