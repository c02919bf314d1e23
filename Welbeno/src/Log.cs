using System;
using System.IO;
using System.Text;

namespace LogHelper
{
    /// <summary>
    /// 日志：每条记录写入程序启动目录下 Log 文件夹中按日期命名的文本文件
    /// </summary>
    public static class Log
    {
        private static readonly object objLock = new object();

        public static void Info(string message, Exception ex)
        {
            Write("INFO", message, ex);
        }

        public static void Error(string message, Exception ex)
        {
            Write("ERROR", message, ex);
        }

        public static void Fatal(string message, Exception ex)
        {
            Write("FATAL", message, ex);
        }

        private static void Write(string level, string message, Exception ex)
        {
            // Logging never throws into its caller.
            try
            {
                string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                Directory.CreateDirectory(root);
                var now = DateTime.Now;
                var sb = new StringBuilder();
                sb.Append(now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append(" [").Append(level).Append("] ").AppendLine(message);
                if (ex != null)
                {
                    sb.AppendLine(ex.GetType().FullName + ": " + ex.Message);
                    sb.AppendLine(ex.StackTrace);
                }
                lock (objLock)
                {
                    File.AppendAllText(Path.Combine(root, now.ToString("yyyy-MM-dd") + ".txt"), sb.ToString(), Encoding.UTF8);
                }
            }
            catch
            {
            }
        }
    }
}
