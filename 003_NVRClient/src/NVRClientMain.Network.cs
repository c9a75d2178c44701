/*
 * Handles traffic from the network command object for each NVR server on the form: connect and
 * disconnect events, camera lists, resolution reports, setup replies and the XML configuration
 * files each server sends. Several handlers check InvokeRequired and call themselves again through
 * Invoke, so their bodies run on the UI thread. For a server with CompanyID 0, connecting starts a
 * fixed chain of XML requests: user, device, storage, schedule, system, cameraSetting, cameraDB.
 * Each reply is copied into a per-server folder named IP_Port under NVR_REMOTEPATH before the next
 * file is requested. State is shared through serverList, each Server's SockIdx and RequestXml, and
 * the reload flags bReLoadInfo and bReloadCameraInfo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using NAudio;
using NAudio.Wave;
using Microsoft.Win32;
using NVRClient.EMap;
using NVRClient.Server;

namespace NVRClient
{
    public partial class NVRClientMain : Form
    {
        /// <summary>
        /// Rebuilds a server's camera list from its cached device.xml and keeps the second display
        /// positions of cameras that existed before. It then saves the server list to the user's
        /// XML file and has the EMap control reload device info. Any exception is only logged, so a
        /// failure part way leaves whatever steps already ran in place.
        /// </summary>
        private void LoadCameraInfo(NVRClient.Server.Server s)
        {
            
            // Callers may be on a network thread. Re-invoking through the form's Invoke makes the
            // camera list and EMap updates run on the UI thread.
            if (InvokeRequired)
            {
                SafeLoadCameraInfo d = new SafeLoadCameraInfo(this.LoadCameraInfo);
                this.Invoke(d, new object[] { s });
                return;
            }
            try
            {
                // The folder name is the IP, an underscore and the port, so port 8000 gives a
                // folder ending in "_8000". Path.Combine adds the separator before device.xml, but
                // the IP is appended straight onto NVR_REMOTEPATH with no separator.
                string devicexml = Path.Combine(NVR_REMOTEPATH + s.IP + "_" + s.Port, "device.xml");
                
                // Holds the reference s.cameras had before the reload. If GetCameraInfo installs a
                // new list, the old cameras' DisplayPos2nd values can still be copied across by
                // camera number.
                List<Camera> mycamera = s.cameras != null ? s.cameras : null;
                GetCameraInfo(devicexml, s);

                // With no cameras after loading, the method returns before the server list is
                // saved and before EMap is reloaded.
                if (s.cameras == null || s.cameras.Count == 0)
                {
                    return;
                }

                if (mycamera != null)
                {
                    // Runs only when a previous list existed. Each reloaded camera has its first
                    // display position cleared to -1 and takes DisplayPos2nd from the old camera
                    // with the same No. If several old cameras share a No, the last one wins.
                    // Cameras with no match keep the value GetCameraInfo gave them.
                    foreach (Camera new_camera in s.cameras)
                    {
                        new_camera.DisplayPos = -1;

                        foreach (Camera my_camera in mycamera)
                        {
                            if (new_camera.No == my_camera.No)
                            {
                                new_camera.DisplayPos2nd = my_camera.DisplayPos2nd;
                            }
                        }
                    }
                }

                if (s.cameras != null && s.cameras.Count > 0)
                {
                    // Points every camera back at its owning server; other code reaches the server
                    // through Camera.server.
                    foreach (var item in s.cameras)
                    {
                        item.server = s;
                    }
                }

                // EMAP 정보를 불러오기전 server xml 서버 정보 저장
                ServerXml xml = new ServerXml();
                // Builds the file names for the current user's server list before writing
                // serverList into them.
                xml.Init(Program.mainWnd.curUser.ID);
                xml.SaveServerList(serverList);
                Crypto.MakeCrypto("D", xml.datFile, xml.xmlFile);
                EMapCtrl.LoadDeviceInfo();
                // The XML file is deleted only after LoadDeviceInfo returns. If an earlier step
                // throws, the delete is skipped and the catch only logs.
                File.Delete(xml.xmlFile);        
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs when a server's command connection comes up. A server with CompanyID 0 starts the
        /// XML download chain with user.xml. A server with CompanyID 1000 or more only has its live
        /// timestamp refreshed. For IDs 1 to 999 nothing happens.
        /// </summary>
        private void netCmd_Event_Connected(object sender, EventArgs e)
        {
            NVRClient.Server.Server s = (NVRClient.Server.Server)sender;
            if (s.CompanyID == 0)
            {
                if (s != null && s.bConnected)
                {
                    // RequestXml records which file the next command 1000 reply belongs to;
                    // ResponseXml reads it to save the reply under that name and to choose the
                    // next file in the chain.
                    s.RequestXml = "user.xml";
                    DebugView.Out(string.Format("{0} connected!", s.ToString()));
                    // The relay command is the command number followed directly by the file name,
                    // e.g. "1000user.xml".
                    netCmd.Send_RelayCommand(s, "1000" + s.RequestXml);
                    this.leftMenu1.UpdateServerStatus(s);
                }
            }
            else if (s != null && s.CompanyID >= 1000 && s.bConnected)
            {
                s.dtLiveUpdated = DateTime.Now;
                this.leftMenu1.UpdateServerStatus(s);
            }
        }

        /// <summary>
        /// Runs when a server's connection drops. It marks the server as disconnected by setting
        /// SockIdx to -1, clears its cameras' connected and emergency flags, and refreshes the left
        /// menu, search view, live view and panomorph control as needed. The numbered DebugView
        /// lines trace how far the handler got.
        /// </summary>
        private void netCmd_Event_Disconnected(object sender, EventArgs e)
        {
            NVRClient.Server.Server na = (NVRClient.Server.Server)sender;
            DebugView.Out("1........" + na.ToString());
            // While the form is closing, the handler does nothing, so controls that are being torn
            // down are not touched.
            if (this.bNowClosing)
            {
                return;
            }
            try
            {
                if (this.InvokeRequired)
                {
                    SafenetCmd_Event_Disconnected d = new SafenetCmd_Event_Disconnected(this.netCmd_Event_Disconnected);
                    this.Invoke(d, new object[] { sender, e });
                    return;
                }
                NVRClient.Server.Server s = (NVRClient.Server.Server)sender;
                DebugView.Out("2........" + s.ToString());
                if (s == null || s.cameras == null)
                {
                    return;
                }
                // SockIdx -1 means this disconnect has already been handled. Setting it to -1
                // below makes repeated disconnect events for the same server do nothing.
                if (s.SockIdx == -1)
                {
                    return;
                }
                s.SockIdx = -1;
                DebugView.Out("3........" + s.ToString());
                this.leftMenu1.ClearCameraDisplayIndex(s);
                this.leftMenu1.UpdateServerStatus(s);
                DebugView.Out("4........" + s.ToString());
                // The search display is told about the lost server only while the Search menu is
                // active.
                if (this.curMenu.Equals("Search"))
                {
                    this.displaySearch.DisconectServerProc(s);
                }
                DebugView.Out("5........" + s.ToString());
                foreach (Camera c in s.cameras)
                {
                    c.Connected = false;
                    c.Emergency = false;
                }
                DebugView.Out("6........" + s.ToString());
                // Resets the live view to the selected cameras so that tiles for the disconnected
                // server's cameras pick up their Connected = false state.
                if (this.curMenu.Equals("Site") && this.displayLive != null)
                {
                    this.displayLive.SetCameras(this.leftMenu1.SelectedCameras);
                }
                DebugView.Out("7........" + s.ToString());
                // Hides the panomorph control only when the server reports itself disconnected and
                // the control is showing.
                if (s.bConnected == false && m_imvCtrlForm.Visible)
                {
                    ShowPanomorphCtrl(false);
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Dispatches DVR-side packets by command number. Unlike netCmd_Event_ReceivedData, it does
        /// not check InvokeRequired and calls displayLive and the status setters directly. Command
        /// numbers not listed fall through to default and are ignored.
        /// </summary>
        private void netCmd_Event_ReceivedDataDvr(object sender, EventArgs e)
        {
            NetCmdEventArgs ev = (NetCmdEventArgs)e;
            switch (ev.Cmd)
            {
                case (int)NetCmd.CmdType1200.IFRAME: //1200
                    this.displayLive.NotifyCameraEvent(e);
                    break;

                case (int)NetCmd.CmdType1200.SCHEDULE_TYPE: //1205
                    this.displayLive.NotifyScheduleType(e);
                    break;

                case (int)NetCmd.CmdType1200.MANUAL_TRANSFER: //1207
                    this.displayLive.SaveJpeg(e);
                    break;

                case (int)NetCmd.CmdType1200.CameraStatus: //1209
                    SetCameraStatus(e);
                    break;

                case (int)NetCmd.CmdType1200.CameraStatusAll: //1211
                    SetCameraStatusAll(e);
                    break;

                // Both two-way audio signals, 1217 and 1219, go to the same live-view handler,
                // which tells them apart from the event args.
                case 1217: // twoway-audio signal
                case 1219:
                    this.displayLive.TwowayAudioStatus(e);
                    break;

                case (int)NetCmd.CmdType1200.ExceptionReceive://1999
                    DebugView.Out("Exception Code 1999!!!!" + ev.strPacket);

                    if (ev.Cmd == 4000)
                    {
                        if (m_nRotateTime != 0)
                        {
                            rotate(0, true);
                        }
                        break;
                    }

                    // Flags the first server in the list whose socket index matches and whose
                    // CompanyID is 1000 or more. m_nDisconnectExceptionProcess = 2 is left for
                    // other code to act on. A server with a lower CompanyID is never flagged.
                    foreach (var item in serverList)
                    {
                        if (item.SockIdx == ev.SockIdx && item.CompanyID >= 1000)
                        {
                            DebugView.Out("Exception Code Start");
                            item.bExceptionDisconnected = true;
                            m_nDisconnectExceptionProcess = 2;
                            break;
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Main dispatcher for command-socket packets. The live view, when visible, and the left
        /// menu see every packet before the switch routes it by command number. Setup replies go to
        /// the open setup page when they come from SelectedServer. For other servers, the affected
        /// XML file is requested again with command 1002, whose reply arrives as RequestOneFile and
        /// is handled by ResponeOneXmlFile.
        /// </summary>
        private void netCmd_Event_ReceivedData(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafenetCmd_Event_ReceivedData d = new SafenetCmd_Event_ReceivedData(this.netCmd_Event_ReceivedData);
                try
                {
                    // An exception thrown by the marshalled call is caught and logged here, so it
                    // does not propagate back into the network code that raised the event.
                    this.Invoke(d, new object[] { sender, e });
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
                return;
            }

            if (this.displayLive.Visible)
            {
                displayLive.netCmd_Event_ReceivedData(sender, e);
            }

            leftMenu1.SetRecvData(sender, e);

            NetCmdEventArgs ev = (NetCmdEventArgs)e;
            switch (ev.Cmd)
            {
                case (int)NetCmd.CmdType1200.RequestXml: //1000
                    ResponseXml(sender, ev);
                    break;

                case (int)NetCmd.CmdType1200.NotifyChanged: //1001
                    NotifyChangedXml(sender, ev);
                    break;

                case (int)NetCmd.CmdType1200.RequestOneFile: //1002
                    ResponeOneXmlFile(sender, ev);
                    break;

                case (int)NetCmd.CmdType1200.Resolution: //1204
                    ResponeResolution(sender, ev);
                    break;

                case (int)NetCmd.CmdType1200.CameraStatus: //1209
                    SetCameraStatus(e);
                    break;

                case (int)NetCmd.CmdType1200.CameraStatusAll: //1211
                    SetCameraStatusAll(e);
                    break;

                case (int)NetCmd.CmdType1200.ResponseImportXml: //1212
                    SetImportNotify(e);
                    break;

                case (int)NetCmd.CmdType1200.DeviceRoutineStatus: // 1213

                    // Routine status goes to the Device page or the CameraCondition page,
                    // whichever setup page is selected. With neither page open, the packet is
                    // dropped.
                    if (this.setupDevice != null && m_strSelectedSetup == "Device")
                        setupDevice.UpdateDeviceMsg(ev.Cmd, ev.strPacket);
                    else if (this.setupCameraCondition != null && m_strSelectedSetup == "CameraCondition")
                        this.setupCameraCondition.UpdateConditionMsg(ev.Cmd, ev.strPacket);

                    break;

                case (int)NetCmd.CmdType1200.DeviceAdd: //1221
                case (int)NetCmd.CmdType1200.DeviceDelete: //1222
                case (int)NetCmd.CmdType1200.DeviceUpdate: //1223
                case (int)NetCmd.CmdType1200.DeviceEmergency: //1224
                case (int)NetCmd.CmdType1200.DeviceConnect: //1244
                    // In Setup, replies from SelectedServer go straight to the device page. For
                    // another server, only delete, update and emergency (1222 to 1224) trigger a
                    // fresh device.xml, while add (1221) and connect (1244) from other servers are
                    // ignored. In Site, the same three commands refresh device.xml for the
                    // matching server.
                    if (curMenu == "Setup")
                    {
                        if (this.SelectedServer.SockIdx == ev.SockIdx)
                        {
                            if (this.setupDevice != null)
                                setupDevice.UpdateDeviceMsg(ev.Cmd, ev.strPacket);
                        }
                        else
                        {
                            foreach (NVRClient.Server.Server s in this.serverList)
                            {
                                if (((ev.Cmd >= 1222 && ev.Cmd <= 1224)) && s.SockIdx == ev.SockIdx)
                                {
                                    if (s != null)
                                    {
                                        s.RequestXml = "device.xml";
                                        // The prefix 1002 asks for one file. Its reply is copied
                                        // and routed by ResponeOneXmlFile and does not continue
                                        // the chain started by command 1000.
                                        netCmd.Send_RelayCommand(s, "1002" + s.RequestXml);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (curMenu == "Site")
                    {
                        if (ev.Cmd >= 1222 && ev.Cmd <= 1224)
                        {
                            foreach (NVRClient.Server.Server s in serverList)
                            {
                                if (s.SockIdx == ev.SockIdx)
                                {
                                    if (s != null)
                                    {
                                        s.RequestXml = "device.xml";
                                        netCmd.Send_RelayCommand(s, "1002" + s.RequestXml);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    break;

                case (int)NetCmd.CmdType1200.CameraSettingGet: //1242
                case (int)NetCmd.CmdType1200.CameraSettingSet: //1243
                    if (this.setupCameraSetting != null)
                        this.setupCameraSetting.UpdateCameraSettingMsg(ev.Cmd, ev.strPacket);
                    break;

                case (int)NetCmd.CmdType1200.StorageInit: //1225
                case (int)NetCmd.CmdType1200.StorageRead: //1226
                case (int)NetCmd.CmdType1200.StorageWrite: //1227
                    if (curMenu == "Setup")
                    {
                        if (this.SelectedServer.SockIdx == ev.SockIdx)
                        {
                            if (this.setupStorage != null)
                                setupStorage.UpdateStorageMsg(ev.Cmd, ev.strPacket);
                        }
                        else
                        {
                            foreach (NVRClient.Server.Server s in this.serverList)
                            {
                                // For a server other than the selected one, only StorageRead
                                // causes storage.xml to be fetched again; init and write replies
                                // from other servers are dropped.
                                if (ev.Cmd == (int)NetCmd.CmdType1200.StorageRead && s.SockIdx == ev.SockIdx)
                                {
                                    if (s != null)
                                    {
                                        s.RequestXml = "storage.xml";
                                        netCmd.Send_RelayCommand(s, "1002" + s.RequestXml);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    break;

                case (int)NetCmd.CmdType1200.ScheduleRead: //1228
                case (int)NetCmd.CmdType1200.ScheduleWrite: //1229
                    if (curMenu == "Setup")
                    {
                        if (this.SelectedServer.SockIdx == ev.SockIdx)
                        {
                            if (this.setupSchedules != null)
                                setupSchedules.UpdateScheduleMsg(ev.Cmd, ev.strPacket);
                        }
                        else
                        {
                            foreach (NVRClient.Server.Server s in this.serverList)
                            {
                                if (s.SockIdx == ev.SockIdx)
                                {
                                    if (s != null)
                                    {
                                        s.RequestXml = "schedule.xml";
                                        netCmd.Send_RelayCommand(s, "1002" + s.RequestXml);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    break;

                case (int)NetCmd.CmdType1200.NetworkSettingRead: //1231
                case (int)NetCmd.CmdType1200.NetworkSettingWrite: //1232
                case (int)NetCmd.CmdType1200.UserSettingWrite: // 1233
                    // In Setup with the System page open, replies from SelectedServer go to the
                    // network page. For any other server, or outside that page, the packet may
                    // carry a new port: for NetworkSettingRead it is comma field 3, for
                    // UserSettingWrite field 0. For example, "a,b,c,8080" on 1231 gives port 8080.
                    // NetworkSettingWrite leaves the port at 0, so it never changes the port here.
                    if (this.curMenu == "Setup" && this.m_strSelectedSetup == "System")
                    {
                        DebugView.Out("==== Socket Data In [Setup - System ] " + ev.Cmd);

                        if (this.SelectedServer.SockIdx == ev.SockIdx)
                        {
                            DebugView.Out("==== Socket Data In [ SelectedServer.SockIdx == na.SockIdx  ] ");

                            if (this.setupNetwork != null)
                                this.setupNetwork.UpdateNetworkMsg(ev.Cmd, ev.strPacket, SelectedServer);
                        }
                        else
                        {
                            DebugView.Out("==== Socket Data In [ SelectedServer.SockIdx != na.SockIdx  ] ");

                            foreach (NVRClient.Server.Server s in this.serverList)
                            {
                                if ((ev.Cmd >= 1231 && ev.Cmd <= 1233) && s.SockIdx == ev.SockIdx)
                                {
                                    if (s != null)
                                    {
                                        string[] strValue = ev.strPacket.Split(new char[1] { ',' });

                                        int nWebPort = 0;
                                        if (ev.Cmd == (int)NetCmd.CmdType1200.NetworkSettingRead)
                                        {
                                            int.TryParse(strValue[3], out nWebPort);
                                        }
                                        else if (ev.Cmd == (int)NetCmd.CmdType1200.UserSettingWrite)
                                        {
                                            int.TryParse(strValue[0], out nWebPort);
                                        }

                                        // A missing or non-positive port ends the search loop
                                        // without touching the server; only the inner foreach is
                                        // left, not the switch.
                                        if (nWebPort <= 0)
                                            break;

                                        // Changing Port also changes the IP_Port folder name that
                                        // the XML handlers build, so files cached under the old
                                        // port are no longer found through this server.
                                        s.Port = (uint)nWebPort;

                                        // Pumps the message loop, waits one second on the UI
                                        // thread and pumps again before changePort, so pending UI
                                        // messages are handled around the pause.
                                        Application.DoEvents();
                                        Thread.Sleep(1000);
                                        Application.DoEvents();

                                        changePort(s);
                                    }

                                    break;
                                }
                            }
                        }
                    }
                    else if (ev.Cmd >= 1231 && ev.Cmd <= 1233)
                    {
                        foreach (NVRClient.Server.Server s in this.serverList)
                        {
                            if (s.SockIdx == ev.SockIdx)
                            {
                                if (s != null)
                                {
                                    string[] strValue = ev.strPacket.Split(new char[1] { ',' });

                                    int nPort = 0;
                                    if (ev.Cmd == (int)NetCmd.CmdType1200.NetworkSettingRead)
                                    {
                                        int.TryParse(strValue[3], out nPort);
                                    }
                                    else if (ev.Cmd == (int)NetCmd.CmdType1200.UserSettingWrite)
                                    {
                                        int.TryParse(strValue[0], out nPort);
                                    }

                                    if (nPort <= 0)
                                        break;

                                    s.Port = (uint)nPort;

                                    Application.DoEvents();
                                    Thread.Sleep(1000);
                                    Application.DoEvents();

                                    changePort(s);
                                }

                                break;
                            }
                        }
                    }
                    break;

                case (int)NetCmd.CmdType1200.UserAdd: //1236
                case (int)NetCmd.CmdType1200.UserDelete: //1237
                case (int)NetCmd.CmdType1200.UserChange: //1238
                case (int)NetCmd.CmdType1200.UserGroupChange: //1239
                    // User changes are routed only while Setup's User page is open. Other servers
                    // then re-fetch user.xml, whose one-file reply ResponeOneXmlFile passes to
                    // setupUser.
                    if (curMenu == "Setup" && m_strSelectedSetup == "User")
                    {
                        if (this.SelectedServer.SockIdx == ev.SockIdx)
                        {
                            if (this.setupUser != null)
                                setupUser.UpdateUserMsg(ev.Cmd, ev.strPacket);
                        }
                        else
                        {
                            foreach (NVRClient.Server.Server s in this.serverList)
                            {
                                if (s.SockIdx == ev.SockIdx)
                                {
                                    if (s != null)
                                    {
                                        s.RequestXml = "user.xml";
                                        netCmd.Send_RelayCommand(s, "1002" + s.RequestXml);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    break;

                case (int)NetCmd.CmdType1200.CurrentPreset:
                    try
                    {
                        // The packet is two comma-separated integers passed to setPtzId, e.g.
                        // "3,7" gives 3 and 7. Packets with another field count are ignored, and a
                        // non-numeric field throws FormatException, which is only logged.
                        string[] arr = ev.strPacket.Split(',');
                        if (arr.Length == 2)
                        {
                            leftMenu1.setPtzId(int.Parse(arr[0]), int.Parse(arr[1]));
                        }
                    }
                    catch (Exception ex)
                    {
                        DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Writes device.xml for a server from its in-memory camera list, one device element per
        /// channel from 1 to MaxCamera. The list must hold at least MaxCamera cameras or the
        /// indexer throws, which is only logged. Several elements hold server-wide values rather
        /// than per-camera data: CamDesc holds MaxSensor, CamManufacture holds MaxAlarm and
        /// CamModel holds CompanyID.
        /// </summary>
        private void SaveDeviceXml(Server.Server s)
        {
            try
            {
                // Path.Combine plus a trailing separator gives the same IP_Port folder that
                // LoadCameraInfo reads device.xml from.
                string path = Path.Combine(NVR_REMOTEPATH, string.Format("{0}_{1}", s.IP, s.Port)) + Path.DirectorySeparatorChar;
                string sPath = path + "device.xml";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Deleting first means a failure while building the XML leaves no stale device.xml
                // behind.
                if (File.Exists(sPath))
                {
                    File.Delete(sPath);
                }
                XElement xml = new XElement("devices");

                for (int i = 0; i < s.MaxCamera; i++)
                {
                    XElement xml1 = new XElement("device",
                        new XElement("ChNo", (i + 1).ToString()),
                        new XElement("CamName", s.cameras[i].Name),
                        new XElement("CamAddr", s.IP),
                        new XElement("CamMacAddress", ""),
                        new XElement("CamPort", s.Port),
                        new XElement("CamDesc", s.MaxSensor.ToString()),
                        new XElement("CamManufacture", s.MaxAlarm.ToString()),
                        new XElement("CamModel", s.CompanyID.ToString()),
                        new XElement("CamVideoType", "ST_MAIN"),
                        new XElement("CamProtocol", "TRANSFER_RTPTCP"),
                        new XElement("UserID", s.ServerID),
                        new XElement("UserPW", "")
                        );
                    xml.Add(xml1);
                }
                xml.Save(sPath);
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds a fresh camera list from the counts and names the server reports, updates the
        /// left menu and writes device.xml. It then raises the reload flags so other code refreshes
        /// from the new data.
        /// </summary>
        private void netCmd_Event_CameraInfo(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafenetCmd_Event_CameraInfo d = new SafenetCmd_Event_CameraInfo(this.netCmd_Event_CameraInfo);
                try
                {
                    this.Invoke(d, new object[] { sender, e });
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
                return;
            }

            CameraInfoEventArgs ev = (CameraInfoEventArgs)e;
            NVRClient.Server.Server s = (NVRClient.Server.Server)sender;

            // A CompanyID 0 server that already has exactly MaxCamera cameras keeps its list. For
            // other servers, and when the count differs, the list is cleared and rebuilt.
            if (s.CompanyID == 0)
            {
                if (s.cameras != null && s.cameras.Count == s.MaxCamera)
                {
                    return;
                }
            }
            if (s.cameras != null)
                s.cameras.Clear();

            s.MaxCamera = ev.MaxCamera;
            s.MaxSensor = ev.MaxSensor;
            s.MaxAlarm = ev.MaxAlarm;

            // Names are separated by ';'. An empty first name makes every camera use its default.
            // For example, "Front;;Back" with three cameras gives Front, Camera2 and Back, while
            // "" gives Camera1, Camera2 and Camera3, because the check on names[0] short-circuits
            // before names[i] is read.
            string[] names = ev.strCameraName.Split(new char[1] { ';' });

            for (int i = 0; i < ev.MaxCamera; i++)
            {
                Camera c = new Camera();
                c.No = i + 1;

                if (names[0] == "" || names[i] == "")
                {
                    c.Name = "Camera" + c.No;
                }
                else
                {
                    c.Name = names[i];
                }

                c.Ip = s.IP;
                // The camera stores the server's WebPort, while device.xml written below stores
                // the server's Port as CamPort.
                c.Port = (int)s.WebPort;
                c.Connected = true;
                c.server = s;
                // New cameras start with no display position in either layout. LoadCameraInfo
                // later copies DisplayPos2nd across by camera number.
                c.DisplayPos = c.DisplayPos2nd = -1;
                c.PostEventValue = 5;

                if (s.cameras == null)
                {
                    s.cameras = new List<Camera>();
                }
                s.cameras.Add(c);
            }

            this.leftMenu1.SetCameras(s.cameras, s);

            // Saves device.xml after the menu update so that later LoadCameraInfo calls read the
            // cameras just built.
            SaveDeviceXml(s);
            this.bReloadCameraInfo = true;
            s.bReLoad = true;
            bReLoadInfo = true;
        }

        /// <summary>
        /// Passes discovered devices to the left menu's search form, if that form exists; otherwise
        /// the result is dropped.
        /// </summary>
        private void netCmd_Event_DeviceDiscover(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                SafenetCmd_Event_DeviceDiscover d = new SafenetCmd_Event_DeviceDiscover(this.netCmd_Event_DeviceDiscover);
                try
                {
                    this.Invoke(d, new object[] { sender, e });
                }
                catch (Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }
                return;
            }

            DeviceDiscoverEventArgs ev = (DeviceDiscoverEventArgs)e;
            if (this.leftMenu1.sf != null)
                this.leftMenu1.sf.SearchDeviceShow(ev.CompanyID, ev.StrDevices, ev.MaxDevices);
        }

        /// <summary>
        /// Handles a command 1002 reply. It copies the received file into the server's folder under
        /// the requested name, then tells the open setup page to reload it. Unlike ResponseXml, it
        /// never requests another file.
        /// </summary>
        private void ResponeOneXmlFile(object sender, NetCmdEventArgs e)
        {
            NetCmdEventArgs ev = e;
            NVRClient.Server.Server s = (NVRClient.Server.Server)sender;

            // With an empty RequestXml, nothing is copied, but the setup routing below still runs.
            if (s != null && s.RequestXml.Length > 0)
            {
                var pathto = NVR_REMOTEPATH + s.IP + "_" + s.Port;
                var pathtocopy = NVR_REMOTEPATH + s.IP + "_" + s.Port;
                if (!Directory.Exists(pathtocopy))
                {
                    Directory.CreateDirectory(pathtocopy);
                }
                // The received data is read from a file next to the server folder, named after the
                // folder with ".xml" appended, and copied into the folder as RequestXml.
                string sPath = string.Format("{0}.xml", pathto);
                string dPath = Path.Combine(pathtocopy, s.RequestXml);
                // RequestXml can come from a server packet through NotifyChangedXml. A name that
                // resolves outside the server folder, such as "..\\x.xml", is neither deleted nor
                // copied.
                if (IsInsideFolder(pathtocopy, dPath))
                {
                    if (File.Exists(dPath))
                    {
                        File.Delete(dPath);
                    }
                    if (File.Exists(sPath))
                    {
                        File.Copy(sPath, dPath, true);
                    }
                }
            }

            if (this.curMenu == "Setup")
            {
                // A new device.xml that arrives while another setup page is open is marked for
                // reload instead of being shown.
                if (s.RequestXml == "device.xml" && m_strSelectedSetup != "Device")
                {
                    s.bReLoad = true;
                    bReLoadInfo = true;
                }
                if (this.m_strSelectedSetup == "Device")
                {
                    if (s.SockIdx == this.SelectedServer.SockIdx)
                    {
                        this.setupDevice.UpdateDeviceFile(this.SelectedServer, true);

                    }
                    else
                    {
                        // For a server other than the selected one, the page is updated with
                        // false, after looking the server up by the reply's socket index.
                        foreach (NVRClient.Server.Server s2 in this.serverList)
                        {
                            if (s2.SockIdx == ev.SockIdx)
                            {
                                if (s2 != null)
                                {
                                    this.setupDevice.UpdateDeviceFile(s2, false);
                                }
                                break;
                            }
                        }
                    }
                }
                else if (this.m_strSelectedSetup == "Storage")
                {
                    if (s.SockIdx == this.SelectedServer.SockIdx)
                        this.setupStorage.UpdateStorageFile(this.SelectedServer, true);
                    else
                    {
                        foreach (NVRClient.Server.Server s2 in this.serverList)
                        {
                            if (s2.SockIdx == ev.SockIdx)
                            {
                                if (s2 != null)
                                {
                                    this.setupStorage.UpdateStorageFile(s2, false);
                                }
                                break;
                            }
                        }
                    }
                }
                else if (this.m_strSelectedSetup == "Schedule")
                {
                    if (s.SockIdx == this.SelectedServer.SockIdx)
                    {
                        this.setupSchedules.UpdateScheduleFile(this.SelectedServer, true);
                    }
                    else
                    {
                        foreach (NVRClient.Server.Server s2 in this.serverList)
                        {
                            if (s2.SockIdx == ev.SockIdx)
                            {
                                if (s2 != null)
                                {
                                    this.setupSchedules.UpdateScheduleFile(s2, false);
                                }
                                break;
                            }
                        }
                    }
                }
                else if (this.m_strSelectedSetup == "System")
                {
                    if (s.SockIdx == this.SelectedServer.SockIdx)
                        this.setupNetwork.UpdateNetworkFile(this.SelectedServer, true);
                    else
                    {
                        foreach (NVRClient.Server.Server s2 in this.serverList)
                        {
                            if (s2.SockIdx == ev.SockIdx)
                            {
                                if (s2 != null)
                                {
                                    this.setupNetwork.UpdateNetworkFile(s2, false);
                                }
                                break;
                            }
                        }
                    }
                }
                else if (this.m_strSelectedSetup == "CameraSetting")
                {
                    // The camera setting page reloads its file without a server argument,
                    // whichever server sent the reply.
                    this.setupCameraSetting.UpdateCameraSettingFile();
                }
                else if (this.m_strSelectedSetup == "User")
                {
                    this.setupUser.UpdateUserMsg(ev.Cmd, ev.strPacket);
                }
            }
            else if (curMenu == "Site")
            {
                s.bReLoad = true;
                bReLoadInfo = true;
            }
        }

        /// <summary>
        /// Handles a command 1000 reply, one step of the download chain. It copies the received
        /// file into the server folder under the current RequestXml name and then asks for the next
        /// file: user → device → storage → schedule → system → cameraSetting → cameraDB. user.xml
        /// is also parsed into user rights, storage.xml raises the reload flags, and cameraDB.xml
        /// ends the chain with GetCameraDB.
        /// </summary>
        private void ResponseXml(object sender, NetCmdEventArgs e)
        {
            NVRClient.Server.Server s = (NVRClient.Server.Server)sender;

            if (s != null)
            {
                var pathto = NVR_REMOTEPATH + s.IP + "_" + s.Port;
                var pathtocopy = NVR_REMOTEPATH + s.IP + "_" + s.Port;

                if (!Directory.Exists(pathtocopy))
                {
                    Directory.CreateDirectory(pathtocopy);
                }
                string sPath = string.Format("{0}.xml", pathto);
                string dPath = Path.Combine(pathtocopy, s.RequestXml);

                // A requested name that resolves outside the server folder stops the chain here,
                // before any delete, copy or further request.
                if (!IsInsideFolder(pathtocopy, dPath))
                {
                    return;
                }

                if (File.Exists(dPath))
                {
                    File.Delete(dPath);
                }

                if (File.Exists(sPath))
                {
                    File.Copy(sPath, dPath, true);
                }
                
                if (s.RequestXml.Equals("user.xml"))
                {
                    // RequestXml is cleared before the next file name is set, so a reply arriving
                    // between steps is not taken for the previous file.
                    s.RequestXml = null;
                    // LoadXML2User deletes the file once it is parsed, so user.xml does not stay
                    // in the server folder.
                    LoadXML2User(dPath, s);
                    this.RequestNextXml(e.Cmd, s, "device.xml");
                }
                else if (s.RequestXml.Equals("device.xml"))
                {
                    s.RequestXml = null;
                    this.RequestNextXml(e.Cmd, s, "storage.xml");
                }
                else if (s.RequestXml.Equals("storage.xml"))
                {
                    s.RequestXml = null;
                    this.RequestNextXml(e.Cmd, s, "schedule.xml");
                    s.bReLoad = true;
                    bReLoadInfo = true;
                }
                else if (s.RequestXml.Equals("schedule.xml"))
                {
                    s.RequestXml = null;
                    this.RequestNextXml(e.Cmd, s, "system.xml");
                }
                else if (s.RequestXml.Equals("system.xml"))
                {
                    s.RequestXml = null;
                    this.RequestNextXml(e.Cmd, s, "cameraSetting.xml");
                }
                else if (s.RequestXml.Equals("cameraSetting.xml"))
                {
                    s.RequestXml = null;
                    this.RequestNextXml(e.Cmd, s, "cameraDB.xml");
                }
                else if (s.RequestXml.Equals("cameraDB.xml"))
                {
                    // cameraDB.xml is the last step. RequestXml is left set and no further file is
                    // requested.
                    this.GetCameraDB(s);
                }
            }
        }
        /// <summary>
        /// Continues the chain only for the RequestXml command (1000). Other command numbers send
        /// nothing, so single-file replies never advance it.
        /// </summary>
        private void RequestNextXml(int cmd, NVRClient.Server.Server s, string xml)
        {
            switch (cmd)
            {
                case (int)NetCmd.CmdType1200.RequestXml:
                    s.RequestXml = xml;
                    this.netCmd.Send_RelayCommand(s, "1000" + s.RequestXml);
                    break;
            }
        }

        /// <summary>
        /// Checks that path resolves inside folder. A separator is added to the base before the
        /// prefix test, so a folder ending in "_8000" does not match a sibling ending in "_80001".
        /// The comparison ignores case. Paths that GetFullPath cannot resolve, for example ones
        /// with invalid characters, are logged and count as outside.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// The packet is the name of a changed file. It is requested again with command 1000, so
        /// its reply goes through ResponseXml and continues the chain from that file onward.
        /// </summary>
        private void NotifyChangedXml(object sender, NetCmdEventArgs e)
        {
            NVRClient.Server.Server s = (NVRClient.Server.Server)sender;
            if (s != null)
            {
                s.RequestXml = e.strPacket;
                netCmd.Send_RelayCommand(s, "1000" + s.RequestXml);
            }
        }

        /// <summary>
        /// Parses a resolution report and stores width and height on matching cameras. A fourth
        /// field of 1 marks a camera as a ceiling, peripheral-view IMV camera. For example,
        /// "1,2592,1944,1;2,1920,1080" gives camera 1 2592x1944 with IMV, and camera 2 1920x1080
        /// without it. An exception stops all later entries and skips the IMV reload.
        /// </summary>
        private void ResponeResolution(object sender, NetCmdEventArgs e)
        {
            try
            {
                NVRClient.Server.Server s = (NVRClient.Server.Server)sender;
                NetCmdEventArgs ev = e;
                Console.WriteLine(ev.strPacket);
                string[] cameras = ev.strPacket.Split(new char[1] { ';' });
                int no = 0;

                if (s == null || s.cameras == null)
                {
                    return;
                }

                DebugView.Out(string.Format("{0}--{1}", s.Name, ev.strPacket));

                foreach (string c in cameras)
                {
                    string[] fy2 = c.Split(new char[1] { ',' });//fy2[0]为NO fy2[1]为Width fy2[2]为Height
                    foreach (Camera c1 in s.cameras)
                    {
                        // Entries whose number does not parse, such as the empty entry after a
                        // trailing ';', or that match no camera, are skipped.
                        if (int.TryParse(fy2[0], out no) && c1.No == no)
                        {
                            c1.OrgWidth = int.Parse(fy2[1]);
                            c1.OrgHeight = int.Parse(fy2[2]);

                            if (fy2.Length > 3 && int.Parse(fy2[3]) == 1)
                            {
                                c1.bUseIMV = true;
                                c1.CameraPosition = eCameraPosition.E_CPOS_CEILING;
                                c1.ViewType = eViewType.E_VTYPE_PERI;

                                // An IMV camera reporting exactly 2592x1944 is also sent
                                // transcoding type 0.
                                if (c1.OrgWidth == 2592 && c1.OrgHeight == 1944)
                                {
                                    Program.mainWnd.netCmd.SendTranscodingType(c1.server, c1.No, 0);
                                }
                            }
                            break;
                        }
                    }
                }

                // Reloads the IMV settings after the camera flags above are set.
                IMVXml xml = new IMVXml();
                xml.LoadIMV();
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts the fade timer with a 10 ms tick, sets opacity to 0.98 and hides the form;
        /// timer_animation_Tick drives the rest. Each call adds another Tick subscription.
        /// </summary>
        private void StartAnimationEffect()
        {
            timer_animation.Interval = 10;
            timer_animation.Tick += new EventHandler(timer_animation_Tick);
            timer_animation.Start();
            Opacity = 0.98;
            aniShow = false;
            this.Hide();
        }

        /// <summary>
        /// Stops the timer only; the Tick handler stays subscribed.
        /// </summary>
        private void EndAnimationEffect()
        {
            timer_animation.Stop();
        }

        /// <summary>
        /// Copies one XML file from a fixed folder under the common application data directory into
        /// SelectedServer's IP_Port folder. The old copy is deleted first, so a missing source
        /// leaves no file at the destination. Errors are logged, not rethrown.
        /// </summary>
        public void CopyFileRemoteToServer(string file)
        {
            try
            {
                DebugView.Out(string.Format("----before copy {0}", file));
                string remoteXMLPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Web", "xml");
                string localXMLPath = NVR_REMOTEPATH + SelectedServer.IP + "_" + SelectedServer.Port;
                if (!Directory.Exists(localXMLPath))
                {
                    Directory.CreateDirectory(localXMLPath);
                }

                string sPath = Path.Combine(remoteXMLPath, file);
                string dPath = Path.Combine(localXMLPath, file);
                if (File.Exists(dPath))
                {
                    File.Delete(dPath);
                }

                if (File.Exists(sPath))
                {
                    File.Copy(sPath, dPath, true);
                }
                DebugView.Out(string.Format("----after copy {0}", file));
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Turns one user record into USER_DATA. Fields 0 to 2 are ID, password and group. Field
        /// 3's first character is the backup flag. Field 4 has four flag characters for site,
        /// search, PTZ and setup. Field 5 has one character per camera. Field 6 has seven setup
        /// rights. For example, field 4 "1011" gives site, PTZ and setup rights but not search. A
        /// field shorter than its expected length throws ArgumentOutOfRangeException.
        /// </summary>
        public void String2UserData(string[] str, ref USER_DATA userData)
        {
            userData.m_strUserID = str[0];
            userData.m_strUstrPW = str[1];
            userData.m_strGroupName = str[2];

            int tmp = 0;
            // A non-digit character makes TryParse fail and set tmp to 0, which is false. Any
            // nonzero digit, such as 2, is true.
            int.TryParse(str[3].Substring(0, 1), out tmp);
            userData.commCheck.m_bBackup = Convert.ToBoolean(tmp);

            int.TryParse(str[4].Substring(0, 1), out tmp);
            userData.leftTabCheck.m_bSite = Convert.ToBoolean(tmp);
            int.TryParse(str[4].Substring(1, 1), out tmp);
            userData.leftTabCheck.m_bSearch = Convert.ToBoolean(tmp);
            int.TryParse(str[4].Substring(2, 1), out tmp);
            userData.leftTabCheck.m_bPTZ = Convert.ToBoolean(tmp);
            int.TryParse(str[4].Substring(3, 1), out tmp);
            userData.leftTabCheck.m_bSetup = Convert.ToBoolean(tmp);

            // Camera i is enabled from character i. Audio is enabled for every camera this string
            // covers, whatever its flag.
            for (int i = 0; i < str[5].Length; ++i)
            {
                int.TryParse(str[5].Substring(i, 1), out tmp);
                userData.cameraEnable.m_bCameraEnable[i] = Convert.ToBoolean(tmp);
                userData.cameraEnable.m_bAudioEnable[i] = true;
            }

            int.TryParse(str[6].Substring(0, 1), out tmp);
            userData.setupCheck.m_bDevice = Convert.ToBoolean(tmp);
            int.TryParse(str[6].Substring(1, 1), out tmp);
            userData.setupCheck.m_bStorage = Convert.ToBoolean(tmp);
            int.TryParse(str[6].Substring(2, 1), out tmp);
            userData.setupCheck.m_bSchedule = Convert.ToBoolean(tmp);
            int.TryParse(str[6].Substring(3, 1), out tmp);
            userData.setupCheck.m_bNetwork = Convert.ToBoolean(tmp);
            int.TryParse(str[6].Substring(4, 1), out tmp);
            userData.setupCheck.m_bCameraSetting = Convert.ToBoolean(tmp);
            int.TryParse(str[6].Substring(5, 1), out tmp);
            userData.setupCheck.m_bCameraCondition = Convert.ToBoolean(tmp);
            int.TryParse(str[6].Substring(6, 1), out tmp);
            userData.setupCheck.m_bUser = Convert.ToBoolean(tmp);
        }

        /// <summary>
        /// Loads every /User/UserData node of the downloaded user.xml into s.userData, in document
        /// order, and deletes the file afterwards. Each node must contain every element named in
        /// m_strXMLNodeUser, or reading InnerText throws. The shared xmlDoc field is reused for
        /// each load.
        /// </summary>
        public void LoadXML2User(string path, NVRClient.Server.Server s)
        {
            Console.WriteLine("LoadXML2User");
            string filename = path;
            xmlDoc.Load(filename);
            XmlNodeList xmlList = xmlDoc.SelectNodes("/User/UserData");

            string[] xmlStr = new string[m_strXMLNodeUser.Length];
            s.userData = new USER_DATA[xmlList.Count];

            ServerAccount sa = null;

            // Finds the current user's account for this server by matching the server's Name. That
            // account's ID picks which record becomes s.UserData.
            foreach (ServerAccount so in curUser.ServerAccounts)
            {
                if (so.Name == s.Name)
                {
                    sa = so;
                    break;
                }
            }

            int i = 0;

            foreach (XmlNode node in xmlList)
            {
                for (int j = 0; j < m_strXMLNodeUser.Length; ++j)
                {
                    // xmlStr is reused for every node; String2UserData copies the strings into the
                    // new USER_DATA before the next node overwrites the array.
                    xmlStr[j] = node[m_strXMLNodeUser[j]].InnerText;
                }

                s.userData[i] = new USER_DATA();
                String2UserData(xmlStr, ref s.userData[i]);

                // If no account matches, or no record has its ID, s.UserData keeps its previous
                // value.
                if (sa != null && s.userData[i].m_strUserID == sa.ID)
                {
                    s.UserData = s.userData[i];
                }
                i++;
            }

            // The file is deleted only after a load that did not throw; an exception above leaves
            // user.xml in place.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }

        /// <summary>
        /// The menu item does the same as the EMap toolbar button by calling its handler.
        /// </summary>
        private void eMapToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tsBtnEmap_Click(sender,e);
        }
    }
}
