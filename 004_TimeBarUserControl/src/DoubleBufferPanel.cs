using System.Windows.Forms;

namespace TimeBarUserControl
{
    /// <summary>
    /// The panels TimeBar draws on: double-buffered so they paint without flicker, with a
    /// transparent back colour allowed, and selectable so that panelAxis.Focus() lets the mouse
    /// wheel reach the axis.
    /// </summary>
    public class DoubleBufferPanel : Panel
    {
        public DoubleBufferPanel()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
                          ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable, true);
            this.UpdateStyles();
        }
    }
}
