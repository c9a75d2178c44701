using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using NVRClient;
using NVRClient.Server;
using Xunit;

/// <summary>
/// The live view against the recorder stand-in: cameras ticked as the Site page's tree ticks them
/// (LeftMenu.SelectedCameras, then the main window's Event_CameraSelected handler) reach their
/// tiles through NetCmd and DisplayLive; layouts, pages, swaps, single view, the last screen and
/// the focused tile's audio.
/// </summary>
[Collection("Client")]
public class LiveTests : IDisposable
{
    readonly ClientFixture m_client;
    readonly string m_strLastScreen = Path.Combine(ClientFixture.DataRoot, "NVRClient", "LastScreen.xml");
    readonly string m_strLastScreenSaved;

    public LiveTests(ClientFixture client)
    {
        m_client = client;
        m_strLastScreenSaved = File.Exists(m_strLastScreen) ? File.ReadAllText(m_strLastScreen) : null;
        m_client.WaitUntil(() => m_client.Local() != null && m_client.Local().bConnected && m_client.Local().cameras != null && m_client.Local().cameras.Count >= 8, 30);
    }

    public void Dispose()
    {
        m_client.Select();
        if (m_strLastScreenSaved != null)
            File.WriteAllText(m_strLastScreen, m_strLastScreenSaved);
        m_client.Run(() => { Main.setup.lastScreen = new LastScreenXml().LoadLastScreen(); });
    }

    NVRClientMain Main
    {
        get { return m_client.Main; }
    }

    /// <summary>
    /// What the main window does with the last screen at the next start (its one-second tick
    /// loads it), with last in place of LastScreen.xml.
    /// </summary>
    void Restart(LastScreen last)
    {
        m_client.Select();
        m_client.Run(() =>
        {
            // A new main window and live view: no layout yet.
            Main.ViewMode = 32;
            Main.displayLive.SetDispCurrentViewmode(0);
            Main.setup.lastScreen = last;
            Main.bLoadFirstLastScreen = true;
            typeof(LeftMenu).GetField("m_bMultiScreenPending", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Main.leftMenu1, true);
            Main.bLoadLastScreen = true;
        });
        m_client.WaitUntil(() => !Main.bLoadLastScreen, 10);
    }

    /// <summary>
    /// Clicks the toolbar button of the layout with nTiles tiles.
    /// </summary>
    void ClickLayout(int nTiles)
    {
        m_client.Run(() =>
        {
            object button = typeof(NVRClientMain).GetField("tsb" + nTiles + "View", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main);
            ClientFixture.Call(Main, "tsbViewMode_Click", button, EventArgs.Empty);
        });
    }

    /// <summary>
    /// Starts from the first page of the layout with nTiles tiles, whatever was shown before.
    /// </summary>
    void FirstPage(int nTiles)
    {
        ClickLayout(nTiles == 16 ? 4 : 16);
        ClickLayout(nTiles);
    }

    LiveOne Tile(Camera c)
    {
        return Main.displayLive.Controls.OfType<LiveOne>().FirstOrDefault(t => t.camera == c);
    }

    int[] ShownCameras()
    {
        return m_client.Run(() => Main.displayLive.Controls.OfType<LiveOne>().Where(t => t.Visible && t.camera != null).Select(t => t.camera.No).OrderBy(n => n).ToArray());
    }

    bool ShowsVideo(params int[] nos)
    {
        return nos.All(no => Tile(m_client.Cam(no)) != null && Tile(m_client.Cam(no)).Visible && Tile(m_client.Cam(no)).getfpsCount() > 0 && Tile(m_client.Cam(no)).GetshowNoVideo() == 1);
    }

    [Fact]
    public void TickedCamerasShowTheirLiveVideoWithTheirNames()
    {
        m_client.Select(1, 2, 3, 4);
        FirstPage(4);
        m_client.WaitUntil(() => ShowsVideo(1, 2, 3, 4), 30);
        Assert.Equal(0xFUL, m_client.Run(() => m_client.Local().FirstMask));
        foreach (int no in new[] { 1, 2, 3, 4 })
            Assert.Contains(m_client.Cam(no).Name, m_client.Run(() => Tile(m_client.Cam(no)).Controls["lbTitle"].Text));

        // Drawing stops while the machine sleeps and starts again when it wakes.
        foreach (PowerModes mode in new[] { PowerModes.Suspend, PowerModes.Resume })
            m_client.Run(() => ClientFixture.Call(Main, "SystemEvents_PowerModeChanged", null, new PowerModeChangedEventArgs(mode)));
        m_client.WaitUntil(() => Main.displayLive.NoDrawCount <= 0, 10);

        // Unticked, a camera's tile is empty and the recorder stops sending it.
        m_client.Select(1, 2);
        m_client.WaitUntil(() => Tile(m_client.Cam(3)) == null && m_client.Local().FirstMask == 0x3UL && ShowsVideo(1, 2), 30);
    }

    [Fact]
    public void LayoutsPageThroughTheCamerasAndSelectTheirChannels()
    {
        m_client.Select(1, 2, 3, 4, 5, 6, 7, 8);
        FirstPage(4);
        Assert.Equal(new[] { 1, 2, 3, 4 }, ShownCameras());
        Assert.Equal(0x0FUL, m_client.Run(() => m_client.Local().FirstMask));

        // The current layout again: the next page, then (no camera further on) the first again.
        ClickLayout(4);
        Assert.Equal(new[] { 5, 6, 7, 8 }, ShownCameras());
        Assert.Equal(0xF0UL, m_client.Run(() => m_client.Local().FirstMask));
        ClickLayout(4);
        Assert.Equal(new[] { 1, 2, 3, 4 }, ShownCameras());
        m_client.WaitUntil(() => ShowsVideo(1, 2, 3, 4), 30);

        // Tiles a quarter of the source's height or less ask for the 480-line stream.
        ClickLayout(64);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, ShownCameras());
        Assert.Equal(0xFFUL, m_client.Run(() => m_client.Local().FirstMask));
        Assert.Equal(2, m_client.Run(() => Tile(m_client.Cam(1)).nTranscodingType));
        m_client.WaitUntil(() => ShowsVideo(1, 2, 3, 4, 5, 6, 7, 8), 30);
    }

    [Fact]
    public void DraggingATileOntoAnotherSwapsThemAndDoubleClickShowsOneAndBack()
    {
        m_client.Select(1, 2, 3, 4);
        FirstPage(4);
        m_client.WaitUntil(() => ShowsVideo(1, 4), 30);
        m_client.Run(() =>
        {
            LiveOne first = Tile(m_client.Cam(1)), last = Tile(m_client.Cam(4));
            System.Drawing.Point place = last.Location;
            m_client.Cam(1).Connected = true;    // as the recorder's camera states report it
            ClientFixture.Call(first, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
            ClientFixture.Call(first, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, place.X - first.Left + 10, place.Y - first.Top + 10, 0));
            Assert.Equal(place, first.Location);
        });
        Assert.Equal(3, m_client.Cam(1).DisplayPos);
        Assert.Equal(0, m_client.Cam(4).DisplayPos);
        Assert.Equal(4, new LastScreenXml().LoadLastScreen().ViewMode);
        m_client.WaitUntil(() => ShowsVideo(1, 4), 30);

        m_client.Run(() => ClientFixture.Call(Tile(m_client.Cam(2)), "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 10, 10, 0)));
        Assert.Equal(new[] { 2 }, ShownCameras());
        // The window system confirms the new size a moment later.
        m_client.WaitUntil(() => Tile(m_client.Cam(2)).Height == Main.displayLive.Height - 1, 10);
        m_client.Run(() => ClientFixture.Call(Tile(m_client.Cam(2)), "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 10, 10, 0)));
        Assert.Equal(new[] { 1, 2, 3, 4 }, ShownCameras());
    }

    [Fact]
    public void TheLastScreenBringsBackTheLayoutPageCamerasAndSecondWindow()
    {
        m_client.Select(1, 2, 3, 4, 5, 6, 7, 8);
        FirstPage(4);
        ClickLayout(4);
        m_client.Run(() => Main.leftMenu1.PopupView(m_client.Local(), new List<Camera> { m_client.Cam(2), m_client.Cam(3) }));
        LastScreen last = new LastScreenXml().LoadLastScreen();
        Assert.Equal(4, last.ViewMode);
        Assert.Equal(0xF0UL, last.CurMask);
        Assert.True(last.MultiView);
        m_client.Run(() => Main.leftMenu1.multiForm.Close());

        Restart(last);
        Assert.Equal(new[] { 5, 6, 7, 8 }, ShownCameras());
        // The second window's display takes its cameras while it opens.
        m_client.WaitUntil(() => Main.leftMenu1.multiForm.Controls.OfType<DisplayLive>().Single().Controls.OfType<LiveOne>().Where(t => t.camera != null).Select(t => t.camera.No).OrderBy(n => n).SequenceEqual(new[] { 2, 3 }), 10);
        m_client.Run(() => Main.leftMenu1.multiForm.Close());
        // Saved again (a swap, a full screen), it keeps what is on screen.
        m_client.Run(() => Main.SaveLastScreen());
        Assert.Equal(4, new LastScreenXml().LoadLastScreen().ViewMode);

        // A new last screen has no page yet: the layout that fits its cameras, from its first
        // page.
        last = new LastScreen() { ViewIndex = -1, ViewMode = 16, Cameras = "LocalServer:1:0,LocalServer:2:1,LocalServer:3:2,LocalServer:4:3,LocalServer:5:4,LocalServer:6:5,", ShowMenu = true, AutoVideoSize = true, MultiCameras = "", MainPosition = "0,0,1024,768", MultiPosition = "0,0,1024,768" };
        Restart(last);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, ShownCameras());
        Assert.Equal(6, m_client.Run(() => Main.displayLive.viewMode));
        Assert.Equal(0x3FUL, m_client.Run(() => Main.displayLive.curMask));

        // A camera at position 36 or further is shown in the 64-tile layout; in the one-tile
        // layout, on its page behind empty tiles, it is view 1.
        Restart(new LastScreen() { ViewIndex = -1, ViewMode = 16, Cameras = "LocalServer:7:36,", ShowMenu = true, AutoVideoSize = true, MultiCameras = "", MainPosition = "0,0,1024,768", MultiPosition = "0,0,1024,768" });
        Assert.Equal(new[] { 7 }, ShownCameras());
        Assert.Equal(64, m_client.Run(() => Main.displayLive.viewMode));
        m_client.Run(() => ClientFixture.Call(Main, "viewModeForm_Event_SelectedLayout", 1, EventArgs.Empty));
        m_client.Run(() => ClientFixture.Call(Main, "viewModeForm_Event_SelectedLayout", 1, EventArgs.Empty));
        Assert.Equal(new[] { 7 }, ShownCameras());
        Assert.Same(Tile(m_client.Cam(7)), m_client.Run(() => Main.displayLive.SelectDisplayCameraByArg(1)));
    }

    [Fact]
    public void OnlyTheFocusedTileWithItsAudioOnIsHeard()
    {
        m_client.Select(1, 2);
        FirstPage(4);
        LiveOne first = null;
        m_client.WaitUntil(() => ShowsVideo(1, 2) && (first = Tile(m_client.Cam(1))).Controls.Find("lbAudio", true)[0].Visible, 30);
        m_client.Run(() =>
        {
            ClientFixture.Call(Tile(m_client.Cam(1)), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
            ClientFixture.Call(Tile(m_client.Cam(1)), "lbAudio_Click", Tile(m_client.Cam(1)), EventArgs.Empty);
        });
        Assert.True(Tile(m_client.Cam(1)).PlayAudio);
        long played = AUDIO.BytesPlayed;
        m_client.WaitUntil(() => AUDIO.BytesPlayed > played, 30);

        // Focus on another tile silences it.
        m_client.Run(() => ClientFixture.Call(Tile(m_client.Cam(2)), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0)));
        Assert.False(Tile(m_client.Cam(1)).PlayAudio);
        System.Threading.Thread.Sleep(1500);
        played = AUDIO.BytesPlayed;
        System.Threading.Thread.Sleep(1500);
        Assert.Equal(played, AUDIO.BytesPlayed);

        // The sound mark goes when the camera's sound stops coming.
        m_client.Select();
        m_client.WaitUntil(() => first.Controls["lbTitle"].Visible && !first.Controls["lbTitle"].Controls["lbAudio"].Visible, 5);
    }

    [Fact]
    public void PopupCameraAndPopupViewShowLiveVideoInTheirOwnWindows()
    {
        m_client.Select(1);
        m_client.Run(() => Main.leftMenu1.PopupCamera(m_client.Cam(6)));
        m_client.WaitUntil(() => Main.liveOneForm != null && Main.liveOneForm.GetCamera() == m_client.Cam(6), 30);
        Assert.Equal(1UL << 5, m_client.Run(() => m_client.Local().ThirdMask));
        LiveOne popup = m_client.Run(() => Main.liveOneForm.Controls.OfType<LiveOne>().Single());
        m_client.WaitUntil(() => popup.getfpsCount() > 0 && popup.GetshowNoVideo() == 1, 30);
        m_client.Run(() => Main.liveOneForm.Close());
        Assert.Null(Main.liveOneForm);
        Assert.Equal(0UL, m_client.Local().ThirdMask);

        m_client.Run(() => Main.leftMenu1.PopupView(m_client.Local(), new List<Camera> { m_client.Cam(5), m_client.Cam(7) }));
        LiveMultiForm multi = Main.leftMenu1.multiForm;
        Func<int, LiveOne> tile = no => multi.Controls.OfType<DisplayLive>().Single().Controls.OfType<LiveOne>().FirstOrDefault(t => t.camera == m_client.Cam(no));
        m_client.WaitUntil(() => new[] { 5, 7 }.All(no => tile(no) != null && tile(no).Visible && tile(no).getfpsCount() > 0), 30);
        // Its display has one tile per channel.
        Assert.Equal(64, m_client.Run(() => multi.Controls.OfType<DisplayLive>().Single().Controls.OfType<LiveOne>().Count()));
        Assert.Equal(0x50UL, m_client.Run(() => m_client.Local().SecondMask));
        LastScreen last = new LastScreenXml().LoadLastScreen();
        Assert.True(last.MultiView);
        Assert.Equal("LocalServer:" + m_client.Cam(5).Name + ":5,LocalServer:" + m_client.Cam(7).Name + ":7,", last.MultiCameras);

        m_client.Run(() => multi.Close());
        Assert.Null(Main.leftMenu1.multiForm);
        Assert.Equal(0UL, m_client.Local().SecondMask);
        Assert.False(new LastScreenXml().LoadLastScreen().MultiView);
    }
}
