/*
 * Subclasses a window so that WM_COPYDATA messages arriving at it raise the GetMessage event, and
 * sends strings to other windows as WM_COPYDATA. The constructor opens the message filter for
 * WM_COPYDATA on newer systems, replaces the window procedure with WndProc and saves the previous
 * one in oldProc. Stop puts that procedure back and closes the filter, so the two calls belong in
 * pairs. WndProc raises the event for each WM_COPYDATA and then forwards every message to the
 * saved procedure. The SendMessage overloads format the text and marshal it as an ANSI string
 * inside a COPYDATASTRUCT.
 */
namespace CommonHelper
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// WM_COPYDATA を送受信して処理する
    /// </summary>
    public partial class GetSendMessage
    {
        /// <summary>元々の WndProc のポインタ</summary>
        private readonly IntPtr oldProc;

        /// <summary>対象のハンドル</summary>
        private readonly IntPtr handle;

        /// <summary>NewProc 型のインスタンス。なんか、参照を保持していないと怒られるので。</summary>
        private readonly NewProc newProc;

        /// <summary>public event GetSendMessage.GetMessage</summary>
        private Action<GetMessageEventArgs> getMessage;

        /// <summary>
        /// PostMessage、SendMessage で使用する構造体
        /// </summary>
        private struct COPYDATASTRUCT
        {
            /// <summary>どっから</summary>
            public IntPtr dwData;

            /// <summary>文字列のレングス</summary>
            public int cbData;

            /// <summary>文字列のポインタ</summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        /// <summary>
        /// UIPI を変更し、やりたいことをやる
        /// </summary>
        /// <param name="messageID">送信したい WM_XXXX を指定します。</param>
        /// <param name="action">1 を指定すると追加し、2 を指定すると削除します。</param>
        /// <returns>成功なら true</returns>
        [DllImportAttribute("user32", EntryPoint = "ChangeWindowMessageFilter")]
        private static extern bool ChangeWindowMessageFilter(uint messageID, int action);

        /// <summary>
        /// The paired overloads differ in their third parameter. The NewProc version lets the
        /// marshaller turn the delegate into a native function pointer, and the IntPtr version
        /// writes back a raw saved pointer.
        /// </summary>
        [DllImportAttribute("user32.dll", EntryPoint = "SetWindowLongPtrA")]
        private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, NewProc newWndProc);

        /// <param name="hWnd">指定のウインドウに関連付けられているインスタンスのハンドル</param>
        /// <param name="nIndex">設定する値の取得・再設定位置の、オフセット（大文字小文字が異なるので注意）</param>
        /// <param name="dwNewLong">設定する新しい値</param>
        /// <returns>置き換える前の値が返る、帰らない時は失敗</returns>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrA")]
        private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        // A 32-bit user32 has no SetWindowLongPtrA; there SetWindowLongA's value is pointer-sized.
        [DllImportAttribute("user32.dll", EntryPoint = "SetWindowLongA")]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, NewProc newWndProc);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongA")]
        private static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// CallWindowProc passes a message on to a procedure value obtained from SetWindowLong,
        /// which is not called directly.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "CallWindowProc")]
        private static extern IntPtr CallWindowProc(IntPtr windowProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <param name="hWnd">メッセージ送信先ウィンドウのハンドル</param>
        /// <param name="msg">送信メッセージ</param>
        /// <param name="wParam">整数型の第一引数</param>
        /// <param name="lParam">整数型の第二引数</param>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// GetSendMessage クラスの新しいインスタンスを初期化する。
        /// </summary>
        /// <param name="handle">監視したいウインドウのハンドルを指定する</param>
        public GetSendMessage(IntPtr handle)
        {
            // Only when the OS major version is above 5, action 1 adds WM_COPYDATA to the UIPI
            // filter so that it can reach this window.
            if (Environment.OSVersion.Version.Major > 5)
            {
                ChangeWindowMessageFilter(0x4AU, 1);
            }

            this.handle = handle;
            // The delegate is kept in a field because native code holds only a function pointer to
            // it. Without this reference the garbage collector could reclaim the delegate while
            // the window still calls it.
            this.newProc = new NewProc(this.WndProc);
            // Index -4 is the window-procedure slot. When IntPtr.Size is 8 the process is 64-bit
            // and uses SetWindowLongPtrA; otherwise it uses SetWindowLongA. The return value is
            // the previous procedure, or zero on failure.
            this.oldProc = IntPtr.Size == 8 ? SetWindowLongPtr(this.handle, -4, this.newProc) : SetWindowLong(this.handle, -4, this.newProc);
        }

        /// <summary>
        /// 監視を終了し、元のウインドウプロシージャに戻す。
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public void Stop()
        {
            // If subclassing failed, oldProc is zero and nothing is restored, but the filter below
            // is still removed.
            if (this.oldProc != IntPtr.Zero && this.handle != IntPtr.Zero)
            {
                if (IntPtr.Size == 8)
                    SetWindowLongPtr(this.handle, -4, this.oldProc);
                else
                    SetWindowLong(this.handle, -4, this.oldProc);
            }

            if (Environment.OSVersion.Version.Major > 5)
            {
                // Action 2 removes WM_COPYDATA from the filter that the constructor opened.
                ChangeWindowMessageFilter(0x4AU, 2);
            }
        }

        public event Action<GetMessageEventArgs> GetMessage
        {
            add
            {
                // Lock-free add: a combined delegate is built from a snapshot and stored only if
                // the field still holds that snapshot. Otherwise CompareExchange returns the newer
                // value and the loop retries. For example, we snapshot A while another thread
                // stores A+B; our exchange fails and returns A+B, and the next pass combines A+B
                // with value.
                Action<GetMessageEventArgs> current = this.getMessage;
                Action<GetMessageEventArgs> previous;
                do
                {
                    previous = current;
                    Action<GetMessageEventArgs> combined = (Action<GetMessageEventArgs>)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<Action<GetMessageEventArgs>>(
                        ref this.getMessage,
                        combined,
                        previous);
                }
                while (current != previous);
            }

            remove
            {
                // Same compare-and-retry loop as add, using Delegate.Remove; removing a handler
                // that is not present leaves the list as it was.
                Action<GetMessageEventArgs> current = this.getMessage;
                Action<GetMessageEventArgs> previous;
                do
                {
                    previous = current;
                    Action<GetMessageEventArgs> removed = (Action<GetMessageEventArgs>)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange<Action<GetMessageEventArgs>>(
                        ref this.getMessage,
                        removed,
                        previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// 差し替えたウインドウプロシージャ。WM_COPYDATA を受け取ると GetMessage イベントを発生させる。
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg == 0x4A)
            {
                // lParam points to the sender's COPYDATASTRUCT. lpData is read as a
                // null-terminated ANSI string, so cbData is not consulted here.
                COPYDATASTRUCT cs = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                if (this.getMessage != null)
                {
                    // Handlers run synchronously on the window's thread before the message is
                    // forwarded. wParam reaches them as an int, which is 1280 when the message
                    // comes from SendMessage below.
                    this.getMessage(new GetMessageEventArgs(wParam.ToInt32(), cs.lpData));
                }
            }

            // Every message, WM_COPYDATA included, goes on to the saved procedure, so the window's
            // own handling still runs and its result is what the sender receives.
            return CallWindowProc(this.oldProc, hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// 指定した値で GetMessage メッセージを送信する。
        /// </summary>
        /// <param name="ptr">メッセージを送信するウインドウのハンドルを指定する</param>
        /// <param name="format">送信するフォーマット文字列</param>
        /// <param name="args">送信する引数</param>
        public void SendMessage(IntPtr ptr, string format, params object[] args)
        {
            // The invariant culture makes numbers and dates format the same whatever the user's
            // locale.
            this.SendMessage(ptr, string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// 指定した値で GetMessage メッセージを送信する。
        /// </summary>
        /// <param name="ptr">メッセージを送信するウインドウのハンドルを指定する</param>
        /// <param name="mess">送信する値</param>
        public void SendMessage(IntPtr ptr, string mess)
        {
            COPYDATASTRUCT cs = new COPYDATASTRUCT();
            cs.lpData = mess;
            cs.dwData = IntPtr.Zero;
            // cbData counts the string's bytes in Encoding.Default plus one for the terminating
            // null that LPStr marshalling appends; for example, "abc" gives 3 + 1 = 4.
            cs.cbData = 1 + Encoding.Default.GetBytes(mess).Length;
            // SendMessage blocks until the target window has handled the message, so the
            // marshalled string stays valid while the receiver reads it.
            SendMessage(ptr, 0x4A, 1280, ref cs);
        }
    }
}
