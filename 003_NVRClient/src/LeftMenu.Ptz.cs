using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// LeftMenu's PTZ page: the PTZ control for the focused camera. Its commands go on to the main
    /// window (Event_SendPtzCommand), which relays them to the camera's recorder.
    /// </summary>
    public partial class LeftMenu : UserControl
    {
        public event EventHandler Event_SendPtzCommand;

        private PtzControl ptzControl;

        /// <summary>
        /// The recorder's answer to the control's "1251No": the PTZ id of camera nCameraNo.
        /// </summary>
        public void setPtzId(int nCameraNo, int nPtzId)
        {
            ptzControl.SetPtzId(nCameraNo, nPtzId);
        }

        private void InitPtzPage()
        {
            ptzControl = new PtzControl();
            ptzControl.Location = new System.Drawing.Point(0, 0);
            ptzControl.Event_SendPtzCommand += new EventHandler(ptzControl_Event_SendPtzCommand);
            panelPtz.AutoScroll = true;
            panelPtz.Controls.Add(ptzControl);
        }

        /// <summary>
        /// The focused camera (live view or Site tree) is the one the PTZ page controls.
        /// </summary>
        private void SetPtzCamera(Camera c)
        {
            ptzControl.SetSelectedCamera(c);
        }

        private void ptzControl_Event_SendPtzCommand(object sender, EventArgs e)
        {
            if (Event_SendPtzCommand != null)
                Event_SendPtzCommand(sender, e);
        }
    }
}
