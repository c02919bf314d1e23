/*
 * Static helpers for parsing integers with a fallback, comparing dotted version strings, disposing
 * a control's children, listing numerically named subfolders, finding an exe by its assembly name,
 * checking free disk space and repeating a string. CompareVersion relies on ToInt, so any version
 * part that fails to parse counts as 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO.Compression;

namespace CommonHelper.SingleClass
{
    public class UtilitySingle
    {
        /// <summary>
        /// Returns _default for null, empty or unparseable text, and also for numbers outside the
        /// int range; for example, "abc" with a default of 5 gives 5.
        /// </summary>
        public static int ToInt(string str, int _default = 0)
        {
            int ret = 0;
            if (string.IsNullOrEmpty(str))
            {
                ret = _default;
            }
            else
            {
                if (!int.TryParse(str, out ret))
                    ret = _default;
            }

            return ret;
        }

        /// <summary>
        /// true 为ver1更新
        /// </summary>
        /// <param name="ver1"></param>
        /// <param name="ver2"></param>
        /// <returns></returns>
        public static bool CompareVersion(string ver1, string ver2)
        {
            bool ret = false;

            try
            {
                string[] nowVerLst = ver1.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                string[] proVerLst = ver2.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                // Parts are compared from left to right as integers, and the first part that
                // differs decides the result. For example, with ver1 "1.10" and ver2 "1.9", the
                // second parts compare 10 against 9, so the result is true. Equal versions give
                // false, and a null ver1 or ver2 throws at Split, which the empty catch turns into
                // false.
                for (int i = 0; i < Math.Max(proVerLst.Length, nowVerLst.Length); i++)
                {
                    // A part missing from either string counts as 0, so "1.2.5" is newer than
                    // "1.2", and "1.2.0" equals "1.2".
                    string proPart = i < proVerLst.Length ? proVerLst[i] : null;
                    string nowPart = i < nowVerLst.Length ? nowVerLst[i] : null;

                    // When ver2 is ahead at this part, ver1 is older, so the loop stops and the
                    // result stays false.
                    if (ToInt(proPart, 0) > ToInt(nowPart, 0))
                        break;

                    if (ToInt(proPart, 0) < ToInt(nowPart, 0))
                    {
                        ret = true;
                        break;
                    }
                }
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// 释放控件
        /// </summary>
        /// <param name="ctrl"></param>
        public static void DisposeControls(Control ctrl)
        {
            if (ctrl == null || ctrl.IsDisposed)
                return;

            // The children are copied before Controls is cleared so they can still be disposed
            // afterwards; ctrl itself stays undisposed.
            List<Control> lst = new List<Control>();

            foreach (Control item in ctrl.Controls)
            {
                lst.Add(item);
            }

            ctrl.Controls.Clear();

            foreach (var item in lst)
            {
                item.Dispose();
            }
        }

        /// <summary>
        /// 获取revision目录列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetRevisionList(string path)
        {
            string[] lst = Directory.GetDirectories(path);
            string tmp = null;
            List<string> ret = new List<string>();
            for (int i = 0; i < lst.Length; i++)
            {
                // Keeps the last path segment only when it is 1 to 20 digits, and returns bare
                // names rather than full paths; "123" is kept and "123a" is skipped.
                tmp = lst[i].Substring(lst[i].LastIndexOf(Path.DirectorySeparatorChar) + 1);
                if (!Regex.IsMatch(tmp, @"^\d{1,20}$"))
                    continue;
                ret.Add(tmp);
            }

            return ret;
        }

        /// <summary>
        /// 获取运行exe地址
        /// </summary>
        /// <param name="filePathWelbenoChajian">硬盘监控 启动exe文件位置</param>
        /// <param name="str">搜索目录</param>
        /// <returns></returns>
        public static bool GetStartExe(ref string filePathWelbenoChajian, string str)
        {
            bool ret = false;

            // Only exe files directly in this folder are searched, and a missing folder throws
            // here, outside the try.
            string[] arry = Directory.GetFiles(str, "*.exe");

            foreach (var item in arry)
            {
                if (!File.Exists(item))
                    continue;

                // GetAssemblyName throws for files that are not .NET assemblies, and the catch
                // skips them. The first match wins, and the ref argument is left unchanged when
                // nothing matches.
                try
                {
                    //取得exe中记录的程序集名称
                    if (string.Equals("IxbeTor.NyxShield", System.Reflection.AssemblyName.GetAssemblyName(item).Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ret = true;
                        filePathWelbenoChajian = item;
                        break;
                    }
                }
                catch
                {
                }
            }

            return ret;
        }

        public static bool GetHardDiskSpace(string path)
        {
            //剩余空间不超过2M返回false
            return new DriveInfo(path).TotalFreeSpace / 1024 / 1024 > 2;
        }

        public static string CalcStr(int count, string _char)
        {
            string str = "";
            // A count below 1 returns _char once rather than an empty string, so CalcStr(0, "-")
            // gives "-" and CalcStr(3, "-") gives "---".
            if (count < 1)
                return _char;

            for (int i = 0; i < count; i++)
            {
                str = str + _char;
            }

            return str;
        }
    }
}
