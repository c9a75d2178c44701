using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// InstantPlayer started the way NVRClient starts it, "Remote No IP port x y cid ID PW", through
/// its Program.Main, against a recorder stand-in of its own (127.0.0.1:7600). The player runs in an
/// AppDomain of its own: the SDK stand-ins keep one set of callbacks per program, as the native
/// libraries do per process, and NVRClient (ClientFixture) runs in this one.
/// </summary>
public class PlayerTests : IDisposable
{
    const uint Port = 7600;
    /// <summary>
    /// CodeBase is a URI, so Uri.LocalPath turns it into a file path. Its folder is also the player
    /// domain's ApplicationBase, so the player's assemblies load from there.
    /// </summary>
    static readonly string OutDir = Path.GetDirectoryName(new Uri(typeof(PlayerTests).Assembly.CodeBase).LocalPath);
    /// <summary>
    /// The per-recorder folder under the shared application data. Dispose deletes it after each
    /// test, and the bookmark tests look for BookMark.xml in it.
    /// </summary>
    static readonly string RemoteDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", "127.0.0.1_" + Port);
    static readonly string RecorderDir = Path.Combine(OutDir, "recorder", "127.0.0.1_" + Port);
    /// <summary>
    /// Both fields are null between tests: Start sets them and Stop clears them.
    /// </summary>
    AppDomain m_domain;
    PlayerRunner m_player;

    public PlayerTests()
    {
        // xUnit builds a new instance for each test, so this setup runs again before every test.
        ClientFixture.InstallData(Path.Combine(OutDir, "data"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix"));
        // The recorder's camera file where NVRClient keeps it, and the recorder's video: camera 1
        // today from 8:00 to 8:59, camera 2 today from 10:00 to 11:59 and three days ago.
        Directory.CreateDirectory(RemoteDir);
        // The overwrite flag replaces any copy a previous run left behind.
        File.Copy(Path.Combine(OutDir, "recorder", "device.xml"), Path.Combine(RemoteDir, "device.xml"), true);
        Directory.CreateDirectory(RecorderDir);
        // Each line gives the camera, two day offsets from today and a start and end time, as the
        // comment above reads them. The fourth line, camera 3 from 9:00 to 9:59, is the video the
        // fisheye test plays.
        File.WriteAllText(Path.Combine(RecorderDir, "recordings.txt"), "1 0 0 08:00 08:59\n2 0 0 10:00 11:59\n2 -3 -3 10:00 11:59\n3 0 0 09:00 09:59\n");
        // Its events: two of camera 2 today, one of camera 2 three days ago, one of camera 1; and
        // camera 2 records sound.
        File.WriteAllText(Path.Combine(RecorderDir, "events.txt"), "2 0 0 10:15:30 1\n2 0 0 11:20:00 2\n2 -3 -3 10:30:00 4\n1 0 0 08:10:00 1\n");
        // The recorder's own device file adds an Audio element after channel 2's number; the copy
        // in RemoteDir has none. RecordedSoundPlaysForwardsOnly relies on camera 2 having sound.
        File.WriteAllText(Path.Combine(RecorderDir, "device.xml"),
            File.ReadAllText(Path.Combine(OutDir, "recorder", "device.xml")).Replace("<ChNo>2</ChNo>", "<ChNo>2</ChNo><Audio>1</Audio>"));
    }

    /// <summary>
    /// CreateInstanceAndUnwrap builds PlayerRunner inside the new domain and returns a proxy, so
    /// every later m_player call runs there. Start("") passes an array holding one empty string,
    /// not an empty array.
    /// </summary>
    void Start(string args)
    {
        m_domain = AppDomain.CreateDomain("InstantPlayer", null, new AppDomainSetup() { ApplicationBase = OutDir });
        m_player = (PlayerRunner)m_domain.CreateInstanceAndUnwrap(typeof(PlayerRunner).Assembly.FullName, typeof(PlayerRunner).FullName);
        m_player.Start(args.Split(' '));
    }

    /// <summary>
    /// Checks the condition every 100 ms until the deadline. With 30 seconds that is about 300
    /// checks. An exception thrown by the condition ends the wait and fails the test at once.
    /// </summary>
    static void WaitUntil(Func<bool> condition, int nSeconds)
    {
        DateTime end = DateTime.Now.AddSeconds(nSeconds);
        while (DateTime.Now < end)
        {
            if (condition())
                return;
            Thread.Sleep(100);
        }
        // Reaching the deadline fails the test with the message "timed out".
        Assert.True(false, "timed out");
    }

    /// <summary>
    /// Close waits up to ten seconds for Program.Main to return, and Unload then tears down the
    /// domain. A second call does nothing, because both fields are null by then.
    /// </summary>
    void Stop()
    {
        if (m_player != null)
            m_player.Close();
        if (m_domain != null)
            AppDomain.Unload(m_domain);
        m_player = null;
        m_domain = null;
    }

    /// <summary>
    /// Stops the player before deleting RemoteDir, so the player no longer writes there while the
    /// folder is removed.
    /// </summary>
    public void Dispose()
    {
        Stop();
        if (Directory.Exists(RemoteDir))
            Directory.Delete(RemoteDir, true);
    }

    /// <summary>
    /// Starts the player on camera No of the test recorder and waits until it plays.
    /// </summary>
    void StartPlaying(int nCamera)
    {
        // The player gets "Remote", the camera, IP, port, window x and y, company, ID and
        // password. Here x, y and company are all 0.
        Start("Remote " + nCamera + " 127.0.0.1 " + Port + " 0 0 0 root admin");
        // Year > 1 rules out DateTime.MinValue, which Shown returns while no playback view or
        // window exists.
        WaitUntil(() => m_player.Playing() && m_player.Shown().Year > 1, 30);
    }

    /// <summary>
    /// Waits until the shown time is within [from, to).
    /// </summary>
    void WaitShown(DateTime from, DateTime to)
    {
        WaitUntil(() => m_player.Shown() >= from && m_player.Shown() < to, 30);
    }

    [Fact]
    public void StartOpensTheCameraWithTheRecordersCamerasItsDaysAndMinutes()
    {
        // The 30 and 40 are the window position, which Location reads back as "30,40".
        Start("Remote 2 127.0.0.1 " + Port + " 30 40 0 root admin");
        WaitUntil(() => m_player.MarkedMinutes() > 0, 30);

        Assert.Equal("127.0.0.1:" + (Port + 2), m_player.Text("lbServerIP"));
        Assert.Equal("30,40", m_player.Location());
        Assert.Equal(new[] { "Entrance", "Lobby", "Parking", "Office", "Warehouse", "Corridor", "Back Door", "Server Room" }, m_player.Cameras());
        Assert.Equal("Lobby", m_player.Text("cbCameraList"));
        Assert.True(m_player.Connected());
        DateTime today = DateTime.Today;
        List<DateTime> marked = new List<DateTime>() { today };
        // The earlier day is expected only when it lies in the current month. On the 2nd, for
        // example, three days back is last month, so only today is expected.
        if (today.AddDays(-3).Month == today.Month)
            marked.Insert(0, today.AddDays(-3));
        Assert.Equal(marked, m_player.MarkedDays());
        // 120 is camera 2's 10:00 to 11:59 today. The checks at minutes 600 and 719 fall inside
        // the range, and minute 720 falls outside, so 11:59 counts as recorded.
        Assert.Equal(120, m_player.MarkedMinutes());
        Assert.True(m_player.IsMarked(10 * 60) && m_player.IsMarked(11 * 60 + 59) && !m_player.IsMarked(12 * 60));
        // Stop must come before the next Start, which would otherwise leave this domain loaded.
        Stop();

        // Started without company, ID and password, it opens where asked with the recorder's cameras.
        Start("Remote 2 127.0.0.1 " + Port + " 30 40 0");
        // With only eight arguments there is no company, ID or password, so the test waits for the
        // camera list instead.
        WaitUntil(() => m_player.Cameras().Length == 8, 30);
        Assert.Equal("30,40", m_player.Location());
        Stop();

        // A recorder of company 1000 lists its cameras when connected; the timers still tick once.
        Start("Remote 2 127.0.0.3 9000 0 0 1000 admin admin");
        WaitUntil(() => m_player.Cameras().Length == 8, 30);
        // Each of the two timers is expected to run exactly one Tick handler.
        Assert.Equal(new[] { 1, 1 }, m_player.TimerHandlers());
    }

    [Fact]
    public void ACameraTheRecorderLacksFallsBackToItsFirst()
    {
        // Camera 9 is not among the eight. The 60 minutes are camera 1's 8:00 to 8:59.
        Start("Remote 9 127.0.0.1 " + Port + " 0 0 0 root admin");
        WaitUntil(() => m_player.MarkedMinutes() > 0, 30);
        Assert.Equal("Entrance", m_player.Text("cbCameraList"));
        Assert.Equal(60, m_player.MarkedMinutes());
    }

    [Fact]
    public void ARefusedPasswordEndsThePlayerWithAMessage()
    {
        Start("Remote 1 127.0.0.1 " + Port + " 0 0 0 root wrong");
        // The message (MSG_3: no connection, the player closes) is the one the player ends after.
        WaitUntil(() => m_player.MessageBox(false), 30);
        // After the refusal the player has no socket and no calendar marks.
        Assert.False(m_player.Connected());
        Assert.Empty(m_player.MarkedDays());
        // Closing the box lets the player go on to end, and Ended turns true once Program.Main
        // returns.
        Assert.True(m_player.MessageBox(true));
        WaitUntil(() => m_player.Ended, 10);
    }

    [Fact]
    public void PlaybackSeeksOnTheBarStepsAndPlaysBothWaysAndTakesAnotherCamera()
    {
        StartPlaying(2);
        DateTime today = DateTime.Today;
        // Waiting for at least one second past 10:00 shows that playback moves, not just that it
        // opened.
        WaitShown(today.AddHours(10).AddSeconds(1), today.AddHours(12));
        Assert.Contains("Lobby", m_player.Title());

        // Minute 690 is 11:30. TimeIndex should then report the same minute.
        m_player.Seek(11 * 60 + 30);
        WaitShown(today.AddMinutes(11 * 60 + 30).AddSeconds(1), today.AddHours(12));
        Assert.Equal(11 * 60 + 30, m_player.TimeIndex());

        // btnPlay toggles playback; pressed while playing, it pauses.
        m_player.Click("btnPlay");
        WaitUntil(() => !m_player.Playing(), 10);
        // The two half-second sleeps check that the shown time stays frozen while paused.
        Thread.Sleep(500);
        DateTime stopped = m_player.Shown();
        Thread.Sleep(500);
        Assert.Equal(stopped, m_player.Shown());
        Assert.Contains(stopped.ToString("HH:mm:ss.fff"), m_player.Title());
        m_player.Click("btnNext");
        // One step moves the shown time by 200 ms. For example, 11:30:05.000 becomes 11:30:05.200.
        WaitUntil(() => m_player.Shown() == stopped.AddMilliseconds(200), 10);

        // Resume first, then one Fast click, which is expected to give x2.
        m_player.Click("btnPlay");
        m_player.Click("btnFast");
        WaitUntil(() => m_player.Speed() == "x2", 10);
        DateTime forward = m_player.Shown();
        WaitUntil(() => m_player.Shown() > forward.AddSeconds(2), 10);

        // Backward play is expected to reset the speed to x1 and make the shown time fall.
        m_player.Click("btnBackPlay");
        WaitUntil(() => m_player.Speed() == "x1" && m_player.Playing(), 10);
        DateTime back = m_player.Shown();
        WaitUntil(() => m_player.Shown() < back.AddSeconds(-2), 10);

        // Forwards again, then camera 1, which plays from its first recorded minute.
        m_player.Click("btnPlay");
        // Switching the camera makes the player jump to camera 1's recorded hour and mark only its
        // 60 minutes.
        m_player.SelectCamera("Entrance");
        WaitShown(today.AddHours(8), today.AddHours(9));
        Assert.Equal(60, m_player.MarkedMinutes());
        Assert.Contains("Entrance", m_player.Title());
    }

    [Fact]
    public void TheFastestSpeedPlaysIFramesAndTheFastAndBackwardListsWrapToNormal()
    {
        StartPlaying(2);
        // One click gives x2 elsewhere, so the sequence runs x2, x4, x8, x16 after four clicks.
        for (int i = 0; i < 4; i++)
            m_player.Click("btnFast");
        WaitUntil(() => m_player.Speed() == "x16", 10);
        DateTime fast = m_player.Shown();
        WaitUntil(() => m_player.Shown() > fast.AddSeconds(2), 10);
        // A zero millisecond part means only whole-second frames are shown at this speed.
        Assert.Equal(0, m_player.Shown().Millisecond);
        // A fifth click wraps the list back to x1.
        m_player.Click("btnFast");
        WaitUntil(() => m_player.Speed() == "x1", 10);

        // Backwards, "slow" steps up to x4 and then back to x1.
        m_player.Click("btnBackPlay");
        // Going backwards, two Slow clicks are expected to give x4, and a third to return to x1.
        m_player.Click("btnSlow");
        m_player.Click("btnSlow");
        WaitUntil(() => m_player.Speed() == "x4", 10);
        m_player.Click("btnSlow");
        WaitUntil(() => m_player.Speed() == "x1", 10);
        Assert.True(m_player.Playing());
    }

    [Fact]
    public void ADayWithoutRecordingsSaysSoAndLeavesTheBarEmpty()
    {
        // Camera 1 has recordings only today, so three days ago it has none.
        StartPlaying(1);
        m_player.SelectDay(DateTime.Today.AddDays(-3));
        WaitUntil(() => m_player.MessageBox(false), 30);
        Assert.Equal(0, m_player.MarkedMinutes());
        Assert.True(m_player.MessageBox(true));
    }

    [Fact]
    public void EventsOfTheDayComeWithTheirPicturesAndPlayFromTheirTime()
    {
        StartPlaying(2);
        DateTime today = DateTime.Today;
        // Asks for the whole day, from hour 0 up to 24. LoadEvents sets the end box to index 23.
        m_player.LoadEvents(today, 0, 24);
        WaitUntil(() => m_player.Events().Length == 2, 30);
        // Only camera 2's two events from today are expected. The event from three days ago and
        // camera 1's event are left out. The times use DateTime's default string form in this
        // process's culture.
        Assert.Equal(new[] { "Lobby;Motion;" + today.AddSeconds(10 * 3600 + 15 * 60 + 30), "Lobby;Sensor;" + today.AddHours(11).AddMinutes(20) }, m_player.Events());
        Assert.Equal(2, m_player.EventPictures());

        // Index 1 is the 11:20:00 event, so playback should land within that minute.
        m_player.PlayEvent(1);
        WaitShown(today.AddHours(11).AddMinutes(20), today.AddHours(11).AddMinutes(21));
    }

    [Fact]
    public void BookmarksAreKeptGoneToSortedAndDeleted()
    {
        StartPlaying(2);
        DateTime today = DateTime.Today;
        // Bookmark one is set at 10:40 while paused; bookmark two is set at 11:10.
        m_player.Seek(10 * 60 + 40);
        WaitShown(today.AddMinutes(10 * 60 + 40), today.AddHours(12));
        m_player.Click("btnPlay");
        WaitUntil(() => !m_player.Playing(), 10);
        Thread.Sleep(300);
        DateTime marked = m_player.Shown();
        m_player.Click("btnBookmark");
        WaitUntil(() => m_player.Bookmarks().Length == 1, 10);
        m_player.NameBookmark("b door");
        m_player.Seek(11 * 60 + 10);
        WaitShown(today.AddMinutes(11 * 60 + 10), today.AddHours(12));
        m_player.Click("btnBookmark");
        WaitUntil(() => m_player.Bookmarks().Length == 2, 10);
        m_player.NameBookmark("a hall");

        // Kept for this recorder across a restart.
        Stop();
        // Restarting on camera 1 of the same recorder still finds both bookmarks, because they are
        // kept per recorder folder.
        Start("Remote 1 127.0.0.1 " + Port + " 0 0 0 root admin");
        WaitUntil(() => m_player.Bookmarks().Length == 2, 30);
        // The stored time drops the fraction of a second. For example, 10:40:03.400 becomes
        // 10:40:03.
        string first = "b door|Lobby|" + new DateTime(marked.Ticks - marked.Ticks % TimeSpan.TicksPerSecond);
        Assert.Equal(first, m_player.Bookmarks()[0]);
        // Clicking the comment column twice is expected to give one order and then the reverse.
        m_player.SortBookmarks(0);
        Assert.Equal(new[] { "b door", "a hall" }, m_player.Bookmarks().Select(b => b.Split('|')[0]));
        m_player.SortBookmarks(0);
        Assert.Equal(new[] { "a hall", "b door" }, m_player.Bookmarks().Select(b => b.Split('|')[0]));

        // Go: the bookmark's camera at its time.
        m_player.GoBookmark(1);
        WaitUntil(() => m_player.Text("cbCameraList") == "Lobby", 30);
        WaitShown(marked.AddSeconds(-1), marked.AddMinutes(1));

        // Index 0 is "a hall", which leaves only the first bookmark.
        m_player.DeleteBookmark(0);
        Assert.Equal(new[] { first }, m_player.Bookmarks());
        m_player.DeleteAllBookmarks();
        Assert.Empty(m_player.Bookmarks());
        Stop();
        // With no bookmarks left, the file is expected to be gone after the player stops.
        Assert.False(File.Exists(Path.Combine(RemoteDir, "BookMark.xml")));
    }

    [Fact]
    public void EachRecorderHasItsOwnBookmarks()
    {
        StartPlaying(2);
        m_player.Click("btnBookmark");
        WaitUntil(() => m_player.Bookmarks().Length == 1, 10);
        Stop();
        Assert.True(File.Exists(Path.Combine(RemoteDir, "BookMark.xml")));

        // Another recorder (port + 10) has none.
        string other = Path.Combine(Path.GetDirectoryName(RemoteDir), "127.0.0.1_" + (Port + 10));
        Directory.CreateDirectory(other);
        File.Copy(Path.Combine(RemoteDir, "device.xml"), Path.Combine(other, "device.xml"), true);
        try
        {
            Start("Remote 2 127.0.0.1 " + (Port + 10) + " 0 0 0 root admin");
            WaitUntil(() => m_player.Connected() && m_player.Cameras().Length == 8, 30);
            // The sleep gives the player time to load any bookmarks before the list is checked.
            Thread.Sleep(1000);
            Assert.Empty(m_player.Bookmarks());
        }
        finally
        {
            Stop();
            // The finally block removes the other recorder's folder even when an assertion fails.
            Directory.Delete(other, true);
        }
    }

    [Fact]
    public void AviSavesThePlayedFramesAtTheRateSetAndSaysWhereWhenDone()
    {
        string dir = Path.Combine(Path.GetTempPath(), "PlayerTestsAvi");
        // Clearing the folder first makes GetFiles find only this run's file.
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
        StartPlaying(2);
        m_player.Click("btnAVI");
        // Polled because the AVI dialog may open some time after the click.
        WaitUntil(() => m_player.SetUpAvi(5, dir), 30);
        WaitUntil(() => m_player.Playing(), 10);
        DateTime start = m_player.Shown();
        WaitUntil(() => m_player.Shown() > start.AddSeconds(5), 30);
        // A second click ends the saving, and the player then shows a message box.
        m_player.Click("btnAVI");
        WaitUntil(() => m_player.MessageBox(true), 30);

        string file = Directory.GetFiles(dir, "2_*.avi").Single();
        byte[] avi = File.ReadAllBytes(file);
        // The file must start as a RIFF file. The header fields at fixed offsets are compared with
        // the set rate and a minimum value.
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(avi, 0, 4));
        Assert.Equal(5, BitConverter.ToInt32(avi, 132));
        Assert.True(BitConverter.ToInt32(avi, 48) >= 20);
        int chunk = 224;
        // The first chunk at 224 has a four-letter ID, its length at +4 and its data at +8. The
        // data must decode as a 320x240 picture.
        Assert.Equal("00dc", System.Text.Encoding.ASCII.GetString(avi, chunk, 4));
        using (System.Drawing.Image frame = System.Drawing.Image.FromStream(new MemoryStream(avi, chunk + 8, BitConverter.ToInt32(avi, chunk + 4))))
            Assert.Equal(new System.Drawing.Size(320, 240), frame.Size);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void CaptureSavesTheShownPictureAndPrintWithoutAPrinterSaysSo()
    {
        StartPlaying(2);
        m_player.Click("btnPlay");
        WaitUntil(() => !m_player.Playing(), 10);
        Thread.Sleep(300);
        // The name is built from the paused time, so it matches the frame that the capture saves.
        string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), string.Format("2_{0:yyyyMMdd_HHmmss}.jpg", m_player.Shown()));
        try
        {
            m_player.Click("btnCapture");
            WaitUntil(() => m_player.MessageBox(true), 30);
            using (System.Drawing.Image still = System.Drawing.Image.FromFile(file))
                Assert.Equal(new System.Drawing.Size(320, 240), still.Size);
        }
        finally
        {
            File.Delete(file);
        }

        // This machine has no printer: the player says so.
        Assert.Equal(0, System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count);
        m_player.Click("btnPrint");
        WaitUntil(() => m_player.MessageBox(true), 30);
    }

    [Fact]
    public void AFisheyeCamerasViewFollowsTheButtonsTheDragAndTheWheel()
    {
        // Camera 3's video runs from 9:00 to 9:59, and a click on its picture opens the fisheye
        // window.
        StartPlaying(3);
        m_player.ClickPicture();
        WaitUntil(() => m_player.FisheyeShown(), 10);
        Assert.Equal("E_VTYPE_PERI", m_player.ViewType());
        Assert.Equal(new float[] { 0, 0, 40 }, m_player.FisheyePosition(1));

        // Dragging to a quarter of the picture's width and height points view 1 there (to the
        // degree: the point falls on the recorded picture's pixels, 2592x1944 for a fisheye); the
        // ceiling camera's picture is turned over, so there is at the opposite angles.
        m_player.DragFisheye(133, 106);
        Assert.Equal(new float[] { 90, -45, 40 }, m_player.FisheyePosition(1).Select(v => (float)Math.Round(v)));
        // One wheel notch of 120 is expected to take the zoom from 40 to 34.
        m_player.WheelFisheye(120);
        Assert.Equal(new float[] { 90, -45, 34 }, m_player.FisheyePosition(1).Select(v => (float)Math.Round(v)));

        // The button is clicked again at each poll until the view type changes.
        WaitUntil(() => { m_player.FisheyeButton("btnQuad"); return m_player.ViewType() == "E_VTYPE_QUAD"; }, 10);
        Assert.Equal(new float[] { 45, 60, 90 }, m_player.FisheyePosition(2));
        WaitUntil(() => { m_player.FisheyeButton("btnWall"); return m_player.CameraPosition() == "E_CPOS_WALL"; }, 10);
        Assert.Equal(new float[] { 45, 0, 90 }, m_player.FisheyePosition(2));

        // Moving to 9:30 is expected to close the fisheye window.
        m_player.Seek(9 * 60 + 30);
        WaitUntil(() => !m_player.FisheyeShown(), 10);
    }

    [Fact]
    public void RecordedSoundPlaysForwardsOnly()
    {
        StartPlaying(2);
        // AUDIO's counter is read in the player's domain, so the test domain's own audio does not
        // count.
        WaitUntil(() => m_player.SoundPlayed() > 0, 30);
        m_player.Click("btnBackPlay");
        WaitUntil(() => m_player.Speed() == "x1" && m_player.Playing(), 10);
        // One second lets backward play settle. After that, no bytes may be played during the next
        // 1.5 seconds.
        Thread.Sleep(1000);
        long played = m_player.SoundPlayed();
        Thread.Sleep(1500);
        Assert.Equal(played, m_player.SoundPlayed());
    }

    [Fact]
    public void WithoutRemoteItReadsTheRecordersOwnDisk()
    {
        // The recorder on this machine is the one at 127.0.0.1:7500; its camera file where
        // NVRClient keeps it, and its video: camera 1 today from 13:00 to 13:29.
        string remote = Path.Combine(Path.GetDirectoryName(RemoteDir), "127.0.0.1_7500");
        string recordings = Path.Combine(OutDir, "recorder", "127.0.0.1_7500", "recordings.txt");
        bool bRemoteDir = Directory.Exists(remote);
        string device = File.Exists(Path.Combine(remote, "device.xml")) ? File.ReadAllText(Path.Combine(remote, "device.xml")) : null;
        string backup = File.Exists(recordings) ? File.ReadAllText(recordings) : null;
        Directory.CreateDirectory(remote);
        Directory.CreateDirectory(Path.GetDirectoryName(recordings));
        File.Copy(Path.Combine(OutDir, "recorder", "device.xml"), Path.Combine(remote, "device.xml"), true);
        File.WriteAllText(recordings, "1 0 0 13:00 13:29\n");
        try
        {
            // An empty command line, with no "Remote", makes the player read the local recorder's
            // data.
            Start("");
            DateTime today = DateTime.Today;
            WaitUntil(() => m_player.MarkedDays().Length == 1, 30);
            Assert.Equal(today, m_player.MarkedDays()[0]);
            Assert.Equal("Entrance", m_player.Text("cbCameraList"));

            m_player.SelectDay(today);
            // Choosing the day is expected to put playback at exactly 13:00, the first recorded
            // minute.
            WaitUntil(() => m_player.Shown() == today.AddHours(13), 30);
            Assert.Equal(30, m_player.MarkedMinutes());
            m_player.Click("btnPlay");
            WaitShown(today.AddHours(13).AddSeconds(2), today.AddHours(14));
        }
        finally
        {
            Stop();
            // The restore has three cases: write back the old file, delete the file this test
            // made, or remove the folder if it did not exist before.
            if (backup != null)
                File.WriteAllText(recordings, backup);
            else
                File.Delete(recordings);
            if (device != null)
                File.WriteAllText(Path.Combine(remote, "device.xml"), device);
            else if (bRemoteDir)
                File.Delete(Path.Combine(remote, "device.xml"));
            else
                Directory.Delete(remote, true);
        }
    }
}

/// <summary>
/// Runs InstantPlayer's Program.Main in the player's AppDomain and reads its main window on its UI
/// thread.
/// </summary>
public class PlayerRunner : MarshalByRefObject
{
    Thread m_thread;
    /// <summary>
    /// Set on the player's thread once Program.Main returns. It is read through the proxy from the
    /// test domain.
    /// </summary>
    public bool Ended { get; private set; }

    /// <summary>
    /// Null until the player has created its main window.
    /// </summary>
    static InstantPlayer.MainForm Main
    {
        get { return InstantPlayer.Program.mainWnd; }
    }

    /// <summary>
    /// Program.Main is non-public, hence the reflection. Windows Forms needs an STA thread, and the
    /// background flag keeps the thread from holding the process open. The call returns at once.
    /// </summary>
    public void Start(string[] args)
    {
        m_thread = new Thread(() =>
        {
            typeof(InstantPlayer.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            Ended = true;
        });
        m_thread.SetApartmentState(ApartmentState.STA);
        m_thread.IsBackground = true;
        m_thread.Start();
    }

    /// <summary>
    /// Returns none while the window is missing, has no handle yet or is disposed. Otherwise Invoke
    /// runs f on the window's thread and waits for its result.
    /// </summary>
    T Run<T>(Func<T> f, T none)
    {
        InstantPlayer.MainForm main = Main;
        if (main == null || !main.IsHandleCreated || main.IsDisposed)
            return none;
        return (T)main.Invoke(f);
    }

    Control Find(string name)
    {
        // The search covers nested controls. If no control has the name, indexing the empty result
        // throws, and the exception comes back through Invoke.
        return Main.Controls.Find(name, true)[0];
    }

    public string Text(string name)
    {
        return Run(() => Find(name).Text, "");
    }

    public string Location()
    {
        return Run(() => Main.Location.X + "," + Main.Location.Y, "");
    }

    public string[] Cameras()
    {
        return Run(() => ((ComboBox)Find("cbCameraList")).Items.Cast<object>().Select(o => o.ToString()).ToArray(), new string[0]);
    }

    public bool Connected()
    {
        // A socket index of 0 or more counts as connected.
        return Run(() => Main.netCmd != null && Main.netCmd.SockIdx >= 0, false);
    }

    public DateTime[] MarkedDays()
    {
        return Run(() => ((Pabo.Calendar.MonthCalendar)Find("monthCalendar1")).DateInfo.Select(d => d.Date).ToArray(), new DateTime[0]);
    }

    public bool IsMarked(int minute)
    {
        // Reads row 0 of the time bar. A value above 0 means the minute has video.
        return Run(() => ((TimeBarUserControl.TimeBar)Find("timeBar1")).getCameraEvent(0, minute) > 0, false);
    }

    public int MarkedMinutes()
    {
        // Counts the marked minutes among the day's 1440. For example, 08:00 to 08:59 gives 60.
        return Run(() => Enumerable.Range(0, 1440).Count(m => ((TimeBarUserControl.TimeBar)Find("timeBar1")).getCameraEvent(0, m) > 0), 0);
    }

    /// <summary>
    /// True when a message box shows; bClose closes it.
    /// </summary>
    public bool MessageBox(bool bClose)
    {
        return Run(() =>
        {
            // OpenForms is copied to a list first, because closing a form changes that collection
            // during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                // Message boxes are recognised only by their type name.
                if (f.GetType().Name.Contains("MessageBox"))
                {
                    if (bClose)
                        f.Close();
                    return true;
                }
            }
            return false;
        }, false);
    }

    static object Get(object o, string strName)
    {
        // Finds the field whether public or not. An unknown name makes GetField return null, and
        // GetValue then throws.
        return o.GetType().GetField(strName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
    }

    static object Call(object o, string strName, params object[] args)
    {
        return o.GetType().GetMethod(strName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
    }

    static InstantPlayer.SearchOne One
    {
        get { return (InstantPlayer.SearchOne)Get(Main, "one"); }
    }

    /// <summary>
    /// Clicks a button without waiting for its handler, which may open a dialog.
    /// </summary>
    public void Click(string name)
    {
        // BeginInvoke lets Run return at once even if the handler opens a modal dialog, which
        // would block Invoke. The 200 ms sleep gives the handler time to start.
        Run(() => Main.BeginInvoke((MethodInvoker)delegate { ((Button)Find(name)).PerformClick(); }), null);
        Thread.Sleep(200);
    }

    /// <summary>
    /// How many handlers each of the main window's two timers runs at a tick.
    /// </summary>
    public int[] TimerHandlers()
    {
        // Reads the Timer's private Tick field. Its invocation list counts the subscribed
        // handlers.
        FieldInfo tick = typeof(System.Windows.Forms.Timer).GetField("Tick", BindingFlags.NonPublic | BindingFlags.Instance);
        return Run(() => new[] { "timer_1sec", "timer_100ms" }.Select(n => ((Delegate)tick.GetValue(Get(Main, n))).GetInvocationList().Length).ToArray(), new int[0]);
    }

    public DateTime Shown()
    {
        // The playback view's base time, or MinValue when there is none.
        return Run(() => One == null ? DateTime.MinValue : One.BaseDT, DateTime.MinValue);
    }

    public bool Playing()
    {
        return Run(() => One != null && One.IsPlay(), false);
    }

    public string Speed()
    {
        return Run(() => One.strPlaySpeed, "");
    }

    public string Title()
    {
        return Run(() => One.Controls.OfType<Label>().First().Text, "");
    }

    public int TimeIndex()
    {
        return Run(() => (int)((TimeBarUserControl.TimeBar)Find("timeBar1")).getTimeIndex(), -1);
    }

    /// <summary>
    /// A click on the time bar at a minute: the bar takes it and tells the player.
    /// </summary>
    public void Seek(int minute)
    {
        Run(() =>
        {
            // Sets the bar's minute first, then calls the click handler, which reads that minute.
            TimeBarUserControl.TimeBar bar = (TimeBarUserControl.TimeBar)Find("timeBar1");
            bar.setTimeIndex((uint)minute);
            return Call(Main, "timeBar_panelCursorMouseClick", bar, EventArgs.Empty);
        }, null);
    }

    public void SelectCamera(string name)
    {
        // Setting SelectedItem raises the combo box's selection change, as a user's choice would.
        Run(() => ((ComboBox)Find("cbCameraList")).SelectedItem = name, null);
    }

    public void SelectDay(DateTime day)
    {
        // Queued, like Click, because a day without recordings makes the player show a message
        // box.
        Run(() => Main.BeginInvoke((MethodInvoker)delegate { ((Pabo.Calendar.MonthCalendar)Find("monthCalendar1")).SelectDate(day); }), null);
    }

    /// <summary>
    /// Shows a tab of the side panel: 0 calendar, 1 bookmarks, 2 events.
    /// </summary>
    void ShowTab(int i)
    {
        Run(() => ((TabControl)Find("tabControl1")).SelectedIndex = i, 0);
    }

    public void LoadEvents(DateTime day, int from, int to)
    {
        ShowTab(2);
        Run(() =>
        {
            ((DateTimePicker)Find("dtpEvent")).Value = day;
            ((ComboBox)Find("cbEventStart")).SelectedIndex = from;
            ((ComboBox)Find("cbEventEnd")).SelectedIndex = to - 1;
            return true;
        }, false);
        Click("btnReload");
    }

    public string[] Events()
    {
        // Each entry's text is expected as "camera;event;time".
        return Run(() => ((ListBox)Find("listBoxEvent")).Items.Cast<InstantPlayer.GListBoxItem>().Select(i => i.Text).ToArray(), new string[0]);
    }

    public int EventPictures()
    {
        return Run(() => ((ImageList)Get(Main, "imageList1")).Images.Count, 0);
    }

    /// <summary>
    /// A double click on event i of the list.
    /// </summary>
    public void PlayEvent(int i)
    {
        Run(() =>
        {
            ListBox list = (ListBox)Find("listBoxEvent");
            list.SelectedIndex = i;
            return Call(Main, "listBoxEvent_MouseDoubleClick", list, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
        }, null);
    }

    /// <summary>
    /// "Comment|camera|time" of each bookmark in the list's order.
    /// </summary>
    public string[] Bookmarks()
    {
        return Run(() => ((ListView)Find("lvBookMark")).Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text + "|" + i.SubItems[2].Text).ToArray(), new string[0]);
    }

    /// <summary>
    /// Types the comment of the bookmark just added, as its label edit ends.
    /// </summary>
    public void NameBookmark(string comment)
    {
        Run(() =>
        {
            ListView lv = (ListView)Find("lvBookMark");
            // Calling the handler does not edit the item, so the new text is also set on the last
            // item directly.
            Call(Main, "lvBookMark_AfterLabelEdit", lv, new LabelEditEventArgs(lv.Items.Count - 1, comment));
            lv.Items[lv.Items.Count - 1].Text = comment;
            return true;
        }, false);
    }

    public void SortBookmarks(int column)
    {
        ShowTab(1);
        Run(() => Call(Main, "lvBookMark_ColumnClick", Find("lvBookMark"), new ColumnClickEventArgs(column)), null);
    }

    void SelectBookmark(int i)
    {
        ShowTab(1);
        Run(() =>
        {
            ListView lv = (ListView)Find("lvBookMark");
            // Clearing the selection first leaves item i as the only selected bookmark.
            lv.SelectedItems.Clear();
            lv.Items[i].Selected = true;
            return true;
        }, false);
    }

    public void GoBookmark(int i)
    {
        SelectBookmark(i);
        Click("btnBookmarkGo");
    }

    public void DeleteBookmark(int i)
    {
        SelectBookmark(i);
        // Calls the delete handler directly instead of clicking, so the deletion finishes before
        // Run returns.
        Run(() => Call(Main, "btnBookmarkDel_Click", null, EventArgs.Empty), null);
    }

    public void DeleteAllBookmarks()
    {
        Run(() => Call(Main, "tsmDeleteAll_Click", null, EventArgs.Empty), null);
    }

    /// <summary>
    /// Fills in the AVI dialog and presses OK; false while it is not open.
    /// </summary>
    public bool SetUpAvi(int rate, string dir)
    {
        return Run(() =>
        {
            InstantPlayer.AviSetupForm dlg = Application.OpenForms.OfType<InstantPlayer.AviSetupForm>().FirstOrDefault();
            // Returns false until the dialog exists; WaitUntil keeps calling until it does.
            if (dlg == null)
                return false;
            dlg.FrameRate = rate;
            dlg.SaveDir = dir;
            ((Button)dlg.AcceptButton).PerformClick();
            return true;
        }, false);
    }

    InstantPlayer.IMVCtrlForm Fisheye
    {
        // The first open fisheye window, or null when none is open.
        get { return Application.OpenForms.OfType<InstantPlayer.IMVCtrlForm>().FirstOrDefault(); }
    }

    /// <summary>
    /// A click on the picture.
    /// </summary>
    public void ClickPicture()
    {
        Run(() => Call(One, "panelDisplay_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0)), null);
    }

    public bool FisheyeShown()
    {
        return Run(() => Fisheye != null && Fisheye.Visible, false);
    }

    public string ViewType()
    {
        return Run(() => One.camera.ViewType.ToString(), "");
    }

    public string CameraPosition()
    {
        return Run(() => One.camera.CameraPosition.ToString(), "");
    }

    public unsafe float[] FisheyePosition(uint view)
    {
        return Run(() =>
        {
            float pan, tilt, zoom;
            // The method is unsafe because GetPosition takes pointers to the three locals. The
            // values are rounded to two decimals before they are compared.
            One.cameraInterface.GetPosition(&pan, &tilt, &zoom, view);
            return new float[] { (float)Math.Round(pan, 2), (float)Math.Round(tilt, 2), (float)Math.Round(zoom, 2) };
        }, null);
    }

    public void FisheyeButton(string name)
    {
        Run(() => { ((Button)Fisheye.Controls.Find(name, true)[0]).PerformClick(); return true; }, false);
    }

    /// <summary>
    /// Drags on the fisheye view's picture from its corner to (x, y).
    /// </summary>
    public void DragFisheye(int x, int y)
    {
        Run(() =>
        {
            Control panel = Fisheye.Controls.Find("panelVideo", true)[0];
            // The drag presses at (1, 1), moves to (x, y) and releases there.
            Call(Fisheye, "panelVideo_MouseDown", panel, new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
            Call(Fisheye, "panelVideo_MouseMove", panel, new MouseEventArgs(MouseButtons.Left, 0, x, y, 0));
            return Call(Fisheye, "panelVideo_MouseUp", panel, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }, null);
    }

    /// <summary>
    /// Turns the wheel over the fisheye view's picture.
    /// </summary>
    public void WheelFisheye(int delta)
    {
        Run(() =>
        {
            Control panel = Fisheye.Controls.Find("panelVideo", true)[0];
            // The MouseEventArgs carries a point ten pixels inside the panel and the given wheel
            // delta.
            return Call(Fisheye, "panelVideo_MouseWheel", panel, new MouseEventArgs(MouseButtons.None, 0, panel.Left + 10, panel.Top + 10, delta));
        }, null);
    }

    public long SoundPlayed()
    {
        // AUDIO's counter belongs to this domain, the player's, because this object lives there.
        return AUDIO.BytesPlayed;
    }

    public void Close()
    {
        Run(() => { Main.Close(); return true; }, false);
        // Waits up to ten seconds, 100 times 100 ms, for Program.Main to return, then returns
        // either way.
        for (int i = 0; i < 100 && !Ended; i++)
            Thread.Sleep(100);
    }
}
