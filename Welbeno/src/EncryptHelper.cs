using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using LogHelper;

namespace Welbeno
{
    /// <summary>
    /// 加密辅助助手类
    /// </summary>
    public class EncryptHelper
    {
        public static byte[] RSAEncry(string str, string _pemContent)
        {
            #region 初始化RSA公钥

            var rsaParams = ExtractRsaParamsFromPemPublicKey(_pemContent);
            using var rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(rsaParams);

            #endregion

            byte[] bs = rsa.Encrypt(Encoding.UTF8.GetBytes(str), false);

            return bs;
        }

        public static byte[] RSAEntryFromByte(string str, byte[] bs)
        {
            string _pemContent = Encoding.UTF8.GetString(bs);

            return RSAEncry(str, _pemContent);
        }

        private static RSAParameters ExtractRsaParamsFromPemPublicKey(string pemContent)
        {
            RSAParameters rsaParams = default(RSAParameters);
            byte[] der = DecodePemContent(pemContent);
            if (der[0] != 48)
            {
                throw new Exception(string.Format(GetResourceText(330), der[0].ToString(GetResourceText(370))));
            }

            int index = 1;
            ReadLength(der, ref index);
            index = index + 1 + 16;
            ReadLength(der, ref index);
            index = index + 1 + 2;
            ReadLength(der, ref index);
            index++;

            rsaParams.Modulus = ReadIntegerBytes(der, ref index);
            rsaParams.Exponent = ReadIntegerBytes(der, ref index);
            return rsaParams;
        }

        private static int ReadLength(byte[] data, ref int index)
        {
            int length = data[index];
            if (length == 0)
            {
                throw new ArgumentOutOfRangeException(GetResourceText(378), GetResourceText(394));
            }
            if (length < 128)
            {
                return length;
            }

            length &= 127;
            int value = 0;
            for (int shift = length - 1; shift >= 0; shift--)
            {
                index = index + 1;
                value += data[index] << shift * 8;
            }
            return value;
        }

        //需要using System.Linq;
        private static byte[] ReadIntegerBytes(byte[] data, ref int index)
        {
            ByteRange range = new ByteRange();
            if (data[index] != 2)
            {
                throw new Exception(GetResourceText(550));
            }

            index = index + 1;
            int length = ReadLength(data, ref index);

            #region 每个区间的开始 - 结束位置
            range.StartIndex = index + 1;
            range.EndIndex = range.StartIndex + length - 1;
            #endregion

            index = range.StartIndex;
            while (data[index] == 0)
            {
                index = index + 1;
            }
            if (data[index] > 127)
            {
                range.StartIndex = index;
            }

            byte[] bytes = data.Where(range.IsInRange).ToArray();
            index = range.EndIndex + 1;
            return bytes;
        }

        private static byte[] DecodePemContent(string pemContent)
        {
            string label = GetResourceText(442);
            string header = string.Format(GetResourceText(466), label);
            string footer = string.Format(GetResourceText(512), label);

            int start = pemContent.IndexOf(header) + header.Length;
            int end = pemContent.IndexOf(footer, start);

            string base64 = pemContent;
            if (end > 0 && start > 0 && end - start > 0)
            {
                base64 = pemContent.Substring(start, end - start);
            }
            return Convert.FromBase64String(base64);
        }

        /// <summary>
        /// 普通解密方法
        /// </summary>
        /// <param name="str">解密内容</param>	
        /// <param name="key">密钥</param>
        /// <param name="LogHttpPostRaw">是否在 log 中输出最终明文</param>
        /// <returns></returns>        
        public static string AESDecrypt(string str, string key, bool LogHttpPostRaw = false)
        {
            byte[] keyArray = null, toEncryptArray = null;
            RijndaelManaged rDel = null;
            string result;

            if (string.IsNullOrWhiteSpace(str))
            {
                return "";
            }

            keyArray = Encoding.UTF8.GetBytes(key);
            toEncryptArray = Convert.FromBase64String(str);
            rDel = new RijndaelManaged();
            try
            {
                rDel.Key = keyArray;
                rDel.Mode = CipherMode.ECB;
                rDel.Padding = PaddingMode.PKCS7;
                ICryptoTransform cTransform = rDel.CreateDecryptor();
                try
                {
                    byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                    result = Encoding.UTF8.GetString(resultArray);
                    if (LogHttpPostRaw)
                    {
                        LogHelper.Log.Info(GetResourceText(278) + result, null);
                    }
                    return result;
                }
                finally
                {
                    if (cTransform != null)
                    {
                        cTransform.Dispose();
                    }
                }
            }
            finally
            {
                if (rDel != null)
                {
                    rDel.Dispose();
                }
            }
        }

        /// <summary>
        /// C#实现加密数据
        /// </summary>
        /// <param name="str">要加密的字符串</param>
        /// <returns></returns>
        public static string AESEncrypt(string str, string key)
        {
            byte[] keyArray = null, toEncryptArray = null;
            RijndaelManaged rDel = null;

            keyArray = Encoding.UTF8.GetBytes(key);
            toEncryptArray = Encoding.UTF8.GetBytes(str);
            rDel = new RijndaelManaged();
            try
            {
                rDel.Key = keyArray;
                rDel.Mode = CipherMode.ECB;
                rDel.Padding = PaddingMode.PKCS7;
                ICryptoTransform cTransform = rDel.CreateEncryptor();
                try
                {
                    byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                    return Convert.ToBase64String(resultArray, 0, resultArray.Length);
                }
                finally
                {
                    if (cTransform != null)
                    {
                        cTransform.Dispose();
                    }
                }
            }
            finally
            {
                if (rDel != null)
                {
                    rDel.Dispose();
                }
            }
        }

        /// <summary>
        /// MD5 加密方法
        /// </summary>
        /// <param name="data">加密字符</param>
        /// <returns>加密后字符</returns>
        public static string Md5Hex(string data)
        {
            using var md5 = new MD5CryptoServiceProvider();
            byte[] hashMd5 = md5.ComputeHash(Encoding.UTF8.GetBytes(data));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hashMd5.Length; i++)
            {
                byte num = hashMd5[i];
                builder.Append(num.ToString(GetResourceText(370)).ToLower());
            }
            return builder.ToString();
        }

        public static string GetFileMD5(string filePath)
        {
            string result;
            try
            {
                if (File.Exists(filePath))
                {
                    using var sha1 = SHA1.Create();
                    byte[] hash = sha1.ComputeHash(File.ReadAllBytes(filePath));
                    string text = "";
                    for (int i = 0; i < hash.Length; i++)
                    {
                        byte item = hash[i];
                        text = text + item.ToString(GetResourceText(370));
                    }
                    result = text;
                }
                else
                {
                    result = "";
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Fatal(GetResourceText(588), exception);
                result = "";
            }
            return result;
        }

        private static string GetResourceText(int id)
        {
            return (string)StringResources.ResourceStrings.KSJlZehap(id);
        }

        private sealed class ByteRange
        {
            public int StartIndex;
            public int EndIndex;

            internal bool IsInRange(byte key, int index)
            {
                return index >= StartIndex & index <= EndIndex;
            }
        }
    }
}
