// Stand-in for the account and cloud web calls of the WPF GUI (TalmeLin): sign-in (/evs/validateAccount),
// private-key setup (/evs/configureAccount) and the device buckets (/evs/createBucket,
// /evs/adoptBucket). It answers from the account the server was started with; the account's
// key starts unset, and its computers are those created here. Replies are one element whose
// message attribute is SUCCESS or ERROR (with desc).
using System;
using System.Collections.Generic;
using System.Security;

namespace StandInServer
{
    public static class AccountServer
    {
        private static readonly object sync = new object();
        private static readonly List<Dictionary<string, string>> devices = new List<Dictionary<string, string>>();
        private static string keyStatus = "not set";
        private static string keyType = string.Empty;

        public static void AddRoutes()
        {
            Program.Routes["/evs/validateAccount"] = ValidateAccount;
            Program.Routes["/evs/configureAccount"] = ConfigureAccount;
            Program.Routes["/evs/createBucket"] = r => Bucket(r, false);
            Program.Routes["/evs/adoptBucket"] = r => Bucket(r, true);
        }

        private static bool SignedIn(Request r)
        {
            return r.Args["uid"] == Program.User && r.Args["pwd"] == Program.Password;
        }

        private static string Error(string desc)
        {
            return "<tree message=\"ERROR\" desc=\"" + SecurityElement.Escape(desc) + "\"/>";
        }

        private static string ValidateAccount(Request r)
        {
            if (!SignedIn(r))
                return Error("MSG_EVS_LOGIN_ERR_INVALID_PWD");
            string host;
            r.Headers.TryGetValue("Host", out host);
            lock (sync)
            {
                return "<tree message=\"SUCCESS\" desc=\"\" quotaserver=\"http://" + host + "\" webport=\"\" accstatus=\"A\" accblocked=\"n\" datacenter=\"\" plan=\"Unpaid\" tquota=\"10737418240\" keystatus=\"" +
                    keyStatus + "\" keytype=\"" + keyType + "\" subacc=\"false\" subacc_enc_flag=\"n\" dedup=\"on\"/>";
            }
        }

        private static string ConfigureAccount(Request r)
        {
            if (!SignedIn(r))
                return Error("invalid username or password");
            lock (sync)
            {
                if (keyStatus == "set")
                    return Error("Your account is already configured");
                if (r.Args["enctype"] == "private" && (r.Args["pvtkey"] ?? string.Empty).Length < 4)
                    return Error("private encryption key should have minimum 4 characters");
                keyStatus = "set";
                keyType = r.Args["enctype"] == "private" ? "private" : "default";
                return "<tree message=\"SUCCESS\" desc=\"Account configured\"/>";
            }
        }

        private static string Bucket(Request r, bool adopt)
        {
            if (!SignedIn(r))
                return Error("invalid username or password");
            string nick = r.Args["nick_name"] ?? string.Empty;
            lock (sync)
            {
                Dictionary<string, string> device = null;
                if (adopt)
                    device = devices.Find(d => d["device_id"] == r.Args["device_id"]);
                else if (devices.Exists(d => string.Equals(d["nick_name"], nick, StringComparison.OrdinalIgnoreCase)))
                    return Error("A computer with this name already exists");
                if (device == null)
                {
                    device = new Dictionary<string, string>();
                    device["device_id"] = adopt && !string.IsNullOrEmpty(r.Args["device_id"]) ? r.Args["device_id"] : (devices.Count + 1).ToString("D6");
                    device["server_root"] = "root" + device["device_id"];
                    device["bucket_ctime"] = DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss");
                    devices.Add(device);
                }
                device["nick_name"] = nick;
                device["os"] = r.Args["os"] ?? string.Empty;
                return "<item message=\"SUCCESS\" device_id=\"" + device["device_id"] + "\" server_root=\"" + device["server_root"] + "\" nick_name=\"" + SecurityElement.Escape(nick) +
                    "\" os=\"" + SecurityElement.Escape(device["os"]) + "\" bucket_ctime=\"" + device["bucket_ctime"] + "\" ip=\"127.0.0.1\" loc=\"NA\" uid=\"" + device["device_id"] + "\"/>";
            }
        }
    }
}
