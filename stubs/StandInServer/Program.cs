// Stand-in for the product's web servers: one small HTTP(S) and websocket server on 127.0.0.1.
// This file holds the listener, the HTTP and websocket plumbing and the route table; the files
// beside it add the routes of each server they stand in for. TLS (certificate standin.pfx, for
// 127.0.0.1) is used when the client starts a TLS handshake, plain HTTP otherwise.
//   mono StandInServer.exe PORT USER PASSWORD
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;

namespace StandInServer
{
    public class Request
    {
        public string Method;
        public string Path;
        public NameValueCollection Args = new NameValueCollection();
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>An open websocket: text messages in, text messages and a close out.</summary>
    public class WebSocketSession
    {
        private readonly Stream stream;
        private readonly object sendLock = new object();
        public Request Request;

        public WebSocketSession(Stream stream, Request request)
        {
            this.stream = stream;
            Request = request;
        }

        public void Send(string text)
        {
            SendFrame(0x1, Encoding.UTF8.GetBytes(text));
        }

        public void Close(int code, string reason)
        {
            byte[] r = Encoding.UTF8.GetBytes(reason ?? string.Empty);
            byte[] payload = new byte[2 + r.Length];
            payload[0] = (byte)(code >> 8);
            payload[1] = (byte)code;
            Array.Copy(r, 0, payload, 2, r.Length);
            try { SendFrame(0x8, payload); } catch (Exception) { }
        }

        private void SendFrame(int opcode, byte[] payload)
        {
            lock (sendLock)
            {
                MemoryStream frame = new MemoryStream();
                frame.WriteByte((byte)(0x80 | opcode));
                if (payload.Length < 126)
                    frame.WriteByte((byte)payload.Length);
                else if (payload.Length < 65536)
                {
                    frame.WriteByte(126);
                    frame.WriteByte((byte)(payload.Length >> 8));
                    frame.WriteByte((byte)payload.Length);
                }
                else
                {
                    frame.WriteByte(127);
                    for (int i = 7; i >= 0; i--)
                        frame.WriteByte((byte)((long)payload.Length >> (8 * i)));
                }
                frame.Write(payload, 0, payload.Length);
                byte[] data = frame.ToArray();
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }
        }

        /// <summary>The next text message; null once the client closed or the connection ended.</summary>
        public string Receive()
        {
            MemoryStream message = new MemoryStream();
            while (true)
            {
                int b0 = stream.ReadByte(), b1 = stream.ReadByte();
                if (b0 < 0 || b1 < 0)
                    return null;
                long length = b1 & 0x7f;
                if (length == 126)
                    length = (stream.ReadByte() << 8) | stream.ReadByte();
                else if (length == 127)
                {
                    length = 0;
                    for (int i = 0; i < 8; i++)
                        length = (length << 8) | (uint)stream.ReadByte();
                }
                byte[] mask = (b1 & 0x80) != 0 ? Program.ReadExactly(stream, 4) : null;
                byte[] payload = Program.ReadExactly(stream, (int)length);
                if (mask != null)
                    for (int i = 0; i < payload.Length; i++)
                        payload[i] ^= mask[i % 4];
                int opcode = b0 & 0x0f;
                if (opcode == 0x8)
                {
                    Close(1000, string.Empty);
                    return null;
                }
                if (opcode == 0x9)
                {
                    SendFrame(0xA, payload);
                    continue;
                }
                if (opcode == 0xA)
                    continue;
                message.Write(payload, 0, payload.Length);
                if ((b0 & 0x80) != 0)
                    return Encoding.UTF8.GetString(message.ToArray());
            }
        }
    }

    public static class Program
    {
        /// <summary>Plain routes: path → handler giving the reply body (JSON or text).</summary>
        public static readonly Dictionary<string, Func<Request, string>> Routes = new Dictionary<string, Func<Request, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Websocket routes: path prefix → handler that runs the session until it ends.</summary>
        public static readonly Dictionary<string, Action<WebSocketSession>> WebSocketRoutes = new Dictionary<string, Action<WebSocketSession>>(StringComparer.OrdinalIgnoreCase);

        public static string User = string.Empty;
        public static string Password = string.Empty;
        private static X509Certificate2 certificate;

        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: StandInServer.exe PORT USER PASSWORD");
                return 2;
            }
            User = args[1];
            Password = args[2];
            certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standin.pfx"), string.Empty, X509KeyStorageFlags.Exportable);
            NotifyServer.AddRoutes();
            UpdateServer.AddRoutes();
            AccountServer.AddRoutes();
            WebSiteServer.AddRoutes();

            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    // The websocket sessions announce an idle timeout of 10 seconds, and clients ping
                    // within it; a connection that sends nothing for 30 seconds is closed.
                    client.ReceiveTimeout = 30000;
                    NetworkStream net = client.GetStream();
                    byte[] first = new byte[1];
                    if (client.Client.Receive(first, SocketFlags.Peek) < 1)
                        return;
                    Stream stream = net;
                    if (first[0] == 0x16)
                    {
                        SslStream ssl = new SslStream(net, false);
                        ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                        stream = ssl;
                    }
                    Request request = ReadRequest(stream);
                    if (request == null)
                        return;
                    string upgrade;
                    if (request.Headers.TryGetValue("Upgrade", out upgrade) && upgrade.ToLowerInvariant() == "websocket")
                        ServeWebSocket(stream, request);
                    else
                        ServeHttp(stream, request);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("connection: " + ex.Message);
            }
        }

        private static void ServeHttp(Stream stream, Request request)
        {
            Func<Request, string> handler;
            string body;
            int status = 200;
            if (Routes.TryGetValue(request.Path, out handler))
                body = handler(request);
            else
            {
                status = 404;
                body = "not found";
            }
            Console.WriteLine(request.Method + " " + request.Path + " -> " + status);
            byte[] data = Encoding.UTF8.GetBytes(body ?? string.Empty);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        private static void ServeWebSocket(Stream stream, Request request)
        {
            Action<WebSocketSession> handler = null;
            foreach (KeyValuePair<string, Action<WebSocketSession>> route in WebSocketRoutes)
                if (request.Path.StartsWith(route.Key, StringComparison.OrdinalIgnoreCase))
                    handler = route.Value;
            if (handler == null)
            {
                byte[] notFound = Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                stream.Write(notFound, 0, notFound.Length);
                return;
            }
            string accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(request.Headers["Sec-WebSocket-Key"].Trim() + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Flush();
            Console.WriteLine("websocket " + request.Path);
            handler(new WebSocketSession(stream, request));
        }

        private static Request ReadRequest(Stream stream)
        {
            string line = ReadLine(stream);
            if (string.IsNullOrEmpty(line))
                return null;
            string[] parts = line.Split(' ');
            Request request = new Request { Method = parts[0] };
            string target = parts[1];
            int q = target.IndexOf('?');
            request.Path = q < 0 ? target : target.Substring(0, q);
            if (q >= 0)
                request.Args.Add(HttpUtility.ParseQueryString(target.Substring(q + 1)));
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string length;
            if (request.Headers.TryGetValue("Content-Length", out length) && int.Parse(length) > 0)
                request.Args.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(ReadExactly(stream, int.Parse(length)))));
            return request;
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r')
                    line.Append((char)b);
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }

        public static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return data;
        }
    }
}
