/*
 * A recorder's users are listed in a grid, and the selected user fills an edit form. Add, change,
 * delete and group-wide rights requests go out over the owner's relay connection. StartUser asks
 * for the user list and locks the page. UpdateUserMsg may arrive on another thread, so it moves
 * onto the UI thread; it then rebuilds the list from the returned XML, or asks for it again after
 * a confirmed change. Every request locks the page through ControlUsed(false), and either an
 * answer or the 10 s timer unlocks it. m_listUser holds the loaded users; the grid selection,
 * FindUser and the buttons' checks all read it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace NVRClient
{
    /// <summary>
    /// Setup page of a recorder's users (user.xml). StartUser asks for user.xml, which arrives
    /// through UpdateUserMsg(1002, xml). A user is added (1236), deleted (1237) or changed (1238)
    /// with user.xml's fields in its order, "ID,PW,GROUP,CommonCheck,LeftTabCheck,CameraEnable,
    /// SetupCheck" (a delete carries the ID only); 1239 gives every user of a group the rights
    /// "GROUP,CommonCheck,LeftTabCheck,CameraEnable,SetupCheck". Each is answered "ID,1" (or
    /// "GROUP,1") when done, after which the page reads user.xml again.
    /// </summary>
    public partial class SetupUser : UserControl
    {
        /// <summary>
        /// The owner supplies the selected server, the command sender, the XML node names and the
        /// main window's locking.
        /// </summary>
        private NVRClientMain m_pClientMain;
        /// <summary>
        /// Reused for every load, because LoadXml replaces its whole content.
        /// </summary>
        private XmlDocument xmlDoc = new XmlDocument();
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the UI thread; it runs only while the page is
        /// locked.
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>The users of user.xml, each as its seven fields.</summary>
        private List<string[]> m_listUser = new List<string[]>();

        /// <summary>
        /// Signatures used with Invoke to re-enter these methods on the UI thread.
        /// </summary>
        private delegate void SafeUpdateUserMsg(int nCmd, string strPacket);
        private delegate void ControlUsed_Invoke(bool bUsed);

        public SetupUser(NVRClientMain clientMain)
        {
            m_pClientMain = clientMain;

            // Must come first, since every control configured below is created here.
            InitializeComponent();

            this.BackColor = Color.White;
            dataGridViewUser.RowHeadersVisible = false;
            dataGridViewUser.BackgroundColor = Color.White;
            dataGridViewUser.AlternatingRowsDefaultCellStyle.BackColor = Color.Azure;
            // Full-row, single, read-only selection makes SelectedRows[0] in SelectionChanged the
            // one chosen user.
            dataGridViewUser.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewUser.AllowUserToAddRows = false;
            dataGridViewUser.MultiSelect = false;
            dataGridViewUser.ReadOnly = true;

            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            // Column 0 holds the ID that SelectionChanged looks up, and column 1 holds the group.
            dataGridViewUser.Columns.Add("ID", res.GetString("SU_LB_USER_ID"));
            dataGridViewUser.Columns.Add("Group", res.GetString("SU_LB_USER_GROUP"));
            dataGridViewUser.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            labelTitle.Text = res.GetString("SU_TR_USER_MANAGER");
            groupBoxUser.Text = res.GetString("SU_LB_USER_SETTING");
            labelID.Text = res.GetString("SU_LB_USER_ID");
            labelPW.Text = res.GetString("SU_LB_USER_PW");
            labelConfirm.Text = res.GetString("SU_LB_CONFIRM");
            labelGroup.Text = res.GetString("SU_LB_GROUP_NAME");
            groupBoxPermission.Text = res.GetString("SU_LB_USER_PERMISSION");
            // CommonCheck, then LeftTabCheck's site, search, PTZ and setup.
            checkedListBoxMenu.Items.AddRange(new object[] { res.GetString("SU_TR_BACKUP"), res.GetString("SU_TR_SITE"),
                res.GetString("SU_TR_SEARCH"), res.GetString("SU_TR_PTZ"), res.GetString("SU_TR_SETUP") });
            // SetupCheck's device, storage, schedule, network, camera setting, camera condition, user.
            checkedListBoxSetup.Items.AddRange(new object[] { res.GetString("SU_TR_DEVICE_MANAGER"), res.GetString("SU_TR_STORAGE_MANAGER"),
                res.GetString("SU_TR_SCHEDULT_MANAGER"), res.GetString("SU_TR_SYSTEM_MANAGER"), res.GetString("SU_TR_CAMERA_MAIN_SETTING"),
                res.GetString("SU_TR_CAMERA_CONDITION"), res.GetString("SU_TR_USER_MANAGER") });
            buttonAdd.Text = res.GetString("SU_BTN_USER_ADD");
            buttonEdit.Text = res.GetString("SU_BTN_USER_EDIT");
            buttonDelete.Text = res.GetString("SU_BTN_USER_DELETE");
            buttonGroup.Text = res.GetString("SU_BTN_APPLYALL");

            // A request that gets no answer within 10 s unlocks the page again.
            timer.Tick += new EventHandler(timer_ControlUsed);
            // In milliseconds.
            timer.Interval = 10000;
        }

        private void timer_ControlUsed(object sender, EventArgs e)
        {
            timer.Stop();
            ControlUsed(true);
        }

        /// <summary>
        /// Locks (false) or unlocks (true) the grid, the buttons and the owner's controls together.
        /// Invoke waits for the UI thread. The timer is stopped on every call, so an unlock cancels
        /// a pending timeout and a new lock restarts the full 10 s.
        /// </summary>
        private void ControlUsed(bool bUsed)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ControlUsed_Invoke(ControlUsed), new object[] { bUsed });
                return;
            }
            m_pClientMain.CursorEable(bUsed);
            dataGridViewUser.Enabled = bUsed;
            buttonAdd.Enabled = bUsed;
            buttonEdit.Enabled = bUsed;
            buttonDelete.Enabled = bUsed;
            buttonGroup.Enabled = bUsed;
            m_pClientMain.MainControlEnable(bUsed);
            timer.Stop();
            if (!bUsed)
                timer.Start();
        }

        /// <summary>
        /// Does nothing without a selected server, so the page then stays unlocked. RequestXml is
        /// set on the server before the request is sent.
        /// </summary>
        public void StartUser()
        {
            if (m_pClientMain.SelectedServer != null)
            {
                dataGridViewUser.Rows.Clear();
                m_pClientMain.SelectedServer.RequestXml = "user.xml";
                m_pClientMain.netCmd.Send_RelayCommand(m_pClientMain.SelectedServer, "1002user.xml");
                ControlUsed(false);
            }
        }

        /// <summary>
        /// Unlocks even when an answer is still pending, and stops the timeout.
        /// </summary>
        public void HideUser()
        {
            timer.Stop();
            ControlUsed(true);
        }

        /// <summary>
        /// 1002: user.xml; 1236-1239: "ID,1" when done, "ID,0" when refused, "-1000" while another
        /// user changes the setup.
        /// </summary>
        public void UpdateUserMsg(int nCmd, string strPacket)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SafeUpdateUserMsg(UpdateUserMsg), new object[] { nCmd, strPacket });
                return;
            }

            // The list is rebuilt before unlocking, so the buttons never act on a half-loaded
            // list.
            if (nCmd == 1002)
            {
                LoadUsers(strPacket);
                ControlUsed(true);
                return;
            }

            // "guest,1" splits into two parts ending in "1", so StartUser reloads user.xml and
            // locks again until it arrives. "guest,0" falls through to the failure message.
            string[] strResult = strPacket.Split(',');
            if (strResult.Length == 2 && strResult[1] == "1")
            {
                StartUser();
                return;
            }
            if (strPacket == "-1000")
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_SETUP_WORKING"));
            else
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_FAILED") + ":" + strPacket);
            // Any refusal unlocks right away, without reloading.
            ControlUsed(true);
        }

        /// <summary>
        /// Rebuilds m_listUser, the grid and the group list from the XML. It then lets the owner
        /// reload its own rights from the saved file.
        /// </summary>
        private void LoadUsers(string strXml)
        {
            Server.Server s = m_pClientMain.SelectedServer;
            xmlDoc.LoadXml(strXml);
            m_listUser.Clear();
            dataGridViewUser.Rows.Clear();
            comboBoxGroup.Items.Clear();
            foreach (XmlNode node in xmlDoc.SelectNodes("/User/UserData"))
            {
                // One string per name in m_strXMLNodeUser, in that order: index 0 is the ID, 1 the
                // password, 2 the group and 3 to 6 the rights strings.
                string[] user = new string[m_pClientMain.m_strXMLNodeUser.Length];
                for (int i = 0; i < user.Length; i++)
                    user[i] = node[m_pClientMain.m_strXMLNodeUser[i]].InnerText;
                m_listUser.Add(user);
                // Each group is listed once, in the order it first appears.
                if (!comboBoxGroup.Items.Contains(user[2]))
                    comboBoxGroup.Items.Add(user[2]);
            }
            foreach (string[] user in m_listUser)
            {
                // The row gets its values before it joins the grid, which selects it at once.
                DataGridViewRow row = new DataGridViewRow();
                // Only the ID and the group are shown; the password and rights stay in m_listUser.
                row.CreateCells(dataGridViewUser, user[0], user[2]);
                dataGridViewUser.Rows.Add(row);
            }

            // The rights the client has on the server follow the file (NVRClientMain.LoadXML2User).
            string path = Path.Combine(m_pClientMain.NVR_REMOTEPATH + s.IP + "_" + s.Port, "user.xml");
            // When the file is absent, the owner's rights are left as they are.
            if (File.Exists(path))
                m_pClientMain.LoadXML2User(path, s);
        }

        /// <summary>
        /// Exact, case-sensitive match on the ID; null means not found, which the add, edit and
        /// delete checks rely on.
        /// </summary>
        private string[] FindUser(string strID)
        {
            foreach (string[] user in m_listUser)
            {
                if (user[0] == strID)
                    return user;
            }
            return null;
        }

        private void dataGridViewUser_SelectionChanged(object sender, EventArgs e)
        {
            // Empty while rows are being cleared or reloaded.
            if (dataGridViewUser.SelectedRows.Count == 0)
                return;
            string[] user = FindUser(dataGridViewUser.SelectedRows[0].Cells[0].Value.ToString());
            if (user == null)
                return;
            textBoxID.Text = user[0];
            textBoxPW.Text = user[1];
            textBoxConfirm.Text = user[1];
            comboBoxGroup.Text = user[2];
            // CommonCheck "1" and LeftTabCheck "0110" join into "10110": backup and PTZ are
            // checked, site and setup are not, and search is checked. Items beyond the string's
            // end stay unchecked.
            string strMenu = user[3] + user[4];
            for (int i = 0; i < checkedListBoxMenu.Items.Count; i++)
                checkedListBoxMenu.SetItemChecked(i, i < strMenu.Length && strMenu[i] == '1');
            // Character i of SetupCheck drives setup item i, in the order the constructor adds
            // them.
            for (int i = 0; i < checkedListBoxSetup.Items.Count; i++)
                checkedListBoxSetup.SetItemChecked(i, i < user[6].Length && user[6][i] == '1');
            SetCameraList(user[5]);
        }

        /// <summary>
        /// One item per channel, as many as the user's CameraEnable has or the server's cameras
        /// need, named after its camera.
        /// </summary>
        private void SetCameraList(string strEnable)
        {
            // Builds the channel list. nCount is the larger of the CameraEnable length and the
            // highest camera number. For example, "1101" with cameras numbered up to 8 gives 8
            // items, and items 5 to 8 are unchecked.
            Server.Server s = m_pClientMain.SelectedServer;
            int nCount = strEnable.Length;
            if (s.cameras != null)
            {
                foreach (Camera c in s.cameras)
                    nCount = Math.Max(nCount, c.No);
            }
            checkedListBoxCamera.Items.Clear();
            for (int i = 0; i < nCount; i++)
            {
                string strName = "CH" + (i + 1);
                if (s.cameras != null)
                {
                    foreach (Camera c in s.cameras)
                    {
                        // Camera numbers are 1-based. If two cameras share a number, the later
                        // one's name is used, such as "3 Lobby".
                        if (c.No == i + 1)
                            strName = c.No + " " + c.Name;
                    }
                }
                checkedListBoxCamera.Items.Add(strName);
                checkedListBoxCamera.SetItemChecked(i, i < strEnable.Length && strEnable[i] == '1');
            }
        }

        /// <summary>
        /// One character per item from nStart, nCount items long: "1" for checked, "0" otherwise.
        /// </summary>
        private static string CheckString(CheckedListBox list, int nStart, int nCount)
        {
            string str = "";
            for (int i = nStart; i < nStart + nCount; i++)
                str += list.GetItemChecked(i) ? "1" : "0";
            return str;
        }

        /// <summary>
        /// The rights as user.xml writes them: CommonCheck,LeftTabCheck,CameraEnable,SetupCheck.
        /// </summary>
        private string Rights()
        {
            // With backup, site and PTZ checked, cameras 1 and 3 of four checked and no setup
            // rights, the result is "1,1101,1010,0000000". The camera part is as long as the
            // current camera list, which the last selection built.
            return CheckString(checkedListBoxMenu, 0, 1) + "," + CheckString(checkedListBoxMenu, 1, 4) + "," +
                CheckString(checkedListBoxCamera, 0, checkedListBoxCamera.Items.Count) + "," + CheckString(checkedListBoxSetup, 0, 7);
        }

        /// <summary>
        /// Checks the ID, password and group; shows the reason and returns false when refused.
        /// </summary>
        private bool CheckInput()
        {
            // The first failing check decides the message. The 32-character ID limit counts the
            // untrimmed text, and the password is compared as typed, without trimming.
            string strMsg = null;
            if (textBoxID.Text.Trim() == "")
                strMsg = "MSG_INPUT_ID";
            else if (textBoxID.Text.Length > 32)
                strMsg = "MSG_LESS_ID_LENGHT";
            else if (textBoxPW.Text == "")
                strMsg = "MSG_INPUT_PW";
            else if (textBoxPW.Text != textBoxConfirm.Text)
                strMsg = "MSG_PASSWORD_NOTMATCH";
            else if (comboBoxGroup.Text.Trim() == "")
                strMsg = "MSG_INPUT_GROUPNAME";
            if (strMsg != null)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString(strMsg));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refuses when no server is selected or it is not connected. The user must answer Yes, and
        /// only then is the command sent and the page locked until an answer or the timeout.
        /// </summary>
        private void SendUserCommand(string strConfirmKey, string strCmd)
        {
            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            if (m_pClientMain.SelectedServer == null || !m_pClientMain.SelectedServer.bConnected)
            {
                TopMostMessageBox.Show(res.GetString("MSG2"));
                return;
            }
            if (TopMostMessageBox.Show(res.GetString(strConfirmKey), res.GetString("SU_TR_USER_MANAGER"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            m_pClientMain.netCmd.Send_RelayCommand(m_pClientMain.SelectedServer, strCmd);
            ControlUsed(false);
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Only a connection logged in as root may add. The ID must also pass CheckInput and
            // must not be in the list yet; the ID and group are trimmed, the password is not.
            if (m_pClientMain.SelectedServer.ServerID != "root")
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_NOT_ROOT_USER_ADD"));
                return;
            }
            if (!CheckInput())
                return;
            if (FindUser(textBoxID.Text.Trim()) != null)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_INPUT_ID_ALREADY"));
                return;
            }
            SendUserCommand("MSG_ADD_APPLY", "1236" + textBoxID.Text.Trim() + "," + textBoxPW.Text + "," + comboBoxGroup.Text.Trim() + "," + Rights());
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            if (!CheckInput())
                return;
            // A change needs an existing ID and has no root check here; the full record is sent
            // again.
            if (FindUser(textBoxID.Text.Trim()) == null)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_NOTFOUND_INFO_USER"));
                return;
            }
            SendUserCommand("MSG_USER_CHECK_EDIT", "1238" + textBoxID.Text.Trim() + "," + textBoxPW.Text + "," + comboBoxGroup.Text.Trim() + "," + Rights());
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            string strID = textBoxID.Text.Trim();
            string strMsg = null;
            // The checks run in this order: the connection is root, the user exists, the user is
            // not root, and the user is not the one logged in. Only the ID is sent.
            if (m_pClientMain.SelectedServer.ServerID != "root")
                strMsg = "MSG_NOT_ROOT_USER_DELETE";
            else if (FindUser(strID) == null)
                strMsg = "MSG_NOTFOUND_INFO_USER";
            else if (strID == "root")
                strMsg = "MSG_NOT_DELETE_ROOT";
            else if (strID == m_pClientMain.SelectedServer.ServerID)
                strMsg = "MSG_USER_CHECK_USING_USER";
            if (strMsg != null)
            {
                TopMostMessageBox.Show(res.GetString(strMsg));
                return;
            }
            SendUserCommand("MSG_USER_CHECK_DELETE", "1237" + strID);
        }

        /// <summary>
        /// Only the group name is required. The rights come from the current checks and apply to
        /// every user of that group.
        /// </summary>
        private void buttonGroup_Click(object sender, EventArgs e)
        {
            if (comboBoxGroup.Text.Trim() == "")
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_INPUT_GROUPNAME"));
                return;
            }
            SendUserCommand("MSG_EDIT_APPLY", "1239" + comboBoxGroup.Text.Trim() + "," + Rights());
        }
    }
}
