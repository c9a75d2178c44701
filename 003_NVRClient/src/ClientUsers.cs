/*
 * Edits the client's user list in place. SetUserList takes the caller's list, and the list box
 * shows the IDs from it. Selecting an ID fills the ID, password and confirmation boxes, plus an
 * account grid with one row per server of the main window's server list. Add, Edit and Delete each
 * check their input and ask for confirmation. They then change that same list, call the main
 * window's SaveClientUserList and rebuild the list box. SetUserList must run before any selection
 * or button, as every lookup walks the list it stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Setup page of the client's own users and their server accounts: a user logs in to the
    /// client with its ID and password and to each server of the list with the account given for
    /// that server (none: the server is not in the user's list). Changes are saved at once
    /// (SaveClientUserList). Account grid columns: 0 Server, 1 ID, 2 PW.
    /// </summary>
    public partial class ClientUsers : UserControl
    {
        /// <summary>
        /// The caller's own list object, not a copy: Add and Delete change it directly before it is
        /// saved.
        /// </summary>
        private List<UserAuthority> m_listUser;

        public ClientUsers()
        {
            InitializeComponent();

            this.BackColor = Color.White;
            dataGridViewAccount.RowHeadersVisible = false;
            dataGridViewAccount.BackgroundColor = Color.White;
            dataGridViewAccount.AllowUserToAddRows = false;
            dataGridViewAccount.AllowUserToDeleteRows = false;

            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            dataGridViewAccount.Columns.Add("Server", res.GetString("SF_LB_NAME"));
            dataGridViewAccount.Columns.Add("ID", res.GetString("SF_LB_ID"));
            dataGridViewAccount.Columns.Add("PW", res.GetString("SF_LB_PW"));
            // The server column only names the row's server; SetUser reads that name back as the
            // account's key, so it must not be edited.
            dataGridViewAccount.Columns[0].ReadOnly = true;
            dataGridViewAccount.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            labelTitle.Text = res.GetString("SU_LB_USER_MAIN");
            labelList.Text = res.GetString("SU_LB_USER_LIST");
            groupBoxUser.Text = res.GetString("SU_LB_USER_SETTING");
            labelID.Text = res.GetString("SU_LB_USER_ID");
            labelPW.Text = res.GetString("SU_LB_USER_PW");
            labelConfirm.Text = res.GetString("SU_LB_CONFIRM");
            labelAccount.Text = res.GetString("SU_LB_SERVER_PERMISSION");
            buttonAdd.Text = res.GetString("SU_BTN_ADD");
            buttonEdit.Text = res.GetString("SU_BTN_EDIT");
            buttonDelete.Text = res.GetString("SU_BTN_DELETE");
        }

        /// <summary>
        /// Items are the IDs as strings. After Clear nothing is selected, so choosing index 0
        /// always raises SelectedIndexChanged and fills the fields with the first user. An empty
        /// list leaves the fields as they were.
        /// </summary>
        public void SetUserList(List<UserAuthority> list)
        {
            m_listUser = list;
            listBoxUser.Items.Clear();
            foreach (UserAuthority ua in list)
                listBoxUser.Items.Add(ua.ID);
            if (listBoxUser.Items.Count > 0)
                listBoxUser.SelectedIndex = 0;
        }

        /// <summary>
        /// Exact, case-sensitive ID match; the first user with that ID wins and null means none.
        /// Add relies on null to refuse a duplicate, Edit and Delete to refuse an unknown ID.
        /// </summary>
        private UserAuthority FindUser(string strID)
        {
            foreach (UserAuthority ua in m_listUser)
            {
                if (ua.ID == strID)
                    return ua;
            }
            return null;
        }

        /// <summary>
        /// The user's fields, with one account row for each server of the list.
        /// </summary>
        private void listBoxUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A cleared selection leaves the fields and grid showing the previous user.
            UserAuthority ua = listBoxUser.SelectedItem == null ? null : FindUser(listBoxUser.SelectedItem.ToString());
            if (ua == null)
                return;
            textBoxID.Text = ua.ID;
            textBoxPW.Text = ua.PW;
            textBoxConfirm.Text = ua.PW;
            dataGridViewAccount.Rows.Clear();
            // Rows follow the server list, not the user's accounts: an account whose server is no
            // longer in the list is not shown, and SetUser rebuilds the accounts from these rows
            // only.
            foreach (Server.Server s in Program.mainWnd.serverList)
            {
                ServerAccount account = null;
                // No break: when two accounts carry the same server name, the last one fills the
                // row.
                foreach (ServerAccount sa in ua.ServerAccounts)
                {
                    if (sa.Name == s.Name)
                        account = sa;
                }
                dataGridViewAccount.Rows.Add(s.Name, account == null ? "" : account.ID, account == null ? "" : account.PW);
            }
        }

        private void dataGridViewAccount_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only what is painted changes; the cell value keeps the real password, so "abc1" is
            // shown as "****" while SetUser still reads "abc1".
            if (e.ColumnIndex == 2 && e.Value is string)
            {
                e.Value = new string('*', ((string)e.Value).Length);
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Checks the ID and password; shows the reason and returns false when refused.
        /// </summary>
        private bool CheckInput()
        {
            string strMsg = null;
            // Checks run in this order and only the first failure is shown. The blank test uses
            // the trimmed ID but the length limit counts the text as typed, so " abc" counts 4;
            // the password is never trimmed.
            if (textBoxID.Text.Trim() == "")
                strMsg = "MSG_INPUT_ID";
            else if (textBoxID.Text.Length > 32)
                strMsg = "MSG_LESS_ID_LENGHT";
            else if (textBoxPW.Text == "")
                strMsg = "MSG_INPUT_PW";
            else if (textBoxPW.Text != textBoxConfirm.Text)
                strMsg = "MSG_PASSWORD_NOTMATCH";
            // strMsg holds a resource key, turned into the localized text here.
            if (strMsg != null)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString(strMsg));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The user gets the page's password and an account for each server whose row has an ID.
        /// </summary>
        private void SetUser(UserAuthority ua)
        {
            // Commits a cell still being edited, so its typed value is in the row before the rows
            // are read.
            dataGridViewAccount.EndEdit();
            ua.PW = textBoxPW.Text;
            // The accounts are rebuilt from scratch: a row with an empty ID gives no account, so
            // clearing a server's ID removes that server from the user. The user's own ID is not
            // changed here.
            ua.ServerAccounts.Clear();
            foreach (DataGridViewRow row in dataGridViewAccount.Rows)
            {
                string strID = row.Cells[1].Value == null ? "" : row.Cells[1].Value.ToString();
                if (strID == "")
                    continue;
                ServerAccount sa = new ServerAccount();
                sa.Name = row.Cells[0].Value.ToString();
                sa.ID = strID;
                // A row with an ID but no password gives an account whose password is "".
                sa.PW = row.Cells[2].Value == null ? "" : row.Cells[2].Value.ToString();
                ua.ServerAccounts.Add(sa);
            }
        }

        /// <summary>
        /// A Yes/No box titled with the page title; only Yes returns true.
        /// </summary>
        private bool Confirm(string strKey)
        {
            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            return TopMostMessageBox.Show(res.GetString(strKey), res.GetString("SU_LB_USER_MAIN"), MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        /// <summary>
        /// Saves first, then rebuilds the list box from the changed list and reselects strID;
        /// IndexOf gives -1 when the ID is absent, which leaves nothing selected.
        /// </summary>
        private void SaveAndShow(string strID)
        {
            Program.mainWnd.SaveClientUserList();
            SetUserList(m_listUser);
            listBoxUser.SelectedIndex = listBoxUser.Items.IndexOf(strID);
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            if (!CheckInput())
                return;
            // The trimmed ID is the key, so " bob " is added as "bob" and a later " bob" is
            // refused as a duplicate.
            string strID = textBoxID.Text.Trim();
            if (FindUser(strID) != null)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_INPUT_ID_ALREADY"));
                return;
            }
            if (!Confirm("MSG_ADD_APPLY"))
                return;
            // The new user gets its password and accounts before it joins the list and the list is
            // saved.
            UserAuthority ua = new UserAuthority();
            ua.ID = strID;
            SetUser(ua);
            m_listUser.Add(ua);
            SaveAndShow(strID);
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            if (!CheckInput())
                return;
            string strID = textBoxID.Text.Trim();
            // The user is found by the ID in the text box, not by the selected list entry, so
            // typing another ID edits that user or fails as not found.
            UserAuthority ua = FindUser(strID);
            if (ua == null)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_NOTFOUND_INFO_USER"));
                return;
            }
            if (!Confirm("MSG_USER_CHECK_EDIT"))
                return;
            SetUser(ua);
            SaveAndShow(strID);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // CheckInput is not used here: only the ID box counts, and the checks below refuse an
            // unknown ID, the "root" user and the user now logged in, in that order.
            string strID = textBoxID.Text.Trim();
            UserAuthority ua = FindUser(strID);
            string strMsg = null;
            if (ua == null)
                strMsg = "MSG_NOTFOUND_INFO_USER";
            else if (strID == "root")
                strMsg = "MSG_NOT_DELETE_ROOT";
            else if (ua == Program.mainWnd.curUser)
                strMsg = "MSG_USER_CHECK_USING_USER";
            if (strMsg != null)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString(strMsg));
                return;
            }
            if (!Confirm("MSG_USER_CHECK_DELETE"))
                return;
            m_listUser.Remove(ua);
            // After the removal the list box selects "root", the user that cannot be deleted.
            SaveAndShow("root");
        }
    }
}
