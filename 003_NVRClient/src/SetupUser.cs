using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Setup page of a recorder's users (user.xml).
    /// </summary>
    public partial class SetupUser : UserControl
    {
        private NVRClientMain m_pClientMain;

        public SetupUser(NVRClientMain clientMain)
        {
            m_pClientMain = clientMain;
        }

        public void StartUser() { }
        public void HideUser() { }
        public void UpdateUserMsg(int nCmd, string strPacket) { }
    }
}
