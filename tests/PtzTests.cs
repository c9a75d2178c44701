using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NVRClient;
using NVRClient.Server;
using Xunit;

/// <summary>
/// The PTZ page (LeftMenu's PtzControl for the focused tile of the live view) and the fisheye view
/// (IMVCtrlForm over a fisheye camera's tile) against the recorder stand-in: the page's commands
/// reach the camera's PTZ head as 1203 commands, within the recorder user's PTZ right; a fisheye
/// camera's view follows the view control and the PTZ page locally.
/// </summary>
[Collection("Client")]
public class PtzTests : IDisposable
{
    readonly ClientFixture m_client;
    readonly string m_strLastScreen = Path.Combine(ClientFixture.DataRoot, "NVRClient", "LastScreen.xml");
    readonly string m_strLastScreenSaved;
    /// <summary>The PTZ queries the page sent, as the main window relays them.</summary>
    readonly List<string> m_sent = new List<string>();
    readonly USER_DATA m_userData;

    public PtzTests(ClientFixture client)
    {
        m_client = client;
        m_strLastScreenSaved = File.Exists(m_strLastScreen) ? File.ReadAllText(m_strLastScreen) : null;
        m_client.WaitUntil(() => m_client.Local() != null && m_client.Local().bConnected && m_client.Local().cameras != null && m_client.Local().cameras.Count >= 8 && m_client.Local().UserData != null, 30);
        m_userData = m_client.Run(() => m_client.Local().UserData);
        m_client.Run(() => Main.leftMenu1.Event_SendPtzCommand += LeftMenu_Event_SendPtzCommand);
    }

    public void Dispose()
    {
        m_client.Run(() =>
        {
            Main.leftMenu1.Event_SendPtzCommand -= LeftMenu_Event_SendPtzCommand;
            m_client.Local().UserData = m_userData;
            ((ComboBox)PtzButton("cbPanSpeed")).SelectedIndex = 3;
            ((ComboBox)PtzButton("cbTiltSpeed")).SelectedIndex = 3;
            Main.ShowPanomorphCtrl(false);
            Main.leftMenu1.SetBtnMenu("Site");
        });
        m_client.Select();
        if (m_strLastScreenSaved != null)
            File.WriteAllText(m_strLastScreen, m_strLastScreenSaved);
        m_client.Run(() => { Main.setup.lastScreen = new LastScreenXml().LoadLastScreen(); });
    }

    void LeftMenu_Event_SendPtzCommand(object sender, EventArgs e)
    {
        lock (m_sent)
            m_sent.Add((string)e.GetType().GetField("Command").GetValue(e));
    }

    string[] Sent()
    {
        lock (m_sent)
            return m_sent.ToArray();
    }

    NVRClientMain Main
    {
        get { return m_client.Main; }
    }

    LiveOne Tile(Camera c)
    {
        return Main.displayLive.Controls.OfType<LiveOne>().FirstOrDefault(t => t.camera == c);
    }

    /// <summary>
    /// Shows camera no alone in the four-tile layout with its video, clicks its tile (the focus) and
    /// opens the PTZ page.
    /// </summary>
    LiveOne ShowAndFocus(int no)
    {
        m_client.Select(no);
        m_client.Run(() =>
        {
            ClientFixture.Call(Main, "tsbViewMode_Click", typeof(NVRClientMain).GetField("tsb16View", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main), EventArgs.Empty);
            ClientFixture.Call(Main, "tsbViewMode_Click", typeof(NVRClientMain).GetField("tsb4View", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main), EventArgs.Empty);
        });
        m_client.WaitUntil(() => Tile(m_client.Cam(no)) != null && Tile(m_client.Cam(no)).getfpsCount() > 0 && Tile(m_client.Cam(no)).GetshowNoVideo() == 1, 30);
        m_client.Run(() =>
        {
            m_client.Cam(no).Connected = true;   // as the recorder's camera states report it
            ClientFixture.Call(Tile(m_client.Cam(no)), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
            Main.leftMenu1.SetBtnMenu("Ptz");
        });
        return m_client.Run(() => Tile(m_client.Cam(no)));
    }

    Control PtzButton(string name)
    {
        return Main.leftMenu1.Controls.Find("PtzControl", true).Single().Controls.Find(name, true).Single();
    }

    /// <summary>
    /// Presses a button of the PTZ page (the control throttles presses closer than 200 ms) and,
    /// after nHoldMs, releases it.
    /// </summary>
    void Press(string name, int nHoldMs)
    {
        Thread.Sleep(250);
        m_client.Run(() => ClientFixture.Call(PtzButton(name), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
        Thread.Sleep(nHoldMs);
        m_client.Run(() => ClientFixture.Call(PtzButton(name), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)));
    }

    /// <summary>
    /// What the recorder's live frames of camera no show of its PTZ head.
    /// </summary>
    string RecorderPtz(int no)
    {
        Type recorder = Type.GetType("Recorder, Stubs");
        object r = recorder.GetMethod("Find").Invoke(null, new object[] { m_client.Local().IP, (uint)m_client.Local().Port });
        return (string)recorder.GetMethod("PtzText").Invoke(r, new object[] { no, DateTime.Now });
    }

    float RecorderPan(int no)
    {
        string text = RecorderPtz(no);
        return float.Parse(text.Substring(text.IndexOf(" pan ") + 5).Split(' ')[0]);
    }

    /// <summary>
    /// Clicks a button of the view control until its change is made (it waits for the frames of
    /// the last change first).
    /// </summary>
    void Click(IMVCtrlForm form, string name, Func<bool> done)
    {
        m_client.WaitUntil(() => { ((Button)form.Controls.Find(name, true)[0]).PerformClick(); return done(); }, 10);
    }

    static unsafe float[] ViewPosition(LiveOne tile, uint view)
    {
        float pan, tilt, zoom;
        tile.cameraInterface.GetPosition(&pan, &tilt, &zoom, view);
        return new float[] { pan, tilt, zoom };
    }

    /// <summary>
    /// The input point shown at the centre of view 1 (the quad's top left) after a drag on the
    /// input picture to (x, y).
    /// </summary>
    static unsafe int[] DragAndShow(LiveOne tile, int x, int y)
    {
        IMV_Buffer input = (IMV_Buffer)typeof(LiveOne).GetField("imvInputBuf", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tile);
        tile.setMouseMoveIMV(new System.Drawing.Point(x, y), (int)input.width, (int)input.height, 1);
        float pan, tilt;
        int sx, sy;
        tile.cameraInterface.GetPositionFromOutputVideoPoint(tile.imvOutputBuf.width / 4, tile.imvOutputBuf.height / 4, &pan, &tilt);
        tile.cameraInterface.GetInputVideoPointFromPosition(pan, tilt, &sx, &sy);
        return new int[] { sx, sy };
    }

    [Fact]
    public void APtzButtonOfTheFocusedCameraReachesItsHeadAsA1203Command()
    {
        ShowAndFocus(2);
        // The recorder answers the control's 1251 with the camera's PTZ id.
        m_client.WaitUntil(() => m_client.Cam(2).PtzId == 2, 10);
        float pan = RecorderPtz(2) != null ? RecorderPan(2) : 0f;

        Press("btnLeft", 500);
        m_client.WaitUntil(() => RecorderPtz(2) != null && RecorderPtz(2).Contains("Left (pan 32, tilt 32), Left stop"), 10);
        Assert.Equal(2, Sent().Length);
        Assert.Matches("^cmd=69&id=2&ps=32&ts=32&pr=[0-9]+$", Sent()[0]);
        Assert.Equal("cmd=70&id=2", Sent()[1]);
        // The head turned left at 16 degrees a second while the button was held.
        Assert.InRange(RecorderPan(2), pan - 30f, pan - 4f);
    }

    [Fact]
    public void TheQueryCarriesTheSpeedsAndThePresetsTheRecorderKeeps()
    {
        ShowAndFocus(2);
        m_client.WaitUntil(() => m_client.Cam(2).PtzId == 2, 10);

        // Speed 8 of 8 pans at 64, speed 1 tilts at 8.
        m_client.Run(() =>
        {
            ((ComboBox)PtzButton("cbPanSpeed")).SelectedIndex = 7;
            ((ComboBox)PtzButton("cbTiltSpeed")).SelectedIndex = 0;
        });
        Press("btnRightUp", 300);
        Assert.Equal("cmd=75&id=2&ps=64&ts=8&pr=1", Sent()[0]);

        // Picking a preset recalls it at once; Set stores the head's place under it, Go brings it
        // back after a move.
        Thread.Sleep(250);
        m_client.Run(() => ((ComboBox)PtzButton("cbPtzPreset")).SelectedIndex = 4);
        Assert.Equal("cmd=11&id=2&ps=64&ts=8&pr=5", Sent().Last());
        Press("btnPresetSet", 0);
        m_client.WaitUntil(() => RecorderPtz(2).Contains("Preset 5 set"), 10);
        float pan = RecorderPan(2);
        Press("btnLeft", 500);
        m_client.WaitUntil(() => RecorderPtz(2).Contains("Left stop"), 10);
        Assert.True(RecorderPan(2) < pan - 5);
        Press("btnPresetGo", 0);
        m_client.WaitUntil(() => RecorderPtz(2).Contains("Preset 5, Stop"), 10);
        Assert.Equal(pan, RecorderPan(2));
    }

    [Fact]
    public void WithoutTheRecorderUsersPtzRightThePageSendsNothing()
    {
        ShowAndFocus(4);
        m_client.WaitUntil(() => m_client.Cam(4).PtzId == 4, 10);
        // The recorder's user guard has no PTZ right (LeftTabCheck 1100).
        m_client.Run(() => m_client.Local().UserData = m_client.Local().userData.Single(u => u.m_strUserID == "guard"));
        string before = RecorderPtz(4);
        Press("btnUp", 300);
        Press("btnTele", 300);
        Thread.Sleep(500);
        Assert.Empty(Sent());
        Assert.Equal(before, RecorderPtz(4));
    }

    [Fact]
    public void AFisheyeCamerasViewFollowsTheViewControlAndThePtzPage()
    {
        m_client.WaitUntil(() => m_client.Cam(3).bUseIMV, 10);    // the 4th field of the recorder's 1204
        LiveOne tile = ShowAndFocus(3);
        IMVCtrlForm form = m_client.Run(() => Main.m_imvCtrlForm);
        m_client.WaitUntil(() => form.Visible && tile.cameraInterface != null && tile.GetImvErrorCode() == eErrorCode.E_ERR_OK, 10);

        // The view buttons act once the frames of the last change have arrived.
        Click(form, "btnWall", () => m_client.Cam(3).CameraPosition == eCameraPosition.E_CPOS_WALL);
        Click(form, "btnCeiling", () => m_client.Cam(3).CameraPosition == eCameraPosition.E_CPOS_CEILING);
        Click(form, "btnQuad", () => m_client.Cam(3).ViewType == eViewType.E_VTYPE_QUAD);
        m_client.WaitUntil(() => tile.cameraInterface.ViewType == (uint)eViewType.E_VTYPE_QUAD && form.getLiveOne() == tile, 10);
        // The quad view of a ceiling camera looks down at four sides.
        Assert.Equal(new float[] { 45, 60, 90 }, m_client.Run(() => ViewPosition(tile, 2)));
        // A drag on the view control's picture points view 1 where it ends, though a ceiling
        // camera's picture is turned over: that place shows at the view's centre.
        int[] shown = m_client.Run(() => DragAndShow(tile, 800, 600));
        Assert.True(Math.Abs(shown[0] - 800) < 8 && Math.Abs(shown[1] - 600) < 8, shown[0] + "," + shown[1]);

        // The PTZ page's arrows turn the focused view there (view 1), the recorder gets nothing.
        float pan = m_client.Run(() => ViewPosition(tile, 1))[0];
        Press("btnLeft", 1000);
        Assert.True(m_client.Run(() => ViewPosition(tile, 1))[0] < pan - 4);
        Assert.Empty(Sent());
    }
}
