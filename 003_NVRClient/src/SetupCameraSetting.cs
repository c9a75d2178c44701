/*
 * Shows a server's camera channels in a grid and lets the user pick a codec, resolution and frame
 * rate for each one, then sends the checked rows back through the relay command channel.
 * StartCameraSetting sends "1242" and locks the controls. The reply reaches
 * UpdateCameraSettingMsg: ParserMainSetting splits it into m_strPacket and m_strDeviceData,
 * LoadXML2CameraSettingDevice fills names, addresses, ports and models from device.xml, and
 * LoadXML2CameraSetting builds the rows and their combo choices from cameraSetting.xml. Both
 * arrays and the single xmlDoc are shared by most methods, so parsing must come before either
 * loader, and every XML helper reloads xmlDoc before reading it. Apply turns checked rows into a
 * "1243" packet, and its replies update the State column; the controls stay locked until no row
 * shows the change message or the ten-second timer gives up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace NVRClient
{
    public class SetupCameraSetting : UserControl
    {
        /// <summary>
        /// Orders grid rows by the text of one column, or by its integer value when the numeric
        /// flag is set; the column-header click handler builds a new instance for every sort.
        /// </summary>
        private class RowComparer : IComparer
        {
            /// <summary>
            /// Static, so every RowComparer shares one copy: each constructor overwrites it, and
            /// Compare multiplies its raw result by it, -1 for descending and 1 for ascending.
            /// </summary>
            private static int sortOrderModifier = 1;

            /// <summary>
            /// Index of the grid column whose cell values are compared.
            /// </summary>
            private int m_nColumnIndex;

            /// <summary>
            /// When true, cells are parsed as integers instead of compared as text; the header
            /// handler sets it only for the channel-number column 0.
            /// </summary>
            private bool m_bFlagNum = false;

            public RowComparer(SortOrder sortOrder, int nColumnIndex, bool bFlagNum)
            {
                this.m_nColumnIndex = nColumnIndex;
                this.m_bFlagNum = bFlagNum;

                // Only Descending and Ascending change the shared modifier; any other SortOrder
                // leaves the value set by the last comparer built.
                if (sortOrder == SortOrder.Descending)
                {
                    sortOrderModifier = -1;
                }

                else if (sortOrder == SortOrder.Ascending)
                {
                    sortOrderModifier = 1;
                }
            }

            /// <summary>
            /// Casts both arguments to DataGridViewRow and reads the chosen cell through
            /// Value.ToString(), so each row must have a non-null value in that column.
            /// </summary>
            public int Compare(object x, object y)
            {
                DataGridViewRow DataGridViewRow1 = (DataGridViewRow)x;
                DataGridViewRow DataGridViewRow2 = (DataGridViewRow)y;

                // Starting value; each branch below replaces it.
                int nCompareResult = 1;

                if (this.m_bFlagNum)
                {
                    int nNum1 = 0;
                    int nNum2 = 0;

                    // TryParse writes 0 when the text is not an integer, so non-numeric cells sort
                    // as if they held 0.
                    int.TryParse(DataGridViewRow1.Cells[this.m_nColumnIndex].Value.ToString(), out nNum1);
                    int.TryParse(DataGridViewRow2.Cells[this.m_nColumnIndex].Value.ToString(), out nNum2);

                    // A larger number gives 1 and a smaller one -1; equal numbers also give 1.
                    // Example: "10" against "9" gives 1, and with the descending modifier -1 the
                    // result is -1, so the row holding 10 is placed first.
                    if(nNum1 > nNum2 )
                    {
                        nCompareResult = 1;
                    }

                    else if( nNum1 < nNum2 )
                    {
                        nCompareResult = -1;
                    }
                    else
                    {
                        nCompareResult = 1;
                    }
                }
                else
                { 
                    // Text columns use the culture-sensitive String.Compare, so for example "10"
                    // sorts before "9" here because the first characters are compared first.
                    nCompareResult = String.Compare(
                        DataGridViewRow1.Cells[this.m_nColumnIndex].Value.ToString(),
                        DataGridViewRow2.Cells[this.m_nColumnIndex].Value.ToString());
                }


                // Applies the shared direction: a negative result places the row in x first.
                return nCompareResult * sortOrderModifier;
            }

        }

        /// <summary>
        /// One document shared by every loader and lookup. Each method calls Load on its own path
        /// before querying, which replaces whatever an earlier call left, so no method may rely on
        /// the contents from a previous one.
        /// </summary>
        private System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        private System.ComponentModel.IContainer components;
        Label labelTitle;
        DataGridView dataGridViewCameraMain;
        Button buttonApply;
        Button buttonApplyAll;

        /// <summary>
        /// CommonApplicationData folder with a trailing separator, set in the constructor; only
        /// ChangeCodec2ComboBox builds its path from it, the others call Environment.GetFolderPath
        /// again.
        /// </summary>
        private string m_strXMLpath;
        /// <summary>
        /// One row per channel, created by ParserMainSetting and sized by m_strXMLNode. Columns: 0
        /// channel, 1 name, 2 address, 3 port, 4 model, 5 codec name, 6 resolution, 7 frame rate, 8
        /// apply flag. Columns 1 to 4 and 8 are filled later by LoadXML2CameraSettingDevice.
        /// </summary>
        private string[,] m_strDeviceData;
        /// <summary>
        /// Inner texts of the REF_RESOLUTIOIN_STRING children, each split on '/' by
        /// GetResolutionTable; stays null until LoadCameraSetting_ResolutionTable finds that node.
        /// </summary>
        private string[] m_strResolutionTable;

        /// <summary>
        /// The ';'-separated channel records from the last "1242" reply, each split on ',' as
        /// channel, codec code, resolution, frame rate and format; entry i belongs to row i of
        /// m_strDeviceData.
        /// </summary>
        private string[] m_strPacket;
        private bool m_bEventflag;
        /// <summary>
        /// Grid column of the current cell when a combo selection last changed; decides which
        /// branch cb_SelectedIndexChanged runs.
        /// </summary>
        private int m_nSelectedColumn;
        /// <summary>
        /// Grid row of that cell; dataInsertGridInCombo also falls back to it as a packet index
        /// when no record has the requested channel number.
        /// </summary>
        private int m_nSelectedRow;
        private int m_nChannelMax = 32;
        /// <summary>
        /// Combo cells for codec, resolution and frame rate, one per channel, recreated on every
        /// LoadXML2CameraSetting call and indexed like m_strDeviceData.
        /// </summary>
        private DataGridViewCell[] cellCodec;
        private DataGridViewCell[] cellResol;
        private DataGridViewCell[] cellFPS;

        /// <summary>
        /// Direction toggle for header sorting: false makes the next header click sort descending
        /// and sets it, true makes it sort ascending and clears it.
        /// </summary>
        private bool m_bSortingFlagGridCameraMain;

        /// <summary>
        /// Nine field names; only the array's length is used here, as the column count of
        /// m_strDeviceData.
        /// </summary>
        private string[] m_strXMLNode = new string[9] { "ChNo", "CamName", "CamAddr", "CamPort", "CamModel", "Codec", "Resolution", "FrameRate", "Apply" };

        /// <summary>
        /// Owning window passed to the constructor; supplies the selected server, the relay sender,
        /// the connection test, platform lookup and enabling of the main window's controls.
        /// </summary>
        private NVRClientMain main;

        public string treeText = "";
        /// <summary>
        /// Set in the constructor to the grid's column count, 11 once all columns are added.
        /// </summary>
        int m_nCameraInfoCount = 7;
        /// <summary>
        /// Timeout for a pending request: ControlUsed(false) restarts it with the 10000 ms interval
        /// set in the constructor, and its Tick gives up on rows still waiting.
        /// </summary>
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Disposes the designer container when disposing and then lets the base control release
        /// its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the title, grid and the two buttons and wires the grid and button events. The
        /// constructor runs after it, adds every grid column and replaces the title and Apply texts
        /// with localized strings. The Apply All button is created hidden.
        /// </summary>
        private void InitializeComponent()
        {
            labelTitle = new Label();
            dataGridViewCameraMain = new DataGridView();
            buttonApply = new Button();
            buttonApplyAll = new Button();
            ((ISupportInitialize)dataGridViewCameraMain).BeginInit();
            this.SuspendLayout();

            labelTitle.AutoSize = true;
            labelTitle.BackColor = Color.Transparent;
            labelTitle.Font = new Font("Gulim", 14.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            labelTitle.Location = new Point(63, 26);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new Size(195, 19);
            labelTitle.TabIndex = 2;
            labelTitle.Text = "Camera Main Setting";

            dataGridViewCameraMain.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            dataGridViewCameraMain.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
            dataGridViewCameraMain.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dataGridViewCameraMain.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCameraMain.Location = new Point(40, 61);
            dataGridViewCameraMain.Name = "dataGridViewCameraMain";
            dataGridViewCameraMain.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCameraMain.RowTemplate.Height = 23;
            dataGridViewCameraMain.Size = new Size(776, 501);
            dataGridViewCameraMain.TabIndex = 3;
            dataGridViewCameraMain.CellValueChanged += new DataGridViewCellEventHandler(dataGridViewCameraMain_CellValueChanged);
            dataGridViewCameraMain.ColumnHeaderMouseClick += new DataGridViewCellMouseEventHandler(dataGridViewCameraMain_ColumnHeaderMouseClick);
            dataGridViewCameraMain.CellClick += new DataGridViewCellEventHandler(dataGridViewCameraMain_CellClick);
            dataGridViewCameraMain.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dataGridViewCameraMain_EditingControlShowing);
            dataGridViewCameraMain.DataError += new DataGridViewDataErrorEventHandler(dataGridViewCameraMain_DataError);
            dataGridViewCameraMain.CellContentClick += new DataGridViewCellEventHandler(dataGridViewCameraMain_CellContentClick);

            buttonApply.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonApply.Location = new Point(712, 577);
            buttonApply.Name = "buttonApply";
            buttonApply.Size = new Size(104, 33);
            buttonApply.TabIndex = 1;
            buttonApply.Text = "Apply";
            buttonApply.UseVisualStyleBackColor = true;
            buttonApply.Click += new EventHandler(button1_Click);

            buttonApplyAll.Anchor = AnchorStyles.None;
            buttonApplyAll.Location = new Point(602, 577);
            buttonApplyAll.Name = "buttonApplyAll";
            buttonApplyAll.Size = new Size(104, 33);
            buttonApplyAll.TabIndex = 2;
            buttonApplyAll.Text = "Apply All";
            buttonApplyAll.UseVisualStyleBackColor = true;
            buttonApplyAll.Visible = false;
            buttonApplyAll.Click += new EventHandler(buttonApplyAll_Click);

            this.AutoScaleDimensions = new SizeF(7f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(labelTitle);
            this.Controls.Add(buttonApplyAll);
            this.Controls.Add(buttonApply);
            this.Controls.Add(dataGridViewCameraMain);
            this.Name = "SetupCameraSetting";
            this.Size = new Size(850, 655);
            this.Resize += new EventHandler(SetupCameraSetting_Resize);
            ((ISupportInitialize)dataGridViewCameraMain).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Builds the grid's eleven columns in a fixed order, localizes headers and texts, sets the
        /// XML folder and timer; needs Program.mainWnd and its resource manager to exist already.
        /// </summary>
        public SetupCameraSetting( NVRClientMain clinetMain)
        {
            main = clinetMain;
            InitializeComponent();
            this.BackColor = Color.White;

            dataGridViewCameraMain.RowHeadersVisible = false;
            dataGridViewCameraMain.BackgroundColor = Color.White;

            dataGridViewCameraMain.AlternatingRowsDefaultCellStyle.BackColor = Color.Azure;
            dataGridViewCameraMain.AutoGenerateColumns = false;
            dataGridViewCameraMain.AllowUserToAddRows = false;
            dataGridViewCameraMain.MultiSelect = false;

           
            dataGridViewCameraMain.Font = new Font(labelTitle.Font.FontFamily, 8f);
            dataGridViewCameraMain.AllowUserToOrderColumns = true;
            dataGridViewCameraMain.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
            dataGridViewCameraMain.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
            dataGridViewCameraMain.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCameraMain.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            int i = 0;

            for (i = 0; i < dataGridViewCameraMain.ColumnCount; i++)
            {
                dataGridViewCameraMain.Columns[i].SortMode = DataGridViewColumnSortMode.Programmatic;
            }

            // Column order is fixed and every other method addresses cells by index: 0 No, 1 Name,
            // 2 Address, 3 Port, 4 Model, 5 Codec, 6 Resolution, 7 FPS, 8 Check, 9 State, 10
            // filler.
            dataGridViewCameraMain.Columns.Add("No", "No");
            dataGridViewCameraMain.Columns.Add("Name", "Name");
            dataGridViewCameraMain.Columns.Add("Address", "Address");
            dataGridViewCameraMain.Columns.Add("Port", "Port");
            dataGridViewCameraMain.Columns.Add("Model", "Model");

            // Combo column for the codec; LoadXML2CameraSetting replaces each row's cell with one
            // holding that row's own item list.
            DataGridViewComboBoxColumn codec = new DataGridViewComboBoxColumn();
            codec.HeaderText = "Codec";
            codec.Name = "Codec";
            codec.FlatStyle = FlatStyle.Flat;
            codec.MaxDropDownItems = 10;
            dataGridViewCameraMain.Columns.Add(codec);

            DataGridViewComboBoxColumn resol = new DataGridViewComboBoxColumn();
            resol.HeaderText = "Resolution";
            resol.Name = "Resolution";
            resol.FlatStyle = FlatStyle.Flat;
            dataGridViewCameraMain.Columns.Add(resol);

            DataGridViewComboBoxColumn fps = new DataGridViewComboBoxColumn();
            fps.HeaderText = "FPS";
            fps.Name = "FPS";
            fps.FlatStyle = FlatStyle.Flat;
            dataGridViewCameraMain.Columns.Add(fps);

            // Selection column 8: the combo handlers set it when a row's settings change, and the
            // Apply button sends only rows whose value converts to true.
            DataGridViewCheckBoxColumn check = new DataGridViewCheckBoxColumn();
            check.Name = "Check";
            check.FlatStyle = FlatStyle.System;
            dataGridViewCameraMain.Columns.Add(check);

            // Column 9 shows request status with localized messages that the timer and the "1243"
            // handler compare against; column 10 is an empty filler that the resize handler
            // stretches over the remaining width.
            dataGridViewCameraMain.Columns.Add("State", "");
            dataGridViewCameraMain.Columns.Add("Empty", "");

            // Headers come from the main window's resource manager, replacing the names passed to
            // Columns.Add above.
            dataGridViewCameraMain.Columns[0].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_NO") ;
            dataGridViewCameraMain.Columns[1].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_NAME") ;
            dataGridViewCameraMain.Columns[2].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_ADDRESS") ;
            dataGridViewCameraMain.Columns[3].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_PORT") ;
            dataGridViewCameraMain.Columns[4].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_MODEL");
            dataGridViewCameraMain.Columns[5].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_CODEC");
            dataGridViewCameraMain.Columns[6].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_RESOLUTION");
            dataGridViewCameraMain.Columns[7].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_FPS");
            dataGridViewCameraMain.Columns[8].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_SELECT");
            dataGridViewCameraMain.Columns[9].HeaderText = Program.mainWnd.m_ResourceManager.GetString("SU_LB_STATE");
            dataGridViewCameraMain.Columns[10].HeaderText = "";

            // Counts the eleven columns just added.
            m_nCameraInfoCount = dataGridViewCameraMain.ColumnCount;

            // The identity columns and the status and filler columns cannot be edited; codec,
            // resolution, FPS and check stay editable.
            dataGridViewCameraMain.Columns[0].ReadOnly = true;
            dataGridViewCameraMain.Columns[1].ReadOnly = true;
            dataGridViewCameraMain.Columns[2].ReadOnly = true;
            dataGridViewCameraMain.Columns[3].ReadOnly = true;
            dataGridViewCameraMain.Columns[4].ReadOnly = true;
            dataGridViewCameraMain.Columns[9].ReadOnly = true;
            dataGridViewCameraMain.Columns[10].ReadOnly = true;

            dataGridViewCameraMain.Columns[0].Width = 35;
            dataGridViewCameraMain.Columns[1].Width = 140;
            dataGridViewCameraMain.Columns[2].Width = 90;
            dataGridViewCameraMain.Columns[3].Width = 40;
            dataGridViewCameraMain.Columns[4].Width = 150;
            dataGridViewCameraMain.Columns[5].Width = 80;
            dataGridViewCameraMain.Columns[6].Width = 120;
            dataGridViewCameraMain.Columns[7].Width = 50;
            dataGridViewCameraMain.Columns[8].Width = 50;
            dataGridViewCameraMain.Columns[9].Width = 50;
            dataGridViewCameraMain.Columns[10].Width = 5;

            dataGridViewCameraMain.CellMouseDown += new DataGridViewCellMouseEventHandler(dataGridViewCameraMain_CellMouseDown);
            dataGridViewCameraMain.CellContentClick += new DataGridViewCellEventHandler(dataGridViewCameraMain_CellEnter);
            // Base folder for ChangeCodec2ComboBox; the trailing separator is harmless to
            // Path.Combine there.
            m_strXMLpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar;
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // files.
            xmlDoc.XmlResolver = null;

            // The interval is set here, but the timer only starts when ControlUsed(false) runs.
            timer.Tick += new EventHandler(timer_ControlUsed);
            timer.Interval = 10000;

            // Replaces the designer texts of the Apply button and the title with localized
            // strings.
            buttonApply.Text = Program.mainWnd.m_ResourceManager.GetString("SU_BTN_APPLY");
            labelTitle.Text = Program.mainWnd.m_ResourceManager.GetString("SU_LB_MAINSETTING");
        }

        /// <summary>
        /// Fires once when a request has waited ten seconds: each row still showing the change
        /// message is turned to the gray not-responding message, then the timer stops and the
        /// controls unlock.
        /// </summary>
        void timer_ControlUsed(object sender, EventArgs e)
        {
            for( int i= 0 ; i < dataGridViewCameraMain.Rows.Count; i++)
            {
                if (dataGridViewCameraMain.Rows[i].Cells[9].Value.ToString() == Program.mainWnd.m_ResourceManager.GetString("MSG_CHANGE"))
                {
                    dataGridViewCameraMain.Rows[i].Cells[9].Value = Program.mainWnd.m_ResourceManager.GetString("MSG_NOT_RESPONSE");
                    dataGridViewCameraMain.Rows[i].Cells[9].Style.ForeColor = Color.Gray;

                }
            }
            // Stopping first matters because ControlUsed(true) never stops the timer itself.
            timer.Stop();
            ControlUsed(true);
        }

        /// <summary>
        /// Reports whether the page is unlocked; ControlUsed sets the Apply button and the grid
        /// together, so the button's state stands for both.
        /// </summary>
        public bool GetControlUsedState()
        {
            return buttonApply.Enabled;
        }

        private delegate void ControlUsed_Invoke(bool bUsed);
        /// <summary>
        /// Locks or unlocks the cursor, the Apply button, the grid and the main window's controls
        /// as one unit; locking also restarts the timeout.
        /// </summary>
        private void ControlUsed(bool bUsed)
        {
            // Calls from other threads re-enter this method on the UI thread through Invoke and
            // return once it has run.
            if (this.InvokeRequired)
            {
                ControlUsed_Invoke d = new ControlUsed_Invoke(ControlUsed);

                this.Invoke(d, new object[] { bUsed });

                return;
            }

            try 
            {
                main.CursorEable(bUsed);

                buttonApply.Enabled = bUsed;

                dataGridViewCameraMain.Enabled = bUsed;
                main.MainControlEnable(bUsed);

                // Stop followed by Start resets the countdown, so every lock waits a full ten
                // seconds from now.
                if (!bUsed)
                {
                    timer.Stop();
                    timer.Start();
                }
            }
            catch ( System.Exception e)
            {
                // Any exception while switching controls is only written to the debug log and not
                // rethrown.
                DebugView.Out(e.Message+Environment.NewLine + e.StackTrace);
            }
            
        }

        private delegate void LoadCameraSetting_ResolutionTable_Involk(string path);
        /// <summary>
        /// Loads the file into the shared document and copies each child text of
        /// REF_RESOLUTIOIN_STRING into m_strResolutionTable. If the node is missing the old table
        /// is kept.
        /// </summary>
        private void LoadCameraSetting_ResolutionTable(string path)
        {
            string strPath = path;

            xmlDoc.Load(strPath);

            XmlNodeList NodeList = xmlDoc.SelectNodes("/PRODUCTS/REF_RESOLUTIOIN_STRING");

            foreach (XmlNode info in NodeList)
            {
                // The array is recreated for each matching node, so with several such nodes only
                // the last one's children remain.
                m_strResolutionTable = new string[info.ChildNodes.Count];
                for (int i = 0; i < info.ChildNodes.Count; i++)
                {
                    m_strResolutionTable[i] = info.ChildNodes[i].InnerText;
                }
            }
        }

        /// <summary>
        /// Searches the resolution table for the first entry whose part before '/', part after '/'
        /// or whole text equals strData, and returns by mode: 0 whole entry, 1 first part, 2 second
        /// part, 3 entry index as text, other values "-1". Returns null without a table or a match.
        /// Example: entry "A/B", strData "A", mode 2 gives "B". Callers here use mode 2.
        /// </summary>
        private string GetResolutionTable(string strData, int mode)
        {
            string strRet = null;
            if (m_strResolutionTable == null) strRet = null;
            else
            {
                for (int j = 0; j < m_strResolutionTable.Length; j++)
                {
                    // Every entry must contain a '/', since strSplit[1] is read for each one.
                    string[] strSplit = m_strResolutionTable[j].Split(new char[] { '/' });
                    if (strSplit[0] == strData || strSplit[1] == strData || m_strResolutionTable[j] == strData)
                    {
                        if (mode == 0)
                        {
                            strRet = m_strResolutionTable[j];
                            break;
                        }
                        else if (mode == 1)
                        {
                            strRet = strSplit[0];
                            break;
                        }
                        else if (mode == 2)
                        {
                            strRet = strSplit[1];
                            break;
                        }
                        else if (mode == 3)
                        {
                            strRet = j.ToString();
                            break;
                        }
                        else
                        {
                            strRet = (-1).ToString();
                            break;
                        }
                    }
                }
            }

            return strRet;
        }

        /// <summary>
        /// Reloads the selected server's cameraSetting.xml and returns the RESOLUTION list item at
        /// nSelectResolution_0 from a CODECS node whose group lists strModel, whose FORMAT equals
        /// the channel record's format or is ONETYPE, and whose CODEC equals strChCodec. The index
        /// is the item's position in the row's resolution combo, which was filled from the same
        /// RESOLUTION list.
        /// </summary>
        private string GetResolutionName(string strData, int iChNo, string strModel, string strChCodec, int nSelectResolution_0)
        {
            string strRet = null;

            if (m_strResolutionTable == null) strRet = null;
            else
            {
                // Per-server cache folder under CommonApplicationData, named from the selected
                // server's IP and port joined by '_'.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", main.SelectedServer.IP + "_" + main.SelectedServer.Port) + Path.DirectorySeparatorChar;
                path += "cameraSetting.xml";

                string strPath = path;

                xmlDoc.Load(strPath);

                string[] strSplit = null;

                // Finds the packet record whose first field is the channel number, to get its
                // format field.
                for (int i = 0; i < m_strDeviceData.GetLength(0); i++)
                {
                    strSplit = m_strPacket[i].Split(new char[] { ',' });

                    if (strSplit[0] == iChNo.ToString())
                    {
                        break;
                    }
                }

                // Only happens when there are no channel records at all.
                if (strSplit == null) return strRet;

                XmlNodeList NodeList = xmlDoc.SelectNodes("/PRODUCTS/CAMERA_GROUP/CODECS");

                foreach (XmlNode info in NodeList)
                {
                    // The first child of the CAMERA_GROUP element holds that group's models
                    // separated by '/'.
                    string strMelist = info.ParentNode.ChildNodes[0].InnerText;
                    string[] strSplitModel = strMelist.Split(new char[] { '/' });

                    for (int i = 0; i < strSplitModel.Length; i++)
                    {
                        // The break leaves only this model loop, so the outer loop keeps scanning
                        // and a later matching CODECS node replaces the result.
                        if (strSplitModel[i].CompareTo(strModel) == 0 && strSplitModel[i] != null)
                        {
                            string Codec = info["CODEC"].InnerText;
                            string selectedResolution = info["RESOLUTION"].InnerText;
                            string framerate = info["FRAMERATE"].InnerText;
                            string format = info["FORMAT"].InnerText;

                            // A node applies when its format is ONETYPE or equals field 4 of the
                            // channel's record.
                            if (format == strSplit[4] || "ONETYPE" == format)
                            {
                                if (Codec == strChCodec)
                                {
                                    string[] tempResolTable = info["RESOLUTION"].InnerText.Split(new char[] { '/' });
                                    strRet = tempResolTable[nSelectResolution_0];
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return strRet;
        }

        private delegate void LoadXML2CameraSetting_Involk(string path);
        /// <summary>
        /// Rebuilds every grid row from m_strDeviceData, m_strPacket and the cameraSetting.xml at
        /// path, including each row's codec, resolution and FPS choices and their selected values.
        /// ParserMainSetting must have filled both arrays first, and LoadXML2CameraSettingDevice
        /// should have filled the models, since the model decides which CODECS nodes apply.
        /// </summary>
        public void LoadXML2CameraSetting(string path)
        {
            if (this.InvokeRequired)
            {
                LoadXML2CameraSetting_Involk d = new LoadXML2CameraSetting_Involk(LoadXML2CameraSetting);

                this.Invoke(d, new object[] {  path });

                return;
            }

            // Old rows go first, so the new row at grid index i matches channel record i.
            dataGridViewCameraMain.Rows.Clear();

            string strPath = path;

            xmlDoc.Load(strPath);

            // One new combo cell per channel and per setting; the cells from the previous load are
            // dropped.
            cellCodec = new DataGridViewComboBoxCell[m_strDeviceData.GetLength(0)];
            cellResol = new DataGridViewComboBoxCell[m_strDeviceData.GetLength(0)];
            cellFPS = new DataGridViewComboBoxCell[m_strDeviceData.GetLength(0)];

            for (int i = 0; i < m_strDeviceData.GetLength(0); i++)
            {
                cellCodec[i] = new DataGridViewComboBoxCell();
                cellResol[i] = new DataGridViewComboBoxCell();
                cellFPS[i] = new DataGridViewComboBoxCell();
            }

            // This reloads the same path into xmlDoc, so the SelectNodes calls below still read
            // this file.
            LoadCameraSetting_ResolutionTable(path);
            for (int i = 0; i < m_strDeviceData.GetLength(0); i++)
            {
                // Record fields: 0 channel, 1 codec code, 2 resolution, 3 frame rate, 4 format.
                string[] strSplit = m_strPacket[i].Split(new char[] { ',' });

                XmlNodeList NodeList = xmlDoc.SelectNodes("/PRODUCTS/CAMERA_GROUP/CODECS");
                ((DataGridViewComboBoxCell)cellCodec[i]).Items.Clear();
                ((DataGridViewComboBoxCell)cellResol[i]).Items.Clear();
                ((DataGridViewComboBoxCell)cellFPS[i]).Items.Clear();

                // Each CODECS node whose group lists this row's model and whose format fits adds
                // its codec to the row's codec choices. Only the node whose CODEC equals the row's
                // current codec also supplies the resolution and FPS choices.
                foreach (XmlNode info in NodeList)
                {
                    string strMelist = info.ParentNode.ChildNodes[0].InnerText;
                    
                    string[] strSplitModel = strMelist.Split(new char[] { '/' });
                    for (int j = 0; j < strSplitModel.Length; j++)
                    {
                        // Exact match of one listed model with the row's model from column 4.
                        if (strSplitModel[j] != null && strSplitModel[j].CompareTo(m_strDeviceData[i, 4]) == 0)
                        {
                            string Codec = info["CODEC"].InnerText;
                            string selectedResolution = info["RESOLUTION"].InnerText;
                            string framerate = info["FRAMERATE"].InnerText;
                            string format = info["FORMAT"].InnerText;

                            if (format == strSplit[4] || "ONETYPE" == format)
                            {

                                ((DataGridViewComboBoxCell)cellCodec[i]).Items.Add(Codec);

                                // m_strDeviceData[i, 5] is the codec name ParserMainSetting
                                // derived from the record's codec code.
                                if (Codec == m_strDeviceData[i, 5])
                                {
                                    string[] tempResolTable = info["RESOLUTION"].InnerText.Split(new char[] { '/' });

                                    // Empty entries, such as one left by a trailing '/', are
                                    // skipped; every other entry is translated through
                                    // GetResolutionTable mode 2 before being listed.
                                    for (int k = 0; k < tempResolTable.Length; k++)
                                    {
                                        if (tempResolTable[k] != "")
                                        {
                                            string strResol = GetResolutionTable(tempResolTable[k], 2);
                                            ((DataGridViewComboBoxCell)cellResol[i]).Items.Add(strResol);
                                        }

                                    }

                                    // A '/' list adds each value as written; a "a~b" range adds 1
                                    // to b whatever a is. Example: "1~30" gives "1" through "30".
                                    // A non-numeric b leaves iCount 0, so nothing is added, and a
                                    // value with neither form adds no frame rates.
                                    if (framerate.IndexOf('/') >= 0)
                                    {
                                        string[] tempTable = framerate.Split(new char[] { '/' });
                                        for (int k = 0; k < tempTable.GetLength(0); k++)
                                            ((DataGridViewComboBoxCell)cellFPS[i]).Items.Add(tempTable[k]);
                                    }
                                    else if (framerate.IndexOf('~') >= 0)
                                    {
                                        string[] strTemp = framerate.Split(new char[] { '~' });
                                        int iCount = 0;
                                        Int32.TryParse(strTemp[1], out iCount);

                                        for (int k = 1; k <= iCount; k++)
                                            ((DataGridViewComboBoxCell)cellFPS[i]).Items.Add(k.ToString());
                                    }
                                }


                            }
                        }

                    }

                }

                DataGridViewRowCollection DataGridViewCollection = dataGridViewCameraMain.Rows;

                // Only ten slots for the eleven columns: the codec, resolution and FPS slots stay
                // null because those cells are replaced below, the check starts false and the
                // status empty.
                object[] rowValues = new object[10];
                rowValues[0] = m_strDeviceData[i, 0];
                rowValues[1] = m_strDeviceData[i, 1];
                rowValues[2] = m_strDeviceData[i, 2];
                rowValues[3] = m_strDeviceData[i, 3];
                rowValues[4] = m_strDeviceData[i, 4];
                rowValues[8] = false;
                rowValues[9] = "";
                DataGridViewCollection.Add(rowValues);

                // GET SERVER PROPER RESULT
                    if (strSplit[1] == "-1" && strSplit[2] == "0x0" && strSplit[3] == "0")
                {
                    // When the record's codec, resolution and frame rate fields are exactly "-1",
                    // "0x0" and "0", the row gets three new empty combo cells with no items
                    // instead of the prepared ones.
                    DataGridViewCell Codec = new DataGridViewComboBoxCell();
                    DataGridViewCell Resol = new DataGridViewComboBoxCell();
                    DataGridViewCell FPS = new DataGridViewComboBoxCell();

                    ((DataGridViewComboBoxCell)Codec).Tag = "Codec";
                    ((DataGridViewComboBoxCell)Codec).FlatStyle = FlatStyle.Flat;
                    ((DataGridViewComboBoxCell)Codec).MaxDropDownItems = 3;
                    ((DataGridViewComboBoxCell)Codec).Value = "";

                    ((DataGridViewComboBoxCell)Resol).Tag = "Resolution";
                    ((DataGridViewComboBoxCell)Resol).FlatStyle = FlatStyle.Flat;
                    ((DataGridViewComboBoxCell)Resol).MaxDropDownItems = 3;
                    ((DataGridViewComboBoxCell)Resol).Value = "";

                    ((DataGridViewComboBoxCell)FPS).Tag = "Framerate";
                    ((DataGridViewComboBoxCell)FPS).FlatStyle = FlatStyle.Flat;
                    ((DataGridViewComboBoxCell)FPS).MaxDropDownItems = 3;
                    ((DataGridViewComboBoxCell)FPS).Value = "";

                    // Each cell is assigned and RemovePushedCell runs before the next index is
                    // assigned, so indexes 6 and 7 still point at their own columns.
                    dataGridViewCameraMain.Rows[i].Cells[5] = Codec;
                    RemovePushedCell(dataGridViewCameraMain.Rows[i], 5);
                    dataGridViewCameraMain.Rows[i].Cells[6] = Resol;
                    RemovePushedCell(dataGridViewCameraMain.Rows[i], 6);
                    dataGridViewCameraMain.Rows[i].Cells[7] = FPS;
                    RemovePushedCell(dataGridViewCameraMain.Rows[i], 7);

                }
                else
                {
                    ((DataGridViewComboBoxCell)cellCodec[i]).Tag = "Codec";
                    ((DataGridViewComboBoxCell)cellCodec[i]).FlatStyle = FlatStyle.Flat;
                    ((DataGridViewComboBoxCell)cellCodec[i]).MaxDropDownItems = 10;
                    ((DataGridViewComboBoxCell)cellCodec[i]).Value = "";

                    // Codec codes 1, 2, 3 and 4 map to names, 3 and 4 both to MJPEG; any other
                    // code keeps "" so no item matches and the value stays "".
                    string strCodec = "";
                    if (strSplit[1] == "1") strCodec = "MPEG4";
                    else if (strSplit[1] == "2") strCodec = "H264";
                    else if (strSplit[1] == "3") strCodec = "MJPEG";
                    else if (strSplit[1] == "4") strCodec = "MJPEG";
                    // No break, so with duplicate items the last match is the one selected.
                    for (int j = 0; j < ((DataGridViewComboBoxCell)cellCodec[i]).Items.Count; j++)
                    {
                        if (strCodec == ((DataGridViewComboBoxCell)cellCodec[i]).Items[j].ToString())
                        {
                            ((DataGridViewComboBoxCell)cellCodec[i]).Value = ((DataGridViewComboBoxCell)cellCodec[i]).Items[j];
                        }
                    }

                    ((DataGridViewComboBoxCell)cellResol[i]).Tag = "Resolution";
                    ((DataGridViewComboBoxCell)cellResol[i]).FlatStyle = FlatStyle.Flat;
                    ((DataGridViewComboBoxCell)cellResol[i]).MaxDropDownItems = 10;
                    ((DataGridViewComboBoxCell)cellResol[i]).Value = "";
                    for (int j = 0; j < ((DataGridViewComboBoxCell)cellResol[i]).Items.Count; j++)
                    {
                        // The record's raw resolution field is compared with the translated items,
                        // so it must be in the second-part form that GetResolutionTable mode 2
                        // returns.
                        if (strSplit[2].ToString() == ((DataGridViewComboBoxCell)cellResol[i]).Items[j].ToString())
                        {
                            ((DataGridViewComboBoxCell)cellResol[i]).Value = ((DataGridViewComboBoxCell)cellResol[i]).Items[j];
                        }

                    }

                    ((DataGridViewComboBoxCell)cellFPS[i]).Tag = "Framerate";
                    ((DataGridViewComboBoxCell)cellFPS[i]).FlatStyle = FlatStyle.Flat;
                    ((DataGridViewComboBoxCell)cellFPS[i]).MaxDropDownItems = 10;
                    ((DataGridViewComboBoxCell)cellFPS[i]).Value = "";

                    // For PAL, an item containing '.' is chosen when it contains the record's rate
                    // as a substring, e.g. rate "12" selects "12.5"; items without '.' need an
                    // exact match. The first match ends the search.
                    if (strSplit[4] == "PAL")
                    {
                        for (int j = 0; j < ((DataGridViewComboBoxCell)cellFPS[i]).Items.Count; j++)
                        {
                            string strItem = ((DataGridViewComboBoxCell)cellFPS[i]).Items[j].ToString();

                            if (strItem.IndexOf('.') >= 0)
                            {
                                if (strItem.IndexOf(strSplit[3]) >= 0)
                                {
                                    ((DataGridViewComboBoxCell)cellFPS[i]).Value = strItem;
                                    break;
                                }
                            }
                            else
                            {
                                if (strSplit[3] == strItem)
                                {
                                    ((DataGridViewComboBoxCell)cellFPS[i]).Value = strItem;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other format needs an exact text match between the record's frame
                        // rate and an item.
                        for (int j = 0; j < ((DataGridViewComboBoxCell)cellFPS[i]).Items.Count; j++)
                        {
                            if (strSplit[3] == ((DataGridViewComboBoxCell)cellFPS[i]).Items[j].ToString())
                            {
                                ((DataGridViewComboBoxCell)cellFPS[i]).Value = ((DataGridViewComboBoxCell)cellFPS[i]).Items[j];
                            }
                        }
                    }

                    // Codec and resolution go into the row first because the FPS limits below read
                    // their values from the grid cells.
                    dataGridViewCameraMain.Rows[i].Cells[5] = cellCodec[i];
                    RemovePushedCell(dataGridViewCameraMain.Rows[i], 5);
                    dataGridViewCameraMain.Rows[i].Cells[6] = cellResol[i];
                    RemovePushedCell(dataGridViewCameraMain.Rows[i], 6);

                    /* TMC1010L, TMC1010L-W, MPC1070PN JUST CAN SELECT 20 FPS*/
                    string strPlatform = main.GetPlatformType(dataGridViewCameraMain.Rows[i].Cells[4].Value.ToString());
                    // A non-empty platform type from the main window decides the limit; an empty
                    // one falls back to checking the model name directly.
                    if(strPlatform != "")
                    {
                        // For the two platform types listed, MJPEG at 1280x720 replaces the FPS
                        // choices with "1" through "20" and reselects the record's rate if it is
                        // among them, otherwise the value stays "".
                        if ((strPlatform.CompareTo("PLATFORM_OEMVER1") == 0 || strPlatform.CompareTo("PLATFORM_LTYPE") == 0) &&
                            (dataGridViewCameraMain.Rows[i].Cells[5].Value.ToString() == "MJPEG" && dataGridViewCameraMain.Rows[i].Cells[6].Value.ToString() == "1280x720"))
                        {
                            ((DataGridViewComboBoxCell)cellFPS[i]).Items.Clear();

                            ((DataGridViewComboBoxCell)cellFPS[i]).Tag = "Framerate";
                            ((DataGridViewComboBoxCell)cellFPS[i]).FlatStyle = FlatStyle.Flat;
                            ((DataGridViewComboBoxCell)cellFPS[i]).MaxDropDownItems = 10;
                            ((DataGridViewComboBoxCell)cellFPS[i]).Value = "";
                            for (int j = 1; j < 21; j++)
                            {
                                ((DataGridViewComboBoxCell)cellFPS[i]).Items.Add(j.ToString());
                            }
                            for (int j = 0; j < ((DataGridViewComboBoxCell)cellFPS[i]).Items.Count; j++)
                            {
                                if (strSplit[3] == ((DataGridViewComboBoxCell)cellFPS[i]).Items[j].ToString())
                                {
                                    ((DataGridViewComboBoxCell)cellFPS[i]).Value = ((DataGridViewComboBoxCell)cellFPS[i]).Items[j];

                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a platform type, two specific model names get the same 1 to 20
                        // limit for MJPEG at 1280x720.
                        if (dataGridViewCameraMain.Rows[i].Cells[4].Value.ToString() == "TMC1010L" || dataGridViewCameraMain.Rows[i].Cells[4].Value.ToString() == "TMC1010LW")
                        {
                            if (dataGridViewCameraMain.Rows[i].Cells[5].Value.ToString() == "MJPEG" && dataGridViewCameraMain.Rows[i].Cells[6].Value.ToString() == "1280x720")
                            {
                                ((DataGridViewComboBoxCell)cellFPS[i]).Items.Clear();

                                ((DataGridViewComboBoxCell)cellFPS[i]).Tag = "Framerate";
                                ((DataGridViewComboBoxCell)cellFPS[i]).FlatStyle = FlatStyle.Flat;
                                ((DataGridViewComboBoxCell)cellFPS[i]).MaxDropDownItems = 10;
                                ((DataGridViewComboBoxCell)cellFPS[i]).Value = "";
                                for (int j = 1; j < 21; j++)
                                {
                                    ((DataGridViewComboBoxCell)cellFPS[i]).Items.Add(j.ToString());
                                }
                                for (int j = 0; j < ((DataGridViewComboBoxCell)cellFPS[i]).Items.Count; j++)
                                {
                                    if (strSplit[3] == ((DataGridViewComboBoxCell)cellFPS[i]).Items[j].ToString())
                                    {
                                        ((DataGridViewComboBoxCell)cellFPS[i]).Value = ((DataGridViewComboBoxCell)cellFPS[i]).Items[j];

                                    }
                                }
                            }
                        }
                    }

                    // One specific model allows "1" to "10" at 2592x1944 and "1" to "15" at any
                    // other resolution, whatever its platform type; the record's rate is
                    // reselected when it is in the new list.
                    if (dataGridViewCameraMain.Rows[i].Cells[4].Value.ToString() == "MPC1070PN")
                    {
                        if (dataGridViewCameraMain.Rows[i].Cells[6].Value.ToString() == "2592x1944")
                        {
                            ((DataGridViewComboBoxCell)cellFPS[i]).Items.Clear();

                            ((DataGridViewComboBoxCell)cellFPS[i]).Tag = "Framerate";
                            ((DataGridViewComboBoxCell)cellFPS[i]).FlatStyle = FlatStyle.Flat;
                            ((DataGridViewComboBoxCell)cellFPS[i]).MaxDropDownItems = 10;
                            ((DataGridViewComboBoxCell)cellFPS[i]).Value = "";
                            for (int j = 1; j < 11; j++)
                            {
                                ((DataGridViewComboBoxCell)cellFPS[i]).Items.Add(j.ToString());
                            }
                            for (int j = 0; j < ((DataGridViewComboBoxCell)cellFPS[i]).Items.Count; j++)
                            {
                                if (strSplit[3] == ((DataGridViewComboBoxCell)cellFPS[i]).Items[j].ToString())
                                {
                                    ((DataGridViewComboBoxCell)cellFPS[i]).Value = ((DataGridViewComboBoxCell)cellFPS[i]).Items[j];

                                }
                            }
                        }
                        else
                        {
                            if (dataGridViewCameraMain.Rows[i].Cells[6].Value.ToString() != "2592x1944")
                            {
                                ((DataGridViewComboBoxCell)cellFPS[i]).Items.Clear();

                                ((DataGridViewComboBoxCell)cellFPS[i]).Tag = "Framerate";
                                ((DataGridViewComboBoxCell)cellFPS[i]).FlatStyle = FlatStyle.Flat;
                                ((DataGridViewComboBoxCell)cellFPS[i]).MaxDropDownItems = 10;
                                ((DataGridViewComboBoxCell)cellFPS[i]).Value = "";
                                for (int j = 1; j < 16; j++)
                                {
                                    ((DataGridViewComboBoxCell)cellFPS[i]).Items.Add(j.ToString());
                                }
                                for (int j = 0; j < ((DataGridViewComboBoxCell)cellFPS[i]).Items.Count; j++)
                                {
                                    if (strSplit[3] == ((DataGridViewComboBoxCell)cellFPS[i]).Items[j].ToString())
                                    {
                                        ((DataGridViewComboBoxCell)cellFPS[i]).Value = ((DataGridViewComboBoxCell)cellFPS[i]).Items[j];

                                    }
                                }
                            }
                        }
                    }

                    // FPS goes in last so the row receives the list after any model or platform
                    // limit was applied.
                    dataGridViewCameraMain.Rows[i].Cells[7] = cellFPS[i];
                    RemovePushedCell(dataGridViewCameraMain.Rows[i], 7);
                }
            }
        }

        private delegate void dataInsertGridInCombo_Involk(int nRow, string strCamName, string strCodecName);
        /// <summary>
        /// Rebuilds the resolution choices of the grid row for channel nRow after codec
        /// strCodecName is picked, and keeps the current resolution selected when the new list
        /// still contains it, otherwise sets "". The device whose name is strCamName supplies the
        /// model, and the channel's packet record supplies the format.
        /// </summary>
        private void dataInsertGridInCombo(int nRow, string strCamName, string strCodecName)
        {
            if (this.InvokeRequired)
            {
                dataInsertGridInCombo_Involk d = new dataInsertGridInCombo_Involk(dataInsertGridInCombo);

                this.Invoke(d, new object[] {  nRow, strCamName, strCodecName });

                return;
            }

            // The selected server's local cameraSetting.xml, reloaded because other calls may have
            // replaced xmlDoc's contents.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", main.SelectedServer.IP + "_" + main.SelectedServer.Port) + Path.DirectorySeparatorChar;
            path += "cameraSetting.xml";

            string strPath = path;

            xmlDoc.Load(strPath);

            // The resolution table is loaded on first use; it reloads the same file, so xmlDoc
            // still holds it afterwards.
            if (m_strResolutionTable == null)
                LoadCameraSetting_ResolutionTable(path);

            // Starts from the last selected grid row and moves to the record whose channel field
            // equals nRow.
            int nPacketIndex = m_nSelectedRow;
            for (int i = 0; i < m_strDeviceData.GetLength(0); i++)
            {
                if (m_strPacket[i].Split(new char[] { ',' })[0] == nRow.ToString())
                {
                    nPacketIndex = i;
                    break;
                }
            }
            string[] strSplit = m_strPacket[nPacketIndex].Split(new char[] { ',' });
            XmlNodeList NodeList = xmlDoc.SelectNodes("/PRODUCTS/CAMERA_GROUP/CODECS");

            DataGridViewCell dataGridViewCellCode = new DataGridViewComboBoxCell();
            DataGridViewCell dataGridViewCellResol = new DataGridViewComboBoxCell();
            DataGridViewCell dataGridViewCellFPS = new DataGridViewComboBoxCell();

            int iFindIndex = -1;


            // The first device whose name equals strCamName supplies the model used below, so
            // camera names should be distinct.
            for (int i = 0; i < m_strDeviceData.Length; i++)
            {
                if (strCamName.CompareTo( m_strDeviceData[i,1]) == 0)
                {
                    iFindIndex = i;
                    break;
                }
            }
            

            // Same filter as in LoadXML2CameraSetting: matching model, format equal or ONETYPE;
            // resolutions come only from the node whose codec equals the new choice.
            foreach (XmlNode info in NodeList)
            {
                string strMelist = info.ParentNode.ChildNodes[0].InnerText;
                string[] strSplitModel = strMelist.Split(new char[] { '/' });

                for (int j = 0; j < strSplitModel.Length; j++)
                {
                    if (strSplitModel[j] != null && strSplitModel[j].CompareTo(m_strDeviceData[iFindIndex, 4]) == 0)
                    {
                        string Codec = info["CODEC"].InnerText;
                        string selectedResolution = info["RESOLUTION"].InnerText;
                        string framerate = info["FRAMERATE"].InnerText;
                        string format = info["FORMAT"].InnerText;

                        if (format == strSplit[4] || "ONETYPE" == format)
                        {
                            ((DataGridViewComboBoxCell)dataGridViewCellCode).Items.Add(Codec);

                            if (Codec == strCodecName)
                            {
                                string[] tempResolTable = info["RESOLUTION"].InnerText.Split(new char[] { '/' });

                                for (int k = 0; k < tempResolTable.Length; k++)
                                {
                                    if (tempResolTable[k] != "")
                                    {
                                        string strResol = GetResolutionTable(tempResolTable[k], 2);
                                        ((DataGridViewComboBoxCell)dataGridViewCellResol).Items.Add(strResol);
                                    }

                                }
                            }
                        }
                    }

                }

            }

            // Grid rows can be sorted, so the grid row is found by its channel text rather than by
            // the packet index; it falls back to row 0 when no row matches.
            int nSelectRow = 0;

            for (int i = 0; i < dataGridViewCameraMain.Rows.Count; i++)
            {
                if (dataGridViewCameraMain.Rows[i].Cells[0].Value.ToString() == nRow.ToString())
                {
                    nSelectRow = i;
                }
            }

            // The current resolution is read before the items are cleared, so it can be reselected
            // from the new list.
            string strResolution = dataGridViewCameraMain.Rows[nSelectRow].Cells[6].Value.ToString();
            DataGridViewComboBoxCell cellRowResol = (DataGridViewComboBoxCell)dataGridViewCameraMain.Rows[nSelectRow].Cells[6];
            cellRowResol.Items.Clear();

            for (int i = 0; i < ((DataGridViewComboBoxCell)dataGridViewCellResol).Items.Count; i++)
            {
                    cellRowResol.Items.Add(((DataGridViewComboBoxCell)dataGridViewCellResol).Items[i].ToString());
            }
            cellRowResol.Value = "";
            for (int j = 0; j < cellRowResol.Items.Count; j++)
            {
                    if (strResolution == cellRowResol.Items[j].ToString())
                    {
                        cellRowResol.Value = cellRowResol.Items[j];
                    }
                
            }
        }

        /// <summary>
        /// Copies name, address, port and model from each /devices/device element of the file into
        /// the m_strDeviceData row with the same channel number and resets that row's apply flag to
        /// "false". Devices with no matching channel are ignored. It returns early when
        /// ParserMainSetting has not run yet, but the grid has already been cleared by then.
        /// </summary>
        public void LoadXML2CameraSettingDevice(string path)
        {
            if (this.InvokeRequired)
            {
                Ctrl_Involk d = new Ctrl_Involk(LoadXML2CameraSettingDevice);
                this.Invoke(d, new object[] { path });
                return;
            }

            // Leaves the grid empty; LoadXML2CameraSetting adds the rows again.
            dataGridViewCameraMain.Rows.Clear();

            string strPath = path;

            xmlDoc.Load(strPath);
            XmlNodeList NodeList = xmlDoc.SelectNodes("/devices/device");

            System.Console.WriteLine("LoadXML2CameraSetting _ 2");

            if (m_strDeviceData == null) return;
            int i = 0;

            foreach (XmlNode info in NodeList)
            {
                string ChNo = "";
                string CamName = "";
                string CamAdd = "";
                string CamPort = "";
                string CamModel = "";
           
                // Each device element must contain all five children, since the XmlNode indexer
                // returns null for a missing one and InnerText is read at once.
                ChNo = info["ChNo"].InnerText;
                CamName = info["CamName"].InnerText;
                CamAdd = info["CamAddr"].InnerText;
                CamPort = info["CamPort"].InnerText;
                CamModel = info["CamModel"].InnerText;

                for (int n = 0; n < m_strDeviceData.GetLength(0); n++)
                {
                    // Rows with no channel number are skipped so the comparison never meets null.
                    if (m_strDeviceData[n, 0] != null)
                    {
                        if (m_strDeviceData[n, 0] == ChNo)
                        {
                            m_strDeviceData[n, 0] = ChNo;
                            m_strDeviceData[n, 1] = CamName;
                            m_strDeviceData[n, 2] = CamAdd;
                            m_strDeviceData[n, 3] = CamPort;
                            m_strDeviceData[n, 4] = CamModel;
                            m_strDeviceData[n, 8] = "false";
                        }
                    }
                }
                
                i++;
            }

             System.Console.WriteLine("LoadXML2CameraSetting _ 3");
        }

        /// <summary>
        /// Follows main.SelectedServer.RequestXml as a two-step sequence: while device.xml is
        /// awaited, it loads that file and asks for cameraSetting.xml; while cameraSetting.xml is
        /// awaited, it rebuilds the grid from it. Any other value does nothing.
        /// </summary>
        public void UpdateCameraSettingFile()
        {
            if (main.SelectedServer.RequestXml == "device.xml")
            {
                // The same per-server cache folder as the other loaders, here for device.xml.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", main.SelectedServer.IP + "_" + main.SelectedServer.Port) + Path.DirectorySeparatorChar;
                path += "device.xml";


                LoadXML2CameraSettingDevice(path);

                // Set before sending, so the next call of this method takes the cameraSetting.xml
                // branch.
                main.SelectedServer.RequestXml = "cameraSetting.xml";

                main.netCmd.Send_RelayCommand(main.SelectedServer, "1002cameraSetting.xml");

            }
            else if (main.SelectedServer.RequestXml == "cameraSetting.xml")
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", main.SelectedServer.IP + "_" + main.SelectedServer.Port) + Path.DirectorySeparatorChar;
                path += "cameraSetting.xml";

                // Needs m_strPacket and m_strDeviceData from an earlier ParserMainSetting call.
                LoadXML2CameraSetting(path);
            }
        }

        /// <summary>
        /// Mono's DataGridView inserts a cell assigned through the row's indexer in front of the
        /// one at that index instead of replacing it; the cell it pushed on is taken out again.
        /// Under .NET the row never holds more cells than the grid has columns.
        /// </summary>
        private static void RemovePushedCell(DataGridViewRow row, int nIndex)
        {
            // Example: assigning index 5 on an 11-cell row that grew to 12 leaves the old cell at
            // index 6, which is then removed, giving 11 cells again.
            if (row.DataGridView != null && row.Cells.Count > row.DataGridView.ColumnCount)
                row.Cells.RemoveAt(nIndex + 1);
        }

        private delegate void SafeUpdateCameraSettingMsg(int cmd, string strRet);
        /// <summary>
        /// Handles server replies by command number on the UI thread: "1242" carries the channel
        /// list and "1243" carries one channel's apply result.
        /// </summary>
        public void UpdateCameraSettingMsg(int cmd, string strRet)
        {
            // Replies come in on another thread, so the call is repeated on the UI thread through
            // Invoke.
            if (this.InvokeRequired)
            {
                SafeUpdateCameraSettingMsg d = new SafeUpdateCameraSettingMsg(UpdateCameraSettingMsg);
                this.Invoke(d, new object[] { cmd, strRet });
                return;
            }

            switch (cmd)
            {
                // The order matters: parsing creates the arrays both loaders read, and the device
                // loader must fill the models before LoadXML2CameraSetting chooses CODECS nodes by
                // model. The controls unlock only after both loads.
                case 1242:
                    {
                        ParserMainSetting(strRet);
                        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", main.SelectedServer.IP + "_" + main.SelectedServer.Port) + Path.DirectorySeparatorChar;
                        string path1 = path + "device.xml";
                        LoadXML2CameraSettingDevice(path1);

                        string path2 = path + "cameraSetting.xml";
                        LoadXML2CameraSetting(path2);

                        timer.Stop();
                        ControlUsed(true);
                    }
                    break;
                case 1243:
                    {
                        // An empty reply is ignored and the page stays locked.
                        if (strRet == "") return;
                        // The reply "-1000" only shows a message; the controls and the timer are
                        // left as they are.
                        if (strRet == "-1000")
                        {
                             TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_SETUP_WORKING"));
                             return;
                        }

                        DebugView.Out("1243[" + strRet +"]");
                        // The reply is "channel,result": result "1" shows success in red and "0"
                        // failure in gray for the row whose channel text matches; any other result
                        // leaves the row unchanged.
                        string[] splitResult = strRet.Split(new char[] { ',' });
                        int channelNo = 0;
                        Int32.TryParse(splitResult[0], out channelNo);

                        for (int i = 0; i < dataGridViewCameraMain.Rows.Count; i++)
                        {
                            if (dataGridViewCameraMain.Rows[i].Cells[0].Value.ToString() == splitResult[0])
                            {
                                if (splitResult[1] == "1")
                                {
                                    dataGridViewCameraMain.Rows[i].Cells[9].Value = Program.mainWnd.m_ResourceManager.GetString("MSG_SUCCESS");
                                    dataGridViewCameraMain.Rows[i].Cells[9].Style.ForeColor = Color.Red;
                                }
                                else if (splitResult[1] == "0")
                                {
                                    dataGridViewCameraMain.Rows[i].Cells[9].Value = Program.mainWnd.m_ResourceManager.GetString("MSG_FAILED");
                                    dataGridViewCameraMain.Rows[i].Cells[9].Style.ForeColor = Color.Gray;
                                }
                            }
                        }

                        // The page stays locked while any row still shows the change message.
                        // Example: two rows applied; the first reply leaves the second row
                        // waiting, and only the second reply unlocks.
                        bool bEnable = false;
                        for (int i = 0; i < dataGridViewCameraMain.Rows.Count; i++)
                        {
                            if (dataGridViewCameraMain.Rows[i].Cells[9].Value.ToString() == Program.mainWnd.m_ResourceManager.GetString("MSG_CHANGE"))
                            {
                                bEnable = true;
                                break;
                            }
                        }
                        if (!bEnable)
                        {
                            // With no row waiting, every check column is set to "false", so a
                            // later Apply sends nothing until rows are picked again.
                            for (int i = 0; i < dataGridViewCameraMain.Rows.Count; i++)
                            {
                                DataGridViewCheckBoxCell chkBoxCell = new DataGridViewCheckBoxCell();
                                chkBoxCell.FalseValue = true;
                                chkBoxCell.TrueValue = false;
                                dataGridViewCameraMain.Rows[i].Cells[8].Value = chkBoxCell;
                                ((DataGridViewCheckBoxCell)dataGridViewCameraMain.Rows[i].Cells[8]).Value = "false";
                            }
                            if (dataGridViewCameraMain.Rows.Count > 0)
                            {
                                dataGridViewCameraMain.Rows[0].Cells[0].Selected = true;
                                dataGridViewCameraMain.Rows[0].Cells[0].Selected = false;
                            }

                            // The timeout is no longer needed once every pending row has answered.
                            timer.Stop();
                            ControlUsed(true);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Marshaling delegate for LoadXML2CameraSettingDevice.
        /// </summary>
        private delegate void Ctrl_Involk(string path);

        /// <summary>
        /// Splits a "1242" reply into channel records and creates m_strDeviceData with one row per
        /// record. Example: "1,2,R,30,F;2,-1,0x0,0,F;" splits into three parts with an empty last
        /// one, so two channels. Each record needs at least four ','-separated fields here, and the
        /// loaders also read a fifth.
        /// </summary>
        public void ParserMainSetting(string strPacket)
        {
            m_strPacket = strPacket.Split(new char[] { ';' });
            int nChanLen = 0;
            // A trailing ';' leaves one empty element, which is not counted as a channel.
            if (m_strPacket[m_strPacket.Length - 1] == "")
            {
                nChanLen = m_strPacket.Length - 1;
            }
            else
            {
                nChanLen = m_strPacket.Length;
            }

            // Replaces the previous table, so names and models must be loaded again after each
            // reply.
            m_strDeviceData = new string[nChanLen, m_strXMLNode.Length];

            for (int i = 0; i < nChanLen; i++)
            {
                string[] strSplit = m_strPacket[i].Split(new char[] { ',' });
                m_strDeviceData[i, 0] = strSplit[0];

                // Codes 1 to 4 map to codec names, 3 and 4 both to MJPEG, and "-1" becomes "0";
                // any other code leaves column 5 null.
                if (strSplit[1] == "1") m_strDeviceData[i, 5] = "MPEG4";
                else if (strSplit[1] == "2") m_strDeviceData[i, 5] = "H264";
                else if (strSplit[1] == "3") m_strDeviceData[i, 5] = "MJPEG";
                else if (strSplit[1] == "4") m_strDeviceData[i, 5] = "MJPEG";
                else if (strSplit[1] == "-1") m_strDeviceData[i, 5] = "0";

                // Resolution and frame rate are kept as raw record text.
                m_strDeviceData[i, 6] = strSplit[2];
                m_strDeviceData[i, 7] = strSplit[3];
            }
        }

        /// <summary>
        /// Clears RequestXml, asks the selected server for the channel list with "1242", and locks
        /// the page and starts the timeout until the reply or the timeout arrives; without a
        /// selected server nothing happens.
        /// </summary>
        public void StartCameraSetting()
        {
            if (main.SelectedServer != null)
            {
                //Construct and Send Command to the server.
                main.SelectedServer.RequestXml = "";
                main.netCmd.Send_RelayCommand(main.SelectedServer, "1242");
                ControlUsed(false);
            }
        }

        /// <summary>
        /// Empties the grid and unlocks everything, stopping the timer so a pending timeout cannot
        /// fire later.
        /// </summary>
        public void HideCameraSetting()
        {
            dataGridViewCameraMain.Rows.Clear();

            timer.Stop();
            ControlUsed(true);
        }

        private void dataGridViewCameraMain_CellEnter(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void dataGridViewCameraMain_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {

        }


        /// <summary>
        /// Sets fixed widths for columns 0 to 9 and gives the last column what is left minus 5
        /// pixels. Example: the widths of columns 0 to 9 add up to 720, so a 776-pixel grid leaves
        /// 776 - 720 - 5 = 51 for the filler column.
        /// </summary>
        private void SetupCameraSetting_Resize(object sender, EventArgs e)
        {
            if (dataGridViewCameraMain.ColumnCount != 0)
            {
                dataGridViewCameraMain.Columns[0].Width = (50);
                dataGridViewCameraMain.Columns[1].Width = (80);
                dataGridViewCameraMain.Columns[2].Width = (100);
                dataGridViewCameraMain.Columns[3].Width = (40);
                dataGridViewCameraMain.Columns[4].Width = (80);
                dataGridViewCameraMain.Columns[5].Width = (80);
                dataGridViewCameraMain.Columns[6].Width = (100);
                dataGridViewCameraMain.Columns[7].Width = (60);
                dataGridViewCameraMain.Columns[8].Width = (50);
                dataGridViewCameraMain.Columns[9].Width = (80);
                dataGridViewCameraMain.Columns[10].Width = (5);

                int nDataGridViewWidth = dataGridViewCameraMain.Size.Width;
                int nTmpWidth = 0;
                // Stops before the last column, so its own width, including the 5 set just above,
                // is not counted.
                for (int i = 0; i < (dataGridViewCameraMain.ColumnCount - 1); i++)
                {
                    nTmpWidth += dataGridViewCameraMain.Columns[i].Width;
                }

                int nLastWidth = nDataGridViewWidth - nTmpWidth - 5;
                dataGridViewCameraMain.Columns[(dataGridViewCameraMain.ColumnCount - 1)].Width = nLastWidth;
            }
        }

        /// <summary>
        /// Reloads the file and returns the inner text of the REF_CODEC_INDEX child whose element
        /// name equals the codec name, e.g. the text of an element named H264 for "H264"; returns
        /// null when none matches.
        /// </summary>
        private string GetTransCodecIndex(string path, string strCodec)
        {
            string strPath = path;
            xmlDoc.Load(strPath);

            XmlNodeList NodeList = xmlDoc.SelectNodes("/PRODUCTS/REF_CODEC_INDEX");
            string strElement = null;

            foreach (XmlNode info in NodeList)
            {
                for (int i = 0; i < info.ChildNodes.Count; i++)
                {
                    if (info.ChildNodes[i].Name == strCodec)
                    {
                        strElement = info.ChildNodes[i].InnerText;
                        break;
                    }
                }
            }
            return strElement;
        }

        /// <summary>
        /// Like GetTransCodecIndex but over REF_RESOLUTIOIN_INDEX, comparing element names with
        /// "IDX_" removed, so an element IDX_X matches "X"; returns null when none matches.
        /// </summary>
        private string GetTransResolutionIndex(string path, string strResolution)
        {
            string strPath = path;
            xmlDoc.Load(strPath);

            XmlNodeList NodeList = xmlDoc.SelectNodes("/PRODUCTS/REF_RESOLUTIOIN_INDEX");
            string strElement = null;

            foreach (XmlNode info in NodeList)
            {
                for (int i = 0; i < info.ChildNodes.Count; i++)
                {
                    if (info.ChildNodes[i].Name.Replace("IDX_", "") == strResolution)
                    {
                        strElement = info.ChildNodes[i].InnerText;
                        break;
                    }
                }
            }
            return strElement;
        }

        // Apply
#region Packet

        private void button1_Click(object sender, EventArgs e)
        {
            // Nothing is sent unless a server is selected and connected.
            if (main.SelectedServer == null || !main.SelectedServer.bConnected)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG2"));
                return;
            }

            // Local copy of the server's cameraSetting.xml, used to translate codec and resolution
            // names into the index texts the packet carries.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", main.SelectedServer.IP + "_" + main.SelectedServer.Port) + Path.DirectorySeparatorChar;
            path += "cameraSetting.xml";
            // The packet starts with "1243", and each checked reachable row appends
            // "channel,codec,resolution,framerate;". Example: channel 3 with codec index text C,
            // resolution index text R and rate "25" gives "12433,C,R,25;".
            string strGrid = "1243";
            string strRet;
            bool bCheck = false;

            // Clears every row's status before this apply writes new ones.
            for( int i=0; i< dataGridViewCameraMain.Rows.Count; i++)
            {
                dataGridViewCameraMain.Rows[i].Cells[9].Value = "";
            }

            for (int i = 0; i < dataGridViewCameraMain.Rows.Count; i++)
            {
                dataGridViewCameraMain.Rows[i].Cells[9].Value = "";
                // The check value goes through Convert.ToBoolean, which accepts "True" or "False"
                // in any case and throws on other text.
                if (System.Convert.ToBoolean(dataGridViewCameraMain.Rows[i].Cells[8].Value.ToString()))
                {
                        // One checked row with an empty resolution, frame rate or check value
                        // stops the whole apply with an error message, and nothing is sent.
                        if (dataGridViewCameraMain.Rows[i].Cells[6].Value == null ||
                            dataGridViewCameraMain.Rows[i].Cells[6].Value == "" ||
                            dataGridViewCameraMain.Rows[i].Cells[7].Value == null ||
                            dataGridViewCameraMain.Rows[i].Cells[7].Value == "" ||
                            dataGridViewCameraMain.Rows[i].Cells[8].Value == null ||
                            dataGridViewCameraMain.Rows[i].Cells[8].Value == "")
                        {
                            TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_CAMERASETTING_ERROR"));
                            return;
                        }

                        string camaddr = dataGridViewCameraMain.Rows[i].Cells[2].Value.ToString();
                        int camport = -1;
                        // TryParse leaves the port at 0 when the text is not a number.
                        int.TryParse(dataGridViewCameraMain.Rows[i].Cells[3].Value.ToString(),out camport);
                        // A camera that cannot be reached is marked disconnected in gray and its
                        // three combos are replaced with empty cells; it counts as selected but
                        // adds nothing to the packet.
                        bool isRunning = main.CanConnect(camaddr, camport);
                        if (!isRunning){
                             bCheck = true;
                             dataGridViewCameraMain.Rows[i].Cells[9].Value = Program.mainWnd.m_ResourceManager.GetString("MSG_DISCONNECT");
                             dataGridViewCameraMain.Rows[i].Cells[9].Style.ForeColor = Color.Gray;

                             DataGridViewCell dataGridViewCellCode = new DataGridViewComboBoxCell();
                             DataGridViewCell dataGridViewCellResol = new DataGridViewComboBoxCell();
                             DataGridViewCell dataGridViewCellFPS = new DataGridViewComboBoxCell();

                             ((DataGridViewComboBoxCell)dataGridViewCellCode).Tag = "Codec";
                             ((DataGridViewComboBoxCell)dataGridViewCellCode).FlatStyle = FlatStyle.Flat;
                             ((DataGridViewComboBoxCell)dataGridViewCellCode).MaxDropDownItems = 3;
                             ((DataGridViewComboBoxCell)dataGridViewCellCode).Value = "";

                             ((DataGridViewComboBoxCell)dataGridViewCellResol).Tag = "Resolution";
                             ((DataGridViewComboBoxCell)dataGridViewCellResol).FlatStyle = FlatStyle.Flat;
                             ((DataGridViewComboBoxCell)dataGridViewCellResol).MaxDropDownItems = 3;
                             ((DataGridViewComboBoxCell)dataGridViewCellResol).Value = "";

                             ((DataGridViewComboBoxCell)dataGridViewCellFPS).Tag = "Framerate";
                             ((DataGridViewComboBoxCell)dataGridViewCellFPS).FlatStyle = FlatStyle.Flat;
                             ((DataGridViewComboBoxCell)dataGridViewCellFPS).MaxDropDownItems = 3;
                             ((DataGridViewComboBoxCell)dataGridViewCellFPS).Value = "";

                             dataGridViewCameraMain.Rows[i].Cells[5] = dataGridViewCellCode;
                             RemovePushedCell(dataGridViewCameraMain.Rows[i], 5);
                             dataGridViewCameraMain.Rows[i].Cells[6] = dataGridViewCellResol;
                             RemovePushedCell(dataGridViewCameraMain.Rows[i], 6);
                             dataGridViewCameraMain.Rows[i].Cells[7] = dataGridViewCellFPS;
                             RemovePushedCell(dataGridViewCameraMain.Rows[i], 7);

                        }
                        else{
                            // This change message marks the row as waiting; the timer and the
                            // "1243" handler look for this text.
                            dataGridViewCameraMain.Rows[i].Cells[9].Value = Program.mainWnd.m_ResourceManager.GetString("MSG_CHANGE");
                            dataGridViewCameraMain.Rows[i].Cells[9].Style.ForeColor = Color.Blue;
                            bCheck = true;
                            string strCamId = dataGridViewCameraMain.Rows[i].Cells[0].Value.ToString();
                            string strCodec = dataGridViewCameraMain.Rows[i].Cells[5].Value.ToString();
                            string strResolution = dataGridViewCameraMain.Rows[i].Cells[6].Value.ToString();
                            string strFramerate = dataGridViewCameraMain.Rows[i].Cells[7].Value.ToString();

                            int iChNo = 0;
                            Int32.TryParse(strCamId, out iChNo);
                            int nResol_0 = -1;
                            // Position of the chosen resolution in the row's combo, the last match
                            // if it is listed twice; GetResolutionName uses it as an index into
                            // the RESOLUTION list.
                            for (int k = 0; k < ((DataGridViewComboBoxCell)dataGridViewCameraMain.Rows[i].Cells[6]).Items.Count; k++)
                            {
                                if (strResolution == ((DataGridViewComboBoxCell)dataGridViewCameraMain.Rows[i].Cells[6]).Items[k].ToString())
                                {
                                    nResol_0 = k;
                                }
                            }

                            // Resolution goes through two steps, combo position to RESOLUTION
                            // entry and then entry to index text; the codec name is translated in
                            // one. Each call reloads xmlDoc.
                            strResolution = GetResolutionName(strResolution, iChNo, dataGridViewCameraMain.Rows[i].Cells[4].Value.ToString(), strCodec, nResol_0);
                            strResolution = GetTransResolutionIndex(path, strResolution);
                            strCodec =  GetTransCodecIndex(path, strCodec);

                            // Frame rates with a decimal part are cut to the integer part, e.g.
                            // "12.5" becomes "12".
                            if (strFramerate.IndexOf('.') >= 0)
                            {
                                string[] tempArr = strFramerate.Split(new char[] { '.' });

                                if (tempArr != null)
                                {
                                    strFramerate = tempArr[0];
                                }
                            }

                            strRet = strCamId + "," + strCodec + "," + strResolution + "," + strFramerate + ";";
                            strGrid += strRet;
                        }
                }
            }

            // The packet is sent only if some row was added; when every checked row was
            // unreachable nothing is sent and no message appears.
            if(bCheck)
            {
                if (strGrid != "1243")
                {
                    // Set before sending, so a later UpdateCameraSettingFile rebuilds the grid
                    // from cameraSetting.xml.
                    main.SelectedServer.RequestXml = "cameraSetting.xml";
                    main.netCmd.Send_RelayCommand(main.SelectedServer, strGrid);
                    dataGridViewCameraMain.ClearSelection();
                    ControlUsed(false);
                    
                }
            }
            else
            {
                // No row was checked.
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_INPUT_SELECT_CHANNEL"));
            }
            
        }

        /// <summary>
        /// Only loads the selected server's cameraSetting.xml into the shared document; its codec
        /// argument is not read.
        /// </summary>
        private void ChangeCodec2ComboBox(string codec)
        {
            string path = Path.Combine(m_strXMLpath, "GaltaLix", "Remote", main.SelectedServer.IP + "_" + main.SelectedServer.Port) + Path.DirectorySeparatorChar;
            path += "cameraSetting.xml";

            string strPath = path;
            xmlDoc.Load(strPath);
        }
#endregion// Packet

        /// <summary>
        /// Runs for every selection change in a grid combo editor. The combo's Text is the new
        /// choice, while the grid cell still holds the committed value, so comparing the two
        /// detects a change. It locates the edit through the grid's current cell.
        /// </summary>
        void cb_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strComboValue = ((ComboBox)sender).Text;
            m_nSelectedRow = dataGridViewCameraMain.CurrentCell.RowIndex;
            m_nSelectedColumn = dataGridViewCameraMain.CurrentCell.ColumnIndex;

            // A codec change is recognized by the value text, not by the column; when the picked
            // codec equals the current one, control falls through to the resolution and FPS checks
            // below.
            if (strComboValue == "MJPEG" || strComboValue == "MPEG4" || strComboValue == "H264")
            {

                if (strComboValue != dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[5].Value.ToString())
                {

                    // m_strPacket is null until the first "1242" reply was parsed; without it the
                    // codec change does nothing more.
                    if (m_strPacket != null)
                    {
                        int nCn = 0;
                        int.TryParse(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[0].Value.ToString(), out nCn);
                        dataInsertGridInCombo(nCn, dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[1].Value.ToString(), strComboValue);

                        // Checked only when the rebuilt resolution list still holds the old
                        // resolution and an FPS is set, since dataInsertGridInCombo sets ""
                        // otherwise.
                        if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[6].Value.ToString() != "" &&
                            dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7].Value.ToString() != "")
                        {
                            DataGridViewCheckBoxCell chkBoxCell = new DataGridViewCheckBoxCell();
                            chkBoxCell.FalseValue = false;
                            chkBoxCell.TrueValue = true;
                            dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[8].Value = chkBoxCell;
                            ((DataGridViewCheckBoxCell)dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[8]).Value = "true";
                        }
                         /* TMC1010L, TMC1010L-W, MPC1070PN JUST CAN SELECT 20 FPS*/
                        string strPlatform = main.GetPlatformType(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[4].Value.ToString());
                        if(strPlatform != "")
                        {
                            if (strPlatform.CompareTo("PLATFORM_OEMVER1") == 0 ||  strPlatform.CompareTo("PLATFORM_LTYPE") == 0)
                            {
                                // Target FPS count: 20 for MJPEG at 1280x720, otherwise 30.
                                int nFPS = 30;
                                if (strComboValue == "MJPEG")
                                {
                                    if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[6].Value.ToString() == "1280x720")
                                    {
                                        nFPS = 20;
                                    }
                                    else
                                    {
                                        nFPS = 30;
                                    }
                                }
                                else
                                    nFPS = 30;

                                // A list already holding the target number of items is left alone.
                                if (nFPS == ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count) return;

                                // The previous frame rate is remembered and reselected if it is
                                // still listed after the change.
                                string strSourceFPS = dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7].Value.ToString();
                                // For 20, "21" to "30" are removed; for 30, they are added.
                                // Example: a list "1" to "20" switching to H264 grows to "1" to
                                // "30".
                                for (int i = 21; i < 31; i++)
                                {
                                    if (nFPS == 20)
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Remove(i.ToString());
                                    }
                                    else
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Add(i.ToString());
                                      
                                    }
                                }
                                ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = "";

                                for (int j = 0; j < ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count; j++)
                                {
                                    if (strSourceFPS == ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j].ToString())
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j];

                                    }
                                }

                                // Returns so the column checks below do not also run for this
                                // codec change.
                                return;
                            }
                        }
                        else
                        {
                            /* TMC1010L, TMC1010L-W just can select 20 FPS*/
                            if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[4].Value.ToString() == "TMC1010L" ||
                                dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[4].Value.ToString() == "TMC1010LW" )
                            {
                                // The same 20-or-30 rule for two specific model names when no
                                // platform type is known.
                                int nFPS = 30;

                                if (strComboValue == "MJPEG")
                                {
                                    if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[6].Value.ToString() == "1280x720")
                                    {
                                        nFPS = 20;
                                    }
                                    else
                                    {
                                        nFPS = 30;
                                    }
                                }
                                else
                                    nFPS = 30;

                                if (nFPS == ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count) return;

                                string strSourceFPS = dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7].Value.ToString();
                                for (int i = 21; i < 31; i++)
                                {
                                    if (nFPS == 20)
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Remove(i.ToString());
                                    }
                                    else
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Add(i.ToString());
                                    }
                                }
                                ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = "";

                                for (int j = 0; j < ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count; j++)
                                {
                                    if (strSourceFPS == ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j].ToString())
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j];

                                    }
                                }

                                return;
                            }
                        }

                    }
                    // A changed codec ends here even when no FPS limit applied.
                    return;
                }
            }

            //Resolution Default 5 =Codec, 6 = Resolution  7= FPS
            if (m_nSelectedColumn == 6)
            {
                // Resolution column: picking a different resolution checks the row.
                if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[6].Value.ToString() != strComboValue)
                {
                    DataGridViewCheckBoxCell chkBoxCell = new DataGridViewCheckBoxCell();
                    chkBoxCell.FalseValue = false;
                    chkBoxCell.TrueValue = true;
                    dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[8].Value = chkBoxCell;
                    ((DataGridViewCheckBoxCell)dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[8]).Value = "true";
                }

                /* TMC1010L, TMC1010L-W, MPC1070PN JUST CAN SELECT 20 FPS*/
                string strPlatform = main.GetPlatformType(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[4].Value.ToString());
                if(strPlatform != "")
                {
                    if (strPlatform.CompareTo("PLATFORM_OEMVER1") == 0 ||  strPlatform.CompareTo("PLATFORM_LTYPE") == 0)
                    {
                        // On these platforms with MJPEG, choosing 1280x720 trims a 30-item list to
                        // 20 and clears the value; any other resolution extends a 20-item list to
                        // 30.
                        if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[5].Value.ToString() == "MJPEG")
                        {
                            string strFPS = dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7].Value.ToString();
                            if (strComboValue == "1280x720")
                            {
                                if (((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count == 30)
                                {
                                    for (int i = 21; i < 31; i++)
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Remove(i.ToString());
                                    }
                                    ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = "";
                                }
                            }
                            else
                            {
                                if (((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count == 20)
                                {
                                    for (int i = 21; i < 31; i++)
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Add(i.ToString());
                                    }

                                }
                            }

                            // The old frame rate is reselected only if it survived; e.g. "25" is
                            // gone after trimming to 20, so the value stays "".
                            if (strFPS != "")
                            {
                                for (int j = 0; j < ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count; j++)
                                {
                                    if (strFPS == ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j].ToString())
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j];
                                    }
                                }
                            }

                        }
                    }
                }
                else
                {
                    /* TMC1010L, TMC1010L-W just can select 20 FPS*/
                    if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[4].Value.ToString() == "TMC1010L" ||
                        dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[4].Value.ToString() == "TMC1010LW")
                    {
                        // The same MJPEG rule for the two model names when no platform type is
                        // known.
                        if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[5].Value.ToString() == "MJPEG")
                        {
                            string strFPS = dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7].Value.ToString();
                            if (strComboValue == "1280x720")
                            {
                                if (((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count == 30)
                                {
                                    for (int i = 21; i < 31; i++)
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Remove(i.ToString());
                                    }
                                    ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = "";
                                }
                            }
                            else
                            {
                                if (((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count == 20)
                                {
                                    for (int i = 21; i < 31; i++)
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Add(i.ToString());
                                    }

                                }
                            }

                            if (strFPS != "")
                            {
                                for (int j = 0; j < ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count; j++)
                                {
                                    if (strFPS == ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j].ToString())
                                    {
                                        ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j];
                                    }
                                }
                            }
                        }
                    }
                }
                // One model follows a separate rule whatever its platform: 2592x1944 trims a
                // 15-item list to 10 by removing "11" to "15", any other resolution extends a
                // 10-item list to 15, and the old rate is reselected when still listed.
                if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[4].Value.ToString() == "MPC1070PN")
                {
                    string strFPS = dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7].Value.ToString();
                    if (strComboValue == "2592x1944")
                    {
                        if (((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count == 15)
                        {
                            for (int i = 11; i < 16; i++)
                            {
                                ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Remove(i.ToString());
                            }
                            ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = "";
                        }
                    }
                    else
                    {
                        if (((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count == 10)
                        {
                            for (int i = 11; i < 16; i++)
                            {
                                ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Add(i.ToString());
                            }

                        }
                    }

                    if (strFPS != "")
                    {
                        for (int j = 0; j < ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items.Count; j++)
                        {
                            if (strFPS == ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j].ToString())
                            {
                                ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Value = ((DataGridViewComboBoxCell)(dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7])).Items[j];

                            }
                        }
                    }
                }
            }
            else if (m_nSelectedColumn == 7)
            {
                // FPS column: a different frame rate marks the row's check column with "true".
                if (dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[7].Value.ToString() != strComboValue)
                {
                    DataGridViewCheckBoxCell chkBoxCell = new DataGridViewCheckBoxCell();
                    chkBoxCell.FalseValue = true;
                    chkBoxCell.TrueValue = false;
                    dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[8].Value = chkBoxCell;
                    ((DataGridViewCheckBoxCell)dataGridViewCameraMain.Rows[m_nSelectedRow].Cells[8]).Value = "true";
                }
            }

        }

        // HANDLER --------------------------------------------
        private void dataGridViewCameraMain_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The grid reuses its editing control across cells, so the handler is removed before
            // it is added again to keep exactly one subscription.
            ComboBox comboBox = e.Control as ComboBox;
            if (comboBox != null)
            {
                comboBox.SelectedIndexChanged -= new EventHandler(this.cb_SelectedIndexChanged);
                comboBox.SelectedIndexChanged += new EventHandler(this.cb_SelectedIndexChanged);
            }
        }

        private void dataGridViewCameraMain_CellClick(object sender, DataGridViewCellEventArgs e)
        {

            // A click in the codec, resolution or FPS column starts editing and opens the
            // drop-down at once, so one click shows the list.
            if (e.RowIndex >= 0 && (e.ColumnIndex >= 5 && e.ColumnIndex <= 7))
            {
                dataGridViewCameraMain.BeginEdit(true);
                DataGridViewComboBoxEditingControl cb = dataGridViewCameraMain.EditingControl as DataGridViewComboBoxEditingControl;
                cb.DroppedDown = true;

            }
        }

        /// <summary>
        /// Having a handler at all stops the grid from showing its default error dialog, e.g. when
        /// a combo cell's value is not among its items.
        /// </summary>
        private void dataGridViewCameraMain_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            if (e.Exception != null)
            {
                string errMsg = e.Context.ToString();
            }
        }

        /// <summary>
        /// The button is created hidden; this handler only locks the page and starts the timeout.
        /// </summary>
        private void buttonApplyAll_Click(object sender, EventArgs e)
        {
            ControlUsed(false);
        }

        /// <summary>
        /// Header clicks alternate between descending and ascending sorts on any column except the
        /// filler column; only the channel-number column is compared as numbers.
        /// </summary>
        private void dataGridViewCameraMain_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Sort.
            if (e.ColumnIndex < (dataGridViewCameraMain.Columns.Count - 1))
            {
                if (!m_bSortingFlagGridCameraMain)
                {
                    bool bFlagNumb = false;

                    if (e.ColumnIndex == 0 )
                    {
                        bFlagNumb = true;
                    }
                    // A new comparer is built for each click, which also resets the shared
                    // direction modifier.
                    this.dataGridViewCameraMain.Sort(
                        (IComparer)new RowComparer(SortOrder.Descending, e.ColumnIndex, bFlagNumb));
                    this.m_bSortingFlagGridCameraMain = true;
                }
                else
                {
                    bool bFlagNumb = false;

                    if (e.ColumnIndex == 0 )
                    {
                        bFlagNumb = true;
                    }
                    this.dataGridViewCameraMain.Sort(
                        (IComparer)new RowComparer(SortOrder.Ascending, e.ColumnIndex, bFlagNumb));
                    this.m_bSortingFlagGridCameraMain = false;
                }
            }
        }

        private void dataGridViewCameraMain_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private delegate void SafedataGridViewCameraMain_CellValueChanged(object sender, DataGridViewCellEventArgs e);

       

        /// <summary>
        /// Marshals to the UI thread and ignores header rows; no other work is done on a value
        /// change.
        /// </summary>
        private void dataGridViewCameraMain_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafedataGridViewCameraMain_CellValueChanged d = new SafedataGridViewCameraMain_CellValueChanged(dataGridViewCameraMain_CellValueChanged);
                this.Invoke(d, new object[] { sender, e });
                return;
            }

            // nothing from row selected
            if (e.RowIndex < 0) return;
        }

    }
}
