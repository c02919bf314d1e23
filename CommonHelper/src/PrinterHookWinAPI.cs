using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace CommonHelper
{
    /// <summary>
    /// Code to hook into win32 API to send raw data to a job to a printer driver
    /// </summary>
    public class PrinterHookWinAPI
    {
        #region SpoolerAPI

        [DllImport("winspool.drv", EntryPoint = "ClosePrinter")]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "EndDocPrinter")]
        public static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "EndPagePrinter")]
        public static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "FindFirstPrinterChangeNotification", SetLastError = true)]
        public static extern IntPtr FindFirstPrinterChangeNotification(IntPtr hPrinter, int fdwFlags, int fdwOptions, IntPtr pPrinterNotifyOptions);

        [DllImport("winspool.drv", EntryPoint = "FindNextPrinterChangeNotification", SetLastError = true)]
        public static extern IntPtr FindNextPrinterChangeNotification(IntPtr hChange, ref int pdwChange, IntPtr pPrinterNotifyOptions, IntPtr pPrinterNotifyInfo);

        [DllImport("winspool.drv", EntryPoint = "OpenPrinter")]
        public static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinter")]
        public static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.drv", EntryPoint = "StartPagePrinter")]
        public static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "WritePrinter")]
        public static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, Int32 dwCount, out Int32 dwWritten);

        public static int dwChange = 0x00000100;

        #endregion SpoolerAPI

        /// <summary>
        /// Strips our custom "\x1b" escape codes out of the buffer, converting them into single bytes.
        /// These are our hard coded parameters we want to send directly to the printer and not print.
        /// </summary>
        public static List<byte> Unescape(List<byte> dat)
        {
            // The list passed in is edited in place and also returned, so callers holding it see
            // the unescaped bytes.
            byte code;
            // Convert char to a byte array so we can look for our escape codes
            byte[] hex = Encoding.ASCII.GetBytes(egLCfFrGloYRKvUHRy.j0bVQR5s7b1PZPAbWf.reicwGs1lu(2748));

            // The bound stops four bytes before the end, so an escape must fit wholly inside the
            // buffer; a trailing partial escape is left as plain text, and a list shorter than
            // four bytes comes back unchanged.
            for (int ix = 0; ix < dat.Count - 3; ix++)
            {
                if (dat[ix] == (byte)'\\')
                {
                    if (dat[ix + 1] == 'x' || dat[ix + 1] == 'X')
                    {
                        // Both characters must appear in the hex table before parsing, so anything
                        // that is not exactly two hex digits after \x stays as literal text.
                        if (Array.IndexOf(hex, dat[ix + 2]) >= 0 &&
                            Array.IndexOf(hex, dat[ix + 3]) >= 0 &&
                            byte.TryParse(Encoding.ASCII.GetString(dat.ToArray(), ix + 2, 2), NumberStyles.HexNumber, null, out code))
                        {
                            // Have to overlay our values over our escape codes, then remove the left over chars
                            dat.RemoveRange(ix, 3);
                            // After removing the backslash, 'x' and first digit, the second digit
                            // now sits at ix and is overwritten with the parsed byte. For example,
                            // the bytes of "A\x1bB" become 'A', 0x1B, 'B', and the loop then
                            // resumes after the new byte.
                            dat[ix] = code;
                        }
                    }
                }
            }
            return dat; // Return the new list with all of the escape codes stripped
        }

        /// <summary>
        /// Strips our custom "\x1b" escape codes out of the buffer, converting them into single bytes.
        /// These are our hard coded parameters we want to send directly to the printer and not print.
        /// </summary>
        public static byte[] Unescape(byte[] dat)
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(dat);
            return Unescape(bytes).ToArray();
        }

        /// <summary>
        /// This function allows us to directly send a range of a buffer to a printer.
        /// </summary>
        public static bool RawPrint(string printer, List<byte> buf, int offset, int count)
        {
            // An empty printer name yields false before the range is read, so an invalid range is
            // not reported in that case.
            if (string.IsNullOrEmpty(printer))
                return false;

            // GetRange throws when offset or count is negative or the range runs past the end of
            // the list.
            byte[] bytes = buf.GetRange(offset, count).ToArray();

            return RawPrint(printer, bytes);
        }

        /// <summary>
        /// This function allows us to directly send a string to a printer...
        /// This is the full api, allow one to send all of the bytes in one shot.
        /// </summary>
        public static bool RawPrint(string printer, byte[] buf)
        {
            byte[] unescaped;
            IntPtr hPrinter = IntPtr.Zero;
            // pOutputFile stays null, so output goes to the printer's port rather than to a file.
            DOCINFOA di = new DOCINFOA();
            bool success = false;
            int written = 0;

            if (!string.IsNullOrEmpty(printer))
            {
                // Escapes are expanded before the spooler is opened, so every RawPrint overload
                // sends converted bytes; the caller's array is copied and never altered.
                unescaped = Unescape(buf);

                try
                {
                    di.pDocName = egLCfFrGloYRKvUHRy.j0bVQR5s7b1PZPAbWf.reicwGs1lu(2710);
                    di.pDataType = egLCfFrGloYRKvUHRy.j0bVQR5s7b1PZPAbWf.reicwGs1lu(2738);
                    // Each Start call is matched by its End call and the handle is closed only
                    // when the open succeeded, so later steps run strictly nested inside earlier
                    // ones.
                    if (OpenPrinter(printer.Normalize(), out hPrinter, IntPtr.Zero))
                    {
                        if (StartDocPrinter(hPrinter, 1, di))
                        {
                            if (StartPagePrinter(hPrinter))
                            {
                                // Success reflects only the WritePrinter result; failures in
                                // opening, starting the document or starting the page all leave it
                                // false.
                                success = WritePrinter(hPrinter, unescaped, unescaped.Length, out written);
                                EndPagePrinter(hPrinter);
                            }
                            // The document is ended even when the page could not be started, so
                            // the spooler does not keep an open job.
                            EndDocPrinter(hPrinter);
                        }
                        ClosePrinter(hPrinter);
                    }

                    if (!success)
                        Marshal.GetLastWin32Error();

                    return success;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return false;
        }

        // From winspool.h
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDataType;
        }
    }
}
