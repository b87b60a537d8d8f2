/*
 * Keeps one loopback TCP connection open for a client and exchanges newline-delimited messages,
 * serialized by TCPWire, over it. The connection state is shared by the caller's thread, one
 * reader thread per connection and at most one retry thread. That state changes only under
 * clientLock, and events are raised outside the lock. When a reader thread loses its connection,
 * it clears the state, raises the disconnect events and starts the retry thread. The retry
 * thread's successful Connect hands the new connection to a fresh reader.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace IDComponent.TCP
{
    /// <summary>
    /// A client's end of the local link to the service (TCPServer). The first SendMessage (or
    /// StartListening) connects to 127.0.0.1 at the TCPPORT resource value; a lost or refused
    /// connection is tried again every RETRYINTERVAL ms until StopListening. Events come on the
    /// link's own threads: clientConnected on each connect, clientDisconnected and ServerStopped
    /// when the service goes away, MessageReceived for each message, and CloseApp when the
    /// service sends CMD_KILL_PROCESS. A message sent while the service can't be reached is dropped.
    /// </summary>
    public class TCPClient
    {
        /// <summary>
        /// The retry thread sleeps this long before each attempt, so an unreachable service is
        /// tried about once a second.
        /// </summary>
        public const int RETRYINTERVAL = 1000;

        /// <summary>
        /// Guards tcpClient, writer, listening, retrying and both handler lists. Writes also happen
        /// under it, so lines sent from several threads never interleave.
        /// </summary>
        private readonly object clientLock = new object();
        /// <summary>
        /// Non-null only while connected. A reader thread compares it with its own connection to
        /// know whether that connection is still the current one.
        /// </summary>
        private TcpClient tcpClient;
        private StreamWriter writer;
        private bool listening;
        /// <summary>
        /// Set while a retry thread runs, so StartRetry never starts a second one.
        /// </summary>
        private bool retrying;
        private EventHandler<EventArgs> connectedHandlers;
        /// <summary>
        /// Handlers added while already connected, which have missed that connect. The next
        /// SendMessage raises them once and clears the list.
        /// </summary>
        private EventHandler<EventArgs> lateConnectedHandlers;

        /// <summary>
        /// Raised on each connect. A handler added while the link is up is raised by the next
        /// SendMessage, before its message goes out, as SendMessage raises it when it connects.
        /// </summary>
        public event EventHandler<EventArgs> clientConnected
        {
            add
            {
                lock (clientLock)
                {
                    connectedHandlers += value;
                    // The connect already happened, so this handler is queued to be raised late as
                    // well as on every later connect.
                    if (tcpClient != null)
                        lateConnectedHandlers += value;
                }
            }
            remove
            {
                lock (clientLock)
                {
                    connectedHandlers -= value;
                    lateConnectedHandlers -= value;
                }
            }
        }
        public event EventHandler<EventArgs> clientDisconnected;
        public event EventHandler<EventArgs> ServerStopped;
        public event EventHandler<EventArgs> CloseApp;
        public event MessageReceivedEventHandler MessageReceived;

        /// <summary>The service's port; set it before the first connect.</summary>
        public int Port { get; set; }

        public TCPClient()
            : this(TCPWire.ConfiguredPort())
        {
        }

        public TCPClient(int port)
        {
            Port = port;
        }

        #region Connect
        /// <summary>
        /// Calling this again has no effect. The first call tries to connect at once and falls back
        /// to the retry thread if that fails.
        /// </summary>
        public void StartListening()
        {
            lock (clientLock)
            {
                if (listening)
                    return;
                listening = true;
            }
            if (!Connect())
                StartRetry();
        }

        /// <summary>
        /// The connection is detached under the lock and closed outside it. Its reader then finds
        /// it is no longer current and exits without events or a retry, and a waiting retry thread
        /// ends because listening is false.
        /// </summary>
        public void StopListening()
        {
            TcpClient old;
            lock (clientLock)
            {
                listening = false;
                old = tcpClient;
                tcpClient = null;
                writer = null;
            }
            TCPWire.Close(old);
        }

        /// <summary>Connects once when listening and not yet connected; true when this call connected.</summary>
        private bool Connect()
        {
            TcpClient connected;
            EventHandler<EventArgs> handlers;
            lock (clientLock)
            {
                // False here also covers another thread having connected already, so false does
                // not always mean a failed attempt.
                if (!listening || tcpClient != null)
                    return false;
                connected = new TcpClient();
                try
                {
                    // This blocks while clientLock is held, so other senders wait for the attempt
                    // to finish.
                    connected.Connect(IPAddress.Loopback, Port);
                }
                catch (Exception)
                {
                    TCPWire.Close(connected);
                    return false;
                }
                tcpClient = connected;
                writer = new StreamWriter(connected.GetStream(), TCPWire.LineEncoding) { AutoFlush = true, NewLine = "\n" };
                handlers = connectedHandlers;
                // This connect raises every handler in connectedHandlers, so any late ones would
                // otherwise be raised twice.
                lateConnectedHandlers = null;
            }
            Thread reader = new Thread(Read) { IsBackground = true, Name = "TCPClient" };
            // The reader gets this connection as its own, which lets it tell later whether it was
            // replaced.
            reader.Start(connected);
            Raise(handlers);
            return true;
        }

        private void StartRetry()
        {
            lock (clientLock)
            {
                if (retrying || !listening)
                    return;
                retrying = true;
            }
            Thread retry = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(RETRYINTERVAL);
                    lock (clientLock)
                    {
                        // The thread ends once connected or stopped. It clears retrying so that a
                        // later disconnect can start a new retry thread.
                        if (!listening || tcpClient != null)
                        {
                            retrying = false;
                            return;
                        }
                    }
                    Connect();
                }
            }) { IsBackground = true, Name = "TCPClient retry" };
            retry.Start();
        }
        #endregion

        #region Send / Receive
        public void SendMessage(TCPMessage message)
        {
            try
            {
                // Sending turns listening on, so it also restarts a link stopped by StopListening.
                // The extra Connect covers the time until the retry thread's next attempt.
                StartListening();
                Connect();
                EventHandler<EventArgs> late;
                lock (clientLock)
                {
                    // Taking and clearing the list under the lock means each late handler is
                    // raised only once, even with concurrent senders.
                    late = tcpClient != null ? lateConnectedHandlers : null;
                    if (late != null)
                        lateConnectedHandlers = null;
                }
                Raise(late);
                // A message without a profile is sent with the Windows user name of this process.
                if (string.IsNullOrEmpty(message.ProfileName))
                    message.ProfileName = Environment.UserName;
                string line = TCPWire.Serialize(message);
                lock (clientLock)
                {
                    // There is no queue: a message sent while not connected is lost.
                    if (writer == null)
                    {
                        TCPServer.WriteTrace("TCPClient: service not reachable, message dropped");
                        return;
                    }
                    writer.WriteLine(line);
                }
            }
            catch (Exception ex)
            {
                TCPServer.WriteTrace("TCPClient.SendMessage: " + ex.Message);
            }
        }

        private void Read(object state)
        {
            TcpClient own = (TcpClient)state;
            try
            {
                StreamReader reader = new StreamReader(own.GetStream(), TCPWire.LineEncoding);
                string line;
                // ReadLine returns null when the service closes the connection, which ends the
                // loop without raising an exception.
                while ((line = reader.ReadLine()) != null)
                {
                    TCPMessage message;
                    try
                    {
                        message = TCPWire.Deserialize(line);
                    }
                    catch (Exception ex)
                    {
                        TCPServer.WriteTrace("TCPClient: unreadable message: " + ex.Message);
                        // One unreadable line is skipped and reading continues.
                        continue;
                    }
                    if (message == null)
                        continue;
                    try
                    {
                        // The handler is copied first, so removing it on another thread cannot
                        // null it between the check and the call.
                        MessageReceivedEventHandler handler = MessageReceived;
                        if (handler != null)
                            handler(this, message);
                        TCPCommand command = message as TCPCommand;
                        if (command != null && command.Command == Commands.CMD_KILL_PROCESS)
                            Raise(CloseApp);
                    }
                    catch (Exception ex)
                    {
                        TCPServer.WriteTrace("TCPClient.MessageReceived: " + ex.Message);
                    }
                }
            }
            catch (Exception)
            {
                // The connection was closed.
            }

            lock (clientLock)
            {
                // This connection was replaced by StopListening or a newer connect, so its reader
                // leaves without events and without a retry.
                if (tcpClient != own)
                    return;
                tcpClient = null;
                writer = null;
            }
            TCPWire.Close(own);
            Raise(clientDisconnected);
            Raise(ServerStopped);
            StartRetry();
        }

        /// <summary>
        /// Exceptions from handlers are logged and swallowed, so they never end a reader or retry
        /// thread. If one handler in a multicast list throws, the handlers after it are not called.
        /// </summary>
        private void Raise(EventHandler<EventArgs> handler)
        {
            try
            {
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                TCPServer.WriteTrace("TCPClient event: " + ex.Message);
            }
        }
        #endregion
    }

    /// <summary>The single client of a program (tray, GUI, controls).</summary>
    public class TCPClientWrapper : TCPClient
    {
        private static readonly object instanceLock = new object();
        private static TCPClientWrapper instance;

        /// <summary>
        /// Created on first use under instanceLock. The constructor is private, so this is the only
        /// instance a program gets.
        /// </summary>
        public static TCPClientWrapper Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new TCPClientWrapper();
                    return instance;
                }
            }
        }

        private TCPClientWrapper()
        {
        }
    }
}
