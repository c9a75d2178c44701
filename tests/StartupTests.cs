/*
 * Checks the client's startup and its login and storage pieces through one shared fixture. One
 * test waits for the startup login to the local recorder and checks the files it leaves under the
 * data root, and another works the login dialog. Two more work the server-list and setup stores
 * directly on disk, deleting or overwriting files and putting them back or removing them at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NVRClient;
using NVRClient.Server;
using Xunit;

[Collection("Client")]
public class StartupTests
{
    readonly ClientFixture m_client;

    public StartupTests(ClientFixture client)
    {
        m_client = client;
    }

    [Fact]
    public void StartLogsInAndFetchesTheRecordersFiles()
    {
        // The server entry and the current user are read only after the first server reports
        // connected, so the checks below never see a half-finished startup.
        m_client.WaitUntil(() => m_client.Main.serverList.Count > 0 && m_client.Main.serverList[0].bConnected, 30);
        Server local = m_client.Run(() => m_client.Main.serverList[0]);
        Assert.Equal("LocalServer", local.Name);
        Assert.Equal("127.0.0.1", local.IP);
        Assert.Equal("root", m_client.Run(() => m_client.Main.curUser.ID));

        string remote = Path.Combine(ClientFixture.DataRoot, "Remote");
        string folder = Path.Combine(remote, "127.0.0.1_" + local.Port);
        foreach (string file in new[] { "device.xml", "storage.xml", "schedule.xml", "system.xml", "cameraSetting.xml", "cameraDB.xml" })
            m_client.WaitUntil(() => File.Exists(Path.Combine(folder, file)), 30);
        Assert.True(File.Exists(Path.Combine(remote, "ServerList_root.dat")));
        Assert.True(File.Exists(Path.Combine(ClientFixture.DataRoot, "NVRClient", "Setup.xml")));
        Assert.True(File.Exists(Path.Combine(ClientFixture.DataRoot, "NVRClient", "LastScreen.xml")));
    }

    /// <summary>
    /// Clicks the dialog's button while a timer closes the message box it shows, and returns the
    /// text of that message (null when none showed).
    /// </summary>
    static string ClickWithMessage(Button button)
    {
        string text = null;
        // A Windows Forms timer ticks on the UI thread, and the message box's own modal loop keeps
        // pumping messages, so ticks run while PerformClick is still blocked inside it.
        Timer timer = new Timer();
        timer.Interval = 200;
        timer.Tick += delegate
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f.GetType().Name.Contains("MessageBox"))
                {
                    text = string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text));
                    f.Close();
                }
            }
        };
        timer.Start();
        button.PerformClick();
        // If no box shows, PerformClick returns without pumping messages, so the timer stops
        // before any tick and text stays null.
        timer.Stop();
        return text;
    }

    [Fact]
    public void LoginAcceptsTheRightPasswordAndRefusesAWrongOne()
    {
        List<UserAuthority> users = new List<UserAuthority>();
        users.Add(new UserAuthority() { ID = "root", PW = "admin" });
        m_client.Run(() =>
        {
            using (LoginForm dlg = new LoginForm(users, 0, m_client.Main.m_ResourceManager))
            {
                dlg.Show();
                dlg.Controls["tbID"].Text = "root";
                dlg.Controls["tbPW"].Text = "wrong";
                Assert.NotNull(ClickWithMessage((Button)dlg.Controls["btnOK"]));
                Assert.Equal(1, AUTHUSER.GetAuthType());
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                Assert.Equal("", dlg.Controls["tbPW"].Text);

                // The failed attempt above cleared the password box, so this try sends an unknown
                // ID with an empty password.
                dlg.Controls["tbID"].Text = "nobody";
                Assert.NotNull(ClickWithMessage((Button)dlg.Controls["btnOK"]));
                Assert.Equal(DialogResult.None, dlg.DialogResult);

                dlg.Controls["tbID"].Text = "root";
                dlg.Controls["tbPW"].Text = "admin";
                Assert.Null(ClickWithMessage((Button)dlg.Controls["btnOK"]));
                Assert.Equal(0, AUTHUSER.GetAuthType());
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                Assert.False(dlg.Controls["btnExit"].Visible);
            }
        });
    }

    [Fact]
    public void ServerListIsEncryptedAndLocalServerIsCreatedWhenThereIsNone()
    {
        ServerXml xml = new ServerXml();
        xml.Init("startup_test");
        // Deleting the .dat file first makes LoadServerList return null, the empty state that
        // createLocalServer then fills.
        File.Delete(xml.datFile);
        Assert.Null(xml.LoadServerList());

        m_client.Run(() => xml.createLocalServer());
        Server local = xml.LoadServerList().Single();
        Assert.Equal("LocalServer", local.Name);
        Assert.Equal("root", local.ServerID);
        Assert.Equal("admin", local.ServerPW);

        // The .dat file holds no readable server data.
        Assert.DoesNotContain("LocalServer", File.ReadAllText(xml.datFile));
        local.Name = "Renamed";
        xml.SaveServerList(new List<Server>() { local });
        // Removing the .xml file after saving shows the renamed entry is read back from the .dat
        // file alone.
        File.Delete(xml.xmlFile);
        Assert.Equal("Renamed", xml.LoadServerList().Single().Name);
        File.Delete(xml.datFile);
        File.Delete(xml.xmlFile);
    }

    [Fact]
    public void SetupFileNeedsItsRequiredValuesAndIsCreatedWithDefaults()
    {
        SetupXml xml = new SetupXml();
        // The real setup file is kept in memory and written back in finally, so a failed assertion
        // still leaves it as it was.
        string saved = File.ReadAllText(xml.xmlFile);
        try
        {
            // A file holding only LogDelete lacks the other required values, so LoadSetup returns
            // null for it.
            File.WriteAllText(xml.xmlFile, "<Setup><LogDelete>True</LogDelete></Setup>");
            Assert.Null(xml.LoadSetup());

            // createSetup rewrites the file, and the checks below expect 30 days of saved logs and
            // the event popup off.
            xml.createSetup();
            Setup setup = xml.LoadSetup();
            Assert.True(setup.LogDelete);
            Assert.Equal(30, setup.LogSavedDays);
            Assert.False(setup.bEventPopupEn);
        }
        finally
        {
            File.WriteAllText(xml.xmlFile, saved);
        }
    }
}
