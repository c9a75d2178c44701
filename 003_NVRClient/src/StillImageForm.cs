/*
 * Holds one camera still as a Bitmap and shows it zoomed in a black picture box, under a line
 * naming the camera and time and above Save, Print and Close buttons. Each SetInfo turns its
 * source into a Bitmap: a picture file, or a YV12 frame converted by FromYV12. It then hands the
 * Bitmap to SetImage, which swaps it in and owns it from then on. The Save and Print handlers do
 * nothing until a picture is set. Saving picks the format from the chosen file name, and printing
 * draws the info line and the picture scaled to the page.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Shows a still picture of a camera and saves it to a file or prints it.
    /// </summary>
    public partial class StillImageForm : Form
    {
        private PictureBox pictureBox1;
        private Label lbInfo;
        private FlowLayoutPanel panelButtons;
        private Button btnSave;
        private Button btnPrint;
        private Button btnClose;
        /// <summary>
        /// Owned by the form: SetImage disposes the previous bitmap when a new one arrives.
        /// </summary>
        private Bitmap m_image;
        /// <summary>
        /// Camera name of the current picture, used to build the default file name when saving;
        /// empty when no camera was given.
        /// </summary>
        private string m_strName = "";

        public StillImageForm()
        {
            this.Text = "Still Image";
            this.ClientSize = new Size(660, 560);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;

            lbInfo = new Label();
            lbInfo.Dock = DockStyle.Top;
            lbInfo.Height = 24;
            lbInfo.TextAlign = ContentAlignment.MiddleLeft;

            pictureBox1 = new PictureBox();
            pictureBox1.Dock = DockStyle.Fill;
            pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox1.BackColor = Color.Black;

            panelButtons = new FlowLayoutPanel();
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Height = 34;
            // Right to left, so the first button added is the rightmost: Close at the right edge,
            // then Print, then Save to its left.
            panelButtons.FlowDirection = FlowDirection.RightToLeft;
            btnClose = AddButton("btnClose", "Close");
            btnClose.Click += delegate { this.Close(); };
            btnPrint = AddButton("btnPrint", "Print");
            btnPrint.Click += new EventHandler(btnPrint_Click);
            btnSave = AddButton("btnSave", "Save");
            btnSave.Click += new EventHandler(btnSave_Click);
            // Esc presses Close.
            this.CancelButton = btnClose;

            // The Fill control is added first so it docks last: the label and the button panel
            // take the top and bottom strips, and the picture gets the space left between them.
            this.Controls.Add(pictureBox1);
            this.Controls.Add(lbInfo);
            this.Controls.Add(panelButtons);
        }

        /// <summary>
        /// Makes an 80x26 button, puts it in the button panel and returns it so the caller can wire
        /// its Click handler.
        /// </summary>
        private Button AddButton(string strName, string strText)
        {
            Button btn = new Button();
            btn.Name = strName;
            btn.Text = strText;
            btn.Size = new Size(80, 26);
            panelButtons.Controls.Add(btn);
            return btn;
        }

        /// <summary>
        /// The bitmap an SDVR recorder wrote for the still (3301).
        /// </summary>
        public void SetInfo(DateTime time, Camera c, string strPath)
        {
            // The file's image is copied into a new Bitmap and disposed at the end of the using,
            // so the form does not keep the file open while the picture shows.
            using (Image img = Image.FromFile(strPath))
                SetImage(new Bitmap(img), c, time.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        /// <summary>
        /// A dewarped picture (nFormat 0: YV12, nWidth x nHeight).
        /// </summary>
        public void SetInfo(byte[] byImage, int nFormat, int nWidth, int nHeight, Camera c, int nReserved)
        {
            // No time is known here, so the info line ends after the camera name.
            SetImage(FromYV12(byImage, nWidth, nHeight), c, "");
        }

        /// <summary>
        /// A decoded picture (nFormat 0: YV12, nWidth x nHeight) of the given time.
        /// </summary>
        public void SetInfo(DateTime time, byte[] byImage, int nFormat, int nWidth, int nHeight, Camera c, int nReserved)
        {
            SetImage(FromYV12(byImage, nWidth, nHeight), c, time.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        }

        private void SetImage(Bitmap image, Camera c, string strTime)
        {
            // Frees the bitmap being replaced; the picture box is pointed at the new one right
            // after, before it can paint again.
            if (m_image != null)
                m_image.Dispose();
            m_image = image;
            pictureBox1.Image = m_image;
            m_strName = (c != null) ? c.Name : "";
            // Example: camera 3 named "Gate" with an empty time gives " 3. Gate   ", trimmed to "
            // 3. Gate"; with no camera the line is " 0.". The leading space stays.
            lbInfo.Text = string.Format(" {0}. {1}   {2}", (c != null) ? c.No : 0, m_strName, strTime).TrimEnd();
        }

        /// <summary>
        /// A YV12 picture (Y, then V and U at half size) as a 24-bit bitmap.
        /// </summary>
        private static Bitmap FromYV12(byte[] byImage, int nWidth, int nHeight)
        {
            // Three bytes a pixel with rows packed tight, nWidth*3 bytes a row, so a 320x240 frame
            // needs 230,400 bytes.
            byte[] rgb = new byte[nWidth * nHeight * 3];
            DxDraw.YV12ToRGBEx(byImage, rgb, nWidth, nHeight);
            Bitmap bmp = new Bitmap(nWidth, nHeight, PixelFormat.Format24bppRgb);
            // The bitmap's rows lie Stride bytes apart, rounded up to a multiple of four. A
            // 321-pixel row holds 963 bytes of pixels in 964, so each row is copied on its own;
            // one block copy would skew every line after the first.
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, nWidth, nHeight), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            for (int y = 0; y < nHeight; y++)
                Marshal.Copy(rgb, y * nWidth * 3, new IntPtr(bd.Scan0.ToInt64() + (long)y * bd.Stride), nWidth * 3);
            // Unlocking commits the written pixels; it must come before the bitmap is drawn or
            // saved.
            bmp.UnlockBits(bd);
            return bmp;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (m_image == null)
                return;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "JPEG (*.jpg)|*.jpg|Bitmap (*.bmp)|*.bmp|PNG (*.png)|*.png";
                // Default name: camera name, an underscore, the current time as yyyyMMdd_HHmmss
                // and ".jpg", which matches the first filter.
                dlg.FileName = m_strName + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg";
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // The format follows the extension of the name the user ends with, not the filter
                // that was selected.
                SaveImage(dlg.FileName);
            }
        }

        /// <summary>
        /// Saves the picture in the format its file name ends in (.bmp, .png, else JPEG).
        /// </summary>
        public void SaveImage(string strPath)
        {
            // Lower-cased so ".PNG" and ".png" both match; any other ending, ".jpeg" or none, is
            // saved as JPEG under the name as given.
            string ext = Path.GetExtension(strPath).ToLowerInvariant();
            ImageFormat format = ext == ".bmp" ? ImageFormat.Bmp : ext == ".png" ? ImageFormat.Png : ImageFormat.Jpeg;
            m_image.Save(strPath, format);
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            if (m_image == null)
                return;
            using (PrintDocument doc = new PrintDocument())
            using (PrintDialog dlg = new PrintDialog())
            {
                // Trim drops the info line's leading space.
                doc.DocumentName = lbInfo.Text.Trim();
                doc.PrintPage += delegate(object s, PrintPageEventArgs pe)
                {
                    // The picture fills the page width, or its height, keeping its proportions.
                    Rectangle r = pe.MarginBounds;
                    // The top 30 page units are kept for the title line. Example: margins 650 wide
                    // and 900 high with a 640x480 picture give min(650/640, 870/480), about 1.016,
                    // so the picture prints about 650 by 488, fitted to the width.
                    float scale = Math.Min((float)r.Width / m_image.Width, (float)(r.Height - 30) / m_image.Height);
                    pe.Graphics.DrawString(doc.DocumentName, this.Font, Brushes.Black, r.Left, r.Top);
                    pe.Graphics.DrawImage(m_image, r.Left, r.Top + 30, m_image.Width * scale, m_image.Height * scale);
                };
                dlg.Document = doc;
                // Printing runs only after OK; the usings then dispose the dialog and the
                // document.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    doc.Print();
            }
        }
    }
}
