using System.Runtime.InteropServices;

namespace CommonHelper
{
    /// <summary>
    /// Windows API判断键盘状态
    /// </summary>
    public class KeyboardHookWinAPI
    {
        /// <summary>
        /// 获取按键的状态
        /// </summary>
        /// <param name="pbKeyState"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern int GetKeyboardState(byte[] pbKeyState);
        /// <summary>
        /// Each press sent with flag 0 needs a matching call with flag 2 for the same key.
        /// Otherwise the system treats the key as still held.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern bool keybd_event(
            byte bVk,//虚拟键值
            byte bScan,// 一般为0
            int dwFlags,//这里是整数类型 0 为按下，2为释放
            int dwExtraInfo//这里是整数类型 一般情况下设成为 0
        );
        /// <summary>
        /// 将字符转换成虚拟键码
        /// </summary>
        /// <param name="ch">字符</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern short VkKeyScan(short ch);
    }
}
