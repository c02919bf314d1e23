using System;
using System.Windows.Forms;
using DrasaVia;

namespace Bootstrap
{
    static class AppEntry
    {
        [STAThread]
        static void Main(string[] args)
        {
            var mainHandle = 0;
            // Exactly one argument is required, a non-negative int taken as the parent window
            // handle; anything else only logs and exits.
            if (args != null && args.Length == 1 && int.TryParse(args[0], out mainHandle) && mainHandle >= 0)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // The handle is widened to IntPtr unchanged, so handles above int.MaxValue cannot
                // be passed.
                Application.Run(new Form1() { MainHandle = new IntPtr(mainHandle) });
            }
            else
            {
                LogFileHelper.WriteLog("！！！！！主窗体句柄参数异常！！！！！");
            }
        }
    }
}
