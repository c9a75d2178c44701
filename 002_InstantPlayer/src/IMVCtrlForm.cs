/*
 * Shows the camera's input picture in panelVideo and outlines on it the area each current output
 * view covers, while buttons switch the camera's mounting position and view mode. Callers hand in
 * a SearchOne and a Camera, then push frames through setBitmapBuff; timer1, enabled only while the
 * form is visible, redraws the last stored frame through drawBitmap. drawBitmap maps the border of
 * each output view to pan/tilt and back into input-picture pixels through the camera interface,
 * scales those points to the panel and draws them as colored closed paths with a small legend.
 * Mouse presses, drags and the wheel are forwarded to SearchOne, and the view under the cursor is
 * chosen by hit-testing those paths. changingMode, set by updateCtrlUI, holds off redraws and
 * button clicks for a couple of ticks or frames after a change.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;
using CydaVan;
using System.Runtime.InteropServices;
using NVRClient;

namespace InstantPlayer
{
    public partial class IMVCtrlForm : Form
    {
        /// <summary>
        /// Byte count of the frame last stored by setBitmapBuff, w * h * 3 for 24-bit pixels; it
        /// starts at the full capacity.
        /// </summary>
        private int m_buffSize = 2592 * 1944 * 3;
        /// <summary>
        /// Frame store sized for the largest accepted frame, 2592 x 1944 at 3 bytes per pixel
        /// (15,116,544 bytes); setBitmapBuff drops anything larger.
        /// </summary>
        private byte[] bitmapBuff = new byte[2592 * 1944 * 3];
        /// <summary>
        /// 24bpp bitmap the frame is copied into before scaling; drawBitmap recreates it only when
        /// the frame size changes.
        /// </summary>
        private Bitmap outBm = null;
        private Camera camera = null;
        private SearchOne searchOne = null;
        private int bmWidth;
        private int bmHeight;
        /// <summary>
        /// Samples taken along each side of an output view border, so each outline has 16 * 4 = 64
        /// points.
        /// </summary>
        private int nbPointsPerSide = 16;
        /// <summary>
        /// Scratch pan/tilt values for one border, overwritten by every calculateQuadViewBorder
        /// call; only the input-picture arrays keep results.
        /// </summary>
        private float[] panSelection;
        private float[] tiltSelection;
        /// <summary>
        /// Border points in input-picture pixels for up to four views; arrays 1 to 4 follow the
        /// view numbering used by drawBitmap.
        /// </summary>
        private int[] xInputPicture1;
        private int[] yInputPicture1;
        private int[] xInputPicture2;
        private int[] yInputPicture2;
        private int[] xInputPicture3;
        private int[] yInputPicture3;
        private int[] xInputPicture4;
        private int[] yInputPicture4;
        /// <summary>
        /// True between a left press and its release in panelVideo; while set, moves are forwarded
        /// as drags instead of updating m_MousePoint.
        /// </summary>
        private bool m_MouseLDown = false;
        /// <summary>
        /// Panel-coordinate point hit-tested against the outlines; it holds the press point during
        /// a drag and the hover point otherwise.
        /// </summary>
        private Point m_MousePoint = new Point(0, 0);
        /// <summary>
        /// View that receives drag moves, 1 to 4; 0 means no quad view was hit, which stops
        /// panelVideo_MouseMove from forwarding.
        /// </summary>
        private UInt32 m_ViewIndex = 1;
        /// <summary>
        /// View that receives wheel steps inside the panel, set by drawBitmap from the mode or from
        /// the hovered quadrant.
        /// </summary>
        private UInt32 m_ViewIdexForWheel = 1;

        /// <summary>
        /// Refreshed from searchOne at the start of every calculateQuadViewBorder call.
        /// </summary>
        private CameraInterface cameraInterface = null;
        private GraphicsPath graphPath = null;
        /// <summary>
        /// Panel-sized off-screen image; everything is drawn here first and then copied to the
        /// panel in one DrawImage.
        /// </summary>
        protected Bitmap backbuffer = null;

        public IMVCtrlForm()
        {
            InitializeComponent();

            this.Focus();
            this.Select();

            // The wheel handler is attached to the form, not the panel, so its coordinates are
            // form client coordinates; panelVideo_MouseWheel compares them to panelVideo.Bounds,
            // which uses the same space because the panel is a direct child of the form.
            this.MouseWheel += new MouseEventHandler(this.panelVideo_MouseWheel);

            // One slot per sampled border point, 64 in all, for this and each of the arrays below.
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

        /// <summary>
        /// Samples the border of an output view rectangle clockwise and stores where each sample
        /// lands in the input picture. Each output pixel is turned into pan/tilt, then that
        /// pan/tilt into input pixels, with pointers into the arrays pinned by fixed for those
        /// calls. Example: widthP 960 gives stepX 60, so the top side samples x = startX + 0, 60,
        /// ..., 900; a step such as 62.5 is truncated to 62. If searchOne or its cameraInterface is
        /// null the arrays keep their previous values.
        /// </summary>
        private void calculateQuadViewBorder(int startX, int startY, int widthP, int heightP,
            int[] xInputPicture, int[] yInputPicture)
        {
            if (searchOne == null)
                return;

            cameraInterface = searchOne.cameraInterface;
            if (cameraInterface == null)
                return;

            float stepX = (float)widthP / (float)nbPointsPerSide;
            float stepY = (float)heightP / (float)nbPointsPerSide;

            // curIndex runs 0..63 across the four sides: top 0..15, right 16..31, bottom 32..47,
            // left 48..63, so consecutive entries form one continuous outline.
            int curIndex = 0;
            //! [0]:Top
            for (int i = 0; i < nbPointsPerSide; i++)
            {
                unsafe
                {
                    fixed (float* pPan = &(panSelection[curIndex]), pTilt = &(tiltSelection[curIndex]))
                    {
                        // Output pixel to pan/tilt, written into panSelection and tiltSelection at
                        // curIndex.
                        cameraInterface.GetPositionFromOutputVideoPoint(
                            startX + i * (int)stepX, startY,
                            pPan, pTilt);

                        fixed (int* pXPicture = &(xInputPicture[curIndex]), pYPicture = &(yInputPicture[curIndex]))
                        {
                            // That pan/tilt back to input-picture pixels, written into the
                            // caller's arrays at the same index.
                            cameraInterface.GetInputVideoPointFromPosition(panSelection[curIndex], tiltSelection[curIndex],
                                pXPicture, pYPicture);
                        }
                    }
                }
                curIndex++;
            }

            //! [1]:Right
            for (int i = 0; i < nbPointsPerSide; i++)
            {
                unsafe
                {
                    fixed (float* pPan = &(panSelection[curIndex]), pTilt = &(tiltSelection[curIndex]))
                    {
                        // The right side uses widthP - 1, the last pixel column of the view
                        // rectangle.
                        cameraInterface.GetPositionFromOutputVideoPoint(
                            startX + widthP - 1, startY + i * (int)stepY,
                            pPan, pTilt);

                        fixed (int* pXPicture = &(xInputPicture[curIndex]), pYPicture = &(yInputPicture[curIndex]))
                        {
                            cameraInterface.GetInputVideoPointFromPosition(panSelection[curIndex], tiltSelection[curIndex],
                                pXPicture, pYPicture);
                        }
                    }
                }
                curIndex++;
            }

            //! [2]:Bottom
            for (int i = 0; i < nbPointsPerSide; i++)
            {
                unsafe
                {
                    fixed (float* pPan = &(panSelection[curIndex]), pTilt = &(tiltSelection[curIndex]))
                    {
                        // The bottom runs right to left from the last column, keeping the
                        // clockwise order that drawBitmap joins point to point.
                        cameraInterface.GetPositionFromOutputVideoPoint(
                            startX + widthP - 1 - i * (int)stepX, startY + heightP - 1,
                            pPan, pTilt);

                        fixed (int* pXPicture = &(xInputPicture[curIndex]), pYPicture = &(yInputPicture[curIndex]))
                        {
                            cameraInterface.GetInputVideoPointFromPosition(panSelection[curIndex], tiltSelection[curIndex],
                                pXPicture, pYPicture);
                        }
                    }
                }
                curIndex++;
            }

            //! [3]:Left
            for (int i = 0; i < nbPointsPerSide; i++)
            {
                unsafe
                {
                    fixed (float* pPan = &(panSelection[curIndex]), pTilt = &(tiltSelection[curIndex]))
                    {
                        // The left side runs bottom to top and ends one step short of the top-left
                        // start, which drawBitmap closes back to index 0.
                        cameraInterface.GetPositionFromOutputVideoPoint(
                            startX, startY + heightP - 1 - i * (int)stepY,
                            pPan, pTilt);

                        fixed (int* pXPicture = &(xInputPicture[curIndex]), pYPicture = &(yInputPicture[curIndex]))
                        {
                            cameraInterface.GetInputVideoPointFromPosition(panSelection[curIndex], tiltSelection[curIndex],
                                pXPicture, pYPicture);
                        }
                    }
                }
                curIndex++;
            }
        }

        /// <summary>
        /// Inside the panel the wheel goes to the view picked by m_ViewIdexForWheel; outside it,
        /// the cursor point offset by the form's Location is passed instead.
        /// </summary>
        private void panelVideo_MouseWheel(object sender, MouseEventArgs e)
        {
            Point m_mousePointPace = new Point(e.X + this.Location.X, e.Y + this.Location.Y);

            if (this.searchOne == null) return;
            if (this.panelVideo.Bounds.Contains(e.Location))
            {
                this.searchOne.setMouseWheel(e.Delta, m_ViewIdexForWheel);
            }
            else
            {
                if (this.searchOne != null)
                {
                    this.searchOne.setMouseWheel(e.Delta, m_mousePointPace);
                }
            }
        }

        /// <summary>
        /// Must be called before frames can be drawn: without it drawBitmap finds no output size
        /// and returns.
        /// </summary>
        public void setSearchOne(SearchOne one)
        {
            this.searchOne = one;
        }

        /// <summary>
        /// Returns the number of the camera held by the assigned SearchOne, not the object itself;
        /// searchOne must be set or this throws NullReferenceException.
        /// </summary>
        public int getSearchOne()
        {
            return this.searchOne.camera.No;
        }

        private void IMVCtrlForm_VisibleChanged(object sender, EventArgs e)
        {
            DebugView.Out(String.Format("IMVCtrlForm_VisibleChanged {0}", this.Visible));
            // timer1 runs only while the form is shown; at the default 100 ms interval it redraws
            // the stored frame about ten times a second.
            timer1.Enabled = this.Visible;
        }

        /// <summary>
        /// Can be called from any thread: off the UI thread it re-invokes itself synchronously
        /// through Invoke, so the field write and the UI update happen on the form's thread.
        /// </summary>
        public void setCamera(Camera c)
        {
            if (this.InvokeRequired)
            {
                SafeSetCamera ssc = new SafeSetCamera(setCamera);
                this.Invoke(ssc, new object[] { c });
            }
            else
            {
                this.camera = c;
                if (camera != null)
                {
                    updateCtrlUI();
                }
            }
        }

        /// <summary>
        /// Sets each button's image to its on or off skin for the camera's position and view type
        /// and selects the active view button. It also sets changingMode to 2 and shows the wait
        /// cursor; timer1_Tick restores the arrow once the counter has run out. Requires camera to
        /// be non-null; a failed image load is only logged, and the images after it stay unchanged.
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
                    btnCeiling.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_ceiling_on.png");
                    btnGround.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_ground_off.png");
                    btnWall.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_wall_off.png");
                }
                else if (c.CameraPosition == eCameraPosition.E_CPOS_GROUND)
                {
                    btnCeiling.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_ceiling_off.png");
                    btnGround.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_ground_on.png");
                    btnWall.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_wall_off.png");
                }
                else if (c.CameraPosition == eCameraPosition.E_CPOS_WALL)
                {
                    btnCeiling.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_ceiling_off.png");
                    btnGround.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_ground_off.png");
                    btnWall.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_wall_on.png");
                }

                if (c.ViewType == eViewType.E_VTYPE_PTZ)
                {
                    btnPtz.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_ptz_on.png");
                    btnQuad.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_quad_off.png");
                    btnPerimeter.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_perimeter_off.png");
                    btnPtz.Select();
                }
                else if (c.ViewType == eViewType.E_VTYPE_QUAD)
                {
                    btnPtz.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_ptz_off.png");
                    btnQuad.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_quad_on.png");
                    btnPerimeter.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_perimeter_off.png");
                    btnQuad.Select();
                }
                else if (c.ViewType == eViewType.E_VTYPE_PERI)
                {
                    btnPtz.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_ptz_off.png");
                    btnQuad.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_quad_off.png");
                    btnPerimeter.BackgroundImage = Image.FromFile(Program.mainWnd.SKINSPATH + "panomorph_perimeter_on.png");
                    btnPerimeter.Select();
                }
            }
            catch (Exception e)
            {
                DebugView.Out(e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// Stores a frame for the next timer redraw. Frames with a zero side, larger than the 2592
        /// x 1944 store, or arriving while the form is hidden are dropped; buff must hold at least
        /// w * h * 3 bytes. Each accepted frame also counts down changingMode, so frames and timer
        /// ticks both end the hold after a mode change.
        /// </summary>
        public void setBitmapBuff(byte[] buff, int w, int h)
        {
            if (w == 0 || h == 0)
                return;

            if (w * h * 3 > bitmapBuff.Length)
                return;

            if (!this.Visible)
            {
                return;
            }

            if (changingMode > 0)
            {
                changingMode--;
            }
            bmWidth = w;
            bmHeight = h;
            m_buffSize = w * h * 3;
            Array.Copy(buff, this.bitmapBuff, m_buffSize);
        }

        /// <summary>
        /// Redraws the panel from a 24bpp frame of w x h pixels: computes the outlines for the
        /// current view type, paints the scaled frame and colored outlines into backbuffer, and
        /// copies the result to the panel. It returns early on a zero frame size or when searchOne
        /// is null or reports a zero output size; camera must be set. In quad mode it also
        /// hit-tests m_MousePoint to choose m_ViewIndex on a press and m_ViewIdexForWheel on hover.
        /// </summary>
        public void drawBitmap(byte[] buff, int w, int h)
        {
            if (w == 0 || h == 0)
                return;

            int videoW = 0;
            int videoH = 0;
            if (searchOne != null)
            {
                videoW = (int)searchOne.imvOutputBuf.width;
                videoH = (int)searchOne.imvOutputBuf.height;
            }

            if (videoW == 0 || videoH == 0)
                return;

            // The outlines are recomputed on every redraw from the camera interface's current
            // mapping.
            if (this.camera.ViewType == eViewType.E_VTYPE_PTZ)
            {
                calculateQuadViewBorder(0, 0, videoW, videoH, xInputPicture1, yInputPicture1);
            }
            else if (camera.ViewType == eViewType.E_VTYPE_QUAD)
            {
                // Quad splits the output into four equal quadrants, e.g. 1920 x 1080 gives 960 x
                // 540 each, numbered 1 top-left, 2 top-right, 3 bottom-left, 4 bottom-right.
                int split1 = videoW / 2;
                int split2 = videoH / 2;
                calculateQuadViewBorder(0, 0, split1, split2, xInputPicture1, yInputPicture1);

                calculateQuadViewBorder(split1, 0, split1, split2, xInputPicture2, yInputPicture2);

                calculateQuadViewBorder(0, split2, split1, split2, xInputPicture3, yInputPicture3);

                calculateQuadViewBorder(split1, split2, split1, split2, xInputPicture4, yInputPicture4);
            }
            else if (camera.ViewType == eViewType.E_VTYPE_PERI)
            {
                // Perimeter off the wall position has two stacked halves of the output; on the
                // wall it is one full-size view.
                int split2 = videoH / 2;
                if (this.camera.CameraPosition != eCameraPosition.E_CPOS_WALL)
                {
                    calculateQuadViewBorder(0, 0, videoW, split2, xInputPicture1, yInputPicture1);
                    calculateQuadViewBorder(0, split2, videoW, split2, xInputPicture2, yInputPicture2);
                }
                else
                {
                    calculateQuadViewBorder(0, 0, videoW, videoH, xInputPicture1, yInputPicture1);
                }
            }

            if (backbuffer == null)
            {
                backbuffer = new Bitmap(panelVideo.Width, panelVideo.Height);
            }
            Graphics gr = Graphics.FromImage(backbuffer);

            // Recreated only when the frame size changes, so frames of a steady size reuse one
            // bitmap.
            if (outBm == null)
            {
                DebugView.Out(String.Format("Create IMV Bitmap {0}x{1}", w, h));
                outBm = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            }
            else if (outBm.Width != w || outBm.Height != h)
            {
                DebugView.Out(String.Format("Create IMV Bitmap {0}x{1}", w, h));
                outBm = new Bitmap(w, h, PixelFormat.Format24bppRgb);
            }

            BitmapData bitmapData = outBm.LockBits(new System.Drawing.Rectangle(0, 0, outBm.Width, outBm.Height),
                           System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // Copies exactly Width * Height * 3 bytes from buff into the locked pixels, starting
            // at Scan0.
            Marshal.Copy(buff, 0, bitmapData.Scan0, bitmapData.Width * bitmapData.Height * 3);

            // Scale from input pixels to panel pixels; e.g. a 1280 x 960 frame on the 532 x 422
            // panel gives about 0.416 x 0.440, so input point (640, 480) lands at (266, 211).
            float ScaleConvertPointX = (float)panelVideo.Width / outBm.Width;
            float ScaleConvertPointY = (float)panelVideo.Height / outBm.Height;

            outBm.UnlockBits(bitmapData);
            gr.DrawImage(outBm, 0, 0, panelVideo.Width, panelVideo.Height);

            Pen yellowPen = new Pen(Color.Yellow, 2);
            if (graphPath == null)
            {
                graphPath = new GraphicsPath();
            }

            // graphPath is reused for every outline: it is Reset before each one, then gets 63
            // segments between consecutive points plus one closing segment back to point 0.
            graphPath.Reset();
            if (this.camera.ViewType == eViewType.E_VTYPE_PTZ)
            {
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                {
                    graphPath.AddLine(xInputPicture1[i] * ScaleConvertPointX, yInputPicture1[i] * ScaleConvertPointY,
                        xInputPicture1[i + 1] * ScaleConvertPointX, yInputPicture1[i + 1] * ScaleConvertPointY);
                }
                graphPath.AddLine(xInputPicture1[nbPointsPerSide * 4 - 1] * ScaleConvertPointX, yInputPicture1[nbPointsPerSide * 4 - 1] * ScaleConvertPointY,
                      xInputPicture1[0] * ScaleConvertPointX, yInputPicture1[0] * ScaleConvertPointY);

                gr.DrawPath(yellowPen, graphPath);

                // PTZ has one view, so the wheel always targets view 1.
                m_ViewIdexForWheel = 1;

                // Legend in the top-left corner: one box for a single view, four small boxes
                // placed like the quadrants, or two bars for the perimeter halves, each in its
                // outline's color.
                gr.DrawRectangle(yellowPen, 10, 10, 40, 30);
            }
            else if (camera.ViewType == eViewType.E_VTYPE_QUAD)
            {
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                {
                    graphPath.AddLine(xInputPicture1[i] * ScaleConvertPointX, yInputPicture1[i] * ScaleConvertPointY,
                        xInputPicture1[i + 1] * ScaleConvertPointX, yInputPicture1[i + 1] * ScaleConvertPointY);
                }
                graphPath.AddLine(xInputPicture1[nbPointsPerSide * 4 - 1] * ScaleConvertPointX, yInputPicture1[nbPointsPerSide * 4 - 1] * ScaleConvertPointY,
                      xInputPicture1[0] * ScaleConvertPointX, yInputPicture1[0] * ScaleConvertPointY);

                gr.DrawPath(yellowPen, graphPath);

                gr.DrawRectangle(yellowPen, 10, 10, 19, 14);

                // A press inside an outline picks the view to drag (m_ViewIndex), while hovering
                // picks the view for the wheel.
                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIndex = 1;
                }
                else if (graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIdexForWheel = 1;
                }

                graphPath.Reset();

                Pen redPen = new Pen(Color.Red, 2);
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                {
                    graphPath.AddLine(xInputPicture2[i] * ScaleConvertPointX, yInputPicture2[i] * ScaleConvertPointY,
                        xInputPicture2[i + 1] * ScaleConvertPointX, yInputPicture2[i + 1] * ScaleConvertPointY);
                }
                graphPath.AddLine(xInputPicture2[nbPointsPerSide * 4 - 1] * ScaleConvertPointX, yInputPicture2[nbPointsPerSide * 4 - 1] * ScaleConvertPointY,
                      xInputPicture2[0] * ScaleConvertPointX, yInputPicture2[0] * ScaleConvertPointY);

                gr.DrawPath(redPen, graphPath);

                gr.DrawRectangle(redPen, 31, 10, 19, 14);

                // Outlines are tested in order 1 to 4, so where two overlap the later one wins.
                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIndex = 2;
                }
                else if (graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIdexForWheel = 2;
                }

                graphPath.Reset();

                Pen chartreusePen = new Pen(Color.Chartreuse, 2);
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                {
                    graphPath.AddLine(xInputPicture3[i] * ScaleConvertPointX, yInputPicture3[i] * ScaleConvertPointY,
                        xInputPicture3[i + 1] * ScaleConvertPointX, yInputPicture3[i + 1] * ScaleConvertPointY);
                }
                graphPath.AddLine(xInputPicture3[nbPointsPerSide * 4 - 1] * ScaleConvertPointX, yInputPicture3[nbPointsPerSide * 4 - 1] * ScaleConvertPointY,
                      xInputPicture3[0] * ScaleConvertPointX, yInputPicture3[0] * ScaleConvertPointY);

                gr.DrawPath(chartreusePen, graphPath);

                gr.DrawRectangle(chartreusePen, 10, 26, 19, 14);

                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIndex = 3;
                }
                else if (graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIdexForWheel = 3;
                }

                graphPath.Reset();

                Pen bluePen = new Pen(Color.Blue, 2);
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                {
                    graphPath.AddLine(xInputPicture4[i] * ScaleConvertPointX, yInputPicture4[i] * ScaleConvertPointY,
                        xInputPicture4[i + 1] * ScaleConvertPointX, yInputPicture4[i + 1] * ScaleConvertPointY);
                }
                graphPath.AddLine(xInputPicture4[nbPointsPerSide * 4 - 1] * ScaleConvertPointX, yInputPicture4[nbPointsPerSide * 4 - 1] * ScaleConvertPointY,
                      xInputPicture4[0] * ScaleConvertPointX, yInputPicture4[0] * ScaleConvertPointY);

                gr.DrawPath(bluePen, graphPath);

                gr.DrawRectangle(bluePen, 31, 26, 19, 14);

                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIndex = 4;
                }
                else if (graphPath.IsVisible(m_MousePoint))
                {
                    m_ViewIdexForWheel = 4;
                }
            }
            else if (camera.ViewType == eViewType.E_VTYPE_PERI)
            {
                for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                {
                    graphPath.AddLine(xInputPicture1[i] * ScaleConvertPointX, yInputPicture1[i] * ScaleConvertPointY,
                        xInputPicture1[i + 1] * ScaleConvertPointX, yInputPicture1[i + 1] * ScaleConvertPointY);
                }
                graphPath.AddLine(xInputPicture1[nbPointsPerSide * 4 - 1] * ScaleConvertPointX, yInputPicture1[nbPointsPerSide * 4 - 1] * ScaleConvertPointY,
                      xInputPicture1[0] * ScaleConvertPointX, yInputPicture1[0] * ScaleConvertPointY);

                gr.DrawPath(yellowPen, graphPath);

                if (this.camera.CameraPosition != eCameraPosition.E_CPOS_WALL)
                {
                    gr.DrawRectangle(yellowPen, 10, 10, 40, 14);

                    graphPath.Reset();
                    Pen redPen = new Pen(Color.Red, 2);
                    for (int i = 0; i < nbPointsPerSide * 4 - 1; i++)
                    {
                        graphPath.AddLine(xInputPicture2[i] * ScaleConvertPointX, yInputPicture2[i] * ScaleConvertPointY,
                            xInputPicture2[i + 1] * ScaleConvertPointX, yInputPicture2[i + 1] * ScaleConvertPointY);
                    }
                    graphPath.AddLine(xInputPicture2[nbPointsPerSide * 4 - 1] * ScaleConvertPointX, yInputPicture2[nbPointsPerSide * 4 - 1] * ScaleConvertPointY,
                          xInputPicture2[0] * ScaleConvertPointX, yInputPicture2[0] * ScaleConvertPointY);

                    gr.DrawPath(redPen, graphPath);

                    gr.DrawRectangle(redPen, 10, 26, 40, 14);

                    // Both perimeter halves share wheel target 1; no hover test is done in this
                    // mode.
                    m_ViewIdexForWheel = 1;
                }
                else
                {
                    gr.DrawRectangle(yellowPen, 10, 10, 40, 30);
                }
            }

            // Copies the finished backbuffer straight onto the panel's window instead of waiting
            // for a Paint event.
            Graphics grpVideo = Graphics.FromHwnd(this.panelVideo.Handle);
            grpVideo.DrawImage(backbuffer, 0, 0);
            grpVideo.Dispose();
            gr.Dispose();
        }

        /// <summary>
        /// Countdown that holds off redraws and button clicks after updateCtrlUI sets it to 2; each
        /// timer tick and each accepted frame lowers it by one.
        /// </summary>
        private int changingMode = 0;

        /// <summary>
        /// With changingMode at 2 and no frames arriving, the first tick drops it to 1 and the
        /// second to 0, both without drawing; the third tick restores the arrow cursor and redraws.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (changingMode > 0)
            {
                changingMode--;
                return;
            }

            if (!this.Visible)
            {
                return;
            }

            if (this.Cursor == Cursors.WaitCursor)
                this.Cursor = Cursors.Arrow;

            drawBitmap(bitmapBuff, bmWidth, bmHeight);
        }

        /// <summary>
        /// Left empty so the form skips filling its background before painting.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// A user close only hides the form, keeping it and its state for the next show; hiding
        /// turns timer1 off through VisibleChanged. Other close reasons let the form close and stop
        /// the timer first.
        /// </summary>
        private void IMVCtrlForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                DebugView.Out("IMVCtrlForm_FormClosing Cancel = true >>>>>>>");
                this.Hide();
            }
            else
            {
                if (timer1.Enabled)
                {
                    timer1.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Each position and view button handler ignores clicks while changingMode is running or
        /// when the choice is already active, then updates camera, tells searchOne about the change
        /// and refreshes the buttons, which restarts the hold. camera must be set.
        /// </summary>
        private void btnWall_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.CameraPosition == eCameraPosition.E_CPOS_WALL)
                return;
            camera.CameraPosition = eCameraPosition.E_CPOS_WALL;
            if (searchOne != null)
            {
                searchOne.setIMVChangePosition();
            }
            updateCtrlUI();
        }

        private void btnGround_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.CameraPosition == eCameraPosition.E_CPOS_GROUND)
                return;
            camera.CameraPosition = eCameraPosition.E_CPOS_GROUND;
            if (searchOne != null)
            {
                searchOne.setIMVChangePosition();
            }
            updateCtrlUI();
        }

        private void btnCeiling_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.CameraPosition == eCameraPosition.E_CPOS_CEILING)
                return;
            camera.CameraPosition = eCameraPosition.E_CPOS_CEILING;
            if (searchOne != null)
            {
                searchOne.setIMVChangePosition();
            }
            updateCtrlUI();
        }

        /// <summary>
        /// View-mode buttons call setIMVChangeMode, while the position buttons above call
        /// setIMVChangePosition.
        /// </summary>
        private void btnPtz_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.ViewType == eViewType.E_VTYPE_PTZ)
                return;
            camera.ViewType = eViewType.E_VTYPE_PTZ;
            if (searchOne != null)
            {
                searchOne.setIMVChangeMode();
            }
            updateCtrlUI();
        }

        private void btnQuad_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.ViewType == eViewType.E_VTYPE_QUAD)
                return;
            camera.ViewType = eViewType.E_VTYPE_QUAD;
            if (searchOne != null)
            {
                searchOne.setIMVChangeMode();
            }
            updateCtrlUI();
        }

        private void btnPerimeter_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.ViewType == eViewType.E_VTYPE_PERI)
                return;
            camera.ViewType = eViewType.E_VTYPE_PERI;
            if (searchOne != null)
            {
                searchOne.setIMVChangeMode();
            }
            updateCtrlUI();
        }

        /// <summary>
        /// The redraw runs with m_MouseLDown set, so in quad mode the outline under the press
        /// decides m_ViewIndex before any drag is forwarded.
        /// </summary>
        private void panelVideo_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_MouseLDown = true;
                m_MousePoint = e.Location;
                drawBitmap(bitmapBuff, bmWidth, bmHeight);
                if (searchOne != null)
                {
                    searchOne.setMosuseDown(true);
                }
            }
        }

        /// <summary>
        /// While the button is held, moves go to searchOne with the panel size and the chosen view;
        /// otherwise they only record the hover point for the next redraw's hit test.
        /// </summary>
        private void panelVideo_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_MouseLDown)
            {
                DebugView.Out(String.Format("panelVideo_MouseMove m_bLiveMode={0},  {1}", m_ViewIndex, e.Location));

                if (searchOne != null && m_ViewIndex > 0)
                {
                    searchOne.setMouseMoveIMV(e.Location, this.panelVideo.Width, this.panelVideo.Height, m_ViewIndex);
                }
            }
            else
            {
                m_MousePoint = e.Location;
            }
        }

        /// <summary>
        /// Release redraws, then resets m_ViewIndex: 1 for single-view modes, 0 in quad so the next
        /// drag needs a press inside a quadrant outline. searchOne is told of the release for any
        /// button.
        /// </summary>
        private void panelVideo_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_MouseLDown = false;
            }
            if (searchOne != null)
            {
                searchOne.setMosuseDown(false);
            }
            drawBitmap(bitmapBuff, bmWidth, bmHeight);
            if (camera.ViewType != eViewType.E_VTYPE_QUAD)
                m_ViewIndex = 1;
            else
                m_ViewIndex = 0;
        }

        private void IMVCtrlForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Matches setCamera's signature so setCamera can pass itself to Invoke.
        /// </summary>
        private delegate void SafeSetCamera(Camera c);
    }
}
