using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Shows a still picture of a camera and saves it to a file or prints it.
    /// </summary>
    public partial class StillImageForm : Form
    {
        public StillImageForm()
        {
        }

        public void SetInfo(DateTime time, Camera c, string strPath) { }
        public void SetInfo(byte[] byImage, int nFormat, int nWidth, int nHeight, Camera c, int nReserved) { }
        public void SetInfo(DateTime time, byte[] byImage, int nFormat, int nWidth, int nHeight, Camera c, int nReserved) { }
    }
}
