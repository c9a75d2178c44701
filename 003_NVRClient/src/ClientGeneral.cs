/*
 * Backs the general-settings panel of the client. Each control handler writes straight into the
 * shared Program.mainWnd state (its userList and setup), and most of them save that state or push
 * it to the servers at once. Initialize loads that state into the controls, and setting the
 * controls there fires the same handlers. The backup and restore buttons copy settings folders
 * between a chosen folder and a common application-data pool. A string of '0'/'1' flags chosen by
 * the user decides which parts restoreFile brings back, and the restore handler then reloads the
 * matching live state.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NVRClient
{
    public partial class ClientGeneral : UserControl
    {
        public ClientGeneral()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the designer's fixed captions with strings from the main window's resource
        /// manager. If any lookup throws, the exception is logged and the captions already set keep
        /// their new text.
        /// </summary>
        private void UpdateLanguage()
        {
            try
            {
                System.Resources.ResourceManager resManager = Program.mainWnd.m_ResourceManager;

                lbGeneralSetup.Text = resManager.GetString("SU_TR_GENERAL");
                ckAutoLogin.Text = resManager.GetString("SG_LB_AUTOLOGIN");
                lbUserID.Text = resManager.GetString("SU_LB_USER_ID");
                lbLogSavedDay.Text = resManager.GetString("SG_LB_SAVED_DAYS");
                btnApply.Text = resManager.GetString("SU_BTN_APPLY");
                ckLogDelete.Text = resManager.GetString("SG_CK_DELETE_LOG");

                ckPTZKeyboardEn.Text = resManager.GetString("SU_ENABLE_PTZKEYBOARD");
                ckEventPopupEn.Text = resManager.GetString("SU_ENABLE_EVENTPOPUP");

                
                groupBoxBackup.Text = resManager.GetString("SU_CLIENT_SETTING_BACKUP");
                buttonBackup.Text = resManager.GetString("MAIN_BACKUP");
                buttonRestore.Text = resManager.GetString("SU_BTN_RESTORE");
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void ShowAutoLoginControl(bool bShow)
        {
            lbUserID.Visible = bShow;
            cbAutoLoginUser.Visible = bShow;
        }
        /// <summary>
        /// Checking the box leaves exactly one user with AutoLogin set: the one whose ID matches
        /// the selected combo item. Unchecking it clears the flag for every user. Both cases
        /// persist the list right away.
        /// </summary>
        private void ckAutoLogin_CheckedChanged(object sender, EventArgs e)
        {
            if (ckAutoLogin.Checked)
            {
                string strID = cbAutoLoginUser.SelectedItem.ToString();

                foreach (UserAuthority enumerator in Program.mainWnd.userList)
                {
                    if (enumerator.ID == strID)
                    {
                        enumerator.AutoLogin = true;
                    }
                    else
                    {
                        enumerator.AutoLogin = false;
                    }
                }
            }
            else
            {
                foreach (UserAuthority enumerator in Program.mainWnd.userList)
                {
                    enumerator.AutoLogin = false;
                }
            }

            Program.mainWnd.SaveClientUserList();
        }

        /// <summary>
        /// Setting Checked, SelectedIndex or Text below raises the matching change handlers
        /// whenever the value differs. So loading the panel can also save the user list, rewrite
        /// Setup.xml or send the log command to all servers.
        /// </summary>
        public void Initialize()
        {
            UserAuthority auth = null;
            cbAutoLoginUser.Items.Clear();
            // If several users have AutoLogin set, the last one in the list wins, because auth is
            // overwritten on each match.
            foreach (UserAuthority enumerator in Program.mainWnd.userList)
            {
                if (enumerator.AutoLogin)
                {
                    auth = enumerator;
                }
                cbAutoLoginUser.Items.Add( enumerator.ID );
            }
            if(auth != null)
            {
                // The user is selected before the box is checked, so that
                // ckAutoLogin_CheckedChanged finds a selected ID to match.
                cbAutoLoginUser.SelectedIndex = cbAutoLoginUser.Items.IndexOf(auth.ID);
                ckAutoLogin.Checked = true;
            }
            else
            {
                // Clearing the check before selecting index 0 means
                // cbAutoLoginUser_SelectedIndexChanged copies false into every user's AutoLogin
                // flag.
                ckAutoLogin.Checked = false;
                cbAutoLoginUser.SelectedIndex =0;

            }

            if (Program.mainWnd.setup != null)
            {
                ckLogDelete.Checked = Program.mainWnd.setup.LogDelete;
                // IndexOf returns -1 when the stored number is not one of the list items (for
                // example 45), and SelectedIndex -1 leaves the list with no selection.
                cbSavedDays.SelectedIndex = cbSavedDays.Items.IndexOf(Program.mainWnd.setup.LogSavedDays.ToString());
                ckPTZKeyboardEn.Checked = Program.mainWnd.setup.bPTZKeyboardEn;
                ckEventPopupEn.Checked = Program.mainWnd.setup.bEventPopupEn;
                // With a DropDownList style, setting Text selects the item with the same text,
                // which raises cbEventPopupTime_SelectedIndexChanged.
                cbEventPopupTime.Text = Program.mainWnd.setup.nEventPopupTtime.ToString();
            }
            else
            {
                ckLogDelete.Checked = true;
                // With no setup loaded, the defaults are log deletion on and 30 days kept.
                cbSavedDays.SelectedIndex = cbSavedDays.Items.IndexOf("30");
            }

            ckPTZKeyboardEn.Visible = true;
            ckEventPopupEn.Visible = false;
            cbEventPopupTime.Visible = false;

        }

        private void ClientGeneral_Load(object sender, EventArgs e)
        {
              UpdateLanguage();
        }

        /// <summary>
        /// Uses the same matching rule as ckAutoLogin_CheckedChanged, but it follows the current
        /// check state and does not save. The list is written later by btnApply_Click or by the
        /// next check change.
        /// </summary>
        private void cbAutoLoginUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strID = cbAutoLoginUser.SelectedItem.ToString();

            foreach (UserAuthority enumerator in Program.mainWnd.userList)
            {
                if (enumerator.ID == strID )
                {
                    enumerator.AutoLogin = ckAutoLogin.Checked;
                }
                else
                {
                    enumerator.AutoLogin = false;
                }
            }
        }

        private void ckLogDelete_CheckedChanged(object sender, EventArgs e)
        {
            Program.mainWnd.setup.LogDelete = ckLogDelete.Checked;

            SendCommandServer();
        }

        /// <summary>
        /// The items are all numbers, so "90" stores 90. If parsing ever fails, the retention falls
        /// back to 30 days. The new value is then sent to the servers.
        /// </summary>
        private void cbSavedDays_SelectedIndexChanged(object sender, EventArgs e)
        {
            int localVal = 30;
            if (int.TryParse(cbSavedDays.SelectedItem.ToString(), out localVal))
            {
                Program.mainWnd.setup.LogSavedDays = localVal;
            }
            else
            {
                Program.mainWnd.setup.LogSavedDays = 30;
            }
            SendCommandServer();
        }

        /// <summary>
        /// Restarts DebugView with the current retention in days, then writes the whole setup and
        /// the user list to disk.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            SetupXml xml = new SetupXml();
            DebugView.Init(Program.mainWnd.setup.LogSavedDays);
            xml.SaveSetup(Program.mainWnd.setup);
            Program.mainWnd.SaveClientUserList();
        }

        /// <summary>
        /// Builds the log-retention command and sends it to every server. With deletion on and 30
        /// days kept, strCmd is "121630". With deletion off, it is "12160", so zero days are sent.
        /// </summary>
        private void SendCommandServer()
        {
            string strCmd = "1216";

            if( Program.mainWnd.setup.LogDelete )
            {
                strCmd += Program.mainWnd.setup.LogSavedDays.ToString();
            }
            else
            {
                strCmd += "0";
            }
            Program.mainWnd.SendCommandAll(strCmd);
        }

        /// <summary>
        /// Saves the setup immediately and starts or stops the keyboard check timer to match the
        /// new state.
        /// </summary>
        private void ckPTZKeyboardEn_CheckedChanged(object sender, EventArgs e)
        {
            Program.mainWnd.setup.bPTZKeyboardEn = ckPTZKeyboardEn.Checked;
            SetupXml xml = new SetupXml();
            xml.SaveSetup(Program.mainWnd.setup);
            Program.mainWnd.PTZKeyboardCheckTimerEn(Program.mainWnd.setup.bPTZKeyboardEn);
        }

        /// <summary>
        /// Returns 1 as soon as an uninstall entry's DisplayName contains the given text, and 0
        /// otherwise. The match is case-sensitive and by substring.
        /// </summary>
        private int checkFindInstallProgram(string strProgramName)
        {
            // PROCESSOR_ARCHITEW6432 is set only for a 32-bit process running on 64-bit Windows.
            // There, the standard Registry API is redirected to the 32-bit view, so this branch
            // reads the Uninstall key through X64RegistryKey instead.
            bool is64BitOS = !String.IsNullOrEmpty( Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"));

            if( is64BitOS)
            {
                UIntPtr key = UIntPtr.Zero;

                X64RegistryKey regKey = new X64RegistryKey(RegistryInterop.HKEY_LOCAL_MACHINE);
                regKey.Open(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", out key);
                X64RegistryKey keys = new X64RegistryKey(key);
                string[] subKeys = keys.GetSubKeyNames();
                for (int i = 0; i < subKeys.Length; i++)
                {
                    UIntPtr keyTemp = UIntPtr.Zero;
                    regKey.Open(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + subKeys[i], out keyTemp);
                    X64RegistryKey keysTemp = new X64RegistryKey(keyTemp);

                    string tempDisplayName = keysTemp.GetRegkeyValue("DisplayName");
                    
                    if (tempDisplayName.Contains(strProgramName))
                    {
                        return 1;
                    }
                }
            }
            else
            {
                RegistryKey hkml = Registry.LocalMachine;
                RegistryKey software = hkml.OpenSubKey("Software", true);
                RegistryKey aimp = software?.OpenSubKey("Microsoft", true);
                RegistryKey windows = aimp?.OpenSubKey("Windows", true);
                RegistryKey curversion = windows?.OpenSubKey("CurrentVersion", true);
                RegistryKey Uninstall = curversion?.OpenSubKey("Uninstall", true);
                // A registry without the list of installed programs (Mono) holds none.
                if (Uninstall == null)
                {
                    return 0;
                }
                string[] subkeyNames = Uninstall.GetSubKeyNames();

                for (int i = 0; i < subkeyNames.Length; i++)
                {
                    // An entry with no DisplayName reads as "N", so it matches only names
                    // contained in "N".
                    string strtemp = Uninstall.OpenSubKey(subkeyNames[i]).GetValue("DisplayName", "N").ToString(); 
                    DebugView.Out("Reg : [" + subkeyNames[i] + "] " + strtemp );
                    if (strtemp.Contains(strProgramName))
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// MouseDown runs before the click changes the check state, so the installed-driver check
        /// runs on every press of the box.
        /// </summary>
        private void ckPTZKeyboardEn_MouseDown(object sender, MouseEventArgs e)
        {
            if( checkFindInstallProgram("FTDI CDM Driver Package") == 0)
            {
                System.Resources.ResourceManager resManager = Program.mainWnd.m_ResourceManager;
                DialogResult ret;
                ret = TopMostMessageBox.Show(resManager.GetString("MSG_PTZKEYBOARD_INSTALL"), resManager.GetString("SU_PTZKEYBOARD_INSTALL"), MessageBoxButtons.YesNo);	
                // Compares the name of the DialogResult value, so only the Yes button starts the
                // installer.
                if (ret.ToString() == "Yes")
                {
                    try
                    {
                        // Starts the driver installer kept in the Backup folder of the common
                        // application-data pool.
                        System.Diagnostics.Process.Start( System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Backup", "CDM v2.10.00 WHQL Certified.exe"));
                    }
                    catch (System.ComponentModel.Win32Exception ex)
                    {
                        // The driver's installer is not on this machine.
                        DebugView.Out(ex.Message);
                    }
                    // After the installer is offered, the option is switched off, and this raises
                    // the CheckedChanged handler, which saves the setup and stops the timer.
                    ckPTZKeyboardEn.Checked = false;
                }
            }
        }

        /// <summary>
        /// Saves the setup at once. Turning the option on also resets the main window's
        /// popup-closed state to false.
        /// </summary>
        private void ckEventPopupEn_CheckedChanged(object sender, EventArgs e)
        {
            Program.mainWnd.setup.bEventPopupEn = ckEventPopupEn.Checked;
            SetupXml xml = new SetupXml();
            xml.SaveSetup(Program.mainWnd.setup);
            if(ckEventPopupEn.Checked)
            {
                Program.mainWnd.SetEventPopupClosed(false);
            }

        }

        /// <summary>
        /// Stores 0 if the text does not parse. The same value goes to the main window's popup
        /// timing and to Setup.xml.
        /// </summary>
        private void cbEventPopupTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            int tmp = 0;
            int.TryParse(cbEventPopupTime.Text, out tmp);
            Program.mainWnd.setup.nEventPopupTtime = tmp;
            Program.mainWnd.SetEventPopupEnableTime( tmp );
            SetupXml xml = new SetupXml();
            xml.SaveSetup(Program.mainWnd.setup);
        }

        /// <summary>
        /// An empty SelectedPath, for example after cancelling the dialog on first use, shows a
        /// prompt and keeps the previous folder.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowDialog();
            
            if (dlg.SelectedPath == "")
            {
                TopMostMessageBox.Show( Program.mainWnd.m_ResourceManager.GetString("MSG_INPUT_SELECT_PATH") );
                return;
            }

            textBoxBrowse.Text = dlg.SelectedPath;
        }

        /// <summary>
        /// Copies the Remote folder, LastScreen.xml, Setup.xml and the emap xml and Maps folders
        /// from the pool into the chosen folder, overwriting files already there. The backup stops
        /// without a message if the pool folder does not exist.
        /// </summary>
        private void buttonBackup_Click(object sender, EventArgs e)
        {
            if (textBoxBrowse.Text == "")
            {
                TopMostMessageBox.Show( Program.mainWnd.m_ResourceManager.GetString("MSG_INPUT_SELECT_PATH") );
                return;
            }

            // The pool path ends with a directory separator, so it can also be joined by plain
            // concatenation, as with "Remote" below.
            string strPool = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "GaltaLix") + System.IO.Path.DirectorySeparatorChar;

            if( false == CheckRestoreFile(strPool) )
            {
                return;
            }

            //copy all file
            string strdest = textBoxBrowse.Text;
            ProgessBar progress = new ProgessBar(Program.mainWnd.m_ResourceManager.GetString("MAIN_BACKUP"));
            progress.Show(this);
            progress.ProgressStart();
            // Lets the progress window paint before the copying blocks the UI thread.
            Application.DoEvents();

            if (!System.IO.Directory.Exists(strdest))
            {
                System.IO.Directory.CreateDirectory(strdest);
            }
            Program.mainWnd.CopyFolder(strPool + "Remote", System.IO.Path.Combine(strdest, "Remote"));

            if (!System.IO.Directory.Exists(System.IO.Path.Combine(strdest, "NVRClient")))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(strdest, "NVRClient"));
            }
            System.IO.File.Copy(System.IO.Path.Combine(strPool, "NVRClient", "LastScreen.xml"), System.IO.Path.Combine(strdest, "NVRClient", "LastScreen.xml"), true);
            System.IO.File.Copy(System.IO.Path.Combine(strPool, "NVRClient", "Setup.xml"), System.IO.Path.Combine(strdest, "NVRClient", "Setup.xml"), true);

            if (!System.IO.Directory.Exists(System.IO.Path.Combine(strdest, "emap")))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(strdest, "emap"));
            }

            if(System.IO.Directory.Exists(System.IO.Path.Combine(strPool, "emap", "xml")))
            {
                Program.mainWnd.CopyFolder(System.IO.Path.Combine(strPool, "emap", "xml"), System.IO.Path.Combine(strdest, "emap", "xml"));
            }
            if (System.IO.Directory.Exists(System.IO.Path.Combine(strPool, "emap", "Maps")))
            {
                Program.mainWnd.CopyFolder(System.IO.Path.Combine(strPool, "emap", "Maps"), System.IO.Path.Combine(strdest, "emap", "Maps"));
            }
            progress.ProgressEnd();
            progress.Close();

            TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_SUCCESS"));
        }



        /// <summary>
        /// Restores the parts chosen in SelectRestoreItem, after the user confirms. The e-map and
        /// instant player are closed before any file is replaced. Flag 2 (Remote data) then reloads
        /// the server list, and flag 3 (NVRClient settings) reloads the last screen layout and
        /// marks it to be applied.
        /// </summary>
        private void buttonRestore_Click(object sender, EventArgs e)
        {
            string strCheck = "";
            if (textBoxBrowse.Text != "")
            {
                SelectRestoreItem dlg = new SelectRestoreItem(null, textBoxBrowse.Text);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    strCheck = dlg.GetCheckList();
                }
                else
                {
                    return;
                }

                if ( MessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_RESTORE_APPLY"),
                    Program.mainWnd.m_ResourceManager.GetString("SU_BTN_RESTORE"), MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }


                Program.mainWnd.EMapExit();
                Program.mainWnd.InstantPlayerExit();

                ProgessBar progress = new ProgessBar(Program.mainWnd.m_ResourceManager.GetString("SU_BTN_RESTORE"));
                progress.Show(this);
                progress.ProgressStart();
                Application.DoEvents();
                restoreFile(textBoxBrowse.Text, strCheck);
                progress.ProgressEnd();
                progress.Close();

                //servercheck
                if(strCheck[2] == '1')
                {
                    Program.mainWnd.ReloadServerList();
                }

                //localcheck
                if (strCheck[3] == '1')
                {
                    LastScreenXml lastScreenxml = new LastScreenXml();
                    Program.mainWnd.setup.lastScreen = lastScreenxml.LoadLastScreen();
                    Program.mainWnd.bMustLoadLastScreen = true;
                    Program.mainWnd.bLoadLastScreen = true;
                }
            }
            else
            {
                TopMostMessageBox.Show( Program.mainWnd.m_ResourceManager.GetString("MSG_INPUT_SELECT_PATH") );
                return;
            }
        }

        /// <summary>
        /// Only checks that the directory exists; the files inside are not checked.
        /// </summary>
        public bool CheckRestoreFile(string strPath)
        {
            if(false == System.IO.Directory.Exists(strPath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// strCheck holds one '0' or '1' per item. Indexes 1 to 5 choose views.xml, the Remote .dat
        /// files, the NVRClient folder, the Remote subfolders and the emap folder; index 0 is not
        /// read here. For example, "011000" restores views.xml and the .dat files only.
        /// </summary>
        public void restoreFile(string strSrcPath, string strCheck)
        {
            string strPool = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "GaltaLix") + System.IO.Path.DirectorySeparatorChar;

            //views.xml
            if (strCheck[1] == '1')
            {
                string fileName2 = System.IO.Path.Combine(strPool, "Remote", "views.xml");
                try
                {
                    // Grants NETWORK SERVICE full control of the existing views.xml before it is
                    // overwritten.
                    System.Security.AccessControl.FileSecurity fSecurity = System.IO.File.GetAccessControl(fileName2);
                    fSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("NETWORK SERVICE", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                    System.IO.File.SetAccessControl(fileName2, fSecurity);
                }
                catch (PlatformNotSupportedException)
                {
                    // Mono has no Windows file ACLs; the copy needs none there.
                }
                System.IO.File.Copy(System.IO.Path.Combine(strSrcPath, "Remote", "views.xml"), System.IO.Path.Combine(strPool, "Remote", "views.xml"), true);
            }

            //Remote
            if (strCheck[2] == '1')
            { 
                string[] files = System.IO.Directory.GetFiles(System.IO.Path.Combine(strSrcPath, "Remote"));
                string[] subDir = System.IO.Directory.GetDirectories(System.IO.Path.Combine(strSrcPath, "Remote"));

                foreach (string file in files)
                {
                    string name = System.IO.Path.GetFileName(file);
                    string dest = System.IO.Path.Combine(strPool, "Remote", name);

                    // Matches any name containing ".dat", so "a.dat" and "a.data.xml" are both
                    // restored. Other files in Remote are left alone.
                    if(name.Contains(".dat"))
                    {

                        // An existing target gets NETWORK SERVICE full control and is deleted
                        // before the copy, rather than just overwritten.
                        if ( System.IO.File.Exists(dest) )
                        {
                            try
                            {
                                System.Security.AccessControl.FileSecurity fSecurity = System.IO.File.GetAccessControl(dest);
                                fSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("NETWORK SERVICE", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                                System.IO.File.SetAccessControl(dest, fSecurity);
                            }
                            catch (PlatformNotSupportedException)
                            {
                                // Mono has no Windows file ACLs; the delete needs none there.
                            }
                            System.IO.File.Delete(dest);
                        }
                        System.IO.File.Copy(file, dest, true);
                    }
                }
            }

            //NVRClient
            if (strCheck[3] == '1')
            {
                Program.mainWnd.CopyFolder(System.IO.Path.Combine(strSrcPath, "NVRClient"), System.IO.Path.Combine(strPool, "NVRClient"));
            }

            //Screen
            if (strCheck[4] == '1')
            {
                string[] files = System.IO.Directory.GetFiles(System.IO.Path.Combine(strSrcPath, "Remote"));
                string[] subDir = System.IO.Directory.GetDirectories(System.IO.Path.Combine(strSrcPath, "Remote"));
                
                // Only the subfolders of the backup's Remote folder are copied, each into the
                // same-named folder of the pool.
                foreach (string folder in subDir)
                {
                    string name = System.IO.Path.GetFileName(folder);
                    string dest = System.IO.Path.Combine(strPool, "Remote", name);

                    Program.mainWnd.CopyFolder(folder, dest);
                }
            }
            //emap
            if (strCheck[5] == '1')
            {
                // Copies the whole emap tree, including xml and Maps, back into the pool.
                Program.mainWnd.CopyFolder(System.IO.Path.Combine(strSrcPath, "emap"), System.IO.Path.Combine(strPool, "emap"));
            }
        }
    }
}
