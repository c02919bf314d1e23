namespace CommonHelper
{
    /// <summary>
    /// 表示窗口的扩展样式。有关这些常量的其他信息，请查看 Win32 SDK 中的扩展窗口样式部分。
    /// </summary>
    public class GWL_EXSTYLE
    {
        /// <summary>
        /// 指定接受拖放的窗口。
        /// </summary>
        public static readonly long WS_EX_ACCEPTFILES;

        /// <summary>
        /// 当窗口可见时，强制将顶级窗口放到任务栏上。
        /// </summary>
        public static readonly long WS_EX_APPWINDOW;

        /// <summary>
        /// 指定在窗口中具有凹边界的窗口。
        /// </summary>
        public static readonly long WS_EX_CLIENTEDGE;

        /// <summary>
        /// 窗口及其所有子代的父窗口都使用双缓冲来绘制窗口的内容，同时也不管父容器的内容。
        /// </summary>
        public static readonly long WS_EX_COMPOSITED;

        /// <summary>
        /// 在标题内包含问号（？）、单击操作及其关联的相对于窗口的子窗口的帮助上下文将引发帮助事件。
        /// </summary>
        public static readonly long WS_EX_CONTEXTHELP;

        /// <summary>
        /// 表示窗口本身包含子窗口；因此，当调用 IsDialogMessage 函数时，系统应检查组窗口间的制表位。
        /// </summary>
        public static readonly long WS_EX_CONTROLPARENT;

        /// <summary>
        /// 创建带有双边框但没有标题的窗口。
        /// </summary>
        public static readonly long WS_EX_DLGMODALFRAME;

        /// <summary>
        /// 创建分层窗口。可使用 SetLayeredWindowAttributes 函数设置分层窗口属性，或使用 UpdateLayeredWindow 函数更新分层窗口。
        /// </summary>
        public static readonly long WS_EX_LAYERED;

        /// <summary>
        /// 如果 Shell 语言是希伯来文、阿拉伯文或者其他支持阅读顺序的语言，则水平起点显示在窗口的右边缘。文本通过从右向左阅读排序。垂直滚动条显示在窗口的左侧，卷轴方向也翻转。如果 Shell 语言不是阅读顺序语言，则此样式被忽略。
        /// </summary>
        public static readonly long WS_EX_LAYOUTRTL;

        /// <summary>
        /// 创建一个具有通用左对齐属性的窗口，这是默认设置值。
        /// </summary>
        public static readonly long WS_EX_LEFT;

        /// <summary>
        /// 当 Shell 语言是希伯来文、阿拉伯文或者其他支持阅读顺序的语言时，垂直滚动条显示在客户区的左侧。如果 Shell 语言不是阅读顺序语言，则此样式被忽略。
        /// </summary>
        public static readonly long WS_EX_LEFTSCROLLBAR;

        /// <summary>
        /// 用从左向右的顺序显示窗口文本，这是默认设置值。
        /// </summary>
        public static readonly long WS_EX_LTRREADING;

        /// <summary>
        /// 创建一个 MDI 子窗口。
        /// </summary>
        public static readonly long WS_EX_MDICHILD;

        /// <summary>
        /// 创建一个不激活的窗口。在单击鼠标时未激活的窗口不会变成前台窗口。
        /// </summary>
        public static readonly long WS_EX_NOACTIVATE;

        /// <summary>
        /// 禁止后代窗口从父级窗口继承窗口布局。
        /// </summary>
        public static readonly long WS_EX_NOINHERITLAYOUT;

        /// <summary>
        /// 窗口在创建或销毁时不向其父级发送 WM_PARENTNOTIFY 信息。
        /// </summary>
        public static readonly long WS_EX_NOPARENTNOTIFY;

        /// <summary>
        /// 窗口不渲染到重定向表面。
        /// </summary>
        public static readonly long WS_EX_NOREDIRECTIONBITMAP;

        /// <summary>
        /// WS_EX_WINDOWEDGE 和 WS_EX_CLIENTEDGE 的组合。
        /// </summary>
        public static readonly long WS_EX_OVERLAPPEDWINDOW;

        /// <summary>
        /// WS_EX_WINDOWEDGE、WS_EX_TOOLWINDOW 和 WS_EX_TOPMOST 的组合。
        /// </summary>
        public static readonly long WS_EX_PALETTEWINDOW;

        /// <summary>
        /// 创建一个具有通用右对齐属性的窗口。只有当 Shell 语言是希伯来文、阿拉伯文或其他支持阅读顺序的语言时才有效。
        /// </summary>
        public static readonly long WS_EX_RIGHT;

        /// <summary>
        /// 垂直滚动条（如果存在）位于客户区的右侧，这是默认设置值。
        /// </summary>
        public static readonly long WS_EX_RIGHTSCROLLBAR;

        /// <summary>
        /// 如果 Shell 语言是希伯莱文或阿拉伯文或其他支持阅读顺序的语言，用从右到左的顺序显示窗口文本。如果 Shell 语言不是阅读顺序语言，则此样式被忽略。
        /// </summary>
        public static readonly long WS_EX_RTLREADING;

        /// <summary>
        /// 具有三维边框样式的窗口，通常用于不接受用户输入的项目。
        /// </summary>
        public static readonly long WS_EX_STATICEDGE;

        /// <summary>
        /// 创建一个工具窗口，即用作浮动工具栏的窗口。
        /// </summary>
        public static readonly long WS_EX_TOOLWINDOW;

        /// <summary>
        /// 指定即使该窗口被停用，该窗口仍应位于所有非最高窗口之上。若想添加或移除此种样式，请使用 SetWindowPos 函数。
        /// </summary>
        public static readonly long WS_EX_TOPMOST;

        /// <summary>
        /// 窗口对于位于它下方的窗口应是透明的。
        /// </summary>
        public static readonly long WS_EX_TRANSPARENT;

        /// <summary>
        /// 指定具有凸起边缘边框的窗口。
        /// </summary>
        public static readonly long WS_EX_WINDOWEDGE;

        /// <summary>
        /// All fields start at 0 and are assigned only here. The combined flags are built last so
        /// their parts already hold their values. Moving a combination above a part would silently
        /// drop that part's bits.
        /// </summary>
        static GWL_EXSTYLE()
        {
            WS_EX_ACCEPTFILES = 0x00000010L;
            WS_EX_APPWINDOW = 0x00040000L;
            WS_EX_CLIENTEDGE = 0x00000200L;
            WS_EX_COMPOSITED = 0x02000000L;
            WS_EX_CONTEXTHELP = 0x00000400L;
            WS_EX_CONTROLPARENT = 0x00010000L;
            WS_EX_DLGMODALFRAME = 0x00000001L;
            WS_EX_LAYERED = 0x00080000L;
            WS_EX_LAYOUTRTL = 0x00400000L;
            // WS_EX_LEFT, WS_EX_LTRREADING and WS_EX_RIGHTSCROLLBAR are 0, so they are defaults
            // and not bits. Testing them with (style & flag) != 0 is never true. They can only be
            // told apart from their opposites by the absence of those flags.
            WS_EX_LEFT = 0x00000000L;
            WS_EX_LEFTSCROLLBAR = 0x00004000L;
            WS_EX_LTRREADING = 0x00000000L;
            WS_EX_MDICHILD = 0x00000040L;
            WS_EX_NOACTIVATE = 0x08000000L;
            WS_EX_NOINHERITLAYOUT = 0x00100000L;
            WS_EX_NOPARENTNOTIFY = 0x00000004L;
            WS_EX_NOREDIRECTIONBITMAP = 0x00200000L;
            // WS_EX_RIGHT, WS_EX_RTLREADING and WS_EX_LEFTSCROLLBAR are the nonzero counterparts
            // of the zero defaults above. Check for these when you need to know the layout.
            WS_EX_RIGHT = 0x00001000L;
            WS_EX_RIGHTSCROLLBAR = 0x00000000L;
            WS_EX_RTLREADING = 0x00002000L;
            WS_EX_STATICEDGE = 0x00020000L;
            WS_EX_TOOLWINDOW = 0x00000080L;
            WS_EX_TOPMOST = 0x00000008L;
            WS_EX_TRANSPARENT = 0x00000020L;
            WS_EX_WINDOWEDGE = 0x00000100L;
            // 0x100 | 0x200 = 0x300. Keep this assignment below WS_EX_WINDOWEDGE and
            // WS_EX_CLIENTEDGE.
            WS_EX_OVERLAPPEDWINDOW = WS_EX_WINDOWEDGE | WS_EX_CLIENTEDGE;
            // 0x100 | 0x80 | 0x08 = 0x188. It includes the topmost bit, so applying this value
            // also implies WS_EX_TOPMOST.
            WS_EX_PALETTEWINDOW = WS_EX_WINDOWEDGE | WS_EX_TOOLWINDOW | WS_EX_TOPMOST;
        }
    }
}
