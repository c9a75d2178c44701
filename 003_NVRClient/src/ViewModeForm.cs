/*
 * Builds a small tool window of flat buttons, one per tile count in m_nLayouts, each carrying its
 * count in Tag. The owner places the window, since StartPosition is Manual, and listens to
 * Event_SelectedLayout. On Load the buttons get their skin images and the window a caption from
 * the main window. Each time it becomes visible, the buttons are filtered for the Search menu. A
 * click, a loss of focus or the close box all hide it rather than close it, so one instance serves
 * every use.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// The layout picker of the live view: one button per layout; Event_SelectedLayout gives the
    /// chosen layout (the number of tiles, as an int in sender). It hides when a layout is chosen
    /// or when it loses the focus.
    /// </summary>
    public partial class ViewModeForm : Form
    {
        public event EventHandler Event_SelectedLayout;

        /// <summary>
        /// Eleven counts in two six-wide rows leave the last slot empty.
        /// </summary>
        private readonly int[] m_nLayouts = { 4, 6, 8, 9, 10, 12, 16, 25, 32, 36, 64 };
        private FlowLayoutPanel panelLayouts;

        public ViewModeForm()
        {
            this.InitializeComponent();
            foreach (int nLayout in this.m_nLayouts)
            {
                Button btn = new Button();
                btn.Name = "btn" + nLayout + "View";
                btn.Tag = nLayout;
                // 44 pixels plus a 2-pixel margin on each side makes a 48-pixel slot; the client
                // width 6*48+4 fits six slots a row inside the panel's 2-pixel padding.
                btn.Size = new Size(0x2c, 0x2c);
                btn.Margin = new Padding(2);
                btn.FlatStyle = FlatStyle.Flat;
                btn.Text = nLayout.ToString();
                btn.TextAlign = ContentAlignment.BottomCenter;
                btn.ImageAlign = ContentAlignment.TopCenter;
                btn.Click += new EventHandler(this.btnLayout_Click);
                this.panelLayouts.Controls.Add(btn);
            }
        }

        /// <summary>
        /// The client size of 292x100 fits two rows of 48-pixel slots plus padding, and
        /// AutoScaleMode None keeps those pixel sizes at any DPI. The Load, VisibleChanged,
        /// Deactivate and FormClosing handlers are hooked up here.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelLayouts = new FlowLayoutPanel();
            base.SuspendLayout();
            this.panelLayouts.Dock = DockStyle.Fill;
            this.panelLayouts.Padding = new Padding(2);
            this.panelLayouts.Name = "panelLayouts";
            base.AutoScaleMode = AutoScaleMode.None;
            base.ClientSize = new Size(6 * 0x30 + 4, 2 * 0x30 + 4);
            base.Controls.Add(this.panelLayouts);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ViewModeForm";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.Manual;
            base.TopMost = true;
            base.Load += new EventHandler(this.ViewModeForm_Load);
            base.VisibleChanged += new EventHandler(this.ViewModeForm_VisibleChanged);
            base.Deactivate += new EventHandler(this.ViewModeForm_Deactivate);
            base.FormClosing += new FormClosingEventHandler(this.ViewModeForm_FormClosing);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Load runs once, at the first show, so the skin images are read once. Without a main
        /// window the buttons keep only their text.
        /// </summary>
        private void ViewModeForm_Load(object sender, EventArgs e)
        {
            try
            {
                if (Program.mainWnd == null)
                    return;
                this.Text = Program.mainWnd.m_ResourceManager.GetString("MAIN_VIEW");
                foreach (Button btn in this.panelLayouts.Controls)
                {
                    // Example: the 16 button looks for "tsb16View.png" in the skins folder and is
                    // skipped if the file is missing. An exception ends the loop, is logged, and
                    // leaves the remaining buttons without images.
                    string strPath = Program.mainWnd.NVRCLIENT_SKINSPATH + "tsb" + btn.Tag + "View.png";
                    if (File.Exists(strPath))
                        btn.Image = Image.FromFile(strPath);
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// In Search, as on the toolbar, only the layouts up to MAX_SEARCH_CH tiles.
        /// </summary>
        private void ViewModeForm_VisibleChanged(object sender, EventArgs e)
        {
            // Runs on every show, because curMenu may change between shows; becoming hidden needs
            // nothing.
            if (!this.Visible || Program.mainWnd == null)
                return;
            // Outside Search every button shows; in Search a count above MAX_SEARCH_CH is hidden,
            // so a limit of 16 leaves 4 to 16. Tag unboxes to int because an int was stored.
            foreach (Button btn in this.panelLayouts.Controls)
                btn.Visible = !Program.mainWnd.curMenu.Equals("Search") || (int)btn.Tag <= Program.mainWnd.MAX_SEARCH_CH;
        }

        private void btnLayout_Click(object sender, EventArgs e)
        {
            // Hides first, so the handler runs with the picker already gone.
            this.Hide();
            // The count goes in sender as a boxed int, not the button.
            if (this.Event_SelectedLayout != null)
                this.Event_SelectedLayout((int)((Button)sender).Tag, e);
        }

        private void ViewModeForm_Deactivate(object sender, EventArgs e)
        {
            this.Hide();
        }

        // Closing only hides it, for the next use.
        private void ViewModeForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close becomes a hide; a close for application exit or from code goes
            // through and disposes the form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
    }
}
