using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Setup page of a recorder's recording schedules (schedule.xml).
    /// </summary>
    public partial class SetupSchedules : UserControl
    {
        private NVRClientMain m_pClientMain;

        public SetupSchedules(NVRClientMain clientMain)
        {
            m_pClientMain = clientMain;
        }

        public void StartSchedule() { }
        public void HideSchedule() { }
        public void UpdateScheduleFile(Server.Server s, bool bUpdate) { }
        public void UpdateScheduleMsg(int nCmd, string strPacket) { }
    }
}
