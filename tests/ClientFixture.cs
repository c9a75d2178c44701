using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NVRClient;
using NVRClient.Server;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("ClientFirst", "Tests")]

/// <summary>
/// Runs NVRClient once for the whole test run, the way a user starts it (Program.Main), on its own
/// UI thread, logged in as root through the auto-login user of Users.xml, connected to the
/// recorder stand-ins. Tests reach the main window through Run, which executes on its UI thread.
/// </summary>
public class ClientFixture : IDisposable
{
    public static readonly string DataRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix");
    static readonly string OutDir = Path.GetDirectoryName(new Uri(typeof(ClientFixture).Assembly.CodeBase).LocalPath);
    readonly string m_strUsersFile = Path.Combine(DataRoot, "NVRClient", "Users.xml");
    // The client's own backup of Users.xml, which it restores at a start without one.
    readonly string m_strUsersCopy = Path.Combine(DataRoot, "Backup", "Client", "Users.xml");
    readonly string m_strUsersBackup;
    readonly string m_strUsersCopyBackup;
    readonly Thread m_uiThread;

    public NVRClientMain Main { get { return Program.mainWnd; } }

    public ClientFixture()
    {
        InstallData(Path.Combine(OutDir, "data"), DataRoot);
        m_strUsersBackup = File.Exists(m_strUsersFile) ? File.ReadAllText(m_strUsersFile) : null;
        m_strUsersCopyBackup = File.Exists(m_strUsersCopy) ? File.ReadAllText(m_strUsersCopy) : null;
        File.WriteAllText(m_strUsersFile,
            "<Users><User><ID>root</ID><PW>admin</PW><AutoLogin>True</AutoLogin>" +
            "<ServerAccount><Name>LocalServer</Name><ID>root</ID><PW>admin</PW></ServerAccount></User></Users>");

        m_uiThread = new Thread(() =>
        {
            try
            {
                typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        });
        m_uiThread.SetApartmentState(ApartmentState.STA);
        m_uiThread.IsBackground = true;
        m_uiThread.Start();
        WaitUntil(() => Program.mainWnd != null && Program.mainWnd.IsHandleCreated && Program.mainWnd.serverList != null, 60);
    }

    /// <summary>
    /// Copies the program's data files into the data root where they are missing, as the start
    /// command does.
    /// </summary>
    public static void InstallData(string strSrc, string strDest)
    {
        Directory.CreateDirectory(strDest);
        foreach (string file in Directory.GetFiles(strSrc))
        {
            string dest = Path.Combine(strDest, Path.GetFileName(file));
            if (!File.Exists(dest))
                File.Copy(file, dest);
        }
        foreach (string dir in Directory.GetDirectories(strSrc))
            InstallData(dir, Path.Combine(strDest, Path.GetFileName(dir)));
    }

    /// <summary>
    /// Runs f on the main window's UI thread and returns its result.
    /// </summary>
    public T Run<T>(Func<T> f)
    {
        return (T)Main.Invoke(f);
    }

    public void Run(Action a)
    {
        Main.Invoke(a);
    }

    /// <summary>
    /// Waits up to nSeconds for the condition, checked on the UI thread; fails the test when it
    /// does not come true.
    /// </summary>
    public void WaitUntil(Func<bool> condition, int nSeconds)
    {
        DateTime end = DateTime.Now.AddSeconds(nSeconds);
        string strError = "";
        while (DateTime.Now < end)
        {
            try
            {
                if (Program.mainWnd != null && Program.mainWnd.IsHandleCreated ? Run(condition) : condition())
                    return;
            }
            catch (Exception ex)
            {
                strError = ex.Message;
            }
            Thread.Sleep(100);
        }
        Assert.True(false, "timed out " + strError);
    }

    /// <summary>The recorder stand-in on 127.0.0.1:7500 in the server list.</summary>
    public Server Local()
    {
        return Main.serverList.FirstOrDefault(s => s.Name == "LocalServer");
    }

    public Camera Cam(int no)
    {
        return Local().cameras.First(c => c.No == no);
    }

    /// <summary>
    /// Unticks LocalServer's cameras in the Site page's tree, then ticks the cameras numbered nos
    /// in that order (so they take the places 0, 1, ...).
    /// </summary>
    public void Select(params int[] nos)
    {
        Run(() =>
        {
            TreeView tree = (TreeView)Main.leftMenu1.Controls.Find("tvSite", true).Single();
            TreeNode server = tree.Nodes.Cast<TreeNode>().Single(n => n.Tag == Local());
            foreach (TreeNode node in server.Nodes)
                node.Checked = false;
            foreach (int no in nos)
                server.Nodes.Cast<TreeNode>().Single(n => n.Tag == Cam(no)).Checked = true;
        });
    }

    public static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
    }

    public static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
    }

    /// <summary>
    /// Waits until the main window has no reload of a server's cameras or of the last screen
    /// pending, for a second and a half in a row: a recorder's file that a test changed reloads
    /// the cameras a tick later, which rebuilds the trees and unticks them.
    /// </summary>
    public void Settle()
    {
        DateTime since = DateTime.Now;
        WaitUntil(() =>
        {
            if (Main.bReLoadInfo || Main.bLoadLastScreen)
                since = DateTime.Now;
            return DateTime.Now - since > TimeSpan.FromSeconds(1.5);
        }, 30);
    }

    public void Dispose()
    {
        Restore(m_strUsersFile, m_strUsersBackup);
        Restore(m_strUsersCopy, m_strUsersCopyBackup);
    }

    static void Restore(string strFile, string strText)
    {
        if (strText != null)
            File.WriteAllText(strFile, strText);
        else
            File.Delete(strFile);
    }
}

/// <summary>
/// The client's tests run first: the players that PlayerTests runs in their own application domains
/// leave threads and memory behind in the test process when the domains are unloaded under Mono.
/// </summary>
public class ClientFirst : ITestCollectionOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
    {
        return collections.OrderBy(c => c.DisplayName == "Client" ? 0 : 1);
    }
}

[CollectionDefinition("Client")]
public class ClientCollection : ICollectionFixture<ClientFixture>
{
}
