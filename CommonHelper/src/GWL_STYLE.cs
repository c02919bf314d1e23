namespace CommonHelper
{
    /// <summary>
    /// 表示窗口的窗口样式。有关窗口样式值的其他信息，请查看 MFC Visual C++ 库中的窗口样式部分。
    /// </summary>
    public class GWL_STYLE
    {
        /// <summary>
        /// 创建一个带有细线边框的窗口。
        /// </summary>
        public static readonly long WS_BORDER;

        /// <summary>
        /// 创建一个有标题栏的窗口（包含 WS_BORDER 样式）。
        /// </summary>
        public static readonly long WS_CAPTION;

        /// <summary>
        /// 创建一个子窗口。该样式不能和 WS_POPUP 样式一起使用。
        /// </summary>
        public static readonly long WS_CHILD;

        /// <summary>
        /// 创建一个子窗口。该样式不能和 WS_POPUP 样式一起使用。
        /// </summary>
        public static readonly long WS_CHILDWINDOW;

        /// <summary>
        /// 父窗口在绘制操作期间排除子窗口所占的区域。
        /// </summary>
        public static readonly long WS_CLIPCHILDREN;

        /// <summary>
        /// 在绘制过程中，将裁剪子窗口之间的相对边界。当一个窗口收到 WM_PAINT 信息时，带有 WS_CLIPSIBLINGS 样式的窗口会被裁剪，避免绘制于它兄弟窗口的区域。不用 WS_CLIPSIBLINGS 样式设置，兄弟窗口重叠时可能会绘制到彼此的客户区。
        /// </summary>
        public static readonly long WS_CLIPSIBLINGS;

        /// <summary>
        /// 创建一个初始状态为禁用的窗口。禁用的窗口无法接收来自用户的输入。
        /// </summary>
        public static readonly long WS_DISABLED;

        /// <summary>
        /// 创建一个具有对话框边框样式的窗口，不能带标题栏。
        /// </summary>
        public static readonly long WS_DLGFRAME;

        /// <summary>
        /// 指定一组控件中的第一个控件。
        /// </summary>
        public static readonly long WS_GROUP;

        /// <summary>
        /// 创建一个带有水平滚动条的窗口。
        /// </summary>
        public static readonly long WS_HSCROLL;

        /// <summary>
        /// 创建一个最初时最小化的窗口。该样式与 WS_MINIMIZE 有同样的作用。
        /// </summary>
        public static readonly long WS_ICONIC;

        /// <summary>
        /// 创建一个最初时最大化的窗口。
        /// </summary>
        public static readonly long WS_MAXIMIZE;

        /// <summary>
        /// 在窗口的标题栏界面上包含一个最大化按钮。不能把这种样式和 WS_EX_CONTEXTHELP 样式结合应用， WS_SYSMENU 样式也必须被指定。
        /// </summary>
        public static readonly long WS_MAXIMIZEBOX;

        /// <summary>
        /// 创建一个最初时最小化的窗口。该样式与 WS_ICONIC 有同样的作用。
        /// </summary>
        public static readonly long WS_MINIMIZE;

        /// <summary>
        /// 在窗口的标题栏包含一个最小化按钮。不能和 WS_EX_CONTEXTHELP 样式联合使用。WS_SYSMENU 样式也必须指定。
        /// </summary>
        public static readonly long WS_MINIMIZEBOX;

        /// <summary>
        /// 创建一个重叠的窗口。一个重叠的窗口通常有一个标题栏和一个边框。
        /// </summary>
        public static readonly long WS_OVERLAPPED;

        /// <summary>
        /// 创建一个重叠的窗口。相当于 WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX 的联合。
        /// </summary>
        public static readonly long WS_OVERLAPPEDWINDOW;

        /// <summary>
        /// 创建一个弹出式窗口，不能和 WS_CHILD 样式一起使用。
        /// </summary>
        public static readonly long WS_POPUP;

        /// <summary>
        /// 创建一个弹出式窗口。相当于 WS_POPUP | WS_BORDER | WS_SYSMENU 的联合。
        /// </summary>
        public static readonly long WS_POPUPWINDOW;

        /// <summary>
        /// 创建一个具有可调节尺寸边框的窗口。该样式与 WS_THICKFRAME 有同样的作用。
        /// </summary>
        public static readonly long WS_SIZEBOX;

        /// <summary>
        /// 创建一个在标题栏上带有窗口菜单的窗口。WS_CAPTION 样式也必须指定。
        /// </summary>
        public static readonly long WS_SYSMENU;

        /// <summary>
        /// 指定控件，例如在对话框中定义了一个控件，这个控件可以接收 TAB 键产生的键盘输入。按下 TAB 键将引起用户界面使键盘焦点移到一个定义了 WS_TABSTOP 样式的下一个控件。
        /// </summary>
        public static readonly long WS_TABSTOP;

        /// <summary>
        /// 创建一个有缩放边框的窗口。
        /// </summary>
        public static readonly long WS_THICKFRAME;

        /// <summary>
        /// 创建一个重叠的窗口。一个重叠的窗口通常有一个标题栏和一个边框。
        /// </summary>
        public static readonly long WS_TILED;

        /// <summary>
        /// 创建一个重叠的窗口。相当于 WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX 的联合。
        /// </summary>
        public static readonly long WS_TILEDWINDOW;

        /// <summary>
        /// 创建一个初始状态为可见的窗口。
        /// </summary>
        public static readonly long WS_VISIBLE;

        /// <summary>
        /// 创建一个带有垂直滚动条的窗口。
        /// </summary>
        public static readonly long WS_VSCROLL;

        /// <summary>
        /// Values are stored as long so bit 31 stays a positive value. Combined values are computed
        /// after all their parts are set, because readonly statics read as 0 until assigned.
        /// </summary>
        static GWL_STYLE()
        {
            WS_BORDER = 0x00800000L;
            // WS_CAPTION equals WS_BORDER | WS_DLGFRAME (0x00800000 | 0x00400000). Testing for a
            // caption needs (style & WS_CAPTION) == WS_CAPTION, not just a nonzero result.
            WS_CAPTION = 0x00C00000L;
            WS_CHILD = 0x40000000L;
            WS_CHILDWINDOW = 0x40000000L;
            WS_CLIPCHILDREN = 0x02000000L;
            WS_CLIPSIBLINGS = 0x04000000L;
            WS_DISABLED = 0x08000000L;
            WS_DLGFRAME = 0x00400000L;
            // WS_GROUP shares 0x00020000 with WS_MINIMIZEBOX, and WS_TABSTOP shares 0x00010000
            // with WS_MAXIMIZEBOX. Which meaning applies depends on the kind of window, not on the
            // value.
            WS_GROUP = 0x00020000L;
            WS_HSCROLL = 0x00100000L;
            // WS_ICONIC and WS_MINIMIZE are the same bit, as are WS_SIZEBOX and WS_THICKFRAME, and
            // WS_CHILD and WS_CHILDWINDOW.
            WS_ICONIC = 0x20000000L;
            WS_MAXIMIZE = 0x01000000L;
            WS_MAXIMIZEBOX = 0x00010000L;
            WS_MINIMIZE = 0x20000000L;
            WS_MINIMIZEBOX = 0x00020000L;
            WS_OVERLAPPED = 0x00000000L;
            // As a long this is 2147483648. Narrowing it to int gives a negative number. Code that
            // compares or shifts after such a cast must allow for the sign.
            WS_POPUP = 0x80000000L;
            WS_SIZEBOX = 0x00040000L;
            WS_SYSMENU = 0x00080000L;
            WS_TABSTOP = 0x00010000L;
            WS_THICKFRAME = 0x00040000L;
            // WS_TILED and WS_OVERLAPPED are 0, so they add nothing to an OR and can't be detected
            // with a bit test.
            WS_TILED = 0x00000000L;
            // 0 | 0x00C00000 | 0x00080000 | 0x00040000 | 0x00020000 | 0x00010000 = 0x00CF0000.
            // This is the same as WS_OVERLAPPEDWINDOW below.
            WS_TILEDWINDOW = WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX;
            WS_VISIBLE = 0x10000000L;
            WS_VSCROLL = 0x00200000L;
            WS_OVERLAPPEDWINDOW = WS_OVERLAPPED | WS_CAPTION | WS_SYSMENU | WS_THICKFRAME | WS_MINIMIZEBOX | WS_MAXIMIZEBOX;
            // 0x80000000 | 0x00800000 | 0x00080000 = 0x80880000.
            WS_POPUPWINDOW = WS_POPUP | WS_BORDER | WS_SYSMENU;
        }
    }
}
