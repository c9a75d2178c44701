/*
 * Drives a remote recorded-file-system session over a shared NetCmd relay channel. Request methods
 * build text commands such as "3011<02|YYYY-00-00 00:00:00 0>" and pass them to Send_RelayCommand.
 * Many of them first reset the main window's m_WaitProcess and then call WaitForMilisecond.
 * Replies come back through NetCmd's Event_RecvCommandData and are routed by numeric code to Set*
 * handlers. Those handlers parse the packet string, update bOpen or bCamerasOpen, and raise an
 * event, passing timeline slices in NetFSEventArgs. Server_COMPANYID chooses the command dialect:
 * 0 uses one set of codes and 1000 or more uses another. OverlapTime becomes a trailing 0/1
 * time-mode flag on some requests.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CydaVan;
using System.Diagnostics;
using NVRClient;

namespace InstantPlayer.NetFS
{
    public class NetFS
    {
        /// <summary>
        /// Shared channel: every request goes out through it, and the constructor subscribes to its
        /// receive event for every reply.
        /// </summary>
        NetCmd netCmd;

        #region Log Event
        /// <summary>
        /// Month, days, 1-day-minutes, hours, minutes and seconds events carry a NetFSEventArgs.
        /// Event_Open and Event_OpenCamera send the strings "Open" or "Close" as sender.
        /// Event_ReadDataStatus sends the raw status string. Event_EventCounts sends the parsed
        /// count as sender.
        /// </summary>
        public event EventHandler Event_Open;
        public event EventHandler Event_OpenCamera;
        public event EventHandler Event_ResponseMonthInfo;
        public event EventHandler Event_ResponseDaysInfo;
        public event EventHandler Event_Response1DayMinutesInfo;
        public event EventHandler Event_ResponseHoursInfo;
        public event EventHandler Event_ResponseMinutesInfo;
        public event EventHandler Event_ResponseSecondsInfo;
        public event EventHandler Event_ReadDataStatus;
        public event EventHandler Event_EventCounts;
        public event EventHandler Event_EventData;
        public event EventHandler Event_EventCancelResult;

        #endregion

        /// <summary>
        /// Set true only by a "0" reply to the open command. Cleared by a "0" close reply, and also
        /// at the start of every open-camera status reply.
        /// </summary>
        public bool bOpen { get; set; }
        /// <summary>
        /// Becomes true on a "0" open-camera reply and false on a "0" close-camera reply; any other
        /// status leaves it unchanged.
        /// </summary>
        public bool bCamerasOpen { get; set; }

        public NetFS(NetCmd netCmd)
        {
            OverlapTime = false;

            this.bOpen = false;
            this.bCamerasOpen = false;
            this.netCmd = netCmd;
            // Without this subscription no reply reaches the Set* handlers, so none of the
            // response events would ever fire.
            this.netCmd.Event_RecvCommandData += new EventHandler(netCmd_Event_RecvCommandData);
        }

        void netCmd_Event_RecvCommandData(object sender, EventArgs e)
        {
            // The cast sits outside the try, so arguments of another type throw back into NetCmd
            // instead of being swallowed.
            NetCmdEventArgs ex = (NetCmdEventArgs)e;
            try
            {
                // Replies 3212 and 3213, the event-data replies, are left out of the debug log.
                if (ex.Cmd != 3213 && ex.Cmd != 3212)
                    DebugView.Out(string.Format("{0}", ex.Cmd));

                // Several codes share a handler. 3005, 3009 and 3101 go to SetOpenCameraStatus,
                // and 3006 and 3102 go to SetCloseCameraStatus. 3012 and 3118 go to SetDaysInfo,
                // 3017 and 3117 to Set1DayMinutesInfo, and 3021 to 3023 to SetReadDataStatus.
                // Unknown codes are ignored.
                switch (ex.Cmd)
                {
                    case 3001:
                            SetOpenStatus(ex.strPacket);
                        break;
                    case 3002:
                            SetCloseStatus(ex.strPacket);
                        break;
                    case 3003:
                            SetOpenSyncCameraStatus(ex.strPacket);
                        break;
                    case 3004:
                            SetCloseSyncCameraStatus(ex.strPacket);
                        break;
                    case 3005:
                            SetOpenCameraStatus(ex.strPacket);
                        break;
                    case 3006:
                            SetCloseCameraStatus(ex.strPacket);
                        break;
                    case 3009:
                            SetOpenCameraStatus(ex.strPacket);
                        break;

                    case 3011:
                        SetMonthInfo(ex.strPacket);
                        break;
                    case 3012:
                        SetDaysInfo(ex.strPacket);
                        break;
                    case 3013:
                        SetHoursInfo(ex.strPacket);
                        break;
                    case 3014:
                        SetMinutesInfo(ex.strPacket);
                        break;
                    case 3015:
                        SetSecondsInfo(ex.strPacket);
                        break;
                    case 3017:
                        Set1DayMinutesInfo(ex.strPacket);
                        break;
                    case 3021:
                        SetReadDataStatus(ex.strPacket);
                        break;
                    case 3022:
                        SetReadDataStatus(ex.strPacket);
                        break;
                    case 3023:
                        SetReadDataStatus(ex.strPacket);
                        break;
                    case 3101:
                        SetOpenCameraStatus(ex.strPacket);
                        break;
                    case 3102:
                        SetCloseCameraStatus(ex.strPacket);
                        break;

                    case 3118:
                        SetDaysInfo(ex.strPacket);
                        break;

                    case 3117:
                        Set1DayMinutesInfo(ex.strPacket);
                        break;

                    case 3201:
                        SetEventDataLength(ex);
                        break;
                    case 3211:
                        SetEventCancelResult(ex);
                        break;
                    case 3212:
                        SetEventData(ex);
                        break;
                    case 3213:
                        SetEventDataWithImage(ex);
                        break;
                    case 3141:
                        // 3141 is the code RequestData sends when Server_COMPANYID is 1000 or
                        // more. Getting it back shows the MSG_ALREADY_PLAYBACK resource text in a
                        // topmost box and restores the arrow cursor.
                        TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_ALREADY_PLAYBACK"));
                        Program.mainWnd.Cursor = Cursors.Arrow;
                        break;
                    default:
                        break;
                }
            }
            catch(Exception ex1)
            {
                // Any parse or handler exception ends here: only the stack trace is printed, and
                // no event is raised for that packet.
                Console.WriteLine(ex1.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing while SockIdx is -1. Only the Server_COMPANYID 0 path waits after sending
        /// 3001; 1000 or more returns at once. The reply is handled by SetOpenStatus.
        /// </summary>
        public void Open()
        {
            if (netCmd.SockIdx == -1)
                return;

            DebugView.Out("Request Open FileSystem////////////////");
            Program.mainWnd.m_WaitProcess.Reset();
            if (netCmd.Server_COMPANYID == 0)
            {
                netCmd.Send_RelayCommand("3001");
                Program.mainWnd.WaitForMilisecond(Program.mainWnd.MAX_DELAY_TIME);
            }
            else if (netCmd.Server_COMPANYID >= 1000)
            {
                netCmd.Send_RelayCommand("3001");
            }
        }

        /// <summary>
        /// No socket check and no wait; the 3002 reply reaches SetCloseStatus.
        /// </summary>
        public void Close()
        {
            netCmd.Send_RelayCommand("3002");
        }

        /// <summary>
        /// The camera is zero-padded to two digits, so cam 3 sends "3003&lt;03&gt;" for company 0
        /// or "3103&lt;03&gt;" for 1000 or more. It waits only when SockIdx is 0 or above.
        /// </summary>
        public void OpenSyncCamera(int cam)
        {
            Program.mainWnd.m_WaitProcess.Reset();
            if (netCmd.Server_COMPANYID == 0)
            {
                netCmd.Send_RelayCommand(string.Format("3003<{0}>", cam.ToString("00")));
            }
            else if (netCmd.Server_COMPANYID >= 1000)
            {
                netCmd.Send_RelayCommand(string.Format("3103<{0}>", cam.ToString("00")));
            }
            if(netCmd.SockIdx >= 0)
                Program.mainWnd.WaitForMilisecond(Program.mainWnd.MAX_DELAY_TIME);
        }

        /// <summary>
        /// Sends 3004 whatever Server_COMPANYID is, and always waits.
        /// </summary>
        public void ClosSynceCamera(int cam)
        {
            Program.mainWnd.m_WaitProcess.Reset();
            netCmd.Send_RelayCommand(string.Format("3004<{0}>", cam.ToString("00")));
            Program.mainWnd.WaitForMilisecond(Program.mainWnd.MAX_DELAY_TIME);
        }

        /// <summary>
        /// For 1000 or more the camera's window handle is appended as an int. For example, No 5 and
        /// handle 0x1A2B send "3101&lt;05|6699&gt;".
        /// </summary>
        public void OpenCamera(Camera c)
        {
            Program.mainWnd.m_WaitProcess.Reset();
            if (netCmd.Server_COMPANYID == 0)
            {
                netCmd.Send_RelayCommand(string.Format("3005<{0}>", c.No.ToString("00")));
            }
            else if (netCmd.Server_COMPANYID >= 1000)
            {
                netCmd.Send_RelayCommand(string.Format("3101<{0}|{1}>", c.No.ToString("00"), c.HWnd.ToInt32()));
            }
            Program.mainWnd.WaitForMilisecond(Program.mainWnd.MAX_DELAY_TIME);
        }

        /// <summary>
        /// m_WaitProcess is reset before the null check, so it is reset even when nothing is sent.
        /// The 1000-or-more form passes 0 where OpenCamera passes the handle, e.g.
        /// "3102&lt;05|0&gt;".
        /// </summary>
        public void CloseCamera(Camera c)
        {
            Program.mainWnd.m_WaitProcess.Reset();
            if (netCmd == null || c == null)
                return;
            if (netCmd.Server_COMPANYID == 0)
            {
                netCmd.Send_RelayCommand(string.Format("3006<{0}>", c.No.ToString("00")));
            }
            else if (netCmd.Server_COMPANYID >= 1000)
            {
                netCmd.Send_RelayCommand(string.Format("3102<{0}|0>", c.No.ToString("00")));
            }

            if (netCmd.SockIdx >= 0)
                Program.mainWnd.WaitForMilisecond(Program.mainWnd.MAX_DELAY_TIME);
        }

        /// <summary>
        /// Company 0 uses 3009, whose reply is handled like 3005. For 1000 or more it sends exactly
        /// what OpenCamera sends.
        /// </summary>
        public void ReOpenCamera(Camera c)
        {
            Program.mainWnd.m_WaitProcess.Reset();
            if (netCmd.Server_COMPANYID == 0)
            {
                netCmd.Send_RelayCommand(string.Format("3009<{0}>", c.No.ToString("00")));
            }
            else if (netCmd.Server_COMPANYID >= 1000)
            {
                netCmd.Send_RelayCommand(string.Format("3101<{0}|{1}>", c.No.ToString("00"), c.HWnd.ToInt32()));
            }
            Program.mainWnd.WaitForMilisecond(Program.mainWnd.MAX_DELAY_TIME);
        }

        /// <summary>
        /// bOpen is cleared first and set only when the status parses as the integer 0. So "0"
        /// opens, while "1" or "OK" leave it false. Event_Open fires either way.
        /// </summary>
        public void SetOpenStatus(string status)
        {
            int ret = 0;
            bOpen = false;
            if (int.TryParse(status, out ret))
                if (int.Parse(status) == 0)
                    bOpen = true;

            if (Event_Open != null)
                Event_Open("Open", new EventArgs());
        }

        /// <summary>
        /// Clears bOpen only on status "0"; other replies keep the current value. Still reports
        /// through Event_Open with sender "Close".
        /// </summary>
        public void SetCloseStatus(string status)
        {
            int ret = 0;
            if (int.TryParse(status, out ret))
                if (int.Parse(status) == 0)
                    bOpen = false;

            if (Event_Open != null)
                Event_Open("Close", new EventArgs());
        }

        /// <summary>
        /// Clears bOpen, not bCamerasOpen, on every reply. It then sets bCamerasOpen only on "0".
        /// </summary>
        public void SetOpenSyncCameraStatus(string status)
        {
            int ret = 0;
            bOpen = false;
            if (int.TryParse(status, out ret))
                if (int.Parse(status) == 0)
                    bCamerasOpen = true;

            if (Event_OpenCamera != null)
                Event_OpenCamera("Open", new EventArgs());
        }

        public void SetCloseSyncCameraStatus(string status)
        {
            int ret = 0;
            if (int.TryParse(status, out ret))
                if (int.Parse(status) == 0)
                    bCamerasOpen = false;

            if (Event_OpenCamera != null)
                Event_OpenCamera("Close", new EventArgs());
        }

        /// <summary>
        /// Handles replies 3005, 3009 and 3101 with the same flag logic as the sync-camera variant.
        /// </summary>
        public void SetOpenCameraStatus(string status)
        {
            int ret = 0;
            bOpen = false;
            if (int.TryParse(status, out ret))
                if (int.Parse(status) == 0)
                    bCamerasOpen = true;

            if (Event_OpenCamera != null)
                Event_OpenCamera("Open", new EventArgs());
        }

        /// <summary>
        /// Handles 3006 and 3102; bCamerasOpen drops only on status "0".
        /// </summary>
        public void SetCloseCameraStatus(string status)
        {
            int ret = 0;
            if (int.TryParse(status, out ret))
                if (int.Parse(status) == 0)
                    bCamerasOpen = false;

            if (Event_OpenCamera != null)
                Event_OpenCamera("Close", new EventArgs());
        }

        /// <summary>
        /// Only the year is filled in; month and day are 00 and the time-mode flag is fixed at 0,
        /// ignoring OverlapTime. No Server_COMPANYID branch.
        /// </summary>
        public void RequestMonthInfo(int cam, int years)
        {
            if (netCmd.SockIdx == -1)
                return;
            DebugView.Out("Request MonthInfo////////////////");
            Program.mainWnd.m_WaitProcess.Reset();
            netCmd.Send_RelayCommand(string.Format("3011<{0}|{1}-00-00 00:00:00 0>", cam.ToString("00"), years.ToString("0000")));
            Program.mainWnd.WaitForMilisecond(Program.mainWnd.MAX_DELAY_TIME);
        }

        /// <summary>
        /// Always reports success. A packet shorter than 12 characters is replaced by twelve '0'
        /// characters. Otherwise the 12 characters after the first one are passed on as data.
        /// </summary>
        public void SetMonthInfo(string info)
        {
            NetFSEventArgs e = new NetFSEventArgs();
            e.type = 0;
            e.bSuccess = true;
            if (info.Length < 12)
            {
                Console.WriteLine("MonthInfo Error -->" + info);
                e.data = string.Format("{0}", "000000000000");
                e.size = 12;

            }
            else
            {
                e.data = info.Substring(1, 12);
                e.size = 12;
            }

            if (Event_ResponseMonthInfo != null)
                Event_ResponseMonthInfo(this, e);
        }

        /// <summary>
        /// Company 0 sends 3012 with the camera. For 1000 or more it sends 3118 with only year and
        /// month, with no camera field. Both replies go to SetDaysInfo.
        /// </summary>
        public void RequestDaysInfo(int cam, int years, int month)
        {
            if (netCmd.SockIdx == -1)
                return;

            Program.mainWnd.m_WaitProcess.Reset();
            DebugView.Out("Request DayInfo////////////////");
            if (netCmd.Server_COMPANYID == 0)
            {
                netCmd.Send_RelayCommand(string.Format("3012<{0}|{1}-{2}-00 00:00:00 0>",
                    cam.ToString("00"), years.ToString("0000"), month.ToString("00")));
            }
            else if(netCmd.Server_COMPANYID >= 1000)
            {
                netCmd.Send_RelayCommand(string.Format("3118<{0}-{1}-00 00:00:00 0>",
                    years.ToString("0000"), month.ToString("00")));
            }

            Program.mainWnd.WaitForMilisecond(Program.mainWnd.MAX_DELAY_TIME);
        }

        /// <summary>
        /// A packet under 31 characters raises the event with bSuccess false and no data. Otherwise
        /// 31 characters are taken from offset 1 for company 0, or offset 4 for 1000 or more.
        /// </summary>
        public void SetDaysInfo(string info)
        {
            NetFSEventArgs e = new NetFSEventArgs();
            e.type = 1;

            if (info.Length < 31)
            {
                e.bSuccess = false;
                if (Event_ResponseDaysInfo != null)
                    Event_ResponseDaysInfo(this, e);

                Console.WriteLine("SetDaysInfo Error -->" + info);
                return;
            }
            e.bSuccess = true;

            if (netCmd.Server_COMPANYID == 0)
            {
                e.data = info.Substring(1, 31);
            }
            else if(netCmd.Server_COMPANYID >= 1000)
            {
                e.data = info.Substring(4, 31);
            }
            e.size = 31;

            if (Event_ResponseDaysInfo != null)
                Event_ResponseDaysInfo(this, e);
        }

        /// <summary>
        /// Unlike the other date queries, this neither resets nor waits. For 1000 or more it sends
        /// the same 3117 command as Request1DayMinutesInfo.
        /// </summary>
        public void RequestHoursInfo(int cam, int years, int month, int day)
        {
            if (netCmd.SockIdx == -1)
                return;
            if (netCmd.Server_COMPANYID == 0)
            {
                netCmd.Send_RelayCommand(string.Format("3012<{0}|{1}-{2}-{3} 00:00:00 0>",
                cam.ToString("00"), years.ToString("0000"), month.ToString("00"), day.ToString("00")));
            }
            else if(netCmd.Server_COMPANYID >= 1000)
            {
                netCmd.Send_RelayCommand(string.Format("3117<{0}|{1}-{2}-{3} 00:00:00 0>",
                cam.ToString("00"), years.ToString("0000"), month.ToString("00"), day.ToString("00")));
            }
        }

        /// <summary>
        /// Has no SockIdx check. 3017 and 3117 replies both arrive at Set1DayMinutesInfo.
        /// </summary>
        public void Request1DayMinutesInfo(int cam, int years, int month, int day)
        {
            Program.mainWnd.m_WaitProcess.Reset();
            if (netCmd.Server_COMPANYID == 0)
            {
                netCmd.Send_RelayCommand(string.Format("3017<{0}|{1}-{2}-{3} 00:00:00 0>",
                cam.ToString("00"), years.ToString("0000"), month.ToString("00"), day.ToString("00")));
            }
            else if(netCmd.Server_COMPANYID >= 1000)
            {
                netCmd.Send_RelayCommand(string.Format("3117<{0}|{1}-{2}-{3} 00:00:00 0>",
                cam.ToString("00"), years.ToString("0000"), month.ToString("00"), day.ToString("00")));
            }
            Program.mainWnd.WaitForMilisecond(Program.mainWnd.MAX_DELAY_TIME);
        }

        /// <summary>
        /// 1440 is 24 × 60, one slot per minute of the day. The offsets match SetDaysInfo. On a
        /// short packet a failure event is raised first, and then the packet is logged.
        /// </summary>
        public void Set1DayMinutesInfo(string info)
        {
            NetFSEventArgs e = new NetFSEventArgs();
            e.type = 2;

            if (info.Length < 1440)
            {
                e.bSuccess = false;
                if (Event_Response1DayMinutesInfo != null)
                    Event_Response1DayMinutesInfo(this, e);

                DebugView.Out("FS Error -->" + info);
                return;
            }

            e.bSuccess = true;

            if (netCmd.Server_COMPANYID == 0)
            {
                e.data = info.Substring(1, 1440);
            }
            else if(netCmd.Server_COMPANYID >= 1000)
            {
                e.data = info.Substring(4, 1440);
            }

            e.size = 1440;

            if (Event_Response1DayMinutesInfo != null)
                Event_Response1DayMinutesInfo(this, e);
        }

        /// <summary>
        /// Shares type 2 with Set1DayMinutesInfo. A packet under 24 characters is only logged and
        /// raises no event.
        /// </summary>
        public void SetHoursInfo(string info)
        {
            NetFSEventArgs e = new NetFSEventArgs();
            e.type = 2;

            if (info.Length < 24)
            {
                Console.WriteLine("SetHoursInfo Error -->" + info);
                return;
            }
            e.bSuccess = true;
            e.data = info.Substring(1, 24);
            e.size = 24;

            if (Event_ResponseHoursInfo != null)
                Event_ResponseHoursInfo(this, e);
        }

        /// <summary>
        /// The hour fills the time and OverlapTime becomes the last field. For example, hour 9 with
        /// OverlapTime true ends "09:00:00 1&gt;".
        /// </summary>
        public void RequestMinutessInfo(int cam, int years, int month, int day, int hour)
        {
            if (netCmd.SockIdx == -1)
                return;
            int timemode = (OverlapTime) ? 1 : 0;
            netCmd.Send_RelayCommand(string.Format("3012<{0}|{1}-{2}-{3} {4}:00:00 {5}>",
                cam.ToString("00"), years.ToString("0000"), month.ToString("00"), day.ToString("00"), hour.ToString("00"), timemode));
        }

        /// <summary>
        /// Sends a full timestamp to the second. For example, camera 1 at 13:05:09 with OverlapTime
        /// false gives "3031&lt;01|yyyy-MM-dd 13:05:09 0&gt;". For 1000 or more the code is 3141.
        /// </summary>
        public void RequestData(int cam, DateTime dt)
        {
            int timemode = (OverlapTime) ? 1 : 0;
            string cmd = "";
            if (netCmd.Server_COMPANYID == 0)
            {
                cmd = string.Format("3031<{0}|{1}-{2}-{3} {4}:{5}:{6} {7}>",
                    cam.ToString("00"),
                    dt.Year.ToString("0000"), dt.Month.ToString("00"), dt.Day.ToString("00"),
                    dt.Hour.ToString("00"), dt.Minute.ToString("00"), dt.Second.ToString("00"), timemode);
            }
            else if(netCmd.Server_COMPANYID >= 1000)
            {
                cmd = string.Format("3141<{0}|{1}-{2}-{3} {4}:{5}:{6} {7}>",
                    cam.ToString("00"),
                    dt.Year.ToString("0000"), dt.Month.ToString("00"), dt.Day.ToString("00"),
                    dt.Hour.ToString("00"), dt.Minute.ToString("00"), dt.Second.ToString("00"), timemode);
            }

            netCmd.Send_RelayCommand(cmd);
            Console.WriteLine(cmd);
            // Server_COMPANYID 4000 also calls NetSDVR.AudioPlay for the same camera after the
            // command is sent.
            if (netCmd.Server_COMPANYID == 4000)
                NetSDVR.AudioPlay(netCmd.Server_COMPANYID, netCmd.SockIdx, cam, 1);
        }

        /// <summary>
        /// The DateTime argument is not used; only the two-digit camera goes out. Replies 3022 and
        /// 3023 reach SetReadDataStatus.
        /// </summary>
        public void RequestNextData(int cam, DateTime dt)
        {
            string cmd = string.Format("3022<{0}>", cam.ToString("00"));
            netCmd.Send_RelayCommand(cmd);
        }

        /// <summary>
        /// Like RequestNextData, dt is ignored and no Server_COMPANYID branch applies.
        /// </summary>
        public void RequestNextIFrameData(int cam, DateTime dt)
        {
            string cmd = string.Format("3032<{0}>", cam.ToString("00"));
            netCmd.Send_RelayCommand(cmd);
        }

        public void RequestPrevData(int cam, DateTime dt)
        {
            string cmd = string.Format("3023<{0}>", cam.ToString("00"));
            netCmd.Send_RelayCommand(cmd);
        }

        public void RequestPrevIFrameData(int cam, DateTime dt)
        {
            string cmd = string.Format("3033<{0}>", cam.ToString("00"));
            netCmd.Send_RelayCommand(cmd);
        }

        /// <summary>
        /// A packet under 60 characters returns silently, with no event and no log. Otherwise 60
        /// characters are taken after the first.
        /// </summary>
        public void SetMinutesInfo(string info)
        {
            NetFSEventArgs e = new NetFSEventArgs();
            e.type = 3;

            if (info.Length < 60)
                return;

            e.bSuccess = true;
            e.data = info.Substring(1, 60);
            e.size = 60;

            if (Event_ResponseMinutesInfo != null)
                Event_ResponseMinutesInfo(this, e);
        }

        /// <summary>
        /// Reuses code 3012 with hour and minute filled in, plus the OverlapTime flag.
        /// </summary>
        public void RequestSecondsInfo(int cam, int years, int month, int day, int hour, int minute)
        {
            if (netCmd.SockIdx == -1)
                return;
            int timemode = (OverlapTime) ? 1 : 0;
            netCmd.Send_RelayCommand(string.Format("3012<{0}|{1}-{2}-{3} {4}:{5}:00 {6}>",
                cam.ToString("00"), years.ToString("0000"), month.ToString("00"), day.ToString("00"), hour.ToString("00"), minute.ToString("00"), timemode));
        }

        /// <summary>
        /// start and end are doubles formatted with the current culture, so 1.5 may appear as "1.5"
        /// or "1,5".
        /// </summary>
        public void RequestEventInfo(int cam, double start, double end)
        {
            int timemode = (OverlapTime) ? 1 : 0;
            netCmd.Send_RelayCommand(string.Format("3016<{0}|{1} {2} {3}>", cam.ToString("00"), start, end, timemode));
        }

        /// <summary>
        /// start and end fill the hour and minute slots of the timestamp, so 8 and 30 give
        /// "08:30:00". Company 0 appends "|65535". The 3201 reply reaches SetEventDataLength.
        /// </summary>
        public void RequestEventInfo(int cam, DateTime dtSeek, int start, int end)
        {
            int timemode = (OverlapTime) ? 1 : 0;

            if (netCmd.Server_COMPANYID == 0)
            {
                netCmd.Send_RelayCommand(string.Format("3201<{0}|{1}-{2}-{3} {4}:{5}:00 {6}|65535>", cam.ToString("00"),
                        dtSeek.Year.ToString("0000"), dtSeek.Month.ToString("00"), dtSeek.Day.ToString("00"), start.ToString("00"), end.ToString("00"), timemode));
            }
            else if(netCmd.Server_COMPANYID >= 1000)
            {
                netCmd.Send_RelayCommand(string.Format("3201<{0}|{1}-{2}-{3} {4}:{5}:00 {6}>", cam.ToString("00"),
                        dtSeek.Year.ToString("0000"), dtSeek.Month.ToString("00"), dtSeek.Day.ToString("00"), start.ToString("00"), end.ToString("00"), timemode));
            }

        }

        /// <summary>
        /// The 3211 reply is passed unchanged to Event_EventCancelResult.
        /// </summary>
        public void RequestEventCancel(int cam)
        {
            netCmd.Send_RelayCommand(string.Format("3211<{0}>", cam.ToString("00")));
        }

        public void RequestEventData(int cam)
        {
            netCmd.Send_RelayCommand(string.Format("3212<{0}>", cam.ToString("00")));
        }

        /// <summary>
        /// Replies to both 3212 and 3213 raise Event_EventData.
        /// </summary>
        public void RequestEventDataWithImage(int cam)
        {
            netCmd.Send_RelayCommand(string.Format("3213<{0}>", cam.ToString("00")));
        }

        /// <summary>
        /// Unlike the other info handlers, the whole packet becomes data, with no slicing. size is
        /// still 60 even when the packet is longer.
        /// </summary>
        public void SetSecondsInfo(string info)
        {
            NetFSEventArgs e = new NetFSEventArgs();
            e.type = 4;

            if (info.Length < 60)
            {
                Console.WriteLine("MonthInfo Error -->" + info);
                return;
            }

            e.bSuccess = true;
            e.data = info;
            e.size = 60;

            if (Event_ResponseSecondsInfo != null)
                Event_ResponseSecondsInfo(this, e);
        }

        /// <summary>
        /// The raw status string is used as the sender, with empty EventArgs.
        /// </summary>
        public void SetReadDataStatus(string status)
        {
            if (Event_ReadDataStatus != null)
                Event_ReadDataStatus(status, new EventArgs());
        }


        public void SetEventDataLength(EventArgs e)
        {
            NetCmdEventArgs ex = (NetCmdEventArgs)e;
            DebugView.Out(ex.strPacket);
            // The count is the second comma-separated field, so "x,25" raises Event_EventCounts
            // with 25 as sender. If that field is missing or not numeric, the exception is
            // swallowed by the dispatcher and no event fires.
            string[] lists = ex.strPacket.Split(new char[] { ',' });
            int length = Int32.Parse(lists[1]);
            if (Event_EventCounts != null)
                Event_EventCounts(length, new EventArgs());
        }

        public void SetEventCancelResult(EventArgs e)
        {
            if (Event_EventCancelResult != null)
                Event_EventCancelResult(this, e);
        }

        /// <summary>
        /// Forwards the original NetCmdEventArgs unchanged so handlers can read the packet
        /// themselves.
        /// </summary>
        public void SetEventData(EventArgs e)
        {
            if (Event_EventData != null)
                Event_EventData(this, e);
        }

        public void SetEventDataWithImage(EventArgs e)
        {
            if (Event_EventData != null)
                Event_EventData(this, e);
        }
        /// <summary>
        /// False from the constructor on. It sets the trailing 0/1 time mode only in
        /// RequestMinutessInfo, RequestSecondsInfo, RequestData and both RequestEventInfo
        /// overloads.
        /// </summary>
        public bool OverlapTime { get; set; }

    }
}
