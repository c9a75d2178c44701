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
    static readonly string OutDir = Path.GetDirectoryName(new Uri(typeof(PlayerTests).Assembly.CodeBase).LocalPath);
    static readonly string RemoteDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", "127.0.0.1_" + Port);
    static readonly string RecorderDir = Path.Combine(OutDir, "recorder", "127.0.0.1_" + Port);
    AppDomain m_domain;
    PlayerRunner m_player;

    public PlayerTests()
    {
        ClientFixture.InstallData(Path.Combine(OutDir, "data"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix"));
        // The recorder's camera file where NVRClient keeps it, and the recorder's video: camera 1
        // today from 8:00 to 8:59, camera 2 today from 10:00 to 11:59 and three days ago.
        Directory.CreateDirectory(RemoteDir);
        File.Copy(Path.Combine(OutDir, "recorder", "device.xml"), Path.Combine(RemoteDir, "device.xml"), true);
        Directory.CreateDirectory(RecorderDir);
        File.WriteAllText(Path.Combine(RecorderDir, "recordings.txt"), "1 0 0 08:00 08:59\n2 0 0 10:00 11:59\n2 -3 -3 10:00 11:59\n");
    }

    void Start(string args)
    {
        m_domain = AppDomain.CreateDomain("InstantPlayer", null, new AppDomainSetup() { ApplicationBase = OutDir });
        m_player = (PlayerRunner)m_domain.CreateInstanceAndUnwrap(typeof(PlayerRunner).Assembly.FullName, typeof(PlayerRunner).FullName);
        m_player.Start(args.Split(' '));
    }

    static void WaitUntil(Func<bool> condition, int nSeconds)
    {
        DateTime end = DateTime.Now.AddSeconds(nSeconds);
        while (DateTime.Now < end)
        {
            if (condition())
                return;
            Thread.Sleep(100);
        }
        Assert.True(false, "timed out");
    }

    public void Dispose()
    {
        if (m_player != null)
            m_player.Close();
        if (m_domain != null)
            AppDomain.Unload(m_domain);
        Directory.Delete(RemoteDir, true);
    }

    [Fact]
    public void StartOpensTheCameraWithTheRecordersCamerasItsDaysAndMinutes()
    {
        Start("Remote 2 127.0.0.1 " + Port + " 30 40 0 root admin");
        WaitUntil(() => m_player.MarkedMinutes() > 0, 30);

        Assert.Equal("127.0.0.1:" + (Port + 2), m_player.Text("lbServerIP"));
        Assert.Equal("30,40", m_player.Location());
        Assert.Equal(new[] { "Entrance", "Lobby", "Parking", "Office", "Warehouse", "Corridor", "Back Door", "Server Room" }, m_player.Cameras());
        Assert.Equal("Lobby", m_player.Text("cbCameraList"));
        Assert.True(m_player.Connected());
        DateTime today = DateTime.Today;
        List<DateTime> marked = new List<DateTime>() { today };
        if (today.AddDays(-3).Month == today.Month)
            marked.Insert(0, today.AddDays(-3));
        Assert.Equal(marked, m_player.MarkedDays());
        Assert.Equal(120, m_player.MarkedMinutes());
        Assert.True(m_player.IsMarked(10 * 60) && m_player.IsMarked(11 * 60 + 59) && !m_player.IsMarked(12 * 60));
    }

    [Fact]
    public void ACameraTheRecorderLacksFallsBackToItsFirst()
    {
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
        Assert.False(m_player.Connected());
        Assert.Empty(m_player.MarkedDays());
        Assert.True(m_player.MessageBox(true));
        WaitUntil(() => m_player.Ended, 10);
    }
}

/// <summary>
/// Runs InstantPlayer's Program.Main in the player's AppDomain and reads its main window on its UI
/// thread.
/// </summary>
public class PlayerRunner : MarshalByRefObject
{
    Thread m_thread;
    public bool Ended { get; private set; }

    static InstantPlayer.MainForm Main
    {
        get { return InstantPlayer.Program.mainWnd; }
    }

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

    T Run<T>(Func<T> f, T none)
    {
        InstantPlayer.MainForm main = Main;
        if (main == null || !main.IsHandleCreated || main.IsDisposed)
            return none;
        return (T)main.Invoke(f);
    }

    Control Find(string name)
    {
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
        return Run(() => Main.netCmd != null && Main.netCmd.SockIdx >= 0, false);
    }

    public DateTime[] MarkedDays()
    {
        return Run(() => ((Pabo.Calendar.MonthCalendar)Find("monthCalendar1")).DateInfo.Select(d => d.Date).ToArray(), new DateTime[0]);
    }

    public bool IsMarked(int minute)
    {
        return Run(() => ((TimeBarUserControl.TimeBar)Find("timeBar1")).getCameraEvent(0, minute) > 0, false);
    }

    public int MarkedMinutes()
    {
        return Run(() => Enumerable.Range(0, 1440).Count(m => ((TimeBarUserControl.TimeBar)Find("timeBar1")).getCameraEvent(0, m) > 0), 0);
    }

    /// <summary>
    /// True when a message box shows; bClose closes it.
    /// </summary>
    public bool MessageBox(bool bClose)
    {
        return Run(() =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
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

    public void Close()
    {
        Run(() => { Main.Close(); return true; }, false);
        for (int i = 0; i < 100 && !Ended; i++)
            Thread.Sleep(100);
    }
}
