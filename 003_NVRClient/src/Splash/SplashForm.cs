/*
 * Shows a borderless, always-on-top 400x120 window centred on the screen, with a fixed title
 * picked by bStart and a status line under it. The code that creates it shows it, calls SetStatus
 * for each step from whichever thread runs that step, and closes it at the end.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NVRClient.Splash
{
    /// <summary>
    /// The window shown while the program starts (bStart true) or closes (false); SetStatus shows
    /// the current step and may be called from any thread.
    /// </summary>
    public class SplashForm : Form
    {
        private Label lbTitle;
        private Label lbStatus;

        /// <summary>
        /// Delegate for BeginInvoke; its signature matches SetStatus so the queued call can
        /// re-enter it.
        /// </summary>
        private delegate void SafeSetStatus(string strStatus);

        public SplashForm(bool bStart)
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.BackColor = Color.FromArgb(50, 50, 50);
            this.ClientSize = new Size(400, 120);

            lbTitle = new Label();
            lbTitle.ForeColor = Color.White;
            lbTitle.Font = new Font(this.Font.FontFamily, 16F, FontStyle.Bold);
            lbTitle.Text = bStart ? "NVRClient - Starting" : "NVRClient - Closing";
            lbTitle.SetBounds(20, 20, 360, 40);

            lbStatus = new Label();
            lbStatus.ForeColor = Color.LightGray;
            lbStatus.SetBounds(20, 75, 360, 25);

            this.Controls.Add(lbTitle);
            this.Controls.Add(lbStatus);
        }

        public void SetStatus(string strStatus)
        {
            // Off the UI thread the call is queued with BeginInvoke and returns at once without
            // waiting; when it runs on the UI thread InvokeRequired is false, so that run sets the
            // text.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SafeSetStatus(SetStatus), new object[] { strStatus });
                return;
            }
            lbStatus.Text = strStatus;
            // Refresh repaints the label now rather than at the next paint message, which a UI
            // thread busy with startup or shutdown work may not reach for a while.
            lbStatus.Refresh();
        }
    }
}
