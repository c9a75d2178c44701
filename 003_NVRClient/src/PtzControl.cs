/*
 * Turns presses and releases on its pan, tilt, zoom, focus, iris, OSD menu, preset, pattern, swing
 * and group controls into PTZ requests for one selected camera, and does the same for text
 * messages from an external keyboard or joystick. A press goes through PanTiltCmd, which picks a
 * command number for the sender, marks tracked panels by swapping their image and tagging it "ON",
 * and builds a CGI query with id, speeds and preset. A release goes through PanTiltCmdStop, which
 * sends the matching release code, while PanTiltCmdAllStop and PanTiltCmdStopButton sweep up
 * panels still tagged "ON". PanTiltCmdByKeyboard maps external messages onto these same calls and
 * keeps a typed number and a one-second long-press timer for presets and patterns. Requests leave
 * through SendPtzCommand, either directly via HtmlCmd or by raising Event_SendPtzCommand; IMV
 * cameras are steered through the focused live view instead, and nothing is sent before
 * SetSelectedCamera supplies a camera.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using NVRClient.Ptz;

namespace NVRClient
{
	public class PtzControl : UserControl
	{
		/// <summary>
		/// When true, SendPtzCommand sends each request itself through htmlCmd with the full path
		/// and query. When false, which is the constructor default, requests go out only through
		/// Event_SendPtzCommand subscribers.
		/// </summary>
		public bool DirectSend {get; set;}

		/// <summary>
		/// Number of one-second timerLongTouch ticks that separate a short from a long PRESET or
		/// PATTERN press. The tick handler acts once the count exceeds this, on the fourth tick at
		/// about four seconds. A release counts as a short press only while the count is still
		/// below it, that is under three ticks.
		/// </summary>
		const int nLongTouchMax = 3 ;
		/// <summary>
		/// Digits collected from external KEYBOARD entries on release, capped at "99". CAM, PRESET,
		/// PATTERN, SWING and GROUP consume and empty it, and CLR trims it.
		/// </summary>
		public string strSelectChannel = "";
		/// <summary>
		/// Lookup table built by PtzInitButtonlist that PanTiltCmdByKeyboard searches by exact
		/// string. Every string appears once, so a command matches at most one entry.
		/// </summary>
		public List<listPTZ> listPtzArray = new List<listPTZ>(); 

		public PtzControl()
		{
			// InitializeComponent must run first, because PtzInitButtonlist stores references to
			// the panels it creates and the combo boxes filled below must already exist.
			InitializeComponent();
			DirectSend = false;

			htmlCmd = new HtmlCmd();

			PtzInitButtonlist();
			// This is the Windows Forms timer, so Tick runs on the UI thread alongside the
			// handlers that change strSelectChannel and nLongTouchCnt. Only PRESET and PATTERN
			// presses start it.
			timerLongTouch = new Timer();
			timerLongTouch.Tick += new EventHandler(timerLongTouch_Tick);
			timerLongTouch.Interval = 1000;
			int i;

			for (i = 1; i <= 128; i++)
			{
				cbPtzPreset.Items.Add(i.ToString());
			}
			// Setting SelectedIndex raises SelectedIndexChanged, which routes into PanTiltCmd.
			// SelectedCamera is still null during construction, so those calls return without
			// sending anything.
			cbPtzPreset.SelectedIndex = 0;

			for (i = 1; i <= 8; i++)
			{
				cbSwing.Items.Add(i.ToString());
			}
			cbSwing.SelectedIndex = 0;

			for (i = 1; i <= 4; i++)
			{
				cbPatten.Items.Add(i.ToString());
			}
			cbPatten.SelectedIndex = 0;

			for (i = 1; i <= 8; i++)
			{
				cbGroup.Items.Add(i.ToString());
			}
			cbGroup.SelectedIndex = 0;

			for (i = 1; i <= 8; i++)
			{
				cbPanSpeed.Items.Add(i.ToString());
			}
			// Index 3 shows "4". PanTiltCmd adds 1 to the index and multiplies by 8, so the
			// default pan and tilt speed sent is 32, within a range of 8 to 64.
			cbPanSpeed.SelectedIndex = 3;

			for (i = 1; i <= 8; i++)
			{
				cbTiltSpeed.Items.Add(i.ToString());
			}
			cbTiltSpeed.SelectedIndex = 3;
		}

		/// <summary>
		/// Linear search that returns the first camera whose Name equals name exactly. It returns
		/// null for a null or empty list, or when no camera matches.
		/// </summary>
		private Camera GetCamera(string name, List<Camera> list)
		{
			if (list == null || list.Count == 0)
			{
				return null;
			}

			foreach (Camera c in list)
			{
				if (c.Name == name)
				{
					return c;
				}
			}

			return null;
		}

		public void SetCameras(List<Camera> list)
		{
			// Stores the list reference in cameras. GetCamera takes its list as a parameter and
			// does not read this field.
			cameras = list;
		}

		public void SetSelectedCamera(Camera c)
		{
			// A null camera is ignored and the previous selection stays. Otherwise the camera
			// becomes the target of every later command, including those from the keyboard
			// translator.
			if (c == null)
			{
				return;
			}
			SelectedCamera = c;
			// SelectedCamera 의 PtzId 가 액티브 되지 않은 것이므로, ( 값 zero ) , 또는 1 로 설정한다.
			if (Program.mainWnd != null && c.PtzId == 0)
			{
				// A PtzId of 0 is replaced by 1 so that requests carry a usable id. This happens
				// only when the main window exists; without one the id stays 0.
				if (SelectedCamera.PtzId == 0)
				{
					SelectedCamera.PtzId = 1;
				}

				// Servers with CompanyID below 1000 also get a relay command: the text "1251"
				// followed by the camera number, so camera 3 gives "12513".
				if (c.server.CompanyID < 1000)
				{
					// example ) 1251 
					Program.mainWnd.netCmd.Send_RelayCommand(SelectedCamera.server, "1251" + SelectedCamera.No);
				}
			}
		}

		public void SetPtzId(int camNo, int id)
		{
			// Zero is stored as 1, matching SetSelectedCamera. The id is applied only when camNo
			// is the selected camera's number, so ids for other cameras are dropped.
			// SelectedCamera must already be set before this runs.
			if (id == 0)
			{
				id = 1;
			}

			if (camNo == SelectedCamera.No)
			{
				SelectedCamera.PtzId = id;
			}
		}


		void PanTiltCmdStopButton()
		{
			// Releases every zoom, focus and iris panel still tagged "ON". Each one gets its idle
			// image back, the tag "OFF" and the release code for the current bMenuOn state, which
			// are the same codes PanTiltCmdStop sends for those panels. It catches releases that
			// were never delivered, for example when the joystick zoom axis returns to rest.
			if (SelectedCamera == null)
			{
				return;
			}

			if (!Program.mainWnd.CheckPermissionServer(SelectedCamera.server, (int)UserLevel.PTZControlEnable))
				return;

			int nPTZcmd = 0;
			string postdata = "/daltalin-cgi/ptzCtl?";
			try
			{
				string skinsPath = Program.mainWnd.NVRCLIENT_SKINSPATH;

				// Image.FromFile returns a new image with no Tag, so the state is written right
				// after every swap. The designer images also carry no Tag and read as off. An
				// exception while loading a skin file skips the remaining checks and is only
				// logged.
				if (btnWide.BackgroundImage.Tag != null && btnWide.BackgroundImage.Tag.ToString() == "ON")
				{
					btnWide.BackgroundImage = Image.FromFile(skinsPath + "Minus.png");
					btnWide.BackgroundImage.Tag = "OFF";
					// bMenuOn selects which of the two release codes goes out, mirroring the
					// choice PanTiltCmd made on press.
					nPTZcmd = bMenuOn ? 1078 : 54; ;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnTele.BackgroundImage.Tag != null && btnTele.BackgroundImage.Tag.ToString() == "ON")
				{
					btnTele.BackgroundImage = Image.FromFile(skinsPath + "Plus.png");
					btnTele.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1080 : 56;  ;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnFocusNear.BackgroundImage.Tag != null && btnFocusNear.BackgroundImage.Tag.ToString() == "ON")
				{
					btnFocusNear.BackgroundImage = Image.FromFile(skinsPath + "Minus.png");
					btnFocusNear.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1084 : 60;  ;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnFocusFar.BackgroundImage.Tag != null && btnFocusFar.BackgroundImage.Tag.ToString() == "ON")
				{
					btnFocusFar.BackgroundImage = Image.FromFile(skinsPath + "Plus.png");
					btnFocusFar.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1082 : 58;  ;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnIrisClose.BackgroundImage.Tag != null && btnIrisClose.BackgroundImage.Tag.ToString() == "ON")
				{
					btnIrisClose.BackgroundImage = Image.FromFile(skinsPath + "Minus.png");
					btnIrisClose.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1088 : 64;  ;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnIrisOpen.BackgroundImage.Tag != null && btnIrisOpen.BackgroundImage.Tag.ToString() == "ON")
				{
					btnIrisOpen.BackgroundImage = Image.FromFile(skinsPath + "Plus.png");
					btnIrisOpen.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1086 : 62;  ;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				// Clearing this means the next joystick zoom message in PanTiltCmdByKeyboard has
				// no earlier zoom button to reset.
				ptzBeforeActionZoom = null;
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		void PanTiltCmdAllStop()
		{
			// Counterpart of PanTiltCmdStopButton for the eight direction panels, sending the same
			// release codes as PanTiltCmdStop. IMV cameras are skipped because PanTiltCmd never
			// tags their direction panels.
			if (SelectedCamera == null)
			{
				return;
			}

			if (SelectedCamera.bUseIMV)
				return;

			if (!Program.mainWnd.CheckPermissionServer(SelectedCamera.server, (int)UserLevel.PTZControlEnable))
				return;

			int nPTZcmd = 0;
			string postdata = "/daltalin-cgi/ptzCtl?";
			try
			{
				String skinsPath = Program.mainWnd.NVRCLIENT_SKINSPATH;

				if (btnUp.BackgroundImage.Tag != null && btnUp.BackgroundImage.Tag.ToString() == "ON")
				{
					// Each direction panel has its own idle image and a pressed image with a "_2"
					// suffix. Both files must exist in the skins folder.
					btnUp.BackgroundImage = Image.FromFile(skinsPath + "btnUp.BackgroundImage.png");
					btnUp.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1090 : 66;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnDown.BackgroundImage.Tag != null && btnDown.BackgroundImage.Tag.ToString() == "ON")
				{
					btnDown.BackgroundImage = Image.FromFile(skinsPath + "btnDown.BackgroundImage.png");
					btnDown.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1092 : 68;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnLeft.BackgroundImage.Tag != null && btnLeft.BackgroundImage.Tag.ToString() == "ON")
				{
					btnLeft.BackgroundImage = Image.FromFile(skinsPath + "btnLeft.BackgroundImage.png");
					btnLeft.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1094 : 70;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnRight.BackgroundImage.Tag != null && btnRight.BackgroundImage.Tag.ToString() == "ON")
				{
					btnRight.BackgroundImage = Image.FromFile(skinsPath + "btnRight.BackgroundImage.png");
					btnRight.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1096 : 72;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnLeftUp.BackgroundImage.Tag != null && btnLeftUp.BackgroundImage.Tag.ToString() == "ON")
				{
					btnLeftUp.BackgroundImage = Image.FromFile(skinsPath + "btnLeftUp.BackgroundImage.png");
					btnLeftUp.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1098 : 74;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnRightUp.BackgroundImage.Tag != null && btnRightUp.BackgroundImage.Tag.ToString() == "ON")
				{
					btnRightUp.BackgroundImage = Image.FromFile(skinsPath + "btnRightUp.BackgroundImage.png");
					btnRightUp.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1100 : 76;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnLeftDown.BackgroundImage.Tag != null && btnLeftDown.BackgroundImage.Tag.ToString() == "ON")
				{
					btnLeftDown.BackgroundImage = Image.FromFile(skinsPath + "btnLeftDown.BackgroundImage.png");
					btnLeftDown.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1102 : 78;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				if (btnRightDown.BackgroundImage.Tag != null && btnRightDown.BackgroundImage.Tag.ToString() == "ON")
				{
					btnRightDown.BackgroundImage = Image.FromFile(skinsPath + "btnRightDown.BackgroundImage.png");
					btnRightDown.BackgroundImage.Tag = "OFF";
					nPTZcmd = bMenuOn ? 1104 : 80;
					SendPtzCommand(SelectedCamera, postdata + String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId));
				}
				// Clearing ptzBeforeAction means a later joystick direction message will not send
				// another release for the old direction.
				ptzBeforeAction = null;
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		// ptz command
		void PanTiltCmd(object sender, MouseEventArgs e)
		{
			// Handles a press on any PTZ panel or button. The combo handlers, the
			// keyboard/joystick translator and the long-press timer also call it directly with a
			// chosen sender. It maps the sender to a command number, using the menu variant when
			// bMenuOn is set, swaps in the pressed image and tags it "ON" so a later release or
			// sweep can find it, then sends one request with id, speeds and preset.
			if (SelectedCamera == null)
			{
				return;
			}

			// IMV commands address a view inside the focused live display. For an IMV camera with
			// no focused display, nothing happens.
			uint dwSelectedIndex = 1;

			if (SelectedCamera != null && SelectedCamera.bUseIMV)
			{
				if (Program.mainWnd.displayLive.FocusedCamera != null)
				{
					dwSelectedIndex = Program.mainWnd.displayLive.FocusedCamera.getImvViewIndex();
				}
				else
				{
					return;
				}
			}

			if (!Program.mainWnd.CheckPermissionServer(SelectedCamera.server, (int)UserLevel.PTZControlEnable))
				return;

			// Non-IMV presses other than zoom are kept at least 200 ms apart. A second press 150
			// ms after the first is dropped. tmLastCmd moves only when a press gets through, so
			// joystick repeats every 100 ms are sent on every other message.
			if (!SelectedCamera.bUseIMV && sender.Equals(btnTele) == false && sender.Equals(btnWide) == false)
			{
				TimeSpan tDif = DateTime.Now - tmLastCmd;
				if (tDif.TotalMilliseconds < 200)
				{
					return;
				}
				tmLastCmd = DateTime.Now;
			}


			// Zoom presses skip that spacing, so a zoom already tagged "ON" is ignored rather than
			// resent. PanTiltCmdByKeyboard relies on this when the joystick repeats the same zoom.
			if (sender.Equals(btnWide) && btnWide.BackgroundImage.Tag != null && btnWide.BackgroundImage.Tag.ToString() == "ON")
			{
				return;
			}
			if (sender.Equals(btnTele) && btnTele.BackgroundImage.Tag != null && btnTele.BackgroundImage.Tag.ToString() == "ON")
			{
				return;
			}

			// Zoom is tracked apart from the last direction or function. This lets
			// PanTiltCmdByKeyboard stop a direction without touching a running zoom, and the
			// reverse.
			if (sender.Equals(btnWide) || sender.Equals(btnTele))
			{
				ptzBeforeActionZoom = sender;
			}
			else
			{
				ptzBeforeAction = sender;
			}

			// Index 0..7 becomes 1..8 and then 8..64. For example, the default index 3 gives 4 * 8
			// = 32 for both ps and ts.
			int nPanSpeed = cbPanSpeed.SelectedIndex + 1;
			int nTitlSpeed = cbTiltSpeed.SelectedIndex + 1;

			nPanSpeed = nPanSpeed * 8;
			nTitlSpeed = nTitlSpeed * 8;

			int nPTZcmd = 0;
			int nPreset = 0;
			// The preset number comes from the selected text "1".."128". Pattern, swing and group
			// presses later replace it with their own combo's number, and every press request
			// carries it as pr.
			if (int.TryParse(cbPtzPreset.SelectedItem.ToString(), out nPreset) == false)
			{
				return;
			}

			// IMV moves use the pan speed for x and the tilt speed for y, both doubled, with up
			// and left positive. With both speeds at 32, Up sends (0, 64), Right sends (-64, 0)
			// and LeftDown sends (64, -64).
			int nIMVSpeed = nPanSpeed;
			int nIMVMult = 2;
			string skinsPath;

			try
			{
				skinsPath = Program.mainWnd.NVRCLIENT_SKINSPATH;
				String postdata = "/daltalin-cgi/ptzCtl?";

				if (btnUp.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						// IMV directions mark the focused view's mouse as down and set a move
						// vector. PanTiltCmdStop clears the mouse-down state on release.
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(true);
						Program.mainWnd.displayLive.FocusedCamera.setMouseMoveIMV(0, nIMVMult * nTitlSpeed, dwSelectedIndex);
					}
					else
					{
						nPTZcmd = bMenuOn ? ((int)Command.ptzMenuUpA) : (int)Command.ptzTiltUpA;
						btnUp.BackgroundImage = Image.FromFile(skinsPath + "btnUp.BackgroundImage_2.png");
						btnUp.BackgroundImage.Tag = "ON";
					}
				}
				else if (btnDown.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(true);
						Program.mainWnd.displayLive.FocusedCamera.setMouseMoveIMV(0, nIMVMult * nTitlSpeed * -1, dwSelectedIndex);
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzMenuDownA : (int)Command.ptzTiltDownA;
						btnDown.BackgroundImage = Image.FromFile(skinsPath + "btnDown.BackgroundImage_2.png");
						btnDown.BackgroundImage.Tag = "ON";
					}
				}
				else if (btnLeft.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(true);
						Program.mainWnd.displayLive.FocusedCamera.setMouseMoveIMV(nIMVMult * nIMVSpeed, 0, dwSelectedIndex);


					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzMenuLeftA : (int)Command.ptzPanLeftA;
						btnLeft.BackgroundImage = Image.FromFile(skinsPath + "btnLeft.BackgroundImage_2.png");
						btnLeft.BackgroundImage.Tag = "ON";
					}

				}
				else if (btnRight.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(true);
						Program.mainWnd.displayLive.FocusedCamera.setMouseMoveIMV(nIMVMult * nIMVSpeed * -1, 0, dwSelectedIndex);
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzMenuRightA : (int)Command.ptzPanRightA;
						btnRight.BackgroundImage = Image.FromFile(skinsPath + "btnRight.BackgroundImage_2.png");
						btnRight.BackgroundImage.Tag = "ON";
					}
				}
				else if (btnLeftUp.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(true);
						Program.mainWnd.displayLive.FocusedCamera.setMouseMoveIMV(nIMVMult * nIMVSpeed, nIMVMult * nTitlSpeed, dwSelectedIndex);
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzMenuLeftUpA : (int)Command.ptzLeftUpA;
						btnLeftUp.BackgroundImage = Image.FromFile(skinsPath + "btnLeftUp.BackgroundImage_2.png");
						btnLeftUp.BackgroundImage.Tag = "ON";
					}

				}
				else if (btnRightUp.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(true);
						Program.mainWnd.displayLive.FocusedCamera.setMouseMoveIMV(nIMVMult * nIMVSpeed * -1, nIMVMult * nTitlSpeed, dwSelectedIndex);
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzMenuRightUpA : (int)Command.ptzRightUpA;
						btnRightUp.BackgroundImage = Image.FromFile(skinsPath + "btnRightUp.BackgroundImage_2.png");
						btnRightUp.BackgroundImage.Tag = "ON";
					}

				}
				else if (btnLeftDown.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(true);
						Program.mainWnd.displayLive.FocusedCamera.setMouseMoveIMV(nIMVMult * nIMVSpeed, nIMVMult * nTitlSpeed * -1, dwSelectedIndex);
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzMenuLeftDownA : (int)Command.ptzLeftDownA;
						btnLeftDown.BackgroundImage = Image.FromFile(skinsPath + "btnLeftDown.BackgroundImage_2.png");
						btnLeftDown.BackgroundImage.Tag = "ON";
					}

				}
				else if (btnRightDown.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(true);
						Program.mainWnd.displayLive.FocusedCamera.setMouseMoveIMV(nIMVMult * nIMVSpeed * -1, nIMVMult * nTitlSpeed * -1, dwSelectedIndex);
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzMenuRightDownA : (int)Command.ptzRightDownA;
						btnRightDown.BackgroundImage = Image.FromFile(skinsPath + "btnRightDown.BackgroundImage_2.png");
						btnRightDown.BackgroundImage.Tag = "ON";
					}
				}
				else if (btnHome.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(true);
						// Home on an IMV camera sets the mouse-down state with a zero move vector.
						Program.mainWnd.displayLive.FocusedCamera.setMouseMoveIMV(0, 0, dwSelectedIndex);
					}
					else
					{
						nPTZcmd = (int)Command.ptzHome;
						btnHome.BackgroundImage = Image.FromFile(skinsPath + "btnHome.BackgroundImage_2.png");
						btnHome.BackgroundImage.Tag = "ON";
					}
				}
				else if (btnWide.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						// IMV zoom goes through a mouse-wheel call but still tags the button "ON",
						// so repeats are suppressed the same way as for requested zoom.
						Program.mainWnd.displayLive.FocusedCamera.setMouseWheel((int)Command.dwWheelMouseDown, dwSelectedIndex);
						btnWide.BackgroundImage = Image.FromFile(skinsPath + "Minus_2.png");
						btnWide.BackgroundImage.Tag = "ON";
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzZoomOutA : (int)Command.ptzZoomWide;
						btnWide.BackgroundImage = Image.FromFile(skinsPath + "Minus_2.png");
						btnWide.BackgroundImage.Tag = "ON";
					}
				}
				else if (btnTele.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMouseWheel((int)Command.dwWheelMouseUp, dwSelectedIndex);
						btnTele.BackgroundImage = Image.FromFile(skinsPath + "Plus_2.png");
						btnTele.BackgroundImage.Tag = "ON";
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzZoomInA : (int)Command.ptzZoomTele;
						btnTele.BackgroundImage = Image.FromFile(skinsPath + "Plus_2.png");
						btnTele.BackgroundImage.Tag = "ON";
					}
				}
				else if (btnFocusNear.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						// On IMV cameras the focus panels are reused: Near steps the navigator
						// form's camera position and Far steps its view type.
						Program.mainWnd.m_imvCtrlForm.setNextCameraPosition();
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzFocusNearA : (int)Command.ptzFocusNear;
						btnFocusNear.BackgroundImage = Image.FromFile(skinsPath + "Minus_2.png");
						btnFocusNear.BackgroundImage.Tag = "ON";
					}
				}
				else if (btnMenuSet.Equals(sender))
				{
					// Menu Set and Back use fixed numbers here, whatever the bMenuOn state.
					nPTZcmd = 1083;
				}
				else if (btnFocusFar.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.m_imvCtrlForm.setNextViewType();
					}
					else
					{
						nPTZcmd = bMenuOn ? (int)Command.ptzFocusFarA : (int)Command.ptzFocusFar;
						btnFocusFar.BackgroundImage = Image.FromFile(skinsPath + "Plus_2.png");
						btnFocusFar.BackgroundImage.Tag = "ON";
					}
				}
				else if (btnMenuBack.Equals(sender))
				{
					nPTZcmd = 1081;
				}
				else if (btnIrisClose.Equals(sender))
				{
					// Iris has no IMV branch. For an IMV camera the image is still swapped and
					// tagged, but the request below is not sent.
					nPTZcmd = bMenuOn ? (int)Command.ptzIrisCloseA : (int)Command.ptzIrisClose;
					btnIrisClose.BackgroundImage = Image.FromFile(skinsPath + "Minus_2.png");
					btnIrisClose.BackgroundImage.Tag = "ON";
				}
				else if (btnIrisOpen.Equals(sender))
				{
					nPTZcmd = bMenuOn ? (int)Command.ptzIrisOpenA : (int)Command.ptzIrisOpen;
					btnIrisOpen.BackgroundImage = Image.FromFile(skinsPath + "Plus_2.png");
					btnIrisOpen.BackgroundImage.Tag = "ON";
				}
				else if (btnMenuUp.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzMenuUp;
					btnMenuUp.BackgroundImage = Image.FromFile(skinsPath + "OSD_Up2.png");
				}
				else if (btnMenuDown.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzMenuDown;
					btnMenuDown.BackgroundImage = Image.FromFile(skinsPath + "OSD_Down2.png");
				}
				else if (btnMenuOn.Equals(sender))
				{
					// Menu On and Off flip bMenuOn, which then chooses between the two code sets
					// for later direction, zoom, focus and iris presses and releases.
					nPTZcmd = (int)Command.ptzMenuOn;
					bMenuOn = true;
				}
				else if (btnMenuOff.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzMenuOff;
					bMenuOn = false;
				}
				else if (btnMenuLeft.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzMenuLeft;
					btnMenuLeft.BackgroundImage = Image.FromFile(skinsPath + "OSD_Left2.png");
				}
				else if (btnMenuRight.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzMenuRight;
					btnMenuRight.BackgroundImage = Image.FromFile(skinsPath + "OSD_Right2.png");
				}
				else if (btnPresetSet.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzPresetSet;
				}
				else if (btnPresetDel.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzPresetDel;
				}
				else if (btnPresetGo.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzPresetGo;
				}
				else if (btnPattenRecord.Equals(sender))
				{
					// Pattern, swing and group override nPreset with their own combo index plus 1,
					// so the third pattern sends pr=3.
					nPreset = cbPatten.SelectedIndex + 1;
					nPTZcmd = (int)Command.ptzPattenRecord;
				}
				else if (btnPattenStop.Equals(sender))
				{
					nPreset = cbPatten.SelectedIndex + 1;
					nPTZcmd = (int)Command.ptzPattenStop;
				}
				else if (btnPattenRun.Equals(sender))
				{
					nPreset = cbPatten.SelectedIndex + 1;
					nPTZcmd = (int)Command.ptzPattenRun;
				}
				else if (btnSwingRun.Equals(sender))
				{
					nPreset = cbSwing.SelectedIndex + 1;
					nPTZcmd = (int)Command.ptzSwing;
				}
				else if (btnGroupRun.Equals(sender))
				{
					nPreset = cbGroup.SelectedIndex + 1;
					nPTZcmd = (int)Command.ptzGroup;
				}

				if (SelectedCamera.bUseIMV == false)
				{
					// A sender that matched none of the branches above leaves 0 here, so the
					// request becomes ptzStop. The query is appended after the CGI path as cmd,
					// id, ps, ts and pr; Up with default speeds and PtzId 1 carries
					// id=1&ps=32&ts=32.
					if (nPTZcmd == 0)
					{
						nPTZcmd = (int)Command.ptzStop;
					}

					postdata += String.Format("cmd={0}&id={1}&ps={2}&ts={3}&pr={4}", nPTZcmd, SelectedCamera.PtzId, nPanSpeed, nTitlSpeed, nPreset);

					SendPtzCommand(SelectedCamera, postdata);
				}
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		void PanTiltCmdStop(object sender, MouseEventArgs e)
		{
			// Handles a release, and the translator also calls it directly, sometimes with a null
			// sender. A null sender matches no branch, so it sends ptzStop for a normal camera or
			// clears mouse-down for an IMV camera. Each known panel gets its idle image, the "OFF"
			// tag, its release code and a sweep of its group. Any requests the sweep sends go out
			// before this method's own request at the end.
			if (SelectedCamera == null)
			{
				return;
			}

			if (!Program.mainWnd.CheckPermissionServer(SelectedCamera.server, (int)UserLevel.PTZControlEnable))
				return;


			int nPTZcmd = 0;
			string postdata = "/daltalin-cgi/ptzCtl?";
			try
			{

				string skinsPath = Program.mainWnd.NVRCLIENT_SKINSPATH;
				if (btnUp.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(false);
					}
					else
					{
						nPTZcmd = bMenuOn ? 1090 : 66;
						btnUp.BackgroundImage = Image.FromFile(skinsPath + "btnUp.BackgroundImage.png");
						btnUp.BackgroundImage.Tag = "OFF";
						// The button is tagged "OFF" before the sweep, so the sweep only releases
						// other direction panels still held. This button's own code then goes out
						// below.
						PanTiltCmdAllStop();
					}
				}
				else if (btnDown.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(false);
					}
					else
					{
						nPTZcmd = bMenuOn ? 1092 : 68;
						btnDown.BackgroundImage = Image.FromFile(skinsPath + "btnDown.BackgroundImage.png");
						btnDown.BackgroundImage.Tag = "OFF";
						PanTiltCmdAllStop();
					}
				}
				else if (btnLeft.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(false);
					}
					else
					{
						nPTZcmd = bMenuOn ? 1094 : 70;
						btnLeft.BackgroundImage = Image.FromFile(skinsPath + "btnLeft.BackgroundImage.png");
						btnLeft.BackgroundImage.Tag = "OFF";
						PanTiltCmdAllStop();
					}
				}
				else if (btnRight.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(false);
					}
					else
					{
						nPTZcmd = bMenuOn ? 1096 : 72;
						btnRight.BackgroundImage = Image.FromFile(skinsPath + "btnRight.BackgroundImage.png");
						btnRight.BackgroundImage.Tag = "OFF";
						PanTiltCmdAllStop();
					}
				}
				else if (btnLeftUp.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(false);
					}
					else
					{
						nPTZcmd = bMenuOn ? 1098 : 74;
						btnLeftUp.BackgroundImage = Image.FromFile(skinsPath + "btnLeftUp.BackgroundImage.png");
						btnLeftUp.BackgroundImage.Tag = "OFF";
						PanTiltCmdAllStop();
					}
				}
				else if (btnRightUp.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(false);
					}
					else
					{
						nPTZcmd = bMenuOn ? 1100 : 76;
						btnRightUp.BackgroundImage = Image.FromFile(skinsPath + "btnRightUp.BackgroundImage.png");
						btnRightUp.BackgroundImage.Tag = "OFF";
						PanTiltCmdAllStop();
					}
				}
				else if (btnLeftDown.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(false);
					}
					else
					{
						nPTZcmd = bMenuOn ? 1102 : 78;
						btnLeftDown.BackgroundImage = Image.FromFile(skinsPath + "btnLeftDown.BackgroundImage.png");
						btnLeftDown.BackgroundImage.Tag = "OFF";
						PanTiltCmdAllStop();
					}
				}
				else if (btnRightDown.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(false);
					}
					else
					{
						nPTZcmd = bMenuOn ? 1104 : 80;
						btnRightDown.BackgroundImage = Image.FromFile(skinsPath + "btnRightDown.BackgroundImage.png");
						btnRightDown.BackgroundImage.Tag = "OFF";
						PanTiltCmdAllStop();
					}
				}
				else if (btnWide.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						btnWide.BackgroundImage = Image.FromFile(skinsPath + "Minus.png");
						btnWide.BackgroundImage.Tag = "OFF";
					}
					else
					{
						nPTZcmd = bMenuOn ? 1078 : 54;
						btnWide.BackgroundImage = Image.FromFile(skinsPath + "Minus.png");
						btnWide.BackgroundImage.Tag = "OFF";
						// Releasing Wide or Tele sweeps the direction panels, not the other zoom
						// button.
						PanTiltCmdAllStop();
					}
				}
				else if (btnTele.Equals(sender))
				{
					if (SelectedCamera.bUseIMV)
					{
						btnTele.BackgroundImage = Image.FromFile(skinsPath + "Plus.png");
						btnTele.BackgroundImage.Tag = "OFF";
					}
					else
					{
						nPTZcmd = bMenuOn ? 1080 : 56;
						btnTele.BackgroundImage = Image.FromFile(skinsPath + "Plus.png");
						btnTele.BackgroundImage.Tag = "OFF";
						PanTiltCmdAllStop();
					}
				}
				else if (btnFocusNear.Equals(sender))
				{
					if (!SelectedCamera.bUseIMV)
					{
						nPTZcmd = bMenuOn ? 1084 : 60;
						btnFocusNear.BackgroundImage = Image.FromFile(skinsPath + "Minus.png");
						btnFocusNear.BackgroundImage.Tag = "OFF";
					}
					// This runs for IMV cameras too; PanTiltCmd never tags the focus panels for
					// them.
					PanTiltCmdStopButton();
				}
				else if (btnFocusFar.Equals(sender))
				{
					if (!SelectedCamera.bUseIMV)
					{
						nPTZcmd = bMenuOn ? 1082 : 58;
						btnFocusFar.BackgroundImage = Image.FromFile(skinsPath + "Plus.png");
						btnFocusFar.BackgroundImage.Tag = "OFF";
					}
					PanTiltCmdStopButton();
				}
				else if (btnIrisClose.Equals(sender))
				{
					nPTZcmd = bMenuOn ? 1088 : 64;
					btnIrisClose.BackgroundImage = Image.FromFile(skinsPath + "Minus.png");
					btnIrisClose.BackgroundImage.Tag = "OFF";
					PanTiltCmdStopButton();
				}
				else if (btnIrisOpen.Equals(sender))
				{
					nPTZcmd = bMenuOn ? 1086 : 62;
					btnIrisOpen.BackgroundImage = Image.FromFile(skinsPath + "Plus.png");
					btnIrisOpen.BackgroundImage.Tag = "OFF";
					PanTiltCmdStopButton();
				}
				else if (btnMenuUp.Equals(sender))
				{
					// Releasing an OSD arrow restores its idle image and sends ptzMenuClick. These
					// panels are never tagged, so no sweep covers them.
					nPTZcmd = (int)Command.ptzMenuClick;
					btnMenuUp.BackgroundImage = Image.FromFile(skinsPath + "OSD_Up.png");
				}
				else if (btnMenuDown.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzMenuClick;
					btnMenuDown.BackgroundImage = Image.FromFile(skinsPath + "OSD_Down.png");
				}
				else if (btnMenuLeft.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzMenuClick;
					btnMenuLeft.BackgroundImage = Image.FromFile(skinsPath + "OSD_Left.png");
				}
				else if (btnMenuRight.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzMenuClick;
					btnMenuRight.BackgroundImage = Image.FromFile(skinsPath + "OSD_Right.png");
				}

				else if (btnMenuSet.Equals(sender))
				{
					// Releasing Set or Back also sends ptzMenuClick and resets the idle images of
					// the left and right OSD arrows.
					nPTZcmd = (int)Command.ptzMenuClick;
					btnMenuLeft.BackgroundImage = Image.FromFile(skinsPath + "OSD_Left.png");
				}
				else if (btnMenuBack.Equals(sender))
				{
					nPTZcmd = (int)Command.ptzMenuClick;
					btnMenuRight.BackgroundImage = Image.FromFile(skinsPath + "OSD_Right.png");
				}
				else if (btnHome.Equals(sender))
				{
					// Releasing Home only restores the idle image and returns before any request,
					// so no stop follows a Home press.
					btnHome.BackgroundImage = Image.FromFile(skinsPath + "btnHome.BackgroundImage.png");

					return;
				}

				// Buttons without a branch fall through and send ptzStop; this includes the preset
				// Set, Del and Go buttons, which are wired to MouseUp. The release request carries
				// only cmd and id, without speeds or preset.
				if (SelectedCamera.bUseIMV == false)
				{
					if (nPTZcmd == 0)
					{
						nPTZcmd = (int)Command.ptzStop;
					}

					postdata += String.Format("cmd={0}&id={1}", nPTZcmd, SelectedCamera.PtzId);
					SendPtzCommand(SelectedCamera, postdata);
				}
				else
				{
					// IMV releases end the focused view's mouse-down state. For direction panels
					// this repeats what their branch already did.
					Program.mainWnd.displayLive.FocusedCamera.setMosuseDown(false);
				}
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		void LoginCamera(Camera c)
		{
			// Permission is checked on c's server, but the request is built and sent for
			// SelectedCamera with its PtzId.
			if (c == null)
			{
				return;
			}
			if (!Program.mainWnd.CheckPermissionServer(c.server, (int)UserLevel.PTZControlEnable))
				return;

			string cmd = "/daltalin-cgi/ptzCtrl?cmd=110&id=" + SelectedCamera.PtzId;
			SendPtzCommand(SelectedCamera, cmd);
		}

		private void cbPtzPreset_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Choosing a preset sends Go at once, and swing and group below likewise run on
			// selection. timerLongTouch_Tick detaches this handler while it changes the preset, so
			// saving a preset does not also move the camera.
			PanTiltCmd(btnPresetGo, null);
		}

		private void cbSwing_SelectedIndexChanged(object sender, EventArgs e)
		{
			PanTiltCmd(btnSwingRun, null);
		}

		private void cbGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			PanTiltCmd(btnGroupRun, null);
		}

		void SendPtzCommand(Camera c, string cmd)
		{
			// The permission check uses SelectedCamera's server, whatever camera is passed. With
			// DirectSend the whole path and query go to htmlCmd.Send_Get; otherwise subscribers
			// get only the text after '?', such as "cmd=66&id=1". Without a '?', IndexOf returns
			// -1 and Substring(0) passes the whole string. With no subscribers and DirectSend
			// false, the command goes nowhere.
			if (!Program.mainWnd.CheckPermissionServer(SelectedCamera.server, (int)UserLevel.PTZControlEnable))
				return;

			if (DirectSend)
			{
				htmlCmd.Send_Get(c, cmd);
				return;
			}

			if (sendPtzCommandHandler != null)
			{
				int i = cmd.IndexOf('?');
				sendPtzCommandHandler(this, new PtzCmdEventArgs(c, cmd.Substring(i + 1)));
			}
		}

		/// <summary>
		/// Add and remove take the instance lock through MethodImplOptions.Synchronized, so
		/// subscribers added from different threads do not overwrite each other.
		/// </summary>
		public event EventHandler Event_SendPtzCommand
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sendPtzCommandHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sendPtzCommandHandler -= value; }
		}

		private void PtzControl_Load(object sender, EventArgs e)
		{
			// Runs when the control is first loaded: language first, then the skins that replace
			// the designer background images.
			UpdateLanguage();
			LoadSkins();
		}


		void LoadSkins()
		{
			try
			{
				string skinsPath = Program.mainWnd.NVRCLIENT_SKINSPATH;
				// The skins path is joined to file names by plain concatenation, so it must end
				// with a separator. Any load failure is swallowed and the designer images stay.
				if (skinsPath == null)
				{
					return;
				}
				pictureBox1.BackgroundImage = Image.FromFile(skinsPath + "PTZCameraControlBg.png");
				panel1.BackgroundImage = Image.FromFile(skinsPath + "PTZSettingBg.png");
				panel2.BackgroundImage = Image.FromFile(skinsPath + "PTZMenuBg2.png");

			}
			catch (Exception)
			{

			}
		}

		void UpdateLanguage()
		{
			try
			{
				System.Resources.ResourceManager resource = Program.mainWnd.m_ResourceManager;
				if (resource == null)
				{
					return;
				}

			}
			catch (Exception)
			{

			}
		}

		// list for ptz button
		void PtzInitButtonlist()
		{
			// There are three kinds of entries. MOUSE entries carry the iris, focus and zoom
			// panels that PanTiltCmd and PanTiltCmdStop recognise. KEYBOARD entries are the digits
			// "0".."9", and FRONT entries name functions handled by string in
			// PanTiltCmdByKeyboard. Each local is pointed at a new object before it is filled, so
			// no two entries share an instance.
			listPTZ cnRight = new listPTZ();
			cnRight.ptzString = "IRIS Open";
			cnRight.ptzObject = btnIrisOpen;
			cnRight.ptState = ptButtonState.MOUSE;
			listPtzArray.Add(cnRight);

			listPTZ cnLeft = new listPTZ();
			cnLeft.ptzString = "IRIS Close";
			cnLeft.ptzObject = btnIrisClose;
			cnLeft.ptState = ptButtonState.MOUSE;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			cnRight.ptzString = "FAR";
			cnRight.ptzObject = btnFocusFar;
			cnRight.ptState = ptButtonState.MOUSE;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "NEAR";
			cnLeft.ptzObject = btnFocusNear;
			cnLeft.ptState = ptButtonState.MOUSE;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			cnRight.ptzString = "WIDE";
			cnRight.ptzObject = btnWide;
			cnRight.ptState = ptButtonState.MOUSE;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "TELE";
			cnLeft.ptzObject = btnTele;
			cnLeft.ptState = ptButtonState.MOUSE;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			// Digit entries have no ptzObject; PanTiltCmdByKeyboard only appends their text to
			// strSelectChannel.
			cnRight.ptzString = "0";
			cnRight.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "1";
			cnLeft.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			cnRight.ptzString = "2";
			cnRight.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "3";
			cnLeft.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			cnRight.ptzString = "4";
			cnRight.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "5";
			cnLeft.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			cnRight.ptzString = "6";
			cnRight.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "7";
			cnLeft.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			cnRight.ptzString = "8";
			cnRight.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "9";
			cnLeft.ptState = ptButtonState.KEYBOARD;
			listPtzArray.Add(cnLeft);


			// Function entries also have no ptzObject and are dispatched by name.
			cnRight = new listPTZ();
			cnRight.ptzString = "CAM";
			cnRight.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "CLR";
			cnLeft.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			cnRight.ptzString = "PRESET";
			cnRight.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnRight);

			cnRight = new listPTZ();
			cnRight.ptzString = "PATTERN";
			cnRight.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnRight);


			cnRight = new listPTZ();
			cnRight.ptzString = "SWING";
			cnRight.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnRight);

			cnRight = new listPTZ();
			cnRight.ptzString = "GROUP";
			cnRight.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "MENU";
			cnLeft.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			cnRight.ptzString = "SET";
			cnRight.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "BACK";
			cnLeft.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnLeft);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "F1";
			cnLeft.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnLeft);

			cnRight = new listPTZ();
			cnRight.ptzString = "F2";
			cnRight.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnRight);

			cnLeft = new listPTZ();
			cnLeft.ptzString = "HOLD";
			cnLeft.ptState = ptButtonState.FRONT;
			listPtzArray.Add(cnLeft);
		}

		// 조이스틱 PTZ 제어 PTZ 값 변경
		public void PanTiltCmdByKeyboard(string strtMode, string strCmd)
		{
			// In mode "1", strCmd is a key event. Its first character '1' means press and '0'
			// means release, stored in bPTZButtonClick (true means release), and the rest names an
			// entry: "1TELE" presses zoom in and "0TELE" releases it. Any other first character
			// keeps the previous press/release state. In every other mode, strCmd is a joystick
			// state of at least four characters, handled in the else branch.
			if (strtMode == "1")
			{
				if (strCmd[0] == '1')
				{
					bPTZButtonClick = false;
				}
				else if (strCmd[0] == '0')
				{
					bPTZButtonClick = true;
				}

				// Dropping the first character leaves the entry name, which the loop compares with
				// every entry.
				string strcompare = strCmd.Remove(0, 1);

				for (int i = 0; i < listPtzArray.Count; i++)
				{
					if (strcompare == listPtzArray[i].ptzString && listPtzArray[i].ptState == ptButtonState.MOUSE)
					{
						if (bPTZButtonClick == false)
						{
							if (listPtzArray[i].ptzString.CompareTo("NEAR") == 0)
							{
								// While a pattern run or record is the last action, NEAR and FAR
								// presses do nothing. Their releases send SET and BACK instead, so
								// the focus keys drive the pattern menus.
								if (ptzBeforeAction != btnPattenRecord && ptzBeforeAction != btnPattenRun)
								{
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "NEAR"), "");
									PanTiltCmd(listPtzArray[i].ptzObject, null);
								}
							}
							else if (listPtzArray[i].ptzString.CompareTo("FAR") == 0)
							{
								if (ptzBeforeAction != btnPattenRecord && ptzBeforeAction != btnPattenRun)
								{
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "FAR"), "");
									PanTiltCmd(listPtzArray[i].ptzObject, null);
								}
							}
							else
							{
								// Zoom and iris presses show the entry name and press the bound
								// panel.
								Program.mainWnd.SetImportNotify(listPtzArray[i].ptzString, "");
								PanTiltCmd(listPtzArray[i].ptzObject, null);
							}
						}
						else
						{
							if (listPtzArray[i].ptzString.CompareTo("NEAR") == 0)
							{
								if (ptzBeforeAction == btnPattenRecord || ptzBeforeAction == btnPattenRun)
								{
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "SET"), "");
									PanTiltCmd(btnMenuSet, null);
								}
								else
								{
									PanTiltCmdStop(listPtzArray[i].ptzObject, null);
								}
							}
							else if (listPtzArray[i].ptzString.CompareTo("FAR") == 0)
							{
								if (ptzBeforeAction == btnPattenRecord || ptzBeforeAction == btnPattenRun)
								{
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "BACK"), "");
									PanTiltCmd(btnMenuBack, null);
								}
								else
								{
									PanTiltCmdStop(listPtzArray[i].ptzObject, null);
								}
							}
							else
							{
								// Other releases stop the bound panel, then sweep any zoom, focus
								// and iris panels still tagged "ON".
								PanTiltCmdStop(listPtzArray[i].ptzObject, null);
								PanTiltCmdStopButton();
							}
						}
					}
					else if (strcompare == listPtzArray[i].ptzString && listPtzArray[i].ptState == ptButtonState.KEYBOARD)
					{
						if (bPTZButtonClick == true)
						{
							// Digits count only on release. Releasing 9, 9, 5 gives "99" and then
							// "995"; since 995 >= 100, it is cut back to "99". A buffer like "05"
							// stays as typed and parses as 5 later.
							strSelectChannel += listPtzArray[i].ptzString;
							int k = 0;
							int.TryParse(strSelectChannel, out k);
							if (k >= 100)
							{
								strSelectChannel = "99";
							}

							Program.mainWnd.SetImportNotify(string.Format("{0} ", "External Input"), strSelectChannel);
						}
					}
					else if (strcompare == listPtzArray[i].ptzString && listPtzArray[i].ptState == ptButtonState.FRONT)
					{
						if (listPtzArray[i].ptzString == "CAM")
						{
							if (bPTZButtonClick == true)
							{
								// CAM needs a typed number. On release it selects a display, then
								// empties strSelectChannel whatever the result.
								if (strSelectChannel == "")
									return;

								string strCamName = Program.mainWnd.displayLive.GetSelectedDisp_ModelName_ByOneViewer();
								// For that model name shown in the PATNO quad view mode, numbers 1
								// to 4 pick a view inside the focused device, provided that device
								// is connected. Other numbers are only reported.
								if ((strCamName == "MPC1070PN") && (Program.mainWnd.displayLive.GetDispCurrentViewmode() == (short)DispViewModeForQuadView.PATNO))
								{
									int nSelectview = -1;
									int.TryParse(strSelectChannel, out nSelectview);
									if (Program.mainWnd.displayLive.FocusedCamera.camera.Connected)
									{
										if (nSelectview > 0 && nSelectview < 5)
										{
											Program.mainWnd.displayLive.SetSelectInsideChannel(nSelectview);
											Program.mainWnd.displayLive.SelectDisplayCameraByArg(nSelectview);

											Program.mainWnd.SetImportNotify(string.Format("{0} ", "Selected the view of"), strSelectChannel);
										}
										else
										{
											Program.mainWnd.SetImportNotify(string.Format("{0} ", "The view isn't active"), strSelectChannel);
										}
									}
									else
									{
										Program.mainWnd.SetImportNotify(string.Format("{0} ", "The device isn't connected"), "");
									}
								}
								else
								{
									// For other devices the number selects a display, and a null
									// result or a zero frame count is reported as inactive. A
									// failed parse sets nSelectview to 0, as int.TryParse does.
									int nSelectview = -1;
									int.TryParse(strSelectChannel, out nSelectview);

									LiveOne selectview = Program.mainWnd.displayLive.SelectDisplayCameraByArg(nSelectview);
									if (selectview == null || selectview.getfpsCount() == 0)
									{
										Program.mainWnd.SetImportNotify(string.Format("{0} ", "The device isn't active"), strSelectChannel);
									}
									else
									{
										Program.mainWnd.SetImportNotify(string.Format("{0} ", "Selected the device of"), strSelectChannel);
									}
								}

								strSelectChannel = "";
							}
						}
						else if (listPtzArray[i].ptzString == "CLR")
						{
							if (bPTZButtonClick == true)
							{
								if (strSelectChannel != "")
								{
									// CLR drops the last digit on release, so "12" becomes "1". On
									// an empty buffer it does nothing.
									strSelectChannel = strSelectChannel.Remove(strSelectChannel.Length - 1);
									if (strSelectChannel != "")
										Program.mainWnd.SetImportNotify(string.Format("{0}  ", "External Input"), strSelectChannel);
									else
										Program.mainWnd.SetImportNotify(string.Format("{0}", ""), "");
								}
							}
						}
						else if (listPtzArray[i].ptzString == "PRESET")
						{
							if (bPTZButtonClick == false)
							{
								// A press records which action the long press applies to and
								// starts counting seconds. If the key is held long enough,
								// timerLongTouch_Tick saves the preset.
								ptzBeforeAction = btnPresetGo;
								nLongTouchCnt = 0;
								timerLongTouch.Start();
							}
							else
							{
								// A release with fewer than three ticks is a short press: it
								// selects preset strSelectChannel and goes there. With "12", a
								// release after 2.5 s (count 2) goes to preset 12. A release after
								// 3.5 s (count 3) sends nothing, and past 4 s the tick has already
								// saved the preset, so the release sends nothing either. The
								// buffer is emptied in every case.
								if (nLongTouchCnt < nLongTouchMax && strSelectChannel != "")
								{
									for (int num = 0; num < cbPtzPreset.Items.Count; num++)
									{
										// A number with no matching item, such as "0", leaves the
										// current selection, which Go then uses.
										if (cbPtzPreset.Items[num].ToString() == strSelectChannel)
										{
											cbPtzPreset.Text = cbPtzPreset.Items[num].ToString();
										}
									}
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "PRESET"), strSelectChannel);
									PanTiltCmd(btnPresetGo, null);
								}
								timerLongTouch.Stop();
								nLongTouchCnt = 0;
								strSelectChannel = "";
							}
						}
						else if (listPtzArray[i].ptzString == "PATTERN")
						{
							if (bPTZButtonClick == false)
							{
								// Same long-press scheme as PRESET. A short release runs pattern
								// strSelectChannel, and a hold past three ticks lets
								// timerLongTouch_Tick start recording it.
								ptzBeforeAction = btnPattenRun;
								nLongTouchCnt = 0;
								timerLongTouch.Start();
							}
							else
							{
								if (nLongTouchCnt < nLongTouchMax && strSelectChannel != "")
								{
									for (int pat = 0; pat < cbPatten.Items.Count; pat++)
									{
										if (cbPatten.Items[pat].ToString() == strSelectChannel)
										{
											cbPatten.Text = cbPatten.Items[pat].ToString();
										}
									}
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "PATTERN"), strSelectChannel);
									PanTiltCmd(btnPattenRun, null);
								}
								timerLongTouch.Stop();
								nLongTouchCnt = 0;
								strSelectChannel = "";
							}
						}
						else if (listPtzArray[i].ptzString == "SWING")
						{
							if (bPTZButtonClick == true)
							{
								// Swing acts on release only and has no long press. With 8 items,
								// a number like "9" finds no match and runs the current selection.
								if (strSelectChannel != "")
								{
									for (int swing = 0; swing < cbSwing.Items.Count; swing++)
									{
										if (cbSwing.Items[swing].ToString() == strSelectChannel)
										{
											cbSwing.Text = cbSwing.Items[swing].ToString();
										}
									}
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "SWING"), strSelectChannel);
									PanTiltCmd(btnSwingRun, null);
								}
								strSelectChannel = "";
							}
						}
						else if (listPtzArray[i].ptzString == "GROUP")
						{
							if (bPTZButtonClick == true)
							{
								// Group behaves like SWING, using cbGroup's 8 items.
								if (strSelectChannel != "")
								{
									for (int gro = 0; gro < cbGroup.Items.Count; gro++)
									{
										if (cbGroup.Items[gro].ToString() == strSelectChannel)
										{
											cbGroup.Text = cbGroup.Items[gro].ToString();
										}
									}
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "GROUP"), strSelectChannel);
									PanTiltCmd(btnGroupRun, null);
								}
								strSelectChannel = "";
							}
						}
						else if (listPtzArray[i].ptzString == "MENU")
						{
							if (bPTZButtonClick == false)
							{
								// MENU acts on press. For that model name it toggles the navigator
								// control and returns; otherwise it switches the camera's OSD menu
								// through the menu On/Off buttons, which also flips bMenuOn.
								string strCamName = Program.mainWnd.displayLive.GetSelectedDisp_ModelName_ByOneViewer();
								if (strCamName == "MPC1070PN")
								{
									if (Program.mainWnd.m_imvCtrlForm.Visible == true)
									{
										Program.mainWnd.SetImportNotify(string.Format("{0} ", "Panomorph Navigator ON"), "");
										Program.mainWnd.ShowPanomorphCtrl(false);
									}

									else
									{
										Program.mainWnd.SetImportNotify(string.Format("{0} ", "Panomorph Navigator OFF"), "");
										Program.mainWnd.ShowPanomorphCtrl(true);
									}

									return;
								}
								if (bMenuOn == false)
								{
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "MENU ON"), "");
									PanTiltCmd(btnMenuOn, null);
								}
								else
								{
									Program.mainWnd.SetImportNotify(string.Format("{0} ", "MENU OFF"), "");
									PanTiltCmd(btnMenuOff, null);
								}
							}
						}
						else if (listPtzArray[i].ptzString == "SET")
						{
							// SET and BACK send their press codes on press and ptzMenuClick on
							// release, through the same handlers as the on-screen buttons.
							if (bPTZButtonClick == false)
							{
								Program.mainWnd.SetImportNotify(string.Format("{0} ", "SET"), "");
								PanTiltCmd(btnMenuSet, null);
							}
							else
							{
								PanTiltCmdStop(btnMenuSet, null);
							}
						}
						else if (listPtzArray[i].ptzString == "BACK")
						{
							if (bPTZButtonClick == false)
							{
								Program.mainWnd.SetImportNotify(string.Format("{0} ", "BACK"), "");
								PanTiltCmd(btnMenuBack, null);
							}
							else
							{
								PanTiltCmdStop(btnMenuBack, null);
							}
						}
						else if (listPtzArray[i].ptzString == "F1")
						{
							if (bPTZButtonClick == true)
							{
								// F1 release toggles the view mode of the selected display. The
								// notice appears only when a camera is focused.
								if (Program.mainWnd.displayLive.FocusedCamera != null)
								{
									Program.mainWnd.SetImportNotify(string.Format("{0}  ", "Toggle view mode"), "");
								}

								Program.mainWnd.displayLive.SelectedDisplayViewmodeToggle();
							}
						}
						else if (listPtzArray[i].ptzString == "F2")
						{
							if (bPTZButtonClick == true)
							{
								// F2 steps through these view mode values in order and wraps
								// around: 16 becomes 25, and 32 becomes 4. The PATNO quad mode
								// goes to 4. A mode not in the list leaves nChangeView at 0, which
								// is passed on as is.
								int[] nCombinationView = new int[] {    4, 6, 8, 9,	 10,
																		12, 16,25, 32
																	};
								int nChangeView = 0x00;
								int mode = Program.mainWnd.displayLive.GetDispCurrentViewmode();
								if (mode == (short)DispViewModeForQuadView.PATNO)
								{
									nChangeView = 4;
								}
								else
								{
									for (int n = 0; n < nCombinationView.Length; n++)
									{
										if (mode == nCombinationView[n])
										{
											if (n == nCombinationView.Length - 1)
											{
												nChangeView = nCombinationView[0];
											}
											else
											{
												nChangeView = nCombinationView[n + 1];
											}
										}
									}
								}

								Program.mainWnd.SetImportNotify(string.Format("{0}  ", "Rotate view mode"), "");
								Program.mainWnd.displayLive.SetDispCurrentViewmode(nChangeView);
							}
						}
					}
				}
			}
			else
			{
				// 전체 정지
				if (strCmd == "10000")
				{
					// The full-stop message releases the last direction or function, sweeps both
					// panel groups and forgets the last action. With a null ptzBeforeAction,
					// PanTiltCmdStop still sends ptzStop.
					PanTiltCmdStop(ptzBeforeAction, null);
					PanTiltCmdAllStop();
					PanTiltCmdStopButton();
					ptzBeforeAction = null;
					return;
				}

				// The first two characters set pan and tilt speed by digit. Setting Text on these
				// drop-down lists selects the matching item, and a digit outside "1".."8" matches
				// nothing and leaves that speed unchanged.
				for (int i = 0; i < cbPanSpeed.Items.Count; i++)
				{
					if (cbPanSpeed.Items[i].ToString() == strCmd[0].ToString())
					{
						cbPanSpeed.Text = strCmd[0].ToString();
					}
				}
				for (int i = 0; i < cbTiltSpeed.Items.Count; i++)
				{
					if (cbTiltSpeed.Items[i].ToString() == strCmd[1].ToString())
					{
						cbTiltSpeed.Text = strCmd[1].ToString();
					}
				}

				object zoom = null;
				// The third character picks the zoom: '1' or '3' selects Wide, '2' or '4' selects
				// Tele, and anything else selects none.
				if (strCmd[2] == '1') //FarCtrl
					zoom = btnWide;
				else if (strCmd[2] == '2')   //NearCtrl
					zoom = btnTele;

				//좌우
				else if (strCmd[2] == '3')//LeftCtrl
					zoom = btnWide;
				else if (strCmd[2] == '4') //RIGHTCtrl
					zoom = btnTele;

				//4방향
				if (strCmd[3] == '1') //TOPCtrl
				{
					// The fourth character picks one of eight directions, clockwise from '1' (up)
					// to '8' (left-up). Switching direction releases the previous one first.
					// Repeating the same direction calls PanTiltCmd again, where the 200 ms
					// spacing limits how often it is resent.
					if (ptzBeforeAction != null && ptzBeforeAction != btnUp)
					{
						PanTiltCmdStop(ptzBeforeAction, null);
					}
					PanTiltCmd(btnUp, null);

				}
				else if (strCmd[3] == '2') //TopRightCtrl
				{
					if (ptzBeforeAction != null && ptzBeforeAction != btnRightUp)
					{
						PanTiltCmdStop(ptzBeforeAction, null);
					}
					PanTiltCmd(btnRightUp, null);
				}
				else if (strCmd[3] == '3') //RightCtrl
				{
					if (ptzBeforeAction != null && ptzBeforeAction != btnRight)
					{
						PanTiltCmdStop(ptzBeforeAction, null);
					}
					PanTiltCmd(btnRight, null);
				}
				else if (strCmd[3] == '4') //RightDownCtrl
				{
					if (ptzBeforeAction != null && ptzBeforeAction != btnRightDown)
					{
						PanTiltCmdStop(ptzBeforeAction, null);
					}
					PanTiltCmd(btnRightDown, null);
				}
				else if (strCmd[3] == '5') //DownCtrl
				{
					if (ptzBeforeAction != null && ptzBeforeAction != btnDown)
					{
						PanTiltCmdStop(ptzBeforeAction, null);
					}
					PanTiltCmd(btnDown, null);
				}
				else if (strCmd[3] == '6') //LeftDownCtrl
				{
					if (ptzBeforeAction != null && ptzBeforeAction != btnLeftDown)
					{
						PanTiltCmdStop(ptzBeforeAction, null);
					}
					PanTiltCmd(btnLeftDown, null);
				}
				else if (strCmd[3] == '7') //LeftCtrl
				{
					if (ptzBeforeAction != null && ptzBeforeAction != btnLeft)
					{
						PanTiltCmdStop(ptzBeforeAction, null);
					}
					PanTiltCmd(btnLeft, null);
				}
				else if (strCmd[3] == '8') //LeftTopCtrl
				{
					if (ptzBeforeAction != null && ptzBeforeAction != btnLeftUp)
					{
						PanTiltCmdStop(ptzBeforeAction, null);
					}
					PanTiltCmd(btnLeftUp, null);
				}
				else if (strCmd[3] == '0')
				{
					// '0' means no direction, so the last recorded direction or function is
					// released. Any character not handled above leaves movement as it is.
					if (ptzBeforeAction != null && ptzBeforeAction != btnWide && ptzBeforeAction != btnTele)
					{
						PanTiltCmdStop(ptzBeforeAction, null);
					}
				}

				//마우스가 눌러진 상태는 멈추게 해준다
				if (zoom == null)
				{
					// With no zoom requested, any zoom, focus or iris panel still held is released
					// and handling stops here.
					PanTiltCmdStopButton();
					return;
				}
				else if (ptzBeforeActionZoom != null && ptzBeforeActionZoom != zoom)
				{
					// When the zoom reverses, the old zoom button is only reset to its idle image
					// and "OFF" tag, with no release sent. A repeated zoom of the same kind
					// returns early in PanTiltCmd because it is still tagged "ON". For example,
					// "4420" sets both speeds to 4, zooms in and moves in no direction.
					String skinsPath = Program.mainWnd.NVRCLIENT_SKINSPATH;
					if (ptzBeforeActionZoom == btnWide)
					{
						btnWide.BackgroundImage = Image.FromFile(skinsPath + "Minus.png");
						btnWide.BackgroundImage.Tag = "OFF";
					}
					else if (ptzBeforeActionZoom == btnTele)
					{
						btnTele.BackgroundImage = Image.FromFile(skinsPath + "Plus.png");
						btnTele.BackgroundImage.Tag = "OFF";
					}
				}
				PanTiltCmd(zoom, null);
			}
		}

		public void timerLongTouch_Tick(object sender, EventArgs e)
		{
			// An empty buffer stops the timer at the first tick, so a long press only works after
			// a number has been typed.
			if (strSelectChannel == "")
			{
				timerLongTouch.Stop();
				return;
			}
			// The count rises by one each second. On the fourth tick (count 4 > 3) the timer stops
			// and the held action is applied once.
			nLongTouchCnt++;
			if (nLongTouchCnt > nLongTouchMax)
			{
				timerLongTouch.Stop();
				if (ptzBeforeAction == btnPresetGo)
				{
					// The preset handler is detached while the text changes, so only Set is sent
					// and not Go. cbPatten has no change handler, so the pattern branch needs no
					// such step.
					cbPtzPreset.SelectedIndexChanged -= cbPtzPreset_SelectedIndexChanged;
					for (int num = 0; num < cbPtzPreset.Items.Count; num++)
					{
						if (cbPtzPreset.Items[num].ToString() == strSelectChannel)
						{
							cbPtzPreset.Text = cbPtzPreset.Items[num].ToString();
						}
					}
					cbPtzPreset.SelectedIndexChanged += cbPtzPreset_SelectedIndexChanged;
					PanTiltCmd(btnPresetSet, null);
				}
				else if (ptzBeforeAction == btnPattenRun)
				{
					for (int pat = 0; pat < cbPatten.Items.Count; pat++)
					{
						if (cbPatten.Items[pat].ToString() == strSelectChannel)
						{
							cbPatten.Text = cbPatten.Items[pat].ToString();
						}
					}
					PanTiltCmd(btnPattenRecord, null);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container before the base control.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Most panels and buttons route MouseDown to PanTiltCmd and MouseUp to PanTiltCmdStop.
		/// Menu On/Off and the pattern, swing and group buttons have MouseDown only, so releasing
		/// them sends nothing. Only cbPtzPreset, cbSwing and cbGroup get change handlers; the speed
		/// and pattern combos are read when a command is built.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PtzControl));
			this.btnMenuOn = new Button();
			this.btnMenuOff = new Button();
			this.btnMenuSet = new Button();
			this.btnMenuBack = new Button();
			this.cbPanSpeed = new ComboBox();
			this.cbTiltSpeed = new ComboBox();
			this.btnMenuRight = new Panel();
			this.btnMenuLeft = new Panel();
			this.btnHome = new Panel();
			this.btnMenuDown = new Panel();
			this.btnMenuUp = new Panel();
			this.btnLeft = new Panel();
			this.btnDown = new Panel();
			this.btnUp = new Panel();
			this.btnTele = new Panel();
			this.btnIrisOpen = new Panel();
			this.btnFocusFar = new Panel();
			this.btnRightUp = new Panel();
			this.btnRight = new Panel();
			this.btnIrisClose = new Panel();
			this.btnRightDown = new Panel();
			this.btnWide = new Panel();
			this.btnFocusNear = new Panel();
			this.btnLeftUp = new Panel();
			this.btnLeftDown = new Panel();
			this.pictureBox1 = new Panel();
			this.panel2 = new Panel();
			this.btnPresetGo = new Button();
			this.btnPresetDel = new Button();
			this.btnPresetSet = new Button();
			this.cbPtzPreset = new ComboBox();
			this.cbPatten = new ComboBox();
			this.btnSwingRun = new Button();
			this.btnPattenRun = new Button();
			this.btnPattenStop = new Button();
			this.cbSwing = new ComboBox();
			this.btnGroupRun = new Button();
			this.cbGroup = new ComboBox();
			this.btnPattenRecord = new Button();
			this.panel1 = new Panel();
			this.pictureBox1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnMenuOn
			// 
			this.btnMenuOn.ForeColor = Color.White;
			this.btnMenuOn.Image = ((Image)(resources.GetObject("btnMenuOn.Image")));
			this.btnMenuOn.Location = new Point(6, 33);
			this.btnMenuOn.Name = "btnMenuOn";
			this.btnMenuOn.Size = new Size(44, 23);
			this.btnMenuOn.TabIndex = 3;
			this.btnMenuOn.Text = "On";
			this.btnMenuOn.UseVisualStyleBackColor = true;
			this.btnMenuOn.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			// 
			// btnMenuOff
			// 
			this.btnMenuOff.ForeColor = Color.White;
			this.btnMenuOff.Image = ((Image)(resources.GetObject("btnMenuOff.Image")));
			this.btnMenuOff.Location = new Point(6, 93);
			this.btnMenuOff.Name = "btnMenuOff";
			this.btnMenuOff.Size = new Size(44, 23);
			this.btnMenuOff.TabIndex = 3;
			this.btnMenuOff.Text = "Off";
			this.btnMenuOff.UseVisualStyleBackColor = true;
			this.btnMenuOff.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			// 
			// btnMenuSet
			// 
			this.btnMenuSet.ForeColor = Color.White;
			this.btnMenuSet.Image = ((Image)(resources.GetObject("btnMenuSet.Image")));
			this.btnMenuSet.Location = new Point(155, 32);
			this.btnMenuSet.Name = "btnMenuSet";
			this.btnMenuSet.Size = new Size(44, 23);
			this.btnMenuSet.TabIndex = 9;
			this.btnMenuSet.Text = "Set";
			this.btnMenuSet.UseVisualStyleBackColor = true;
			this.btnMenuSet.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnMenuSet.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnMenuBack
			// 
			this.btnMenuBack.ForeColor = Color.White;
			this.btnMenuBack.Image = ((Image)(resources.GetObject("btnMenuBack.Image")));
			this.btnMenuBack.Location = new Point(156, 92);
			this.btnMenuBack.Name = "btnMenuBack";
			this.btnMenuBack.Size = new Size(44, 23);
			this.btnMenuBack.TabIndex = 8;
			this.btnMenuBack.Text = "Back";
			this.btnMenuBack.UseVisualStyleBackColor = true;
			this.btnMenuBack.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnMenuBack.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// cbPanSpeed
			// 
			this.cbPanSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbPanSpeed.FormattingEnabled = true;
			this.cbPanSpeed.Location = new Point(82, 139);
			this.cbPanSpeed.Name = "cbPanSpeed";
			this.cbPanSpeed.Size = new Size(86, 20);
			this.cbPanSpeed.TabIndex = 22;
			// 
			// cbTiltSpeed
			// 
			this.cbTiltSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbTiltSpeed.FormattingEnabled = true;
			this.cbTiltSpeed.Location = new Point(82, 171);
			this.cbTiltSpeed.Name = "cbTiltSpeed";
			this.cbTiltSpeed.Size = new Size(86, 20);
			this.cbTiltSpeed.TabIndex = 22;
			// 
			// btnMenuRight
			// 
			this.btnMenuRight.BackgroundImage = ((Image)(resources.GetObject("btnMenuRight.BackgroundImage")));
			this.btnMenuRight.BackgroundImageLayout = ImageLayout.None;
			this.btnMenuRight.Location = new Point(103, 60);
			this.btnMenuRight.Name = "btnMenuRight";
			this.btnMenuRight.Size = new Size(51, 29);
			this.btnMenuRight.TabIndex = 0;
			this.btnMenuRight.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnMenuRight.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnMenuLeft
			// 
			this.btnMenuLeft.BackgroundImage = ((Image)(resources.GetObject("btnMenuLeft.BackgroundImage")));
			this.btnMenuLeft.BackgroundImageLayout = ImageLayout.None;
			this.btnMenuLeft.Location = new Point(53, 60);
			this.btnMenuLeft.Name = "btnMenuLeft";
			this.btnMenuLeft.Size = new Size(51, 29);
			this.btnMenuLeft.TabIndex = 0;
			this.btnMenuLeft.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnMenuLeft.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnHome
			// 
			this.btnHome.BackColor = Color.Transparent;
			this.btnHome.BackgroundImage = ((Image)(resources.GetObject("btnHome.BackgroundImage")));
			this.btnHome.BackgroundImageLayout = ImageLayout.Center;
			this.btnHome.Location = new Point(81, 96);
			this.btnHome.Margin = new Padding(0);
			this.btnHome.Name = "btnHome";
			this.btnHome.Size = new Size(52, 44);
			this.btnHome.TabIndex = 0;
			this.btnHome.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnHome.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnMenuDown
			// 
			this.btnMenuDown.BackgroundImage = ((Image)(resources.GetObject("btnMenuDown.BackgroundImage")));
			this.btnMenuDown.BackgroundImageLayout = ImageLayout.None;
			this.btnMenuDown.Location = new Point(77, 90);
			this.btnMenuDown.Name = "btnMenuDown";
			this.btnMenuDown.Size = new Size(51, 29);
			this.btnMenuDown.TabIndex = 11;
			this.btnMenuDown.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnMenuDown.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnMenuUp
			// 
			this.btnMenuUp.BackgroundImage = ((Image)(resources.GetObject("btnMenuUp.BackgroundImage")));
			this.btnMenuUp.BackgroundImageLayout = ImageLayout.None;
			this.btnMenuUp.Location = new Point(77, 31);
			this.btnMenuUp.Name = "btnMenuUp";
			this.btnMenuUp.Size = new Size(51, 29);
			this.btnMenuUp.TabIndex = 10;
			this.btnMenuUp.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnMenuUp.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnLeft
			// 
			this.btnLeft.BackColor = Color.Transparent;
			this.btnLeft.BackgroundImage = ((Image)(resources.GetObject("btnLeft.BackgroundImage")));
			this.btnLeft.Location = new Point(25, 93);
			this.btnLeft.Margin = new Padding(0);
			this.btnLeft.Name = "btnLeft";
			this.btnLeft.Size = new Size(54, 46);
			this.btnLeft.TabIndex = 0;
			this.btnLeft.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnLeft.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnDown
			// 
			this.btnDown.BackColor = Color.Transparent;
			this.btnDown.BackgroundImage = ((Image)(resources.GetObject("btnDown.BackgroundImage")));
			this.btnDown.Location = new Point(76, 135);
			this.btnDown.Margin = new Padding(0);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new Size(54, 46);
			this.btnDown.TabIndex = 0;
			this.btnDown.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnDown.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnUp
			// 
			this.btnUp.BackColor = Color.Transparent;
			this.btnUp.BackgroundImage = ((Image)(resources.GetObject("btnUp.BackgroundImage")));
			this.btnUp.Location = new Point(81, 42);
			this.btnUp.Margin = new Padding(0);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new Size(54, 46);
			this.btnUp.TabIndex = 0;
			this.btnUp.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnUp.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnTele
			// 
			this.btnTele.BackColor = Color.FromArgb(51, 51, 51);
			this.btnTele.BackgroundImage = ((Image)(resources.GetObject("btnTele.BackgroundImage")));
			this.btnTele.BackgroundImageLayout = ImageLayout.None;
			this.btnTele.Location = new Point(129, 201);
			this.btnTele.Name = "btnTele";
			this.btnTele.Size = new Size(47, 24);
			this.btnTele.TabIndex = 0;
			this.btnTele.Text = "+";
			this.btnTele.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnTele.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnIrisOpen
			// 
			this.btnIrisOpen.BackColor = Color.FromArgb(51, 51, 51);
			this.btnIrisOpen.BackgroundImage = ((Image)(resources.GetObject("btnIrisOpen.BackgroundImage")));
			this.btnIrisOpen.BackgroundImageLayout = ImageLayout.None;
			this.btnIrisOpen.Location = new Point(129, 259);
			this.btnIrisOpen.Name = "btnIrisOpen";
			this.btnIrisOpen.Size = new Size(47, 24);
			this.btnIrisOpen.TabIndex = 0;
			this.btnIrisOpen.Text = "+";
			this.btnIrisOpen.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnIrisOpen.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnFocusFar
			// 
			this.btnFocusFar.BackColor = Color.FromArgb(51, 51, 51);
			this.btnFocusFar.BackgroundImage = ((Image)(resources.GetObject("btnFocusFar.BackgroundImage")));
			this.btnFocusFar.BackgroundImageLayout = ImageLayout.None;
			this.btnFocusFar.Location = new Point(129, 230);
			this.btnFocusFar.Name = "btnFocusFar";
			this.btnFocusFar.Size = new Size(47, 24);
			this.btnFocusFar.TabIndex = 0;
			this.btnFocusFar.Text = "+";
			this.btnFocusFar.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnFocusFar.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnRightUp
			// 
			this.btnRightUp.BackColor = Color.Transparent;
			this.btnRightUp.BackgroundImage = ((Image)(resources.GetObject("btnRightUp.BackgroundImage")));
			this.btnRightUp.Location = new Point(137, 42);
			this.btnRightUp.Margin = new Padding(0);
			this.btnRightUp.Name = "btnRightUp";
			this.btnRightUp.Size = new Size(54, 46);
			this.btnRightUp.TabIndex = 0;
			this.btnRightUp.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnRightUp.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnRight
			// 
			this.btnRight.BackColor = Color.Transparent;
			this.btnRight.BackgroundImage = ((Image)(resources.GetObject("btnRight.BackgroundImage")));
			this.btnRight.Location = new Point(137, 94);
			this.btnRight.Margin = new Padding(0);
			this.btnRight.Name = "btnRight";
			this.btnRight.Size = new Size(54, 46);
			this.btnRight.TabIndex = 0;
			this.btnRight.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnRight.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnIrisClose
			// 
			this.btnIrisClose.BackColor = Color.FromArgb(51, 51, 51);
			this.btnIrisClose.BackgroundImage = ((Image)(resources.GetObject("btnIrisClose.BackgroundImage")));
			this.btnIrisClose.BackgroundImageLayout = ImageLayout.None;
			this.btnIrisClose.Location = new Point(35, 259);
			this.btnIrisClose.Name = "btnIrisClose";
			this.btnIrisClose.Size = new Size(47, 24);
			this.btnIrisClose.TabIndex = 0;
			this.btnIrisClose.Text = "-";
			this.btnIrisClose.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnIrisClose.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnRightDown
			// 
			this.btnRightDown.BackColor = Color.Transparent;
			this.btnRightDown.BackgroundImage = ((Image)(resources.GetObject("btnRightDown.BackgroundImage")));
			this.btnRightDown.Location = new Point(138, 145);
			this.btnRightDown.Margin = new Padding(0);
			this.btnRightDown.Name = "btnRightDown";
			this.btnRightDown.Size = new Size(54, 46);
			this.btnRightDown.TabIndex = 0;
			this.btnRightDown.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnRightDown.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnWide
			// 
			this.btnWide.BackColor = Color.FromArgb(51, 51, 51);
			this.btnWide.BackgroundImage = ((Image)(resources.GetObject("btnWide.BackgroundImage")));
			this.btnWide.BackgroundImageLayout = ImageLayout.None;
			this.btnWide.Location = new Point(35, 201);
			this.btnWide.Name = "btnWide";
			this.btnWide.Size = new Size(47, 24);
			this.btnWide.TabIndex = 0;
			this.btnWide.Text = "-";
			this.btnWide.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnWide.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnFocusNear
			// 
			this.btnFocusNear.BackColor = Color.FromArgb(51, 51, 51);
			this.btnFocusNear.BackgroundImage = ((Image)(resources.GetObject("btnFocusNear.BackgroundImage")));
			this.btnFocusNear.Location = new Point(35, 230);
			this.btnFocusNear.Name = "btnFocusNear";
			this.btnFocusNear.Size = new Size(47, 24);
			this.btnFocusNear.TabIndex = 0;
			this.btnFocusNear.Text = "-";
			this.btnFocusNear.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnFocusNear.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnLeftUp
			// 
			this.btnLeftUp.BackColor = Color.Transparent;
			this.btnLeftUp.BackgroundImage = ((Image)(resources.GetObject("btnLeftUp.BackgroundImage")));
			this.btnLeftUp.Location = new Point(25, 42);
			this.btnLeftUp.Margin = new Padding(0);
			this.btnLeftUp.Name = "btnLeftUp";
			this.btnLeftUp.Size = new Size(54, 46);
			this.btnLeftUp.TabIndex = 0;
			this.btnLeftUp.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnLeftUp.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnLeftDown
			// 
			this.btnLeftDown.BackColor = Color.Transparent;
			this.btnLeftDown.BackgroundImage = ((Image)(resources.GetObject("btnLeftDown.BackgroundImage")));
			this.btnLeftDown.Location = new Point(25, 145);
			this.btnLeftDown.Margin = new Padding(0);
			this.btnLeftDown.Name = "btnLeftDown";
			this.btnLeftDown.Size = new Size(54, 46);
			this.btnLeftDown.TabIndex = 0;
			this.btnLeftDown.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnLeftDown.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = Color.FromArgb(51, 51, 51);
			this.pictureBox1.BackgroundImage = ((Image)(resources.GetObject("pictureBox1.BackgroundImage")));
			this.pictureBox1.Controls.Add(this.btnDown);
			this.pictureBox1.Location = new Point(5, 10);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(205, 280);
			this.pictureBox1.TabIndex = 24;
			// 
			// panel2
			// 
			this.panel2.BackgroundImage = ((Image)(resources.GetObject("panel2.BackgroundImage")));
			this.panel2.BackgroundImageLayout = ImageLayout.None;
			this.panel2.Controls.Add(this.btnMenuRight);
			this.panel2.Controls.Add(this.btnMenuLeft);
			this.panel2.Controls.Add(this.cbPanSpeed);
			this.panel2.Controls.Add(this.cbTiltSpeed);
			this.panel2.Controls.Add(this.btnMenuUp);
			this.panel2.Controls.Add(this.btnMenuDown);
			this.panel2.Controls.Add(this.btnMenuOn);
			this.panel2.Controls.Add(this.btnMenuOff);
			this.panel2.Controls.Add(this.btnMenuBack);
			this.panel2.Controls.Add(this.btnMenuSet);
			this.panel2.Location = new Point(5, 527);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(205, 205);
			this.panel2.TabIndex = 26;
			// 
			// btnPresetGo
			// 
			this.btnPresetGo.Image = ((Image)(resources.GetObject("btnPresetGo.Image")));
			this.btnPresetGo.Location = new Point(143, 62);
			this.btnPresetGo.Name = "btnPresetGo";
			this.btnPresetGo.Size = new Size(40, 23);
			this.btnPresetGo.TabIndex = 3;
			this.btnPresetGo.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnPresetGo.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnPresetDel
			// 
			this.btnPresetDel.Image = ((Image)(resources.GetObject("btnPresetDel.Image")));
			this.btnPresetDel.Location = new Point(97, 63);
			this.btnPresetDel.Name = "btnPresetDel";
			this.btnPresetDel.Size = new Size(40, 23);
			this.btnPresetDel.TabIndex = 3;
			this.btnPresetDel.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnPresetDel.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// btnPresetSet
			// 
			this.btnPresetSet.Image = ((Image)(resources.GetObject("btnPresetSet.Image")));
			this.btnPresetSet.Location = new Point(51, 63);
			this.btnPresetSet.Name = "btnPresetSet";
			this.btnPresetSet.Size = new Size(40, 23);
			this.btnPresetSet.TabIndex = 3;
			this.btnPresetSet.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			this.btnPresetSet.MouseUp += new MouseEventHandler(this.PanTiltCmdStop);
			// 
			// cbPtzPreset
			// 
			this.cbPtzPreset.BackColor = SystemColors.Window;
			this.cbPtzPreset.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbPtzPreset.FormattingEnabled = true;
			this.cbPtzPreset.Location = new Point(76, 40);
			this.cbPtzPreset.Name = "cbPtzPreset";
			this.cbPtzPreset.Size = new Size(106, 20);
			this.cbPtzPreset.TabIndex = 1;
			this.cbPtzPreset.SelectedIndexChanged += new EventHandler(this.cbPtzPreset_SelectedIndexChanged);
			// 
			// cbPatten
			// 
			this.cbPatten.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbPatten.FormattingEnabled = true;
			this.cbPatten.Location = new Point(76, 100);
			this.cbPatten.Name = "cbPatten";
			this.cbPatten.Size = new Size(106, 20);
			this.cbPatten.TabIndex = 12;
			// 
			// btnSwingRun
			// 
			this.btnSwingRun.Image = ((Image)(resources.GetObject("btnSwingRun.Image")));
			this.btnSwingRun.Location = new Point(141, 159);
			this.btnSwingRun.Name = "btnSwingRun";
			this.btnSwingRun.Size = new Size(40, 23);
			this.btnSwingRun.TabIndex = 14;
			this.btnSwingRun.UseVisualStyleBackColor = true;
			this.btnSwingRun.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			// 
			// btnPattenRun
			// 
			this.btnPattenRun.Image = ((Image)(resources.GetObject("btnPattenRun.Image")));
			this.btnPattenRun.Location = new Point(142, 125);
			this.btnPattenRun.Name = "btnPattenRun";
			this.btnPattenRun.Size = new Size(40, 23);
			this.btnPattenRun.TabIndex = 14;
			this.btnPattenRun.UseVisualStyleBackColor = true;
			this.btnPattenRun.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			// 
			// btnPattenStop
			// 
			this.btnPattenStop.Image = ((Image)(resources.GetObject("btnPattenStop.Image")));
			this.btnPattenStop.Location = new Point(97, 125);
			this.btnPattenStop.Name = "btnPattenStop";
			this.btnPattenStop.Size = new Size(40, 23);
			this.btnPattenStop.TabIndex = 15;
			this.btnPattenStop.UseVisualStyleBackColor = true;
			this.btnPattenStop.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			// 
			// cbSwing
			// 
			this.cbSwing.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbSwing.FormattingEnabled = true;
			this.cbSwing.Location = new Point(81, 161);
			this.cbSwing.Name = "cbSwing";
			this.cbSwing.Size = new Size(54, 20);
			this.cbSwing.TabIndex = 17;
			this.cbSwing.SelectedIndexChanged += new EventHandler(this.cbSwing_SelectedIndexChanged);
			// 
			// btnGroupRun
			// 
			this.btnGroupRun.Image = ((Image)(resources.GetObject("btnGroupRun.Image")));
			this.btnGroupRun.Location = new Point(141, 190);
			this.btnGroupRun.Name = "btnGroupRun";
			this.btnGroupRun.Size = new Size(40, 23);
			this.btnGroupRun.TabIndex = 19;
			this.btnGroupRun.UseVisualStyleBackColor = true;
			this.btnGroupRun.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			// 
			// cbGroup
			// 
			this.cbGroup.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbGroup.FormattingEnabled = true;
			this.cbGroup.Location = new Point(81, 191);
			this.cbGroup.Name = "cbGroup";
			this.cbGroup.Size = new Size(54, 20);
			this.cbGroup.TabIndex = 20;
			this.cbGroup.SelectedIndexChanged += new EventHandler(this.cbGroup_SelectedIndexChanged);
			// 
			// btnPattenRecord
			// 
			this.btnPattenRecord.Image = ((Image)(resources.GetObject("btnPattenRecord.Image")));
			this.btnPattenRecord.Location = new Point(51, 125);
			this.btnPattenRecord.Name = "btnPattenRecord";
			this.btnPattenRecord.Size = new Size(40, 23);
			this.btnPattenRecord.TabIndex = 16;
			this.btnPattenRecord.UseVisualStyleBackColor = true;
			this.btnPattenRecord.MouseDown += new MouseEventHandler(this.PanTiltCmd);
			// 
			// panel1
			// 
			this.panel1.BackgroundImage = ((Image)(resources.GetObject("panel1.BackgroundImage")));
			this.panel1.Controls.Add(this.btnPattenRecord);
			this.panel1.Controls.Add(this.cbGroup);
			this.panel1.Controls.Add(this.btnGroupRun);
			this.panel1.Controls.Add(this.cbSwing);
			this.panel1.Controls.Add(this.btnPattenStop);
			this.panel1.Controls.Add(this.btnPattenRun);
			this.panel1.Controls.Add(this.btnSwingRun);
			this.panel1.Controls.Add(this.cbPatten);
			this.panel1.Controls.Add(this.cbPtzPreset);
			this.panel1.Controls.Add(this.btnPresetSet);
			this.panel1.Controls.Add(this.btnPresetDel);
			this.panel1.Controls.Add(this.btnPresetGo);
			this.panel1.Location = new Point(5, 294);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(205, 228);
			this.panel1.TabIndex = 25;
			// 
			// PtzControl
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.AutoScroll = true;
			this.BackColor = Color.FromArgb(51, 51, 51);
			this.Controls.Add(this.btnHome);
			this.Controls.Add(this.btnLeft);
			this.Controls.Add(this.btnUp);
			this.Controls.Add(this.btnTele);
			this.Controls.Add(this.btnIrisOpen);
			this.Controls.Add(this.btnFocusFar);
			this.Controls.Add(this.btnRightUp);
			this.Controls.Add(this.btnRight);
			this.Controls.Add(this.btnIrisClose);
			this.Controls.Add(this.btnRightDown);
			this.Controls.Add(this.btnWide);
			this.Controls.Add(this.btnFocusNear);
			this.Controls.Add(this.btnLeftUp);
			this.Controls.Add(this.btnLeftDown);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Name = "PtzControl";
			this.Size = new Size(215, 740);
			this.Load += new EventHandler(this.PtzControl_Load);
			this.pictureBox1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private IContainer components = null;
		private Panel btnUp;
		private Panel btnDown;
		private Panel btnLeft;
		private Panel btnRight;
		private Panel btnFocusNear;
		private Panel btnFocusFar;
		private Panel btnWide;
		private Panel btnTele;
		private Panel btnLeftUp;
		private Panel btnRightUp;
		private Panel btnLeftDown;
		private Panel btnRightDown;
		private Panel btnIrisClose;
		private Panel btnIrisOpen;
		private Button btnMenuOn;
		private Button btnMenuOff;
		private Button btnMenuSet;
		private Button btnMenuBack;
		private Panel btnMenuDown;
		private Panel btnMenuUp;
		private Panel btnHome;
		private ComboBox cbPanSpeed;
		private ComboBox cbTiltSpeed;
		private Panel btnMenuLeft;
		private Panel btnMenuRight;
		private Panel pictureBox1;
		private Panel panel2;
		private Button btnPresetGo;
		private Button btnPresetDel;
		private Button btnPresetSet;
		private ComboBox cbPtzPreset;
		private ComboBox cbPatten;
		private Button btnSwingRun;
		private Button btnPattenRun;
		private Button btnPattenStop;
		private ComboBox cbSwing;
		private Button btnGroupRun;
		private ComboBox cbGroup;
		private Button btnPattenRecord;
		private Panel panel1;

		/// <summary>
		/// Starts at construction time, so the spacing check in PanTiltCmd drops a non-zoom press
		/// within 200 ms of creating the control.
		/// </summary>
		private System.DateTime tmLastCmd = DateTime.Now;
		private List<Camera> cameras;
		/// <summary>
		/// Null until SetSelectedCamera is called. PanTiltCmd, PanTiltCmdStop and both sweeps
		/// return early while it is null.
		/// </summary>
		private Camera SelectedCamera;
		/// <summary>
		/// Backing delegate for Event_SendPtzCommand, invoked by SendPtzCommand with a
		/// PtzCmdEventArgs holding the camera and query.
		/// </summary>
		private EventHandler sendPtzCommandHandler;
		/// <summary>
		/// Used by SendPtzCommand only when DirectSend is true.
		/// </summary>
		private HtmlCmd htmlCmd;
		/// <summary>
		/// Set and cleared by the menu On/Off presses; MENU reads it to decide which of the two to
		/// press.
		/// </summary>
		public bool bMenuOn = false;
		/// <summary>
		/// Last non-zoom sender pressed through PanTiltCmd, or set by PRESET and PATTERN presses.
		/// The joystick branch releases it when the direction changes, and NEAR and FAR check it
		/// for pattern mode. PanTiltCmdAllStop and the full-stop message clear it.
		/// </summary>
		public object ptzBeforeAction;
		/// <summary>
		/// Written only by key events in mode "1"; true while a release is being handled.
		/// </summary>
		public bool bPTZButtonClick = false;
		/// <summary>
		/// Last zoom sender pressed through PanTiltCmd, cleared by PanTiltCmdStopButton.
		/// </summary>
		public object ptzBeforeActionZoom;
		private Timer timerLongTouch;
		/// <summary>
		/// Seconds counted by timerLongTouch_Tick, reset on each PRESET or PATTERN press and
		/// release.
		/// </summary>
		private int nLongTouchCnt = 0;
	}
}
