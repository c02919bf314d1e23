using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DrasaVia
{
    public class Dll_Camera
    {

        /// <summary>
        /// Native code calls this with a pointer to decoded characters, so copy them out with
        /// Marshal before the callback returns.
        /// </summary>
        public delegate bool HandleChar(IntPtr str);


        /// <summary>
        /// Low byte of the result is the virtual key and the high byte the shift state; all bits
        /// set when no key types the character.
        /// </summary>
        [DllImport("user32.dll")]   //键盘映射ASCII转虚拟码
        public static extern Keys VkKeyScan(char ch);

        [DllImport("user32.dll")]   //键盘事件
        public static extern bool keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        [DllImport("IspFaker.dll")]
        public static extern byte IsISPDevice();


        [DllImport("IspFaker.dll", CharSet = CharSet.Unicode)]
        public static extern bool ISPHandleMessage(Int32 _message, IntPtr WPARAM, IntPtr LPARAM, HandleChar _handleChar);

        [DllImport("IspFaker.dll")]
        public static extern bool ISPOpenDevice(IntPtr hWnd);

        [DllImport("IspFaker.dll")]
        public static extern bool ISPClose();
    }
}
