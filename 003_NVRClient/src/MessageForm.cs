/*
 * Small dialog that shows a caption and message set through SetMessage and closes on its OK
 * button. When the form loads, the button text is replaced from the main window's resource
 * manager.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace NVRClient
{
    public partial class MessageForm : Form
    {

        public MessageForm()
        {
            InitializeComponent();
        }

        private void MessageForm_Load(object sender, EventArgs e)
        {
            UpdateLanguage();
        }
        private void UpdateLanguage()
        {
            // An exception here, for example when Program.mainWnd is not yet set, is only logged,
            // and the designer's button text stays.
            try
            {
                System.Resources.ResourceManager resManager = Program.mainWnd.m_ResourceManager;
                btnOK.Text = resManager.GetString("MF_OK");
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        public void SetMessage(string strCaption, string strMsg)
        {
            this.Text = strCaption;
            lbMsg.Text = strMsg;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
