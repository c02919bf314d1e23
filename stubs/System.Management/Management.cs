// Stand-in for WMI (System.Management): Mono's own throws NotImplementedException for every query.
// Holds only the types and members that OSInfo uses, and answers the Win32_* classes it queries
// from this machine (/proc, /sys, DriveInfo, NetworkInterface); a value the machine does not
// have comes back empty, as WMI does.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class SelectQuery
    {
        public SelectQuery(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            // "select * from Win32_X": the class is the word after "from"; each class holds only the
            // properties that OSInfo reads, whatever the select list names.
            string[] words = queryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int from = Array.FindIndex(words, w => string.Equals(w, "from", StringComparison.OrdinalIgnoreCase));
            className = words[from + 1];
        }

        public ManagementObjectSearcher(SelectQuery query)
        {
            className = query.ClassName;
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Machine.Instances(className));
        }

        public void Dispose()
        {
        }
    }

    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Machine.Instances(className));
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementObject> items;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementObject> items)
            {
                this.items = items;
            }

            public ManagementBaseObject Current
            {
                get { return items[index]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return ++index < items.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            public void Dispose()
            {
            }
        }
    }

    public class ManagementBaseObject
    {
        internal readonly PropertyDataCollection properties = new PropertyDataCollection();

        public object this[string propertyName]
        {
            get { return properties[propertyName].Value; }
        }

        public PropertyDataCollection Properties
        {
            get { return properties; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject Set(string name, object value)
        {
            properties.items.Add(new PropertyData(name, value));
            return this;
        }
    }

    public class PropertyDataCollection : IEnumerable
    {
        internal readonly List<PropertyData> items = new List<PropertyData>();

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData data = items.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
                if (data == null)
                    throw new ManagementException("Not found");
                return data;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    /// <summary>The Win32_* classes, read from this machine.</summary>
    internal static class Machine
    {
        internal static List<ManagementObject> Instances(string className)
        {
            var list = new List<ManagementObject>();
            switch (className.ToLowerInvariant())
            {
                case "win32_operatingsystem":
                    var release = ReadPairs("/etc/os-release", '=');
                    list.Add(new ManagementObject()
                        .Set("Caption", Value(release, "PRETTY_NAME").Trim('"'))
                        .Set("OSArchitecture", Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit")
                        .Set("BuildNumber", Read("/proc/sys/kernel/osrelease")));
                    break;
                case "win32_logicaldisk":
                    foreach (DriveInfo d in DriveInfo.GetDrives().Where(d => d.IsReady))
                    {
                        list.Add(new ManagementObject()
                            .Set("Name", d.Name)
                            .Set("DriveType", (uint)d.DriveType)
                            .Set("Size", (ulong)d.TotalSize)
                            .Set("FreeSpace", (ulong)d.TotalFreeSpace));
                    }
                    break;
                case "win32_processor":
                    var cpu = ReadPairs("/proc/cpuinfo", ':');
                    string mhz = Value(cpu, "cpu MHz");
                    list.Add(new ManagementObject()
                        .Set("Name", Value(cpu, "model name"))
                        .Set("AddressWidth", (ushort)(IntPtr.Size * 8))
                        .Set("NumberOfCores", (uint)Environment.ProcessorCount)
                        .Set("CurrentClockSpeed", mhz == "" ? null : (object)(uint)double.Parse(mhz, Globalization.CultureInfo.InvariantCulture))
                        .Set("ProcessorId", null));
                    break;
                case "win32_physicalmemory":
                    string total = Value(ReadPairs("/proc/meminfo", ':'), "MemTotal").Replace("kB", "").Trim();
                    list.Add(new ManagementObject()
                        .Set("Capacity", total == "" ? null : (object)(ulong.Parse(total) * 1024))
                        .Set("Manufacturer", null));
                    break;
                case "win32_physicalmedia":
                    if (Directory.Exists("/sys/block"))
                    {
                        foreach (string block in Directory.GetDirectories("/sys/block"))
                        {
                            list.Add(new ManagementObject().Set("SerialNumber", Read(Path.Combine(block, "device/serial"))));
                        }
                    }
                    break;
                case "win32_networkadapter":
                    foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        byte[] mac = n.GetPhysicalAddress().GetAddressBytes();
                        list.Add(new ManagementObject()
                            .Set("Name", n.Name)
                            .Set("MacAddress", mac.Length == 0 || mac.All(b => b == 0) ? null : string.Join(":", mac.Select(b => b.ToString("X2")))));
                    }
                    break;
                case "win32_process":
                    foreach (string pid in Directory.GetDirectories("/proc").Select(Path.GetFileName).Where(n => n.All(char.IsDigit)))
                    {
                        list.Add(new ManagementObject().Set("ExecutablePath", ReadLink("/proc/" + pid + "/exe")));
                    }
                    break;
                case "win32_baseboard":
                    list.Add(new ManagementObject().Set("SerialNumber", Read("/sys/class/dmi/id/board_serial")));
                    break;
            }
            return list;
        }

        private static string Read(string path)
        {
            try
            {
                return File.ReadAllText(path).Trim();
            }
            catch
            {
                return null;
            }
        }

        [Runtime.InteropServices.DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        // The target of a symbolic link, or null where it cannot be read (a kernel thread's exe).
        private static string ReadLink(string path)
        {
            var buffer = new byte[4096];
            int length = readlink(path, buffer, buffer.Length);
            return length <= 0 ? null : Text.Encoding.UTF8.GetString(buffer, 0, length);
        }

        private static List<KeyValuePair<string, string>> ReadPairs(string path, char separator)
        {
            string text = Read(path) ?? "";
            return text.Split('\n').Where(l => l.IndexOf(separator) > 0)
                .Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf(separator)).Trim(), l.Substring(l.IndexOf(separator) + 1).Trim()))
                .ToList();
        }

        private static string Value(List<KeyValuePair<string, string>> pairs, string key)
        {
            return pairs.FirstOrDefault(p => p.Key == key).Value ?? "";
        }
    }
}
