namespace NVRClient
{
    partial class ClientUsers
    {
        /// <summary> 
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelList;
        private System.Windows.Forms.ListBox listBoxUser;
        private System.Windows.Forms.GroupBox groupBoxUser;
        private System.Windows.Forms.Label labelID;
        private System.Windows.Forms.TextBox textBoxID;
        private System.Windows.Forms.Label labelPW;
        private System.Windows.Forms.TextBox textBoxPW;
        private System.Windows.Forms.Label labelConfirm;
        private System.Windows.Forms.TextBox textBoxConfirm;
        private System.Windows.Forms.Label labelAccount;
        private System.Windows.Forms.DataGridView dataGridViewAccount;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonDelete;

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
            this.labelList = new System.Windows.Forms.Label();
            this.listBoxUser = new System.Windows.Forms.ListBox();
            this.groupBoxUser = new System.Windows.Forms.GroupBox();
            this.labelID = new System.Windows.Forms.Label();
            this.textBoxID = new System.Windows.Forms.TextBox();
            this.labelPW = new System.Windows.Forms.Label();
            this.textBoxPW = new System.Windows.Forms.TextBox();
            this.labelConfirm = new System.Windows.Forms.Label();
            this.textBoxConfirm = new System.Windows.Forms.TextBox();
            this.labelAccount = new System.Windows.Forms.Label();
            this.dataGridViewAccount = new System.Windows.Forms.DataGridView();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAccount)).BeginInit();
            this.groupBoxUser.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Gulim", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(63, 26);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(80, 19);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "Users";
            // 
            // labelList
            // 
            this.labelList.Location = new System.Drawing.Point(40, 60);
            this.labelList.Name = "labelList";
            this.labelList.Size = new System.Drawing.Size(200, 16);
            this.labelList.TabIndex = 1;
            this.labelList.Text = "User List";
            // 
            // listBoxUser
            // 
            this.listBoxUser.Location = new System.Drawing.Point(40, 80);
            this.listBoxUser.Name = "listBoxUser";
            this.listBoxUser.Size = new System.Drawing.Size(200, 388);
            this.listBoxUser.TabIndex = 2;
            this.listBoxUser.SelectedIndexChanged += new System.EventHandler(this.listBoxUser_SelectedIndexChanged);
            // 
            // groupBoxUser
            // 
            this.groupBoxUser.Controls.Add(this.labelID);
            this.groupBoxUser.Controls.Add(this.textBoxID);
            this.groupBoxUser.Controls.Add(this.labelPW);
            this.groupBoxUser.Controls.Add(this.textBoxPW);
            this.groupBoxUser.Controls.Add(this.labelConfirm);
            this.groupBoxUser.Controls.Add(this.textBoxConfirm);
            this.groupBoxUser.Location = new System.Drawing.Point(260, 60);
            this.groupBoxUser.Name = "groupBoxUser";
            this.groupBoxUser.Size = new System.Drawing.Size(536, 110);
            this.groupBoxUser.TabIndex = 3;
            this.groupBoxUser.Text = "User Setting";
            this.groupBoxUser.TabStop = false;
            // 
            // labelID
            // 
            this.labelID.Location = new System.Drawing.Point(16, 25);
            this.labelID.Name = "labelID";
            this.labelID.Size = new System.Drawing.Size(120, 16);
            this.labelID.TabIndex = 0;
            this.labelID.Text = "User ID";
            // 
            // textBoxID
            // 
            this.textBoxID.Location = new System.Drawing.Point(150, 22);
            this.textBoxID.Name = "textBoxID";
            this.textBoxID.Size = new System.Drawing.Size(200, 21);
            this.textBoxID.TabIndex = 1;
            // 
            // labelPW
            // 
            this.labelPW.Location = new System.Drawing.Point(16, 52);
            this.labelPW.Name = "labelPW";
            this.labelPW.Size = new System.Drawing.Size(120, 16);
            this.labelPW.TabIndex = 2;
            this.labelPW.Text = "Password";
            // 
            // textBoxPW
            // 
            this.textBoxPW.Location = new System.Drawing.Point(150, 49);
            this.textBoxPW.Name = "textBoxPW";
            this.textBoxPW.PasswordChar = '*';
            this.textBoxPW.Size = new System.Drawing.Size(200, 21);
            this.textBoxPW.TabIndex = 3;
            // 
            // labelConfirm
            // 
            this.labelConfirm.Location = new System.Drawing.Point(16, 79);
            this.labelConfirm.Name = "labelConfirm";
            this.labelConfirm.Size = new System.Drawing.Size(120, 16);
            this.labelConfirm.TabIndex = 4;
            this.labelConfirm.Text = "Confirm";
            // 
            // textBoxConfirm
            // 
            this.textBoxConfirm.Location = new System.Drawing.Point(150, 76);
            this.textBoxConfirm.Name = "textBoxConfirm";
            this.textBoxConfirm.PasswordChar = '*';
            this.textBoxConfirm.Size = new System.Drawing.Size(200, 21);
            this.textBoxConfirm.TabIndex = 5;
            // 
            // labelAccount
            // 
            this.labelAccount.Location = new System.Drawing.Point(260, 180);
            this.labelAccount.Name = "labelAccount";
            this.labelAccount.Size = new System.Drawing.Size(300, 16);
            this.labelAccount.TabIndex = 4;
            this.labelAccount.Text = "Server Permission";
            // 
            // dataGridViewAccount
            // 
            this.dataGridViewAccount.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewAccount.Location = new System.Drawing.Point(260, 200);
            this.dataGridViewAccount.Name = "dataGridViewAccount";
            this.dataGridViewAccount.RowTemplate.Height = 23;
            this.dataGridViewAccount.Size = new System.Drawing.Size(536, 230);
            this.dataGridViewAccount.TabIndex = 5;
            this.dataGridViewAccount.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridViewAccount_CellFormatting);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Location = new System.Drawing.Point(450, 440);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(110, 28);
            this.buttonAdd.TabIndex = 6;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Location = new System.Drawing.Point(568, 440);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(110, 28);
            this.buttonEdit.TabIndex = 7;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(686, 440);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(110, 28);
            this.buttonDelete.TabIndex = 8;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // ClientUsers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.dataGridViewAccount);
            this.Controls.Add(this.labelAccount);
            this.Controls.Add(this.groupBoxUser);
            this.Controls.Add(this.listBoxUser);
            this.Controls.Add(this.labelList);
            this.Controls.Add(this.labelTitle);
            this.Name = "ClientUsers";
            this.Size = new System.Drawing.Size(850, 655);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAccount)).EndInit();
            this.groupBoxUser.ResumeLayout(false);
            this.groupBoxUser.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
