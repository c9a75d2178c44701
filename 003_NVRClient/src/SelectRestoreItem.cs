using System;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Lets the user pick which of the backed-up client files to restore.
    /// </summary>
    public partial class SelectRestoreItem : Form
    {
        public SelectRestoreItem(object owner, string strPath)
        {
        }

        public string GetCheckList() { return ""; }
    }
}
