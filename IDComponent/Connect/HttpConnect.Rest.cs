using System;
using System.IO;
using System.Net;
using System.Threading;

namespace IDComponent.Connect
{
    /// <summary>
    /// The GUI's calls: the REST listing calls of the cloud, whose reply lines are raised one by
    /// one through AuthListOutputReceived, and the proxy probe.
    /// </summary>
    public partial class HttpConnect
    {
        public delegate void AuthListOutputHandler(string authlist);
        public event AuthListOutputHandler AuthListOutputReceived;

        /// <summary>Set for calls made while signing in automatically.</summary>
        public bool IsAutoLogin { get; set; }

        /// <summary>"1" skips the proxy probe before signing in.</summary>
        public string AvoidProxy { get; set; } = "0";

        /// <summary>The page fetched to check that the proxy lets the program out.</summary>
        public string ProxyCheckUrl { get; set; } = "www.backupservice.example";

        /// <summary>
        /// Posts parameters to server + path and raises AuthListOutputReceived for each line of
        /// the reply, until the token is cancelled. True when the server answered 200.
        /// </summary>
        public bool ExecuteRESTAPI(string server, string path, string parameters, bool proxy, string profileName, CancellationToken token)
        {
            try
            {
                HttpStatusCode status;
                string output = Send(BuildUrl(server, path), "POST", parameters, "application/x-www-form-urlencoded", proxy, out status);
                using (StringReader reader = new StringReader(output))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (token.IsCancellationRequested)
                            return false;
                        if (line.Trim().Length > 0)
                            AuthListOutputReceived?.Invoke(line.Trim());
                    }
                }
                return status == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("ExecuteRESTAPI: " + ex.Message);
                return false;
            }
        }

        /// <summary>Sends body to scheme + server + path (scheme is used when server has none). True on 200.</summary>
        public bool HttpPost(string server, string path, string body, bool proxy, string scheme, string method, out string output, string contentType, bool readReply)
        {
            output = string.Empty;
            try
            {
                HttpStatusCode status;
                string url = (server.Contains("://") ? server : scheme + server) + path;
                string reply = Send(url, string.IsNullOrEmpty(method) ? "POST" : method.ToUpperInvariant(), body, contentType, proxy, out status);
                if (readReply)
                    output = reply;
                return status == HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                output = ex.Message;
                return false;
            }
        }
    }
}
