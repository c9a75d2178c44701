using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// The layout picker of the live view; Event_SelectedLayout gives the chosen layout.
    /// </summary>
    public partial class ViewModeForm : Form
    {
        public event EventHandler Event_SelectedLayout;

        public ViewModeForm()
        {
        }
    }
}
