/*
 * Performs HTTP(S) file downloads, both blocking and event-driven, and raw GET and POST requests
 * that return the response body as text. Each public call reads the proxy choice once from
 * ProxUrlPort, where a manual proxy set by SetProxy wins over one set by SetAutoProxy. Each call
 * also installs CheckValidationResult as the process-wide certificate callback before sending.
 * Failures are caught and logged, and the caller gets false or an empty string instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;


namespace Welbeno
{
    public class HttpTransferData
    {
        #region 属性

        /// <summary>
        /// Milliseconds. Applied only as ReadWriteTimeout by HttpPostRaw and HttpGetRaw, so the
        /// default allows 10 seconds per read or write; downloads use their own fixed values.
        /// </summary>
        private int _Timeout = 10000;
        public int Timeout
        {
            get { return _Timeout; }
            set { _Timeout = value; }
        }

        private string _ProxyURL;
        public string ProxyURL
        {
            get
            {
                return _ProxyURL;
            }
            private set
            {
                _ProxyURL = value;
            }
        }

        /// <summary>
        /// Fallback proxy in the same form, used by ProxUrlPort only when ProxyURL is blank; it can
        /// be changed only through SetAutoProxy.
        /// </summary>
        private string _AutoProxyURL;
        public string AutoProxyURL
        {
            get
            {
                return _AutoProxyURL;
            }
            private set
            {
                _AutoProxyURL = value;
            }
        }
        #endregion

        #region 方法
        public void SetProxy(string ip, int port)
        {
            if (string.IsNullOrWhiteSpace(ip))
            {
                ProxyURL = "";
            }
            else
            {
                ProxyURL = "http://" + ip + ":" + port.ToString();
            }
        }

        /// <summary>
        /// Same construction as SetProxy, but fills the fallback slot, so it takes effect only
        /// while no manual proxy is set.
        /// </summary>
        public void SetAutoProxy(string ip, int port)
        {
            if (string.IsNullOrWhiteSpace(ip))
            {
                AutoProxyURL = "";
            }
            else
            {
                AutoProxyURL = "http://" + ip + ":" + port.ToString();
            }
        }

        /// <summary>
        /// Chooses the proxy: ProxyURL if it is non-blank, else AutoProxyURL if non-blank, else "".
        /// An empty result makes every request method leave the request's default proxy untouched.
        /// </summary>
        public string ProxUrlPort
        {
            get
            {
                if (!(string.IsNullOrWhiteSpace(ProxyURL)))
                {
                    return ProxyURL;
                }
                else
                {
                    if (!(string.IsNullOrWhiteSpace(AutoProxyURL)))
                    {
                        return AutoProxyURL;
                    }
                    return "";
                }
            }
        }

        /// <summary>
        /// Accepts a server certificate only when the SSL policy check found no errors at all, e.g.
        /// a name mismatch or an untrusted chain makes the connection fail.
        /// </summary>
        private bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }


        /// <summary>
        /// Http(s)下载文件
        /// </summary>
        /// <param name="url">下载文件地址</param>
        /// <param name="savePath">文件存放地址，包含文件名</param>
        /// <returns></returns>
        public bool DownFile(string url, string savePath)
        {
            // Read once so the log line in the catch block shows the proxy that was actually used.
            string proxyUrlPort = ProxUrlPort;
            try
            {
                // ServicePointManager holds this callback globally, so it also applies to other
                // requests in the same process.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                if (!new FileInfo(savePath).Directory.Exists)
                {
                    new FileInfo(savePath).Directory.Create();
                }
                // The stream below opens in Append mode, so an existing file must be removed first
                // or the new bytes would be added after its old content.
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }

                int BufferSize = 1024;
                byte[] buffer = new byte[BufferSize];
                int size = 0;
                int currentLength = 0;

                using (FileStream sfs = new FileStream(savePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    HttpWebRequest hr = WebRequest.Create(url) as HttpWebRequest;
                    // Fixed 100-second limit for getting the response, independent of the Timeout
                    // property.
                    hr.Timeout = 100000;

                    if (!string.IsNullOrWhiteSpace(proxyUrlPort))
                    {
                        hr.Proxy = new WebProxy(proxyUrlPort);
                    }

                    // GetResponse throws on error status codes and network failures; the catch
                    // turns that into a false result, and the file left behind may be empty.
                    using (HttpWebResponse sr = hr.GetResponse() as HttpWebResponse)
                    {
                        using (Stream remoteStream = sr.GetResponseStream())
                        {
                            currentLength = 0;
                            size = remoteStream.Read(buffer, 0, buffer.Length);
                            remoteStream.ReadTimeout = 100000;
                            // Copies 1024-byte chunks until Read returns 0, which marks the end of
                            // the response body.
                            while (size > 0)
                            {
                                currentLength += size;
                                sfs.Write(buffer, 0, size);
                                size = remoteStream.Read(buffer, 0, buffer.Length);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {

                // Logged at Fatal level with the URL and proxy.
                LogHelper.Log.Fatal("HttpDown url:" + url + " proxUrlPort:" + proxyUrlPort + " ,", ex);
                return false;
            }
        }

        /// <summary>
        /// http下载文件异步 添加回调
        /// </summary>
        /// <param name="url">下载文件地址</param>
        /// <param name="savePath">文件存放地址，包含文件名</param>
        /// <param name="DownloadProgressChanged">下载进度回调委托</param>
        /// <param name="DownloadFileCompleted">下载完成回调委托</param>
        /// <returns></returns>
        public bool DownFileAsync(string url, string savePath, Action<System.Net.DownloadProgressChangedEventArgs> DownloadProgressChanged, Action<bool, string, string> DownloadFileCompleted)
        {
            // As in DownFile, captured for the log line on failure.
            string proxyUrlPort = ProxUrlPort;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                FileInfo fileInfo = new FileInfo(savePath);
                DirectoryInfo directoryInfo = fileInfo.Directory;
                if (!(directoryInfo.Exists))
                {
                    // The directory is created here, and an existing file is not deleted
                    // beforehand.
                    directoryInfo.Create();             //创建文件目录
                }
                using (WebClient client = new WebClient())
                {

                    if (!string.IsNullOrWhiteSpace(proxyUrlPort))
                    {
                        client.Proxy = new WebProxy(proxyUrlPort);
                    }

                    // Turns the completion event into (success, userState, errorMessage).
                    // userState is the savePath passed as the third argument of DownloadFileAsync.
                    // On error the message text and stack trace are joined with "|".
                    client.DownloadFileCompleted += (s, e) =>                                                   //下载完成回调
                    {
                        string userState = e.UserState as string;
                        bool downResult = true;
                        string errorMessage = "";
                        if (e.Error != null)
                        {
                            downResult = false;
                            errorMessage = e.Error.Message + "|" + e.Error.StackTrace;
                        }

                        if (DownloadFileCompleted != null)
                        {
                            DownloadFileCompleted(downResult, userState, errorMessage);
                        }
                    };

                    // Passes the progress event through unchanged; a null callback means progress
                    // is ignored.
                    client.DownloadProgressChanged += (s, e) =>//下载进度变化回调
                    {
                        if (DownloadProgressChanged != null)
                        {
                            DownloadProgressChanged(e);
                        }
                    };

                    // Only starts the transfer, so the true returned below means the download
                    // began, not that it finished; the real outcome arrives through
                    // DownloadFileCompleted.
                    client.DownloadFileAsync(new Uri(url), fileInfo.FullName, savePath);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log.Fatal("HttpDownAsync url:" + url + " proxUrlPort:" + proxyUrlPort + " ,", ex);
            }
            // Reached only after an exception while preparing or starting the download.
            return false;
        }

        /// <summary>
        /// http 通过post发送至url
        /// </summary>
        /// <param name="url">post地址</param>
        /// <param name="data">发送数据</param>
        /// <returns></returns>
        public string HttpPostRaw(string url, string data, Dictionary<string, string> dcHeader = null, bool RecordLog = true)
        {
            // Stays empty unless a response is read, so callers cannot tell a failure from an
            // empty body.
            string result = "";
            string proxyUrlPort = ProxUrlPort;

            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.KeepAlive = false;
                request.ContentType = "application/json";
                // Read and write operations on the streams are limited by the Timeout property,
                // while the overall request keeps the library default.
                request.ReadWriteTimeout = Timeout;

                if (!string.IsNullOrWhiteSpace(proxyUrlPort))
                {
                    request.Proxy = new WebProxy(proxyUrlPort);
                }

                // Extra headers are added one by one; a header the request type reserves for its
                // own properties makes Add throw, which ends in the catch block returning "".
                if (dcHeader != null)
                {
                    foreach (KeyValuePair<string, string> item in dcHeader)
                    {
                        request.Headers.Add(item.Key, item.Value);
                    }
                }

                using (Stream stream = request.GetRequestStream())
                {
                    // The body is always sent as UTF-8 under the fixed JSON content type.
                    byte[] postData = Encoding.UTF8.GetBytes(data);
                    stream.Write(postData, 0, postData.Length);
                    stream.Flush();
                    using (HttpWebResponse response =  (HttpWebResponse)request.GetResponse())
                    {
                        using (StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            result = streamReader.ReadToEnd();
                        }
                    }
                    // The full response body is logged at Info level whether or not RecordLog is
                    // set.
                    LogHelper.Log.Info("http post result " + result, null);
                    return result;
                }
            }
            catch (Exception ex)
            {
                // RecordLog only chooses the log level for failures: Error when true, Info when
                // false.
                if (RecordLog)
                {
                    LogHelper.Log.Error("HttpPostRaw url:" + url + " proxUrlPort:" + proxyUrlPort + "  ", ex);
                }
                else
                {
                    LogHelper.Log.Info("HttpPostRaw url:" + url + " proxUrlPort:" + proxyUrlPort + "  ", ex);
                }

                return "";
            }
            finally
            {
            }
        }

        /// <summary>
        ///  http 通过get访问url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string HttpGetRaw(string url)
        {
            // Captured before the try block so the catch block can log it.
            string proxyUrlPort = ProxUrlPort;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                HttpWebRequest hr = (HttpWebRequest)WebRequest.Create(url);
                // The verb is set as the lowercase string "get".
                hr.Method = "get";
                hr.KeepAlive = false;
                hr.ContentType = "application/json";
                // As in HttpPostRaw, the Timeout property limits stream reads and writes.
                hr.ReadWriteTimeout = this.Timeout;
                if (!string.IsNullOrWhiteSpace(proxyUrlPort))
                {
                    hr.Proxy = new WebProxy(proxyUrlPort);
                }
                string result = "";

                using (HttpWebResponse sr = (HttpWebResponse)hr.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(sr.GetResponseStream(), Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();
                    }
                }
                // The response body is logged in full before being returned.
                LogHelper.Log.Info("HttpGetRaw " + result,null);
                return result;

            }
            catch (Exception ex)
            {
                // GET failures are logged only at Info level, unlike the POST and download
                // methods.
                LogHelper.Log.Info("HttpGetRaw url:" + url + " proxUrlPort:" + proxyUrlPort + "  ", ex);
            }
            finally
            {
            }
            // Reached only after a caught exception, giving the same empty string a successful
            // empty response would give.
            return "";
        }

        #endregion


    }
}
