/*
 * Each request locks the grid and buttons with ControlUsed(false), and the answer, the 10-second
 * timer or HideSchedule unlocks them. The 1228 answer and the schedule.xml file both become one
 * "No,type,post;" string that goes to SetSchedule, so the grid is built in one place. Each row's
 * Tag keeps the numeric type it arrived with, and Apply falls back to it when the Recording cell
 * holds no known name. Answers from other threads are re-invoked on the control's thread before
 * any control is touched.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace NVRClient
{
    /// <summary>
    /// Setup page of a recorder's recording schedules (schedule.xml): one row per camera with its
    /// recording type (0 none, 1 continuous, 2 on events) and the seconds it records after an
    /// event. StartSchedule reads them (1228, answered "No,type,post;..."); Apply writes them in
    /// the same form (1229, answered "201"), after which the page shows schedule.xml as the
    /// recorder keeps it. Grid columns: 0 No, 1 Name, 2 Recording, 3 Post-alarm.
    /// </summary>
    public partial class SetupSchedules : UserControl
    {
        /// <summary>
        /// Main window that holds the selected server, the relay connection and the locks this page
        /// toggles.
        /// </summary>
        private NVRClientMain m_pClientMain;
        private XmlDocument xmlDoc = new XmlDocument();
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the control's thread.
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>The recording types by their number, as the Recording column shows them.</summary>
        private string[] m_strRecType;

        /// <summary>
        /// Delegate types used to re-run a method on the control's thread.
        /// </summary>
        private delegate void SafeUpdateScheduleMsg(int nCmd, string strPacket);
        private delegate void ControlUsed_Invoke(bool bUsed);

        public SetupSchedules(NVRClientMain clientMain)
        {
            m_pClientMain = clientMain;

            InitializeComponent();

            this.BackColor = Color.White;
            // Without AllowUserToAddRows = false, the grid's blank new row would reach Apply, and
            // its null Tag would fail the cast there.
            dataGridViewSchedule.RowHeadersVisible = false;
            dataGridViewSchedule.BackgroundColor = Color.White;
            dataGridViewSchedule.AlternatingRowsDefaultCellStyle.BackColor = Color.Azure;
            dataGridViewSchedule.AllowUserToAddRows = false;
            dataGridViewSchedule.MultiSelect = false;

            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            // Each name's index is the number sent to the recorder, so the order has to stay none,
            // continuous, event (0, 1, 2).
            m_strRecType = new string[] { res.GetString("SU_LB_RECORDING_NONE"), res.GetString("SU_LB_RECORDING_CONTINUE"), res.GetString("SU_LB_RECORDING_EVENT") };

            dataGridViewSchedule.Columns.Add("No", res.GetString("SU_LB_NO"));
            dataGridViewSchedule.Columns.Add("Name", res.GetString("SU_LB_NAME"));
            DataGridViewComboBoxColumn colType = new DataGridViewComboBoxColumn();
            colType.Name = "Recording";
            colType.HeaderText = res.GetString("SU_LB_RECORDING");
            // A cell holds the display name, not the number; Apply maps it back with
            // Array.IndexOf.
            colType.Items.AddRange(m_strRecType);
            colType.FlatStyle = FlatStyle.Flat;
            dataGridViewSchedule.Columns.Add(colType);
            DataGridViewComboBoxColumn colPost = new DataGridViewComboBoxColumn();
            colPost.Name = "PostAlarm";
            colPost.HeaderText = res.GetString("SU_LB_POST_ALARM");
            // Values the recorder sends that aren't in this list are added in SetSchedule, because
            // a combo cell's value must be one of its column's items.
            colPost.Items.AddRange("0", "5", "10", "15", "20", "30", "60");
            colPost.FlatStyle = FlatStyle.Flat;
            dataGridViewSchedule.Columns.Add(colPost);
            // No and Name are read-only, so Apply sends the camera numbers exactly as they were
            // received.
            dataGridViewSchedule.Columns[0].ReadOnly = true;
            dataGridViewSchedule.Columns[1].ReadOnly = true;
            dataGridViewSchedule.Columns[0].Width = 50;
            dataGridViewSchedule.Columns[1].Width = 200;
            dataGridViewSchedule.Columns[2].Width = 200;
            dataGridViewSchedule.Columns[3].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            labelTitle.Text = res.GetString("SU_TR_SCHEDULT_MANAGER");
            buttonApply.Text = res.GetString("SU_BTN_APPLY");
            buttonRefresh.Text = res.GetString("SU_BTN_REFRESH");

            // A request that gets no answer within 10 s unlocks the page again.
            timer.Tick += new EventHandler(timer_ControlUsed);
            timer.Interval = 10000;
        }

        /// <summary>
        /// Stops itself first, so a timeout unlocks the page only once.
        /// </summary>
        private void timer_ControlUsed(object sender, EventArgs e)
        {
            timer.Stop();
            ControlUsed(true);
        }

        /// <summary>
        /// Locking restarts the 10 s timer for each request; unlocking stops it.
        /// </summary>
        private void ControlUsed(bool bUsed)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ControlUsed_Invoke(ControlUsed), new object[] { bUsed });
                return;
            }
            m_pClientMain.CursorEable(bUsed);
            dataGridViewSchedule.Enabled = bUsed;
            buttonApply.Enabled = bUsed;
            buttonRefresh.Enabled = bUsed;
            m_pClientMain.MainControlEnable(bUsed);
            timer.Stop();
            if (!bUsed)
                timer.Start();
        }

        /// <summary>
        /// Rows are cleared before the request, so a previous server's schedule is never shown.
        /// With no server selected, nothing happens.
        /// </summary>
        public void StartSchedule()
        {
            if (m_pClientMain.SelectedServer != null)
            {
                dataGridViewSchedule.Rows.Clear();
                m_pClientMain.netCmd.Send_RelayCommand(m_pClientMain.SelectedServer, "1228");
                ControlUsed(false);
            }
        }

        /// <summary>
        /// Leaving the page drops the wait, so the main window is not left disabled.
        /// </summary>
        public void HideSchedule()
        {
            timer.Stop();
            ControlUsed(true);
        }

        /// <summary>
        /// The grid from "No,type,post;..." with each camera's name; a number without a camera
        /// keeps an empty name.
        /// </summary>
        private void SetSchedule(string strSchedule)
        {
            // The trailing ";" leaves an empty last piece, which the length check skips. For
            // example, "1,2,10;2,0,0;" gives two rows.
            dataGridViewSchedule.Rows.Clear();
            foreach (string strCamera in strSchedule.Split(';'))
            {
                string[] f = strCamera.Split(',');
                int nType;
                // Only the type is parsed; No and post are kept as text.
                if (f.Length != 3 || !int.TryParse(f[1], out nType))
                    continue;
                string strName = "";
                if (m_pClientMain.SelectedServer.cameras != null)
                {
                    foreach (Camera c in m_pClientMain.SelectedServer.cameras)
                    {
                        // Matching compares text, so "1" finds camera 1 but "01" does not. If
                        // several cameras match, the last one wins.
                        if (c.No.ToString() == f[0])
                            strName = c.Name;
                    }
                }
                // Added values stay in the column for the life of the page. For example, "45"
                // becomes a choice for every row afterwards.
                DataGridViewComboBoxColumn colPost = (DataGridViewComboBoxColumn)dataGridViewSchedule.Columns[3];
                if (!colPost.Items.Contains(f[2]))
                    colPost.Items.Add(f[2]);
                // A type outside 0..2, such as 3, shows an empty Recording cell.
                int nRow = dataGridViewSchedule.Rows.Add(f[0], strName, nType >= 0 && nType < m_strRecType.Length ? m_strRecType[nType] : null, f[2]);
                // A type the column doesn't know is written back as it came.
                dataGridViewSchedule.Rows[nRow].Tag = nType;
            }
        }

        /// <summary>
        /// schedule.xml of a server has arrived; the selected server's (bDisplay) fills the grid.
        /// </summary>
        public void UpdateScheduleFile(Server.Server s, bool bDisplay)
        {
            // Only a schedule.xml answer for the displayed server is used; others leave the page
            // locked.
            if (!bDisplay || s.RequestXml != "schedule.xml")
                return;
            string path = Path.Combine(m_pClientMain.NVR_REMOTEPATH + s.IP + "_" + s.Port, "schedule.xml");
            if (File.Exists(path))
            {
                xmlDoc.Load(path);
                string strSchedule = "";
                // Each schedule element's ChNo, RecType and PostEvent become one entry in the same
                // form as the 1228 answer.
                foreach (XmlNode node in xmlDoc.SelectNodes("/schedules/schedule"))
                    strSchedule += node["ChNo"].InnerText + "," + node["RecType"].InnerText + "," + node["PostEvent"].InnerText + ";";
                SetSchedule(strSchedule);
            }
            // If the file is absent, the grid keeps its rows and the page still unlocks.
            ControlUsed(true);
        }

        /// <summary>
        /// 1228: the schedules "No,type,post;..."; 1229: "201" when written, "-1000" while another
        /// user changes the setup, anything else a failure.
        /// </summary>
        public void UpdateScheduleMsg(int nCmd, string strPacket)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SafeUpdateScheduleMsg(UpdateScheduleMsg), new object[] { nCmd, strPacket });
                return;
            }

            // An empty packet splits into one empty piece, which is skipped, so the grid ends up
            // empty.
            if (nCmd == 1228)
            {
                SetSchedule(strPacket);
                ControlUsed(true);
            }
            else if (nCmd == 1229)
            {
                // The page stays locked until UpdateScheduleFile receives the file. Answers to any
                // other command are ignored, and the page waits for the timer.
                if (strPacket == "201")
                {
                    m_pClientMain.SelectedServer.RequestXml = "schedule.xml";
                    m_pClientMain.netCmd.Send_RelayCommand(m_pClientMain.SelectedServer, "1002schedule.xml");
                    return;
                }
                if (strPacket == "-1000")
                    TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_SETUP_WORKING"));
                else
                    TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_FAILED") + ":" + strPacket);
                ControlUsed(true);
            }
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            if (m_pClientMain.SelectedServer == null || !m_pClientMain.SelectedServer.bConnected)
            {
                TopMostMessageBox.Show(res.GetString("MSG2"));
                return;
            }
            if (TopMostMessageBox.Show(res.GetString("MSG_EDIT_APPLY"), res.GetString("SU_TR_SCHEDULT_MANAGER"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            // Commits a combo cell that is still being edited, so its new choice is read below.
            dataGridViewSchedule.EndEdit();
            string strCmd = "1229";
            foreach (DataGridViewRow row in dataGridViewSchedule.Rows)
            {
                // An empty cell gives null, which IndexOf doesn't find (-1), so the row's arrival
                // type is used. A row that came in as type 3 is sent as 3 again.
                int nType = Array.IndexOf(m_strRecType, row.Cells[2].Value as string);
                if (nType < 0)
                    nType = (int)row.Tag;
                // Camera 1 recording on events with a 10 s post-alarm gives "1,2,10;", and two
                // rows make "12291,2,10;2,0,0;".
                strCmd += row.Cells[0].Value + "," + nType + "," + row.Cells[3].Value + ";";
            }
            m_pClientMain.netCmd.Send_RelayCommand(m_pClientMain.SelectedServer, strCmd);
            ControlUsed(false);
        }

        /// <summary>
        /// Re-reads the schedules from the recorder and discards any edits made in the grid.
        /// </summary>
        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            StartSchedule();
        }
    }
}
