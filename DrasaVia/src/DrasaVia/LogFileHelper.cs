using System;
using System.Linq;
using System.Text;
using System.IO;

namespace DrasaVia
{
    /// <summary>
    /// 日志文件帮助类
    /// </summary>
    public class LogFileHelper
    {
        /// <summary>
        /// Empty means the log folder is resolved relative to the current working directory.
        /// </summary>
        public static string AppStartPath = "";

        private event PathHandler clearEvnet;
        private delegate void PathHandler(string Path);

        private static DateTime logTime = DateTime.MinValue;
        private static object objLock = new object();

        private LogFileHelper()
        {
            // Only the private constructor subscribes, so ClearLogFile is reached only through an
            // instance event raised inside this class.
            clearEvnet += new PathHandler(ClearLogFile);
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="content"></param>
        public static void WriteLog(string content)
        {
            // Every error is swallowed so logging can never throw into the caller.
            try
            {
                // 计算根文件夹路径
                string root = Path.Combine(AppStartPath, "ScanCodeLogFile");
                if (!Directory.Exists(root))
                {
                    Directory.CreateDirectory(root);
                }

                // 判断删除日志7天前的记录
                if (logTime < DateTime.Now)
                {
                    try
                    {
                        string[] fileList = Directory.GetFiles(root);
                        // Any failure inside this block abandons the clean-up pass without
                        // stopping the log write.
                        if (fileList != null)
                        {
                            for (int i = 0; i < fileList.Length; i++)
                            {
                                string file = fileList[i];
                                FileInfo f = new FileInfo(file);
                                // File names are the "yyyy-MM-dd" date written below, so a file
                                // dated 2024-01-01 is deleted once the clock passes 2024-01-08
                                // 00:00 (more than 7 days).
                                DateTime time = Path.GetFileNameWithoutExtension(file).ToDateTime();
                                TimeSpan t = DateTime.Now - time;
                                if (t.TotalDays > 7)
                                {
                                    f.Delete();
                                }
                            }
                        }
                        // Clean-up runs at most once an hour; if an exception is thrown before
                        // this line, the check repeats on every call.
                        logTime = DateTime.Now.AddHours(1);
                    }
                    catch { }
                }

                // 记录日志
                var now = DateTime.Now;
                string nowTime = now.ToString("yyyy-MM-dd");
                string FileName = string.Format("{0}.txt", nowTime);
                string path = Path.Combine(root, FileName); //获取log文件路径
                // One writer at a time: a second open of the file while it is being written
                // would fail on its share lock and lose the entry.
                lock (objLock)
                {
                    try
                    {
                        FileStream fs = null;
                        if (File.Exists(path))
                        {
                            fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
                        }
                        else
                        {
                            fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write);
                        }

                        // Disposing the writer also closes fs, so the later Close does nothing
                        // further.
                        using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("utf-8")))
                        {
                            // Both open modes start at position 0, so seeking to the end makes each
                            // entry append instead of overwriting the file's start.
                            sw.BaseStream.Seek(0, SeekOrigin.End);
                            sw.Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                            sw.WriteLine("-----------------------------------  " + content);
                        }
                        fs.Close();
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="content"></param>
        /// <param name="ex"></param>
        public static void WriteLog(string content, Exception ex)
        {
            // A null ex throws here, because this line runs outside WriteLog's try block.
            WriteLog(string.Concat(new[] { content, "，异常：" , ex.Message, "，堆栈：", ex.StackTrace }));
        }

        private void ClearLogFile(string Path)
        {
            File.Create(Path);
        }
    }
}
