/*
 * Starts, stops and checks processes, and manages whether the viewer starts at Windows logon.
 * Process kills and ad-hoc commands run through a hidden cmd.exe whose input receives one command
 * line. Executables start directly from their own folder. Autorun is stored as a quoted path in
 * the current user's Run registry value "XPSViewer"; DisableAutoRun also clears a machine-wide Run
 * value and a Startup-folder shortcut, using paths that the static constructor sets. Almost every
 * method swallows or logs its exceptions and never rethrows them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CommonHelper.SingleClass;
using GlobalParams;
using LogHelper;
using Microsoft.Win32;

namespace CommonHelper
{
	public class ProcessHelper
	{
		/// <summary>
		/// Registry subkey under HKEY_LOCAL_MACHINE that DisableAutoRun clears; the static
		/// constructor sets it.
		/// </summary>
		private static string _machineRunKeyPath;

		/// <summary>
		/// Full path of "viewer.lnk" in the current user's Startup folder, which DisableAutoRun
		/// deletes.
		/// </summary>
		private static string _startupShortcutPath;
		/// <summary>
		/// Force-kills every listed image name that is currently running. Each name gets ".exe"
		/// appended for TASKKILL, and names found not running are skipped. An exception on one name
		/// is swallowed, so the rest are still tried.
		/// </summary>
		public static void KillAll(List<string> listProcess)
		{
			foreach (string item in listProcess)
			{
				try
				{
					if (ProcessIsExist(item))
					{
						System.Diagnostics.Process process = new System.Diagnostics.Process();
						process.StartInfo.FileName = "CMD.exe";
						process.StartInfo.UseShellExecute = false;
						process.StartInfo.RedirectStandardInput = true;
						process.StartInfo.RedirectStandardOutput = true;
						process.StartInfo.RedirectStandardError = true;
						process.StartInfo.CreateNoWindow = true;
						process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						process.Start();
						string value = string.Format("TASKKILL /F /IM \"{0}\"&exit", item + ".exe");
						process.StandardInput.WriteLine(value);
						process.StandardInput.AutoFlush = true;
						// Draining stdout before WaitForExit keeps cmd from blocking on a full
						// output pipe.
						process.StandardOutput.ReadToEnd();
						process.WaitForExit();
						process.Close();
					}
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Force-kills one process by id through cmd's TASKKILL; any failure is ignored.
		/// </summary>
		public static void KillPID(int _pid)
		{
			try
			{
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.FileName = "CMD.exe";
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardInput = true;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.Start();
				// "&exit" closes cmd after the command, so ReadToEnd can reach end of stream.
				string value = $"TASKKILL /F /PID {_pid}&exit";
				process.StandardInput.WriteLine(value);
				process.StandardInput.AutoFlush = true;
				process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				process.Close();
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Runs one command line in a hidden cmd and returns once cmd closes its output. ReadToEnd
		/// already waits for that, so waitExit only adds a wait for the process itself.
		/// </summary>
		public static void ExcuteCMD(string command, bool waitExit = false)
		{
			try
			{
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.FileName = "CMD.exe";
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardInput = true;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				process.Start();
				process.StandardInput.WriteLine(command + "&exit");
				process.StandardInput.AutoFlush = true;
				process.StandardOutput.ReadToEnd();
				if (waitExit)
				{
					process.WaitForExit();
				}
				process.Close();
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Matches case-insensitively and ignores a trailing ".exe" on both sides, so "Notepad.EXE"
		/// becomes "notepad" and matches a running "notepad". On any exception, including null
		/// input, it logs and returns false.
		/// </summary>
		public static bool ProcessIsExist(string processName)
		{
			try
			{
				processName = processName.ToLower();
				if (processName.EndsWith(".exe"))
				{
					processName = processName.Substring(0, processName.Length - 4);
				}
				string exeName = processName + ".exe";
				Process[] processes = Process.GetProcesses();
				for (int i = 0; i < processes.Length; i++)
				{
					string name = processes[i].ProcessName.ToLower();
					if (name.EndsWith(".exe"))
					{
						name = name.Substring(0, name.Length - 4);
					}
					if (name == processName)
					{
						return true;
					}
					// Catches a process whose own name still ends in ".exe" after one suffix was
					// stripped.
					if (name == exeName)
					{
						return true;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				Log.Fatal("ProcessExist 함수오류", ex);
				return false;
			}
		}
		/// <summary>
		/// Starts an executable without waiting for it. runas becomes the start verb only when the
		/// OS major version is above 5, and any launch error is swallowed.
		/// </summary>
		public static void StartProcess(string path, string runas = "", bool createNoWindow = true)
		{
			try
			{
				if (!File.Exists(path))
				{
					return;
				}
				FileInfo fileInfo = new FileInfo(path);
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				// The full path plus WorkingDirectory lets the program start with its own folder
				// as the current directory. A missing file is ignored silently.
				processStartInfo.FileName = fileInfo.FullName;
				processStartInfo.WorkingDirectory = fileInfo.DirectoryName;
				processStartInfo.CreateNoWindow = createNoWindow;
				if (createNoWindow)
				{
					processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				}
				if (!string.IsNullOrWhiteSpace(runas) && Environment.OSVersion.Version.Major > 5)
				{
					processStartInfo.Verb = runas;
				}
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo = processStartInfo;
				process.Start();
			}
			catch (Exception)
			{
			}
		}
		/// <summary>
		/// Same launch as StartProcess, always hidden, but blocks until the program exits. Errors
		/// are logged together with the path.
		/// </summary>
		public static void StartProcessWaitForExit(string path, string runas = "")
		{
			try
			{
				if (!File.Exists(path))
				{
					return;
				}
				FileInfo fileInfo = new FileInfo(path);
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.FileName = fileInfo.FullName;
				processStartInfo.WorkingDirectory = fileInfo.DirectoryName;
				processStartInfo.CreateNoWindow = true;
				processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				if (!string.IsNullOrWhiteSpace(runas) && Environment.OSVersion.Version.Major > 5)
				{
					processStartInfo.Verb = runas;
				}
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo = processStartInfo;
				process.Start();
				process.WaitForExit();
			}
			catch (Exception ex)
			{
				Log.Error("StartProcessWaitExit 함수 오류 [" + path + "]", ex);
			}
		}
		/// <summary>
		/// Returns true when the Run value already holds the chosen path in quotes. Otherwise it
		/// writes that value and returns false; errors also return false.
		/// </summary>
		public static bool CheckAutoRunAndSet(string path)
		{
			try
			{
				// Path choice: an "XPSViewer.exe" beside the application folder wins. Otherwise
				// the start executable of the newest revision folder is used, and if none is
				// found, the caller's path.
				DirectoryInfo parent = Directory.GetParent(GlobalMemory.AppStartPath);
				string viewerPath = Path.Combine(parent.FullName, "XPSViewer.exe");
				if (File.Exists(viewerPath))
				{
					path = viewerPath;
				}
				else
				{
					List<string> revisionList = UtilitySingle.GetRevisionList(parent.FullName);
					// Exchange sort: revisionList[j] moves ahead of revisionList[i] whenever
					// CompareVersion(j, i) is true. This orders the list for the search below.
					for (int i = 0; i < revisionList.Count; i++)
					{
						for (int j = i + 1; j < revisionList.Count; j++)
						{
							if (UtilitySingle.CompareVersion(revisionList[j], revisionList[i]))
							{
								string swap = revisionList[i];
								revisionList[i] = revisionList[j];
								revisionList[j] = swap;
							}
						}
					}
					string startExe = string.Empty;
					foreach (string item in revisionList)
					{
						// The search stops at the entry equal to the running version, without
						// probing it, or at the first folder where GetStartExe succeeds.
						if (item == GlobalMemory.Version || UtilitySingle.GetStartExe(ref startExe, Path.Combine(parent.FullName, item)))
						{
							break;
						}
					}
					if (!string.IsNullOrWhiteSpace(startExe) && File.Exists(startExe))
					{
						path = startExe;
					}
				}
				bool result = true;
				using RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", writable: true);
				object value = registryKey.GetValue("XPSViewer");
				if (value == null)
				{
					result = false;
				}
				else
				{
					string stored = value.ToString();
					if (string.IsNullOrWhiteSpace(stored))
					{
						result = false;
					}
					// The stored value must equal the path wrapped in double quotes; any other
					// text counts as not set.
					if (stored != "\"" + path + "\"")
					{
						result = false;
					}
				}
				if (!result)
				{
					registryKey.SetValue("XPSViewer", "\"" + path + "\"");
				}
				return result;
			}
			catch (Exception ex)
			{
				Log.Fatal("CheckAutoRunAndSet 함수오류", ex);
				return false;
			}
		}
		/// <summary>
		/// Unconditionally writes the quoted path to the current user's Run value, preferring an
		/// "XPSViewer.exe" beside the application folder.
		/// </summary>
		public static bool SetAutoRun(string path)
		{
			try
			{
				DirectoryInfo parent = Directory.GetParent(GlobalMemory.AppStartPath);
				string viewerPath = Path.Combine(parent.FullName, "XPSViewer.exe");
				path = ((!File.Exists(viewerPath)) ? path : viewerPath);
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", writable: true);
				registryKey.SetValue("XPSViewer", "\"" + path + "\"");
				registryKey.Dispose();
				return true;
			}
			catch (Exception ex)
			{
				Log.Fatal("SetAutoRun 함수오류", ex);
				return false;
			}
		}
		/// <summary>
		/// Each of the three removals runs in its own try, so one failing does not stop the next.
		/// </summary>
		public static bool DisableAutoRun()
		{
			bool removedFromUser = false;
			bool removedFromMachine = false;
			try
			{
				File.Delete(_startupShortcutPath);
				removedFromUser = false;
			}
			catch
			{
				removedFromUser = false;
			}
			try
			{
				RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", writable: true);
				registryKey.DeleteValue("XPSViewer", throwOnMissingValue: false);
				registryKey.Dispose();
				removedFromUser = true;
			}
			catch (Exception ex)
			{
				Log.Fatal("DisableAutoRun 함수오류", ex);
			}
			try
			{
				// A missing machine-wide key is not an error; the value is simply not counted as
				// removed.
				RegistryKey registryKey2 = Registry.LocalMachine.OpenSubKey(_machineRunKeyPath, writable: true);
				if (registryKey2 != null)
				{
					registryKey2.DeleteValue("XPSViewer", throwOnMissingValue: false);
					registryKey2.Dispose();
					removedFromMachine = true;
				}
			}
			catch (Exception ex2)
			{
				Log.Fatal("DisableAutoRun 함수오류", ex2);
			}
			// The first block always leaves removedFromUser false, so the result reflects only the
			// two registry steps. It is true if either of them succeeds.
			return removedFromUser | removedFromMachine;
		}
		static ProcessHelper()
		{
			ProcessHelper._machineRunKeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
			ProcessHelper._startupShortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "viewer.lnk");
		}
	}
}
