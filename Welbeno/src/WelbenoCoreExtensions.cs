/*
 * Converts loosely typed values into numbers, strings, dates, drawing types and raw bytes. The
 * object-to-number methods parse the object's ToString text and return a caller-supplied default
 * instead of throwing. The IP, color, point and rectangle parsers split a string and run each part
 * through ToInt, so a part that fails to parse becomes that default. The struct methods copy
 * through a temporary unmanaged block that is freed in a finally. No method keeps state between
 * calls.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Welbeno
{
    public static class WelbenoCoreExtensions
    {
        /// <summary>
        /// Any object whose text is numeric converts, such as the string "3.5" or a boxed 7. Null
        /// or unparsable text returns _default, which here is double.MinValue rather than 0.
        /// </summary>
        public static double ToDouble(this object obj, double _default = double.MinValue)
        {
            double result;
            if (obj == null)
                return _default;
            if (double.TryParse(obj.ToString(), out result))
                return result;
            return _default;
        }
        public static decimal ToDecimal(this object obj, decimal _default = 0)
        {
            decimal result;
            if (obj == null)
                return _default;
            if (decimal.TryParse(obj.ToString(), out result))
                return result;
            return _default;
        }
        /// <summary>
        /// int.TryParse rejects fractions and out-of-range text, so "3.5" and "3000000000" both
        /// return _default.
        /// </summary>
        public static int ToInt(this object obj, int _default = 0)
        {
            int result;
            if (obj == null)
                return _default;
            if (int.TryParse(obj.ToString(), out result))
                return result;
            return _default;
        }
        public static string ToStringNew(this object obj)
        {
            return obj == null ? "" : obj.ToString();
        }
        public static string ToDateFormat(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd");
        }
        public static string ToDateTimeFormat(this DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public static DateTime GetStartTime(this DateTime dt)
        {
            // Drops the time of day, and the result's Kind is Unspecified whatever dt's Kind was.
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        }
        public static DateTime GetEndTime(this DateTime dt)
        {
            // This is the last whole second of the day, so a time such as 23:59:59.5 is later than
            // this value.
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
        }
        public static bool CheckIPValidate(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return false;
            // Empty entries are removed, so "1..2.3.4" still splits into four parts and passes.
            string[] strArray = str.Split(new string[1] { "." }, StringSplitOptions.RemoveEmptyEntries);
            if (strArray.Length != 4)
                return false;
            // A part that does not parse as an int becomes 0 in the first place and -1 in the
            // others, so the range checks below reject it.
            int firstValue = strArray[0].ToInt(0);
            int secondValue = strArray[1].ToInt(-1);
            int thirdValue = strArray[2].ToInt(-1);
            int forthValue = strArray[3].ToInt(-1);
            if (firstValue <= 0 || firstValue > 255)
                return false;
            if (secondValue < 0 || secondValue > 255)
                return false;
            if (thirdValue < 0 || thirdValue > 255)
                return false;
            if (forthValue < 0 || forthValue > 255)
                return false;
            return true;
        }
        public static string ByteToString(this byte[] bsArray)
        {
            string str = "";
            // Joins the decimal values with dashes, so {1, 0, 255} becomes "1-0-255" and an empty
            // array gives "".
            foreach (byte num in bsArray)
            {
                if (string.IsNullOrWhiteSpace(str))
                    str = num.ToString();
                else
                    str = str + "-" + num.ToString();
            }
            return str;
        }
        public static byte[] StructToBytes(this object structObj)
        {
            // The size is the marshaled layout size, which can differ from the managed size.
            int length = Marshal.SizeOf(structObj);
            IntPtr ptr = Marshal.AllocHGlobal(length);
            try
            {
                // The block is freshly allocated, so there is no old content to release, hence
                // false.
                Marshal.StructureToPtr(structObj, ptr, false);
                byte[] destination = new byte[length];
                Marshal.Copy(ptr, destination, 0, length);
                return destination;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
        public static object BytesToStruct(this byte[] bytes, Type strcutType)
        {
            int cb = Marshal.SizeOf(strcutType);
            IntPtr ptr = Marshal.AllocHGlobal(cb);
            try
            {
                // Copies exactly the marshaled size from the start of the array: a shorter array
                // makes Copy throw, and any extra trailing bytes are ignored.
                Marshal.Copy(bytes, 0, ptr, cb);
                return Marshal.PtrToStructure(ptr, strcutType);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
        public static Color? ToColor(this string _str)
        {
            if (string.IsNullOrWhiteSpace(_str))
                return null;
            string[] strArray = _str.Split(new string[3]
            {
                "/",
                "\\",
                ","
            }, StringSplitOptions.RemoveEmptyEntries);
            if (strArray.Length == 3)
            {
                int[] numArray = new int[3];
                int index = 0;
                for (int length = strArray.Length; index < length; ++index)
                    numArray[index] = (byte)strArray[index].ToInt(0);
                return Color.FromArgb(numArray[0], numArray[1], numArray[2]);
            }
            return null;
        }
        public static Point ToPoint(this string value)
        {
            Point point = Point.Empty;
            // Only "/" separates the parts, so "10/20" gives (10, 20), and any other part count
            // gives Point.Empty.
            string[] strArray = value.Split(new string[1] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            if (strArray.Length != 2)
                return point;
            point.X = strArray[0].ToInt(0);
            point.Y = strArray[1].ToInt(0);
            return point;
        }
        public static Rectangle ToRectangle(this string value)
        {
            Rectangle rectangle = Rectangle.Empty;
            // "1/2/30/40" gives X 1, Y 2, Width 30 and Height 40. Any part count other than four
            // gives Rectangle.Empty.
            string[] strArray = value.Split(new string[1] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            if (strArray.Length != 4)
                return rectangle;
            rectangle.X = strArray[0].ToInt(0);
            rectangle.Y = strArray[1].ToInt(0);
            rectangle.Width = strArray[2].ToInt(0);
            rectangle.Height = strArray[3].ToInt(0);
            return rectangle;
        }
        public static string ToPosTypeName(this object value)
        {
            string str;
            // Matching is exact and case-sensitive. ToStringNew turns null into "", which falls
            // through to "UnKnow". The three GB_ names lose their prefix, and the other known
            // names map to themselves.
            switch (value.ToStringNew())
            {
                case "Share":
                    str = "Share";
                    break;
                case "GB_Default":
                    str = "Default";
                    break;
                case "GB_Groups":
                    str = "Groups";
                    break;
                case "Auto":
                    str = "Auto";
                    break;
                case "Track":
                    str = "Track";
                    break;
                case "GB_Circle":
                    str = "Circle";
                    break;
                case "Preset":
                    str = "Preset";
                    break;
                default:
                    str = "UnKnow";
                    break;
            }
            return str;
        }
    }
}
