namespace NVRClient
{
    partial class SelectRestoreItem
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelInit;
        private System.Windows.Forms.CheckBox ckView;
        private System.Windows.Forms.CheckBox ckServer;
        private System.Windows.Forms.CheckBox ckScreen;
        private System.Windows.Forms.CheckBox ckBookmark;
        private System.Windows.Forms.CheckBox ckEmap;
        private System.Windows.Forms.GroupBox groupBoxDesc;
        private System.Windows.Forms.Label labelDesc;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;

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
            this.labelInit = new System.Windows.Forms.Label();
            this.ckView = new System.Windows.Forms.CheckBox();
            this.ckServer = new System.Windows.Forms.CheckBox();
            this.ckScreen = new System.Windows.Forms.CheckBox();
            this.ckBookmark = new System.Windows.Forms.CheckBox();
            this.ckEmap = new System.Windows.Forms.CheckBox();
            this.groupBoxDesc = new System.Windows.Forms.GroupBox();
            this.labelDesc = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxDesc.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelInit
            // 
            this.labelInit.Location = new System.Drawing.Point(12, 12);
            this.labelInit.Name = "labelInit";
            this.labelInit.Size = new System.Drawing.Size(340, 16);
            this.labelInit.TabIndex = 0;
            this.labelInit.Text = "Select the items to restore.";
            // 
            // ckView
            // 
            this.ckView.AutoSize = true;
            this.ckView.Location = new System.Drawing.Point(24, 40);
            this.ckView.Name = "ckView";
            this.ckView.Size = new System.Drawing.Size(100, 16);
            this.ckView.TabIndex = 1;
            this.ckView.Text = "Views";
            this.ckView.UseVisualStyleBackColor = true;
            // 
            // ckServer
            // 
            this.ckServer.AutoSize = true;
            this.ckServer.Location = new System.Drawing.Point(24, 64);
            this.ckServer.Name = "ckServer";
            this.ckServer.Size = new System.Drawing.Size(100, 16);
            this.ckServer.TabIndex = 2;
            this.ckServer.Text = "Server";
            this.ckServer.UseVisualStyleBackColor = true;
            // 
            // ckScreen
            // 
            this.ckScreen.AutoSize = true;
            this.ckScreen.Location = new System.Drawing.Point(24, 88);
            this.ckScreen.Name = "ckScreen";
            this.ckScreen.Size = new System.Drawing.Size(100, 16);
            this.ckScreen.TabIndex = 3;
            this.ckScreen.Text = "Client Screen";
            this.ckScreen.UseVisualStyleBackColor = true;
            // 
            // ckBookmark
            // 
            this.ckBookmark.AutoSize = true;
            this.ckBookmark.Location = new System.Drawing.Point(24, 112);
            this.ckBookmark.Name = "ckBookmark";
            this.ckBookmark.Size = new System.Drawing.Size(100, 16);
            this.ckBookmark.TabIndex = 4;
            this.ckBookmark.Text = "Bookmarks";
            this.ckBookmark.UseVisualStyleBackColor = true;
            // 
            // ckEmap
            // 
            this.ckEmap.AutoSize = true;
            this.ckEmap.Location = new System.Drawing.Point(24, 136);
            this.ckEmap.Name = "ckEmap";
            this.ckEmap.Size = new System.Drawing.Size(100, 16);
            this.ckEmap.TabIndex = 5;
            this.ckEmap.Text = "E-Map";
            this.ckEmap.UseVisualStyleBackColor = true;
            // 
            // groupBoxDesc
            // 
            this.groupBoxDesc.Controls.Add(this.labelDesc);
            this.groupBoxDesc.Location = new System.Drawing.Point(12, 164);
            this.groupBoxDesc.Name = "groupBoxDesc";
            this.groupBoxDesc.Size = new System.Drawing.Size(340, 60);
            this.groupBoxDesc.TabIndex = 6;
            this.groupBoxDesc.TabStop = false;
            this.groupBoxDesc.Text = "Description";
            // 
            // labelDesc
            // 
            this.labelDesc.Location = new System.Drawing.Point(10, 20);
            this.labelDesc.Name = "labelDesc";
            this.labelDesc.Size = new System.Drawing.Size(320, 32);
            this.labelDesc.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(158, 234);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(94, 28);
            this.buttonOK.TabIndex = 7;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(258, 234);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(94, 28);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // SelectRestoreItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(364, 274);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Items to Restore";
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxDesc);
            this.Controls.Add(this.ckEmap);
            this.Controls.Add(this.ckBookmark);
            this.Controls.Add(this.ckScreen);
            this.Controls.Add(this.ckServer);
            this.Controls.Add(this.ckView);
            this.Controls.Add(this.labelInit);
            this.Name = "SelectRestoreItem";
            this.ShowInTaskbar = false;
            this.groupBoxDesc.ResumeLayout(false);
            this.groupBoxDesc.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
