namespace NVRClient
{
    partial class SetupUser
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.DataGridView dataGridViewUser;
        private System.Windows.Forms.GroupBox groupBoxUser;
        private System.Windows.Forms.Label labelID;
        private System.Windows.Forms.TextBox textBoxID;
        private System.Windows.Forms.Label labelPW;
        private System.Windows.Forms.TextBox textBoxPW;
        private System.Windows.Forms.Label labelConfirm;
        private System.Windows.Forms.TextBox textBoxConfirm;
        private System.Windows.Forms.Label labelGroup;
        private System.Windows.Forms.ComboBox comboBoxGroup;
        private System.Windows.Forms.GroupBox groupBoxPermission;
        private System.Windows.Forms.CheckedListBox checkedListBoxMenu;
        private System.Windows.Forms.CheckedListBox checkedListBoxSetup;
        private System.Windows.Forms.CheckedListBox checkedListBoxCamera;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonGroup;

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
            this.dataGridViewUser = new System.Windows.Forms.DataGridView();
            this.groupBoxUser = new System.Windows.Forms.GroupBox();
            this.labelID = new System.Windows.Forms.Label();
            this.textBoxID = new System.Windows.Forms.TextBox();
            this.labelPW = new System.Windows.Forms.Label();
            this.textBoxPW = new System.Windows.Forms.TextBox();
            this.labelConfirm = new System.Windows.Forms.Label();
            this.textBoxConfirm = new System.Windows.Forms.TextBox();
            this.labelGroup = new System.Windows.Forms.Label();
            this.comboBoxGroup = new System.Windows.Forms.ComboBox();
            this.groupBoxPermission = new System.Windows.Forms.GroupBox();
            this.checkedListBoxMenu = new System.Windows.Forms.CheckedListBox();
            this.checkedListBoxSetup = new System.Windows.Forms.CheckedListBox();
            this.checkedListBoxCamera = new System.Windows.Forms.CheckedListBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonGroup = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewUser)).BeginInit();
            this.groupBoxUser.SuspendLayout();
            this.groupBoxPermission.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Gulim", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(63, 26);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(140, 19);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "User Manager";
            // 
            // dataGridViewUser
            // 
            this.dataGridViewUser.AllowUserToDeleteRows = false;
            this.dataGridViewUser.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewUser.Location = new System.Drawing.Point(40, 67);
            this.dataGridViewUser.Name = "dataGridViewUser";
            this.dataGridViewUser.RowTemplate.Height = 23;
            this.dataGridViewUser.Size = new System.Drawing.Size(300, 406);
            this.dataGridViewUser.TabIndex = 1;
            this.dataGridViewUser.SelectionChanged += new System.EventHandler(this.dataGridViewUser_SelectionChanged);
            // 
            // groupBoxUser
            // 
            this.groupBoxUser.Controls.Add(this.labelID);
            this.groupBoxUser.Controls.Add(this.textBoxID);
            this.groupBoxUser.Controls.Add(this.labelPW);
            this.groupBoxUser.Controls.Add(this.textBoxPW);
            this.groupBoxUser.Controls.Add(this.labelConfirm);
            this.groupBoxUser.Controls.Add(this.textBoxConfirm);
            this.groupBoxUser.Controls.Add(this.labelGroup);
            this.groupBoxUser.Controls.Add(this.comboBoxGroup);
            this.groupBoxUser.Location = new System.Drawing.Point(360, 67);
            this.groupBoxUser.Name = "groupBoxUser";
            this.groupBoxUser.Size = new System.Drawing.Size(436, 130);
            this.groupBoxUser.TabIndex = 2;
            this.groupBoxUser.TabStop = false;
            this.groupBoxUser.Text = "User Setting";
            // 
            // labelID
            // 
            this.labelID.Location = new System.Drawing.Point(16, 25);
            this.labelID.Name = "labelID";
            this.labelID.Size = new System.Drawing.Size(110, 16);
            this.labelID.TabIndex = 0;
            this.labelID.Text = "User ID";
            // 
            // textBoxID
            // 
            this.textBoxID.Location = new System.Drawing.Point(130, 22);
            this.textBoxID.Name = "textBoxID";
            this.textBoxID.Size = new System.Drawing.Size(180, 21);
            this.textBoxID.TabIndex = 1;
            // 
            // labelPW
            // 
            this.labelPW.Location = new System.Drawing.Point(16, 52);
            this.labelPW.Name = "labelPW";
            this.labelPW.Size = new System.Drawing.Size(110, 16);
            this.labelPW.TabIndex = 2;
            this.labelPW.Text = "Password";
            // 
            // textBoxPW
            // 
            this.textBoxPW.Location = new System.Drawing.Point(130, 49);
            this.textBoxPW.Name = "textBoxPW";
            this.textBoxPW.PasswordChar = '*';
            this.textBoxPW.Size = new System.Drawing.Size(180, 21);
            this.textBoxPW.TabIndex = 3;
            // 
            // labelConfirm
            // 
            this.labelConfirm.Location = new System.Drawing.Point(16, 79);
            this.labelConfirm.Name = "labelConfirm";
            this.labelConfirm.Size = new System.Drawing.Size(110, 16);
            this.labelConfirm.TabIndex = 4;
            this.labelConfirm.Text = "Confirm";
            // 
            // textBoxConfirm
            // 
            this.textBoxConfirm.Location = new System.Drawing.Point(130, 76);
            this.textBoxConfirm.Name = "textBoxConfirm";
            this.textBoxConfirm.PasswordChar = '*';
            this.textBoxConfirm.Size = new System.Drawing.Size(180, 21);
            this.textBoxConfirm.TabIndex = 5;
            // 
            // labelGroup
            // 
            this.labelGroup.Location = new System.Drawing.Point(16, 106);
            this.labelGroup.Name = "labelGroup";
            this.labelGroup.Size = new System.Drawing.Size(110, 16);
            this.labelGroup.TabIndex = 6;
            this.labelGroup.Text = "Group Name";
            // 
            // comboBoxGroup
            // 
            this.comboBoxGroup.Location = new System.Drawing.Point(130, 103);
            this.comboBoxGroup.Name = "comboBoxGroup";
            this.comboBoxGroup.Size = new System.Drawing.Size(180, 20);
            this.comboBoxGroup.TabIndex = 7;
            // 
            // groupBoxPermission
            // 
            this.groupBoxPermission.Controls.Add(this.checkedListBoxMenu);
            this.groupBoxPermission.Controls.Add(this.checkedListBoxSetup);
            this.groupBoxPermission.Controls.Add(this.checkedListBoxCamera);
            this.groupBoxPermission.Location = new System.Drawing.Point(360, 203);
            this.groupBoxPermission.Name = "groupBoxPermission";
            this.groupBoxPermission.Size = new System.Drawing.Size(436, 230);
            this.groupBoxPermission.TabIndex = 3;
            this.groupBoxPermission.TabStop = false;
            this.groupBoxPermission.Text = "User Permission";
            // 
            // checkedListBoxMenu
            // 
            this.checkedListBoxMenu.CheckOnClick = true;
            this.checkedListBoxMenu.Location = new System.Drawing.Point(12, 22);
            this.checkedListBoxMenu.Name = "checkedListBoxMenu";
            this.checkedListBoxMenu.Size = new System.Drawing.Size(130, 196);
            this.checkedListBoxMenu.TabIndex = 0;
            // 
            // checkedListBoxSetup
            // 
            this.checkedListBoxSetup.CheckOnClick = true;
            this.checkedListBoxSetup.Location = new System.Drawing.Point(150, 22);
            this.checkedListBoxSetup.Name = "checkedListBoxSetup";
            this.checkedListBoxSetup.Size = new System.Drawing.Size(140, 196);
            this.checkedListBoxSetup.TabIndex = 1;
            // 
            // checkedListBoxCamera
            // 
            this.checkedListBoxCamera.CheckOnClick = true;
            this.checkedListBoxCamera.Location = new System.Drawing.Point(298, 22);
            this.checkedListBoxCamera.Name = "checkedListBoxCamera";
            this.checkedListBoxCamera.Size = new System.Drawing.Size(126, 196);
            this.checkedListBoxCamera.TabIndex = 2;
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(360, 442);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(104, 31);
            this.buttonAdd.TabIndex = 4;
            this.buttonAdd.Text = "Add User";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Location = new System.Drawing.Point(470, 442);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(104, 31);
            this.buttonEdit.TabIndex = 5;
            this.buttonEdit.Text = "Edit User";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(580, 442);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(104, 31);
            this.buttonDelete.TabIndex = 6;
            this.buttonDelete.Text = "Delete User";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonGroup
            // 
            this.buttonGroup.Location = new System.Drawing.Point(690, 442);
            this.buttonGroup.Name = "buttonGroup";
            this.buttonGroup.Size = new System.Drawing.Size(106, 31);
            this.buttonGroup.TabIndex = 7;
            this.buttonGroup.Text = "Apply All";
            this.buttonGroup.UseVisualStyleBackColor = true;
            this.buttonGroup.Click += new System.EventHandler(this.buttonGroup_Click);
            // 
            // SetupUser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonGroup);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.groupBoxPermission);
            this.Controls.Add(this.groupBoxUser);
            this.Controls.Add(this.dataGridViewUser);
            this.Controls.Add(this.labelTitle);
            this.Name = "SetupUser";
            this.Size = new System.Drawing.Size(850, 655);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewUser)).EndInit();
            this.groupBoxUser.ResumeLayout(false);
            this.groupBoxUser.PerformLayout();
            this.groupBoxPermission.ResumeLayout(false);
            this.groupBoxPermission.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
