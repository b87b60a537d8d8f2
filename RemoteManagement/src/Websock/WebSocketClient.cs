/*
 * Runs one profile's websocket session with the notify server. Connect builds a new WebSocket4Net
 * socket with identifying headers, attaches the handlers and opens it. Incoming messages are
 * parsed and, by channel type, either change the ping interval or are raised as events. A request
 * that JsonRequestReceived answers is sent back to the asking console's bid. Closes and errors on
 * the current socket go through Reconnect, which allows one pending retry at a time. The lock and
 * the stopped flag make sure StopWebsock wins over any retry.
 */
using System;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Threading;
using IDComponent.AppResource;
using IDComponent.Utility;
using Newtonsoft.Json.Linq;
using RemoteManagement.RemoteManageUtil;
using WebSocket4Net;

namespace RemoteManagement.Websock
{
    /// <summary>
    /// The live websocket session of one profile with the notify server
    /// (wss://ip:port/ws/evsnotify/&lt;b64url(channel user)&gt;/). It identifies the computer by
    /// headers, receives the console's messages (base64 JSON {channeltype, content, bid}) and
    /// raises them as events; answers go back to the asking console's bid. A session closed by
    /// the server is opened again after RECONNECTDELAY ms, with a fresh token when the close was
    /// an authentication failure (code 4009).
    /// </summary>
    public class WebSocketClient
    {
        /// <summary>
        /// The handler returns the answer's channel type and content. A null Value means the
        /// message was not a request it answers, so it is raised through DataReceived instead.
        /// </summary>
        public delegate KeyValuePair<ChannelType, Object> JsonRequestReceivedHandler(Object requestcontent, ChannelType channel);
        public event JsonRequestReceivedHandler JsonRequestReceived;

        public delegate void WebManageDataReceivedHandler(WebManageDataDetails datadetails);
        public event WebManageDataReceivedHandler DataReceived;

        public delegate void AdoptMachineReceivedHandler(string username, string profilename);
        public event AdoptMachineReceivedHandler WebscokAdoptMachineReceived;

        public delegate void ClientConnectionChangedHandler(string requestcontent, ChannelType channelType);
        public event ClientConnectionChangedHandler clientconnectionchanged;

        public delegate void PropagationDataReceivedHandler(string username, string profilename, ChannelType channelType);
        public event PropagationDataReceivedHandler WebsockPropagationDataReceived;

        public delegate void PolicyPropagationDataReceivedHandler(string username, string profilename, Object content);
        public event PolicyPropagationDataReceivedHandler WebsockPolicyPropagationDataReceived;

        public delegate void UpdateServerTokenHandler(string username, string profilename, UpdateServerTimeisCalledFrom updateServerTimeisCalledFrom);
        public event UpdateServerTokenHandler UpdateWebsockServerToken;

        private const int RECONNECTDELAY = 3000;
        /// <summary>
        /// Messages whose type is this value are propagation notices and are raised as propagation
        /// events with only their channel type.
        /// </summary>
        private const string PROPAGATIONTYPE = "prop";

        /// <summary>
        /// This lock serializes Connect and StopWebsock, so a stop cannot interleave with building
        /// and assigning a new socket.
        /// </summary>
        private readonly object lockSocket = new object();
        private ChannelParams channelParam;
        private ServerTime tokenServerTime;
        private WebSocket websocket;
        /// <summary>
        /// A temporary session never reconnects.
        /// </summary>
        private bool isTemporary;
        /// <summary>
        /// StopWebsock sets stopped and OpenWebSock clears it, and every reconnect path checks it.
        /// </summary>
        private bool stopped;
        /// <summary>
        /// This field is 0 or 1, swapped with Interlocked, so at most one delayed reconnect thread
        /// exists at a time.
        /// </summary>
        private int reconnectPending;

        public WebSocketClient(ChannelParams channelparams)
        {
            channelParam = channelparams;
            tokenServerTime = channelparams.TokenServerTime;
        }

        /// <summary>The token holder used for the next connection.</summary>
        public ServerTime SetServerToken
        {
            // Connect reads the token for the "st" header, so a token set here takes effect on the
            // next connection.
            set { tokenServerTime = value; }
        }

        public bool IsConnected
        {
            get
            {
                // The field is read once into a local, so a concurrent StopWebsock setting it to
                // null cannot break the State check.
                WebSocket socket = websocket;
                return socket != null && socket.State == WebSocketState.Open;
            }
        }

        /// <summary>Opens the session; a temporary one (adoption message) is not opened again after a close.</summary>
        public void OpenWebSock(bool isTemporary)
        {
            // Clearing stopped lets a client that was stopped earlier be opened again.
            this.isTemporary = isTemporary;
            stopped = false;
            Connect();
        }

        private void Connect()
        {
            try
            {
                lock (lockSocket)
                {
                    // A reconnect that was waiting while StopWebsock ran creates no socket.
                    if (stopped)
                        return;
                    var headers = new List<KeyValuePair<string, string>>();
                    headers.Add(new KeyValuePair<string, string>("client", WebManageConstants.GID_WIN));
                    headers.Add(new KeyValuePair<string, string>("st", tokenServerTime.Token));
                    headers.Add(new KeyValuePair<string, string>("cname", channelParam.Username));
                    headers.Add(new KeyValuePair<string, string>("pname", channelParam.ProfileName));
                    headers.Add(new KeyValuePair<string, string>("mid", channelParam.SytemUUID));
                    headers.Add(new KeyValuePair<string, string>("hname", channelParam.MachineName));
                    string endpoint = "wss://" + channelParam.ServerIP + ":" + channelParam.PortNo + "/" + WebManageConstants.EVSNOTIFY_WS + WebManageConstants.EVSNOTIFY + Util.ConvertToBase64forWebsockURL(channelParam.UsernameforChannel) + "/";
                    // The socket offers TLS 1.2, 1.1 and 1.0, and the identity travels only in the
                    // custom headers.
                    websocket = new WebSocket(endpoint, string.Empty, null, headers, null, "https://www.remote-portal.example", WebSocketVersion.None, null, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, 0);
                    // All handlers are attached before Open, so no early open, message or close
                    // event is missed.
                    websocket.MessageReceived += Websocket_MessageReceived;
                    websocket.Closed += Websocket_Closed;
                    websocket.Error += Websocket_Error;
                    websocket.Opened += Websocket_Opened;
                    websocket.EnableAutoSendPing = true;
                    // The server can later change this through a timeout message.
                    websocket.AutoSendPingInterval = 10;
                    websocket.Open();
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("WebSocketClient Connect: " + ex.Message);
                // An exception while building or opening the socket leads to a delayed retry.
                Reconnect();
            }
        }

        private void Websocket_Opened(object sender, EventArgs e)
        {
            RemoteLog.Write_Trace("Websock opened: " + channelParam.Username + "::" + channelParam.ProfileName);
        }

        /// <summary>Sends content as a message of the type to the console bid (all consoles when null).</summary>
        public void SendMessage(object content, ChannelType channeltype, string bid)
        {
            try
            {
                WebSocket socket = websocket;
                // If the socket is not open, the message is dropped without logging.
                if (socket != null && socket.State == WebSocketState.Open)
                    socket.Send(RemoteUtil.ParseDataToWrite(content, channeltype, bid));
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("WebSocketClient SendMessage: " + ex.Message);
            }
        }

        public void StopWebsock()
        {
            try
            {
                lock (lockSocket)
                {
                    stopped = true;
                    if (websocket != null)
                    {
                        // Because stopped is already true, the Closed event raised by this close
                        // does not reconnect.
                        websocket.Close("?stop");
                        websocket = null;
                    }
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("WebSocketClient StopWebsock: " + ex.Message);
            }
        }

        private void Websocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                ReadChannelDetails message = RemoteUtil.ParseReadData(e.Message);
                // A message that cannot be parsed is ignored.
                if (message == null)
                    return;
                switch (message.channeltype)
                {
                    case ChannelType.timeout:
                        // The server's timeout drives the ping interval, set three lower so pings
                        // arrive before it. For example, 30 gives 27. Values below 4 leave the
                        // interval unchanged, since they would give zero or less.
                        int iPingInterval = Convert.ToInt16(message.content);
                        if (iPingInterval >= 4)
                            ((WebSocket)sender).ChangeAutoSendPingInterval(iPingInterval - 3);
                        break;
                    case ChannelType.list:
                    case ChannelType.connected:
                    case ChannelType.closed:
                        // Console list, connect and close notices are raised with their content
                        // turned into a string.
                        if (clientconnectionchanged != null)
                            clientconnectionchanged(Convert.ToString(message.content), message.channeltype);
                        break;
                    case ChannelType.adoption:
                        OnAdoption(message.content as JObject);
                        break;
                    case ChannelType.policy:
                        if (WebsockPolicyPropagationDataReceived != null)
                            WebsockPolicyPropagationDataReceived(channelParam.Username, channelParam.ProfileName, message.content);
                        break;
                    default:
                        if (message.type == PROPAGATIONTYPE)
                        {
                            if (WebsockPropagationDataReceived != null)
                                WebsockPropagationDataReceived(channelParam.Username, channelParam.ProfileName, message.channeltype);
                            break;
                        }
                        // A request the host answers gets its answer sent back to the asking
                        // console; anything else is data or a command for the host.
                        KeyValuePair<ChannelType, Object> answer = JsonRequestReceived != null ? JsonRequestReceived(message.content, message.channeltype) : default(KeyValuePair<ChannelType, Object>);
                        // Each answer goes back to the bid of the console that asked, using the
                        // channel type the handler chose.
                        if (answer.Value != null)
                            SendMessage(answer.Value, answer.Key, message.bid);
                        else if (DataReceived != null)
                            DataReceived(new WebManageDataDetails { Username = channelParam.Username, ProfileName = channelParam.ProfileName, DataType = message.channeltype, content = message.content });
                        break;
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("WebSocketClient MessageReceived: " + ex.Message);
            }
        }

        /// <summary>An adoption message names the device id of the computer that takes over; it is for this one when that is the id in its profile.</summary>
        private void OnAdoption(JObject content)
        {
            // A message with no content object or no "did" is ignored.
            if (content == null || content["did"] == null)
                return;
            string localDeviceId = string.Empty;
            // The local DeviceId comes from the user's server ini. An empty id never matches, so
            // an unset profile is never adopted.
            new Util(channelParam.AppPath, channelParam.ExePath).ReadUserProfile(channelParam.AppPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + channelParam.Username + "\\",
                ResourceDictionary.Resources.GetResource("IBWINSERVERINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "DeviceId", ref localDeviceId);
            if (!string.IsNullOrEmpty(localDeviceId) && content["did"].ToString() == localDeviceId && WebscokAdoptMachineReceived != null)
                WebscokAdoptMachineReceived(channelParam.Username, channelParam.ProfileName);
        }

        private void Websocket_Closed(object sender, EventArgs e)
        {
            try
            {
                ClosedEventArgs closeArgs = e as ClosedEventArgs;
                // Closes after a stop and closes from an older socket already replaced by a newer
                // connection are ignored.
                if (stopped || sender != websocket)
                    return;
                RemoteLog.Write_Trace("Websock closed: " + (closeArgs == null ? string.Empty : closeArgs.Code + " " + closeArgs.Reason));
                // An authentication failure, either code 4009 or that reason text, raises the
                // token event before the retry is scheduled. A handler can then set a new token
                // through SetServerToken before Connect reads it.
                if (closeArgs != null && (closeArgs.Code == 4009 || (closeArgs.Reason ?? string.Empty).ToLowerInvariant().Trim() == "user authentication failed"))
                {
                    if (UpdateWebsockServerToken != null)
                        UpdateWebsockServerToken(channelParam.Username, channelParam.ProfileName, UpdateServerTimeisCalledFrom.Websock);
                    Reconnect();
                }
                else if (closeArgs == null || RemoteUtil.IsRestartRequired(closeArgs.Code))
                {
                    Reconnect();
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("WebSocketClient Closed: " + ex.Message);
            }
        }

        private void Websocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            RemoteLog.Write_Trace("Websock error: " + (e.Exception == null ? string.Empty : e.Exception.Message));
            WebSocket socket = sender as WebSocket;
            // An error on the current socket reconnects only when that socket is neither open nor
            // connecting.
            if (!stopped && sender == websocket && socket.State != WebSocketState.Open && socket.State != WebSocketState.Connecting)
                Reconnect();
        }

        private void Reconnect()
        {
            // Exchange returns the flag's old value. A 1 means a retry is already waiting, so this
            // call adds none.
            if (isTemporary || stopped || Interlocked.Exchange(ref reconnectPending, 1) == 1)
                return;
            new Thread(() =>
            {
                Thread.Sleep(RECONNECTDELAY);
                // The flag is cleared before Connect, so a failure inside Connect can schedule the
                // next retry.
                Interlocked.Exchange(ref reconnectPending, 0);
                Connect();
            }) { IsBackground = true }.Start();
        }
    }
}
