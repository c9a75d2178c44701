/*
 * Drives playback search across the connected recorders. It selects and opens cameras, builds
 * calendar and per-minute queries, lines channels up on a common display time and queues incoming
 * frame data into sync blocks. SetSelectedCameras maps each selected camera to a display slot and
 * sets SelectedServer. The calendar handlers then fix the year, month and day before GetHours
 * sends per-camera minute requests. Block_Align sets m_nArrayIdx and waits on m_WaitFrame for each
 * camera, reading m_dbChTime and m_nChError, which GetDataRefInfo fills from a parsed header.
 * AddQueue stamps each queued frame with m_dbChTime[m_nArrayIdx] and compares it against
 * m_dbDisplay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NVRClient.Server;
using System.Threading;
using System.Collections.Concurrent;
using System.Management;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics;


namespace NVRClient
{
    public partial class DisplaySearch : UserControl
    {
        /// <summary>
        /// Copies csData's header into a new entry and appends its payload to the sync block at
        /// m_nBlockWritePos. Video (wDataType 1) goes into the shared byBuffer, and audio
        /// (wDataType 2) goes into the channel's slice of byAudioBuffer. Returns false when the
        /// channel is ahead of m_dbDisplay in the play direction or a buffer limit is hit. Returns
        /// true when the frame was stored, and also when it was dropped by the position, handle or
        /// size checks below.
        /// </summary>
        private bool AddQueue(CS_DATA_REF csData, int SockIdx, int cid)
        {
            // The weekday fields are not copied, so the queued entry keeps whatever a new
            // SystemTime holds there.
            CS_DATA_REF dataRef = new CS_DATA_REF();
            dataRef.tmData = new SystemTime();
            dataRef.tmLocal = new SystemTime();
            dataRef.tmLocal.year = csData.tmLocal.year;
            dataRef.tmLocal.month = csData.tmLocal.month;
            dataRef.tmLocal.day = csData.tmLocal.day;
            dataRef.tmLocal.hour = csData.tmLocal.hour;
            dataRef.tmLocal.minute = csData.tmLocal.minute;
            dataRef.tmLocal.second = csData.tmLocal.second;
            dataRef.tmLocal.millisecond = csData.tmLocal.millisecond;
            dataRef.tmData.year = csData.tmData.year;
            dataRef.tmData.month = csData.tmData.month;
            dataRef.tmData.day = csData.tmData.day;
            dataRef.tmData.hour = csData.tmData.hour;
            dataRef.tmData.minute = csData.tmData.minute;
            dataRef.tmData.second = csData.tmData.second;
            dataRef.tmData.millisecond = csData.tmData.millisecond;
            dataRef.dwSize = csData.dwSize;
            dataRef.byChannel = csData.byChannel;
            dataRef.byCodec = csData.byCodec;
            dataRef.byFrameType = csData.byFrameType;
            dataRef.byFlag = csData.byFlag;
            dataRef.wDataType = csData.wDataType;
            dataRef.wDataInfo1 = csData.wDataInfo1;
            dataRef.wDataInfo2 = csData.wDataInfo2;
            dataRef.byDst = csData.byDst;
            // The stamped time comes from m_dbChTime at m_nArrayIdx, the camera index Block_Align
            // sets before each request, not from handleIdx found below.
            dataRef.dbChTime = m_dbChTime[m_nArrayIdx];

            int writePos = m_nBlockWritePos;
            int handleIdx = -1;
            int tailSize = 0;
            // With CompanyID 0 the last 4 bytes counted in dwSize are not copied; for example,
            // dwSize 1004 copies 1000 bytes.
            if (SelectedServer.CompanyID == 0)
            {
                tailSize = 4;
            }

            // cid 0 finds the handle by channel and socket, and cid 1000 or more adds the cid to
            // the lookup. Any other cid leaves handleIdx at -1, so the frame is dropped below.
            if (cid == 0)
            {
                handleIdx = GetIndexHandleByCameraNo(dataRef.byChannel, SockIdx);
            }
            else if (cid >= 1000)
            {
                handleIdx = GetIndexHandleByCameraNoCid(cid, dataRef.byChannel, SockIdx);
            }

            int audioOffset = 0;
            // Only write positions 0, 1 and 2 are accepted.
            if (writePos >= 3)
            {
                DebugView.Out(string.Format("!!! Overflow Buffer Index {0} ", writePos));
                return true;
            }
            if (handleIdx == -1)
            {
                DebugView.Out("!!! Invalid data has been entered. ");
                return true;
            }
            // The payload (dwSize - tailSize) must fit in data. For example, dwSize 2 with a
            // 4-byte tail is rejected, and so is a null data array.
            if (csData.data == null || dataRef.dwSize < tailSize || dataRef.dwSize - tailSize > csData.data.Length)
            {
                DebugView.Out(string.Format("!!! Invalid data size has been entered. {0} ", dataRef.dwSize));
                return true;
            }

            // In forward play a channel later than m_dbDisplay is held back with false, and an
            // earlier one is stored but logged. Backward play mirrors this.
            if (m_bForward)
            {
                if (m_dbChTime[handleIdx] > m_dbDisplay)
                {
                    return false;
                }
                if (m_dbChTime[handleIdx] < m_dbDisplay)
                {
                    DebugView.Out(string.Format("!!! Need to Check Time (m_dbChTime[i] != m_dbDisplay) = {0} / {1} ", m_dbChTime[handleIdx], m_dbDisplay));
                }
            }
            else
            {
                if (m_dbChTime[handleIdx] < m_dbDisplay)
                {
                    return false;
                }
                if (m_dbChTime[handleIdx] > m_dbDisplay)
                {
                    DebugView.Out(string.Format("!!! Need to Check Time (m_dbChTime[i] != m_dbDisplay) = {0} / {1} ", m_dbChTime[handleIdx], m_dbDisplay));
                }
            }

            if (dataRef.wDataType == 1)
            {
                // The limit test adds the full dwSize, while only dwSize - tailSize is copied and
                // added to nDataSize.
                if (MAX_VIDEO_BUFFER < m_stSyncBlock[writePos].nDataSize + dataRef.dwSize)
                {
                    Console.WriteLine("MAX_VIDEO_BUFFER..........{0} greater than MAX_VIDEO_BUFFER", MAX_VIDEO_BUFFER);
                    return false;
                }
                // The payload is appended at the current fill, and dwSequence keeps that offset so
                // the frame can be located in byBuffer later.
                Array.Copy(csData.data, 0, m_stSyncBlock[writePos].byBuffer, m_stSyncBlock[writePos].nDataSize, dataRef.dwSize - tailSize);
                dataRef.dwSequence = m_stSyncBlock[writePos].nDataSize;
                // Forward play appends to the channel's list and backward play inserts at the
                // front, so the latest-received entry is last or first respectively.
                if (m_bForward)
                {
                    m_stSyncBlock[writePos].listDataRef[handleIdx].Add(dataRef);
                }
                else
                {
                    m_stSyncBlock[writePos].listDataRef[handleIdx].Insert(0, dataRef);
                }
                // Both the per-channel and the block-wide frame counters grow by one for each
                // stored video frame.
                m_stSyncBlock[writePos].nChFrames[handleIdx]++;
                m_stSyncBlock[writePos].nTotalFrames++;
                m_stSyncBlock[writePos].nDataSize += dataRef.dwSize - tailSize;
            }
            else if (dataRef.wDataType == 2)
            {
                // The first audio frame of a channel, or a codec change, restarts that channel's
                // audio fill at 0, so one slice never mixes two codecs.
                if (m_stSyncBlock[writePos].nAudioCodec[handleIdx] == 0)
                {
                    m_stSyncBlock[writePos].nChAudioSize[handleIdx] = 0;
                    m_stSyncBlock[writePos].nAudioCodec[handleIdx] = dataRef.byCodec;
                }
                else if (dataRef.byCodec != m_stSyncBlock[writePos].nAudioCodec[handleIdx])
                {
                    m_stSyncBlock[writePos].nChAudioSize[handleIdx] = 0;
                    m_stSyncBlock[writePos].nAudioCodec[handleIdx] = dataRef.byCodec;
                }

                // Each channel owns MAX_CH_AUDIO_BUFFER bytes starting at handleIdx *
                // MAX_CH_AUDIO_BUFFER. For example, handle 2 with 300 bytes filled writes at 2 *
                // MAX_CH_AUDIO_BUFFER + 300.
                audioOffset = handleIdx * MAX_CH_AUDIO_BUFFER;
                audioOffset += m_stSyncBlock[writePos].nChAudioSize[handleIdx];
                // Both the whole audio buffer and the channel's own slice must hold the payload;
                // otherwise nothing is copied and false is returned.
                if (MAX_AUDIO_BUFFER < audioOffset + dataRef.dwSize - tailSize || MAX_CH_AUDIO_BUFFER < m_stSyncBlock[writePos].nChAudioSize[handleIdx] + dataRef.dwSize - tailSize)
                {
                    Console.WriteLine("MAX_AUDIO_BUFFER..........{0} greater than MAX_AUDIO_BUFFER", MAX_AUDIO_BUFFER);
                    return false;
                }
                if (SelectedServer.CompanyID == 0)
                {
                    tailSize = 4;
                }
                Array.Copy(csData.data, 0, m_stSyncBlock[writePos].byAudioBuffer, audioOffset, dataRef.dwSize - tailSize);
                // Audio fill grows by the copied length only, so the next frame of this channel
                // lands right after it.
                m_stSyncBlock[writePos].nChAudioSize[handleIdx] += dataRef.dwSize - tailSize;
            }
            return true;
        }

        /// <summary>
        /// Parses a little-endian header from Buffer into m_ChDataRef[nIdx]. It reads two blocks of
        /// eight 16-bit time fields, a 32-bit size, four single bytes, three 16-bit values and one
        /// byte. On success it returns the bytes consumed, 47, and on any exception it logs and
        /// returns 0.
        /// </summary>
        private uint GetDataRefInfo(byte[] Buffer, int nIdx)
        {
            uint pos = 0;
            try
            {
                // Each 16-bit field is the low byte then the high byte; for example, 0x34 then
                // 0x12 gives 0x1234.
                m_ChDataRef[nIdx].tmData.year = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmData.month = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmData.weekday = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmData.day = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmData.hour = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmData.minute = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmData.second = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmData.millisecond = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmLocal.year = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmLocal.month = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmLocal.weekday = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmLocal.day = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmLocal.hour = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmLocal.minute = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmLocal.second = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].tmLocal.millisecond = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                // The size is four bytes, lowest first, each shifted 8 bits further than the one
                // before.
                m_ChDataRef[nIdx].dwSize = Buffer[pos++] + (Buffer[pos++] << 8) + (Buffer[pos++] << 16) + (Buffer[pos++] << 24);
                m_ChDataRef[nIdx].byChannel = Buffer[pos++];
                m_ChDataRef[nIdx].byCodec = Buffer[pos++];
                m_ChDataRef[nIdx].byFrameType = Buffer[pos++];
                m_ChDataRef[nIdx].byFlag = Buffer[pos++];
                m_ChDataRef[nIdx].wDataType = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].wDataInfo1 = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].wDataInfo2 = (ushort)(Buffer[pos++] + (Buffer[pos++] << 8));
                m_ChDataRef[nIdx].byDst = Buffer[pos++];
                // The channel time is built from the local time fields only, without milliseconds.
                // An impossible date such as month 0 makes the DateTime constructor throw, so the
                // method returns 0 and m_nChError[nIdx] keeps its earlier value.
                m_dbChTime[nIdx] = CTime.ConvertToUnixTimestamp(new DateTime(m_ChDataRef[nIdx].tmLocal.year, m_ChDataRef[nIdx].tmLocal.month, m_ChDataRef[nIdx].tmLocal.day, m_ChDataRef[nIdx].tmLocal.hour, m_ChDataRef[nIdx].tmLocal.minute, m_ChDataRef[nIdx].tmLocal.second));
                // A zero error marks the channel's header as parsed; Block_Align skips channels
                // whose value is non-zero.
                m_nChError[nIdx] = 0;
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
            return pos;
        }

        /// <summary>
        /// Stops any playback, clears displays and the time bar, closes cameras dropped from the
        /// selection and opens file systems on media-connected servers. It then binds each camera
        /// to the display at its sorted position and requests opening for cameras not yet open. A
        /// null list, or a call while the wait cursor is showing, returns with only m_bNowPlayCtrl
        /// changed.
        /// </summary>
        public void SetSelectedCameras(List<Camera> lstCameras, EventArgs e)
        {
            int i = 0;
            int j = 0;
            bool bSelected = false;

            m_bNowPlayCtrl = false;
            if (lstCameras == null)
            {
                return;
            }
            // The wait cursor set below doubles as a busy marker, so a call made while another
            // selection is in progress returns at once.
            if (this.Cursor == Cursors.WaitCursor)
            {
                return;
            }

            m_nDay = 0;
            Console.WriteLine("Before sort....");
            foreach (Camera camera in lstCameras)
            {
                Console.WriteLine(camera);
            }
            // Sorting uses Camera's own comparison, and the resulting order decides which display
            // slot j each camera gets.
            lstCameras.Sort();
            Console.WriteLine("After sort....");
            foreach (Camera camera in lstCameras)
            {
                Console.WriteLine(camera);
            }

            for (i = 0; i < MAX_SEARCH_CH; i++)
            {
                m_MultiHandleIndexs[i] = -1;
                m_displayList[i].SetCamera(null);
                m_displayList[i].resetDZoom();
            }

            this.Cursor = Cursors.WaitCursor;
            // Stop sequence: stop the main client, clear m_bPlayNow and pause briefly. Then raise
            // m_bFillStop, wait up to MAX_DELAY_TIME on m_WaitFill and lower it again. The
            // calendar handlers repeat this sequence.
            if (m_bPlayNow)
            {
                m_pClientMain.SetControlStop();
                m_bPlayNow = false;
                Thread.Sleep(50);
                m_bFillStop = true;
                m_WaitFill.WaitOne(MAX_DELAY_TIME);
                m_bFillStop = false;
            }

            m_bForward = true;
            m_bOnly_IFrame = false;
            m_PlayStatus = PLAYCTRL.STOP;
            // The last search time starts one second before now, as a Unix timestamp.
            m_lastSearchTime = CTime.ConvertToUnixTimestamp(DateTime.Now) - 1d;

            bool bSeparate = false;
            // If any selected camera's server has CompanyID 2000 or 3000, the time bar is switched
            // into separate mode.
            for (i = 0; i < lstCameras.Count; i++)
            {
                if (lstCameras[i].server != null)
                {
                    if (lstCameras[i].server.CompanyID == 2000 || lstCameras[i].server.CompanyID == 3000)
                    {
                        bSeparate = true;
                        break;
                    }
                }
            }

            timeBar1.clearAll();
            timeBar1.setSeparateMode(bSeparate);
            timeBar1.setTimeIndex(0u);
            m_nPrevBarPos = -1;
            m_pClientMain.ClearSelectionCalendar();
            m_nDay = 0;
            m_nHour = -1;

            // Servers without a media connection have all their cameras and their file system
            // marked closed, so the loops below treat them as not open.
            foreach (NVRClient.Server.Server server in servList)
            {
                server.bCheckedSearch = false;
                if (!server.bMediaConnected && server.cameras != null)
                {
                    foreach (Camera camera in server.cameras)
                    {
                        camera.OpenCamera = false;
                    }
                    server.bOpenFileSystem = false;
                }
            }

            // An empty selection closes every previously listed camera on connected servers,
            // empties the list and resets the calendar.
            if (lstCameras.Count == 0)
            {
                if (m_listCameras.Count > 0)
                {
                    foreach (Camera camera in m_listCameras)
                    {
                        if (camera.server.bMediaConnected)
                        {
                            m_netSearchFS.REQUEST_CLOSE_CAMERA(camera.server, camera.No.ToString("00"));
                        }
                        camera.OpenCamera = false;
                    }
                }
                m_listCameras.Clear();
                m_pClientMain.Reset_Calendar();
                this.Cursor = Cursors.Arrow;
                return;
            }

            // More than MAX_SEARCH_CH cameras returns without opening anything, although the
            // displays were already cleared above.
            if (lstCameras.Count > MAX_SEARCH_CH)
            {
                this.Cursor = Cursors.Arrow;
                return;
            }

            // Old cameras with no new camera of the same name on a server of the same name are
            // closed. Matching ones keep OpenCamera set, so the open loop at the end skips them.
            if (m_listCameras.Count > 0)
            {
                foreach (Camera oldCamera in m_listCameras)
                {
                    bool bFound = false;
                    foreach (Camera newCamera in lstCameras)
                    {
                        if (oldCamera.Name == newCamera.Name && oldCamera.server.Name == newCamera.server.Name)
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        if (oldCamera.server.bMediaConnected)
                        {
                            m_netSearchFS.REQUEST_CLOSE_CAMERA(oldCamera.server, oldCamera.No.ToString("00"));
                        }
                        oldCamera.OpenCamera = false;
                    }
                }
            }

            // The first camera after sorting decides SelectedServer, which AddQueue, GetHours and
            // Block_Align all rely on.
            SelectedServer = lstCameras[0].server;

            bool bOpenFS = false;
            // bOpenFS ends true if at least one media-connected server already has, or now gets,
            // an open file system.
            foreach (NVRClient.Server.Server server in servList)
            {
                if (server.bMediaConnected)
                {
                    if (!server.bOpenFileSystem)
                    {
                        if (NVRFS_REQUEST_OPEN_FILESYSTEM(server))
                        {
                            bOpenFS = true;
                        }
                    }
                    else
                    {
                        bOpenFS = server.bOpenFileSystem;
                    }
                }
            }

            if (!bOpenFS)
            {
                this.Cursor = Cursors.Arrow;
                return;
            }

            if (lstCameras.Count > 0)
            {
                m_listCameras.Clear();
                for (j = 0; j < lstCameras.Count; j++)
                {
                    lstCameras[j].NoRequestData = false;
                    m_listCameras.Add(lstCameras[j]);
                    m_displayList[j].SetCamera(lstCameras[j]);
                    // For CompanyID 1000 or more other than 4000, the camera is tied to its
                    // display's window handle. If it was tied to a different handle, it is closed
                    // first so the open request below binds the new one. Other servers use the
                    // resize panel instead.
                    if (lstCameras[j].server.CompanyID >= 1000 && lstCameras[j].server.CompanyID != 4000)
                    {
                        if ((IntPtr)lstCameras[j].HWnd != m_displayList[j].GetDisplayHandle())
                        {
                            m_netSearchFS.REQUEST_CLOSE_CAMERA(lstCameras[j].server, lstCameras[j].No.ToString("00"));
                            lstCameras[j].OpenCamera = false;
                        }
                        lstCameras[j].HWnd = m_displayList[j].GetDisplayHandle();
                        lstCameras[j].DisplayPos = j;
                    }
                    else
                    {
                        m_displayList[j].setResizePanelDisplay(true);
                    }
                    // The handle index packs the camera number into the low 16 bits and the media
                    // socket index above them. For example, camera 5 on socket 2 gives 5 | 2 << 16
                    // = 131077.
                    m_MultiHandleIndexs[j] = lstCameras[j].No;
                    m_MultiHandleIndexs[j] |= lstCameras[j].server.SockIdxMedia << 16;
                }
                bSelected = true;
            }

            ResetControl();

            if (bSelected)
            {
                // Only cameras on media-connected servers with an open file system are opened.
                // Their servers get bCheckedSearch, which GetDays and GetHours use to pick
                // servers.
                for (i = 0; i < m_listCameras.Count; i++)
                {
                    NVRClient.Server.Server server = m_listCameras[i].server;
                    if (server.bMediaConnected && server.bOpenFileSystem)
                    {
                        server.bCheckedSearch = true;
                        if (!m_listCameras[i].OpenCamera)
                        {
                            m_listCameras[i].OpenCamera = true;
                            m_netSearchFS.REQUEST_OPEN_CAMERA(server, m_listCameras[i]);
                        }
                    }
                }
            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Defaults the month to the current one when unset. Each checked server with an open file
        /// system then gets its 60-byte reply area cleared and a whole-month day request, and the
        /// reply is OR-ed into days, so a day marked by any server stays marked.
        /// </summary>
        public void GetDays()
        {
            byte[] days = new byte[60];
            Array.Clear(days, 0, 60);

            if (m_nYear == 0 || m_nMonth == 0)
            {
                m_nYear = DateTime.Now.Year;
                m_nMonth = DateTime.Now.Month;
            }

            foreach (NVRClient.Server.Server server in servList)
            {
                if (server.bCheckedSearch && server.bOpenFileSystem)
                {
                    Array.Clear(m_byRemoteRet, 0, 60);
                    m_netSearchFS.REQUEST_ALL_DAY(server, m_nYear, m_nMonth);
                    for (int i = 0; i < 60; i++)
                    {
                        days[i] |= m_byRemoteRet[i];
                    }
                }
            }
            days = null;
        }

        /// <summary>
        /// Re-enters itself on the UI thread through Invoke when called from another thread. sender
        /// must be a byte array of at least 31 entries; the first 31, one per day, mark the
        /// calendar for the stored year and month. Any other sender type makes the cast throw.
        /// </summary>
        public void SetMarkCalendar(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafeSetMarkCalendar callback = new SafeSetMarkCalendar(SetMarkCalendar);
                this.Invoke(callback, new object[] { sender, e });
                return;
            }

            byte[] days = new byte[31];
            byte[] source = (byte[])sender;
            Array.Copy(source, days, days.Length);
            m_pClientMain.MarkingCalendar(m_nYear, m_nMonth, days);
        }

        /// <summary>
        /// Ignored while m_bNoEventChangeMonth is set. Otherwise it stops playback, resets every
        /// display, stores the month and clears the day. If any server has an open file system, it
        /// then clears the time bar and calendar selection and asks for the month's days.
        /// </summary>
        public void CalendarMonthChanage(int nYear, int nMonth)
        {
            bool bOpenFS = false;

            if (m_bNoEventChangeMonth)
            {
                return;
            }

            m_pClientMain.SetControlStop();
            if (m_bPlayNow)
            {
                m_bPlayNow = false;
                Thread.Sleep(50);
                m_bFillStop = true;
                m_WaitFill.WaitOne(MAX_DELAY_TIME);
                m_bFillStop = false;
                // Play direction, I-frame mode, speed 4 and STOP status are restored only when
                // playback was running.
                m_bForward = true;
                m_bOnly_IFrame = false;
                m_nPlaySpeed = 4;
                m_PlayStatus = PLAYCTRL.STOP;
            }

            int index = 0;
            // The displays are reset while holding the lock on this control, which excludes any
            // other block locked on the same object.
            lock (this)
            {
                foreach (SearchOne display in m_displayList)
                {
                    display.ResetTitle(index++);
                    display.ResetDecoder();
                    display.FreeDraw();
                    display.RefreshBackColor(true);
                }
            }

            m_nYear = nYear;
            m_nMonth = nMonth;
            // Clearing the day means GetHours will return at its date check until a day is
            // selected.
            m_nDay = 0;
            m_nCalendarDay = 0;

            foreach (NVRClient.Server.Server server in servList)
            {
                if (server.bOpenFileSystem)
                {
                    bOpenFS = true;
                    break;
                }
            }
            if (!bOpenFS)
            {
                return;
            }

            timeBar1.clearAll();
            m_pClientMain.ClearSelectionCalendar();
            GetDays();
        }

        /// <summary>
        /// Runs on the UI thread. It halts the play state while keeping the previous status in
        /// m_PrevStatus, and resets the time bar to a 24-hour range. After validating the stored
        /// date, it sends one per-minute day request per camera whose server is checked and
        /// connected, counting the requests in m_requestPB.
        /// </summary>
        public void GetHours()
        {
            if (this.InvokeRequired)
            {
                SafeGetHours callback = new SafeGetHours(GetHours);
                this.Invoke(callback, new object[0]);
                return;
            }

            if (m_listCameras.Count == 0)
            {
                return;
            }

            if (m_bPlayNow)
            {
                m_bPlayNow = false;
                m_PrevStatus = m_PlayStatus;
                m_PlayStatus = PLAYCTRL.STOP;
            }

            timeBar1.clearAll();
            timeBar1.DispRange24Hours();

            // Years before 2001, or a month or day outside its calendar range, return after the
            // bar is cleared; m_nDay 0 after a month change ends here.
            if (m_nYear < 2001 || m_nMonth < 1 || m_nMonth > 12 || m_nDay < 1 || m_nDay > 31)
            {
                return;
            }

            if (SelectedServer.CompanyID != 4000)
            {
                Program.mainWnd.Cursor = Cursors.WaitCursor;
            }
            // The general-response time is only stamped for CompanyID 1000 or more.
            if (SelectedServer.CompanyID >= 1000)
            {
                // Records the request time in whole seconds.
                SelectedServer.tmGeneralResponse = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            }

            m_requestPB = 0;
            foreach (Camera camera in m_listCameras)
            {
                string cameraNo = camera.No.ToString("00");
                // 1440 is the number of minutes in a day, one reply byte per minute, cleared
                // before each camera's request.
                Array.Clear(m_byRemoteRet, 0, 1440);
                if (camera.server.bCheckedSearch && camera.server.bMediaConnected)
                {
                    m_requestPB++;
                    m_netSearchFS.REQUEST_1DAY_MINUTE(camera.server, cameraNo, m_nYear, m_nMonth, m_nDay);
                }
            }
        }

        /// <summary>
        /// Sends the per-minute day request for cam alone, without the bCheckedSearch or connection
        /// checks and without counting it in m_requestPB.
        /// </summary>
        public void GetCameraHours(int nIdx, Camera cam)
        {
            if (m_listCameras.Count == 0)
            {
                return;
            }

            string cameraNo = cam.No.ToString("00");
            Array.Clear(m_byRemoteRet, 0, 1440);
            m_netSearchFS.REQUEST_1DAY_MINUTE(cam.server, cameraNo, m_nYear, m_nMonth, m_nDay);
        }

        /// <summary>
        /// Loading means the selected server's playbackMask is above zero; with no selected server
        /// the result is false.
        /// </summary>
        public bool IsVideoLoading()
        {
            bool bLoading = false;
            if (SelectedServer != null && SelectedServer.playbackMask > 0L)
            {
                bLoading = true;
            }
            return bLoading;
        }

        /// <summary>
        /// Returns while the selected server has a non-zero playbackMask (unless CompanyID is
        /// 4000), when no file system is open, or when the day is unchanged. Otherwise it stops
        /// playback, resets the play state and time position, stores the new date with no hour or
        /// minute chosen, and requests that day's minutes.
        /// </summary>
        public void CalendarSelectDay(DateTime dateTime)
        {
            bool bOpenFS = false;

            if (SelectedServer != null && SelectedServer.playbackMask != 0L && SelectedServer.CompanyID != 4000)
            {
                return;
            }

            foreach (NVRClient.Server.Server server in servList)
            {
                if (server.bOpenFileSystem)
                {
                    bOpenFS = true;
                    break;
                }
            }
            if (!bOpenFS)
            {
                return;
            }

            if (m_nDay == dateTime.Day)
            {
                return;
            }

            m_lastSearchTime = 0d;
            m_pClientMain.SetControlStop();
            if (SelectedServer.CompanyID >= 1000 && SelectedServer.CompanyID != 4000)
            {
                PlayControl(1);
            }

            // Processing pending window messages around a 100 ms pause lets the stop and
            // play-control requests take effect before the panomorph control is hidden.
            Application.DoEvents();
            Thread.Sleep(100);
            Application.DoEvents();

            if (Program.mainWnd.m_imvCtrlForm != null)
            {
                Program.mainWnd.ShowPanomorphCtrl(false);
            }

            if (m_bPlayNow)
            {
                m_bPlayNow = false;
                Thread.Sleep(50);
                m_bFillStop = true;
                m_WaitFill.WaitOne(MAX_DELAY_TIME);
                m_bFillStop = false;
            }

            m_bForward = true;
            m_bOnly_IFrame = false;
            m_nPlaySpeed = 4;
            m_PlayStatus = PLAYCTRL.STOP;
            timeBar1.setTimeIndex(0u);

            m_nYear = dateTime.Year;
            m_nMonth = dateTime.Month;
            m_nDay = dateTime.Day;
            m_nCalendarDay = m_nDay;
            m_nHour = -1;
            m_nMinute = -1;
            m_nSecond = 0;
            m_nPrevBarPos = -1;

            GetHours();
        }

        /// <summary>
        /// Sets the read positions of sync block nBuffIdx to the last frames (forward) or the first
        /// (backward). It then asks each listed camera for one frame at the stored date and time
        /// and waits for it. The earliest channel time (forward) or latest (backward) among
        /// channels without error becomes m_dbDisplay.
        /// </summary>
        public void Block_Align(int nBuffIdx, bool bForward)
        {
            double dbTime = 0d;
            bool bDst = false;

            // Minute of day: 13:30 gives 13 * 60 + 30 = 810. The DST flag is only passed when
            // IsOverlapTime reports that minute.
            int minuteOfDay = m_nHour * 60 + m_nMinute;
            if (IsOverlapTime(minuteOfDay))
            {
                DebugView.Out(string.Format("NVRClient IsOverlapTime true  {0}", m_bUseDST));
                bDst = m_bUseDST;
            }

            if (bForward)
            {
                // Channels with no frames keep their previous access index.
                m_stSyncBlock[nBuffIdx].nAccessFrame = m_stSyncBlock[nBuffIdx].nMaxFrames - 1;
                for (int ch = 0; ch < MAX_SEARCH_CH; ch++)
                {
                    if (m_stSyncBlock[nBuffIdx].nChFrames[ch] != 0)
                    {
                        m_stSyncBlock[nBuffIdx].nChAccess[ch] = m_stSyncBlock[nBuffIdx].nChFrames[ch] - 1;
                    }
                }

                // The start value exceeds any expected timestamp, so the first error-free channel
                // replaces it; if none succeeds, m_dbDisplay is left unchanged.
                dbTime = 9.999999999e+09;
                for (int i = 0; i < m_listCameras.Count; i++)
                {
                    string cameraNo = m_listCameras[i].No.ToString("00");
                    // m_nArrayIdx is set before the request because AddQueue stamps each queued
                    // frame with m_dbChTime at this index.
                    m_nArrayIdx = i;
                    try
                    {
                        m_nRemoteRet = 0;
                        // The event is reset before the request is sent, so a frame that arrives
                        // at once is not lost.
                        m_WaitFrame.Reset();
                        m_netSearchFS.REQUEST_MOVE_FORWARD(SelectedServer, cameraNo, m_nYear, m_nMonth, m_nDay, m_nHour, m_nMinute, m_nSecond, bDst);
                        // WaitOne gives up after MAX_DELAY_TIME, and a channel whose header was
                        // not parsed in time is still compared using its earlier time unless its
                        // error flag is set.
                        m_WaitFrame.WaitOne(MAX_DELAY_TIME);
                        if (m_nChError[i] != 0)
                        {
                            continue;
                        }
                        if (m_dbChTime[i] < dbTime)
                        {
                            dbTime = m_dbChTime[i];
                            m_dbDisplay = dbTime;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.StackTrace);
                    }
                }
                return;
            }

            m_stSyncBlock[nBuffIdx].nAccessFrame = 0;
            for (int ch = 0; ch < MAX_SEARCH_CH; ch++)
            {
                m_stSyncBlock[nBuffIdx].nChAccess[ch] = 0;
            }

            // Backward search starts from 0, so the latest error-free channel time wins.
            dbTime = 0d;
            for (int i = 0; i < m_listCameras.Count; i++)
            {
                string cameraNo = m_listCameras[i].No.ToString("00");
                m_nArrayIdx = i;
                try
                {
                    m_nRemoteRet = 0;
                    m_WaitFrame.Reset();
                    m_netSearchFS.REQUEST_MOVE_BACKWARD(SelectedServer, cameraNo, m_nYear, m_nMonth, m_nDay, m_nHour, m_nMinute, m_nSecond, bDst);
                    m_WaitFrame.WaitOne(MAX_DELAY_TIME);
                    if (m_nChError[i] != 0)
                    {
                        continue;
                    }
                    if (m_dbChTime[i] > dbTime)
                    {
                        dbTime = m_dbChTime[i];
                        m_dbDisplay = dbTime;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Sends the play command and speed to every connected server with CompanyID 1000 or more;
        /// other servers receive nothing.
        /// </summary>
        private void SendPlayCtrl(PLAYCTRL ctrl, int speed)
        {
            foreach (NVRClient.Server.Server server in servList)
            {
                if (server.CompanyID >= 1000 && server.bConnected)
                {
                    m_netSearchFS.REQUEST_PLAYCONTROL(server, ctrl, speed);
                }
            }
        }
    }
}
