namespace NVRClient
{
    partial class IMVCtrlForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnCeiling = new System.Windows.Forms.Button();
            this.btnGround = new System.Windows.Forms.Button();
            this.btnWall = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnPerimeter = new System.Windows.Forms.Button();
            this.btnQuad = new System.Windows.Forms.Button();
            this.btnPtz = new System.Windows.Forms.Button();
            this.panelVideo = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnCeiling);
            this.groupBox1.Controls.Add(this.btnGround);
            this.groupBox1.Controls.Add(this.btnWall);
            this.groupBox1.Location = new System.Drawing.Point(11, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(264, 98);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Position";
            // 
            // btnCeiling
            // 
            this.btnCeiling.Location = new System.Drawing.Point(99, 21);
            this.btnCeiling.Name = "btnCeiling";
            this.btnCeiling.Size = new System.Drawing.Size(65, 65);
            this.btnCeiling.TabIndex = 0;
            this.btnCeiling.Tag = "Ceiling";
            this.btnCeiling.UseVisualStyleBackColor = true;
            this.btnCeiling.Click += new System.EventHandler(this.btnCeiling_Click);
            // 
            // btnGround
            // 
            this.btnGround.Location = new System.Drawing.Point(180, 21);
            this.btnGround.Name = "btnGround";
            this.btnGround.Size = new System.Drawing.Size(65, 65);
            this.btnGround.TabIndex = 0;
            this.btnGround.Tag = "Ground";
            this.btnGround.UseVisualStyleBackColor = true;
            this.btnGround.Click += new System.EventHandler(this.btnGround_Click);
            // 
            // btnWall
            // 
            this.btnWall.Location = new System.Drawing.Point(18, 22);
            this.btnWall.Name = "btnWall";
            this.btnWall.Size = new System.Drawing.Size(65, 65);
            this.btnWall.TabIndex = 0;
            this.btnWall.Tag = "Wall";
            this.btnWall.UseVisualStyleBackColor = true;
            this.btnWall.Click += new System.EventHandler(this.btnWall_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnPerimeter);
            this.groupBox2.Controls.Add(this.btnQuad);
            this.groupBox2.Controls.Add(this.btnPtz);
            this.groupBox2.Location = new System.Drawing.Point(293, 7);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(254, 99);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "View Mode";
            // 
            // btnPerimeter
            // 
            this.btnPerimeter.Location = new System.Drawing.Point(176, 21);
            this.btnPerimeter.Name = "btnPerimeter";
            this.btnPerimeter.Size = new System.Drawing.Size(65, 65);
            this.btnPerimeter.TabIndex = 0;
            this.btnPerimeter.Tag = "Perimeter";
            this.btnPerimeter.UseVisualStyleBackColor = true;
            this.btnPerimeter.Click += new System.EventHandler(this.btnPerimeter_Click);
            // 
            // btnQuad
            // 
            this.btnQuad.Location = new System.Drawing.Point(95, 21);
            this.btnQuad.Name = "btnQuad";
            this.btnQuad.Size = new System.Drawing.Size(65, 65);
            this.btnQuad.TabIndex = 0;
            this.btnQuad.Tag = "Quad";
            this.btnQuad.UseVisualStyleBackColor = true;
            this.btnQuad.Click += new System.EventHandler(this.btnQuad_Click);
            // 
            // btnPtz
            // 
            this.btnPtz.Location = new System.Drawing.Point(14, 21);
            this.btnPtz.Name = "btnPtz";
            this.btnPtz.Size = new System.Drawing.Size(65, 65);
            this.btnPtz.TabIndex = 0;
            this.btnPtz.Tag = "Ptz";
            this.btnPtz.UseVisualStyleBackColor = true;
            this.btnPtz.Click += new System.EventHandler(this.btnPtz_Click);
            // 
            // panelVideo
            // 
            this.panelVideo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.panelVideo.BackColor = System.Drawing.Color.Black;
            this.panelVideo.Location = new System.Drawing.Point(13, 117);
            this.panelVideo.Name = "panelVideo";
            this.panelVideo.Size = new System.Drawing.Size(532, 417);
            this.panelVideo.TabIndex = 2;
            this.panelVideo.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelVideo_MouseMove);
            this.panelVideo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelVideo_MouseDown);
            this.panelVideo.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelVideo_MouseUp);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // IMVCtrlForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(559, 546);
            this.Controls.Add(this.panelVideo);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximumSize = new System.Drawing.Size(565, 570);
            this.MinimumSize = new System.Drawing.Size(565, 570);
            this.Name = "IMVCtrlForm";
            this.Text = "Panomorph Navigator";
            this.TopMost = true;
            this.VisibleChanged += new System.EventHandler(this.IMVCtrlForm_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IMVCtrlForm_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnCeiling;
        private System.Windows.Forms.Button btnGround;
        private System.Windows.Forms.Button btnWall;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnPerimeter;
        private System.Windows.Forms.Button btnQuad;
        private System.Windows.Forms.Button btnPtz;
        private System.Windows.Forms.Panel panelVideo;
        private System.Windows.Forms.Timer timer1;
    }
}
