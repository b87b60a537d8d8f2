/*
 * Sends one database read or write to the management server as an HTTPS POST and turns the reply
 * into a DBResult. PostHttpCall lets HttpConnect send the request with the proxy setting from
 * Util, then Base64-decodes the response text.
 */
using System;
using System.IO;
using IDComponent.Connect;
using IDComponent.Utility;
using Newtonsoft.Json;
using System.Reflection;

namespace RemoteManagement.RemoteManageUtil
{
    class DBHttpCall
    {
        /// <summary>
        /// Shared by every PostHttpCall on this object, so each call overwrites and returns the
        /// same DBResult instance.
        /// </summary>
        private DBResult dbResult;
        public DBHttpCall()
        {
            dbResult = new DBResult();
        }

        public DBResult PostHttpCall(string serverip, string portno, string dbpath, bool read, string request)
        {
            string sResponse = string.Empty;
            try
            {
                Util objUtilGlobal = new Util(Util.GetLocalPath(), Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                HttpConnect objHttp = new HttpConnect(Util.GetLocalPath(), Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                // The port is always 443, and read picks the sub path over push. Status is true
                // only when HttpWebManagePost returns 0.
                dbResult.Status = objHttp.HttpWebManagePost(serverip + ":443", "/" + WebManageConstants.EVSNOTIFY_REST + "/" + (read ? "sub" : "push") + "?", "endpoint=" + dbpath + "&data=" + request, objUtilGlobal.GetProxyStatus(), "POST", ref sResponse) == 0 ? true : false;

                if (!String.IsNullOrEmpty(sResponse))
                {
                    sResponse = Util.ConvertFromBase64(sResponse);
                    // An authentication-failure text is replaced by the string 4009, the same
                    // value DBReadWrite checks before it asks for a new token.
                    if (sResponse.ToLowerInvariant().Contains("user authentication failed"))
                    {
                        dbResult.Data = "4009";
                    }
                    else
                    {
                        dbResult.Data = sResponse;
                    }
                }
                else
                {
                    dbResult.Data = string.Empty;
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("PostHttpCall: " + ex.Message);
                dbResult.Status = false;
                dbResult.Data = null;
            }
            return dbResult;
        }
    }
}
