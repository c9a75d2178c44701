namespace NVRClient
{
    partial class Popup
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
            this.webBrowserEx1 = new Magic.Windows.Forms.WebBrowserEx();
            this.SuspendLayout();
            // 
            // webBrowserEx1
            // 
            this.webBrowserEx1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowserEx1.Location = new System.Drawing.Point(0, 0);
            this.webBrowserEx1.Name = "webBrowserEx1";
            this.webBrowserEx1.Size = new System.Drawing.Size(284, 262);
            this.webBrowserEx1.TabIndex = 0;
            // 
            // Popup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.webBrowserEx1);
            this.Name = "Popup";
            this.Text = "Popup";
            this.ResumeLayout(false);

        }

        #endregion

        Magic.Windows.Forms.WebBrowserEx webBrowserEx1;
    }
}
