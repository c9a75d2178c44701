using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace NVRClient
{
    /// <summary>
    /// The account a client user logs in to one server with (Name is the server's name).
    /// </summary>
    public class ServerAccount
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string PW { get; set; }
    }

    /// <summary>
    /// A user of the client and the accounts it uses on the servers.
    /// </summary>
    public class UserAuthority
    {
        public string ID { get; set; }
        public string PW { get; set; }
        public bool AutoLogin { get; set; }
        public List<ServerAccount> ServerAccounts { get; set; }

        public UserAuthority()
        {
            ServerAccounts = new List<ServerAccount>();
        }
    }

    /// <summary>
    /// Keeps the client users beside Setup.xml as
    /// &lt;Users&gt;&lt;User&gt;&lt;ID/&gt;&lt;PW/&gt;&lt;AutoLogin/&gt;&lt;ServerAccount&gt;&lt;Name/&gt;&lt;ID/&gt;&lt;PW/&gt;&lt;/ServerAccount&gt;...&lt;/User&gt;&lt;/Users&gt;.
    /// </summary>
    public class UserAuthorityXml
    {
        public string xmlFile;

        public UserAuthorityXml()
        {
            this.xmlFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "NVRClient", "Users.xml");
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be read.
        /// </summary>
        public List<UserAuthority> LoadUserList()
        {
            if (!File.Exists(this.xmlFile)) return null;
            List<UserAuthority> list = new List<UserAuthority>();
            try
            {
                XElement xElement = XElement.Load(this.xmlFile);
                foreach (XElement u in xElement.Elements("User"))
                {
                    UserAuthority ua = new UserAuthority();
                    ua.ID = u.Element("ID").Value;
                    ua.PW = u.Element("PW").Value;
                    ua.AutoLogin = Convert.ToBoolean(u.Element("AutoLogin").Value);
                    foreach (XElement a in u.Elements("ServerAccount"))
                    {
                        ServerAccount sa = new ServerAccount();
                        sa.Name = a.Element("Name").Value;
                        sa.ID = a.Element("ID").Value;
                        sa.PW = a.Element("PW").Value;
                        ua.ServerAccounts.Add(sa);
                    }
                    list.Add(ua);
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                return null;
            }
            return list;
        }

        public void SaveUserList(List<UserAuthority> list)
        {
            XElement xElement = new XElement("Users");
            foreach (UserAuthority ua in list)
            {
                XElement user = new XElement("User",
                    new XElement("ID", ua.ID),
                    new XElement("PW", ua.PW),
                    new XElement("AutoLogin", ua.AutoLogin.ToString()));
                foreach (ServerAccount sa in ua.ServerAccounts)
                {
                    user.Add(new XElement("ServerAccount",
                        new XElement("Name", sa.Name),
                        new XElement("ID", sa.ID),
                        new XElement("PW", sa.PW)));
                }
                xElement.Add(user);
            }
            xElement.Save(this.xmlFile);
        }

        /// <summary>
        /// The first start has one user, root with password admin, whose account on the local
        /// server (LocalServer) is the one createLocalServer gives it, root/admin.
        /// </summary>
        public void createUserList()
        {
            UserAuthority root = new UserAuthority();
            root.ID = "root";
            root.PW = "admin";
            root.AutoLogin = false;
            ServerAccount sa = new ServerAccount();
            sa.Name = "LocalServer";
            sa.ID = "root";
            sa.PW = "admin";
            root.ServerAccounts.Add(sa);
            SaveUserList(new List<UserAuthority>() { root });
        }
    }
}
