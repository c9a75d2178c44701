using System;
using System.IO;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Lets the user pick which of the backed-up client files to restore from the backup folder.
    /// GetCheckList gives one '0'/'1' per item, by the index ClientGeneral.restoreFile reads:
    /// 1 views (Remote\views.xml), 2 server list (Remote\*.dat), 3 client screen and settings
    /// (NVRClient\), 4 the servers' folders (Remote\*\), 5 e-map (emap\); index 0 is always '0'.
    /// An item the folder holds nothing for cannot be picked.
    /// </summary>
    public partial class SelectRestoreItem : Form
    {
        private CheckBox[] m_ckItems;
        private string[] m_strDesc;

        public SelectRestoreItem(object owner, string strPath)
        {
            InitializeComponent();

            System.Resources.ResourceManager res = Program.mainWnd.m_ResourceManager;
            this.Text = res.GetString("SU_RESTORE_DLG_TITLE");
            labelInit.Text = res.GetString("MSG_RESTORE_DLG_DESC_INIT_MSG");
            groupBoxDesc.Text = res.GetString("SU_RESTORE_DLG_DESC_TITLE");
            buttonOK.Text = res.GetString("MF_OK");
            buttonCancel.Text = res.GetString("SF_LB_CANCEL");

            m_ckItems = new CheckBox[] { null, ckView, ckServer, ckScreen, ckBookmark, ckEmap };
            string[] strKeys = { null, "VIEW", "SERVER", "CLIENT_SCREEN", "BOOKMARK", "EMAP" };
            m_strDesc = new string[m_ckItems.Length];
            string strRemote = Path.Combine(strPath, "Remote");
            bool[] bExists = {
                false,
                File.Exists(Path.Combine(strRemote, "views.xml")),
                Directory.Exists(strRemote) && Directory.GetFiles(strRemote, "*.dat").Length > 0,
                Directory.Exists(Path.Combine(strPath, "NVRClient")),
                Directory.Exists(strRemote) && Directory.GetDirectories(strRemote).Length > 0,
                Directory.Exists(Path.Combine(strPath, "emap")) };

            bool bAny = false;
            for (int i = 1; i < m_ckItems.Length; i++)
            {
                m_ckItems[i].Text = res.GetString("SU_RESTORE_DLG_LIST_" + strKeys[i]);
                m_strDesc[i] = res.GetString("MSG_RESTORE_DLG_LIST_" + strKeys[i] + "_DESC");
                m_ckItems[i].Enabled = bExists[i];
                m_ckItems[i].Checked = bExists[i];
                m_ckItems[i].MouseEnter += new EventHandler(ckItem_MouseEnter);
                bAny |= bExists[i];
            }
            if (!bAny)
            {
                labelDesc.Text = res.GetString("MSG_RESTORE_NOT");
                buttonOK.Enabled = false;
            }
        }

        private void ckItem_MouseEnter(object sender, EventArgs e)
        {
            labelDesc.Text = m_strDesc[Array.IndexOf(m_ckItems, sender)];
        }

        public string GetCheckList()
        {
            string strCheck = "0";
            for (int i = 1; i < m_ckItems.Length; i++)
                strCheck += m_ckItems[i].Checked ? "1" : "0";
            return strCheck;
        }
    }
}
