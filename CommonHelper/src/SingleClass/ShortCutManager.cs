/*
 * Finds .lnk shortcuts in the user and all-users desktop and Start Menu folders, reads each one's
 * target through the Windows Script Host COM object, and creates or deletes shortcut files. Each
 * folder search goes through GetAllShortCut(path, ...), which lists one directory and hands each
 * file to HandleShortCutFile for filtering and de-duplication into a fresh list; callers then
 * concatenate those lists. Creation and deletion report failure as false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IWshRuntimeLibrary;
using System.Linq;
namespace CommonHelper.SingleClass
{
    public class ShortCutManager
    {
        /// <summary>
        /// 获取瓜瓜视频快捷方式
        /// </summary>
        /// <returns></returns>
        public static List<ShortCutModel> GetWelbenoShortCut()
        {
            // Searches every desktop and Start Menu location for shortcuts whose name, path or
            // target contains either of two fixed name fragments.
            return GetAllShortCut(new string[] { "瓜瓜视频", "瓜瓜视频(测试版)" });
        }

        /// <summary>
        /// 获取快捷方式
        /// </summary>
        /// <param name="pars"></param>
        /// <returns></returns>
        public static List<ShortCutModel> GetAllShortCut(string[] pars)
        {
            // Result order is user desktop, public desktop, user Start Menu, common Start Menu;
            // lists are only appended, so a target found in two locations appears twice.
            List<ShortCutModel> lstShortCuts=GetDesktopShortCut(pars);
            lstShortCuts.AddRange(GetPublicDesktopShortCut(pars));
            lstShortCuts.AddRange(GetStartMenuShortCut(pars));
            lstShortCuts.AddRange(GetCommonStartMenuShortCut(pars));
            return lstShortCuts;
        }

        /// <summary>
        /// 获取桌面快捷方式
        /// </summary>
        /// <param name="parsms"></param>
        /// <returns></returns>
        public static List<ShortCutModel> GetDesktopShortCut(string[] parsms = null)
        {
            return GetAllShortCut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), parsms);
        }

        /// <summary>
        /// 获取桌面快捷方式
        /// </summary>
        /// <param name="parsms"></param>
        /// <returns></returns>
        public static List<ShortCutModel> GetPublicDesktopShortCut(string[] parsms = null)
        {
            return GetAllShortCut(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), parsms);
        }

        public static List<ShortCutModel> GetStartMenuShortCut(string[] parsms = null)
        {
            return GetAllShortCutFromStartmenu(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), parsms);
        }
        public static List<ShortCutModel> GetCommonStartMenuShortCut(string[] parsms = null)
        {
            return GetAllShortCutFromStartmenu(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), parsms);
        }

        /// <summary>
        /// Reads the Start Menu root, its direct subfolders and their subfolders, two levels down;
        /// deeper folders are not read.
        /// </summary>
        private static List<ShortCutModel> GetAllShortCutFromStartmenu(string path, string[] parsms = null)
        {
            List<ShortCutModel> lstShortCuts = GetAllShortCut(path, parsms);
            DirectoryInfo root = new DirectoryInfo(path);
            foreach (DirectoryInfo dir in root.GetDirectories())
            {
                // With an OS major version of 5 or lower every subfolder is read; on later
                // versions a subfolder whose full path contains 启动 is skipped together with its
                // children.
                if (Environment.OSVersion.Version.Major <= 5 || !dir.FullName.Contains("启动"))
                {
                    lstShortCuts.AddRange(GetAllShortCut(dir.FullName, parsms));
                    foreach (DirectoryInfo subDir in dir.GetDirectories())
                    {
                        lstShortCuts.AddRange(GetAllShortCut(subDir.FullName, parsms));
                    }
                }
            }
            return lstShortCuts;
        }

        /// <summary>
        /// 获取快捷方式
        /// </summary>
        /// <param name="path"></param>
        /// <param name="parsms"></param>
        /// <returns></returns>
        public static List<ShortCutModel> GetAllShortCut(string path, string[] parsms = null)
        {
           List<ShortCutModel> lstShortCuts = new List<ShortCutModel>();
            // Only this folder is listed, not its subfolders; a missing folder makes
            // Directory.GetFiles throw, and the search methods do not catch it.
            string[] arrFiles = Directory.GetFiles(path, "*.lnk");
            foreach (string file in arrFiles)
            {
                HandleShortCutFile(file, parsms, lstShortCuts); 
            }
            return lstShortCuts;
        }

        private static void HandleShortCutFile(string file, string[] parsms, List<ShortCutModel> lstShortCuts)
        {
            ShortCutModel shortCut = new ShortCutModel { Name = Path.GetFileNameWithoutExtension(file), Filepath = file };
            // Opening an existing .lnk with WshShell.CreateShortcut loads its stored properties,
            // so the target is read without changing the file.
            IWshRuntimeLibrary.IWshShortcut myShortcut = (IWshRuntimeLibrary.IWshShortcut)new WshShellClass().CreateShortcut(file);
            shortCut.FileTargetPath = myShortcut.TargetPath;
            // A null or empty array lets every shortcut pass; otherwise at least one fragment must
            // occur, ignoring case, in the name, the .lnk path or the target, e.g. fragment "abc"
            // matches target C:\Tools\ABC.exe.
            if (parsms != null && parsms.Length != 0 && (from x in parsms
                where shortCut.Name.ToUpper().Contains(x.ToUpper()) || shortCut.Filepath.ToUpper().Contains(x.ToUpper()) || shortCut.FileTargetPath.ToUpper().Contains(x.ToUpper())
                select x).Count() < 1)
            {
                return;
            }
            // Keeps only the first shortcut in this list for a given target (case-sensitive
            // compare), so two .lnk files for one program in the same folder give one entry.
            if ((from x in lstShortCuts
                where x.FileTargetPath == shortCut.FileTargetPath
                select x).Count() <= 0)
            {
                lstShortCuts.Add(shortCut);
            }
        }
        /// <summary>
        /// 创建桌面快捷方式
        /// </summary>
        /// <param name="shortName"></param>
        /// <param name="exePath"></param>
        /// <returns></returns>
        public static bool CreateDesktopShortCut(string shortName,string exePath)
        {
            //创建桌面快捷方式
            return CreateShortCut(Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), shortName, exePath); 
        }

       /// <summary>
       /// 创建快捷方式
       /// </summary>
       /// <param name="filePath"></param>
       /// <param name="shortName"></param>
       /// <param name="targetPath"></param>
       /// <returns></returns>
        public static bool CreateShortCut(string filePath, string shortName, string targetPath)
        {
            try
            {
                // filePath changes from the folder to the full shortcut path, e.g. C:\Desktop plus
                // App gives C:\Desktop\App.lnk.
                filePath = Path.Combine(filePath, shortName + ".lnk");
                // Removing the old file first means no properties from it are loaded into the new
                // shortcut.
                if (System.IO.File.Exists(filePath))
                {
                        System.IO.File.Delete(filePath);
                }
                {
                    IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)new IWshRuntimeLibrary.WshShellClass().CreateShortcut(filePath);
                    shortcut.TargetPath = targetPath;
                    // Working directory is the target's folder, so it finds its files beside it.
                    shortcut.WorkingDirectory = Path.GetDirectoryName(targetPath);
                    // WSH window style 1 opens the target in a normal, activated window.
                    shortcut.WindowStyle = 1;
                    shortcut.Description = shortName;
                    shortcut.Arguments = "";//调用程序的参数，该设置和调用的外部文件无关，而只是用户在运行快捷方式时给外部程序发送的参数
                    // Nothing exists on disk until Save; any exception on the way, such as a
                    // denied folder, becomes a false result.
                    shortcut.Save();
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 简要功能创建快捷方式
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool CreateShortCut(string filePath, string targetPath)
        {
            // Splits at the last backslash: C:\Desktop\App.lnk gives folder C:\Desktop and name
            // App, and the overload adds .lnk back; a path with no backslash makes Substring throw
            // here, outside the overload's try.
            return CreateShortCut(filePath.Substring(0, filePath.LastIndexOf('\\')), Path.GetFileNameWithoutExtension(filePath), targetPath);
        }

        /// <summary>
        ///  删除桌面快捷方式
        /// </summary>
        /// <param name="_path"></param>
        /// <returns></returns>
        public static bool DeleteDesktopShortCut(ShortCutModel _path)
        {
            string filePath = "";   
            try
            {
                // Models from the search methods hold the shortcut's own file path in Filepath.
                filePath = _path.Filepath;
                // Any file named by Filepath is deleted, on the desktop or not; an already missing
                // file still returns true, and a null model lands in the catch and returns false.
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
    }
}
