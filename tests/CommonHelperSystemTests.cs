using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonHelper;
using CommonHelper.SingleClass;
using GlobalParams;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class OSInfoTests
    {
        [Fact]
        public void ScreensComeFromTheDisplay()
        {
            Assert.Equal(Screen.AllScreens.Length, OSInfo.GetScreenCount());
            var screen = Screen.PrimaryScreen.Bounds;
            Assert.Equal("Width:" + screen.Width + ",Height" + screen.Height + ",IsPrimaryTrue", OSInfo.GetScreenInfo()[0]);
        }

        [Fact]
        public void WmiClassesAnswerFromThisMachine()
        {
            string release = File.ReadAllLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
            Assert.Equal((Environment.Is64BitOperatingSystem ? "64-bit " : "32-bit ") + release + " " + File.ReadAllText("/proc/sys/kernel/osrelease").Trim(), OSInfo.GetOsInfo());
            Assert.Contains("操作系统 : " + OSInfo.GetOsInfo(), OSInfo.GetOSInfo);

            var fixedDrives = DriveInfo.GetDrives().Where(d => d.IsReady && d.DriveType == DriveType.Fixed).ToList();
            var disks = OSInfo.GetDiskListInfo();
            Assert.Equal(fixedDrives.Select(d => d.Name), disks.Select(d => d.PartitionName));
            Assert.Equal(fixedDrives[0].TotalSize / 1073741824.0, disks[0].SumSpace, 3);

            string model = File.ReadAllLines("/proc/cpuinfo").First(l => l.StartsWith("model name")).Split(new[] { ':' }, 2)[1].Trim();
            Assert.StartsWith(model + "\r\n是否支持64位:64\r\nCPU物理核数:" + Environment.ProcessorCount, OSInfo.GetCpuInfo);

            string total = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
            long kb = long.Parse(new string(total.Where(char.IsDigit).ToArray()));
            Assert.Equal("Capacity : " + kb * 1024, OSInfo.GetPreOSMemoryInfo());

            // The machine has no processor id: the null value ends the search as in the code.
            Assert.Equal("", OSInfo.GetCpuSerial());

            var mac = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => n.GetPhysicalAddress().GetAddressBytes()).FirstOrDefault(b => b.Length > 0 && b.Any(x => x != 0));
            Assert.Equal(mac == null ? "" : string.Join(":", mac.Select(b => b.ToString("X2"))), OSInfo.MacSerial);
            Assert.Equal("编号:0网卡型号:" + OSInfo.MacSerial + "; ", OSInfo.GetMacInfo);

            using (var sleeper = Process.Start("sleep", "30"))
            {
                Thread.Sleep(200);
                var processes = OSInfo.GetProcessInfo();
                sleeper.Kill();
                Assert.Contains(processes, p => p.ProcessName == Process.GetCurrentProcess().ProcessName);
                // Each process's file is its executable's path.
                var sleep = processes.First(p => p.ProcessName == "sleep");
                Assert.True(sleep.FileName.EndsWith("/sleep") && File.Exists(sleep.FileName), sleep.FileName);
            }
        }
    }

    /// <summary>A test with a folder of its own, removed afterwards.</summary>
    public abstract class TempFolderTest : IDisposable
    {
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid().ToString("N"));

        protected TempFolderTest()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }
    }

    public class ProcessHelperTests : TempFolderTest
    {
        [Fact]
        public void CommandsAndKillsGoThroughCmd()
        {
            string file = Path.Combine(dir, "out.txt");
            ProcessHelper.ExcuteCMD("echo hi > " + file, true);
            Assert.Equal("hi", File.ReadAllText(file).Trim());

            var first = Process.Start("sleep", "60");
            var second = Process.Start("sleep", "60");
            Thread.Sleep(200);
            Assert.True(ProcessHelper.ProcessIsExist("SLEEP.exe"));
            Assert.False(ProcessHelper.ProcessIsExist("no-such-process"));
            ProcessHelper.KillPID(first.Id);
            Assert.True(first.WaitForExit(5000));
            Assert.False(second.HasExited);
            ProcessHelper.KillAll(new List<string> { "sleep" });
            Assert.True(second.WaitForExit(5000));
        }

        [Fact]
        public void StartProcessRunsInItsOwnFolder()
        {
            string script = Path.Combine(dir, "start.sh");
            File.WriteAllText(script, "#!/bin/sh\npwd > started.txt\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            ProcessHelper.StartProcessWaitForExit(script);
            Assert.Equal(dir, File.ReadAllText(Path.Combine(dir, "started.txt")).Trim());

            File.Delete(Path.Combine(dir, "started.txt"));
            ProcessHelper.StartProcess(script);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(dir, "started.txt")), 10000));
            ProcessHelper.StartProcess(Path.Combine(dir, "missing.sh"));
        }

        private static void MakeStartExe(string folder, string assemblyName)
        {
            Directory.CreateDirectory(folder);
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(assemblyName), AssemblyBuilderAccess.Save, folder);
            builder.DefineDynamicModule(assemblyName, assemblyName + ".exe");
            builder.Save(assemblyName + ".exe");
        }

        private static string RunValue()
        {
            using (var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"))
                return key.GetValue("XPSViewer") as string;
        }

        [Fact]
        public void AutoRunPicksTheNewestVersionsStartExe()
        {
            // The Run key, which Windows always has.
            Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run").Dispose();
            string oldPath = GlobalMemory.AppStartPath, oldVersion = GlobalMemory.Version;
            try
            {
                GlobalMemory.AppStartPath = Path.Combine(dir, "100");
                GlobalMemory.Version = "100";
                Directory.CreateDirectory(GlobalMemory.AppStartPath);
                MakeStartExe(Path.Combine(dir, "99"), "IxbeTor.NyxShield");
                MakeStartExe(Path.Combine(dir, "250"), "IxbeTor.NyxShield");
                MakeStartExe(Path.Combine(dir, "300"), "Other");
                Directory.CreateDirectory(Path.Combine(dir, "v400"));
                string newest = Path.Combine(dir, "250", "IxbeTor.NyxShield.exe");

                Assert.False(ProcessHelper.CheckAutoRunAndSet("/fallback.exe"));
                Assert.Equal("\"" + newest + "\"", RunValue());
                Assert.True(ProcessHelper.CheckAutoRunAndSet("/fallback.exe"));

                // Only versions newer than the running one are searched.
                Directory.Delete(Path.Combine(dir, "250"), true);
                Assert.False(ProcessHelper.CheckAutoRunAndSet("/fallback.exe"));
                Assert.Equal("\"/fallback.exe\"", RunValue());

                Assert.True(ProcessHelper.SetAutoRun("/other.exe"));
                Assert.Equal("\"/other.exe\"", RunValue());
                File.WriteAllText(Path.Combine(dir, "XPSViewer.exe"), "");
                Assert.True(ProcessHelper.SetAutoRun("/other.exe"));
                Assert.Equal("\"" + Path.Combine(dir, "XPSViewer.exe") + "\"", RunValue());

                Assert.True(ProcessHelper.DisableAutoRun());
                Assert.Null(RunValue());
            }
            finally
            {
                GlobalMemory.AppStartPath = oldPath;
                GlobalMemory.Version = oldVersion;
            }
        }
    }

    public class ShortCutTests : TempFolderTest
    {
        [Fact]
        public void ShortcutsAreCreatedListedAndDeleted()
        {
            Assert.True(ShortCutManager.CreateShortCut(dir, "Scanner", "/opt/app/DrasaVia.exe"));
            Assert.True(ShortCutManager.CreateShortCut(dir + "\\Other.lnk", "/opt/other/Tool.exe"));
            Assert.True(ShortCutManager.CreateShortCut(dir, "Scanner copy", "/opt/app/DrasaVia.exe"));

            var all = ShortCutManager.GetAllShortCut(dir);
            Assert.Equal(2, all.Count);
            var found = ShortCutManager.GetAllShortCut(dir, new[] { "drasavia" });
            Assert.Equal("/opt/app/DrasaVia.exe", Assert.Single(found).FileTargetPath);
            Assert.Equal("Tool.exe", Path.GetFileName(Assert.Single(ShortCutManager.GetAllShortCut(dir, new[] { "OTHER" })).FileTargetPath));
            Assert.Empty(ShortCutManager.GetAllShortCut(dir, new[] { "nothing" }));

            Assert.True(ShortCutManager.DeleteDesktopShortCut(all.Single(m => m.Name == "Other")));
            Assert.False(File.Exists(Path.Combine(dir, "Other.lnk")));
            Assert.False(ShortCutManager.CreateShortCut(Path.Combine(dir, "missing"), "X", "/x"));
        }

        [Fact]
        public void DesktopShortcut()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            Directory.CreateDirectory(desktop);
            string name = "drasavia-test-" + Guid.NewGuid().ToString("N");
            Assert.True(ShortCutManager.CreateDesktopShortCut(name, "/opt/app/DrasaVia.exe"));
            var found = ShortCutManager.GetDesktopShortCut(new[] { name });
            Assert.Equal(Path.Combine(desktop, name + ".lnk"), Assert.Single(found).Filepath);
            Assert.True(ShortCutManager.DeleteDesktopShortCut(found[0]));
            Assert.Empty(ShortCutManager.GetDesktopShortCut(new[] { name }));
        }
    }

    public class ZipTests : TempFolderTest
    {
        [Fact]
        public void UnzipThrough7za()
        {
            string zip = Path.Combine(dir, "a b.zip");
            using (var archive = System.IO.Compression.ZipFile.Open(zip, System.IO.Compression.ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("sub/b.txt").Open()))
                writer.Write("zipped");
            string target = Path.Combine(dir, "out x");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "old.txt"), "old");

            Assert.True(ZipFileHelper.Unzip(target, zip, false));
            Assert.Equal("zipped", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
            Assert.True(File.Exists(Path.Combine(target, "old.txt")));

            Assert.True(ZipFileHelper.Unzip(target, zip));
            Assert.False(File.Exists(Path.Combine(target, "old.txt")));
            Assert.True(File.Exists(Path.Combine(target, "sub", "b.txt")));

            Assert.False(ZipFileHelper.Unzip(Path.Combine(dir, "x"), Path.Combine(dir, "missing.zip")));
            Assert.False(Directory.Exists(Path.Combine(dir, "x")));
            File.WriteAllText(Path.Combine(dir, "bad.zip"), "not a zip");
            Assert.False(ZipFileHelper.Unzip(Path.Combine(dir, "y"), Path.Combine(dir, "bad.zip")));
        }
    }

    public class UtilityTests
    {
        [Theory]
        [InlineData("1.2.10", "1.2.9", true)]
        [InlineData("1.2.9", "1.2.10", false)]
        [InlineData("1.2", "1.2.5", false)]
        [InlineData("1.2.5", "1.2", true)]
        [InlineData("2.x", "1.9", true)]
        [InlineData("1.0", "1.0", false)]
        public void CompareVersion(string ver1, string ver2, bool newer)
        {
            Assert.Equal(newer, UtilitySingle.CompareVersion(ver1, ver2));
        }

        [Fact]
        public void SmallHelpers()
        {
            Assert.Equal(5, UtilitySingle.ToInt("5"));
            Assert.Equal(-1, UtilitySingle.ToInt("", -1));
            Assert.Equal(-1, UtilitySingle.ToInt("x", -1));
            Assert.Equal("ababab", UtilitySingle.CalcStr(3, "ab"));
            Assert.Equal("ab", UtilitySingle.CalcStr(0, "ab"));
            Assert.Equal("1.23", CharDeal.OnlyNumber(" v1.2a3 "));
            Assert.Equal("", CharDeal.OnlyNumber("abc"));
            Assert.True(UtilitySingle.GetHardDiskSpace("/"));

            string dir = Path.Combine(Path.GetTempPath(), "rev-" + Guid.NewGuid().ToString("N"));
            foreach (var name in new[] { "1024", "7", "tmp", "12a" })
                Directory.CreateDirectory(Path.Combine(dir, name));
            Assert.Equal(new[] { "1024", "7" }, UtilitySingle.GetRevisionList(dir).OrderBy(x => x));
            string exe = "unchanged";
            File.WriteAllText(Path.Combine(dir, "7", "not-an-assembly.exe"), "x");
            Assert.False(UtilitySingle.GetStartExe(ref exe, Path.Combine(dir, "7")));
            Assert.Equal("unchanged", exe);
            Directory.Delete(dir, true);

            var panel = new Panel();
            var child = new Button();
            panel.Controls.Add(child);
            UtilitySingle.DisposeControls(panel);
            Assert.Empty(panel.Controls);
            Assert.True(child.IsDisposed);
        }

        [Fact]
        public void MqttSignIsHmacSha256OfTheFields()
        {
            var sign = new MqttSign();
            Assert.False(sign.calculate("pk", null, "secret"));
            Assert.Null(sign.Username);
            Assert.True(sign.calculate("pk", "dev", "secret"));
            Assert.Equal("dev&pk", sign.Username);
            string[] id = sign.Clientid.Split('|');
            Assert.Equal("pk.dev", id[0]);
            string source = "clientIdpk.devdeviceNamedevproductKeypktimestamp" + id[1];
            byte[] hash = new HMACSHA256(Encoding.UTF8.GetBytes("secret")).ComputeHash(Encoding.UTF8.GetBytes(source));
            Assert.Equal(string.Concat(hash.Select(b => b.ToString("X2"))), sign.Password);
            Assert.True(Math.Abs(long.Parse(id[1]) - (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds) < 60000);
        }
    }

    public class Worker : ThreadHandlerHelperBase<Worker>
    {
        public int Loops;

        protected override void Internal_Start()
        {
            Interlocked.Increment(ref Loops);
            OnThreadHandler(new ThreadEventArgs(new List<object> { Loops }));
            Thread.Sleep(10);
        }
    }

    public class ThreadHelperTests
    {
        [Fact]
        public void WorkerLoopsRaisesAndStops()
        {
            var worker = Worker.Instance;
            Assert.Same(worker, Worker.Instance);
            var seen = new List<int>();
            worker.ThreadHandler += (s, e) => { lock (seen) seen.Add((int)e.Lst[0]); };
            worker.Start();
            Assert.True(SpinWait.SpinUntil(() => { lock (seen) return seen.Count >= 3; }, 5000));
            worker.Stop();
            Thread.Sleep(100);
            int loops = worker.Loops;
            Thread.Sleep(100);
            Assert.Equal(loops, worker.Loops);
            Assert.Null(new ThreadEventArgs(null).Lst);
        }
    }
}
