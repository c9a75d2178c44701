/*
 * Starts the client as a single instance, loads the setup and last-screen settings with a
 * restore-from-backup fallback, starts logging, then builds and runs the main window. Settings
 * files are copied between their working location and a Backup\Client folder under the common
 * application data directory by backupSetupFile and restoreSetupFile. Startup restores when a load
 * returns null and backs up once the main window is built. The static mainWnd is read by other
 * classes; ServerXml skips its backup while it is still null.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using NVRClient.Server;
using System.Runtime.InteropServices;
using System.Reflection;

namespace NVRClient
{
    static class Program
    {
        /// <summary>
        /// Assigned once in Main before the message loop; ServerXml.SaveServerList backs up the
        /// server list only once this is non-null.
        /// </summary>
        public static NVRClientMain mainWnd;
        // User32.dll 외부함수 선언
        [DllImport("user32")]
        static extern IntPtr FindWindow(String IPClassName, String IpWindowName);
        [DllImport("user32")]
        public static extern int SetForegroundWindow(int hwnd);
        [DllImport("user32")]
        public static extern int ShowWindow(int hwnd, int nCmdShow);
        /// <summary>
        /// 해당 응용 프로그램의 주 진입점입니다.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Counts processes named like this assembly, the running one included, so only a count
            // above 1 means another copy is open.
            int open_counter = 0;
            Process[] processes = Process.GetProcesses();

            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            IntPtr hWnd = IntPtr.Zero;

            foreach (Process process in processes)
            {
                string processName;
                try
                {
                    // Reading the name throws InvalidOperationException when the process has
                    // already exited.
                    processName = process.ProcessName;
                }
                catch (InvalidOperationException)
                {
                    continue; // it ended since GetProcesses
                }
                if (processName.Equals(assemblyName))
                {
                    hWnd = FindWindow(null, assemblyName );
                    if (hWnd != IntPtr.Zero)
                    {
                        // 3 is SW_SHOWMAXIMIZED, so a window titled with the assembly name is
                        // maximized and then brought to the front.
                        ShowWindow((int)hWnd, 3);
                        SetForegroundWindow((int)hWnd);
                    }
                    open_counter++;
                }
            }
            // Example: one other instance plus this one gives 2, so this copy exits after
            // surfacing the other's window.
            if (open_counter > 1)
            {
                return;
            }

            //////////////////////////////////////////////////////////////////////
            // 1. Setup File Check
            //////////////////////////////////////////////////////////////////////
            SetupXml Xml = new SetupXml();
            Setup setup = Xml.LoadSetup();
            // On a null load the backup copy is restored; if reloading still gives null, a default
            // file is written.
            if (setup == null)
            {                
                // 파일 복원
                restoreSetupFile(Xml.xmlFile, true);
                // 파일 복원이 실패한 경우
                if ((setup = Xml.LoadSetup()) == null )
                {
                    Xml.createSetup();
                }
                // Reloads even after a successful restore, so setup here always comes from the
                // file on disk.
                setup = Xml.LoadSetup();
            }

            //////////////////////////////////////////////////////////////////////
            // 2. OpenClose Log File Check
            //////////////////////////////////////////////////////////////////////
            if (setup.LogDelete == true)
            {
                // LogSavedDays is passed only when LogDelete is set; otherwise 0 is passed.
                DebugView.Init(setup.LogSavedDays);
            }
            else
            {
                DebugView.Init(0);
            }

           

            // 3. Last Screen Setting
            LastScreenXml lastScreenXml = new LastScreenXml();
            // Same restore-then-default fallback as the setup file, but the reload runs only after
            // a default is written.
            setup.lastScreen = lastScreenXml.LoadLastScreen();
            if (setup.lastScreen == null)
            {
                // 파일 복원
                restoreSetupFile(lastScreenXml.xmlFile, true);

                // 파일 복원이 실패한 경우
                if ((setup.lastScreen = lastScreenXml.LoadLastScreen()) == null)
                {

                    // 기본 값 출력
                    lastScreenXml.createLastScreen();

                    setup.lastScreen = lastScreenXml.LoadLastScreen();
                }
            }
            
            DebugView.Out(DebugView.LOG_TYPE.OPENCLOSEAPP, "IDS_APPOPEN", "NVRClient");
            
            ///////////////////////////////////////////////////////////////
            // Visual Style Option
            //////////////////////////////////////////////////////////////
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Built before the setup is saved, so changes the constructor makes to setup are
            // included in the save and backup below.
            mainWnd = new NVRClientMain(setup);
            mainWnd.FormClosed += new FormClosedEventHandler(mainWnd_FormClosed);

            if (setup.lastScreen != null)
            {
                // Restores the view mode kept in the last-screen file.
                mainWnd.ViewMode = setup.lastScreen.ViewMode;
            }
            else
            {
                DebugView.Out("setup setting 2 error.....");
            }

            // Saving before backupSetupFile makes the backup copy match the file just written.
            Xml.SaveSetup(setup);

            //// 정상 로그인 된 경우 백업 파일 만들기.
            backupSetupFile(Xml.xmlFile, true);

            // When the main window flags a failed login, the message loop is skipped; the close
            // entry below is still logged.
            if (mainWnd.bLoginFailedExit == false)
            {
                try
                {
                    // Exceptions escaping the message loop are logged and swallowed so the close
                    // entry is still written.
                    Application.Run(mainWnd);
                }
                catch (System.Exception ex)
                {
                    DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                }

            }

            DebugView.Out("Program  process 4.....");

            DebugView.Out(DebugView.LOG_TYPE.OPENCLOSEAPP, "IDS_APPCLOSE", "NVRClient");
        }

        private static void mainWnd_FormClosed(object sender, FormClosedEventArgs e)
        {
            DebugView.Out("mainWnd_FormClosed.....");
        }

        /// <summary>
        /// Remote 폴더에 있는 파일을 Setup폴더로 백업 함 
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="bFullPath"></param>
        public static void backupSetupFile(string strFileName, bool bFullPath)
        {
            // The default source is the Remote folder joined with a bare file name; with bFullPath
            // the argument is taken as the whole source path.
            string source = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote") + Path.DirectorySeparatorChar + strFileName;

            if (bFullPath == true)
                source = strFileName;

            string target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Backup", "Client") + Path.DirectorySeparatorChar;
            
            // Creates the backup folder on first use.
            if (!Directory.Exists(target))
                Directory.CreateDirectory(target);

            // The target keeps only the file name, so ...\Remote\ServerList_a.dat becomes
            // ...\Backup\Client\ServerList_a.dat.
            if (bFullPath == false)
                target = target + strFileName;
            else
                target = target + Path.GetFileName(strFileName);

            // A missing source is skipped without notice and an existing backup is overwritten;
            // copy errors are not caught here and reach the caller.
            if (File.Exists(source))
                File.Copy(source, target, true);
        }

        /// <summary>
        /// 셋업 폴더에서 Remote로 파일을 복원 함 
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="bFullPath"></param>
        public static void restoreSetupFile(string strFileName, bool bFullPath)
        {
            // The backup copy is found by file name in Backup\Client; with bFullPath the directory
            // part of the argument is dropped.
            string source = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Backup", "Client") + Path.DirectorySeparatorChar + strFileName;

            if (bFullPath == true)
                source = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Backup", "Client") + Path.DirectorySeparatorChar + Path.GetFileName(strFileName);

            // The destination is the argument as given, so callers pass the full working path, as
            // Main does with xmlFile.
            string strFilePath = strFileName;

            try
            {
                if (File.Exists(source))
                {
                    File.Copy(source, strFilePath, true);
                    DebugView.Out(strFilePath);
                }
            }
            catch (System.Exception ex)
            {
                // Failures are only logged; callers detect them by loading the file again.
                DebugView.Out(ex.Message + Environment.NewLine + ex.StackTrace);
                
            }
        }
    }
}
