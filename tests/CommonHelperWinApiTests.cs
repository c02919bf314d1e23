/*
 * Drives CommonHelper's window, drawing, keyboard, printing and memory calls against real windows
 * that the tests show themselves. Because the layout is fixed, every expected handle, rectangle
 * and pixel follows from it. Each test gets a fresh borderless form at screen (100, 120), 400 by
 * 200, holding one button at client (10, 10), and the tests compute screen points by adding these
 * offsets. Pump and PumpUntil keep the message loop running on the test thread, which window calls
 * and drawing timers need before their results become visible. The printer tests send raw jobs
 * into a per-instance temporary folder named by an environment variable, and the memory test
 * compares against the machine's own memory figures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CommonHelper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// CommonHelper's Windows-API jobs over the user32, gdi32, winspool and kernel32 stand-ins,
    /// on windows of this test under Xvfb.
    /// </summary>
    public class CommonHelperWinApiTests : IDisposable
    {
        private readonly Form form;
        private readonly Button button;

        /// <summary>
        /// The form is borderless and placed manually, so its client origin is exactly its Location
        /// and the button's screen rectangle is (110, 130, 80, 30). The 500 ms pump lets the window
        /// appear and paint before the tests query it or read pixels.
        /// </summary>
        public CommonHelperWinApiTests()
        {
            form = new Form
            {
                Text = "SpyTarget",
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                Location = new Point(100, 120),
                Size = new Size(400, 200),
                BackColor = Color.White,
            };
            button = new Button { Text = "Btn", Location = new Point(10, 10), Size = new Size(80, 30) };
            form.Controls.Add(button);
            form.Show();
            Pump(500);
        }

        public void Dispose()
        {
            // Disposing the form also disposes the controls added to it, including the text box
            // that one test adds later.
            form.Dispose();
        }

        /// <summary>
        /// Runs queued window messages in 10 ms steps until the wall-clock deadline passes, so
        /// timers and paints scheduled on this thread fire during the wait. A zero or negative time
        /// returns at once.
        /// </summary>
        internal static void Pump(int milliseconds)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Pumps in 20 ms slices for up to five seconds, then evaluates the condition once more, so
        /// the result reports the final state rather than whether the deadline was hit.
        /// </summary>
        private static bool PumpUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
                Pump(20);
            return condition();
        }

        private static WinAPI.POINT At(int x, int y)
        {
            return new WinAPI.POINT { X = x, Y = y };
        }

        /// <summary>
        /// Point (120, 140) is 10 pixels inside the button's screen corner (110, 130), so the
        /// control lookup returns the button and the parent lookup returns the form. At (300, 200)
        /// the point lies on the top-level form itself, so no parent handle is reported there.
        /// </summary>
        [Fact]
        public void SpyReadsWindowsFromTheXServer()
        {
            var control = Spy.GetCurrentWindowInfo(At(120, 140));
            Assert.Equal(button.Handle, control.Handle);
            Assert.Equal("Btn", control.Text);
            Assert.Equal(new Rectangle(110, 130, 80, 30), control.Bounds);

            var parent = Spy.GetParentWindowInfo(At(120, 140));
            Assert.Equal(form.Handle, parent.Handle);
            Assert.Equal("SpyTarget", parent.Text);
            Assert.Equal(new Point(100, 120), parent.Bounds.Location);

            var byHandle = Spy.GetWindowInfo(form.Handle);
            Assert.Equal("SpyTarget", byHandle.Text);
            // The form found through a point and the form found by its handle must report the same
            // screen rectangle.
            Assert.Equal(parent.Bounds, byHandle.Bounds);
            Assert.Equal(IntPtr.Zero, Spy.GetParentWindowInfo(At(300, 200)).Handle);

            // A control with a border is found, and measured whole, on its border too.
            var box = new TextBox { BorderStyle = BorderStyle.Fixed3D, Location = new Point(200, 20), Size = new Size(200, 20) };
            form.Controls.Add(box);
            Pump(200);
            // The text box sits at client (200, 20), which is screen (300, 140) to (499, 159).
            // (300, 140) is its very first border pixel and (350, 150) lies inside it, and both
            // must give the outer 200 by 20 rectangle.
            foreach (var point in new[] { At(300, 140), At(350, 150) })
            {
                var info = Spy.GetCurrentWindowInfo(point);
                Assert.Equal(box.Handle, info.Handle);
                Assert.Equal(new Rectangle(300, 140, 200, 20), info.Bounds);
            }

            // The control is found again at its point; once its parent's text changes it no
            // longer matches.
            Assert.Equal("Btn", Spy.GetText(control, parent));
            // Only the returned parent info object changes here, not the form, so GetText compares
            // against the text stored in that object.
            parent.Text = "Other";
            Assert.Equal("", Spy.GetText(control, parent));
        }

        /// <summary>
        /// SendMessage formats its text like string.Format, so "scan {0}-{1}" with 12 and "ab"
        /// arrives as "scan 12-ab", and non-ASCII text arrives unchanged. The assertions run
        /// without pumping, so each message must be handled before SendMessage returns. After Stop,
        /// the third message raises no event.
        /// </summary>
        [Fact]
        public void CopyDataReachesTheSubclassedWindowUntilStop()
        {
            var received = new List<GetMessageEventArgs>();
            var hook = new GetSendMessage(form.Handle);
            hook.GetMessage += e => received.Add(e);
            hook.SendMessage(form.Handle, "scan {0}-{1}", 12, "ab");
            hook.SendMessage(form.Handle, "扫描");
            hook.Stop();
            hook.SendMessage(form.Handle, "after stop");

            Assert.Equal(new[] { "scan 12-ab", "扫描" }, received.Select(e => e.Text));
            // Every delivered message carries the same WParam value, whatever text it holds.
            Assert.All(received, e => Assert.Equal(1280, e.WParam));
        }

        /// <summary>
        /// Copies one screen pixel into a 1 by 1 bitmap. The Graphics is disposed before GetPixel,
        /// so the copy is complete when it is read.
        /// </summary>
        private static Color Pixel(int x, int y)
        {
            using (var bitmap = new Bitmap(1, 1))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.CopyFromScreen(x, y, 0, 0, new Size(1, 1));
                return bitmap.GetPixel(0, 0);
            }
        }

        /// <summary>
        /// In a 10 by 10 rectangle, a band 3 wide covers rows and columns 0 to 2 and 7 to 9, so (1,
        /// 1) lies in the frame, (5, 5) lies in the hole, and (10, 10) is past the right and bottom
        /// edges. A band 5 wide on both sides meets in the middle, so no hole remains and (5, 5) is
        /// covered.
        /// </summary>
        [Fact]
        public void RectangleRegionIsTheFrameBandUnlessTooThin()
        {
            using (var g = Graphics.FromImage(new Bitmap(1, 1)))
            {
                Region frame = GdiHelper.CreateRectangleRegion(new Rectangle(0, 0, 10, 10), 3);
                Assert.True(frame.IsVisible(1, 1));
                Assert.False(frame.IsVisible(5, 5));
                Assert.False(frame.IsVisible(10, 10));
                Region full = GdiHelper.CreateRectangleRegion(new Rectangle(0, 0, 10, 10), 5);
                Assert.True(full.IsVisible(5, 5));
            }
        }

        /// <summary>
        /// The target (150, 140, 100, 100) covers screen x 150 to 249 and y 140 to 239. The probe
        /// (220, 200) lies inside it on white form background, (170, 150) lies on the button inside
        /// the target, and (260, 200) is white form just outside it.
        /// </summary>
        [Fact]
        public void HighlightInvertsTheScreenAndRestoresIt()
        {
            // The target covers part of the button, the SelectHandle window, whose pixels stay.
            int white = Color.White.ToArgb();
            int onButton = Pixel(170, 150).ToArgb();
            Color h = SystemColors.Highlight;
            // Drawing the highlight colour by XOR over white gives each channel 255 minus its
            // value; for example, a channel of 120 becomes 135.
            int inverted = Color.FromArgb(255 ^ h.R, 255 ^ h.G, 255 ^ h.B).ToArgb();
            Func<int> marker = () => Pixel(220, 200).ToArgb();
            // These two probes must never change: the button is left out as the SelectHandle
            // window, and the point outside the target is never drawn on.
            Action unchanged = () =>
            {
                Assert.Equal(onButton, Pixel(170, 150).ToArgb());
                Assert.Equal(white, Pixel(260, 200).ToArgb());
            };

            var manager = new HighlightingManager { SelectionMode = true, SelectHandle = button.Handle };
            var target = new Rectangle(150, 140, 100, 100);
            manager.Target = target;
            // Selection mode draws a steady marker at once, and the pump lets pending paints
            // finish before pixels are read.
            Pump(100);
            Assert.Equal(inverted, marker());
            unchanged();

            // Suspended, a new target is dropped and the marker stays.
            manager.Suspend();
            manager.Target = new Rectangle(120, 250, 10, 10);
            Assert.Equal(inverted, marker());
            manager.Resume();

            // Setting an empty target after Resume erases the marker drawn earlier.
            manager.Target = Rectangle.Empty;
            Pump(100);
            Assert.Equal(white, marker());
            unchanged();

            // Changing the mode clears the steady marker.
            manager.Target = target;
            manager.SelectionMode = false;
            Assert.Equal(white, marker());

            // Flashing: each tick draws again; stopped, the marker stays; started again, it
            // flashes on, and cleared while it is off, nothing is left.
            manager.SelectionMode = false;
            manager.Target = target;
            Assert.Equal(inverted, marker());
            // Flashing alternates between inverted and white on a timer, so each state must be
            // seen within five seconds.
            Assert.True(PumpUntil(() => marker() == white));
            Assert.True(PumpUntil(() => marker() == inverted));
            // Stopping leaves the marker in the state it last had, here inverted because the
            // previous wait ended on that state. The 700 ms pump gives a running timer the chance
            // to redraw, so a change would show.
            manager.IsContinueHight(false);
            Pump(700);
            Assert.Equal(inverted, marker());
            manager.IsContinueHight(true);
            Assert.True(PumpUntil(() => marker() == white));
            // The target is cleared right after a white phase was seen, and 700 ms later the probe
            // must still be white, so clearing while the marker is off draws nothing back.
            manager.Target = Rectangle.Empty;
            Pump(700);
            Assert.Equal(white, marker());
            unchanged();

            // Changed to selection mode while the flashing marker is off, nothing is drawn.
            manager.Target = target;
            Assert.True(PumpUntil(() => marker() == white));
            manager.SelectionMode = true;
            Pump(700);
            Assert.Equal(white, marker());
            manager.Dispose();
        }

        /// <summary>
        /// With the form 40 pixels high, cells are 40-pixel squares counted from the form's left
        /// edge at x = 100. The cursor's x of 230 is 130 pixels in, which is cell 3, so the cell
        /// starts at 100 + 3 × 40 = 220 and at the form's top, 120.
        /// </summary>
        [Fact]
        public void TrayIconCellFollowsTheWindowUnderTheCursor()
        {
            form.Size = new Size(400, 40);
            Pump(200);
            Cursor.Position = new Point(230, 130);
            Pump(200);
            var tray = new NotifyIconRectangle();
            tray.GetIconInfo();
            Assert.Equal(form.Handle, tray.MyIcon.hWnd);
            Assert.Equal(40, tray.MyIcon.Width);
            Assert.Equal(40, tray.MyIcon.Height);
            Assert.Equal(new Point(220, 120), new Point(tray.MyIcon.X, tray.MyIcon.Y));
            // InIconRect counts the right and bottom edges as inside. (260, 160) is exactly X +
            // Width and Y + Height and passes, while 261 on the right and 219 on the left fall
            // outside.
            Assert.True(tray.MyIcon.InIconRect(new Point(260, 160)));
            Assert.False(tray.MyIcon.InIconRect(new Point(261, 130)));
            Assert.False(tray.MyIcon.InIconRect(new Point(219, 130)));

            // Over no window: zeros, and no X error printed.
            Cursor.Position = new Point(900, 700);
            Pump(200);
            // Console output is captured around the call and restored in finally, to show that a
            // lookup over empty screen prints nothing.
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                tray.GetIconInfo();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal(IntPtr.Zero, tray.MyIcon.hWnd);
            Assert.Equal(0, tray.MyIcon.Width + tray.MyIcon.Height);
            Assert.Equal("", output.ToString());
        }

        /// <summary>
        /// VkKeyScan returns the virtual-key code in the low byte and the shift state in the high
        /// byte. 'a' is key 0x41 unshifted, 'A' is 0x41 with the 0x100 shift bit, and '!' is the
        /// '1' key 0x31 with shift. A character that no key produces gives -1.
        /// </summary>
        [Fact]
        public void KeysGoThroughTheXServer()
        {
            Assert.Equal(0x41, KeyboardHookWinAPI.VkKeyScan((short)'a'));
            Assert.Equal(0x141, KeyboardHookWinAPI.VkKeyScan((short)'A'));
            Assert.Equal(0x131, KeyboardHookWinAPI.VkKeyScan((short)'!'));
            Assert.Equal(-1, KeyboardHookWinAPI.VkKeyScan((short)'€'));

            var state = new byte[256];
            // Key 0x10 is Shift: flag 0 presses it and flag 2 releases it. GetKeyboardState sets
            // the 0x80 bit of a key's byte while the key is down, and the pump lets each key event
            // reach the display first.
            KeyboardHookWinAPI.keybd_event(0x10, 0, 0, 0);
            Pump(100);
            KeyboardHookWinAPI.GetKeyboardState(state);
            Assert.Equal(0x80, state[0x10] & 0x80);
            KeyboardHookWinAPI.keybd_event(0x10, 0, 2, 0);
            Pump(100);
            KeyboardHookWinAPI.GetKeyboardState(state);
            Assert.Equal(0, state[0x10] & 0x80);
        }
    }

    /// <summary>
    /// Each instance creates its own spool folder under the temporary directory and points
    /// WINSPOOL_DIR at it, so RawPrint's jobs become files named after the printer inside it.
    /// Dispose deletes the folder and every job in it.
    /// </summary>
    public class PrinterTests : IDisposable
    {
        private readonly string spool = Path.Combine(Path.GetTempPath(), "spool-" + Guid.NewGuid().ToString("N"));

        public PrinterTests()
        {
            Directory.CreateDirectory(spool);
            Environment.SetEnvironmentVariable("WINSPOOL_DIR", spool);
        }

        public void Dispose()
        {
            Directory.Delete(spool, true);
        }

        [Fact]
        public void RawPrintWritesTheJobToThePrinter()
        {
            byte[] data = Encoding.ASCII.GetBytes("\x1b@Hello\n");
            // A raw job is written byte for byte, including the escape byte.
            Assert.True(PrinterHookWinAPI.RawPrint("receipt", data));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(spool, "receipt")));

            var list = new List<byte>(Encoding.ASCII.GetBytes("0123456789"));
            // The list overload prints count bytes starting at an offset: offset 2 and count 3 of
            // "0123456789" give "234". The file holds only that, so a new job replaces the earlier
            // file with the same printer name.
            Assert.True(PrinterHookWinAPI.RawPrint("receipt", list, 2, 3));
            Assert.Equal("234", File.ReadAllText(Path.Combine(spool, "receipt")));

            // An empty or null printer name returns false. An offset and count that run past the
            // list (8 + 5 > 10) throw instead, and a name containing a path separator returns
            // false.
            Assert.False(PrinterHookWinAPI.RawPrint("", list, 0, 100));
            Assert.False(PrinterHookWinAPI.RawPrint(null, data));
            Assert.Throws<ArgumentException>(() => PrinterHookWinAPI.RawPrint("receipt", list, 8, 5));
            Assert.False(PrinterHookWinAPI.RawPrint("no/such", data));
        }

        [Fact]
        public void UnescapeLeavesEscapesWhileTheHexTableIsHidden()
        {
            // The hex digit table is a hidden string (empty here), so no "\x1b" escape matches.
            byte[] text = Encoding.ASCII.GetBytes("A\\x1bB");
            // The array overload gives back equal bytes; the list overload returns the very same
            // list instance with its contents unchanged.
            Assert.Equal(text, PrinterHookWinAPI.Unescape(text));
            var list = new List<byte>(text);
            Assert.Same(list, PrinterHookWinAPI.Unescape(list));
            Assert.Equal(text, list);
        }
    }

    public class MemoryInfoTests
    {
        [Fact]
        public void MemoryStatusComesFromTheMachine()
        {
            // MemTotal in /proc/meminfo is in kilobytes. Its digits are collected and divided by
            // 1024 with integer division, so 16384000 kB, for example, is expected as 16000 MB
            // right after the total-memory label and before the comma.
            string total = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
            long kb = long.Parse(new string(total.Where(char.IsDigit).ToArray()));
            Assert.StartsWith("总的内存:" + (kb / 1024) + "MB,", OSInfo.GetMemoryInfo);
        }
    }
}
