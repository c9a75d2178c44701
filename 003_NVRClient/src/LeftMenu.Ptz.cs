using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// LeftMenu's PTZ page: the PTZ control for the focused camera.
    /// </summary>
    public partial class LeftMenu : UserControl
    {
        public event EventHandler Event_SendPtzCommand;

        public void setPtzId(int nCameraNo, int nPtzId) { }

        private void InitPtzPage() { }
    }
}
