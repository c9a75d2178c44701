/*
 * Drives the client's search page end to end against the local recorder. The constructor rewrites
 * that recorder's recordings file, switches to the Search menu and waits for the media link.
 * Dispose puts back the earlier file, or deletes it, and returns to the Site menu. Helpers run UI
 * work through m_client.Run and poll with WaitUntil. Tests call Pick, then PickDay, then Seek,
 * because each helper waits for the state the previous one produces.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NVRClient;
using NVRClient.Server;
using Xunit;

/// <summary>
/// The search page of the running client against the LocalServer recorder, which holds for these
/// tests camera 1 from 10:00 to 10:59 and camera 2 from 10:30 to 10:31 of today only.
/// </summary>
[Collection("Client")]
public class SearchTests : IDisposable
{
    readonly ClientFixture m_client;
    readonly Server m_local;
    readonly string m_strRecordings;
    readonly string m_strBackup;

    NVRClientMain Main { get { return m_client.Main; } }
    DisplaySearch Search { get { return m_client.Main.displaySearch; } }

    public SearchTests(ClientFixture client)
    {
        m_client = client;
        // Blocks until the first server is connected and has its camera list, since m_local and
        // Pick both read them.
        m_client.WaitUntil(() => Main.serverList.Count > 0 && Main.serverList[0].bConnected && Main.serverList[0].cameras != null, 30);
        m_local = m_client.Run(() => Main.serverList[0]);
        // CodeBase is a URI, so LocalPath turns it into a file path; the recordings file sits in a
        // per-port folder under the test binaries.
        m_strRecordings = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SearchTests).Assembly.CodeBase).LocalPath),
            "recorder", "127.0.0.1_" + m_local.Port, "recordings.txt");
        // Null here means no file existed before, and Dispose then deletes the file instead of
        // restoring it.
        m_strBackup = File.Exists(m_strRecordings) ? File.ReadAllText(m_strRecordings) : null;
        Directory.CreateDirectory(Path.GetDirectoryName(m_strRecordings));
        // Written before the Search menu opens, so the page sees only these two spans.
        File.WriteAllText(m_strRecordings, "1 0 0 10:00 10:59\n2 0 0 10:30 10:31\n");

        m_client.Run(() => Main.leftMenu1.SetBtnMenu("Search"));
        m_client.WaitUntil(() => m_local.bMediaConnected && m_local.bOpenFileSystem, 30);
        m_client.Settle();
    }

    public void Dispose()
    {
        // Switching menus back first leaves the page idle before the recordings file is restored.
        m_client.Run(() => Main.leftMenu1.SetBtnMenu("Site"));
        if (m_strBackup != null)
            File.WriteAllText(m_strRecordings, m_strBackup);
        else
            File.Delete(m_strRecordings);
    }

    T Find<T>(Control parent, string strName) where T : Control
    {
        // Searches all descendants and takes the first match; a missing name throws instead of
        // returning null.
        return m_client.Run(() => (T)parent.Controls.Find(strName, true)[0]);
    }

    /// <summary>
    /// Checks cameras in the page's tree, as a click on them does, and waits for the calendar.
    /// </summary>
    MonthCalendar Pick(params int[] nos)
    {
        TreeView tv = Find<TreeView>(Main.leftMenu1, "tvSearch");
        m_client.Run(() =>
        {
            // Every camera under the first root node is set explicitly, so cameras checked by an
            // earlier test are unchecked.
            foreach (TreeNode node in tv.Nodes[0].Nodes)
                node.Checked = nos.Contains(((Camera)node.Tag).No);
        });
        MonthCalendar calendar = Find<MonthCalendar>(Main.leftMenu1, "monthCalendar1");
        // Waits until the page holds exactly the picked cameras and the calendar has at least one
        // bolded day.
        m_client.WaitUntil(() => Search.m_listCameras.Count == nos.Length && calendar.BoldedDates.Length > 0, 30);
        return calendar;
    }

    /// <summary>
    /// Picks a day on the calendar and waits for the time bar of every camera.
    /// </summary>
    void PickDay(MonthCalendar calendar, DateTime day)
    {
        m_client.Run(() => ((Pabo.Calendar.MonthCalendar)calendar).SelectDate(day));
        // A non-negative IsRecordingTime(0, 0) shows that the first camera's time bar has loaded.
        m_client.WaitUntil(() => Search.m_nCalendarDay == day.Day && Search.m_requestPB <= 0 && Search.IsRecordingTime(0, 0) >= 0, 30);
    }

    /// <summary>
    /// Reads from a time of the day shown, as the time bar does.
    /// </summary>
    void Seek(int nHour, int nMinute)
    {
        m_client.Run(() =>
        {
            Search.m_nHour = nHour;
            Search.m_nMinute = nMinute;
            Search.PlayControl((int)NetAPIWrapper.NVRCMD.NVRCMD_READ);
        });
    }

    void Press(PLAYCTRL ctrl)
    {
        m_client.Run(() => Search.PlayControl((int)ctrl));
    }

    DateTime Shown(int nTile)
    {
        CS_DATA_REF r = Search.m_displayList[nTile].m_DataRef;
        // MinValue stands for a tile with no frame yet, so WaitForNext sees any first frame as a
        // change.
        if (r == null)
            return DateTime.MinValue;
        return new DateTime(r.tmLocal.year, r.tmLocal.month, r.tmLocal.day, r.tmLocal.hour, r.tmLocal.minute, r.tmLocal.second, r.tmLocal.millisecond);
    }

    DateTime WaitForNext(DateTime prev)
    {
        m_client.WaitUntil(() => Shown(0) != prev, 10);
        return Shown(0);
    }

    [Fact]
    public void PickedCamerasMarkTheirDaysAndAMinuteShowsAndPlaysItsFrames()
    {
        DateTime today = DateTime.Today;
        MonthCalendar calendar = Pick(1, 2);
        Assert.Equal(new[] { today }, m_client.Run(() => calendar.BoldedDates.Select(d => d.Date).ToArray()));

        PickDay(calendar, today);
        // The asserts expect the minute of day of the first recording at or after the given
        // minute: 0 gives 600 (10:00), and 660 (11:00) lies past 10:59, so it gives -1.
        Assert.Equal(600, Search.IsRecordingTime(0, 0));
        Assert.Equal(-1, Search.IsRecordingTime(0, 660));
        Assert.Equal(630, Search.IsRecordingTime(1, 0));
        Assert.Equal(-1, Search.IsRecordingTime(1, 632));
        Assert.False(Search.IsRecordTime(11 * 60));

        Seek(10, 30);
        m_client.WaitUntil(() => Shown(0).Minute == 30 && Shown(1).Minute == 30, 30);
        // Seconds and milliseconds are stripped so that only 10:30 is compared, wherever in the
        // minute the first frame fell.
        Assert.Equal(today.AddHours(10).AddMinutes(30), Shown(0).AddSeconds(-Shown(0).Second).AddMilliseconds(-Shown(0).Millisecond));
        Assert.Equal(Shown(0).Date, Shown(1).Date);
        DateTime first = Shown(0);
        // A rise of a second on both tiles proves the frames are played, not only shown once.
        m_client.WaitUntil(() => Shown(0) >= first.AddSeconds(1) && Shown(1) >= first.AddSeconds(1), 15);
    }

    [Fact]
    public void StepsMoveAFrameOrASecondAndBackPlaysBackwards()
    {
        DateTime today = DateTime.Today;
        PickDay(Pick(1), today);
        Seek(10, 20);
        // Played, not only received: after a seek the tile holds the channel's receive buffer,
        // which the buffer thread fills ahead.
        m_client.WaitUntil(() => Search.m_bPlayNow && Shown(0) >= today.AddHours(10).AddMinutes(20).AddSeconds(1) &&
            Search.m_displayList[0].m_DataRef != Search.m_ChDataRef[0], 30);
        Press(PLAYCTRL.STOP);
        m_client.WaitUntil(() => !Search.m_bPlayNow, 5);
        // The pause lets frames already in flight land before t is sampled.
        System.Threading.Thread.Sleep(500);
        DateTime t = Shown(0);

        Press(PLAYCTRL.NEXT);
        DateTime next = WaitForNext(t);
        // One NEXT step is expected to advance a single 200 ms frame.
        Assert.Equal(t.AddMilliseconds(200), next);

        Press(PLAYCTRL.NEXT_I);
        DateTime second = WaitForNext(next);
        // NEXT_I goes to the next whole second, e.g. 10:20:05.200 becomes 10:20:06.000.
        Assert.Equal(next.AddMilliseconds(-next.Millisecond).AddSeconds(1), second);

        Press(PLAYCTRL.PREV_I);
        DateTime prev = WaitForNext(second);
        Assert.Equal(second.AddSeconds(-1), prev);

        Press(PLAYCTRL.BACK);
        DateTime back = WaitForNext(prev);
        DateTime back2 = WaitForNext(back);
        Assert.True(back < prev && back2 < back, back + " " + back2);
        // Backward play is expected to land on whole seconds.
        Assert.Equal(0, back2.Millisecond);
        Press(PLAYCTRL.STOP);
    }

    [Fact]
    public void PlaybackStopsAtTheEndOfTheRecordingAndATimeAfterItIsNotRead()
    {
        DateTime today = DateTime.Today;
        PickDay(Pick(1, 2), today);
        Seek(10, 59);
        m_client.WaitUntil(() => Search.m_bPlayNow && Shown(0) >= today.AddHours(10).AddMinutes(59), 30);
        // Four FAST presses shorten the last minute of playback.
        for (int i = 0; i < 4; i++)
            Press(PLAYCTRL.FAST);

        m_client.WaitUntil(() => !Search.m_bPlayNow, 60);
        Assert.Equal(PLAYCTRL.STOP, Search.m_PlayStatus);
        DateTime end = Shown(0);
        // The last frame of camera 1 is 10:59:59.000.
        Assert.Equal(today.AddHours(10).AddMinutes(59).AddSeconds(59), end);

        // 11:30 lies after every recording, so the read must neither start playback nor move the
        // tile.
        Seek(11, 30);
        System.Threading.Thread.Sleep(1000);
        Assert.False(Search.m_bPlayNow);
        Assert.Equal(end, Shown(0));
        // 659 is 10 * 60 + 59, the minute where the bar stopped.
        Assert.Equal(659, Search.m_nPrevBarPos);
    }
}
