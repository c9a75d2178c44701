// Stand-ins for the web-browser pieces SetupCameraCondition, Popup and NVRClientMain use: the
// ActiveX browser AxSHDocVw.AxWebBrowser, SHDocVw.InternetExplorer, the mshtml document types and
// Magic.Windows.Forms.WebBrowserEx. A browser is a host program that is not here: each control
// keeps the address it is sent to and shows it, and raises no browser events of its own.
using System;
using System.ComponentModel;
using System.Windows.Forms;

// The browsers raise none of their events.
#pragma warning disable 67

namespace AxSHDocVw
{
    public class DWebBrowserEvents2_NavigateErrorEvent : EventArgs
    {
    }

    public class DWebBrowserEvents2_NewWindow2Event : EventArgs
    {
    }

    public class DWebBrowserEvents2_NewWindow3Event : EventArgs
    {
        public string bstrUrl;
        public bool cancel;
        public object ppDisp;
    }

    public class DWebBrowserEvents2_DocumentCompleteEvent : EventArgs
    {
    }

    public delegate void DWebBrowserEvents2_NavigateErrorEventHandler(object sender, DWebBrowserEvents2_NavigateErrorEvent e);
    public delegate void DWebBrowserEvents2_NewWindow2EventHandler(object sender, DWebBrowserEvents2_NewWindow2Event e);
    public delegate void DWebBrowserEvents2_NewWindow3EventHandler(object sender, DWebBrowserEvents2_NewWindow3Event e);

    /// <summary>
    /// Shows the address it was sent to. OcxState takes the designer's saved state, or null.
    /// </summary>
    public class AxWebBrowser : Label, ISupportInitialize
    {
        public event DWebBrowserEvents2_NavigateErrorEventHandler NavigateError;
        public event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;
        public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;

        public AxHost.State OcxState { get; set; }
        public bool Silent { get; set; }
        /// <summary>The loaded document: none is loaded here.</summary>
        public object Document
        {
            get { return null; }
        }
        public string LocationURL { get; private set; }

        public void Navigate(string url)
        {
            LocationURL = url;
            Text = url;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace SHDocVw
{
    /// <summary>
    /// Internet Explorer driven through COM; it keeps the address it is sent to.
    /// </summary>
    public class InternetExplorer
    {
        public bool AddressBar { get; set; }
        public bool MenuBar { get; set; }
        public int ToolBar { get; set; }
        public bool Visible { get; set; }
        public int HWND
        {
            get { return 0; }
        }
        public string LocationURL { get; private set; }

        public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            LocationURL = URL as string;
        }
    }
}

namespace mshtml
{
    public interface IHTMLElementCollection
    {
        object item(object name, object index);
    }

    public interface HTMLDocument
    {
        IHTMLElementCollection all { get; }
    }

    public interface HTMLInputElement
    {
        string value { get; set; }
        void click();
    }

    /// <summary>An empty document: it holds no elements.</summary>
    public class HTMLDocumentClass : HTMLDocument, IHTMLElementCollection
    {
        public IHTMLElementCollection all
        {
            get { return this; }
        }

        public object item(object name, object index)
        {
            return null;
        }
    }
}

namespace Magic.Windows.Forms
{
    public enum CommandStateChangeEnum { CSC_UPDATECOMMANDS = -1 }

    public class WebBrowserWindowClosingEventArgs : EventArgs
    {
    }

    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
    }

    public class WebBrowserNewWindow2EventArgs : EventArgs
    {
    }

    public class WebBrowserWindowSetLeftEventArgs : EventArgs
    {
        public int left;
    }

    public class WebBrowserWindowSetTopEventArgs : EventArgs
    {
        public int top;
    }

    public class WebBrowserWindowSetWidthEventArgs : EventArgs
    {
        public int width;
    }

    public class WebBrowserWindowSetHeightEventArgs : EventArgs
    {
        public int height;
    }

    public class WebBrowserCommandStateChangeEventArgs : EventArgs
    {
        public int command;
    }

    /// <summary>
    /// Shows the address it was sent to.
    /// </summary>
    public class WebBrowserEx : Label
    {
        public delegate void WebBrowserWindowClosingEventHandler(object sender, WebBrowserWindowClosingEventArgs e);
        public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);
        public delegate void WebBrowserNewWindow2EventHandler(object sender, WebBrowserNewWindow2EventArgs e);
        public delegate void WebBrowserWindowSetLeftEventHandler(object sender, WebBrowserWindowSetLeftEventArgs e);
        public delegate void WebBrowserWindowSetTopEventHandler(object sender, WebBrowserWindowSetTopEventArgs e);
        public delegate void WebBrowserWindowSetWidthEventHandler(object sender, WebBrowserWindowSetWidthEventArgs e);
        public delegate void WebBrowserWindowSetHeightEventHandler(object sender, WebBrowserWindowSetHeightEventArgs e);
        public delegate void WebBrowserCommandStateChangeEventHandler(object sender, WebBrowserCommandStateChangeEventArgs e);

        public event WebBrowserWindowClosingEventHandler WindowClosing;
        public event WebBrowserNavigateErrorEventHandler NavigateError;
        public event WebBrowserNewWindow2EventHandler NewWindow2;
        public event WebBrowserWindowSetLeftEventHandler WindowSetLeft;
        public event WebBrowserWindowSetTopEventHandler WindowSetTop;
        public event WebBrowserWindowSetWidthEventHandler WindowSetWidth;
        public event WebBrowserWindowSetHeightEventHandler WindowSetHeight;
        public event WebBrowserCommandStateChangeEventHandler CommandStateChange;

        /// <summary>The browser's automation object, handed to a page that opens a window.</summary>
        public object Application
        {
            get { return this; }
        }
        public bool RegisterAsBrowser { get; set; }
        public string LocationURL { get; private set; }

        public void Navigate(string url)
        {
            LocationURL = url;
            Text = url;
        }
    }
}
