/*
 * Shows a selected server's storage drives in a grid and sends back which drives to use, the
 * recycling setting and a keep-days limit, all through relay commands. A refresh sends 1225 with
 * the client version. A reply starting with "1" keeps the rest as per-drive status and asks for
 * storage.xml. UpdateStorageFile then loads that file, asks for system.xml, loads it and sends
 * 1227 for each drive's start and end times, which SetDriveReordingTime writes into the grid.
 * Apply sends 1226, and a "201" reply starts the 1225 refresh again, while a 30-second timer
 * re-enables the page if a reply never comes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace NVRClient
{
    public class SetupStorage : UserControl
    {
        private bool m_bEventflag;

        private String m_strXMLpath;
        private delegate void ControlUsed_Invoke( bool bUsed );

        /// <summary>
        /// Shared by LoadXML2Storage and LoadXML2System; both marshal onto the UI thread before
        /// loading, so their loads run one after another there.
        /// </summary>
        private XmlDocument xmlDoc = new XmlDocument();
        /// <summary>
        /// Filled by LoadXML2Storage with one row per storage element: slot 0 holds "true" or
        /// "false" from DrvEn, slot 1 DrvName, and slots 2 to 4 DrvRes, DrvCap and DrvDesc; slots 5
        /// and 6 stay null.
        /// </summary>
        private String[,] m_strArrXml;
        private int m_nChannelMax = 32;
        /// <summary>
        /// Walked in this order by the parse loop: indexes 0 and 1 are special-cased, and indexes 2
        /// to 4 go into the same slot number of m_strArrXml, so reordering this array moves data
        /// into other grid columns.
        /// </summary>
        private String[] m_strXMLNode = { "DrvName", "DrvEn", "DrvRes", "DrvCap", "DrvDesc" };
        /// <summary>
        /// Used both as the width of m_strArrXml and as the number of leading columns, 0 to 6, that
        /// StorageResize subtracts before sizing the last column.
        /// </summary>
        private int m_nStorageInfoCount = 7;

        private NVRClientMain main;

        /// <summary>
        /// Mirrors the last ControlUsed call; UpdateStorageMsg shows 1226 messages only while this
        /// is false, that is while a request is still pending.
        /// </summary>
        private bool BControlUsed = true;

        /// <summary>
        /// Status text that follows the leading "1" of the latest 1225 reply; when it is non-empty,
        /// LoadXML2Storage lays it over the XML values through ReplaceDataGridByMsg.
        /// </summary>
        private string strUpdateStorageMsg = "";

        /// <summary>
        /// Watchdog for pending requests: ControlUsed(false) restarts it, and its tick re-enables
        /// the page after 30 seconds.
        /// </summary>
        private Timer timer = new Timer();

        private IContainer components;
        private DataGridView dataGridViewStorage;
        private Button button_Add;
        private CheckBox checkRecycle;
        private Label labelTitle;
        private Button buttonRefresh;
        private CheckBox checkBoxKeepDays;
        private TextBox textBoxKeepDays;
        private Label labelKeepDays;

        /// <summary>
        /// Builds the grid's eight columns in a fixed order that every cell index in this class
        /// relies on: 0 Used checkbox, 1 Drive, 2 remaining capacity, 3 total capacity, 4
        /// description, 5 start time, 6 end time, 7 a blank filler.
        /// </summary>
        public SetupStorage( NVRClientMain clientMain )
        {
            main = clientMain;

            // labelTitle exists only after this call, and the grid font set below is taken from
            // it.
            InitializeComponent();

            this.BackColor = Color.White;
            dataGridViewStorage.RowHeadersVisible = false;
            dataGridViewStorage.BackgroundColor = Color.White;
            dataGridViewStorage.AlternatingRowsDefaultCellStyle.BackColor = Color.Azure;
            dataGridViewStorage.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridViewStorage.AllowUserToAddRows = false;
            dataGridViewStorage.MultiSelect = false;

            dataGridViewStorage.Font = new Font(labelTitle.Font.FontFamily, 8);
            dataGridViewStorage.AllowUserToOrderColumns = true;

            dataGridViewStorage.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
            dataGridViewStorage.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
            dataGridViewStorage.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewStorage.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            DataGridViewCheckBoxColumn col = new DataGridViewCheckBoxColumn();
            col.Name = "Used";
            col.HeaderText = Program.mainWnd.m_ResourceManager.GetString( "SU_LB_USED" );
            dataGridViewStorage.Columns.Add( col );
            dataGridViewStorage.Columns.Add( "Drive", Program.mainWnd.m_ResourceManager.GetString( "SU_LB_DRIVE" ) );
            dataGridViewStorage.Columns.Add( "ReMain", Program.mainWnd.m_ResourceManager.GetString( "SU_LB_CAPACITY" ) + "(GB)" );
            dataGridViewStorage.Columns.Add( "Total", Program.mainWnd.m_ResourceManager.GetString( "SU_LB_TOTAL_CAPACITY" ) + "(GB)" );
            dataGridViewStorage.Columns.Add( "Description", Program.mainWnd.m_ResourceManager.GetString( "SU_LB_DESC" ) );
            dataGridViewStorage.Columns.Add( "StartTime", Program.mainWnd.m_ResourceManager.GetString( "SU_LB_START_TIME" ) );
            dataGridViewStorage.Columns.Add( "EndTime", Program.mainWnd.m_ResourceManager.GetString( "SU_LB_END_TIME" ) );
            dataGridViewStorage.Columns.Add( "Empty", "" );

            checkBoxKeepDays.Text = Program.mainWnd.m_ResourceManager.GetString("SU_LB_STORAGE_SAVED_DAYS") + " : ";
            labelKeepDays.Text = Program.mainWnd.m_ResourceManager.GetString("SU_LB_STORAGE_DAYS");

            dataGridViewStorage.Columns[0].Visible = true;
            dataGridViewStorage.Columns[1].Visible = true;
            dataGridViewStorage.Columns[2].Visible = true;
            dataGridViewStorage.Columns[3].Visible = true;
            dataGridViewStorage.Columns[4].Visible = true;
            dataGridViewStorage.Columns[5].Visible = true;
            dataGridViewStorage.Columns[6].Visible = true;
            dataGridViewStorage.Columns[7].Visible = true;


            // Every column except the Used checkbox is read-only, so ticking drives is the only
            // edit a user can make in the grid.
            dataGridViewStorage.Columns[1].ReadOnly = true;
            dataGridViewStorage.Columns[2].ReadOnly = true; 
            dataGridViewStorage.Columns[3].ReadOnly = true;
            dataGridViewStorage.Columns[4].ReadOnly = true;
            dataGridViewStorage.Columns[5].ReadOnly = true;
            dataGridViewStorage.Columns[6].ReadOnly = true;
            dataGridViewStorage.Columns[7].ReadOnly = true;

            // StorageResize indexes columns 0 to 7 directly, so it can only run once all eight
            // columns have been added above.
            StorageResize();

            m_strXMLpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar;

            timer.Tick += new EventHandler( timer_ControlUsed );
            timer.Interval = 30000;

            this.labelTitle.Text = Program.mainWnd.m_ResourceManager.GetString( "SU_LB_STORAGE_LIST" );
            this.checkRecycle.Text = Program.mainWnd.m_ResourceManager.GetString( "SU_LB_RECYCLE_STORAGE" );
            this.button_Add.Text = Program.mainWnd.m_ResourceManager.GetString( "SU_BTN_APPLY" );
            this.buttonRefresh.Text = Program.mainWnd.m_ResourceManager.GetString( "SU_BTN_REFRESH" );
        }

        /// <summary>
        /// Stops the timer first so it fires once per pending request, then re-enables the page as
        /// if a reply had arrived.
        /// </summary>
        private void timer_ControlUsed( object sender, EventArgs e )
        {
            timer.Stop();
            ControlUsed( true );
        }

        /// <summary>
        /// Enables or disables this page together with the main window's controls and cursor.
        /// Called off the UI thread, it re-invokes itself there through Control.Invoke and waits
        /// for that call to finish.
        /// </summary>
        private void ControlUsed( bool bUsed )
        {
            if( this.InvokeRequired )
            {
                ControlUsed_Invoke ci = new ControlUsed_Invoke( ControlUsed );
                this.Invoke( ci, new object[] { bUsed } );
            }
            else
            {
                this.BControlUsed = bUsed;
                main.CursorEable( bUsed );

                dataGridViewStorage.Enabled = bUsed;
                checkRecycle.Enabled = bUsed;
                button_Add.Enabled = bUsed;
                buttonRefresh.Enabled = bUsed;
                main.MainControlEnable( bUsed );

                // Stop followed by Start resets the countdown, so each new request gets the full
                // 30 seconds before the page comes back on its own.
                if( !bUsed )
                {
                    timer.Stop();
                    timer.Start();
                }
            }
        }

        private delegate void checkRecycle_Involk( String path );
        private delegate void dataGridViewStorage_Involk( String path );
        /// <summary>
        /// Parses storage.xml at path into m_strArrXml and shows it in the grid. Each storage
        /// element must hold all five child elements named in m_strXMLNode; if one is missing, the
        /// indexer returns null and reading InnerText throws. For example, DrvName "D:" with DrvEn
        /// "1" becomes the row (ticked, "D:", DrvRes, DrvCap, DrvDesc, "", "", "").
        /// </summary>
        public void LoadXML2Storage( String path )
        {
            // Notice!
            // This is invoked on other threads.
            // So, needs to use Control.Invoke.
            if(this.InvokeRequired)
            {
                dataGridViewStorage_Involk divoker = new dataGridViewStorage_Involk(LoadXML2Storage);
                this.Invoke(divoker, new object[]{path});
                return;
            }

            xmlDoc.Load( path );

            XmlNodeList list = xmlDoc.SelectNodes( "/storages/storage" );
            int j = m_strXMLNode.Length;
            m_strArrXml = new String[list.Count, m_nStorageInfoCount];
            int ncount = 0;

            foreach( XmlNode node in list )
            {
                for( int index = 0 ; index < j ; index++ )
                {
                    // DrvName goes to slot 1 and DrvEn to slot 0, matching the grid's order of the
                    // Used column first, then the Drive column.
                    if( index == 0 )
                    {
                        m_strArrXml[ncount, 1] = node[m_strXMLNode[index]].InnerText;                        
                    }
                    else if( index == 1 )
                    {
                        // Only the exact text "1" enables a drive; "0", empty text or any other
                        // value leaves it unticked.
                        if( node[m_strXMLNode[index]].InnerText == "1" )
                        {
                            m_strArrXml[ncount, 0] = "true";
                        }
                        else
                        {
                            m_strArrXml[ncount, 0] = "false";
                        }
                    }
                    else
                    {
                        m_strArrXml[ncount, index] = node[m_strXMLNode[index]].InnerText;
                    }
                }
                ncount++;
            }

            // With no 1225 status text, the grid is rebuilt from the XML alone. Otherwise existing
            // rows are kept, rows are added only to an empty grid, and the status text then
            // overwrites the Used and capacity cells of the drives it names.
            if( strUpdateStorageMsg == "" )
            {
                dataGridViewStorage.Rows.Clear();
                for( int index = 0 ; index < list.Count ; index++ )
                {
                    // Start and end times stay empty here; the 1227 reply fills them in later.
                    dataGridViewStorage.Rows.Add( m_strArrXml[index, 0] == "true", m_strArrXml[index, 1], m_strArrXml[index, 2], m_strArrXml[index, 3], m_strArrXml[index, 4],
                    "", "", "" );
                }
            }
            else
            {
                if( dataGridViewStorage.Rows.Count == 0 )
                {
                    for( int index = 0 ; index < list.Count ; index++ )
                    {
                        dataGridViewStorage.Rows.Add( m_strArrXml[index, 0] == "true", m_strArrXml[index, 1], m_strArrXml[index, 2], m_strArrXml[index, 3], m_strArrXml[index, 4],
                        "", "", "" );
                    }
                }

                ReplaceDataGridByMsg( strUpdateStorageMsg );
            }
        }

        /// <summary>
        /// Applies status text made of entries separated by ';', each in the form
        /// "drive,flag,remaining,total". A drive matching a row's Drive cell gets Used cleared when
        /// flag is "0" and ticked for any other flag, and its two capacity cells replaced. For
        /// example, "D:,1,120,500;E:,0,30,250" ticks D: and clears E:. It returns early on empty
        /// text or an empty grid, so Rows[0] below always exists.
        /// </summary>
        public void ReplaceDataGridByMsg( string strMsg )
        {
            if( strMsg == "" ) return;
            if( dataGridViewStorage.Rows.Count == 0 ) return;

            string[] strDrive = strMsg.Split( ';' );
            for( int i = 0 ; i < strDrive.Length ; i++ )
            {
                if( strDrive[i].CompareTo( "" ) == 0 ) continue;
                string[] strExact = strDrive[i].Split( ',' );
                if( strExact.Length == 0 ) continue;

                for( int j = 0 ; j < dataGridViewStorage.Rows.Count ; j++ )
                {
                    // Case-sensitive comparison against the Drive column; the break means only the
                    // first row with that name is updated.
                    if( strExact[0].CompareTo( dataGridViewStorage.Rows[j].Cells[1].Value.ToString() ) == 0 )
                    {
                         DataGridViewCheckBoxCell chkCell = new DataGridViewCheckBoxCell();

                        chkCell.FalseValue = true; // false
                        chkCell.TrueValue = false; // true
                        
                        if( strExact[1] == "0" )
                        {
                            dataGridViewStorage.Rows[j].Cells[0].Value = chkCell;
                            ( (DataGridViewCheckBoxCell)dataGridViewStorage.Rows[j].Cells[0] ).Value = false;
                        }
                        else
                        {
                            dataGridViewStorage.Rows[j].Cells[0].Value = chkCell;
                            ( (DataGridViewCheckBoxCell)dataGridViewStorage.Rows[j].Cells[0] ).Value = true;
                        }

                        dataGridViewStorage.Rows[j].Cells[2].Value = strExact[2];
                        dataGridViewStorage.Rows[j].Cells[3].Value = strExact[3];
                        break;
                    } 
                }
            }

            // Selecting and then deselecting the first cell leaves no cell selected after the
            // update.
            dataGridViewStorage.Rows[0].Cells[0].Selected = true;
            dataGridViewStorage.Rows[0].Cells[0].Selected = false;
        }

        /// <summary>
        /// Reads the /system element of system.xml into the recycle checkbox and the keep-days
        /// controls. DiskRecycleEn "1" ticks recycling and any other value clears it. Both
        /// DiskRecycleEn and SavedDays must be present, or reading InnerText throws.
        /// </summary>
        public void LoadXML2System( String path )
        {
            // Notice!
            // This is invoked on other threads.
            // So, needs to use Control.Invoke.
            if(this.InvokeRequired)
            {
                checkRecycle_Involk divoker = new checkRecycle_Involk(LoadXML2System);
                this.Invoke(divoker, new object[]{path});
                return;
            }

            string realPath = path;
            xmlDoc.Load( realPath );

            XmlNodeList list = xmlDoc.SelectNodes( "/system" );

            foreach( XmlNode node in list )
            {
                // disk recyle enable
                string strPath = node["DiskRecycleEn"].InnerText;
                if( strPath == "1" )
                {
                    checkRecycle.Checked = true;
                }
                else
                {
                    checkRecycle.Checked = false;
                }

                // Resets the keep-days controls before SavedDays is read. Assigning "" fires
                // textBoxKeepDays_TextChanged whenever the text actually changes, and that handler
                // turns an empty box into "1".
                checkBoxKeepDays.Checked = false;
                textBoxKeepDays.Text = "";
                textBoxKeepDays.Enabled = false;
                labelKeepDays.Enabled = false;
                string maxSavedDays = node["SavedDays"].InnerText;

                if (maxSavedDays != null)
                {
                    if (maxSavedDays == "0")
                    {
                        checkBoxKeepDays.Checked = false;
                        textBoxKeepDays.Text = "";
                        textBoxKeepDays.Enabled = false;
                        labelKeepDays.Enabled = false;
                    }
                    else
                    {
                        checkBoxKeepDays.Checked = true;
                        // The assigned text passes through textBoxKeepDays_TextChanged, so a value
                        // above 365 is trimmed: "400" becomes "40" and "1030" becomes "103".
                        textBoxKeepDays.Text = maxSavedDays;
                        textBoxKeepDays.Enabled = true;
                        labelKeepDays.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles an XML file downloaded for server s according to s.RequestXml and moves the
        /// request chain on. The file is read from a per-server folder under the common application
        /// data directory, named from the server's IP and port. After storage.xml it asks for
        /// system.xml even when bDisplay is false; after system.xml it asks for recording times
        /// only when bDisplay is true.
        /// </summary>
        public void UpdateStorageFile( NVRClient.Server.Server s, bool bDisplay )
        {
            String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", s.IP + "_" + s.Port) + Path.DirectorySeparatorChar;

            if ( s.RequestXml == "storage.xml" )
            {
                String real_path = path + s.RequestXml;
                if (bDisplay)
                {
                    LoadXML2Storage( real_path );
                }

                // RequestXml is set before sending so that the arriving system.xml is routed to
                // the second branch.
                s.RequestXml = "system.xml";

                main.netCmd.Send_RelayCommand( s, "1002system.xml" );
            }
            else if ( s.RequestXml == "system.xml" )
            {
                String real_path = path + s.RequestXml;
                if (bDisplay)
                {
                    LoadXML2System( real_path );
                }

                if (bDisplay)
                {
                    FindDriveRecordingTime( s );
                }
            }

            ControlUsed( true );

        }


        /// <summary>
        /// Routes relay replies by command number: 1225 carries drive status, 1226 answers an
        /// apply, and 1227 carries recording times. A 1225 reply succeeds only when its first
        /// character is "1", and then storage.xml is requested. A 1226 reply of "201" starts a
        /// fresh 1225 query. Both 1225 and 1226 re-enable the page, so a refresh started by "201"
        /// runs with the controls enabled.
        /// </summary>
        public void UpdateStorageMsg( int strCmd, String strRet )
        {
            if ( strCmd == 1225 )
            {
                if( strRet.Substring( 0, 1 ).CompareTo( "1" ) == 0 )
                {
                    // For example, the reply "1D:,1,120,500" leaves "D:,1,120,500", while a bare
                    // "1" leaves empty text, so LoadXML2Storage rebuilds the grid from the XML
                    // alone.
                    if( strRet.Length > 1 ) strUpdateStorageMsg = strRet.Substring( 1 );
                    else strUpdateStorageMsg = "";

                    // Get xml data.
                    main.SelectedServer.RequestXml = "storage.xml";
                    main.netCmd.Send_RelayCommand( main.SelectedServer, "1002storage.xml" );
                }
                else
                {
                    TopMostMessageBox.Show( Program.mainWnd.m_ResourceManager.GetString( "MSG_FAILED" ) + ":" + strRet );
                }

                ControlUsed( true );
            }
            else if ( strCmd == 1226 )
            {
                if ( strRet == "201" )
                {
                    // Get xml data.
                    main.SelectedServer.RequestXml = "storage.xml";
                    main.netCmd.Send_RelayCommand( main.SelectedServer, "1225ClientVersion=" + main.m_nClientVersion );
                }
                else if (strRet == "-1000")
                {
                    // The message for "-1000" or a failure appears only while the page is still
                    // disabled waiting for this reply; after the watchdog has re-enabled the page,
                    // no message is shown.
                    if (!BControlUsed)
                    {
                        TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_SETUP_WORKING"));
                    }                    
                }
                else
                {
                    if (!BControlUsed)
                    {
                        TopMostMessageBox.Show( Program.mainWnd.m_ResourceManager.GetString( "MSG_FAILED" ) + ":" + strRet );
                    }
                    
                }

                ControlUsed( true );
            }
            else if ( strCmd == 1227 )
            {
               SetDriveReordingTime( strRet );
            }
        }

        /// <summary>
        /// Sets IgnoreMultiCommand on the main window, stops the watchdog and re-enables the
        /// controls, so nothing on the main window stays disabled by a request pending here.
        /// </summary>
        public void HideStorage()
        {
            Program.mainWnd.IgnoreMultiCommand = true;
            timer.Stop();
            ControlUsed( true );
        }

        /// <summary>
        /// Clears IgnoreMultiCommand and, when a server is selected, empties the grid, sends the
        /// 1225 query and disables the page until a reply arrives or 30 seconds pass. Because the
        /// grid starts empty, LoadXML2Storage adds rows even when status text comes back.
        /// </summary>
        public void StartStorage()
        {
            Program.mainWnd.IgnoreMultiCommand = false;
            if ( main.SelectedServer != null )
            {
                dataGridViewStorage.Rows.Clear();
                main.netCmd.Send_RelayCommand( main.SelectedServer, "1225ClientVersion=" + main.m_nClientVersion );
                ControlUsed( false );
            }
        }

        /// <summary>
        /// Gives columns 0 to 6 fixed widths and hands column 7 whatever grid width is left, minus
        /// 3. For example, the designer width of 756 minus 50+60+100+80+80+150+150 = 670 leaves 86,
        /// so the filler column gets 83.
        /// </summary>
        private void StorageResize()
        {
            dataGridViewStorage.Columns[0].Width = 50;
            dataGridViewStorage.Columns[1].Width = 60;
            dataGridViewStorage.Columns[2].Width = 100;
            dataGridViewStorage.Columns[3].Width = 80;
            dataGridViewStorage.Columns[4].Width = 80;
            dataGridViewStorage.Columns[5].Width = 150;
            dataGridViewStorage.Columns[6].Width = 150;
            dataGridViewStorage.Columns[7].Width = 10;

            int nEnptyWidth;
            int dataGridViewScreenWidth = dataGridViewStorage.Size.Width;

            for( int i = 0 ; i < m_nStorageInfoCount ; i++ )
            {
                dataGridViewScreenWidth -= dataGridViewStorage.Columns[i].Width;
            }

            nEnptyWidth = dataGridViewScreenWidth;
            dataGridViewStorage.Columns[7].Width = nEnptyWidth - 3;
        }

        /// <summary>
        /// Skips resizing while the grid has no columns, since StorageResize indexes columns 0 to 7
        /// directly.
        /// </summary>
        private void SetupStorage_Resize( object sender, EventArgs e )
        {
            if ( dataGridViewStorage.ColumnCount != 0 )
            {
                StorageResize();
            }
        }

        /// <summary>
        /// Sends this page's settings as a 1226 command once the user confirms, and requires a
        /// connected server and at least one ticked drive. Drive names are joined without
        /// separators, and DrvEn gets one digit per row in the same order. For example, D: ticked,
        /// E: clear, recycling on and 30 keep days answered No gives
        /// "1226DrvName=D:E:&amp;DrvEn=10&amp;DiskRecyleEn=1&amp;SavedDays=30"; answering Yes sends
        /// SavedDays=1030.
        /// </summary>
        private void button_Add_Click( object sender, EventArgs e )
        {

            if (main.SelectedServer == null || !main.SelectedServer.bConnected)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG2"));
                return;
            }

            if (TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString( "MSG_EDIT_APPLY" ), 
                Program.mainWnd.m_ResourceManager.GetString( "SU_TR_STORAGE_MANAGER" ), 
                MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }

            int index;
            int nSelectedCount = 0;
            String strEncode = "";

            String strMsg = "DrvName=";
            String strMsgSelect = "DrvEn=";

            String strRecycle = "DiskRecyleEn=";

            // 1. receive data and encode
            for( index = 0 ; index < dataGridViewStorage.RowCount ; index++ )
            {
                strMsg += dataGridViewStorage.Rows[index].Cells[1].Value.ToString();
                // EditedFormattedValue includes a tick that has not yet been committed, so a
                // checkbox the user has just clicked is sent in its current state.
                bool bChecked = (bool)dataGridViewStorage.Rows[index].Cells[0].EditedFormattedValue;
                if( bChecked == true )
                {
                    nSelectedCount++;
                    strMsgSelect += "1";
                }
                else
                {
                    strMsgSelect += "0";
                }
            }

            if( nSelectedCount == 0 )
            {
                TopMostMessageBox.Show( Program.mainWnd.m_ResourceManager.GetString( "MSG_INPUT_SELECT_DRIVE" ) );
                return;
            }

            if( checkRecycle.Checked == true )
            {
                strRecycle += "1";
            }
            else
            {
                strRecycle += "0";
            }

            strEncode = "1226" + strMsg + "&" + strMsgSelect + "&" + strRecycle;

            // TryParse leaves days at 0 for text that is not a number; a Yes answer to the second
            // dialog adds 1000 to the value sent.
            if (checkBoxKeepDays.Checked)
            {
                int days = 0;
                int.TryParse(textBoxKeepDays.Text, out days);
                String strMsgConfirm = String.Format(Program.mainWnd.m_ResourceManager.GetString("MSG_STORAGE_SAVEDDAYS"), days, "\r\n");
                if (TopMostMessageBox.Show(strMsgConfirm, Program.mainWnd.m_ResourceManager.GetString("SU_BTN_DELETE"), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    days += 1000;
                }

                String savedDays = "&SavedDays=" + days;
                strEncode += savedDays;
            }
            else
            {
                String savedDays = "&SavedDays=0";
                strEncode += savedDays;
            }


            // Marks the next XML as storage.xml and disables the page until the 1226 reply arrives
            // or the watchdog fires.
            main.SelectedServer.RequestXml = "storage.xml";
            main.netCmd.Send_RelayCommand( main.SelectedServer, strEncode );
            ControlUsed( false );
        }

        /// <summary>
        /// Sends 1227 followed by every drive name in grid order with no separator, e.g.
        /// "1227D:E:". It also resets s.RequestXml to storage.xml, so the next downloaded XML is
        /// routed as a storage file.
        /// </summary>
        private void FindDriveRecordingTime( NVRClient.Server.Server s )
        {
            String strEncode = "1227";

            for( int i = 0 ; i < dataGridViewStorage.Rows.Count ; i++ )
            {
                strEncode += dataGridViewStorage.Rows[i].Cells[1].Value.ToString();
            }

            s.RequestXml = "storage.xml";
            main.netCmd.Send_RelayCommand( s, strEncode );
        }

        /// <summary>
        /// Writes a 1227 reply, made of entries separated by ';' in the form "drive,start,end",
        /// into the start and end time columns of the first matching row. Entries with an empty
        /// drive or a start beginning with "00" are skipped, and an empty first entry skips the
        /// whole reply. Any other entry needs three fields with a start of at least two characters,
        /// or indexing and Substring throw.
        /// </summary>
        private void SetDriveReordingTime( String strRet )
        {
            string[] strDrive = strRet.Split(';');
            if(strDrive[0] != "")
            {
                for(int i=0; i<strDrive.Length; i++)
                {
                	string[] strExact = strDrive[i].Split(',');
                	if(strExact[0] != "" && strExact[1].Substring(0,2) != "00")
                    {
                        for(int j=0; j<dataGridViewStorage.Rows.Count; j++)
                        {
                            if(strExact[0] == dataGridViewStorage.Rows[j].Cells[1].Value.ToString())
                            {
                                dataGridViewStorage.Rows[j].Cells[5].Value = strExact[1];
                                dataGridViewStorage.Rows[j].Cells[6].Value = strExact[2];
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mono's DataGridView inserts a cell assigned through the row's indexer in front of the
        /// one at that index instead of replacing it; the cell it pushed on is taken out again.
        /// Under .NET the row never holds more cells than the grid has columns.
        /// </summary>
        private static void RemovePushedCell(DataGridViewRow row, int nIndex)
        {
            // A row that is not in a grid has no column count to compare with and is left alone;
            // after the insert, the displaced cell sits at nIndex + 1.
            if (row.DataGridView != null && row.Cells.Count > row.DataGridView.ColumnCount)
                row.Cells.RemoveAt(nIndex + 1);
        }

        private void dataGridViewStorage_CellContentClick( object sender, DataGridViewCellEventArgs e )
        {
            ProcessDataGridViewCheckBox( e );
        }

        /// <summary>
        /// Acts only on content clicks in the Used column of a data row, and only when the box is
        /// being ticked; unticking always goes through. If checkDrive rejects the drive, the cell
        /// is replaced with a new checkbox cell, which drops the pending tick.
        /// </summary>
        private void ProcessDataGridViewCheckBox( DataGridViewCellEventArgs e )
        {
            if ( e.RowIndex < 0 ) return;
            if ( e.ColumnIndex != 0 ) return;

            bool bChecked = (bool)dataGridViewStorage.Rows[e.RowIndex].Cells[e.ColumnIndex].EditedFormattedValue;

            if ( bChecked )
            {

                int iRtn = checkDrive(dataGridViewStorage.Rows[e.RowIndex].Cells[1].Value.ToString(), e);
                if (iRtn == 1)
                {
                    DataGridViewCheckBoxCell chkCell = new DataGridViewCheckBoxCell();

                    chkCell.FalseValue = true; // false
                    chkCell.TrueValue = false; // true

                    dataGridViewStorage.Rows[e.RowIndex].Cells[e.ColumnIndex] = chkCell;
                    RemovePushedCell(dataGridViewStorage.Rows[e.RowIndex], e.ColumnIndex);
                }
            }
        }

        /// <summary>
        /// Warns and returns 1 when the drive's column 2 value is too small, otherwise returns 0. A
        /// drive with a non-empty start-time cell needs at least 15, and any other drive at least
        /// 40, so 20 passes with a start time but fails without one. A value that is not a whole
        /// number, such as "12.5", parses as 0, and so does a drive with no matching row; both are
        /// rejected. If several rows share the name, the last one decides.
        /// </summary>
        private int checkDrive(String strDrv, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            Int64 lSizeGB = 0;
            int iValue = 0;
            bool bRecording = false;

            for (int i = 0; i < dataGridViewStorage.Rows.Count; i++)
            {
                if (strDrv == dataGridViewStorage.Rows[i].Cells[1].Value.ToString())
                {
                    Int32.TryParse(dataGridViewStorage.Rows[i].Cells[2].Value.ToString(), out iValue);
                    lSizeGB = iValue;
                    
                    if (dataGridViewStorage.Rows[i].Cells[5].Value.ToString() != "")
                    {
                        bRecording = true;
                    }
                }
            }
            
            if (bRecording && lSizeGB < 15)
            {                
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_STORAGE_CHECK_OVER_NVR"));                
                
                return 1;
            }
            else if(!bRecording && lSizeGB < 40)
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_STORAGE_CHECK_OVER"));

                return 1;
            }

            return 0;
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            StartStorage();
        }

        /// <summary>
        /// Only the enabled state follows the checkbox; the text keeps its value, and
        /// button_Add_Click sends 0 whenever the box is unticked.
        /// </summary>
        private void checkBoxKeepDays_CheckedChanged(object sender, EventArgs e)
        {
            textBoxKeepDays.Enabled = checkBoxKeepDays.Checked;
            labelKeepDays.Enabled = checkBoxKeepDays.Checked;
        }

        /// <summary>
        /// Keeps the box within 1 to 365 on every change. A number above 365 loses its last
        /// character, so "366" becomes "36". Empty, non-numeric, zero or negative text becomes "1".
        /// Each correction fires this handler again until the text is in range, and focus then
        /// returns to the box.
        /// </summary>
        private void textBoxKeepDays_TextChanged(object sender, EventArgs e)
        {
            int iValue;
            Int32.TryParse(textBoxKeepDays.Text, out iValue);
            if (iValue < 1 || iValue > 365)
            {
                if (iValue > 0)
                {
                    textBoxKeepDays.Text = textBoxKeepDays.Text.Remove(textBoxKeepDays.Text.Length - 1);
                }
                else
                {
                    textBoxKeepDays.Text = "1";
                }
                textBoxKeepDays.Focus();
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Creates the child controls and wires the click, check, text and resize handlers; the
        /// grid columns are added afterwards by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridViewStorage = new DataGridView();
            this.button_Add = new Button();
            this.checkRecycle = new CheckBox();
            this.labelTitle = new Label();
            this.buttonRefresh = new Button();
            this.checkBoxKeepDays = new CheckBox();
            this.textBoxKeepDays = new TextBox();
            this.labelKeepDays = new Label();
            ( (ISupportInitialize)this.dataGridViewStorage ).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewStorage
            // 
            this.dataGridViewStorage.AllowUserToDeleteRows = false;
            this.dataGridViewStorage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.dataGridViewStorage.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.dataGridViewStorage.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.dataGridViewStorage.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewStorage.Location = new Point( 40, 67 );
            this.dataGridViewStorage.Name = "dataGridViewStorage";
            this.dataGridViewStorage.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dataGridViewStorage.RowTemplate.Height = 23;
            this.dataGridViewStorage.Size = new Size( 756, 406 );
            this.dataGridViewStorage.TabIndex = 1;
            this.dataGridViewStorage.CellContentClick += new DataGridViewCellEventHandler( this.dataGridViewStorage_CellContentClick );
            // 
            // button_Add
            // 
            this.button_Add.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_Add.Location = new Point( 674, 481 );
            this.button_Add.Name = "button_Add";
            this.button_Add.Size = new Size( 122, 31 );
            this.button_Add.TabIndex = 1;
            this.button_Add.Text = "Apply";
            this.button_Add.UseVisualStyleBackColor = true;
            this.button_Add.Click += new EventHandler( this.button_Add_Click );
            // 
            // checkRecycle
            // 
            this.checkRecycle.AutoSize = true;
            this.checkRecycle.Location = new Point( 40, 489 );
            this.checkRecycle.Name = "checkRecycle";
            this.checkRecycle.Size = new Size( 117, 16 );
            this.checkRecycle.TabIndex = 3;
            this.checkRecycle.Text = "Recycle Storage";
            this.checkRecycle.UseVisualStyleBackColor = true;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = Color.Transparent;
            this.labelTitle.Font = new Font( "Gulim", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.labelTitle.Location = new Point( 63, 26 );
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size( 117, 19 );
            this.labelTitle.TabIndex = 2;
            this.labelTitle.Text = "Storage List";
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonRefresh.Location = new Point( 547, 481 );
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new Size( 122, 31 );
            this.buttonRefresh.TabIndex = 4;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new EventHandler( this.buttonRefresh_Click );
            // 
            // checkBoxKeepDays
            // 
            this.checkBoxKeepDays.AutoSize = true;
            this.checkBoxKeepDays.Location = new Point( 40, 519 );
            this.checkBoxKeepDays.Name = "checkBoxKeepDays";
            this.checkBoxKeepDays.Size = new Size( 93, 16 );
            this.checkBoxKeepDays.TabIndex = 5;
            this.checkBoxKeepDays.Text = "Keep days :";
            this.checkBoxKeepDays.UseVisualStyleBackColor = true;
            this.checkBoxKeepDays.CheckedChanged += new EventHandler( this.checkBoxKeepDays_CheckedChanged );
            // 
            // textBoxKeepDays
            // 
            this.textBoxKeepDays.Location = new Point( 258, 514 );
            this.textBoxKeepDays.Name = "textBoxKeepDays";
            this.textBoxKeepDays.Size = new Size( 71, 21 );
            this.textBoxKeepDays.TabIndex = 6;
            this.textBoxKeepDays.TextChanged += new EventHandler( this.textBoxKeepDays_TextChanged );
            // 
            // labelKeepDays
            // 
            this.labelKeepDays.AutoSize = true;
            this.labelKeepDays.Location = new Point( 335, 520 );
            this.labelKeepDays.Name = "labelKeepDays";
            this.labelKeepDays.Size = new Size( 33, 12 );
            this.labelKeepDays.TabIndex = 7;
            this.labelKeepDays.Text = "days";
            // 
            // SetupStorage
            // 
            this.AutoScaleDimensions = new SizeF( 7F, 12F );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add( this.labelKeepDays );
            this.Controls.Add( this.textBoxKeepDays );
            this.Controls.Add( this.checkBoxKeepDays );
            this.Controls.Add( this.buttonRefresh );
            this.Controls.Add( this.labelTitle );
            this.Controls.Add( this.checkRecycle );
            this.Controls.Add( this.button_Add );
            this.Controls.Add( this.dataGridViewStorage );
            this.Name = "SetupStorage";
            this.Size = new Size( 850, 655 );
            this.Resize += new EventHandler( this.SetupStorage_Resize );
            ( (ISupportInitialize)this.dataGridViewStorage ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }

}
