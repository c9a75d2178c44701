using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NVRClient
{
    /// <summary>
    /// Unix time in seconds (fractions kept), as the recorder and the keep-alive timer count it.
    /// </summary>
    public static class CTime
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public static double ConvertToUnixTimestamp(DateTime date)
        {
            return (date - epoch).TotalSeconds;
        }

        /// <summary>
        /// The time on this machine's clock of a recorder's local time stamp, given the recorder's
        /// offset from UTC in seconds (its local less its UTC time stamp).
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(double timestamp, double offset)
        {
            return DateTime.SpecifyKind(epoch.AddSeconds(timestamp - offset), DateTimeKind.Utc).ToLocalTime();
        }
    }

    public static class Utils
    {
        /// <summary>
        /// Keeps the message loop running while a command to s is answered: the reply handlers
        /// set s.tmGeneralResponse back to 0. Gives up after nTimeout seconds.
        /// </summary>
        public static void Waiting(Server.Server s, int nTimeout)
        {
            long tmStart = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            while (s.tmGeneralResponse != 0 && DateTime.Now.Ticks / TimeSpan.TicksPerSecond - tmStart < nTimeout)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Keeps the message loop running for nSeconds seconds.
        /// </summary>
        public static void Waiting(int nSeconds)
        {
            DateTime tmEnd = DateTime.Now.AddSeconds(nSeconds);
            while (DateTime.Now < tmEnd)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// A message box that stays above every other window, also above the full-screen live view.
    /// </summary>
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string message)
        {
            return Show(message, string.Empty, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string message, string title)
        {
            return Show(message, title, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
        {
            using (Form topmostForm = new Form())
            {
                topmostForm.Size = new System.Drawing.Size(1, 1);
                topmostForm.StartPosition = FormStartPosition.Manual;
                topmostForm.ShowInTaskbar = false;
                topmostForm.TopMost = true;
                topmostForm.Show();
                topmostForm.Location = new System.Drawing.Point(-2000, -2000);
                return MessageBox.Show(topmostForm, message, title, buttons);
            }
        }
    }

    public static class NetworkStatus
    {
        /// <summary>
        /// True when any network interface is up. The loopback interface counts, since the local
        /// recorder (LocalServer, 127.0.0.1) is reached through it.
        /// </summary>
        public static bool IsNetworkAvailable()
        {
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Down)
                        return true;
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message);
            }
            return false;
        }
    }

    public static class Win32API
    {
        public const int WM_COPYDATA = 0x004A;
        public const int WM_DISPLAYCHANGE = 0x007E;
        public const int WM_POWERBROADCAST = 0x0218;
        public const int WM_DEVICECHANGE = 0x0219;
        public const int PBT_APMQUERYSUSPEND = 0x0000;
        public const int PBT_APMSUSPEND = 0x0004;

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }
    }

    public static class Module
    {
        /// <summary>
        /// True when a module of that file name is loaded into this process.
        /// </summary>
        public static bool IsModuleLoaded(string strModuleName)
        {
            try
            {
                foreach (ProcessModule module in Process.GetCurrentProcess().Modules)
                {
                    if (string.Compare(Path.GetFileName(module.FileName), strModuleName, true) == 0)
                        return true;
                }
            }
            catch (Exception ex)
            {
                DebugView.Out(ex.Message);
            }
            return false;
        }
    }

    public static class RegistryInterop
    {
        public static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
    }

    /// <summary>
    /// Reads the 64-bit registry view from a 32-bit process. A key is known by a handle; the
    /// handles are kept here, as the registry API keeps its own.
    /// </summary>
    public class X64RegistryKey
    {
        private static readonly System.Collections.Generic.Dictionary<UIntPtr, RegistryKey> m_Keys = new System.Collections.Generic.Dictionary<UIntPtr, RegistryKey>();
        private static uint m_nNextHandle = 1;
        private RegistryKey m_Key;

        public X64RegistryKey(UIntPtr hKey)
        {
            if (hKey == RegistryInterop.HKEY_LOCAL_MACHINE)
                m_Key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            else
                m_Keys.TryGetValue(hKey, out m_Key);
        }

        public void Open(string strSubKey, out UIntPtr hKey)
        {
            hKey = UIntPtr.Zero;
            RegistryKey key = (m_Key == null) ? null : m_Key.OpenSubKey(strSubKey);
            if (key != null)
            {
                hKey = new UIntPtr(m_nNextHandle++);
                m_Keys[hKey] = key;
            }
        }

        public string[] GetSubKeyNames()
        {
            return (m_Key == null) ? new string[0] : m_Key.GetSubKeyNames();
        }

        public string GetRegkeyValue(string strName)
        {
            object value = (m_Key == null) ? null : m_Key.GetValue(strName);
            return (value == null) ? string.Empty : value.ToString();
        }
    }

    /// <summary>
    /// Encrypts ("E") or decrypts ("D") the file strSrc into strDst with AES. The server list is
    /// kept on disk only in this form.
    /// </summary>
    public static class Crypto
    {
        private const string m_strPassword = "NVRClient.ServerList";
        private static readonly byte[] m_bySalt = { 0x4E, 0x56, 0x52, 0x43, 0x6C, 0x69, 0x65, 0x6E, 0x74, 0x53, 0x61, 0x6C, 0x74, 0x30, 0x31, 0x32 };

        public static void MakeCrypto(string strMode, string strSrc, string strDst)
        {
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(m_strPassword, m_bySalt, 1000))
            using (Aes aes = Aes.Create())
            {
                aes.Key = key.GetBytes(32);
                aes.IV = key.GetBytes(16);
                byte[] byData = File.ReadAllBytes(strSrc);
                using (ICryptoTransform transform = (strMode == "E") ? aes.CreateEncryptor() : aes.CreateDecryptor())
                {
                    File.WriteAllBytes(strDst, transform.TransformFinalBlock(byData, 0, byData.Length));
                }
            }
        }
    }
}
