/*
 * Hosts a camera's web setup page inside an embedded browser control for the camera selected in
 * the tree. LoadXMLCameraCondition sends relay command 1213 to the selected server and locks the
 * main window; the reply comes back through UpdateConditionMsg, which records whether that camera
 * is connected. It then calls UpdateCameraConditionFile, which shows the default page, loads the
 * camera page and unlocks the window. LoadXMLCameraInfo looks up the camera by name, picks a setup
 * page path from its platform type or model, and navigates with the credentials in the URL. New
 * windows opened by the camera page go to Popup windows, and ftp links get the camera's
 * credentials added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using AxSHDocVw;
using System.Threading;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace NVRClient
{
    public partial class SetupCameraCondition : UserControl
    {
        #region DELEGATE

        /// <summary>
        /// Signature matching UpdateConditionMsg, used to marshal it onto the UI thread.
        /// </summary>
        delegate void SafeUpdateConditionMsg(int cmd, string strRet);
        XmlDocument xmlDoc = new XmlDocument();
        private bool m_bEventflag;
        private int m_nChannelMax = 32;
        private string m_strXMLpath;
        public string treeText = "";
        /// <summary>
        /// Channel index compared with the first field of each entry in the 1213 reply to find the
        /// selected camera's status.
        /// </summary>
        public int m_nTreeTextIndex;
        /// <summary>
        /// Written by UpdateConditionMsg and read by LoadXMLCameraInfo. If the reply has no entry
        /// for the index, the previous value is kept.
        /// </summary>
        public bool m_bSelectCameraConnected;
        private string m_strCurCameraName = "";
        private string m_strCurCameraChannel = "";
        private string m_strCurCameraAddress = "";
        private string m_strCurCameraPort = "";
        private string m_strCurCameraModel = "";
        private string m_strCurUser = "";
        private string m_strCurPW = "";

        /// <summary>
        /// Releases the main window 10 seconds after ControlUsed(false), in case no reply arrives
        /// to unlock it sooner.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        private int Task = 1;
        /// <summary>
        /// Parallel to listDiffCameraWebAddr: the model at index n uses the page path at the same
        /// index.
        /// </summary>
        private List<string> listDiffCameraModel = new List<string>();
        private List<string> listDiffCameraWebAddr = new List<string>();
        /// <summary>
        /// Index of the last listDiffCameraModel entry matched by the current model, or -1 when
        /// none matched.
        /// </summary>
        private int m_nDiffCameraIndex = -1;

        private delegate void LoadXMLCameraInfo_Involk(string path);

        #region for camera web page load
        private HttpWebRequest wReq;
        private HttpWebResponse wRes;
        #endregion

        private NVRClientMain main = null;

        #endregion

        /// <summary>
        /// Local page shown whenever no camera page is displayed: on hide, on navigation errors and
        /// on failed lookups.
        /// </summary>
        private string strDefaultPage = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "NVRClient", "Skins", "default.html");

        public SetupCameraCondition(NVRClientMain clinetMain)
        {
            main = clinetMain;
            InitializeComponent();
            BackColor = Color.White;

            // Base folder ending in a separator character.
            m_strXMLpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar;

            // Every model added here must get a page path added at the same position, or the two
            // lists fall out of step.
            listDiffCameraModel.Add("IDC4000T");
            listDiffCameraWebAddr.Add("/s_status.htm");
            listDiffCameraModel.Add("IDC4000T(T1)");
            listDiffCameraWebAddr.Add("/s_status.htm");
            listDiffCameraModel.Add("IVC4000T");
            listDiffCameraWebAddr.Add("/s_status.htm");
            listDiffCameraModel.Add("IVC4000T(T1)");
            listDiffCameraWebAddr.Add("/s_status.htm");

            // The timer is only set up here. ControlUsed starts it and timer_ControlUsed stops it.
            timer.Tick += new EventHandler(this.timer_ControlUsed);
            timer.Interval = 10000;
            labelTitle.Text = Program.mainWnd.m_ResourceManager.GetString("SU_LB_CAMERA_CONDITION");
        }

        private delegate void ControlUsed_Invoke(bool bUsed);
        /// <summary>
        /// Enables or disables the main window's cursor and controls on the UI thread. Disabling
        /// also restarts the timer: calling Stop before Start resets the 10-second countdown, so
        /// repeated locks each get the full wait.
        /// </summary>
        private void ControlUsed(bool bUsed)
        {
            if (InvokeRequired)
            {
                ControlUsed_Invoke cInvoke = new ControlUsed_Invoke(ControlUsed);
                Invoke(cInvoke, bUsed);
                return;
            }
            main.CursorEable(bUsed);
            main.MainControlEnable(bUsed);

            if (bUsed == false)
            {
                timer.Stop();
                timer.Start();
            }
        }

        private void timer_ControlUsed(object sender, EventArgs e)
        {
            // Stopped first so the tick fires only once per lock.
            timer.Stop();
            ControlUsed(true);
        }

        private delegate void HideCameraCondition_Invoke();
        public void HideCameraCondition()
        {

            if (InvokeRequired)
            {
                HideCameraCondition_Invoke cInvoke = new HideCameraCondition_Invoke(HideCameraCondition);
                Invoke(cInvoke);
                return;
            }

            // Counterpart of LoadXMLCameraCondition, which sets this flag to false.
            Program.mainWnd.IgnoreMultiCommand = true; 
            timer.Stop();
            ControlUsed(true);
            ShowDefaultPage();
        }

        public void UpdateConditionMsg(int cmd, string strRet)
        {
            if (InvokeRequired)
            {
                SafeUpdateConditionMsg cInvoke = new SafeUpdateConditionMsg(UpdateConditionMsg);
                Invoke(cInvoke, cmd, strRet);
                return;
            }

            // Only command 1213 is handled; any other code is ignored.
            switch (cmd)
            {
                case 1213:
                    {
                        // Reply is a list of "index,status" entries separated by ';'. Empty
                        // entries, such as the one after a trailing ';', are skipped. Example:
                        // with m_nTreeTextIndex 4, "3,1;4,4;" matches entry "4,4", and status "4"
                        // leaves the camera marked as not connected.
                        string[] msg = strRet.Split(';');
                        for (int k = 0; k < msg.GetLength(0); k++)
                        {
                            if (msg[k] != "")
                            {
                                string[] data = msg[k].Split(',');
                                if (data[0] == m_nTreeTextIndex.ToString())
                                {
                                    // Any status other than "4" counts as connected. The break
                                    // ends only the entry loop, so the file update below still
                                    // runs.
                                    if (data[1] != "4")
                                    {
                                        m_bSelectCameraConnected = true;
                                        break;
                                    }
                                    else
                                    {
                                        m_bSelectCameraConnected = false;
                                        break;
                                    }
                                }
                            }

                        }

                        UpdateCameraConditionFile();
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Called after the 1213 reply is parsed. It clears the view, loads the camera page (or
        /// warns), then unlocks the main window.
        /// </summary>
        public void UpdateCameraConditionFile()
        {
            ShowDefaultPage();
            //------ update XML File
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", main.SelectedServer.IP 
                        + "_" + main.SelectedServer.Port, "device.xml");
            LoadXMLCameraInfo(path);
            ControlUsed(true);
        }

        #region for camera Condition Web page

        public void LoadDVRCameraCondition(int companyID, string strIP, int nWebPort, string strID, string strPW)
        {
            labelTitle.Text = Program.mainWnd.m_ResourceManager.GetString("SU_RESTORE_DLG_LIST_SERVER");

            //------------ load DVR Condition page
            int nPortValue = 0;
            string strPortding = "";

            if (companyID == 2000)
                nPortValue = 80;
            else
                nPortValue = nWebPort;

            string authInfo = "Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(strID + ":" + strPW)) + Environment.NewLine;

            switch (companyID)
            {
                case 1000:
                    break;
                case 2000:
                    break;
                case 3000:
                    break;
                case 4000:
                    strPortding = "/client.htm?id=" + strID + "&pw=" + strPW;
                    break;

                default:
                    strPortding = "";
                    break;
            }

            string url = "http://" + strIP + ":" + nPortValue + strPortding;
            string post_Data = String.Format("id={0}&pw={1}", strID, strPW);

            Byte[] enData = System.Text.Encoding.Default.GetBytes(post_Data);
            axWebBrowser1.Navigate(url);            
        }
        #endregion

        /// <summary>
        /// Starts the request-reply cycle. Nothing happens if no server is selected. The reply is
        /// handled by UpdateConditionMsg.
        /// </summary>
        public void LoadXMLCameraCondition()
        {
            Program.mainWnd.IgnoreMultiCommand = false;           
            if (main.SelectedServer != null)
            {
                // Locks the main window until the reply arrives or the timer releases it.
                ControlUsed(false);
                labelTitle.Text = Program.mainWnd.m_ResourceManager.GetString("SU_LB_CAMERA_CONDITION");
                // Set before sending so the server side knows which file the 1213 relay applies
                // to.
                main.SelectedServer.RequestXml = "device.xml";
                main.netCmd.Send_RelayCommand(main.SelectedServer, "1213");
            }
        }

        #region load Camera Info
        /// <summary>
        /// Marshals itself to the UI thread. It warns and shows the default page when the selected
        /// camera is not connected. Otherwise it fills the m_strCur* fields from the camera whose
        /// Name equals treeText.
        /// </summary>
        public void LoadXMLCameraInfo(string path)
        {
            if (InvokeRequired)
            {
                LoadXMLCameraInfo_Involk cInvoke = new LoadXMLCameraInfo_Involk(LoadXMLCameraInfo);
                Invoke(cInvoke, path);
                return;
            }
            if(false == m_bSelectCameraConnected)
            {
                ShowDefaultPage();
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG_CAMERACONDITION_CHECK_USER_INFO"));
                return;
            }
            // Cleared first so that a failed lookup is detected by the empty-name check below.
            m_strCurCameraName = "";
            foreach (Camera camera in main.SelectedServer.cameras)
            {
                if ((camera.Name == treeText))
                {
                    m_strCurCameraName = camera.Name;
                    m_strCurCameraModel = camera.Model;
                    m_strCurCameraAddress = camera.Ip;
                    m_strCurCameraPort = camera.Port.ToString();
                    m_strCurUser = camera.Id;
                    m_strCurPW = camera.Pw;
                    break;
                }
            }

            // No camera in the server's list has the tree's name, so the browser keeps the default
            // page.
            if (m_strCurCameraName == "")
                return;

            axWebBrowser1.Silent = false;
            int nPort = 80;
            int.TryParse(m_strCurCameraPort, out nPort);

            string authInfo = "Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(m_strCurUser + ":" + m_strCurPW)) + Environment.NewLine;
            m_nDiffCameraIndex = -1;
            // Default page path. The platform checks below can replace it. When GetPlatformType
            // returns an empty string, fixed model names are checked instead.
            string pageAddr = "/html/operator/Setup.html";
            string pfType = main.GetPlatformType(m_strCurCameraModel);
            if (pfType != "")
            {
                if ((pfType.CompareTo("PLATFORM_OEMVER3") == 0) || (pfType.CompareTo("PLATFORM_ITYPE") == 0))
                    pageAddr = "/admin.htm";
            }
            else
            {
                if (m_strCurCameraModel.CompareTo("MDC4050IR") == 0 || m_strCurCameraModel.CompareTo("MDC4050VR") == 0 ||
                    m_strCurCameraModel.CompareTo("MVC4050VR") == 0 || m_strCurCameraModel.CompareTo("MXC4050VR") == 0 ||
                    m_strCurCameraModel.CompareTo("MXC4050IR") == 0 || m_strCurCameraModel.CompareTo("MXC6050IR") == 0 ||
                    m_strCurCameraModel.CompareTo("MPC1050IR") == 0 || m_strCurCameraModel.CompareTo("MGC6050F") == 0 ||
                    m_strCurCameraModel.CompareTo("MXC6050VR") == 0 || m_strCurCameraModel.CompareTo("MPC1070PN") == 0)
                {
                    pageAddr = "/admin.htm";
                }
            }

            if (pfType != "")
            {
                if ((pfType.CompareTo("PLATFORM_OEMVER1") == 0) || (pfType.CompareTo("PLATFORM_LTYPE") == 0))
                    pageAddr = "/setup.php";
            }
            else
            {
                if (m_strCurCameraModel.CompareTo("TMC1010L") == 0 || m_strCurCameraModel.CompareTo("TMC1010LW") == 0)
                {
                    pageAddr = "/setup.php";
                }
            }

            // Matching is by substring and does not stop at the first hit, so the last match wins.
            // Example: model "IDC4000T(T1)" contains both "IDC4000T" and "IDC4000T(T1)", so n ends
            // at 1. Both entries map to the same path.
            for (int n = 0; n < listDiffCameraModel.Count; ++n )
            {
                if(m_strCurCameraModel.IndexOf(listDiffCameraModel[n].ToString()) >= 0)
                {
                    pageAddr = listDiffCameraWebAddr[n].ToString();
                    m_nDiffCameraIndex = n;
                }
            }
            // The credentials are written into the URL's user-info part. logUrl is the same
            // address without them and is used only for the debug output.
            string url = "http://" + m_strCurUser + ":" + m_strCurPW + "@" + m_strCurCameraAddress + ":" + m_strCurCameraPort + pageAddr;
            string logUrl = "http://" + m_strCurCameraAddress + ":" + m_strCurCameraPort + pageAddr;
            string post_Data = String.Format("id={0}&pw={1}", m_strCurUser, m_strCurPW);
            Byte[] enData = System.Text.Encoding.Default.GetBytes(post_Data);

            // Checks that the camera's address and port accept a connection before navigating. If
            // not, it shows a message and the default page.
            if (false == main.CanConnect(m_strCurCameraAddress, nPort))
            {
                TopMostMessageBox.Show(Program.mainWnd.m_ResourceManager.GetString("MSG23"));
                ShowDefaultPage();
                return;
            }

            if (m_nDiffCameraIndex < 0)
            {
                try
                {
                    axWebBrowser1.Navigate(url);
                }
                catch (Exception ex)
                {
                    DebugView.Out("SetupCondition Error[1] : " + logUrl);
                }
            }
            else
            {
                try
                {
                    axWebBrowser1.Navigate(url);
                }
                catch (Exception ex)
                {
                    DebugView.Out("SetupCondition Error[2] : " + logUrl);
                }
            }
        }

        static public Object ByteToObject(byte[] buffer)
        {
            using (System.IO.MemoryStream memStream = new System.IO.MemoryStream(buffer))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter =
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                memStream.Position = 0;
                return binaryFormatter.Deserialize(memStream); //reformed object;
            }
        }

        #endregion

        /// <summary>
        /// Goes to about:blank before the default page, so every call performs two navigations.
        /// </summary>
        public void ShowDefaultPage()
        {
            axWebBrowser1.Navigate("about:blank");
            axWebBrowser1.Navigate(strDefaultPage);
        }

        private void axWebBrowser1_DocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            switch (Task)
            {
                case 1:
                    {
                        mshtml.HTMLDocument mDocument = new mshtml.HTMLDocumentClass();
                        mDocument = (mshtml.HTMLDocument)axWebBrowser1.Document;
                        mshtml.HTMLInputElement tQ = (mshtml.HTMLInputElement)mDocument.all.item("q", 0);
                        if (tQ == null)
                            break;
                        tQ.value = "intel corp";
                        mshtml.HTMLInputElement bnI = (mshtml.HTMLInputElement)mDocument.all.item("btnI", 0);
                        bnI.click();
                        ++Task;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps a 50-pixel margin left and right, 70 at the top and 50 at the bottom. Example: the
        /// control's default 850x655 gives a 750x535 browser.
        /// </summary>
        private void SetupCameraCondition_Resize(object sender, EventArgs e)
        {
            axWebBrowser1.Location = new Point(50, 70);            
            axWebBrowser1.Size = new Size(Width - 100, Height - 70 - 50);
        }

        private void axWebBrowser1_NewWindow2(object sender, DWebBrowserEvents2_NewWindow2Event e)
        {
        }

        /// <summary>
        /// Any failed navigation falls back to the local default page.
        /// </summary>
        private void axWebBrowser1_NavigateError(object sender, DWebBrowserEvents2_NavigateErrorEvent e)
        {
            ShowDefaultPage();
        }

        private void webBrowserEx1_NewWindow2(object sender, Magic.Windows.Forms.WebBrowserNewWindow2EventArgs e)
        {
        }

        /// <summary>
        /// Redirects new windows requested by the camera page. For the PLATFORM_DM6441 type, ftp
        /// URLs open as they are. Other new windows are hosted in a Popup by handing its browser
        /// back through ppDisp, so the page keeps control of the new window.
        /// </summary>
        private void axWebBrowser1_NewWindow3(object sender, DWebBrowserEvents2_NewWindow3Event e)
        {
            string pfType = main.GetPlatformType(m_strCurCameraModel);
            if (pfType.CompareTo("PLATFORM_DM6441") == 0)
            {
                if (e.bstrUrl.Contains("ftp://"))
                {
                    e.cancel = true;
                    Popup popup = new Popup(e.bstrUrl, 1);
                    popup.Show();
                    return;
                }
                else
                {
                    Popup popup = new Popup(m_strCurCameraAddress + ":" + m_strCurCameraPort + " - IP Camera [Setup Page]", 0);
                    popup.Show();
                    e.ppDisp = popup.WebBrowser.Application;
                    popup.WebBrowser.RegisterAsBrowser = true;
                }
                return;
            }

            if (e.bstrUrl.Contains("ftp://"))
            {
                // Cancelling stops the embedded browser from opening the ftp window itself, so
                // only the Popup shows it.
                e.cancel = true;
                int nPos = e.bstrUrl.IndexOf('@');
                string ExportUrl = e.bstrUrl.Substring(nPos, (e.bstrUrl.Length - nPos));
                string ftpUrl = "ftp://" + m_strCurUser + ":" + m_strCurPW + ExportUrl;
                Popup popup = new Popup(ftpUrl, 1);
                popup.Show();
                return;
            }
            else
            {
                Popup popup = new Popup(m_strCurCameraAddress + ":" + m_strCurCameraPort + " - IP Camera [Setup Page]", 0);
                popup.Show();
                e.ppDisp = popup.WebBrowser.Application;
                popup.WebBrowser.RegisterAsBrowser = true;
            }
        }

        private void webBrowserEx1_NavigateError(object sender, Magic.Windows.Forms.WebBrowserNavigateErrorEventArgs e)
        {
            ShowDefaultPage();
        }

        /// <summary>
        /// Performs a GET and decodes the body as EUC-KR, unless the response has a byte order
        /// mark. Every WebException, including 404, returns an empty string. Other exceptions are
        /// not caught.
        /// </summary>
        private string getResponse(string url)
        {
            try
            {
                Uri uriV = new Uri(url);
                wReq = (HttpWebRequest)System.Net.WebRequest.Create(uriV);
                wReq.Method = "GET";
                wReq.ServicePoint.Expect100Continue = false;
                wReq.CookieContainer = new CookieContainer();

                using (wRes = (HttpWebResponse)wReq.GetResponse())
                {
                    Stream receiveStream = wRes.GetResponseStream();
                    StreamReader readStream = new StreamReader(receiveStream, Encoding.GetEncoding("EUC-KR"), true);
                    string sResponse = readStream.ReadToEnd();
                    return sResponse;
                }
            }
            catch (WebException webEx)
            {
                if (webEx.Status == WebExceptionStatus.ProtocolError && webEx.Response != null)
                {
                    var response = (HttpWebResponse)webEx.Response;

                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return "";
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            return "";
        }
    }
}
