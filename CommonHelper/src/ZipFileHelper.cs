using System;
using System.Diagnostics;
using System.IO;

namespace CommonHelper
{
    public static class ZipFileHelper
    {
        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="UnzipPath">解压路径</param>
        /// <param name="pathzipFile">zip文件名</param>
        /// <param name="isDeleteDir">是否删除原文件夹</param>
        /// <returns></returns>
        public static bool Unzip(string UnzipPath,string pathzipFile,bool isDeleteDir=true)
        {
            // A missing archive returns false before the target folder is touched, so an earlier
            // extraction survives.
            if (!checkFileExist(pathzipFile))
                return false;

            #region 支持中文 适用于WinCE
            // With isDeleteDir true the whole target folder is removed first, so files not in the
            // archive do not linger from a previous run.
            if (checkDirExist(UnzipPath) && isDeleteDir)
            {
                Directory.Delete(UnzipPath, true);
            }
            // The extraction tool must sit in the application start folder.
            string path = Path.Combine(GlobalParams.GlobalMemory.AppStartPath, "7za.exe");
            if (!checkDirExist(UnzipPath))
                Directory.CreateDirectory(UnzipPath);
            using Process p = new Process();
            // "x" extracts with full paths, "-aoa" overwrites existing files without prompting,
            // and "-o" takes the output folder with no space before it; both paths are quoted,
            // so a space in them stays part of the path.
            string arg = "x \"" + pathzipFile + "\" -aoa -o\"" + UnzipPath + "\"";
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = path;
            info.Arguments = arg;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            p.StartInfo = info;
            p.OutputDataReceived += new DataReceivedEventHandler(CopyErrorOutput);
            p.ErrorDataReceived += new DataReceivedEventHandler(CopyErrorOutput);
            p.EnableRaisingEvents = true;
            p.Start();
            // Both redirected streams are read asynchronously so the tool cannot stall on a full
            // pipe before WaitForExit returns.
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            p.WaitForExit();
            // Only exit code 0 counts as success.
            return p.ExitCode == 0;
            #endregion
        }

        /// <summary>
        /// Shared by both streams. Data is null once a stream ends.
        /// </summary>
        static void CopyErrorOutput(object o, DataReceivedEventArgs p)
        {
            Debug.WriteLine(p.Data);
        }

        #region 文件检验部分
        /// <summary>
        /// 检验文件是否存在
        /// </summary>
        /// <param name="pathzipFile"></param>
        /// <returns></returns>
        static bool checkFileExist(string pathzipFile)
        {
            return File.Exists(pathzipFile);
        }
        /// <summary>
        /// 检验文件夹是否存在
        /// </summary>
        /// <param name="UnzipPath"></param>
        /// <returns></returns>
        static bool checkDirExist(string UnzipPath)
        {
            return Directory.Exists(UnzipPath);
        }
        #endregion
    }
}
