/*
 * Runs the playback search screen. It builds a grid of SearchOne video panels, lays them out from
 * a channel bit mask and a view mode, and turns clicks and drags on a 24-hour time bar into a
 * seek. The Load handler sets things up in order: panels and time bar, then the first layout, sync
 * buffers, network search, wait events and finally the worker threads. A seek starts as a minute
 * index on the time bar and passes through SeekTimeBar. That method stops current play, checks the
 * bar for recorded data, resolves DST overlap, requests first frames in GetFirstFrame, prefills
 * buffer blocks and restarts play. m_bIngoreSeek and the wait cursor make later time bar events
 * return early while a seek is in progress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using NVRClient.Server;

namespace NVRClient
{
    public partial class DisplaySearch : UserControl
    {
        #region Constructor / Initializer

        /// <summary>
        /// Puts each panel back to speed 4, its 1-based number as title and no digital zoom. It
        /// does nothing unless the panel list exists and holds exactly MAX_SEARCH_CH entries, so a
        /// list that is only partly built is left alone.
        /// </summary>
        public void ResetTitle()
        {
            if (m_displayList == null) return;
            if (m_displayList.Count != MAX_SEARCH_CH) return;

            for (int i = 0; i < MAX_SEARCH_CH; i++)
            {
                SearchOne dlg = m_displayList[i];
                // 4 is the same speed value SeekTimeBar gives every panel and m_nPlaySpeed before
                // it starts forward play.
                dlg.PlaySpeed = 4;
                dlg.SetTitle((i + 1).ToString());
                dlg.resetDZoom();
            }
        }

        /// <summary>
        /// Installs a new server list, hands it to the search command object if one exists, and
        /// clears every server's bExceedSession flag. It then resets panel titles and zoom, and
        /// moves the time bar back to index 0 so no position from the previous servers remains
        /// selected.
        /// </summary>
        public void SetServerList(List<NVRClient.Server.Server> sList)
        {
            this.servList = sList;

            if (m_netSearchCmd != null)
            {
                this.m_netSearchCmd.serverList = sList;
            }

            foreach (var serv in this.servList)
            {
                serv.bExceedSession = false;
            }

            if (m_displayList != null && m_displayList.Count == MAX_SEARCH_CH)
            {
                for (int i = 0; i < MAX_SEARCH_CH; i++)
                {
                    SearchOne dlg = m_displayList[i];
                    dlg.SetTitle((i + 1).ToString());
                    dlg.resetDZoom();
                }
            }
            
            if (timeBar1 != null)
            {
                timeBar1.setTimeIndex(0);
                DebugView.Out("timeBar1 SetServerList");
            }
            m_bCloseMessage = true;

        }

        /// <summary>
        /// Sizes the per-channel storage. Each channel gets 1024*1024 = 1,048,576 video bytes and
        /// 32,000 audio bytes, so 16 channels give 16,777,216 video bytes and 512,000 audio bytes.
        /// It also allocates one wait handle slot and one index per channel, which
        /// DisplaySearch_Load later fills with AutoResetEvent objects.
        /// </summary>
        public void SetMaxCamera(int nMax)
        {
            MAX_SEARCH_CH = nMax;
            MAX_CH_BUFFER = 1024 * 1024;  
            MAX_VIDEO_BUFFER = MAX_SEARCH_CH * MAX_CH_BUFFER;
            MAX_CH_AUDIO_BUFFER = 32 * 1000;	// 32KBytes
            MAX_AUDIO_BUFFER = MAX_SEARCH_CH * MAX_CH_AUDIO_BUFFER;
            m_MultiHandles = new WaitHandle[MAX_SEARCH_CH];
            m_MultiHandleIndexs = new int[MAX_SEARCH_CH];
            // Every index starts at -1, the same value DisplaySearch_Load writes again when it
            // creates the handles.
            for (int i = 0; i < MAX_SEARCH_CH; i++)
                m_MultiHandleIndexs[i] = -1;
        }

        private void DisplaySearch_Load(object sender, EventArgs e)
        {
            DebugView.Out("~1");

            UpdateLanguage();

            // The DST capability of m_timeZone is cached once at load time.
            m_bHasDST = m_timeZone.SupportsDaylightSavingTime;

            DebugView.Out("~1-1");
            // Panels must exist before SetPosDisplayWnd runs, because the layout indexes
            // m_displayList directly for every channel up to MAX_SEARCH_CH.
            CreateDisplayWnd();
            CreateTimebarWnd();
            DebugView.Out("~1-2");
            // Mask 0xF sets bits 0 to 3, so panels 1 to 4 are shown in the 2x2 view as the
            // starting layout.
            SetPosDisplayWnd(0xF, 4);
            DebugView.Out("~1-2-1");
            SyncBuffer_Init();
            DebugView.Out("~1-2-2");
            netSearchInit();

            DebugView.Out("~1-3");
            m_nYear = DateTime.Now.Year;
            m_nMonth = DateTime.Now.Month;

            // m_WaitProcess starts unsignaled. m_WaitFill and m_WaitFrame start signaled, so a
            // WaitOne on them returns at once until some fill or frame request resets them.
            m_WaitProcess = new ManualResetEvent(false);
            m_WaitFill = new ManualResetEvent(true);
            m_WaitFill.Set();
            m_WaitFrame = new ManualResetEvent(true);
            m_WaitFrame.Set();

            DebugView.Out("~1-4");
            for (int i = 0; i < MAX_SEARCH_CH; i++)
            {
                // Each channel gets its own unsignaled auto-reset event, and its index goes back
                // to -1.
                m_MultiHandles[i] = new AutoResetEvent(false);
                m_MultiHandleIndexs[i] = -1;
            }
            DebugView.Out("~1-5");
            // The threads start last, after every event and buffer above has been created.
            Thread_Init();
            DebugView.Out("~2");
        }

        /// <summary>
        /// Borrows the main window's resource manager for message strings. If the main window is
        /// not reachable, the exception is only logged and m_ResourceManager keeps its previous
        /// value, which SeekTimeBar later uses for the DST prompt.
        /// </summary>
        private void UpdateLanguage()
        {
            try
            {
                m_ResourceManager = Program.mainWnd.m_ResourceManager;
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Relays the 100 ms tick to every panel. This is a no-op before the panel list exists.
        /// </summary>
        private void timer100ms_Tick(object sender, EventArgs e)
        {
            if (m_displayList == null) return;

            for (int i = 0; i < m_displayList.Count; i++)
            {
                m_displayList[i].timer100ms_Tick();
            }
        }

        /// <summary>
        /// Relays the 1-second tick to each panel, then does two deferred jobs: a relayout
        /// requested by splitContainer1_Resize, and opening file systems for servers flagged with
        /// TryOpenFileSystem.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (m_displayList == null) return;
            for (int i = 0; i < m_displayList.Count; i++)
            {
                m_displayList[i].timer1sec_Tick();
            }

            if (m_bResizeWindow)
            {
                // The flag is cleared before relayout, so a burst of resize events costs at most
                // one relayout per second.
                m_bResizeWindow = false;
                try
                {
                    // A mask of 0 means no layout has been applied yet, so there is nothing to
                    // reapply.
                    if (m_curMask > 0)
                        SetPosDisplayWnd(m_curMask, m_viewMode);
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }

            try
            {
                foreach (var serv in this.servList)
                {
                    if (serv.TryOpenFileSystem)
                    {
                        this.Cursor = Cursors.WaitCursor;
                        // The request is one-shot. The flag is cleared before the attempt, so a
                        // failed open is not retried until something sets TryOpenFileSystem again.
                        serv.TryOpenFileSystem = false;
                        // Opening is only attempted when the media socket index is not -1, media
                        // is connected, and the file system is not already open.
                        if (serv.SockIdxMedia != -1 && serv.bMediaConnected == true && serv.bOpenFileSystem == false)
                        {
                            if (NVRFS_REQUEST_OPEN_FILESYSTEM(serv) == true)
                            {
                                DebugView.Out("NVRMedia Open sucess.............." + serv.Name);
                            }
                        }
                        this.Cursor = Cursors.Arrow;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        public void Set_ClientMain(NVRClientMain pClientMain)
        {
            m_pClientMain = pClientMain;
        }

        /// <summary>
        /// Creates MAX_SEARCH_CH panels and routes their mouse and panel events back to this
        /// control. Each panel's display and decoder index equals its list position, and that
        /// position is what mask bit i and m_rectList[i] refer to in the layout code.
        /// </summary>
        private void CreateDisplayWnd()
        {
            for (int i = 0; i < MAX_SEARCH_CH; i++)
            {
                SearchOne one = new SearchOne();
                one.MouseDoubleClick += one_MouseDoubleClick;
                one.MouseClick += one_MouseClick;
                one.MouseUp += one_MouseUp;
                one.Event_AdjustDisplayRatio += Event_AdjustDisplayRatio;
                one.Event_FullScreen += one_Event_FullScreen;
                one.Event_RequestStillCapture += one_Event_RequestStillCapture;
                one.SetTitle((i + 1).ToString());
                one.D3D = 0;
                one.m_nDisplayIdx = i;
                one.m_nDecoderIdx = i;

                m_displayList.Add(one);
                splitContainer1.Panel1.Controls.Add(one);
            }
        }

        private void one_MouseUp(object sender, MouseEventArgs e)
        {
            // sender = A; sender.X = 10; e.X = 0; ==> X offset == 10 + 0

            SearchOne _this = (SearchOne)sender;

            // Drag-to-swap: only a panel with a camera can be dragged. The release point is
            // converted from panel coordinates to Panel1 coordinates by adding the panel's
            // Location. For example, a panel at (320, 0) released at e.X = 50 gives x = 370.
            if (_this.m_csCamera == null) return;

            int x = e.X + _this.Location.X;
            int y = e.Y + _this.Location.Y;
            // If the release lands outside every visible panel, or on the dragged panel itself,
            // nothing moves.
            SearchOne dest = GetRectPos(x, y);

            if (dest == null)
            {
                return;
            }

            if (dest == null || (dest != null && _this == dest)) return;

            SwapChannelPos(_this, dest);
        }

        /// <summary>
        /// Returns the first visible panel, in list order, whose bounds contain the point, or null
        /// if none do. Hidden panels are never hit.
        /// </summary>
        public SearchOne GetRectPos(int x, int y)
        {
            Point pnt = new Point(x, y);
            for (int i = 0; i < MAX_SEARCH_CH; i++)
            {
                if (m_displayList[i] != null && m_displayList[i].Visible)
                {
                    Size sz = new Size(m_displayList[i].Width, m_displayList[i].Height);
                    Rectangle r = new Rectangle(m_displayList[i].Location, sz);
                    if (r.Contains(pnt)) return m_displayList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Exchanges the location and size of two panels without changing their order in
        /// m_displayList. The next SetPosDisplayWnd call assigns rectangles by list index again,
        /// which puts both panels back in their list-order slots.
        /// </summary>
        public void SwapChannelPos(SearchOne org1, SearchOne new1)
        {
            Point pnt = org1.Location;
            int w = org1.Width;
            int h = org1.Height;

            org1.Location = new1.Location;
            org1.Width = new1.Width;
            org1.Height = new1.Height;

            new1.Location = pnt;
            new1.Width = w;
            new1.Height = h;
            new1.Invalidate();
        }

        void one_Event_RequestStillCapture(object sender, EventArgs e)
        {
            Camera cam;
            cam = (Camera)sender;

            // Sender must be a Camera. The relay command is sent only for servers with CompanyID
            // of at least 1000. It is "3301" followed by the camera number, so camera 5 gives
            // "33015".
            if (cam != null)
            {
                if (cam.server != null)
                {
                    if (cam.server.CompanyID >= 1000)
                    {
                        String strCmd = String.Format("3301{0}", cam.No);
                        m_netCmd.Send_RelayCommand(cam.server, strCmd);
                    }
                }
            }
        }

        void one_Event_FullScreen(object sender, EventArgs e)
        {
            // Sender carries the new full-screen bool. Every panel is updated first, then outside
            // subscribers get the same sender.
            foreach (var dialog in m_displayList)
                dialog.SetFullScreenStatus((bool)sender);

            if(Event_FullScreen != null)
                Event_FullScreen(sender, e);
        }

        /// <summary>
        /// Same panel update as the panel-raised event, but it raises no Event_FullScreen, so
        /// outside code can set the state without an echo.
        /// </summary>
        public void SetFullScreenStatus(bool bEnable)
        {
            foreach (var dialog in m_displayList)
                dialog.SetFullScreenStatus(bEnable);
        }

        void one_MouseClick(object sender, MouseEventArgs e)
        {
            // Exactly one panel, the clicked one, ends up focused, and m_nFocusChannel holds its
            // list index. Every other panel loses focus and has its audio label cleared.
            SearchOne dlg = (SearchOne)sender;
            for (int i = 0; i < m_displayList.Count; i++)
            {
                if (m_displayList[i].Equals(dlg))
                {
                    m_displayList[i].SetFocusCamera(true);
                    m_nFocusChannel = i;

                    // Audio is started only for CompanyID 4000 servers. The camera number is
                    // turned into a zero-based channel (No - 1) for NetSDVR.AudioPlay.
                    if (dlg.m_csCamera != null && dlg.m_csCamera.server != null && dlg.m_csCamera.server.CompanyID == 4000)
                    {
                        NetSDVR.AudioPlay(dlg.m_csCamera.server.CompanyID, dlg.m_csCamera.server.SockIdx, dlg.m_csCamera.No - 1, 1);
                        dlg.lbAudio_On();
                    }

                    // Raised only for the matching panel. The camera passed may be null when the
                    // panel has no camera.
                    if (Event_FocusCamera != null)
                        Event_FocusCamera(dlg.m_csCamera, e);
                }
                else
                {
                    m_displayList[i].SetFocusCamera(false);
                    m_displayList[i].lbAudio_Clear();

                }
            }
        }

        // Assume, As the order of ID, 1st one is biggest window, others is smaller window
        void one_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-click toggles between showing this panel alone and the layout saved before.
            // The first double-click saves m_curMask and m_viewMode, then shows only this panel at
            // 1x1 using mask bit i (panel 3 gives 1 << 3 = 8). The next double-click restores the
            // saved pair.
            SearchOne dlg = (SearchOne)sender;
            Program.mainWnd.bLoadFirstLastScreen = false;

            UInt64 mask = 0;
            for (int i = 0; i < m_displayList.Count; i++)
            {
                if (m_displayList[i].Equals(dlg))
                {
                    m_displayList[i].Show();
                    mask = ((UInt64)1 << i);
                }
                else
                    m_displayList[i].Hide();
            }

            if (m_bFocusCamera == true)
            {
                // On restore, the saved mask decides visibility again, overriding the Show/Hide
                // done in the loop above.
                SetPosDisplayWnd(m_postMask, m_postViewMode);
                m_bFocusCamera = false;

            }
            else
            {
                m_postMask = m_curMask;
                m_postViewMode = m_viewMode;
                SetPosDisplayWnd(mask, 1);
                m_bFocusCamera = true;

            }
        }

        /// <summary>
        /// Closes the panomorph control if it is open, then defers the relayout to timer_Tick
        /// through m_bResizeWindow instead of laying out on every resize event.
        /// </summary>
        private void splitContainer1_Resize(object sender, EventArgs e)
        {
            if (Program.mainWnd.m_imvCtrlForm != null)
            {
                Program.mainWnd.ShowPanomorphCtrl(false);
            }

            m_bResizeWindow = true;
        }

        #region Window Adjust 4~33 Channels

        // viewMode : 01, 04, 06, 08, 09, 10, 12, 16, 25, 32
        private void SetPosDisplayWnd(UInt64 mask, int viewMode)
        {
            // Shows each panel whose bit is set in mask and hides the rest. nBlockIdx ends as the
            // highest set bit, which is the panel the 1x1 case fills. In every other mode,
            // rectangles come from a layout table and are applied by list index 0 to viewMode-1,
            // whatever the mask holds.
            int nBlockIdx = -1;
            int tot_width = splitContainer1.Panel1.Width;
            int tot_height = splitContainer1.Panel1.Height;

            // The mode and mask are stored first so that timer and splitter handlers can reapply
            // exactly this layout later.
            m_viewMode = viewMode;
            m_curMask = mask;

            for (int i = 0; i < MAX_SEARCH_CH; i++)
            {
                if (((mask >> i) & 1) == 1)
                {
                    m_displayList[i].Show();
                    nBlockIdx = i;
                }
                else
                {
                    m_displayList[i].Hide();
                }
            }

            int row, col;
            switch (viewMode)
            {
                case 1: // 1x1
                    if (nBlockIdx != -1)
                    {
                        m_displayList[nBlockIdx].Location = new Point(0, 0);
                        // The minus 1 matches generateRect, which also trims one pixel from each
                        // cell's width and height.
                        m_displayList[nBlockIdx].Width = tot_width - 1;
                        m_displayList[nBlockIdx].Height = tot_height - 1;
                    }
                    break;

                case 4: // 2x2
                    row = 2;
                    col = 2;
                    generateRect(viewMode, row, col, m_view4Layout);
                    break;

                case 6: // 2 x 3
                    row = 2;
                    col = 3;
                    generateRect(viewMode, row, col, m_view6Layout);
                    break;

                case 8: // 4 x 4
                    row = 4;
                    col = 4;
                    generateRect(viewMode, row, col, m_view8Layout);
                    break;

                case 9: // 3 x 3
                    row = 3;
                    col = 3;
                    generateRect(viewMode, row, col, m_view9Layout);
                    break;

                case 10:    // 4 x 4
                    row = 4;
                    col = 4;
                    generateRect(viewMode, row, col, m_view10Layout);
                    break;

                case 12: // 3 x 4
                    row = 3;
                    col = 4;
                    generateRect(viewMode, row, col, m_view12Layout);
                    break;

                case 16: // 4 x 4
                    row = 4;
                    col = 4;
                    generateRect(viewMode, row, col, m_view16Layout);
                    break;


                case 25: // 5 x 5
                    row = 5;
                    col = 5;
                    generateRect(viewMode, row, col, m_view25Layout);
                    break;


                // View 32 uses a 6x6 cell grid with m_view33Layout. generateRect reads only its
                // first 32 rows, one per panel.
                case 32: // 6 x 6
                    row = 6;
                    col = 6;
                    generateRect(viewMode, row, col, m_view33Layout);
                    break;
            }
            if (viewMode > 1)
            {
                // The control is hidden while panels move, so the intermediate positions are not
                // shown, and is shown once all rectangles are applied.
                this.Hide();

                for (int i = 0; i < viewMode; i++)
                {
                    // Guards against a layout with more rectangles than created panels.
                    if(m_displayList.Count > i)
                    {
                        m_displayList[i].Location = m_rectList[i].Location;
                        m_displayList[i].Width = m_rectList[i].Width;
                        m_displayList[i].Height = m_rectList[i].Height;
                    }
                }
                this.Show();
            }

            // After a layout change, every panel that has a camera and a nonzero channel time in
            // m_dbChTime is marked m_bReDraw.
            for (int i = 0; i < m_displayList.Count; i++)
            {
                if (m_displayList[i].m_csCamera != null)
                {
                    if (m_dbChTime[i] != 0)
                        m_displayList[i].m_bReDraw = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds m_rectList from a layout table whose rows hold column, row, column span and row
        /// span in cells. The cell size is Panel1 size divided by col and row using integer
        /// division. For an 800x600 panel in 2x2, a cell is 400x300, and the row {1,0,1,1} gives
        /// Rectangle(400, 0, 399, 299).
        /// </summary>
        private void generateRect(int rects, int row, int col, int[,] rc)
        {
            m_rectList.Clear();
            // Integer division leaves any remainder pixels unused at the right and bottom edges. A
            // width of 801 with 2 columns gives 400-pixel cells.
            int width = splitContainer1.Panel1.Width / col;
            int height = splitContainer1.Panel1.Height / row;

            for (int i = 0; i < rects; i++)
            {
                Rectangle rect = new Rectangle(rc[i, 0] * width, rc[i, 1] * height, rc[i, 2] * width - 1, rc[i, 3] * height - 1);
                m_rectList.Add(rect);
            }
        }

        /// <summary>
        /// Public entry for outside callers. It has the same effect as the internal layout call,
        /// including saving mode and mask.
        /// </summary>
        public void SetViewMode(UInt64 mask, int viewMode)
        {
            SetPosDisplayWnd(mask, viewMode);
        }



        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Unlike a resize, a splitter move relays out immediately, but only once a nonzero
            // mask has been applied.
            if (m_curMask > 0)
                SetPosDisplayWnd(m_curMask, m_viewMode);
        }
        private void Event_AdjustDisplayRatio(object sender, EventArgs e)
        {
            // Sender carries the aspect-ratio choice as a bool, and it is pushed to every panel.
            bool bAdjust = (bool)sender;
            foreach (var dlg in m_displayList)
                dlg.SetDisplayRatio(bAdjust);
        }
        #endregion Window Adjust 4~33 Channels

        #endregion

        #region Timebar

        #region Create / Initialize
        /// <summary>
        /// Wires the axis click, cursor drag and cursor click events, all of which end in a seek.
        /// It then sets up the bar with one row per channel labelled "CH #1", "CH #2" and so on, 24
        /// hours, motion checks off and a motion grid of 1440 bytes per channel, one per minute of
        /// the day (24 * 60 = 1440).
        /// </summary>
        private void CreateTimebarWnd()
        {
            this.timeBar1.Event_panelAxisMouseClick +=
                new System.EventHandler(timeBar_AxisMouseClick);

            this.timeBar1.Event_panelCursorMouseDrag +=
                new System.EventHandler(timeBar_CursorMouseDrag);

            this.timeBar1.Event_panelCursorMouseClick +=
                new System.EventHandler(timeBar_CursorMouseClick);

            int i;
            int cameraCount = MAX_SEARCH_CH;
            string[] DevName = new string[cameraCount];
            bool[] ChkMotion = new bool[cameraCount];
            byte[,] MotionData = new byte[cameraCount, 1440];
            for (i = 0; i < cameraCount; i++)
            {
                DevName[i] = "CH #" + (i + 1);
                ChkMotion[i] = false;
            }

            Array.Clear(MotionData, 0, 1440 * cameraCount);

            this.timeBar1.init(cameraCount, 24, DevName, ChkMotion, MotionData);

            this.timeBar1.clearAll();
        }

        #endregion Create / Initialize


        #region Timebar Click/Drag event
        private void timeBar_AxisMouseClick(object sender, EventArgs e)
        {
            if (this.m_listCameras.Count > 0 && this.m_listCameras[0].server.CompanyID == 1000 && this.Cursor == Cursors.WaitCursor)
                return;

            int seekTime, nHour, nMinute;
            // The time index is minutes since midnight: 615 gives hour 10 and minute 15. The axis
            // click is dropped while the wait cursor shows, but only when the first camera's
            // server has CompanyID 1000. The Count check keeps m_listCameras[0] from being read on
            // an empty list.
            seekTime = (int)timeBar1.getTimeIndex();
            nHour = seekTime / 60;
            nMinute = seekTime % 60;

            SeekTimeBar(nHour, nMinute, seekTime);

        }

        private void timeBar_CursorMouseClick(object sender, EventArgs e)
        {
            // A cursor click is dropped while the wait cursor shows, whatever the server type.
            if (this.Cursor == Cursors.WaitCursor)
                return;
           
            int seekTime, nHour, nMinute;
            seekTime = (int)timeBar1.getTimeIndex();
            nHour = seekTime / 60;
            nMinute = seekTime % 60;
            SeekTimeBar(nHour, nMinute, seekTime);
          
        }

        private void timeBar_CursorMouseDrag(object sender, EventArgs e)
        {
            // Drag has no cursor check of its own and seeks on every drag event. Only the guards
            // inside SeekTimeBar filter these calls.
            int seekTime, nHour, nMinute;
            seekTime = (int)timeBar1.getTimeIndex();
            nHour = seekTime / 60;
            nMinute = seekTime % 60;
            SeekTimeBar(nHour, nMinute, seekTime);
        }


        private void SeekTimeBar(int hour, int minute, int nTime)
        {
            // Seek needs at least one camera and a server list.
            if (this.m_listCameras.Count == 0 || this.servList == null)
                return;
            // m_bIngoreSeek is held for the length of a seek. The Application.DoEvents calls below
            // can dispatch further time bar events, and those re-entrant calls return here.
            if (m_bIngoreSeek == true || m_requestPB > 0)
            {
                Console.WriteLine("Ignore SeekTimeBar................................");
                return;
            }


            int nIdx = 0;
            // Every panel goes back to speed 4 and has its CheckDayChange entry cleared.
            // CheckDayChange needs at least as many entries as m_displayList.
            foreach (var dlg in m_displayList)
            {
                dlg.PlaySpeed = 4;
                CheckDayChange[nIdx++] = false;
            }

            bool bOpenFileSystem = false;
            // With no open file system on any server there is nothing to play, so the bar snaps
            // back to index 0.
            foreach (var serv in this.servList)
            {
                if (serv.bOpenFileSystem == true)
                {
                    bOpenFileSystem = true;
                }
            }

            if (bOpenFileSystem == false)
            {
                timeBar1.setTimeIndex(0);
                DebugView.Out("timeBar1 SeekTimeBar 1");
                return;
            }

            // Both branches show the wait cursor. Other CompanyID values leave the cursor
            // unchanged.
            if(this.m_listCameras[0].server.CompanyID == 1000 || this.m_listCameras[0].server.CompanyID == 4000)
            {
                this.Cursor = Cursors.WaitCursor;
            }
            else if(this.m_listCameras[0].server.CompanyID == 2000 || this.m_listCameras[0].server.CompanyID == 3000)
            {
                this.Cursor = Cursors.WaitCursor;
            }

            m_bIngoreSeek = true;

            m_pClientMain.SetControlStop(); //NVRClientMain's


            if (Program.mainWnd.m_imvCtrlForm != null)
            {
                Program.mainWnd.ShowPanomorphCtrl(false);
            }

            // When play is running, servers with CompanyID of at least 1000 get PlayControl(1),
            // followed by a 50 ms pause. For CompanyID 0 the fill loop is asked to stop through
            // m_bFillStop and waited on for up to MAX_DELAY_TIME. The flag is cleared even if that
            // wait timed out.
            if (m_bPlayNow == true)
            {
                if (SelectedServer.CompanyID >= 1000)
                {
                    PlayControl(1);
                }

                m_bPlayNow = false;
                System.Threading.Thread.Sleep(50);	// Wait 50msec : To Wait Play
                if (SelectedServer.CompanyID == 0)
                {
                    m_bFillStop = true;
                    m_WaitFill.WaitOne((int)MAX_DELAY_TIME);
                    m_bFillStop = false;
                }
            }

            // Play state is reset to forward, all frames, speed 4 and STOP before the new start.
            m_bForward = true;	// Forawrd Play
            m_bOnly_IFrame = false;	// Must be false even when Backward
            m_nPlaySpeed = 4;

            m_PlayStatus = PLAYCTRL.STOP;

            // If no channel row has recorded data at this minute, the bar returns to the last
            // accepted position, or to 0 when none exists yet (-1). For example, with 600 accepted
            // before and nothing recorded at 615, the bar goes back to 600.
            if (IsRecordTime(nTime) == false)
            {
                if (m_nPrevBarPos == -1)
                {
                    DebugView.Out("timeBar1 SeekTimeBar 2");
                    this.timeBar1.setTimeIndex(0);
                }
                else
                {
                    timeBar1.setTimeIndex((uint)m_nPrevBarPos);
                    DebugView.Out("timeBar1 SeekTimeBar 3");
                }
                m_bIngoreSeek = false;

                this.Cursor = Cursors.Arrow;
                return;
            }
            // The minute is accepted: it becomes the position to fall back to next time, and
            // playback starts at second 0.
            m_nPrevBarPos = nTime;
            m_nHour = hour;
            m_nMinute = minute;
            m_nSecond = 0;

            m_bWorNow = true;

            #region DST
            bool bUseDST = false;
            // When the minute is marked as a DST overlap, the user chooses which instance to play.
            // Yes selects bUseDST false and No selects true, and m_bUseDST keeps that choice.
            // Outside an overlap, false is passed to GetFirstFrame and m_bUseDST is left as it
            // was.
            if (IsOverlapTime(nTime))
            {
                DialogResult ret;
                ret = TopMostMessageBox.Show(m_ResourceManager.GetString("MSG27"), m_ResourceManager.GetString("MSG28"), MessageBoxButtons.YesNo);

                if (ret == DialogResult.Yes)
                {
                    bUseDST = false;
                }
                else
                {
                    bUseDST = true;
                }
                m_bUseDST = bUseDST;
                DebugView.Out(string.Format("NVRClient IsOverlapTime true set m_bUseDST {0}", m_bUseDST));
            }
            #endregion


            // For CompanyID 2000 and 3000 servers, the bar is moved to the accepted minute before
            // frames are requested.
            if (m_listCameras[0].server.CompanyID == 2000 || m_listCameras[0].server.CompanyID == 3000)
            {
                this.timeBar1.setTimeIndex((UInt32)m_nPrevBarPos);
            }

            SyncBuffer_Reset();

            // The count only grows on the CompanyID 0 path in GetFirstFrame, so for other servers
            // the prefill is skipped and play starts directly below.
            if (GetFirstFrame(m_nYear, m_nMonth, m_nCalendarDay, m_nHour, m_nMinute, bUseDST) > 0)
            {
                // Display 1st Time Frame
                foreach (var dlg in m_displayList)
                {
                    dlg.RefreshBackColor(true);
                }

                Application.DoEvents();
                Thread.Sleep(100);


                m_bWorNow = true;
                // Blocks 0, 1 and 2 are filled in order, with the write position advanced after
                // each. If block 0 fails, the seek ends without starting play and the guard and
                // cursor are released.
                m_nBlockWritePos = 0;	// Not Playing 1st FileHdr + 1st Date And ready to Read after 1st Frm
                if (Fill_Buffer(0, true, false) == true)
                {
                    m_nBlockWritePos++;
                    Fill_Buffer(1, true, false);
                    m_nBlockWritePos++;
                    Fill_Buffer(2, true, false);	// Previous : Next is currencty writing

                }
                else
                {
                    m_bWorNow = false;
                    m_bIngoreSeek = false;

                    this.Cursor = Cursors.Arrow;
                    return;
                }
            }
            m_bWorNow = false;

            Application.DoEvents();
            // The guard is released after play is started. For CompanyID 0 and 4000 the cursor
            // returns to an arrow. For other servers the wait cursor stays on after this method
            // returns.
            PlayControl(0); // To Start Play
            m_bIngoreSeek = false;


            if (SelectedServer != null)
            {
                PlayControl(0); // To Start Play
                if (SelectedServer.CompanyID == 0 || SelectedServer.CompanyID == 4000)
                {
                    this.Cursor = Cursors.Arrow;
                    return;
                }
                this.Cursor = Cursors.WaitCursor;
            }
        }

        /// <summary>
        /// Stops play like the first part of SeekTimeBar, but always waits on the fill loop
        /// regardless of CompanyID. It sets m_bIngoreSeek and does not clear it, so SeekTimeBar
        /// ignores every call while that flag stays set.
        /// </summary>
        public void setPlayStop()
        {
            this.Cursor = Cursors.WaitCursor;
            m_bIngoreSeek = true;
            m_pClientMain.SetControlStop(); //NVRClientMain's 

            if (m_bPlayNow == true)
            {
                m_bPlayNow = false;
                System.Threading.Thread.Sleep(50);	// Wait 50msec : To Wait Play

                m_bFillStop = true;
                m_WaitFill.WaitOne((int)MAX_DELAY_TIME);
                m_bFillStop = false;
            }
            this.Cursor = Cursors.Arrow;

        }

        /// <summary>
        /// Returns true if any camera row, for rows 0 to m_listCameras.Count - 1, has bit 0x40 set
        /// in its event value at this minute. SeekTimeBar treats that bit as the DST overlap case.
        /// </summary>
        private bool IsOverlapTime(int nSeekMinutes)
        {
            for (int i = 0; i < m_listCameras.Count; i++)
            {
                int nEvent = timeBar1.getCameraEvent(i, nSeekMinutes);

                if ((nEvent & 0x40) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if any of the MAX_SEARCH_CH rows has an event value of 1 or more at this
        /// minute. A value holding only the 0x40 bit also counts as recorded.
        /// </summary>
        public bool IsRecordTime(int nTime)
        {
            int i;
            int nCnt = 0;
            int nRecordEvent = 0;


            for (i = 0; i < MAX_SEARCH_CH; ++i)
            {
                nRecordEvent = timeBar1.getCameraEvent(i, nTime);
                if (nRecordEvent >= 1)
                {
                    nCnt++;
                }
            }

            if (nCnt > 0)
            {
                return true;
            }
            return false;
        }
        #endregion Timebar click event
        #endregion

        #region Network
        public int GetFirstFrame(int nYear, int nMonth, int nDay, int nHour, int nMinute, bool bIsDST)
        {
            string strFileName;
            int nFirstCh = 0;
            bool bTimeOut;
            // The start value is larger than any channel time, so the first nonzero channel time
            // replaces it and m_dbDisplay ends as the earliest one.
            m_dbDisplay = 9.999999999E+9;
            int currentStartTime = 0;
            bool isRequestReadI = false;

            // playbackMask is rebuilt from zero with one bit per requested camera: camera No 3
            // sets 1 << 2 = 4.
            SelectedServer.playbackMask = 0;

            if(SelectedServer != null)
                if (SelectedServer.CompanyID >= 1000)
                    SelectedServer.tmGeneralResponse = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;

            for (int i = 0; i < m_listCameras.Count; i++)
            {
                // The file name is the two-digit camera number, so camera 7 gives "07".
                strFileName = m_listCameras[i].No.ToString("00");
                m_strServerIP = m_listCameras[i].server.IP;
                m_nArrayIdx = i;

                m_listCameras[i].NoRequestData = false;

                try
                {
                    m_nRemoteRet = 0;
                    m_bUseQueue = false;

                    // The request starts at the first minute at or after the chosen one that has
                    // data in this camera's row. If the user picks 615 and data begins at 630, the
                    // request is for 10:30. A camera with no later data is skipped.
                    if ((currentStartTime = IsRecordingTime(i, nHour * 60 + nMinute)) < 0)
                    {
                        continue;
                    }

                    // CompanyID 2000 servers are always asked for the chosen minute, even if
                    // recording starts later.
                    if(m_listCameras[i].server.CompanyID == 2000)
                    {
                        currentStartTime = nHour * 60 + nMinute;
                    }
                    // NVRMedia(1000) also use dvr method for first request
                    if (SelectedServer.CompanyID >= 1000 && SelectedServer.CompanyID != 4000 && isRequestReadI == false)
                    {

                        // Only one REQUEST_READ_I goes out per call for these servers:
                        // isRequestReadI stops it after the first eligible camera. The CompanyID
                        // 4000 branch also requires recording to start exactly at the chosen
                        // minute and switches m_bUseQueue on.
                        SelectedServer.playbackMask |= ((1) << m_listCameras[i].No - 1);
                        m_netSearchFS.REQUEST_READ_I(m_listCameras[i].server, strFileName, nYear, nMonth, nDay, currentStartTime / 60, currentStartTime % 60, 0, bIsDST);
                        isRequestReadI = true;
                    }
                    else if (SelectedServer.CompanyID == 4000 && currentStartTime == nHour * 60 + nMinute && isRequestReadI == false)
                    {
                        SelectedServer.playbackMask |= ((1) << m_listCameras[i].No - 1);
                        m_netSearchFS.REQUEST_READ_I(m_listCameras[i].server, strFileName, nYear, nMonth, nDay, currentStartTime / 60, currentStartTime % 60, 0, bIsDST);
                        isRequestReadI = true;
                        m_bUseQueue = true;
                    } 
                    
                    if (m_listCameras[i].server.CompanyID == 0)
                    {
                        // The event is reset before the request so an earlier signal cannot end
                        // the wait below early.
                        m_WaitFrame.Reset();
                        m_netSearchFS.REQUEST_READ_I(m_listCameras[i].server, strFileName, nYear, nMonth, nDay, currentStartTime / 60, currentStartTime % 60, 0, bIsDST);
                    }

                    if (m_listCameras[i].server.CompanyID == 0)
                    {
                        // Blocking until RESPONSE Arrived
                        // For CompanyID 0, each channel is fetched one at a time. The response
                        // handler must set m_WaitFrame, and a timeout or a channel error leaves
                        // that channel out of the count.
                        bTimeOut = (!m_WaitFrame.WaitOne(MAX_DELAY_TIME));

                        // A channel counts only if its response arrived and m_nChError is 0. Its
                        // first frame is then handed to the panel with dual decoding on, and the
                        // earliest channel time is tracked.
                        if (!bTimeOut && m_nChError[i] == 0)
                        {
                            nFirstCh++;
                            m_displayList[i].bDualDecoding = true;
                            Application.DoEvents();

                            m_displayList[i].SetData(m_ChDataRef[i], m_ChDataRef[i].data, m_ChDataRef[i].dwSize);

                            if (m_dbChTime[i] < m_dbDisplay && m_dbChTime[i] != 0)
                            {
                                m_dbDisplay = m_dbChTime[i];
                            }

                            DebugView.Out(string.Format("GetFirstFrame = {0} - {1} : {2}-{3}-{4} {5}:{6}:{7}.{8}  FT={9} {10}x{11}",
                                i, (m_dbChTime[i] - m_dbDisplay), m_ChDataRef[i].tmLocal.year, m_ChDataRef[i].tmLocal.month,
                                m_ChDataRef[i].tmLocal.day, m_ChDataRef[i].tmLocal.hour, m_ChDataRef[i].tmLocal.minute,
                                m_ChDataRef[i].tmLocal.second, m_ChDataRef[i].tmLocal.millisecond,
                                m_ChDataRef[i].byFrameType, m_ChDataRef[i].wDataInfo1, m_ChDataRef[i].wDataInfo2));


                        }
                     }
                }
                catch (Exception e)
                {
                    // An exception for one camera is logged and the loop moves on to the next
                    // camera.
                    Console.WriteLine(e.Message + Environment.NewLine + e.StackTrace);
                }

            }

            if (SelectedServer != null && SelectedServer.CompanyID >= 1000)
            {
                DebugView.Out(String.Format("Before Waiting... SelectedServer.playbackMask = {0}", SelectedServer.playbackMask));
                // Servers with CompanyID of at least 1000 wait once, after all requests are sent,
                // instead of waiting per channel.
                Utils.Waiting(SelectedServer, 15);
             }        

            Application.DoEvents();
            // Returns the number of CompanyID 0 channels that delivered a first frame. It is
            // always 0 when no camera's server has CompanyID 0.
            return nFirstCh;
        }


        /// <summary>
        /// Scans this camera row from nTime up to minute 1439 and returns the first minute with a
        /// positive event value. It returns -1 when there is none or when nTime is 1440 or more.
        /// </summary>
        public int IsRecordingTime(int nIndex, int nTime)
        {
            for (int i = nTime; i < 1440; i++)
            {
                if (timeBar1.getCameraEvent(nIndex, i) > 0)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

    }
}
