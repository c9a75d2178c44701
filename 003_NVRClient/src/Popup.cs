/*
 * Hosts a WebBrowserEx in a form that follows the page's own window requests. Script moves and
 * resizes are applied to the form, a close request closes it, and navigation errors fall back to a
 * blank page. The constructor attaches these handlers before any navigation starts. Mode 0 only
 * sets the title. Mode 1 treats the string as a URL, opens it at a fixed 600 by 500 size and
 * titles the form FTP Client.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace NVRClient
{
    public partial class Popup : Form
    {
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        public Popup(string strTitle, int mode)
        {
            InitializeComponent();
            webBrowserEx1.WindowClosing += new Magic.Windows.Forms.WebBrowserEx.WebBrowserWindowClosingEventHandler(webBrowserEx1_WindowClosing);
            webBrowserEx1.WindowSetHeight += new Magic.Windows.Forms.WebBrowserEx.WebBrowserWindowSetHeightEventHandler(webBrowserEx1_WindowSetHeight);
            webBrowserEx1.WindowSetWidth += new Magic.Windows.Forms.WebBrowserEx.WebBrowserWindowSetWidthEventHandler(webBrowserEx1_WindowSetWidth);
            webBrowserEx1.CommandStateChange += new Magic.Windows.Forms.WebBrowserEx.WebBrowserCommandStateChangeEventHandler(webBrowserEx1_CommandStateChange);
            webBrowserEx1.WindowSetTop += new Magic.Windows.Forms.WebBrowserEx.WebBrowserWindowSetTopEventHandler(webBrowserEx1_WindowSetTop);
            webBrowserEx1.WindowSetLeft += new Magic.Windows.Forms.WebBrowserEx.WebBrowserWindowSetLeftEventHandler(webBrowserEx1_WindowSetLeft);
            webBrowserEx1.NewWindow2 += new Magic.Windows.Forms.WebBrowserEx.WebBrowserNewWindow2EventHandler(webBrowserEx1_NewWindow2);
            webBrowserEx1.NavigateError += new Magic.Windows.Forms.WebBrowserEx.WebBrowserNavigateErrorEventHandler(webBrowserEx1_NavigateError);

            // Any mode other than 0 or 1 keeps the designer's title and does not navigate.
            if (mode == 0)
                this.Text = strTitle;
            else if (mode == 1)     // ftp
            {
                this.Text = "FTP Client";
                this.webBrowserEx1.Navigate(strTitle);
                ftpResize();
            }
        }

        /// <summary>
        /// Fixed size used for mode 1; later WindowSetWidth or WindowSetHeight requests from the
        /// page can still change it.
        /// </summary>
        public void ftpResize()
        {
            this.Width = 600;
            this.Height = 500;
        }

        private void webBrowserEx1_WindowSetLeft(object sender, Magic.Windows.Forms.WebBrowserWindowSetLeftEventArgs e)
        {
            this.Left = e.left;
        }

        private void webBrowserEx1_WindowSetTop(object sender, Magic.Windows.Forms.WebBrowserWindowSetTopEventArgs e)
        {
            this.Top = e.top;
        }

        private void webBrowserEx1_CommandStateChange(object sender, Magic.Windows.Forms.WebBrowserCommandStateChangeEventArgs e)
        {
            // Only the CSC_UPDATECOMMANDS notification brings the window to the front; other
            // command state changes are ignored.
            if (e.command == (int)Magic.Windows.Forms.CommandStateChangeEnum.CSC_UPDATECOMMANDS)
            {
                SetForegroundWindow(this.Handle);
            }
        }

        private void webBrowserEx1_WindowSetWidth(object sender, Magic.Windows.Forms.WebBrowserWindowSetWidthEventArgs e)
        {
            this.Width = e.width;
        }

        private void webBrowserEx1_WindowSetHeight(object sender, Magic.Windows.Forms.WebBrowserWindowSetHeightEventArgs e)
        {
            this.Height = e.height;
        }

        private void webBrowserEx1_WindowClosing(object sender, Magic.Windows.Forms.WebBrowserWindowClosingEventArgs e)
        {
            this.Close();
        }

        private void webBrowserEx1_NavigateError(object sender, Magic.Windows.Forms.WebBrowserNavigateErrorEventArgs e)
        {
            // Any navigation error replaces the current page with about:blank and leaves the form
            // open.
            this.webBrowserEx1.Navigate("about:blank");
        }

        private void webBrowserEx1_NewWindow2(object sender, Magic.Windows.Forms.WebBrowserNewWindow2EventArgs e)
        {
        }

        /// <summary>
        /// Gives callers the embedded control, for example to navigate in mode 0, where the
        /// constructor loads nothing.
        /// </summary>
        public Magic.Windows.Forms.WebBrowserEx WebBrowser
        {
            get { return this.webBrowserEx1; }
        }
    }
}
