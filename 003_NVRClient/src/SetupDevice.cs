using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Setup page of a recorder's cameras (device.xml).
    /// </summary>
    public partial class SetupDevice : UserControl
    {
        private NVRClientMain m_pClientMain;

        public SetupDevice(NVRClientMain clientMain)
        {
            m_pClientMain = clientMain;
        }

        public void StartDevice() { }
        public void HideDevice() { }
        public void LogPrint(string strLog) { }
        public void buttonEnable(int nState) { }
        public void UpdateDeviceFile(Server.Server s, bool bUpdate) { }
        public void UpdateDeviceMsg(int nCmd, string strPacket) { }
    }
}
