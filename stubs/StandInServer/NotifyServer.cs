// Stand-in for the remote-management servers: the notify server's HTTP pub/sub API (old plain
// form /sub, /push, /clear, /cdpush, /cbpush, /websock, /websockr and the new hashed form
// /jskjclya), its DB websocket (/ws/evsnotifydb/<b64url user>/[prop/]), its live websocket
// (/ws/evsnotify/<b64url user>/) and the token server (/app/gettoken, /app/getadmintoken).
// It also plays the web console's side through /standin/* routes, and /standin/dump shows all
// it holds as JSON.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IDComponent.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public static class NotifyServer
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private static readonly Dictionary<string, Queue<string>> queues = new Dictionary<string, Queue<string>>();
        private static readonly JArray pushes = new JArray();
        private static readonly JArray registrations = new JArray();
        private static readonly JArray wsReceived = new JArray();
        private static readonly JObject db = new JObject();
        private static readonly List<WebSocketSession> liveSessions = new List<WebSocketSession>();
        private static readonly Dictionary<string, HashSet<string>> consoles = new Dictionary<string, HashSet<string>>();
        private static int tokensIssued;
        private static int failAuth;

        // The new API: command ids and hashed argument names, as the client's WebManageConstants has them.
        private static readonly Dictionary<string, string> commands = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            { "7c17b74a", "cname" }, { "c2f96738", "pname" }, { "39c08e3a", "hname" }, { "17e52710", "aname" }, { "575c23a5", "nname" },
            { "uiop", "st" }, { "7a36226d", "seq" }, { "16e1d5f3", "ver" }, { "8758c69c", "mid" }, { "870a8a4e", "type" },
            { "0e76bef0", "ps" }, { "a914d97f", "cl" }, { "bea1ed03", "con" }, { "730c560e", "content" }, { "1a29f78d", "dc" }, { "cc9fe8ff", "ptv" }
        };
        private static readonly string[] encryptedNames = { "cname", "pname", "hname", "aname", "nname", "mid" };

        public static void AddRoutes()
        {
            AddCommands("sub", "0299c40a", "30f2e0dc", "0d0e9b99", "c25f681c", "1cb9507c");
            AddCommands("push", "a03262dd", "bb252e62", "d9097d87", "68c58ddf", "059d7271");
            AddCommands("clear", "9f98b117", "0c4ef7ed", "b68ef7cd", "c4df551b", "e784621b");
            AddCommands("websock", "37d20745", "e6557388", "607f840f", "6b94d97e", "ffab19c6");
            AddCommands("websockr", "868cf509", "8de216e2", "ece09029", "884d05b8", "40695fea");
            AddCommands("cdpush", "b91a5fa7", "0fb5c12c", "65638d73", "ab51f0f7", "dade6bc8");

            foreach (string op in new[] { "sub", "push", "clear", "cdpush", "cbpush", "websock", "websockr" })
            {
                string name = op;
                Program.Routes["/" + name] = r => PubSub(name, r.Args["cname"], r, false);
            }
            Program.Routes["/jskjclya"] = NewApi;
            Program.Routes["/app/gettoken"] = Token;
            Program.Routes["/app/getadmintoken"] = Token;
            Program.WebSocketRoutes["/ws/evsnotifydb/"] = DBSession;
            Program.WebSocketRoutes["/ws/evsnotify/"] = LiveSession;

            // The console's side and the inspection of what the client sent.
            Program.Routes["/standin/dump"] = r => Dump();
            Program.Routes["/standin/failauth"] = r => { Interlocked.Exchange(ref failAuth, int.Parse(r.Args["n"])); return "ok"; };
            Program.Routes["/standin/queue"] = r => { lock (sync) Queue(r.Args["key"]).Enqueue(r.Args["content"]); return "ok"; };
            Program.Routes["/standin/db/set"] = DBSet;
            Program.Routes["/standin/ws/console"] = ConsoleChanged;
            Program.Routes["/standin/ws/send"] = r => { Broadcast(r.Args["user"], JObject.Parse(r.Args["msg"]), null); return "ok"; };
            Program.Routes["/standin/ws/close"] = r => { foreach (WebSocketSession s in Sessions(r.Args["user"])) s.Close(int.Parse(r.Args["code"]), r.Args["reason"]); return "ok"; };
        }

        private static void AddCommands(string op, params string[] ids)
        {
            foreach (string id in ids)
                commands[id] = op;
        }

        private static bool AuthFails(string token)
        {
            if (string.IsNullOrEmpty(token))
                return true;
            int left = failAuth;
            while (left > 0)
            {
                if (Interlocked.CompareExchange(ref failAuth, left - 1, left) == left)
                    return true;
                left = failAuth;
            }
            return false;
        }

        private static Queue<string> Queue(string key)
        {
            Queue<string> queue;
            if (!queues.TryGetValue(key, out queue))
                queues[key] = queue = new Queue<string>();
            return queue;
        }

        #region pub/sub
        private static string NewApi(Request request)
        {
            Request plain = new Request { Method = request.Method, Path = request.Path, Headers = request.Headers };
            foreach (string key in request.Args.AllKeys)
            {
                if (key == null || key == "886d569a")
                    continue;
                string name = names.ContainsKey(key) ? names[key] : key;
                string value = request.Args[key];
                if (encryptedNames.Contains(name) && Util.DecryptContent(value).Length > 0)
                    value = Util.DecryptContent(value);
                plain.Args[name] = value;
            }
            string op;
            if (!commands.TryGetValue(request.Args["886d569a"] ?? string.Empty, out op))
                return Reply(true, "00000000", "00000000");
            return PubSub(op, plain.Args["cname"], plain, true);
        }

        /// <summary>{type, content}: with the new API the keys are hashed and the codes numeric.</summary>
        private static string Reply(bool newApi, string type, object content)
        {
            JObject reply = new JObject();
            reply[newApi ? "870a8a4e" : "type"] = type;
            reply[newApi ? "730c560e" : "content"] = content is JToken ? (JToken)content : new JValue(content);
            return reply.ToString(Formatting.None);
        }

        private static string Content(bool newApi, string value)
        {
            if (value == null)
                return Reply(newApi, newApi ? "4008" : "noop", newApi ? "4008" : "noop");
            JToken json = null;
            try { json = value.TrimStart().StartsWith("{") ? JObject.Parse(value) : null; } catch (Exception) { }
            return Reply(newApi, newApi ? "cff2ca4a" : "ok", json != null ? json : (object)value);
        }

        private static string PubSub(string op, string cname, Request request, bool newApi)
        {
            if (AuthFails(request.Args["st"]))
                return Reply(newApi, newApi ? "4001" : "user authentication failed", newApi ? "4001" : "user authentication failed");
            string ps = request.Args["ps"];
            lock (sync)
            {
                switch (op)
                {
                    case "sub":
                        if (!string.IsNullOrEmpty(ps))
                            return Content(newApi, values.ContainsKey(cname) ? values[cname] : null);
                        return Content(newApi, Queue(cname).Count > 0 ? Queue(cname).Dequeue() : null);
                    case "websock":
                        return Content(newApi, Queue("websock:" + cname).Count > 0 ? Queue("websock:" + cname).Dequeue() : null);
                    case "push":
                    case "websockr":
                        string key = op == "websockr" ? "websockr:" + cname : cname;
                        pushes.Add(new JObject { { "cname", key }, { "content", request.Args["content"] } });
                        if (op == "push" && !string.IsNullOrEmpty(ps))
                            values[key] = request.Args["content"];
                        else
                            Queue(key).Enqueue(request.Args["content"]);
                        return Reply(newApi, newApi ? "cff2ca4a" : "ok", newApi ? "f7f3b865" : "content stored");
                    case "clear":
                        values.Remove(cname);
                        queues.Remove(cname);
                        return Reply(newApi, newApi ? "cff2ca4a" : "ok", "ok");
                    case "cdpush":
                        JObject registration = new JObject();
                        foreach (string k in request.Args.AllKeys.Where(k => k != null && k != "st"))
                            registration[k] = request.Args[k];
                        registrations.Add(registration);
                        return Reply(newApi, newApi ? "cff2ca4a" : "ok", "registered");
                    default:
                        return CbPush(cname, request, newApi);
                }
            }
        }

        /// <summary>Adds a device (adoption) entry to, or with rm=1 removes a browser or device entry from, the JSON of the channel.</summary>
        private static string CbPush(string cname, Request request, bool newApi)
        {
            JObject channel = values.ContainsKey(cname) ? JObject.Parse(values[cname]) : new JObject { { "browser", new JArray() }, { "device", new JArray() } };
            if (request.Args["rm"] == "1")
            {
                foreach (string list in new[] { "browser", "device" })
                {
                    JArray entries = channel[list] as JArray ?? new JArray();
                    foreach (JToken entry in entries.ToList())
                        if ((request.Args["bid"] != null && (string)entry["bid"] == request.Args["bid"]) || (request.Args["did"] != null && (string)entry["did"] == request.Args["did"]))
                            entry.Remove();
                }
            }
            else
            {
                if (channel["device"] == null)
                    channel["device"] = new JArray();
                ((JArray)channel["device"]).Add(new JObject { { "did", request.Args["did"] }, { "mid", request.Args["mid"] }, { "pname", request.Args["pname"] }, { "dtime", request.Args["dtime"] } });
            }
            values[cname] = channel.ToString(Formatting.None);
            return Reply(newApi, newApi ? "cff2ca4a" : "ok", "ok");
        }
        #endregion

        /// <summary>Token server: the account the stand-in was started with gets the current time, scrambled as the client expects.</summary>
        private static string Token(Request request)
        {
            if (request.Args["uid"] != Program.User || request.Args["pwd"] != Program.Password)
                return "invalid login";
            Interlocked.Increment(ref tokensIssued);
            string digits = Util.DatetimeToLong(DateTime.UtcNow).ToString().PadRight(16, '0');
            string token = string.Empty;
            for (int i = 0; i < 16; i += 4)
                token += digits.Substring(i + 2, 2) + digits.Substring(i, 2);
            return new JObject { { "token", token } }.ToString(Formatting.None);
        }

        #region DB websocket
        private static void DBSession(WebSocketSession session)
        {
            string st;
            session.Request.Headers.TryGetValue("st", out st);
            if (AuthFails(st))
            {
                session.Close(4009, "user authentication failed");
                return;
            }
            string[] path = session.Request.Path.Substring("/ws/evsnotifydb/".Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string store = Util.ConvertFromBase64(path[0]) + (path.Length > 1 && path[1] == "prop" ? "/prop" : string.Empty);
            session.Send(Util.ConvertToBase64(new JObject { { "channeltype", "timeout" }, { "content", 10 } }.ToString(Formatting.None)));
            string message;
            while ((message = session.Receive()) != null)
            {
                JObject request = JObject.Parse(Util.ConvertFromBase64(message));
                lock (sync)
                    request["content"] = DBRequest(store, request);
                session.Send(Util.ConvertToBase64(request.ToString(Formatting.None)));
            }
        }

        private static JArray Rows(string store, string table, JObject request)
        {
            string path = store + "|" + table + "|" + request["mid"] + "|" + request["pname"];
            if (db[path] == null)
                db[path] = new JArray();
            return (JArray)db[path];
        }

        private static readonly string[] tables = { "userinformation", "backupset", "scheduler", "settings", "logs", "config" };

        private static JToken DBRequest(string store, JObject request)
        {
            string table = (string)request["table"];
            string channeltype = (string)request["channeltype"];
            if (channeltype == "read")
            {
                if (table != "all")
                    return Rows(store, table, request).DeepClone();
                JObject all = new JObject();
                foreach (string t in tables)
                    all[t] = Rows(store, t, request).DeepClone();
                return all;
            }
            JArray rows = Rows(store, table == "all" ? "config" : table, request);
            JArray content = request["content"] as JArray ?? new JArray();
            if (channeltype == "delete")
            {
                foreach (JObject remove in content.OfType<JObject>())
                    foreach (JObject row in rows.OfType<JObject>().ToList())
                        if (remove.Properties().All(p => JToken.DeepEquals(row[p.Name], p.Value)))
                            row.Remove();
            }
            else if (table == "userinformation")
            {
                if (rows.Count == 0)
                    rows.Add(new JObject { { "cname", request["cname"] }, { "pname", request["pname"] }, { "mid", request["mid"] }, { "dk", "" }, { "blc", "" } });
                foreach (JObject row in content.OfType<JObject>())
                    ((JObject)rows[0]).Merge(row);
            }
            else if (table == "backupset")
            {
                foreach (JObject row in content.OfType<JObject>())
                {
                    foreach (JToken old in rows.Where(o => (string)o["bkpsetname"] == (string)row["bkpsetname"]).ToList())
                        old.Remove();
                    rows.Add(row);
                }
            }
            else
            {
                rows.RemoveAll();
                foreach (JToken row in content)
                    rows.Add(row);
            }
            return "ok";
        }

        /// <summary>The console changes a machine's row: /standin/db/set?user=&amp;table=&amp;mid=&amp;pname=&amp;field=value...</summary>
        private static string DBSet(Request request)
        {
            lock (sync)
            {
                JArray rows = Rows(request.Args["user"], request.Args["table"], new JObject { { "mid", request.Args["mid"] }, { "pname", request.Args["pname"] } });
                if (rows.Count == 0)
                    rows.Add(new JObject());
                foreach (string key in request.Args.AllKeys.Where(k => k != "user" && k != "table"))
                    rows[0][key] = request.Args[key];
            }
            return "ok";
        }
        #endregion

        #region live websocket
        private static IEnumerable<WebSocketSession> Sessions(string user)
        {
            lock (sync)
                return liveSessions.Where(s => Util.ConvertFromBase64(s.Request.Path.Substring("/ws/evsnotify/".Length).Trim('/')) == user).ToList();
        }

        private static void Broadcast(string user, JObject message, WebSocketSession except)
        {
            foreach (WebSocketSession s in Sessions(user).Where(s => s != except))
                s.Send(Util.ConvertToBase64(message.ToString(Formatting.None)));
        }

        private static void LiveSession(WebSocketSession session)
        {
            string st;
            session.Request.Headers.TryGetValue("st", out st);
            if (AuthFails(st))
            {
                session.Close(4009, "user authentication failed");
                return;
            }
            string user = Util.ConvertFromBase64(session.Request.Path.Substring("/ws/evsnotify/".Length).Trim('/'));
            lock (sync)
                liveSessions.Add(session);
            try
            {
                JArray list = new JArray();
                lock (sync)
                    if (consoles.ContainsKey(user))
                        foreach (string bid in consoles[user])
                            list.Add(new JObject { { "path", bid }, { "gid", "gid_web" } });
                session.Send(Util.ConvertToBase64(new JObject { { "channeltype", "timeout" }, { "content", 10 } }.ToString(Formatting.None)));
                session.Send(Util.ConvertToBase64(new JObject { { "channeltype", "list" }, { "content", list } }.ToString(Formatting.None)));
                string message;
                while ((message = session.Receive()) != null)
                {
                    JObject received = JObject.Parse(Util.ConvertFromBase64(message));
                    received["mid"] = session.Request.Headers.ContainsKey("mid") ? session.Request.Headers["mid"] : string.Empty;
                    lock (sync)
                        wsReceived.Add(received);
                    // An adoption message goes on to the other computers of the account.
                    if ((string)received["channeltype"] == "adoption")
                        Broadcast(user, new JObject { { "channeltype", "adoption" }, { "content", received["content"] } }, session);
                }
            }
            finally
            {
                lock (sync)
                    liveSessions.Remove(session);
            }
        }

        /// <summary>A console comes or goes: /standin/ws/console?user=&amp;bid=&amp;state=connected|closed</summary>
        private static string ConsoleChanged(Request request)
        {
            string user = request.Args["user"], bid = request.Args["bid"], state = request.Args["state"];
            lock (sync)
            {
                if (!consoles.ContainsKey(user))
                    consoles[user] = new HashSet<string>();
                if (state == "connected")
                    consoles[user].Add(bid);
                else
                    consoles[user].Remove(bid);
            }
            Broadcast(user, new JObject { { "channeltype", state }, { "content", new JArray(new JObject { { "path", bid }, { "gid", "gid_web" } }) } }, null);
            return "ok";
        }
        #endregion

        private static string Dump()
        {
            lock (sync)
            {
                JObject queued = new JObject();
                foreach (KeyValuePair<string, Queue<string>> q in queues)
                    queued[q.Key] = new JArray(q.Value.ToArray());
                return new JObject
                {
                    { "values", JObject.FromObject(values) }, { "queues", queued }, { "pushes", pushes }, { "registrations", registrations },
                    { "db", db }, { "wsReceived", wsReceived }, { "liveSessions", liveSessions.Count }, { "tokensIssued", tokensIssued }
                }.ToString(Formatting.None);
            }
        }
    }
}
