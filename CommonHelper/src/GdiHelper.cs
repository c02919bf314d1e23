/*
 * Provides shared GDI drawing resources and draws inverted regions straight onto the screen. The
 * pen, fonts, string format and highlight brush are each created on first property access and then
 * cached in static fields, so every caller shares one instance. CreateRectangleRegion builds a
 * hollow frame region. DrawRegion inverts that region's pixels on the screen DC with the highlight
 * brush; because inversion undoes itself, drawing the same region twice restores the screen. The
 * static @lock flag is shared by every DrawRegion call.
 */
namespace CommonHelper
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// 通常のGdiHelper
    /// </summary>
    public static partial class GdiHelper
    {
        /// <summary>ハイライトブラシのハンドルを表します。</summary>
        private static IntPtr highlightBrush;

        #region Pens

        /// <summary>DashedPen のバッキングストア。</summary>
        private static Pen dashedPen;

        #endregion

        #region Fonts

        /// <summary>太字のフォントを表します。</summary>
        private static Font boldFont;

        /// <summary>下線付きのフォントを表します。</summary>
        private static Font underlineFont;

        #endregion

        #region StringFormats

        /// <summary>CenterFormat のバッキングストア。</summary>
        private static StringFormat centerFormat;

        #endregion

        #region Mutable-data

        /// <summary>DrawRegion の呼び出しごとに反転し、ウインドウの範囲を除外するかどうかを表します。</summary>
        private static bool @lock;

        #endregion

        /// <summary>ハイライトに使用されるブラシを表します。</summary>
        public static IntPtr HighlightBrush
        {
            get
            {
                // highlightBrush の初期化
                if (highlightBrush == IntPtr.Zero)
                {
                    // A zero handle means the brush has not been made yet; if CreateHighlightBrush
                    // returns zero, creation is tried again on the next access.
                    highlightBrush = GdiHelper.CreateHighlightBrush();
                }

                return highlightBrush;
            }
        }

        /// <summary>点線型のペンを表します。</summary>
        public static Pen DashedPen
        {
            get
            {
                // The pen is built once and kept for the life of the process, so callers get the
                // same Pen each time and must not dispose it, or later users would receive a
                // disposed object.
                if (dashedPen == null)
                {
                    Pen pen = new Pen(Color.DarkGray);
                    pen.DashStyle = DashStyle.Dot;
                    dashedPen = pen;
                }
                return dashedPen;
            }
        }

        /// <summary>「MS UI Gothic, 8.25pt, style=Bold」のフォントを表します。</summary>
        public static Font BoldFont
        {
            get
            {
                if (boldFont == null)
                {
                    // Same caching as DashedPen: the font is built on first use and shared by
                    // every caller.
                    boldFont = new Font("MS UI Gothic", 8.25f, System.Drawing.FontStyle.Bold, GraphicsUnit.Point);
                }
                return boldFont;
            }
        }

        /// <summary>「MS UI Gothic, 8.25pt, style=Underline」のフォントを表します。</summary>
        public static Font UnderlineFont
        {
            get
            {
                if (underlineFont == null)
                {
                    underlineFont = new Font("MS UI Gothic", 8.25f, System.Drawing.FontStyle.Underline, GraphicsUnit.Point);
                }
                return underlineFont;
            }
        }

        /// <summary>中央に置くためのフォーマットです。</summary>
        public static StringFormat CenterFormat
        {
            get
            {
                if (centerFormat == null)
                {
                    // NoWrap keeps text on one line; Near puts it at the start of the layout
                    // rectangle horizontally, while LineAlignment.Center centers it vertically.
                    StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap);
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    centerFormat = stringFormat;
                }
                return centerFormat;
            }
        }

        #region CreateRectangleRegion

        /// <summary>
        /// 指定の長方形を太さ thickness の線(境界線)とした領域を生成します。
        /// </summary>
        /// <param name="rect">境界線をどの長方形で描くか指定する。</param>
        /// <param name="thickness">線の太さを指定する。</param>
        /// <returns>作成した領域。</returns>
        public static Region CreateRectangleRegion(Rectangle rect, int thickness)
        {
            Region region = new Region(rect);
            // The frame is hollowed only when the inner rectangle keeps a positive size. For
            // example, rect (0,0,100,50) with thickness 5 gives inner (5,5,90,40), and the Xor
            // leaves a 5-pixel frame. With width 10 and thickness 5, the test 10 > 10 fails and
            // the whole rectangle comes back filled. Thickness 0 or less also returns the full
            // rectangle.
            if (thickness > 0 && rect.Width > (2 * thickness) && rect.Height > (2 * thickness))
            {
                // 内側の長方形をくり抜く
                rect.X += thickness;
                rect.Y += thickness;
                rect.Width -= (2 * thickness);
                rect.Height -= (2 * thickness);
                // The inner rectangle lies wholly inside the outer one, so Xor here simply removes
                // it from the region.
                region.Xor(rect);
            }

            return region;
        }

        #endregion

        #region DrawRegion

        /// <summary>
        /// 指定された領域を描画する。
        /// </summary>
        /// <param name="rct">但し、この矩形で指定された範囲に限定される。</param>
        /// <param name="handle">領域が属するウィンドウを指定する。</param>
        public static void DrawRegion(Rectangle rct, IntPtr handle)
        {
            // 描画と消去の対で同じ画素を反転するため、最初からウィンドウの範囲を除外しておく。
            WinAPI.RECT windowRect;
            // GetWindowRect gives screen coordinates, which match the screen DC that the region is
            // finally drawn on.
            WinAPI.GetWindowRect(handle, out windowRect);
            using Region region = new Region(rct);
            region.Exclude(new Rectangle(windowRect.Left, windowRect.Top, windowRect.Width, windowRect.Height));
            // The overload below also flips @lock, and on alternate calls it excludes the window
            // rectangle again. The region is disposed when this method returns.
            DrawRegion(region, handle);
        }

        /// <summary>
        /// 指定された領域を描画する。
        /// </summary>
        /// <param name="region">どの領域を描くか指定する。</param>
        /// <param name="handle">領域が属するウィンドウを指定する。</param>
        public static void DrawRegion(Region region, IntPtr handle)
        {
            // A null region returns before @lock is toggled, so the alternation is left unchanged.
            if (region == null)
            {
                return;
            }

            // @lock alternates on each non-null call, starting from false. The 1st, 3rd and 5th
            // calls exclude the window rectangle from the passed Region object itself; the 2nd and
            // 4th do not.
            @lock = !@lock;
            if (@lock)
            {
                WinAPI.RECT windowRect = new WinAPI.RECT();
                WinAPI.GetWindowRect(handle, out windowRect);
                Rectangle rct = new Rectangle(
                   windowRect.Left,
                   windowRect.Top,
                   windowRect.Width,
                   windowRect.Height);
                region.Exclude(rct);
            }

            // GetDC with a zero handle returns the DC for the whole screen, so drawing lands over
            // all windows and the DC must be released with ReleaseDC at the end.
            IntPtr hdc = WinAPI.GetDC(IntPtr.Zero);
            // Clipping the screen DC to the region confines the inverting blit below to the
            // region's pixels, and GetClipBox then gives the bounding box to fill. The DC keeps
            // its own copy of the region, so the handle and the Graphics are released at once.
            using (Graphics graphics = Graphics.FromHdc(hdc))
            {
                IntPtr hrgn = region.GetHrgn(graphics);
                WinAPI.SelectClipRgn(hdc, hrgn);
                region.ReleaseHrgn(hrgn);
            }

            WinAPI.RECT clientRect = new WinAPI.RECT();
            // clientRect receives the bounding box of the clip region. PatBlt fills that box, but
            // the clip keeps the change to the region itself.
            WinAPI.GetClipBox(hdc, ref clientRect);

            IntPtr brush = HighlightBrush;
            // The previous brush is kept so it can be selected back before the DC is released.
            IntPtr oldBrush = WinAPI.SelectObject(hdc, brush);

            const uint PATINVERT = 0x005A0049U;
            // PATINVERT XORs the brush pattern with the screen pixels. A second call over the same
            // pixels with the same brush restores them, which is how the same call both draws and
            // erases.
            WinAPI.PatBlt(hdc, clientRect.Left, clientRect.Top, clientRect.Right - clientRect.Left, clientRect.Bottom - clientRect.Top, PATINVERT);

            // Puts back the original brush and removes the clip before releasing, leaving the
            // screen DC as it was found.
            WinAPI.SelectObject(hdc, oldBrush);
            WinAPI.SelectClipRgn(hdc, IntPtr.Zero);
            WinAPI.ReleaseDC(IntPtr.Zero, hdc);
        }

        #endregion

        /// <summary>
        /// ハンドルを初期化するのに使われます、
        /// </summary>
        static GdiHelper()
        {
            // These are the defaults the fields already have; the zero handle is what
            // HighlightBrush tests to decide when to create the brush.
            GdiHelper.highlightBrush = IntPtr.Zero;
            GdiHelper.@lock = false;
        }
    }
}
