namespace CommonHelper
{
    using System;

    public partial class GetSendMessage
    {
        /// <summary>差し替えるウインドウプロシージャ</summary>
        private delegate IntPtr NewProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }

    /// <summary>
    /// GetMessage イベントの引数
    /// </summary>
    public class GetMessageEventArgs : EventArgs
    {
        public GetMessageEventArgs(int wParam, string text)
        {
            this.WParam = wParam;
            this.Text = text;
        }

        /// <summary>送信元の wParam</summary>
        public int WParam { get; private set; }

        /// <summary>受け取った文字列</summary>
        public string Text { get; private set; }
    }
}
