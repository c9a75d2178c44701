namespace NVRClient
{
    partial class SetupNetwork
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.GroupBox groupBoxNetwork;
        private System.Windows.Forms.Label labelServerPort;
        private System.Windows.Forms.TextBox textBoxServerPort;
        private System.Windows.Forms.Label labelWebPort;
        private System.Windows.Forms.TextBox textBoxWebPort;
        private System.Windows.Forms.CheckBox checkBoxDdns;
        private System.Windows.Forms.Label labelDdnsHost;
        private System.Windows.Forms.TextBox textBoxDdnsHost;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Button buttonRefresh;

        /// <summary> 
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 구성 요소 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelTitle = new System.Windows.Forms.Label();
            this.groupBoxNetwork = new System.Windows.Forms.GroupBox();
            this.labelServerPort = new System.Windows.Forms.Label();
            this.textBoxServerPort = new System.Windows.Forms.TextBox();
            this.labelWebPort = new System.Windows.Forms.Label();
            this.textBoxWebPort = new System.Windows.Forms.TextBox();
            this.checkBoxDdns = new System.Windows.Forms.CheckBox();
            this.labelDdnsHost = new System.Windows.Forms.Label();
            this.textBoxDdnsHost = new System.Windows.Forms.TextBox();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.groupBoxNetwork.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Gulim", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(63, 26);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(160, 19);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "System Manager";
            // 
            // groupBoxNetwork
            // 
            this.groupBoxNetwork.Controls.Add(this.labelServerPort);
            this.groupBoxNetwork.Controls.Add(this.textBoxServerPort);
            this.groupBoxNetwork.Controls.Add(this.labelWebPort);
            this.groupBoxNetwork.Controls.Add(this.textBoxWebPort);
            this.groupBoxNetwork.Controls.Add(this.checkBoxDdns);
            this.groupBoxNetwork.Controls.Add(this.labelDdnsHost);
            this.groupBoxNetwork.Controls.Add(this.textBoxDdnsHost);
            this.groupBoxNetwork.Location = new System.Drawing.Point(40, 67);
            this.groupBoxNetwork.Name = "groupBoxNetwork";
            this.groupBoxNetwork.Size = new System.Drawing.Size(420, 150);
            this.groupBoxNetwork.TabIndex = 1;
            this.groupBoxNetwork.TabStop = false;
            this.groupBoxNetwork.Text = "Network Setup";
            // 
            // labelServerPort
            // 
            this.labelServerPort.Location = new System.Drawing.Point(16, 28);
            this.labelServerPort.Name = "labelServerPort";
            this.labelServerPort.Size = new System.Drawing.Size(150, 16);
            this.labelServerPort.TabIndex = 0;
            this.labelServerPort.Text = "Server Port";
            // 
            // textBoxServerPort
            // 
            this.textBoxServerPort.Location = new System.Drawing.Point(180, 25);
            this.textBoxServerPort.Name = "textBoxServerPort";
            this.textBoxServerPort.Size = new System.Drawing.Size(80, 21);
            this.textBoxServerPort.TabIndex = 1;
            // 
            // labelWebPort
            // 
            this.labelWebPort.Location = new System.Drawing.Point(16, 57);
            this.labelWebPort.Name = "labelWebPort";
            this.labelWebPort.Size = new System.Drawing.Size(150, 16);
            this.labelWebPort.TabIndex = 2;
            this.labelWebPort.Text = "Web Server Port";
            // 
            // textBoxWebPort
            // 
            this.textBoxWebPort.Location = new System.Drawing.Point(180, 54);
            this.textBoxWebPort.Name = "textBoxWebPort";
            this.textBoxWebPort.Size = new System.Drawing.Size(80, 21);
            this.textBoxWebPort.TabIndex = 3;
            // 
            // checkBoxDdns
            // 
            this.checkBoxDdns.AutoSize = true;
            this.checkBoxDdns.Location = new System.Drawing.Point(18, 86);
            this.checkBoxDdns.Name = "checkBoxDdns";
            this.checkBoxDdns.Size = new System.Drawing.Size(80, 16);
            this.checkBoxDdns.TabIndex = 4;
            this.checkBoxDdns.Text = "Use DDNS";
            this.checkBoxDdns.UseVisualStyleBackColor = true;
            this.checkBoxDdns.CheckedChanged += new System.EventHandler(this.checkBoxDdns_CheckedChanged);
            // 
            // labelDdnsHost
            // 
            this.labelDdnsHost.Location = new System.Drawing.Point(16, 115);
            this.labelDdnsHost.Name = "labelDdnsHost";
            this.labelDdnsHost.Size = new System.Drawing.Size(150, 16);
            this.labelDdnsHost.TabIndex = 5;
            this.labelDdnsHost.Text = "DDNS Host Name";
            // 
            // textBoxDdnsHost
            // 
            this.textBoxDdnsHost.Enabled = false;
            this.textBoxDdnsHost.Location = new System.Drawing.Point(180, 112);
            this.textBoxDdnsHost.Name = "textBoxDdnsHost";
            this.textBoxDdnsHost.Size = new System.Drawing.Size(220, 21);
            this.textBoxDdnsHost.TabIndex = 6;
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new System.Drawing.Point(338, 228);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(122, 31);
            this.buttonApply.TabIndex = 2;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Location = new System.Drawing.Point(211, 228);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(122, 31);
            this.buttonRefresh.TabIndex = 3;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // SetupNetwork
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.groupBoxNetwork);
            this.Controls.Add(this.labelTitle);
            this.Name = "SetupNetwork";
            this.Size = new System.Drawing.Size(850, 655);
            this.groupBoxNetwork.ResumeLayout(false);
            this.groupBoxNetwork.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
