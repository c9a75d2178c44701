using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using NVRClient;
using NVRClient.Server;
using Xunit;

/// <summary>
/// The setup pages, opened from the setup tree for LocalServer (the recorder stand-in) as a user
/// clicks them; each test puts back what it changed and leaves the Site page shown.
/// </summary>
[Collection("Client")]
public class SetupTests : IDisposable
{
    readonly ClientFixture m_client;
    static readonly string RecorderDir = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SetupTests).Assembly.CodeBase).LocalPath), "recorder");

    public SetupTests(ClientFixture client)
    {
        m_client = client;
        m_client.WaitUntil(() => Local != null && Local.bConnected && Local.UserData != null && Local.cameras != null, 30);
        m_client.Settle();
    }

    public void Dispose()
    {
        m_client.Run(() => Main.leftMenu1.SetBtnMenu("Site"));
    }

    NVRClientMain Main { get { return m_client.Main; } }

    Server Local { get { return Main.serverList == null ? null : Main.serverList.FirstOrDefault(s => s.Name == "LocalServer"); } }

    static T Ctl<T>(object page, string strName) where T : Control
    {
        return (T)ClientFixture.Field(page, strName);
    }

    /// <summary>One of the recorder stand-in's files, as it keeps it.</summary>
    XmlDocument RecorderFile(string strName)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(Path.Combine(RecorderDir, "127.0.0.1_" + Local.Port, strName));
        return doc;
    }

    /// <summary>
    /// Clicks the page's node in the setup tree (for "Camera", the camera's node) and returns the
    /// page the main window then shows, or null when it shows none.
    /// </summary>
    T Open<T>(string strPage, string strCamera = null) where T : Control
    {
        return m_client.Run(() =>
        {
            if (Main.curMenu != "Setup")
                Main.leftMenu1.SetBtnMenu("Setup");
            TreeView tv = (TreeView)ClientFixture.Field(Main.leftMenu1, "tvSetup");
            IEnumerable<TreeNode> nodes = tv.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>());
            TreeNode node = strCamera == null ? nodes.First(n => (string)n.Tag == strPage)
                : nodes.SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Text == strCamera);
            typeof(LeftMenu).GetMethod("tvSetup_NodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Main.leftMenu1, new object[] { tv, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0) });
            SplitContainer split = (SplitContainer)ClientFixture.Field(Main, "splitContainer1");
            return split.Panel2.Controls.OfType<T>().FirstOrDefault();
        });
    }

    /// <summary>
    /// Clicks the button while a timer answers each message box it brings up with the next of
    /// the answers ("Yes", "No"; "OK" when they have run out); returns the messages' texts.
    /// </summary>
    List<string> Click(Button button, params string[] answers)
    {
        return Click(null, button, answers);
    }

    /// <summary>
    /// As Click, with the page's values set first, in the same turn of the UI thread (no answer
    /// of the recorder comes in between).
    /// </summary>
    List<string> Click(Action set, Button button, params string[] answers)
    {
        List<string> messages = new List<string>();
        m_client.Run(() =>
        {
            if (set != null)
                set();
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    messages.Add(text != null ? (string)text.GetValue(f) : f.Text);
                    string answer = messages.Count <= answers.Length ? answers[messages.Count - 1] : "OK";
                    f.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == answer).PerformClick();
                }
            };
            timer.Start();
            button.PerformClick();
            timer.Stop();
        });
        return messages;
    }

    string Msg(string strKey)
    {
        return Main.m_ResourceManager.GetString(strKey);
    }

    [Fact]
    public void GeneralPageSendsTheLogDaysAndBacksUpAndRestoresTheClientFiles()
    {
        ClientGeneral page = Open<ClientGeneral>("ClientGeneral");
        string backup = Path.Combine(Path.GetTempPath(), "setup_test_backup");
        try
        {
            m_client.Run(() => Ctl<ComboBox>(page, "cbSavedDays").SelectedItem = "60");
            m_client.WaitUntil(() => RecorderFile("system.xml").DocumentElement["LogSavedDays"].InnerText == "60", 10);
            Click(Ctl<Button>(page, "btnApply"));
            Assert.Equal(60, new SetupXml().LoadSetup().LogSavedDays);

            m_client.Run(() => Ctl<TextBox>(page, "textBoxBrowse").Text = backup);
            Assert.Equal(new[] { Msg("MSG_SUCCESS") }, Click(Ctl<Button>(page, "buttonBackup")));
            Assert.True(File.Exists(Path.Combine(backup, "NVRClient", "Setup.xml")));

            m_client.Run(() => Ctl<ComboBox>(page, "cbSavedDays").SelectedItem = "30");
            Click(Ctl<Button>(page, "btnApply"));
            string strCheck = m_client.Run(() =>
            {
                using (SelectRestoreItem dlg = new SelectRestoreItem(null, backup))
                {
                    Assert.False(Ctl<CheckBox>(dlg, "ckView").Enabled);
                    Ctl<CheckBox>(dlg, "ckServer").Checked = false;
                    Ctl<CheckBox>(dlg, "ckBookmark").Checked = false;
                    Ctl<CheckBox>(dlg, "ckEmap").Checked = false;
                    return dlg.GetCheckList();
                }
            });
            Assert.Equal("000100", strCheck);
            m_client.Run(() => page.restoreFile(backup, strCheck));
            Assert.Equal(60, new SetupXml().LoadSetup().LogSavedDays);
        }
        finally
        {
            m_client.Run(() => Ctl<ComboBox>(page, "cbSavedDays").SelectedItem = "30");
            Click(Ctl<Button>(page, "btnApply"));
            Directory.Delete(backup, true);
        }
    }

    [Fact]
    public void ClientUsersPageAddsAUserWhoCanThenLogIn()
    {
        ClientUsers page = Open<ClientUsers>("ClientUsers");
        m_client.Run(() =>
        {
            Ctl<TextBox>(page, "textBoxID").Text = "night";
            Ctl<TextBox>(page, "textBoxPW").Text = "night1";
            Ctl<TextBox>(page, "textBoxConfirm").Text = "night1";
            DataGridView grid = Ctl<DataGridView>(page, "dataGridViewAccount");
            grid.Rows[0].Cells[1].Value = "guard";
            grid.Rows[0].Cells[2].Value = "guard";
        });
        Click(Ctl<Button>(page, "buttonAdd"), "Yes");
        try
        {
            UserAuthority night = new UserAuthorityXml().LoadUserList().Single(u => u.ID == "night");
            Assert.Equal("guard", night.ServerAccounts.Single(a => a.Name == "LocalServer").ID);
            m_client.Run(() =>
            {
                using (LoginForm dlg = new LoginForm(Main.userList, 0, Main.m_ResourceManager))
                {
                    dlg.Show();
                    dlg.Controls["tbID"].Text = "night";
                    dlg.Controls["tbPW"].Text = "night1";
                    ((Button)dlg.Controls["btnOK"]).PerformClick();
                    Assert.Equal(DialogResult.OK, dlg.DialogResult);
                }
            });
        }
        finally
        {
            m_client.Run(() => Ctl<TextBox>(page, "textBoxID").Text = "night");
            Click(Ctl<Button>(page, "buttonDelete"), "Yes");
        }
        Assert.DoesNotContain(new UserAuthorityXml().LoadUserList(), u => u.ID == "night");
    }

    [Fact]
    public void DevicePageAddsAndDeletesACamera()
    {
        SetupDevice page = Open<SetupDevice>("Device");
        DataGridView grid = Ctl<DataGridView>(page, "dataGridViewDevice");
        m_client.WaitUntil(() => grid.Rows.Count == Local.cameras.Count && grid.Rows[0].Cells[7].Value.ToString() != "", 10);
        int nCount = m_client.Run(() => grid.Rows.Count);
        m_client.Run(() =>
        {
            Ctl<TextBox>(page, "textBoxName").Text = "Gate";
            Ctl<TextBox>(page, "textBoxAddress").Text = "127.0.1.9";
        });
        Click(Ctl<Button>(page, "buttonAdd"), "Yes");
        m_client.WaitUntil(() => grid.Rows.Count == nCount + 1 && Local.cameras.Any(c => c.Name == "Gate"), 10);
        Assert.NotNull(RecorderFile("device.xml").SelectSingleNode("//device[CamName='Gate' and CamAddr='127.0.1.9']"));

        page = Open<SetupDevice>("Device");
        m_client.WaitUntil(() => grid.Rows.Count == nCount + 1 && grid.Rows[nCount].Cells[7].Value.ToString() == Msg("SF_LB_CONNECTED"), 10);
        m_client.Run(() => grid.CurrentCell = grid.Rows[nCount].Cells[0]);
        Click(Ctl<Button>(page, "buttonDelete"), "Yes");
        m_client.WaitUntil(() => grid.Rows.Count == nCount && Local.cameras.Count == nCount, 10);
        Assert.Null(RecorderFile("device.xml").SelectSingleNode("//device[CamName='Gate']"));
    }

    [Fact]
    public void StoragePageWritesRecyclingAndKeepDays()
    {
        SetupStorage page = Open<SetupStorage>("Storage");
        CheckBox recycle = Ctl<CheckBox>(page, "checkRecycle");
        CheckBox keep = Ctl<CheckBox>(page, "checkBoxKeepDays");
        m_client.WaitUntil(() => recycle.Enabled && keep.Checked, 10);
        m_client.Run(() => { recycle.Checked = false; keep.Checked = false; });
        Click(Ctl<Button>(page, "button_Add"), "Yes");
        m_client.WaitUntil(() => RecorderFile("system.xml").DocumentElement["DiskRecycleEn"].InnerText == "0", 10);
        Assert.Equal("0", RecorderFile("system.xml").DocumentElement["SavedDays"].InnerText);

        // The page shows the recorder's values again, not the ones it had.
        m_client.Run(() => { recycle.Checked = true; keep.Checked = true; });
        page = Open<SetupStorage>("Storage");
        m_client.WaitUntil(() => !recycle.Checked && !keep.Checked, 10);

        m_client.Run(() => { recycle.Checked = true; keep.Checked = true; Ctl<TextBox>(page, "textBoxKeepDays").Text = "30"; });
        // No: the recordings older than 30 days stay.
        Click(Ctl<Button>(page, "button_Add"), "Yes", "No");
        m_client.WaitUntil(() => RecorderFile("system.xml").DocumentElement["SavedDays"].InnerText == "30", 10);
        Assert.Equal("1", RecorderFile("system.xml").DocumentElement["DiskRecycleEn"].InnerText);
    }

    [Fact]
    public void SchedulePageWritesTheRecordingType()
    {
        SetupSchedules page = Open<SetupSchedules>("Schedule");
        DataGridView grid = Ctl<DataGridView>(page, "dataGridViewSchedule");
        m_client.WaitUntil(() => grid.Enabled && grid.Rows.Count > 2, 10);
        string strType = m_client.Run(() => (string)grid.Rows[2].Cells[2].Value);
        m_client.Run(() => grid.Rows[2].Cells[2].Value = Msg("SU_LB_RECORDING_NONE"));
        Click(Ctl<Button>(page, "buttonApply"), "Yes");
        m_client.WaitUntil(() => RecorderFile("schedule.xml").SelectSingleNode("//schedule[ChNo='3']/RecType").InnerText == "0", 10);

        page = Open<SetupSchedules>("Schedule");
        m_client.WaitUntil(() => grid.Enabled && grid.Rows.Count > 2, 10);
        Assert.Equal(Msg("SU_LB_RECORDING_NONE"), m_client.Run(() => grid.Rows[2].Cells[2].Value));
        m_client.Run(() => grid.Rows[2].Cells[2].Value = strType);
        Click(Ctl<Button>(page, "buttonApply"), "Yes");
        m_client.WaitUntil(() => RecorderFile("schedule.xml").SelectSingleNode("//schedule[ChNo='3']/RecType").InnerText != "0", 10);
    }

    [Fact]
    public void NetworkPageWritesTheWebPortAndMovesTheServerToANewPort()
    {
        SetupNetwork page = Open<SetupNetwork>("System");
        TextBox web = Ctl<TextBox>(page, "textBoxWebPort");
        TextBox port = Ctl<TextBox>(page, "textBoxServerPort");
        m_client.WaitUntil(() => port.Text == "7500" && web.Text != "", 10);
        string strWeb = m_client.Run(() => web.Text);
        try
        {
            Click(() => { web.Text = "8081"; port.Text = "7509"; }, Ctl<Button>(page, "buttonApply"), "Yes");
            // The client reconnects to the new port (LeftMenu.ChangeServerInfo).
            m_client.WaitUntil(() => Local.Port == 7509 && Local.bConnected && Local.UserData != null, 30);
            Assert.Equal("8081", RecorderFile("system.xml").DocumentElement["WebServer"].InnerText);

            m_client.Run(() => { web.Text = ""; port.Text = ""; });
            page = Open<SetupNetwork>("System");
            m_client.WaitUntil(() => port.Text == "7509" && web.Text == "8081", 10);
        }
        finally
        {
            Click(() => { web.Text = strWeb; port.Text = "7500"; }, Ctl<Button>(page, "buttonApply"), "Yes");
            m_client.WaitUntil(() => Local.Port == 7500 && Local.bConnected && Local.UserData != null, 30);
            // What the client kept of the recorder at the other port.
            string strCache = Path.Combine(ClientFixture.DataRoot, "Remote", "127.0.0.1_7509");
            if (Directory.Exists(strCache))
                Directory.Delete(strCache, true);
            File.Delete(strCache + ".xml");
        }
    }

    [Fact]
    public void CameraSettingPageWritesAResolution()
    {
        SetupCameraSetting page = Open<SetupCameraSetting>("CameraSetting");
        DataGridView grid = Ctl<DataGridView>(page, "dataGridViewCameraMain");
        m_client.WaitUntil(() => grid.Rows.Count > 0 && (string)grid.Rows[0].Cells[6].Value == "1920x1080", 10);
        string strDevice = Path.Combine(RecorderDir, "127.0.0.1_" + Local.Port, "device.xml");
        string strSaved = File.ReadAllText(strDevice);
        try
        {
            m_client.Run(() => { grid.Rows[0].Cells[6].Value = "1280x720"; grid.Rows[0].Cells[8].Value = true; });
            Click(Ctl<Button>(page, "buttonApply"));
            m_client.WaitUntil(() => (string)grid.Rows[0].Cells[9].Value == Msg("MSG_SUCCESS"), 10);
            Assert.Equal("720P", RecorderFile("device.xml").SelectSingleNode("//device[ChNo='1']/CamResolution").InnerText);

            page = Open<SetupCameraSetting>("CameraSetting");
            m_client.WaitUntil(() => grid.Rows.Count > 0 && (string)grid.Rows[0].Cells[6].Value == "1280x720", 10);
        }
        finally
        {
            File.WriteAllText(strDevice, strSaved);
        }
    }

    [Fact]
    public void CameraConditionPageShowsTheCamerasWebPage()
    {
        SetupCameraCondition page = Open<SetupCameraCondition>("Camera", "Entrance");
        Control browser = Ctl<Control>(page, "axWebBrowser1");
        // IPCAM-A is a PLATFORM_ITYPE camera (cameraDB.xml), whose setup page is admin.htm.
        m_client.WaitUntil(() => browser.Text == "http://admin:camera@127.0.1.1:80/admin.htm", 10);
    }

    [Fact]
    public void UserPageAddsAndDeletesARecorderUser()
    {
        SetupUser page = Open<SetupUser>("User");
        DataGridView grid = Ctl<DataGridView>(page, "dataGridViewUser");
        m_client.WaitUntil(() => grid.Enabled && grid.Rows.Count > 0, 10);
        int nCount = m_client.Run(() => grid.Rows.Count);
        m_client.Run(() =>
        {
            Ctl<TextBox>(page, "textBoxID").Text = "op1";
            Ctl<TextBox>(page, "textBoxPW").Text = "op1pw";
            Ctl<TextBox>(page, "textBoxConfirm").Text = "op1pw";
            Ctl<ComboBox>(page, "comboBoxGroup").Text = "User";
            Ctl<CheckedListBox>(page, "checkedListBoxSetup").SetItemChecked(1, false);
        });
        Click(Ctl<Button>(page, "buttonAdd"), "Yes");
        m_client.WaitUntil(() => grid.Enabled && grid.Rows.Count == nCount + 1, 10);
        XmlNode user = RecorderFile("user.xml").SelectSingleNode("//UserData[ID='op1']");
        Assert.Equal("op1pw,User,1011111", user["PW"].InnerText + "," + user["GROUP"].InnerText + "," + user["SetupCheck"].InnerText);

        page = Open<SetupUser>("User");
        m_client.WaitUntil(() => grid.Enabled && grid.Rows.Count == nCount + 1, 10);
        m_client.Run(() => Ctl<TextBox>(page, "textBoxID").Text = "op1");
        Click(Ctl<Button>(page, "buttonDelete"), "Yes");
        m_client.WaitUntil(() => grid.Enabled && grid.Rows.Count == nCount, 10);
        Assert.Null(RecorderFile("user.xml").SelectSingleNode("//UserData[ID='op1']"));
    }

    [Fact]
    public void PagesNeedTheRightsOfTheUser()
    {
        USER_DATA rights = m_client.Run(() => Local.UserData);
        UserAuthority user = m_client.Run(() => Main.curUser);
        try
        {
            // The recorder's user guard has none of the setup rights.
            m_client.Run(() => Local.UserData = Local.userData.Single(u => u.m_strUserID == "guard"));
            Assert.Null(Open<SetupDevice>("Device"));
            Assert.Null(Open<SetupStorage>("Storage"));
            Assert.Null(Open<SetupSchedules>("Schedule"));
            Assert.Null(Open<SetupNetwork>("System"));
            Assert.Null(Open<SetupCameraSetting>("CameraSetting"));
            Assert.Null(Open<SetupUser>("User"));
            Assert.Null(Open<SetupCameraCondition>("Camera", "Entrance"));

            // The client's own pages are root's.
            m_client.Run(() => Main.curUser = new UserAuthority() { ID = "night" });
            Assert.Null(Open<ClientUsers>("ClientUsers"));
        }
        finally
        {
            m_client.Run(() => { Local.UserData = rights; Main.curUser = user; });
        }
        Assert.NotNull(Open<ClientUsers>("ClientUsers"));
    }

    [Fact]
    public void PagesRefuseValuesTheRecorderCannotTake()
    {
        SetupDevice device = Open<SetupDevice>("Device");
        m_client.WaitUntil(() => Ctl<Button>(device, "buttonAdd").Enabled && Ctl<DataGridView>(device, "dataGridViewDevice").Rows.Count > 1, 10);
        m_client.Run(() => { Ctl<TextBox>(device, "textBoxName").Text = "Gate"; Ctl<TextBox>(device, "textBoxAddress").Text = "127.0.1.300"; });
        Assert.Equal(new[] { Msg("MSG_INVALID_ADDRESS") }, Click(Ctl<Button>(device, "buttonAdd")));
        m_client.Run(() => { Ctl<TextBox>(device, "textBoxName").Text = "Lobby"; Ctl<TextBox>(device, "textBoxAddress").Text = "127.0.1.9"; });
        Assert.Equal(new[] { Msg("MSG_INPUT_NAME_ALREADY") }, Click(Ctl<Button>(device, "buttonAdd")));

        SetupNetwork network = Open<SetupNetwork>("System");
        m_client.WaitUntil(() => Ctl<Button>(network, "buttonApply").Enabled, 10);
        m_client.Run(() => { Ctl<TextBox>(network, "textBoxWebPort").Text = "80"; Ctl<TextBox>(network, "textBoxServerPort").Text = "65534"; });
        Assert.Equal(new[] { Msg("MSG_INPUT_PORT_RANGE_65532") }, Click(Ctl<Button>(network, "buttonApply")));
        // The media link takes the server port + 2.
        m_client.Run(() => Ctl<TextBox>(network, "textBoxServerPort").Text = "78");
        Assert.Equal(new[] { Msg("MSG_INPUT_PORT_SAME") }, Click(Ctl<Button>(network, "buttonApply")));

        SetupUser user = Open<SetupUser>("User");
        m_client.WaitUntil(() => Ctl<Button>(user, "buttonAdd").Enabled && Ctl<DataGridView>(user, "dataGridViewUser").Rows.Count > 0, 10);
        m_client.Run(() => { Ctl<TextBox>(user, "textBoxID").Text = "op2"; Ctl<TextBox>(user, "textBoxPW").Text = "a"; Ctl<TextBox>(user, "textBoxConfirm").Text = "b"; });
        Assert.Equal(new[] { Msg("MSG_PASSWORD_NOTMATCH") }, Click(Ctl<Button>(user, "buttonAdd")));
        m_client.Run(() => Ctl<TextBox>(user, "textBoxID").Text = "root");
        Assert.Equal(new[] { Msg("MSG_NOT_DELETE_ROOT") }, Click(Ctl<Button>(user, "buttonDelete")));

        ClientUsers users = Open<ClientUsers>("ClientUsers");
        m_client.Run(() => Ctl<TextBox>(users, "textBoxID").Text = "root");
        Assert.Equal(new[] { Msg("MSG_NOT_DELETE_ROOT") }, Click(Ctl<Button>(users, "buttonDelete")));
    }
}
