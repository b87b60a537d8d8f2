using System;
using System.IO;
using System.Net;
using System.Text;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.Connect
{
    /// <summary>
    /// HTTP(S) calls to the product's web servers. A server given without a scheme is reached
    /// over https; with proxy set, the proxy of the [Proxy] section of the app INI is used.
    /// </summary>
    public partial class HttpConnect
    {
        private const int TIMEOUT_MS = 60000;

        private string m_appPath = string.Empty;
        private string m_exePath = string.Empty;
        private Util objUtil;

        public HttpConnect(string appPath, string exePath)
        {
            m_appPath = appPath ?? string.Empty;
            m_exePath = exePath ?? string.Empty;
            objUtil = new Util(m_appPath, m_exePath);
        }

        /// <summary>
        /// Calls the notify server at hostPort. GET appends args to the URL; POST sends them,
        /// without a leading '?', as a form body. Returns 0 when the server answered 200, the HTTP
        /// status code for another answer and -1 when no answer came; response holds the body.
        /// </summary>
        public int HttpWebManagePost(string hostPort, string path, string args, bool proxy, string method, ref string response)
        {
            try
            {
                bool isPost = string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase);
                string url = BuildUrl(hostPort, path) + (isPost ? string.Empty : args);
                HttpStatusCode status;
                response = Send(url, isPost ? "POST" : "GET", isPost ? (args ?? string.Empty).TrimStart('?') : null, "application/x-www-form-urlencoded", proxy, out status);
                return status == HttpStatusCode.OK ? 0 : (int)status;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("HttpWebManagePost: " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Sends body to server + path with the given method and content type. True when the
        /// server answered 200; output holds the body of any answer.
        /// </summary>
        public bool ExecutePost(string server, string path, string body, bool proxy, string method, out string output, string contentType)
        {
            output = string.Empty;
            try
            {
                HttpStatusCode status;
                output = Send(BuildUrl(MapHost(server), path), string.IsNullOrEmpty(method) ? "POST" : method.ToUpperInvariant(), body, contentType, proxy, out status);
                return status == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("ExecutePost: " + ex.Message);
                return false;
            }
        }

        private static string BuildUrl(string server, string path)
        {
            return (server.Contains("://") ? server : "https://" + server) + path;
        }

        private string Send(string url, string method, string body, string contentType, bool proxy, out HttpStatusCode status)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = TIMEOUT_MS;
            request.ReadWriteTimeout = TIMEOUT_MS;
            request.KeepAlive = false;
            if (proxy)
            {
                string proxyName = string.Empty, proxyPort = string.Empty;
                string dir = m_appPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\";
                objUtil.ReadUserProfile(dir, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), "Proxy", "ProxyName", ref proxyName);
                objUtil.ReadUserProfile(dir, ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), "Proxy", "ProxyPort", ref proxyPort);
                request.Proxy = new WebProxy(proxyName, int.Parse(proxyPort));
            }
            if (body != null && method != "GET")
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                request.ContentType = contentType;
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                response = ex.Response as HttpWebResponse;
                if (response == null)
                    throw;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                status = response.StatusCode;
                return reader.ReadToEnd();
            }
        }
    }
}
