namespace NVRClient
{
    partial class ClientGeneral
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lbGeneralSetup;
        private System.Windows.Forms.CheckBox ckAutoLogin;
        private System.Windows.Forms.Label lbUserID;
        private System.Windows.Forms.Panel panelGeneral;
        private System.Windows.Forms.ComboBox cbAutoLoginUser;
        private System.Windows.Forms.ComboBox cbSavedDays;
        private System.Windows.Forms.CheckBox ckLogDelete;
        private System.Windows.Forms.Label lbLogSavedDay;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.CheckBox ckPTZKeyboardEn;
        private System.Windows.Forms.CheckBox ckEventPopupEn;
        private System.Windows.Forms.ComboBox cbEventPopupTime;
        private System.Windows.Forms.Button buttonRestore;
        private System.Windows.Forms.Button buttonBackup;
        private System.Windows.Forms.GroupBox groupBoxBackup;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox textBoxBrowse;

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
            this.lbGeneralSetup = new System.Windows.Forms.Label();
            this.ckAutoLogin = new System.Windows.Forms.CheckBox();
            this.lbUserID = new System.Windows.Forms.Label();
            this.panelGeneral = new System.Windows.Forms.Panel();
            this.groupBoxBackup = new System.Windows.Forms.GroupBox();
            this.textBoxBrowse = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonBackup = new System.Windows.Forms.Button();
            this.buttonRestore = new System.Windows.Forms.Button();
            this.cbEventPopupTime = new System.Windows.Forms.ComboBox();
            this.ckEventPopupEn = new System.Windows.Forms.CheckBox();
            this.ckPTZKeyboardEn = new System.Windows.Forms.CheckBox();
            this.btnApply = new System.Windows.Forms.Button();
            this.cbSavedDays = new System.Windows.Forms.ComboBox();
            this.cbAutoLoginUser = new System.Windows.Forms.ComboBox();
            this.ckLogDelete = new System.Windows.Forms.CheckBox();
            this.lbLogSavedDay = new System.Windows.Forms.Label();
            this.panelGeneral.SuspendLayout();
            this.groupBoxBackup.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbGeneralSetup
            // 
            this.lbGeneralSetup.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lbGeneralSetup.AutoSize = true;
            this.lbGeneralSetup.BackColor = System.Drawing.Color.Transparent;
            this.lbGeneralSetup.Font = new System.Drawing.Font("Gulim", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbGeneralSetup.Location = new System.Drawing.Point(27, 17);
            this.lbGeneralSetup.Name = "lbGeneralSetup";
            this.lbGeneralSetup.Size = new System.Drawing.Size(219, 16);
            this.lbGeneralSetup.TabIndex = 29;
            this.lbGeneralSetup.Text = "NVRClient General Setting";
            // 
            // ckAutoLogin
            // 
            this.ckAutoLogin.AutoSize = true;
            this.ckAutoLogin.Location = new System.Drawing.Point(22, 20);
            this.ckAutoLogin.Name = "ckAutoLogin";
            this.ckAutoLogin.Size = new System.Drawing.Size(88, 16);
            this.ckAutoLogin.TabIndex = 30;
            this.ckAutoLogin.Text = "자동 로그인";
            this.ckAutoLogin.UseVisualStyleBackColor = true;
            this.ckAutoLogin.CheckedChanged += new System.EventHandler(this.ckAutoLogin_CheckedChanged);
            // 
            // lbUserID
            // 
            this.lbUserID.AutoSize = true;
            this.lbUserID.Location = new System.Drawing.Point(149, 21);
            this.lbUserID.Name = "lbUserID";
            this.lbUserID.Size = new System.Drawing.Size(56, 12);
            this.lbUserID.TabIndex = 31;
            this.lbUserID.Text = "사용자 ID";
            // 
            // panelGeneral
            // 
            this.panelGeneral.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.panelGeneral.BackColor = System.Drawing.Color.Transparent;
            this.panelGeneral.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelGeneral.Controls.Add(this.groupBoxBackup);
            this.panelGeneral.Controls.Add(this.cbEventPopupTime);
            this.panelGeneral.Controls.Add(this.ckEventPopupEn);
            this.panelGeneral.Controls.Add(this.ckPTZKeyboardEn);
            this.panelGeneral.Controls.Add(this.btnApply);
            this.panelGeneral.Controls.Add(this.cbSavedDays);
            this.panelGeneral.Controls.Add(this.cbAutoLoginUser);
            this.panelGeneral.Controls.Add(this.ckLogDelete);
            this.panelGeneral.Controls.Add(this.lbLogSavedDay);
            this.panelGeneral.Controls.Add(this.ckAutoLogin);
            this.panelGeneral.Controls.Add(this.lbUserID);
            this.panelGeneral.Location = new System.Drawing.Point(30, 47);
            this.panelGeneral.Name = "panelGeneral";
            this.panelGeneral.Size = new System.Drawing.Size(664, 453);
            this.panelGeneral.TabIndex = 33;
            // 
            // groupBoxBackup
            // 
            this.groupBoxBackup.Controls.Add(this.textBoxBrowse);
            this.groupBoxBackup.Controls.Add(this.buttonBrowse);
            this.groupBoxBackup.Controls.Add(this.buttonBackup);
            this.groupBoxBackup.Controls.Add(this.buttonRestore);
            this.groupBoxBackup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupBoxBackup.Location = new System.Drawing.Point(22, 145);
            this.groupBoxBackup.Name = "groupBoxBackup";
            this.groupBoxBackup.Size = new System.Drawing.Size(327, 88);
            this.groupBoxBackup.TabIndex = 39;
            this.groupBoxBackup.TabStop = false;
            this.groupBoxBackup.Text = "Client Setting Backup && Restore";
            // 
            // textBoxBrowse
            // 
            this.textBoxBrowse.Location = new System.Drawing.Point(49, 55);
            this.textBoxBrowse.Name = "textBoxBrowse";
            this.textBoxBrowse.ReadOnly = true;
            this.textBoxBrowse.Size = new System.Drawing.Size(272, 21);
            this.textBoxBrowse.TabIndex = 3;
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(14, 53);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(26, 23);
            this.buttonBrowse.TabIndex = 2;
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonBackup
            // 
            this.buttonBackup.Location = new System.Drawing.Point(14, 23);
            this.buttonBackup.Name = "buttonBackup";
            this.buttonBackup.Size = new System.Drawing.Size(152, 23);
            this.buttonBackup.TabIndex = 0;
            this.buttonBackup.Text = "buttonBackup";
            this.buttonBackup.UseVisualStyleBackColor = true;
            this.buttonBackup.Click += new System.EventHandler(this.buttonBackup_Click);
            // 
            // buttonRestore
            // 
            this.buttonRestore.Location = new System.Drawing.Point(169, 23);
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.Size = new System.Drawing.Size(152, 23);
            this.buttonRestore.TabIndex = 1;
            this.buttonRestore.Text = "buttonRestore";
            this.buttonRestore.UseVisualStyleBackColor = true;
            this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
            // 
            // cbEventPopupTime
            // 
            this.cbEventPopupTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEventPopupTime.FormattingEnabled = true;
            this.cbEventPopupTime.Items.AddRange(new object[] {
            "3",
            "5",
            "10",
            "15",
            "30",
            "60"});
            this.cbEventPopupTime.Location = new System.Drawing.Point(228, 109);
            this.cbEventPopupTime.Name = "cbEventPopupTime";
            this.cbEventPopupTime.Size = new System.Drawing.Size(121, 20);
            this.cbEventPopupTime.TabIndex = 37;
            this.cbEventPopupTime.SelectedIndexChanged += new System.EventHandler(this.cbEventPopupTime_SelectedIndexChanged);
            // 
            // ckEventPopupEn
            // 
            this.ckEventPopupEn.AutoSize = true;
            this.ckEventPopupEn.Location = new System.Drawing.Point(22, 111);
            this.ckEventPopupEn.Name = "ckEventPopupEn";
            this.ckEventPopupEn.Size = new System.Drawing.Size(116, 16);
            this.ckEventPopupEn.TabIndex = 36;
            this.ckEventPopupEn.Text = "이벤트 팝업 허용";
            this.ckEventPopupEn.UseVisualStyleBackColor = true;
            this.ckEventPopupEn.CheckedChanged += new System.EventHandler(this.ckEventPopupEn_CheckedChanged);
            // 
            // ckPTZKeyboardEn
            // 
            this.ckPTZKeyboardEn.AutoSize = true;
            this.ckPTZKeyboardEn.Location = new System.Drawing.Point(22, 80);
            this.ckPTZKeyboardEn.Name = "ckPTZKeyboardEn";
            this.ckPTZKeyboardEn.Size = new System.Drawing.Size(112, 16);
            this.ckPTZKeyboardEn.TabIndex = 35;
            this.ckPTZKeyboardEn.Text = "PTZ키보드 허용";
            this.ckPTZKeyboardEn.UseVisualStyleBackColor = true;
            this.ckPTZKeyboardEn.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ckPTZKeyboardEn_MouseDown);
            this.ckPTZKeyboardEn.CheckedChanged += new System.EventHandler(this.ckPTZKeyboardEn_CheckedChanged);
            // 
            // btnApply
            // 
            this.btnApply.Location = new System.Drawing.Point(370, 45);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(75, 23);
            this.btnApply.TabIndex = 34;
            this.btnApply.Text = "적용";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // cbSavedDays
            // 
            this.cbSavedDays.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSavedDays.FormattingEnabled = true;
            this.cbSavedDays.Items.AddRange(new object[] {
            "7",
            "15",
            "30",
            "60",
            "90",
            "180",
            "365"});
            this.cbSavedDays.Location = new System.Drawing.Point(228, 47);
            this.cbSavedDays.Name = "cbSavedDays";
            this.cbSavedDays.Size = new System.Drawing.Size(121, 20);
            this.cbSavedDays.TabIndex = 33;
            this.cbSavedDays.SelectedIndexChanged += new System.EventHandler(this.cbSavedDays_SelectedIndexChanged);
            // 
            // cbAutoLoginUser
            // 
            this.cbAutoLoginUser.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAutoLoginUser.FormattingEnabled = true;
            this.cbAutoLoginUser.Location = new System.Drawing.Point(228, 18);
            this.cbAutoLoginUser.Name = "cbAutoLoginUser";
            this.cbAutoLoginUser.Size = new System.Drawing.Size(121, 20);
            this.cbAutoLoginUser.TabIndex = 33;
            this.cbAutoLoginUser.SelectedIndexChanged += new System.EventHandler(this.cbAutoLoginUser_SelectedIndexChanged);
            // 
            // ckLogDelete
            // 
            this.ckLogDelete.AutoSize = true;
            this.ckLogDelete.Location = new System.Drawing.Point(22, 49);
            this.ckLogDelete.Name = "ckLogDelete";
            this.ckLogDelete.Size = new System.Drawing.Size(76, 16);
            this.ckLogDelete.TabIndex = 30;
            this.ckLogDelete.Text = "로그 삭제";
            this.ckLogDelete.UseVisualStyleBackColor = true;
            this.ckLogDelete.CheckedChanged += new System.EventHandler(this.ckLogDelete_CheckedChanged);
            // 
            // lbLogSavedDay
            // 
            this.lbLogSavedDay.AutoSize = true;
            this.lbLogSavedDay.Location = new System.Drawing.Point(148, 49);
            this.lbLogSavedDay.Name = "lbLogSavedDay";
            this.lbLogSavedDay.Size = new System.Drawing.Size(57, 12);
            this.lbLogSavedDay.TabIndex = 31;
            this.lbLogSavedDay.Text = "보관 일수";
            // 
            // ClientGeneral
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.panelGeneral);
            this.Controls.Add(this.lbGeneralSetup);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "ClientGeneral";
            this.Size = new System.Drawing.Size(716, 517);
            this.Load += new System.EventHandler(this.ClientGeneral_Load);
            this.panelGeneral.ResumeLayout(false);
            this.panelGeneral.PerformLayout();
            this.groupBoxBackup.ResumeLayout(false);
            this.groupBoxBackup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
