/*
 * Gathers hardware and OS details of the local Windows machine. Most values come from WMI queries
 * through System.Management; memory status comes from the kernel32 GlobalMemoryStatusEx call,
 * monitors from Screen, and process memory from a performance counter. Each public member runs its
 * own query, except that the CPU, memory and MAC strings are cached in static fields once they
 * become non-blank, so later reads skip the query. Most failures are caught and logged through
 * LogHelper, and the member returns an empty string, partial text or null instead of throwing.
 * GetProcessInfo pairs WMI executable paths with running processes by file name, and GetMacInfo
 * reformats MacSerial.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Welbeno;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using M_Model.Model;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CommonHelper
{
    /// <summary>
    ///     系统信息
    /// </summary>
    public class OSInfo
    {
        /// <summary>
        /// Caches shared by all callers: each is filled by its getter and stays blank if the query
        /// failed or found nothing, so the next read queries again.
        /// </summary>
        private static string cpuInfo = "";
        private static string memoryInfo = "";
        private static string macInfo = "";

        /// <summary>
        /// The struct is passed by reference and the native call fills its fields in place.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GlobalMemoryStatusEx")]
        private static extern void GlobalMemoryStatusEx(ref MEMORY_INFO meminfo);

        /// <summary>
        /// Sequential layout makes the fields line up in order with the native MEMORYSTATUSEX
        /// structure that GlobalMemoryStatusEx expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MEMORY_INFO
        {
            /// <summary>
            /// Must hold the structure size in bytes before the call; GetMemoryInfo sets it.
            /// </summary>
            public uint dwLength;
            /// <summary>
            /// Percentage from 0 to 100 of physical memory in use; the remaining fields are byte
            /// counts.
            /// </summary>
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;

            public override string ToString()
            {
                // "总的内存" prints ullTotalPhys / 1024 / 1024, so 8589934592 bytes shows as 8192;
                // the usage percentage is dwMemoryLoad.
                return string.Format("总的内存:{1}MB,可用内存:{2}MB,可提交内存（包含硬盘）:{3}MB,可提交内存（保证值）:{4}MB,内存使用率:{0}%,分页文件提交的最大容量:{6}MB,未知{7}"
                    , dwMemoryLoad, ullTotalPhys / 1024 / 1024, ullAvailPhys / 1024 / 1024, ullTotalPageFile / 1024 / 1024, ullAvailPageFile / 1024 / 1024,
                    ullTotalVirtual / 1024 / 1024, ullAvailVirtual / 1024 / 1024, ullAvailExtendedVirtual);
            }
        }
        /// <summary>
        ///     获取显示器数量
        /// </summary>
        public static int GetScreenCount()
        {
            // The identity select leaves the sequence unchanged, so this is the length of
            // Screen.AllScreens.
            return (from o in Screen.AllScreens
                    select o).Count();
        }

        /// <summary>
        ///     获取显示器信息
        /// </summary>
        public static Dictionary<int, string> GetScreenInfo()
        {
            // Keys are 0-based positions in AllScreens; a 1920x1080 primary screen gives
            // "Width:1920,Height1080,IsPrimaryTrue".
            var dict = new Dictionary<int, string>();
            var allScreens = Screen.AllScreens;
            int i = 0;
            foreach (var screen in allScreens)
            {
                int width = screen.Bounds.Width;
                int height = screen.Bounds.Height;
                dict.Add(i, string.Format("Width:{0},Height{1},IsPrimary{2}", width, height, screen.Primary));
                i++;
            }
            return dict;
        }

        /// <summary>
        ///     获取操作系统版本
        /// </summary>
        public static string GetOsInfo()
        {
            string osInfo = "";
            try
            {
                // The loop overwrites osInfo, so if several instances came back only the last
                // one's text is kept.
                using (var searcher = new ManagementObjectSearcher("select * from Win32_OperatingSystem"))
                {
                    foreach (var o in searcher.Get())
                    {
                        var mo = (ManagementObject)o;
                        osInfo = mo["OSArchitecture"].ToStringNew() + " " + mo["Caption"].ToStringNew() + " " + mo["BuildNumber"].ToStringNew();
                    }
                }
            }
            catch (Exception e)
            {

                // On failure the empty string is returned, and GetOSInfo then falls back to
                // Environment.OSVersion.
                LogHelper.Log.Info("获取操作系统信息不成功", e);
            }
            return osInfo;
        }

        /// <summary>
        /// 获取操作系统信息
        /// </summary>
        public static string GetOSInfo
        {
            get
            {
                var osInfo = GetOsInfo();
                // The verbatim string keeps its literal line breaks, so the block prints as
                // separate lines between the two divider lines.
                return string.Format(@"
 -----我是分割线------
电脑名称 : {0}
操作系统 : {1}
语言版本 : {2}
上次开机时间 : {3}
用户 : {4}
应用程序目录 : {5}
 -----我是分割线------
", Environment.MachineName, string.IsNullOrWhiteSpace(osInfo) ? Environment.OSVersion.ToString() : osInfo
                     , CultureInfo.InstalledUICulture.EnglishName, Environment.Version
                     , Environment.UserName, Environment.CurrentDirectory);
            }
        }

        /// <summary>
        ///     获取内存占用
        /// </summary>
        public static float GetMemoryOccupy()
        {
            // The counter instance is looked up by process name, and NextValue returns bytes, so
            // 104857600 becomes 100 (MB).
            using var current = Process.GetCurrentProcess();
            using var counter = new PerformanceCounter("Process", "Working Set - Private", current.ProcessName);
            return counter.NextValue() / 1024 / 1024;
        }

        /// <summary>
        ///     获取硬盘分区
        /// </summary>
        public static List<M_HardDiskPartition> GetDiskListInfo()
        {
            // Stays null when the query throws or returns no logical disks; if disks exist but
            // none is fixed, an empty list is returned instead.
            List<M_HardDiskPartition> list = null;
            try
            {
                SelectQuery query = new SelectQuery("Win32_LogicalDisk");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                var enumerable = searcher.Get();
                if (enumerable != null && enumerable.Count > 0)
                {

                    list = new List<M_HardDiskPartition>();
                    foreach (ManagementObject wmi in searcher.Get())
                    {
                        // Win32_LogicalDisk type 3 equals DriveType.Fixed, so removable, network
                        // and optical drives are skipped.
                        if (Convert.ToInt32(wmi["DriveType"]) == Convert.ToInt32(DriveType.Fixed))
                        {
                            // Byte counts are divided by 1073741824 to give GB as doubles, e.g.
                            // 536870912000 bytes becomes 500.
                            var disk = new M_HardDiskPartition
                            {
                                FreeSpace = (Convert.ToDouble(wmi["FreeSpace"])) / (1024 * 1024 * 1024),
                                SumSpace = Convert.ToDouble(wmi["Size"]) / (1024 * 1024 * 1024),
                                PartitionName = wmi["Name"].ToString()
                            };
                            list.Add(disk);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Exceptions are swallowed without logging, so the caller gets null or whatever list
            // was built before the failure.
            return list;
        }

        /// <summary>
        ///     获取CPU信息
        /// </summary>
        public static string GetCpuInfo
        {
            get
            {
                // Only queries while the cache is blank; after one success every later read
                // returns the stored text.
                if (string.IsNullOrWhiteSpace(cpuInfo))
                {
                    try
                    {
                        using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = new ManagementObjectSearcher("SELECT * FROM Win32_Processor").Get().GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                var current = (ManagementObject)enumerator.Current;
                                // Appends one block per processor instance, each ending in "\r\n",
                                // so a machine with two processors yields two blocks; the 64-bit
                                // line shows AddressWidth, e.g. 64.
                                cpuInfo = cpuInfo + current["Name"].ToStringNew() + "\r\n" + "是否支持64位:" +
                                             current["AddressWidth"].ToStringNew() +
                                             "\r\nCPU物理核数:" + current["NumberOfCores"].ToStringNew() + "\r\n" + "时钟频率(MHz):" +
                                             current["CurrentClockSpeed"].ToStringNew() + "\r\n" + "序列号:" + current["ProcessorId"].ToStringNew()
                                             + "\r\n";
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // cpuInfo keeps any blocks appended before the exception, and that partial
                        // text is cached because it is no longer blank.
                        LogHelper.Log.Error("获取CPU信息失败", exception);
                    }
                }
                return cpuInfo;
            }
        }

        /// <summary>
        ///     获取内存信息
        /// </summary>
        public static string GetMemoryInfo
        {
            get
            {
                // Same caching as GetCpuInfo: the native call runs only while memoryInfo is blank.
                if (string.IsNullOrWhiteSpace(memoryInfo))
                {
                    try
                    {
                        var meninfo = new MEMORY_INFO();
                        // With two uints followed by seven ulongs this layout measures 64 bytes,
                        // and the size must be set before the call.
                        meninfo.dwLength = (uint)Marshal.SizeOf(meninfo);
                        GlobalMemoryStatusEx(ref meninfo);

                        // The text is produced by the struct's ToString override, with byte counts
                        // shown in MB.
                        memoryInfo = meninfo.ToString();
                    }
                    catch (Exception exception)
                    {
                        LogHelper.Log.Error("获取内存信息失败", exception);
                    }
                }
                return memoryInfo;
            }
        }

        /// <summary>
        ///     获取内存信息
        /// </summary>
        public static string GetPreOSMemoryInfo()
        {
            // Every non-blank property of every Win32_PhysicalMemory instance is written as "Name
            // : value" and joined with "\r\n". Properties of successive instances continue the
            // same list with no separator between modules.
            string mePro = null;
            string infoMemory = "";
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory");
                foreach (ManagementObject wmi in searcher.Get())
                {
                    foreach (PropertyData propertyData in wmi.Properties)
                    {
                        string pro = propertyData.Name;
                        mePro = wmi[pro] == null ? "" : wmi[pro].ToString();
                        if (string.IsNullOrWhiteSpace(mePro))
                            continue;
                        if (!string.IsNullOrWhiteSpace(infoMemory))
                            infoMemory = infoMemory + "\r\n" + pro + " : " + mePro;
                        else
                            infoMemory = pro + " : " + mePro;
                    }
                }
            }
            catch (Exception exception)
            {
                // Whatever text was built before the exception is returned.
                LogHelper.Log.Fatal("获取内存信息失败", exception);
            }
            return infoMemory;
        }

        /// <summary>
        ///     获取cpu序列号
        /// </summary>
        public static string GetCpuSerial()
        {
            string cpu = "";
            try
            {
                // Returns the first non-blank ProcessorId. A null value makes ToString throw, and
                // the catch then returns the value held so far.
                foreach (ManagementObject managementObject in new ManagementClass("Win32_Processor").GetInstances())
                {
                    cpu = managementObject.Properties["ProcessorId"].Value.ToString();
                    if (!string.IsNullOrWhiteSpace(cpu))
                    {
                        return cpu;
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Fatal("序列号获取异常！", exception);
            }
            return cpu;
        }

        /// <summary>
        ///     获取硬盘id
        /// </summary>
        public static string DiskSerial()
        {
            string diskSerial = "";
            try
            {
                // Same pattern as GetCpuSerial, applied to SerialNumber of Win32_PhysicalMedia
                // instances.
                foreach (ManagementObject managementObject in new ManagementClass("Win32_PhysicalMedia").GetInstances())
                {
                    diskSerial = managementObject.Properties["SerialNumber"].Value.ToString();
                    if (!string.IsNullOrWhiteSpace(diskSerial))
                    {
                        return diskSerial;
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Fatal("获取磁盘信息异常！", exception);
            }
            return diskSerial;
        }

        /// <summary>
        ///     获取Mac信息
        /// </summary>
        public static string GetMacInfo
        {
            get
            {
                string macPro = "";
                // Trailing semicolons are trimmed before splitting, so a lone address
                // "00:11:22:33:44:55" gives "编号:0网卡型号:00:11:22:33:44:55; ".
                string[] tmp = MacSerial.Trim().TrimEnd(';').Split(';');

                for (int i = 0; i < tmp.Length; i++)
                {
                    macPro = macPro + "编号:" + i + "网卡型号:" + tmp[i] + "; ";
                }
                return macPro;
            }
        }

        /// <summary>
        ///     获取Mac地址
        /// </summary>
        public static string MacSerial
        {
            get
            {
                // Queries only while the cache is blank; a successful read is reused for the life
                // of the process.
                if (string.IsNullOrWhiteSpace(macInfo))
                {
                    try
                    {
                        ManagementObjectSearcher query =
                            new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter");
                        foreach (ManagementObject wmi in query.Get())
                        {
                            // Stops as soon as the accumulated text is non-empty, so the first
                            // adapter that yields MacAddress text decides the result.
                            macInfo = macInfo + wmi["MacAddress"].ToStringNew();
                            if (!string.IsNullOrEmpty(macInfo))
                                break;
                        }
                    }
                    catch (Exception exception)
                    {
                        LogHelper.Log.Error("获取MAC信息失败", exception);
                    }
                }
                return macInfo;
            }
        }

        /// <summary>
        ///     获取主板序列号
        /// </summary>
        public static string MotherBoardSerial()
        {
            string serial = "";
            try
            {
                // Breaks at the first non-blank SerialNumber, which gives the same result as the
                // early return used in GetCpuSerial.
                foreach (ManagementObject managementObject in new ManagementClass("Win32_BaseBoard").GetInstances())
                {
                    serial = managementObject.Properties["SerialNumber"].Value.ToString();
                    if (!string.IsNullOrWhiteSpace(serial))
                    {
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Fatal("获取主板失败", exception);
            }
            return serial;
        }

        /// <summary>
        ///     获取当前进程信息
        /// </summary>
        public static List<M_ProcessInfo> GetProcessInfo()
        {
            List<M_ProcessInfo> m_ProcessInfos = new List<M_ProcessInfo>();

            // The executable path of every Win32_Process instance that has one is collected and
            // each one is turned into a FileInfo below.
            List<string> paths = _wmiGetInfo("select ExecutablePath from Win32_Process");
            List<FileInfo> files = new List<FileInfo>();
            // Each collected path becomes a FileInfo so its Name and Extension can be compared
            // with process names.
            foreach (string operationExecutablePath in paths)
            {
                files.Add(new FileInfo(operationExecutablePath));
            }
            Process[] processes = Process.GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                Process _itemProcess = processes[i];
                try
                {
                    // Strips the extension from the file name, so "C:\\Windows\\notepad.exe"
                    // matches the process "notepad". When several paths share a name, the first
                    // one in WMI order is used.
                    List<FileInfo> matches = files.Where(x => (x.Name.Substring(0, (x.Name.Length - x.Extension.Length)) == _itemProcess.ProcessName)).ToList();
                    if (matches.Count > 0)
                    {
                        m_ProcessInfos.Add(new M_ProcessInfo
                        {
                            ProcessName = _itemProcess.ProcessName,
                            FileName = matches[0].FullName
                        });
                    }
                    else
                    {
                        // A process with no matching path is still listed, with an empty FileName.
                        m_ProcessInfos.Add(new M_ProcessInfo
                        {
                            ProcessName = _itemProcess.ProcessName,
                            FileName = ""
                        });
                    }
                    // Each Process from GetProcesses is disposed once its entry has been added.
                    _itemProcess.Dispose();
                }
                catch (Exception e)
                {
                    LogHelper.Log.Fatal("获取主板失败", e);
                }
            }
            return m_ProcessInfos;
        }

        /// <summary>
        ///     Wmi获取信息
        /// </summary>
        private static List<string> _wmiGetInfo(string query)
        {
            // Flattens every non-null property value of every result into one list of strings.
            // With "select ExecutablePath" this gives one path per process that reports one.
            List<string> results = new List<string>();

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject result in searcher.Get())
                {
                    foreach (PropertyData data in result.Properties)
                    {
                        if (data.Value != null)
                        {
                            results.Add(data.Value.ToString());
                        }
                    }
                }
            }

            return results;
        }
    }
}
