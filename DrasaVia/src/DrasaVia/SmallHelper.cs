using System;
using System.Runtime.InteropServices;

namespace DrasaVia
{
    /// <summary>
    /// 小工具类
    /// </summary>
    public class SmallHelper
    {
        /// <summary>
        /// 获取窗口标题
        /// </summary>
        public const int WM_GETTEXT = 0x000D;
        /// <summary>
        /// 设置窗口标题
        /// </summary>
        public const int WM_SETTEXT = 0x000C;
        /// <summary>
        /// 获取窗口标题长度
        /// </summary>
        public const int WM_GETTEXTLENGTH = 0x000E;
        /// <summary>
        /// 按下键
        /// </summary>
        public const int WM_KEYDOWN = 0x0100;
        /// <summary>
        /// 键值:13
        /// </summary>
        public const int VK_RETURN = 13;
        /// <summary>
        /// copy数据
        /// </summary>
        public const int WM_COPYDATA = 0x4a;

        /// <summary>
        /// 键盘输入
        /// </summary>
        /// <param name="bVk"> Ascll码</param>
        /// <param name="bScan">系统扫描码</param>
        /// <param name="dwFlags">标志数</param>
        /// <param name="dwExtraInfo">附加的键标志符</param>
        [DllImport("user32.dll")]
        public static extern bool keybd_event(
            Byte bVk,//虚拟键值 ，对应键盘上每个按键的Ascll值
            Byte bScan,// 一般为0
            Int32 dwFlags,//这里是整数类型 0 为按下，2为释放
            Int32 dwExtraInfo //这里是整数类型 一般情况下设成为 0
        );

        /// <summary>
        /// 释放键盘输入
        /// </summary>
        /// <param name="_key"></param>
        public static void ReleaseKey(string _key)
        {
            // VkKeyScan gives the virtual key that types each char in its low byte and the Shift
            // state in bit 0x100; Shift (0x10) is held around the key where the char needs it.
            for (int i = 0; i < _key.Length; i++)
            {
                int vk = (int)Dll_Camera.VkKeyScan(_key[i]);
                bool shift = (vk & 0x100) != 0;
                if (shift)
                    keybd_event(0x10, 0, 0, 0);
                ReleaseKey(vk & 0xFF);
                if (shift)
                    keybd_event(0x10, 0, 0x2, 0);
            }
        }

        /// <summary>
        /// 释放键盘输入
        /// </summary>
        public static void ReleaseKey(int key)
        {
            ReleaseKey((byte)key);
        }

        /// <summary>
        /// 释放键盘输入
        /// </summary>
        public static void ReleaseKey(byte key)
        {
            // Holds the key down for 1 ms between the press and release events.
            SendKey(key, 1);
        }

        /// <summary>
        /// 模拟键盘
        /// </summary>
        /// <param name="bVk">虚拟键码 字节型</param>
        public static void SendKey(byte bVk, int _sleepTime = 0)
        {
            // Flag 0 is a key press; 0x2 below releases the same key.
            keybd_event(bVk, 0, 0, 0);
            // With the default of 0 there is no pause, and press and release go out back to back.
            if (_sleepTime > 0)
            {
                System.Threading.Thread.Sleep(_sleepTime);
            }
            keybd_event(bVk, 0, 0x2, 0);
        }

        /// <summary>
        /// 发送字符串
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="wMsg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hwnd, int wMsg, int wParam, ref COPYDATASTRUCT lParam);
		
        /// <summary>
        /// 传输数据结构
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            /// <summary>
            /// Must be the byte count of lpData after ANSI marshalling, including any terminating
            /// zero the receiver expects.
            /// </summary>
            public int cbData;
            /// <summary>
            /// Marshalled as an ANSI string, so characters outside the system code page cannot be
            /// carried intact.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
    }
}
