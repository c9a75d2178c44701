/*
 * Shows a navigation panel for one camera. It takes raw 24-bit frames from a live or search
 * session, redraws them on a timer into a black panel, and overlays the outline of every output
 * view traced back into input-image pixels. Frames arrive through setBitmapBuff, which copies them
 * into bitmapBuff, and timer1_Tick hands that buffer to drawBitmap. m_bLiveMode, set by setLiveOne
 * or setSearchOne, decides whether liveOne or searchOne receives button, wheel and drag input.
 * Button handlers change the camera's position or view type, notify the session and call
 * updateCtrlUI, which sets changingMode to 2, so drawing and further clicks wait until two frames
 * have passed through setBitmapBuff.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CydaVan;
using System.Runtime.InteropServices;

namespace NVRClient
{
    public partial class IMVCtrlForm : Form
    {
        /// <summary>
        /// Starts at the capacity of bitmapBuff and is then overwritten in setBitmapBuff with w*h*3
        /// of the latest frame, for example 640*480*3 = 921600 bytes.
        /// </summary>
        private int m_buffSize = 2592 * 1944 * 3;
        /// <summary>
        /// Holds the latest frame for the timer to draw. Its fixed length is the largest frame
        /// setBitmapBuff accepts, and larger frames are dropped rather than grown into.
        /// </summary>
        private byte[] bitmapBuff = new Byte[2592 * 1944 * 3];
        /// <summary>
        /// Samples per rectangle side when a view border is traced. Every border array holds four
        /// times this, 64 points, walked clockwise from the top-left corner.
        /// </summary>
        private int nbPointsPerSide = 16;

        private Camera camera;
        private LiveOne liveOne;
        private SearchOne searchOne;

        /// <summary>
        /// Reused 24bpp bitmap that the raw frame is copied into. drawBitmap replaces it only when
        /// the frame width or height changes.
        /// </summary>
        private Bitmap outBm;

        /// <summary>
        /// Last mouse position in panel coordinates. drawBitmap hit-tests this point against the
        /// view outlines.
        /// </summary>
        private Point m_MousePoint = new Point(0, 0);
        /// <summary>
        /// View that a left-button drag acts on. A value of 0 means none, and then MouseMove skips
        /// forwarding.
        /// </summary>
        private uint m_ViewIndex = 1;
        /// <summary>
        /// View that a wheel turn inside the panel acts on. drawBitmap sets it from the hover
        /// point.
        /// </summary>
        private uint m_ViewIdexForWheel = 1;

        /// <summary>
        /// Chooses whether liveOne or searchOne receives commands and supplies output sizes.
        /// </summary>
        private bool m_bLiveMode = true;

        public IMVCtrlForm()
        {
            InitializeComponent();

            this.Focus();
            this.Select();

            // The wheel is hooked on the form, not the panel, so its coordinates are form client
            // coordinates. That is why panelVideo_MouseWheel tests them against panelVideo.Bounds.
            this.MouseWheel +=
                new MouseEventHandler(panelVideo_MouseWheel);

            // These are scratch pan/tilt arrays plus four pairs of border arrays, one pair per
            // possible view. Quad uses all four pairs, perimeter up to two and PTZ one.
            panSelection = new float[nbPointsPerSide * 4];
            tiltSelection = new float[nbPointsPerSide * 4];
            xInputPicture1 = new int[nbPointsPerSide * 4];
            yInputPicture1 = new int[nbPointsPerSide * 4];
            xInputPicture2 = new int[nbPointsPerSide * 4];
            yInputPicture2 = new int[nbPointsPerSide * 4];
            xInputPicture3 = new int[nbPointsPerSide * 4];
            yInputPicture3 = new int[nbPointsPerSide * 4];
            xInputPicture4 = new int[nbPointsPerSide * 4];
            yInputPicture4 = new int[nbPointsPerSide * 4];

        }

        private void setLiveMode(bool bEnable)
        {
            m_bLiveMode = bEnable;
        }

        /// <summary>
        /// Shared pan and tilt scratch, filled by each border trace. Only the input-point arrays
        /// keep results that drawBitmap reads.
        /// </summary>
        private float[] panSelection;
        private float[] tiltSelection;
        private int[] xInputPicture1;
        private int[] yInputPicture1;
        private int[] xInputPicture2;
        private int[] yInputPicture2;
        private int[] xInputPicture3;
        private int[] yInputPicture3;
        private int[] xInputPicture4;
        private int[] yInputPicture4;


        private bool m_MouseLDown = false;
        /// <summary>
        /// Reassigned from the active session at the start of each border trace.
        /// </summary>
        private CydaVan.CameraInterface cameraInterface;

        /// <summary>
        /// Traces the border of one output view rectangle back into input-image pixels. Each
        /// sampled output point goes through GetPositionFromOutputVideoPoint to a pan/tilt pair,
        /// then through GetInputVideoPointFromPosition to an input pixel written into the given
        /// arrays. The four loops walk the top edge left to right, the right edge downward, the
        /// bottom edge right to left and the left edge upward, so consecutive indexes form a closed
        /// outline. If no session or interface is set, it returns and the arrays keep their
        /// previous points.
        /// </summary>
        private void calculateQuadViewBorder(int startX, int startY, int widthP, int heightP,
            int[] xInputPicture, int[] yInputPicture)
        {
            if (m_bLiveMode)
            {
                if (liveOne == null || liveOne.cameraInterface == null)
                    return;

                cameraInterface = liveOne.cameraInterface;
            }
            else
            {
                if (searchOne == null)
                    return;

                cameraInterface = searchOne.cameraInterface;
            }
            
            if (cameraInterface == null)
                return;

            // Steps are truncated to int when used, so a side may stop short of the far corner. A
            // widthP of 100 gives stepX 6.25, used as 6, so the top points sit at x 0, 6, ... 90
            // and the right edge then starts at x 99.
            float stepX = (float)widthP / (float)nbPointsPerSide;
            float stepY = (float)heightP / (float)nbPointsPerSide;

            try
            {
            // Runs across all four loops from 0 to 63, so each edge fills the next 16 slots.
            int index2 = 0;
            for (int i = 0; i < nbPointsPerSide; i++)
            {
                unsafe
                {
                    // fixed pins the array elements so the interface can write the pan and tilt
                    // results through pointers.
                    fixed (float* panSelectionF = &this.panSelection[index2])
                    fixed (float* tiltSelectionF = &this.tiltSelection[index2])
                    {
                        cameraInterface.GetPositionFromOutputVideoPoint((uint)(startX + i * (int)stepX), (uint)startY, panSelectionF, tiltSelectionF);
                    }
                    fixed (float* panSelectionF = &this.panSelection[index2])
                    fixed (float* tiltSelectionF = &this.tiltSelection[index2])
                    fixed (int* xInputPictureI = &xInputPicture[index2])
                    fixed (int* yInputPictureI = &yInputPicture[index2])
                    {
                        // Reads back the pan and tilt just written at index2 and converts them to
                        // an input-image pixel.
                        cameraInterface.GetInputVideoPointFromPosition(panSelection[index2], tiltSelection[index2], xInputPictureI, yInputPictureI);
                    }
                }
                index2++;
            }

            for (int j = 0; j < nbPointsPerSide; j++)
            {
                unsafe
                {
                    fixed (float* panSelectionF = &this.panSelection[index2])
                    fixed (float* tiltSelectionF = &this.tiltSelection[index2])
                    {
                        // The right edge uses widthP - 1 so the sample stays inside the rectangle.
                        // For a 640-wide view at startX 640 that is x 1279.
                        cameraInterface.GetPositionFromOutputVideoPoint((uint)(startX + widthP - 1), (uint)(startY + j * (int)stepY), panSelectionF, tiltSelectionF);
                    }
                    fixed (float* panSelectionF = &this.panSelection[index2])
                    fixed (float* tiltSelectionF = &this.tiltSelection[index2])
                    fixed (int* xInputPictureI = &xInputPicture[index2])
                    fixed (int* yInputPictureI = &yInputPicture[index2])
                    {
                        cameraInterface.GetInputVideoPointFromPosition(panSelection[index2], tiltSelection[index2], xInputPictureI, yInputPictureI);
                    }
                }
                index2++;
            }

            for (int i = 0; i < nbPointsPerSide; i++)
            {
                unsafe
                {
                    fixed (float* panSelectionF = &this.panSelection[index2])
                    fixed (float* tiltSelectionF = &this.tiltSelection[index2])
                    {
                        // The bottom edge runs from right to left to keep the outline order
                        // clockwise.
                        cameraInterface.GetPositionFromOutputVideoPoint((uint)(startX + widthP - 1 - i * (int)stepX), (uint)(startY + heightP - 1), panSelectionF, tiltSelectionF);
                        fixed (int* xInputPictureI = &xInputPicture[index2])
                        fixed (int* yInputPictureI = &yInputPicture[index2])
                        {
                            cameraInterface.GetInputVideoPointFromPosition(panSelection[index2], tiltSelection[index2], xInputPictureI, yInputPictureI);
                        }
                    }
                }
                index2++;
            }
            
            for (int j = 0; j < nbPointsPerSide; j++)
            {
                unsafe
                {
                    fixed (float* panSelectionF = &this.panSelection[index2])
                    fixed (float* tiltSelectionF = &this.tiltSelection[index2])
                    {
                        // The left edge climbs from the bottom back toward startY. Its last point
                        // sits one step below the first top-edge point, and drawBitmap closes that
                        // gap with a final segment.
                        cameraInterface.GetPositionFromOutputVideoPoint((uint)startX, (uint)(startY + heightP - 1 - j * (int)stepY), panSelectionF, tiltSelectionF);
                        fixed (int* xInputPictureI = &xInputPicture[index2])
                        fixed (int* yInputPictureI = &yInputPicture[index2])
                        {
                            cameraInterface.GetInputVideoPointFromPosition(panSelection[index2], tiltSelection[index2], xInputPictureI, yInputPictureI);
                        }
                    }
                }
                index2++;
            }
            } catch (Exception e)
            {
                // A failed conversion is only logged. Slots not reached keep their values from the
                // previous trace.
                DebugView.Out(e.Message + System.Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Routes a wheel turn to the active session. Inside the panel it passes the view index
        /// chosen by the last hover hit test. Outside the panel it passes a position instead.
        /// </summary>
        private void panelVideo_MouseWheel(object sender, MouseEventArgs e)
        {
            DebugView.Out(String.Format("panelVideo_MouseWheel. ({0},{1}) {2}x{3}", e.X, e.Y, panelVideo.Width, panelVideo.Height));

            // Client coordinates plus the form location give an approximate screen position, with
            // no allowance for border or title bar. Only the outside-panel fallback uses it.
            Point p = new Point(e.X + this.Location.X, e.Y + this.Location.Y);

            // Like the fallback below, this branch skips a session that is not set.
            if (panelVideo.Bounds.Contains(e.Location))
            {
                if (m_bLiveMode && liveOne != null)
                    liveOne.setMouseWheel(e.Delta, m_ViewIdexForWheel);
                else if (!m_bLiveMode && searchOne != null)
                    searchOne.setMouseWheel(e.Delta, m_ViewIdexForWheel);
                
                return;
            }
            
            if (m_bLiveMode)
            {
                if (liveOne != null)
                    liveOne.setMouseWheel(e.Delta, p);
            }
            else
            {
                if (searchOne != null)
                    searchOne.setMouseWheel(e.Delta, p);
            }
        }

        /// <summary>
        /// Makes a live session active and takes its camera directly, without calling updateCtrlUI,
        /// so button images are not refreshed here. Passing null clears the session but keeps the
        /// previous camera.
        /// </summary>
        public void setLiveOne(LiveOne one)
        {
            if (one == null)
                DebugView.Out("setLiveOne......................null");
            else
                DebugView.Out("setLiveOne......................" + one.Name);

            m_bLiveMode = true;
            liveOne = one;
            if (one != null)
            {
                camera = one.camera;
            }
        }

        /// <summary>
        /// Makes a search session active. Its camera goes through setCamera, which marshals to the
        /// UI thread and refreshes the buttons.
        /// </summary>
        public void setSearchOne(SearchOne one)
        {
            m_bLiveMode = false;
            searchOne = one;
            if (one != null)
            {
                setCamera(one.m_csCamera);
            }
        }

        public LiveOne getLiveOne()
        {
            return liveOne;
        }

        /// <summary>
        /// Returns the number of the search session's camera, not the session itself.
        /// </summary>
        public int getSearchOne()
        {
            return searchOne.m_csCamera.No;
        }

        /// <summary>
        /// timer1 is the only periodic caller of drawBitmap, so redrawing runs only while the form
        /// is shown.
        /// </summary>
        private void IMVCtrlForm_VisibleChanged(object sender, EventArgs e)
        {
            DebugView.Out("IMVCtrlForm_VisibleChanged " + this.Visible);
            timer1.Enabled = this.Visible;
        }

        delegate void SafeSetCamera(Camera c);

        /// <summary>
        /// Callable from other threads. Off the UI thread it re-enters itself through Invoke, which
        /// waits for the UI thread to finish. A non-null camera also refreshes the buttons.
        /// </summary>
        public void setCamera(Camera c)
        {
            if (this.InvokeRequired)
            {
                SafeSetCamera d = new SafeSetCamera(setCamera);
                this.Invoke(d, new object[] { c });
            }
            else
            {
                camera = c;
                if (camera != null)
                {
                    updateCtrlUI();
                }
            }
        }

        /// <summary>
        /// Cycles the camera position's underlying value through 0, 1, 2 and back. From 2, ++ gives
        /// 3, which exceeds 2 and wraps to 0. The active session is told about the change before
        /// the buttons are refreshed.
        /// </summary>
        public void setNextCameraPosition()
        {
            uint i = 0;
            if (camera != null)
            {
                i = (uint)camera.CameraPosition;
                if (++i > 2) i = 0;
                camera.CameraPosition = (eCameraPosition)i;
                if (m_bLiveMode && liveOne != null)
                {
                    liveOne.setIMVChangePosition();
                }
                else if (!m_bLiveMode && searchOne != null)
                {
                    searchOne.setIMVChangePosition();
                }
                updateCtrlUI();
            }
        }

        /// <summary>
        /// Applies the same cycle as setNextCameraPosition to the view type, but notifies the
        /// session through setIMVChangeMode.
        /// </summary>
        public void setNextViewType()
        {
            uint i = 0;
            if (camera != null)
            {
                i = (uint)camera.ViewType;
                if (++i > 2) i = 0;
                camera.ViewType = (eViewType)i;
                if (m_bLiveMode && liveOne != null)
                {
                    liveOne.setIMVChangeMode();
                }
                else if (!m_bLiveMode && searchOne != null)
                {
                    searchOne.setIMVChangeMode();
                }
                updateCtrlUI();
            }
        }

        /// <summary>
        /// Frames still to pass before drawing and button clicks resume after a mode change.
        /// updateCtrlUI sets it to 2, setBitmapBuff counts it down, and timer1_Tick and the button
        /// handlers wait for 0.
        /// </summary>
        int changingMode = 2;

        /// <summary>
        /// Re-arms changingMode and the wait cursor, then swaps each button's background to its on
        /// or off image from the skins path, so only the current position and view type appear
        /// selected. Image files are loaded anew on every call. A missing file or a null camera
        /// throws inside the try and is only logged, and timer1_Tick still clears the wait cursor
        /// later.
        /// </summary>
        public void updateCtrlUI()
        {
            changingMode = 2;
            this.Cursor = Cursors.WaitCursor;
            Camera c = camera;
            try
            {
                if (c.CameraPosition == eCameraPosition.E_CPOS_CEILING)
                {
                    this.btnCeiling.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_ceiling_on.png");
                    this.btnGround.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_ground_off.png");
                    this.btnWall.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_wall_off.png");
                    this.btnCeiling.Select();
                }
                else if (c.CameraPosition == eCameraPosition.E_CPOS_GROUND)
                {
                    this.btnCeiling.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_ceiling_off.png");
                    this.btnGround.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_ground_on.png");
                    this.btnWall.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_wall_off.png");
                    this.btnGround.Select();
                }
                else if (c.CameraPosition == eCameraPosition.E_CPOS_WALL)
                {
                    this.btnCeiling.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_ceiling_off.png");
                    this.btnGround.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_ground_off.png");
                    this.btnWall.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_wall_on.png");
                    this.btnWall.Select();
                }
                if (c.ViewType == eViewType.E_VTYPE_PTZ)
                {
                    this.btnPtz.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_ptz_on.png");
                    this.btnQuad.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_quad_off.png");
                    this.btnPerimeter.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_perimeter_off.png");
                }
                else if (c.ViewType == eViewType.E_VTYPE_QUAD)
                {
                    this.btnPtz.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_ptz_off.png");
                    this.btnQuad.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_quad_on.png");
                    this.btnPerimeter.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_perimeter_off.png");
                    this.btnQuad.Select();
                }
                else if (c.ViewType == eViewType.E_VTYPE_PERI)
                {
                    this.btnPtz.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_ptz_off.png");
                    this.btnQuad.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_quad_off.png");
                    this.btnPerimeter.BackgroundImage = Image.FromFile(Program.mainWnd.NVRCLIENT_SKINSPATH + "panomorph_perimeter_on.png");
                    this.btnPerimeter.Select();
                }
            }
            catch (Exception e)
            {
                DebugView.Out(e.Message + System.Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Size of the frame in bitmapBuff, which the timer and mouse handlers pass to drawBitmap.
        /// </summary>
        int bmWidth=0, bmHeight = 0;

        /// <summary>
        /// Stores an incoming frame for the next redraw and counts down changingMode. A frame is
        /// dropped when it is empty, larger than bitmapBuff, sent while the form is hidden, or when
        /// buff.Length differs from w*h*3. For example, a 640x480 frame must be exactly 921600
        /// bytes.
        /// </summary>
        public void setBitmapBuff(byte[] buff, int w, int h)
        {
            if (w == 0 || h == 0 || buff == null)
                return;

            if (w * h * 3 > this.bitmapBuff.Length)
                return;

            if (!this.Visible)
                return;

            // This also counts frames that the length check below drops, so the two-frame wait is
            // measured in calls, not in copies.
            if (changingMode > 0)
                changingMode--;

            bmWidth = w;
            bmHeight = h;
            m_buffSize = w * h * 3;
            if (m_buffSize != buff.Length)
                return;

            try
            {
                System.Array.Copy(buff, this.bitmapBuff, m_buffSize);
            }
            catch (Exception e)
            {
                DebugView.Out(e.Message + System.Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Builds one complete panel image. It traces view borders for the current view type,
        /// scales the raw frame onto the back buffer, draws one colored outline per view and a
        /// small layout box in the corner, hit-tests the mouse point, then copies the result to the
        /// panel. It needs a camera, a nonzero frame size, a nonzero session output size and an OK
        /// error code from the session; otherwise nothing is drawn.
        /// </summary>
        public void drawBitmap(byte[] buff, int w, int h)
        {
            eErrorCode ec = eErrorCode.E_ERR_OK;
            if (w == 0 || h == 0 || camera == null)
                return;

            // The output size comes from the session's output buffer, not from the frame. Borders
            // are sampled in output pixels, while the outlines are drawn in input pixels.
            int sw = 0, sh = 0;
            if (m_bLiveMode && liveOne != null)
            {
                sw = (int)liveOne.imvOutputBuf.width;
                sh = (int)liveOne.imvOutputBuf.height;
                ec = liveOne.GetImvErrorCode();
            }
            else if (searchOne != null)
            {
                sw = (int)searchOne.imvOutputBuf.width;
                sh = (int)searchOne.imvOutputBuf.height;
                ec = searchOne.GetImvErrorCode();
            }

            if (sw == 0||sh == 0)
                return;

            if (ec != eErrorCode.E_ERR_OK)
                return;
            if (camera.ViewType == eViewType.E_VTYPE_PTZ)
            {
                calculateQuadViewBorder(0, 0, sw, sh, xInputPicture1, yInputPicture1);
            }
            else if (camera.ViewType == eViewType.E_VTYPE_QUAD)
            {
                // Quad splits the output into four equal quadrants. For 1280x960 each is 640x480
                // at (0,0), (640,0), (0,480) and (640,480), matching view indexes 1 to 4.
                int hwidth = sw / 2;
                int hheight = sh / 2;
                calculateQuadViewBorder(0, 0, hwidth, hheight, xInputPicture1, yInputPicture1);
                calculateQuadViewBorder(hwidth, 0, hwidth, hheight, xInputPicture2, yInputPicture2);
                calculateQuadViewBorder(0, hheight, hwidth, hheight, xInputPicture3, yInputPicture3);
                calculateQuadViewBorder(hwidth, hheight, hwidth, hheight, xInputPicture4, yInputPicture4);
            }
            else if (camera.ViewType == eViewType.E_VTYPE_PERI)
            {
                // Off the wall, perimeter shows two stacked strips, each full width and half
                // height. On the wall it is one view over the whole output.
                int hheight = sh / 2;
                if (camera.CameraPosition != eCameraPosition.E_CPOS_WALL)
                {
                    calculateQuadViewBorder(0, 0, sw, hheight, xInputPicture1, yInputPicture1);
                    calculateQuadViewBorder(0, hheight, sw, hheight, xInputPicture2, yInputPicture2);
                }
                else
                {
                    calculateQuadViewBorder(0, 0, sw, sh, xInputPicture1, yInputPicture1);
                }
            }

            // Created once at the panel's size. The form's equal minimum and maximum sizes keep
            // that size stable.
            if (backbuffer == null)
                backbuffer = new Bitmap(panelVideo.Width, panelVideo.Height);

            // Everything is composed off-screen on backbuffer and copied to the panel at the end.
            Graphics backSurface = Graphics.FromImage(backbuffer);

            if (outBm == null)
            {
                DebugView.Out(String.Format("Create IMV Bitmap {0}x{1}", w, h));
                outBm = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            else
                if (outBm.Width != w || outBm.Height != h)
                {
                    DebugView.Out(String.Format("Create IMV Bitmap {0}x{1}", w, h));
                    outBm = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                }
            System.Drawing.Imaging.BitmapData outBmData = outBm.LockBits(
                new Rectangle(0, 0, outBm.Width, outBm.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // Copies w*h*3 bytes of the raw frame straight into the locked pixels.
            Marshal.Copy(buff, 0, outBmData.Scan0, outBmData.Width * outBmData.Height * 3);
            // These ratios scale input pixels to panel pixels. A 1064x834 frame on the 532x417
            // panel gives 0.5 both ways, so input point (200, 100) is drawn at (100, 50).
            float xRatio = (float)panelVideo.Width / (float)outBm.Width;
            float yRatio = (float)panelVideo.Height / (float)outBm.Height;
            outBm.UnlockBits(outBmData);
            backSurface.DrawImage(outBm, 0, 0, panelVideo.Width, panelVideo.Height);

            Pen pen = new Pen(System.Drawing.Color.Yellow, 2);
            if (graphPath == null)
                graphPath = new System.Drawing.Drawing2D.GraphicsPath();

            // One path is reused per outline. It is reset, filled with 63 segments between
            // consecutive border points and a 64th from the last point back to the first, then
            // drawn and hit-tested.
            graphPath.Reset();
            if (camera.ViewType == eViewType.E_VTYPE_PTZ)
            {
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                    graphPath.AddLine(xInputPicture1[i] * xRatio, yInputPicture1[i] * yRatio, xInputPicture1[i + 1] * xRatio, yInputPicture1[i + 1] * yRatio);
                graphPath.AddLine(xInputPicture1[nbPointsPerSide * 4 - 1] * xRatio, yInputPicture1[nbPointsPerSide * 4 - 1] * yRatio, xInputPicture1[0] * xRatio, yInputPicture1[0] * yRatio);

                backSurface.DrawPath(pen, graphPath);

                m_ViewIdexForWheel = 1;
                // The corner box shows the layout: one box for PTZ, a 2x2 grid for quad, and two
                // stacked bars or one box for perimeter, each in its view's outline color.
                backSurface.DrawRectangle(pen, 10, 10, 40, 30);
            }
            else if (camera.ViewType == eViewType.E_VTYPE_QUAD)
            {
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                    graphPath.AddLine(xInputPicture1[i] * xRatio, yInputPicture1[i] * yRatio, xInputPicture1[i + 1] * xRatio, yInputPicture1[i + 1] * yRatio);
                graphPath.AddLine(xInputPicture1[nbPointsPerSide * 4 - 1] * xRatio, yInputPicture1[nbPointsPerSide * 4 - 1] * yRatio, xInputPicture1[0] * xRatio, yInputPicture1[0] * yRatio);

                backSurface.DrawPath(pen, graphPath);
                backSurface.DrawRectangle(pen, 10, 10, 19, 14);
                // Hit testing uses the last mouse point. A press picks the view to drag, and
                // a hover picks the view for the wheel. The index numbers 1 to 4 follow the order
                // of the quadrants: top-left, top-right, bottom-left, bottom-right.
                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIndex = 1;
                }
                else
                    if (graphPath.IsVisible(m_MousePoint))
                    {
                        m_ViewIdexForWheel = 1;
                    }

                // Quadrant 2 follows in red, 3 in chartreuse and 4 in blue. Where outlines
                // overlap, the later quadrant wins the hit test because it assigns last.
                graphPath.Reset();
                pen = new Pen(System.Drawing.Color.Red, 2);
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                {
                    graphPath.AddLine(xInputPicture2[i] * xRatio, yInputPicture2[i] * yRatio, xInputPicture2[i + 1] * xRatio, yInputPicture2[i + 1] * yRatio);
                }
                graphPath.AddLine(xInputPicture2[nbPointsPerSide * 4 - 1] * xRatio, yInputPicture2[nbPointsPerSide * 4 - 1] * yRatio, xInputPicture2[0] * xRatio, yInputPicture2[0] * yRatio);


                backSurface.DrawPath(pen, graphPath);
                backSurface.DrawRectangle(pen, 31, 10, 19, 14);
                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIndex = 2;
                }
                else
                    if (graphPath.IsVisible(m_MousePoint))
                    {
                        m_ViewIdexForWheel = 2;
                    }

                graphPath.Reset();
                pen = new Pen(System.Drawing.Color.Chartreuse, 2);
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                {
                    graphPath.AddLine(xInputPicture3[i] * xRatio, yInputPicture3[i] * yRatio, xInputPicture3[i + 1] * xRatio, yInputPicture3[i + 1] * yRatio);
                }
                graphPath.AddLine(xInputPicture3[nbPointsPerSide * 4 - 1] * xRatio, yInputPicture3[nbPointsPerSide * 4 - 1] * yRatio, xInputPicture3[0] * xRatio, yInputPicture3[0] * yRatio);

                backSurface.DrawPath(pen, graphPath);
                backSurface.DrawRectangle(pen, 10, 26, 19, 14);
                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIndex = 3;
                }
                else
                    if (graphPath.IsVisible(m_MousePoint))
                    {
                        m_ViewIdexForWheel = 3;
                    }

                graphPath.Reset();
                pen = new Pen(System.Drawing.Color.Blue, 2);
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                {
                    graphPath.AddLine(xInputPicture4[i] * xRatio, yInputPicture4[i] * yRatio, xInputPicture4[i + 1] * xRatio, yInputPicture4[i + 1] * yRatio);
                }
                graphPath.AddLine(xInputPicture4[nbPointsPerSide * 4 - 1] * xRatio, yInputPicture4[nbPointsPerSide * 4 - 1] * yRatio, xInputPicture4[0] * xRatio, yInputPicture4[0] * yRatio);

                backSurface.DrawPath(pen, graphPath);
                backSurface.DrawRectangle(pen, 31, 26, 19, 14);
                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIndex = 4;
                }
                else
                    if (graphPath.IsVisible(m_MousePoint))
                    {
                        m_ViewIdexForWheel = 4;
                    }
            }
            else if (camera.ViewType == eViewType.E_VTYPE_PERI)
            {
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                    graphPath.AddLine(xInputPicture1[i] * xRatio, yInputPicture1[i] * yRatio, xInputPicture1[i + 1] * xRatio, yInputPicture1[i + 1] * yRatio);
                graphPath.AddLine(xInputPicture1[nbPointsPerSide * 4 - 1] * xRatio, yInputPicture1[nbPointsPerSide * 4 - 1] * yRatio, xInputPicture1[0] * xRatio, yInputPicture1[0] * yRatio);

                backSurface.DrawPath(pen, graphPath);
                if (camera.CameraPosition != eCameraPosition.E_CPOS_WALL)
                {
                    backSurface.DrawRectangle(pen, 10, 10, 40, 14);
                    graphPath.Reset();
                    pen = new Pen(System.Drawing.Color.Red, 2);
                    for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                    {
                        graphPath.AddLine(xInputPicture2[i] * xRatio, yInputPicture2[i] * yRatio, xInputPicture2[i + 1] * xRatio, yInputPicture2[i + 1] * yRatio);
                    }
                    graphPath.AddLine(xInputPicture2[nbPointsPerSide * 4 - 1] * xRatio, yInputPicture2[nbPointsPerSide * 4 - 1] * yRatio, xInputPicture2[0] * xRatio, yInputPicture2[0] * yRatio);

                    backSurface.DrawPath(pen, graphPath);
                    backSurface.DrawRectangle(pen, 10, 26, 40, 14);

                    // Perimeter has no hover test, so wheel turns inside the panel target view 1
                    // here, as in PTZ.
                    m_ViewIdexForWheel = 1;
                }
                else
                {
                    backSurface.DrawRectangle(pen, 10, 10, 40, 30);
                }
            }
            // A single draw copies the back buffer to the panel window.
            using (Graphics graph = Graphics.FromHwnd(panelVideo.Handle))
                graph.DrawImage(backbuffer, 0, 0);
            backSurface.Dispose();
        }

        /// <summary>
        /// Redraws the stored frame on each tick, at the Timer's default interval because the
        /// designer sets none. It waits while changingMode is nonzero. On the first tick allowed to
        /// draw, it clears the wait cursor set by updateCtrlUI.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (changingMode > 0)
                return;

            if (!this.Visible)
                return;

            if (this.Cursor == Cursors.WaitCursor)
                this.Cursor = Cursors.Arrow;

            drawBitmap(this.bitmapBuff, bmWidth, bmHeight);
        }

        /// <summary>
        /// A user close only hides the form, so it can be shown again with its state intact. Any
        /// other close reason lets the form close and stops the timer.
        /// </summary>
        private void IMVCtrlForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                DebugView.Out("IMVCtrlForm_FormClosing Cancel = true >>>>>>>");
                this.Hide();
                return;
            }

            if (timer1.Enabled)
                timer1.Enabled = false;
        }

        /// <summary>
        /// Every position and view button follows the same steps. It ignores the click during a
        /// mode change or when that choice is already selected, sets the camera field, tells the
        /// active session, then refreshes the buttons, which restarts the two-frame wait. camera
        /// must be set before a click.
        /// </summary>
        private void btnWall_Click(object sender, EventArgs e)
        {
            if (changingMode > 0)
                return;
            if (camera.CameraPosition == eCameraPosition.E_CPOS_WALL)
                return;

            camera.CameraPosition = eCameraPosition.E_CPOS_WALL;

            if (m_bLiveMode)
            {
                if (liveOne != null)
                {
                    liveOne.setIMVChangePosition();
                }
            }
            else
            {
                if (searchOne != null)
                {
                    searchOne.setIMVChangePosition();
                }
            }
            updateCtrlUI();
        }

        private void btnGround_Click(object sender, EventArgs e)
        {
            if (changingMode > 0)
                return;

            if (camera.CameraPosition == eCameraPosition.E_CPOS_GROUND)
                return;

            camera.CameraPosition = eCameraPosition.E_CPOS_GROUND;

            if (m_bLiveMode)
            {
                if (liveOne != null)
                {
                    liveOne.setIMVChangePosition();
                }
            }
            else
            {
                if (searchOne != null)
                {
                    searchOne.setIMVChangePosition();
                }
            }
            updateCtrlUI();
        }

        private void btnCeiling_Click(object sender, EventArgs e)
        {
            if (changingMode > 0)
                return;
            if (camera.CameraPosition == eCameraPosition.E_CPOS_CEILING)
                return;

            camera.CameraPosition = eCameraPosition.E_CPOS_CEILING;

            if (m_bLiveMode)
            {
                if (liveOne != null)
                {
                    liveOne.setIMVChangePosition();
                }
            }
            else
            {
                if (searchOne != null)
                {
                    searchOne.setIMVChangePosition();
                }
            }
            updateCtrlUI();
        }

        /// <summary>
        /// View buttons notify the session with setIMVChangeMode rather than setIMVChangePosition.
        /// </summary>
        private void btnPtz_Click(object sender, EventArgs e)
        {
            if (changingMode > 0)
                return;
            if (camera.ViewType == eViewType.E_VTYPE_PTZ)
                return;

            camera.ViewType = eViewType.E_VTYPE_PTZ;
            if (m_bLiveMode)
            {
                if (liveOne != null)
                {
                    liveOne.setIMVChangeMode();
                }
            }
            else
            {
                if (searchOne != null)
                {
                    searchOne.setIMVChangeMode();
                }
            }
            updateCtrlUI();
        }

        private void btnQuad_Click(object sender, EventArgs e)
        {
            if (changingMode > 0)
                return;
            if (camera.ViewType == eViewType.E_VTYPE_QUAD)
                return;

            camera.ViewType = eViewType.E_VTYPE_QUAD;

            if (m_bLiveMode)
            {
                if (liveOne != null)
                {
                    liveOne.setIMVChangeMode();
                }
            }
            else
            {
                if (searchOne != null)
                {
                    searchOne.setIMVChangeMode();
                }
            }
            updateCtrlUI();
        }

        private void btnPerimeter_Click(object sender, EventArgs e)
        {
            if (changingMode > 0)
                return;
            if (camera.ViewType == eViewType.E_VTYPE_PERI)
                return;

            camera.ViewType = eViewType.E_VTYPE_PERI;

            if (m_bLiveMode)
            {
                if (liveOne != null)
                {
                    liveOne.setIMVChangeMode();
                }
            }
            else
            {
                if (searchOne != null)
                {
                    searchOne.setIMVChangeMode();
                }
            }
            updateCtrlUI();
        }

        /// <summary>
        /// Starts a drag. The point is stored and drawBitmap runs first, so its hit test picks
        /// m_ViewIndex from the pressed location before the session learns the button is down.
        /// </summary>
        private void panelVideo_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_MouseLDown = true;
                m_MousePoint = e.Location;

                drawBitmap(this.bitmapBuff, bmWidth, bmHeight);

                // In live mode the press is forwarded only when a view was picked. Search mode
                // forwards it regardless.
                if (m_bLiveMode)
                {
                    if (liveOne != null && m_ViewIndex > 0)
                    {
                        liveOne.setMosuseDown((true));
                    }
                }
                else
                {
                    if (searchOne != null)
                    {
                        searchOne.setMosuseDown((true));
                    }
                }
            }
        }

        /// <summary>
        /// While the left button is down, each move goes to the active session with the panel size
        /// and the dragged view. Otherwise the point is only stored for the next hover hit test.
        /// </summary>
        private void panelVideo_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_MouseLDown)
            {
                DebugView.Out(String.Format("panelVideo_MouseMove m_bLiveMode={0}, {1} {2}", m_bLiveMode, m_ViewIndex, e.Location));
                if (m_bLiveMode)
                {
                    if (liveOne != null && m_ViewIndex > 0)
                    {
                        liveOne.setMouseMoveIMV(e.Location, panelVideo.Width, panelVideo.Height, m_ViewIndex);
                    }
                }
                else
                {
                    if (searchOne != null && m_ViewIndex > 0)
                    {
                        searchOne.setMouseMoveIMV(e.Location, panelVideo.Width, panelVideo.Height, m_ViewIndex);
                    }
                }
            }
            else
            {
                m_MousePoint = e.Location;
            }
        }

        /// <summary>
        /// Ends a drag for the session and redraws. The session is released when any button comes
        /// up, but only the left button clears m_MouseLDown.
        /// </summary>
        private void panelVideo_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_MouseLDown = false;
            }
            if (m_bLiveMode)
            {
                if (liveOne != null)
                {
                    liveOne.setMosuseDown(false);
                }
            }
            else
            {
                if (searchOne != null)
                {
                    searchOne.setMosuseDown(false);
                }
            }
            drawBitmap(this.bitmapBuff, bmWidth, bmHeight);
            // Quad resets to 0, so the next press must land inside a quadrant outline to pick a
            // view. Every other mode, or a missing camera, drives view 1.
            if (camera == null || camera.ViewType != eViewType.E_VTYPE_QUAD)
                m_ViewIndex = 1;
            else
                m_ViewIndex = 0;
        }
        /// <summary>
        /// Reused across redraws for building and hit-testing outlines.
        /// </summary>
        private System.Drawing.Drawing2D.GraphicsPath graphPath = null;
        protected Bitmap backbuffer = null;

        /// <summary>
        /// The empty override skips painting the form background. The panel image comes only from
        /// drawBitmap.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

    }
}
