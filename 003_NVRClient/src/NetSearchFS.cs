/*
 * Builds text commands that open a recorder's file system and cameras, query recorded time by
 * month, day, hour, minute and second, read frames and control playback, then turns the replies
 * into events. Each request picks a channel from the server's CompanyID: 0 sends through
 * NetSearchCmd by the server's SockIdxMedia index, 1000 and above through NetCmd with the Server
 * object, and any other value sends nothing. Replies from both channels are dispatched on their
 * numeric command code to a RESULT_ method, which fills a NetFSEventArgs, raises a public event
 * and then sets one shared ManualResetEvent. Blocking requests reset that event before sending and
 * wait on it with a timeout. The event carries no command code, so a reply to any request wakes
 * whichever caller is waiting.
 */
using System;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Threading;


//파일시스템 Open
//카메라 Open
//검색시간 Read
//응답

namespace NVRClient
{
    /// <summary>
    /// Holds no per-request state of its own beyond the two channels and the shared completion
    /// event; open and closed state for the file system lives in each Server's bOpenFileSystem
    /// flag.
    /// </summary>
    public class NetSearchFS
    {
        /// <summary>
        /// Timeout in milliseconds handed to WaitOne, so 30000 gives a 30 second wait; file system
        /// open uses half of it, 15000 ms. It is a public instance field, so callers can change it
        /// per instance.
        /// </summary>
        public int MAX_EVENT_TIMEOUT = 30000;

        /// <summary>
        /// Channel used when the server's CompanyID is 0; commands go out by the integer socket
        /// index taken from SockIdxMedia.
        /// </summary>
        private NetSearchCmd netSearchCmd;
        /// <summary>
        /// Channel used when CompanyID is 1000 or more; commands are sent with the whole Server
        /// object.
        /// </summary>
        private NetCmd netCmd;

        /// <summary>
        /// Static, so every NetSearchFS instance shares this one handle, and each constructor call
        /// assigns a new one to it. Blocking requests Reset it and wait on it; every RESULT_ method
        /// Sets it after raising its event.
        /// </summary>
        private static ManualResetEvent m_EventComplete;

        /// <summary>
        /// Raised for 3001 and 3002 replies; the data field holds "Open" or "Close" and the parsed
        /// reply code travels in size rather than nResult.
        /// </summary>
        public event EventHandler Event_Filesystem_OpenClose;
        /// <summary>
        /// Raised for camera open, close and close-all replies (3101, 3102, 3103); data holds
        /// "Open", "Close" or "CloseAll" to tell them apart.
        /// </summary>
        public event EventHandler Event_Camera_OpenClose;
        public event EventHandler Event_Result_Month;
        public event EventHandler Event_Result_Day;
        public event EventHandler Event_Result_Hour;
        public event EventHandler Event_Result_Minute;
        public event EventHandler Event_Result_Second;
        public event EventHandler Event_Result_ReadData;
        public event EventHandler Event_Result_1DayMinute;
        public event EventHandler Event_Result_Move;

        
        /// <summary>
        /// Both channels are subscribed here and never unsubscribed, so replies reach this instance
        /// for as long as the channel objects live.
        /// </summary>
        public NetSearchFS(NetSearchCmd netSearchCmd, NetCmd netCmd)
        {
            this.netCmd = netCmd;
            // Routes replies from the CompanyID 1000+ channel; this handler has no cases for 3001
            // or 3002, matching the requests, which send those codes only through netSearchCmd.
            this.netCmd.Event_RecvCommandData += new EventHandler(netCmd_Event_RecvCommandData);
            this.netSearchCmd = netSearchCmd;
            // Routes replies from the CompanyID 0 channel, including the file system open and
            // close replies.
            this.netSearchCmd.Event_RecvCommandData += new EventHandler(netSearchCmd_Event_RecvCommandData);
            // Created already signaled, so a WaitOne before any request returns at once; the
            // following Set changes nothing.
            m_EventComplete = new ManualResetEvent(true);
            m_EventComplete.Set();
        }


        /// <summary>
        /// Returns true at once when the flag is already set. For CompanyID 0 it sends "3001" and
        /// returns whether a reply set the event within 15000 ms; for any nonzero CompanyID it only
        /// sets the flag and sends nothing.
        /// </summary>
        public bool REQUEST_OPEN_FILESYSTEM(NVRClient.Server.Server s)
        {            
            if (s.bOpenFileSystem == true)
                return true;
                       
            // Reset must come before the send, otherwise a Set left over from an earlier reply
            // would satisfy the wait below immediately.
            m_EventComplete.Reset();            
            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, "3001");
            }
            else
            {
                s.bOpenFileSystem = true;
                return true;
            }
            // Returns false on timeout; on success the result code itself reaches subscribers only
            // through Event_Filesystem_OpenClose.
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT / 2);
        }

        /// <summary>
        /// Returns true at once when the flag is already clear. The flag is cleared before sending,
        /// so a later open request sends 3001 again even if this close times out.
        /// </summary>
        public bool REQUEST_CLOSE_FILESYSTEM(NVRClient.Server.Server s)
        {
            if (s.bOpenFileSystem == false)
                return true;
            s.bOpenFileSystem = false;
            
            m_EventComplete.Reset();            
            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, "3002");
            }
            else
            {
                s.bOpenFileSystem = false;
                return true;
            }            
            // For CompanyID 0 the call blocks up to the full 30000 ms waiting for the 3002 reply
            // to reach RESULT_CLOSE_FILESYSTEM.
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }

        /// <summary>
        /// Fails with false unless the file system flag is set. For CompanyID 0 it sends the
        /// request and returns without waiting; for 1000+ it sends and then calls Utils.Waiting.
        /// Always returns true after a send, so the open result must be read from
        /// Event_Camera_OpenClose.
        /// </summary>
        public bool REQUEST_OPEN_CAMERA(NVRClient.Server.Server s, Camera c)
        {
            if (s.bOpenFileSystem == false)
                return false;

            m_EventComplete.Reset();            
            // Camera number padded to at least two digits: 3 becomes "03", 12 stays "12", 123
            // stays "123".
            string camera = c.No.ToString("00");
            // c.HWnd cast to int; only the 1000+ channel sends it, as the second field after the
            // camera number.
            int safeValue = (int)c.HWnd;

            if (0 == s.CompanyID)
            {
                // Produces for camera 3 the text "3101<03>"; the 1000+ form adds a second field,
                // for example "3101<03|value>".
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3101<{0}>", camera));
            }
            else if (s.CompanyID >= 1000)
            {
                // Stores the time in whole seconds just before the send; Utils.Waiting below gets
                // this server and MAX_EVENT_TIMEOUT.
                s.tmGeneralResponse = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
                netCmd.Send_RelayCommand(s, string.Format("3101<{0}|{1}>", camera, safeValue));
                Utils.Waiting(s, MAX_EVENT_TIMEOUT);
            }
            return true;
        }

        /// <summary>
        /// Sends "3102" with the camera string as given and returns true for CompanyID 0 or 1000+;
        /// neither path resets or waits on the event. The 1000+ form sends 0 as the second field.
        /// </summary>
        public bool REQUEST_CLOSE_CAMERA(NVRClient.Server.Server s, string strCamera)
        {
            if (s.bOpenFileSystem == false)
                return false;
            
            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3102<{0}>", strCamera));
                return true;
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3102<{0}|{1}>", strCamera, 0));
                return true;
            }
            // Reached only for CompanyID values other than 0 and below 1000; nothing was sent, so
            // the result depends on the current state of the shared event.
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }

        /// <summary>
        /// Closes every camera with the fixed argument "99|0". Returns false if the file system
        /// flag is clear and true after either send, without waiting for the 3103 reply.
        /// </summary>
        public bool REQUEST_CLOSE_CAMERA_ALL(NVRClient.Server.Server s)
        {
            if (s.bOpenFileSystem == false)
                return false;

            m_EventComplete.Reset();
                
            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, "3103<99|0>");
                return true;
            }
            else if (s.CompanyID >= 1000)
            {
                // While the main window reports that it is closing, no 3103 is sent on the 1000+
                // channel, yet the method still returns true.
                if (Program.mainWnd.bNowClosing == false)
                {
                    // Records the send time in whole seconds: Ticks counts 100 ns units, and
                    // dividing by TicksPerSecond (10,000,000) drops the fraction.
                    s.tmGeneralResponse = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
                    netCmd.Send_RelayCommand(s, "3103<99|0>");
                }

                return true;
            }             
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }

        /// <summary>
        /// Queries one year of one camera: month, day and time are sent as zeros. Returns false if
        /// the file system flag is clear, otherwise whether a reply set the event within
        /// MAX_EVENT_TIMEOUT.
        /// </summary>
        public bool REQUEST_MONTH(NVRClient.Server.Server s, char[] szCamera, int nYear)
        {
            if (s.bOpenFileSystem == false)
                return false;

            m_EventComplete.Reset();

            // The char array is copied into a string as is, so any trailing characters in the
            // array, including '\0', become part of the camera field.
            string strCamera = new string(szCamera);

            if (0 == s.CompanyID)
            {
                // Year is padded to four digits, so the fields read year|-00-00 00:00:00 followed
                // by a 0 flag; both channels send the same text.
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3111<{0}|{1}-00-00 00:00:00 0>", strCamera, nYear.ToString("0000")));
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3111<{0}|{1}-00-00 00:00:00 0>", strCamera, nYear.ToString("0000")));
            }            
            // The wait ends on any reply that reaches a RESULT_ method, not only a 3111 one.
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }
        
        /// <summary>
        /// Same pattern as REQUEST_MONTH with command 3112 and the month filled in as two digits,
        /// for example month 3 as "03".
        /// </summary>
        public bool REQUEST_DAY(NVRClient.Server.Server s, char[] szCamera, int nYear, int nMonth)
        {
            if (s.bOpenFileSystem == false)
                return false;

            m_EventComplete.Reset();

            string strCamera = new string(szCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3112<{0}|{1}-{2}-00 00:00:00 0>", strCamera, nYear.ToString("0000"), nMonth.ToString("00")));
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3112<{0}|{1}-{2}-00 00:00:00 0>", strCamera, nYear.ToString("0000"), nMonth.ToString("00")));
            }
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }

        /// <summary>
        /// Command 3113 for one day of one camera; hour, minute and second are sent as zeros.
        /// </summary>
        public bool REQUEST_HOUR(NVRClient.Server.Server s, char[] szCamera, int nYear, int nMonth, int nDay)
        {
            if (s.bOpenFileSystem == false)
                return false;

            m_EventComplete.Reset();

            string strCamera = new string(szCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3113<{0}|{1}-{2}-{3} 00:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00")));
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3113<{0}|{1}-{2}-{3} 00:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00")));
            }
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }

        /// <summary>
        /// Identical to the char[] overload except that the camera is already a string, so no
        /// conversion from an array takes place.
        /// </summary>
        public bool REQUEST_HOUR(NVRClient.Server.Server s, string strCamera, int nYear, int nMonth, int nDay)
        {
            if (s.bOpenFileSystem == false)
                return false;

            m_EventComplete.Reset();

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3113<{0}|{1}-{2}-{3} 00:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00")));
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3113<{0}|{1}-{2}-{3} 00:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00")));
            }
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }

        /// <summary>
        /// Command 3114 for one hour of one day; hour is padded to two digits and minute and second
        /// stay "00".
        /// </summary>
        public bool REQUEST_MINUTE(NVRClient.Server.Server s, char[] szCamera, int nYear, int nMonth, int nDay, int nHour)
        {
            if (s.bOpenFileSystem == false)
                return false;

            m_EventComplete.Reset();

            string strCamera = new string(szCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3114<{0}|{1}-{2}-{3} {4}:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"), nHour.ToString("00")));
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3114<{0}|{1}-{2}-{3} {4}:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"), nHour.ToString("00")));
            }
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }

        /// <summary>
        /// Command 3115 down to one minute; only the seconds field is sent as "00".
        /// </summary>
        public bool REQUEST_SECOND(NVRClient.Server.Server s, char[] szCamera, int nYear, int nMonth, int nDay, int nHour, int nMinute)
        {
            if (s.bOpenFileSystem == false)
                return false;

            m_EventComplete.Reset();

            string strCamera = new string(szCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3115<{0}|{1}-{2}-{3} {4}:{5}:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"), nHour.ToString("00"), nMinute.ToString("00")));
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3115<{0}|{1}-{2}-{3} {4}:{5}:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"), nHour.ToString("00"), nMinute.ToString("00")));
            }
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }
        
        /// <summary>
        /// Command 3118 for a whole month with no camera field. Never waits and always returns
        /// true, so the reply arrives only through Event_Result_Day via RESULT_DAY_ALL.
        /// </summary>
        public bool REQUEST_ALL_DAY(NVRClient.Server.Server s, int nYear, int nMonth)
        {
            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3118<{0}-{1}-00 00:00:00 0>", nYear.ToString("0000"), nMonth.ToString("00")));
                return true;
            }
            else if (2000 == s.CompanyID)
            {
                netCmd.Send_RelayCommand(s, string.Format("3118<{0}-{1}-00 00:00:00 0>", nYear.ToString("0000"), nMonth.ToString("00")));
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3118<{0}-{1}-00 00:00:00 0>", nYear.ToString("0000"), nMonth.ToString("00")));
            }
            
            return true;
        }

        /// <summary>
        /// Rejects the request with false before sending when year is below 2012, month is outside
        /// 1–12 or day is outside 1–31. Day is not checked against the month's length, so day 31 in
        /// a 30-day month passes.
        /// </summary>
        public bool REQUEST_1DAY_MINUTE(NVRClient.Server.Server s, char[] szCamera, int nYear, int nMonth, int nDay)
        {
            if (nYear < 2012 || nMonth < 1 || nMonth > 12 || nDay < 1 || nDay > 31)
                return false;

            string strCamera = new string(szCamera);

            // Reset happens after validation, so a rejected call leaves the event as it was.
            m_EventComplete.Reset();
                             
            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3117<{0}|{1}-{2}-{3} 00:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"))); 
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3117<{0}|{1}-{2}-{3} 00:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00")));
            }

            // Blocks until a reply sets the event or MAX_EVENT_TIMEOUT ms pass; the 1440-entry
            // reply goes to Event_Result_1DayMinute.
            return m_EventComplete.WaitOne(MAX_EVENT_TIMEOUT);
        }
        /// <summary>
        /// String-camera overload with a lower year bound of 2001; it neither resets nor waits and
        /// returns true after validation for any CompanyID.
        /// </summary>
        public bool REQUEST_1DAY_MINUTE(NVRClient.Server.Server s, string strCamera, int nYear, int nMonth, int nDay)
        {
            if (nYear < 2001 || nMonth < 1 || nMonth > 12 || nDay < 1 || nDay > 31)
                return false;

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, string.Format("3117<{0}|{1}-{2}-{3} 00:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00")));
                return true;
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, string.Format("3117<{0}|{1}-{2}-{3} 00:00:00 0>",
                    strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00")));
            }

            return true;
        }

        /// <summary>
        /// Fire-and-forget read of command 3131 at an exact second; the reply is delivered through
        /// Event_Result_ReadData and sets the shared event.
        /// </summary>
        public void REQUEST_READ(NVRClient.Server.Server s, char[] szCamera, int nYear, int nMonth, int nDay, int nHour, int nMinute, int nSecond, bool bIsDST)
        {
            string strCamera = new string(szCamera);

            // The last field is 1 when bIsDST is true and 0 otherwise; every number is
            // zero-padded, so seconds 7 becomes "07".
            string relayString = string.Format("3131<{0}|{1}-{2}-{3} {4}:{5}:{6} {7}>",
                strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"), nHour.ToString("00"), nMinute.ToString("00"), nSecond.ToString("00"), bIsDST == true ? 1 : 0);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        /// <summary>
        /// Only for servers with CompanyID 1000 or more; a null server or CompanyID below 1000
        /// sends nothing. Commands use comma separators instead of the &lt;...&gt; form.
        /// </summary>
        public void REQUEST_PLAYCONTROL(NVRClient.Server.Server s, PLAYCTRL playCtrl, int speed)
        {
            if (s != null)
            {
                if (s.CompanyID >= 1000)
                {
                    string strCmd = string.Empty;
                    // A PLAYCTRL value not listed leaves strCmd empty, which the length check
                    // below then blocks.
                    switch (playCtrl)
                    {
                        case PLAYCTRL.STOP: strCmd = string.Format("3160,0,0,"); break; // 0 : Still, STOP
                        // The speed argument is shifted down by 4 before sending: speed 5 gives
                        // "3160,1,1,", speed 4 gives "3160,1,0," and speed 2 gives "3160,1,-2,".
                        case PLAYCTRL.PLAY: strCmd = string.Format("3160,1,{0},", speed - 4); break; // 1 : F-Direction, Play (+ 배속)
                        case PLAYCTRL.FAST: strCmd = string.Format("3160,2,{0},", speed - 4); break; // 2 : F,F  (+ 배속)     
                        case PLAYCTRL.BACK: strCmd = string.Format("3160,3,{0},", speed - 4); break; // 3 : R-Direction, B,B (- 배속)
                        case PLAYCTRL.NEXT: strCmd = string.Format("3160,4,0,"); break;
                    }

                    // Every listed case produces at least nine characters, for example
                    // "3160,0,0,", so the length test only filters out the empty string; nothing
                    // is sent while bConnected is false.
                    if (s.bConnected == true && strCmd.Length > 4)
                    {
                        netCmd.Send_RelayCommand(s, strCmd);
                    }
                }
            }
        }

        /// <summary>
        /// Command 3141 uses the same time format as REQUEST_READ; the reply also goes to
        /// RESULT_READ_DATA.
        /// </summary>
        public void REQUEST_READ_I(NVRClient.Server.Server s, char[] szCamera, int nYear, int nMonth, int nDay, int nHour, int nMinute, int nSecond, bool bIsDST)
        {
            string strCamera = new string(szCamera);

            string relayString = string.Format("3141<{0}|{1}-{2}-{3} {4}:{5}:{6} {7}>",
                strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"), nHour.ToString("00"), nMinute.ToString("00"), nSecond.ToString("00"), bIsDST == true ? 1 : 0);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        public void REQUEST_READ_I(NVRClient.Server.Server s, string strCamera, int nYear, int nMonth, int nDay, int nHour, int nMinute, int nSecond, bool bIsDST)
        {
            string relayString = string.Format("3141<{0}|{1}-{2}-{3} {4}:{5}:{6} {7}>",
               strCamera, nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"), nHour.ToString("00"), nMinute.ToString("00"), nSecond.ToString("00"), bIsDST == true ? 1 : 0);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        /// <summary>
        /// Sends "3132&lt;camera&gt;" with no time fields; the camera position is held by the
        /// recorder, and the reply goes through RESULT_READ_DATA.
        /// </summary>
        public void REQUEST_NEXT(NVRClient.Server.Server s, char[] szCamera)
        {
            string strCamera = new string(szCamera);

            string relayString = string.Format("3132<{0}>", strCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }
        /// <summary>
        /// Sends "3134&lt;camera&gt;" and then writes the command text to the console; the
        /// parameter is already a string despite its name.
        /// </summary>
        public void REQUEST_NEXT_1SECOND(NVRClient.Server.Server s, string szCamera)
        {
            string relayString = string.Format("3134<{0}>", szCamera);
            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
            Console.WriteLine(relayString);
        }
        /// <summary>
        /// Same as REQUEST_NEXT_1SECOND but with command 3135.
        /// </summary>
        public void REQUEST_NEXT_I_1SECOND(NVRClient.Server.Server s, string szCamera)
        {
            string relayString = string.Format("3135<{0}>", szCamera);
            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
            Console.WriteLine(relayString);
        }
        /// <summary>
        /// Same pattern with command 3136; neither receive handler has a 3136 case, so its reply
        /// does not reach any RESULT_ method.
        /// </summary>
        public void REQUEST_PREV_I_1SECOND(NVRClient.Server.Server s, string szCamera)
        {
            string relayString = string.Format("3136<{0}>", szCamera);
            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
            Console.WriteLine(relayString);
        }
        /// <summary>
        /// String-camera form of the 3132 request; it builds the same text as the char[] overload.
        /// </summary>
        public void REQUEST_NEXT(NVRClient.Server.Server s, string strCamera)
        {
            string relayString = string.Format("3132<{0}>", strCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        /// <summary>
        /// Sends "3142&lt;camera&gt;"; the reply is handled by RESULT_READ_DATA like the other 314x
        /// codes.
        /// </summary>
        public void REQUEST_NEXT_I(NVRClient.Server.Server s, char[] szCamera)
        {
            string strCamera = new string(szCamera);

            string relayString = string.Format("3142<{0}>", strCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        public void REQUEST_NEXT_I(NVRClient.Server.Server s, string strCamera)
        {
            string relayString = string.Format("3142<{0}>", strCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        /// <summary>
        /// Sends "3133&lt;camera&gt;"; paired with REQUEST_NEXT, and the reply arrives through
        /// Event_Result_ReadData.
        /// </summary>
        public void REQUEST_PREV(NVRClient.Server.Server s, char[] szCamera)
        {
            string strCamera = new string(szCamera);

            string relayString = string.Format("3133<{0}>", strCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        public void REQUEST_PREV(NVRClient.Server.Server s, string strCamera)
        {
            string relayString = string.Format("3133<{0}>", strCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        /// <summary>
        /// Sends "3143&lt;camera&gt;", the reverse counterpart of REQUEST_NEXT_I.
        /// </summary>
        public void REQUEST_PREV_I(NVRClient.Server.Server s, char[] szCamera)
        {
            string strCamera = new string(szCamera);

            string relayString = string.Format("3143<{0}>", strCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        public void REQUEST_PREV_I(NVRClient.Server.Server s, string strCamera)
        {
            string relayString = string.Format("3143<{0}>", strCamera);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
        }

        /// <summary>
        /// Command 3151 carries a full timestamp plus a DST flag of 1 or 0; the text is also echoed
        /// to the console.
        /// </summary>
        public void REQUEST_MOVE_FORWARD(NVRClient.Server.Server s, string strCamera, int nYear, int nMonth, int nDay, int nHour, int nMinute, int nSecond, bool bDST)
        {
            string relayString = string.Format("3151<{0}|{1}-{2}-{3} {4}:{5}:{6} {7}>", strCamera,
                nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"), nHour.ToString("00"), nMinute.ToString("00"), nSecond.ToString("00"), bDST == true ? 1 : 0);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
            Console.WriteLine(relayString);
        }

        /// <summary>
        /// Command 3152, built the same way as REQUEST_MOVE_FORWARD; both replies are routed to
        /// RESULT_READ_DATA.
        /// </summary>
        public void REQUEST_MOVE_BACKWARD(NVRClient.Server.Server s, string strCamera, int nYear, int nMonth, int nDay, int nHour, int nMinute, int nSecond, bool bDST)
        {
            string relayString = string.Format("3152<{0}|{1}-{2}-{3} {4}:{5}:{6} {7}>", strCamera,
                nYear.ToString("0000"), nMonth.ToString("00"), nDay.ToString("00"), nHour.ToString("00"), nMinute.ToString("00"), nSecond.ToString("00"), bDST == true ? 1 : 0);

            if (0 == s.CompanyID)
            {
                netSearchCmd.Send_RelayCommand((int)s.SockIdxMedia, relayString);
            }
            else if (s.CompanyID >= 1000)
            {
                netCmd.Send_RelayCommand(s, relayString);
            }
            Console.WriteLine(relayString);
        }
        
        /// <summary>
        /// Runs on whatever thread NetCmd raises its event on; subscribers of the public events run
        /// synchronously here before the shared event is Set.
        /// </summary>
        private void netCmd_Event_RecvCommandData(object sender, EventArgs e)
        {
            // A direct cast, so any EventArgs of another type throws InvalidCastException inside
            // this handler.
            NetSearchCmdRelayArgs arg = (NetSearchCmdRelayArgs)e;
            // Codes with no case, including 3001, 3002 and 3136, are dropped without setting the
            // shared event.
            switch (arg.Cmd)
            {
                case 3101: RESULT_OPEN_CAMERA(e); break;
                case 3102: RESULT_CLOSE_CAMERA(e); break;
                case 3103: RESULT_CLOSE_CAMERA_ALL(e); break;
                case 3111: RESULT_MONTH(e); break;
                case 3112: RESULT_DAY(e); break;
                case 3113: RESULT_HOUR(e); break;
                case 3114: RESULT_MINUTE(e); break;
                case 3115: RESULT_SECOND(e); break;
                case 3116: RESULT_QUERY(e); break;
                case 3117: RESULT_MINUTE_1DAY(e); break;
                case 3118: RESULT_DAY_ALL(e); break;
                case 3131:
                case 3132:
                case 3133:
                case 3134:
                case 3135: RESULT_READ_DATA(e); break;
                case 3141:
                case 3142:
                case 3143: RESULT_READ_DATA(e); break;
                case 3151:
                case 3152: RESULT_READ_DATA(e); break;
            }
        }

        /// <summary>
        /// Handles replies from the CompanyID 0 channel; the cases match the NetCmd handler plus
        /// 3001 and 3002.
        /// </summary>
        private void netSearchCmd_Event_RecvCommandData(object sender, EventArgs e)
        {
            NetSearchCmdRelayArgs arg = (NetSearchCmdRelayArgs)e;

            // Every packet received on this channel is written to the console before dispatch.
            Console.WriteLine(arg.strPacket);

            switch (arg.Cmd)
            {
                case 3001: RESULT_OPEN_FILESYSTEM(e); break;
                case 3002: RESULT_CLOSE_FILESYSTEM(e); break;
                case 3101: RESULT_OPEN_CAMERA(e); break;
                case 3102: RESULT_CLOSE_CAMERA(e); break;
                case 3103: RESULT_CLOSE_CAMERA_ALL(e); break;
                case 3111: RESULT_MONTH(e); break;
                case 3112: RESULT_DAY(e); break;
                case 3113: RESULT_HOUR(e); break;
                case 3114: RESULT_MINUTE(e); break;
                case 3115: RESULT_SECOND(e); break;
                case 3116: RESULT_QUERY(e); break;
                case 3117: RESULT_MINUTE_1DAY(e); break;
                case 3118: RESULT_DAY_ALL(e); break;
                case 3131:
                case 3132:
                case 3133:
                case 3134:
                case 3135: RESULT_READ_DATA(e); break;
                case 3141:
                case 3142:
                case 3143: RESULT_READ_DATA(e); break;
                case 3151:
                case 3152: RESULT_READ_DATA(e); break;
            }
        }

        /// <summary>
        /// Parses the whole reply text as the camera open result code and passes it in nResult.
        /// TryParse writes 0 when the text is not an integer, so a reply such as "-1" gives -1
        /// while non-numeric text gives 0.
        /// </summary>
        public void RESULT_OPEN_CAMERA(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);

            if (Event_Camera_OpenClose != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = "Open";
                args.size = 0;
                args.nResult = nResult;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Camera_OpenClose(this, args);
            }

            // Set runs even when no one is subscribed, so a blocked request is released either
            // way.
            m_EventComplete.Set();
        }

        /// <summary>
        /// Mirrors RESULT_OPEN_CAMERA with data set to "Close"; subscribers distinguish the two by
        /// data or by type 3102.
        /// </summary>
        public void RESULT_CLOSE_CAMERA(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);

            if (Event_Camera_OpenClose != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = "Close";
                args.size = 0;
                args.nResult = nResult;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Camera_OpenClose(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Ignores the reply text: nResult is always 0 and the camera is empty, so a 3103 reply
        /// always reports success.
        /// </summary>
        public void RESULT_CLOSE_CAMERA_ALL(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;

            if (Event_Camera_OpenClose != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = "CloseAll";
                args.size = 0;
                args.nResult = 0;
                args.strCamera = "";
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Camera_OpenClose(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Replies shorter than 12 characters are treated as an error code and parsed as an
        /// integer; 12 or more mean success with nResult 0. For example, "-3" yields -3, while a
        /// 12-character reply yields 0 and is passed in data with size 12.
        /// </summary>
        public void RESULT_MONTH(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            if (netSearchCmdRelayArgs.strPacket.Length < 12)//Error!!!
            {
                Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);
            }
            else
            {
                nResult = 0;
            }

            if (Event_Result_Hour != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = netSearchCmdRelayArgs.strPacket;
                args.size = 12;
                args.nResult = nResult;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Result_Hour(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Same length rule with a threshold of 31: a shorter reply is parsed as a code, and 31
        /// characters or more are passed on in data with size 31.
        /// </summary>
        public void RESULT_DAY(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            if (netSearchCmdRelayArgs.strPacket.Length < 31)//Error!!!
            {
                Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);
            }
            else
            {
                nResult = 0;
            }

            if (Event_Result_Day != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = netSearchCmdRelayArgs.strPacket;
                args.size = 31;
                args.nResult = nResult;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Result_Day(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Same rule with a threshold of 24; a reply of 24 or more characters gives nResult 0 and
        /// size 24.
        /// </summary>
        public void RESULT_HOUR(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            if (netSearchCmdRelayArgs.strPacket.Length < 24)//Error!!!
            {
                Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);
            }
            else
            {
                nResult = 0;
            }

            if (Event_Result_Hour != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = netSearchCmdRelayArgs.strPacket;
                args.size = 24;
                args.nResult = nResult;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Result_Hour(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Same rule with a threshold of 60; a reply of 60 characters or more gives nResult 0 and
        /// size 60.
        /// </summary>
        public void RESULT_MINUTE(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;

            int nResult = -88;
            if (netSearchCmdRelayArgs.strPacket.Length < 60)//Error!!!
            {
                Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);
            }
            else
            {
                nResult = 0;
            }

            if (Event_Result_Minute != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = netSearchCmdRelayArgs.strPacket;
                args.size = 60;
                args.nResult = nResult;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Result_Minute(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Same 60-character rule as RESULT_MINUTE, but raises Event_Result_Second so subscribers
        /// can tell the two apart.
        /// </summary>
        public void RESULT_SECOND(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            if (netSearchCmdRelayArgs.strPacket.Length < 60)//Error!!!
            {
                Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);
            }
            else
            {
                nResult = 0;
            }

            if (Event_Result_Second != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = netSearchCmdRelayArgs.strPacket;
                args.size = 60;
                args.nResult = nResult;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Result_Second(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Only releases the waiting caller; no event is raised for 3116, and no request in this
        /// class sends that code.
        /// </summary>
        public void RESULT_QUERY(EventArgs e)
        {
            m_EventComplete.Set();
        }

        /// <summary>
        /// Threshold of 1440, which is 24 × 60, so a successful reply holds one entry per minute of
        /// the day. Anything shorter is parsed as an integer error code.
        /// </summary>
        public void RESULT_MINUTE_1DAY(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            if (netSearchCmdRelayArgs.strPacket.Length < 1440)//Error!!!
            {
                Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);
            }
            else
            {
                nResult = 0;
            }
            if (Event_Result_1DayMinute != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = netSearchCmdRelayArgs.strPacket;
                args.size = 1440;
                args.nResult = nResult;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Result_1DayMinute(this, args);
            }

            m_EventComplete.Set();
        }
        
        /// <summary>
        /// Handles the month-wide 3118 reply with the same 31-character rule as RESULT_DAY, and
        /// raises Event_Result_Day with type 3118 so subscribers can tell it from a 3112 reply.
        /// </summary>
        public void RESULT_DAY_ALL(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            if (netSearchCmdRelayArgs.strPacket.Length < 31)//Error!!!
            {
                Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);
            }
            else
            {
                nResult = 0;
            }
            
            if (Event_Result_Day != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = netSearchCmdRelayArgs.strPacket;
                args.size = 31;
                args.nResult = nResult;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Result_Day(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Unlike the other handlers, the parsed reply code is stored in args.size and nResult is
        /// not assigned here, so subscribers must read size.
        /// </summary>
        public void RESULT_OPEN_FILESYSTEM(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);

            if (Event_Filesystem_OpenClose != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = "Open";
                // A non-numeric reply leaves 0 here because TryParse writes 0 on failure.
                args.size = nResult;
                args.strCamera = "";
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Filesystem_OpenClose(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Same as RESULT_OPEN_FILESYSTEM with data "Close"; the code again travels in size.
        /// </summary>
        public void RESULT_CLOSE_FILESYSTEM(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;
            Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);

            if (Event_Filesystem_OpenClose != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.data = "Close";
                args.size = nResult;
                args.strCamera = "";
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Filesystem_OpenClose(this, args);
            }

            m_EventComplete.Set();
        }

        /// <summary>
        /// Shared by every read, step and move code (3131–3135, 3141–3143, 3151, 3152); args.type
        /// keeps the code, so subscribers can tell which request answered. The size field is not
        /// set here.
        /// </summary>
        public void RESULT_READ_DATA(EventArgs e)
        {
            NetSearchCmdRelayArgs netSearchCmdRelayArgs = (NetSearchCmdRelayArgs)e;
            int nResult = -88;

            // Frame data that is not an integer parses to 0, so nResult is non-zero only when the
            // whole reply is a numeric code.
            Int32.TryParse(netSearchCmdRelayArgs.strPacket, out nResult);


            if (Event_Result_ReadData != null)
            {
                NetFSEventArgs args = new NetFSEventArgs();
                args.type = netSearchCmdRelayArgs.Cmd;
                args.nResult = nResult;
                args.data = netSearchCmdRelayArgs.strPacket;
                args.strCamera = netSearchCmdRelayArgs.strCamera;
                args.iSockIdx = netSearchCmdRelayArgs.iSockIdx;
                args.CompanyID = netSearchCmdRelayArgs.CompanyID;

                Event_Result_ReadData(this, args);

                // After the subscribers have run, replies for CompanyID 1000+ also open a top-most
                // message box with the MSG_ALREADY_PLAYBACK resource text; it runs only when a
                // subscriber exists.
                if (netSearchCmdRelayArgs.CompanyID >= 1000)
                {
                    TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_ALREADY_PLAYBACK"));
                }
            }

            // Set runs after the subscribers and any message box have finished, so a caller
            // waiting on the event resumes only after both.
            m_EventComplete.Set();
        }
    }
}
