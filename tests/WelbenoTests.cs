/*
 * Tests the Welbeno helpers directly: RSA, AES and hashing in EncryptHelper, HTTP transfers in
 * HttpTransferData, the day log written by LogHelper, and the string, number, date, byte and
 * drawing conversions in PublicHelper and its extension methods. The RSA tests build the public
 * key text themselves with small DER helpers and decrypt with the same key pair. The HTTP tests
 * run against a local HttpListener and a hand-made proxy socket. Each instance has one listener,
 * served on a background thread that records every request so the assertions can check method,
 * path, header and body. The failure tests read back the log written in the Log folder beside the
 * test binaries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Welbeno;
using Xunit;

namespace Tests
{
    public class EncryptHelperTests
    {
        // SubjectPublicKeyInfo DER of an RSA public key, built here because .NET Framework 4.8
        // has no exporter for it.
        private static byte[] Der(byte tag, params byte[][] parts)
        {
            byte[] body = parts.SelectMany(p => p).ToArray();
            var length = new List<byte>();
            if (body.Length < 128)
                length.Add((byte)body.Length);
            else
            {
                byte[] n = Enumerable.Reverse(BitConverter.GetBytes(body.Length)).SkipWhile(b => b == 0).ToArray();
                length.Add((byte)(0x80 | n.Length));
                length.AddRange(n);
            }
            return new[] { tag }.Concat(length).Concat(body).ToArray();
        }

        private static byte[] Integer(byte[] value)
        {
            // A DER INTEGER is signed, so a value whose first byte has the top bit set gets a
            // leading zero byte to stay positive. A 2048-bit modulus always starts with that bit
            // set, so it always gets one.
            return Der(2, value[0] > 127 ? new byte[] { 0 }.Concat(value).ToArray() : value);
        }

        private static byte[] PublicKeyInfo(RSAParameters p)
        {
            // The algorithm identifier is a SEQUENCE holding an OBJECT IDENTIFIER (tag 6, nine
            // bytes) and a NULL (5, 0).
            byte[] algorithm = Der(0x30, new byte[] { 6, 9, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 1, 1, 1, 5, 0 });
            byte[] key = Der(0x30, Integer(p.Modulus), Integer(p.Exponent));
            // The key goes into a BIT STRING (tag 3) whose first byte, 0, says no bits are unused,
            // and it follows the algorithm inside the outer SEQUENCE.
            return Der(0x30, algorithm, Der(3, new byte[] { 0 }, key));
        }

        /// <summary>
        /// The key text is only the base64 body, without marker lines. Decrypt with false uses
        /// PKCS#1 v1.5 padding, so RSAEncry must encrypt the UTF-8 bytes with that padding for the
        /// round trip to succeed. RSAEntryFromByte takes the same base64 text as bytes.
        /// </summary>
        [Fact]
        public void RsaEncryptsWithBase64PublicKeyBody()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                string body = Convert.ToBase64String(PublicKeyInfo(rsa.ExportParameters(false)));
                byte[] cipher = EncryptHelper.RSAEncry("扫描 code 123", body);
                Assert.Equal("扫描 code 123", Encoding.UTF8.GetString(rsa.Decrypt(cipher, false)));

                cipher = EncryptHelper.RSAEntryFromByte("bytes", Encoding.UTF8.GetBytes(body));
                Assert.Equal("bytes", Encoding.UTF8.GetString(rsa.Decrypt(cipher, false)));
            }
        }

        [Fact]
        public void RsaRejectsWhatIsNotAKey()
        {
            // Not a DER SEQUENCE; and PEM marker lines, which are hidden strings here.
            Assert.ThrowsAny<Exception>(() => EncryptHelper.RSAEncry("x", Convert.ToBase64String(new byte[] { 2, 1, 0 })));
            Assert.Throws<FormatException>(() => EncryptHelper.RSAEncry("x", "-----BEGIN PUBLIC KEY-----\nAAAA\n-----END PUBLIC KEY-----"));
        }

        /// <summary>
        /// With a 16-character key, "hello 扫描" is 6 ASCII bytes plus two 3-byte UTF-8 characters,
        /// 12 bytes in all, padded to one 16-byte block; 16 bytes in base64 are 24 characters. Null
        /// and blank cipher text give an empty result without decrypting, and a different key
        /// throws a CryptographicException.
        /// </summary>
        [Fact]
        public void AesRoundTripAndBlankInput()
        {
            string key = "0123456789abcdef";
            string cipher = EncryptHelper.AESEncrypt("hello 扫描", key);
            Assert.Equal(24, cipher.Length);
            Assert.Equal("hello 扫描", EncryptHelper.AESDecrypt(cipher, key, true));
            Assert.Equal("", EncryptHelper.AESDecrypt(null, key));
            Assert.Equal("", EncryptHelper.AESDecrypt("  ", key));
            Assert.ThrowsAny<CryptographicException>(() => EncryptHelper.AESDecrypt(cipher, "fedcba9876543210"));
        }

        [Fact]
        public void HashesUseTheHiddenFormatForEachByte()
        {
            // The hex format string is hidden: with the empty-text stand-in each byte is written
            // in decimal.
            byte[] md5 = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("abc"));
            // The expected digest is every byte's decimal text concatenated with no separator.
            Assert.Equal(string.Concat(md5.Select(b => b.ToString())), EncryptHelper.Md5Hex("abc"));

            string file = Path.GetTempFileName();
            File.WriteAllText(file, "content");
            byte[] sha1 = SHA1.Create().ComputeHash(File.ReadAllBytes(file));
            // GetFileMD5 is compared with the SHA-1 of the file's bytes. After the file is
            // deleted, it returns an empty result rather than throwing.
            Assert.Equal(string.Concat(sha1.Select(b => b.ToString())), EncryptHelper.GetFileMD5(file));
            File.Delete(file);
            Assert.Equal("", EncryptHelper.GetFileMD5(file));
        }
    }

    /// <summary>
    /// Each instance starts its own HttpListener on a free loopback port and serves it from a
    /// background thread. The thread ends when Dispose closes the listener and GetContext throws.
    /// </summary>
    public class HttpTransferDataTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string url;
        private readonly List<string> seen = new List<string>();

        public HttpTransferDataTests()
        {
            int port = FreePort();
            url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binding port 0 lets the system choose an unused port, which is read and released at
        /// once. Tests then either listen on it or count on nothing listening there.
        /// </summary>
        internal static int FreePort()
        {
            var socket = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                try
                {
                    var request = context.Request;
                    string body = new StreamReader(request.InputStream).ReadToEnd();
                    // Each request is recorded as method, raw URL, X-Token header and body
                    // separated by spaces, under a lock on the shared list.
                    lock (seen) seen.Add(request.HttpMethod + " " + request.RawUrl + " " + request.Headers["X-Token"] + " " + body);
                    // /file answers 5000 bytes counting from 0 to 255 and wrapping, because
                    // casting i to byte keeps its low 8 bits (256 becomes 0). Any other path
                    // echoes the body after "answer:".
                    byte[] answer = request.RawUrl.EndsWith("/file")
                        ? Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray()
                        : Encoding.UTF8.GetBytes("answer:" + body);
                    // /slow sends its first byte chunked and flushed, then waits three seconds
                    // before sending the rest, so a client with a shorter timeout fails after the
                    // response has started.
                    if (request.RawUrl.EndsWith("/slow"))
                    {
                        context.Response.SendChunked = true;
                        context.Response.OutputStream.Write(answer, 0, 1);
                        context.Response.OutputStream.Flush();
                        Thread.Sleep(3000);
                    }
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The listener closed while answering.
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        [Fact]
        public void GetAndPostReachTheServer()
        {
            // A GET has an empty body, so the echo is the prefix alone. The POST's X-Token header
            // must reach the server, as the recorded line shows.
            var http = new HttpTransferData();
            Assert.Equal("answer:", http.HttpGetRaw(url + "get"));
            string answer = http.HttpPostRaw(url + "post", "{\"a\":1}", new Dictionary<string, string> { { "X-Token", "t1" } });
            Assert.Equal("answer:{\"a\":1}", answer);
            Assert.Contains("POST /post t1 {\"a\":1}", seen);
        }

        [Fact]
        public void ProxyIsUsedManualBeforeAutomatic()
        {
            var http = new HttpTransferData();
            Assert.Equal("", http.ProxUrlPort);
            // The automatic proxy is stored as an http URL built from host and port. A manual
            // proxy set afterwards takes its place for as long as it is set.
            http.SetAutoProxy("127.0.0.1", 1);
            Assert.Equal("http://127.0.0.1:1", http.ProxUrlPort);
            // The proxy is a socket of this test: a host that does not exist is still reached.
            var proxy = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            int port = ((IPEndPoint)proxy.LocalEndpoint).Port;
            string requestLine = null;
            // The proxy thread reads the request line, skips the headers up to the blank line, and
            // answers with one fixed HTTP/1.0 response of 7 bytes. Errors after Stop are
            // swallowed.
            var thread = new Thread(() =>
            {
                try
                {
                    using (var client = proxy.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream);
                        requestLine = reader.ReadLine();
                        while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 7\r\n\r\nproxied");
                        stream.Write(answer, 0, answer.Length);
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true };
            thread.Start();
            http.SetProxy("127.0.0.1", port);
            Assert.Equal("http://127.0.0.1:" + port, http.ProxUrlPort);
            // The .invalid host never resolves, so the reply can only come through the proxy,
            // whose request line carries the absolute URL.
            Assert.Equal("proxied", http.HttpGetRaw("http://scanner.invalid/viaproxy"));
            Assert.StartsWith("GET http://scanner.invalid/viaproxy", requestLine);
            proxy.Stop();
            // A blank host clears the manual proxy, so the automatic one is reported again.
            http.SetProxy(" ", 0);
            Assert.Equal("http://127.0.0.1:1", http.ProxUrlPort);
        }

        [Fact]
        public void DownloadsLandWithCallbacks()
        {
            var http = new HttpTransferData();
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string target = Path.Combine(dir, "sub", "a.bin");
            // DownFile creates the missing sub folders of the target path, and the file must hold
            // exactly the 5000 bytes.
            Assert.True(http.DownFile(url + "file", target));
            Assert.Equal(5000, File.ReadAllBytes(target).Length);
            Assert.Equal(Enumerable.Range(0, 5000).Select(i => (byte)i), File.ReadAllBytes(target));

            var done = new ManualResetEvent(false);
            long progress = 0;
            bool ok = false;
            string state = null;
            string asyncTarget = Path.Combine(dir, "b.bin");
            // DownFileAsync returns at once. The progress callback stores the bytes received, and
            // the completion callback gets the result, the target path as state and an error text,
            // then releases the wait.
            Assert.True(http.DownFileAsync(url + "file", asyncTarget, e => progress = e.BytesReceived, (r, s, err) => { ok = r; state = s; done.Set(); }));
            Assert.True(done.WaitOne(30000));
            Assert.True(ok);
            Assert.Equal(asyncTarget, state);
            Assert.True(progress > 0);
            Assert.Equal(5000, new FileInfo(asyncTarget).Length);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FailuresTakeTheErrorPathAndAreLogged()
        {
            var http = new HttpTransferData();
            // A port from FreePort that nothing listens on makes every call take its failure path.
            string closed = "http://127.0.0.1:" + FreePort() + "/";
            string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            Assert.False(http.DownFile(closed + "down", target));
            Assert.Equal("", http.HttpGetRaw(closed + "get"));
            Assert.Equal("", http.HttpPostRaw(closed + "post", "x"));

            var done = new ManualResetEvent(false);
            string error = null;
            // The asynchronous download still returns true for starting; the failure comes through
            // the completion callback, whose error text contains a "|".
            Assert.True(http.DownFileAsync(closed + "async", target, null, (r, s, err) => { error = r ? null : err; done.Set(); }));
            Assert.True(done.WaitOne(30000));
            Assert.Contains("|", error);

            string log = LogTests.TodayLog();
            // Each method logs its failure with the URL at its own level: FATAL for DownFile, INFO
            // for HttpGetRaw and ERROR for HttpPostRaw.
            Assert.Contains("[FATAL] HttpDown url:" + closed + "down", log);
            Assert.Contains("[INFO] HttpGetRaw url:" + closed + "get", log);
            Assert.Contains("[ERROR] HttpPostRaw url:" + closed + "post", log);

            // A Timeout of 500, set before the call, ends the slow GET during the server's
            // three-second pause, so it returns an empty result.
            http.Timeout = 500;
            Assert.Equal("", http.HttpGetRaw(url + "slow"));
        }
    }

    public class LogTests
    {
        /// <summary>
        /// Reads today's log file from the Log folder beside the test binaries, or returns nothing
        /// if the file does not exist yet.
        /// </summary>
        internal static string TodayLog()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        [Fact]
        public void ErrorEntryHasLevelMessageAndException()
        {
            // A fresh GUID marks this run's entries, because every test and run shares the day's
            // log.
            string marker = Guid.NewGuid().ToString("N");
            LogHelper.Log.Error("failed " + marker, new InvalidOperationException("boom " + marker));
            LogHelper.Log.Info("info " + marker, null);
            string log = TodayLog();
            Assert.Contains("[ERROR] failed " + marker, log);
            Assert.Contains("System.InvalidOperationException: boom " + marker, log);
            Assert.Contains("[INFO] info " + marker, log);
        }
    }

    public class WelbenoHelperTests
    {
        [Fact]
        public void RandomCharsComeFromTheAlphabet()
        {
            // Two 200-character draws matching by chance is negligible, so the inequality shows
            // the characters vary. A negative length throws ArgumentOutOfRangeException.
            string text = PublicHelper.GetRandomChar(200);
            Assert.Equal(200, text.Length);
            Assert.All(text, c => Assert.True(char.IsLetterOrDigit(c) && c < 128));
            Assert.NotEqual(text, PublicHelper.GetRandomChar(200));
            Assert.Equal("", PublicHelper.GetRandomChar(0));
            Assert.Throws<ArgumentOutOfRangeException>(() => PublicHelper.GetRandomChar(-1));
        }

        [Fact]
        public void NumbersFallBackToTheirDefaults()
        {
            // A failed conversion falls back to the default it is given, or else to a fixed one: 0
            // for decimal but double.MinValue for double. Null objects convert like bad text.
            Assert.Equal(12, "12".ToInt());
            Assert.Equal(7, "x".ToInt(7));
            Assert.Equal(7, ((object)null).ToInt(7));
            Assert.Equal(2.5m, "2.5".ToDecimal());
            Assert.Equal(0m, "x".ToDecimal());
            Assert.Equal(double.MinValue, "x".ToDouble());
            Assert.Equal(-3.0, (-3).ToDouble());
            Assert.Equal("", ((object)null).ToStringNew());
        }

        [Fact]
        public void DatesAndDayBounds()
        {
            // Dates are padded to two digits and times use the 24-hour clock. The day start is
            // midnight, and the day end is 23:59:59 with the milliseconds dropped.
            var t = new DateTime(2024, 2, 29, 13, 5, 9, 123);
            Assert.Equal("2024-02-29", t.ToDateFormat());
            Assert.Equal("2024-02-29 13:05:09", t.ToDateTimeFormat());
            Assert.Equal(new DateTime(2024, 2, 29), t.GetStartTime());
            Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 59), t.GetEndTime());
        }

        [Theory]
        [InlineData("192.168.0.1", true)]
        [InlineData("1.0.0.0", true)]
        [InlineData("0.1.1.1", false)]
        [InlineData("256.1.1.1", false)]
        [InlineData("1.1.1.256", false)]
        [InlineData("1.1.1", false)]
        [InlineData("1..1.1.1", true)]
        [InlineData("192.168.abc.1", false)]
        [InlineData(" ", false)]
        public void IpAddressRules(string ip, bool valid)
        {
            // A first part of 0 and any part of 256 are refused, as are three parts, letters and
            // blank text.
            Assert.Equal(valid, ip.CheckIPValidate());
        }

        /// <summary>
        /// Pack 1 removes padding, so the struct is 4 + 2 + 1 = 7 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct Sample
        {
            public int A;
            public short B;
            public byte C;
        }

        [Fact]
        public void BytesAndStructs()
        {
            // Bytes are written in decimal and joined by dashes, and an empty array gives empty
            // text.
            Assert.Equal("0-1-255", new byte[] { 0, 1, 255 }.ByteToString());
            Assert.Equal("", new byte[0].ByteToString());
            byte[] bytes = new Sample { A = 0x01020304, B = -2, C = 9 }.StructToBytes();
            // Fields are laid out little-endian in order: 0x01020304 as 04 03 02 01, -2 as FE FF,
            // then 9. Reading back needs at least 7 bytes, so a 3-byte array throws.
            Assert.Equal(new byte[] { 4, 3, 2, 1, 0xFE, 0xFF, 9 }, bytes);
            var back = (Sample)bytes.BytesToStruct(typeof(Sample));
            Assert.Equal(0x01020304, back.A);
            Assert.Equal(-2, back.B);
            Assert.Equal(9, back.C);
            Assert.ThrowsAny<Exception>(() => new byte[3].BytesToStruct(typeof(Sample)));
        }

        [Fact]
        public void ColorsPointsAndRectangles()
        {
            // Slash, backslash and comma all separate parts. Each channel keeps its low 8 bits, so
            // 300 becomes 44 and -1 becomes 255, and fewer than three parts or blank text give
            // null. Points need exactly two parts and rectangles four, otherwise the result is the
            // empty value.
            Assert.Equal(Color.FromArgb(10, 20, 30), "10/20\\30".ToColor());
            Assert.Equal(Color.FromArgb(44, 0, 255), "300,0,-1".ToColor());
            Assert.Null("1,2".ToColor());
            Assert.Null(" ".ToColor());
            Assert.Equal(new Point(3, -4), "3/-4".ToPoint());
            Assert.Equal(Point.Empty, "3/4/5".ToPoint());
            Assert.Equal(new Rectangle(1, 2, 3, 4), "1/2/3/4".ToRectangle());
            Assert.Equal(Rectangle.Empty, "1/2/3".ToRectangle());
        }

        [Theory]
        [InlineData("GB_Default", "Default")]
        [InlineData("GB_Circle", "Circle")]
        [InlineData("Share", "Share")]
        [InlineData(null, "UnKnow")]
        [InlineData("other", "UnKnow")]
        public void PosTypeNames(string code, string name)
        {
            // The GB_ prefix is dropped from known codes, Share is kept as it is, and null or
            // unknown codes give UnKnow.
            Assert.Equal(name, ((object)code).ToPosTypeName());
        }
    }
}
