/*
 * Shows a fixed-size, always-on-top login dialog. Its OK and Exit buttons both check the typed ID
 * and password against the user list passed in, and the static AUTHUSER value records which button
 * succeeded. The constructor resets that value to 1, so a caller reading AUTHUSER.GetAuthType
 * after the dialog closes sees 1 unless a check passed. OK stores 0 and Exit stores 2. Cancel,
 * Escape and closing the window never run the check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// The outcome of the last login dialog: 0 logged in, 1 cancelled, 2 logged in to leave the
    /// program (the Exit button of the dialog shown on closing).
    /// </summary>
    public static class AUTHUSER
    {
        /// <summary>
        /// Starts at 1 (cancelled) and is shared by every LoginForm, so only the most recent
        /// dialog's outcome is kept.
        /// </summary>
        private static int m_nAuthType = 1;

        public static int GetAuthType()
        {
            return m_nAuthType;
        }

        public static void SetAuthType(int nAuthType)
        {
            m_nAuthType = nAuthType;
        }
    }

    /// <summary>
    /// Asks for a client user's ID and password and checks them against the user list. A wrong
    /// ID or password is refused with a message and the dialog stays open. nMode 2 is the
    /// dialog shown on closing, which also offers Exit.
    /// </summary>
    public class LoginForm : Form
    {
        private Label lbID;
        private Label lbPW;
        private TextBox tbID;
        private TextBox tbPW;
        private Button btnOK;
        private Button btnExit;
        private Button btnCancel;
        private List<UserAuthority> m_userList;
        private System.Resources.ResourceManager m_ResourceManager;

        public string UserID { get { return tbID.Text; } }
        public string UserPW { get { return tbPW.Text; } }

        /// <summary>
        /// nMode 2 is the only value that changes the layout: it shows Exit between OK and Cancel.
        /// All controls sit at fixed pixel positions inside the 330x130 client area.
        /// </summary>
        public LoginForm(List<UserAuthority> userList, int nMode, System.Resources.ResourceManager resManager)
        {
            m_userList = userList;
            m_ResourceManager = resManager;

            this.Text = m_ResourceManager.GetString("TITLE");
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.TopMost = true;
            this.ClientSize = new Size(330, 130);

            lbID = new Label();
            lbID.Text = m_ResourceManager.GetString("SU_LB_USER_ID");
            lbID.SetBounds(15, 18, 90, 20);
            tbID = new TextBox();
            tbID.Name = "tbID";
            tbID.SetBounds(110, 15, 200, 20);
            lbPW = new Label();
            lbPW.Text = m_ResourceManager.GetString("SU_LB_USER_PW");
            lbPW.SetBounds(15, 48, 90, 20);
            tbPW = new TextBox();
            tbPW.Name = "tbPW";
            tbPW.PasswordChar = '*';
            tbPW.SetBounds(110, 45, 200, 20);

            btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = m_ResourceManager.GetString("MF_OK");
            btnOK.SetBounds(70, 90, 75, 25);
            btnOK.Click += new EventHandler(btnOK_Click);
            btnExit = new Button();
            btnExit.Name = "btnExit";
            btnExit.Text = m_ResourceManager.GetString("MAIN_EXIT");
            btnExit.SetBounds(150, 90, 75, 25);
            btnExit.Visible = (nMode == 2);
            btnExit.Click += new EventHandler(btnExit_Click);
            btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = m_ResourceManager.GetString("SF_LB_CANCEL");
            btnCancel.SetBounds(230, 90, 75, 25);
            // Because Cancel has a DialogResult, it closes a modal dialog without calling
            // CheckUser.
            btnCancel.DialogResult = DialogResult.Cancel;

            this.Controls.AddRange(new Control[] { lbID, tbID, lbPW, tbPW, btnOK, btnExit, btnCancel });
            // Enter presses OK and Escape presses Cancel, so pressing Enter also runs the check.
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            // Reset for every new dialog so that an earlier success is not reported for this one.
            AUTHUSER.SetAuthType(1);
        }

        /// <summary>
        /// Returns true only when an entry's ID equals the typed ID exactly (ordinal,
        /// case-sensitive) and its PW equals the typed password. The first entry with that ID
        /// decides. A wrong password there clears the password box and puts focus back in it, and
        /// later entries with the same ID are not tried. An empty ID, or an ID not in the list,
        /// shows a message and leaves both boxes as typed.
        /// </summary>
        private bool CheckUser()
        {
            if (tbID.Text == "")
            {
                MessageBox.Show(this, m_ResourceManager.GetString("MSG_INPUT_ID"), this.Text);
                return false;
            }
            foreach (UserAuthority ua in m_userList)
            {
                if (ua.ID == tbID.Text)
                {
                    if (ua.PW == tbPW.Text)
                        return true;
                    MessageBox.Show(this, m_ResourceManager.GetString("MSG_PASSWORD_NOTMATCH"), this.Text);
                    tbPW.Text = "";
                    tbPW.Focus();
                    return false;
                }
            }
            MessageBox.Show(this, m_ResourceManager.GetString("MSG_NOTFOUND_INFO_USER"), this.Text);
            return false;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A failed check leaves DialogResult unset, so the dialog stays open; setting it to OK
            // closes the modal dialog.
            if (!CheckUser())
                return;
            AUTHUSER.SetAuthType(0);
            this.DialogResult = DialogResult.OK;
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // Same check as OK; only the stored outcome differs.
            if (!CheckUser())
                return;
            AUTHUSER.SetAuthType(2);
            this.DialogResult = DialogResult.OK;
        }
    }
}
