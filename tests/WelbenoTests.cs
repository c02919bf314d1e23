using Welbeno;
using Xunit;

namespace Tests
{
    public class WelbenoTests
    {
        [Fact]
        public void AesRoundTrip()
        {
            string key = "0123456789abcdef";
            string cipher = EncryptHelper.AESEncrypt("hello 扫描", key);
            Assert.NotEqual("hello 扫描", cipher);
            Assert.Equal("hello 扫描", EncryptHelper.AESDecrypt(cipher, key));
        }
    }
}
