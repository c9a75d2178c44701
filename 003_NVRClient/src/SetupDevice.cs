/*
 * Lets the user view and change the camera list of the selected recorder and keeps the page locked
 * while each request is outstanding. StartDevice and every successful change send a request for
 * device.xml; when the file has been fetched, UpdateDeviceFile fills the grid, asks for the camera
 * states and unlocks the page. The grid is the only copy of the camera data here: Edit and Delete
 * read the camera number, MAC and protocol back from the selected row. Answers can arrive on
 * another thread, so the methods they reach re-enter themselves on the UI thread through Invoke.
 * One XmlDocument is shared by both file loaders, and each Load replaces whatever it held.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;

namespace NVRClient
{
    /// <summary>
    /// Setup page of a recorder's cameras (device.xml). StartDevice asks for device.xml, which
    /// fills the grid, and then for the cameras' states (1213). Add (1221), delete (1222) and edit
    /// (1223) are answered "101", "103" and "102"; the page then reads device.xml again. Grid
    /// columns: 0 No, 1 Name, 2 Address, 3 Port, 4 Model, 5 MAC, 6 ID, 7 State; each row's Tag holds
    /// the camera's password and protocol.
    /// </summary>
    public partial class SetupDevice : UserControl
    {
        /// <summary>
        /// The main window's client object, which supplies the selected server, the network sender
        /// and the remote file folder, and receives the lock and unlock calls.
        /// </summary>
        private NVRClientMain m_pClientMain;
        /// <summary>
        /// Shared by LoadCameraModels and LoadXML2Device; it holds only the file loaded last.
        /// </summary>
        private XmlDocument xmlDoc = new XmlDocument();
        /// <summary>
        /// A Windows Forms timer, so timer_Tick runs on the UI thread like the handlers it unlocks.
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>
        /// The Add button is refused once the grid holds this many rows.
        /// </summary>
        private const int MAX_CAMERA = 64;

        /// <summary>
        /// These delegates let each matching public method call itself again through Invoke when it
        /// is reached from a non-UI thread.
        /// </summary>
        private delegate void SafeUpdateDeviceMsg(int nCmd, string strPacket);
        private delegate void SafeLogPrint(string strLog);
        private delegate void SafebuttonEnable(int nState);

        public SetupDevice(NVRClientMain clientMain)
        {
            m_pClientMain = clientMain;

            // The grid and the labels exist only after this call, so all the setup below has to
            // follow it.
            InitializeComponent();

            this.BackColor = Color.White;
            dataGridViewDevice.RowHeadersVisible = false;
            dataGridViewDevice.BackgroundColor = Color.White;
            dataGridViewDevice.AlternatingRowsDefaultCellStyle.BackColor = Color.Azure;
            dataGridViewDevice.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewDevice.AllowUserToAddRows = false;
            dataGridViewDevice.MultiSelect = false;
            dataGridViewDevice.ReadOnly = true;

            // Columns are added here in a fixed order; every Cells[n] index in this class depends
            // on that order.
            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            dataGridViewDevice.Columns.Add("No", res.GetString("SU_LB_NO"));
            dataGridViewDevice.Columns.Add("Name", res.GetString("SU_LB_NAME"));
            dataGridViewDevice.Columns.Add("Address", res.GetString("SU_LB_ADDRESS"));
            dataGridViewDevice.Columns.Add("Port", res.GetString("SU_LB_PORT"));
            dataGridViewDevice.Columns.Add("Model", res.GetString("SU_LB_MODEL"));
            dataGridViewDevice.Columns.Add("Mac", "MAC");
            dataGridViewDevice.Columns.Add("ID", res.GetString("SU_LB_USER_ID"));
            dataGridViewDevice.Columns.Add("State", res.GetString("SU_LB_STATE"));
            // Number and port stay narrow, and State fills the remaining width.
            dataGridViewDevice.Columns[0].Width = 40;
            dataGridViewDevice.Columns[3].Width = 60;
            dataGridViewDevice.Columns[7].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            labelTitle.Text = res.GetString("SU_TR_DEVICE_MANAGER");
            groupBoxCamera.Text = res.GetString("SU_LB_CAMERA_INFO");
            labelName.Text = res.GetString("SU_LB_NAME");
            labelAddress.Text = res.GetString("SU_LB_ADDRESS");
            labelPort.Text = res.GetString("SU_LB_PORT");
            labelModel.Text = res.GetString("SU_LB_MODEL");
            labelID.Text = res.GetString("SU_LB_USER_ID");
            labelPW.Text = res.GetString("SU_LB_PW");
            buttonAdd.Text = res.GetString("SU_BTN_ADD");
            buttonEdit.Text = res.GetString("SU_BTN_EDIT");
            buttonDelete.Text = res.GetString("SU_BTN_DELETE");
            buttonRefresh.Text = res.GetString("SU_BTN_REFRESH");

            // A request that gets no answer within 10 s unlocks the page again.
            timer.Tick += new EventHandler(timer_Tick);
            // buttonEnable restarts this interval each time it locks the page.
            timer.Interval = 10000;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            // Unlocks the page even though no answer came, so the controls can be used again.
            buttonEnable(0);
        }

        private string DevicePath(Server.Server s)
        {
            return Path.Combine(m_pClientMain.NVR_REMOTEPATH + s.IP + "_" + s.Port, "device.xml");
        }

        /// <summary>
        /// Does nothing when no server is selected, and the grid keeps its rows in that case.
        /// </summary>
        public void StartDevice()
        {
            // Set to false while this page is in use; HideDevice sets it back to true.
            Program.mainWnd.IgnoreMultiCommand = false;
            if (m_pClientMain.SelectedServer != null)
            {
                // The grid is emptied before the request goes out, so the old rows are never shown
                // while the new file is on its way.
                dataGridViewDevice.Rows.Clear();
                LoadCameraModels(m_pClientMain.SelectedServer);
                // The success path of UpdateDeviceMsg sets the same value before it sends the same
                // command.
                m_pClientMain.SelectedServer.RequestXml = "device.xml";
                m_pClientMain.netCmd.Send_RelayCommand(m_pClientMain.SelectedServer, "1002device.xml");
                // The page stays locked until UpdateDeviceFile unlocks it or the timer fires.
                buttonEnable(1);
            }
        }

        /// <summary>
        /// Stopping the timer and unlocking here keeps the main window's controls from staying
        /// locked after the user leaves this page mid-request.
        /// </summary>
        public void HideDevice()
        {
            Program.mainWnd.IgnoreMultiCommand = true;
            timer.Stop();
            buttonEnable(0);
        }

        /// <summary>
        /// Each line starts with the time and is followed directly by strLog, so callers begin
        /// their text with a space. For example, " Add ok" becomes "14:03:22 Add ok".
        /// </summary>
        public void LogPrint(string strLog)
        {
            if (this.InvokeRequired)
            {
                // Invoke waits until the UI thread has appended the line.
                this.Invoke(new SafeLogPrint(LogPrint), new object[] { strLog });
                return;
            }
            textBoxLog.AppendText(DateTime.Now.ToString("HH:mm:ss") + strLog + Environment.NewLine);
        }

        /// <summary>
        /// 0 unlocks the page; any other state locks it while a request is outstanding.
        /// </summary>
        public void buttonEnable(int nState)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SafebuttonEnable(buttonEnable), new object[] { nState });
                return;
            }
            // Any nonzero nState disables the four buttons and the grid and passes false to both
            // main-window calls.
            bool bUsed = nState == 0;
            buttonAdd.Enabled = bUsed;
            buttonEdit.Enabled = bUsed;
            buttonDelete.Enabled = bUsed;
            buttonRefresh.Enabled = bUsed;
            dataGridViewDevice.Enabled = bUsed;
            m_pClientMain.CursorEable(bUsed);
            m_pClientMain.MainControlEnable(bUsed);
            // Stopping first and then starting again makes every lock restart the full 10 s, not
            // the time left over from an earlier lock.
            timer.Stop();
            if (!bUsed)
                timer.Start();
        }

        /// <summary>
        /// The camera models the recorder knows (its cameraDB.xml), offered for a new camera.
        /// </summary>
        private void LoadCameraModels(Server.Server s)
        {
            // The list is emptied first, so a server that has no cameraDB.xml leaves no models to
            // choose from. A model can still be typed into the box.
            comboBoxModel.Items.Clear();
            try
            {
                // Uses the same folder rule as DevicePath.
                string path = Path.Combine(m_pClientMain.NVR_REMOTEPATH + s.IP + "_" + s.Port, "cameraDB.xml");
                if (!File.Exists(path))
                    return;
                xmlDoc.Load(path);
                foreach (XmlNode node in xmlDoc.SelectNodes("/cameraDB/camera"))
                    comboBoxModel.Items.Add(node["CamModel"].InnerText);
            }
            catch (Exception ex)
            {
                // A load or parse error is only written out; the model list keeps whatever was
                // added before the error.
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// device.xml of a server has arrived. The selected server's (bDisplay) fills the grid and
        /// asks for the cameras' states; either way the server's cameras in the left menu follow.
        /// </summary>
        public void UpdateDeviceFile(Server.Server s, bool bDisplay)
        {
            // Only the selected server's file touches the grid. For other servers, only the
            // left-menu tree is refreshed.
            if (bDisplay)
            {
                LoadXML2Device(DevicePath(s));
                // The states are requested after the grid is filled, because the 1213 handler
                // matches states to rows that already exist. Against an empty grid, every state
                // would be dropped.
                m_pClientMain.netCmd.Send_RelayCommand(s, "1213");
            }
            m_pClientMain.SetupDeviceTreeUpdate(s);
            m_pClientMain.leftMenu1.tvSetup_ImageInit();
            // Ends the lock set by StartDevice or by a successful change.
            if (bDisplay)
                buttonEnable(0);
        }

        private void LoadXML2Device(string path)
        {
            dataGridViewDevice.Rows.Clear();
            if (!File.Exists(path))
                return;
            // No exception is caught here; a failure propagates to the caller.
            xmlDoc.Load(path);
            foreach (XmlNode node in xmlDoc.DocumentElement.SelectNodes("device"))
            {
                DataGridViewRow row = new DataGridViewRow();
                // The last cell is the State column, left empty until the 1213 answer fills it.
                row.CreateCells(dataGridViewDevice, node["ChNo"].InnerText, node["CamName"].InnerText, node["CamAddr"].InnerText,
                    node["CamPort"].InnerText, node["CamModel"].InnerText, node["CamMacAddress"].InnerText, node["UserID"].InnerText, "");
                // The row gets its values before it joins the grid, which selects it at once.
                row.Tag = new string[] { node["UserPW"].InnerText, node["CamProtocol"].InnerText };
                dataGridViewDevice.Rows.Add(row);
            }
        }

        /// <summary>
        /// 1213 "No,state;..." (state 4: not connected); 1221-1223 "101"/"103"/"102" when done,
        /// "-1000" while another user changes the setup, anything else a failure.
        /// </summary>
        public void UpdateDeviceMsg(int nCmd, string strPacket)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SafeUpdateDeviceMsg(UpdateDeviceMsg), new object[] { nCmd, strPacket });
                return;
            }

            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            switch (nCmd)
            {
                case 1213:
                    // For example, "1,0;2,4" marks camera 1 as connected and camera 2 as
                    // disconnected.
                    foreach (string strCamera in strPacket.Split(';'))
                    {
                        string[] strState = strCamera.Split(',');
                        // Skips entries with no comma, such as the empty entry after a trailing
                        // ';'.
                        if (strState.Length < 2)
                            continue;
                        foreach (DataGridViewRow row in dataGridViewDevice.Rows)
                        {
                            // Compares the No cell's text. Numbers with no matching row are
                            // ignored, and any state other than "4" counts as connected.
                            if (row.Cells[0].Value.ToString() == strState[0])
                                row.Cells[7].Value = strState[1] == "4" ? res.GetString("MSG_DISCONNECT") : res.GetString("SF_LB_CONNECTED");
                        }
                    }
                    break;

                case 1221:
                case 1222:
                case 1223:
                    // On success the page stays locked. It unlocks when the refetched device.xml
                    // reaches UpdateDeviceFile, or when the timer started by the original lock
                    // fires.
                    if (strPacket == "101" || strPacket == "102" || strPacket == "103")
                    {
                        LogPrint(strPacket == "101" ? " Add ok" : (strPacket == "102" ? " Edit ok" : " Remove ok"));
                        m_pClientMain.SelectedServer.RequestXml = "device.xml";
                        m_pClientMain.netCmd.Send_RelayCommand(m_pClientMain.SelectedServer, "1002device.xml");
                        return;
                    }
                    // Either failure kind is shown to the user, written to the log with its
                    // command number, and then the page is unlocked.
                    if (strPacket == "-1000")
                        TopMostMessageBox.Show(res.GetString("MSG_SETUP_WORKING"));
                    else
                        TopMostMessageBox.Show(res.GetString("MSG_FAILED") + ":" + strPacket);
                    LogPrint(" " + nCmd + " " + res.GetString("MSG_FAILED") + ":" + strPacket);
                    buttonEnable(0);
                    break;

                default:
                    // Unexpected commands are only logged and leave the lock as it is.
                    LogPrint(" " + nCmd + " " + strPacket);
                    break;
            }
        }

        private void dataGridViewDevice_SelectionChanged(object sender, EventArgs e)
        {
            // The selection can be empty, for example while Rows.Clear runs, so this early return
            // is needed.
            if (dataGridViewDevice.SelectedRows.Count == 0)
                return;
            DataGridViewRow row = dataGridViewDevice.SelectedRows[0];
            textBoxName.Text = row.Cells[1].Value.ToString();
            textBoxAddress.Text = row.Cells[2].Value.ToString();
            textBoxPort.Text = row.Cells[3].Value.ToString();
            // The model is set as text, so a model missing from cameraDB.xml still appears.
            comboBoxModel.Text = row.Cells[4].Value.ToString();
            textBoxID.Text = row.Cells[6].Value.ToString();
            textBoxPW.Text = ((string[])row.Tag)[0];
        }

        /// <summary>
        /// Checks the camera fields against each other and against the other cameras (nSkipRow:
        /// the row being edited, or -1); shows the reason and returns false when one is refused.
        /// </summary>
        private bool CheckInput(int nSkipRow)
        {
            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            IPAddress addr;
            int nPort;
            string strMsg = null;

            // Only the first failing check sets the message, so the user sees one reason at a
            // time.
            if (textBoxName.Text.Trim() == "")
                strMsg = "MSG_INPUT_NAME";
            else if (textBoxName.Text.Length > 32)
                strMsg = "MSG_LESS_LENGHT_32";
            else if (textBoxAddress.Text.Trim() == "")
                strMsg = "MSG_INPUT_ADDRESS";
            else if (!IPAddress.TryParse(textBoxAddress.Text.Trim(), out addr))
                strMsg = "MSG_INVALID_ADDRESS";
            else if (!int.TryParse(textBoxPort.Text, out nPort) || nPort < 1 || nPort > 65535)
                strMsg = "MSG_INPUT_PORT_RANGE";
            else if (comboBoxModel.Text == "")
                strMsg = "MSG39";
            else
            {
                // Runs only when every field is valid, so nPort holds the parsed port here.
                foreach (DataGridViewRow row in dataGridViewDevice.Rows)
                {
                    // When editing, the camera's own row is skipped, so keeping its name or
                    // address is not a clash.
                    if (row.Index == nSkipRow)
                        continue;
                    // Every row is checked without stopping, so when several rows clash, the last
                    // one decides which message is shown.
                    if (row.Cells[1].Value.ToString() == textBoxName.Text.Trim())
                        strMsg = "MSG_INPUT_NAME_ALREADY";
                    else if (row.Cells[2].Value.ToString() == textBoxAddress.Text.Trim() && row.Cells[3].Value.ToString() == nPort.ToString())
                        strMsg = "MSG_INPUT_ADDRESS_ALREADY";
                }
            }

            // strMsg holds a resource key, and the message box shows that key's text.
            if (strMsg != null)
            {
                TopMostMessageBox.Show(res.GetString(strMsg));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The camera fields as the recorder's commands carry them: Name,Address,MAC,Port,Model,
        /// Protocol,ID,PW (device.xml's order after ChNo).
        /// </summary>
        private string DeviceFields(string strMac, string strProtocol)
        {
            return textBoxName.Text.Trim() + "," + textBoxAddress.Text.Trim() + "," + strMac + "," + int.Parse(textBoxPort.Text) + "," +
                comboBoxModel.Text + "," + strProtocol + "," + textBoxID.Text + "," + textBoxPW.Text;
        }

        private bool SendDeviceCommand(string strConfirmKey, string strCmd)
        {
            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            // Refused before the confirmation question when no server is selected or the server is
            // not connected.
            if (m_pClientMain.SelectedServer == null || !m_pClientMain.SelectedServer.bConnected)
            {
                TopMostMessageBox.Show(res.GetString("MSG2"));
                return false;
            }
            if (TopMostMessageBox.Show(res.GetString(strConfirmKey), res.GetString("SU_TR_DEVICE_MANAGER"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                return false;
            m_pClientMain.netCmd.Send_RelayCommand(m_pClientMain.SelectedServer, strCmd);
            // The page is locked only after the command has actually been sent.
            buttonEnable(1);
            return true;
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Checked before the fields, so a full list is refused even when the input is invalid.
            if (dataGridViewDevice.Rows.Count >= MAX_CAMERA)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_OVER_MAX_CHANNEL"));
                return;
            }
            if (!CheckInput(-1))
                return;
            // The recorder gives the new camera its number, MAC address and protocol.
            SendDeviceCommand("MSG_ADD_APPLY", "1221" + DeviceFields("", ""));
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            if (dataGridViewDevice.SelectedRows.Count == 0)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG10"));
                return;
            }
            DataGridViewRow row = dataGridViewDevice.SelectedRows[0];
            // Passing the row index leaves this camera out of the duplicate checks.
            if (!CheckInput(row.Index))
                return;
            // The camera number follows the code with no separator. For example, camera 3 gives
            // "12233,Lobby,…", keeping that camera's MAC and protocol.
            SendDeviceCommand("MSG_EDIT_APPLY", "1223" + row.Cells[0].Value + "," + DeviceFields(row.Cells[5].Value.ToString(), ((string[])row.Tag)[1]));
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (dataGridViewDevice.SelectedRows.Count == 0)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG10"));
                return;
            }
            // No field checks are made; camera 5, for example, sends "12225".
            SendDeviceCommand("MSG_DEL_APPLY", "1222" + dataGridViewDevice.SelectedRows[0].Cells[0].Value);
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            // Clears the grid, reloads the model list and fetches device.xml again.
            StartDevice();
        }
    }
}
