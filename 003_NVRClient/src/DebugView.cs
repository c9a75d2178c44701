/*
 * Sends log messages to the debug trace and to a native logging library, and sets up and prunes
 * the log folders. Init must run first: it records the process name, which Out needs before it
 * will call the native writer. It also picks folders by platform and, given a retention period,
 * deletes older files. Out names the calling method from the stack and passes process name, log
 * type, string ID and message to Log_Write.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;


namespace NVRClient
{
	public class DebugView
	{
       
		/// <summary>
		/// Both paths end with a separator because DeleteOldLog builds file paths by plain
		/// concatenation.
		/// </summary>
		static public string NVR_LOGPATH	= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "log") + Path.DirectorySeparatorChar;
		static public string NVR_DEBUGLOGPATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "logD") + Path.DirectorySeparatorChar;
		/// <summary>
		/// Negative day offset added to the current time to get the pruning cutoff; Init(n) sets it
		/// to -n.
		/// </summary>
		static public double MAX_LOG_DAY	= -30;
		static string processName;
		static string StringID;

		static LOG_TYPE m_nLogType = LOG_TYPE.DEBUG;

		/// <summary>
		/// The numeric value of each member, from DEBUG 0 up to BACKUP 6, is what Out passes to
		/// Log_Write as eType.
		/// </summary>
		public enum LOG_TYPE
		{ 
            DEBUG = 0,
            LOGIN,
            CONFIG,
            EDITSERVER,
            OPENCLOSEAPP,
            CONNECT,
            BACKUP,
		};

        [DllImport("NVRLog.dll")]
        public static extern int Log_Write(string szAppName, int eType, string szStringID, string szArg);	            


		/// <summary>
		/// For a program without the client's log setting (InstantPlayer): old logs are left for
		/// NVRClient to prune.
		/// </summary>
		public static void Init()
		{
			Init(0);
		}

		public static void Init(int nSavedDays)
		{
			System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();

			// Keeps only the text before the first dot, so "a.b" becomes "a"; a dot at position 0
			// leaves the name whole.
			int index = p.ProcessName.IndexOf(".");
			if(index > 0)
			{
				processName = p.ProcessName.Substring(0, index);
			}
			else
			{
				processName = p.ProcessName;
			}

			bool bWinCE = IsEmbeddedWindow();
			if(bWinCE)
			{			
				NVR_LOGPATH		= "d:\\GaltaLixLog\\log\\";
				NVR_DEBUGLOGPATH	= "d:\\GaltaLixLog\\logD\\";

				if( !Directory.Exists("d:\\GaltaLixLog\\") )
				{
					Directory.CreateDirectory("d:\\GaltaLixLog\\");
				}
			}
			else
			{
				OperatingSystem os = Environment.OSVersion;

				if (os.Version.Major == 5) // XP!! In case of Vista || Windows 7 OR high, there is no needs.
				{
					NVR_LOGPATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "log") + Path.DirectorySeparatorChar;
					
				}				

				if( !Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)) )
				{
					Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
				}

				if( !Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix")) )
				{
					Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix"));

				}

				if( !Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote")) )
				{
					Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GaltaLix", "Remote"));
				}
	

			}

			if( !Directory.Exists(NVR_LOGPATH) )
			{
				Directory.CreateDirectory(NVR_LOGPATH);
			}

			// Pruning only happens when the debug folder already existed and a positive day count
			// was given; for example 7 days sets MAX_LOG_DAY to -7 and removes files last written
			// over a week ago from both folders.
			if( !Directory.Exists(NVR_DEBUGLOGPATH) )
			{
				Directory.CreateDirectory(NVR_DEBUGLOGPATH);
			}
			else
			{
				if(nSavedDays > 0)
				{
					MAX_LOG_DAY = nSavedDays * -1;

					DeleteOldLog(NVR_LOGPATH);
					DeleteOldLog(NVR_DEBUGLOGPATH);
				}
			}
		}

		public static bool IsEmbeddedWindow()
		{	
			RegistryKey localMachineKey = Registry.LocalMachine; 
			localMachineKey = localMachineKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows Embedded", false);
			
			if(localMachineKey == null)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Deletes files written before the cutoff and recurses into subfolders that are also older
		/// than the cutoff. It then deletes strPath itself if nothing is left, which can include a
		/// top log folder.
		/// </summary>
		private static void DeleteOldLog(string strPath)
		{
			DirectoryInfo myFolder = new DirectoryInfo(strPath);
			DateTime saveDate			= DateTime.Now.AddDays(MAX_LOG_DAY);

			try
			{
				FileInfo[] myFolderAttents = myFolder.GetFiles("*.*");
				DirectoryInfo[] myFolderDIRs = myFolder.GetDirectories();
				
				List<string> delList = new List<string>();
				foreach(FileInfo fi in myFolderAttents)
				{
					if(fi.LastWriteTime.CompareTo(saveDate) < 0)
					{
						delList.Add(fi.Name);
					}
				}
			
				foreach(string file in delList)
				{
					DebugView.Out("Removed Log file : " + file);
					File.Delete(strPath + file);
				}

				foreach(DirectoryInfo di in myFolderDIRs)
				{
					if(di.LastWriteTime.CompareTo(saveDate) < 0)
					{
						DeleteOldLog(di.FullName + Path.DirectorySeparatorChar);
						DebugView.Out("Delete Directory......." + di.FullName); 
					}
				}
			
				// The folder is deleted only when every file was removed and a fresh listing shows
				// no subfolders; a recursive call that emptied a subfolder has already deleted it.
				if(myFolderAttents.Length > delList.Count || myFolder.GetDirectories().Length > 0)
				{	//not all deleted
					return;
				}
				else
				{	//all deleted, delete folder
					myFolder.Delete();
				}
			}
			catch (Exception e)
			{
				// Any failure stops pruning of this folder and is only written to the console.
				Console.WriteLine(e.Message + Environment.NewLine + e.StackTrace);
			}
		}

		public static void Out(LOG_TYPE logType, string stringID, string msg)
		{	
			m_nLogType = logType;

			DateTime now = DateTime.Now;
			
			// Frame 1 is the caller; when that is the one-argument Out overload, frame 2 gives the
			// method that actually logged.
			StackTrace stackTrace = new StackTrace(false);
			string strMethod = stackTrace.GetFrame(1).GetMethod().Name;
			if(strMethod.Equals("Out"))
			{
				strMethod = stackTrace.GetFrame(2).GetMethod().Name;
			}

			System.Diagnostics.Trace.WriteLine(processName + " " + strMethod + ": " + msg);

			StringID = stringID;
			// Before Init sets processName, messages reach only the trace output.
			if(processName != null)
			{
				Log_Write(processName, (int)m_nLogType, StringID, msg);
			}			    		
		}

		public static void Out(string msg)
		{
            StringID = "IDS_DEBUG";
            Out(LOG_TYPE.DEBUG, StringID, msg);
		}

	}
}
