using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NVRClient;

namespace NVRClient
{
    partial class NVRClientMain
    {
        public List <Camera> SelectOrgCameras { get; set; }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NVRClientMain));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.toolStripTop = new System.Windows.Forms.ToolStrip();
            this.debugMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiAutoSwitchingMode = new System.Windows.Forms.ToolStripMenuItem();
            this.errorMessageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noSendEmapEventListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noDecoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsBtnExit = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsBtnMenu = new System.Windows.Forms.ToolStripSplitButton();
            this.searchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eMapToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eventListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiEventViewer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.systemInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.tsBtnAddServer = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsBtnLive = new System.Windows.Forms.ToolStripButton();
            this.tsBtnSearch = new System.Windows.Forms.ToolStripButton();
            this.tsBtnEmap = new System.Windows.Forms.ToolStripButton();
            this.tsBtnMenuHideShow = new System.Windows.Forms.ToolStripButton();
            this.tsBtnFullScreen = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsBtnEmergency = new System.Windows.Forms.ToolStripButton();
            this.tsBtnDALTALINLogo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.tsb4View = new System.Windows.Forms.ToolStripButton();
            this.tsb6View = new System.Windows.Forms.ToolStripButton();
            this.tsb8View = new System.Windows.Forms.ToolStripButton();
            this.tsb9View = new System.Windows.Forms.ToolStripButton();
            this.tsb10View = new System.Windows.Forms.ToolStripButton();
            this.tsb12View = new System.Windows.Forms.ToolStripButton();
            this.tsb16View = new System.Windows.Forms.ToolStripButton();
            this.tsb25View = new System.Windows.Forms.ToolStripButton();
            this.tsb32View = new System.Windows.Forms.ToolStripButton();
            this.tsb36View = new System.Windows.Forms.ToolStripButton();
            this.tsb64View = new System.Windows.Forms.ToolStripButton();
            this.toolStripAlertLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsBtnLayout = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1.SuspendLayout();
            this.toolStripTop.SuspendLayout();
            this.debugMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 53);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.splitContainer1.Size = new System.Drawing.Size(1264, 650);
            this.splitContainer1.SplitterDistance = 230;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.Resize += new System.EventHandler(this.splitContainer1_Resize);
            // 
            // toolStripTop
            // 
            this.toolStripTop.AutoSize = false;
            this.toolStripTop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(212)))), ((int)(((byte)(212)))), ((int)(((byte)(212)))));
            this.toolStripTop.ContextMenuStrip = this.debugMenu;
            this.toolStripTop.Font = new System.Drawing.Font("Malgun Gothic", 9F);
            this.toolStripTop.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStripTop.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnExit,
            this.toolStripSeparator4,
            this.tsBtnMenu,
            this.toolStripSeparator8,
            this.tsBtnAddServer,
            this.toolStripSeparator5,
            this.tsBtnLive,
            this.tsBtnSearch,
            this.tsBtnEmap,
            this.tsBtnMenuHideShow,
            this.tsBtnFullScreen,
            this.toolStripSeparator1,
            this.tsBtnEmergency,
            this.tsBtnDALTALINLogo,
            this.toolStripSeparator7,
            this.tsb4View,
            this.tsb6View,
            this.tsb8View,
            this.tsb9View,
            this.tsb10View,
            this.tsb12View,
            this.tsb16View,
            this.tsb25View,
            this.tsb32View,
            this.tsb36View,
            this.tsb64View,
            this.tsBtnLayout,
            this.toolStripAlertLabel,
            this.toolStripSeparator2});
            this.toolStripTop.Location = new System.Drawing.Point(0, 0);
            this.toolStripTop.Name = "toolStripTop";
            this.toolStripTop.Size = new System.Drawing.Size(1264, 50);
            this.toolStripTop.TabIndex = 1;
            // 
            // debugMenu
            // 
            this.debugMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAutoSwitchingMode,
            this.errorMessageToolStripMenuItem,
            this.noSendEmapEventListToolStripMenuItem,
            this.noDecoToolStripMenuItem});
            this.debugMenu.Name = "debugMenu";
            this.debugMenu.Size = new System.Drawing.Size(218, 92);
            // 
            // tsmiAutoSwitchingMode
            // 
            this.tsmiAutoSwitchingMode.CheckOnClick = true;
            this.tsmiAutoSwitchingMode.Name = "tsmiAutoSwitchingMode";
            this.tsmiAutoSwitchingMode.Size = new System.Drawing.Size(217, 22);
            this.tsmiAutoSwitchingMode.Text = "autoSwichingDisplayMode";
            // 
            // errorMessageToolStripMenuItem
            // 
            this.errorMessageToolStripMenuItem.CheckOnClick = true;
            this.errorMessageToolStripMenuItem.Name = "errorMessageToolStripMenuItem";
            this.errorMessageToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
            this.errorMessageToolStripMenuItem.Text = "ErrorMessage";
            this.errorMessageToolStripMenuItem.Click += new System.EventHandler(this.errorMessageToolStripMenuItem_Click);
            // 
            // noSendEmapEventListToolStripMenuItem
            // 
            this.noSendEmapEventListToolStripMenuItem.CheckOnClick = true;
            this.noSendEmapEventListToolStripMenuItem.Name = "noSendEmapEventListToolStripMenuItem";
            this.noSendEmapEventListToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
            this.noSendEmapEventListToolStripMenuItem.Text = "No Send Emap/EventList";
            this.noSendEmapEventListToolStripMenuItem.Click += new System.EventHandler(this.noSendEmapEventListToolStripMenuItem_Click);
            // 
            // noDecoToolStripMenuItem
            // 
            this.noDecoToolStripMenuItem.CheckOnClick = true;
            this.noDecoToolStripMenuItem.Name = "noDecoToolStripMenuItem";
            this.noDecoToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
            this.noDecoToolStripMenuItem.Text = "No Decoding All";
            this.noDecoToolStripMenuItem.Click += new System.EventHandler(this.noDecoToolStripMenuItem_Click);
            // 
            // tsBtnExit
            // 
            this.tsBtnExit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnExit.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnExit.Image")));
            this.tsBtnExit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnExit.Name = "tsBtnExit";
            this.tsBtnExit.Size = new System.Drawing.Size(36, 47);
            this.tsBtnExit.Text = "Exit";
            this.tsBtnExit.Click += new System.EventHandler(this.tsBtnExit_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 50);
            // 
            // tsBtnMenu
            // 
            this.tsBtnMenu.AutoSize = false;
            this.tsBtnMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tsBtnMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsBtnMenu.DropDownButtonWidth = 25;
            this.tsBtnMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.searchToolStripMenuItem,
            this.backupToolStripMenuItem,
            this.setupToolStripMenuItem,
            this.eMapToolStripMenuItem,
            this.eventListToolStripMenuItem,
            this.tsmiEventViewer,
            this.toolStripSeparator3,
            this.systemInfoToolStripMenuItem,
            this.toolStripSeparator6,
            this.exitToolStripMenuItem});
            this.tsBtnMenu.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnMenu.Margin = new System.Windows.Forms.Padding(3);
            this.tsBtnMenu.Name = "tsBtnMenu";
            this.tsBtnMenu.Size = new System.Drawing.Size(73, 47);
            this.tsBtnMenu.Text = "Menu";
            this.tsBtnMenu.ButtonClick += new System.EventHandler(this.tsBtnMenu_ButtonClick);
            // 
            // searchToolStripMenuItem
            // 
            this.searchToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("searchToolStripMenuItem.Image")));
            this.searchToolStripMenuItem.Name = "searchToolStripMenuItem";
            this.searchToolStripMenuItem.Size = new System.Drawing.Size(159, 38);
            this.searchToolStripMenuItem.Text = "Search";
            this.searchToolStripMenuItem.Click += new System.EventHandler(this.searchToolStripMenuItem_Click);
            // 
            // backupToolStripMenuItem
            // 
            this.backupToolStripMenuItem.Enabled = false;
            this.backupToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("backupToolStripMenuItem.Image")));
            this.backupToolStripMenuItem.Name = "backupToolStripMenuItem";
            this.backupToolStripMenuItem.Size = new System.Drawing.Size(159, 38);
            this.backupToolStripMenuItem.Text = "Backup";
            this.backupToolStripMenuItem.Click += new System.EventHandler(this.backupToolStripMenuItem_Click);
            // 
            // setupToolStripMenuItem
            // 
            this.setupToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("setupToolStripMenuItem.Image")));
            this.setupToolStripMenuItem.Name = "setupToolStripMenuItem";
            this.setupToolStripMenuItem.Size = new System.Drawing.Size(159, 38);
            this.setupToolStripMenuItem.Text = "Setup";
            this.setupToolStripMenuItem.Click += new System.EventHandler(this.setupToolStripMenuItem_Click);
            // 
            // eMapToolStripMenuItem
            // 
            this.eMapToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("eMapToolStripMenuItem.Image")));
            this.eMapToolStripMenuItem.Name = "eMapToolStripMenuItem";
            this.eMapToolStripMenuItem.Size = new System.Drawing.Size(159, 38);
            this.eMapToolStripMenuItem.Text = "E-Map";
            this.eMapToolStripMenuItem.Click += new System.EventHandler(this.eMapToolStripMenuItem_Click);
            // 
            // eventListToolStripMenuItem
            // 
            this.eventListToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("eventListToolStripMenuItem.Image")));
            this.eventListToolStripMenuItem.Name = "eventListToolStripMenuItem";
            this.eventListToolStripMenuItem.Size = new System.Drawing.Size(159, 38);
            this.eventListToolStripMenuItem.Text = "Event List";
            this.eventListToolStripMenuItem.Click += new System.EventHandler(this.eventViewerToolStripMenuItem_Click);
            // 
            // tsmiEventViewer
            // 
            this.tsmiEventViewer.Enabled = false;
            this.tsmiEventViewer.Image = ((System.Drawing.Image)(resources.GetObject("tsmiEventViewer.Image")));
            this.tsmiEventViewer.Name = "tsmiEventViewer";
            this.tsmiEventViewer.Size = new System.Drawing.Size(159, 38);
            this.tsmiEventViewer.Text = "Event Viewer";
            this.tsmiEventViewer.Click += new System.EventHandler(this.tsmiEventViewer_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(156, 6);
            // 
            // systemInfoToolStripMenuItem
            // 
            this.systemInfoToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("systemInfoToolStripMenuItem.Image")));
            this.systemInfoToolStripMenuItem.Name = "systemInfoToolStripMenuItem";
            this.systemInfoToolStripMenuItem.Size = new System.Drawing.Size(159, 38);
            this.systemInfoToolStripMenuItem.Text = "System Info.";
            this.systemInfoToolStripMenuItem.Click += new System.EventHandler(this.systemInfoToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(156, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("exitToolStripMenuItem.Image")));
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(159, 38);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 50);
            // 
            // tsBtnAddServer
            // 
            this.tsBtnAddServer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnAddServer.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnAddServer.Image")));
            this.tsBtnAddServer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnAddServer.Name = "tsBtnAddServer";
            this.tsBtnAddServer.Size = new System.Drawing.Size(36, 47);
            this.tsBtnAddServer.Text = "Add Server";
            this.tsBtnAddServer.Click += new System.EventHandler(this.tsBtnAddServer_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 50);
            // 
            // tsBtnLive
            // 
            this.tsBtnLive.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnLive.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnLive.Image")));
            this.tsBtnLive.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnLive.Name = "tsBtnLive";
            this.tsBtnLive.Size = new System.Drawing.Size(36, 47);
            this.tsBtnLive.Text = "Live";
            this.tsBtnLive.Click += new System.EventHandler(this.tsBtnLive_Click);
            // 
            // tsBtnSearch
            // 
            this.tsBtnSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnSearch.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnSearch.Image")));
            this.tsBtnSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnSearch.Name = "tsBtnSearch";
            this.tsBtnSearch.Size = new System.Drawing.Size(36, 47);
            this.tsBtnSearch.Text = "Search";
            this.tsBtnSearch.Click += new System.EventHandler(this.tsBtnSearch_Click);
            // 
            // tsBtnEmap
            // 
            this.tsBtnEmap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnEmap.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnEmap.Image")));
            this.tsBtnEmap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnEmap.Name = "tsBtnEmap";
            this.tsBtnEmap.Size = new System.Drawing.Size(36, 47);
            this.tsBtnEmap.Text = "Show/Hide EMap";
            this.tsBtnEmap.Click += new System.EventHandler(this.tsBtnEmap_Click);
            // 
            // tsBtnMenuHideShow
            // 
            this.tsBtnMenuHideShow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnMenuHideShow.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnMenuHideShow.Image")));
            this.tsBtnMenuHideShow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnMenuHideShow.Name = "tsBtnMenuHideShow";
            this.tsBtnMenuHideShow.Size = new System.Drawing.Size(36, 47);
            this.tsBtnMenuHideShow.Text = "Menu Show/Hide";
            this.tsBtnMenuHideShow.Click += new System.EventHandler(this.tsBtnMenuHideShow_Click);
            // 
            // tsBtnFullScreen
            // 
            this.tsBtnFullScreen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnFullScreen.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnFullScreen.Image")));
            this.tsBtnFullScreen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnFullScreen.Name = "tsBtnFullScreen";
            this.tsBtnFullScreen.Size = new System.Drawing.Size(36, 47);
            this.tsBtnFullScreen.Text = "Full Screen";
            this.tsBtnFullScreen.Click += new System.EventHandler(this.tsBtnFullScreen_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 50);
            // 
            // tsBtnEmergency
            // 
            this.tsBtnEmergency.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tsBtnEmergency.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnEmergency.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnEmergency.Image")));
            this.tsBtnEmergency.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnEmergency.Name = "tsBtnEmergency";
            this.tsBtnEmergency.Size = new System.Drawing.Size(36, 47);
            this.tsBtnEmergency.Click += new System.EventHandler(this.tsBtnEmergency_Click);
            // 
            // tsBtnDALTALINLogo
            // 
            this.tsBtnDALTALINLogo.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsBtnDALTALINLogo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnDALTALINLogo.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsBtnDALTALINLogo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnDALTALINLogo.Name = "tsBtnDALTALINLogo";
            this.tsBtnDALTALINLogo.Size = new System.Drawing.Size(23, 47);
            this.tsBtnDALTALINLogo.Text = "Link";
            this.tsBtnDALTALINLogo.Click += new System.EventHandler(this.tsBtnDALTALINLogo_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 50);
            // 
            // tsb4View
            // 
            this.tsb4View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb4View.Image = ((System.Drawing.Image)(resources.GetObject("tsb4View.Image")));
            this.tsb4View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb4View.Name = "tsb4View";
            this.tsb4View.Size = new System.Drawing.Size(36, 47);
            this.tsb4View.Tag = "4";
            this.tsb4View.Text = "4 Cameras";
            this.tsb4View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb6View
            // 
            this.tsb6View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb6View.Image = ((System.Drawing.Image)(resources.GetObject("tsb6View.Image")));
            this.tsb6View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb6View.Name = "tsb6View";
            this.tsb6View.Size = new System.Drawing.Size(36, 47);
            this.tsb6View.Tag = "6";
            this.tsb6View.Text = "6 Cameras";
            this.tsb6View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb8View
            // 
            this.tsb8View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb8View.Image = ((System.Drawing.Image)(resources.GetObject("tsb8View.Image")));
            this.tsb8View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb8View.Name = "tsb8View";
            this.tsb8View.Size = new System.Drawing.Size(36, 47);
            this.tsb8View.Tag = "8";
            this.tsb8View.Text = "8 Cameras";
            this.tsb8View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb9View
            // 
            this.tsb9View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb9View.Image = ((System.Drawing.Image)(resources.GetObject("tsb9View.Image")));
            this.tsb9View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb9View.Name = "tsb9View";
            this.tsb9View.Size = new System.Drawing.Size(36, 47);
            this.tsb9View.Tag = "9";
            this.tsb9View.Text = "9 Cameras";
            this.tsb9View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb10View
            // 
            this.tsb10View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb10View.Image = ((System.Drawing.Image)(resources.GetObject("tsb10View.Image")));
            this.tsb10View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb10View.Name = "tsb10View";
            this.tsb10View.Size = new System.Drawing.Size(36, 47);
            this.tsb10View.Tag = "10";
            this.tsb10View.Text = "10 Cameras";
            this.tsb10View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb12View
            // 
            this.tsb12View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb12View.Image = ((System.Drawing.Image)(resources.GetObject("tsb12View.Image")));
            this.tsb12View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb12View.Name = "tsb12View";
            this.tsb12View.Size = new System.Drawing.Size(36, 47);
            this.tsb12View.Tag = "12";
            this.tsb12View.Text = "12 Cameras";
            this.tsb12View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb16View
            // 
            this.tsb16View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb16View.Image = ((System.Drawing.Image)(resources.GetObject("tsb16View.Image")));
            this.tsb16View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb16View.Name = "tsb16View";
            this.tsb16View.Size = new System.Drawing.Size(36, 47);
            this.tsb16View.Tag = "16";
            this.tsb16View.Text = "16 Cameras";
            this.tsb16View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb25View
            // 
            this.tsb25View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb25View.Image = ((System.Drawing.Image)(resources.GetObject("tsb25View.Image")));
            this.tsb25View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb25View.Name = "tsb25View";
            this.tsb25View.Size = new System.Drawing.Size(36, 47);
            this.tsb25View.Tag = "25";
            this.tsb25View.Text = "25 Cameras";
            this.tsb25View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb32View
            // 
            this.tsb32View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb32View.Image = ((System.Drawing.Image)(resources.GetObject("tsb32View.Image")));
            this.tsb32View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb32View.Name = "tsb32View";
            this.tsb32View.Size = new System.Drawing.Size(36, 47);
            this.tsb32View.Tag = "32";
            this.tsb32View.Text = "32 Cameras";
            this.tsb32View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb36View
            // 
            this.tsb36View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb36View.Image = ((System.Drawing.Image)(resources.GetObject("tsb36View.Image")));
            this.tsb36View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb36View.Name = "tsb36View";
            this.tsb36View.Size = new System.Drawing.Size(36, 47);
            this.tsb36View.Tag = "36";
            this.tsb36View.Text = "36 Cameras";
            this.tsb36View.Visible = false;
            this.tsb36View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // tsb64View
            // 
            this.tsb64View.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsb64View.Image = ((System.Drawing.Image)(resources.GetObject("tsb64View.Image")));
            this.tsb64View.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsb64View.Name = "tsb64View";
            this.tsb64View.Size = new System.Drawing.Size(36, 47);
            this.tsb64View.Tag = "64";
            this.tsb64View.Text = "tsb64View";
            this.tsb64View.Visible = false;
            this.tsb64View.Click += new System.EventHandler(this.tsbViewMode_Click);
            // 
            // toolStripAlertLabel
            // 
            this.toolStripAlertLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripAlertLabel.AutoSize = false;
            this.toolStripAlertLabel.Font = new System.Drawing.Font("Gulim", 12F);
            this.toolStripAlertLabel.ForeColor = System.Drawing.Color.Red;
            this.toolStripAlertLabel.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripAlertLabel.Name = "toolStripAlertLabel";
            this.toolStripAlertLabel.Size = new System.Drawing.Size(260, 47);
            this.toolStripAlertLabel.Text = "                              ";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 50);
            // 
            // tsBtnLayout
            // 
            this.tsBtnLayout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnLayout.Image = ((System.Drawing.Image)(resources.GetObject("tsBtnLayout.Image")));
            this.tsBtnLayout.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnLayout.Name = "tsBtnLayout";
            this.tsBtnLayout.Size = new System.Drawing.Size(36, 47);
            this.tsBtnLayout.Text = "View Mode";
            this.tsBtnLayout.Click += new System.EventHandler(this.tsBtnLayout_Click);
            // 
            // NVRClientMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1264, 704);
            this.Controls.Add(this.toolStripTop);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "NVRClientMain";
            this.Text = "Xnet PRO";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.NVRClientMain_Load);
            this.Activated += new System.EventHandler(this.NVRClientMain_Activated);
            this.Move += new System.EventHandler(this.NVRClientMain_Move);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NVRClientMain_FormClosing);
            this.Resize += new System.EventHandler(this.NVRClientMain_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NVRClientMain_KeyDown);
            this.splitContainer1.ResumeLayout(false);
            this.toolStripTop.ResumeLayout(false);
            this.toolStripTop.PerformLayout();
            this.debugMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ToolStrip toolStripTop;
        private System.Windows.Forms.ContextMenuStrip debugMenu;
        private System.Windows.Forms.ToolStripMenuItem tsmiAutoSwitchingMode;
        private System.Windows.Forms.ToolStripMenuItem errorMessageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem noSendEmapEventListToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem noDecoToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton tsBtnExit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSplitButton tsBtnMenu;
        private System.Windows.Forms.ToolStripMenuItem searchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem backupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem eMapToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem eventListToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tsmiEventViewer;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem systemInfoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripButton tsBtnAddServer;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton tsBtnLive;
        private System.Windows.Forms.ToolStripButton tsBtnSearch;
        private System.Windows.Forms.ToolStripButton tsBtnEmap;
        private System.Windows.Forms.ToolStripButton tsBtnMenuHideShow;
        private System.Windows.Forms.ToolStripButton tsBtnFullScreen;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsBtnEmergency;
        private System.Windows.Forms.ToolStripButton tsBtnDALTALINLogo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripButton tsb4View;
        private System.Windows.Forms.ToolStripButton tsb6View;
        private System.Windows.Forms.ToolStripButton tsb8View;
        private System.Windows.Forms.ToolStripButton tsb9View;
        private System.Windows.Forms.ToolStripButton tsb10View;
        private System.Windows.Forms.ToolStripButton tsb12View;
        private System.Windows.Forms.ToolStripButton tsb16View;
        private System.Windows.Forms.ToolStripButton tsb25View;
        private System.Windows.Forms.ToolStripButton tsb32View;
        private System.Windows.Forms.ToolStripButton tsb36View;
        private System.Windows.Forms.ToolStripButton tsb64View;
        private System.Windows.Forms.ToolStripLabel toolStripAlertLabel;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tsBtnLayout;
    }
}
