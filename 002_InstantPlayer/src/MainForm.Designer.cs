namespace InstantPlayer
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbServerIP = new System.Windows.Forms.Label();
            this.btnExpand = new System.Windows.Forms.Button();
            this.lbCameraSelect = new System.Windows.Forms.Label();
            this.cbCameraList = new System.Windows.Forms.ComboBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.timeBar1 = new TimeBarUserControl.TimeBar();
            this.btnPrint = new System.Windows.Forms.Button();
            this.btnAVI = new System.Windows.Forms.Button();
            this.btnBookmark = new System.Windows.Forms.Button();
            this.btnCapture = new System.Windows.Forms.Button();
            this.btnFast = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnBackPlay = new System.Windows.Forms.Button();
            this.btnPlay = new System.Windows.Forms.Button();
            this.btnSlow = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.monthCalendar1 = new Pabo.Calendar.MonthCalendar();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.btnBookmarkGo = new System.Windows.Forms.Button();
            this.lvBookMark = new System.Windows.Forms.ListView();
            this.colHBookMarkComment = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colHCamera = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colHBookMarkTime = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.contextMenuBookmark = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmGo = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmDel = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmDeleteAll = new System.Windows.Forms.ToolStripMenuItem();
            this.btnBookmarkDel = new System.Windows.Forms.Button();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.cbEventEnd = new System.Windows.Forms.ComboBox();
            this.cbEventStart = new System.Windows.Forms.ComboBox();
            this.lbHourRange = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lbEventCounts = new System.Windows.Forms.Label();
            this.dtpEvent = new System.Windows.Forms.DateTimePicker();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnReload = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.skinningManager1 = new SkinFramework.SkinningManager();
            this.listBoxEvent = new GListBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.contextMenuBookmark.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            this.splitContainer1.Panel1.Controls.Add(this.panel2);
            this.splitContainer1.Panel1MinSize = 510;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Size = new System.Drawing.Size(868, 625);
            this.splitContainer1.SplitterDistance = 519;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.Resize += new System.EventHandler(this.splitContainer1_Resize);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(20)))), ((int)(((byte)(20)))), ((int)(((byte)(20)))));
            this.panel1.Controls.Add(this.lbServerIP);
            this.panel1.Controls.Add(this.btnExpand);
            this.panel1.Controls.Add(this.lbCameraSelect);
            this.panel1.Controls.Add(this.cbCameraList);
            this.panel1.Location = new System.Drawing.Point(6, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(510, 26);
            this.panel1.TabIndex = 2;
            // 
            // lbServerIP
            // 
            this.lbServerIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbServerIP.AutoSize = true;
            this.lbServerIP.BackColor = System.Drawing.Color.Transparent;
            this.lbServerIP.ForeColor = System.Drawing.Color.White;
            this.lbServerIP.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbServerIP.Location = new System.Drawing.Point(354, 7);
            this.lbServerIP.Name = "lbServerIP";
            this.lbServerIP.Size = new System.Drawing.Size(120, 12);
            this.lbServerIP.TabIndex = 2;
            this.lbServerIP.Text = "           Server IP:    ";
            this.lbServerIP.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnExpand
            // 
            this.btnExpand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExpand.BackColor = System.Drawing.SystemColors.Control;
            this.btnExpand.Font = new System.Drawing.Font("Gulim", 8.25F);
            this.btnExpand.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnExpand.Location = new System.Drawing.Point(480, 2);
            this.btnExpand.Margin = new System.Windows.Forms.Padding(1);
            this.btnExpand.Name = "btnExpand";
            this.btnExpand.Size = new System.Drawing.Size(23, 23);
            this.btnExpand.TabIndex = 0;
            this.btnExpand.Text = "<";
            this.btnExpand.UseVisualStyleBackColor = false;
            this.btnExpand.Click += new System.EventHandler(this.btnExpand_Click);
            // 
            // lbCameraSelect
            // 
            this.lbCameraSelect.AutoSize = true;
            this.lbCameraSelect.ForeColor = System.Drawing.Color.White;
            this.lbCameraSelect.Image = ((System.Drawing.Image)(resources.GetObject("lbCameraSelect.Image")));
            this.lbCameraSelect.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbCameraSelect.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbCameraSelect.Location = new System.Drawing.Point(4, 7);
            this.lbCameraSelect.Name = "lbCameraSelect";
            this.lbCameraSelect.Size = new System.Drawing.Size(138, 12);
            this.lbCameraSelect.TabIndex = 1;
            this.lbCameraSelect.Text = "      Camera Selection :";
            this.lbCameraSelect.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbCameraList
            // 
            this.cbCameraList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCameraList.FormattingEnabled = true;
            this.cbCameraList.Location = new System.Drawing.Point(147, 2);
            this.cbCameraList.Name = "cbCameraList";
            this.cbCameraList.Size = new System.Drawing.Size(189, 20);
            this.cbCameraList.TabIndex = 0;
            this.cbCameraList.SelectedIndexChanged += new System.EventHandler(this.cbCameraList_SelectedIndexChanged);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.timeBar1);
            this.panel2.Controls.Add(this.btnPrint);
            this.panel2.Controls.Add(this.btnAVI);
            this.panel2.Controls.Add(this.btnBookmark);
            this.panel2.Controls.Add(this.btnCapture);
            this.panel2.Controls.Add(this.btnFast);
            this.panel2.Controls.Add(this.btnNext);
            this.panel2.Controls.Add(this.btnBackPlay);
            this.panel2.Controls.Add(this.btnPlay);
            this.panel2.Controls.Add(this.btnSlow);
            this.panel2.Location = new System.Drawing.Point(6, 476);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(509, 145);
            this.panel2.TabIndex = 1;
            // 
            // timeBar1
            // 
            this.timeBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.timeBar1.BackColor = System.Drawing.Color.Transparent;
            this.timeBar1.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timeBar1.ForeColor = System.Drawing.Color.White;
            this.timeBar1.Location = new System.Drawing.Point(3, 8);
            this.timeBar1.Name = "timeBar1";
            this.timeBar1.Size = new System.Drawing.Size(501, 83);
            this.timeBar1.TabIndex = 2;
            // 
            // btnPrint
            // 
            this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrint.Image = ((System.Drawing.Image)(resources.GetObject("btnPrint.Image")));
            this.btnPrint.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnPrint.Location = new System.Drawing.Point(445, 98);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(65, 40);
            this.btnPrint.TabIndex = 1;
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnAVI
            // 
            this.btnAVI.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAVI.Image = ((System.Drawing.Image)(resources.GetObject("btnAVI.Image")));
            this.btnAVI.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnAVI.Location = new System.Drawing.Point(382, 98);
            this.btnAVI.Name = "btnAVI";
            this.btnAVI.Size = new System.Drawing.Size(65, 40);
            this.btnAVI.TabIndex = 1;
            this.btnAVI.UseVisualStyleBackColor = true;
            this.btnAVI.Click += new System.EventHandler(this.btnAVI_Click);
            // 
            // btnBookmark
            // 
            this.btnBookmark.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBookmark.Image = ((System.Drawing.Image)(resources.GetObject("btnBookmark.Image")));
            this.btnBookmark.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnBookmark.Location = new System.Drawing.Point(252, 98);
            this.btnBookmark.Name = "btnBookmark";
            this.btnBookmark.Size = new System.Drawing.Size(65, 40);
            this.btnBookmark.TabIndex = 1;
            this.btnBookmark.UseVisualStyleBackColor = true;
            this.btnBookmark.Click += new System.EventHandler(this.btnBookmark_Click);
            // 
            // btnCapture
            // 
            this.btnCapture.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCapture.Image = ((System.Drawing.Image)(resources.GetObject("btnCapture.Image")));
            this.btnCapture.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCapture.Location = new System.Drawing.Point(317, 98);
            this.btnCapture.Name = "btnCapture";
            this.btnCapture.Size = new System.Drawing.Size(65, 40);
            this.btnCapture.TabIndex = 1;
            this.btnCapture.UseVisualStyleBackColor = true;
            this.btnCapture.Click += new System.EventHandler(this.btnCapture_Click);
            // 
            // btnFast
            // 
            this.btnFast.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnFast.Image = ((System.Drawing.Image)(resources.GetObject("btnFast.Image")));
            this.btnFast.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnFast.Location = new System.Drawing.Point(168, 99);
            this.btnFast.Name = "btnFast";
            this.btnFast.Size = new System.Drawing.Size(39, 36);
            this.btnFast.TabIndex = 1;
            this.btnFast.UseVisualStyleBackColor = true;
            this.btnFast.Click += new System.EventHandler(this.btnFast_Click);
            // 
            // btnNext
            // 
            this.btnNext.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnNext.Image = ((System.Drawing.Image)(resources.GetObject("btnNext.Image")));
            this.btnNext.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnNext.Location = new System.Drawing.Point(128, 99);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(39, 36);
            this.btnNext.TabIndex = 1;
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnBackPlay
            // 
            this.btnBackPlay.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnBackPlay.Image = ((System.Drawing.Image)(resources.GetObject("btnBackPlay.Image")));
            this.btnBackPlay.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnBackPlay.Location = new System.Drawing.Point(48, 99);
            this.btnBackPlay.Name = "btnBackPlay";
            this.btnBackPlay.Size = new System.Drawing.Size(39, 36);
            this.btnBackPlay.TabIndex = 1;
            this.btnBackPlay.UseVisualStyleBackColor = true;
            this.btnBackPlay.Click += new System.EventHandler(this.btnBackPlay_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnPlay.Image = ((System.Drawing.Image)(resources.GetObject("btnPlay.Image")));
            this.btnPlay.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnPlay.Location = new System.Drawing.Point(88, 99);
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Size = new System.Drawing.Size(39, 36);
            this.btnPlay.TabIndex = 1;
            this.btnPlay.UseVisualStyleBackColor = true;
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // btnSlow
            // 
            this.btnSlow.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnSlow.Image = ((System.Drawing.Image)(resources.GetObject("btnSlow.Image")));
            this.btnSlow.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnSlow.Location = new System.Drawing.Point(8, 99);
            this.btnSlow.Name = "btnSlow";
            this.btnSlow.Size = new System.Drawing.Size(39, 36);
            this.btnSlow.TabIndex = 1;
            this.btnSlow.UseVisualStyleBackColor = true;
            this.btnSlow.Click += new System.EventHandler(this.btnSlow_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(3, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(345, 622);
            this.tabControl1.TabIndex = 1;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
            this.tabPage1.Controls.Add(this.monthCalendar1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(337, 596);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "달 력";
            // 
            // monthCalendar1
            // 
            this.monthCalendar1.ActiveMonth.Month = 10;
            this.monthCalendar1.ActiveMonth.Year = 2011;
            this.monthCalendar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.monthCalendar1.Footer.Align = Pabo.Calendar.mcTextAlign.Left;
            this.monthCalendar1.Footer.BackColor1 = System.Drawing.Color.Gray;
            this.monthCalendar1.Footer.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.monthCalendar1.Footer.Format = Pabo.Calendar.mcTodayFormat.ShortDate;
            this.monthCalendar1.Footer.GradientMode = Pabo.Calendar.mcGradientMode.Horizontal;
            this.monthCalendar1.Header.BackColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(236)))), ((int)(((byte)(236)))));
            this.monthCalendar1.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.monthCalendar1.Header.TextColor = System.Drawing.Color.White;
            this.monthCalendar1.ImageList = null;
            this.monthCalendar1.Location = new System.Drawing.Point(3, 6);
            this.monthCalendar1.MaxDate = new System.DateTime(2021, 10, 11, 17, 45, 34, 589);
            this.monthCalendar1.MinDate = new System.DateTime(2001, 10, 11, 17, 45, 34, 589);
            this.monthCalendar1.Month.BackgroundImage = null;
            this.monthCalendar1.Month.DateFont = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.monthCalendar1.Month.FormatTrailing = false;
            this.monthCalendar1.Month.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.monthCalendar1.Name = "monthCalendar1";
            this.monthCalendar1.SelectionMode = Pabo.Calendar.mcSelectionMode.One;
            this.monthCalendar1.ShowToday = false;
            this.monthCalendar1.Size = new System.Drawing.Size(331, 373);
            this.monthCalendar1.TabIndex = 0;
            this.monthCalendar1.Weekdays.BackColor1 = System.Drawing.Color.Silver;
            this.monthCalendar1.Weekdays.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.monthCalendar1.Weekdays.TextColor = System.Drawing.Color.Black;
            this.monthCalendar1.Weeknumbers.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
            this.tabPage2.Controls.Add(this.btnBookmarkGo);
            this.tabPage2.Controls.Add(this.lvBookMark);
            this.tabPage2.Controls.Add(this.btnBookmarkDel);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(337, 596);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "북마크";
            // 
            // btnBookmarkGo
            // 
            this.btnBookmarkGo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBookmarkGo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnBookmarkGo.Location = new System.Drawing.Point(224, 568);
            this.btnBookmarkGo.Name = "btnBookmarkGo";
            this.btnBookmarkGo.Size = new System.Drawing.Size(103, 23);
            this.btnBookmarkGo.TabIndex = 3;
            this.btnBookmarkGo.Text = "Go";
            this.btnBookmarkGo.UseVisualStyleBackColor = true;
            this.btnBookmarkGo.Click += new System.EventHandler(this.btnBookmarkGo_Click);
            // 
            // lvBookMark
            // 
            this.lvBookMark.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvBookMark.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHBookMarkComment,
            this.colHCamera,
            this.colHBookMarkTime});
            this.lvBookMark.ContextMenuStrip = this.contextMenuBookmark;
            this.lvBookMark.FullRowSelect = true;
            this.lvBookMark.LabelEdit = true;
            this.lvBookMark.Location = new System.Drawing.Point(5, 6);
            this.lvBookMark.Name = "lvBookMark";
            this.lvBookMark.Size = new System.Drawing.Size(324, 555);
            this.lvBookMark.TabIndex = 1;
            this.lvBookMark.UseCompatibleStateImageBehavior = false;
            this.lvBookMark.View = System.Windows.Forms.View.Details;
            this.lvBookMark.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvBookMark_MouseDoubleClick);
            this.lvBookMark.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvBookMark_AfterLabelEdit);
            this.lvBookMark.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvBookMark_ColumnClick);
            // 
            // colHBookMarkComment
            // 
            this.colHBookMarkComment.Text = "Comment";
            this.colHBookMarkComment.Width = 100;
            // 
            // colHCamera
            // 
            this.colHCamera.Text = "Camera";
            this.colHCamera.Width = 70;
            // 
            // colHBookMarkTime
            // 
            this.colHBookMarkTime.Text = "발생 시간";
            this.colHBookMarkTime.Width = 170;
            // 
            // contextMenuBookmark
            // 
            this.contextMenuBookmark.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmGo,
            this.tsmDel,
            this.tsmDeleteAll});
            this.contextMenuBookmark.Name = "contextMenuBookmark";
            this.contextMenuBookmark.Size = new System.Drawing.Size(127, 70);
            // 
            // tsmGo
            // 
            this.tsmGo.Name = "tsmGo";
            this.tsmGo.Size = new System.Drawing.Size(126, 22);
            this.tsmGo.Text = "Go";
            this.tsmGo.Click += new System.EventHandler(this.tsmGo_Click);
            // 
            // tsmDel
            // 
            this.tsmDel.Name = "tsmDel";
            this.tsmDel.Size = new System.Drawing.Size(126, 22);
            this.tsmDel.Text = "Delete";
            this.tsmDel.Click += new System.EventHandler(this.tsmDel_Click);
            // 
            // tsmDeleteAll
            // 
            this.tsmDeleteAll.Name = "tsmDeleteAll";
            this.tsmDeleteAll.Size = new System.Drawing.Size(126, 22);
            this.tsmDeleteAll.Text = "Delete All";
            this.tsmDeleteAll.Click += new System.EventHandler(this.tsmDeleteAll_Click);
            // 
            // btnBookmarkDel
            // 
            this.btnBookmarkDel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBookmarkDel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnBookmarkDel.Location = new System.Drawing.Point(97, 568);
            this.btnBookmarkDel.Name = "btnBookmarkDel";
            this.btnBookmarkDel.Size = new System.Drawing.Size(119, 23);
            this.btnBookmarkDel.TabIndex = 2;
            this.btnBookmarkDel.Text = "Del";
            this.btnBookmarkDel.UseVisualStyleBackColor = true;
            this.btnBookmarkDel.Click += new System.EventHandler(this.btnBookmarkDel_Click);
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
            this.tabPage3.Controls.Add(this.cbEventEnd);
            this.tabPage3.Controls.Add(this.cbEventStart);
            this.tabPage3.Controls.Add(this.lbHourRange);
            this.tabPage3.Controls.Add(this.label1);
            this.tabPage3.Controls.Add(this.progressBar1);
            this.tabPage3.Controls.Add(this.lbEventCounts);
            this.tabPage3.Controls.Add(this.dtpEvent);
            this.tabPage3.Controls.Add(this.btnCancel);
            this.tabPage3.Controls.Add(this.btnReload);
            this.tabPage3.Controls.Add(this.listBoxEvent);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(337, 596);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "이벤트";
            // 
            // cbEventEnd
            // 
            this.cbEventEnd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEventEnd.FormattingEnabled = true;
            this.cbEventEnd.Location = new System.Drawing.Point(175, 34);
            this.cbEventEnd.Name = "cbEventEnd";
            this.cbEventEnd.Size = new System.Drawing.Size(48, 20);
            this.cbEventEnd.TabIndex = 10;
            // 
            // cbEventStart
            // 
            this.cbEventStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEventStart.FormattingEnabled = true;
            this.cbEventStart.Location = new System.Drawing.Point(80, 34);
            this.cbEventStart.Name = "cbEventStart";
            this.cbEventStart.Size = new System.Drawing.Size(48, 20);
            this.cbEventStart.TabIndex = 10;
            this.cbEventStart.SelectedIndexChanged += new System.EventHandler(this.cbEventStart_SelectedIndexChanged);
            // 
            // lbHourRange
            // 
            this.lbHourRange.AutoSize = true;
            this.lbHourRange.BackColor = System.Drawing.Color.Transparent;
            this.lbHourRange.ForeColor = System.Drawing.Color.White;
            this.lbHourRange.Location = new System.Drawing.Point(11, 39);
            this.lbHourRange.Name = "lbHourRange";
            this.lbHourRange.Size = new System.Drawing.Size(61, 12);
            this.lbHourRange.TabIndex = 9;
            this.lbHourRange.Text = "시간 :      ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(146, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(14, 12);
            this.label1.TabIndex = 8;
            this.label1.Text = "~";
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.progressBar1.Location = new System.Drawing.Point(11, 569);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(187, 23);
            this.progressBar1.TabIndex = 5;
            // 
            // lbEventCounts
            // 
            this.lbEventCounts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbEventCounts.AutoSize = true;
            this.lbEventCounts.BackColor = System.Drawing.Color.Transparent;
            this.lbEventCounts.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbEventCounts.Location = new System.Drawing.Point(9, 551);
            this.lbEventCounts.Name = "lbEventCounts";
            this.lbEventCounts.Size = new System.Drawing.Size(46, 12);
            this.lbEventCounts.TabIndex = 2;
            this.lbEventCounts.Text = "Count :";
            this.lbEventCounts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbEventCounts.Click += new System.EventHandler(this.lbEventCounts_Click);
            // 
            // dtpEvent
            // 
            this.dtpEvent.Location = new System.Drawing.Point(7, 7);
            this.dtpEvent.MaxDate = new System.DateTime(2100, 12, 31, 0, 0, 0, 0);
            this.dtpEvent.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dtpEvent.Name = "dtpEvent";
            this.dtpEvent.Size = new System.Drawing.Size(216, 21);
            this.dtpEvent.TabIndex = 1;
            this.dtpEvent.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.Image = global::InstantPlayer.Properties.Resources.DeleteHS;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCancel.Location = new System.Drawing.Point(204, 569);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(39, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnReload
            // 
            this.btnReload.Image = ((System.Drawing.Image)(resources.GetObject("btnReload.Image")));
            this.btnReload.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnReload.Location = new System.Drawing.Point(238, 9);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(36, 21);
            this.btnReload.TabIndex = 4;
            this.btnReload.UseVisualStyleBackColor = true;
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(96, 64);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // skinningManager1
            // 
            this.skinningManager1.DefaultSkin = SkinFramework.DefaultSkin.Mac;
            this.skinningManager1.ParentForm = this;
            // 
            // listBoxEvent
            // 
            this.listBoxEvent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxEvent.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBoxEvent.ImageList = null;
            this.listBoxEvent.ItemHeight = 12;
            this.listBoxEvent.Location = new System.Drawing.Point(7, 64);
            this.listBoxEvent.Name = "listBoxEvent";
            this.listBoxEvent.Size = new System.Drawing.Size(322, 472);
            this.listBoxEvent.TabIndex = 3;
            this.listBoxEvent.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxEvent_MouseDoubleClick);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(868, 625);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(820, 600);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "InstantPlayer";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.contextMenuBookmark.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btnExpand;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnSlow;
        private System.Windows.Forms.Button btnPrint;
        private System.Windows.Forms.Button btnAVI;
        private System.Windows.Forms.Button btnCapture;
        private System.Windows.Forms.Button btnFast;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnPlay;
        private TimeBarUserControl.TimeBar timeBar1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button btnBookmark;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ComboBox cbCameraList;
        private System.Windows.Forms.Label lbCameraSelect;
        private System.Windows.Forms.ListView lvBookMark;
        private System.Windows.Forms.ColumnHeader colHCamera;
        private System.Windows.Forms.ColumnHeader colHBookMarkTime;
        private System.Windows.Forms.Button btnBookmarkGo;
        private System.Windows.Forms.Button btnBookmarkDel;
        private System.Windows.Forms.ColumnHeader colHBookMarkComment;
        private System.Windows.Forms.Button btnBackPlay;
        private System.Windows.Forms.ContextMenuStrip contextMenuBookmark;
        private System.Windows.Forms.ToolStripMenuItem tsmGo;
        private System.Windows.Forms.ToolStripMenuItem tsmDel;
        private System.Windows.Forms.ToolStripMenuItem tsmDeleteAll;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.DateTimePicker dtpEvent;
        private System.Windows.Forms.Label lbEventCounts;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button btnReload;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label lbServerIP;
        private GListBox listBoxEvent;
        private Pabo.Calendar.MonthCalendar monthCalendar1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbHourRange;
        private System.Windows.Forms.ComboBox cbEventEnd;
        private System.Windows.Forms.ComboBox cbEventStart;
        private SkinFramework.SkinningManager skinningManager1;
    }
}
