/*
 * Shows a fixed tool-window form without a control box, holding a marquee progress bar and titled
 * by the caller. ProgressStart starts a one-second timer and ProgressEnd stops it, resetting both
 * the bar and the counter. Each tick sets the bar to 0 and steps m_nValue through 0, 20, 40, 60,
 * 80 and 100 before wrapping.
 */
using System;
using System.Windows.Forms;

namespace NVRClient
{
    public class ProgessBar : Form
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ProgressBar progressBar1;
        private int m_nValue = 0;
        private int m_nMaximum = 0;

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


        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.progressBar1.Location = new System.Drawing.Point(2, 4);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(385, 48);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 0;
            // 
            // ProgessBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 63);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ProgessBar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ProgessBar";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so the handler can touch
        /// progressBar1 without marshalling.
        /// </summary>
        Timer timer = new Timer();

        public ProgessBar(String strTitle)
        {
            InitializeComponent();

            this.Text = strTitle;

            timer.Tick += new EventHandler(timer_ControlUsed);
            // The interval is in milliseconds, so ticks fire once a second.
            timer.Interval = 1000;

            this.progressBar1.Maximum = 100;
            this.progressBar1.Minimum = 0;
        }

        private void timer_ControlUsed(object sender, EventArgs e)
        {
            this.progressBar1.Value = 0;

            // Wrap example: at 100 the next step gives 120, which exceeds 100, so m_nValue returns
            // to 0.
            int nVal = m_nValue + 20;
            if (nVal > 100)
            {
                m_nValue = 0;
            }
            else
            {
                m_nValue = nVal;
            }
        }

        public void ProgressEnd()
        {
            timer.Stop();
            this.progressBar1.Value = 0;
            m_nValue = 0;
        }

        public void ProgressStart()
        {
            timer.Start();
            this.progressBar1.Value = 0;
        }   
    }
}
