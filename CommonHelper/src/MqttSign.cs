/*
 * Builds MQTT connection credentials from a product key, device name and device secret. calculate
 * sets Username, Password and Clientid together, and Password is an HMAC-SHA256 hex digest of a
 * signing string keyed by the device secret. The properties stay null until a call returns true.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace CommonHelper {
    //使用阿里云的要求计算mqtt的物联网链接使用的验证的参数
    public class MqttSign {
    public string Username {
      get;
      private set;
    }
    public string Password {
      get;
      private set;
    }
    public string Clientid {
      get;
      private set;
    }
    /// <summary>
    /// 计算mqtt需要的参数
    /// </summary>
    /// <param name="productKey">mqtt的参数secret，产品唯一标识符</param>
    /// <param name="deviceName">mqtt的参数设备名称</param>
    /// <param name="deviceSecret">mqtt参数的第二个参数，设备4元组中的一元</param>
    /// <returns>成功或失败</returns>
    public bool calculate(string productKey, string deviceName, string deviceSecret) {
      if (productKey is null) {
        return false;
      }
      if (deviceName is null) {
        return false;
      }
      if (deviceSecret is null) {
        return false;
      }
      Username = deviceName + "&" + productKey;

      var date = DateTime.UtcNow;

      // Milliseconds since the Unix epoch; the same string is used in both the signed source and
      // Clientid, so the two must come from this one value.
      var ts = date.Subtract((new DateTime(1970, 1, 1))).TotalMilliseconds;
      long lTimestamp = Convert.ToInt64(ts);
      string strTimestamp = lTimestamp.ToString();
      // Field names and values are joined with no separators: productKey "p1", deviceName "d1" and
      // timestamp "123" give "clientIdp1.d1deviceNamed1productKeyp1timestamp123".
      string lPwdSource = "clientId" + productKey + "." + deviceName + "deviceName" + deviceName + "productKey" + productKey + "timestamp" + strTimestamp;
      Password = hmacSha256(lPwdSource, deviceSecret);

      // With the same inputs this gives "p1.d1|123|", ending in a pipe.
      Clientid = String.Concat(productKey, ".", deviceName, "|", strTimestamp, "|");
      return true;
    }
    /// <summary>
    /// 加密计算
    /// </summary>
    /// <param name="plainText">加密铭文</param>
    /// <param name="key">加密钥匙</param>
    /// <returns>加密结果</returns>
    public static string hmacSha256(string plainText, string key)
    {
      var encoding_default = new UTF8Encoding();
      byte[] data = encoding_default.GetBytes(plainText);
      byte[] keys = encoding_default.GetBytes(key);
      using var hmac = new HMACSHA256(keys);
      byte[] bytes = hmac.ComputeHash(data);
      string enHexStr = System.BitConverter.ToString(bytes);
      // BitConverter writes uppercase byte pairs joined by dashes, so removing them leaves 64
      // uppercase hex characters for the 32-byte hash.
      return enHexStr.Replace("-", "");

    }
  }
}
