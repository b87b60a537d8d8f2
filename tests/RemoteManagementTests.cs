using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using IDComponent.AppResource;
using IDComponent.Utility;
using Newtonsoft.Json.Linq;
using RemoteManagement.Channels;
using RemoteManagement.RemoteManageUtil;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the stand-in server (stubs/StandInServer) on a free port for the class, trusts its
    /// certificate and points the token server resource (TomcatServerName) at it.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public const string USER = "alice", PASSWORD = "s3cret";
        public readonly int Port;
        private readonly Process process;
        /// <summary>
        /// The resource file beside the ResourceDictionary assembly is edited for the run. Its text
        /// is restored by Dispose.
        /// </summary>
        private readonly string resourceFile = Path.Combine(Path.GetDirectoryName(typeof(ResourceDictionary).Assembly.Location), ResourceDictionary.RESOURCEFILE);
        private readonly string resourceText;

        public StandInFixture()
        {
            // xunit runs the tests in an AppDomain with no entry assembly, which the library reads
            // (WebManageConstants, DBReadWrite) as a program has one; running an exe's Main here
            // (the stand-in's, which without arguments only prints its usage) gives the domain one.
            if (System.Reflection.Assembly.GetEntryAssembly() == null)
                AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(TestPaths.BinDir, "StandInServer.exe"));
            Port = TestPaths.FreePort();
            // The arguments are the port, the user and the password. Output is redirected so the
            // start line can be read.
            process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.BinDir, "StandInServer.exe") + "\" " + Port + " " + USER + " " + PASSWORD) { UseShellExecute = false, RedirectStandardOutput = true });
            if (!process.StandardOutput.ReadLine().StartsWith("listening"))
                throw new InvalidOperationException("stand-in did not start");
            process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
            // The original text is read before Setup appends to it, so Dispose can restore it
            // exactly.
            resourceText = File.ReadAllText(resourceFile);
            try
            {
                Setup();
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        private void Setup()
        {
            byte[] standinCert = new X509Certificate2(Path.Combine(TestPaths.BinDir, "standin.crt")).RawData;
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) => cert.GetRawCertData().SequenceEqual(standinCert);
            File.WriteAllText(resourceFile, resourceText + Environment.NewLine + "TomcatServerName=127.0.0.1:" + Port + Environment.NewLine);
            ResourceDictionary.Resources.LoadResources(1);
            // As CloudManagement sets them when EnableHttps is on (its default).
            RemoteUtil.UseHttps = true;
            RemoteUtil.RunOldAPI = true;
            WebManageConstants.ConvertToOldAPI();
        }

        public string Get(string pathAndQuery)
        {
            using (WebClient client = new WebClient())
                return client.DownloadString("https://127.0.0.1:" + Port + pathAndQuery);
        }

        public JObject Dump()
        {
            return JObject.Parse(Get("/standin/dump"));
        }

        public void Dispose()
        {
            // Kill may throw if the process has already ended; that is ignored so the restore
            // below still runs.
            try { process.Kill(); } catch (Exception) { }
            process.Dispose();
            File.WriteAllText(resourceFile, resourceText);
            // Resources are reloaded after the file is restored, so later code sees the original
            // server entry.
            ResourceDictionary.Resources.LoadResources(1);
            ServicePointManager.ServerCertificateValidationCallback = null;
        }
    }

    public class RemoteManagementTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture standIn;

        public RemoteManagementTests(StandInFixture standIn)
        {
            this.standIn = standIn;
        }

        /// <summary>
        /// Checks the condition every 100 ms, without pumping messages, and returns false once more
        /// than the timeout (six seconds by default) has passed.
        /// </summary>
        private static bool Until(Func<bool> condition, int timeoutMs = 6000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>The channel parameters as CloudManagement.GetChannelParams builds them, with the stand-in's port.</summary>
        private ChannelParams Params(string profile, bool isWebSock)
        {
            // The app path ends in a backslash. The user's password file goes under
            // IBCOMMON\alice, written in Unicode.
            string appPath = TestPaths.NewTempDir() + "\\";
            string userDir = Path.Combine(appPath.TrimEnd('\\'), "IBCOMMON", StandInFixture.USER);
            Directory.CreateDirectory(userDir);
            File.WriteAllText(Path.Combine(userDir, StandInFixture.USER + ".txt"), Util.EncryptPwd(StandInFixture.PASSWORD), Encoding.Unicode);
            ServerTime timeUtility = new ServerTime(appPath, TestPaths.BinDir, StandInFixture.USER);
            Assert.True(timeUtility.StartServerTime("127.0.0.1", standIn.Port.ToString(), isWebSock));
            return new ChannelParams
            {
                AppPath = appPath, ExePath = TestPaths.BinDir, MachineName = Environment.MachineName.ToUpper(), ProfileName = profile,
                IsWebSock = isWebSock, ServerIP = "127.0.0.1", PortNo = standIn.Port.ToString(), TokenServerTime = timeUtility,
                SytemUUID = new Util(appPath, TestPaths.BinDir).GetUUID(true), Username = StandInFixture.USER, UsernameforChannel = StandInFixture.USER
            };
        }

        private static Dictionary<ChannelType, ServerWriteResponse> Upload(bool isWebSock)
        {
            var response = new Dictionary<ChannelType, ServerWriteResponse>();
            response.Add(ChannelType.settings, new ServerWriteResponse { content = isWebSock ? JArray.Parse("[{\"chk_cdp\":\"1\"}]") : "<item chk_cdp=\"1\"/>" });
            response.Add(ChannelType.backupset, new ServerWriteResponse { BackupsetDetails = new Dictionary<string, string> { { "Default BackupSet_p", "[{\"path\":\"/home\"}]" } } });
            return response;
        }

        private int Tokens()
        {
            return (int)standIn.Dump()["tokensIssued"];
        }

        /// <summary>
        /// Polling transport. A console record for this machine and profile, a settings command, a
        /// tree-view question and an account status are waiting before ConnectedChannels starts.
        /// The test checks registration, keep-alive, the relayed command and answer, and the forced
        /// upload. It then checks token renewal after an auth failure, and that no queue is read
        /// after stopping.
        /// </summary>
        [Fact]
        public void PollingSessionRegistersDetectsConsoleRelaysCommandsAndStops()
        {
            ChannelParams p = Params("pprof", false);
            // The console's command channel is user, UUID and profile plus "_b1", matching the bid
            // b1 pushed below.
            string browserChannel = p.UsernameforChannel + p.SytemUUID + p.ProfileName + "_b1";
            string now = Util.DatetimeToLong(DateTime.Now).ToString();
            // The console: present for this machine and profile, with a command, a question and a stop request waiting.
            standIn.Get("/push?cname=alice_browser&ps=1&st=1&content=" + Uri.EscapeDataString("{\"browser\":[{\"bid\":\"b1\",\"time\":\"" + now + "\",\"stage\":\"" + p.SytemUUID + "pprof\"}]}"));
            standIn.Get("/standin/queue?key=" + Uri.EscapeDataString(browserChannel) + "&content=" + Util.EncryptContent("<item channel=\"settings\" chk_cdp=\"0\"/>"));
            standIn.Get("/standin/queue?key=" + Uri.EscapeDataString("websock:" + browserChannel) + "&content=" + Util.EncryptContent("<item channel=\"treeview\" name=\"/\"/>"));
            // The account status channel is user, UUID, profile and "_accstatus". The test expects
            // this item back as a startstop data event.
            standIn.Get("/push?cname=" + Uri.EscapeDataString(p.UsernameforChannel + p.SytemUUID + "pprof_accstatus") + "&ps=1&st=1&content=" + Util.EncryptContent("<item disable=\"1\" block=\"0\"/>"));

            var received = new ConcurrentQueue<WebManageDataDetails>();
            var browserChanges = new ConcurrentQueue<bool>();
            ConnectedChannels cc = new ConnectedChannels(p, true);
            cc.DataReceived += d => received.Enqueue(d);
            cc.WebsockRequestReceived += r => r.channeltype == ChannelType.treeview ? "<item name=\"/home\"/>" : string.Empty;
            cc.UpdateServerRequest += (u, prof, force, ws, type) => Upload(ws);
            cc.BrowserCollectionChanged += (u, uc, ipport, token, cleared) => browserChanges.Enqueue(cleared);
            cc.UpdatePersistentStorage(true, ChannelType.all);
            try
            {
                Assert.True(Until(() => standIn.Dump()["registrations"].Any(r => (string)r["cname"] == "alice" && (string)r["pname"] == "pprof")), "registered");
                Assert.True(Until(() => browserChanges.Contains(false)), "console detected");
                Assert.True(cc.IsBrowserConnected());
                Assert.True(Until(() => standIn.Dump()["pushes"].Any(x => ((string)x["cname"]).EndsWith("pprof_sysalive") && Util.DecryptContent((string)x["content"]).StartsWith("<item alivetime="))), "keep-alive");
                Assert.True(Until(() => received.Any(d => d.DataType == ChannelType.settings && d.Data.Contains("chk_cdp=\"0\""))), "command received");
                Assert.True(Until(() => standIn.Dump()["pushes"].Any(x => (string)x["cname"] == "websockr:" + browserChannel && Util.DecryptContent((string)x["content"]) == "<item name=\"/home\"/>")), "answer sent");
                // The forced upload stored the state and read the stop request of the console.
                Assert.Equal("<item chk_cdp=\"1\"/>", cc.PersistantStorageRead("pprof", p.SytemUUID, ChannelType.settings));
                // Stored values are keyed by user, UUID, profile and backup set name, and their
                // content is encrypted.
                Assert.Equal("[{\"path\":\"/home\"}]", Util.DecryptContent((string)standIn.Dump()["values"][p.UsernameforChannel + p.SytemUUID + "pprofDefault BackupSet_p"]));
                Assert.Contains(received, d => d.DataType == ChannelType.startstop && d.Data == "<item disable=\"1\" block=\"0\"/>");

                int tokens = Tokens();
                standIn.Get("/standin/failauth?n=1");
                Assert.True(Until(() => Tokens() > tokens), "token renewed after an auth failure");

                cc.StopAllChannels(true);
                Assert.True(Until(() => browserChanges.Count(c => c) > 0));
                // Around the newly queued command the test waits long enough for a poll still
                // running to take it. One item left in the queue shows polling has ended.
                Thread.Sleep(2500);
                standIn.Get("/standin/queue?key=" + Uri.EscapeDataString(browserChannel) + "&content=" + Util.EncryptContent("<item channel=\"settings\"/>"));
                Thread.Sleep(2500);
                Assert.Single(standIn.Dump()["queues"][browserChannel]);
            }
            finally
            {
                // Stopping again in finally also covers a failed assertion above.
                cc.StopAllChannels(true);
            }
        }

        [Fact]
        public void WebsocketSessionRegistersCountsConsolesAnswersAndRaisesAccountStatus()
        {
            ChannelParams p = Params("wprof", true);
            standIn.Get("/standin/ws/console?user=alice&bid=b1&state=connected");
            var received = new ConcurrentQueue<WebManageDataDetails>();
            ConnectedChannels cc = new ConnectedChannels(p, true);
            cc.DataReceived += d => received.Enqueue(d);
            cc.UpdateServerRequest += (u, prof, force, ws, type) => Upload(ws);
            cc.WebsocketJsonRequestReceived += r => r.channeltype == ChannelType.getsettings
                ? new KeyValuePair<ChannelType, object>(ChannelType.settings, JObject.Parse("{\"chk_cdp\":\"1\"}")) : new KeyValuePair<ChannelType, object>();
            string rows = "alice|userinformation|" + p.SytemUUID + "|wprof";
            try
            {
                Assert.True(Until(() => standIn.Dump()["db"][rows] != null && (string)standIn.Dump()["db"][rows][0]["ver"] == "evs006"), "registered");
                Assert.True(Until(() => cc.IsBrowserConnected()), "console counted");
                standIn.Get("/standin/ws/console?user=alice&bid=b1&state=closed");
                Assert.True(Until(() => !cc.IsBrowserConnected()), "console gone");

                // The request carries bid b1; the reply must go back with the same bid.
                standIn.Get("/standin/ws/send?user=alice&msg=" + Uri.EscapeDataString("{\"channeltype\":\"getsettings\",\"content\":{},\"bid\":\"b1\"}"));
                Assert.True(Until(() => standIn.Dump()["wsReceived"].Any(m => (string)m["channeltype"] == "settings" && (string)m["bid"] == "b1" && (string)m["content"]["chk_cdp"] == "1")), "answer sent");

                // The console disables the computer and deletes it; the forced upload stores state and raises both.
                standIn.Get("/standin/db/set?user=alice&table=userinformation&mid=" + p.SytemUUID + "&pname=wprof&dk=1&AddField4=1");
                cc.UpdatePersistentStorage(true, ChannelType.all);
                Assert.Contains(received, d => d.DataType == ChannelType.startstop && (string)((JObject)d.content)["disable"] == "1");
                Assert.Contains(received, d => d.DataType == ChannelType.deletecomputer && (string)((JArray)d.content)[0]["mid"] == p.SytemUUID);
                JObject stored = (JObject)cc.WebsockDBReadAllTables("wprof", p.SytemUUID, false);
                Assert.Equal("1", (string)stored["settings"][0]["chk_cdp"]);
                Assert.Equal("Default BackupSet_p", (string)stored["backupset"][0]["bkpsetname"]);

                int tokens = Tokens();
                standIn.Get("/standin/ws/close?user=alice&code=4009&reason=" + Uri.EscapeDataString("user authentication failed"));
                Assert.True(Until(() => Tokens() > tokens), "token renewed after an auth failure");
                // Exactly one live session means the channel opened its session again after the
                // close.
                Assert.True(Until(() => (int)standIn.Dump()["liveSessions"] == 1), "session opened again");

                cc.StopAllChannels(true);
                Assert.True(Until(() => (int)standIn.Dump()["liveSessions"] == 0), "session closed");
            }
            finally
            {
                cc.StopAllChannels(true);
            }
        }
    }
}
