/*
 * Hosts a grid of LiveOne panels that shows live camera video, lays the panels out from fixed cell
 * tables for each view mode, and routes NetCmd commands, video frames and audio to the right
 * panel. SetCameras binds the selected cameras to panels by display position (DisplayPos, or
 * DisplayPos2nd when bDual) and picks a view mode. It then calls SetPosDisplayWnd, which shows the
 * panels whose Tag bit is set in the mask, sizes them through generateRect and tells each server
 * which channels and transcoding levels to send. A one-second timer counts NoDrawCount down, sends
 * the deferred channel masks and transcoding types, applies pending resizes and reports the frame
 * rate. Audio for the focused panel is collected on the calling thread and handed to a background
 * thread that plays it when InputEvent is set. A panel's Tag is its slot position in the layout,
 * and -1 marks a panel with no slot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NVRClient;
using NVRClient.EMap;
using NVRClient.Server;
using Event = NVRClient.Server.Event;
using Timer = System.Windows.Forms.Timer;

namespace NVRClient
{
	public class DisplayLive : UserControl
	{
		private IContainer components;
		private Label lbDisplayStatus;
		/// <summary>
		/// Counts video frames received since the last one-second tick; timer_Tick reports the
		/// count through Event_TotalFPS and resets it, but only while a handler is attached.
		/// </summary>
		private int totalFps;
		/// <summary>
		/// Last value passed to ShowLive, so a repeated call with the same value returns at once.
		/// </summary>
		private bool showLive;
		/// <summary>
		/// While above zero, video and audio for the grid are dropped; timer_Tick decrements it
		/// each second and, on reaching zero, re-enables drawing and sends channel masks and
		/// transcoding types. The audio and video handlers read it without being marshalled to the
		/// UI thread.
		/// </summary>
		public volatile int NoDrawCount;
		/// <summary>
		/// Set by Resize and consumed on the next one-second tick, so a burst of Resize events
		/// leads to a single SetPosDisplayWnd.
		/// </summary>
		private bool bResizeWindow;
		/// <summary>
		/// Bit n set means the panel whose Tag is n is shown; SetPosDisplayWnd stores it.
		/// </summary>
		public ulong curMask;
		/// <summary>
		/// Mask and view mode saved when a double-click expands one panel, and restored by the next
		/// double-click.
		/// </summary>
		public ulong postMask;
		/// <summary>
		/// Number of cells in the current layout; SetPosDisplayWnd lays out 1, 4, 6, 8, 9, 10, 12,
		/// 16, 25, 32, 36 and 64.
		/// </summary>
		public int viewMode;
		public int postViewMode;
		/// <summary>
		/// Set to 2 by a panel resize; in dual mode timer_Tick post-decrements it and rechecks
		/// transcoding when it reads 0, which is the third tick after the resize (2, 1, then 0).
		/// Later ticks leave it negative, so the recheck runs once per resize.
		/// </summary>
		public int IsCheckTranscoding;
		/// <summary>
		/// Copy of the cameras passed to SetCameras, or null when none were passed; video frames
		/// are dropped while it is null or empty.
		/// </summary>
		private List<Camera> selectedCameras;
		/// <summary>
		/// True while one panel is stretched over the whole control by a double-click.
		/// </summary>
		private bool bFocusCamera;
		/// <summary>
		/// Panel that last took focus; audio is played only for this panel.
		/// </summary>
		public LiveOne FocusedCamera;
		/// <summary>
		/// When true, channel masks are still computed but SendSelectChannel and relay commands are
		/// not sent.
		/// </summary>
		private bool bNoSendMask;
		/// <summary>
		/// Two-way audio window, shared with Program.mainWnd.twForm so that only one exists at a
		/// time.
		/// </summary>
		private TwowayForm twForm;
		/// <summary>
		/// Set when an event arrives for a camera whose PostEventValue is still 0; the next tick
		/// sends relay command 1205 to each server in servList, and the replies are handled by
		/// NotifyScheduleType.
		/// </summary>
		private volatile bool bGetScheduleInfo;
		/// <summary>
		/// AudioBuffer collects incoming packets up to AudioBufferSize bytes. When the next packet
		/// would overflow it, the filled part moves to AudioPlayBuffer and AudioPlayBufferOffset
		/// records how many bytes AudioThread must play.
		/// </summary>
		private byte[] AudioBuffer;
		private byte[] AudioPlayBuffer;
		private int AudioOffset;
		private int AudioPlayBufferOffset;
		/// <summary>
		/// InputEvent tells AudioThread that AudioPlayBuffer is filled; ExitThreadEvent ends the
		/// thread.
		/// </summary>
		private SyncEvents _audioEvents;
		private Thread thread;
		public bool bOneChannel;
		public uint maskRotate;
		/// <summary>
		/// Bit of the panel expanded by the last double-click, taken from its Tag.
		/// </summary>
		public ulong curMaskOne;
		/// <summary>
		/// Number of panels CreateLiveWnd creates. Many loops index liveList[i] up to this value,
		/// so SetMaxCamera must run before the panels are created (Load or the bDual constructor)
		/// and must not raise it afterwards.
		/// </summary>
		private int MAX_LIVE_CH = 64;
		private List<LiveOne> liveList = new List<LiveOne>();
		/// <summary>
		/// Each row is one slot: column, row, width in cells and height in cells, on the grid that
		/// SetPosDisplayWnd passes to generateRect; row i is the slot for the panel whose Tag is i.
		/// </summary>
		private readonly int[,] view4Layout = { { 0, 0, 1, 1 }, { 1, 0, 1, 1 }, { 0, 1, 1, 1 }, { 1, 1, 1, 1 } };
		private readonly int[,] view6Layout = { { 0, 0, 1, 1 }, { 1, 0, 1, 1 }, { 2, 0, 1, 1 }, { 0, 1, 1, 1 }, { 1, 1, 1, 1 }, { 2, 1, 1, 1 } };
		/// <summary>
		/// On a 4x4 grid, slot 0 spans 3x3 cells at the top left and the other seven slots run down
		/// the right column and along the bottom row.
		/// </summary>
		private readonly int[,] view8Layout = { { 0, 0, 3, 3 }, { 3, 0, 1, 1 }, { 3, 1, 1, 1 }, { 3, 2, 1, 1 }, { 0, 3, 1, 1 }, { 1, 3, 1, 1 }, { 2, 3, 1, 1 }, { 3, 3, 1, 1 } };
		private readonly int[,] view9Layout = { { 0, 0, 1, 1 }, { 1, 0, 1, 1 }, { 2, 0, 1, 1 }, { 0, 1, 1, 1 }, { 1, 1, 1, 1 }, { 2, 1, 1, 1 }, { 0, 2, 1, 1 }, { 1, 2, 1, 1 }, { 2, 2, 1, 1 } };
		private readonly int[,] view10Layout = { { 0, 0, 2, 2 }, { 2, 0, 2, 2 }, { 0, 2, 1, 1 }, { 1, 2, 1, 1 }, { 2, 2, 1, 1 }, { 3, 2, 1, 1 }, { 0, 3, 1, 1 }, { 1, 3, 1, 1 }, { 2, 3, 1, 1 }, { 3, 3, 1, 1 } };
		private readonly int[,] view12Layout =
		{
			{ 0, 0, 1, 1 }, { 1, 0, 1, 1 }, { 2, 0, 1, 1 }, { 3, 0, 1, 1 },
			{ 0, 1, 1, 1 }, { 1, 1, 1, 1 }, { 2, 1, 1, 1 }, { 3, 1, 1, 1 },
			{ 0, 2, 1, 1 }, { 1, 2, 1, 1 }, { 2, 2, 1, 1 }, { 3, 2, 1, 1 }
		};
		private readonly int[,] view16Layout =
		{
			{ 0, 0, 1, 1 }, { 1, 0, 1, 1 }, { 2, 0, 1, 1 }, { 3, 0, 1, 1 },
			{ 0, 1, 1, 1 }, { 1, 1, 1, 1 }, { 2, 1, 1, 1 }, { 3, 1, 1, 1 },
			{ 0, 2, 1, 1 }, { 1, 2, 1, 1 }, { 2, 2, 1, 1 }, { 3, 2, 1, 1 },
			{ 0, 3, 1, 1 }, { 1, 3, 1, 1 }, { 2, 3, 1, 1 }, { 3, 3, 1, 1 }
		};
		private readonly int[,] view25Layout =
		{
			{ 0, 0, 1, 1 }, { 1, 0, 1, 1 }, { 2, 0, 1, 1 }, { 3, 0, 1, 1 }, { 4, 0, 1, 1 },
			{ 0, 1, 1, 1 }, { 1, 1, 1, 1 }, { 2, 1, 1, 1 }, { 3, 1, 1, 1 }, { 4, 1, 1, 1 },
			{ 0, 2, 1, 1 }, { 1, 2, 1, 1 }, { 2, 2, 1, 1 }, { 3, 2, 1, 1 }, { 4, 2, 1, 1 },
			{ 0, 3, 1, 1 }, { 1, 3, 1, 1 }, { 2, 3, 1, 1 }, { 3, 3, 1, 1 }, { 4, 3, 1, 1 },
			{ 0, 4, 1, 1 }, { 1, 4, 1, 1 }, { 2, 4, 1, 1 }, { 3, 4, 1, 1 }, { 4, 4, 1, 1 }
		};
		/// <summary>
		/// Used for view mode 32 on a 6x6 grid: slot 0 spans 2x2 cells and the table has 33 rows,
		/// but generateRect reads only as many rows as the view mode.
		/// </summary>
		private readonly int[,] view33Layout =
		{
			{ 0, 0, 2, 2 }, { 2, 0, 1, 1 }, { 3, 0, 1, 1 }, { 4, 0, 1, 1 }, { 5, 0, 1, 1 },
			{ 2, 1, 1, 1 }, { 3, 1, 1, 1 }, { 4, 1, 1, 1 }, { 5, 1, 1, 1 },
			{ 0, 2, 1, 1 }, { 1, 2, 1, 1 }, { 2, 2, 1, 1 }, { 3, 2, 1, 1 }, { 4, 2, 1, 1 }, { 5, 2, 1, 1 },
			{ 0, 3, 1, 1 }, { 1, 3, 1, 1 }, { 2, 3, 1, 1 }, { 3, 3, 1, 1 }, { 4, 3, 1, 1 }, { 5, 3, 1, 1 },
			{ 0, 4, 1, 1 }, { 1, 4, 1, 1 }, { 2, 4, 1, 1 }, { 3, 4, 1, 1 }, { 4, 4, 1, 1 }, { 5, 4, 1, 1 },
			{ 0, 5, 1, 1 }, { 1, 5, 1, 1 }, { 2, 5, 1, 1 }, { 3, 5, 1, 1 }, { 4, 5, 1, 1 }, { 5, 5, 1, 1 }
		};
		private readonly int[,] view36Layout =
		{
			{ 0, 0, 1, 1 }, { 1, 0, 1, 1 }, { 2, 0, 1, 1 }, { 3, 0, 1, 1 }, { 4, 0, 1, 1 }, { 5, 0, 1, 1 },
			{ 0, 1, 1, 1 }, { 1, 1, 1, 1 }, { 2, 1, 1, 1 }, { 3, 1, 1, 1 }, { 4, 1, 1, 1 }, { 5, 1, 1, 1 },
			{ 0, 2, 1, 1 }, { 1, 2, 1, 1 }, { 2, 2, 1, 1 }, { 3, 2, 1, 1 }, { 4, 2, 1, 1 }, { 5, 2, 1, 1 },
			{ 0, 3, 1, 1 }, { 1, 3, 1, 1 }, { 2, 3, 1, 1 }, { 3, 3, 1, 1 }, { 4, 3, 1, 1 }, { 5, 3, 1, 1 },
			{ 0, 4, 1, 1 }, { 1, 4, 1, 1 }, { 2, 4, 1, 1 }, { 3, 4, 1, 1 }, { 4, 4, 1, 1 }, { 5, 4, 1, 1 },
			{ 0, 5, 1, 1 }, { 1, 5, 1, 1 }, { 2, 5, 1, 1 }, { 3, 5, 1, 1 }, { 4, 5, 1, 1 }, { 5, 5, 1, 1 }
		};
		private readonly int[,] view64Layout =
		{
			{ 0, 0, 1, 1 }, { 1, 0, 1, 1 }, { 2, 0, 1, 1 }, { 3, 0, 1, 1 }, { 4, 0, 1, 1 }, { 5, 0, 1, 1 }, { 6, 0, 1, 1 }, { 7, 0, 1, 1 },
			{ 0, 1, 1, 1 }, { 1, 1, 1, 1 }, { 2, 1, 1, 1 }, { 3, 1, 1, 1 }, { 4, 1, 1, 1 }, { 5, 1, 1, 1 }, { 6, 1, 1, 1 }, { 7, 1, 1, 1 },
			{ 0, 2, 1, 1 }, { 1, 2, 1, 1 }, { 2, 2, 1, 1 }, { 3, 2, 1, 1 }, { 4, 2, 1, 1 }, { 5, 2, 1, 1 }, { 6, 2, 1, 1 }, { 7, 2, 1, 1 },
			{ 0, 3, 1, 1 }, { 1, 3, 1, 1 }, { 2, 3, 1, 1 }, { 3, 3, 1, 1 }, { 4, 3, 1, 1 }, { 5, 3, 1, 1 }, { 6, 3, 1, 1 }, { 7, 3, 1, 1 },
			{ 0, 4, 1, 1 }, { 1, 4, 1, 1 }, { 2, 4, 1, 1 }, { 3, 4, 1, 1 }, { 4, 4, 1, 1 }, { 5, 4, 1, 1 }, { 6, 4, 1, 1 }, { 7, 4, 1, 1 },
			{ 0, 5, 1, 1 }, { 1, 5, 1, 1 }, { 2, 5, 1, 1 }, { 3, 5, 1, 1 }, { 4, 5, 1, 1 }, { 5, 5, 1, 1 }, { 6, 5, 1, 1 }, { 7, 5, 1, 1 },
			{ 0, 6, 1, 1 }, { 1, 6, 1, 1 }, { 2, 6, 1, 1 }, { 3, 6, 1, 1 }, { 4, 6, 1, 1 }, { 5, 6, 1, 1 }, { 6, 6, 1, 1 }, { 7, 6, 1, 1 },
			{ 0, 7, 1, 1 }, { 1, 7, 1, 1 }, { 2, 7, 1, 1 }, { 3, 7, 1, 1 }, { 4, 7, 1, 1 }, { 5, 7, 1, 1 }, { 6, 7, 1, 1 }, { 7, 7, 1, 1 }
		};
		/// <summary>
		/// Slot rectangles from the last generateRect, indexed by Tag.
		/// </summary>
		private readonly List<Rectangle> rectList = new List<Rectangle>();
		/// <summary>
		/// One-second timer (timer_Tick) and 100 ms timer (per-panel ticks); both are configured in
		/// Load and started only by ShowLive(true).
		/// </summary>
		private readonly Timer timer = new Timer();
		private readonly Timer timer100ms = new Timer();
		/// <summary>
		/// Cameras of the panels currently shown, rebuilt by SetPosDisplayWnd; ServerChannelMask
		/// builds the server masks from this list.
		/// </summary>
		private readonly List<Camera> viewCameras = new List<Camera>();
		/// <summary>
		/// Indexed by the highest display position among the selected cameras, and gives the
		/// smallest view mode with a slot at that position. Example: highest position 4 (the fifth
		/// slot) gives 6, and position 9 gives 10. The table has 64 entries, so positions run from
		/// 0 to 63.
		/// </summary>
		private readonly int[] viewForcameras = new[]
						{
							1, 4, 4, 4, 6, 6, 8, 8, 9, 10,
							12, 12, 16, 16, 16, 16, 25, 25, 25, 25,
							25, 25, 25, 25, 25, 32, 32, 32, 32, 32,
							32, 32, 36, 36, 36, 36, 64, 64, 64, 64,
							64, 64, 64, 64, 64, 64, 64, 64, 64, 64,
							64, 64, 64, 64, 64, 64, 64, 64, 64, 64,
							64, 64, 64, 64
						};
		/// <summary>
		/// Set to Program.mainWnd.serverList by ServerChannelMask; timer_Tick uses it to send
		/// schedule requests, and it stays empty until the first ServerChannelMask call.
		/// </summary>
		public List<Server.Server> servList = new List<Server.Server>();
		private object objectLock = new object();
		/// <summary>
		/// When true, each panel's transcoding level is chosen from its size by GetTranscodingMode.
		/// </summary>
		public bool AutoVideoSize = true;
		/// <summary>
		/// Bytes collected before a handoff to the audio thread; PlayAudio sets it per company id.
		/// </summary>
		private int AudioBufferSize = 6400;
		/// <summary>
		/// Makes SetNetCmd keep only the first non-null NetCmd.
		/// </summary>
		private bool bAddEventHandler;
		/// <summary>
		/// While true, video frames for the grid are dropped.
		/// </summary>
		public bool ParentFormMinimized;
		private NetCmd netCmd;

		/// <summary>
		/// The senders carry the data: Event_FocusCamera sends the Camera, Event_TotalFPS a text
		/// such as "25 fps", Event_FullScreen a bool and Event_SwapChannelPos a SwapEventArgs.
		/// </summary>
		public event EventHandler Event_FocusCamera;
		public event EventHandler Event_TotalFPS;
		public event EventHandler Event_FullScreen;
		public event EventHandler Event_SwapChannelPos;

		/// <summary>
		/// Set true by SetCameras once panels are bound. Until then video is dropped, and only
		/// command packets whose CompanyID is 0 are handled.
		/// </summary>
		public bool Ready { get; set; }

		/// <summary>
		/// True for the second display, which uses DisplayPos2nd, SecondMask, and decoder indexes
		/// offset by MAX_LIVE_CH.
		/// </summary>
		public bool bDual { get; set; }

		/// <summary>
		/// Panels are not created here; DisplayLive_Load creates them.
		/// </summary>
		public DisplayLive()
		{
			DebugView.Out("1. DisplayLive start");
			InitializeComponent();
			DebugView.Out("2. DisplayLive start");
			AudioOffset = 0;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the hidden status label and hooks Load, Resize and MouseUp; panels, timers and
		/// the audio thread are set up in Load.
		/// </summary>
		private void InitializeComponent()
		{
			lbDisplayStatus = new Label();
			SuspendLayout();
			lbDisplayStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lbDisplayStatus.BackColor = Color.Transparent;
			lbDisplayStatus.Font = new Font("굴림", 26.25f, FontStyle.Regular, GraphicsUnit.Point, 129);
			lbDisplayStatus.ForeColor = Color.White;
			lbDisplayStatus.Location = new Point(3, 191);
			lbDisplayStatus.Name = "lbDisplayStatus";
			lbDisplayStatus.Size = new Size(542, 37);
			lbDisplayStatus.TabIndex = 0;
			lbDisplayStatus.Text = "Connecting to the server";
			lbDisplayStatus.TextAlign = ContentAlignment.MiddleCenter;
			lbDisplayStatus.Visible = false;
			lbDisplayStatus.MouseUp += lbDisplayStatus_MouseUp;
			AutoScaleDimensions = new SizeF(7f, 12f);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.Black;
			Controls.Add(lbDisplayStatus);
			Name = "DisplayLive";
			Size = new Size(548, 449);
			Load += DisplayLive_Load;
			Resize += DisplayLive_Resize;
			MouseUp += DisplayLive_MouseUp;
			ResumeLayout(false);
		}

		public void SetMaxCamera(int nMax)
		{
			MAX_LIVE_CH = nMax;
		}

		/// <summary>
		/// Creates the panels at once, after bDual is set, so their decoder indexes start at
		/// MAX_LIVE_CH. The later call from Load adds nothing because liveList is already full.
		/// </summary>
		public DisplayLive(bool bDual)
		{
			this.bDual = bDual;
			InitializeComponent();
			CreateLiveWnd();
		}

		/// <summary>
		/// SetCameras returns early while no NetCmd is stored; after the first non-null value,
		/// later calls are ignored.
		/// </summary>
		public void SetNetCmd(NetCmd netCmd)
		{
			try
			{
				if (!bAddEventHandler && netCmd != null)
				{
					this.netCmd = netCmd;

					Application.DoEvents();
					Thread.Sleep(10);
					Application.DoEvents();
					bAddEventHandler = true;
				}
			}
			catch (Exception e)
			{
				DebugView.Out(e.Message + Environment.NewLine + e.StackTrace);
			}
		}

		/// <summary>
		/// The Ready check runs on the caller's thread before marshalling. The handler then runs on
		/// the UI thread and dispatches by command code; codes not listed, and 1206 and 1218, are
		/// ignored.
		/// </summary>
		public void netCmd_Event_ReceivedData(object sender, EventArgs e)
		{
			if (!Ready)
			{
				var arg = (NetCmdEventArgs)e;
				if (arg.CompanyID != 0)
					return;
			}

			if (InvokeRequired)
			{
				var d = new SafenetCmd_Event_ReceivedData(netCmd_Event_ReceivedData);
				// Invoke blocks the network caller until the UI thread has handled the packet.
				Invoke(d, sender, e);
				return;
			}
			// Packets that arrive while the main window is closing are dropped.
			if (Program.mainWnd != null && Program.mainWnd.bNowClosing)
				return;

			var netCmd = (NetCmdEventArgs)e;
			switch (netCmd.Cmd)
			{
				case 1200: // Event
					NotifyCameraEvent(e);
					break;

				case 1205: // Schedule Type
					NotifyScheduleType(e);
					break;

				case 1207: // Take Snapshot
					SaveJpeg(e);
					break;

				case 1217:
				case 1219:
					TwowayAudioStatus(e);
					break;

				case 1206:
				case 1218:
					break;
			}
		}

		/// <summary>
		/// Chooses the buffer size by company id: 9600 bytes for QTUM and 6400 for the other listed
		/// ids, while unlisted ids keep the current size. A size change throws away buffered audio.
		/// </summary>
		private void PlayAudio(byte[] Buffer, int nSize, int nCompanyID)
		{
			switch (nCompanyID)
			{
				case (int)COMPANY_ID.SERVERBASE:
				case (int)COMPANY_ID.NETSDVR_IMV:
				case (int)COMPANY_ID.NETSDVR:
				{
					if (AudioBufferSize != 6400)
					{
						AudioBuffer = null;
						AudioPlayBufferOffset = 0;
						AudioOffset = 0;
						AudioBufferSize = 6400;
					}
					break;
				}
				case (int)COMPANY_ID.QTUM:
				{
					if (AudioBufferSize != 9600)
					{
						AudioBuffer = null;
						AudioPlayBufferOffset = 0;
						AudioOffset = 0;
						AudioBufferSize = 9600;
						DebugView.Out($"qtum  audio buffer Size = 9600");
					}
					break;
				}
				case (int)COMPANY_ID.PXD :
				{
					if (AudioBufferSize != 6400)
					{
						AudioBuffer = null;
						AudioPlayBufferOffset = 0;
						AudioOffset = 0;
						AudioBufferSize = 6400;
					}
					break;
				}
			}
			

			// The buffer is allocated on first use or after a size change; the play buffer only
			// grows.
			if (AudioBuffer == null)
				AudioBuffer = new byte[AudioBufferSize];

			if (AudioPlayBuffer == null || AudioPlayBuffer.Length < AudioBufferSize)
				AudioPlayBuffer = new byte[AudioBufferSize];

			// Example with a 6400-byte buffer and 320-byte packets: twenty packets fill it to
			// 6400; the twenty-first gives 6400 + 320 > 6400, so 6400 bytes are handed to the
			// audio thread and that packet starts the new buffer at offset 0.
			if (AudioOffset + nSize > AudioBufferSize)
			{
				AudioPlayBufferOffset = AudioOffset;
				Array.Copy(AudioBuffer, 0, AudioPlayBuffer, 0, AudioBuffer.Length);
				AudioOffset = 0;
				_audioEvents.InputEvent.Set();
			}
			Array.Copy(Buffer, 0, AudioBuffer, AudioOffset, nSize);
			AudioOffset += nSize;
		}

		/// <summary>
		/// Plays audio only when it belongs to the focused panel's camera, by number and socket,
		/// and that panel has PlayAudio on. Other audio only raises AudioCount on the matching
		/// panel.
		/// </summary>
		public void netCmd_Event_RecvAudioData(object sender, EventArgs e)
		{
			
			// Audio is dropped before Ready and while NoDrawCount is above zero.
			if (!Ready || NoDrawCount > 0)
				return;

			var ar = (NetAudEventArgs)e;
			if (FocusedCamera != null && FocusedCamera.camera != null && FocusedCamera.camera.No == ar.CameraNo &&
				FocusedCamera.PlayAudio && FocusedCamera.camera.server.SockIdx == ar.SockIdx)
			{
				if (ar.CompanyID == (int)COMPANY_ID.PXD)
				{
					FocusedCamera.AudioCount += 1;
					PlayAudio(ar.Buffer, ar.Size, ar.CompanyID);
				}
				else
				{
					FocusedCamera.AudioCount += 1;
					PlayAudio(ar.Buffer, ar.Size, ar.CompanyID);
				}
			}
			else
			{
				try
				{
					// Only the first matching panel is touched, and its AudioCount stops at 2.
					foreach (var live in liveList.Where(live => live.camera != null &&
															live.camera.server != null &&
															live.camera.No == ar.CameraNo &&
															live.camera.server.SockIdx == ar.SockIdx &&
															live.camera.server.CompanyID == ar.CompanyID))
					{
						if (live.AudioCount >= 2)
							break;
						live.AudioCount++;
						break;
					}
				}
				catch (Exception ex)
				{
					DebugView.Out(Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// Parses the 124-character text header of a 1200 packet. Groups are split by ';' and the
		/// first group's fields by ',' or ':'. Field 0 is compared with camera.No - 1, so it is
		/// zero-based; field 1 is the event letter, field 5 the length of image data after the
		/// 128-byte header, and field 6 the event value.
		/// </summary>
		public void NotifyCameraEvent(EventArgs e)
		{
			if (liveList == null || liveList.Count == 0)
				return;
			try
			{
				var netCmd = (NetCmdEventArgs)e;
				// A packet shorter than 128 bytes has no full header and is ignored.
				if (netCmd.Size < 128)
					return;

				var evPacket = netCmd.strPacket.Substring(0, 124);
				var evLists = evPacket.Split(';');	/* split by group */
				var evList = evLists[0].Split(',', ':');	/* split by group member */
				var samplingNum = 0;
				int.TryParse(evList[5], out samplingNum);

				var eventValue = 0;
				int.TryParse(evList[6], out eventValue);

				// int.Parse throws on a non-number; the catch below logs it and the packet is
				// dropped.
				var pos = int.Parse(evList[0]);
				Camera camera = GetCameraBySockAndNo(netCmd.CompanyID, netCmd.SockIdx, pos);
				if (camera == null)
					return;

				//jpeg
				byte[] data = null;
				if (samplingNum > 0)
				{
					// A length longer than the bytes after the header ends the method, so
					// BlockCopy cannot read past the buffer.
					if (netCmd.Buffer == null || samplingNum > netCmd.Buffer.Length - 128)
						return;
					data = new byte[samplingNum];
					Buffer.BlockCopy(netCmd.Buffer, 128, data, 0, samplingNum);
				}
				else if (evList[1] == "M")
				{
					EventViewer.IsShowEventViewer();
				}

				// PostEventValue is 0 until NotifyScheduleType has set it, so this asks the next
				// tick to request schedule types.
				if (camera.PostEventValue == 0)
					bGetScheduleInfo = true;

				// Event letters map to EventType bits: M motion 1 (treated as active whatever the
				// value), S sensor 2, A alarm 4 and H disk 16. Only H clears its bit here: 239
				// keeps bits 1 to 128 except 16, and clears everything above 128.
				var bitmask = 0;
				var bEvent = eventValue != 0;
				if (evList[1] == "M")
				{
					bitmask = 1;
					bEvent = true;
					camera.EventType |= bitmask;
					// The camera's keep time for the event starts from PostEventValue.
					camera.MotionEventKeepTime = camera.PostEventValue;
				}
				else if (evList[1] == "S")
				{
					bitmask = 2;
					if (bEvent)
					{
						camera.EventType |= bitmask;
						camera.SensorEventKeepTime = camera.PostEventValue;
					}
					Program.mainWnd.SetSensorStatus(camera, bEvent);
				}
				else if (evList[1] == "A")
				{
					bitmask = 4;
					if (bEvent)
					{
						camera.EventType |= bitmask;
						camera.AlarmEventKeepTime = camera.PostEventValue;
					}
					Program.mainWnd.SetAlarmStatus(camera, bEvent);
				}
				else if (evList[1] == "H")
				{
					bitmask = 16;
					if (bEvent)
					{
						camera.EventType |= bitmask;

						Program.mainWnd.SetImportNotify("No HDD or HDD Defect - " + camera.server.Name + " ", "");

						// SetEventFormHDDError receives a new Camera with No 0 that carries the
						// same server and EventType, not the channel's own camera.
						var gcamera = new Camera();
						gcamera.No = 0;
						gcamera.server = camera.server;
						gcamera.EventType = camera.EventType;
						Program.mainWnd.SetEventFormHDDError(gcamera);

						if (EventViewer.IsShowEventViewer() == 1)
						{
							if (camera.server.CompanyID ==
								(int)COMPANY_ID.QTUM && ((camera.EventType & bitmask) == bitmask))
							{
								EventViewer.InsertEventMsg(16, camera.server.Name, camera.Name, DateTime.Now.ToString(), data, samplingNum);
							}
						}
					}
					else
					{
						camera.EventType &= 239;
					}
				}

				// Cameras with NoDecoding set skip the panel marking and the EMap and event viewer
				// reports.
				if (camera.NoDecoding)
					return;

				/* following action is issued OnVideoData event */
				camera.bInsertEvent = true;

				var dispPos = bDual ? camera.DisplayPos2nd : camera.DisplayPos;
				var liveOne = FindLiveOneByTag(dispPos);
				if (Program.mainWnd == null)
					return;

				// The panel's nEvent is set only while the Site menu is current and drawing is not
				// suppressed.
				if (dispPos != -1 && liveOne != null && Program.mainWnd.curMenu.Equals("Site"))
				{
					if (bEvent && NoDrawCount <= 0)
					{
						liveOne.nEvent = camera.PostEventValue;
					}

					if (liveOne.bShowLog)
					{
						DebugView.Out($"Cmd[{netCmd.Cmd}]-{evPacket}]");
					}
				}

				// Every bit currently set in EventType is reported, not only the bit from this
				// packet.
				if (!Program.mainWnd.debugEnable.NoSendEmapEventList)
				{
					if (Program.mainWnd.emapCtrl.bReady)
					{
						if ((camera.EventType & 1) == 1)
							EMapCtrl.SetCameraEvent(1, camera.server.Name, camera.No, eventValue);
						if ((camera.EventType & 2) == 2)
							EMapCtrl.SetCameraEvent(2, camera.server.Name, camera.No, eventValue);
						if ((camera.EventType & 4) == 4)
							EMapCtrl.SetCameraEvent(4, camera.server.Name, camera.No, eventValue);
					}

					if (EventViewer.IsShowEventViewer() == 1)
					{
						// Event viewer entries are added only for SERVERBASE servers and only when
						// the packet carried image data.
						if (camera.server.CompanyID == (int)COMPANY_ID.SERVERBASE && samplingNum != 0)
						{
							if ((camera.EventType & 1) == 1)
								EventViewer.InsertEventMsg(1, camera.server.Name, camera.Name, DateTime.Now.ToString(),
									data, samplingNum);
							if ((camera.EventType & 2) == 2)
								EventViewer.InsertEventMsg(2, camera.server.Name, camera.Name, DateTime.Now.ToString(),
									data, samplingNum);
							if ((camera.EventType & 4) == 4)
								EventViewer.InsertEventMsg(4, camera.server.Name, camera.Name, DateTime.Now.ToString(),
									data, samplingNum);
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		/// <summary>
		/// Field 1 of the comma list is the state passed with the command code to the two-way form;
		/// a non-numeric field 0 or 1 throws and is logged.
		/// </summary>
		public void TwowayAudioStatus(EventArgs e)
		{
			try
			{
				twForm = Program.mainWnd.twForm;
				var ar = (NetCmdEventArgs)e;
				DebugView.Out(ar.Cmd.ToString() + ar.strPacket);

				var evList = ar.strPacket.Split(',');
				int state = 0;

				if (evList.Length > 0)
					int.Parse(evList[0]); // reserved=

				if (evList.Length > 1)
					state = int.Parse(evList[1]);

				if (twForm == null) // on / off 에는 twForm 이 없을 수 있음
					return;

				twForm.SetStatus(ar.Cmd, state);
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		/// <summary>
		/// Stores a 1207 snapshot as C{No:00}.jpg under the common application data folder,
		/// replacing the earlier file for that camera. Field 0 is the one-based camera number and
		/// field 1 the image size; the image follows the 128-byte header. Example: field 0 "3"
		/// looks up number 2, finds camera No 3 and writes C03.jpg. The second display does not
		/// save.
		/// </summary>
		public void SaveJpeg(EventArgs e)
		{
			try
			{
				var ar = (NetCmdEventArgs)e;
				if (ar.Size < 128 || bDual)
					return;

				var evPacket = ar.strPacket.Substring(0, 124);
				var jpgInfo = evPacket.Split(',');
				int camNo;
				if (!int.TryParse(jpgInfo[0], out camNo))
					return;

				int jpgSize;
				if (!int.TryParse(jpgInfo[1], out jpgSize))
					return;

				if (jpgSize <= 0)
					return;

				// A size larger than the bytes after the header ends the method before the copy.
				if (ar.Buffer == null || jpgSize > ar.Buffer.Length - 128)
					return;

				var data = new byte[jpgSize];
				Buffer.BlockCopy(ar.Buffer, 128, data, 0, jpgSize);

				// The lookup always uses the SERVERBASE company id, whatever the packet's
				// CompanyID.
				var camera = GetCameraBySockAndNo((int)COMPANY_ID.SERVERBASE, ar.SockIdx, camNo - 1);
				if (camera == null)
					return;

				var jpgPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote", "jpg");
				if (!Directory.Exists(jpgPath))
					Directory.CreateDirectory(jpgPath);

				var fileName = Path.Combine(jpgPath, $"C{camera.No:00}.jpg");
				using (var fs = File.Open(fileName, FileMode.Create, FileAccess.Write))
				{
					fs.Write(data, 0, jpgSize);
				}
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		/// <summary>
		/// Each ';' group is "number,recordType,postEvent" with a one-based number. RecordType
		/// falls back to 1 when unparsable. PostEventValue becomes the value plus 1, or 5 when the
		/// value is 0 or missing. Example: "3,8,9" gives camera 3 RecordType 8 and PostEventValue
		/// 10.
		/// </summary>
		public void NotifyScheduleType(EventArgs e)
		{
			if (liveList == null || liveList.Count == 0)
				return;

			try
			{
				var netCmd = (NetCmdEventArgs)e;
				var evLists = netCmd.strPacket.Split(';');
				foreach (var evlist in evLists)
				{
					var evList = evlist.Split(',');
					var pos = 0;
					if (int.TryParse(evList[0], out pos))
					{
						pos = int.Parse(evList[0]) - 1;
						var camera = GetCameraBySockAndNo(netCmd.CompanyID, netCmd.SockIdx, pos);
						// An unknown camera ends the whole method, so later groups and the
						// emergency update below are skipped.
						if (camera == null)
							return;

						if (evList.Length >= 2)
						{
							camera.RecordType = (int.TryParse(evList[1], out pos)) ? pos : 1;
						}

						if (evList.Length >= 3)
						{
							camera.PostEventValue = int.Parse(evList[2]) == 0 ? 5 : int.Parse(evList[2]) + 1;
						}
						else
						{
							camera.PostEventValue = 5;
						}
					}
				}

				// Bit 8 of RecordType marks emergency, and bit No - 1 of the server's
				// EmergencyMask mirrors it; example: camera 3 in alarm mode sets 1 << 2 = 4.
				foreach (var live in liveList)
				{
					if (live.camera != null)
					{
						if ((8 & live.camera.RecordType) > 0) /* alarm mode */
						{
							live.camera.Emergency = true;
						}
						else
						{
							live.camera.Emergency = false;
						}

						/* update server mask */
						var cam = live.camera;
						var bit = (uint)(1 << ((cam.No - 1)));
						if (cam.Emergency)
						{
							cam.server.EmergencyMask = cam.server.EmergencyMask | bit;
						}
						else
						{
							cam.server.EmergencyMask = cam.server.EmergencyMask & ~bit;
						}
					}
				}
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		/// <summary>
		/// Compares source height with panel height by integer division: 2 when the panel is at
		/// most a quarter of the source, 1 when at most half, else 0. A height of 0 counts as 1080.
		/// Example for 1080: a 250-pixel panel gives 2 (270 &gt;= 250), 500 gives 1 (540 &gt;=
		/// 500), and 600 gives 0.
		/// </summary>
		private int GetTranscodingMode(LiveOne one)
		{
			if (one == null || one.camera == null)
				return 0;

			var nHeight = one.camera.OrgHeight;
			if (nHeight == 0)
				nHeight = 1080;
			if (one.bShowLog)
			{
				DebugView.Out(
					$"{one.camera.OrgWidth}x{one.camera.OrgHeight} => {one.Width}x{one.Height} S[{one.camera.server.Name}], C[{one.camera.Name}]]");
			}

			// TRANSCODING_480P
			if (nHeight / 4 >= one.Height)
				return 2;
			// TRANSCODING_720P
			if (nHeight / 2 >= one.Height)
				return 1;
			//TRANSCODING_NONE
			return 0;
		}


		/// <summary>
		/// Runs on the caller's thread for each frame, and the frame counts toward totalFps before
		/// any filter. The first display also forwards frames to the EMap view and the single live
		/// window. Frames for the grid then pass the Ready, panel, minimize, NoDrawCount and
		/// selection checks before reaching the panel.
		/// </summary>
		public void netCmd_Event_RecvVideoData(object sender, EventArgs e)
		{
			totalFps++;
			if (Program.mainWnd != null && Program.mainWnd.debugEnable.NoDecodingAll)
				return;

			var ar = (NetVidEventArgs)e;
			try
			{
				var camera = GetCameraBySockAndNo(ar.CompanyID, ar.SockIdx, ar.CameraNo);
				if (camera == null)
					return;

				if (camera.bVideoLoss)
					return;

                if (Program.mainWnd != null && !bDual)
				{
					var tmpmainform = Program.mainWnd;
					if (tmpmainform != null)
					{
						if (tmpmainform.emapCtrl.serverName != null &&
							camera.server.Name == tmpmainform.emapCtrl.serverName &&
							camera.No == tmpmainform.emapCtrl.cameraNo)
						{
							// After the EMap camera changes, frames are skipped until FrameType 1,
							// so decoding starts on an I-frame.
							if (tmpmainform.emapCtrl.bChangedCamera && ar.FrameType != 1)
								return;
							tmpmainform.emapCtrl.bChangedCamera = false;

							EMapCtrl.SendVideoData(ar.Codec, (uint)ar.Width, (uint)ar.Hieght, ar.Buffer, ar.Size);
						}

						var livnOneForm = tmpmainform.liveOneForm;
						if (livnOneForm != null && livnOneForm.ServerName == camera.server.Name &&
							livnOneForm.CamNo == camera.No && livnOneForm.Ready)
						{
							if (livnOneForm.GetCamera() == null || livnOneForm.GetCamera() != camera)
								livnOneForm.SetInfo(camera);

							livnOneForm.SetVideoData(ar.CameraNo, ar.Buffer, ar.Width, ar.Hieght, ar.Codec, ar.FrameType, ar.Size);
						}
					}
				}
				if (!Ready)
					return;

				if (liveList == null || liveList.Count == 0)
					return;
				var dispPos = bDual ? camera.DisplayPos2nd : camera.DisplayPos;
				var liveOne = FindLiveOneByTag(dispPos);
				// A camera with no slot, a position past the panel list, or no bound panel at that
				// position gets no drawing.
				if (dispPos == -1 || liveList.Count <= dispPos || liveOne == null)
					return;
				if (ParentFormMinimized)
					return;

				if (NoDrawCount > 0)
					return;

				if (selectedCameras == null || selectedCameras.Count <= 0)
					return;
				// CameraNo is zero-based; a frame whose number differs from the panel's bound
				// camera is dropped.
				if (ar.CameraNo != liveOne.camera.No -1)
					return;

				if (liveOne.Visible)
					liveOne.OnVideoDataSafe(ar.CameraNo, ar.Buffer, ar.Width, ar.Hieght, (byte)ar.Codec, ar.FrameType, ar.Size);
				else
				{
					/* to start with I-frame */
					if (ar.FrameType == 1)
						liveOne.OnVideoDataSafe(ar.CameraNo, ar.Buffer, ar.Width, ar.Hieght, (byte)ar.Codec, ar.FrameType, ar.Size);
				}
				var mainForm = Program.mainWnd;
				// A camera with motion or sensor bits set, or with video loss just started, opens
				// the popup, joins it (up to four cameras), refreshes its keep time and, while
				// that time runs, feeds it this frame.
				if (mainForm.setup.bEventPopupEn && !mainForm.eventForm.GetClosed() && mainForm != null)
				{
					/* popup event */
					if ((camera.EventType & (int)Event.Event_Type.EVENT_Motion) == (int)Event.Event_Type.EVENT_Motion
						|| ((camera.EventType & (int)Event.Event_Type.EVENT_Sensor) == (int)Event.Event_Type.EVENT_Sensor)
						|| camera.nVideoLossState == (int)Event.Event_Value.VideoLoss_Start)
					{
						if (!mainForm.eventForm.Visible && !mainForm.eventForm.GetClosed())
						{
							mainForm.ShowEventPopup(true);
							mainForm.SetEventPopupEnableTime(mainForm.setup.nEventPopupTtime);
						}
					}

					if (mainForm.eventForm.Visible)
					{
						if ((((camera.EventType & (int)Event.Event_Type.EVENT_Motion) == (int)Event.Event_Type.EVENT_Motion)
							|| ((camera.EventType & (int)Event.Event_Type.EVENT_Sensor) == (int)Event.Event_Type.EVENT_Sensor)
							|| camera.nVideoLossState == (int)Event.Event_Value.VideoLoss_Start)
							&& !mainForm.eventForm.IsCamera(camera))
						{
							/* to prevent exceeding maxcount */
							if (mainForm.eventForm.GetCameraNum() < 4)
								mainForm.eventForm.SetInfo(camera);
						}

						/* reset keep time coutdown counter */
						if ((camera.EventType & (int)Event.Event_Type.EVENT_Motion) == (int)Event.Event_Type.EVENT_Motion || ((camera.EventType & (int)Event.Event_Type.EVENT_Sensor) == (int)Event.Event_Type.EVENT_Sensor) || camera.nVideoLossState == (int)Event.Event_Value.VideoLoss_Start)
							mainForm.eventForm.SetEableTimeByCamera(camera);

						/* send framedata for immediate drawing */
						if ((camera.EventType & (int)Event.Event_Type.EVENT_Motion) == (int)Event.Event_Type.EVENT_Motion || ((camera.EventType & (int)Event.Event_Type.EVENT_Sensor) == (int)Event.Event_Type.EVENT_Sensor) || camera.nVideoLossState == (int)Event.Event_Value.VideoLoss_Start)
						{
							if (mainForm.eventForm.GetEableTimeByCamera(camera))
							{
								mainForm.eventForm.SetVideoData(camera.server.Name, ar.CameraNo,
									ar.Buffer, ar.Width, ar.Hieght, ar.Codec, ar.FrameType, ar.Size);
							}
						}

						// Video loss moves from Start to Decoded after one frame, so only the
						// first frame after the loss takes the video-loss path.
						if(camera.nVideoLossState == (int)Event.Event_Value.VideoLoss_Start)
							camera.nVideoLossState = (int)Event.Event_Value.VideoLoss_Decoded;
					}

					// The popup closes once no cameras are left in it.
					if (mainForm.eventForm.Visible && mainForm.eventForm.GetCameraNum() == 0)
					{
						mainForm.ShowEventPopup(false);
					}
				}

			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		/// <summary>
		/// Tag is always stored as a boxed int in this class, so the cast holds; only panels with a
		/// bound camera match.
		/// </summary>
		private LiveOne FindLiveOneByTag(int tag)
		{
			return (from live in liveList
					where live.camera != null && (int)live.Tag == tag
					select live).FirstOrDefault();
		}

		/// <summary>
		/// Only the camera number is compared, so across servers the first panel with the same
		/// number matches.
		/// </summary>
		private LiveOne FindLiveOneByCamera(Camera c)
		{
			return (from live in liveList
					where live.camera != null && live.camera.No == c.No
					select live).FirstOrDefault();
		}

		/// <summary>
		/// Matches company id and socket index, then a zero-based number against camera.No - 1.
		/// Uses the same lock on this as Close.
		/// </summary>
		private Camera GetCameraBySockAndNo(int cid, int sockIdx, int No)
		{
			if (Program.mainWnd == null || Program.mainWnd.serverList == null)
				return null;

			lock (this)
			{
				foreach (var server in Program.mainWnd.serverList)
				{
					if (server.SockIdx == sockIdx && server.cameras != null && server.CompanyID == cid)
					{
						foreach (var camera in server.cameras)
						{
							if (camera.No - 1 == No)
								return camera;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Each entry is "server:No:DisplayPos," with a trailing comma, e.g. "S1:1:0,S1:2:1,"; an
		/// empty list gives "".
		/// </summary>
		public string getViewCameras()
		{
			var stb = new StringBuilder();
			if (viewCameras.Count > 0)
			{
				foreach (var cam in viewCameras)
				{
					stb.Append(cam.server.Name 
						+ ":" + cam.No + 
						":" + cam.DisplayPos + ",");
				}

				return stb.ToString();
			}

			return "";
		}

		/// <summary>
		/// Resets every panel (title, camera, tag -1, zoom, record type) and sets NoDrawCount so
		/// that the next tick sends masks and transcoding. Binds each connected camera to the panel
		/// at its display position and gives unbound panels the free tags. Sizes the view mode from
		/// the highest position, then lays out.
		/// </summary>
		public void SetCameras(List<Camera> cameras)
		{
			// max starts at 1, so cameras all at position 0 still index viewForcameras[1] and get
			// view 4.
			var max = 1;
			if (selectedCameras == null)
				selectedCameras = new List<Camera>();
			if (cameras != null && cameras.Count > 0)
			{
				selectedCameras.Clear();
				foreach (var cam in cameras)
				{
					selectedCameras.Add(cam);
				}
			}
			else
			{
				selectedCameras = null;
			}

			if (liveList == null)
				return;

			setDisplayStatus(0);
			NoDrawCount = 1;
			var titleNo = 1;
			foreach (var one in liveList)
			{
				one.SetTitle(string.Format("  #{0}", titleNo));
				titleNo++;
				one.camera = null;
				one.SetRecType((int)Schedule.OFF);
				one.clearTitleColor();
				one.Tag = -1;
				one.resetDZoom();
				one.m_bDual = bDual;
			}

			if (cameras == null || liveList == null || liveList.Count == 0)
				return;
			if (netCmd == null)
			{
				DebugView.Out("NetCmd가 초기화 되지 않았습니다.");
				return;
			}

			var totalCameraNumber = 0;
			var searchPosition = -1;
			// More cameras than panels ends here, before Ready is set and before layout.
			if (selectedCameras == null || selectedCameras.Count > MAX_LIVE_CH)
				return;

			ulong mask = 0;
			var check = new bool[MAX_LIVE_CH];
			foreach (var cam in selectedCameras)
			{
				// Cameras on disconnected servers are neither bound nor counted.
				if (cam.server.bConnected && !cam.server.bExceptionDisconnected)
				{
					searchPosition = bDual ? cam.DisplayPos2nd : cam.DisplayPos;
					if (max < searchPosition)
						max = searchPosition;
					if (searchPosition != -1)
					{
						// The panel at list index p takes position p, so list index and tag agree
						// for bound panels.
						liveList[searchPosition].Tag = searchPosition;
						liveList[searchPosition].camera = cam;
						// On the first display, cameras with company ids from NETSDVR_IMV upward
						// get the panel's display handle.
						if (cam.server.CompanyID >= (int)COMPANY_ID.NETSDVR_IMV && !bDual)
						{
							cam.HWnd = liveList[searchPosition].GetDisplayHandle();
						}
						if (!check[searchPosition])
							check[searchPosition] = true;
					}
					totalCameraNumber++;
				}
			}

			// Unbound panels take the lowest free tags in list order; example: with four panels
			// and cameras at positions 0 and 2, panels 1 and 3 get tags 1 and 3.
			for (var i = 0; i < liveList.Count; i++)
			{
				if (liveList[i].camera == null)
				{
					for (var j = 0; j < check.Length; j++)
					{
						if (!check[j])
						{
							liveList[i].Tag = j;
							check[j] = true;
							break;
						}
					}
				}
			}

			// A view mode of 0, or one too small for the highest position, is replaced; a larger
			// one is kept unless the main window is switching views. Example: highest position 5
			// needs 6, so view 4 becomes 6 and view 9 stays 9.
			if (selectedCameras != null && selectedCameras.Count > 0 && max > 0)
			{
				if (viewMode == 0)
				{
					viewMode = viewForcameras[max];
				}
				else if (viewMode < viewForcameras[max] || Program.mainWnd.IsSwichingView)
				{
					viewMode = viewForcameras[max];
				}
			}

			// The mask holds the low viewMode bits; example: view 9 gives 0x1FF.
			for (var i = 0; i < MAX_LIVE_CH; i++)
			{
				if (i >= viewMode)
					break;
				mask |= ((ulong)1 << i);
			}

			// With rotation active only curMask is stored and Ready set; no layout is done here.
			if (Program.mainWnd.m_nRotateTime != 0)
			{
				curMask = mask;
				Ready = true;
				return;
			}

			DebugView.Out($"enter SetPosDisplayWnd mask:{mask}- viewMode:{viewMode}...");
			SetPosDisplayWnd(mask, viewMode);
			DebugView.Out($"leave SetPosDisplayWnd mask:{mask}- viewMode:{viewMode}...");
			Ready = true;

			// The last screen is the first display's.
			if (Program.mainWnd.bLoadFirstLastScreen && !bDual)
				LoadFirstLastScreen();
		}

		/// <summary>
		/// Rebuilds this display's mask (FirstMask or SecondMask) on each connected server from the
		/// numbers of the given cameras, keeping the old values in tmp1stMask and tmp2ndMask.
		/// SendSelectChannel goes out only when a mask changed, or always for company ids from
		/// NETSDVR_IMV upward. SERVERBASE servers also get relay 1205 on each call.
		/// </summary>
		private void ServerChannelMask(List<Camera> cameras)
		{
			if (cameras == null)
			{
				return;
			}

			servList = Program.mainWnd.serverList;
			foreach (var server in servList)
			{
				// Servers that are down keep their previous masks.
				if (server != null && server.bConnected && !server.bExceptionDisconnected)
				{
					server.tmp1stMask = server.FirstMask;
					server.tmp2ndMask = server.SecondMask;
					if (!bDual)
						server.FirstMask = 0;
					else
						server.SecondMask = 0;
				}
			}

			foreach (var cam in cameras)
			{
				if (cam != null && cam.server != null)
				{
					var server = cam.server;
					var dispPos = !bDual ? cam.DisplayPos : cam.DisplayPos2nd;
					// Example: shown cameras 1 and 3 give a mask of 1 | 4 = 5; a camera at
					// position -1 adds no bit.
					if (dispPos != -1)
					{
						if (!bDual)
						{
							server.FirstMask |= (ulong)1 << ((cam.No - 1));
						}
						else
						{
							server.SecondMask |= (ulong)1 << ((cam.No - 1));
						}
					}
				}
			}

			foreach (var server in servList)
			{
				if (server != null && server.bConnected)
				{
					if (!bNoSendMask)
					{
						if (server.CompanyID >= (int)COMPANY_ID.NETSDVR_IMV || server.FirstMask != server.tmp1stMask ||
						server.SecondMask != server.tmp2ndMask)
						{
							netCmd.SendSelectChannel(server);
						}

						if (server.CompanyID == (int)COMPANY_ID.SERVERBASE)
							netCmd.Send_RelayCommand(server, "1205");
					}
				}
			}
		}

		/// <summary>
		/// CreateLiveWnd adds nothing if the bDual constructor already filled the list; the timers
		/// are only configured here and start in ShowLive(true).
		/// </summary>
		private void DisplayLive_Load(object sender, EventArgs e)
		{
			CreateLiveWnd();
			timer.Tick += timer_Tick;
			timer.Interval = 1000;

			timer100ms.Tick += timer100ms_Tick;
			timer100ms.Interval = 100;
			AudioStart();
			if (Program.mainWnd != null && Program.mainWnd.setup.bEmbeddedType)
			{
				BackColor = Color.Black;
			}
			else
			{
				BackColor = Color.DarkGray;
			}
		}

		/// <summary>
		/// Acts only in embedded setups: 0 hides the label, 1 shows the DISPLAY_STATUS resource
		/// text, and any other value blanks the text without changing visibility.
		/// </summary>
		public void setDisplayStatus(int status)
		{
			if (InvokeRequired)
			{
				var d = new SafesetDisplayStatus(setDisplayStatus);
				Invoke(d, status);
				return;
			}
			if (Program.mainWnd == null)
				return;
			var resource = Program.mainWnd.m_ResourceManager;
			if (Program.mainWnd != null && Program.mainWnd.setup.bEmbeddedType)
				switch (status)
				{
					case 0:
						lbDisplayStatus.Text = "";
						lbDisplayStatus.Hide();
						break;

					case 1:
						lbDisplayStatus.Text = resource.GetString("DISPLAY_STATUS");
						lbDisplayStatus.Show();
						break;

					default:
						lbDisplayStatus.Text = "";
						break;
				}
		}

		private void timer100ms_Tick(object sender, EventArgs e)
		{
			if (liveList != null)
			{
				foreach (var one in liveList)
					one.timer100ms_Tick();
			}
		}
        /* 1초단위 timer */
		private void timer_Tick(object sender, EventArgs e)
		{
			// When NoDrawCount reaches zero on this tick, drawing is re-enabled, masks for the
			// shown cameras are sent, and each bound panel inside the current layout gets its
			// transcoding type, with 0 for IMV cameras.
			if (NoDrawCount > 0)
			{
				if (--NoDrawCount == 0)
				{
					DebugView.Out($"NoDrawCount ------2");
					foreach (var one in liveList)
						one.SetNoDrawing(false);

					var cnt = 0;
					ServerChannelMask(viewCameras);

					for (var i = 0; i < MAX_LIVE_CH; i++)
					{
						cnt = (int)liveList[i].Tag;
						if (cnt != -1 && cnt < rectList.Count && liveList[i].camera != null)
						{
							if (AutoVideoSize)
							{
								var active = GetTranscodingMode(liveList[i]);
								liveList[i].nTranscodingType = active;
							}

							if (liveList[i].camera.bUseIMV)
							{
								netCmd.SendTranscodingType(liveList[i].camera.server, liveList[i].camera.No, 0);
							}
							else
							{
								netCmd.SendTranscodingType(liveList[i].camera.server, liveList[i].camera.No, liveList[i].nTranscodingType);
							}
						}
					}

					DebugView.Out($"NoDrawCount ------ End");
				}
			}

			if (liveList != null)
			{
				foreach (var live in liveList)
					live.timer1sec_Tick();
			}

			if (Event_TotalFPS != null)
			{
				// The count covers one second, so it is frames per second over every camera.
				Event_TotalFPS($"{totalFps} fps", e);
				totalFps = 0;
			}

			if (bResizeWindow)
			{
				bResizeWindow = false;
				// Applies a resize noted since the last tick with the current mask and view mode.
				SetPosDisplayWnd(curMask, viewMode);
				DebugView.Out($" DisplayLive Width,Height {Width}x{Height}");
			}

			if (bGetScheduleInfo)
			{
				bGetScheduleInfo = false;
				// servList is the list from the last ServerChannelMask call.
				foreach (var server in servList)
				{
					netCmd.Send_RelayCommand(server, "1205");
				}
			}

			if (bDual)
			{
				// Post-decrement: case 0 runs when the value read is 0, then resends changed
				// transcoding types, resets ReadyFrameType for those panels and resends masks.
				switch (IsCheckTranscoding--)
				{
					case 0:
						foreach (var live in liveList)
						{
							var active = GetTranscodingMode(live);
							if (active != live.nTranscodingType && live.camera != null && AutoVideoSize)
							{
								live.nTranscodingType = active;
								if (live.camera.bUseIMV)
								{
									netCmd.SendTranscodingType(live.camera.server, live.camera.No, 0);
								}
								else
								{
									netCmd.SendTranscodingType(live.camera.server, live.camera.No, live.nTranscodingType);
								}
								live.ReadyFrameType = false;
							}
						}
						ServerChannelMask(viewCameras);
						break;
				}
			}
		}

		public void ShowLive(bool enable)
		{
			if (showLive == enable)
				return;
			showLive = enable;
			// Turning off stops drawing and both timers and saves IMV settings through IMVXml;
			// either way each panel's decoder and drawing are reset.
			if (showLive)
			{
				foreach (var one in liveList)
				{
					one.SetNoDrawing(false);
				}
				timer.Start();
				timer100ms.Start();
				NoDrawCount = 1; /* ignore packets - during 1sec*/
			}
			else
			{
				foreach (var one in liveList)
				{
					one.SetNoDrawing(true);
				}
				if (timer != null)
					timer.Stop();
				if (timer100ms != null)
					timer100ms.Stop();

				var imv = new IMVXml();
				imv.SaveIMV();
			}
			ResetDecoder();
		}

		/// <summary>
		/// Adds panels from the current count up to MAX_LIVE_CH, so repeated calls only fill what
		/// is missing. Each starts hidden with tag equal to its index. Its decoder index is offset
		/// by MAX_LIVE_CH on the second display, so the two displays use distinct ranges; with 64
		/// channels panel 5 gets 5 or 69.
		/// </summary>
		private void CreateLiveWnd()
		{
			try
			{
				for (var i = liveList.Count; i < MAX_LIVE_CH; i++)
				{
					var one = new LiveOne();

					one.Visible = false;
					one.SetTitle(@"#" + (i + 1));
					liveList.Add(one);
					if (bDual)
						one.DecoderIndex = i + MAX_LIVE_CH;
					else
						one.DecoderIndex = i;
					one.Tag = i;
					one.bAutoVideoSize = AutoVideoSize;
					one.MouseDoubleClick += one_MouseDoubleClick;
					one.MouseDown += one_MouseDown;
					one.MouseUp += one_MouseUp;
					one.MouseMove += one_MouseMove;
					one.Resize += one_Resize;
					
					one.Event_AdjustDisplayRatio += one_Event_AdjustDisplayRatio;
					one.Event_FullScreen += one_Event_FullScreen;
					one.Event_TranscodingType += one_Event_TranscodingType;
					one.Event_NoDrawing += one_Event_NoDrawing;
					one.Event_NoDecoding += one_Event_NoDecoding;
					one.Event_AutoVideoSize += one_Event_AutoVideoSize;
					one.Event_MicEnable += one_Event_MicEnable;
					Controls.Add(one);
				}
			}
			catch (Exception e)
			{
				DebugView.Out(e.Message + Environment.NewLine + e.StackTrace);
			}
		}

		/// <summary>
		/// Creates the shared two-way form on first use. twForm_Disposed clears both references, so
		/// the next request builds a new form.
		/// </summary>
		private void one_Event_MicEnable(object sender, EventArgs e)
		{
			LiveOne one = (LiveOne)sender;
			twForm = Program.mainWnd.twForm;
			if (twForm == null)
			{
				if (one.camera.server.CompanyID != (int)COMPANY_ID.SERVERBASE)
				{
					Program.mainWnd.twForm = twForm = new TwowayForm(one.camera.server.CompanyID);
				}
				else
				{
					Program.mainWnd.twForm = twForm = new TwowayForm((int)COMPANY_ID.SERVERBASE);
				}

				twForm.Disposed += twForm_Disposed;
			}
			twForm.SetCamera(((LiveOne)sender).camera);
			twForm.Show();
		}

		private void twForm_Disposed(object sender, EventArgs e)
		{
			Program.mainWnd.twForm = twForm = null;
		}

		/// <summary>
		/// The sender carries the new bool; it is saved in the last-screen setup and applied to
		/// every panel.
		/// </summary>
		private void one_Event_AutoVideoSize(object sender, EventArgs e)
		{
			AutoVideoSize = (bool)sender;
			try
			{
				if (Program.mainWnd != null && Program.mainWnd.setup != null)
				{
					Program.mainWnd.setup.lastScreen.AutoVideoSize = AutoVideoSize;
					Program.mainWnd.SaveLastScreen();
				}

				foreach (var one in liveList)
				{
					one.SetAutoVideoSize((bool)sender);
				}
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		/// <summary>
		/// Same as the panel event but without saving to the last-screen setup.
		/// </summary>
		public void SetAutoVideoSize(bool bEnable)
		{
			AutoVideoSize = bEnable;
			foreach (var one in liveList)
			{
				one.SetAutoVideoSize(AutoVideoSize);
			}
		}

		private void one_Event_NoDecoding(object sender, EventArgs e)
		{
			foreach (var one in liveList)
			{
				one.SetNoDecoding((bool)sender);
			}
		}

		private void one_Event_NoDrawing(object sender, EventArgs e)
		{
			foreach (var one in liveList)
			{
				one.SetNoDrawing((bool)sender);
			}
		}

		/// <summary>
		/// The sender carries the int transcoding type, which is applied to every panel and sent
		/// for bound non-IMV cameras.
		/// </summary>
		private void one_Event_TranscodingType(object sender, EventArgs e)
		{
			try
			{
				foreach (var one in liveList)
				{
					one.nTranscodingType = (int)sender;
					one.NoDraw = true;

					if (one.camera != null && one.camera != null && !one.camera.bUseIMV)
					{
							Program.mainWnd.netCmd.SendTranscodingType(one.camera.server, one.camera.No, one.nTranscodingType);
					}
				}
			}
			catch (Exception ex)
			{
				DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		/// <summary>
		/// The sender carries the full-screen bool; every panel is updated before the event is
		/// raised to the parent.
		/// </summary>
		private void one_Event_FullScreen(object sender, EventArgs e)
		{
			foreach (var one in liveList)
			{
				one.SetFullScreenStatus((bool)sender);
			}

			if (Event_FullScreen != null)
			{
				Event_FullScreen(sender, e);
			}
		}

		public void SetFullScreenStatus(bool bEnable)
		{
			foreach (var one in liveList)
			{
				one.SetFullScreenStatus(bEnable);
			}
		}

		private void one_Event_AdjustDisplayRatio(object sender, EventArgs e)
		{
			var bEnable = (bool)sender;
			foreach (var one in liveList)
			{
				one.SetDisplayRatio(bEnable);
			}
		}

		/// <summary>
		/// Schedules the transcoding recheck; only timer_Tick on the second display reads the
		/// counter.
		/// </summary>
		private void one_Resize(object sender, EventArgs e)
		{
			var one = (LiveOne)sender;
			if (one == null || netCmd == null)
			{
				DebugView.Out("Error return : Not ready one or netCmd");
				return;
			}
			IsCheckTranscoding = 2;
		}

		private void one_MouseMove(object sender, MouseEventArgs e)
		{
			var one = (LiveOne)sender;
			if (one == null || one.camera == null)
				return;

			var x = e.X;
			var loc = one.Location;
			var x1 = loc.X;

			var y = e.Y;
			var loc2 = one.Location;
			var y1 = loc2.Y;
		}

		/// <summary>
		/// Mouse-up coordinates are relative to the panel where the press started, so adding its
		/// Location gives control coordinates. Example: a press on the panel at (200, 0) released
		/// at (-150, 50) tests point (50, 50), and the panel there swaps slots with it.
		/// </summary>
		private void one_MouseUp(object sender, MouseEventArgs e)
		{
			var org = (LiveOne)sender;

			if (org.camera == null || !org.camera.Connected)
				return;
			var realx = e.X + org.Location.X;
			var realy = e.Y + org.Location.Y;

			var new1 = GetRectPos(realx, realy);
			if (new1 == null)
				return;

			if (new1 == null || org == new1)
				return;

			SwapChannelPos(org, new1);
		}

		/// <summary>
		/// Focuses the pressed panel and, for QTUM cameras, calls NetSDVR.AudioPlay with the
		/// zero-based camera number before raising Event_FocusCamera with the camera.
		/// </summary>
		private void one_MouseDown(object sender, MouseEventArgs e)
		{
			var one = (LiveOne)sender;
			if (one.camera == null)
				return;

			var x = e.X;
			var loc = one.Location;
			var x1 = loc.X;

			var y = e.Y;
			var loc2 = one.Location;
			var y1 = loc2.Y;

			SetFocusCamera(one);
			if ((one != null && one.camera != null && one.camera.server != null &&
				one.camera.server.CompanyID == (int)COMPANY_ID.PXD) ||
				one.camera.server.CompanyID == (int)COMPANY_ID.QTUM)
			{
				if (one.camera.server.CompanyID == (int)COMPANY_ID.QTUM)
				{
					NetSDVR.AudioPlay(one.camera.server.CompanyID, one.camera.server.SockIdx,
						one.camera.No - 1, 0);
				}
			}

			FocusedCamera = one;
			if (Event_FocusCamera != null)
			{
				Event_FocusCamera(one.camera, e);
			}
		}

		/// <summary>
		/// Clears the focused panel, so audio stops until another panel gains focus.
		/// </summary>
		public void ClearFocusCameraAll()
		{
			FocusedCamera = null;
			foreach (var live in liveList)
			{
				live.SetFocusCamera(false);
			}
		}

		/// <summary>
		/// Unfocuses every other panel and focuses the one passed, if it is in the list.
		/// </summary>
		private void SetFocusCamera(LiveOne one)
		{
			FocusedCamera = one;

			var posi = -1;
			for (var j = 0; j < liveList.Count; j++)
			{
				if (liveList[j].Equals(one))
				{
					posi = j;
				}
				else
				{
					liveList[j].SetFocusCamera(false);
				}
			}
			if (posi > -1)
				liveList[posi].SetFocusCamera(true);
		}

		/// <summary>
		/// Ignored for a null or disconnected camera; otherwise it hides the panomorph control and
		/// focuses the panel whose camera Equals c.
		/// </summary>
		public void SetFocusCamera(Camera c)
		{
			if (c == null || !c.Connected)
				return;

			Program.mainWnd.ShowPanomorphCtrl(false);

			var posi = -1;
			for (var i = 0; i < liveList.Count; i++)
			{
				posi = -1;
				if (liveList[i].camera != null && liveList[i].camera.Equals(c))
				{
					posi = i;
				}
				else
				{
					liveList[i].SetFocusCamera(false);
				}

				if (posi > -1)
				{
					FocusedCamera = liveList[i];
					liveList[posi].SetFocusCamera(true);
				}
			}
		}

		public Camera GetFocusCamera()
		{
			if (FocusedCamera == null)
				return null;

			return FocusedCamera.camera;
		}

		/// <summary>
		/// Toggles between one stretched panel and the saved layout. Expanding saves curMask and
		/// viewMode, hides the other panels and stretches this one without calling
		/// SetPosDisplayWnd, so server masks stay unchanged. Collapsing restores the saved layout
		/// through SetPosDisplayWnd, which resends masks. Either way bLoadFirstLastScreen is
		/// cleared.
		/// </summary>
		private void one_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			var one = (LiveOne)sender;
			Program.mainWnd.bLoadFirstLastScreen = false;
			var tmpMask = (ulong)0;
			if (bFocusCamera || bOneChannel)
			{
				if (Program.mainWnd.m_nRotateTime != 0)
				{
					SetPosDisplayWnd(postMask, postViewMode);
				}

				SetPosDisplayWnd(postMask, postViewMode);
				bFocusCamera = false;
				bOneChannel = false;
            }
			else
			{
				foreach (var t in liveList)
				{
					if (t.Equals(one))
						t.Show();
					else
						t.Hide();
				}

				postMask = curMask;
				postViewMode = viewMode;

				tmpMask = (ulong)1 << (int)one.Tag;
				curMaskOne = tmpMask;
				one.Location = new Point(0, 0);
				one.Width = Width - 1;
				one.Height = Height - 1;
				bFocusCamera = true;
				bOneChannel = true;
			}

			if (Program.mainWnd.m_nRotateTime != 0)
			{
				Program.mainWnd.rotate(0, true);
			}

			// The new panel size changes the choice; example: a 1080 source going from 250 to 1000
			// pixels high moves from 2 to 0.
			if (AutoVideoSize)
			{
				var active = GetTranscodingMode(one);
				one.nTranscodingType = active;
				if (one != null && one.camera != null)
				{
					if (one.camera.bUseIMV)
						active = 0;
					netCmd.SendTranscodingType(one.camera.server, one.camera.No, active);
				}
			}
		}

		/// <summary>
		/// Resends the transcoding type for each bound panel inside the layout, 0 for IMV cameras,
		/// and resets ReadyFrameType.
		/// </summary>
		public void SendTransCodingTypeForRestoreWindow()
		{
			var cnt = -1;
			for (var i = 0; i < MAX_LIVE_CH; i++)
			{
				cnt = (int)liveList[i].Tag;
				if (cnt != -1 && cnt < rectList.Count && liveList[i].camera != null)
				{
					if (AutoVideoSize)
					{
						var active = GetTranscodingMode(liveList[i]);
						liveList[i].nTranscodingType = active;
					}

					if (liveList[i].camera.bUseIMV)
					{
						liveList[i].nTranscodingType = 0;
					}

					netCmd.SendTranscodingType(liveList[i].camera.server, liveList[i].camera.No, liveList[i].nTranscodingType);
					liveList[i].ReadyFrameType = false;
				}
			}
		}

		/// <summary>
		/// Shows panels whose Tag bit is in the mask, collects their cameras into viewCameras and
		/// passes the view mode to each panel. View 1 stretches the last shown panel and sets
		/// server masks directly. Larger views size panels from rectList, then call
		/// ServerChannelMask and send transcoding types.
		/// </summary>
		private void SetPosDisplayWnd(ulong mask, int viewMode)
		{
			viewCameras.Clear();
			var lastShown = -1;
			var w = Width;
			var h = Height;
			this.viewMode = viewMode;
			curMask = mask;
		    int i;
			int row;
			int col;
			var searchPosition = -1;
			if (liveList == null || liveList.Count == 0)
				return;
			
			for (i = 0; i < MAX_LIVE_CH; i++)
			{
				searchPosition = int.Parse(liveList[i].Tag.ToString());

				if (searchPosition != -1)
				{
					// Example: mask 0x0F shows tags 0 to 3 and hides the rest; panels with tag -1
					// are neither shown nor hidden.
					if (((mask >> searchPosition) & 1ul) == 1)
					{
						liveList[i].Show();
						if (liveList[i].camera != null)
						{
							viewCameras.Add(liveList[i].camera);
							liveList[i].camera.Show = true;
						}
						lastShown = i;
					}
					else
					{
						liveList[i].Hide();
						if (liveList[i].camera != null)
						{
							liveList[i].camera.Show = false;
						}
					}

					liveList[i].SetViewMode(viewMode);
				}
			}

			var ratio = viewMode;
			int active;

			switch (ratio)
			{
				case 1:
					// lastShown is the highest list index shown, which is the only shown panel
					// when the mask has one bit.
					if (lastShown != -1)
					{
						var single = liveList[lastShown];
						single.Location = new Point(0, 0);
						single.Width = w - 1;
						single.Height = h - 1;
						// A panel without a camera ends the method here, before ServerChannelMask
						// and the bFocusCamera reset.
						if (single.camera == null)
							return;

						// Every server's mask for this display is cleared, then only the single
						// camera's server gets its bit; the other connected servers are sent their
						// cleared mask.
						foreach (var server in Program.mainWnd.serverList)
						{
							if (!bDual)
								server.FirstMask = 0;
							else
								server.SecondMask = 0;

							if (!server.bExceptionDisconnected)
							{
								if (single.camera != null && server.Equals(single.camera.server))
								{
									if (!bDual)
										server.FirstMask = (ulong)1 << (single.camera.No - 1);
									else
										server.SecondMask = (ulong)1 << (single.camera.No - 1);
								}

								if (single.camera.server != server && server.bConnected && !bNoSendMask)
									netCmd.SendSelectChannel(server);

								if (AutoVideoSize)
								{
									active = GetTranscodingMode(single);
									single.nTranscodingType = active;
									if (single != null && single.camera != null)
									{
										if (single.camera.bUseIMV)
											active = 0;
										netCmd.SendTranscodingType(single.camera.server, single.camera.No, active);
									}
								}
							}
						}
					}
					break;

				case 4:
					row = 2;
					col = 2;
					generateRect(viewMode, row, col, view4Layout);
					break;

				case 6:
					row = 2;
					col = 3;
					generateRect(viewMode, row, col, view6Layout);
					break;

				// A 4x4 grid makes the 3x3 slot of view8Layout cover three quarters of each side.
				case 8:
					row = 4;
					col = 4;
					generateRect(viewMode, row, col, view8Layout);
					break;

				case 9:
					row = 3;
					col = 3;
					generateRect(viewMode, row, col, view9Layout);
					break;

				case 10:
					row = 4;
					col = 4;
					generateRect(viewMode, row, col, view10Layout);
					break;

				case 12:
					row = 3;
					col = 4;
					generateRect(viewMode, row, col, view12Layout);
					break;

				case 16:
					row = 4;
					col = 4;
					generateRect(viewMode, row, col, view16Layout);
					break;

				case 25:
					row = 5;
					col = 5;
					generateRect(viewMode, row, col, view25Layout);
					break;

				// The 33-row table on a 6x6 grid; generateRect takes its first 32 rows.
				case 32:
					row = 6;
					col = 6;
					generateRect(viewMode, row, col, view33Layout);
					break;

				case 36:
					row = 6;
					col = 6;
					generateRect(viewMode, row, col, view36Layout);
					break;

				case 64:
					row = 8;
					col = 8;
					generateRect(viewMode, row, col, view64Layout);
					break;
			}

			if (viewMode > 1)
			{
				Hide(); // to prevent screen flickering

				for (i = 0; i < MAX_LIVE_CH; i++)
				{
					searchPosition = (int)liveList[i].Tag;
					if (searchPosition != -1)
					{
						// A tag at or past the slot count wraps around; example: tag 5 in view 4
						// takes slot 1's rectangle.
						liveList[i].Location = rectList[searchPosition % rectList.Count].Location;
						liveList[i].Width = rectList[searchPosition % rectList.Count].Width;
						liveList[i].Height = rectList[searchPosition % rectList.Count].Height;
					}
				}

				Show();

				// Masks are sent after layout, so they cover only the shown cameras.
				ServerChannelMask(viewCameras);

				for (i = 0; i < MAX_LIVE_CH; i++)
				{
					searchPosition = (int)liveList[i].Tag;
					if (searchPosition != -1 && searchPosition < rectList.Count && liveList[i].camera != null)
					{
						if (AutoVideoSize)
						{
							active = GetTranscodingMode(liveList[i]);
							liveList[i].nTranscodingType = active;
						}

						if (liveList[i].camera.bUseIMV)
						{
							liveList[i].nTranscodingType = 0;
						}

						netCmd.SendTranscodingType(liveList[i].camera.server, liveList[i].camera.No,
							liveList[i].nTranscodingType);
						liveList[i].ReadyFrameType = false;
					}
				}
			}
			else if (viewMode == 1)
			{
				ServerChannelMask(viewCameras);
			}
			else
			{
				// A view mode with no layout only clears bOneChannel.
				bOneChannel = false;
			}

			Program.mainWnd.ShowPanomorphCtrl(false);

			bFocusCamera = false;
		}

		/// <summary>
		/// Cell size is the control size divided by the grid, by integer division, and each
		/// rectangle is one pixel short in width and height. Example: 548x449 on 2x2 gives 274x224
		/// cells, so row {1,0,1,1} becomes (274, 0, 273, 223). The table needs at least rects rows.
		/// </summary>
		private void generateRect(int rects, int row, int col, int[,] rc)
		{
			rectList.Clear();
			var width = Width / col;
			var height = Height / row;
			for (var i = 0; i < rects; i++)
			{
				var pos = new Rectangle(rc[i, 0] * width, rc[i, 1] * height, rc[i, 2] * width - 1,
					rc[i, 3] * height - 1);
				rectList.Add(pos);
			}
		}

		private void DisplayLive_Resize(object sender, EventArgs e)
		{
			if (liveList == null || liveList.Count == 0)
				return;
			bResizeWindow = true;
		}

		/// <summary>
		/// Frees the panels under the same lock that GetCameraBySockAndNo takes, then empties the
		/// lists and joins the audio thread. Methods that index liveList[i] up to MAX_LIVE_CH must
		/// not run afterwards.
		/// </summary>
		public void Close()
		{
			ShowLive(false);
			lock (this)
			{
				if (liveList != null)
					foreach (var one in liveList)
						one.Free();
			}
			liveList.Clear();
			rectList.Clear();
			AudioWaitForStop();

			if (twForm != null)
			{
				Program.mainWnd.twForm.Close();
				Program.mainWnd.twForm = twForm = null;
			}
			if (bDual)
			{
				Application.DoEvents();
				Thread.Sleep(10);
				Application.DoEvents();
				DebugView.Out("before remove Event...");
				DebugView.Out("after remove Event...");
			}
		}

		/// <summary>
		/// Relayouts only when the view mode or the mask differs from the current one.
		/// </summary>
		public void SetViewMode(ulong mask, int viewMode)
		{
			Program.mainWnd.ShowPanomorphCtrl(false);

			if (this.viewMode != viewMode || curMask != mask)
			{
				SetPosDisplayWnd(mask, viewMode);
			}
		}

		public void ResetDecoder()
		{
			if (liveList == null || liveList.Count == 0)
				return;

			foreach (var live in liveList)
			{
				live.ResetDecoder(false);
				live.ResetDraw(false);
			}
		}

		/// <summary>
		/// Returns the first visible slotted panel in list order whose bounds contain the point, or
		/// null.
		/// </summary>
		public LiveOne GetRectPos(int x, int y)
		{
			var p = new Point(x, y);
			for (var i = 0; i < MAX_LIVE_CH; i++)
			{
				if ((int)liveList[i].Tag != -1 && liveList[i].Visible)
				{
					var size = new Size(liveList[i].Width, liveList[i].Height);
					var rc = new Rectangle(liveList[i].Location, size);
					if (rc.Contains(p))
						return liveList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Swaps bounds and Tag and writes each new tag into the camera's DisplayPos (or
		/// DisplayPos2nd), so the next SetCameras keeps the swap. Example: tags 2 and 5 leave the
		/// first camera at position 5. Back colors are refreshed only when a swap handler is
		/// attached.
		/// </summary>
		public void SwapChannelPos(LiveOne org1, LiveOne new1)
		{
			var loc = org1.Location;
			var width = org1.Width;
			var height = org1.Height;
			var tag = (int)org1.Tag;

			org1.Location = new1.Location;
			org1.Width = new1.Width;
			org1.Height = new1.Height;
			org1.Tag = new1.Tag;
			if (org1.camera != null)
			{
				if (!bDual)
					org1.camera.DisplayPos = (int)new1.Tag;
				else
					org1.camera.DisplayPos2nd = (int)new1.Tag;
			}

			new1.Location = loc;
			new1.Width = width;
			new1.Height = height;
			new1.Tag = tag;
			if (new1.camera != null)
			{
				if (!bDual)
					new1.camera.DisplayPos = tag;
				else
					new1.camera.DisplayPos2nd = tag;
			}
			new1.Invalidate();
			var arg = new SwapEventArgs();
			arg.orgOne = org1;
			arg.newOne = new1;

			if (Event_SwapChannelPos != null)
			{
				Event_SwapChannelPos(arg, new EventArgs());
				org1.RefreshBackColor();
				new1.RefreshBackColor();
			}
		}

		/// <summary>
		/// Makes new SyncEvents on each call but starts the thread only when none exists.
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

		public void AudioWaitForStop()
		{
			// Join blocks the caller until the thread's next exit check, at most about 5 ms after
			// the event is set.
			_audioEvents.ExitThreadEvent.Set();
			if (thread != null)
			{
				thread.Join();
				thread = null;
			}
		}

		/// <summary>
		/// Checks for exit every 5 ms. When InputEvent is set, it plays AudioPlayBufferOffset bytes
		/// from AudioPlayBuffer, pinned by fixed so the collector cannot move it during the call.
		/// PlayAudio allocates that buffer before setting InputEvent.
		/// </summary>
		public unsafe void AudioThread()
		{
			try
			{
				while (!_audioEvents.ExitThreadEvent.WaitOne(5, false))
				{
					if (_audioEvents.InputEvent.WaitOne(0, false))
					{
						fixed (byte* pAudioPlayBuffer = &AudioPlayBuffer[0])
						{
							AUDIO.Play(pAudioPlayBuffer, AudioPlayBufferOffset);
							AudioPlayBufferOffset = 0;
						}
						_audioEvents.InputEvent.Reset();
					}
				}
			}
			catch (Exception e)
			{
				DebugView.Out(e.Message + Environment.NewLine + e.StackTrace);
			}
			finally
			{
				DebugView.Out($"AudioThread....End...");
			}
		}
		private void DisplayLive_MouseUp(object sender, MouseEventArgs e)
		{
			DebugView.Out("DisplayLive_MouseUp....." + e.Button + " " + e.Clicks);
			// A right click in embedded setups raises Event_FullScreen with false; the status
			// label does the same below.
			if (e.Button == MouseButtons.Right && Program.mainWnd.setup.bEmbeddedType)
			{
				if (Event_FullScreen != null)
				{
					Event_FullScreen(false, e);
				}
			}
		}
		private void lbDisplayStatus_MouseUp(object sender, MouseEventArgs e)
		{
			DebugView.Out("lbDisplayStatus_MouseUp....." + e.Button + " " + e.Clicks);
			if (e.Button == MouseButtons.Right && Program.mainWnd.setup.bEmbeddedType)
			{
				if (Event_FullScreen != null)
				{
					Event_FullScreen(false, e);
				}
			}
		}

		/// <summary>
		/// iDisplayPos is one-based. In multi-cell views it matches DisplayPos + 1; in single view
		/// only 1 is accepted and maps to viewCameras[0] by number. A panel whose fps count is 0 is
		/// returned without being focused.
		/// </summary>
		public LiveOne SelectDisplayCameraByArg(int iDisplayPos)
		{
			LiveOne selectedOne = null;
			/* chose by Camera number id */
			if (viewMode > 1)
			{
				//find camera to focus
				for (var i = 0; i < MAX_LIVE_CH; i++)
				{
					if (liveList[i].camera != null)
						if (liveList[i].camera.DisplayPos + 1 == iDisplayPos)
						{
							selectedOne = liveList[i];
							break;
						}
				}
			}
			else
			{
				if (iDisplayPos == 1)
				{
					for (var i = 0; i < MAX_LIVE_CH; i++)
					{
						if (liveList[i].camera != null && liveList[i].camera.No == viewCameras[0].No)
						{
							selectedOne = liveList[i];
							break;
						}
					}
				}
			}

			if (selectedOne == null)
				return selectedOne;

			if (selectedOne.camera == null)
				return selectedOne;

			if(selectedOne.getfpsCount() == 0)
			{
				return selectedOne;
			}
			
			SetFocusCamera(selectedOne);

			FocusedCamera = selectedOne;

			if (Event_FocusCamera != null)
			{
				Event_FocusCamera(selectedOne.camera, null);
			}

			return selectedOne;
		}

		/// <summary>
		/// Acts on the panel that has keyboard focus and a camera, as a double-click on it would.
		/// </summary>
		public void SelectedDisplayViewmodeToggle()
		{
			LiveOne selectedOne = null;
			for (var i = 0; i < MAX_LIVE_CH; i++)
			{
				if (liveList[i].camera != null && liveList[i].Focused)
				{
					selectedOne = liveList[i];
					break;
				}
			}

			if (selectedOne == null)
				return;
			one_MouseDoubleClick(selectedOne, null);
		}

		public int GetDispCurrentViewmode()
		{
			return viewMode;
		}

		public void SetDispCurrentViewmode(int nViweMode)
		{
			viewMode = nViweMode;
		}

		/// <summary>
		/// Returns the focused panel's model in multi-cell views, the first shown camera's model in
		/// single view, or "" when none is focused.
		/// </summary>
		public string GetSelectedDisp_ModelName_ByOneViewer()
		{
			var model = "";

			if (viewMode > 1)
			{
				for (var i = 0; i < MAX_LIVE_CH; i++)
				{
					if (liveList[i].camera != null && liveList[i].Focused)
					{
						model = liveList[i].camera.Model;
						break;
					}
				}
			}
			else
			{
				model = viewCameras[0].Model;
			}

			return model;
		}

		public void SetSelectInsideChannel(int nPos)
		{
			Debug.WriteLine("Select inside Channel : " + nPos);

			// FocusedCamera must be set before this call.
			FocusedCamera.setImvViewIndex(nPos);
		}

		public bool getOneChannelState()
		{
			return bOneChannel;
		}

		/// <summary>
		/// Collapses only adjacent repeats of a server name, then counts for each server the bound
		/// panels where GetshowNoVideo returns 0. Returns true if any server has all its panels at
		/// 0, which includes a server with no bound panels (0 equals 0).
		/// </summary>
		public bool GetSelectedServerNovideoState(List<Camera> cameras)
		{
			var bServerVideo = true;
			var weightedList = new List<string>();
			var preServerName = "";
			foreach (var t in cameras)
			{
				if (t.server.Name == preServerName)
					continue;

				weightedList.Add(t.server.Name);
				preServerName = t.server.Name;
			}

			var resultList = new List<bool>();

			for (var i = 0; i < weightedList.Count; i++)
			{
				bServerVideo = true;
				var nFPSzeroCount = 0;
				var nServerCameraTot = 0;

				var str = weightedList[i];

				foreach (var one in liveList)
				{
					if (one != null && one.camera != null && one.camera.server != null &&
						one.camera.server.Name == str)
					{
						if (one.GetshowNoVideo() == 0)
							nFPSzeroCount++;
						nServerCameraTot++;
					}
				}
				DebugView.Out($@"GetSelectedServerNovideoState Server {str}, "+
					$@" nFPSzeroCount =  {nFPSzeroCount} , nServerCameraTot = {nServerCameraTot}");
				if (nFPSzeroCount == nServerCameraTot)
				{
					resultList.Add(true);
				}
				else
				{
					resultList.Add(false);
				}
			}

			weightedList.Clear();

			bServerVideo = false;
			for (var i = 0; i < resultList.Count; i++)
			{
				if (resultList[i])
				{
					bServerVideo = true;
					break;
				}
			}

			resultList.Clear();
			return bServerVideo;
		}

		public void LoadFirstLastScreen()
		{
			// A last screen saved without a page (a new one) keeps the layout just computed for
			// the cameras, on its first page.
			curMask = Program.mainWnd.setup.lastScreen.CurMask;
			// A saved nonzero mask with a positive view mode replaces both values. Otherwise the
			// mask is the low viewMode bits; 64 or more is special-cased because shifting a ulong
			// by 64 shifts by 0 in C#, which would give 1 - 1 = 0.
			if (curMask != 0 && Program.mainWnd.setup.lastScreen.ViewMode > 0)
				viewMode = Program.mainWnd.setup.lastScreen.ViewMode;
			else
				curMask = viewMode >= 64 ? ulong.MaxValue : ((ulong)1 << viewMode) - 1;

			SetPosDisplayWnd(curMask, viewMode);
		}

		/// <summary>
		/// Delegates used to marshal these handlers onto the UI thread through Invoke.
		/// </summary>
		private delegate void SafenetCmd_Event_ReceivedData(object sender, EventArgs e);

		private delegate void SafesetDisplayStatus(int status);
	}
}
