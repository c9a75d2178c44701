/*
 * Every request sent through netCmd locks the page with ControlUsed(false), and the matching
 * answer, the 10-second timer or HideNetwork unlocks it. Answers can arrive on another thread, so
 * UpdateNetworkMsg and ControlUsed first re-invoke themselves on the control's thread. Apply is a
 * chain joined by m_nNewPort: the new server port is stored before 1232 goes out and is taken when
 * its "201" comes back. A port change is therefore sent only after the web port and DDNS were
 * accepted. The local system.xml path is built from the server's current IP and port.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace NVRClient
{
    /// <summary>
    /// Setup page of a recorder's network settings. StartNetwork reads them (1231, answered
    /// "webPort,ddnsEn,ddnsHost,serverPort"). Apply writes the web port and DDNS (1232, answered
    /// "201") and, when it changed, the port the recorder answers on (1233, answered with that
    /// port): the server then moves to it (ChangeServerInfo). After 1232 the page shows the
    /// recorder's system.xml.
    /// </summary>
    public partial class SetupNetwork : UserControl
    {
        /// <summary>
        /// Main window that holds the selected server, the relay connection and the cursor and
        /// main-control locks this page toggles.
        /// </summary>
        private NVRClientMain m_pClientMain;
        /// <summary>
        /// Reused for every system.xml load; each Load replaces what it held before.
        /// </summary>
        private XmlDocument xmlDoc = new XmlDocument();
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the control's thread and can touch controls
        /// directly.
        /// </summary>
        private Timer timer = new Timer();
        /// <summary>The server port to write once 1232 is done, or 0.</summary>
        private int m_nNewPort = 0;

        /// <summary>
        /// Delegate types used to re-run a method on the control's thread when it is called from
        /// elsewhere.
        /// </summary>
        private delegate void SafeUpdateNetworkMsg(int nCmd, string strPacket, Server.Server s);
        private delegate void ControlUsed_Invoke(bool bUsed);

        /// <summary>
        /// InitializeComponent has to run first, because the lines after it overwrite the designer
        /// texts with localized strings.
        /// </summary>
        public SetupNetwork(NVRClientMain clientMain)
        {
            m_pClientMain = clientMain;

            InitializeComponent();

            this.BackColor = Color.White;
            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            labelTitle.Text = res.GetString("SU_TR_SYSTEM_MANAGER");
            groupBoxNetwork.Text = res.GetString("SU_LB_NETWORK_SETUP");
            labelServerPort.Text = res.GetString("SU_LB_SERVER_PORT");
            labelWebPort.Text = res.GetString("SU_LB_WEBSERVER_PORT");
            checkBoxDdns.Text = res.GetString("SU_LB_DDNS_USED");
            labelDdnsHost.Text = res.GetString("SU_LB_DDNS_HOST_NAME");
            buttonApply.Text = res.GetString("SU_BTN_APPLY");
            buttonRefresh.Text = res.GetString("SU_BTN_REFRESH");

            // A request that gets no answer within 10 s unlocks the page again.
            timer.Tick += new EventHandler(timer_ControlUsed);
            // Only the interval is set here; ControlUsed(false) is what starts the timer.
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
        /// Locking restarts the timer, so every new request gets a full 10 s. Unlocking stops it.
        /// For example, a lock at 0 s followed by an answer at 3 s unlocks at 3 s, and no tick
        /// follows.
        /// </summary>
        private void ControlUsed(bool bUsed)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ControlUsed_Invoke(ControlUsed), new object[] { bUsed });
                return;
            }
            m_pClientMain.CursorEable(bUsed);
            groupBoxNetwork.Enabled = bUsed;
            buttonApply.Enabled = bUsed;
            buttonRefresh.Enabled = bUsed;
            m_pClientMain.MainControlEnable(bUsed);
            timer.Stop();
            if (!bUsed)
                timer.Start();
        }

        /// <summary>
        /// Clears any pending port left by an Apply that got no answer, so a later 1232 doesn't
        /// carry it. With no server selected, nothing is sent and the page stays as it is.
        /// </summary>
        public void StartNetwork()
        {
            if (m_pClientMain.SelectedServer != null)
            {
                m_nNewPort = 0;
                m_pClientMain.netCmd.Send_RelayCommand(m_pClientMain.SelectedServer, "1231");
                ControlUsed(false);
            }
        }

        /// <summary>
        /// Leaving the page drops the wait, so the main window's controls are not left disabled.
        /// </summary>
        public void HideNetwork()
        {
            timer.Stop();
            ControlUsed(true);
        }

        /// <summary>
        /// system.xml of a server has arrived; the selected server's (bDisplay) is shown: its web
        /// port and DDNS, and the port the client reaches the server on.
        /// </summary>
        public void UpdateNetworkFile(Server.Server s, bool bDisplay)
        {
            // Only a system.xml answer for the displayed server is used. Other answers leave the
            // page locked until its own answer arrives or the timer runs out.
            if (!bDisplay || s.RequestXml != "system.xml")
                return;
            // The folder name ends in the server's port, for example <IP>_9000, so after a 1233
            // change the file is looked up under the new port.
            string path = Path.Combine(m_pClientMain.NVR_REMOTEPATH + s.IP + "_" + s.Port, "system.xml");
            if (File.Exists(path))
            {
                xmlDoc.Load(path);
                XmlElement root = xmlDoc.DocumentElement;
                // Each element is optional; a missing one leaves that field's previous text in
                // place.
                if (root["WebServer"] != null)
                    textBoxWebPort.Text = root["WebServer"].InnerText;
                if (root["DdnsEn"] != null)
                    checkBoxDdns.Checked = root["DdnsEn"].InnerText == "1";
                if (root["DdnsHost"] != null)
                    textBoxDdnsHost.Text = root["DdnsHost"].InnerText;
            }
            // The server-port field always comes from s.Port, even when the file is absent, and
            // the page unlocks either way.
            textBoxServerPort.Text = s.Port.ToString();
            ControlUsed(true);
        }

        /// <summary>
        /// 1231: "webPort,ddnsEn,ddnsHost,serverPort"; 1232: "201" when written; 1233: the port the
        /// recorder answers on now. "-1000" while another user changes the setup; anything else is
        /// a failure.
        /// </summary>
        public void UpdateNetworkMsg(int nCmd, string strPacket, Server.Server s)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new SafeUpdateNetworkMsg(UpdateNetworkMsg), new object[] { nCmd, strPacket, s });
                return;
            }

            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            // For a 1232 or 1233 answer such as "201", this gives a single element.
            string[] strValue = strPacket.Split(',');
            int nPort;
            // A 1231 answer with fewer than four fields falls through to the failure message at
            // the end.
            if (nCmd == 1231 && strValue.Length >= 4)
            {
                textBoxWebPort.Text = strValue[0];
                checkBoxDdns.Checked = strValue[1] == "1";
                textBoxDdnsHost.Text = strValue[2];
                textBoxServerPort.Text = strValue[3];
                ControlUsed(true);
                return;
            }
            // While a port is pending, the page stays locked and the timeout started at Apply
            // keeps running, so the 1233 answer shares that one 10 s window.
            if (nCmd == 1232 && strPacket == "201")
            {
                if (m_nNewPort != 0)
                {
                    // For example, port 9100 becomes "12339100". The pending port is cleared, so a
                    // later "201" fetches system.xml instead.
                    m_pClientMain.netCmd.Send_RelayCommand(s, "1233" + m_nNewPort);
                    m_nNewPort = 0;
                    return;
                }
                // RequestXml is set before the request, so UpdateNetworkFile accepts the file when
                // it arrives; that method then unlocks the page.
                s.RequestXml = "system.xml";
                m_pClientMain.netCmd.Send_RelayCommand(s, "1002system.xml");
                return;
            }
            // Only a positive number counts as success; "0" or text that isn't a number falls
            // through to the failure message.
            if (nCmd == 1233 && int.TryParse(strValue[0], out nPort) && nPort > 0)
            {
                s.Port = (uint)nPort;
                m_pClientMain.changePort(s);
                textBoxServerPort.Text = s.Port.ToString();
                ControlUsed(true);
                return;
            }

            // Any other answer drops the pending port, so it can't ride on a later 1232.
            m_nNewPort = 0;
            if (strPacket == "-1000")
                TopMostMessageBox.Show(res.GetString("MSG_SETUP_WORKING"));
            else
                TopMostMessageBox.Show(res.GetString("MSG_FAILED") + ":" + strPacket);
            ControlUsed(true);
        }

        /// <summary>
        /// Checks run in order, and only the first failing rule's message is shown. For example,
        /// web port 9002 with server port 9000 fails because 9002 = 9000 + 2.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            Server.Server s = m_pClientMain.SelectedServer;
            if (s == null || !s.bConnected)
            {
                TopMostMessageBox.Show(res.GetString("MSG2"));
                return;
            }

            // nServerPort starts at 0 because its TryParse runs only once the web port has passed,
            // and it is read again at the end.
            int nWebPort, nServerPort = 0;
            string strMsg = null;
            if (!int.TryParse(textBoxWebPort.Text, out nWebPort) || nWebPort < 1 || nWebPort > 65535)
                strMsg = "MSG_INPUT_PORT_RANGE";
            else if (!int.TryParse(textBoxServerPort.Text, out nServerPort) || nServerPort < 1 || nServerPort > 65532)
                strMsg = "MSG_INPUT_PORT_RANGE_65532";
            // The recorder's media link takes the server port + 2.
            else if (nWebPort == nServerPort || nWebPort == nServerPort + 2)
                strMsg = "MSG_INPUT_PORT_SAME";
            else if (checkBoxDdns.Checked && textBoxDdnsHost.Text.Trim() == "")
                strMsg = "MSG_INPUT_HOSTNAME";
            if (strMsg != null)
            {
                TopMostMessageBox.Show(res.GetString(strMsg));
                return;
            }
            if (TopMostMessageBox.Show(res.GetString("MSG_EDIT_APPLY"), res.GetString("SU_TR_SYSTEM_MANAGER"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            // A port is queued only when it differs from the current one. For example, a field
            // value of 9000 with s.Port 9000 sends only 1232.
            m_nNewPort = nServerPort != s.Port ? nServerPort : 0;
            // Web port 80, DDNS on and host "myhost" give "123280,1,myhost". The host text is sent
            // even when DDNS is off.
            m_pClientMain.netCmd.Send_RelayCommand(s, "1232" + nWebPort + "," + (checkBoxDdns.Checked ? 1 : 0) + "," + textBoxDdnsHost.Text.Trim());
            ControlUsed(false);
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            StartNetwork();
        }

        private void checkBoxDdns_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the box keeps its text, which Apply still sends.
            textBoxDdnsHost.Enabled = checkBoxDdns.Checked;
        }
    }
}
