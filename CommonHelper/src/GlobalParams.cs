using System;
using System.IO;

namespace GlobalParams
{
    /// <summary>
    /// 全局内存参数
    /// </summary>
    public static class GlobalMemory
    {
        /// <summary>程序启动目录（无结尾分隔符，其上级目录放各版本目录）</summary>
        public static string AppStartPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

        /// <summary>当前版本：启动目录的名称</summary>
        public static string Version = Path.GetFileName(AppStartPath);
    }

    /// <summary>
    /// 全局静态参数
    /// </summary>
    public class GlobalStatic
    {
        public static readonly GlobalStatic Ins = new GlobalStatic();

        public int FormReginzeMoneyExt { get; set; }
    }
}
