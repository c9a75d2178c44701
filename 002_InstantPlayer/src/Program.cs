/*
 * Starts the player as a single instance. Before any window opens, it counts running processes
 * whose name equals the assembly name, and for each one it raises the window titled with that
 * name. The current process is counted too, so a count above one means another copy is running,
 * and this one exits. Otherwise it starts the debug output and runs MainForm with the command-line
 * arguments.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using NVRClient;
namespace InstantPlayer
{
    static class Program
    {
        /// <summary>
        /// Assigned as Application.Run starts, so other code can reach the main form through this
        /// field.
        /// </summary>
        public static MainForm mainWnd;

        [DllImport("user32", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string IPClassName, string IpWindowName);

        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(int hwnd);

        [DllImport("user32", EntryPoint = "ShowWindow")]
        public static extern int ShowWindow(int hwnd, int nCmdShow);

        const int SW_RESTORE = 9;

        /// <summary>
        /// 응용 프로그램의 주 진입점입니다.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            int Instance = 0;
            
            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcesses();
            string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            IntPtr intPtr = IntPtr.Zero;

            foreach (System.Diagnostics.Process p in procs)
            {
                string processName;
                try { processName = p.ProcessName; }
                catch (InvalidOperationException) { continue; } // it ended since GetProcesses
                if (processName.Equals(assemblyName))
                {
                    intPtr = FindWindow(null, assemblyName);
                    if (intPtr != IntPtr.Zero)
                    {
                        ShowWindow(intPtr.ToInt32(), SW_RESTORE);
                        SetForegroundWindow(intPtr.ToInt32());
                    }

                    Instance++;
                }
            }

            if (Instance > 1) return;

            DebugView.Init();
            DebugView.Out("InstantPlayer Start.....");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(mainWnd = new MainForm(args));
            
            // Runs only after Application.Run returns, that is, once the main form has closed.
            DebugView.Out("InstantPlayer End.....");
        }

    }
}
