/*
 * Plays back recorded camera video in one window. It works either from a local recording store
 * through NvrFS calls, or from a remote server through NetCmd and NetFS when the command line
 * carries at least six arguments. Remote requests are asynchronous: the form sends a request, and
 * NetFS or NetCmd event handlers (marshalled onto the UI thread with Invoke where they touch
 * controls) fill the calendar with recorded days, the time bar with recorded minutes and the event
 * list with thumbnails. Before some requests m_WaitProcess is reset; response handlers set it, and
 * WaitForMilisecond pumps messages while waiting. A one-second timer turns flags set elsewhere
 * (bInitLoad, bChangedCameraList, m_bNextDayProcess, the day-request countdown) into work in a
 * fixed order. Audio chunks are gathered by PlayAudio into a buffer pair that a background thread
 * plays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Resources;
using System.Threading;
using System.Globalization;

using TimeBarUserControl;
using Pabo.Calendar;
using NVRClient;
using InstantPlay = NVRClient.Splash;

namespace InstantPlayer
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Tracks whether the right-hand panel is shown; btnExpand_Click flips it and collapses or
		/// restores splitContainer1.Panel2.
		/// </summary>
		bool bExpaned = true;
		/// <summary>
		/// Parallel to arStrPlaySpeed: the same index gives a playback interval and its label.
		/// Positive values go straight into one.PBInterval. Negative values are turned into their
		/// absolute value with one.bOnlyIntra set, so index 7 (-66) plays at interval 66 with intra
		/// frames only and shows "x8".
		/// </summary>
		int[] arPlaySpeed =		{400, 200, 100, 66, 33, 15, 7, -66, -33, -15 };
		string[] arStrPlaySpeed ={ "1/16", "1/8", "1/4", "1/2", "x1", "x2", "x4", "x8", "x16", "x32" };
		/// <summary>
		/// Current index into arPlaySpeed and arStrPlaySpeed. Index 4 (interval 33, label "x1") is
		/// the normal speed that seeks, camera changes and the play buttons reset to.
		/// </summary>
		int idxPlaySpeed = 4;

		/// <summary>
		/// Windows Forms timers raise Tick on the UI thread, so timer_1sec_Tick and
		/// timer_100ms_Tick can touch controls without Invoke.
		/// </summary>
		System.Windows.Forms.Timer timer_1sec = new System.Windows.Forms.Timer();
        System.Windows.Forms.Timer timer_100ms = new System.Windows.Forms.Timer();

        /// <summary>
        /// Holds the relay connection and login values. Its Server_COMPANYID picks the branch in
        /// most handlers: 0, 1000, 2000, 3000, 4000, or the test "&gt;= 1000".
        /// </summary>
        public NetCmd netCmd = new NetCmd();
        private Camera SelectedCamera;

		/// <summary>
		/// Defaults used when the form starts without server arguments; the argument constructor
		/// replaces them from args[2] and args[3].
		/// </summary>
		public string Server_IP="127.0.0.1";
		public uint Server_MediaPort = 7502;
        public uint Server_LivePort = 7500;
		List<Camera> cameras;
        SearchOne one;

        private int selYear;
        private int selMonth;
        private int selDay;

        /// <summary>
        /// When true, the 1-day minutes reply moves the cursor to the first recorded minute of the
        /// day. Bookmark and event jumps clear it so their own target is used; a day rollover
        /// during remote play also clears it.
        /// </summary>
        private bool bSeekFistPosition = true;

        private bool bPlaying = false;

        /// <summary>
        /// Last bookmark index handed out. New bookmarks pre-increment it, and InitBookmarkList
        /// sets it to the index of the last bookmark loaded, so new numbers continue from the saved
        /// list.
        /// </summary>
        private int BookMarkIndex=0;
        List<BookMark> BookmarkList;

        System.Windows.Forms.ListViewItem m_curListViewItem;

        /// <summary>
        /// Counts read-time events from the display since the last one-second tick. The tick only
        /// corrects the display's base time when this is zero, then resets it.
        /// </summary>
        int nReadEventCount = 0;
        bool bSaveAvi = false;
        /// <summary>
        /// Tick countdown for giving up on a remote connection. The exit check fires only on the
        /// tick where the post-decrement reads zero while disconnected. From 15 that is the
        /// sixteenth tick; a disconnect resets it to 2, giving the third tick.
        /// </summary>
        private int ConnectionStatusCount = 15;
        /// <summary>
        /// Milliseconds passed to WaitForMilisecond when the one-second tick opens the relay
        /// connection.
        /// </summary>
        public int MAX_DELAY_TIME = 10000;

        private NetFS.NetFS netFS;
        /// <summary>
        /// One-shot request for the one-second tick to open the relay connection and NetFS.
        /// Initialize sets it, and so does a (re)connect when Server_COMPANYID is 1000 or more; the
        /// tick clears it before acting.
        /// </summary>
        public bool bInitLoad;
        /// <summary>
        /// Signalled by the NetFS and NetCmd response handlers. Code that needs a reply resets it
        /// first and then waits with WaitForMilisecond.
        /// </summary>
        public ManualResetEvent m_WaitProcess;
        public System.Resources.ResourceManager m_ResourceManager =
           new System.Resources.ResourceManager("InstantPlayer.LangRes.Lang",
                                       System.Reflection.Assembly.GetExecutingAssembly());

		/// <summary>
		/// Ends with a directory separator so skin file names can be appended directly, as
		/// LoadSkins, Play and btnAVI_Click do.
		/// </summary>
		public string SKINSPATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "InstantPlayer", "Skins") + Path.DirectorySeparatorChar;
        public string NVRCLIENT_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "NVRClient") + Path.DirectorySeparatorChar;

        private bool bRemote;

        public DateTime SearchDate;
        /// <summary>
        /// The default DateTime (year 1) marks "not set yet"; one_Event_ReadDataTime fills it from
        /// the first frame time it receives.
        /// </summary>
        public DateTime SeekTime
        {
            get;
            set;
        }

        public DateTime ReadTime
        {
            get;
            set;
        }

        private string selCamera;
        private uint selCameraNo;

        /// <summary>
        /// File name from the last 1001 change notice. ResponseXml writes the 1000 reply under this
        /// name, so it must be set before that reply arrives.
        /// </summary>
        string requestXml = null;

        /// <summary>
        /// Pending jump target kept while a 1-day minutes request is in flight;
        /// netFS_Event_Response1DayMinutesInfo checks it against the recorded minutes, seeks to it
        /// and clears it. curEvent below plays the same role for event list jumps.
        /// </summary>
        private BookMark curBookMark = null;

        CS_EVENT_RECORD curEvent = null;

        bool bCheckSelectDay = false;
        int listBoxIndex = 0;
        int eventTotal = 0;
        bool bNowClosing = false;
        char[] m_cdMonths;

        private bool bChangedCameraList;

        public List<string> listUSBDevice;

		/// <summary>
		/// Seconds left before the one-second tick re-enables controls after a remote day request.
		/// Volatile because handlers on other threads can reach EnableAllCtrl. EnableAllCtrl writes
		/// -1; because the tick only post-decrements, the value then never reads zero again, which
		/// disarms the timeout.
		/// </summary>
		private volatile int m_bRequest1DayInfo = 15;

		public MainForm()
		{
			// Bare constructor: builds the controls and hooks the time bar click. It sets up no
			// server, cameras or timers.
			InitializeComponent();
			timeBar1.MouseClick += new MouseEventHandler(userControl_MouseClick);
			
			// Copies the UI culture into the formatting culture, so date and number text follows
			// the UI language.
			System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
		}

		private void userControl_MouseClick(object sender, MouseEventArgs e) {
			DebugView.Out("User Mouse Click!!!!!!!!!");
			
		}

        /// <summary>
        /// Expected arguments: [0] mode (contains "Remote" for remote play), [1] camera number, [2]
        /// server IP, [3] live port, [4] and [5] window position, and optionally [6] company id,
        /// [7] user and [8] password. With fewer than six arguments the form runs locally.
        /// </summary>
        public MainForm(string[] args)
        {
            DebugView.Out(args.Length.ToString());
            InitializeComponent();

            // The splash runs on its own thread. This thread pumps messages every 100 ms until
            // that thread has assigned splashForm, because SetSplashMsg dereferences it right
            // away.
            splahDone = false;
            splashThread = new Thread(new ThreadStart(SplashFormProc));
            splashThread.Start();

            while (splashForm == null)
            {
                Application.DoEvents();
                Thread.Sleep(100);
                Application.DoEvents();
            }

            SetSplashMsg("Start InstantPlay.....");

            if (args.Length > 5)
            {
                if (args[0].IndexOf("Remote") >= 0)
                {
                    bRemote = true;
                }

                selCameraNo = uint.Parse(args[1]);
                Server_IP = args[2];
                Server_LivePort = uint.Parse(args[3]);
                // The media port is always the live port plus two; for example, live port 7500
                // gives 7502.
                Server_MediaPort = Server_LivePort + 2;
                int x, y;
                x = int.Parse(args[4]);
                y = int.Parse(args[5]);
                // Without all three login arguments the connection falls back to company id 0 and
                // fixed default account values.
                if (args.Length > 8)
                {
                    netCmd.Server_COMPANYID = int.Parse(args[6]);
                    netCmd.Server_ID = args[7];
                    netCmd.Server_PW = args[8];
                }
                else
                {
                    netCmd.Server_COMPANYID = 0;
                    netCmd.Server_ID = "root";
                    netCmd.Server_PW = "PASSWORD_PLACEHOLDER";
                }
                Location = new Point(x, y);

                // The label shows the media port for company 0 and the live port for 1000 and
                // above. Ids 1 to 999 leave the label text unchanged.
                if (netCmd.Server_COMPANYID == 0)
                {
                    lbServerIP.Text = Server_IP + ":" + Server_MediaPort;
                }
                if (netCmd.Server_COMPANYID >= 1000)
                {
                    lbServerIP.Text = Server_IP + ":" + Server_LivePort;
                }
            }
            else
            {
                bRemote = false;
            }

            // Network events are wired only in remote mode; local mode reads recordings directly
            // through NvrFS and never creates netFS.
            if (bRemote)
            {
                netCmd.Event_Connected += new EventHandler(netCmd_Event_Connected);
                netCmd.Event_Disconnected += new EventHandler(netCmd_Event_Disconnected);
                netCmd.Event_RecvCommandData += new EventHandler(netCmd_Event_RecvCommandData);
                netCmd.Server_IP = this.Server_IP;
                netCmd.Server_MediaPort = this.Server_MediaPort;

                netFS = new NetFS.NetFS(netCmd);
                netFS.Event_Open += new EventHandler(netFS_Event_Open);
                netFS.Event_OpenCamera += new EventHandler(netFS_Event_OpenCamera);
                netFS.Event_ResponseMonthInfo += new EventHandler(netFS_Event_ResponseMonthInfo);
                netFS.Event_ResponseDaysInfo += new EventHandler(netFS_Event_ResponseDaysInfo);
                netFS.Event_Response1DayMinutesInfo += new EventHandler(netFS_Event_Response1DayMinutesInfo);
                netFS.Event_ResponseHoursInfo += new EventHandler(netFS_Event_ResponseHoursInfo);
                netFS.Event_EventCounts += new EventHandler(netFS_Event_EventCounts);
                netFS.Event_EventData += new EventHandler(netFS_Event_EventData);
                netFS.Event_EventCancelResult += new EventHandler(netFS_Event_EventCancelResult);
                netFS.Event_ReadDataStatus += new EventHandler(netFS_Event_ReadDataStatus);

                netCmd.Event_CameraInfo += new EventHandler(netCmd_Event_CameraInfo);
            }

            // Per-server cache folder named "IP_liveport". LoadCameraInfo reads device.xml from it
            // and ResponseXml writes replies into it, so it is created before LoadCameraInfo runs.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", Server_IP + "_" + Server_LivePort);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            SearchDate = DateTime.Now;

            // Company 0 loads cameras from the cached device.xml. Other servers build the list
            // later in netCmd_Event_CameraInfo.
            if (netCmd.Server_COMPANYID == 0)
            {
                LoadCameraInfo();
            }

            // Initialize creates the display control "one", which the calendar and playback
            // handlers dereference, so it runs before the calendar is wired.
            Initialize();
            InitCalendar();
            InitListBox();
            
            m_WaitProcess = new ManualResetEvent(false);
        }

        Thread splashThread;
        InstantPlay.SplashForm splashForm;
        bool splahDone;

        private void SetSplashMsg(string strMsg)
        {
            // Valid only while the splash exists; SplashFormProc sets splashForm to null once
            // splahDone is raised.
            splashForm.SetStatus(strMsg);

            DebugView.Out(strMsg);
        }

        private void SplashFormProc()
        {
            // Creates, pumps and closes the splash on this thread, because a Windows Forms control
            // must be used on the thread that made it. The loop polls splahDone every 50 ms;
            // MainForm_Load sets it at the end of startup.
            try
            {
                splashForm = new InstantPlay.SplashForm(true);
                splashForm.Show();
                while (!splahDone)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }

                splashForm.Close();
                splashForm.Dispose();
                splashForm = null;
            }
            catch (Exception exx)
            {
                DebugView.Out(exx.Message + " SplashForm error");
            }
        }

        void netFS_Event_ReadDataStatus(object sender, EventArgs e)
        {
            // NetFS passes the status text as the sender.
            DebugView.Out((string)sender);
        }

        public string StylesPath()
        {
            // Returns the Styles folder next to the executable, ending in a directory separator;
            // both branches build the same path.
            string strPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string path = "";
            if (Directory.Exists(Path.Combine(strPath, "Styles")))
            {
                path = Path.Combine(strPath, "Styles") + Path.DirectorySeparatorChar;
            }
            else
            {
                path = Path.Combine(strPath, "Styles") + Path.DirectorySeparatorChar;
            }
            return path;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
        private void InitListBox()
        {
            // The list draws item images from imageList1, which netFS_Event_EventData fills with
            // one image per event row.
            listBoxEvent.ImageList = imageList1;
            listBoxEvent.ItemHeight = 70;
        }

        void netFS_Event_Open(object sender, EventArgs e)
        {
            // The sender carries the status text. Every status, including unknown ones, sets
            // m_WaitProcess so a waiting caller is released.
            string status = (string)sender;
            if (status == "Open")
            {
                Console.WriteLine("NetFS Open!!!");
            }
            else if (status == "Close")
            {
                Console.WriteLine("NetFS Close!!!");
            }
            m_WaitProcess.Set();
        }

        void netFS_Event_OpenCamera(object sender, EventArgs e)
        {
            // Records the open state in SelectedCamera.OpenCamera, which InitLoadCalendar reads
            // after OpenCamera or ReOpenCamera to decide whether to request month information.
            string result = (string)sender;

            if (result == "Open")
            {
                Console.WriteLine("Camera Open -- >", SelectedCamera.No);
                SelectedCamera.OpenCamera = true;
            }
            else if (result == "Close")
            {
                Console.WriteLine("Camera Close -- >", SelectedCamera.No);
                SelectedCamera.OpenCamera = false;
            }
            m_WaitProcess.Set();
        }

        void netFS_Event_ResponseMonthInfo(object sender, EventArgs e)
        {
            NetFS.NetFSEventArgs nfa = (NetFS.NetFSEventArgs)e;

            // Clears the calendar marks, then returns before signalling m_WaitProcess when no
            // camera list exists.
            monthCalendar1.ResetDateInfo();

            if (cameras == null || cameras.Count == 0)
            {
                return;
            }
			m_cdMonths = nfa.data.ToCharArray(0, nfa.size);
            DebugView.Out("Response MonthInfo////////////////");
            m_WaitProcess.Set();
        }

        void netFS_Event_ResponseDaysInfo(object sender, EventArgs e)
        {

            // Each character of the reply stands for one day of the month being viewed, and '0'
            // means nothing recorded. Character i otherwise marks day i+1 of SearchDate's year and
            // month; GetMonthInfo sets SearchDate to the first of the requested month before
            // sending the request. For example, "0010" highlights day 3 only. Every exit signals
            // m_WaitProcess.
            NetFS.NetFSEventArgs nfa = (NetFS.NetFSEventArgs)e;

            if (nfa == null || nfa.data == null)
            {
                m_WaitProcess.Set();
                return;
            }
            monthCalendar1.ResetDateInfo();

            DebugView.Out(nfa.data);
            if (cameras == null || cameras.Count == 0 || !nfa.bSuccess)
            {
                m_WaitProcess.Set();
                return;
            }

            bool bFind = false;
            int nFirstDay = 0;
            List<DateItem> listDi = new List<DateItem>();

			char[] outData = nfa.data.ToCharArray(0, nfa.size);
			
			for (int i = 0; i < outData.Length; i++) {
				if (outData[i] == '0') {
					continue;
				}

				if (nFirstDay == 0) {
					nFirstDay = i + 1;
				}

				DateItem di = new DateItem();
				di.Date = new DateTime(this.SearchDate.Year, this.SearchDate.Month, i + 1);
				di.BackColor1 = Color.GreenYellow;
				di.Enabled = true;
				di.BoldedDate = true;
				listDi.Add(di);
				DateTime dt = di.Date;
				bFind = true;
            }
            if (bFind)
            {
                monthCalendar1.AddDateInfo(listDi.ToArray());
            }
            listDi = null;
           
            DebugView.Out("Response Day Info////////////////");
            m_WaitProcess.Set();
        }

        void netFS_Event_Response1DayMinutesInfo(object sender, EventArgs e)
        {
            // Marshals onto the UI thread first, because the reply updates the time bar, display
            // and message boxes.
            if (this.InvokeRequired)
            {
                SafenetFS_Event_Response1DayMinutesInfo method = new SafenetFS_Event_Response1DayMinutesInfo(netFS_Event_Response1DayMinutesInfo);
                this.Invoke(method, new object[] { sender, e });
                return;
            }

            NetFS.NetFSEventArgs nfa = (NetFS.NetFSEventArgs)e;
            
            // Signals m_WaitProcess before the UI work, so a waiter is released even when this
            // reply is rejected below.
            m_WaitProcess.Set();

            timeBar1.clearAll();
            one.NoVideoDraw();
            if (SelectedCamera == null || !nfa.bSuccess)
            {
                TopMostMessageBox.Show(m_ResourceManager.GetString("MSG_1"));
                EnableAllCtrl(true);
                return;
            }

            // One character per minute of the day. '0' and '1' become 0 and 1; any other character
            // keeps its code as a flag value for the time bar, which IsOverlapTime later tests for
            // bit 0x40. first and last record the first and last recorded minute indices.
            char[] outData = nfa.data.ToCharArray(0, nfa.size);

            byte[] hour = new byte[nfa.size];
            Array.Clear(hour, 0, nfa.size);

            int i, firstpos = 0, hourFirst = 0;
            int first = -1;
            int last = 0;
            for (i = 0; i < outData.Length; i++)
            {
                if ((first < 0) && (outData[i] > 0) && (outData[i] != '0'))
                {
                    first = i;
                }
                if ((outData[i] > 0) && (outData[i] != '0'))
                {
                    last = i;
                }
                hour[i] = (byte)outData[i];
                if ((outData[i] == '0') || (outData[i] == '1'))
                {
                    hour[i] = (byte)(outData[i] - '0');
                }
            }

            // A day with no recorded minute shows the no-data message only for company ids below
            // 1000, and always re-enables the controls.
            if (first < 0)
            {
                first = 0;
                if (netCmd.Server_COMPANYID < 1000)
                {
                    string MESSAGE = m_ResourceManager.GetString("MSG_1");
                    TopMostMessageBox.Show(MESSAGE);
                }
                EnableAllCtrl(true);
                return;
            }
            // firstpos is the hour and hourFirst the minute of the first recording. For example, a
            // first index of 545 gives 9 and 5, so the default seek lands on 09:05:00.
            firstpos = first / 60;
            hourFirst = first % 60;

            // A pending bookmark or event target is checked against its minute index,
            // hour*60+minute. An unrecorded minute cancels the jump with a message and clears the
            // pending target.
            if (this.curBookMark != null)
            {
                byte bt = hour[this.curBookMark.tmBookMark.Hour * 60 + this.curBookMark.tmBookMark.Minute];
                if ((bt == 0) || (bt == 0x30))
                {
                    string msg = m_ResourceManager.GetString("MSG_1");
                    TopMostMessageBox.Show(msg);
                    this.curBookMark = null;

                    EnableAllCtrl(true);
                    return;
                }
            }
            else if (curEvent != null)
            {
                DebugView.Out("2................");
                // The second argument is the local-minus-system difference in seconds, the same
                // pair used when the event row was built.
                DateTime tm = CTime.ConvertFromUnixTimestamp(curEvent.dwLocal, (double)curEvent.dwLocal - (double)curEvent.dwSystem);
                byte bt = hour[tm.Hour * 60 + tm.Minute];
                if ((bt == 0) || (bt == 0x30))
                {
                    string msg = m_ResourceManager.GetString("MSG_1");
                    TopMostMessageBox.Show(msg);
                    this.curEvent = null;

                    EnableAllCtrl(true);
                    return;
                }
            }

            // The time bar must hold this day's data before any seek, because SeekTimeBar asks
            // IsRecordTime, which reads flags from the time bar.
            timeBar1.initChannel(0, SelectedCamera.Name, true, hour);

            if (this.curBookMark != null)
            {
                DebugView.Out("1................");
                this.SeekTimeBar(this.curBookMark.tmBookMark.Hour, this.curBookMark.tmBookMark.Minute, this.curBookMark.tmBookMark.Second, true);
                this.curBookMark = null;
            }
            else if (curEvent != null)
            {
                DebugView.Out("2................");
                DateTime tm = CTime.ConvertFromUnixTimestamp(curEvent.dwLocal, (double)curEvent.dwLocal - (double)curEvent.dwSystem);
                this.SeekTimeBar(tm.Hour, tm.Minute, tm.Second, true);
                this.curEvent = null;
            }
            else
            {
                // Without a pending target, forward play seeks to the first recorded minute while
                // bSeekFistPosition is set, and back play puts the cursor on the last recorded
                // minute. m_bForcePlay, raised by the tick after a day rollover, resumes playback
                // once.
                DebugView.Out(string.Format("3................ BackPlay {0}", one.BackPlay));
                if (bSeekFistPosition && !one.BackPlay)
                {
                    SeekTimeBar(firstpos, hourFirst, 0, false);
                }
                else if (one.BackPlay)
                {
                    timeBar1.setTimeIndex((uint)last);
                }

                if (m_bForcePlay)
                {
                    m_bForcePlay = false;
                    Play(true);
                }
            }

            EnableAllCtrl(true);
        }

        void netFS_Event_ResponseHoursInfo(object sender, EventArgs e)
        {
            NetFS.NetFSEventArgs nfa = (NetFS.NetFSEventArgs)e;

            // Only returns early when no camera is selected; the hours reply changes nothing here.
            if (SelectedCamera == null)
            {
                return;
            }

        } // void netFS_Event_ResponseHoursInfo(object sender, EventArgs e)

        void netFS_Event_EventCounts(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafenetFS_Event_EventCounts method = new SafenetFS_Event_EventCounts(netFS_Event_EventCounts);
                this.Invoke(method, new object[] { sender, e});
                return;
            }

            // The sender carries the event total. Zero shows a message. A positive total requests
            // every record with its image and sizes the progress bar to that total.
            this.eventTotal = (int)sender;
            this.lbEventCounts.Text = "Count : " + this.eventTotal.ToString();
            if (this.eventTotal == 0)
            {
                string MESSAGE = m_ResourceManager.GetString("MSG_5");
                TopMostMessageBox.Show(MESSAGE);
            }
            if (this.eventTotal > 0)
            {
                this.netFS.RequestEventDataWithImage(SelectedCamera.No);
                ShowProgress(true, this.eventTotal);
            }

        }

        void netFS_Event_EventCancelResult(object sender, EventArgs e)
        {
            NetCmdEventArgs arg = (NetCmdEventArgs)e;
            DebugView.Out(arg.strPacket);
        }

        #region 이벤트 데이터를 읽음.

        void netFS_Event_EventData(object sender, EventArgs e)
        {
            // Stops handling late records once closing has begun, before any marshalling.
            if (bNowClosing)
            {
                return;
            }
			        
            if (this.InvokeRequired)
            {
                SafenetFS_Event_EventData method = new SafenetFS_Event_EventData(netFS_Event_EventData);
                this.Invoke(method, new object[] { sender, e });
                return;
            }			
			
            NetCmdEventArgs arg = (NetCmdEventArgs)e;
            // Record fields are comma separated: [1] must be "0", then [2] channel, [3] type, [4]
            // local time, [5] system time, [6] DST flag and [7] image size. Records with fewer
            // than eight fields are dropped, and fields that fail to parse stay 0.
            string[] parts = arg.strPacket.Split(',');
            if (parts.Length < 8)
            {
                return;
            }

            if (parts[1] != "0")
            {
                return;
            }
			
            CS_EVENT_RECORD cer = new CS_EVENT_RECORD();
            uint.TryParse(parts[2], out cer.dwChannel);
            uint.TryParse(parts[3], out cer.dwType);
            uint.TryParse(parts[4], out cer.dwLocal);
            uint.TryParse(parts[5], out cer.dwSystem);
            uint.TryParse(parts[6], out cer.bDST);
            int ImageSize = 0;
            int.TryParse(parts[7], out ImageSize);
            try {
                if (ImageSize > 0) {
                    // Thumbnail bytes start at offset 128 of the packet buffer and run for the
                    // image size. The decoded image is copied into a new Bitmap so the
                    // stream-bound image can be disposed.
                    using (Image inputImage = Image.FromStream(new System.IO.MemoryStream(arg.Buffer, 128, ImageSize))) {
                        imageList1.Images.Add(new Bitmap(inputImage));
                    }
                }
                else {
					string strPath = Program.mainWnd.SKINSPATH;
					string noImageFile = strPath + "no_image.png";
					if (File.Exists(noImageFile)) {
						imageList1.Images.Add(Image.FromFile(noImageFile));
					}
                }

                double tick = 0;
				// When the server sends no system time, it is derived from this PC's current UTC
				// offset. For example, an offset of +2 h gives tick 7200 and dwSystem = dwLocal -
				// 7200; otherwise tick is the difference the server supplied.
				if (cer.dwSystem == 0) {
					
					TimeZone localZone = TimeZone.CurrentTimeZone;
					TimeSpan localOffset = localZone.GetUtcOffset(DateTime.Now);
					tick = localOffset.TotalSeconds;

					cer.dwSystem = cer.dwLocal - (uint)tick;
				}
				else {
					tick = (double)cer.dwLocal - (double)cer.dwSystem;
				}

                DateTime dtm = CTime.ConvertFromUnixTimestamp(cer.dwLocal, tick);

                string eventName;
                // Only the single values 1, 2, 4 and 8 have names; any other value, including
                // combinations such as 3, is listed as "Unknown".
                switch (cer.dwType)
                {
                    case 1:
						eventName = "Motion";
                        break;
                    case 2:
						eventName = "Sensor";
                        break;
                    case 4:
						eventName = "Alarm";
                        break;
                    case 8:
						eventName = "Continue";
                        break;
                    default:
						eventName = "Unknown";
                        break;
                }
                Camera cam = GetCameraByNo(cer.dwChannel);
                if (cam != null)
                {
                    listBoxIndex++;
                    string str = string.Format("{0};{1};{2}", cam.Name, eventName, dtm.ToString());

                    // Rows with a thumbnail point at the image just added. Rows without one use
                    // index 0, the first image added since RequestEventInfo cleared the list.
                    int iImage = ImageSize > 0 ? imageList1.Images.Count - 1 : -1;
                    if (iImage == -1) {
                        iImage = 0;
                    }
                    GListBoxItem lbi = new GListBoxItem(str, iImage);
                    lbi.Tag = cer;
                    // From the twentieth row, repainting is suspended and the list disabled.
                    // EndUpdate runs once the row count reaches the total, or in btnCancel_Click.
                    if (listBoxIndex == 20)
                    {
                        listBoxEvent.BeginUpdate();
                        listBoxEvent.Enabled = false;
                    }
                    listBoxEvent.Items.Add(lbi);
                    this.lbEventCounts.Text = string.Format("Count : {0}/{1}", listBoxIndex, this.eventTotal);
                    SetProgress(listBoxIndex);

					// When the last expected record arrives, the rows are reordered by local time
					// (ascending) for company 1000 when that record has no image, then the
					// progress bar is hidden.
					if (this.eventTotal <= listBoxIndex) {
						// 아이폰서버일 경우 이전이미지를 앞으로 땡기기 위해

						if ((ImageSize == 0) && (netCmd.Server_COMPANYID == 1000)) {
							List<GListBoxItem> listCopy = listBoxEvent.Items.Cast<GListBoxItem>().OrderBy(i => ((CS_EVENT_RECORD)i.Tag).dwLocal).ToList();
							listBoxEvent.Items.Clear();
							foreach (GListBoxItem item in listCopy) {
								listBoxEvent.Items.Add(item);
							}
						}
						
						ShowProgress(false, 0);
                        listBoxEvent.EndUpdate();
                        listBoxEvent.Enabled = true;
                    }
                }
            }
            catch (Exception exx)
            {
                DebugView.Out(exx.Message + Environment.NewLine + exx.StackTrace);
            }
        }

        #endregion

        #region 카메라 목록을 보여줌.

        private void LoadCameraInfo()
        {
            // Marshals to the UI thread, because it fills the camera combo and can be reached from
            // a network reply.
            if (this.InvokeRequired)
            {
                SafeLoadCameraInfo method = new SafeLoadCameraInfo(LoadCameraInfo);
                this.Invoke(method, new object[] { });
                return;
            }
            string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", Server_IP + "_" + Server_LivePort, "device.xml");
            if (!File.Exists(strPath))
            {
                MessageBox.Show( "Not found files." + strPath);
                return;
            }
			CameraInfo caminfo = new CameraInfo();
			// The camera matching the requested number is selected, with the first camera as
			// fallback. Setting the combo selection raises cbCameraList_SelectedIndexChanged,
			// which does nothing until the display control exists.
			cameras = caminfo.Load( strPath ).ToList();

            SelectedCamera = GetCameraByNo(this.selCameraNo);
            if (SelectedCamera == null)
            {
                SelectedCamera = cameras[0];
            }
            foreach (Camera camera in cameras)
            {
                cbCameraList.Items.Add(camera.Name);
            }
            if (SelectedCamera != null)
            {
                cbCameraList.SelectedItem = SelectedCamera.Name;
            }
        } // LoadCameraInfo()
        #endregion

        void netCmd_Event_Connected(object sender, EventArgs e)
        {
            // Marshals to the UI thread, then records the connection. For company ids of 1000 and
            // up it re-arms bInitLoad, so the next tick selects channels and reopens NetFS.
            if (this.InvokeRequired)
            {
                SafenetCmd_Event_Connected method = new SafenetCmd_Event_Connected(netCmd_Event_Connected);
                this.Invoke(method, new object[] { sender, e });
                return;
            }
            DebugView.Out("NVR_Media connected!");
            this.bConnected = true;

            
            if (netCmd != null && netCmd.Server_COMPANYID >= 1000)
            {
                bInitLoad = true;
            }

            m_WaitProcess.Set();
        }

        void netCmd_Event_Disconnected(object sender, EventArgs e)
        {
            // Updates only fields, without marshalling. The shortened countdown lets the
            // one-second tick close the program if no reconnect arrives.
            DebugView.Out("NVR_Media disconnected!");
            bConnected = false;
            ConnectionStatusCount = 2;
        }
        private volatile bool bConnected = false;

        private bool bCancelEventRequest = false;
        void netCmd_Event_RecvCommandData(object sender, EventArgs e)
        {
            NetCmdEventArgs arg = (NetCmdEventArgs)e;

            // Dispatch by command number: 1000 carries the contents of a requested XML file, 1001
            // announces a changed file, and 3022, 3023, 3032 and 3033 stop playback through
            // MediaErrorReturn. Other numbers are ignored.
            switch (arg.Cmd)
            {
                case 1000:
                    ResponseXml(arg);
                    break;
                case 1001:
                    NotifyChangedXml(arg);
                    break;
                case 3022:
                case 3023:
                case 3032:
                case 3033:
                    MediaErrorReturn(arg);
                    break;
            }
        }

        #region 카메라 목록을 보여줌.

        void netCmd_Event_CameraInfo(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafenetCmd_Event_CameraInfo method = new SafenetCmd_Event_CameraInfo(netCmd_Event_CameraInfo);
                this.Invoke(method, new object[] { sender, e });
                return;
            }

            // Builds placeholder cameras named Camera1..CameraN and numbered 1..N from the
            // reported maximum. It then reuses the selection rule of LoadCameraInfo, calls
            // Initialize again, and binds the selected camera to the display's window handle.
            CameraInfoEventArgs cargs = (CameraInfoEventArgs)e;

            if (cameras == null)
            {
                cameras = new List<Camera>();
            }

            cameras.Clear();
            for (int i = 0; i < cargs.MaxCamera; i++)
            {
                Camera cam = new Camera();
                cam.Name = string.Format("Camera{0}", i + 1);
                cam.No = i + 1;
                cameras.Add(cam);
            }

            SelectedCamera = GetCameraByNo(this.selCameraNo);
            if (SelectedCamera == null)
            {
                SelectedCamera = cameras[0];
            }
            foreach (Camera camera in cameras)
            {
                cbCameraList.Items.Add(camera.Name);
            }
            if (SelectedCamera != null)
            {
                cbCameraList.SelectedItem = SelectedCamera.Name;
            }
            Initialize();
            SelectedCamera.HWnd = one.GetSafeDiplayHandle();
        }

        private void MediaErrorReturn(EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafeMediaErrorReturn method = new SafeMediaErrorReturn(MediaErrorReturn);
                this.Invoke(method, new object[] { e });
                return;
            }
            // Releases the display's wait for incoming data before stopping playback.
            if (one != null)
            {
                one.SetReceiveDataEvent();
            }
            Play(false);
        }

        private void ResponseXml(NetCmdEventArgs cargs)
        {
            // The requested name is resolved under the per-server cache folder and must stay
            // inside it. For example, "..\other.xml" resolves outside the folder, is logged and is
            // not written. Otherwise the packet text replaces the file.
            string baseDir = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", Server_IP + "_" + Server_LivePort) + Path.DirectorySeparatorChar);
            string strPath = Path.GetFullPath(Path.Combine(baseDir, requestXml));
            if (!strPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                DebugView.Out("ResponseXml : invalid file name " + requestXml);
                return;
            }

			using (System.IO.StreamWriter writer = new System.IO.StreamWriter(strPath)) {
				writer.Write(cargs.strPacket);
			}

            // A new device.xml reloads the camera list, then runs Initialize again.
            if (requestXml.Equals("device.xml"))
            {
                LoadCameraInfo();

                // 간헐적으로 카메라 이름/그룹이름이 설정되지 않는 경우 해결을 위해 재호출
                Initialize();
            }
        }

        private void NotifyChangedXml(NetCmdEventArgs cargs)
        {
            // Remembers the changed file name and asks the relay for its contents with the "1000"
            // prefix. The reply returns as command 1000 and is stored by ResponseXml under this
            // name.
            requestXml = cargs.strPacket;
            netCmd.Send_RelayCommand("1000" + requestXml);
        }
        #endregion

        #region

        /// <summary>
        /// 카메라 이름으로 해당 카메라의 정보를 얻음
        /// </summary>
        private Camera GetCamera(List<Camera> cameras, string cname)
        {
            // Linear search by display name; returns the first match, or null for a null or empty
            // list or a null name.
            if (cameras == null || cameras.Count == 0 || cname == null)
            {
                return null;
            }
            foreach (Camera cam in cameras)
            {
                if (cam.Name == cname)
                {
                    return cam;
                }
            }
            return null;
        }

        #endregion

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The window title comes from the assembly name and version.
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            Version ver = myAssembly.GetName().Version;
            this.Text = myAssembly.GetName().Name + " Ver." + ver.ToString();

            m_WaitProcess = new ManualResetEvent(false);
            this.UpdateLanguage();
            this.LoadSkins();

            monthCalendar1.Header.TextColor = Color.Black;
			// Start hours 0..23 and end hours 1..24. Setting both to the current hour's index
			// gives a one-hour range; for example, at 14 o'clock the start shows 14 and the end
			// 15.
			for (int h = 0; h < 24; h++)
			{
				cbEventStart.Items.Add(h);
				cbEventEnd.Items.Add(h + 1);
			}
            cbEventStart.SelectedIndex = DateTime.Now.Hour;
            cbEventEnd.SelectedIndex = DateTime.Now.Hour;

			// Time bar clicks and drags all lead to SeekTimeBar.
			timeBar1.setModeOneChannel();
			timeBar1.Event_panelCursorMouseClick += new EventHandler(timeBar_panelCursorMouseClick);
			timeBar1.Event_panelAxisMouseClick += new EventHandler(timeBar_panelAxisMouseClick);
            timeBar1.Event_panelCursorMouseDrag += new EventHandler(timeBar_panelCursorMouseDrag);
			timeBar1.rangeControl(true); // 00시부터 시작하도록....
						
            initToolTip();

			// 오디오 초기화
			AUDIO.InitAudio(1, 8000, 16);

			// Starts the audio thread after the audio device is set up with the parameters above;
			// AudioWaitForStop and AUDIO.FreeAudio undo this in MainForm_Closing.
			AudioStart();

			// Company 1000 enables back play and slow play, larger ids disable them, and id 0
			// keeps the designer state.
			if (netCmd.Server_COMPANYID == 1000)
			{
				btnBackPlay.Enabled = true;
				btnSlow.Enabled = true;
			}
			else if (netCmd.Server_COMPANYID > 1000)
			{
				btnBackPlay.Enabled = false;
				btnSlow.Enabled = false;
			}

            try
            {
                // Ends the splash loop; the short sleep lets the splash thread close its form.
                splahDone = true;
                Thread.Sleep(100);
                splashThread = null;
            }
            catch( Exception ex) {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

		private void UpdateLanguage() {
			ResourceManager res = m_ResourceManager;
			// Labels read from the Lang resources, so the current UI culture picks the language.
			this.lbCameraSelect.Text = "     " + res.GetString("LB_CAMERA_SEL");
			tabPage1.Text = res.GetString("TAB_CALENDAR");
			tabPage2.Text = res.GetString("TAB_BOOKMARK");
			tabPage3.Text = res.GetString("TAB_EVENT");
			lbHourRange.Text = res.GetString("LB_HOURRANGE");
			
			colHBookMarkComment.Text = res.GetString("BM_COL1");
			colHCamera.Text = res.GetString("BM_COL2");
			colHBookMarkTime.Text = res.GetString("BM_COL3");

			tsmGo.Text = res.GetString("BM_GO");
			tsmDel.Text = res.GetString("BM_DEL");
			tsmDeleteAll.Text = res.GetString("BM_DEL_ALL");
			btnBookmarkDel.Text = res.GetString("BM_DEL");
			btnBookmarkGo.Text = res.GetString("BM_GO");
			

		}

		private void LoadSkins() {
			// One try covers all images, so the first missing file also skips the buttons after
			// it.
			try {
				btnBackPlay.Image = Image.FromFile(SKINSPATH + "btnBack.Image.png");
				btnFast.Image = Image.FromFile(SKINSPATH + "btnFast.Image.png");
				btnNext.Image = Image.FromFile(SKINSPATH + "btnNext.Image.png");
				btnPlay.Image = Image.FromFile(SKINSPATH + "btnPlay.Image.png");
				btnSlow.Image = Image.FromFile(SKINSPATH + "btnSlow.Image.png");
			}
			catch(Exception ex) {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
		}

		/// <summary>
		/// 오디오 시작
		/// </summary>
		public void AudioStart() {
			// A fresh SyncEvents object is made on every call, while the thread starts only when
			// none is running.
			this._audioEvents = new SyncEvents();

			if (this.threadAudio == null) {
				threadAudio = new Thread(AudioThread);
				threadAudio.Start();
			}
		}

		/// <summary>
		/// 오디오 종료
		/// </summary>
		public void AudioWaitForStop() {
			// Signals exit and joins the thread, so no playback call can run after
			// MainForm_Closing frees the audio device.
			this._audioEvents.ExitThreadEvent.Set();
			if (threadAudio != null) {
				threadAudio.Join();
				threadAudio = null;
			}
		}

		/// <summary>
		/// AudioBuffer collects incoming bytes. When it cannot take the next chunk, its contents
		/// move to AudioPlayBuffer, the filled length goes to AudioPlayBufferOffset, and the audio
		/// thread is signalled.
		/// </summary>
		private byte[] AudioBuffer = null;
		private byte[] AudioPlayBuffer = null;
		private int AudioOffset = 0;
		private int AudioPlayBufferOffset = 0;
		private int AudioBufferSize = 6400;

		private SyncEvents _audioEvents;
		private Thread threadAudio;

		/// <summary>
		/// AudioThread
		/// </summary>
		unsafe public void AudioThread() {
			// Checks for exit every 5 ms. When input is signalled, it plays the filled part of
			// AudioPlayBuffer; fixed pins the array so the garbage collector cannot move it during
			// the unmanaged call.
			try {
				while (!this._audioEvents.ExitThreadEvent.WaitOne(5)) {
					if (_audioEvents.InputEvent.WaitOne(0)) {
						fixed (byte* pbtAudioBuffer = &AudioPlayBuffer[0]) {
							AUDIO.Play(pbtAudioBuffer, AudioPlayBufferOffset);
							AudioPlayBufferOffset = 0;
						}
						_audioEvents.InputEvent.Reset();
					}
				}
			}
			catch (Exception exx) {
                DebugView.Out(exx.Message + Environment.NewLine + exx.StackTrace);
            }
			finally {
				DebugView.Out(string.Format("AudioThread....End..."));
			}
		}

		public void PlayAudio(byte[] Buffer, int nSize, int startOffset, int nCompanyID) {
			// Buffer size follows the company id: 9600 bytes for 4000 and 6400 for 0, 1000, 2000
			// and 3000. A size change drops anything buffered. Other ids keep the current size.
			if (nCompanyID == 4000) {// 256X1 샘플링
				if (this.AudioBufferSize != 9600) {
					this.AudioBuffer = null;
					this.AudioPlayBufferOffset = 0;
					this.AudioOffset = 0;
					this.AudioBufferSize = 9600;
				}
			}
			else if (nCompanyID == 0 || nCompanyID == 1000 || nCompanyID == 2000)	// 기존 DVR은 tp5039 기준으로 256x3 샘플링
			{
				if (this.AudioBufferSize != 6400) {
					this.AudioBuffer = null;
					this.AudioPlayBufferOffset = 0;
					this.AudioOffset = 0;
					this.AudioBufferSize = 6400;
				}
			}																
			else if (nCompanyID == 3000	&& this.AudioBufferSize != 6400)	// 웹에서 이벤트 백업시에는 아이폰 서버에서 256x3 국내 샘플링에 맞춰 보내옴
			{
				// 256x3 경우 6400
				this.AudioBuffer = null;
				this.AudioPlayBufferOffset = 0;
				this.AudioOffset = 0;
				this.AudioBufferSize = 6400;
			}

			if (this.AudioBuffer == null)
				this.AudioBuffer = new byte[AudioBufferSize];

			if (this.AudioPlayBuffer == null)
				this.AudioPlayBuffer = new byte[AudioBufferSize];

			// Flushes before an overflowing copy. For example, with 6400 bytes and 640-byte
			// chunks, ten chunks fill the buffer; the eleventh triggers playback of 6400 bytes and
			// is then copied to offset 0.
			if ((this.AudioOffset + nSize) > AudioBufferSize) {
				this.AudioPlayBufferOffset = this.AudioOffset;
				Array.Copy(this.AudioBuffer, 0, this.AudioPlayBuffer, 0, this.AudioBuffer.Length);
				this.AudioOffset = 0;

				this._audioEvents.InputEvent.Set();
			}

			System.Array.Copy(Buffer, startOffset, AudioBuffer, this.AudioOffset, nSize);
			this.AudioOffset += nSize;
		}

        private void Initialize()
        {
            // Marshals to the UI thread, because it can be reached from ResponseXml and
            // netCmd_Event_CameraInfo.
            if (this.InvokeRequired)
            {
                SafeInitialize method = new SafeInitialize(Initialize);
                this.Invoke(method, new object[] { });
                return;
            }

            if (!bRemote)
            {
                // Local mode continues only when NvrFS.Open returns 1. Otherwise it returns before
                // the timers start and before bookmarks are loaded.
                if (NvrFS.Open(1) == 1)
                {
                    // 카메라별로 OPEN 함
                    FS_CameraAllOpen();
                }
                else
                {
                    return;
                }

                CreateDisplayWnd();

                GetMonthInfo(DateTime.Now.Year, DateTime.Now.Month);

                SetCameras(this.cameras);
            }
            else
            {
                CreateDisplayWnd();
                SetCameras(this.cameras);
            }

            // Removing each handler before adding it keeps repeated Initialize calls from
            // attaching a second copy.
            timer_1sec.Tick -= new EventHandler(timer_1sec_Tick);
            timer_1sec.Tick += new EventHandler(timer_1sec_Tick);
            timer_1sec.Interval = 1000;
            timer_1sec.Start();

            timer_100ms.Tick -= new EventHandler(timer_100ms_Tick);
            timer_100ms.Tick += new EventHandler(timer_100ms_Tick);
            timer_100ms.Interval = 100;
            timer_100ms.Start();

            InitBookmarkList();

            
            bInitLoad = true;
        }

        void timer_100ms_Tick(object sender, EventArgs e)
        {
            if (one != null)
            {
                // Forwards the 100 ms tick to the display control.
                one.timer_100ms_Tick();
            }
        }

        private void InitLoadCalendar(bool bReOpenCamera)
        {
            // Switches playback to the camera chosen in the combo. It stops play, clears the time
            // bar and display, closes the old camera on servers with id 1000 and up, and binds the
            // new camera to the display with a save frame rate of 1.
            if (SelectedCamera == null)
            {
                return;
            }
            this.Cursor = Cursors.WaitCursor;
            monthCalendar1.Enabled = false;

            Play(false);

            one.NoVideoDraw();
            timeBar1.clearAll();

            timeBar1.DispRange24Hours();
            if (netCmd.Server_COMPANYID >= 1000){
                netFS.CloseCamera(SelectedCamera);
            }
            SelectedCamera = GetCamera(cameras, cbCameraList.SelectedItem.ToString());
            SelectedCamera.HWnd = one.GetSafeDiplayHandle();
            one.SetCamera(SelectedCamera);
			one.SaveFrameRate = 1;

            // selDay 0 means no day has been chosen yet, so the active calendar month and today's
            // day number are used.
            if (selDay == 0) {
                selYear = monthCalendar1.ActiveMonth.Year;
                selMonth = monthCalendar1.ActiveMonth.Month;
                selDay = DateTime.Now.Day;
            }

            if (selDay > 0 && selDay <= 31)
            {
                
                // Local mode reads the day's hours and seeks at once. Remote mode opens the
                // camera, and if that succeeded requests the month and selects the day; selecting
                // raises monthCalendar1_DaySelected, which requests the 1-day minutes info.
                if (!bRemote)
                {
                    DateTime dt = new DateTime(selYear, selMonth, selDay);

                    FS_ReadHourInfo(dt);
                    timeBar1.setTimeIndex((uint)(this.SearchDate.Hour * 60 + this.SearchDate.Minute));
                    this.SeekTimeBar(this.SearchDate.Hour, this.SearchDate.Minute, 0, true);
                }
                else
                {
                    if (!bReOpenCamera)
                    {
                        netFS.OpenCamera(SelectedCamera);
                    }
                    else
                    {
                        netFS.ReOpenCamera(SelectedCamera);
                    }

                    if (SelectedCamera.OpenCamera)
                    {
                        GetMonthInfo(selYear, selMonth);
                        DateTime dt = new DateTime(selYear, selMonth, selDay);

                        monthCalendar1.ClearSelection();
                        monthCalendar1.SelectDate(dt);
                    }
                }
            }

            monthCalendar1.Enabled = true;
            this.Cursor = Cursors.Arrow;
        }

        void timer_1sec_Tick(object sender, EventArgs e)
        {
            if (bNowClosing)
            {
                return;
            }

            DateTime dtm;
            // Reference clock: the display's base time for company ids of 1000 and up, otherwise
            // the PC clock.
            if (netCmd != null && netCmd.Server_COMPANYID >= 1000)
            {
                dtm = one.BaseDT;
            }
            else
            {
                dtm = DateTime.Now;
            }

            bool bChanged = false;
            lock (this)
            {
                // While playing, if no frame time arrived during the last second and the clock has
                // passed the display's seek time, the base time is pulled back to the seek time.
                // The counter then starts over.
                if (bPlaying)
                {
                    if (nReadEventCount == 0)
                    {
                        
                        if( one.CameaName != null && one.IsPlay() &&
                                dtm.CompareTo(one.SeekDT) > 0)
                        {
                            dtm = one.SeekDT;
                            bChanged = true;
                        }

                        if (bChanged)
                        {
                            one.BaseDT = dtm;
                            DebugView.Out(string.Format("<<<<  Move SeekTime {0:T} >>>>>>", dtm));
                            Application.DoEvents();
                        }
                    }
                    nReadEventCount = 0;
                }
            }

            if (bInitLoad)
            {
                bInitLoad = false;
                // With no socket yet, the relay connection is started and the tick waits up to
                // MAX_DELAY_TIME for netCmd_Event_Connected to set m_WaitProcess. Once connected,
                // all channels are selected, NetFS is opened, and company 0 queues a camera
                // reload.
                if (netCmd.SockIdx == -1)
                {
                    m_WaitProcess.Reset();
                    netCmd.Init_RelayMedia();
                    WaitForMilisecond(MAX_DELAY_TIME);
                }
                if (bConnected)
                {
                    this.Cursor = Cursors.WaitCursor;
                    MediaRS.SendSelectChannel(netCmd.SockIdx, 0xFFFFFFFF);
                    if (netCmd.SockIdx != -1)
                    {
                        netFS.Open();
                    }
                    this.Cursor = Cursors.Arrow;


                    if (netCmd.Server_COMPANYID == 0)
                    {
                        bChangedCameraList = true;
                    }
                }
            }
            if (bCheckSelectDay)
            {
                if (this.SearchDate.Day != this.selDay)
                {
                    bSeekFistPosition = true;
                    this.SearchDate = new DateTime(this.SearchDate.Year, this.SearchDate.Month, this.selDay);
                    this.netFS.Request1DayMinutesInfo((int)SelectedCamera.No, this.SearchDate.Year, this.SearchDate.Month, this.selDay);
                }
                bCheckSelectDay = false;
            }
			
            // Camera changes from cbCameraList_SelectedIndexChanged are carried out here, one tick
            // later, with the camera reopened.
            if ((bChangedCameraList))
            {
                bChangedCameraList = false;
                InitLoadCalendar(true);
            }


            // Remote only: when the countdown reaches zero while disconnected, both timers stop, a
            // message is shown and the application exits.
            if ( bRemote && ConnectionStatusCount-- == 0 && !bConnected)
            {
                try
                {
                    timer_1sec.Stop();
                    timer_100ms.Stop();

                    string MESSAGE = m_ResourceManager.GetString("MSG_3");
                    DebugView.Out(MESSAGE);
                    TopMostMessageBox.Show(MESSAGE);
                    System.Windows.Forms.Application.Exit();
                    return;
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }

            // A day rollover seen in one_Event_ReadDataTime becomes m_bForcePlay, which the next
            // 1-day minutes reply consumes to resume playing.
            if (m_bNextDayProcess)
            {
                m_bNextDayProcess = false;
                m_bForcePlay = true;
            }

			// 1초에 한 번 실행됨
			if (0 == m_bRequest1DayInfo--) {
				// EnableAllCtrl also disarms this countdown by setting it to -1.
				EnableAllCtrl(true);
			}

		}

		/// <summary>
		/// m_WaitProcess 신호를 지정한 시간까지 기다림
		/// </summary>
		/// <param name="nMilisecond">천분의 1초</param>
		public void WaitForMilisecond(int nMilisecond) {
			// Waits in 10 ms slices while pumping messages; for example, 10000 ms gives at most
			// 1000 slices. It returns early once m_WaitProcess is set but does not report which
			// case happened, so callers reset the event beforehand.
			int nTimeout = nMilisecond / 10;
			int i = 0;
			while ((i++ < nTimeout) && !m_WaitProcess.WaitOne(10)) {
				Application.DoEvents();
			}
		}

		/// <summary>
		/// 타임바 커서를 마우스로 드래그할 때
		/// 
		/// 타임라인블록은 SeekTimeBar가 처리함
		/// </summary>
		private void timeBar_panelCursorMouseDrag(object sender, EventArgs e) {
			// The time index counts minutes from midnight; for example, 615 becomes 10:15 and the
			// seek starts at second 0.
			int idx = (int)timeBar1.getTimeIndex();
			int hour = idx / 60;
			int min = idx % 60;
			this.SeekTimeBar(hour, min, 0, true);
		}

        private void timeBar_panelAxisMouseClick(object sender, EventArgs e)
        {
            int idx = (int)timeBar1.getTimeIndex();
            int hour = idx / 60;
            int min = idx % 60;
            this.SeekTimeBar(hour, min, 0, true);
        }

		private void timeBar_panelCursorMouseClick(object sender, EventArgs e)
		{
			int idx = (int)timeBar1.getTimeIndex();
			int hour = idx / 60;
			int min = idx % 60;
			this.SeekTimeBar(hour, min, 0, true);
		}

		bool m_bNextDayProcess = false;
        bool m_bForcePlay = false;

        /// <summary>
        /// 녹화 시각이 아니면 이전 값으로 보정함.
        /// 중복 시각이면 선택하는 창을 띄워줌.
        /// </summary>
        /// <param name="hour"></param>
        /// <param name="minute"></param>
        /// <param name="second"></param>
        /// <param name="bStop"></param>
		int m_PrevPos = 0;

        /// <summary>
        /// Re-entry guard for SeekTimeBar, whose message pumping and message box can deliver
        /// another click or drag mid-seek. Calls arriving while it is set are dropped.
        /// </summary>
        public volatile bool m_bIngoreSeek = false;

		private void SeekTimeBar(int hour, int minute, int second, bool bStop)
		{
            Console.WriteLine("SeekTimeBar Enter...................");

			// Stops playback first when asked. An unrecorded minute puts the cursor back on
			// m_PrevPos, the last accepted minute, and returns before the guard is taken.
			if (bStop)
			{
				Play(false);
            }

            if (SelectedCamera == null)
            {
                return;
            }

            one.ShowPanomorphCtrl(false);

			int nTimeValue = hour * 60 + minute;
			if (!IsRecordTime(nTimeValue))
			{
				timeBar1.setTimeIndex((uint)m_PrevPos);
				return;
			}

            if (m_bIngoreSeek)
            {
                DebugView.Out("IgoreSeekTimebar..............");
                return;
            }

            m_bIngoreSeek = true;

			m_PrevPos = nTimeValue;
			timeBar1.setTimeIndex((uint)nTimeValue);
            // Builds the target from SearchDate's date and the given time of day, so SearchDate
            // must already hold the day being viewed.
            DateTime dt = new DateTime(SearchDate.Year, SearchDate.Month, SearchDate.Day, hour, minute, second);

            if (!bRemote)
            {
                this.Cursor = Cursors.WaitCursor;
                if (one != null)
                {
                    // Local mode reads directly at the target time. Remote mode asks about
                    // overlapping recordings when the minute carries that flag, resets speed to
                    // x1, requests data from SearchDate and starts playing.
                    one.FS_ReadData(dt);
                }
                Application.DoEvents();
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                SearchDate = dt;
                if (IsOverlapTime(dt))
                {
                    DialogResult decision = TopMostMessageBox.Show(m_ResourceManager.GetString("MSG7"), m_ResourceManager.GetString("MSG8"), MessageBoxButtons.YesNo);
                    // Answering Yes sends the request with OverlapTime false; No sets it true.
                    if (decision == DialogResult.Yes)
                    {
                        netFS.OverlapTime = false;
                    }
                    else
                    {
                        netFS.OverlapTime = true;
                    }
                }
                else
                {
                    netFS.OverlapTime = false;
                }

                one.bDualDecoding = true;
                idxPlaySpeed = 4;
                one.PBInterval = arPlaySpeed[idxPlaySpeed];
                one.bOnlyIntra = false;
                one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];

                netFS.RequestData((int)SelectedCamera.No, SearchDate);
                Play(true);
                one.ClearBackGround();
                this.Refresh();

                System.Console.WriteLine("SeekTimeBar leave...................");
            }


            m_bIngoreSeek = false;
		}

        private bool IsOverlapTime(DateTime dtSeek)
        {
            // A minute counts as overlapping when its time bar flag has bit 0x40 set.
            int flag = timeBar1.getCameraEvent(0, dtSeek.Hour * 60 + dtSeek.Minute);
            if ((flag & 0x40) > 0)
            {
                return true;
            }

            return false;
        }

		public bool IsRecordTime(int nTime)
		{
			int flag = 0;
			// Only a positive flag from the time bar counts as recorded; zero or negative does
			// not.
			flag = timeBar1.getCameraEvent(0, nTime);
			if (flag <= 0)
			{
				return false;
			}
			return true;
        }

        #region Event Handling Methods

        #region Panel Display Handling

        private void CreateDisplayWnd()
        {
            // Creates the display only once; later calls return at once. Its height fills the gap
            // between panel1 and panel2, less a 10-pixel margin.
            if (one != null)
            {
                return;
            }
            one = new SearchOne();
            one.SetCamera(SelectedCamera);
            one.D3D = 0;

            if (SelectedCamera != null)
            {
                one.SetTitle(SelectedCamera.Name + "-" + SelectedCamera.Ip);
            }
            one.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
            one.Width = this.splitContainer1.Panel1.ClientSize.Width - 10;
            one.Height = this.panel2.Location.Y - (this.panel1.Location.Y + panel1.Height) - 10;
            one.Location = new Point(6, 36);
            this.splitContainer1.Panel1.Controls.Add(one);
            one.Event_ReadDataTime += new EventHandler(one_Event_ReadDataTime);
            one.Event_AVIBackupDone += new EventHandler(one_Event_AVIBackupDone);
            one.MouseDoubleClick += new MouseEventHandler(one_MouseDoubleClick);
            one.SetNetCmd(netCmd, netFS);
        }


        void one_Event_AVIBackupDone(object sender, EventArgs e)
        {
            // Marshals to the UI thread, then shows the path passed as the sender.
            if (this.InvokeRequired)
            {
                one_Event_AVIBackupDoneSafe method = new one_Event_AVIBackupDoneSafe(one_Event_AVIBackupDone);
                this.Invoke(method, new object[] { sender, e });
                return;
            }
            TopMostMessageBox.Show("AVI Path : " + (string)sender, "AVI Backup", MessageBoxButtons.OK);
        }

        void one_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }

        void one_Event_ReadDataTime(object sender, EventArgs e)
        {
            // The sender is the time of the frame just read. A change of day reloads the hour info
            // in local mode, or sets the rollover flags in remote mode. The cursor moves only when
            // the minute differs from the one shown.
            nReadEventCount++;
            lock (this)
            {
                ReadTime = (DateTime)sender;
                int timeValue = ReadTime.Hour * 60 + ReadTime.Minute;
                if (SeekTime.Year == 1)
                {
                    SeekTime = ReadTime;
                }

                if (ReadTime.Day != SeekTime.Day)
                {
                    if (!bRemote)
                    {
                        FS_ReadHourInfo(ReadTime);
                    }
                    else
                    {
                        bSeekFistPosition = false;
                        m_bNextDayProcess = true;
                    }
                    DebugView.Out(string.Format("Change Day===>{0:T}", ReadTime));
                }

                if ((int)timeBar1.getTimeIndex() != timeValue)
                {
                    this.SeekTime = this.ReadTime;
                    timeBar1.setTimeIndex((uint)(SeekTime.Hour * 60 + SeekTime.Minute));
                }
            }
        }

        #endregion

        #region FrameSever Handling Methods
        private void FS_CameraAllOpen()
        {
            if (cameras == null)
            {
                return;
            }
            foreach (Camera cam in cameras)
            {
                char[] Clist = null;
                // Camera numbers go to NvrFS as two ASCII characters; for example, camera 3
                // becomes "03", that is {'0','3'}.
                byte[] chList = System.Text.Encoding.Unicode.GetBytes(cam.No.ToString("00"));
                byte[] kssCh = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.ASCII, chList);
                Clist = new char[System.Text.Encoding.ASCII.GetCharCount(kssCh, 0, kssCh.Length)];
                System.Text.Encoding.ASCII.GetChars(kssCh, 0, kssCh.Length, Clist, 0);

                NvrFS.CameraOpen(Clist);
                chList = null;
                kssCh = null;
                Clist = null;
            }

        } // End of FS_CameraAllOpen

        /// <summary>
        /// 1시간 단위 정보 얻기
        /// </summary>
        /// <param name="dt"></param>
        private void FS_ReadHourInfo(DateTime dt)
        {
            // Fills a 1440-minute map. Read_Hour gives 24 flags; for each hour marked 1,
            // Read_Minute's 60 flags are copied to offset hour*60. Any nonzero result from
            // Read_Hour leaves the time bar cleared.
            if (SelectedCamera == null)
            {
                return;
            }

            byte[] Hour = new byte[1 * 24];
            byte[] Minute = new byte[1 * 60];
            byte[] MinuteAll = new byte[1 * 60 * 24];
            int i, minuteFirst = 0;
            int nDay = 0;

            timeBar1.clearAll();
            int firstpos = -1;

            Console.WriteLine("checked Camera {0}-{1}", SelectedCamera.Name, SelectedCamera.No);

            char[] Clist = null;
            byte[] chList = System.Text.Encoding.Unicode.GetBytes(SelectedCamera.No.ToString("00"));
            byte[] kssCh = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.ASCII, chList);
            Clist = new char[System.Text.Encoding.ASCII.GetCharCount(kssCh, 0, kssCh.Length)];
            System.Text.Encoding.ASCII.GetChars(kssCh, 0, kssCh.Length, Clist, 0);

            // 선택한 날(년 월 일) 있는지 확인
            if (NvrFS.Read_Hour(Clist, dt.Year, dt.Month, dt.Day, Hour) != 0)
            {
                return;
            }

            for (i=0; i < Hour.Length; i++)
            {
                if (Hour[i] == 1)
                {
                    if (firstpos == -1)
                    {
                        firstpos = i;
                    }

					// 해당 시간(년 월 일 시)이 있는지 확인
                    if (NvrFS.Read_Minute(Clist, dt.Year, dt.Month, dt.Day, i, nDay, Minute) == 0)
                    {
                        if (firstpos == i)
                        {
                            int j;
                            for (j = 0; j < Minute.Length; j++)
                            {
                                if (Minute[j] == 1)
                                {
                                    minuteFirst = j;
                                    break;
                                }
                            }
                        }

                        Array.Copy(Minute, 0, MinuteAll, i * 60, Minute.Length);
                    }
                }
            } // for

            if (firstpos < 0)
            {
                firstpos = 0;
            }

            // SearchDate moves to the first recorded minute; for example, a first hour of 7 with
            // its first minute 12 gives 07:12:00 on that day. A day with no hours uses midnight.
            this.SearchDate = new DateTime(dt.Year, dt.Month, dt.Day, firstpos, minuteFirst,0);
            timeBar1.initChannel(0, SelectedCamera.Name, true, MinuteAll);

            Array.Clear(MinuteAll, 0, 24 * 60);
            Hour = null;
            Minute = null;
            MinuteAll = null;
        } // FS_ReadHourInfo()

        #endregion

        #endregion

        private void btnExpand_Click(object sender, EventArgs e)
        {
            bExpaned = !bExpaned;
            if (bExpaned)
            {
                splitContainer1.Panel2Collapsed = false;
                btnExpand.Text = "<";
            }
            else
            {
                splitContainer1.Panel2Collapsed = true;
                // When collapsed, the video side is sized to the window width minus 400 pixels.
                splitContainer1.SplitterDistance = this.Width - 400;
                btnExpand.Text = ">";
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Shutdown order matters: the event download is cancelled, bNowClosing blocks Play,
            // the tick and late event records, the timers stop, and playback and the display halt.
            // The audio thread is joined before the device is freed, and only then are connections
            // closed.
            if (SelectedCamera != null && netFS != null)
            {
                netFS.RequestEventCancel(SelectedCamera.No);
            }
            bNowClosing = true;
            one?.ShowPanomorphCtrl(false);
            Application.DoEvents();
            Thread.Sleep(10);

            timer_1sec.Stop();
            timer_100ms.Stop();

            Play(false);
            if (netCmd.Server_COMPANYID >= 1000 && bConnected)
            {
                SendPlayCtrl(PLAYCTRL.STOP, idxPlaySpeed);
            }

            if (one != null)
            {
                one.WaitForStop();
            }

            AudioWaitForStop();

            // Bookmarks are saved when any exist; otherwise the saved file is deleted.
            BookMarkXml bookmarkXml = new BookMarkXml();
            bookmarkXml.Init(Server_IP, Server_LivePort);
            if (BookmarkList != null && BookmarkList.Count > 0)
            {
                bookmarkXml.SaveBookMarkList(BookmarkList);
            }
            else
            {
                bookmarkXml.DeleteFile();
            }

            AUDIO.FreeAudio();
            DebugView.Out("InstantPlayer : MainForm_FormClosing 1 ");

            // Servers with id 1000 and up close the camera, NetFS and relay, then return before
            // the remote and local branches below.
            if (netCmd.Server_COMPANYID >= 1000)
            {
                netFS.CloseCamera(SelectedCamera);
                netFS.Close();
                Application.DoEvents();
                netCmd.Close_RelayMedia();
                DebugView.Out("InstantPlayer : MainForm_FormClosing DVR END ");
                Thread.Sleep(100);
                return;
            }

            if (bRemote)
            {
                if (netCmd != null && netCmd.SockIdx != -1 && SelectedCamera != null)
                {
                    netFS.CloseCamera(SelectedCamera);
                    Application.DoEvents();
                    Thread.Sleep(50);
                    Application.DoEvents();
                    netFS.Close();
                    Application.DoEvents();
                    Thread.Sleep(50);
                    Application.DoEvents();
                    netCmd.Close_RelayMedia();
                    netCmd = null;
                }
            }
            else
            {
                NvrFS.Close();
            }
        }

        #region 카메라 목록 변경시 처리하는 부분

        /// <summary>
        /// 카메라리스트 변경시 호출
        /// </summary>
        /// <param name="cameras"></param>
        public void SetCameras(List<Camera> cameras)
        {
            // Only replaces the list reference; combo items and the selection are left unchanged.
            this.cameras = cameras;
        } // SeCameras()

        #endregion

        /// <summary>
        /// 달력
        /// </summary>
        private void InitCalendar()
        {
            // Hooks the calendar handlers and opens the calendar on the current month.
            monthCalendar1.DaySelected += new Pabo.Calendar.DaySelectedEventHandler(monthCalendar1_DaySelected);
            monthCalendar1.MonthChanged += new Pabo.Calendar.MonthChangedEventHandler(monthCalendar1_MonthChanged);
            // 초기 날자로 현재 년월 사용
            monthCalendar1.ActiveMonth.Year = DateTime.Now.Year;
            monthCalendar1.ActiveMonth.Month = DateTime.Now.Month;
        }


        void monthCalendar1_MonthChanged(object sender, Pabo.Calendar.MonthChangedEventArgs e)
        {
            // Skips the request when the calendar moves to the month already selected, such as
            // when InitLoadCalendar selects a date.
            if (this.selYear == e.Year && selMonth == e.Month)
            {
                return;
            }
            GetMonthInfo(e.Year, e.Month);
        }

        void monthCalendar1_DaySelected(object sender, Pabo.Calendar.DaySelectedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafemonthCalendar1_DaySelected method = new SafemonthCalendar1_DaySelected(monthCalendar1_DaySelected);
                this.Invoke(method, new object[] { sender, e });
                return;
            }
            // Local mode reads the chosen day and seeks to its first recorded minute. Remote mode
            // disables the controls, arms the 15-second re-enable countdown and requests that
            // day's minutes.
            if (!bRemote)
            {
                Play(false);
                this.Cursor = Cursors.WaitCursor;
                DateTime dt = DateTime.Parse(e.Days[0]);
                FS_ReadHourInfo(dt);
                selYear = dt.Year;
                selMonth = dt.Month;
                selDay = dt.Day;
                this.Cursor = Cursors.Arrow;
                SeekTimeBar(this.SearchDate.Hour, this.SearchDate.Minute, 0, true);
            }
            else
            {
				m_bRequest1DayInfo = 15;	// 15초 이내에 이벤트 응답이 오지 않을 경우에는 다시 인터페이스 활성화
				EnableAllCtrl( false );

                SearchDate = DateTime.Parse(e.Days[0]);
                DebugView.Out("monthCalendar1_DaySelected :" + SearchDate.Day);

                Request1DayInfo(SearchDate);
            }

        }

        private void Request1DayInfo(DateTime dtSeek)
        {
            if (netCmd == null)
            {
                return;
            }
            // Stops local playback and, on servers with id 1000 and up, server playback before
            // asking for another day.
            Play(false);
            if (netCmd.Server_COMPANYID >= 1000)
            {
                SendPlayCtrl(PLAYCTRL.STOP, idxPlaySpeed);
            }
            this.Cursor = Cursors.WaitCursor;
            selYear = dtSeek.Year;
            selMonth = dtSeek.Month;
            // The jump to the first recorded minute is re-armed only when no bookmark or event
            // jump is pending and the day actually changes.
            if (curBookMark == null && curEvent == null && selDay != dtSeek.Day)
            {
                bSeekFistPosition = true; //Book 을 직접 클릭하지 않는 경우, 먼저 시작위치로 이동한다.
            }
            selDay = dtSeek.Day;
            netFS.Request1DayMinutesInfo((int)SelectedCamera.No, dtSeek.Year, dtSeek.Month, dtSeek.Day);
            // SeekTime anchors the day comparison in one_Event_ReadDataTime.
            SeekTime = dtSeek;
            this.Cursor = Cursors.Arrow;
        }

        #region 재생 관련 처리
        /// <summary>
        /// 큰 화면에 출력
        /// </summary>
        /// <param name="enable"></param>
        public void Play(bool enable)
        {
            // Ignored once closing has started. The lock keeps the flag and the display's play
            // state changing together with the one-second tick's check.
            if (bNowClosing)
            {
                return;
            }
            lock (this) // 이 영역에는 한 명의 쓰레드만 접속함
            {
                bPlaying = enable;
				one.StartPlay( enable );
				DebugView.Out("Play : " + enable.ToString());
			}

            // The button images show which direction is playing: the playing button shows the stop
            // image.
            if (!bPlaying)
            {
                btnPlay.Image = Image.FromFile(SKINSPATH + "btnPlay.Image.png");
                btnBackPlay.Image = Image.FromFile(SKINSPATH + "btnBackPlay.Image.png");
            }
            else
            {
                if (one.BackPlay)
                {
                    btnPlay.Image = Image.FromFile(SKINSPATH + "btnPlay.Image.png");
                    btnBackPlay.Image = Image.FromFile(SKINSPATH + "btnStop.Image.png");
                }
                else
                {
                    btnBackPlay.Image = Image.FromFile(SKINSPATH + "btnBackPlay.Image.png");
                    btnPlay.Image = Image.FromFile(SKINSPATH + "btnStop.Image.png");
                }
            }
			
			Application.DoEvents();
			System.Threading.Thread.Sleep( 100 );
			Application.DoEvents();
		}

		#endregion

		/// <summary>
		/// 한 달 정보 조회
		/// </summary>
		/// <param name="year"></param>
		/// <param name="month"></param>
		private void GetMonthInfo(int year, int month)
		{
			// Uses BeginInvoke, so calls from other threads return before the work runs.
			if (this.InvokeRequired) {
				SafeGetMonthInfo method = new SafeGetMonthInfo( GetMonthInfo );
				this.BeginInvoke( method, new object[] { year, month } );
				return;
			}

			if (bRemote && !bConnected) 
				return;

			monthCalendar1.ResetDateInfo();
			// Remote mode only sends the request. The days reply is drawn by
			// netFS_Event_ResponseDaysInfo, which relies on SearchDate being the first of this
			// month.
			if (bRemote)
			{
				this.selYear = year;
				this.selMonth = month;
				SearchDate = new DateTime( year, month, 1 );
				this.netFS.RequestDaysInfo( (int)SelectedCamera.No, year, month );
				try {
					monthCalendar1.Refresh();
				}
				catch (Exception ex) {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
				return;
			}

			if (this.cameras == null || cameras.Count == 0)
				return;

			selYear = year;
			selMonth = month;

			DateTime date = new DateTime( year, month, 1 );

			bool bFind = false;
			int nFirstDay = 0;
			List<DateItem> listDi = new List<DateItem>();

			byte[] Day = new byte[1 * 32];  // 해당되는 달의 일별 정보

            char[] Clist = null;
            byte[] ssCh = System.Text.Encoding.Unicode.GetBytes( SelectedCamera.No.ToString( "00" ));
            byte[] kssCh = System.Text.Encoding.Convert( System.Text.Encoding.Unicode, System.Text.Encoding.ASCII, ssCh );
            Clist = new char[System.Text.Encoding.ASCII.GetCharCount( kssCh, 0, kssCh.Length )];
            System.Text.Encoding.ASCII.GetChars( kssCh, 0, kssCh.Length, Clist, 0 );

            // Local mode reads 32 day flags for the camera, and any nonzero entry i marks day i+1.
            if (NvrFS.Read_Day( Clist, date.Year, date.Month, Day ) != 0) 
                return;

			for (int i = 0; i < Day.Length; i++) {
				if (Day[i] == 0) {
					continue;
				}

				if (nFirstDay == 0)			{
					nFirstDay = i + 1;
				}

				DateItem di = new DateItem();
				di.Date = new DateTime( date.Year, date.Month, i + 1 );
				di.BackColor1 = Color.GreenYellow;
				di.Enabled = true;
				di.BoldedDate = true;
				listDi.Add( di );
				DateTime dt = di.Date;
				bFind = true;
			}
			if (bFind) {
				monthCalendar1.AddDateInfo( listDi.ToArray() );
			}
			else {
				monthCalendar1.ResetDateInfo();
			}
			monthCalendar1.Refresh();
			listDi = null;

			Day = null;
		} // GetMonthInfo()

		#region 버튼 관련 처리

		private void btnSlow_Click( object sender, EventArgs e ) {
			// Slow only works during back play. Company 1000 keeps the index at 7 or 8, so presses
			// alternate 7, 8, 7. Company 4000 steps 5, 6, then sends 4 again. Other servers step
			// through positive and negative intervals and reset to 4 once the index reaches 7.
			if (!one.BackPlay) 
				return;

			idxPlaySpeed++;
			if (netCmd.Server_COMPANYID == 1000) {
				if (idxPlaySpeed < 7 || idxPlaySpeed > 8) {
					idxPlaySpeed = 7;
				}
				one.PBInterval = arPlaySpeed[idxPlaySpeed];
				one.bOnlyIntra = false;
				one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];

				SendPlayCtrl(PLAYCTRL.BACK, idxPlaySpeed);
			}
			else if (netCmd.Server_COMPANYID == 4000) {
				if (idxPlaySpeed > 6) {
					idxPlaySpeed = 4;
					one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
					SendPlayCtrl(PLAYCTRL.BACK, idxPlaySpeed);
					return;
				}
				one.PBInterval = arPlaySpeed[idxPlaySpeed];
				one.bOnlyIntra = false;
				one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
				
				SendPlayCtrl(PLAYCTRL.BACK, idxPlaySpeed);
			}
			else {
				if (idxPlaySpeed >= arPlaySpeed.Length - 3) {
					idxPlaySpeed = 4;
					one.PBInterval = arPlaySpeed[idxPlaySpeed];
					one.bOnlyIntra = false;
					one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
					return;
				}

				if (arPlaySpeed[idxPlaySpeed] > 0) {
					one.PBInterval = arPlaySpeed[idxPlaySpeed];
					one.bOnlyIntra = false;
					one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
				}
				else {
					one.PBInterval = System.Math.Abs( arPlaySpeed[idxPlaySpeed] );
					one.bOnlyIntra = true;
					one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
				}
			}
		}

        private void btnPlay_Click(object sender, EventArgs e)
        {
            // Every press resets speed to x1. The button then switches from back play to forward
            // play, stops active playback, or starts playback, telling servers with id 1000 and up
            // the same.
            idxPlaySpeed = 4;
            one.PBInterval = arPlaySpeed[idxPlaySpeed];
            one.bOnlyIntra = false;
            one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
            if (one.BackPlay)
            {
                one.BackPlay = false;
                Play(true);
                if (netCmd.Server_COMPANYID >= 1000){
                    SendPlayCtrl(PLAYCTRL.PLAY, idxPlaySpeed);
                }
            }
            else if (bPlaying)
            {
                Play(false);
                if (netCmd.Server_COMPANYID >= 1000)
                {
                    SendPlayCtrl(PLAYCTRL.STOP, idxPlaySpeed);
                }
            }
            else
            {
                Play(true);
                if (netCmd.Server_COMPANYID >= 1000)
                {
                    SendPlayCtrl(PLAYCTRL.PLAY, idxPlaySpeed);
                }
            }
        }

        private void btnBackPlay_Click(object sender, EventArgs e)
        {
            // Mirrors btnPlay_Click for reverse play. Company 1000 sends speed index 7, and
            // company 4000 sends 4.
            idxPlaySpeed = 4;
            one.PBInterval = arPlaySpeed[idxPlaySpeed];
            one.bOnlyIntra = false;
            one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
            if (!one.BackPlay)
            {
                one.BackPlay = true;
                Play(true);
                if (netCmd.Server_COMPANYID == 1000)
                {
                    if (idxPlaySpeed < 7 || idxPlaySpeed > 8)
                    {
                        idxPlaySpeed = 7;
                    }
                    one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
                    SendPlayCtrl(PLAYCTRL.BACK, idxPlaySpeed);
                }
                else if (netCmd.Server_COMPANYID == 4000) {
                    idxPlaySpeed = 4;
                    one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
                    SendPlayCtrl(PLAYCTRL.BACK, idxPlaySpeed);
                }
            }
            else if (bPlaying)
            {
                Play(false);
                if (netCmd.Server_COMPANYID >= 1000)
                {
                    SendPlayCtrl(PLAYCTRL.STOP, idxPlaySpeed);
                }
            }
            else
            {
                Play(true);
                if (netCmd.Server_COMPANYID == 1000)
                {
                    if (idxPlaySpeed < 7 || idxPlaySpeed > 8)
                    {
                        idxPlaySpeed = 7;
                    }
                    one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
                    SendPlayCtrl(PLAYCTRL.BACK, idxPlaySpeed);
                }
                else if (netCmd.Server_COMPANYID == 4000) {
                    idxPlaySpeed = 4;
                    one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
                    SendPlayCtrl(PLAYCTRL.BACK, idxPlaySpeed);
				}
            }
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // Steps one frame after stopping: local play reads the next frame directly, company 0
            // asks for the data after the display's seek time, and ids from 1000 up send NEXT.
            Play(false);
            if (!bRemote)
            {
                this.Cursor = Cursors.WaitCursor;
                one.FS_ReadNextData();
                Application.DoEvents();
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                if (netCmd.Server_COMPANYID == 0)
                {
                    netFS.RequestNextData((int)SelectedCamera.No, one.SeekDT);
                }
                else if (netCmd.Server_COMPANYID >= 1000)
                {
                    SendPlayCtrl(PLAYCTRL.NEXT, idxPlaySpeed);
                }
            }
        }

        private void btnFast_Click(object sender, EventArgs e)
        {
            // Forward only. Each press moves to the next index; index 9 and beyond wrap to 4, so
            // from x1 the sequence runs x2, x4, x8, x16, then x1 again. Indexes 7 and 8 use intra
            // frames only.
            if (one.BackPlay)
            {
                return;
            }

            if (++idxPlaySpeed >= (arPlaySpeed.Length - 1))
            {
                idxPlaySpeed = 4;
                one.PBInterval = arPlaySpeed[idxPlaySpeed];
                one.bOnlyIntra = false;
                one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];

                if (netCmd.Server_COMPANYID >= 1000)
                {
                    SendPlayCtrl(PLAYCTRL.FAST, idxPlaySpeed);
                }
                return;
            }

            if (arPlaySpeed[idxPlaySpeed] > 0)
            {
                one.PBInterval = arPlaySpeed[idxPlaySpeed];
                one.bOnlyIntra = false;
                one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
            }
            else
            {
                one.PBInterval = System.Math.Abs(arPlaySpeed[idxPlaySpeed]);
                one.bOnlyIntra = true;
                one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
            }

            if (netCmd.Server_COMPANYID >= 1000)
            {
                SendPlayCtrl(PLAYCTRL.FAST, idxPlaySpeed);
            }
        }
        #endregion

        private void splitContainer1_Resize(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.Forms.FormWindowState.Minimized)
            {
                return;
            }
            // Keeps the right-hand panel 400 pixels wide and updates the display's scroll area.
            if (this.Width > 400)
            {
                splitContainer1.SplitterDistance = this.Width - 400;
            }
            one.scrollSizeUpdate(one.Location.Y + one.Height);
        }

		private void cbCameraList_SelectedIndexChanged( object sender, EventArgs e ) {
			// Resets the view and speed, stops server playback, then leaves the reload to the
			// one-second tick through bChangedCameraList. It does nothing before the display
			// exists.
			if (one == null)
				return;

			one.ShowPanomorphCtrl( false );

			if (netCmd.Server_COMPANYID >= 1000)
			{
				SendPlayCtrl(PLAYCTRL.STOP, 0);
			}
			this.Cursor = Cursors.WaitCursor;

			timeBar1.setDispRange( 24 );
			this.monthCalendar1.Enabled = false;

			tabControl1.SelectedTab = tabPage1;	// 카메라 변경시에는 달력 화면으로 이동
			idxPlaySpeed = 4;
			one.PBInterval = arPlaySpeed[idxPlaySpeed];
			one.bOnlyIntra = false;
			one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];
			this.Cursor = Cursors.Arrow;

			this.bChangedCameraList = true;
		}

        private void InitBookmarkList()
        {
            // Rebuilds the list and the view from the saved bookmarks for this server.
            try
            {
                BookMarkXml bookmarkXml = new BookMarkXml();
                bookmarkXml.Init(Server_IP, Server_LivePort);
                IEnumerable<BookMark> list = bookmarkXml.LoadBookMarkList();
                if (BookmarkList == null)
                {
                    BookmarkList = new List<BookMark>();
                }
                BookmarkList.Clear();
                lvBookMark.Items.Clear();
                if (list != null)
                {
                    foreach (BookMark book in list)
                    {
                        BookMarkIndex = book.Index;
                        AddBookMarkListView(book);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 북마크 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBookmark_Click(object sender, EventArgs e)
        {

            // Uses the display's seek time when paused. A year of 1 means no frame time is known,
            // so nothing is added. The new row's label edit opens at once, and
            // lvBookMark_AfterLabelEdit stores the typed comment.
            if (SelectedCamera == null || one == null)
            {
                return;
            }

            try
            {
				if (!one.IsPlay()) {
					ReadTime = one.SeekDT;
				}
                if (ReadTime.Year == 1)
                {
                    return;
                }
                DebugView.Out(string.Format("Bookmark Add ch[{0}], {1}", SelectedCamera.Name, ReadTime.ToString()));
                BookMark bookMark = new BookMark(++BookMarkIndex, SelectedCamera.No, SelectedCamera.Name, ReadTime);
                tabControl1.SelectedTab = tabPage2;
                AddBookMarkListView(bookMark);

                int last = lvBookMark.Items.Count - 1;
                if (last < 0) last = 0;
                ListViewItem lvi = lvBookMark.Items[last];
                Cursor.Position = lvBookMark.PointToScreen(lvBookMark.Items[last].Position);
                lvi.BeginEdit();
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btnBookmarkDel_Click(object sender, EventArgs e)
        {
            if (lvBookMark.SelectedItems == null || lvBookMark.SelectedItems.Count == 0)
            {
                return;
            }

            DebugView.Out(string.Format("BookMark Del index {0}", lvBookMark.SelectedItems[0]));
            // Removes each selected bookmark from both the list and the view, so the next save
            // drops it.
            foreach (ListViewItem lvItem in lvBookMark.SelectedItems)
            {
                BookmarkList.Remove((BookMark)lvItem.Tag);
                lvBookMark.Items.Remove(lvItem);
            }
        }

        private void btnBookmarkGo_Click(object sender, EventArgs e)
        {
            try
            {
                if (lvBookMark.SelectedItems == null || lvBookMark.SelectedItems.Count == 0)
                {
                    return;
                }

                // Remembered as the pending jump. A camera with the same number renames the
                // bookmark and its row. The selected date and camera are then set; in remote mode
                // the tick, calendar and 1-day minutes reply finish the jump at the bookmark time.
                BookMark book = this.curBookMark = (BookMark)lvBookMark.SelectedItems[0].Tag;
                if (book == null)
                {
                    return;
                }

                bool bFind = false;
                foreach (Camera cam in this.cameras)
                {
                    if (cam.No == book.CameraNo)
                    {
                        bFind = true;
                        book.Name = cam.Name;
                        ListViewItem lvi = lvBookMark.SelectedItems[0];
                        lvi.SubItems[1].Text = cam.Name;
                        lvBookMark.Invalidate();
                    }
                    else if (cam.Name == book.Name)
                    {
                        bFind = true;
                    }
                }
                if (!bFind)
                {
                    TopMostMessageBox.Show(m_ResourceManager.GetString("MSG_1"));
                    return;
                }

                this.SearchDate = book.tmBookMark;
                this.selYear = SearchDate.Year;
                this.selMonth = SearchDate.Month;
                this.selDay =  SearchDate.Day;

                if (cbCameraList.SelectedItem.ToString() != book.Name)
                {
                    cbCameraList.SelectedItem = book.Name;
                }
                else
                {
                    cbCameraList_SelectedIndexChanged(sender, e);
                }

                if (!bRemote)
                {
                    SeekTimeBar(book.tmBookMark.Hour, book.tmBookMark.Minute, book.tmBookMark.Second, true);
                }
                else
                {
                    bSeekFistPosition = false;
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void AddBookMarkListView(BookMark bm)
        {
            try
            {
                // Columns are comment, camera name and time. Tag links the row to the bookmark,
                // and the row becomes the one AfterLabelEdit may edit.
                if (bm.Comment == null)
                {
                    bm.Comment = "";
                }
                BookmarkList.Add(bm);
                ListViewItem lviBookMark = new ListViewItem(bm.Comment);
                lviBookMark.SubItems.Add(bm.Name);
                lviBookMark.SubItems.Add(bm.tmBookMark.ToString());
                lviBookMark.Tag = bm;
                lvBookMark.Items.Add(lviBookMark);
                m_curListViewItem = lviBookMark;
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }

        }

        private void lvBookMark_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            btnBookmarkGo_Click(sender, e);
        }

        private void btnCapture_Click(object sender, EventArgs e)
        {
            if (one == null)
            {
                return;
            }
            one.DoStillImage(false);
        }

        private void lvBookMark_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null label means the edit was cancelled.
            if (e.Label == null || m_curListViewItem == null)
            {
                return;
            }
            try
            {
                ListViewItem lvi = lvBookMark.Items[e.Item];
                BookMark bm = (BookMark)lvi.Tag;
                bm.Comment = e.Label;
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }

        }

        private void tsmGo_Click(object sender, EventArgs e)
        {
            btnBookmarkGo_Click(sender, e);
        }

        private void tsmDel_Click(object sender, EventArgs e)
        {
            btnBookmarkDel_Click(sender, e);
        }

        private void tsmDeleteAll_Click(object sender, EventArgs e)
        {
            DebugView.Out("tsmDeleteAll_Click Delete All ");
            BookmarkList.Clear();
            lvBookMark.Items.Clear();
        }

        private void lvBookMark_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking a column alternates descending and ascending order, starting with
            // descending.
            if(lvBookMark.Sorting == System.Windows.Forms.SortOrder.Ascending ||
                lvBookMark.Sorting == System.Windows.Forms.SortOrder.None )
            {
                lvBookMark.ListViewItemSorter = new ListViewItemComparer( e.Column, "desc" );
                lvBookMark.Sorting = SortOrder.Descending;
            }
            else
            {
                lvBookMark.ListViewItemSorter = new ListViewItemComparer( e.Column, "asc" );
                lvBookMark.Sorting = SortOrder.Ascending;
            }
            lvBookMark.Sort();
        }

        private void initToolTip()
        {
            try
            {
                ResourceManager res = m_ResourceManager;
                this.toolTip1.SetToolTip(this.btnAVI, res.GetString("BTN_AVI_TOOLTIP"));
                this.toolTip1.SetToolTip(this.btnBackPlay, res.GetString("BTN_BACKPLAY_TOOLTIP"));
                this.toolTip1.SetToolTip(this.btnBookmark, res.GetString("BTN_BOOKMARK_TOOLTIP"));
                this.toolTip1.SetToolTip(this.btnCapture, res.GetString("BTN_CAPTURE_TOOLTIP"));
                this.toolTip1.SetToolTip(this.btnFast, res.GetString("BTN_FAST_TOOLTIP"));
                this.toolTip1.SetToolTip(this.btnSlow, res.GetString("BTN_SLOW_TOOLTIP"));
                this.toolTip1.SetToolTip(this.btnPrint, res.GetString("BTN_PRINT_TOOLTIP"));
                this.toolTip1.SetToolTip(this.btnPlay, res.GetString("BTN_PLAY_TOOLTIP"));
                this.toolTip1.SetToolTip(this.btnNext, res.GetString("BTN_NEXT_TOOLTIP"));
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            if (one == null)
            {
                return;
            }
            one.DoStillImage(true);
        }

		private void btnAVI_Click( object sender, EventArgs e ) {

			// Companies 1000, 2000 and 3000 record on the server side. Command 3300 carries
			// camera, on/off flag and target path. The file name is the camera number, then
			// two-digit year, month and day, an underscore and hour, minute and second; company
			// 2000 uses ".bin". Stopping sends the off flag and opens the Documents folder.
			if (netCmd.Server_COMPANYID == 1000 || netCmd.Server_COMPANYID == 2000 || netCmd.Server_COMPANYID == 3000) {
				this.bSaveAvi = !this.bSaveAvi;

				if (this.bSaveAvi == true) {
					string strSavePath = Environment.GetFolderPath( Environment.SpecialFolder.Personal );

					SystemTime tmPlayback = one.getPlaybackTime();

					string file = string.Format( "{0}_{1}{2}{3}_{4}{5}{6}.avi", this.one.camera.No,
											tmPlayback.year.ToString( "00" ), tmPlayback.month.ToString( "00" ), tmPlayback.day.ToString( "00" ),
											tmPlayback.hour.ToString( "00" ), tmPlayback.minute.ToString( "00" ), tmPlayback.second.ToString( "00" ) );
					if (netCmd.Server_COMPANYID == 2000) {
						file = file.Replace( ".avi", ".bin" );
					}
					netCmd.Send_RelayCommand( string.Format( "3300<{0}|1|{1}\\{2}>", this.one.camera.No, strSavePath, file ) );
					DebugView.Out( file );
					Thread.Sleep( 100 );

					SendPlayCtrl( PLAYCTRL.PLAY, idxPlaySpeed );
					btnAVI.Image = Image.FromFile( this.SKINSPATH + "btnAVI.Image_2.png" );
				}
				else {
					netCmd.Send_RelayCommand( string.Format( "3300<{0}|0|null>", this.one.camera.No ) );
					btnAVI.Image = Image.FromFile( this.SKINSPATH + "btnAVI.Image.png" );

					string folder = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
					System.Diagnostics.Process.Start( folder );
				}

				idxPlaySpeed = 4;
				one.PBInterval = arPlaySpeed[idxPlaySpeed];
				one.bOnlyIntra = false;
				one.strPlaySpeed = arStrPlaySpeed[idxPlaySpeed];

				// Controls stay disabled while recording, and speed is reset to x1.
				DisableCtrlForAVIRecoding( !bSaveAvi );
				btnPlay.Image = Image.FromFile( this.SKINSPATH + "btnStop.Image.png" );
			}
			else {
				// Other servers save AVI locally through the display: playback stops, back play is
				// cleared, and the settings dialog must return OK, otherwise the toggle is undone.
				one.ShowPanomorphCtrl( false );

				this.bSaveAvi = !this.bSaveAvi;
				if (this.bSaveAvi == true) {
					if (bPlaying) {
						Play(false);
					}

					if (one.BackPlay) {
						one.BackPlay = false;
					}

					AviSetupForm dlg = new AviSetupForm();
					dlg.FrameRate = one.SaveFrameRate;
					
					if (dlg.ShowDialog() == DialogResult.OK) {
						one.SaveAvi = this.bSaveAvi;
						one.SaveFrameRate = dlg.FrameRate;
						one.AviSaveDir = dlg.SaveDir;
						btnAVI.Image = Image.FromFile( SKINSPATH + "btnAVI.Image_2.png" );
						Play( true );
					}
					else {
						this.bSaveAvi = false;
					}
				}
				else {
					one.SaveAvi = this.bSaveAvi;
					btnAVI.Image = Image.FromFile( SKINSPATH + "btnAVI.Image.png" );
				}
				DisableCtrlForAVIRecoding( !bSaveAvi );
			}
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch (tabControl1.SelectedIndex)
			{
                case 0:         // 달력
                case 1:         // 북마크
                    break;
				case 2:			// 이벤트
					// Opening the event tab hides the progress bar.
					ShowProgress(false, eventTotal);
					break;
			}
		}

        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            
        }

        private void RequestEventInfo(DateTime dtSeek, int startHour, int endHour)
        {
			// Clears the previous rows and thumbnails even for company 4000, which then returns
			// without asking for events.
			imageList1.Images.Clear();

			listBoxEvent.Items.Clear();
            listBoxIndex = 0;
			// 웹 버전은 카메라 요청연결 횟수 지원하지 않음.
			if (netCmd.Server_COMPANYID == 4000)
			{
				return;
			}
            if (netFS != null)
            {
                this.netFS.RequestEventInfo((int)SelectedCamera.No, dtSeek, startHour, endHour);
            }
        }

        // 이벤트 상세 데이터 요청 결과 -> netFS_Event_EventData

        private Camera GetCameraByNo(uint camNo)
        {
            // Linear search by camera number; returns the first match or null.
            foreach (Camera camera in this.cameras)
            {
                if (camera.No == camNo)
                    return camera;
            }
            return null;
        }


        private void lbEventCounts_Click(object sender, EventArgs e)
        {
        }

        private void listBoxEvent_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Jumps to the double-clicked event: it stops play, stores the record as the pending
            // target, converts its time and selects its camera. Local mode seeks at once; remote
            // mode finishes in netFS_Event_Response1DayMinutesInfo.
            GListBoxItem lbi = (GListBoxItem)listBoxEvent.SelectedItem;

            
            Play(false);
            if (lbi != null)
            {
                CS_EVENT_RECORD cer = (CS_EVENT_RECORD)lbi.Tag;
                if (cer == null)
                {
                    return;
                }
                curEvent = cer;
                this.SearchDate = CTime.ConvertFromUnixTimestamp(cer.dwLocal, (double)cer.dwLocal - (double)cer.dwSystem);
                this.selYear = SearchDate.Year;
                this.selMonth = SearchDate.Month;
                this.selDay =  SearchDate.Day;

                Camera cam = GetCameraByNo(cer.dwChannel);
                if (cbCameraList.SelectedItem.ToString() != cam.Name)
                {
                    cbCameraList.SelectedItem = cam.Name;
                }
                else
                {
                    cbCameraList_SelectedIndexChanged(sender, e);
                }

                if (!bRemote)
                {
                    SeekTimeBar(this.SearchDate.Hour, this.SearchDate.Minute, this.SearchDate.Second, true);
                }
                else
                {
                    bSeekFistPosition = false;
                }
            }
        }

        private void btnReload_Click(object sender, EventArgs e)
        {
            this.bCancelEventRequest = false;
            
            // If the hour boxes cannot be parsed, TryParse leaves 0 in each variable.
            int start = 0;
            Int32.TryParse(this.cbEventStart.Text, out start);
            int end = 1;    
            Int32.TryParse(this.cbEventEnd.Text, out end);
            
            RequestEventInfo( dtpEvent.Value, start, end );
        }

        private void ShowProgress(bool bShow, int Max)
        {
            // Sizes the bar for the expected total; SetProgress sets its value directly.
            if (bShow)
            {
                this.progressBar1.Show();
                this.btnCancel.Show();
                this.progressBar1.Maximum = Max;
                this.progressBar1.Minimum = 0;
                if (Max < 100)
                {
                    this.progressBar1.Step = 1;
                }
                else if (Max < 1000)
                {
                    this.progressBar1.Step = 10;
                }
                else
                {
                    this.progressBar1.Step = 100;
                }
            }
            else
            {
                this.progressBar1.Hide();
                this.btnCancel.Hide();
            }
        }

        private void SetProgress(int nPos)
        {
            // Stops updating once the download has been cancelled.
            if (bCancelEventRequest)
            {
                return;
            }
            this.progressBar1.Visible = true;
            this.progressBar1.Value = nPos;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancels on the server, then restores the list that netFS_Event_EventData suspended
            // after twenty rows.
            netFS.RequestEventCancel((int)SelectedCamera.No);
            this.bCancelEventRequest = true;
            this.ShowProgress(false, 0);
            listBoxEvent.ResumeLayout();
            listBoxEvent.EndUpdate();
            listBoxEvent.Enabled = true;
        }

        private void cbEventStart_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Moving the start hour moves the end to the same index, which keeps a one-hour range.
            cbEventEnd.SelectedIndex = cbEventStart.SelectedIndex;
        }

		private void EnableAllCtrl( bool bEnable ) {
			// Disarms the one-second re-enable countdown before setting the controls.
			m_bRequest1DayInfo = -1;
			DisableCtrlForAVIRecoding( bEnable );
			btnAVI.Enabled = bEnable;
		}

		private void DisableCtrlForAVIRecoding( bool bEnable ) {
			cbCameraList.Enabled = bEnable;
			timeBar1.Enabled = bEnable;
			btnSlow.Enabled = bEnable;
			btnBackPlay.Enabled = bEnable;
			btnPlay.Enabled = bEnable;
			btnNext.Enabled = bEnable;
			btnBookmark.Enabled = bEnable;
			btnCapture.Enabled = bEnable;
			btnPrint.Enabled = bEnable;
			tabControl1.Enabled = bEnable;
			btnFast.Enabled = bEnable;

			// Companies 2000 and 3000 keep slow and back play disabled whatever the argument is.
			if (netCmd.Server_COMPANYID == 2000 || netCmd.Server_COMPANYID == 3000)
			{
				btnSlow.Enabled = false;
				btnBackPlay.Enabled = false;
			}
		}

		protected override void WndProc( ref Message m ) {
			base.WndProc( ref m );
		}

		public void SendPlayCtrl(PLAYCTRL ctrl, int speed)
		{
			// Sends only to servers with id 1000 and up while connected, so callers may call it
			// for any server.
			if ((netCmd.Server_COMPANYID >= 1000) && bConnected)		// 아이폰(국내개발) 및 우분투 서버 사용할 경우에만
			{ 
                netCmd.REQUEST_PLAYCONTROL(ctrl, speed);
			}
		}

        #region delegate function

        /// <summary>
        /// Delegate types matching the handlers that re-invoke themselves on the UI thread with
        /// Invoke or BeginInvoke.
        /// </summary>
        delegate void SafeInitialize();
        delegate void SafeMediaErrorReturn(EventArgs e);
        delegate void SafeLoadCameraInfo();
        delegate void SafenetCmd_Event_CameraInfo(object sender, EventArgs e);
        delegate void SafenetCmd_Event_Connected(object sender, EventArgs e);
        delegate void SafeGetMonthInfo(int year, int month);
        delegate void SafemonthCalendar1_DaySelected(object sender, DaySelectedEventArgs e);
        delegate void SafenetFS_Event_Response1DayMinutesInfo(object sender, EventArgs e);
        delegate void SafenetFS_Event_EventCounts(object sender, EventArgs e);
        delegate void SafenetFS_Event_EventData(object sender, EventArgs e);
        delegate void one_Event_AVIBackupDoneSafe(object sender, EventArgs e);

        #endregion
    }
}
