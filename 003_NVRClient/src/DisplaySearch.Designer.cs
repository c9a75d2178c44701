namespace NVRClient
{
    partial class DisplaySearch
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_bResizeWindow = true;
            }

            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다.
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DisplaySearch));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.timeBar1 = new TimeBarUserControl.TimeBar();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.timeBar1);
            this.splitContainer1.Size = new System.Drawing.Size(648, 573);
            this.splitContainer1.SplitterDistance = 499;
            this.splitContainer1.TabIndex = 0;
            // 
            // timeBar1
            // 
            this.timeBar1.AutoOrientation = false;
            this.timeBar1.BackColor = System.Drawing.Color.Black;
            this.timeBar1.Borderwidth = 1;
            this.timeBar1.DisplayString = "";
            this.timeBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.timeBar1.FatMode = false;
            this.timeBar1.Location = new System.Drawing.Point(0, 0);
            this.timeBar1.Name = "timeBar1";
            this.timeBar1.OscilloscopeMode = false;
            this.timeBar1.ShowBorder = true;
            this.timeBar1.Size = new System.Drawing.Size(648, 70);
            this.timeBar1.TabIndex = 4;
            this.timeBar1.Text = "timeBar1";
            this.timeBar1.TimeIndicatorAlign = TimeBarUserControl.TimeBar.HairlineAlignment.CenterRight;
            this.timeBar1.Value = 300;
            this.timeBar1.ValueChanged += new System.EventHandler(this.timeBar1_ValueChanged);
            // 
            // DisplaySearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "DisplaySearch";
            this.Size = new System.Drawing.Size(648, 573);
            this.Load += new System.EventHandler(this.DisplaySearch_Load);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private TimeBarUserControl.TimeBar timeBar1;
    }
}
