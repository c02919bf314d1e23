/*
 * Finds the tray icon under the mouse cursor. GetIconInfo takes the window at the cursor and asks
 * it for its button size. It then snaps the cursor onto that button grid and stores the handle,
 * size and top-left corner in MyIcon. The constructor sets a 2-pixel grid offset on NT version 6
 * or later, otherwise 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CommonHelper;

namespace CommonHelper
{
    /// <summary>
    /// 图标通知处理
    /// </summary>
    public class NotifyIconRectangle
    {
        private Int32 NotifyIconOffSet;
        /// <summary>
        /// 图标信息
        /// </summary>
        public IconInfo MyIcon;
        /// <summary>
        /// 图标通知处理
        /// </summary>
        public NotifyIconRectangle() {
            MyIcon = new IconInfo();
            System.OperatingSystem os = System.Environment.OSVersion;
            if (os.Platform == System.PlatformID.Win32NT)
            {
                if (os.Version.Major >= 6)
                {
                    NotifyIconOffSet = 2;
                }
            }
        }
        /// <summary>
        /// 向窗口发送消息
        /// </summary>
        /// <param name="hwnd">窗口句柄</param>
        /// <param name="wMsg">消息</param>
        /// <param name="wParam">参数1</param>
        /// <param name="lParam">参数2</param>
        /// <returns>消息处理结果</returns>
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage( IntPtr hwnd,  int wMsg,  IntPtr wParam,  IntPtr lParam);
      /// <summary>
      /// 获取图标信息
      /// </summary>
      public void GetIconInfo()
        {
            var pt = Cursor.Position;
            MyIcon.hWnd = WinAPI.WindowFromPoint(pt);
            // The reply packs the width in the low 16 bits and the height in the high 16 bits;
            // 0x00180018 gives 24 by 24.
            int v = NotifyIconRectangle.SendMessage(MyIcon.hWnd, (int)WinAPI.MSG.TB_GETBUTTONSIZE, IntPtr.Zero, IntPtr.Zero);

            //宽高位
            MyIcon.Width = v & 65535;
            MyIcon.Height = (v / 65536 & 65535);
            //对齐坐标为图标的大小

            if (MyIcon.Width == 0)
            {
                // Returning here avoids dividing by zero below, but hWnd, Width and Height are
                // already overwritten while X and Y keep the previous call's values.
                return;
            }

            if (MyIcon.Height == 0)
            {
                return;
            }

            WinAPI.RECT rect = new WinAPI.RECT();
            if (!WinAPI.GetWindowRect(MyIcon.hWnd, out rect))
            {
                return;
            }
            //向下取整结果*bitmap的大小+windows的窗口坐标
            //设置图标的居中显示的左上坐标
            MyIcon.X = (pt.X - rect.Left - NotifyIconOffSet) / MyIcon.Width * MyIcon.Width + rect.Left + NotifyIconOffSet;
            MyIcon.Y = (pt.Y - rect.Top - NotifyIconOffSet) / MyIcon.Height * MyIcon.Height + rect.Top + NotifyIconOffSet;
        }

    }
}
