using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NVRClient
{
    /// <summary>
    /// Setup page of the client's own users and their server accounts.
    /// </summary>
    public partial class ClientUsers : UserControl
    {
        public ClientUsers()
        {
        }

        public void SetUserList(List<UserAuthority> list) { }
    }
}
