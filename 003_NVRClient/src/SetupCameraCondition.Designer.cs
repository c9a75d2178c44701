namespace NVRClient
{
    partial class SetupCameraCondition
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupCameraCondition));
            this.labelTitle = new System.Windows.Forms.Label();
            this.webBrowserEx1 = new Magic.Windows.Forms.WebBrowserEx();
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Font = new System.Drawing.Font("Gulim", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(63, 26);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(169, 19);
            this.labelTitle.TabIndex = 13;
            this.labelTitle.Text = "Camera Contidion";
            // 
            // webBrowserEx1
            // 
            this.webBrowserEx1.Location = new System.Drawing.Point(50, 70);
            this.webBrowserEx1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowserEx1.Name = "webBrowserEx1";
            this.webBrowserEx1.Size = new System.Drawing.Size(591, 394);
            this.webBrowserEx1.TabIndex = 15;
            this.webBrowserEx1.Visible = false;
            this.webBrowserEx1.NavigateError += new Magic.Windows.Forms.WebBrowserEx.WebBrowserNavigateErrorEventHandler(this.webBrowserEx1_NavigateError);
            this.webBrowserEx1.NewWindow2 += new Magic.Windows.Forms.WebBrowserEx.WebBrowserNewWindow2EventHandler(this.webBrowserEx1_NewWindow2);
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(50, 70);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(723, 546);
            this.axWebBrowser1.TabIndex = 14;
            this.axWebBrowser1.NavigateError += new AxSHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(this.axWebBrowser1_NavigateError);
            this.axWebBrowser1.NewWindow2 += new AxSHDocVw.DWebBrowserEvents2_NewWindow2EventHandler(this.axWebBrowser1_NewWindow2);
            this.axWebBrowser1.NewWindow3 += new AxSHDocVw.DWebBrowserEvents2_NewWindow3EventHandler(this.axWebBrowser1_NewWindow3);
            // 
            // SetupCameraCondition
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.webBrowserEx1);
            this.Controls.Add(this.axWebBrowser1);
            this.Controls.Add(this.labelTitle);
            this.Name = "SetupCameraCondition";
            this.Size = new System.Drawing.Size(850, 655);
            this.Resize += new System.EventHandler(this.SetupCameraCondition_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelTitle;
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
        private Magic.Windows.Forms.WebBrowserEx webBrowserEx1;
    }
}
