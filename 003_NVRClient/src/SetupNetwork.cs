using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Setup page of a recorder's network settings.
    /// </summary>
    public partial class SetupNetwork : UserControl
    {
        private NVRClientMain m_pClientMain;

        public SetupNetwork(NVRClientMain clientMain)
        {
            m_pClientMain = clientMain;
        }

        public void StartNetwork() { }
        public void HideNetwork() { }
        public void UpdateNetworkFile(Server.Server s, bool bUpdate) { }
        public void UpdateNetworkMsg(int nCmd, string strPacket, Server.Server s) { }
    }
}
