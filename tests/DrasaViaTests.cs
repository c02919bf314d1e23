/*
 * Starts DrasaVia.exe as a separate process from the folder above the test binaries, with the host
 * window handle as its argument and a unique temporary folder as its working directory. The tests
 * then check what it logs and what it sends to the host. The scanner is a text file named by
 * ISP_SCANNER_FILE: appending lines to it feeds scans, and its absence makes the scanner fail to
 * open. Each WM_COPYDATA the program sends appears as a line on its standard output, collected
 * asynchronously into a shared buffer under a lock. The helper tests call LogFileHelper and
 * SmallHelper in this process instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DrasaVia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DrasaVia run as the host program starts it, with the scanner and user32 stand-ins:
    /// the user32 stand-in prints each WM_COPYDATA that reaches the host window.
    /// </summary>
    public class DrasaViaTests : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder unique per instance, so runs never share log or scanner files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "drasavia-" + Guid.NewGuid().ToString("N"));
        private readonly string scanner;
        private readonly StringBuilder output = new StringBuilder();

        public DrasaViaTests()
        {
            Directory.CreateDirectory(dir);
            scanner = Path.Combine(dir, "scanner.txt");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private string LogDir
        {
            get { return Path.Combine(dir, "ScanCodeLogFile"); }
        }

        /// <summary>
        /// Returns the whole of today's log, or empty text while the program has not yet created
        /// it, so polling can start before the first entry.
        /// </summary>
        private string TodayLog()
        {
            string path = Path.Combine(LogDir, DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        private Process Start(string args)
        {
            // The program path and its arguments form one command line. The path is quoted but
            // args is passed unquoted, so "1 2" reaches the program as two arguments.
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "DrasaVia.exe") + "\" " + args)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["ISP_SCANNER_FILE"] = scanner;
            var process = Process.Start(info);
            // Output lines arrive on another thread, so the handler locks the buffer. A null Data
            // at the end of the stream appends an empty line, which the later split drops.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        /// <summary>
        /// Polls every 100 ms up to the limit, then evaluates the condition once more, so a true
        /// result means it held at the last check.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(100);
            return condition();
        }

        private string Output()
        {
            lock (output) return output.ToString();
        }

        /// <summary>
        /// The empty scanner file must exist before the start so the device opens and logs success,
        /// and only then are three codes appended. The 13-digit code gets "{END}" added, the
        /// 12-character code is sent as it is, and the code already ending in "{END}" is sent with
        /// a single marker. Waiting for the last code is enough, because the three lines must
        /// appear in order.
        /// </summary>
        [Fact]
        public void ScansReachHostWindowWithEndMarkerOnLongCodes()
        {
            File.WriteAllText(scanner, "");
            using (var process = Start("4242"))
            {
                try
                {
                    Assert.True(WaitFor(() => TodayLog().Contains("200扫描设备打开成功")), TodayLog());
                    File.AppendAllText(scanner, "6901234567890\nABCDEFGHIJKL\n12345678901234{END}\n");
                    Assert.True(WaitFor(() => Output().Contains("12345678901234")), Output());
                    // Splitting on both line-end characters and removing empty entries ignores
                    // carriage returns and the blank line left at the end of the output.
                    string[] lines = Output().Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    Assert.Equal(new[]
                    {
                        "WM_COPYDATA to window 4242: 6901234567890{END}",
                        "WM_COPYDATA to window 4242: ABCDEFGHIJKL",
                        "WM_COPYDATA to window 4242: 12345678901234{END}",
                    }, lines);
                    Assert.Contains("扫描数据：6901234567890{END}", TodayLog());
                    Assert.Contains("扫描数据：ABCDEFGHIJKL", TodayLog());
                }
                finally
                {
                    // The program keeps watching the scanner until it is killed, so it is ended in
                    // finally even when an assertion fails.
                    process.Kill();
                }
            }
        }

        [Fact]
        public void WithoutScannerTheOpenFailureIsLogged()
        {
            // No scanner file is written here, so opening the device fails and the success entry
            // must not appear.
            using (var process = Start("4242"))
            {
                try
                {
                    Assert.True(WaitFor(() => TodayLog().Contains("200扫描设备打开失败")), TodayLog());
                    Assert.DoesNotContain("打开成功", TodayLog());
                }
                finally
                {
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// A non-numeric, a negative and a two-part argument each make the program log the
        /// bad-handle entry and exit with code 0 without touching the scanner.
        /// </summary>
        [Theory]
        [InlineData("abc")]
        [InlineData("-1")]
        [InlineData("1 2")]
        public void BadArgumentLogsAndStartsNothing(string args)
        {
            using (var process = Start(args))
            {
                Assert.True(process.WaitForExit(30000));
                Assert.Equal(0, process.ExitCode);
            }
            Assert.Contains("主窗体句柄参数异常", TodayLog());
            Assert.DoesNotContain("扫描设备", TodayLog());
        }

        /// <summary>
        /// Writing the next entry deletes logs dated eight days back and keeps those dated six days
        /// back. Here that entry is the bad-argument entry of a run started with "x".
        /// </summary>
        [Fact]
        public void LogFilesOlderThanSevenDaysAreRemovedOnTheNextEntry()
        {
            Directory.CreateDirectory(LogDir);
            string old = Path.Combine(LogDir, DateTime.Now.AddDays(-8).ToString("yyyy-MM-dd") + ".txt");
            string recent = Path.Combine(LogDir, DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd") + ".txt");
            File.WriteAllText(old, "old");
            File.WriteAllText(recent, "recent");
            using (var process = Start("x"))
            {
                Assert.True(process.WaitForExit(30000));
            }
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            Assert.Contains("主窗体句柄参数异常", TodayLog());
        }
    }

    /// <summary>DrasaVia's helpers, called in this process.</summary>
    public class DrasaViaHelperTests : TempFolderTest
    {
        [Fact]
        public void LogEntriesWrittenAtOnceAreAllKept()
        {
            // Pointing AppStartPath at the test folder places the log in its ScanCodeLogFile
            // subfolder. The finally block resets it even when an assertion fails.
            LogFileHelper.AppStartPath = dir;
            try
            {
                // Four threads write 50 entries each at the same time, and exactly 200 lines must
                // result, so no entry may be lost or merged when writes overlap.
                var writers = Enumerable.Range(0, 4).Select(n => new Thread(() =>
                {
                    for (int i = 0; i < 50; i++)
                        LogFileHelper.WriteLog("entry " + n + "-" + i);
                })).ToList();
                writers.ForEach(t => t.Start());
                writers.ForEach(t => t.Join());
                string log = Path.Combine(dir, "ScanCodeLogFile", DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
                Assert.Equal(200, File.ReadAllLines(log).Length);
            }
            finally
            {
                LogFileHelper.AppStartPath = "";
            }
        }

        [Fact]
        public void ReleaseKeyTypesEachCharacter()
        {
            // The form is placed and the cursor moved over the focused text box, so the
            // synthesized key presses land in it. "aB!z" mixes plain, capital and shifted-symbol
            // characters.
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Location = new System.Drawing.Point(600, 400), Size = new System.Drawing.Size(200, 60) })
            {
                var box = new TextBox { Dock = DockStyle.Fill };
                form.Controls.Add(box);
                form.Show();
                box.Focus();
                Cursor.Position = new System.Drawing.Point(650, 420);
                CommonHelperWinApiTests.Pump(300);
                SmallHelper.ReleaseKey("aB!z");
                CommonHelperWinApiTests.Pump(300);
                Assert.Equal("aB!z", box.Text);
            }
        }
    }
}
