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
        public NVRClientMain m_pClientMain;
        public List<Camera> m_listCameras;

        public event System.EventHandler Event_FocusCamera;
        public event System.EventHandler Event_FullScreen;

        /// <summary>
        /// These events are static, so every DisplaySearch instance shares them. Setting or
        /// resetting one from a second control affects the threads of the first.
        /// </summary>
        private static ManualResetEvent m_WaitProcess;
        private static ManualResetEvent m_WaitFrame;
        private static ManualResetEvent m_WaitFill;
        private static ManualResetEvent m_WaitBuffer;
        private static ManualResetEvent m_WaitPlay;
        /// <summary>
        /// WaitHandle.WaitAny and WaitAll accept at most 64 handles, so this array must stay within
        /// that limit.
        /// </summary>
        private WaitHandle[] m_MultiHandles;
        /// <summary>
        /// Parallel to m_MultiHandles. Presumably it maps the index returned by a wait back to its
        /// own meaning, so both arrays must be built and reordered together.
        /// </summary>
        private int[] m_MultiHandleIndexs;
        /// <summary>
        /// Used as a block count for data passed between the buffer and play threads.
        /// </summary>
        public const int MAX_SYNC_BUFFER = 3;
        public const int MAX_DELAY_TIME = 10000;

        public int m_nYear, m_nMonth, m_nDay;
        public int m_nHour, m_nMinute, m_nSecond;
        public int m_nCalendarDay;
        public double m_dbDisplay;
        public int m_nPrevBarPos;
        public PLAYCTRL m_PlayStatus, m_PrevStatus;
        public volatile bool m_bPlayNow;
        public int m_nPlaySpeed;
        public int m_nInterval;
        private Thread m_ThreadBuffer, m_ThreadPlay;
        /// <summary>
        /// These flags are volatile so the worker threads see changes made on the UI thread without
        /// locking. Volatile gives visibility only, not atomic read-modify-write.
        /// </summary>
        public volatile bool m_bFillNow, m_bWorNow;
        public volatile bool m_bOnly_IFrame;
        public volatile bool m_bForward;
        public volatile bool m_bExit;
        public volatile bool m_bFillStop;
        public string m_strServerIP;
        public int m_nArrayIdx;
        public int m_requestPB;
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

        /// <summary>
        /// Written from the UI side and read by worker loops, so it is volatile rather than guarded
        /// by a lock.
        /// </summary>
        private volatile bool m_bUseQueue = false;
        private volatile bool m_bTryConnectNVRMedia = false;
        public volatile bool m_bIngoreSeek = false;

        /// <summary>
        /// AudioOffset and AudioPlayBufferOffset index into AudioBuffer and AudioPlayBuffer. Each
        /// must stay below its buffer's length, with AudioBufferSize as the capacity they are
        /// checked against.
        /// </summary>
        private byte[] AudioBuffer;
        private byte[] AudioPlayBuffer;
        private int AudioOffset;
        private int AudioPlayBufferOffset;
        private int AudioBufferSize;
        /// <summary>
        /// Used with the audio thread field below, which is separate from m_ThreadBuffer and
        /// m_ThreadPlay.
        /// </summary>
        private SyncEvents _audioEvents;
        private System.Threading.Thread thread;

        /// <summary>
        /// One flag per entry, which callers index the same way as the channel arrays.
        /// </summary>
        public bool[] CheckDayChange;

        // Thread간 데이터 전달을 위한 변수
        private SyncBlock[] m_stSyncBlock;
        /// <summary>
        /// Read and write positions into m_stSyncBlock, shared between threads. Each increment is a
        /// separate read and write, so each position should be advanced by only one thread.
        /// </summary>
        private volatile int m_nBlockWritePos, m_nBlockReadPos;
        /// <summary>
        /// Indexed per channel, like m_nChError and m_dbChTime. These three arrays must be sized to
        /// the same channel count.
        /// </summary>
        public CS_DATA_REF[] m_ChDataRef;
        public int[] m_nChError;
        public double[] m_dbChTime;

        private byte[] m_byDisplayBuffer;
        private byte[] m_byAudioBuffer;

        public int m_nFocusChannel;
        public List<NVRClient.Server.Server> servList;

        private NVRClient.Server.Server SelectedServer;
        /// <summary>
        /// Both are Windows Forms timers, so their Tick handlers run on the UI thread. Any work
        /// they hand to the buffer or play threads must go through the shared flags and events.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Timer timer100ms;
        private bool m_bResizeWindow;
        private double m_lastSearchTime;
        private DateTime m_dtSearchEnd;
        private ResourceManager m_ResourceManager;
        private bool m_bTryNVROpen = false;

        /// <summary>
        /// Volatile because the playback-control and close state are checked from threads other
        /// than the one that sets them.
        /// </summary>
        private volatile bool m_bNowPlayCtrl;
        private volatile bool m_bCloseSearchDone;

        /// <summary>
        /// Each row describes one cell as four values: column, row, column span, row span. Here the
        /// four cameras fill a 2 x 2 grid one cell each.
        /// </summary>
        private int[,] m_view4Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {0, 1, 1, 1},
                                       {1, 1, 1, 1}
                                   };

        /// <summary>
        /// Six cells on a 3 x 3 grid. Two cells span two columns and one spans two rows, so every
        /// grid position is covered exactly once.
        /// </summary>
        private int[,] m_view6Layout = {
                                       {0, 0, 1, 1},
                                       {1, 0, 1, 1},
                                       {2, 0, 1, 1},
                                       {0, 1, 2, 1},
                                       {0, 2, 2, 1},
                                       {2, 1, 1, 2}
                                   };                                   

        /// <summary>
        /// Eight cells on a 4 x 3 grid. Rows 1 and 2 of columns 0 to 1 are wide cells, and the
        /// remaining single cells fill columns 2 and 3.
        /// </summary>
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
        /// <summary>
        /// Ten cells on a 5 x 3 grid. The cell at column 3, row 0 spans two columns, so nothing
        /// else may start at column 4 of that row.
        /// </summary>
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
        /// <summary>
        /// Holds 36 entries on a 6 x 6 grid, one cell each, which matches the largest count in
        /// viewForcameras.
        /// </summary>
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
        /// <summary>
        /// Camera counts that map to square grids of 2 x 2 up to 6 x 6 cells.
        /// </summary>
        private int[] viewForcameras = {4, 9, 16, 25, 36};

        public List<Rectangle> m_rectList;
        public List<SearchOne> m_displayList;

        /// <summary>
        /// All 64 bits are set, so by default no bit excludes anything that is tested against this
        /// mask.
        /// </summary>
        private ulong m_curMask = 0xffffffffffffffff;
        /// <summary>
        /// m_postMask and m_postViewMode appear to hold a second mask and view mode next to the
        /// current ones. Restore them together so the mask and the layout stay consistent.
        /// </summary>
        private ulong m_postMask;

        /// <summary>
        /// Starts at 4, the first entry of viewForcameras and the size of m_view4Layout.
        /// </summary>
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
        /// The speed table and the m_byMap_01 to m_byMap_31 tables are two-dimensional. Their
        /// shapes must match whatever indexes them together.
        /// </summary>
        private int[,] m_nSpeedMap;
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

        public DisplaySearch()
        {
            InitializeComponent();
        }

        public void PlayControl(int nCtrl) { }
        public void Close() { }
        public void Thread_Reinit() { }
        private void Thread_Init() { }
        private void SyncBuffer_Init() { }
        private void SyncBuffer_Reset() { }
        private void SyncBuffer_Clear(int nBuffIdx) { }
        private void Timebar_Update_Thread() { }
        private void Calendar_Update_Thread() { }
        private void ResetControl() { }
        private NVRClient.Server.Server GetServerBySockIdx(int cid, int iSockIdx) { return null; }
        private void timeBar1_ValueChanged(object sender, EventArgs e) { }

        private delegate void SafenetSearchCmd_Event_Disconnected(object sender, EventArgs e);
        private delegate void Safetest();
        private delegate void SafeSetTimebar(object sender, EventArgs e);
        private delegate void SafenetSearchFS_Result_1DayMinute(object sender, EventArgs e);
        private delegate void SafenetCmd_Event_PlaybackRecordData(object sender, EventArgs e);
        private delegate void SafeSetMarkCalendar(object sender, EventArgs e);
        private delegate void SafeGetHours();
    }
}
