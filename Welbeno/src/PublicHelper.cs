/*
 * Builds a random string of the requested length from a 62-character pool of ASCII letters and
 * digits, choosing each character with cryptographic random bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Welbeno
{
    public class PublicHelper
    {
        /// <summary>
        /// Returns an empty string when lengthCount is zero.
        /// </summary>
        public static string GetRandomChar(int lengthCount)
        {
            //lengthCount 为获取字符串的长度
            List<char> charList = new List<char>();
            string resultStr = "";

            //小写a-z  97   z  122
            int lower = 97;
            while ((lower <= 122))
            {
                charList.Add((char)lower);
                lower += 1;
            }

            //大写A-Z 65   Z   90
            int upper = 65;
            while (upper <= 90)
            {
                charList.Add((char)upper);
                upper += 1;
            }

            // Digits 0-9 complete the pool, so indexes 0-25 are lowercase, 26-51 uppercase and
            // 52-61 digits.
            int digit = 48;
            while (digit <= 57)
            {
                charList.Add((char)digit);
                digit += 1;
            }

            using (System.Security.Cryptography.RNGCryptoServiceProvider rd = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                int lengthCountInt = lengthCount;
                while ((lengthCountInt > 0))
                {
                    rd.GetBytes(buffer);
                    // Four random bytes become an unsigned integer reduced modulo 62; for example
                    // 125 gives index 1, which is 'b'.
                    int Index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)charList.Count);
                    resultStr = resultStr + charList[Index];
                    lengthCountInt = lengthCountInt - 1;
                }
            }

            // A negative lengthCount skips the loop and makes PadLeft throw
            // ArgumentOutOfRangeException.
            resultStr = resultStr.PadLeft(lengthCount, '0');
            return resultStr;
        }
    }
}
