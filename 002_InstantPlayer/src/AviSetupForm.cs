/*
 * A modal dialog that collects a frame rate and a target folder for AVI output. Callers read the
 * choices back through FrameRate and SaveDir once ShowDialog returns OK. The OK and Cancel buttons
 * close the dialog by carrying their own DialogResult, so the form has no close handler of its
 * own. The "..." button opens a folder browser that starts at the current text and writes the
 * chosen path back into the text box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace InstantPlayer
{
    /// <summary>
    /// Asks for the frame rate and the folder of the AVI file the played frames are saved in.
    /// </summary>
    public class AviSetupForm : Form
    {
        /// <summary>
        /// The spinner's Minimum and Maximum, set in the constructor, also serve as the limits that
        /// the FrameRate setter clamps to.
        /// </summary>
        private NumericUpDown nudFrameRate;
        private TextBox tbSaveDir;
        private Button btnBrowse;
        private Button btnOK;
        private Button btnCancel;

        public int FrameRate
        {
            get { return (int)nudFrameRate.Value; }
            // Out-of-range values are clamped rather than rejected. For example, 60 becomes 30 and
            // 0 becomes 1, so assigning a value never throws.
            set { nudFrameRate.Value = Math.Max(nudFrameRate.Minimum, Math.Min(nudFrameRate.Maximum, value)); }
        }

        public string SaveDir
        {
            // The text is returned exactly as typed, and nothing in this form checks that the
            // folder exists.
            get { return tbSaveDir.Text; }
            set { tbSaveDir.Text = value; }
        }

        public AviSetupForm()
        {
            this.Text = "AVI";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new Size(360, 110);

            Label lbFrameRate = new Label();
            lbFrameRate.Text = "Frame rate";
            lbFrameRate.SetBounds(10, 14, 80, 20);
            nudFrameRate = new NumericUpDown();
            // The range is 1 to 30, so any rate read from this form is at least 1.
            nudFrameRate.Minimum = 1;
            nudFrameRate.Maximum = 30;
            nudFrameRate.SetBounds(95, 10, 60, 20);

            Label lbSaveDir = new Label();
            lbSaveDir.Text = "Folder";
            lbSaveDir.SetBounds(10, 44, 80, 20);
            tbSaveDir = new TextBox();
            tbSaveDir.SetBounds(95, 40, 210, 20);
            // The folder starts as the user's Personal (Documents) folder until the caller assigns
            // SaveDir.
            tbSaveDir.Text = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            btnBrowse = new Button();
            btnBrowse.Text = "...";
            btnBrowse.SetBounds(310, 39, 40, 23);
            btnBrowse.Click += new EventHandler(btnBrowse_Click);

            btnOK = new Button();
            btnOK.Text = "OK";
            // Setting DialogResult on a button makes a click end ShowDialog with that result, with
            // no click handler needed.
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(190, 75, 75, 25);
            btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(275, 75, 75, 25);
            // These two assignments make Enter act as OK and Escape act as Cancel.
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;

            this.Controls.AddRange(new Control[] { lbFrameRate, nudFrameRate, lbSaveDir, tbSaveDir, btnBrowse, btnOK, btnCancel });
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                // The browser opens at the folder currently typed. If the user cancels, the text
                // box keeps its old value.
                dlg.SelectedPath = tbSaveDir.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    tbSaveDir.Text = dlg.SelectedPath;
                }
            }
        }
    }
}
