using System.Drawing;
using System;

namespace CommonHelper
{
    /// <summary>
    /// 图标信息
    /// </summary>
    public class IconInfo
    {
        /// <summary>
        /// 图标句柄
        /// </summary>
        public IntPtr hWnd;
        /// <summary>
        /// 图标横坐标
        /// </summary>
        public int X;
        /// <summary>
        /// 图标纵坐标
        /// </summary>
        public int Y;
        /// <summary>
        /// 图标宽
        /// </summary>
        public int Width;
        /// <summary>
        /// 图标长
        /// </summary>
        public int Height;
        /// <summary>
        /// 是否在图标矩阵之内
        /// </summary>
        /// <param name="p">点的坐标</param>
        /// <returns>在图标矩阵之内为true  反之为false</returns>
        public bool InIconRect(Point p)
        {
            // Width and Height are assumed non-negative; a negative size makes every point
            // outside.
            if (p.X < X)
                return false;
            if (p.Y < Y)
                return false;
            // Edges are inclusive, so a point at X + Width still counts as inside, one pixel wider
            // than the icon.
            if (p.X > X + Width)
                return false;
            if (p.Y > Y + Height)
                return false;
            return true;
        }
        /// <summary>
        /// 组成的字符串
        /// </summary>
        /// <returns>字符串</returns>
        public override string ToString()
        {
            return "hWnd = " + hWnd.ToString() + " X = " + X.ToString() + " Y = " + Y.ToString() + " Width = " + Width.ToString() + " Height = " + Height.ToString();
        }
    }
}
