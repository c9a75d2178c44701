/*
 * Shows the camera's input frame in a top-most tool window, overlays the outline of each output
 * view, and lets the user switch the camera mounting position and view layout. Frames arrive
 * through setBitmapBuff into a fixed-size buffer, and a timer that runs only while the window is
 * visible passes that buffer to drawBitmap. drawBitmap maps the border of each output view back
 * into input-picture coordinates through the camera interface, draws the scaled frame and the
 * outlines on a back buffer, and copies it to the panel. The same outlines serve as hit-test
 * areas: a left press inside one picks the view that drags are sent to, and hovering picks the
 * view the wheel acts on. After a mode or position change, changingMode holds off clicks and
 * drawing for a few timer ticks or frames, and nowDrawing stops overlapping draws.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace NVRSearch
{
    public class IMVCtrlForm : Form
    {
        private IContainer components = null;
        private GroupBox groupBox1;
        private Button btnCeiling;
        private Button btnGround;
        private Button btnWall;
        private GroupBox groupBox2;
        private Button btnPerimeter;
        private Button btnQuad;
        private Button btnPtz;
        private Panel panelVideo;
        private Timer timer1;

        Bitmap outBm = null;
        Camera camera = null;
        /// <summary>
        /// Byte count of the last accepted frame (width * height * 3); it starts equal to
        /// bitmapBuff's length.
        /// </summary>
        int m_buffSize = 15116544;
        /// <summary>
        /// Latest frame copied in by setBitmapBuff; the timer and mouse handlers draw from this
        /// copy, not from the caller's array.
        /// </summary>
        byte[] bitmapBuff = new byte[15116544];
        SearchOne searchOne = null;
        int bmWidth = 0;
        int bmHeight = 0;
        /// <summary>
        /// Samples taken along each side of a view outline, so every outline array holds 4 * 16 =
        /// 64 points.
        /// </summary>
        int nbPointsPerSide = 16;

        /// <summary>
        /// Scratch pan/tilt per outline point, shared by all outlines and overwritten on each
        /// calculateQuadViewBorder call.
        /// </summary>
        float[] panSelection = null;
        float[] tiltSelection = null;
        /// <summary>
        /// Input-picture coordinates of view 1's outline. Sets 2 to 4 are filled only in quad mode,
        /// and set 2 also in perimeter mode when the camera is not wall-mounted.
        /// </summary>
        int[] xInputPicture1 = null;
        int[] yInputPicture1 = null;

        int[] xInputPicture2 = null;
        int[] yInputPicture2 = null;

        int[] xInputPicture3 = null;
        int[] yInputPicture3 = null;

        int[] xInputPicture4 = null;
        int[] yInputPicture4 = null;
        /// <summary>
        /// m_MousePoint follows the pointer only while the left button is up; a press freezes it at
        /// the press location for the hit test in drawBitmap.
        /// </summary>
        bool m_MouseLDown = false;
        Point m_MousePoint = new Point();
        /// <summary>
        /// m_ViewIndex is the view that drag moves are sent to, and 0 blocks them.
        /// m_ViewIdexForWheel is the view under the pointer that wheel steps are sent to.
        /// </summary>
        uint m_ViewIndex = 1;
        uint m_ViewIdexForWheel = 1;

        bool m_bLiveMode = true;

        /// <summary>
        /// Re-read from searchOne at the start of every calculateQuadViewBorder call.
        /// </summary>
        CydaVan.CameraInterface cameraInterface;
        /// <summary>
        /// Kept across draws and reset before each outline is built, so one path object serves for
        /// both drawing and hit testing.
        /// </summary>
        private GraphicsPath graphPath = null;

        /// <summary>
        /// The wheel handler is attached to the form, because wheel messages go to the focused
        /// control. That is why the form takes focus here, and why the handler must check whether
        /// the pointer is over the panel. Each outline array is sized 16 * 4 = 64.
        /// </summary>
        public IMVCtrlForm()
        {
            InitializeComponent();
            this.Focus();
            this.Select();
            this.MouseWheel += new MouseEventHandler(panelVideo_MouseWheel);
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
        /// Disposes the designer-created components, which include the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: sizes and positions come from the form's resources, the form stays on
        /// top as a fixed tool window, and each button's Tag names the state it selects.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(IMVCtrlForm));
            this.groupBox1 = new GroupBox();
            this.btnCeiling = new Button();
            this.btnGround = new Button();
            this.btnWall = new Button();
            this.groupBox2 = new GroupBox();
            this.btnPerimeter = new Button();
            this.btnQuad = new Button();
            this.btnPtz = new Button();
            this.panelVideo = new Panel();
            this.timer1 = new Timer(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnCeiling);
            this.groupBox1.Controls.Add(this.btnGround);
            this.groupBox1.Controls.Add(this.btnWall);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // btnCeiling
            // 
            resources.ApplyResources(this.btnCeiling, "btnCeiling");
            this.btnCeiling.Name = "btnCeiling";
            this.btnCeiling.Tag = "Ceiling";
            this.btnCeiling.UseVisualStyleBackColor = true;
            this.btnCeiling.Click += new EventHandler(this.btnCeiling_Click);
            // 
            // btnGround
            // 
            resources.ApplyResources(this.btnGround, "btnGround");
            this.btnGround.Name = "btnGround";
            this.btnGround.Tag = "Ground";
            this.btnGround.UseVisualStyleBackColor = true;
            this.btnGround.Click += new EventHandler(this.btnGround_Click);
            // 
            // btnWall
            // 
            resources.ApplyResources(this.btnWall, "btnWall");
            this.btnWall.Name = "btnWall";
            this.btnWall.Tag = "Wall";
            this.btnWall.UseVisualStyleBackColor = true;
            this.btnWall.Click += new EventHandler(this.btnWall_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnPerimeter);
            this.groupBox2.Controls.Add(this.btnQuad);
            this.groupBox2.Controls.Add(this.btnPtz);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // btnPerimeter
            // 
            resources.ApplyResources(this.btnPerimeter, "btnPerimeter");
            this.btnPerimeter.Name = "btnPerimeter";
            this.btnPerimeter.Tag = "Perimeter";
            this.btnPerimeter.UseVisualStyleBackColor = true;
            this.btnPerimeter.Click += new EventHandler(this.btnPerimeter_Click);
            // 
            // btnQuad
            // 
            resources.ApplyResources(this.btnQuad, "btnQuad");
            this.btnQuad.Name = "btnQuad";
            this.btnQuad.Tag = "Quad";
            this.btnQuad.UseVisualStyleBackColor = true;
            this.btnQuad.Click += new EventHandler(this.btnQuad_Click);
            // 
            // btnPtz
            // 
            resources.ApplyResources(this.btnPtz, "btnPtz");
            this.btnPtz.Name = "btnPtz";
            this.btnPtz.Tag = "Ptz";
            this.btnPtz.UseVisualStyleBackColor = true;
            this.btnPtz.Click += new EventHandler(this.btnPtz_Click);
            // 
            // panelVideo
            // 
            this.panelVideo.BackColor = Color.Black;
            resources.ApplyResources(this.panelVideo, "panelVideo");
            this.panelVideo.Name = "panelVideo";
            this.panelVideo.MouseMove += new MouseEventHandler(this.panelVideo_MouseMove);
            this.panelVideo.MouseDown += new MouseEventHandler(this.panelVideo_MouseDown);
            this.panelVideo.MouseUp += new MouseEventHandler(this.panelVideo_MouseUp);
            // 
            // timer1
            // 
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // IMVCtrlForm
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelVideo);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "IMVCtrlForm";
            this.TopMost = true;
            this.VisibleChanged += new EventHandler(this.IMVCtrlForm_VisibleChanged);
            this.FormClosing += new FormClosingEventHandler(this.IMVCtrlForm_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        void setLiveMode(bool bEnable)
        {
            m_bLiveMode = bEnable;
        }

        /// <summary>
        /// Fills xInputPicture/yInputPicture with 64 points that trace the border of the output
        /// rectangle (startX, startY, widthP, heightP) as it lands on the input picture. Each
        /// output point is turned into pan/tilt and then back into an input point. The arrays are
        /// left unchanged when no searchOne or camera interface is bound. If an exception occurs,
        /// it is logged and the arrays may be only partly updated.
        /// </summary>
        private void calculateQuadViewBorder(int startX, int startY, int widthP, int heightP, int[] xInputPicture, int[] yInputPicture)
        {
            if (searchOne == null)
                return;
            cameraInterface = searchOne.cameraInterface;
            if (cameraInterface == null)
                return;
            var nW = widthP;
            var nH = heightP;
            // The step is truncated to int at each use. For example, widthP 650 gives 40.625, so
            // the step is 40, the top samples run x = 0, 40, …, 600, and the right edge then jumps
            // to x = 649.
            var xDelta = (float) nW / (float) nbPointsPerSide;
            var yDelta = (float) nH / (float) nbPointsPerSide;
            try
            {
                // index runs from 0 to 63 across the four loops, which fill the top, right, bottom
                // and left sides in order, so the points form one continuous loop around the
                // rectangle.
                var index = 0;
                // Top edge, left to right, at y = startY.
                for (var w = 0; w < nbPointsPerSide; w++)
                {
                    unsafe
                    {
                        // Each fixed statement pins an array element so the pointer stays valid
                        // while the camera interface writes pan and tilt through it.
                        fixed (float* pan = &panSelection[index])
                        {
                            fixed (float* tilt = &tiltSelection[index])
                            {
                                cameraInterface.GetPositionFromOutputVideoPoint(startX + w * (int)xDelta, startY, pan, tilt);
                                fixed (int* x = &xInputPicture[index])
                                {
                                    fixed (int* y = &yInputPicture[index])
                                    {
                                        // Converts the pan/tilt just found into the matching point
                                        // of the input picture, written into the same index of the
                                        // caller's arrays.
                                        cameraInterface.GetInputVideoPointFromPosition(panSelection[index],
                                            tiltSelection[index],
                                            x, y);
                                    }
                                }
                            }
                        }
                    }
                    index++;
                }
                // Right edge, top to bottom, at the last column startX + nW - 1.
                for (var h = 0; h < nbPointsPerSide; h++)
                {
                    unsafe
                    {
                        fixed (float* pan = &panSelection[index])
                        {
                            fixed (float* tilt = &tiltSelection[index])
                            {
                                cameraInterface.GetPositionFromOutputVideoPoint(startX + nW - 1, startY + h * (int)yDelta, pan, tilt);
                                fixed (int* x = &xInputPicture[index])
                                {
                                    fixed (int* y = &yInputPicture[index])
                                    {
                                        cameraInterface.GetInputVideoPointFromPosition(panSelection[index],
                                            tiltSelection[index],
                                            x, y);
                                    }
                                }
                            }
                        }
                    }
                    index++;
                }
                // Bottom edge, right to left, on the last row, so the path keeps going around
                // instead of jumping back.
                for (var w = 0; w < nbPointsPerSide; w++)
                {
                    unsafe
                    {
                        fixed (float* pan = &panSelection[index])
                        {
                            fixed (float* tilt = &tiltSelection[index])
                            {
                                cameraInterface.GetPositionFromOutputVideoPoint(startX + nW - 1 - w * (int)xDelta, startY + nH - 1, pan, tilt);
                                fixed (int* x = &xInputPicture[index])
                                {
                                    fixed (int* y = &yInputPicture[index])
                                    {

                                        cameraInterface.GetInputVideoPointFromPosition(panSelection[index],
                                            tiltSelection[index],
                                            x, y);
                                    }
                                }
                            }
                        }
                    }
                    index++;
                }
                // Left edge, bottom to top; the drawing code then adds a closing segment from
                // point 63 back to point 0.
                for (var h = 0; h < nbPointsPerSide; h++)
                {
                    unsafe
                    {
                        fixed (float* pan = &panSelection[index])
                        {
                            fixed (float* tilt = &tiltSelection[index])
                            {
                                cameraInterface.GetPositionFromOutputVideoPoint(startX,
                                    (startY + nH - 1 - h * (int)yDelta), pan, tilt);
                                fixed (int* x = &xInputPicture[index])
                                {
                                    fixed (int* y = &yInputPicture[index])
                                    {
                                        cameraInterface.GetInputVideoPointFromPosition(panSelection[index],
                                            tiltSelection[index],
                                            x, y);
                                    }
                                }
                            }
                        }
                    }
                    index++;
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// ptScr is the event location offset by the form's Location. Over the panel, the wheel
        /// goes to the view picked by hover in drawBitmap; anywhere else, the offset point is
        /// passed on instead.
        /// </summary>
        void panelVideo_MouseWheel(object sender, MouseEventArgs e)
        {
            Point ptScr = new Point(e.X + this.Location.X, e.Y + this.Location.Y);
            if (searchOne != null && panelVideo.Bounds.Contains(e.Location))
            {
                searchOne.setMouseWheel(e.Delta, m_ViewIdexForWheel);
                return;
            }
            if (searchOne != null)
                searchOne.setMouseWheel(e.Delta, ptScr);
        }

        /// <summary>
        /// Binding a search object also pushes its camera into setCamera, which refreshes the
        /// buttons. Passing null unbinds the search object but keeps the current camera.
        /// </summary>
        public void setSearchOne(SearchOne one)
        {
            m_bLiveMode = false;
            searchOne = one;
            if (one != null)
                setCamera(one.m_csCamera);

        }

        /// <summary>
        /// Returns the bound camera's number, so a searchOne must be bound first.
        /// </summary>
        public int getSearchOne()
        {
            return searchOne.m_csCamera.No;
        }


        /// <summary>
        /// Ties the refresh timer to visibility, so hiding the window stops drawing.
        /// </summary>
        private void IMVCtrlForm_VisibleChanged(object sender, EventArgs e)
        {
            DebugView.Out("IMVCtrlForm_VisibleChanged " + this.Visible);
            timer1.Enabled = this.Visible;

        }

        /// <summary>
        /// Calls from other threads are re-run on the UI thread through a synchronous Invoke. A
        /// null camera is stored, but the buttons are not refreshed.
        /// </summary>
        public void setCamera(Camera c)
        {
            if (this.InvokeRequired)
            {
                SafeSetCamera d = new SafeSetCamera(setCamera);
                this.Invoke(d, new object[] { c });
                return;
            }
            camera = c;
            if (null != camera)
                updateCtrlUI();
        }

        /// <summary>
        /// Sets changingMode to 3, which makes the button handlers and timer drawing wait. The wait
        /// cursor shown here is cleared by timer1_Tick once the countdown ends. Skin images are
        /// loaded from the Skins folder under the main window's run path as on/off pairs that match
        /// the camera's position and view type. A position or view type outside the three handled
        /// values leaves those buttons as they were. A failed image load is logged and stops the
        /// remaining updates.
        /// </summary>
        public void updateCtrlUI()
        {
            changingMode = 3;
            this.Cursor = Cursors.WaitCursor;
            Camera m_CameraModel = camera;
            string m_skinPath = Program.mainWnd.RUN_PATH + "Skins\\";
            try
            {
                //Panomorph
                if (m_CameraModel.CameraPosition == eCameraPosition.E_CPOS_CEILING)      //Ceiling
                {
                    btnCeiling.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_ceiling_on.png");
                    btnGround.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_ground_off.png");
                    btnWall.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_wall_off.png");
                }
                else if (m_CameraModel.CameraPosition == eCameraPosition.E_CPOS_GROUND) //Ground
                {
                    btnCeiling.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_ceiling_off.png");
                    btnGround.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_ground_on.png");
                    btnWall.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_wall_off.png");
                }
                else if (m_CameraModel.CameraPosition == eCameraPosition.E_CPOS_WALL)//Wall
                {
                    btnCeiling.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_ceiling_off.png");
                    btnGround.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_ground_off.png");
                    btnWall.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_wall_on.png");
                }

                if (m_CameraModel.ViewType == eViewType.E_VTYPE_PTZ) //PTZ
                {
                    btnPtz.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_ptz_on.png");
                    btnQuad.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_quad_off.png");
                    btnPerimeter.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_perimeter_off.png");
                    // Giving focus to the active view button also marks it by keyboard focus.
                    btnPtz.Select();
                }
                else if (m_CameraModel.ViewType == eViewType.E_VTYPE_QUAD) //Quad
                {
                    btnPtz.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_ptz_off.png");
                    btnQuad.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_quad_on.png");
                    btnPerimeter.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_perimeter_off.png");
                    btnQuad.Select();
                }
                else if (m_CameraModel.ViewType == eViewType.E_VTYPE_PERI) //Stretch
                {
                    btnPtz.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_ptz_off.png");
                    btnQuad.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_quad_off.png");
                    btnPerimeter.BackgroundImage = Image.FromFile(m_skinPath + "panomorph_perimeter_on.png");
                    btnPerimeter.Select();
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Accepts a frame only when it has a nonzero size, fits bitmapBuff and the window is
        /// visible. For example, 640x480 needs 921600 bytes, and only that many bytes are copied,
        /// so buff must be at least that long. Each accepted frame also lowers changingMode, which
        /// shortens the wait after a mode change.
        /// </summary>
        public void setBitmapBuff(byte[] buff, int w, int h)
        {
            if (w == 0 || h == 0)
                return;
            if (w * h * 3 > bitmapBuff.Length || Visible == false)
                return;
            if (Visible == false)
                return;
            if (changingMode > 0)
                changingMode--;

            bmWidth = w;
            bmHeight = h;

            m_buffSize = w * h * 3;
            Array.Copy(buff, bitmapBuff, m_buffSize);
        }

        /// <summary>
        /// Draws one frame with view outlines onto the panel. The nowDrawing flag makes calls that
        /// arrive while a draw is running return at once, since the timer and both mouse handlers
        /// call this. w and h are the input frame size used for the bitmap, while the outlines are
        /// computed from searchOne's output buffer size.
        /// </summary>
        public void drawBitmap(byte[] buff, int w, int h)
        {
            if (w == 0 || h == 0 || nowDrawing)
                return;

            #region bitmap
            nowDrawing = true;
            int bitmapW = 0;
            int bitmapH = 0;
            if (searchOne != null)
            { 
                bitmapW = searchOne.imvOutputBuf.width;
                bitmapH = searchOne.imvOutputBuf.height;
            }
            // Without a bound search or with an empty output buffer, no outline can be computed,
            // so the frame is skipped and the guard is released.
            if (bitmapW == 0 || bitmapH == 0)
                { nowDrawing = false;
                return;
            }
             
            // Outline layout follows the view type. PTZ uses the whole output. Quad uses four
            // quarters; for example, 1280x960 gives 640x480 tiles at (0,0), (640,0), (0,480) and
            // (640,480). Perimeter uses two full-width halves stacked vertically, or a single
            // whole output when the camera is wall-mounted.
            if (camera.ViewType == eViewType.E_VTYPE_PTZ)
            {
                calculateQuadViewBorder(0, 0, bitmapW, bitmapH, xInputPicture1, yInputPicture1);
            }
            else if (camera.ViewType == eViewType.E_VTYPE_QUAD)
            {
                var widthP = bitmapW / 2;
                var heightP = bitmapH / 2;
                calculateQuadViewBorder(0, 0, widthP, heightP, xInputPicture1, yInputPicture1);
                calculateQuadViewBorder(widthP, 0, widthP, heightP, xInputPicture2, yInputPicture2);
                calculateQuadViewBorder(0, heightP, widthP, heightP, xInputPicture3, yInputPicture3);
                calculateQuadViewBorder(widthP, heightP, widthP, heightP, xInputPicture4, yInputPicture4);
            }
            else if (camera.ViewType == eViewType.E_VTYPE_PERI)
            {
                var widthP = bitmapW / 2;
                var heightP = bitmapH / 2;
                if (camera.CameraPosition != eCameraPosition.E_CPOS_WALL)
                {
                    calculateQuadViewBorder(0, 0, bitmapW, heightP, xInputPicture1, yInputPicture1);
                    calculateQuadViewBorder(0, heightP, bitmapW, heightP, xInputPicture2, yInputPicture2);
                }
                else
                {
                    calculateQuadViewBorder(0, 0, bitmapW, bitmapH, xInputPicture1, yInputPicture1);
                }
            }
            // Created once at the panel's size when first needed.
            if (backbuffer == null)
            {
                backbuffer = new Bitmap(panelVideo.Width, panelVideo.Height);
            }
            Graphics stream = Graphics.FromImage(backbuffer);

            // The bitmap is rebuilt only when the incoming frame size changes.
            if (outBm == null)
            {
                DebugView.Out(string.Format("Create IMV Bitmap {0}x{1}", w, h));
                outBm = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            else if (outBm.Width != w || outBm.Height != h)
            {
                DebugView.Out(string.Format("Create IMV Bitmap {0}x{1}", w, h));
                outBm = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }

            // Raw 24-bit pixel bytes from buff are copied straight into the locked bitmap memory.
            System.Drawing.Imaging.BitmapData bmpData = outBm.LockBits(new Rectangle(0, 0, outBm.Width, outBm.Height),
     System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Runtime.InteropServices.Marshal.Copy(buff, 0, bmpData.Scan0, bmpData.Width * bmpData.Height * 3);

            // Outline points are in input-picture pixels and must be scaled to the panel. For
            // example, a 640x480 panel showing a 1280x960 frame gives 0.5, so the input point
            // (800, 400) is drawn at (400, 200).
            float xScale = (float)panelVideo.Width / (float)outBm.Width;
            float yScale = (float)panelVideo.Height / (float)outBm.Height;
            outBm.UnlockBits(bmpData);
            stream.DrawImage(outBm, 0, 0, panelVideo.Width, panelVideo.Height);

            // View 1 is outlined in yellow; quad views 2, 3 and 4 use red, chartreuse and blue.
            Pen penPath = new Pen(Color.Yellow, 2.0f);
            if (graphPath == null)
            {
                graphPath = new GraphicsPath();
            }
            graphPath.Reset();

            if (camera.ViewType == eViewType.E_VTYPE_PTZ)
            {
                // Joins the 64 samples with 63 segments, then closes the loop from the last point
                // back to the first.
                for (int i = 0; i < (nbPointsPerSide * 4 - 1); i++)
                {
                    graphPath.AddLine(xInputPicture1[i] * xScale, yInputPicture1[i] * yScale, xInputPicture1[i + 1] * xScale, yInputPicture1[i + 1] * yScale);
                }
                graphPath.AddLine(xInputPicture1[nbPointsPerSide * 4 - 1] * xScale, yInputPicture1[nbPointsPerSide * 4 - 1] * yScale, xInputPicture1[0] * xScale, yInputPicture1[0] * yScale);
                stream.DrawPath(penPath, graphPath);

                // PTZ has a single view, so the wheel always targets view 1. The small rectangle
                // is a layout icon in the panel corner.
                m_ViewIdexForWheel = 1;
                stream.DrawRectangle(penPath, 10, 10, 40  , 30);
            }
            else if (camera.ViewType == eViewType.E_VTYPE_QUAD) //Quad
            {
                for (int i = 0; i < (nbPointsPerSide * 4 - 1); i++)
                {
                    graphPath.AddLine(xInputPicture1[i] * xScale, yInputPicture1[i] * yScale, xInputPicture1[i + 1] * xScale, yInputPicture1[i + 1] * yScale);
                }
                graphPath.AddLine(xInputPicture1[nbPointsPerSide * 4 - 1] * xScale, yInputPicture1[nbPointsPerSide * 4 - 1] * yScale, xInputPicture1[0] * xScale, yInputPicture1[0] * yScale);
                stream.DrawPath(penPath, graphPath);
                // In quad mode the corner icon is a 2x2 grid of 19x14 boxes, each drawn in its
                // view's color.
                stream.DrawRectangle(penPath, 10, 10, 19, 14);
                // Hit test in panel coordinates. While the button is down, the pointer picks the
                // drag view; otherwise it picks the wheel view. The views are tested in order 1 to
                // 4, so where outlines overlap, the highest-numbered one wins.
                if (graphPath.IsVisible(m_MousePoint))
                {
                    if (m_MouseLDown)
                        m_ViewIndex = 1;
                    else
                        m_ViewIdexForWheel = 1;
                }

                graphPath.Reset();
                penPath = new Pen(Color.Red, 2.0f);
                for (int i = 0; i < (nbPointsPerSide * 4 - 1); i++)
                {
                    graphPath.AddLine(xInputPicture2[i] * xScale, yInputPicture2[i] * yScale, xInputPicture2[i + 1] * xScale, yInputPicture2[i + 1] * yScale);
                }
                graphPath.AddLine(xInputPicture2[nbPointsPerSide * 4 - 1] * xScale, yInputPicture2[nbPointsPerSide * 4 - 1] * yScale, xInputPicture2[0] * xScale, yInputPicture2[0] * yScale);
                stream.DrawPath(penPath, graphPath);
                stream.DrawRectangle(penPath, 31, 10, 19, 14);
                // Uses the same press-or-hover rule for view 2; views 3 and 4 below repeat it.
                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                    m_ViewIndex = 2;
                else if (graphPath.IsVisible(m_MousePoint))
                    m_ViewIdexForWheel = 2;

                graphPath.Reset();
                penPath = new Pen(Color.Chartreuse, 2.0f);
                for (int i = 0; i < (nbPointsPerSide * 4 - 1); i++)
                {
                    graphPath.AddLine(xInputPicture3[i] * xScale, yInputPicture3[i] * yScale, xInputPicture3[i + 1] * xScale, yInputPicture3[i + 1] * yScale);
                }
                graphPath.AddLine(xInputPicture3[nbPointsPerSide * 4 - 1] * xScale, yInputPicture3[nbPointsPerSide * 4 - 1] * yScale, xInputPicture3[0] * xScale, yInputPicture3[0] * yScale);
                stream.DrawPath(penPath, graphPath);
                stream.DrawRectangle(penPath, 10, 26, 19, 14);
                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                    m_ViewIndex = 3;
                else if (graphPath.IsVisible(m_MousePoint))
                    m_ViewIdexForWheel = 3;

                graphPath.Reset();
                penPath = new Pen(Color.Blue, 2.0f);
                for (int i = 0; i < (nbPointsPerSide * 4 - 1); i++)
                {
                    graphPath.AddLine(xInputPicture4[i] * xScale, yInputPicture4[i] * yScale, xInputPicture4[i + 1] * xScale, yInputPicture4[i + 1] * yScale);
                }
                graphPath.AddLine(xInputPicture4[nbPointsPerSide * 4 - 1] * xScale, yInputPicture4[nbPointsPerSide * 4 - 1] * yScale, xInputPicture4[0] * xScale, yInputPicture4[0] * yScale);
                stream.DrawPath(penPath, graphPath);
                stream.DrawRectangle(penPath, 31, 26, 19, 14);
                if (m_MouseLDown && graphPath.IsVisible(m_MousePoint))
                    m_ViewIndex = 4;
                else if (graphPath.IsVisible(m_MousePoint))
                    m_ViewIdexForWheel = 4;
            }
            else if (camera.ViewType == eViewType.E_VTYPE_PERI) //Stretch
            {
                for (int i = 0; i < (nbPointsPerSide * 4 - 1); i++)
                {
                    graphPath.AddLine(xInputPicture1[i] * xScale, yInputPicture1[i] * yScale, xInputPicture1[i + 1] * xScale, yInputPicture1[i + 1] * yScale);
                }
                graphPath.AddLine(xInputPicture1[nbPointsPerSide * 4 - 1] * xScale, yInputPicture1[nbPointsPerSide * 4 - 1] * yScale, xInputPicture1[0] * xScale, yInputPicture1[0] * yScale);
                stream.DrawPath(penPath, graphPath);

                // Non-wall perimeter draws two stacked icon bars, yellow and red, to match the two
                // halves; wall-mounted perimeter draws one full icon.
                if (camera.CameraPosition != eCameraPosition.E_CPOS_WALL)
                {
                    stream.DrawRectangle(penPath, 10, 10, 40, 14);
                    
                    graphPath.Reset();
                    penPath = new Pen(Color.Red, 2.0f);
                    for (int i = 0; i < (nbPointsPerSide * 4 - 1); i++)
                    {
                        graphPath.AddLine(xInputPicture2[i] * xScale, yInputPicture2[i] * yScale, xInputPicture2[i + 1] * xScale, yInputPicture2[i + 1] * yScale);
                    }
                    graphPath.AddLine(xInputPicture2[nbPointsPerSide * 4 - 1] * xScale, yInputPicture2[nbPointsPerSide * 4 - 1] * yScale, xInputPicture2[0] * xScale, yInputPicture2[0] * yScale);
                    stream.DrawPath(penPath, graphPath);
                    stream.DrawRectangle(penPath, 10, 26, 40, 14);

                    // The wheel always targets view 1 here, whichever half the pointer is over.
                    m_ViewIdexForWheel = 1;
                }
                else
                {
                    stream.DrawRectangle(penPath, 10, 10, 40, 30);
                }
            }
            #endregion // bitmap
            // Copies the finished back buffer onto the panel's window handle directly, outside the
            // Paint cycle.
            Graphics Sx = Graphics.FromHwnd(panelVideo.Handle);
            Sx.DrawImage(backbuffer, 0, 0);
            Sx.Dispose();
            stream.Dispose();
            nowDrawing = false;
        }

        /// <summary>
        /// Re-entry guard for drawBitmap, set at the start of a draw and cleared at its end.
        /// </summary>
        volatile bool nowDrawing = false;
        /// <summary>
        /// Countdown set to 3 by updateCtrlUI and lowered by each timer tick and each accepted
        /// frame. While it is above zero, button clicks are ignored and timer drawing is skipped.
        /// </summary>
        int changingMode = 0;

        /// <summary>
        /// Used by setCamera to marshal itself onto the UI thread.
        /// </summary>
        private delegate void SafeSetCamera(Camera c);

        /// <summary>
        /// Each tick during the countdown only lowers it. After that, the first drawing tick
        /// restores the arrow cursor, and every tick redraws the last buffered frame.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (changingMode > 0)
            {
                changingMode--;
                return;
            }
            if (Visible == false)
                return;

            if (this.Cursor == Cursors.WaitCursor)
            {
                this.Cursor = Cursors.Arrow;
            }
            drawBitmap(bitmapBuff, bmWidth, bmHeight);
        }

        /// <summary>
        /// Off-screen image the frame and outlines are drawn on before being copied to the panel in
        /// one step.
        /// </summary>
        protected Bitmap backbuffer = null;

        /// <summary>
        /// A user close only hides the window, so the same instance can be shown again;
        /// VisibleChanged then stops the timer. Closes for any other reason turn the timer off and
        /// let the close go ahead.
        /// </summary>
        private void IMVCtrlForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                DebugView.Out("IMVCtrlForm_FormClosing Cancel = true >>>>>>>");
                Hide();
            }
            else
            {
                if (timer1.Enabled == true)
                {
                    timer1.Enabled = false;
                }
            }
        }

        #region Button's event
        /// <summary>
        /// Each of the six button handlers follows one pattern. It ignores the click during the
        /// changingMode countdown or when that state is already set, changes the camera model,
        /// tells searchOne, and refreshes the buttons, which restarts the countdown. Position
        /// buttons call setIMVChangePosition and view buttons call setIMVChangeMode. A camera must
        /// be set first.
        /// </summary>
        private void btnWall_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.CameraPosition == eCameraPosition.E_CPOS_WALL)
                return;
            camera.CameraPosition = eCameraPosition.E_CPOS_WALL;
            if (searchOne != null)
                searchOne.setIMVChangePosition();
            updateCtrlUI();
        }

        private void btnGround_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.CameraPosition == eCameraPosition.E_CPOS_GROUND)
                return;
            camera.CameraPosition = eCameraPosition.E_CPOS_GROUND;
            if (searchOne != null)
                searchOne.setIMVChangePosition();
            updateCtrlUI();
        }

        private void btnCeiling_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.CameraPosition == eCameraPosition.E_CPOS_CEILING)
                return;
            camera.CameraPosition = eCameraPosition.E_CPOS_CEILING;
            if (searchOne != null)
                searchOne.setIMVChangePosition();
            updateCtrlUI();
        }

        private void btnPtz_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.ViewType == eViewType.E_VTYPE_PTZ)
                return;
            camera.ViewType = eViewType.E_VTYPE_PTZ;
            if (searchOne != null)
                searchOne.setIMVChangeMode();
            updateCtrlUI();
        }

        private void btnQuad_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.ViewType == eViewType.E_VTYPE_QUAD)
                return;
            camera.ViewType = eViewType.E_VTYPE_QUAD;
            if (searchOne != null)
                searchOne.setIMVChangeMode();
            updateCtrlUI();
        }

        private void btnPerimeter_Click(object sender, EventArgs e)
        {
            if (changingMode > 0 || camera.ViewType == eViewType.E_VTYPE_PERI)
                return;
            camera.ViewType = eViewType.E_VTYPE_PERI;
            if (searchOne != null)
                searchOne.setIMVChangeMode();
            updateCtrlUI();
        }


        /// <summary>
        /// The press state and location are set before the immediate redraw, so the hit test in
        /// drawBitmap picks m_ViewIndex for this drag before searchOne is told the button is down.
        /// If a draw is already running, the redraw is skipped and the previous m_ViewIndex stays.
        /// </summary>
        void panelVideo_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_MouseLDown = true;
                m_MousePoint = e.Location;
                drawBitmap(bitmapBuff, bmWidth, bmHeight);
                if (searchOne != null)
                    searchOne.setMosuseDown(true);
            }
        }

        /// <summary>
        /// While dragging, the position is sent with the panel size so searchOne can scale it, for
        /// the view chosen on press. Index 0, a quad press outside every outline, sends nothing.
        /// </summary>
        void panelVideo_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_MouseLDown)
            {
                if (searchOne != null && m_ViewIndex > 0)
                {
                    searchOne.setMouseMoveIMV(e.Location, panelVideo.Width, panelVideo.Height, m_ViewIndex);
                }
            }
            else
            {
                m_MousePoint = e.Location;
            }
        }

        /// <summary>
        /// Redrawing after release lets hover pick the wheel view again. Quad mode resets the drag
        /// view to 0 so the next drag must start inside an outline; the other modes always drag
        /// view 1.
        /// </summary>
        void panelVideo_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_MouseLDown = false;
            }
            if (searchOne != null)
                searchOne.setMosuseDown(false);
            drawBitmap(bitmapBuff, bmWidth, bmHeight);
            if (camera.ViewType != eViewType.E_VTYPE_QUAD)
            {
                m_ViewIndex = 1;
            }
            else
                m_ViewIndex = 0;

        }
        #endregion

        /// <summary>
        /// Leaving this empty keeps the form from erasing its background, since drawBitmap paints
        /// the panel directly.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // No need, we are getting referesh only when graphics is changed
        }
    }
}
