// Stand-in for the Windows Script Host COM library (WScript.Shell), which does not exist here.
// Only the members ShortCutManager uses: a shortcut is saved to its file as "Name=value" lines
// and CreateShortcut on an existing file reads them back.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        int WindowStyle { get; set; }
        string Description { get; set; }
        string Arguments { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        public WshShortcut(string path)
        {
            FullName = Path.GetFullPath(path);
            TargetPath = WorkingDirectory = Description = Arguments = "";
            WindowStyle = 1;
            if (!File.Exists(FullName))
                return;
            foreach (string line in File.ReadAllLines(FullName))
            {
                int i = line.IndexOf('=');
                if (i < 0)
                    continue;
                string value = line.Substring(i + 1);
                switch (line.Substring(0, i))
                {
                    case "TargetPath": TargetPath = value; break;
                    case "WorkingDirectory": WorkingDirectory = value; break;
                    case "WindowStyle": WindowStyle = int.Parse(value); break;
                    case "Description": Description = value; break;
                    case "Arguments": Arguments = value; break;
                }
            }
        }

        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }
        public int WindowStyle { get; set; }
        public string Description { get; set; }
        public string Arguments { get; set; }

        public void Save()
        {
            File.WriteAllLines(FullName, new[]
            {
                "TargetPath=" + TargetPath,
                "WorkingDirectory=" + WorkingDirectory,
                "WindowStyle=" + WindowStyle,
                "Description=" + Description,
                "Arguments=" + Arguments,
            });
        }
    }
}
