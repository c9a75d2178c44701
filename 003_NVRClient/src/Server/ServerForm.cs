/*
 * Lets the user add a server entry to a shared list or edit one, and fill its fields from devices
 * found on the network. The constructor loads the model list from an XML file into the combo box.
 * SetServerList must run before the form is shown, because the Load handler and the Add button
 * rely on the list and on the add-or-edit flag it sets. The Search button starts discovery for
 * four company IDs, each SearchDeviceShow call adds rows to the grid, and a 20-second timer ends
 * the wait. Clicking a row copies its values into the fields, and the Add button checks them and
 * writes them into a Server object in the list.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Management;

#endregion

namespace NVRClient.Server
{
    public class ServerForm : Form
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Standard disposal: releases the designer container only when called from Dispose(), then
        /// lets the base form free its handle.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region [ Designer generated code ]

        /// <summary>
        /// Everything from x = 321 rightward (the grid, Search, the hidden company ID box and the
        /// "&lt;&lt;" button) sits outside sizeOrg, so shrinking the form to that size hides the
        /// search area without changing any control's visibility.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbName = new System.Windows.Forms.Label();
            this.lbIP = new System.Windows.Forms.Label();
            this.lbPort = new System.Windows.Forms.Label();
            this.lbServerID = new System.Windows.Forms.Label();
            this.lbServerPW = new System.Windows.Forms.Label();
            this.tbServerID = new System.Windows.Forms.TextBox();
            this.tbPort = new System.Windows.Forms.TextBox();
            this.tbIP = new System.Windows.Forms.TextBox();
            this.tbServerPW = new System.Windows.Forms.TextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.tbName = new System.Windows.Forms.TextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.ckAutoConnect = new System.Windows.Forms.CheckBox();
            this.lbModelName = new System.Windows.Forms.Label();
            this.tbCompanyID = new System.Windows.Forms.TextBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.dataGridViewSearch = new System.Windows.Forms.DataGridView();
            this.buttonHideSearch = new System.Windows.Forms.Button();
            this.cbBoxCompany = new System.Windows.Forms.ComboBox();
            this.lbHTTPPort = new System.Windows.Forms.Label();
            this.tbHTTPPort = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSearch)).BeginInit();
            this.SuspendLayout();
            // 
            // lbName
            // 
            this.lbName.AutoSize = true;
            this.lbName.Location = new System.Drawing.Point(15, 27);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(39, 12);
            this.lbName.TabIndex = 0;
            this.lbName.Text = "Name";
            // 
            // lbIP
            // 
            this.lbIP.AutoSize = true;
            this.lbIP.Location = new System.Drawing.Point(15, 59);
            this.lbIP.Name = "lbIP";
            this.lbIP.Size = new System.Drawing.Size(92, 12);
            this.lbIP.TabIndex = 0;
            this.lbIP.Text = "IP or Hostname";
            // 
            // lbPort
            // 
            this.lbPort.AutoSize = true;
            this.lbPort.Location = new System.Drawing.Point(15, 115);
            this.lbPort.Name = "lbPort";
            this.lbPort.Size = new System.Drawing.Size(27, 12);
            this.lbPort.TabIndex = 0;
            this.lbPort.Text = "Port";
            // 
            // lbServerID
            // 
            this.lbServerID.AutoSize = true;
            this.lbServerID.Location = new System.Drawing.Point(15, 143);
            this.lbServerID.Name = "lbServerID";
            this.lbServerID.Size = new System.Drawing.Size(64, 12);
            this.lbServerID.TabIndex = 0;
            this.lbServerID.Text = "Server ID :";
            // 
            // lbServerPW
            // 
            this.lbServerPW.AutoSize = true;
            this.lbServerPW.Location = new System.Drawing.Point(15, 172);
            this.lbServerPW.Name = "lbServerPW";
            this.lbServerPW.Size = new System.Drawing.Size(71, 12);
            this.lbServerPW.TabIndex = 0;
            this.lbServerPW.Text = "Server PW :";
            // 
            // tbServerID
            // 
            this.tbServerID.Location = new System.Drawing.Point(121, 137);
            this.tbServerID.MaxLength = 32;
            this.tbServerID.Name = "tbServerID";
            this.tbServerID.Size = new System.Drawing.Size(171, 21);
            this.tbServerID.TabIndex = 5;
            this.tbServerID.Text = "root";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(121, 108);
            this.tbPort.MaxLength = 6;
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(171, 21);
            this.tbPort.TabIndex = 4;
            this.tbPort.Text = "7500";
            // 
            // tbIP
            // 
            this.tbIP.Location = new System.Drawing.Point(121, 54);
            this.tbIP.MaxLength = 32;
            this.tbIP.Name = "tbIP";
            this.tbIP.Size = new System.Drawing.Size(171, 21);
            this.tbIP.TabIndex = 2;
            // 
            // tbServerPW
            // 
            this.tbServerPW.Location = new System.Drawing.Point(121, 167);
            this.tbServerPW.MaxLength = 32;
            this.tbServerPW.Name = "tbServerPW";
            this.tbServerPW.PasswordChar = '*';
            this.tbServerPW.Size = new System.Drawing.Size(171, 21);
            this.tbServerPW.TabIndex = 6;
            this.tbServerPW.Text = "admin";
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(121, 245);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 8;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(121, 24);
            this.tbName.MaxLength = 32;
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(171, 21);
            this.tbName.TabIndex = 1;
            this.tbName.Text = "Remote";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(217, 245);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ckAutoConnect
            // 
            this.ckAutoConnect.AutoSize = true;
            this.ckAutoConnect.Checked = true;
            this.ckAutoConnect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckAutoConnect.Location = new System.Drawing.Point(17, 227);
            this.ckAutoConnect.Name = "ckAutoConnect";
            this.ckAutoConnect.Size = new System.Drawing.Size(117, 16);
            this.ckAutoConnect.TabIndex = 8;
            this.ckAutoConnect.Text = "Auto Connection";
            this.ckAutoConnect.UseVisualStyleBackColor = true;
            // 
            // lbModelName
            // 
            this.lbModelName.AutoSize = true;
            this.lbModelName.Location = new System.Drawing.Point(15, 87);
            this.lbModelName.Name = "lbModelName";
            this.lbModelName.Size = new System.Drawing.Size(90, 12);
            this.lbModelName.TabIndex = 0;
            this.lbModelName.Text = "Model Name : ";
            // 
            // tbCompanyID
            // 
            this.tbCompanyID.Location = new System.Drawing.Point(451, 247);
            this.tbCompanyID.MaxLength = 32;
            this.tbCompanyID.Name = "tbCompanyID";
            this.tbCompanyID.Size = new System.Drawing.Size(171, 21);
            this.tbCompanyID.TabIndex = 14;
            this.tbCompanyID.Text = "0";
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(321, 245);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(75, 23);
            this.btnSearch.TabIndex = 10;
            this.btnSearch.Text = "Search";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // dataGridViewSearch
            // 
            this.dataGridViewSearch.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dataGridViewSearch.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGridViewSearch.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewSearch.Location = new System.Drawing.Point(321, 23);
            this.dataGridViewSearch.Name = "dataGridViewSearch";
            this.dataGridViewSearch.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dataGridViewSearch.RowTemplate.Height = 23;
            this.dataGridViewSearch.Size = new System.Drawing.Size(460, 201);
            this.dataGridViewSearch.TabIndex = 12;
            // 
            // buttonHideSearch
            // 
            this.buttonHideSearch.Location = new System.Drawing.Point(652, 247);
            this.buttonHideSearch.Name = "buttonHideSearch";
            this.buttonHideSearch.Size = new System.Drawing.Size(75, 23);
            this.buttonHideSearch.TabIndex = 11;
            this.buttonHideSearch.Text = "<<";
            this.buttonHideSearch.UseVisualStyleBackColor = true;
            this.buttonHideSearch.Click += new System.EventHandler(this.buttonHideSearch_Click);
            // 
            // cbBoxCompany
            // 
            this.cbBoxCompany.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBoxCompany.FormattingEnabled = true;
            this.cbBoxCompany.Location = new System.Drawing.Point(121, 81);
            this.cbBoxCompany.Name = "cbBoxCompany";
            this.cbBoxCompany.Size = new System.Drawing.Size(171, 20);
            this.cbBoxCompany.TabIndex = 3;
            this.cbBoxCompany.SelectedIndexChanged += new System.EventHandler(this.cbBoxCompany_SelectedIndexChanged);
            // 
            // lbHTTPPort
            // 
            this.lbHTTPPort.AutoSize = true;
            this.lbHTTPPort.Location = new System.Drawing.Point(15, 200);
            this.lbHTTPPort.Name = "lbHTTPPort";
            this.lbHTTPPort.Size = new System.Drawing.Size(63, 12);
            this.lbHTTPPort.TabIndex = 0;
            this.lbHTTPPort.Text = "HTTP Port";
            // 
            // tbHTTPPort
            // 
            this.tbHTTPPort.Location = new System.Drawing.Point(121, 194);
            this.tbHTTPPort.Name = "tbHTTPPort";
            this.tbHTTPPort.Size = new System.Drawing.Size(171, 21);
            this.tbHTTPPort.TabIndex = 7;
            this.tbHTTPPort.Text = "80";
            // 
            // ServerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(807, 280);
            this.Controls.Add(this.tbHTTPPort);
            this.Controls.Add(this.lbHTTPPort);
            this.Controls.Add(this.cbBoxCompany);
            this.Controls.Add(this.buttonHideSearch);
            this.Controls.Add(this.dataGridViewSearch);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.ckAutoConnect);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.tbPort);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.tbIP);
            this.Controls.Add(this.tbCompanyID);
            this.Controls.Add(this.tbServerPW);
            this.Controls.Add(this.tbServerID);
            this.Controls.Add(this.lbModelName);
            this.Controls.Add(this.lbServerPW);
            this.Controls.Add(this.lbServerID);
            this.Controls.Add(this.lbPort);
            this.Controls.Add(this.lbIP);
            this.Controls.Add(this.lbName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Server List Add/Edit";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ServerForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSearch)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
        #endregion

        /// <summary>
        /// Narrow window size used by the "&lt;&lt;" button to hide the search area; sizeSearch is
        /// the full size captured in the constructor.
        /// </summary>
        System.Drawing.Size sizeOrg = new System.Drawing.Size(325, 308);
        System.Drawing.Size sizeSearch = new System.Drawing.Size(0,0);
        private Label lbName;
        private Label lbIP;
        private Label lbPort;
        private Label lbServerID;
        private Label lbServerPW;
        private TextBox tbServerID;
        private TextBox tbPort;
        private TextBox tbIP;
        private TextBox tbServerPW;
        private Button btnAdd;
        private TextBox tbName;
        private Button btnCancel;
        private CheckBox ckAutoConnect;

        private Label lbModelName;

        private TextBox tbCompanyID;

        private Button btnSearch;
        private DataGridView dataGridViewSearch;
        private Button buttonHideSearch;
        private ComboBox cbBoxCompany;
        private Label lbHTTPPort;
        private TextBox tbHTTPPort;
        /// <summary>
        /// The caller's list, held by reference, so an added or edited Server shows up there
        /// without any copy back.
        /// </summary>
        public List<Server> serverList;
        public Server selServer;
        /// <summary>
        /// True when SetServerList found no server with the given name; it picks the Add or Edit
        /// caption in ServerForm_Load and how btnAdd_Click picks the target object.
        /// </summary>
        bool bAddType;
        /// <summary>
        /// Set when the address, port, ID, password or company ID changed during Add; it is never
        /// cleared in this form.
        /// </summary>
        public bool bReconnect;
        List<Dvr> listDVR = new List<Dvr>();
        /// <summary>
        /// Node name passed in at construction; null makes btnAdd_Click run the add-mode duplicate
        /// check, otherwise the edit-mode one.
        /// </summary>
        string m_strNode;

        /// <summary>
        /// Discovery-in-progress flags, one per company ID; the wait cursor clears only when
        /// SearchDeviceShow has cleared all five.
        /// </summary>
        bool bDALTALINSearching;
        bool bDAHUASearching;
        bool bTVTSearching;
        bool bAEVISIONSearching;
        bool bQTUMSearching;
        private System.Windows.Forms.Timer timerDiscover;

        public ServerForm(string strNode)
        {
            m_strNode = strNode;
            InitializeComponent();
            this.btnSearch.Visible = true;
            // The window's full designer size is captured here, before any shrinking, so
            // btnSearch_Click can restore it.
            this.sizeSearch = new System.Drawing.Size(this.Width, this.Height);
            this.buttonHideSearch.Visible = false;
            this.dataGridViewSearch.RowHeadersVisible = false;
            this.dataGridViewSearch.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewSearch.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.Azure;
            this.dataGridViewSearch.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewSearch.AllowUserToAddRows = false;
            this.dataGridViewSearch.Font = new Font(lbName.Font.FontFamily, 8f);
            this.dataGridViewSearch.AllowUserToOrderColumns = true;
            dataGridViewSearch.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
            dataGridViewSearch.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
            dataGridViewSearch.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewSearch.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // Eight columns: row number, model, address, port, device type, HTTP port, a hidden
            // company ID used by the row-click handler, and a marker for an address already in the
            // server list.
            this.dataGridViewSearch.ColumnCount = 8;
            dataGridViewSearch.Columns[0].Name = Program.mainWnd.m_ResourceManager.GetString("SU_LB_NO");
            dataGridViewSearch.Columns[1].Name = Program.mainWnd.m_ResourceManager.GetString("SU_LB_MODEL");
            dataGridViewSearch.Columns[2].Name = Program.mainWnd.m_ResourceManager.GetString("SU_LB_ADDRESS");
            dataGridViewSearch.Columns[3].Name = Program.mainWnd.m_ResourceManager.GetString("SU_LB_PORT");
            dataGridViewSearch.Columns[4].Name = Program.mainWnd.m_ResourceManager.GetString("SU_LB_DEVICE_TYPE");
            dataGridViewSearch.Columns[5].Name = Program.mainWnd.m_ResourceManager.GetString("SU_LB_HTTP_PORT");
            dataGridViewSearch.Columns[6].Name = ("Company ID");
            dataGridViewSearch.Columns[7].Name = Program.mainWnd.m_ResourceManager.GetString("SU_LB_CAMERA_ALREADY");
            this.dataGridViewSearch.Columns[0].ReadOnly = true;
            this.dataGridViewSearch.Columns[1].ReadOnly = true;
            this.dataGridViewSearch.Columns[2].ReadOnly = true;
            this.dataGridViewSearch.Columns[3].ReadOnly = true;
            this.dataGridViewSearch.Columns[4].ReadOnly = true;
            this.dataGridViewSearch.Columns[5].ReadOnly = true;
            this.dataGridViewSearch.Columns[6].ReadOnly = true;
            dataGridViewSearch.Columns[6].Visible = false;
            this.dataGridViewSearch.Columns[7].ReadOnly = true;
            this.dataGridViewSearch.Columns[0].Width = 50;
            this.dataGridViewSearch.Columns[1].Width = 80;
            this.dataGridViewSearch.Columns[2].Width = 100;
            this.dataGridViewSearch.Columns[3].Width = 40;
            this.dataGridViewSearch.Columns[4].Width = 80;
            this.dataGridViewSearch.Columns[5].Width = 40;
            this.dataGridViewSearch.Columns[6].Width = this.dataGridViewSearch.Columns[6].MinimumWidth;
            this.dataGridViewSearch.Columns[7].Width = 65;
            // Programmatic sort mode keeps header clicks from reordering rows, so the numbering in
            // column 0 stays in order.
            for (int i = 0; i < this.dataGridViewSearch.ColumnCount; i++)
            {
                this.dataGridViewSearch.Columns[i].SortMode = DataGridViewColumnSortMode.Programmatic;
            }
            this.dataGridViewSearch.CellMouseDown += new DataGridViewCellMouseEventHandler(dataGridViewSearch_CellMouseDown);
            // Needs at least one dvrDB entry in the XML; with none, setting SelectedIndex to 0
            // below throws. Selecting index 0 also fires cbBoxCompany_SelectedIndexChanged, which
            // replaces the designer's company ID and port with the first model's values.
            GetDVRDB();
            for (int i = 0; i < listDVR.Count; i++)
            {
                this.cbBoxCompany.Items.Add(listDVR[i].ModelName);
            }
            this.cbBoxCompany.SelectedIndex = 0;
            tbCompanyID.Visible = false;

            this.timerDiscover = new System.Windows.Forms.Timer();
            this.timerDiscover.Tick += new EventHandler(this.timerDiscover_Tick);
            // 20000 ms, so a search that never reports back still releases the cursor and the
            // Search button after 20 seconds.
            this.timerDiscover.Interval = 20000;
        }

        /// <summary>
        /// Returns the Styles subfolder of the executable's directory with a trailing backslash,
        /// whether or not the folder exists.
        /// </summary>
        public string StylesPath()
        {
            string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
            if (Directory.Exists(exeDir + "\\Styles"))
            {
                return exeDir + "\\Styles\\";
            }
            return exeDir + "\\Styles\\";
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
        public void SetServerList(List<Server> list, string serverName)
        {
            serverList = list;
            if (list == null || this.serverList == null)
                selServer = null;
            // A null list makes GetServer throw, so callers must pass a list; a name that is not
            // found leaves the form in add mode with the designer defaults.
            selServer = GetServer(list, serverName);
            if (selServer != null)
            {
                this.tbName.Text = selServer.Name;
                this.tbIP.Text = selServer.IP;
                this.tbPort.Text = selServer.Port.ToString();
                this.tbServerID.Text = selServer.ServerID;
                this.tbServerPW.Text = selServer.ServerPW;
                this.ckAutoConnect.Checked = selServer.bAutoConnect;
                this.tbCompanyID.Text = selServer.CompanyID.ToString();
                if (selServer.ModelName != null)
                {
                    this.cbBoxCompany.Text = selServer.ModelName;
                }
                this.tbPort.Text = selServer.Port.ToString();
                this.tbHTTPPort.Text = selServer.WebPort.ToString();
                bAddType = false;
            }
            else
            {
                bAddType = true;
            }
            // Locking the name box for the main server also skips btnAdd_Click's check against
            // that name, so the main server can be saved without renaming it.
            if (this.tbName.Text == Program.mainWnd.mainServer)
                this.tbName.Enabled = false;
        }
        /// <summary>
        /// Returns the first server whose name matches exactly (case-sensitive), or null.
        /// </summary>
        public Server GetServer(List<Server> list, string name)
        {
            foreach (Server server in list)
            {
                if (server.Name.Equals(name))
                {
                    return server;
                }
            }
            return null;
        }
        /// <summary>
        /// Runs after UpdateLanguage, which always sets the Add caption, so the Edit caption must
        /// be applied here, afterwards.
        /// </summary>
        private void ServerForm_Load(object sender, EventArgs e)
        {
            this.UpdateLanguage();

            if (bAddType)
            {
                btnAdd.Text = Program.mainWnd.m_ResourceManager.GetString("SF_LB_ADD");
            }
            else
            {
                btnAdd.Text = Program.mainWnd.m_ResourceManager.GetString("SF_LB_EDIT");
            }
        }

        /// <summary>
        /// Language
        /// </summary>
        private void UpdateLanguage()
        {
            try
            {
                // Every label comes from the main window's resource manager; any exception is only
                // logged, which leaves the remaining labels at their designer text.
                ResourceManager resEng = Program.mainWnd.m_ResourceManager;

                this.lbName.Text = resEng.GetString("SF_LB_NAME");
                this.lbIP.Text = resEng.GetString("SF_LB_IP");
                this.lbPort.Text = resEng.GetString("SF_LB_PORT");
                this.lbServerID.Text = resEng.GetString("SF_LB_ID");
                this.lbServerPW.Text = resEng.GetString("SF_LB_PW");
                this.btnAdd.Text = resEng.GetString("SF_LB_ADD");
                this.btnCancel.Text = resEng.GetString("SF_LB_CANCEL");
                this.ckAutoConnect.Text = resEng.GetString("SF_LB_AUTOCONN");
                this.btnSearch.Text = resEng.GetString("SU_BTN_SEARCH");
                this.lbHTTPPort.Text = resEng.GetString("SF_LB_HTTPPORT");
                this.lbModelName.Text = resEng.GetString("SF_LB_MODELNAME");
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // This runs before any validation, so an open relay connection for the edited server
            // is closed even when a later check returns early.
            if (this.selServer != null)
            {
                this.selServer.bUserDisconnect = false;
                if (selServer.bConnected)
                {
                    Program.mainWnd.netCmd.Close_RelayServerOne(this.selServer);
                }
            }
            string strName = tbName.Text.Trim();
            if (this.tbName.Enabled)
            {
                if (strName == Program.mainWnd.mainServer)
                {
                    TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG33"));
                    return;
                }
            }

            if (strName == "" || strName == null)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG5"));
                return;
            }
            if (this.tbIP == null || this.tbIP.Text == "")
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG6"));
                return;
            }
            if (this.tbPort == null || this.tbPort.Text == "")
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG7"));
                return;
            }
            if (this.tbServerID == null || this.tbServerID.Text == "")
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG8"));
                return;
            }
            if (this.tbServerPW == null || this.tbServerPW.Text == "")
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG9"));
                return;
            }
            if (this.tbHTTPPort == null || this.tbHTTPPort.Text == "")
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG38"));
                return;
            }
            // Compares against a literal placeholder string; any other combo text passes.
            if (this.cbBoxCompany == null || this.cbBoxCompany.Text == " ======== Select ======== ")
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG39"));
                return;
            }

            if (this.m_strNode == null)
            {
                // Add 모드일때 이름 중복 검사.
                for (int i = 0; i < this.serverList.Count; ++i)
                {
                    if (this.serverList[i].Name == strName)
                    {
                        TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG34"));
                        return;
                    }
                }
            }
            else
            {
                // Edit 모드일때 이름 중복 검사.
                for (int i = 0; i < this.serverList.Count; ++i)
                {
                    // A name is a duplicate only if it was changed: renaming "A" to "B" while "B"
                    // exists fails, while keeping "A" never matches because strName equals
                    // m_strNode.
                    if ((strName != this.m_strNode) && (this.serverList[i].Name == strName))
                    {
                        TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG34"));
                        return;
                    }
                }
            }
            // Only checks that both ports parse as unsigned integers ("7500" passes, "-1" or "abc"
            // fail); there is no upper bound, and the port box accepts up to six characters.
            if (!uint.TryParse(tbPort.Text, out _) || !uint.TryParse(tbHTTPPort.Text, out _))
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG38"));
                return;
            }
            // In add mode the name lookup normally finds nothing after the duplicate check, so a
            // new Server is appended; in edit mode the selected object is changed in place.
            Server s = this.GetServer(this.serverList, strName);
            if (!bAddType)
            {
                s = this.selServer;
            }
            if (s == null)
            {
                s = new Server();
                this.serverList.Add(s);
            }

            // Old values are read as strings so they compare directly with the text boxes; a new
            // Server's defaults almost always differ, which sets bReconnect.
            string strIP = s.IP;
            string strPort = s.Port.ToString();
            string strServerID = s.ServerID;
            string strServerPW = s.ServerPW;
            string strCompanyID = s.CompanyID.ToString();
            if ((strIP != this.tbIP.Text) || (strPort != this.tbPort.Text)
                || (strServerID != this.tbServerID.Text) || (strServerPW != this.tbServerPW.Text)
                || (strCompanyID != this.tbCompanyID.Text))
            {
                bReconnect = true;
            }
            s.Name = this.tbName.Text;
            s.IP = this.tbIP.Text;
            s.WebPort = 80;
            uint isInt = 0;
            if (uint.TryParse(tbPort.Text, out isInt))
                s.Port = uint.Parse(tbPort.Text);
            else
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG38"));
                return;
            }

            s.ServerID = this.tbServerID.Text;
            s.ServerPW = this.tbServerPW.Text;
            // auto connect
            s.bAutoConnect = this.ckAutoConnect.Checked;

            uint webPort = 0;
            if (!uint.TryParse(tbHTTPPort.Text, out webPort))
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG38"));
                return;
            }
            s.WebPort = webPort;
            // The hidden company ID box is filled by the combo box or a grid click, starting from
            // the designer's "0"; non-numeric text would make this Parse throw.
            s.CompanyID = int.Parse(tbCompanyID.Text);
            s.ModelName = cbBoxCompany.Text;

            // DialogResult is set before Close so a caller using ShowDialog gets OK; closing any
            // other way gives Cancel.
            this.DialogResult = DialogResult.OK;
            if (bAddType)
            {
                DebugView.Out(DebugView.LOG_TYPE.EDITSERVER, "IDS_EDITSERVERLIST", "ADD: " + s.ToString());
            }
            else
            {
                DebugView.Out(DebugView.LOG_TYPE.EDITSERVER, "IDS_EDITSERVERLIST", "Edit: " + s.ToString());
            }
            this.Close();
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Undoes what btnSearch_Click set, so a search still running when the form closes
            // leaves no wait cursor or running timer.
            this.Cursor = Cursors.Default;
            btnSearch.Enabled = true;
            timerDiscover.Stop();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Timeout path: clears four of the five flags and restores the UI no matter which
        /// discoveries have answered.
        /// </summary>
        public void timerDiscover_Tick(object sender, EventArgs e)
        {
            bTVTSearching = false;
            bDAHUASearching = false;
            bAEVISIONSearching = false;
            bQTUMSearching = false;
            this.Cursor = Cursors.Default;
            btnSearch.Enabled = true;
            timerDiscover.Stop();
        }
        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Each search starts from an empty grid, so row numbers restart at 1.
            dataGridViewSearch.Rows.Clear();
            NetSDVR.DeviceDiscover(1000);
            // Each flag is set after its DeviceDiscover call returns; SearchDeviceShow clears it
            // when results for that company ID arrive.
            bTVTSearching = true;
            DebugView.Out("discover device : bTVTSearching End");

            NetSDVR.DeviceDiscover(2000);
            bDAHUASearching = true;
            DebugView.Out("discover device : bDAHUASearching End");

            NetSDVR.DeviceDiscover(3000);
            bAEVISIONSearching = true;

            NetSDVR.DeviceDiscover(4000);
            bQTUMSearching = true;
            DebugView.Out("discover device : bQTUMSearching End");

            // Expands to the full size captured in the constructor so the grid is visible.
            this.Size = sizeSearch;
            this.Cursor = Cursors.WaitCursor;
            btnSearch.Enabled = false;
            timerDiscover.Start();
        }

        private void buttonHideSearch_Click(object sender, EventArgs e)
        {
            this.Size = sizeOrg;
        }
        /// <summary>
        /// Each record in strDevices is comma-separated, with semicolon-separated fields in the
        /// order model, address, port, device type, HTTP port. For "X1;hostA;7500;T;0" with
        /// CompanyID 1000 and an empty grid, the row is 1, X1, hostA, 7500, T, an empty cell
        /// (because the HTTP port is "0"), 1000, X. A count of zero skips parsing but still clears
        /// that company's flag.
        /// </summary>
        public void SearchDeviceShow(int CompanyID, String strDevices, int nMaxDeviceCount)
        {
            DebugView.Out("discover device : " + strDevices);
            if (nMaxDeviceCount != 0)
            {
                String[] strTemp = strDevices.Split(new char[] { ',' });
                if (strTemp.Length == 0)
                    return;
                for (int i = 0; i < strTemp.Length; i++)
                {
                    String[] strTemp1 = strTemp[i].Split(new char[] { ';' });
                    // An empty record, such as one after a trailing comma, ends parsing; any later
                    // records are dropped.
                    if (strTemp[i] == "")
                        break;
                    if (strTemp1.Length == 0)
                        return;
                    String[] strRow = new String[dataGridViewSearch.ColumnCount];
                    strRow[0] = (dataGridViewSearch.Rows.Count + 1).ToString();
                    // Fields after the fifth are ignored; a record with fewer fields leaves the
                    // matching cells null.
                    for (int j = 0; j < strTemp1.Length; j++)

                    {
                        if (j == 0)
                        {
                            strRow[1] = strTemp1[j];
                        }
                        else if (j == 1)
                        {
                            strRow[2] = strTemp1[j];
                        }
                        else if (j == 2)
                        {
                            strRow[3] = strTemp1[j];
                        }
                        else if (j == 3)
                        {
                            strRow[4] = strTemp1[j];
                        }
                        else if (j == 4)
                        {
                            if (strTemp1[j].CompareTo("0") == 0)
                                strRow[5] = "";
                            else
                                strRow[5] = strTemp1[j];
                        }
                    }
                  

                    // Company
                    strRow[6] = CompanyID.ToString();
                    
                    // connect camera
                    strRow[7] = "X";
                    // Marks the row "0" when any existing server has the same address text,
                    // otherwise it stays "X".
                    for (int k = 0; k < serverList.Count; k++)
                    {
                        if (serverList[k].IP.ToString() == strRow[2])
                        {
                            strRow[7] = "0";
                            break;
                        }
                    }
                    dataGridViewSearch.Rows.Add(strRow);
                }
            }
            if (CompanyID == 0)
                bDALTALINSearching = false;
            if (CompanyID == 1000)
                bTVTSearching = false;
            if(CompanyID == 2000)
                bDAHUASearching = false;
            if(CompanyID == 3000)
                bAEVISIONSearching = false;
            if (CompanyID == 4000)
                bQTUMSearching = false;

            // Restores the cursor once every company has reported, but leaves the timeout timer
            // running; its later tick does the same reset again.
            if (!bDALTALINSearching && !bTVTSearching && !bDAHUASearching && !bAEVISIONSearching && !bQTUMSearching)
            {
                this.Cursor = Cursors.Default;
                btnSearch.Enabled = true;
            }
        }
        private void dataGridViewSearch_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A negative index is a header click and has no row to copy.
            if (e.RowIndex < 0)
                return;
            bool bFind = false;
            // An exact match on the model name wins, otherwise the first item that contains the
            // model text. Changing SelectedIndex fires cbBoxCompany_SelectedIndexChanged, which
            // overwrites the company ID and port; the lines below then replace them with the row's
            // own values.
            for (int i = 0; i < cbBoxCompany.Items.Count; i++)
            {
                if (cbBoxCompany.Items[i].ToString().CompareTo(dataGridViewSearch.Rows[e.RowIndex].Cells[1].Value.ToString()) == 0)
                {
                    cbBoxCompany.SelectedIndex = i;
                    bFind = true;
                    break;
                }
                else if (cbBoxCompany.Items[i].ToString().Contains(dataGridViewSearch.Rows[e.RowIndex].Cells[1].Value.ToString()))
                {
                    cbBoxCompany.SelectedIndex = i;
                    bFind = true;
                    break;
                }
            }
            tbIP.Text = dataGridViewSearch.Rows[e.RowIndex].Cells[2].Value.ToString();
            tbPort.Text = dataGridViewSearch.Rows[e.RowIndex].Cells[3].Value.ToString();
            tbServerID.Text = "";
            tbServerPW.Text = "";
            // A blank HTTP cell means the discovery reported "0", so the field falls back to 80.
            if (dataGridViewSearch.Rows[e.RowIndex].Cells[5].Value.ToString() == "")
                tbHTTPPort.Text = "80";
            else
                tbHTTPPort.Text = dataGridViewSearch.Rows[e.RowIndex].Cells[5].Value.ToString();
            tbCompanyID.Text = dataGridViewSearch.Rows[e.RowIndex].Cells[6].Value.ToString();
            // The four company IDs searched by btnSearch_Click get fixed login text; rows from
            // other IDs keep empty credentials.
            if (dataGridViewSearch.Rows[e.RowIndex].Cells[6].Value.ToString() == "1000"
                || dataGridViewSearch.Rows[e.RowIndex].Cells[6].Value.ToString() == "2000"
                || dataGridViewSearch.Rows[e.RowIndex].Cells[6].Value.ToString() == "3000"
                || dataGridViewSearch.Rows[e.RowIndex].Cells[6].Value.ToString() == "4000")
            {
                tbServerID.Text = "admin";
                tbServerPW.Text = "1111";
            }

            if (bFind)
                return;
            // Fallback when no combo item matched the model: find the model name through the row's
            // company ID in listDVR, or blank the combo text when none matches.
            string modelName = "";
            for (int i = 0; i < listDVR.Count; i++)
            {
                if (dataGridViewSearch.Rows[e.RowIndex].Cells[6].Value.ToString() == listDVR[i].CompanyID.ToString())
                {
                    modelName = listDVR[i].ModelName;
                    break;
                }
            }
            if (modelName == "")
            {
                cbBoxCompany.Text = "";
            }
            else
            {
                cbBoxCompany.Text = modelName;
                tbPort.Text = dataGridViewSearch.Rows[e.RowIndex].Cells[3].Value.ToString();
            }
        }

        /// <summary>
        /// Copies the chosen model's company ID and default port from listDVR; an entry whose
        /// company ID is -1 keeps the port the user typed.
        /// </summary>
        private void cbBoxCompany_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbBoxCompany.SelectedItem == null)
                return;
            for (int i = 0; i < listDVR.Count; i++)
            {
                if (cbBoxCompany.SelectedItem.ToString() == listDVR[i].ModelName)
                {
                    tbCompanyID.Text = listDVR[i].CompanyID.ToString();
                    if (tbCompanyID.Text != "-1")
                    {
                        tbPort.Text = listDVR[i].Port.ToString();
                    }
                    break;
                }
            }
        }

        public void GetDVRDB()
        {

            listDVR.Clear();
            // The file must exist under the common application data folder, or Load throws. Each
            // dvrDB node must contain ModelName, CompanyID, Port and HttpPort elements; a missing
            // one makes the indexer return null and the read throw.
            string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Web", "xml", "dvrDB.xml");
            XmlDocument doc = new XmlDocument();
            doc.Load(strPath);
            XmlNodeList nodes = doc.SelectNodes("/dvrDBs/dvrDB");
            
            foreach (XmlNode node in nodes)
            {
                Dvr d = new Dvr();
                int companyID = 0;
                int port = 0;
                int httpPort = 0;
                String modelName = node["ModelName"].InnerText;
                // Values that do not parse are stored as 0; for example, a Port of "abc" gives
                // Port 0.
                Int32.TryParse(node["CompanyID"].InnerText, out companyID);
                Int32.TryParse(node["Port"].InnerText, out port);
                Int32.TryParse(node["HttpPort"].InnerText, out httpPort);
                d.ModelName = modelName;
                d.CompanyID = companyID;
                d.Port = port;
                d.HttpPort = httpPort;
                this.listDVR.Add(d);
            }
        }
    }
}
