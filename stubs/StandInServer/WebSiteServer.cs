// Stand-in for the product's web site as the tray reaches it: the account web-link server (the
// tray posts the stored login and an op_type; the site answers SUCCESS:<token> and the tray opens
// the account page with that token) and the support mail gateway that takes error reports.
//   /app/weblinks            (uid, pwd, op_type) -> SUCCESS:<token> for the account, else invalid login;
//                            op_type=notification -> SUCCESS:<the notice set>, none unless set
//   /standin/web/notice?text= sets the account's notice (empty: none)
//   /cgi-bin/Notify_unicode  (POST EMAIL, SUBJECT, CONTENT, user_email) -> ok
//   /standin/web/dump        the web-link calls and mails taken, as JSON
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class WebSiteServer
    {
        private static readonly object sync = new object();
        private static readonly JArray webLinks = new JArray();
        private static readonly JArray mails = new JArray();
        private static int tokens;
        private static string notice = string.Empty;

        public static void AddRoutes()
        {
            Program.Routes["/app/weblinks"] = WebLink;
            Program.Routes["/cgi-bin/Notify_unicode"] = Mail;
            Program.Routes["/standin/web/notice"] = r =>
            {
                lock (sync)
                    notice = r.Args["text"] ?? string.Empty;
                return "ok";
            };
            Program.Routes["/standin/web/dump"] = r =>
            {
                lock (sync)
                    return new JObject { { "weblinks", webLinks }, { "mails", mails } }.ToString(Formatting.None);
            };
        }

        private static string WebLink(Request request)
        {
            bool valid = request.Args["uid"] == Program.User && request.Args["pwd"] == Program.Password;
            lock (sync)
            {
                webLinks.Add(new JObject { { "uid", request.Args["uid"] }, { "op_type", request.Args["op_type"] }, { "rsync", request.Args["rsync"] }, { "valid", valid } });
                if (valid && request.Args["op_type"] == "notification")
                    return "SUCCESS:" + notice;
            }
            return valid ? "SUCCESS:tok" + Interlocked.Increment(ref tokens) : "invalid login";
        }

        private static string Mail(Request request)
        {
            lock (sync)
                mails.Add(new JObject { { "to", request.Args["EMAIL"] }, { "subject", request.Args["SUBJECT"] }, { "content", request.Args["CONTENT"] }, { "from", request.Args["user_email"] } });
            return "ok";
        }
    }
}
