/*
 * Reduces a trimmed string to its ASCII digits and '.' characters, keeping their order.
 */
using System;

namespace CommonHelper.SingleClass
{
    public class CharDeal
    {
        /// <summary>
        /// 过滤字符串中的任何非数字的字符,根据设定情况处理
        /// </summary>
        /// <param name="text">需要计算的字符串</param>
        /// <returns>字符串格式下的数字</returns>
        public static string OnlyNumber(string text)
        {
            // A null text throws here.
            text = text.Trim();
            int i = 0;
            string result = "";
            while (i < text.Length)
            {
                // Anything but 0-9 or '.' is skipped, so "-3.2" gives "3.2", " 12a.5b " gives
                // "12.5", and several dots are all kept.
                if (text[i] != '.' && text[i] != '0' && text[i] != '1' && text[i] != '2' && text[i] != '3' && text[i] != '4' && text[i] != '5' && text[i] != '6' && text[i] != '7' && text[i] != '8' && text[i] != '9')
                {
                    i++;
                    continue;
                }
                result = result + text[i].ToString();
                i++;
            }
            // Returns "" if no digit or dot is found.
            return result;
        }
    }
}
