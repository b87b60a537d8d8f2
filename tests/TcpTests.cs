/*
 * Tests run a live TCPServer and TCPClient objects over loopback, and also feed the server raw
 * socket lines. Event handlers fill BlockingCollections, and Next takes one message from them
 * within WAIT milliseconds and checks its exact type. The first test covers registration,
 * client-to-server messages, broadcasts and profile-targeted sends. The second covers the
 * heartbeat reply, the stop notice and reconnecting after a restart. The third checks that bad
 * lines are skipped without dropping the connection, and each test stops every endpoint in
 * finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using IDComponent.TCP;
using Xunit;

namespace Tests
{
    public class TcpTests
    {
        /// <summary>
        /// Timeout in milliseconds for every TryTake, so a lost message fails the test instead of
        /// hanging it.
        /// </summary>
        private const int WAIT = 5000;


        /// <summary>
        /// Subscribe before anything is sent so no message is missed; the collection is unbounded,
        /// so Add never blocks the thread raising the event.
        /// </summary>
        private static BlockingCollection<TCPMessage> Inbox(TCPClient client)
        {
            BlockingCollection<TCPMessage> inbox = new BlockingCollection<TCPMessage>();
            client.MessageReceived += (s, m) => inbox.Add(m);
            return inbox;
        }

        private static T Next<T>(BlockingCollection<TCPMessage> inbox) where T : TCPMessage
        {
            TCPMessage message;
            // Blocks up to WAIT; on timeout the assertion message names the type that was awaited.
            Assert.True(inbox.TryTake(out message, WAIT), "no " + typeof(T).Name + " arrived");
            // Assert.IsType needs the exact runtime type, so a subclass of T would fail here.
            return Assert.IsType<T>(message);
        }

        [Fact]
        public void ServerAndClients_ExchangeMessagesBothWays_ProfileMessagesReachOnlyTheirProfile()
        {
            TCPServer server = new TCPServer(TestPaths.FreePort());
            BlockingCollection<TCPMessage> atServer = new BlockingCollection<TCPMessage>();
            List<TCPMessage> sent = new List<TCPMessage>();
            server.MessageReceived += (s, m) => atServer.Add(m);
            server.ServerMessageSent += (s, e) => sent.Add(e.Message);
            server.Start();
            TCPClient alice = new TCPClient(server.Port), bob = new TCPClient(server.Port);
            try
            {
                // Inboxes are attached before registration so the SUCC replies are caught.
                BlockingCollection<TCPMessage> toAlice = Inbox(alice), toBob = Inbox(bob);

                // Registration is answered to the sender and tells the server the client's profile.
                alice.SendMessage(new TCPCommand(Commands.REGTRAY, "TRAY") { ProfileName = "alice" });
                bob.SendMessage(new TCPCommand(Commands.REGTRAY, "TRAY") { ProfileName = "bob" });
                Assert.Equal(Commands.SUCC, Next<TCPCommand>(toAlice).Command);
                Assert.Equal(Commands.SUCC, Next<TCPCommand>(toBob).Command);
                // The server also raises MessageReceived for both registrations; taking them here
                // leaves the adoption request next in atServer.
                Next<TCPCommand>(atServer);
                Next<TCPCommand>(atServer);

                alice.SendMessage(new RemoteManageAdoptionRequestCommand("u1", "alice", "oldprof", "mac1", true, "dev1", false));
                // Arrives as the derived command type, not as a plain TCPCommand, or Next would
                // fail.
                RemoteManageAdoptionRequestCommand adopt = Next<RemoteManageAdoptionRequestCommand>(atServer);
                Assert.Equal(new[] { "u1", "alice", "oldprof", "mac1", "dev1" }, new[] { adopt.UserName, adopt.CurrentProfName, adopt.OldMachineProfile, adopt.OldMacID, adopt.OldDeviceID });
                Assert.True(adopt.IsOldDataRequired);
                // Send posts bob's message and hands back the server inbox, so Next waits for that
                // login at the server.
                LoginCommand login = Next<LoginCommand>(Send(bob, atServer, new LoginCommand(true, "new@x", "old@x")));
                // ProfileName is expected to be the local Environment.UserName even though the
                // test never set one.
                Assert.Equal(new[] { "new@x", "old@x", Environment.UserName }, new[] { login.Contents, login.PreviousUser, login.ProfileName });
                Assert.Equal(MessageType.TCPCommand, login.Type);

                // A broadcast reaches both clients and is reported by ServerMessageSent.
                ProgressResponse progress = new ProgressResponse { OpType = OpType.SCHBACKUP, Contents = "1::<item a=\"b\"/>", JObjectContent = new Dictionary<string, string> { { "desc", "x" } } };
                // Sent with no ProfileName, so it goes to every connected client.
                server.SendMessage(progress);
                foreach (BlockingCollection<TCPMessage> inbox in new[] { toAlice, toBob })
                {
                    ProgressResponse got = Next<ProgressResponse>(inbox);
                    Assert.Equal(OpType.SCHBACKUP, got.OpType);
                    Assert.Equal(MessageType.TCPResponse, got.Type);
                    Assert.Equal("x", got.JObjectContent["desc"]);
                }
                Assert.Same(progress, sent[0]);

                // A profile-specific message goes to that profile's client only.
                server.SendMessage(new TCPCommand(Commands.WM_QUOTA_LIMIT, "1\x03u1") { ProfileName = "ALICE" });
                // No ProfileName, so both clients get this one.
                server.SendMessage(new AdvanceBackupResponse { CommandType = AdvanceCommands.Office365DBList, IsSuccess = true, Response = new List<string> { "m1", "m2" } });
                Assert.Equal("1\x03u1", Next<TCPCommand>(toAlice).Contents);
                Assert.Equal(new List<string> { "m1", "m2" }, Next<AdvanceBackupResponse>(toAlice).Response);
                Assert.IsType<AdvanceBackupResponse>(Next<AdvanceBackupResponse>(toBob));
                // Bob already got the broadcast above; an empty inbox shows the ALICE-only command
                // never reached him.
                Assert.Empty(toBob);
            }
            finally
            {
                alice.StopListening();
                bob.StopListening();
                server.Stop();
            }
        }

        /// <summary>
        /// Sends and returns the given inbox unchanged, so a send and the wait for its result read
        /// as one expression.
        /// </summary>
        private static BlockingCollection<TCPMessage> Send(TCPClient client, BlockingCollection<TCPMessage> inbox, TCPMessage message)
        {
            client.SendMessage(message);
            return inbox;
        }

        [Fact]
        public void Client_GetsHeartbeatAnswer_AndReconnectsAfterServerRestart()
        {
            int port = TestPaths.FreePort();
            TCPServer server = new TCPServer(port);
            server.Start();
            TCPClient client = new TCPClient(port);
            BlockingCollection<string> events = new BlockingCollection<string>();
            client.clientConnected += (s, e) => events.Add("connected");
            client.ServerStopped += (s, e) => events.Add("stopped");
            client.CloseApp += (s, e) => events.Add("close");
            BlockingCollection<TCPMessage> inbox = Inbox(client);
            try
            {
                // An ACTIVETEST heartbeat is answered with WM_SERVICEACTIVE carrying the same
                // contents back.
                client.SendMessage(new TCPCommand(Commands.ACTIVETEST, "10:00:01"));
                TCPCommand answer = Next<TCPCommand>(inbox);
                Assert.Equal(Commands.WM_SERVICEACTIVE, answer.Command);
                Assert.Equal("10:00:01", answer.Contents);
                // A handler added while the link is up learns it with the next message sent.
                bool late = false;
                // The assert follows the send without waiting, so clientConnected must fire
                // synchronously inside SendMessage.
                client.clientConnected += (s, e) => late = true;
                client.SendMessage(new TCPCommand(Commands.ACTIVETEST, "10:00:02"));
                Assert.True(late, "late clientConnected subscriber");
                Next<TCPCommand>(inbox);
                server.SendMessage(new TCPCommand(Commands.CMD_KILL_PROCESS, "MainAppMin"));
                Next<TCPCommand>(inbox);

                server.Stop();
                string e1;
                // Three events are taken in turn and the third must be "stopped", so the stop
                // notice comes after the events raised earlier.
                Assert.True(events.TryTake(out e1, WAIT) && events.TryTake(out e1, WAIT) && events.TryTake(out e1, WAIT));
                Assert.Equal("stopped", e1);
                client.SendMessage(new TCPCommand(Commands.ACTIVETEST, "dropped while down"));

                server = new TCPServer(port);
                server.Start();
                // The same client object reconnects by itself once a server listens on the port
                // again.
                Assert.True(events.TryTake(out e1, WAIT), "client did not reconnect");
                Assert.Equal("connected", e1);
                client.SendMessage(new TCPCommand(Commands.ACTIVETEST, "10:00:09"));
                Assert.Equal("10:00:09", Next<TCPCommand>(inbox).Contents);
            }
            finally
            {
                client.StopListening();
                server.Stop();
            }
        }

        [Fact]
        public void Server_SkipsUnreadableAndForeignTypedLines_AndKeepsTheConnection()
        {
            TCPServer server = new TCPServer(TestPaths.FreePort());
            BlockingCollection<TCPMessage> atServer = new BlockingCollection<TCPMessage>();
            server.MessageReceived += (s, m) => atServer.Add(m);
            server.Start();
            try
            {
                // A raw socket bypasses TCPClient to write newline-terminated JSON lines by hand.
                using (TcpClient raw = new TcpClient())
                {
                    raw.Connect(IPAddress.Loopback, server.Port);
                    StreamWriter w = new StreamWriter(raw.GetStream()) { AutoFlush = true, NewLine = "\n" };
                    w.WriteLine("not json");
                    // Valid JSON whose $type is not a TCP message type must be dropped, not turned
                    // into an object.
                    w.WriteLine("{\"$type\":\"System.IO.FileInfo, mscorlib\",\"OriginalPath\":\"x\"}");
                    // Sent on the same connection after the two bad lines, so its arrival shows
                    // the connection stayed open.
                    w.WriteLine("{\"$type\":\"IDComponent.TCP.UpdateNickName, IDComponent\",\"UserName\":\"u\",\"Contents\":\"NICK\"}");
                    UpdateNickName nick = Next<UpdateNickName>(atServer);
                    Assert.Equal("NICK", nick.Contents);
                    // Empty right after the nickname message: neither bad line raised
                    // MessageReceived.
                    Assert.Empty(atServer);
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
