using GlobalParams;
using System;
using System.Drawing;
using System.Windows.Forms;
using M_Model.Model;

namespace CommonHelper
{
    public static class Spy
    {
        /// <summary>
        /// Snapshot of one window: its class name, handle, text, bounds scaled by screen DPI, and
        /// the screen point that was used to find it, so the same window can be looked up again
        /// later from that point.
        /// </summary>
        public class WindowInfo
        {
            private string _Class;
            private IntPtr _Handle;
            private string _Text;
            private Rectangle _Bounds;
            private WinAPI.POINT _Point;
            public string Class
            {
                get
                {
                    return _Class;
                }
                set
                {
                    _Class = value;
                }
            }
            public IntPtr Handle
            {
                get
                {
                    return _Handle;
                }
                set
                {
                    _Handle = value;
                }
            }
            public string Text
            {
                get
                {
                    return _Text;
                }
                set
                {
                    _Text = value;
                }
            }
            public Rectangle Bounds
            {
                get
                {
                    return _Bounds;
                }
                set
                {
                    _Bounds = value;
                }
            }
            public WinAPI.POINT Point
            {
                get
                {
                    return _Point;
                }
                set
                {
                    _Point = value;
                }
            }
            public WindowInfo()
            {
            }
            public WindowInfo(string className, IntPtr handle, string text, Rectangle bounds, WinAPI.POINT _Point)
            {
                Class = className;
                Handle = handle;
                Text = text;
                Bounds = bounds;
                Point = _Point;
            }
        }
        /// <summary>
        /// Finds the window under the given screen point, trying the raw text read first and
        /// falling back to the flag-dependent text read only when the raw text is null, empty or
        /// whitespace.
        /// </summary>
        public static WindowInfo GetCurrentWindowInfo(WinAPI.POINT _POINT)
        {
            IntPtr hWnd = WinAPI.WindowFromPoint(_POINT);
            string text = WinAPI.GetWindowTextRaw(hWnd);
            if (string.IsNullOrWhiteSpace(text))
            {
                text = GetText(hWnd);
            }
            string className = GetClassName(hWnd);
            Rectangle bounds = GetBounds(hWnd);
            return new WindowInfo(className, hWnd, text, bounds, _POINT);
        }
        /// <summary>
        /// When the window under the point has no parent, the result has empty class and text, a
        /// zero handle and an empty rectangle, but it still carries the point, so callers can tell
        /// the lookup was made.
        /// </summary>
        public static WindowInfo GetParentWindowInfo(WinAPI.POINT _POINT)
        {
            IntPtr parent = WinAPI.GetParent(WinAPI.WindowFromPoint(_POINT));
            string className = string.Empty;
            IntPtr handle = IntPtr.Zero;
            string text = string.Empty;
            Rectangle bounds = default(Rectangle);
            if (parent != IntPtr.Zero)
            {
                handle = parent;
                text = GetText(parent);
                className = GetClassName(parent);
                bounds = GetBounds(parent);
            }
            return new WindowInfo(className, handle, text, bounds, _POINT);
        }
        /// <summary>
        /// Re-checks a saved control and its saved parent against what is on screen now, returning
        /// the control's live text only if every check passes and an empty string otherwise. The
        /// control at its saved point must match its saved class and top-left corner; size is not
        /// compared. For example, saved X=100, Y=200 against a live X=101 gives "".
        /// </summary>
        public static string GetText(WindowInfo _control, WindowInfo _controlParent)
        {
            WindowInfo current = GetCurrentWindowInfo(_control.Point);
            if (_control.Class != current.Class)
            {
                return "";
            }
            if (_control.Bounds.X != current.Bounds.X || _control.Bounds.Y != current.Bounds.Y)
            {
                return "";
            }
            // The parent is looked up from the parent snapshot's own saved point, and must match
            // on class, top-left corner and text.
            WindowInfo parent = GetParentWindowInfo(_controlParent.Point);
            if (parent.Class != _controlParent.Class)
            {
                return "";
            }
            if (parent.Bounds.X != _controlParent.Bounds.X || parent.Bounds.Y != _controlParent.Bounds.Y)
            {
                return "";
            }
            // This is a substring test, so a saved parent text of "Pay" matches a live "Payment";
            // a saved empty text matches any live text.
            if (parent.Text.Contains(_controlParent.Text))
            {
                return current.Text;
            }
            return "";
        }
        /// <summary>
        /// The point stored here is the current cursor position, not one derived from the handle.
        /// Text is read in the opposite order to GetCurrentWindowInfo: the flag-dependent read
        /// comes first and the raw read is used only if that is blank.
        /// </summary>
        public static WindowInfo GetWindowInfo(IntPtr _handle)
        {
            WinAPI.POINT lpPoint = default(WinAPI.POINT);
            lpPoint.X = Cursor.Position.X;
            lpPoint.Y = Cursor.Position.Y;
            string text = GetText(_handle);
            if (string.IsNullOrWhiteSpace(text))
            {
                text = WinAPI.GetWindowTextRaw(_handle);
            }
            string className = GetClassName(_handle);
            Rectangle bounds = GetBounds(_handle);
            return new WindowInfo(className, _handle, text, bounds, lpPoint);
        }
        private static string GetText(IntPtr hWnd)
        {
            // A FormReginzeMoneyExt value of 1 selects the raw-first order; any other value
            // selects the plain-first order.
            return GetText(hWnd, GlobalStatic.Ins.FormReginzeMoneyExt == 1);
        }
        /// <summary>
        /// Reads the text with one method and uses the other only when the first gives null or
        /// empty; whitespace-only text is kept and does not trigger the fallback.
        /// </summary>
        private static string GetText(IntPtr hWnd, bool _isParents)
        {
            string result;
            if (_isParents)
            {
                result = WinAPI.GetWindowTextRaw(hWnd);
                if (string.IsNullOrEmpty(result))
                {
                    result = WinAPI.GetWindowText(hWnd);
                }
            }
            else
            {
                result = WinAPI.GetWindowText(hWnd);
                if (string.IsNullOrEmpty(result))
                {
                    result = WinAPI.GetWindowTextRaw(hWnd);
                }
            }
            return result;
        }
        private static string GetClassName(IntPtr hWnd)
        {
            return WinAPI.GetClassName(hWnd);
        }
        /// <summary>
        /// Scales the window rectangle by screen DPI divided by 96. At 144 DPI the scale is 1.5, so
        /// Left 100 becomes 150 and Width 200 becomes 300.
        /// </summary>
        private static Rectangle GetBounds(IntPtr hWnd)
        {
            var rect = default(WinAPI.RECT);
            WinAPI.GetWindowRect(hWnd, out rect);
            float dpi = 96f;
            try
            {
                // Graphics.FromHwnd(IntPtr.Zero) gives a drawing surface for the whole screen,
                // whose DpiX is the horizontal screen DPI.
                var graphics = Graphics.FromHwnd(IntPtr.Zero);
                try
                {
                    dpi = graphics.DpiX;
                }
                finally
                {
                    if (graphics != null)
                    {
                        graphics.Dispose();
                    }
                }
            }
            catch
            {
            }
            // If the DPI read threw, dpi is still 96 and the scale is 1, so the rectangle passes
            // through unchanged.
            float scale = dpi / 96f;
            // Convert.ToInt32 rounds to the nearest integer with ties going to even, so 100.5
            // becomes 100 and 101.5 becomes 102.
            return new Rectangle(Convert.ToInt32(rect.Left * scale), Convert.ToInt32(rect.Top * scale), Convert.ToInt32(rect.Width * scale), Convert.ToInt32(rect.Height * scale));
        }
    }
}
