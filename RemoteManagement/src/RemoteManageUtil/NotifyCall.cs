using System;
using System.Web;
using IDComponent.Connect;
using IDComponent.Utility;

namespace RemoteManagement.RemoteManageUtil
{
    /// <summary>
    /// One call of the notify server's pub/sub API, in the old plain form (/sub?cname=...) or the
    /// new one (/jskjclya?886d569a=&lt;command&gt;&amp;&lt;hashed names&gt;=&lt;encrypted values&gt;), as
    /// RemoteUtil.RunOldAPI says. Content is always sent encrypted.
    /// </summary>
    internal static class NotifyCall
    {
        public const string SUB = "sub", PUSH = "push", WEBSOCK = "websock", WEBSOCKR = "websockr";

        /// <summary>Sends op on channel cname; extraArgs are further "&amp;name=value" pairs. Returns the reply text.</summary>
        public static string Call(HttpConnect httpcall, Util objUtil, string serverIPPort, string op, string cname, string content, string extraArgs, string token)
        {
            string outdata = string.Empty;
            string contentArg = content == null ? string.Empty : "&" + WebManageConstants.CONTENT + "=" + Util.EncryptContent(content);
            if (RemoteUtil.RunOldAPI)
            {
                string oldop = op == SUB ? WebManageConstants.OLDSUB : op == PUSH ? WebManageConstants.OLDPUSH : op == WEBSOCK ? WebManageConstants.OLDWEBSOCK : WebManageConstants.OLDWEBSOCKR;
                httpcall.HttpWebManagePost(serverIPPort, "/" + oldop,
                    "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(cname) + contentArg + extraArgs + "&st=" + token
                    , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref outdata);
            }
            else
            {
                string[] command = op == SUB ? WebManageConstants.SUB : op == PUSH ? WebManageConstants.PUSH : op == WEBSOCK ? WebManageConstants.WEBSOCK : WebManageConstants.WEBSOCKR;
                httpcall.HttpWebManagePost(serverIPPort, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(command)
                    + "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(cname) + contentArg + extraArgs + "&" + WebManageConstants.CON + "=1&" + WebManageConstants.ST + "=" + token
                    , string.Empty, objUtil.GetProxyStatus(), "GET", ref outdata);
            }
            return outdata;
        }

        /// <summary>The decrypted content of a reply that carries one; empty for NOOP, auth failure or no reply.</summary>
        public static string Content(string reply)
        {
            string type = Util.GetJsonAttribValue(WebManageConstants.TYPE, reply);
            if (string.IsNullOrEmpty(type) || type == WebManageConstants.NOOP || IsAuthFailed(reply) || type == WebManageConstants.RESET)
                return string.Empty;
            return Util.DecryptContent(Util.GetJsonAttribValue(WebManageConstants.CONTENT, reply));
        }

        public static bool IsAuthFailed(string reply)
        {
            return Util.GetJsonAttribValue(WebManageConstants.TYPE, reply) == WebManageConstants.USER_AUTHENTICATION_FAILED;
        }
    }
}
