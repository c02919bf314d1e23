namespace CommonHelper
{
    using System;
    using System.Drawing;

    public static partial class GdiHelper
    {
        /// <summary>ハイライトブラシを作成します。</summary>
        private static IntPtr CreateHighlightBrush()
        {
            return WinAPI.CreateSolidBrush(ColorTranslator.ToWin32(SystemColors.Highlight));
        }
    }
}
