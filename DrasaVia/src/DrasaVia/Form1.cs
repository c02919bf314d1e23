/*
 * Runs an invisible tray window that keeps a scanner device opened against its own window handle
 * and forwards each scan to another window. A background thread polls the device library, opens
 * the device when it is present and closes it when it is not, recording the result in
 * ScanConnected. While that flag is set, WndProc hands every window message to the library, which
 * calls ShowMsg with scanned text. ShowMsg marks long results with an end suffix and passes them
 * by WM_COPYDATA to the window in MainHandle. Closing the form clears the flag and closes the
 * device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

namespace DrasaVia
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Holds every log message already written, so each distinct message reaches the log file
        /// only once while the program runs, however often the polling loop repeats it.
        /// </summary>
        private List<String> lastLog;
        private bool firstConnectScan = false;//扫描设备是否已打开
        private bool started = false;//轮询线程是否已开始
        private bool ScanConnected = false;//当前连接状态
        public Form1()
        {
            lastLog = new List<string>();
            InitializeComponent();
            // Turns off the cross-thread access check for all controls.
            Control.CheckForIllegalCrossThreadCalls = false;
            // The window is created here, on the UI thread, before the polling thread reads
            // this.Handle; created there, its messages would go to a thread with no message loop.
            CreateHandle();
            // Polling starts only after the handle exists, because the loop passes this.Handle to
            // the device library.
            ConnectSoftKeyBoard();
        }

        /// <summary>
        /// 标记已开始
        /// </summary>
        private void MarkStarted()
        {
            try
            {
                if (started)
                    return;
                started = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 连接软键盘
        /// </summary>
        private void ConnectSoftKeyBoard()
        {
            // Delay between polls, in milliseconds; it starts at 1 s and is changed by the connect
            // and fail branches.
            int TimeSleep = 1000;
            var taskConnecHID = new Thread(() =>
            {
                while (true)
                {
                    string Log = "";
                    try
                    {
                        MarkStarted();
                        // Results 1, 2 and 3 count as device present; any other result closes the
                        // device and clears firstConnectScan so that the next present result
                        // reopens it.
                        byte bret = Dll_Camera.IsISPDevice();
                        bool HIDConnectedStatus = false;
                        if (bret == 3 || bret == 1 || bret == 2)
                        {
                            HIDConnectedStatus = true;
                        }
                        else
                        {
                            firstConnectScan = false;
                            Dll_Camera.ISPClose();
                        }
                        // Opens only when not already open; a failed open leaves firstConnectScan
                        // false and is retried on the next poll.
                        if (HIDConnectedStatus && !firstConnectScan)
                            firstConnectScan = Dll_Camera.ISPOpenDevice(this.Handle);

                        if (HIDConnectedStatus && firstConnectScan)
                        {
                            ScanConnected = true;
                            Log = "200扫描设备打开成功";
                            if (!lastLog.Contains(Log))
                            {
                                LogFileHelper.WriteLog(Log);
                                lastLog.Add(Log);
                            }
                            // Sleeps here and again in finally, so a connected device is checked
                            // about every 10 s.
                            TimeSleep = 5000;
                            Thread.Sleep(TimeSleep);
                        }
                        else
                        {
                            ScanConnected = false;
                            Log = "200扫描设备打开失败";
                            if (!lastLog.Contains(Log))
                            {
                                LogFileHelper.WriteLog(Log);
                                lastLog.Add(Log);
                            }
                            // Each failed poll adds 100 ms up to 20 s: from 1000 it takes 190
                            // failures to reach 20000, after which the delay stays there.
                            if (TimeSleep < 20000)
                                TimeSleep += 100;
                        }
                    }
                    catch (Exception ex)
                    {
                        // This message is fixed, so only the first exception in the loop is
                        // written to the log.
                        Log = "连接HID设备";
                        if (!lastLog.Contains(Log))
                        {
                            LogFileHelper.WriteLog(Log, ex);
                            lastLog.Add(Log);
                        }
                    }
                    finally
                    {
                        Thread.Sleep(TimeSleep);
                    }
                }
            });
            // As a background thread it does not keep the process alive after the form closes.
            taskConnecHID.IsBackground = true;
            taskConnecHID.Start();
        }

        /// <summary>
        /// 	用于处理Windows消息的重写方法
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            try
            {
                if (ScanConnected)
                {
                    Dll_Camera.ISPHandleMessage(m.Msg, m.WParam, m.LParam, ShowMsg);
                }
            }
            catch
            {

            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// 获取扫描数据并发送
        /// </summary>
        /// <param name="_IntPtr">数据</param>
        /// <returns></returns>
        public bool ShowMsg(IntPtr _IntPtr)
        {
            bool success = true;
            string tbxScanRst = "";
            try
            {
                // Reads the pointer as a null-terminated UTF-16 string.
                tbxScanRst = Marshal.PtrToStringUni(_IntPtr);
                if (!string.IsNullOrWhiteSpace(tbxScanRst))
                {
                    string suffix = "{END}";
                    // Only results longer than 12 characters get the suffix, and never twice: a
                    // 13-character scan becomes 18 characters, while a 12-character scan is sent
                    // unchanged.
                    if (tbxScanRst.Length > 12 && !tbxScanRst.EndsWith(suffix))
                        tbxScanRst = tbxScanRst + suffix;

                    SmallHelper.COPYDATASTRUCT newData = new SmallHelper.COPYDATASTRUCT();
                    newData.dwData = IntPtr.Zero;
                    newData.lpData = tbxScanRst;
                    // The size counts bytes in the system default code page plus one for the
                    // terminator.
                    newData.cbData = Encoding.Default.GetBytes(tbxScanRst).Length + 1;
                    // SendMessage blocks until the window at MainHandle has processed the copy.
                    SmallHelper.SendMessage(this.MainHandle, SmallHelper.WM_COPYDATA, 0, ref newData);
                }
            }
            catch (Exception)
            {
                success = false;
            }
            // The scan is logged only when no exception was thrown.
            if (success)
                LogFileHelper.WriteLog("扫描数据：" + tbxScanRst);
            return true;
        }

        /// <summary>
        /// 退出时关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The flag is cleared before closing so WndProc stops handing messages to the library.
            this.ScanConnected = false;
            Dll_Camera.ISPClose();
            notifyIcontry.Dispose();
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        private void Form1_Load(object sender, EventArgs e)
        {
            // The shrink is queued to run after load handling ends, while Hide takes effect now.
            this.BeginInvoke(new System.Action(HideForm));
            this.Hide();
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        private void HideForm()
        {
            try
            {
                // A 1×1, nearly transparent window stays out of sight even if it is shown.
                this.Size = new System.Drawing.Size(1, 1);
                this.Opacity = 0.01f;
            }
            catch
            {
            }
        }

    }
}
