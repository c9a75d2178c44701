/*
 * Drops the left-button double-click message before default window processing, so the base control
 * never handles it; every other message passes through unchanged.
 */
using System.Windows.Forms;

namespace NVRClient
{
    public class TreeViewEx : TreeView
    {
        // WM_LBUTTONDBLCLK = 515,  0x0203 
        protected override void DefWndProc(ref Message m)
        {
            if (m.Msg == 515)
            {
                // Ignore double-click in TreeView
                return;
            }
            base.DefWndProc(ref m);
        }
    }
}
