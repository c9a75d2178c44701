/*
 * Plays back recorded video of several cameras in a grid of tiles, with a time bar below them. Two
 * background threads share a ring of MAX_SYNC_BUFFER blocks. BufferThread fills the next empty
 * block with a second of every camera through Fill_Buffer. PlayThread shows the block at the read
 * position step by step through Display_Frames, then empties it, moves the read position on and
 * wakes the filler. Play buttons reach PlayControl, which only sets shared flags (m_bPlayNow,
 * m_nStepCount, m_bForward, m_bNeedAlign, m_bOnly_IFrame) and wakes both threads through
 * m_WaitBuffer and m_WaitPlay. SyncBuffer_Reset empties the ring and bumps m_nResetCount, so a
 * fill still running drops its results; servers with company ID 1000 or more get the commands
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

using OPCODE = System.UInt16;
using SEQ = System.UInt64;
using HCHANNEL = System.UInt16;

using System.Diagnostics;
using System.Resources;
using NVRClient.Server;

namespace NVRClient
{
    public partial class DisplaySearch : UserControl
    {
        /// <summary>
        /// The main window; ResetControl calls its SetControlStop so the play buttons show the
        /// stopped state.
        /// </summary>
        public NVRClientMain m_pClientMain;
        /// <summary>
        /// The cameras being searched. Channel i of m_nChError and m_ChDataRef belongs to camera i
        /// in the end-of-data check. While the list is empty, PlayControl ignores every button and
        /// BufferThread stays idle.
        /// </summary>
        public List<Camera> m_listCameras;

        public event System.EventHandler Event_FocusCamera;
        public event System.EventHandler Event_FullScreen;

        private static ManualResetEvent m_WaitProcess;
        private static ManualResetEvent m_WaitFrame;
        /// <summary>
        /// Reset by BufferThread at the top of each pass and set while it is idle or after a failed
        /// pass; Close waits on it until a fill under way has finished.
        /// </summary>
        private static ManualResetEvent m_WaitFill;
        /// <summary>
        /// Wakes BufferThread from its 100 ms idle wait, so a block emptied by the play thread or a
        /// button press is filled at once.
        /// </summary>
        private static ManualResetEvent m_WaitBuffer;
        /// <summary>
        /// Wakes PlayThread from its idle wait or from the wait between two steps. A play button
        /// uses it to end a slow interval early.
        /// </summary>
        private static ManualResetEvent m_WaitPlay;
        private WaitHandle[] m_MultiHandles;
        /// <summary>
        /// Needs one entry for each tile, because Close writes -1 into entry i of every tile as the
        /// tiles lose their camera.
        /// </summary>
        private int[] m_MultiHandleIndexs;
        /// <summary>
        /// The number of blocks in the ring; both positions wrap modulo this value, so with 3
        /// blocks the next block after 2 is 0.
        /// </summary>
        public const int MAX_SYNC_BUFFER = 3;
        /// <summary>
        /// Milliseconds Close waits for the buffer thread to finish a fill before it goes on
        /// anyway.
        /// </summary>
        public const int MAX_DELAY_TIME = 10000;

        /// <summary>
        /// The date and time shown. NVRCMD_READ seeks again to m_nHour and m_nMinute, and Close
        /// sets m_nDay back to zero.
        /// </summary>
        public int m_nYear, m_nMonth, m_nDay;
        public int m_nHour, m_nMinute, m_nSecond;
        public int m_nCalendarDay;
        public double m_dbDisplay;
        /// <summary>
        /// The time bar position last picked; -1 means none yet. While it is -1, PlayControl
        /// ignores buttons for servers that the client plays itself.
        /// </summary>
        public int m_nPrevBarPos;
        /// <summary>
        /// m_PrevStatus is the status that Timebar_Update_Thread restores when it resumes play
        /// after a day change.
        /// </summary>
        public PLAYCTRL m_PlayStatus, m_PrevStatus;
        /// <summary>
        /// Continuous play. Both threads read it; it is cleared by STOP, by a step, by the end of
        /// the recording and by Close.
        /// </summary>
        public volatile bool m_bPlayNow;
        /// <summary>
        /// Index from 0 to 8 into m_nSpeedMap: 0 is 1/16, 4 is normal speed and 8 is x16.
        /// </summary>
        public int m_nPlaySpeed;
        public int m_nInterval;
        private Thread m_ThreadBuffer, m_ThreadPlay;
        /// <summary>
        /// m_bFillNow is true while Fill_Buffer runs, so PlayThread does not declare the end of the
        /// recording during a fill. While m_bWorNow is set, BufferThread neither fills nor aligns.
        /// </summary>
        public volatile bool m_bFillNow, m_bWorNow;
        /// <summary>
        /// Passed to Fill_Buffer. PlayControl sets it only for forward play faster than x2, that is
        /// speed index 6 or more.
        /// </summary>
        public volatile bool m_bOnly_IFrame;
        public volatile bool m_bForward;
        public volatile bool m_bExit;
        /// <summary>
        /// Set by Close while it waits, so BufferThread stays idle and signals m_WaitFill rather
        /// than starting another fill.
        /// </summary>
        public volatile bool m_bFillStop;
        public string m_strServerIP;
        public int m_nArrayIdx;
        /// <summary>
        /// While it is above zero, Timebar_Update_Thread holds play back, for at most 100 waits of
        /// 100 ms, which is 10 s.
        /// </summary>
        public int m_requestPB;
        /// <summary>
        /// These sizes set the arrays in SyncBuffer_Init: channels, the byte buffers of each block
        /// and of each channel.
        /// </summary>
        public int MAX_SEARCH_CH;
        public int MAX_CH_BUFFER;
        public int MAX_VIDEO_BUFFER;
        public int MAX_CH_AUDIO_BUFFER;
        public int MAX_AUDIO_BUFFER;
        private TimeZoneInfo m_timeZone;
        public bool m_bHasDST;
        private bool m_bUseDST;
        public bool m_bNoEventChangeMonth;
        private Stopwatch m_StopWatch;

        private volatile bool m_bUseQueue = false;
        private volatile bool m_bTryConnectNVRMedia = false;
        public volatile bool m_bIngoreSeek = false;

        private byte[] AudioBuffer;
        private byte[] AudioPlayBuffer;
        private int AudioOffset;
        private int AudioPlayBufferOffset;
        private int AudioBufferSize;
        private SyncEvents _audioEvents;
        private System.Threading.Thread thread;

        public bool[] CheckDayChange;

        // Thread간 데이터 전달을 위한 변수
        private SyncBlock[] m_stSyncBlock;
        /// <summary>
        /// Ring positions. After a reset, read is 0 and write is MAX_SYNC_BUFFER - 1, so the first
        /// fill goes to block (2 + 1) % 3 = 0, the block the play thread reads first.
        /// </summary>
        private volatile int m_nBlockWritePos, m_nBlockReadPos;
        /// <summary>
        /// What each channel received last. BufferThread treats a zero dwSize, or a non-zero
        /// m_nChError, as a channel with no more data.
        /// </summary>
        public CS_DATA_REF[] m_ChDataRef;
        public int[] m_nChError;
        public double[] m_dbChTime;

        private byte[] m_byDisplayBuffer;
        private byte[] m_byAudioBuffer;

        public int m_nFocusChannel;
        public List<NVRClient.Server.Server> servList;

        private NVRClient.Server.Server SelectedServer;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Timer timer100ms;
        private bool m_bResizeWindow;
        private double m_lastSearchTime;
        private DateTime m_dtSearchEnd;
        private ResourceManager m_ResourceManager;
        private bool m_bTryNVROpen = false;

        private volatile bool m_bNowPlayCtrl;
        private volatile bool m_bCloseSearchDone;

        private int[,] m_view4Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {0, 1, 1, 1},
                                       {1, 1, 1, 1}
                                   };

        private int[,] m_view6Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {2, 0, 1, 1},
                                       {0, 1, 2, 1},
                                       {0, 2, 2, 1},
                                       {2, 1, 1, 2}
                                   };                                   

        private int[,] m_view8Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {2, 0, 1, 1},
                                       {0, 1, 2, 1},
                                       {0, 2, 2, 1},
                                       {2, 1, 1, 1},
                                       {3, 1, 1, 1},
                                       {2, 2, 1, 1}
                                   };  
        
        private int[,] m_view9Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {2, 0, 1, 1},
                                       {0, 1, 1, 1},
                                       {1, 1, 1, 1},
                                       {2, 1, 1, 1},
                                       {0, 2, 1, 1},
                                       {1, 2, 1, 1},
                                       {2, 2, 1, 1}
                                   };
        private int[,] m_view10Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {2, 0, 1, 1},
                                       {3, 0, 2, 1},
                                       {0, 1, 2, 1},
                                       {0, 2, 2, 1},
                                       {3, 1, 1, 1},
                                       {3, 2, 1, 1},
                                       {2, 1, 1, 1},
                                       {2, 2, 1, 1}
                                   };
        private int[,] m_view12Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {2, 0, 1, 1},
                                       {3, 0, 1, 1},
                                       {0, 1, 1, 1},
                                       {1, 1, 1, 1},
                                       {2, 1, 1, 1},
                                       {3, 1, 1, 1},
                                       {0, 2, 1, 1},
                                       {1, 2, 1, 1},
                                       {2, 2, 1, 1},
                                       {3, 2, 1, 1}
                                   };

        private int[,] m_view16Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {2, 0, 1, 1},
                                       {3, 0, 1, 1},
                                       {0, 1, 1, 1},
                                       {1, 1, 1, 1},
                                       {2, 1, 1, 1},
                                       {3, 1, 1, 1},
                                       {0, 2, 1, 1},
                                       {1, 2, 1, 1},
                                       {2, 2, 1, 1},
                                       {3, 2, 1, 1},
                                       {0, 3, 1, 1},
                                       {1, 3, 1, 1},
                                       {2, 3, 1, 1},
                                       {3, 3, 1, 1}
                                   };
        private int[,] m_view25Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {2, 0, 1, 1},
                                       {3, 0, 1, 1},
                                       {4, 0, 1, 1},
                                       {0, 1, 1, 1},
                                       {1, 1, 1, 1},
                                       {2, 1, 1, 1},
                                       {3, 1, 1, 1},
                                       {4, 1, 1, 1},
                                       {0, 2, 1, 1},
                                       {1, 2, 1, 1},
                                       {2, 2, 1, 1},
                                       {3, 2, 1, 1},
                                       {4, 2, 1, 1},
                                       {0, 3, 1, 1},
                                       {1, 3, 1, 1},
                                       {2, 3, 1, 1},
                                       {3, 3, 1, 1},
                                       {4, 3, 1, 1},
                                       {0, 4, 1, 1},
                                       {1, 4, 1, 1},
                                       {2, 4, 1, 1},
                                       {3, 4, 1, 1},
                                       {4, 4, 1, 1}
                                   };
        private int[,] m_view33Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {2, 0, 1, 1},
                                       {3, 0, 1, 1},
                                       {4, 0, 1, 1},
                                       {5, 0, 1, 1},
                                       {0, 1, 1, 1},
                                       {1, 1, 1, 1},
                                       {2, 1, 1, 1},
                                       {3, 1, 1, 1},
                                       {4, 1, 1, 1},
                                       {5, 1, 1, 1},
                                       {0, 2, 1, 1},
                                       {1, 2, 1, 1},
                                       {2, 2, 1, 1},
                                       {3, 2, 1, 1},
                                       {4, 2, 1, 1},
                                       {5, 2, 1, 1},
                                       {0, 3, 1, 1},
                                       {1, 3, 1, 1},
                                       {2, 3, 1, 1},
                                       {3, 3, 1, 1},
                                       {4, 3, 1, 1},
                                       {5, 3, 1, 1},
                                       {0, 4, 1, 1},
                                       {1, 4, 1, 1},
                                       {2, 4, 1, 1},
                                       {3, 4, 1, 1},
                                       {4, 4, 1, 1},
                                       {5, 4, 1, 1},
                                       {0, 5, 1, 1},
                                       {1, 5, 1, 1},
                                       {2, 5, 1, 1},
                                       {3, 5, 1, 1},
                                       {4, 5, 1, 1},
                                       {5, 5, 1, 1}
                                   };
        private int[] viewForcameras = {4, 9, 16, 25, 36};

        public List<Rectangle> m_rectList;
        public List<SearchOne> m_displayList;

        private ulong m_curMask = 0xffffffffffffffff;
        private ulong m_postMask;

        private int m_viewMode = 4;
        private int m_postViewMode;

        private bool m_bFocusCamera;

        public NetSearchCmd m_netSearchCmd;
        public NetSearchFS m_netSearchFS;
        public NetCmd m_netCmd;

        public int m_nRemoteRet;
        public byte[] m_byRemoteRet;

        private volatile bool m_bCloseMessage = false;

        /// <summary>
        /// Speed index to a {numerator, denominator} pair. One step lasts 1000 * numerator /
        /// (denominator * frames) ms. At index 4 with 30 frames that is 1000 / 30 = 33 ms; at index
        /// 0 ({16, 1}) with 25 frames it is 16000 / 25 = 640 ms.
        /// </summary>
        private int[,] m_nSpeedMap;
        /// <summary>
        /// m_byMap_NN is MakePlayMap(NN) for 1 to 30 steps, while m_byMap_31 is made for 90 steps.
        /// </summary>
        private byte[,] m_byMap_01;
        private byte[,] m_byMap_02;
        private byte[,] m_byMap_03;
        private byte[,] m_byMap_04;
        private byte[,] m_byMap_05;
        private byte[,] m_byMap_06;
        private byte[,] m_byMap_07;
        private byte[,] m_byMap_08;
        private byte[,] m_byMap_09;
        private byte[,] m_byMap_10;
        private byte[,] m_byMap_11;
        private byte[,] m_byMap_12;
        private byte[,] m_byMap_13;
        private byte[,] m_byMap_14;
        private byte[,] m_byMap_15;
        private byte[,] m_byMap_16;
        private byte[,] m_byMap_17;
        private byte[,] m_byMap_18;
        private byte[,] m_byMap_19;
        private byte[,] m_byMap_20;
        private byte[,] m_byMap_21;
        private byte[,] m_byMap_22;
        private byte[,] m_byMap_23;
        private byte[,] m_byMap_24;
        private byte[,] m_byMap_25;
        private byte[,] m_byMap_26;
        private byte[,] m_byMap_27;
        private byte[,] m_byMap_28;
        private byte[,] m_byMap_29;
        private byte[,] m_byMap_30;
        private byte[,] m_byMap_31;

        /// <summary>
        /// Set while the play thread shows a step, so the buffers are not cleared under it.
        /// </summary>
        private volatile bool m_bDisplayNow;
        /// <summary>
        /// Steps the play thread shows while stopped (one a click of the step buttons, also of one
        /// made while the step before is shown); m_bStepIFrame makes the step a whole second.
        /// </summary>
        private int m_nStepCount;
        /// <summary>
        /// Set by NEXT_I and cleared by NEXT and PREV_I, so the kind of the last step button
        /// decides how the pending steps are shown.
        /// </summary>
        private volatile bool m_bStepIFrame;
        /// <summary>
        /// Set when the direction changed: the buffer thread moves every camera to the time shown
        /// before it fills again.
        /// </summary>
        private volatile bool m_bNeedAlign;
        /// <summary>
        /// True when the last fill did not leave a full block; the next pass then fills the same
        /// position again instead of moving on.
        /// </summary>
        private volatile bool m_bLastFillFailed;
        /// <summary>
        /// Bumped by every SyncBuffer_Reset. BufferThread compares a copy taken before Fill_Buffer
        /// with the value after it, and drops a fill that a seek or a turn overtook.
        /// </summary>
        private volatile int m_nResetCount;
        /// <summary>
        /// Set when every camera has an error or no data. It stops further fills, and PlayThread
        /// ends the playback once the blocks already full have been shown.
        /// </summary>
        private volatile bool m_bEndOfData;

        /// <summary>
        /// Raised on the UI thread through BeginInvoke when playback reaches the end of the
        /// recording.
        /// </summary>
        public event System.EventHandler Event_StopNotified;

        /// <summary>
        /// Builds the designer controls first, because the timers need this.components and the
        /// split container must exist before its events are hooked. It then starts stopped,
        /// forwards, at normal speed (index 4) with no time picked, and builds the play maps once
        /// for reuse.
        /// </summary>
        public DisplaySearch()
        {
            InitializeComponent();

            m_listCameras = new List<Camera>();
            m_displayList = new List<SearchOne>();
            m_rectList = new List<Rectangle>();
            servList = new List<NVRClient.Server.Server>();
            m_timeZone = TimeZoneInfo.Local;
            m_StopWatch = new Stopwatch();
            m_nPrevBarPos = -1;
            m_nPlaySpeed = 4;
            m_PlayStatus = PLAYCTRL.STOP;
            m_bForward = true;

            // Both timers are only created here; Thread_Init starts them and Close stops them.
            timer = new System.Windows.Forms.Timer(this.components);
            timer.Interval = 1000;
            timer.Tick += new EventHandler(timer_Tick);
            timer100ms = new System.Windows.Forms.Timer(this.components);
            timer100ms.Interval = 100;
            timer100ms.Tick += new EventHandler(timer100ms_Tick);
            this.splitContainer1.Resize += new EventHandler(splitContainer1_Resize);
            this.splitContainer1.SplitterMoved += new SplitterEventHandler(splitContainer1_SplitterMoved);
            // The time bar's cursor, scale and scroll strips take 70 px; 80 more show four channels.
            this.splitContainer1.SplitterDistance = this.splitContainer1.Height - this.splitContainer1.SplitterWidth - 150;

            // 재생 속도 [1/16] ~ [x16] : 한 단계 표시 간격 = 1초 / 프레임 수 * [0] / [1]
            m_nSpeedMap = new int[9, 2] { { 16, 1 }, { 8, 1 }, { 4, 1 }, { 2, 1 }, { 1, 1 }, { 1, 2 }, { 1, 4 }, { 1, 8 }, { 1, 16 } };
            // One map for each block size from 1 to 30 steps, plus a 90-step map kept in
            // m_byMap_31.
            m_byMap_01 = MakePlayMap(1);
            m_byMap_02 = MakePlayMap(2);
            m_byMap_03 = MakePlayMap(3);
            m_byMap_04 = MakePlayMap(4);
            m_byMap_05 = MakePlayMap(5);
            m_byMap_06 = MakePlayMap(6);
            m_byMap_07 = MakePlayMap(7);
            m_byMap_08 = MakePlayMap(8);
            m_byMap_09 = MakePlayMap(9);
            m_byMap_10 = MakePlayMap(10);
            m_byMap_11 = MakePlayMap(11);
            m_byMap_12 = MakePlayMap(12);
            m_byMap_13 = MakePlayMap(13);
            m_byMap_14 = MakePlayMap(14);
            m_byMap_15 = MakePlayMap(15);
            m_byMap_16 = MakePlayMap(16);
            m_byMap_17 = MakePlayMap(17);
            m_byMap_18 = MakePlayMap(18);
            m_byMap_19 = MakePlayMap(19);
            m_byMap_20 = MakePlayMap(20);
            m_byMap_21 = MakePlayMap(21);
            m_byMap_22 = MakePlayMap(22);
            m_byMap_23 = MakePlayMap(23);
            m_byMap_24 = MakePlayMap(24);
            m_byMap_25 = MakePlayMap(25);
            m_byMap_26 = MakePlayMap(26);
            m_byMap_27 = MakePlayMap(27);
            m_byMap_28 = MakePlayMap(28);
            m_byMap_29 = MakePlayMap(29);
            m_byMap_30 = MakePlayMap(30);
            m_byMap_31 = MakePlayMap(90);
        }

        /// <summary>
        /// The play map of a block of nSteps display steps: [n - 1, step] is 1 when a channel with n
        /// frames in the block shows its next frame at that step, so its frames spread evenly over
        /// the block. Row 30 (more than 30 frames) shows one at every step.
        /// </summary>
        private static byte[,] MakePlayMap(int nSteps)
        {
            byte[,] map = new byte[31, 90];
            for (int row = 0; row < 31; row++)
            {
                // A channel never has more marks than the block has steps, so a row with more
                // frames than steps marks every step.
                int nFrames = Math.Min(row + 1, nSteps);
                // Columns from nSteps up to 89 stay 0. With nSteps 0 the loop never runs, so there
                // is no division by zero.
                for (int step = 0; step < Math.Min(nSteps, 90); step++)
                {
                    // A step is marked when a frame boundary falls inside it: floor((step + 1) * n
                    // / N) > floor(step * n / N). For N = 4 and n = 2 only steps 1 and 3 pass (1 >
                    // 0 and 2 > 1), and the marks add up to exactly n because the sum telescopes.
                    if (row == 30 || (step + 1) * nFrames / nSteps > step * nFrames / nSteps)
                        map[row, step] = 1;
                }
            }
            return map;
        }

        /// <summary>
        /// A play button (PLAYCTRL) or NVRCMD_READ (read again from the time shown). Play, fast,
        /// slow and back play on; fast and slow double and halve the speed on each click; stop
        /// pauses; NEXT shows the next frame, NEXT_I the next second and PREV_I the second before.
        /// </summary>
        public void PlayControl(int nCtrl)
        {
            // Buttons do nothing without cameras or a selected server, or once Close has started.
            if (m_listCameras.Count == 0 || SelectedServer == null || m_bExit)
                return;
            // Reads again from the time shown, as a minute of the day: 13:05 gives 13 * 60 + 5 =
            // 785.
            if (nCtrl == (int)NetAPIWrapper.NVRCMD.NVRCMD_READ)
            {
                m_nCalendarDay = m_nDay;
                SeekTimeBar(m_nHour, m_nMinute, m_nHour * 60 + m_nMinute);
                return;
            }

            PLAYCTRL ctrl = (PLAYCTRL)nCtrl;
            PLAYCTRL prev = m_PlayStatus;
            // Only BACK and PREV_I go backwards; STOP, NEXT and the others count as forward.
            bool bForward = ctrl != PLAYCTRL.BACK && ctrl != PLAYCTRL.PREV_I;
            switch (ctrl)
            {
                case PLAYCTRL.PLAY:
                case PLAYCTRL.BACK:
                    // PLAY and BACK always go back to normal speed.
                    m_nPlaySpeed = 4;
                    break;
                case PLAYCTRL.FAST:
                    // The first FAST gives index 5 (x2), and each further FAST goes one index up,
                    // to at most 8: FAST, FAST, FAST gives 5, 6, 7 (x2, x4, x8).
                    m_nPlaySpeed = (prev == PLAYCTRL.FAST) ? Math.Min(8, m_nPlaySpeed + 1) : 5;
                    break;
                case PLAYCTRL.SLOW:
                    // The first SLOW gives index 3 (1/2), and each further SLOW goes one index
                    // down, to at most 0 (1/16).
                    m_nPlaySpeed = (prev == PLAYCTRL.SLOW) ? Math.Max(0, m_nPlaySpeed - 1) : 3;
                    break;
            }
            // Stored before the device branch, so the status follows the button whichever way the
            // command goes.
            m_PlayStatus = ctrl;
            foreach (SearchOne dlg in m_displayList)
                dlg.PlaySpeed = m_nPlaySpeed;

            // These devices get the command and the speed index. SLOW is sent as PLAY and both
            // second steps as NEXT, and no local thread is woken.
            if (SelectedServer.CompanyID >= 1000)
            {
                // SDVR 장비는 장비가 재생한다
                m_bPlayNow = (ctrl == PLAYCTRL.PLAY || ctrl == PLAYCTRL.FAST || ctrl == PLAYCTRL.SLOW || ctrl == PLAYCTRL.BACK);
                if (ctrl == PLAYCTRL.SLOW)
                    ctrl = PLAYCTRL.PLAY;
                else if (ctrl == PLAYCTRL.NEXT_I || ctrl == PLAYCTRL.PREV_I)
                    ctrl = PLAYCTRL.NEXT;
                SendPlayCtrl(ctrl, m_nPlaySpeed);
                return;
            }

            // Nothing to play before a time was picked on the time bar.
            if (m_nPrevBarPos == -1)
                return;

            // STOP only pauses. The blocks already filled stay, so PLAY goes on from the frame
            // shown without reading again.
            if (ctrl == PLAYCTRL.STOP)
            {
                m_bPlayNow = false;
                return;
            }

            if (bForward != m_bForward)
            {
                // The buffered blocks hold the other direction: the buffer thread clears them and
                // moves every camera to the time shown before it fills again.
                m_bNeedAlign = true;
                m_bForward = bForward;
            }
            // Fast forward above x2 reads key frames only, while backward play always reads every
            // frame Fill_Buffer gives.
            m_bOnly_IFrame = bForward && m_nPlaySpeed > 5;

            // A step ends continuous play and queues one more step. Interlocked is used because
            // PlayThread decrements the count at the same time.
            if (ctrl == PLAYCTRL.NEXT || ctrl == PLAYCTRL.NEXT_I || ctrl == PLAYCTRL.PREV_I)
            {
                m_bPlayNow = false;
                m_bStepIFrame = ctrl == PLAYCTRL.NEXT_I;
                Interlocked.Increment(ref m_nStepCount);
            }
            else
            {
                // Continuous play drops any steps still pending.
                m_nStepCount = 0;
                m_bPlayNow = true;
            }
            // Both threads are woken so neither waits out its timeout before it sees the new
            // flags.
            m_WaitBuffer.Set();
            m_WaitPlay.Set();
        }

        /// <summary>
        /// Leaving the search: stops the playback and the threads, closes the cameras, the file
        /// systems and the media links.
        /// </summary>
        public void Close()
        {
            // If playing, play stops first. After a 50 ms pause, m_bFillStop keeps BufferThread
            // from starting a new fill, and Close waits up to MAX_DELAY_TIME for the fill under
            // way to signal m_WaitFill.
            if (m_bPlayNow && m_WaitFill != null)
            {
                m_bPlayNow = false;
                Thread.Sleep(50);
                m_bFillStop = true;
                m_WaitFill.WaitOne(MAX_DELAY_TIME);
                m_bFillStop = false;
            }
            m_nStepCount = 0;
            m_bCloseMessage = false;
            // Both thread loops end at their next check, and PlayControl ignores buttons from now
            // on.
            m_bExit = true;
            timer.Stop();
            timer100ms.Stop();

            try
            {
                // Closing the file system is best effort: an exception is only logged, so the
                // threads and cameras are still shut down.
                if (m_netSearchFS != null)
                    NVRFS_REQUEST_CLOSE();
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }

            // The play thread may be waiting for the UI thread; keep it running while they end.
            foreach (Thread t in new Thread[] { m_ThreadBuffer, m_ThreadPlay })
            {
                while (t != null && t.IsAlive && !t.Join(10))
                    Application.DoEvents();
            }
            m_ThreadBuffer = null;
            m_ThreadPlay = null;
            if (_audioEvents != null)
                AudioWaitForStop();

            // Each camera is closed and the list emptied. Each tile then stops, loses its camera,
            // gets its default title back and clears its handle index.
            foreach (Camera c in m_listCameras)
                c.OpenCamera = false;
            m_listCameras.Clear();
            for (int i = 0; i < m_displayList.Count; i++)
            {
                m_displayList[i].Stop();
                m_displayList[i].m_csCamera = null;
                m_displayList[i].ResetTitle(i);
                m_MultiHandleIndexs[i] = -1;
            }
            // With the bar cleared and m_nPrevBarPos at -1, local playback stays off until a new
            // time is picked.
            timeBar1.clearAll();
            timeBar1.setTimeIndex(0);
            m_nPrevBarPos = -1;
            m_nDay = 0;
            m_nCalendarDay = 0;
            m_PlayStatus = PLAYCTRL.STOP;
        }

        /// <summary>
        /// Opening the search again after Close: the threads and the decoders start again.
        /// </summary>
        public void Thread_Reinit()
        {
            // Without blocks, SyncBuffer_Init has not run yet and the threads would index a null
            // ring, so nothing restarts.
            if (m_stSyncBlock == null)
                return;
            // The ring is emptied before the threads start, so they begin at block 0 with no stale
            // data.
            SyncBuffer_Reset();
            Thread_Init();
        }

        /// <summary>
        /// Starts the decoder of every tile, the audio, the buffer and play threads and the timers.
        /// </summary>
        private void Thread_Init()
        {
            // m_bExit is cleared before the threads start, or their loops would end at once.
            m_bExit = false;
            foreach (SearchOne one in m_displayList)
                one.Start();
            AudioStart();

            // New, unsignaled events for each start, created before the threads that wait on them.
            m_WaitBuffer = new ManualResetEvent(false);
            m_WaitPlay = new ManualResetEvent(false);
            m_ThreadBuffer = new Thread(new ThreadStart(BufferThread));
            m_ThreadBuffer.IsBackground = true;
            m_ThreadBuffer.Start();
            m_ThreadPlay = new Thread(new ThreadStart(PlayThread));
            m_ThreadPlay.IsBackground = true;
            m_ThreadPlay.Start();

            timer.Start();
            timer100ms.Start();
        }

        /// <summary>
        /// Fills the next block, a second of every camera, while playing or stepping; a block that
        /// came back empty is filled again, until every camera reached the end of its recording.
        /// </summary>
        private void BufferThread()
        {
            while (!m_bExit)
            {
                try
                {
                    // Reset before the checks: a stop that waits for m_WaitFill after them waits
                    // for the fill that follows them.
                    m_WaitFill.Reset();
                    // A turn is handled here, not in the play thread, and only while m_bWorNow is
                    // clear. Block_Align gets the read position and the new direction, then the
                    // pass starts over to check the flags again.
                    if (m_bNeedAlign && !m_bWorNow && m_listCameras.Count > 0)
                    {
                        // The direction turned: every camera moves to the time shown.
                        SyncBuffer_Reset();
                        Block_Align(m_nBlockReadPos, m_bForward);
                        m_bNeedAlign = false;
                        continue;
                    }
                    // After a failed fill the same block is tried again, otherwise the next one:
                    // with write position 2 and three blocks, that is block 0.
                    int nPos = m_bLastFillFailed ? m_nBlockWritePos : (m_nBlockWritePos + 1) % MAX_SYNC_BUFFER;
                    // Reasons to idle: no play and no pending step, a stop request, end of data,
                    // an align pending, no cameras or server, a server with a non-zero company ID,
                    // or a block not yet shown. Idle signals m_WaitFill, then waits up to 100 ms
                    // for m_WaitBuffer.
                    if ((!m_bPlayNow && m_nStepCount == 0) || m_bWorNow || m_bFillStop || m_bEndOfData || m_bNeedAlign ||
                        m_listCameras.Count == 0 || SelectedServer == null || SelectedServer.CompanyID != 0 ||
                        m_stSyncBlock[nPos].nBufferStatus != BUFFER_STATUS.EMPTY)
                    {
                        m_WaitFill.Set();
                        m_WaitBuffer.WaitOne(100);
                        m_WaitBuffer.Reset();
                        continue;
                    }
                    // A copy of the reset count, compared after the fill.
                    int nReset = m_nResetCount;
                    m_bFillNow = true;
                    // The write position moves before the fill, so after a failure the next pass
                    // computes the same block again.
                    m_nBlockWritePos = nPos;
                    // A fill counts only if Fill_Buffer returns true and the block is also marked
                    // FULL.
                    bool bFull = Fill_Buffer(nPos, m_bForward, m_bOnly_IFrame) && m_stSyncBlock[nPos].nBufferStatus == BUFFER_STATUS.FULL;
                    if (m_stSyncBlock[nPos].nBufferStatus == BUFFER_STATUS.WORK)
                        SyncBuffer_Clear(nPos);     // stopped while filling
                    m_bFillNow = false;

                    // A reset meanwhile (a seek, a turn) made these results stale.
                    if (nReset != m_nResetCount)
                        continue;
                    // Any fill that did not end FULL makes the next pass retry this position.
                    m_bLastFillFailed = !bFull;
                    // The data has ended only if no camera is left with both no error and a
                    // non-zero last size. With four cameras, three empty and one in error, bEnd
                    // stays true; only the first m_listCameras.Count channels are checked.
                    bool bEnd = true;
                    for (int i = 0; i < m_listCameras.Count; i++)
                    {
                        if (m_nChError[i] == 0 && m_ChDataRef[i].dwSize != 0)
                            bEnd = false;
                    }
                    m_bEndOfData = bEnd;
                }
                catch (Exception ex)
                {
                    // After an exception the fill flag is cleared and m_WaitFill set, so neither
                    // PlayThread nor Close waits on a fill that died.
                    m_bFillNow = false;
                    m_WaitFill.Set();
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Shows the blocks in turn, one step each interval of the play speed; while stopped, shows
        /// the steps asked for, and decodes the frame shown again for a still being captured.
        /// </summary>
        private void PlayThread()
        {
            while (!m_bExit)
            {
                try
                {
                    // The step count is read once, so the whole pass treats it as a step or as
                    // play even if a button changes it meanwhile.
                    bool bStep = m_nStepCount > 0;
                    if (!m_bPlayNow && !bStep)
                    {
                        // While paused, a tile capturing a still is given its last frame again,
                        // unless it is decoding at that moment.
                        foreach (SearchOne dlg in m_displayList)
                        {
                            if (dlg.m_bStillCapture && dlg.m_DataRef != null && !dlg.m_bNowDecode)
                                dlg.SetData(dlg.m_DataRef, dlg.m_byDataBuffer, dlg.m_nDataSize);
                        }
                        m_WaitPlay.WaitOne(50);
                        m_WaitPlay.Reset();
                        continue;
                    }

                    int nPos = m_nBlockReadPos;
                    // Nothing is shown while an align is pending or the read block is not full
                    // yet; the thread checks again every 10 ms.
                    if (m_bNeedAlign || m_stSyncBlock[nPos].nBufferStatus != BUFFER_STATUS.FULL)
                    {
                        // Play ends only when the data ended, no fill runs and no align is
                        // pending, so a block still being filled is shown first. BeginInvoke posts
                        // the event without blocking this thread on the UI.
                        if (m_bEndOfData && !m_bFillNow && !m_bNeedAlign)
                        {
                            // 녹화 끝
                            m_bPlayNow = false;
                            m_nStepCount = 0;
                            m_PlayStatus = PLAYCTRL.STOP;
                            if (Event_StopNotified != null)
                                this.BeginInvoke(Event_StopNotified, new object[] { this, EventArgs.Empty });
                        }
                        m_WaitPlay.WaitOne(10);
                        m_WaitPlay.Reset();
                        continue;
                    }

                    // At least 1, so the interval division below never divides by zero.
                    int nFrames = Math.Max(1, m_stSyncBlock[nPos].nMaxFrames);
                    int nRet;
                    // The frames the tiles show before this pass, kept to tell whether a step
                    // changed anything.
                    CS_DATA_REF[] shown = new CS_DATA_REF[m_displayList.Count];
                    for (int i = 0; i < shown.Length; i++)
                        shown[i] = m_displayList[i].m_DataRef;
                    m_bDisplayNow = true;
                    // NEXT_I on a block already shown in part skips the rest of it: nRet 1 empties
                    // the block and moves on, and the next pass shows the following second.
                    if (bStep && m_bStepIFrame && m_stSyncBlock[nPos].nAccessFrame > 0)
                    {
                        // The block shown in part is passed over: the step shows the next second.
                        nRet = 1;
                    }
                    else if (bStep && m_bStepIFrame)
                    {
                        Display_Frames_I(nPos);
                        nRet = 1;
                    }
                    else
                    {
                        nRet = Display_Frames(nPos, m_bForward);
                    }
                    m_bDisplayNow = false;

                    // With 0 or 9 the block stays at the read position for the next pass. Any
                    // other result empties it, moves the read position on (2 wraps to 0) and wakes
                    // the filler.
                    if (nRet != 0 && nRet != 9)
                    {
                        SyncBuffer_Clear(nPos);
                        m_nBlockReadPos = (nPos + 1) % MAX_SYNC_BUFFER;
                        m_WaitBuffer.Set();
                    }
                    if (bStep)
                    {
                        // A step that showed only frames already shown (the first block after a
                        // turn starts with the frame shown) does not count.
                        for (int i = 0; i < shown.Length; i++)
                        {
                            // References are compared, so a step counts only when some tile got
                            // another data reference.
                            if (shown[i] != m_displayList[i].m_DataRef)
                            {
                                Interlocked.Decrement(ref m_nStepCount);
                                break;
                            }
                        }
                        // Steps do not wait the play interval; the next pass starts at once to
                        // show any step still pending.
                        continue;
                    }
                    // The interval of a step at the play speed; a play button ends it early.
                    int nSpeed = Math.Max(0, Math.Min(8, m_nPlaySpeed));
                    m_WaitPlay.Reset();
                    // The reset comes before the wait, so a Set left from earlier does not cut the
                    // interval short. At index 8 ({1, 16}) with 30 frames the wait is 1000 / 480 =
                    // 2 ms in integer division.
                    m_WaitPlay.WaitOne(1000 * m_nSpeedMap[nSpeed, 0] / (m_nSpeedMap[nSpeed, 1] * nFrames));
                }
                catch (Exception ex)
                {
                    m_bDisplayNow = false;
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// The blocks the threads pass, each with room for a second of every channel, and what each
        /// channel received last.
        /// </summary>
        private void SyncBuffer_Init()
        {
            // Each of the MAX_SYNC_BUFFER blocks gets its own video and audio buffers and, for
            // each channel, a list of frame references and counters. It must run before
            // SyncBuffer_Reset or the threads use the ring.
            m_stSyncBlock = new SyncBlock[MAX_SYNC_BUFFER];
            for (int i = 0; i < MAX_SYNC_BUFFER; i++)
            {
                m_stSyncBlock[i].byBuffer = new byte[MAX_VIDEO_BUFFER];
                m_stSyncBlock[i].byAudioBuffer = new byte[MAX_AUDIO_BUFFER];
                m_stSyncBlock[i].listDataRef = new List<CS_DATA_REF>[MAX_SEARCH_CH];
                for (int ch = 0; ch < MAX_SEARCH_CH; ch++)
                    m_stSyncBlock[i].listDataRef[ch] = new List<CS_DATA_REF>();
                m_stSyncBlock[i].nChFrames = new int[MAX_SEARCH_CH];
                m_stSyncBlock[i].nChAccess = new int[MAX_SEARCH_CH];
                m_stSyncBlock[i].nChAudioSize = new int[MAX_SEARCH_CH];
                m_stSyncBlock[i].nAudioCodec = new int[MAX_SEARCH_CH];
            }
            m_byDisplayBuffer = new byte[MAX_CH_BUFFER];
            m_byAudioBuffer = new byte[MAX_CH_AUDIO_BUFFER];

            // Each channel gets its own data buffer of MAX_CH_BUFFER bytes and its two times.
            m_ChDataRef = new CS_DATA_REF[MAX_SEARCH_CH];
            for (int ch = 0; ch < MAX_SEARCH_CH; ch++)
            {
                m_ChDataRef[ch] = new CS_DATA_REF();
                m_ChDataRef[ch].tmData = new SystemTime();
                m_ChDataRef[ch].tmLocal = new SystemTime();
                m_ChDataRef[ch].data = new byte[MAX_CH_BUFFER];
            }
            m_nChError = new int[MAX_SEARCH_CH];
            m_dbChTime = new double[MAX_SEARCH_CH];
            CheckDayChange = new bool[MAX_SEARCH_CH];
            // The reset also sets the ring positions and clears the end flags.
            SyncBuffer_Reset();
        }

        /// <summary>
        /// Empties every block and forgets what the channels received, for a new position.
        /// </summary>
        private void SyncBuffer_Reset()
        {
            // Wait for a step the play thread is showing; it may be waiting for this thread.
            for (int n = 0; m_bDisplayNow && n < 200; n++)
            {
                // On the UI thread, messages are pumped so a play thread waiting for this thread
                // can finish; the wait lasts at most 200 times 10 ms, which is 2 s.
                if (!this.InvokeRequired)
                    Application.DoEvents();
                Thread.Sleep(10);
            }
            // Every block is emptied, whatever its status.
            for (int i = 0; i < MAX_SYNC_BUFFER; i++)
                SyncBuffer_Clear(i);
            for (int ch = 0; ch < MAX_SEARCH_CH; ch++)
            {
                // Zero size and no error mark each channel as not yet read at the new position.
                m_ChDataRef[ch].dwSize = 0;
                m_nChError[ch] = 0;
                m_dbChTime[ch] = 0;
            }
            // Read 0 and write MAX_SYNC_BUFFER - 1, so the next fill lands in the block read
            // first.
            m_nBlockReadPos = 0;
            m_nBlockWritePos = MAX_SYNC_BUFFER - 1;
            m_bLastFillFailed = false;
            m_bEndOfData = false;
            // The bump makes a fill still running in BufferThread drop its results.
            m_nResetCount++;
        }

        /// <summary>
        /// Empties one block for reuse: the status becomes EMPTY, the counts are zero, the play map
        /// is dropped and the reference lists are cleared. Its byte buffers are kept, not allocated
        /// again.
        /// </summary>
        private void SyncBuffer_Clear(int nBuffIdx)
        {
            m_stSyncBlock[nBuffIdx].nBufferStatus = BUFFER_STATUS.EMPTY;
            m_stSyncBlock[nBuffIdx].nTotalFrames = 0;
            m_stSyncBlock[nBuffIdx].nDataSize = 0;
            m_stSyncBlock[nBuffIdx].nMaxFrames = 0;
            m_stSyncBlock[nBuffIdx].nAccessFrame = 0;
            m_stSyncBlock[nBuffIdx].byPlayMap = null;
            m_stSyncBlock[nBuffIdx].dbBlockTime = 0;
            for (int ch = 0; ch < MAX_SEARCH_CH; ch++)
            {
                m_stSyncBlock[nBuffIdx].listDataRef[ch].Clear();
                m_stSyncBlock[nBuffIdx].nChFrames[ch] = 0;
                m_stSyncBlock[nBuffIdx].nChAccess[ch] = 0;
                m_stSyncBlock[nBuffIdx].nChAudioSize[ch] = 0;
                m_stSyncBlock[nBuffIdx].nAudioCodec[ch] = 0;
            }
        }

        /// <summary>
        /// Playback reached another day: its recorded minutes fill the time bar, then the
        /// playback goes on as it was.
        /// </summary>
        private void Timebar_Update_Thread()
        {
            // Play resumes afterwards only if it was on when the day changed.
            bool bResume = m_bPlayNow;
            m_nCalendarDay = m_nDay;
            GetHours();
            // The wait ends when m_requestPB reaches zero, after 100 tries of 100 ms (10 s), or on
            // exit.
            for (int n = 0; m_requestPB > 0 && n < 100 && !m_bExit; n++)
                Thread.Sleep(100);
            if (bResume && !m_bExit)
            {
                // The status from before the change comes back, and the play thread is woken at
                // once.
                m_PlayStatus = m_PrevStatus;
                m_bPlayNow = true;
                m_WaitPlay.Set();
            }
        }

        /// <summary>
        /// Playback reached another month: the calendar marks its days.
        /// </summary>
        private void Calendar_Update_Thread()
        {
            GetDays();
        }

        /// <summary>
        /// A new set of cameras: nothing buffered, normal speed forwards, no time picked yet.
        /// </summary>
        private void ResetControl()
        {
            // The ring is emptied first, then play goes back to stopped, forward and normal speed.
            // With m_nPrevBarPos at -1, nothing plays until a time is picked.
            SyncBuffer_Reset();
            m_nStepCount = 0;
            m_nPlaySpeed = 4;
            m_bForward = true;
            m_bOnly_IFrame = false;
            m_PlayStatus = PLAYCTRL.STOP;
            m_nPrevBarPos = -1;
            for (int i = 0; i < m_displayList.Count; i++)
            {
                m_displayList[i].ResetTitle(i);
                m_displayList[i].RefreshBackColor(false);
            }
            m_pClientMain.SetControlStop();
        }

        /// <summary>
        /// The server a reply came from: by its media link (company ID 0) or its own link.
        /// </summary>
        private NVRClient.Server.Server GetServerBySockIdx(int cid, int iSockIdx)
        {
            // Returns the first match, or null if there is none. Company ID 0 matches on
            // SockIdxMedia, any other ID on SockIdx: a reply from company 0 on socket 2 matches
            // only a company 0 server with media socket 2.
            foreach (NVRClient.Server.Server s in servList)
            {
                if (s.CompanyID == cid && ((cid == 0) ? s.SockIdxMedia : s.SockIdx) == iSockIdx)
                    return s;
            }
            return null;
        }

        private void timeBar1_ValueChanged(object sender, EventArgs e)
        {
            // Value is only the designer's starting value; seeks come through the time bar's
            // cursor and axis events.
        }

        private delegate void SafenetSearchCmd_Event_Disconnected(object sender, EventArgs e);
        private delegate void Safetest();
        private delegate void SafeSetTimebar(object sender, EventArgs e);
        private delegate void SafenetSearchFS_Result_1DayMinute(object sender, EventArgs e);
        private delegate void SafenetCmd_Event_PlaybackRecordData(object sender, EventArgs e);
        private delegate void SafeSetMarkCalendar(object sender, EventArgs e);
        private delegate void SafeGetHours();
    }
}
