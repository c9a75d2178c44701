/*
 * Fills one of three synchronized playback blocks with recorded video and audio from every search
 * camera, then plays that block onto the per-camera views, and runs a small audio output pipeline.
 * Fill_Buffer copies each camera's current frame into the block's shared byte buffer. It then asks
 * the network search object for that camera's next or previous second, waits on one event per
 * camera, and marks the block FULL or EMPTY while moving m_dbDisplay. Display_Frames and
 * Display_Frames_I read the same block afterwards and return 9 while it is still being filled.
 * Display_Frames steps through the block one tick at a time, paced by a play map chosen by frame
 * count; Display_Frames_I shows a single key frame per camera. Both drive the calendar and time
 * bar from the first frame they show, and PlayAudio gathers audio chunks that AudioThread plays
 * between AudioStart and AudioWaitForStop.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

using System.Security.Cryptography;
using System.Management;

namespace NVRClient
{
    public partial class DisplaySearch : UserControl
    {
        #region Fill Buffer
        /// <summary>
        /// Fills sync block nBuffIdx with the frame each camera currently holds in m_ChDataRef,
        /// asks each camera for more data, then waits for the replies. Returns true with the block
        /// FULL, false with it EMPTY, or true early when m_bExit or m_bFillStop is set. m_WaitFill
        /// stays reset while the fill runs and is set on every return path, so other code can wait
        /// on it for the fill to end.
        /// </summary>
        public bool Fill_Buffer(int nBuffIdx, bool bForward, bool bIFrame)
        {
            int nIdx = 0;
            int nFrames = 0;
            int nAudioSize = 0;
           
            double dbTime = 0;
            int nHandleIdx = -1;
            m_WaitFill.Reset();

            // The stopwatch only times the fill for the debug line written at the end.
            m_StopWatch.Reset();
            m_StopWatch.Start();

            SyncBuffer_Clear(nBuffIdx);

            CS_DATA_REF pDst = null;
            // While the status is WORK, Display_Frames and Display_Frames_I return 9 for this
            // block.
            m_stSyncBlock[nBuffIdx].nBufferStatus = BUFFER_STATUS.WORK;
            m_stSyncBlock[nBuffIdx].nTotalFrames = 0;
            m_stSyncBlock[nBuffIdx].nDataSize = 0;
            m_stSyncBlock[nBuffIdx].bForwardData = bForward;
            m_stSyncBlock[nBuffIdx].bIFrameData = bIFrame;
           
            // dbTime starts at a sentinel: the largest time for forward fills and 0 for backward.
            // These match the start values of GetEarlyCameraTime and GetLastCameraTime, so the
            // empty-block step below can tell when no camera reported a time.
            if (bForward)
            {
                dbTime = 9999999999.0;
            }
            else
            {
                dbTime = 0;
            }

            // This first pass only decides request policy. A camera counts when it has a handle,
            // no error, data waiting and a byDst of 0. Cameras whose data has a nonzero byDst get
            // NoRequestData, so forward fills stop requesting from them; if no camera counts,
            // every flag is cleared so all cameras are asked again.
            bool bFind = false;
            for (nIdx = 0; nIdx < m_listCameras.Count; nIdx++)
            {
                nHandleIdx = GetIndexHandleByCameraNo(m_listCameras[nIdx].No, m_listCameras[nIdx].server.SockIdxMedia);
                if (nHandleIdx == -1)
                    continue;

                if (m_nChError[nIdx] != 0)
                {
                    continue;
                }

                if (m_ChDataRef[nIdx].dwSize == 0)
                {
                    // Data 가 없기만 하면....
                    continue;
                }

                if (m_ChDataRef[nIdx].byDst != 0)
                {
                    // 녹화 파일 , 만약 모두 Load 될때까지 기다린다면...녹화중인 장비의 Live TV는 끊김...
                    m_listCameras[nIdx].NoRequestData = true;
                    continue;
                }

                bFind = true;
            }

            if (!bFind)
            {
                for (nIdx = 0; nIdx < m_listCameras.Count; nIdx++) m_listCameras[nIdx].NoRequestData = false;
            }

            // m_bUseQueue stays true from here until the replies have been awaited; the
            // missing-handle return below clears it as well.
            m_bUseQueue = true;
            for (nIdx = 0; nIdx < m_listCameras.Count; nIdx++)
            {

                // This second pass copies data and sends requests. Each camera that is skipped has
                // its own wait handle set here, so each camera yields one signal for the WaitAny
                // loop below, which counts up to m_listCameras.Count signals.
                nHandleIdx = GetIndexHandleByCameraNo(m_listCameras[nIdx].No, m_listCameras[nIdx].server.SockIdxMedia);
                if (nHandleIdx == -1)
                {
                    // If a camera has no handle, the block is marked empty and waiters are
                    // released before returning.
                    m_bUseQueue = false;
                    m_stSyncBlock[nBuffIdx].nBufferStatus = BUFFER_STATUS.EMPTY;
                    m_WaitFill.Set();
                    return false;
                }
                if (m_nChError[nIdx] != 0)
                {
                    ((AutoResetEvent)m_MultiHandles[nHandleIdx]).Set();
                    continue;
                }
                if (m_ChDataRef[nIdx].dwSize == 0)
                {
                    ((AutoResetEvent)m_MultiHandles[nHandleIdx]).Set();
                    continue;
                }
                // In forward fills, a camera whose last time does not equal m_dbDisplay
                // contributes nothing this round. Its handle is set so the wait below still counts
                // it.
                if (bForward)
                {
                    if (m_dbChTime[nIdx] != m_dbDisplay)
                    {
                        ((AutoResetEvent)m_MultiHandles[nHandleIdx]).Set();
                        continue;
                    }
                }

                // Stopping returns at once, without sending further requests or waiting for
                // replies.
                if (m_bExit)
                {
                    m_WaitFill.Set();
                    return true;
                }
                if (m_bFillStop)
                {
                    m_WaitFill.Set();
                    return true;
                }

                m_strServerIP = m_listCameras[nIdx].server.IP;
                m_nArrayIdx = nIdx;

                // Only wDataType 1 (video) and 2 (audio) are stored; any other type is dropped,
                // but the camera is still asked for more data below.
                if (m_ChDataRef[nIdx].wDataType == 1) // Video
                {
                    // A frame that would run past MAX_VIDEO_BUFFER ends the pass: its handle is
                    // set, and the break leaves this camera and all later ones without a request
                    // or a signal.
                    if (MAX_VIDEO_BUFFER < m_stSyncBlock[nBuffIdx].nDataSize + m_ChDataRef[nIdx].dwSize)
                    {
                        DebugView.Out(string.Format("MAX_VIDEO_BUFFER..........Overflow {0}, frames {1} ",
                            MAX_VIDEO_BUFFER, m_stSyncBlock[nBuffIdx].nTotalFrames));
                        ((AutoResetEvent)m_MultiHandles[nHandleIdx]).Set();
                        break;
                    }

                    // Frames are packed back to back in byBuffer. The copy lands at the current
                    // nDataSize, which is also stored as dwSequence so Display_Frames can find the
                    // bytes again. Example: frames of 12000 and 3000 bytes get dwSequence 0 and
                    // 12000, and nDataSize ends at 15000.
                    Array.Copy(m_ChDataRef[nIdx].data, 0, m_stSyncBlock[nBuffIdx].byBuffer, m_stSyncBlock[nBuffIdx].nDataSize, m_ChDataRef[nIdx].dwSize);

                        // A new CS_DATA_REF and new SystemTime objects are filled field by field,
                        // so the block's entry does not share an object with m_ChDataRef[nIdx].
                        pDst = new CS_DATA_REF();
                        pDst.tmData = new SystemTime();
                        pDst.tmLocal = new SystemTime();
                        pDst.tmLocal.year = m_ChDataRef[nIdx].tmLocal.year; pDst.tmLocal.month = m_ChDataRef[nIdx].tmLocal.month; pDst.tmLocal.day = m_ChDataRef[nIdx].tmLocal.day;
                        pDst.tmLocal.hour = m_ChDataRef[nIdx].tmLocal.hour; pDst.tmLocal.minute = m_ChDataRef[nIdx].tmLocal.minute; pDst.tmLocal.second = m_ChDataRef[nIdx].tmLocal.second; pDst.tmLocal.millisecond = m_ChDataRef[nIdx].tmLocal.millisecond;
                        pDst.tmData.year = m_ChDataRef[nIdx].tmData.year; pDst.tmData.month = m_ChDataRef[nIdx].tmData.month; pDst.tmData.day = m_ChDataRef[nIdx].tmData.day;
                        pDst.tmData.hour = m_ChDataRef[nIdx].tmData.hour; pDst.tmData.minute = m_ChDataRef[nIdx].tmData.minute; pDst.tmData.second = m_ChDataRef[nIdx].tmData.second; pDst.tmData.millisecond = m_ChDataRef[nIdx].tmData.millisecond;
                        pDst.dwSize = m_ChDataRef[nIdx].dwSize;
                        pDst.byChannel = m_ChDataRef[nIdx].byChannel;
                        pDst.byCodec = m_ChDataRef[nIdx].byCodec;
                        pDst.byFrameType = m_ChDataRef[nIdx].byFrameType;
                        pDst.byFlag = m_ChDataRef[nIdx].byFlag;
                        pDst.wDataType = m_ChDataRef[nIdx].wDataType;
                        pDst.wDataInfo1 = m_ChDataRef[nIdx].wDataInfo1;
                        pDst.wDataInfo2 = m_ChDataRef[nIdx].wDataInfo2;
                        pDst.byDst = m_ChDataRef[nIdx].byDst;
                        pDst.dwSequence = m_stSyncBlock[nBuffIdx].nDataSize;

                        m_stSyncBlock[nBuffIdx].listDataRef[nIdx].Add(pDst);
                        // This method adds at most one video frame per camera, so the channel
                        // count is set to 1 rather than incremented, and nTotalFrames counts the
                        // cameras that contributed video.
                        m_stSyncBlock[nBuffIdx].nChFrames[nIdx] = 1;
                        m_stSyncBlock[nBuffIdx].nTotalFrames++;

                    m_stSyncBlock[nBuffIdx].nDataSize += m_ChDataRef[nIdx].dwSize;
                }
                else if (m_ChDataRef[nIdx].wDataType == 2) // Audio
                {
                    // 이전 Codec을 Backup
                    if (m_stSyncBlock[nBuffIdx].nAudioCodec[nIdx] == 0)
                    {
                        // A stored codec of 0 means no audio has been kept yet for this camera in
                        // this block.
                        m_stSyncBlock[nBuffIdx].nChAudioSize[nIdx] = 0;
                        m_stSyncBlock[nBuffIdx].nAudioCodec[nIdx] = m_ChDataRef[nIdx].byCodec;
                    }
                    else
                    {
                        // A change of codec discards the audio already gathered for this camera,
                        // so one slot never mixes codecs.
                        if (m_ChDataRef[nIdx].byCodec != m_stSyncBlock[nBuffIdx].nAudioCodec[nIdx])
                        {
                            m_stSyncBlock[nBuffIdx].nChAudioSize[nIdx] = 0;
                            m_stSyncBlock[nBuffIdx].nAudioCodec[nIdx] = m_ChDataRef[nIdx].byCodec;
                        }
                    }
                    // 오디오만 뽑아낸다!!!!!
                    if (m_ChDataRef[nIdx].dwSize < 4 ||
                        m_stSyncBlock[nBuffIdx].nChAudioSize[nIdx] + (m_ChDataRef[nIdx].dwSize - 4) > MAX_CH_AUDIO_BUFFER)
                    {
                        // Audio that is too short or would overflow the camera's slot is dropped
                        // with only a log entry; the request below is still sent.
                        DebugView.Out(string.Format("MAX_CH_AUDIO_BUFFER..........Overflow {0}, size {1} ",
                            MAX_CH_AUDIO_BUFFER, m_ChDataRef[nIdx].dwSize));
                    }
                    else
                    {
                        // Each camera owns a fixed slot of MAX_CH_AUDIO_BUFFER bytes in
                        // byAudioBuffer, starting at nIdx * MAX_CH_AUDIO_BUFFER, and new audio is
                        // appended after what the slot already holds. The chunk is copied without
                        // its last 4 bytes, which is why sizes under 4 are refused above before
                        // the subtraction could go negative.
                        nAudioSize = nIdx * MAX_CH_AUDIO_BUFFER;
                        nAudioSize += m_stSyncBlock[nBuffIdx].nChAudioSize[nIdx];
                        Array.Copy(m_ChDataRef[nIdx].data, 0, m_stSyncBlock[nBuffIdx].byAudioBuffer, nAudioSize, m_ChDataRef[nIdx].dwSize - 4);
                        m_stSyncBlock[nBuffIdx].nChAudioSize[nIdx] += m_ChDataRef[nIdx].dwSize - 4;
                    }
                }

                Camera no = m_listCameras[nIdx];
                // Camera numbers are sent as two digits, for example 7 becomes "07".
                string nCh = no.No.ToString("00");
                // Forward requests use the I-frame variant when bIFrame is set, and a camera
                // flagged NoRequestData gets no request and has its handle set instead. Backward
                // always asks for the previous I-frame second, whatever bIFrame and NoRequestData
                // say.
                if (bForward)
                {
                    //REQUEST NEXT
                    if (!no.NoRequestData && bIFrame)
                    {
                        m_netSearchFS.REQUEST_NEXT_I_1SECOND(no.server, nCh);
                    }
                    else if (!no.NoRequestData)
                    {
                        m_netSearchFS.REQUEST_NEXT_1SECOND(no.server, nCh);
                    }
                    else
                    {
                        ((AutoResetEvent)m_MultiHandles[nHandleIdx]).Set();
                    }
                }
                else
                {
                    //REQUEST PREV
                    m_netSearchFS.REQUEST_PREV_I_1SECOND(no.server, nCh);
                }
            }

            //AutoResetEvent
            m_WaitFrame.Reset();
            m_nRemoteRet = 0;
            // Each WaitAny returns when one handle is signalled, or after 5 seconds. The loop ends
            // after m_listCameras.Count signals or at the first timeout. The handles are
            // AutoResetEvents, so each signal is consumed once, and a handle set twice before
            // being consumed counts only once. Application.DoEvents keeps the calling thread
            // pumping window messages between waits.
            int nLoop = 0;
            int nSignedIndex = WaitHandle.WaitTimeout;
            do
            {
                Application.DoEvents();
                nSignedIndex = WaitHandle.WaitAny(m_MultiHandles, 5000);
                if (nSignedIndex == WaitHandle.WaitTimeout)
                {
                    break;
                }
            }
            while (++nLoop != m_listCameras.Count);
            m_bUseQueue = false;

            // nFrames ends as the largest per-camera frame count. dbTime is recomputed from the
            // camera times after the replies: the earliest for forward fills, the latest for
            // backward.
            for (nIdx = 0; nIdx < m_listCameras.Count; nIdx++)
            {
                m_stSyncBlock[nBuffIdx].dbBlockTime = m_dbDisplay;
                m_stSyncBlock[nBuffIdx].nAccessFrame = 0;

                if (m_stSyncBlock[nBuffIdx].nChFrames[nIdx] > nFrames)
                {
                    nFrames = m_stSyncBlock[nBuffIdx].nChFrames[nIdx];
                }

                if (bForward)
                {
                    dbTime = this.GetEarlyCameraTime(bForward);
                }
                else
                {
                    dbTime = this.GetLastCameraTime(bForward);
                }
            }

            if (m_stSyncBlock[nBuffIdx].nTotalFrames == 0)
            {
                // 하나의 Camera Active Frame이 없을시...
                m_stSyncBlock[nBuffIdx].nBufferStatus = BUFFER_STATUS.EMPTY;
                m_WaitFill.Set();

                // With no frames, playback time still moves so the next fill asks for a different
                // second. Forward jumps to the earliest camera time if it is later, or steps one
                // unit when no camera reported a time. Backward jumps to the latest camera time if
                // it is earlier, or steps back one unit. Example: m_dbDisplay 500 with camera
                // times 0 and 530 moves to 530; a time equal to m_dbDisplay leaves it unchanged.
                if (bForward)
                {
                    if (dbTime == 9999999999.0)
                    {
                        if (m_dbDisplay < 9999999999.0)
                        {
                            m_dbDisplay++;
                        }
                    }
                    else
                    {
                        if (dbTime > m_dbDisplay)
                        {
                            m_dbDisplay = dbTime;
                        }
                    }
                }
                else if (!bForward)
                {
                    if (dbTime == 0)
                    {	
                        m_dbDisplay--;
                    }
                    else
                    {
                        if (dbTime < m_dbDisplay)
                        {
                            m_dbDisplay = dbTime;
                        }
                    }
                }

                return false;
            }

            // The count is capped at 90 to match the 90-tick limit Display_Frames applies. Counts
            // 1 to 30 get their own map, and any other count shares m_byMap_31.
            if (nFrames > 90)
            {
                nFrames = 90;
            }

            m_stSyncBlock[nBuffIdx].nMaxFrames = nFrames;
            switch (m_stSyncBlock[nBuffIdx].nMaxFrames)
            {
                case 1:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_01;
                    break;
                case 2:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_02;
                    break;
                case 3:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_03;
                    break;
                case 4:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_04;
                    break;
                case 5:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_05;
                    break;
                case 6:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_06;
                    break;
                case 7:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_07;
                    break;
                case 8:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_08;
                    break;
                case 9:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_09;
                    break;
                case 10:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_10;
                    break;
                case 11:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_11;
                    break;
                case 12:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_12;
                    break;
                case 13:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_13;
                    break;
                case 14:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_14;
                    break;
                case 15:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_15;
                    break;
                case 16:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_16;
                    break;
                case 17:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_17;
                    break;
                case 18:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_18;
                    break;
                case 19:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_19;
                    break;
                case 20:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_20;
                    break;
                case 21:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_21;
                    break;
                case 22:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_22;
                    break;
                case 23:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_23;
                    break;
                case 24:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_24;
                    break;
                case 25:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_25;
                    break;
                case 26:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_26;
                    break;
                case 27:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_27;
                    break;
                case 28:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_28;
                    break;
                case 29:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_29;
                    break;
                case 30:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_30;
                    break;
                default:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_31;
                    break;
            }

            // On success m_dbDisplay moves to dbTime. This is still the sentinel if no camera had
            // a nonzero time that qualified.
            m_dbDisplay = dbTime;
            m_stSyncBlock[nBuffIdx].nBufferStatus = BUFFER_STATUS.FULL;

            m_StopWatch.Stop();
            DebugView.Out(string.Format("--- Fill_Buffer {0} : {1} msec ", nBuffIdx, m_StopWatch.ElapsedMilliseconds));
            m_StopWatch.Reset();
            m_WaitFill.Set();
            return true;
        }

        /// <summary>
        /// Returns the smallest nonzero m_dbChTime among cameras not flagged NoRequestData, or the
        /// start value when none is below it; a zero time counts as no time. Example, forward:
        /// times 0, 120.5 and 118.0 with no flags give 118.0. With bForward false the start is 0,
        /// so only a negative time could replace it.
        /// </summary>
        double GetEarlyCameraTime(bool bForward)
        {
            double dbTime = bForward ? 9999999999.0 : 0;

            int nIdx = 0;
            for (nIdx = 0; nIdx < m_listCameras.Count; nIdx++)
            {
                if ((m_dbChTime[nIdx] < dbTime) && (m_dbChTime[nIdx] != 0) && !m_listCameras[nIdx].NoRequestData)
                {
                    dbTime = m_dbChTime[nIdx];
                }
            }
            return dbTime;
        }

        /// <summary>
        /// Returns the largest nonzero m_dbChTime over all cameras, flagged ones included, if it
        /// exceeds the start value. Example, backward: times 0, 120.5 and 118.0 give 120.5. With
        /// bForward true the start is the sentinel, which comes back unless some time exceeds it.
        /// </summary>
        double GetLastCameraTime(bool bForward)
        {
            double dbTime = bForward ? 9999999999.0 : 0;

            int nIdx = 0;
            for (nIdx = 0; nIdx < m_listCameras.Count; nIdx++)
            {
                if ((m_dbChTime[nIdx] > dbTime) && (m_dbChTime[nIdx] != 0))
                {
                    dbTime = m_dbChTime[nIdx];
                }
            }
            return dbTime;
        }

        #endregion

        #region Display Frames

        /// <summary>
        /// Shows one playback tick of block nBuffIdx, then moves nAccessFrame one step. Returns 0
        /// while ticks remain and 1 once the block is used up (nAccessFrame reaches nMaxFrames
        /// forward, or drops below 0 backward). Returns -1 for an index outside 0 to 2 or an
        /// nMaxFrames of 0, and 9 while the block is being filled. Returns -2 whenever nAccessFrame
        /// is not below nMaxFrames; this is tested before the WORK and zero-frame checks.
        /// </summary>
        public int Display_Frames(int nBuffIdx, bool bForward)
        {
            if (nBuffIdx >= 3 || nBuffIdx < 0)
            {
                return -1;
            }

            if (m_stSyncBlock[nBuffIdx].nAccessFrame >= m_stSyncBlock[nBuffIdx].nMaxFrames)
            {
                return -2;
            }

            if (m_stSyncBlock[nBuffIdx].nBufferStatus == BUFFER_STATUS.WORK)
            {
                return 9;
            }

            if (m_stSyncBlock[nBuffIdx].nMaxFrames == 0)
            {
                return -1;
            }

            int nAccessIdx = 0;
            int nFrames = 0;

            bool bUpdateDisplay = false;
            CS_DATA_REF pDst = null;

            // nMaxFrames is recomputed from the per-camera counts instead of being taken from the
            // fill. It is capped at 90, with a log line naming the camera at which the running
            // maximum passed 90, and the play map is picked again as Fill_Buffer does.
            int nMaxFrame = 0;                    
            for (int nIdx = 0; nIdx < m_listCameras.Count; nIdx++)
            {
                if (m_stSyncBlock[nBuffIdx].nChFrames[nIdx] > nMaxFrame)
                {                    
                    nMaxFrame = m_stSyncBlock[nBuffIdx].nChFrames[nIdx];                                        
                }
                if (nMaxFrame > 90)
                {
                    DebugView.Out(string.Format("#{0} {1} OverFrames {2}", m_listCameras[nIdx].No, m_listCameras[nIdx].Name, nMaxFrame));
                    nMaxFrame = 90;
                }
            }

            m_stSyncBlock[nBuffIdx].nMaxFrames = nMaxFrame;
            switch (m_stSyncBlock[nBuffIdx].nMaxFrames)
            {
                case 1:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_01;
                    break;
                case 2:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_02;
                    break;
                case 3:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_03;
                    break;
                case 4:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_04;
                    break;
                case 5:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_05;
                    break;
                case 6:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_06;
                    break;
                case 7:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_07;
                    break;
                case 8:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_08;
                    break;
                case 9:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_09;
                    break;
                case 10:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_10;
                    break;
                case 11:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_11;
                    break;
                case 12:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_12;
                    break;
                case 13:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_13;
                    break;
                case 14:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_14;
                    break;
                case 15:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_15;
                    break;
                case 16:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_16;
                    break;
                case 17:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_17;
                    break;
                case 18:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_18;
                    break;
                case 19:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_19;
                    break;
                case 20:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_20;
                    break;
                case 21:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_21;
                    break;
                case 22:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_22;
                    break;
                case 23:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_23;
                    break;
                case 24:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_24;
                    break;
                case 25:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_25;
                    break;
                case 26:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_26;
                    break;
                case 27:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_27;
                    break;
                case 28:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_28;
                    break;
                case 29:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_29;
                    break;
                case 30:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_30;
                    break;
                default:
                    m_stSyncBlock[nBuffIdx].byPlayMap = m_byMap_31;
                    break;
            }


            for (int nIdx = 0; nIdx < m_listCameras.Count; nIdx++)
            {
                nFrames = m_stSyncBlock[nBuffIdx].nChFrames[nIdx];
                if (nFrames == 0)
                {
                    continue;
                }

                try
                {
                    if (bForward)
                    {
                        // Audio for the block plays once, on its first tick, only for the focused
                        // channel at play speed 4. The channel's slot is first copied from
                        // byAudioBuffer into m_byAudioBuffer. AudioCount grows even when the view
                        // has bPlayAudio off.
                        if (m_nFocusChannel == nIdx && m_nPlaySpeed == 4 &&
                            m_stSyncBlock[nBuffIdx].nAccessFrame == 0 && m_stSyncBlock[nBuffIdx].nChAudioSize[nIdx] > 0)
                        {
                            int nSize = nIdx * MAX_CH_AUDIO_BUFFER;
                            Array.Copy(m_stSyncBlock[nBuffIdx].byAudioBuffer, nSize, m_byAudioBuffer, 0, m_stSyncBlock[nBuffIdx].nChAudioSize[nIdx]);
                            if (m_displayList[nIdx].bPlayAudio)
                            {
                                PlayAudio(m_byAudioBuffer, m_stSyncBlock[nBuffIdx].nChAudioSize[nIdx], SelectedServer.CompanyID);
                            }
                            m_displayList[nIdx].AudioCount++;
                        }


                        //1초에 해당하는 3프레임이 30프레임보다 많으면 섞는다.

                        if (nFrames > 30)
                        {
                            if (nBuffIdx < 0 || nBuffIdx >= 3) continue;

                            // Cameras with more than 30 frames are paced by row 30 of the play
                            // map, at column nAccessFrame.
                            if (m_stSyncBlock[nBuffIdx].nAccessFrame < 30)
                            {
                                int nFrame = nFrames > 30 ? 30 : 29;
                                if (m_stSyncBlock[nBuffIdx].byPlayMap[nFrame, m_stSyncBlock[nBuffIdx].nAccessFrame] == 0) continue;
                            }
                            else
                            {
                                if (m_stSyncBlock[nBuffIdx].byPlayMap[30, m_stSyncBlock[nBuffIdx].nAccessFrame] == 0) continue;
                            }
                        }
                        else
                        {
                            // Otherwise row nFrames - 1 paces the camera. A camera with 3 frames
                            // reads row 2 at column nAccessFrame, and a zero cell means it shows
                            // nothing on this tick. Ticks from 90 on show nothing for these
                            // cameras.
                            if (m_stSyncBlock[nBuffIdx].nAccessFrame >= 90) continue;
                            if (m_stSyncBlock[nBuffIdx].byPlayMap[nFrames - 1, m_stSyncBlock[nBuffIdx].nAccessFrame] == 0)
                            {
                                continue;
                            }
                        }

                        // nChAccess holds the index of the camera's next stored entry. During
                        // reverse playback nAccessIdx is never assigned, so it stays 0 and the
                        // first stored entry is used.
                        nAccessIdx = m_stSyncBlock[nBuffIdx].nChAccess[nIdx];
                    }

                    // 정상적인 값을 못 가져왔을 때 건너뛴다.
                    if ((nAccessIdx >= m_stSyncBlock[nBuffIdx].nChFrames[nIdx]) || nAccessIdx < 0)
                    {
                        // An out-of-range index is still moved one step in the playback direction
                        // before the camera is skipped.
                        if (bForward)
                        {
                            m_stSyncBlock[nBuffIdx].nChAccess[nIdx] += 1;
                        }
                        else
                        {
                            m_stSyncBlock[nBuffIdx].nChAccess[nIdx] -= 1;
                        }
                        continue;
                    }

                    pDst = m_stSyncBlock[nBuffIdx].listDataRef[nIdx][nAccessIdx];
                    if (pDst == null)
                    {
                        continue;
                    }

                    // A frame with the same second, millisecond and size as the one already shown
                    // on that view is treated as a repeat and passed over.
                    if (m_displayList[nIdx].m_DataRef != null && pDst.tmLocal.second == m_displayList[nIdx].m_DataRef.tmLocal.second &&
                        pDst.tmLocal.millisecond == m_displayList[nIdx].m_DataRef.tmLocal.millisecond && pDst.dwSize == m_displayList[nIdx].m_DataRef.dwSize)
                    {
                        m_stSyncBlock[nBuffIdx].nChAccess[nIdx] += bForward ? 1 : -1;
                        continue;
                    }

                    // Only the first camera shown in this call drives the calendar and time bar,
                    // so one tick updates them at most once.
                    if (bUpdateDisplay == false)
                    {
                        #region Timesearch
                        // A new year or month rebuilds the calendar with m_bNoEventChangeMonth
                        // raised, sleeps one second on the calling thread and pumps messages
                        // before lowering the flag. It then starts Timebar_Update_Thread on a new
                        // thread and selects the date. The time bar index is minutes since
                        // midnight: 13:45 gives 13 * 60 + 45 = 825.
                        if (pDst.tmLocal.year != m_nYear ||
                            pDst.tmLocal.month != m_nMonth)
                        {
                            m_nYear = pDst.tmLocal.year;
                            m_nMonth = pDst.tmLocal.month;
                            m_bNoEventChangeMonth = true;
                            Calendar_Update_Thread();
                            Thread.Sleep(1000);
                            Application.DoEvents();
                            m_bNoEventChangeMonth = false;
                            
                            m_nDay = pDst.tmLocal.day;

                            Thread t = new Thread(new ThreadStart(Timebar_Update_Thread));
                            t.Start();
                            m_pClientMain.SelectDate(new DateTime((int)pDst.tmLocal.year, (int)pDst.tmLocal.month, (int)pDst.tmLocal.day));
                            timeBar1.setTimeIndex((pDst.tmLocal.hour * 60u + pDst.tmLocal.minute));
                            DebugView.Out("timeBar1 Display_Frames 1");
                        }
                        else
                        {
                            // A new day skips the calendar rebuild. Within the same day, only a
                            // changed hour or minute moves the time bar, so a change of seconds
                            // alone causes no update.
                            if (pDst.tmLocal.day != m_nDay)
                            {
                                m_nDay = pDst.tmLocal.day;
                                Thread t = new Thread(new ThreadStart(Timebar_Update_Thread));
                                t.Start();
                                timeBar1.setTimeIndex((pDst.tmLocal.hour * 60u + pDst.tmLocal.minute));
                                m_pClientMain.SelectDate(new DateTime((int)pDst.tmLocal.year, (int)pDst.tmLocal.month, (int)pDst.tmLocal.day));
                                DebugView.Out("timeBar1 Display_Frames 2");
                            }
                            else
                            {
                                if (pDst.tmLocal.hour != m_nHour || pDst.tmLocal.minute != m_nMinute)
                                {
                                    timeBar1.setTimeIndex((pDst.tmLocal.hour * 60u + pDst.tmLocal.minute));
                                    DebugView.Out("timeBar1 Display_Frames 3");
                                }
                            }
                        }
                        // The shown frame's time is recorded so the next call compares against it.
                        m_nYear = pDst.tmLocal.year;
                        m_nMonth = pDst.tmLocal.month;
                        m_nDay = pDst.tmLocal.day;
                        m_nHour = pDst.tmLocal.hour;
                        m_nMinute = pDst.tmLocal.minute;
                        m_nSecond = pDst.tmLocal.second;
                        #endregion

                        bUpdateDisplay = true;
                    }

                    // The frame's bytes are located in the block buffer by dwSequence and dwSize
                    // and copied into m_byDisplayBuffer before SetData. That one buffer is reused
                    // for every camera.
                    Array.Copy(m_stSyncBlock[nBuffIdx].byBuffer, pDst.dwSequence, m_byDisplayBuffer, 0, pDst.dwSize);

                    m_displayList[nIdx].PlaySpeed = m_nPlaySpeed;

                    m_displayList[nIdx].SetData(pDst, m_byDisplayBuffer, pDst.dwSize);

                    // Only a frame actually handed to the view advances nChAccess; a camera whose
                    // play map cell was zero keeps its index for a later tick.
                    if (bForward)
                    {
                        m_stSyncBlock[nBuffIdx].nChAccess[nIdx] += 1;
                    }
                    else
                    {
                        m_stSyncBlock[nBuffIdx].nChAccess[nIdx] -= 1;
                    }
                }
                catch (Exception ee)
                {
                    // An exception for one camera is logged and the loop moves on to the next
                    // camera, leaving that camera's nChAccess where it was.
                    DebugView.Out(ee.Message + Environment.NewLine + ee.StackTrace);
                }
            }

            // Example, forward with nMaxFrames 3: calls start at nAccessFrame 0, 1 and 2 and
            // return 0, 0 and 1, and a fourth call returns -2. Backward from 2: the calls at 2 and
            // 1 return 0, and the call at 0 drops it to -1 and returns 1.
            int iResult = 0;
            if (bForward)
            {
                m_stSyncBlock[nBuffIdx].nAccessFrame += 1;

                if (m_stSyncBlock[nBuffIdx].nAccessFrame < m_stSyncBlock[nBuffIdx].nMaxFrames)
                {
                    iResult = 0;
                }
                else
                    iResult = 1;
            }
            else
            {
                m_stSyncBlock[nBuffIdx].nAccessFrame -= 1;

                iResult = (m_stSyncBlock[nBuffIdx].nAccessFrame < 0) ? 1 : 0;
            }
            return iResult;
        }
        /// <summary>
        /// Shows one frame per camera from block nBuffIdx without play-map pacing: the first video
        /// entry with byFrameType 1, or the first entry when none matches. It then resets the
        /// access counters. Returns 0 when done or when the main window is closing, 9 while the
        /// block is being filled, and -1 when nMaxFrames is 0.
        /// </summary>
        public int Display_Frames_I(int nBuffIdx)
        {
            if (Program.mainWnd.bNowClosing) return 0;
            if (m_stSyncBlock[nBuffIdx].nBufferStatus == BUFFER_STATUS.WORK)
            {
                return 9;
            }

            if (m_stSyncBlock[nBuffIdx].nMaxFrames == 0)
            {
                return -1;
            }

            int nAccessIdx = 0;
            int nFrames = 0;
            int i = 0;

            bool bUpdateDisplay = false;
            CS_DATA_REF pDst = null;

            for (int nIdx = 0; nIdx < m_listCameras.Count; nIdx++)
            {
                nFrames = m_stSyncBlock[nBuffIdx].nChFrames[nIdx];
                if (nFrames == 0)
                {
                    continue;
                }

                nAccessIdx = 0;

                // A single entry is shown as it is. With several, the break leaves i below
                // nFrames, so i == nFrames means no entry matched.
                if (nFrames == 1)
                {
                    pDst = m_stSyncBlock[nBuffIdx].listDataRef[nIdx][nAccessIdx];

                }
                else
                {
                    for (i = 0; i < nFrames; i++)
                    {
                        pDst = m_stSyncBlock[nBuffIdx].listDataRef[nIdx][i];
                        if (pDst.wDataType == 1 && pDst.byFrameType == 1)
                        {
                            break;
                        }
                    }

                    if (i == nFrames)
                    {
                        pDst = m_stSyncBlock[nBuffIdx].listDataRef[nIdx][0];
                    }
                }

                if (pDst == null)
                {
                    continue;
                }

                // This is the same repeat test as in Display_Frames, but here a skipped camera's
                // nChAccess is left unchanged.
                if (m_displayList[nIdx].m_DataRef != null && pDst.tmLocal.second == m_displayList[nIdx].m_DataRef.tmLocal.second &&
                     pDst.tmLocal.millisecond == m_displayList[nIdx].m_DataRef.tmLocal.millisecond && pDst.dwSize == m_displayList[nIdx].m_DataRef.dwSize)
                {
                    continue;
                }

                // Calendar and time bar handling matches Display_Frames and is driven by the first
                // camera shown.
                if (bUpdateDisplay == false)
                {
                    #region Timesearch
                    if (pDst.tmLocal.year != m_nYear ||
                        pDst.tmLocal.month != m_nMonth)
                    {
                        m_nYear = pDst.tmLocal.year;
                        m_nMonth = pDst.tmLocal.month;
                        m_bNoEventChangeMonth = true;
                        Calendar_Update_Thread();
                        Thread.Sleep(1000);
                        Application.DoEvents();
                        m_bNoEventChangeMonth = false;
                        
                        m_nDay = pDst.tmLocal.day;

                        Thread t = new Thread(new ThreadStart(Timebar_Update_Thread));
                        t.Start();
                        m_pClientMain.SelectDate(new DateTime((int)pDst.tmLocal.year, (int)pDst.tmLocal.month, (int)pDst.tmLocal.day));
                        timeBar1.setTimeIndex((pDst.tmLocal.hour * 60u + pDst.tmLocal.minute));
                        DebugView.Out("timeBar1 Display_Frames_I 1");
                    }
                    else
                    {
                        if (pDst.tmLocal.day != m_nDay)
                        {
                            m_nDay = pDst.tmLocal.day;
                            Thread t = new Thread(new ThreadStart(Timebar_Update_Thread));
                            t.Start();
                            timeBar1.setTimeIndex((pDst.tmLocal.hour * 60u + pDst.tmLocal.minute));
                            m_pClientMain.SelectDate(new DateTime((int)pDst.tmLocal.year, (int)pDst.tmLocal.month, (int)pDst.tmLocal.day));
                            DebugView.Out("timeBar1 Display_Frames_I 2");
                        }
                        else
                        {
                            if (pDst.tmLocal.hour != m_nHour || pDst.tmLocal.minute != m_nMinute)
                            {
                                timeBar1.setTimeIndex((pDst.tmLocal.hour * 60u + pDst.tmLocal.minute));
                                DebugView.Out("timeBar1 Display_Frames_I 3");
                            }
                        }
                    }
                    m_nYear = pDst.tmLocal.year;
                    m_nMonth = pDst.tmLocal.month;
                    m_nDay = pDst.tmLocal.day;
                    m_nHour = pDst.tmLocal.hour;
                    m_nMinute = pDst.tmLocal.minute;
                    m_nSecond = pDst.tmLocal.second;
                    #endregion

                    bUpdateDisplay = true;
                }

                Array.Copy(m_stSyncBlock[nBuffIdx].byBuffer, pDst.dwSequence, m_byDisplayBuffer, 0, pDst.dwSize);
                m_displayList[nIdx].SetData(pDst, m_byDisplayBuffer, pDst.dwSize);
                // Each shown camera's nChAccess, and then the block's nAccessFrame, are reset to
                // 0, so a later Display_Frames on this block starts from the first tick and index.
                m_stSyncBlock[nBuffIdx].nChAccess[nIdx] = 0;
            }

            m_stSyncBlock[nBuffIdx].nAccessFrame = 0;
            return 0;
        }

        #endregion

        /// <summary>
        /// Creates a new SyncEvents on each call; AudioThread is started only when no thread is
        /// recorded in thread.
        /// </summary>
        public void AudioStart()
        {
            _audioEvents = new SyncEvents();
            if (thread == null)
            {
                thread = new Thread(AudioThread);
                thread.Start();
            }
        }

        /// <summary>
        /// Signals the exit event, joins the audio thread, then clears the field so AudioStart can
        /// start a new one. AudioStart must have run first, because _audioEvents is used without a
        /// null test.
        /// </summary>
        public void AudioWaitForStop()
        {
            _audioEvents.ExitThreadEvent.Set();
            if (thread != null)
            {
                thread.Join();
                thread = null;
            }
        }

        /// <summary>
        /// Polls every 5 ms: the wait on the exit event doubles as the sleep between checks, and
        /// InputEvent is tested without blocking. When PlayAudio has signalled a handoff,
        /// AudioPlayBuffer is pinned with fixed so its address can go to AUDIO.Play with
        /// AudioPlayBufferOffset bytes, and the offset is then zeroed. Any exception ends the
        /// thread after logging, and the finally block logs the end in every case.
        /// </summary>
        public unsafe void AudioThread()
        {
            try
            {
                while (!_audioEvents.ExitThreadEvent.WaitOne(5))
                {
                    if (_audioEvents.InputEvent.WaitOne(0))
                    {
                        fixed (byte* pBuffer = &AudioPlayBuffer[0])
                        {
                            AUDIO.Play(pBuffer, AudioPlayBufferOffset);
                            AudioPlayBufferOffset = 0;
                        }
                        _audioEvents.InputEvent.Reset();
                    }
                }
            }
            catch (Exception ee)
            {
                DebugView.Out(ee.Message + Environment.NewLine + ee.StackTrace);
            }
            finally
            {
                DebugView.Out(string.Format("AudioThread....End...", new object[0]));
            }
        }

        /// <summary>
        /// Appends nSize bytes to AudioBuffer; when they would not fit, it first hands what has
        /// been gathered to AudioThread. The buffer size depends on nCompanyID: 9600 bytes for
        /// 4000, and 6400 for 0, 1000, 2000 and 3000; other IDs keep the current size. Changing the
        /// size drops any buffered audio. _audioEvents must already exist, so AudioStart has to
        /// have run.
        /// </summary>
        public void PlayAudio(byte[] Buffer, int nSize, int nCompanyID)
        {
            if (nCompanyID == 4000)
            {
                if (AudioBufferSize != 9600)
                {
                    AudioBuffer = null;
                    AudioPlayBufferOffset = 0;
                    AudioOffset = 0;
                    AudioBufferSize = 9600;
                }
            }
            else if (nCompanyID == 0 || nCompanyID == 1000 || nCompanyID == 2000)
            {
                if (AudioBufferSize != 6400)
                {
                    AudioBuffer = null;
                    AudioPlayBufferOffset = 0;
                    AudioOffset = 0;
                    AudioBufferSize = 6400;
                }
            }
            else if (nCompanyID == 3000 && AudioBufferSize != 6400)
            {
                AudioBuffer = null;
                AudioPlayBufferOffset = 0;
                AudioOffset = 0;
                AudioBufferSize = 6400;
            }

            // AudioBuffer is allocated on first use. AudioPlayBuffer is replaced only when too
            // small, so after a switch from 9600 to 6400 it stays at 9600 bytes.
            if (AudioBuffer == null)
            {
                AudioBuffer = new byte[AudioBufferSize];
            }

            if (AudioPlayBuffer == null || AudioPlayBuffer.Length < AudioBufferSize)
            {
                AudioPlayBuffer = new byte[AudioBufferSize];
            }
            // Example at 6400 bytes: AudioOffset 6000 plus nSize 800 would need 6800, so the 6000
            // gathered bytes are copied to AudioPlayBuffer, AudioThread is signalled, and the new
            // 800 bytes start at offset 0. A chunk that exactly fills the buffer is kept until a
            // later call overflows it. A single chunk larger than AudioBufferSize makes the
            // Array.Copy below throw an ArgumentException.
            if (AudioOffset + nSize > AudioBufferSize)
            {
                AudioPlayBufferOffset = AudioOffset;
                Array.Copy(AudioBuffer, 0, AudioPlayBuffer, 0, AudioOffset);
                AudioOffset = 0;
                _audioEvents.InputEvent.Set();
            }

            Array.Copy(Buffer, 0, AudioBuffer, AudioOffset, nSize);
            AudioOffset += nSize;
        }
    }
}
