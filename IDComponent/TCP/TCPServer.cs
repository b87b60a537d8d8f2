/*
 * Runs the service side of a loopback, line-based link. Start opens the listener and a background
 * thread that accepts connections, and each accepted connection gets a ClientConnection in the
 * shared clients list and its own reader thread. Reader threads parse each line with TCPWire,
 * reply to the link's own commands, then raise MessageReceived on that thread, so handlers can run
 * at the same time for different clients. A failed write or a finished read removes and closes the
 * connection, and Stop closes the listener and every connection, which ends all these threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.TCP
{
    /// <summary>
    /// The service's end of the local link (TCPIP.Instance). It listens on 127.0.0.1 at the
    /// TCPPORT resource value, raises MessageReceived for each message of a client, answers the
    /// tray's heartbeat (ACTIVETEST, WM_SERVICEACTIVE) and registration (REGTRAY, SUCC) itself,
    /// and SendMessage sends a message to the connected clients (see TCPMessage for which ones)
    /// and raises ServerMessageSent.
    /// </summary>
    public class TCPServer
    {
        public const string TCPLOGFILE = "TCPLog.txt";

        private static readonly object logLock = new object();
        /// <summary>
        /// Guards listener and clients; held only for list changes and snapshots, never while
        /// writing to a socket.
        /// </summary>
        private readonly object serverLock = new object();
        private readonly List<ClientConnection> clients = new List<ClientConnection>();
        /// <summary>
        /// Null while stopped; the accept thread compares it with the listener it was started with
        /// to learn that Stop ran.
        /// </summary>
        private TcpListener listener;

        public event MessageReceivedEventHandler MessageReceived;
        public event EventHandler<MessageEventArgs> ServerMessageSent;

        /// <summary>The port listened on; set it before Start.</summary>
        public int Port { get; set; }

        /// <summary>
        /// TCPWire.ConfiguredPort gives 0 when TCPPORT is missing or not a number.
        /// </summary>
        public TCPServer()
            : this(TCPWire.ConfiguredPort())
        {
        }

        public TCPServer(int port)
        {
            Port = port;
        }

        #region Start / Stop
        public void Start()
        {
            lock (serverLock)
            {
                // A second Start while running returns here, without another listener, thread or
                // trace line.
                if (listener != null)
                    return;
                listener = new TcpListener(IPAddress.Loopback, Port);
                listener.Start();
                Thread acceptThread = new Thread(AcceptClients) { IsBackground = true, Name = "TCPServer" };
                // The thread gets the listener it serves, not the field, so it can tell later
                // whether that listener has been replaced.
                acceptThread.Start(listener);
            }
            WriteTrace("TCP server listening on port " + Port);
        }

        public void Stop()
        {
            ClientConnection[] connected;
            lock (serverLock)
            {
                // Stopping the listener makes the blocked AcceptTcpClient throw, which ends the
                // accept thread.
                if (listener != null)
                    listener.Stop();
                listener = null;
                connected = clients.ToArray();
                clients.Clear();
            }
            // Each close makes that client's ReadLine fail or return null, and its reader thread
            // then calls Drop, which finds it already removed.
            foreach (ClientConnection client in connected)
                client.Close();
        }
        #endregion

        #region Send
        public void SendMessage(TCPMessage message)
        {
            try
            {
                string line = TCPWire.Serialize(message);
                ClientConnection[] connected;
                lock (serverLock)
                {
                    // A snapshot, because Send may call Drop, which takes the lock and changes the
                    // list during the loop.
                    connected = clients.ToArray();
                }
                foreach (ClientConnection client in connected)
                {
                    // Example: with IsProfileSpecific true and ProfileName "work", only clients
                    // whose first message named "work" or "WORK" get it, and a client that has
                    // sent nothing yet has a null ProfileName and is skipped; with an empty
                    // ProfileName every client gets it.
                    if (!message.IsProfileSpecific || string.IsNullOrEmpty(message.ProfileName) || string.Equals(message.ProfileName, client.ProfileName, StringComparison.OrdinalIgnoreCase))
                        Send(client, line);
                }
            }
            catch (Exception ex)
            {
                WriteTrace("TCPServer.SendMessage: " + ex.Message);
            }

            // Raised even when serialization failed or no client matched.
            EventHandler<MessageEventArgs> handler = ServerMessageSent;
            if (handler != null)
                handler(this, new MessageEventArgs { Message = message });
        }

        private void Send(ClientConnection client, string line)
        {
            // A failed write removes and closes the connection, which also ends its reader thread.
            if (!client.WriteLine(line))
                Drop(client);
        }
        #endregion

        #region Clients
        private void AcceptClients(object state)
        {
            TcpListener own = (TcpListener)state;
            while (true)
            {
                TcpClient tcpClient;
                try
                {
                    tcpClient = own.AcceptTcpClient();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }
                ClientConnection client = new ClientConnection(tcpClient);
                lock (serverLock)
                {
                    // If Stop ran, or a new Start replaced the listener, after this connection was
                    // accepted, it is closed rather than added after Stop cleared the list, where
                    // nothing would close it.
                    if (listener != own)
                    {
                        client.Close();
                        return;
                    }
                    clients.Add(client);
                }
                Thread reader = new Thread(ReadClient) { IsBackground = true, Name = "TCPServer client" };
                reader.Start(client);
            }
        }

        private void ReadClient(object state)
        {
            ClientConnection client = (ClientConnection)state;
            try
            {
                string line;
                while ((line = client.Reader.ReadLine()) != null)
                {
                    TCPMessage message;
                    try
                    {
                        message = TCPWire.Deserialize(line);
                    }
                    catch (Exception ex)
                    {
                        WriteTrace("TCPServer: unreadable message: " + ex.Message);
                        // A line that is not valid JSON or names a type the binder refuses is
                        // skipped; the connection stays open.
                        continue;
                    }
                    if (message == null)
                        continue;
                    // The profile is fixed by the first parsed message, an empty string included;
                    // only a null value leaves it open for a later message.
                    if (client.ProfileName == null)
                        client.ProfileName = message.ProfileName;
                    // The reply goes out before handlers run, so a slow or throwing handler does
                    // not delay the heartbeat or registration answer.
                    Answer(client, message);

                    try
                    {
                        MessageReceivedEventHandler handler = MessageReceived;
                        if (handler != null)
                            handler(this, message);
                    }
                    catch (Exception ex)
                    {
                        WriteTrace("TCPServer.MessageReceived: " + ex.Message);
                    }
                }
            }
            catch (Exception)
            {
                // The client went away.
            }
            Drop(client);
        }

        /// <summary>Answers the link's own commands to the client that sent them.</summary>
        private void Answer(ClientConnection client, TCPMessage message)
        {
            // Replies echo the command's Contents and ProfileName and go only to the sender
            // through Send, so ServerMessageSent is not raised for them; these commands still
            // reach MessageReceived afterwards.
            TCPCommand command = message as TCPCommand;
            if (command == null)
                return;
            if (command.Command == Commands.ACTIVETEST)
                Send(client, TCPWire.Serialize(new TCPCommand(Commands.WM_SERVICEACTIVE, command.Contents) { ProfileName = message.ProfileName }));
            else if (command.Command == Commands.REGTRAY)
                Send(client, TCPWire.Serialize(new TCPCommand(Commands.SUCC, command.Contents) { ProfileName = message.ProfileName }));
        }

        /// <summary>
        /// Removing an already removed client does nothing, so Drop after Stop or a second Drop is
        /// harmless.
        /// </summary>
        private void Drop(ClientConnection client)
        {
            lock (serverLock)
            {
                clients.Remove(client);
            }
            client.Close();
        }

        private class ClientConnection
        {
            private readonly TcpClient tcpClient;
            private readonly StreamWriter writer;

            public StreamReader Reader { get; private set; }
            public string ProfileName { get; set; }

            public ClientConnection(TcpClient tcpClient)
            {
                this.tcpClient = tcpClient;
                NetworkStream stream = tcpClient.GetStream();
                Reader = new StreamReader(stream, TCPWire.LineEncoding);
                // AutoFlush sends each line at once, NewLine fixes the terminator to a line feed,
                // and LineEncoding writes no byte-order mark before the first line.
                writer = new StreamWriter(stream, TCPWire.LineEncoding) { AutoFlush = true, NewLine = "\n" };
            }

            public bool WriteLine(string line)
            {
                try
                {
                    // SendMessage callers and this client's reader thread, through Answer, can
                    // write at the same time; the lock keeps their lines from interleaving.
                    lock (writer)
                    {
                        writer.WriteLine(line);
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public void Close()
            {
                TCPWire.Close(tcpClient);
            }
        }
        #endregion

        #region Logging
        /// <summary>Appends the text as it is to TCPLog.txt in the common folder.</summary>
        public static void WriteLog(string text)
        {
            try
            {
                string dir = Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\";
                // The folder is made inside the lock on every call; any error, a missing resource
                // included, is swallowed so logging never throws to the caller.
                lock (logLock)
                {
                    Util.CreateDirStructure(dir);
                    File.AppendAllText(dir + TCPLOGFILE, text);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>Writes one line to the product's trace file.</summary>
        public static void WriteTrace(string message)
        {
            new Util(Util.GetLocalPath(), string.Empty).Write_Trace(message);
        }
        #endregion
    }
}
