/*
 * Keeps one user profile's remote-management link to the server running and passes traffic between
 * that server and the host application through events. The transport is chosen once by
 * channelParam.IsWebSock. In websocket mode it uses a WebSocketClient plus DBReadWrite table
 * requests. In HTTP mode a background thread long-polls a browser channel and fills
 * connectedbrowserlist, whose change events create and stop per-browser ChannelReadWrite pollers.
 * The constructor registers the machine on a separate thread, starts that monitor thread and sets
 * up timers for alive pings, hourly storage uploads and websocket alert uploads. Outgoing data
 * enters through SendData and UpdatePersistentStorage, incoming data leaves through DataReceived
 * and the other events, and StopAllChannels or DisableEnableRemoteManage tear the link down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Security;
using System.Web;
using System.Timers;
using RemoteManagement.RemoteManageUtil;
using System.Security.Cryptography;
using IDComponent;
using IDComponent.Connect;
using IDComponent.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RemoteManagement.Websock;
using IDComponent.Utility.NetworkManager;
using Timer = System.Timers.Timer;


namespace RemoteManagement.Channels
{
    /// <summary>
    /// Many methods here catch exceptions and only log or drop them, so a failed server call
    /// usually shows up only in the trace log and not to the caller. Several members are read and
    /// written from timer callbacks, the monitor thread, the registration thread and websocket
    /// callbacks at the same time; only the websocket start, the token refresh and the storage
    /// upload are guarded by locks.
    /// </summary>
    public class ConnectedChannels
    {
        /// <summary>
        /// Carries commands for the host to act on, such as startstop, adoption and deletecomputer.
        /// It also carries data that arrives from the per-browser pollers or from the websocket
        /// client.
        /// </summary>
        public delegate void WebManageDataReceived(WebManageDataDetails datadetails);
        public event WebManageDataReceived DataReceived;

        /// <summary>
        /// The handler returns the reply text for a request. The HTTP WebsockChannel pollers and
        /// Websock_RequestReceived forward requests through this event.
        /// </summary>
        public delegate string WebManageWebsockHandler(WebsockRequest requestcontent);
        public event WebManageWebsockHandler WebsockRequestReceived;

        /// <summary>
        /// IsBrowserCleared is true when the machine channels stop or the browser channels are
        /// cleared. It is false when startMachineChannels turns the alive timer on.
        /// </summary>
        public delegate void BrowserCollectionChangedHandler(string username, string usernameforchannel, string serveripport, ServerTime token, bool IsBrowserCleared);
        public event BrowserCollectionChangedHandler BrowserCollectionChanged;

        /// <summary>
        /// The host returns the data to upload for each ChannelType, and UpdatePersistentStorage
        /// writes every returned entry. With several subscribers, a multicast delegate call yields
        /// only the last handler's dictionary.
        /// </summary>
        public delegate Dictionary<ChannelType, ServerWriteResponse> ServerUpdateHandler(string username, string profilename, bool forceupdate, bool IsWebsock, ChannelType channelType = ChannelType.all);
        public event ServerUpdateHandler UpdateServerRequest;

        /// <summary>
        /// Raised after an adoption message has been passed on as a DataReceived adoption command.
        /// </summary>
        public delegate void AdoptMachineDataReceived(string username, string profilename);
        public event AdoptMachineDataReceived AdoptMachineReceived;

        /// <summary>
        /// The returned pair is handed back to the websocket client by Websocket_RequestReceived.
        /// With no subscriber that method returns a default pair.
        /// </summary>
        public delegate KeyValuePair<ChannelType, Object> WebManageWebsocketHandler(WebsockRequest requestcontent);
        public event WebManageWebsocketHandler WebsocketJsonRequestReceived;

        /// <summary>
        /// Raised with the content the websocket client delivers for policy propagation, passed
        /// through unchanged.
        /// </summary>
        public delegate void websockpolicypropagationDataReceived(string username, string profilename, Object content);
        public event websockpolicypropagationDataReceived WebsockPolicyPropagationDataReceived;


        /// <summary>
        /// Runs MonitorConnectedBrowsers, and only in HTTP mode, because startMonitorThread returns
        /// early for websocket.
        /// </summary>
        Thread browserWatch;
        string username = string.Empty;
        string machinename = string.Empty;
        string APPPATH = string.Empty;
        string EXEPATH = string.Empty;
        string profilename = string.Empty;
        string PortNo = string.Empty;
        string UUID = string.Empty;
        string ServerIP = string.Empty;
        string UsernameforChannel = string.Empty;
        /// <summary>
        /// Delay in milliseconds between browser polls. It is 10000 while no browser is live and
        /// drops to 5000 as soon as a fresh browser entry is seen.
        /// </summary>
        int BrowserThreadSleep = 10000;
        /// <summary>
        /// While false, the monitor loop only sleeps, Register reports success without contacting
        /// the server, and the browser list parsers return at once.
        /// </summary>
        bool isRemoteManageEnabled = true;
        /// <summary>
        /// StartWebsockChannel takes this with TryEnter, so a second concurrent start is skipped
        /// and logged, not queued behind the first.
        /// </summary>
        private object lockwebsockcall = new object();
        /// <summary>
        /// Serialises token refreshes coming from the websocket client and from DBReadWrite, so two
        /// auth failures at once cannot both restart the token.
        /// </summary>
        private object lockupdateservertoken = new object();
        /// <summary>
        /// Holds browser ids. Add, Remove, RemoveRange and Clear raise events that keep
        /// browserchannellist in step, so entries should change only through this list.
        /// </summary>
        ExtendedList<string> connectedbrowserlist;
        HttpConnect httpcall;
        Util objUtil;
        /// <summary>
        /// Maps each browser id to its three pollers from CreateChannelsForBrowser. It is filled
        /// only in HTTP mode.
        /// </summary>
        Dictionary<string, List<ChannelReadWrite>> browserchannellist;
        /// <summary>
        /// Once true, it ends the monitor loop and the registration retry loop. Each loop checks it
        /// only between passes, so a sleep in progress runs to its end.
        /// </summary>
        bool stop = false;
        Timer timer_MachineActive;
        Timer timer_BkpStatus;
        Timer timer_serverupdate;
        Timer timer_websock_alert_update;
        ServerTime servertime;
        string Backupstatus;
        ChannelParams channelParam;
        WebSocketClient wsClient;
        string APPID = string.Empty;
        string ELMERAIDRIVE = string.Empty;
        string IBCOMMON = string.Empty;
        string IBWINIDRIVEINI = string.Empty;
        string IBWINSERVERINI = string.Empty;
        /// <summary>
        /// Count of open websocket connections whose gid is gid_web. Close events decrement it only
        /// while it is above zero, so it never goes negative.
        /// </summary>
        private int IsBrowserConnectedinWebsock = 0;
        /// <summary>
        /// Starts at default(DateTime), so the first token refresh always passes the ten-minute
        /// check in UpdateServerTokenforWebsock.
        /// </summary>
        private DateTime UpdateServerTokenTime;
        /// <summary>
        /// Identifies this account, profile and machine in every DBReadWrite request made for the
        /// machine's own rows.
        /// </summary>
        private ContentDetails contentDetails;
        /// <summary>
        /// Last alert payload sent, used to skip uploads when the alerts have not changed since the
        /// previous tick.
        /// </summary>
        string sPrevAlert = string.Empty;
        /// <summary>
        /// Static, so storage uploads from every ConnectedChannels instance in the process run one
        /// at a time, not just uploads from one object.
        /// </summary>
        static Object persistentlock = new object();
        /// <summary>
        /// Copies the parameters into fields, loads resource names used for the profile ini paths,
        /// and starts background work. When isRMEnabled is false, registration still runs but
        /// Register returns true without any request and the websocket is never opened.
        /// </summary>
        public ConnectedChannels(ChannelParams channelparams, bool isRMEnabled = true)
        {
            APPPATH = channelparams.AppPath;
            EXEPATH = channelparams.ExePath;
            username = channelparams.Username;
            profilename = channelparams.ProfileName;
            ELMERAIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBWINSERVERINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            APPID = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("Id");
            channelParam = channelparams;
            ServerIP = channelParam.ServerIP;
            machinename = channelparams.MachineName;
            UsernameforChannel = channelParam.UsernameforChannel;
            isRemoteManageEnabled = isRMEnabled;

            // The handlers are attached before any thread can add browser ids, so no add or remove
            // can happen without its pollers being created or stopped.
            connectedbrowserlist = new ExtendedList<string>();
            connectedbrowserlist.ItemAdded += new EventHandler<ListChangedEventArgs<string>>(connectedbrowserlist_ItemAdded);
            connectedbrowserlist.ItemRemoved += new EventHandler<ListChangedEventArgs<string>>(connectedbrowserlist_ItemRemoved);
            connectedbrowserlist.ItemsCleared += new EventHandler<EventArgs>(connectedbrowserlist_ItemsCleared);
            connectedbrowserlist.ItemRangeRemoved += new EventHandler<ListChangedEventArgs<string>>(connectedbrowserlist_ItemRangeRemoved);

            browserchannellist = new Dictionary<string, List<ChannelReadWrite>>();
            objUtil = new Util(APPPATH, string.Empty);
            httpcall = new HttpConnect(APPPATH, EXEPATH);
            UUID = channelparams.SytemUUID;
            PortNo = channelparams.PortNo;
            contentDetails = new ContentDetails() {
                cname = username,
                aname = UsernameforChannel,
                pname = profilename,
                mid = UUID
            };

            // Registration can loop with ten-minute sleeps until it succeeds or stop is set.
            // Running it on its own thread keeps the constructor from blocking, and in websocket
            // mode the channel is opened at the end of that thread.
            new Thread(() =>
            {
                RegisterMachineDetails(false);
            }).Start();

            // In websocket mode this returns at once; otherwise the browser poll loop starts here.
            startMonitorThread();

            // Sends an alive time every 26 seconds, but stays off until startMachineChannels sees
            // a live browser entry.
            timer_MachineActive = new Timer();
            timer_MachineActive.Interval = 26000;
            timer_MachineActive.Enabled = false;
            timer_MachineActive.Elapsed += new ElapsedEventHandler(timer_MachineActive_Elapsed);

            timer_BkpStatus = new Timer();
            timer_BkpStatus.Interval = 30000;
            timer_BkpStatus.Elapsed += new ElapsedEventHandler(timer_BkpStatus_Elapsed);
            timer_BkpStatus.Enabled = false;

            // Hourly non-forced upload. Start is called before the handler is attached, but no
            // tick can fire before an hour has passed, so none is lost.
            timer_serverupdate = new Timer();
            timer_serverupdate.Interval = 60 * 60 * 1000;
            timer_serverupdate.Start();
            timer_serverupdate.Elapsed += new ElapsedEventHandler(timer_serverupdate_Elapsed);

            // Runs once a minute, but only after StartWebsockChannel starts it.
            timer_websock_alert_update = new Timer();
            timer_websock_alert_update.Interval = 60 * 1000;
            timer_websock_alert_update.Elapsed += Timer_websock_alert_update_Elapsed;

            // Lets DBReadWrite ask this instance for a fresh token when a table request fails
            // authentication. StartWebsockChannel removes and re-adds the same handler, so it
            // stays attached once.
            if (channelparams.IsWebSock)
            {
                DBReadWrite.Instance.UpdateWebsockServerToken += Instance_UpdateWebsockServerToken;
                UpdateServerTokenTime = default(DateTime);
            }
            // When the network comes back, a forced upload of all channel types resends local
            // state.
            NetworkManager.AvailabilityChanged += NetworkManager_AvailabilityChanged;
        }

        /// <summary>
        /// A forced upload also runs the account status check at its end unless ForceEnable is set.
        /// </summary>
        private void NetworkManager_AvailabilityChanged(object sender, NetworkConnectionStatusChangedArgs e)
        {
            if (NetworkManager.IsAvailable)
            {
                UpdatePersistentStorage(true, ChannelType.all);
            }
        }

        /// <summary>
        /// Converts the current alerts to Base64 and inserts them into the register table only when
        /// the text is non-empty and differs from the last one sent. If ProcessRequest throws,
        /// sPrevAlert keeps its old value, so the same alerts are tried again on the next tick.
        /// </summary>
        private void Timer_websock_alert_update_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                string content = Util.ConvertToBase64(RemoteUtil.GetAlertsInJson(APPPATH, EXEPATH, username, profilename));
                if (!string.IsNullOrEmpty(content) && sPrevAlert != content)
                {
                    // The path is the websocket-URL Base64 of UsernameforChannel plus a slash. The
                    // body is an array holding one object whose only key is alert.
                    DBReadWrite.Instance.ProcessRequest(ServerIP, PortNo, Util.ConvertToBase64forWebsockURL(UsernameforChannel) + "/", contentDetails,
                        JArray.FromObject(new List<Dictionary<string, string>>()
                        { new Dictionary<string, string>() { { "alert", content } } }), ChannelType.register, channelParam.TokenServerTime.Token, DBChannelType.insert);
                    sPrevAlert = content;
                }
            }
            catch (Exception)
            {
                RemoteLog.Write_Trace("Timer_websock_alert_update_Elapsed locked");
            }

        }

        public string Username
        {
            get
            {
                return username;
            }
        }
        public bool IsWebsock
        {
            get
            {
                return channelParam.IsWebSock;
            }
        }
        /// <summary>
        /// Opens the websocket only in websocket mode and only if no connected client exists. Every
        /// early return releases the monitor, and the catch releases it when it is still held. When
        /// remote management is disabled, a client object is built but not opened, so a later
        /// enable builds another one.
        /// </summary>
        private void StartWebsockChannel()
        {
            try
            {
                if (System.Threading.Monitor.TryEnter(lockwebsockcall))
                {
                    if (!channelParam.IsWebSock)
                    {
                        Monitor.Exit(lockwebsockcall);
                        return;
                    }
                    if (wsClient != null && wsClient.IsConnected)
                    {
                        Monitor.Exit(lockwebsockcall);
                        return;
                    }
                    wsClient = new WebSocketClient(channelParam);

                    if (!isRemoteManageEnabled)
                    {
                        Monitor.Exit(lockwebsockcall);
                        return;
                    }
                    // The client is opened before its events are attached.
                    wsClient.OpenWebSock(false);
                    wsClient.JsonRequestReceived += Websocket_RequestReceived;
                    wsClient.DataReceived += Websock_DataReceived;
                    wsClient.WebscokAdoptMachineReceived += WsClient_WebscokAdoptMachineReceived;
                    wsClient.clientconnectionchanged += WsClient_clientconnectionchanged;
                    wsClient.WebsockPropagationDataReceived += WsClient_WebsockPropagationDataReceived;
                    wsClient.WebsockPolicyPropagationDataReceived += WsClient_WebsockPolicyPropagationDataReceived;
                    wsClient.UpdateWebsockServerToken += WsClient_UpdateWebsockServerToken;
                    // Removing before adding keeps exactly one subscription when this method runs
                    // again, since the constructor already subscribed once.
                    DBReadWrite.Instance.UpdateWebsockServerToken -= Instance_UpdateWebsockServerToken;
                    DBReadWrite.Instance.UpdateWebsockServerToken += Instance_UpdateWebsockServerToken;
                    // Same pattern for the alert timer: the handler stays attached once however
                    // often the channel restarts, and the timer is started again.
                    timer_websock_alert_update.Elapsed -= Timer_websock_alert_update_Elapsed;
                    timer_websock_alert_update.Elapsed += Timer_websock_alert_update_Elapsed;
                    timer_websock_alert_update.Start();
                    Monitor.Exit(lockwebsockcall);
                }
                else
                    RemoteLog.Write_Trace("StartWebsockChannel locked");
            }
            catch (Exception e)
            {
                if (System.Threading.Monitor.IsEntered(lockwebsockcall))
                    Monitor.Exit(lockwebsockcall);
                RemoteLog.Write_Trace("StartWebsockChannel: " + e.Message);
            }
        }

        /// <summary>
        /// Both token hooks funnel into one throttled refresh, so the websocket client and
        /// DBReadWrite share the ten-minute limit.
        /// </summary>
        private void WsClient_UpdateWebsockServerToken(string username, string profilename, UpdateServerTimeisCalledFrom updateServerTimeisCalledFrom)
        {
            UpdateServerTokenforWebsock(updateServerTimeisCalledFrom);
        }

        /// <summary>
        /// DBReadWrite uses the returned token for its retried request.
        /// </summary>
        private string Instance_UpdateWebsockServerToken(UpdateServerTimeisCalledFrom updateServerTimeisCalledFrom)
        {
            return UpdateServerTokenforWebsock(updateServerTimeisCalledFrom);
        }

        /// <summary>
        /// Restarts the server token at most once every ten minutes. For example, if two auth
        /// failures arrive three minutes apart, the first restarts the token and records the time,
        /// while the second only pushes the current token to the client and returns it. It returns
        /// an empty string if anything throws.
        /// </summary>
        private string UpdateServerTokenforWebsock(UpdateServerTimeisCalledFrom updateServerTimeisCalledFrom)
        {
            try
            {
                lock (lockupdateservertoken)
                {
                    // With UpdateServerTokenTime at its default value, the difference is
                    // centuries, so the first call always refreshes.
                    if ((DateTime.Now - UpdateServerTokenTime).TotalMinutes > 10)
                    {
                        RemoteLog.Write_Trace(string.Format("Remote Auth failed.{0}:::{1}:::{2}", username, profilename, updateServerTimeisCalledFrom));
                        channelParam.TokenServerTime.StartServerTime(ServerIP, PortNo, false);
                        UpdateServerTokenTime = DateTime.Now;
                    }
                    // The client is updated even when no refresh happened, so it always holds the
                    // same token object as channelParam.
                    if (wsClient != null)
                        wsClient.SetServerToken = channelParam.TokenServerTime;

                    return channelParam.TokenServerTime.Token;
                }
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("UpdateServerTokenforWebsock: " + e.Message);
                return string.Empty;
            }
        }

        private void WsClient_WebsockPolicyPropagationDataReceived(string username, string profilename, Object content)
        {
            try
            {
                if (WebsockPolicyPropagationDataReceived != null)
                {
                    WebsockPolicyPropagationDataReceived(username, profilename, content);
                }
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("WsClient_WebsockPolicyPropagationDataReceived: " + e.Message);
            }
        }

        /// <summary>
        /// The upload runs on a pool task, so the websocket callback returns at once instead of
        /// waiting on persistentlock and the server writes.
        /// </summary>
        private void WsClient_WebsockPropagationDataReceived(string username, string profilename, ChannelType channelType)
        {
            try
            {
                Task.Factory.StartNew(() => UpdatePersistentStorage(true, channelType));
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("WsClient_WebsockPropagationDataReceived: " + e.Message);
            }
        }

        /// <summary>
        /// Passes adoption on as a DataReceived command with Data "1", then raises
        /// AdoptMachineReceived with the same user and profile.
        /// </summary>
        private void WsClient_WebscokAdoptMachineReceived(string username, string profilename)
        {
            try
            {
                WebManageDataDetails webManageData = new WebManageDataDetails();
                webManageData.DataType = ChannelType.adoption;
                webManageData.Username = username;
                webManageData.ProfileName = profilename;
                webManageData.Data = "1";
                DataReceived(webManageData);
                if (AdoptMachineReceived != null)
                    AdoptMachineReceived(username, profilename);
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("WsClient_WebscokAdoptMachineReceived: " + e.Message);
            }
        }

        /// <summary>
        /// Keeps IsBrowserConnectedinWebsock, which IsBrowserConnected and progress sending depend
        /// on. A list message adds one if any entry has gid gid_web, however many such entries it
        /// holds. A connected or closed message looks only at the first array element. Malformed
        /// JSON throws and is logged, leaving the count unchanged.
        /// </summary>
        private void WsClient_clientconnectionchanged(string requestcontent, ChannelType channelType)
        {
            try
            {
                switch (channelType)
                {
                    case ChannelType.list:
                        // The gid comparison is case-insensitive because both sides are lowered
                        // before comparing.
                        var filteredItems = JsonConvert.DeserializeObject<List<ConnectedChannelList>>(requestcontent).Any(item => item.gid.ToLowerInvariant() == "gid_web");
                        if (filteredItems)
                        {
                            IsBrowserConnectedinWebsock = IsBrowserConnectedinWebsock + 1;
                            RemoteLog.Write_Trace("Websock Browser conneted. Total: " + IsBrowserConnectedinWebsock);
                        }
                        break;
                    case ChannelType.connected:
                        var gid = JArray.Parse(requestcontent)[0].ToObject<ConnectedChannelList>().gid;
                        if (gid.ToLowerInvariant() == "gid_web")
                        {
                            IsBrowserConnectedinWebsock = IsBrowserConnectedinWebsock + 1;
                            RemoteLog.Write_Trace("Websock Browser conneted. Total: " + IsBrowserConnectedinWebsock);
                        }
                        break;
                    case ChannelType.closed:
                        var gidclosed = JArray.Parse(requestcontent)[0].ToObject<ConnectedChannelList>().gid;
                        // The count is decremented only while it is above zero, so a close without
                        // a matching open leaves it at zero.
                        if (gidclosed.ToLowerInvariant() == "gid_web" && IsBrowserConnectedinWebsock > 0)
                        {
                            IsBrowserConnectedinWebsock = IsBrowserConnectedinWebsock - 1;
                            RemoteLog.Write_Trace("Websock Browser closed. Total: " + IsBrowserConnectedinWebsock);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("WsClient_clientconnectionchanged: " + e.Message);
            }
        }

        /// <summary>
        /// Relays websocket commands to the host without changing them.
        /// </summary>
        private void Websock_DataReceived(WebManageDataDetails webData)
        {
            if (DataReceived != null)
            {
                DataReceived(webData);
            }
        }

        /// <summary>
        /// Only stored here for callers; nothing in this class reads it.
        /// </summary>
        public string UsernameforMasterChannel
        {
            get;
            set;
        }
        /// <summary>
        /// When true, a forced UpdatePersistentStorage uploads data but skips the account status
        /// check.
        /// </summary>
        public bool ForceEnable
        {
            get;
            set;
        }
        /// <summary>
        /// Reads the _accstatus channel for this account, machine and profile over HTTP. On the old
        /// API the channel name is URL-encoded and the request is POST under HTTPS; on the new API
        /// the name is encrypted and GET is used. Any content other than NOOP is decrypted and
        /// raised as a startstop command.
        /// </summary>
        private void CheckAccStatus()
        {
            string Outdata = string.Empty;
            try
            {
                if (RemoteUtil.RunOldAPI)
                {
                    httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.OLDSUB,
                        "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + channelParam.SytemUUID + profilename + "_accstatus") + "&" + WebManageConstants.SEQ + "=1&" + WebManageConstants.PS + "=1&" + WebManageConstants.ST + "=" + channelParam.TokenServerTime.Token
                        , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                }
                else
                {
                    httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.SUB)
                        + "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(UsernameforChannel + channelParam.SytemUUID + profilename + "_accstatus") + "&" + WebManageConstants.SEQ + "=1&" + WebManageConstants.CON + "=1&" + WebManageConstants.PS + "=1&" + WebManageConstants.ST + "=" + channelParam.TokenServerTime.Token
                        , string.Empty, objUtil.GetProxyStatus(), "GET", ref Outdata);
                }
                // A RESET reply switches the process-wide API flag to the old format and calls
                // this method again, so the status is read with the old request shape.
                if (Util.GetJsonAttribValue(WebManageConstants.TYPE, Outdata) == WebManageConstants.RESET)
                {
                    RemoteUtil.RunOldAPI = true;
                    WebManageConstants.ConvertToOldAPI();
                    CheckAccStatus();
                }
                string outdata = Util.GetJsonAttribValue(WebManageConstants.CONTENT, Outdata);
                if (outdata != WebManageConstants.NOOP)
                {
                    outdata = Util.DecryptContent(outdata);
                    WebManageDataDetails webManageData = new WebManageDataDetails();
                    webManageData.DataType = ChannelType.startstop;
                    webManageData.Username = username;
                    webManageData.ProfileName = profilename;
                    webManageData.Data = outdata;
                    requestreceivechannel_DataReceived(webManageData);
                    RemoteLog.Write_Trace("CheckAccStatus: " + username + "::::" + profilename + ":::::" + outdata);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the startstop table and looks only at its first row, and only when that row's
        /// cname matches this user. The dk and blc keys must exist, or the indexer throws and the
        /// outer catch logs it, which also skips the delete check below.
        /// </summary>
        private void CheckAccStatusInWebsock()
        {
            try
            {
                DBResult responsedata = DBReadWrite.Instance.ProcessRequest(channelParam.ServerIP, PortNo, Util.ConvertToBase64forWebsockURL(channelParam.UsernameforChannel) + "/", contentDetails, string.Empty, ChannelType.startstop, channelParam.TokenServerTime.Token, DBChannelType.read);
                if (responsedata.Status)
                {
                    if (responsedata.Data != null)
                    {
                        DBJsonFormat DBdeserialized = JsonConvert.DeserializeObject<DBJsonFormat>(responsedata.Data.ToString());
                        if (DBdeserialized != null && DBdeserialized.content != null)
                        {
                            if (DBdeserialized.content is JArray)
                            {
                                List<Dictionary<string, string>> Jsondeserialized = (DBdeserialized.content as JArray).ToObject<List<Dictionary<string, string>>>();
                                if (Jsondeserialized.Count > 0)
                                {
                                    Dictionary<string, string> content = Jsondeserialized.First();
                                    if (content["cname"] == username)
                                    {
                                        string disablevalue = content["dk"];
                                        string blockvalue = content["blc"];
                                        // The command is raised when at least one of the two
                                        // values is non-empty. For example, dk "1" with blc ""
                                        // gives disable "1" and block "".
                                        if (!(string.IsNullOrEmpty(disablevalue) && string.IsNullOrEmpty(blockvalue)))
                                        {
                                            WebManageDataDetails webManageData = new WebManageDataDetails();
                                            webManageData.DataType = ChannelType.startstop;
                                            webManageData.Username = username;
                                            webManageData.ProfileName = profilename;
                                            webManageData.content = JObject.FromObject(new Dictionary<string, string>() { { "disable", disablevalue }, { "block", blockvalue } });
                                            requestreceivechannel_DataReceived(webManageData);
                                            RemoteLog.Write_Trace("CheckAccStatus: " + username + "::" + profilename + "::" + disablevalue + "::" + blockvalue);
                                        }
                                        // AddField4 is optional. Only the exact value "1" raises a
                                        // deletecomputer command carrying the row's mid, pname,
                                        // cname and hname.
                                        var deleteComputer = string.Empty;
                                        if (content.ContainsKey("AddField4"))
                                        {
                                            deleteComputer = content["AddField4"];
                                        }
                                        if (!string.IsNullOrWhiteSpace(deleteComputer) && deleteComputer == "1")
                                        {
                                            objUtil.Write_Trace("CheckAccStatusInWebsock() called with Deletecomputer flag set!");
                                            WebManageDataDetails webManageData = new WebManageDataDetails();
                                            webManageData.DataType = ChannelType.deletecomputer;
                                            webManageData.Username = username;
                                            webManageData.ProfileName = profilename;
                                            var content1 = new List<Dictionary<string, string >>();
                                            content1.Add(new Dictionary<string, string>() { { "mid", content["mid"] }, { "pname", content["pname"] }, { "cname", content["cname"]  }, { "hname", content["hname"] } });
                                            webManageData.content = JArray.FromObject(content1);
                                            requestreceivechannel_DataReceived(webManageData);
                                            RemoteLog.Write_Trace("DeleteComputer: " + username + "::" + profilename + "::" + deleteComputer);
                                        }
                                    }
                                    else
                                    {
                                        RemoteLog.Write_Trace("No records in registry found for " + username);
                                    }
                                }
                            }
                            else
                            {
                                RemoteLog.Write_Trace("CheckAccStatusinWebsock array failed for " + username + " :: " + DBdeserialized.content.ToString());
                            }
                        }
                    }
                }
                else
                {
                    RemoteLog.Write_Trace("CheckAccStatusinWebsock failed for " + username);
                }
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("CheckAccStatusinWebsock: " + e.Message);
            }
        }
        /// <summary>
        /// Each tick pushes one alive time, and errors are dropped so the timer keeps running.
        /// </summary>
        void timer_MachineActive_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                WriteActiveTimeinServer();
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// The hourly upload is not forced, so it never triggers the account status check.
        /// </summary>
        void timer_serverupdate_Elapsed(object sender, ElapsedEventArgs e)
        {
            UpdatePersistentStorage(false);
        }

        /// <summary>
        /// Asks the host for data by channel type and writes each entry through the active
        /// transport, then runs the account status check when forced. The static lock makes
        /// concurrent callers wait. With no UpdateServerRequest subscriber nothing happens at all,
        /// including the status check. An exception in any entry ends the loop, so later entries
        /// are not written in that run.
        /// </summary>
        public void UpdatePersistentStorage(bool forceupdate, ChannelType channelType = ChannelType.all)
        {
            lock (persistentlock)
            {
                try
                {
                    if (UpdateServerRequest != null)
                    {
                        foreach (var response in UpdateServerRequest(username, profilename, forceupdate, IsWebsock, channelType))
                        {
                            if (response.Key == ChannelType.backupset)
                            {
                                // In websocket mode all backup sets go in one insert, formatted by
                                // GetBackupsetJsonFormat.
                                if (channelParam.IsWebSock)
                                {
                                    var backupsetPostContent = RemoteUtil.GetBackupsetJsonFormat(response.Value.BackupsetDetails);
                                    DBReadWrite.Instance.ProcessRequest(channelParam.ServerIP, PortNo, Util.ConvertToBase64forWebsockURL(channelParam.UsernameforChannel) + "/", contentDetails,
                                                    backupsetPostContent, response.Key, channelParam.TokenServerTime.Token, DBChannelType.insert);
                                }
                                else
                                {
                                    // In HTTP mode each backup set gets its own write, keyed by
                                    // the set name.
                                    foreach (var backupset in response.Value.BackupsetDetails)
                                    {
                                        PersistantStorageWrite(response.Key, backupset.Value, backupset.Key);
                                    }
                                }
                            }
                            else
                            {
                                if (channelParam.IsWebSock)
                                {
                                    DBReadWrite.Instance.ProcessRequest(channelParam.ServerIP, PortNo, Util.ConvertToBase64forWebsockURL(channelParam.UsernameforChannel) + "/", contentDetails,
                                                    response.Value.content, response.Key, channelParam.TokenServerTime.Token, DBChannelType.insert);
                                }
                                else
                                {
                                    // The cast requires string content in HTTP mode; any other
                                    // type throws and ends this run.
                                    PersistantStorageWrite(response.Key, (string)response.Value.content, string.Empty);
                                }
                            }
                        }
                        if (forceupdate && !ForceEnable)
                        {
                            if (channelParam.IsWebSock)
                            {
                                CheckAccStatusInWebsock(); 
                            }
                            else
                            {
                                CheckAccStatus();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Registers with the transport's method and retries until it succeeds or stop is set.
        /// After a failed first attempt, each retry is followed by a ten-minute sleep before its
        /// result and stop are checked. The websocket is opened afterwards unless OnlyRegister is
        /// true, which SendData uses to re-register without touching the connection.
        /// </summary>
        private void RegisterMachineDetails(bool OnlyRegister)
        {
            var isRegistrationDone = channelParam.IsWebSock ? RegisterforWebsock() : Register();
            while (!isRegistrationDone && !stop)
            {
                isRegistrationDone = channelParam.IsWebSock ? RegisterforWebsock() : Register();
                Thread.Sleep(10 * 60 * 1000);
            }
            if (!OnlyRegister && IsWebsock)
            {
                StartWebsockChannel();
            }
        }

        /// <summary>
        /// Registers this machine over HTTP. The request shape depends on APPID: "1" pushes machine
        /// details, "4" pushes an XML item to the _computers channel, and any other value sends
        /// nothing, so the reply stays empty and false is returned. A non-empty reply, or an
        /// exception, falls through to return true.
        /// </summary>
        private bool Register()
        {
            string sJsonOutData = string.Empty;
            try
            {
                string nickname = objUtil.GetCompName(channelParam.Username);
                if (!isRemoteManageEnabled)
                {
                    return true;
                }
                if (APPID == "1")
                {
                    if (RemoteUtil.RunOldAPI)
                    {
                        string version = RemoteUtil.UseHttps ? "evs004" : "evs003";
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.OLDCDPUSH,
                            "?aname=" + HttpUtility.UrlEncode(UsernameforChannel) + "&" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel) + "&mid=" + objUtil.GetUUID(true) + "&hname=" + HttpUtility.UrlEncode(machinename) + "&pname=" + HttpUtility.UrlEncode(profilename) + "&nname=" + HttpUtility.UrlEncode(nickname) + "&ver=" + version + "&ct=0&type=win&st=" + channelParam.TokenServerTime.Token
                            , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref sJsonOutData);
                    }
                    else
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.CDPUSH) +
                        "&" + WebManageConstants.ANAME + "=" + Util.EncryptContent(UsernameforChannel) + "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(UsernameforChannel) + "&" +
                        WebManageConstants.PNAME + "=" + Util.EncryptContent(profilename) + "&" + WebManageConstants.HNAME + "=" + Util.EncryptContent(machinename) + "&" +
                        WebManageConstants.MID + "=" + Util.EncryptContent(objUtil.GetUUID(true)) + "&" + WebManageConstants.NNAME + "=" + Util.EncryptContent(nickname) + "&" + WebManageConstants.VER + "=evs004&ct=0&" +
                        WebManageConstants.TYPE + "=win&" + WebManageConstants.CON + "=1&dk=1&" + WebManageConstants.ST + "=" + channelParam.TokenServerTime.Token
                        , string.Empty, objUtil.GetProxyStatus(), "GET", ref sJsonOutData);
                    }
                }
                else if (APPID == "4")
                {
                    // SecurityElement.Escape replaces XML special characters, so a quote or
                    // ampersand in a machine or profile name cannot break the attribute values.
                    string content = string.Format(@"<item macid=""{0}"" macname=""{1}"" profname=""{2}"" type=""win""/>", objUtil.GetUUID(true), SecurityElement.Escape(machinename), SecurityElement.Escape(profilename));
                    if (RemoteUtil.RunOldAPI)
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.OLDPUSH,
                            "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + "_computers") + "&" + WebManageConstants.CONTENT + "=" + Util.EncryptContent(content) + "&" + WebManageConstants.PTV + "=2&ps=1&dc=1&st=" + channelParam.TokenServerTime.Token
                            , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref sJsonOutData);
                    }
                    else
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.PUSH)
                            + "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(UsernameforChannel + "_computers") + "&" + WebManageConstants.CONTENT + "=" + Util.EncryptContent(content) + "&" + WebManageConstants.PTV + "=2&" + WebManageConstants.PS + "=1&" + WebManageConstants.DC + "=1&" + WebManageConstants.CON + "=1&" + WebManageConstants.ST + "=" + channelParam.TokenServerTime.Token
                            , string.Empty, objUtil.GetProxyStatus(), "GET", ref sJsonOutData);
                    }
                }
                // A RESET reply switches later calls to the old API but does not resend this
                // registration; the non-empty reply still counts as success.
                if (Util.GetJsonAttribValue(WebManageConstants.TYPE, sJsonOutData) == WebManageConstants.RESET)
                {
                    RemoteUtil.RunOldAPI = true;
                    WebManageConstants.ConvertToOldAPI();
                }
                RemoteLog.Write_Trace("cname: " + UsernameforChannel + objUtil.GetUUID(true) + profilename + "::::::" + ServerIP + ":::" + sJsonOutData + "::" + machinename + "nickname:: " + nickname + ":::OS:: " + Util.GetOperatingSystem() + ":::Appversion:: " + Util.GetAppVersion());
                if (string.IsNullOrEmpty(sJsonOutData))
                {
                    return false;
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Inserts one registration row into the register table and returns the server's status,
        /// which the retry loop uses. If Data is null in the response, the trace line throws and
        /// false is returned, so the loop tries again.
        /// </summary>
        private bool RegisterforWebsock()
        {
            try
            {
                var registrationdetails = new Dictionary<string, string>();
                registrationdetails.Add("hname", machinename);
                registrationdetails.Add("nname", objUtil.GetCompName(channelParam.Username));
                registrationdetails.Add("os", "win");
                registrationdetails.Add("ver", "evs006");
                registrationdetails.Add("ct", "1");
                registrationdetails.Add("appver", Util.GetAppVersion() + "_" + Util.GetReleaseDate());
                registrationdetails.Add("lip", Util.GetLocalIPAddress());
                registrationdetails.Add("hip", Util.GetDefaultGateway());
                // For a computer marked as deleted, AddField4 "0" is sent and the _RMDelete
                // registry value is reset to "0" under both HKLM and HKCU, so the mark does not
                // survive re-registration.
                if (IDComponent.Utility.DeleteComputerUtil.IsComputerDeleted(channelParam.Username, channelParam.ProfileName))
                {
                    registrationdetails.Add("AddField4", "0");
                    var IDREGPATH = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IDREGPATH");
                    Util.WriteIntoRegistry("HKEY_LOCAL_MACHINE", @"SOFTWARE\" + IDREGPATH + @"\" + username + "\\", profilename + "_RMDelete", "0", "String");
                    Util.WriteIntoRegistry("HKEY_CURRENT_USER", @"SOFTWARE\" + IDREGPATH + @"\" + username + "\\", profilename + "_RMDelete", "0", "String");
                }
                DBResult response = DBReadWrite.Instance.ProcessRequest(ServerIP, PortNo, Util.ConvertToBase64forWebsockURL(UsernameforChannel) + "/", contentDetails, JArray.FromObject(new List<Dictionary<string, string>>() { registrationdetails }), ChannelType.register, channelParam.TokenServerTime.Token, DBChannelType.insert);
                RemoteLog.Write_Trace("Registered: " + string.Join(" :: ", registrationdetails.Values.ToArray()) + " :: " + response.Status + " :: " + ServerIP + " :: " + response.Data.ToString());
                return response.Status;
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("RegisterforWebsock: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Stops the live channels of the current transport. With stopMonitor true it also sets
        /// stop and disposes all four timers, which ends the monitor and registration loops. In
        /// HTTP mode the channel dictionary is then cleared and BrowserCollectionChanged is raised
        /// as cleared.
        /// </summary>
        public void StopAllChannels(bool stopMonitor)
        {
            try
            {
                if (channelParam.IsWebSock)
                {
                    if (wsClient != null)
                    {
                        // The client is stopped and dropped, and the token and alert hooks are
                        // removed. A later StartWebsockChannel builds a new client and hooks
                        // them again.
                        wsClient.StopWebsock();
                        wsClient = null;
                        DBReadWrite.Instance.UpdateWebsockServerToken -= Instance_UpdateWebsockServerToken;
                        timer_websock_alert_update.Enabled = false;
                        timer_websock_alert_update.Elapsed -= Timer_websock_alert_update_Elapsed;
                    }
                }
                else
                {
                    // Pollers are only flagged with Stop; each one ends on its own polling thread.
                    foreach (List<ChannelReadWrite> channels in browserchannellist.Values)
                    {
                        foreach (ChannelReadWrite channel in channels)
                        {
                            channel.Stop = true;
                        }
                    }
                }
                if (stopMonitor)
                {
                    stop = true;
                    timer_BkpStatus.Close();
                    timer_BkpStatus.Dispose();
                    timer_serverupdate.Close();
                    timer_serverupdate.Dispose();
                    timer_MachineActive.Close();
                    timer_MachineActive.Dispose();
                    timer_websock_alert_update.Close();
                    timer_websock_alert_update.Dispose();
                }

                if (!channelParam.IsWebSock)
                {
                    browserchannellist.Clear();
                    if (BrowserCollectionChanged != null)
                        BrowserCollectionChanged(username, channelParam.UsernameforChannel, ServerIP + ":" + PortNo, channelParam.TokenServerTime, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops and drops the pollers of a removed browser. An id without an entry throws
        /// KeyNotFoundException, which is dropped.
        /// </summary>
        private void connectedbrowserlist_ItemRemoved(object sender, ListChangedEventArgs<string> e)
        {
            try
            {
                foreach (ChannelReadWrite browserchannel in browserchannellist[e.item])
                {
                    browserchannel.Stop = true;
                }

                browserchannellist.Remove(e.item);
                RemoteLog.Write_Trace("Removed browser: " + username + "::::" + profilename + "::::" + e.item);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the three pollers for a new browser in HTTP mode. Dictionary.Add throws on a
        /// duplicate id, but callers check Contains before adding to the list.
        /// </summary>
        private void connectedbrowserlist_ItemAdded(object sender, ListChangedEventArgs<string> e)
        {
            try
            {
                if (!channelParam.IsWebSock)
                {
                    List<ChannelReadWrite> channellist = CreateChannelsForBrowser(e.item);
                    browserchannellist.Add(e.item, channellist);
                    RemoteLog.Write_Trace("Connected browser: " + username + "::::" + profilename + "::::" + e.item);
                }
                else
                {
                    RemoteLog.Write_Trace("Iswebsock set it as true.");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same as a single removal, applied to each id in the removed range; an unknown id stops
        /// the loop for the rest of the range.
        /// </summary>
        private void connectedbrowserlist_ItemRangeRemoved(object sender, ListChangedEventArgs<string> e)
        {
            try
            {
                foreach (string item in e.collection)
                {
                    foreach (ChannelReadWrite browserchannel in browserchannellist[item])
                    {
                        browserchannel.Stop = true;
                    }
                    browserchannellist.Remove(item);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stops the channels without stopping the monitor. In HTTP mode StopAllChannels already
        /// clears the dictionary and raises BrowserCollectionChanged, so subscribers see the
        /// cleared notice twice.
        /// </summary>
        private void connectedbrowserlist_ItemsCleared(object sender, EventArgs e)
        {
            try
            {
                StopAllChannels(false);
                browserchannellist.Clear();
                if (BrowserCollectionChanged != null)
                    BrowserCollectionChanged(username, channelParam.UsernameforChannel, ServerIP + ":" + PortNo, channelParam.TokenServerTime, true);
            }
            catch
            {
            }
        }
        /// <summary>
        /// HTTP mode counts ids in connectedbrowserlist, and websocket mode uses the gid_web
        /// connection counter.
        /// </summary>
        public bool IsBrowserConnected()
        {
            try
            {
                if (!channelParam.IsWebSock)
                {
                    if (connectedbrowserlist.Count > 0)
                    {
                        return true;
                    }
                }
                else
                {
                    return IsBrowserConnectedinWebsock > 0;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Creates, subscribes and starts the progress, request receiver and websock pollers for
        /// one browser. They are added to the list only after all three have started, so an
        /// exception returns an empty list. SendData later finds the progress poller by its exact
        /// type.
        /// </summary>
        private List<ChannelReadWrite> CreateChannelsForBrowser(string browserID)
        {
            List<ChannelReadWrite> Browserchannel = new List<ChannelReadWrite>();
            try
            {
                ProgressChannel progresschannel = new ProgressChannel(channelParam, browserID);
                progresschannel.DataReceived += new ChannelReadWrite.WebManageDataReceivedHandler(BackupsetChannel_DataReceived);
                progresschannel.StartPollingThread();

                RequestReceiverChannel requestreceiverchannel = new RequestReceiverChannel(channelParam, browserID);
                requestreceiverchannel.DataReceived += new ChannelReadWrite.WebManageDataReceivedHandler(requestreceivechannel_DataReceived);
                requestreceiverchannel.StartPollingThread();

                WebsockChannel websockchannel = new WebsockChannel(channelParam, browserID);
                websockchannel.WebsockRequestReceived += new WebsockChannel.WebManageWebsockHandler(longpollingchannel_WebsockRequestReceived);
                websockchannel.StartPollingThread();

                Browserchannel.Add(progresschannel);
                Browserchannel.Add(requestreceiverchannel);
                Browserchannel.Add(websockchannel);
            }
            catch
            {
                //continue
            }
            return Browserchannel;
        }

        /// <summary>
        /// With no subscriber or on an exception, the default pair is returned: default ChannelType
        /// key and null value.
        /// </summary>
        private KeyValuePair<ChannelType, Object> Websocket_RequestReceived(Object requestcontent, ChannelType channel)
        {
            var content = new KeyValuePair<ChannelType, Object>();
            try
            {
                if (WebsocketJsonRequestReceived != null)
                {
                    content = WebsocketJsonRequestReceived(new WebsockRequest() { channeltype = channel, JObjectContent = requestcontent, profilename = profilename, username = username });
                }
            }
            catch (Exception)
            {

            }
            return content;
        }

        /// <summary>
        /// Forwards only in HTTP mode; in websocket mode it returns an empty string.
        /// </summary>
        private string Websock_RequestReceived(string requestcontent, ChannelType channel)
        {
            string content = string.Empty;
            try
            {
                if (!channelParam.IsWebSock && WebsockRequestReceived != null)
                {
                    content = WebsockRequestReceived(new WebsockRequest() { channeltype = channel, request = requestcontent, profilename = profilename, username = username });
                }
            }
            catch (Exception)
            {
            }
            return content;
        }

        /// <summary>
        /// Reads the channel attribute from the request text by searching for CHANNEL followed by
        /// =" and maps it to a ChannelType before forwarding.
        /// </summary>
        public string longpollingchannel_WebsockRequestReceived(string requestcontent)
        {
            string content = string.Empty;
            try
            {
                if (WebsockRequestReceived != null)
                {
                    ChannelType channel = RemoteUtil.GetChannelType(Util.GetAttributeValue(WebManageConstants.CHANNEL + "=\"", requestcontent));
                    content = WebsockRequestReceived(new WebsockRequest() { channeltype = channel, request = requestcontent, profilename = profilename, username = username });
                }
            }
            catch (Exception)
            {
            }
            return content;
        }

        public void requestreceivechannel_DataReceived(WebManageDataDetails datadetails)
        {
            try
            {
                if (DataReceived != null)
                {
                    DataReceived(datadetails);
                }
            }
            catch
            {
            }
        }

        void BackupsetChannel_DataReceived(WebManageDataDetails datadetails)
        {
            try
            {
                if (DataReceived != null)
                {
                    DataReceived(datadetails);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Aborts any earlier monitor thread before starting a new one, so one poll loop runs per
        /// instance. Exceptions are rethrown, so a failure here escapes the constructor.
        /// </summary>
        void startMonitorThread()
        {
            try
            {
                if (channelParam.IsWebSock)
                    return;
                if (browserWatch != null)
                {
                    try
                    {
                        browserWatch.Abort();
                    }
                    catch
                    {
                    }
                }
                browserWatch = new Thread(MonitorConnectedBrowsers);
                browserWatch.Start();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Tells the server that this device took over another machine's profile. HTTP mode makes
        /// up to five attempts and sleeps three minutes after each empty reply, including the last;
        /// five empty replies block the caller for about fifteen minutes. Websocket mode opens a
        /// temporary client for the old machine and profile, sends one adoption message and closes
        /// it.
        /// </summary>
        public void SendAdoptionDetails(string oldMachineProfile, string macID, string deviceID)
        {
            if (!IsWebsock)
            {
                string Outdata = string.Empty;
                int retryCount = 5;
                try
                {
                    do
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/cbpush", "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + WebManageConstants.BROWSERCHANNEL) + "&did=" + HttpUtility.UrlEncode(deviceID) + "&pname=" + HttpUtility.UrlEncode(oldMachineProfile) + "&mid=" + HttpUtility.UrlEncode(macID) + "&dtime=" + channelParam.TokenServerTime.GetServerTime() + "&st=" + channelParam.TokenServerTime.Token
                            , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                        RemoteLog.Write_Trace("In Adoption writing , outdata :  " + Outdata);
                        if (string.IsNullOrEmpty(Outdata))
                        {
                            Thread.Sleep(3 * 60 * 1000);
                        }
                        retryCount--;
                    }
                    while (string.IsNullOrEmpty(Outdata) && retryCount > 0);
                }
                catch (Exception)
                {
                    RemoteLog.Write_Trace("Adoption writing failed.");
                }
            }
            else
            {
                var adoptionMsg = new Dictionary<string, string>();
                try
                {
                    adoptionMsg.Add("did", deviceID);
                    adoptionMsg.Add("pname", oldMachineProfile);

                    // The temporary client is built from these parameters with the old machine id
                    // and profile set.
                    ChannelParams chParams = channelParam; chParams.SytemUUID = macID; chParams.ProfileName = oldMachineProfile;
                    WebSocketClient wsClient = new WebSocketClient(chParams);
                    wsClient.OpenWebSock(true);
                    int retryCount = 1;
                    // Waits for the connection with one-second sleeps and gives up after eleven
                    // sleeps, about eleven seconds.
                    while (!wsClient.IsConnected)
                    {
                        Thread.Sleep(1000);
                        if (retryCount > 10)
                            break;
                        retryCount++;
                    }
                    if (wsClient.IsConnected)
                    {
                        // The three-second pause gives the message time to go out before the
                        // client is stopped.
                        wsClient.SendMessage(JObject.FromObject(adoptionMsg), ChannelType.adoption, null);
                        Thread.Sleep(3000);
                        wsClient.StopWebsock();
                    }
                    else
                    {
                        RemoteLog.Write_Trace("Sending Adoption msg falied.");
                    }
                }
                catch (Exception)
                {
                    RemoteLog.Write_Trace("Adoption writing failed in websock.");
                }
            }
        }

        public string GetServerIPAddress()
        {
            string serveripaddress = string.Empty;
            try
            {
                serveripaddress = channelParam.ServerIP;
            }
            catch (Exception)
            {
            }
            return serveripaddress;
        }

        public string GetServerTime()
        {
            string servertime = string.Empty;
            try
            {
                servertime = channelParam.TokenServerTime.GetServerTime();
            }
            catch (Exception)
            {
            }
            return servertime;
        }
        /// <summary>
        /// Long-polls the browser channel every BrowserThreadSleep milliseconds until stop is set.
        /// Each reply either switches to the old API, refreshes the token, updates the browser
        /// list, or clears the list and stops the alive timer. While remote management is disabled
        /// it only sleeps.
        /// </summary>
        void MonitorConnectedBrowsers()
        {
            string sJsonOutData = string.Empty;
            // TryCount starts at 3 and is never reset. The first auth failure refreshes the token
            // at once, and every later one, at 4 and above, first waits two minutes.
            var TryCount = 3;
            try
            {
                RemoteLog.Write_Trace("sst: " + channelParam.TokenServerTime.GetServerTime());
                while (!stop)
                {
                    if (!isRemoteManageEnabled)
                    {
                        Thread.Sleep(BrowserThreadSleep);
                        continue;
                    }

                    // The request shape follows the API flag. On the new API the query string is
                    // joined to the entry point, so args starts with & instead of ?.
                    string subcmd = RemoteUtil.RunOldAPI ? WebManageConstants.OLDSUB : WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.SUB);
                    // Only APPID "1" adds ps=1 and uses BROWSERCHANNEL as the channel suffix;
                    // other values use _browsers.
                    string ps = APPID == "1" ? WebManageConstants.PS + "=1&" : string.Empty;
                    string channelname = APPID == "1" ? WebManageConstants.BROWSERCHANNEL : "_browsers";
                    string args = RemoteUtil.RunOldAPI ? "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + channelname) + "&" + ps + WebManageConstants.SEQ + "=1&st=" : "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(UsernameforChannel + channelname) + "&" + WebManageConstants.SEQ + "=1&" + WebManageConstants.CON + "=1&" + ps + WebManageConstants.ST + "=";
                    // A return value of 0 counts as a completed call; other values go to the else
                    // branch, which only handles empty or auth-failure replies.
                    if (httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + subcmd,
                    args + channelParam.TokenServerTime.Token
                        , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref sJsonOutData) == 0)
                    {
                        if (Util.GetJsonAttribValue(WebManageConstants.TYPE, sJsonOutData) == WebManageConstants.RESET) //Set fallback mech
                        {
                            RemoteLog.Write_Trace("Started fall-Back mechanism.");
                            RemoteUtil.RunOldAPI = true;
                            WebManageConstants.ConvertToOldAPI();
                        }
                        else if (Util.GetJsonAttribValue(WebManageConstants.TYPE, sJsonOutData) == WebManageConstants.USER_AUTHENTICATION_FAILED)
                        {
                            RemoteLog.Write_Trace("Remote Auth failed." + username + ":::" + profilename + ":::" + TryCount);
                            if (TryCount > 3)
                            {
                                RemoteLog.Write_Trace("CC 2 mins sleep");
                                Thread.Sleep(2 * 60 * 1000);
                            }
                            channelParam.TokenServerTime.StartServerTime(ServerIP, PortNo, false);
                            TryCount++;
                        }
                        else if (!string.IsNullOrEmpty(sJsonOutData) && Util.GetJsonAttribValue(WebManageConstants.TYPE, sJsonOutData) != WebManageConstants.NOOP)
                        {
                            // APPID "1" replies are JSON holding device and browser arrays; others
                            // hold ### separated encrypted entries.
                            if (APPID == "1")
                            {
                                GetAdoptedMachineList(sJsonOutData);
                                SetBrowserDetails(sJsonOutData);
                            }
                            else
                            {
                                SetMachineList(sJsonOutData);
                            }

                        }
                        else
                        {
                            // A NOOP or empty reply means no browser is polling, so the list is
                            // cleared, which stops all pollers, the alive timer is stopped, and
                            // polling slows to 10 seconds.
                            connectedbrowserlist.Clear();
                            //stopping channels as well
                            stoptMachineChannels();
                            BrowserThreadSleep = 10000;
                        }
                    }
                    else
                    {
                        if (Util.GetJsonAttribValue(WebManageConstants.TYPE, sJsonOutData) == WebManageConstants.USER_AUTHENTICATION_FAILED || string.IsNullOrEmpty(Util.GetJsonAttribValue(WebManageConstants.TYPE, sJsonOutData)))
                        {
                            if (string.IsNullOrEmpty(Util.GetJsonAttribValue(WebManageConstants.TYPE, sJsonOutData)))
                            {
                                RemoteLog.Write_Trace("Monitor empty." + username + ":::" + profilename + ":::" + TryCount);
                            }
                            else
                            {
                                RemoteLog.Write_Trace("1Remote Auth fail." + username + ":::" + profilename + ":::" + TryCount);
                                if (TryCount > 3)
                                {
                                    RemoteLog.Write_Trace("CC 2 mins sleep1");
                                    Thread.Sleep(2 * 60 * 1000);
                                }
                                channelParam.TokenServerTime.StartServerTime(ServerIP, PortNo, false);
                                TryCount++;
                            }
                        }

                    }
                    Thread.Sleep(BrowserThreadSleep);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Handles adoption entries for APPID "1". An entry whose did matches the DeviceId in the
        /// local profile ini is raised as an adoption and removed from the server. Any other entry
        /// is removed once it is more than two days older than the server time; for example, a
        /// dtime three days back is removed and one a day back is kept. A missing key throws into
        /// the outer catch, which skips the remaining entries.
        /// </summary>
        private void GetAdoptedMachineList(string outdata)
        {
            try
            {
                if (!isRemoteManageEnabled)
                {
                    return;
                }
                JToken content = JObject.Parse(outdata)[WebManageConstants.CONTENT];
                if (content != null && ((JObject)content).ContainsKey("device"))
                {
                    JToken[] adoptionlist = content["device"].ToArray();
                    if (adoptionlist != null)
                    {
                        foreach (JToken value in adoptionlist)
                        {
                            string did = value["did"].ToString();
                            string mid = value["mid"].ToString();
                            string pname = value["pname"].ToString();
                            string dtime = value["dtime"].ToString();
                            string LocalDeviceid = string.Empty;
                            // The local DeviceId is read again for each entry.
                            objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, ELMERAIDRIVE, "DeviceId", ref LocalDeviceid);
                            if (!string.IsNullOrEmpty(did) && did == LocalDeviceid)
                            {
                                RemoteLog.Write_Trace("stage 2 details, did : " + did + ", mid : " + mid + ", pname : " + pname + ", token : " + dtime);
                                WebManageDataDetails webManageData = new WebManageDataDetails();
                                webManageData.DataType = ChannelType.adoption;
                                webManageData.Username = username;
                                webManageData.ProfileName = pname;
                                webManageData.Data = "1";
                                DataReceived(webManageData);
                                RemoveAdoptionDetails(did, mid, pname, dtime);
                                // The event passes this instance's profile, while DataReceived
                                // above carries the profile from the entry.
                                if (AdoptMachineReceived != null)
                                    AdoptMachineReceived(username, profilename);
                            }
                            else
                            {
                                try
                                {
                                    DateTime? token_creation_time = Util.LongtoDatetime(dtime);
                                    DateTime? token_live_time = Util.LongtoDatetime(channelParam.TokenServerTime.GetServerTime());
                                    TimeSpan? remainingtime = (token_live_time - token_creation_time.Value);
                                    if (remainingtime.Value.TotalDays > 2)
                                    {
                                        RemoteLog.Write_Trace("GetAdoptedMachineList Idle state, did : " + did + ", mid : " + mid + ", pname : " + pname + ", token : " + dtime);
                                        RemoveAdoptionDetails(did, mid, pname, dtime);
                                    }
                                }
                                catch (Exception)
                                {
                                    RemoteLog.Write_Trace("Exception in old device removal, did : " + did + ", mid : " + mid + ", pname : " + pname + ", token : " + dtime);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("Exception in GetAdoptedMachineList : " + e.Message);
            }
        }

        /// <summary>
        /// Removes one adoption entry with rm=1, sending back the same values that were read. The
        /// old API uses the BROWSERCHANNEL suffix and the other path uses _browser.
        /// </summary>
        private void RemoveAdoptionDetails(string deviceID, string macID, string profileName, string token)
        {

            string Outdata = string.Empty;
            try
            {
                if (RemoteUtil.RunOldAPI)
                {
                    httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/cbpush", "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + WebManageConstants.BROWSERCHANNEL) + "&did=" + HttpUtility.UrlEncode(deviceID) + "&pname=" + HttpUtility.UrlEncode(profileName) + "&mid=" + HttpUtility.UrlEncode(macID) + "&dtime=" + HttpUtility.UrlEncode(token) + "&rm=1&st=" + channelParam.TokenServerTime.Token
                        , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                }
                else
                {
                    RemoteLog.Write_Trace("In adopt else condition");
                    httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/cbpush", "?cname=" + HttpUtility.UrlEncode(UsernameforChannel + "_browser") + "&did=" + HttpUtility.UrlEncode(deviceID) + "&pname=" + HttpUtility.UrlEncode(profileName) + "&mid=" + HttpUtility.UrlEncode(macID) + "&dtime=" + HttpUtility.UrlEncode(token) + "&rm=1&st=" + channelParam.TokenServerTime.Token
                        , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                }
                RemoteLog.Write_Trace("Adopted machine removal success, outdata : " + Outdata);
            }
            catch (Exception)
            {
                RemoteLog.Write_Trace("Adopted machine removal failed");
            }
        }

        /// <summary>
        /// Runs only when the alive timer is off, so repeated calls for several browsers start it
        /// once. It sends one alive time at once, then every 26 seconds, and raises
        /// BrowserCollectionChanged as not cleared.
        /// </summary>
        private void startMachineChannels()
        {
            try
            {
                if (!timer_MachineActive.Enabled)
                {
                    timer_MachineActive.Enabled = true;
                    WriteActiveTimeinServer();
                    if (BrowserCollectionChanged != null)
                        BrowserCollectionChanged(username, channelParam.UsernameforChannel, ServerIP + ":" + PortNo, channelParam.TokenServerTime, false);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Mirror of startMachineChannels: it acts only when the timer is on and raises the cleared
        /// notice once.
        /// </summary>
        private void stoptMachineChannels()
        {
            try
            {
                //timer_MachineActive.Enabled must be false to start channels
                if (timer_MachineActive.Enabled)
                {
                    timer_MachineActive.Enabled = false;
                    if (BrowserCollectionChanged != null)
                        BrowserCollectionChanged(username, channelParam.UsernameforChannel, ServerIP + ":" + PortNo, channelParam.TokenServerTime, true);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Parses the ### separated browser entries for APPIDs other than "1". Each entry is
        /// decrypted and its browserid, time and stage read. An entry younger than five minutes of
        /// server time is live: its id is added when stage equals UUID plus profilename, otherwise
        /// it only starts the alive timer. Older entries are dropped from the list and removed on
        /// the server. For example, with server time 10:07, an entry from 10:03 is live and one
        /// from 10:01 is stale.
        /// </summary>
        private void SetMachineList(string sJsonOutData)
        {
            List<string> connectedBrowsersList = new List<string>();
            try
            {
                if (!isRemoteManageEnabled)
                {
                    return;
                }
                List<string> RemoveBrowserList = new List<string>();
                string browsersinfo = Util.GetJsonAttribValue(WebManageConstants.CONTENT, sJsonOutData);
                if (!string.IsNullOrEmpty(browsersinfo))
                {
                    foreach (string browserinfo in browsersinfo.Split(new string[] { "###" },
                        StringSplitOptions.RemoveEmptyEntries))
                    {
                        string data = Util.DecryptContent(browserinfo);
                        string browserid = Util.GetAttributeValue("browserid=\"", data);
                        string servertokentime = Util.GetAttributeValue("time=\"", data);
                        string stage = Util.GetAttributeValue("stage=\"", data);

                        DateTime? token_creation_time = Util.LongtoDatetime(servertokentime);
                        // When the server time cannot be parsed, the local clock is used instead.
                        DateTime token_live_time = Util.LongtoDatetime(channelParam.TokenServerTime.GetServerTime()) ?? DateTime.Now;
                        if (token_creation_time != null)
                        {
                            // An entry whose time cannot be parsed is neither live nor stale and
                            // is left alone.
                            if ((token_live_time - token_creation_time.Value).TotalMinutes < 5)
                            {
                                if (HttpUtility.UrlDecode(stage) == UUID + profilename)
                                {
                                    if (!connectedbrowserlist.Contains(browserid))
                                    {
                                        connectedbrowserlist.Add(browserid);
                                        startMachineChannels();
                                    }
                                    // A pending propagation is pushed once as a forced upload, and
                                    // then the process-wide flag is cleared.
                                    if (RemoteUtil.IsDataPropagated)
                                    {
                                        RemoteLog.Write_Trace("Backward propagation started, stage : " + stage);
                                        UpdatePersistentStorage(true);
                                        RemoteUtil.IsDataPropagated = false;
                                    }
                                }

                                else
                                {
                                    connectedBrowsersList.Add(browserid);
                                    startMachineChannels();
                                }
                                // Every live entry starts its own thread for a non-forced upload,
                                // so several live entries in one poll start several uploads that
                                // wait on persistentlock.
                                new Thread(() =>
                                {
                                    UpdatePersistentStorage(false);
                                }).Start();
                                BrowserThreadSleep = 5000;
                            }
                            else
                            {
                                if (connectedbrowserlist.Contains(browserid))
                                {
                                    connectedbrowserlist.Remove(browserid);
                                }
                                RemoveBrowserList.Add(browserinfo);
                            }
                        }

                        // These checks run after each entry, so the remove push can be sent more
                        // than once per poll, each time with the list gathered so far.
                        if (connectedBrowsersList.Count == 0 && connectedbrowserlist.Count == 0)
                        {
                            BrowserThreadSleep = 10000;
                        }
                        if (RemoveBrowserList.Count > 0)
                        {
                            RemoveInActiveBrowsers(browsersinfo, RemoveBrowserList);
                        }
                    }
                }
                else
                {
                    // Empty content clears the list, which stops all browser pollers through
                    // ItemsCleared.
                    connectedbrowserlist.Clear();
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// JSON version of SetMachineList for APPID "1", reading bid, time and stage from the
        /// browser array. The five-minute rule and the stage match are the same, but no background
        /// upload is started here.
        /// </summary>
        private void SetBrowserDetails(string sJsonOutData)
        {
            List<string> connectedBrowsersList = new List<string>();
            try
            {
                if (!isRemoteManageEnabled)
                {
                    return;
                }
                List<string> RemoveBrowserList = new List<string>();
                JToken content = JObject.Parse(sJsonOutData)[WebManageConstants.CONTENT];

                if (content != null)
                {
                    JToken[] browserinfo = content["browser"].ToArray();
                    string browserid = string.Empty;
                    string stage = string.Empty;
                    string servertokentime = string.Empty;
                    if (browserinfo != null)
                    {
                        foreach (JToken information in browserinfo)
                        {
                            browserid = information["bid"].ToString();
                            servertokentime = information["time"].ToString();
                            stage = information["stage"].ToString();
                            DateTime? token_creation_time = Util.LongtoDatetime(servertokentime);
                            DateTime token_live_time = Util.LongtoDatetime(channelParam.TokenServerTime.GetServerTime()) ?? DateTime.Now;
                            if (token_creation_time != null)
                            {
                                if ((token_live_time - token_creation_time.Value).TotalMinutes < 5)
                                {
                                    if (HttpUtility.UrlDecode(stage) == UUID + profilename)
                                    {
                                        if (!connectedbrowserlist.Contains(browserid))
                                        {
                                            connectedbrowserlist.Add(browserid);
                                            startMachineChannels();
                                        }
                                        if (RemoteUtil.IsDataPropagated)
                                        {
                                            RemoteLog.Write_Trace("Backward propagation started, stage : " + stage);
                                            UpdatePersistentStorage(true);
                                            RemoteUtil.IsDataPropagated = false;
                                        }
                                    }

                                    else
                                    {
                                        connectedBrowsersList.Add(browserid);
                                        startMachineChannels();
                                    }
                                    BrowserThreadSleep = 5000;
                                }
                                else
                                {
                                    if (connectedbrowserlist.Contains(browserid))
                                    {
                                        connectedbrowserlist.Remove(browserid);
                                    }
                                    // The whole JSON entry is kept so the removal below can read
                                    // its own bid, stage and time.
                                    RemoveBrowserList.Add(information.ToString());
                                }
                            }
                        }
                    }
                    // Polling slows back to 10 seconds only when no live entry of either kind was
                    // seen in this reply.
                    if (connectedBrowsersList.Count == 0 && connectedbrowserlist.Count == 0)
                    {
                        BrowserThreadSleep = 10000;
                    }

                    if (RemoveBrowserList.Count > 0)
                    {
                        // Each stale entry is sent with its own values.
                        foreach (string removebrowser in RemoveBrowserList)
                        {
                            JToken staleinfo = JToken.Parse(removebrowser);
                            RemoveBrowserDetails(staleinfo["bid"].ToString(), staleinfo["stage"].ToString(), staleinfo["time"].ToString(), profilename);
                        }
                    }
                }
                else
                {
                    connectedbrowserlist.Clear();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Writes the browser channel back without the stale entries. Only occurrences followed by
        /// ### are cut, so for example "A###B###" with A stale becomes "B###". When nothing
        /// remains, the channel is cleared instead of pushed; ps=2 marks the push.
        /// </summary>
        private void RemoveInActiveBrowsers(string browsers, List<string> removebrowserlist)
        {
            string Outdata = string.Empty;
            try
            {
                foreach (string removebrowser in removebrowserlist)
                {
                    browsers = browsers.Replace(removebrowser + "###", string.Empty);
                }
                if (!string.IsNullOrEmpty(browsers))
                {
                    if (RemoteUtil.RunOldAPI)
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.OLDPUSH, "?" +
                        WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + WebManageConstants.BROWSERCHANNEL) + "&" + WebManageConstants.CONTENT + "=" + HttpUtility.UrlEncode(browsers) + "&ps=2&st=" + channelParam.TokenServerTime.Token
                        , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                    }
                    else
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.PUSH) + "&" +
                        WebManageConstants.CNAME + "=" + Util.EncryptContent(UsernameforChannel + WebManageConstants.BROWSERCHANNEL) + "&" + WebManageConstants.CONTENT + "=" + Util.EncryptContent(browsers) + "&" + WebManageConstants.PS + "=2&" + WebManageConstants.CON + "=1&" + WebManageConstants.ST + "=" + channelParam.TokenServerTime.Token
                        , string.Empty, objUtil.GetProxyStatus(), "GET", ref Outdata);
                    }
                }
                else
                {
                    if (RemoteUtil.RunOldAPI)
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.OLDCLEAR, "?" +
                            WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + WebManageConstants.BROWSERCHANNEL) + "&" + WebManageConstants.SEQ + "=1&st=" + channelParam.TokenServerTime.Token
                            , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                    }
                    else
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.CLEAR) + "&" +
                         WebManageConstants.CNAME + "=" + Util.EncryptContent(UsernameforChannel + WebManageConstants.BROWSERCHANNEL) + "&" + WebManageConstants.SEQ + "=1&" + WebManageConstants.CON + "=1&" + WebManageConstants.ST + "=" + channelParam.TokenServerTime.Token
                         , string.Empty, objUtil.GetProxyStatus(), "GET", ref Outdata);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Removes one browser entry through cbpush with rm=1. The old API uses the BROWSERCHANNEL
        /// suffix and the other path uses _browser.
        /// </summary>
        private void RemoveBrowserDetails(string browserID, string stage, string time, string profName)
        {
            string Outdata = string.Empty;
            try
            {
                if (RemoteUtil.RunOldAPI)
                {
                    httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/cbpush", "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + WebManageConstants.BROWSERCHANNEL) + "&pname=" + HttpUtility.UrlEncode(profName) + "&bid=" + HttpUtility.UrlEncode(browserID) + "&stage=" + HttpUtility.UrlEncode(stage) + "&time=" + HttpUtility.UrlEncode(time) + "&rm=1&st=" + channelParam.TokenServerTime.Token
                        , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                }
                else
                {
                    RemoteLog.Write_Trace("In Browser else condition");
                    httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/cbpush", "?cname=" + HttpUtility.UrlEncode(UsernameforChannel + "_browser") + "&pname=" + HttpUtility.UrlEncode(profName) + "&bid=" + HttpUtility.UrlEncode(browserID) + "&stage=" + HttpUtility.UrlEncode(stage) + "&time=" + HttpUtility.UrlEncode(time) + "&rm=1&st=" + channelParam.TokenServerTime.Token
                        , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                }
                RemoteLog.Write_Trace("Browser detail success. outdata : " + Outdata);
            }
            catch (Exception)
            {
                RemoteLog.Write_Trace("Browser detail deletion failed.");
            }
        }

        /// <summary>
        /// Routes one outgoing item by channel type. Progress updates go to each HTTP progress
        /// poller or, in websocket mode, out as a live message when a browser is counted. A
        /// register request re-registers without reopening the websocket. Anything else is sent
        /// live and written to the table in websocket mode, or written to server storage in HTTP
        /// mode.
        /// </summary>
        public void SendData(SendDataDetails datatosend)
        {
            try
            {
                if (datatosend.channeltype == ChannelType.progress)
                {
                    if (!channelParam.IsWebSock)
                    {
                        foreach (List<ChannelReadWrite> responsechannel in browserchannellist.Values)
                        {
                            var browserchannel = responsechannel.FirstOrDefault(channel => channel.GetType() == typeof(ProgressChannel));
                            if (browserchannel != null)
                            {
                                // The HTTP pollers only hold the latest status; each browser's
                                // poller sends it on its own schedule.
                                browserchannel.CurrentProgressStatus = datatosend.datatosend;
                            }
                        }
                    }
                    else
                    {
                        if (wsClient != null && IsBrowserConnected())
                            wsClient.SendMessage(datatosend.JObjectContent, ChannelType.progress, null);
                    }
                }
                else if (datatosend.channeltype == ChannelType.register)
                {
                    RegisterMachineDetails(true);
                }
                else
                {
                    if (channelParam.IsWebSock)
                    {
                        // Backup status is never sent as a live message here; it only goes to the
                        // database write below. Without a client, no live message is sent.
                        if (datatosend.JObjectContent != null && wsClient != null && wsClient.IsConnected && datatosend.channeltype != ChannelType.backupstatus)
                            wsClient.SendMessage(datatosend.JObjectContent, datatosend.channeltype, null);
                        // datatowrite decides whether a table write happens; schedulerdelete
                        // deletes rows and every other type inserts.
                        if (datatosend.datatowrite != null)
                            if (datatosend.channeltype == ChannelType.schedulerdelete)
                            {
                                DBReadWrite.Instance.ProcessRequest(channelParam.ServerIP, PortNo, Util.ConvertToBase64forWebsockURL(channelParam.UsernameforChannel) + "/", contentDetails,
                                       datatosend.datatowrite, datatosend.channeltype, channelParam.TokenServerTime.Token, DBChannelType.delete);
                            }
                            else
                            {
                                DBReadWrite.Instance.ProcessRequest(channelParam.ServerIP, PortNo, Util.ConvertToBase64forWebsockURL(channelParam.UsernameforChannel) + "/", contentDetails,
                                       datatosend.datatowrite, datatosend.channeltype, channelParam.TokenServerTime.Token, DBChannelType.insert);
                            }
                    }
                    else
                        ServerStorageWrite(datatosend);
                }
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("Failed to send data : " + e.Message);
            }
        }

        /// <summary>
        /// datatowrite must be a string here, or the cast throws and is logged; datatosend is
        /// passed as the backup set name.
        /// </summary>
        private void ServerStorageWrite(SendDataDetails datatosend)
        {
            try
            {
                PersistantStorageWrite(datatosend.channeltype, (string)datatosend.datatowrite, datatosend.datatosend);
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("Failed to write tot server storage : " + e.Message);
            }
        }

        /// <summary>
        /// Writes to a storage key built from UsernameforChannel, the machine UUID, the profile and
        /// a suffix for the type. A backup set uses its own name as the suffix, so set X on profile
        /// P is stored under the account name plus UUID plus P plus X. The log key leaves out the
        /// profile when APPID is "1", and types not listed are ignored.
        /// </summary>
        private void PersistantStorageWrite(ChannelType channeltype, string datatowrite, string backupsetname)
        {
            if (channeltype == ChannelType.backupset)
            {
                PersistentStorageReadWrite.Instance.Write(ServerIP, PortNo, UsernameforChannel + objUtil.GetUUID(true) + profilename + backupsetname, datatowrite, channelParam.TokenServerTime.Token);
            }
            else if (channeltype == ChannelType.backupstatus)
            {
                PersistentStorageReadWrite.Instance.Write(ServerIP, PortNo, UsernameforChannel + objUtil.GetUUID(true) + profilename + "_bkpstatus", datatowrite, channelParam.TokenServerTime.Token);
            }
            else if (channeltype == ChannelType.scheduler)
            {
                PersistentStorageReadWrite.Instance.Write(ServerIP, PortNo, UsernameforChannel + objUtil.GetUUID(true) + profilename + "_sch", datatowrite, channelParam.TokenServerTime.Token);
            }
            else if (channeltype == ChannelType.settings)
            {
                PersistentStorageReadWrite.Instance.Write(ServerIP, PortNo, UsernameforChannel + objUtil.GetUUID(true) + profilename + "_setting", datatowrite, channelParam.TokenServerTime.Token);
            }
            else if (channeltype == ChannelType.log)
            {
                var lprofilename = APPID == "1" ? string.Empty : profilename;
                PersistentStorageReadWrite.Instance.WriteLog(ServerIP, PortNo, UsernameforChannel + objUtil.GetUUID(true) + lprofilename + "_log", datatowrite, channelParam.TokenServerTime.Token);
            }
            else if (channeltype == ChannelType.startstop)
            {
                PersistentStorageReadWrite.Instance.WriteRemoteManageStatus(ServerIP, PortNo, UsernameforChannel + objUtil.GetUUID(true) + profilename + "_accstatus", datatowrite, channelParam.TokenServerTime.Token);
            }
            else if (channeltype == ChannelType.bkpsetnames)
            {
                PersistentStorageReadWrite.Instance.Write(ServerIP, PortNo, UsernameforChannel + objUtil.GetUUID(true) + profilename + "_bkpnames", datatowrite, channelParam.TokenServerTime.Token);
            }
            else if (channeltype == ChannelType.archivecleanup)
            {
                PersistentStorageReadWrite.Instance.Write(ServerIP, PortNo, UsernameforChannel + objUtil.GetUUID(true) + profilename + "_archivecleanup", datatowrite, channelParam.TokenServerTime.Token);
            }
        }

        /// <summary>
        /// Reads another machine's stored data by its id and profile, using the same key layout as
        /// PersistantStorageWrite. Backup sets are read under fixed Default BackupSet_ and
        /// LocalBackupSet_ names with the profile appended. Other types, and failures, return an
        /// empty string.
        /// </summary>
        public string PersistantStorageRead(string oldMacProfile, string oldMacID, ChannelType channelType)
        {
            string outdata = string.Empty;
            try
            {
                if (channelType == ChannelType.defaultbackupset)
                {
                    string backupsetfile = "Default BackupSet_" + oldMacProfile;
                    outdata = PersistentStorageReadWrite.Instance.Read(ServerIP, PortNo, UsernameforChannel + oldMacID + oldMacProfile + backupsetfile, channelParam.TokenServerTime.Token);
                }
                else if (channelType == ChannelType.localbackupset)
                {
                    string backupsetfile = "LocalBackupSet_" + oldMacProfile;
                    outdata = PersistentStorageReadWrite.Instance.Read(ServerIP, PortNo, UsernameforChannel + oldMacID + oldMacProfile + backupsetfile, channelParam.TokenServerTime.Token);
                }
                else if (channelType == ChannelType.scheduler)
                {
                    outdata = PersistentStorageReadWrite.Instance.Read(ServerIP, PortNo, UsernameforChannel + oldMacID + oldMacProfile + "_sch", channelParam.TokenServerTime.Token);
                }
                else if (channelType == ChannelType.settings)
                {
                    outdata = PersistentStorageReadWrite.Instance.Read(ServerIP, PortNo, UsernameforChannel + oldMacID + oldMacProfile + "_setting", channelParam.TokenServerTime.Token);
                }
                return outdata;
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("Exception occured in PersistantStorageRead, " + e.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads all tables for an old machine and profile or, with IsPropdata, the /prop/ path
        /// whose profile and machine fields are both UsernameforChannel. It returns the content
        /// node or null.
        /// </summary>
        public object WebsockDBReadAllTables(string oldMacProfile, string oldMacID, bool IsPropdata)
        {
            object output = null;
            try
            {
                DBResult responsedata;
                if (!IsPropdata)
                    responsedata = DBReadWrite.Instance.ProcessRequest(channelParam.ServerIP, PortNo, Util.ConvertToBase64forWebsockURL(channelParam.UsernameforChannel) + "/", new ContentDetails() { cname = Username, aname = UsernameforChannel, pname = oldMacProfile, mid = oldMacID }, string.Empty, ChannelType.all, channelParam.TokenServerTime.Token, DBChannelType.read);
                else
                    responsedata = DBReadWrite.Instance.ProcessRequest(channelParam.ServerIP, PortNo, Util.ConvertToBase64forWebsockURL(channelParam.UsernameforChannel) + "/prop/", new ContentDetails() { cname = Username, aname = UsernameforChannel, pname = UsernameforChannel, mid = UsernameforChannel }, string.Empty, ChannelType.all, channelParam.TokenServerTime.Token, DBChannelType.read);
                if (responsedata.Status && responsedata.Data != null)
                {
                    DBJsonFormat DBdeserialized = JsonConvert.DeserializeObject<DBJsonFormat>(responsedata.Data.ToString());
                    if (DBdeserialized != null && DBdeserialized.content != null)
                    {
                        output = DBdeserialized.content;
                    }
                }
                return output;
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("Exception occured in PersistantStorageRead, " + e.Message);
                return output;
            }
        }

        /// <summary>
        /// Pushes the current server time to the _sysalive channel as an alivetime item. The time
        /// is lowered before comparing with NOOP, so a NOOP reply in any case skips the push.
        /// </summary>
        private void WriteActiveTimeinServer()
        {
            string sJsonOutData = string.Empty;
            try
            {
                string servertime = channelParam.TokenServerTime.GetServerTime();
                if (servertime.ToLowerInvariant() != WebManageConstants.NOOP)
                {
                    string content = string.Format(@"<item alivetime=""{0}""/>", servertime);
                    if (RemoteUtil.RunOldAPI)
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.OLDPUSH,
                            "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + objUtil.GetUUID(true) + profilename + "_sysalive") + "&" + WebManageConstants.CONTENT + "=" + Util.EncryptContent(content) + "&st=" + channelParam.TokenServerTime.Token
                            , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref sJsonOutData);
                    }
                    else
                    {
                        httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.PUSH)
                            + "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(UsernameforChannel + objUtil.GetUUID(true) + profilename + "_sysalive") + "&" + WebManageConstants.CONTENT + "=" + Util.EncryptContent(content) + "&" + WebManageConstants.CON + "=1&" + WebManageConstants.ST + "=" + channelParam.TokenServerTime.Token
                            , string.Empty, objUtil.GetProxyStatus(), "GET", ref sJsonOutData);
                    }
                }

            }
            catch
            {
            }
        }

        void timer_BkpStatus_Elapsed(object sender, ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// Reads this account's _prop_serv channel and returns the decrypted content. When the
        /// reply type is empty or NOOP, it sets UpdatePersistant to "1" in the user's server ini
        /// and returns an empty string.
        /// </summary>
        public string ReadPropagationChannel()
        {
            string Outdata = string.Empty;
            string sdata = string.Empty;
            try
            {
                if (RemoteUtil.RunOldAPI)
                {
                    httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.OLDSUB,
                        "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(UsernameforChannel + "_prop_serv") + "&seq=1&ps=1&st=" + channelParam.TokenServerTime.Token
                        , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                }
                else
                {
                    httpcall.HttpWebManagePost(ServerIP + ":" + PortNo, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.SUB)
                        + "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(UsernameforChannel + "_prop_serv") + "&" + WebManageConstants.SEQ + "=1&" + WebManageConstants.PS + "=1&" + WebManageConstants.CON + "=1&" + WebManageConstants.ST + "=" + channelParam.TokenServerTime.Token
                        , string.Empty, objUtil.GetProxyStatus(), "GET", ref Outdata);
                }

                string outdata = Util.GetJsonAttribValue(WebManageConstants.TYPE, Outdata);
                if (!string.IsNullOrEmpty(outdata) && outdata != WebManageConstants.NOOP)
                {
                    sdata = Util.GetJsonAttribValue(WebManageConstants.CONTENT, Outdata);
                    sdata = Util.DecryptContent(sdata);
                }
                else
                {
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, ELMERAIDRIVE, "UpdatePersistant", "1");
                }
            }
            catch (Exception)
            {

            }
            return sdata;
        }

        /// <summary>
        /// Always uses the HTTP Register path, whatever the transport, ignores its result, and then
        /// restarts the server token.
        /// </summary>
        public void ReRegisterandGetNewToken()
        {
            try
            {
                Register();
                channelParam.TokenServerTime.StartServerTime(ServerIP, PortNo, false);
            }
            catch (Exception e)
            {
                RemoteLog.Write_Trace("ReRegisterandGetNewToken: " + e.Message);
            }
        }

        /// <summary>
        /// Static form of the propagation read for the _master_prop_serv channel, with its own
        /// HttpConnect and Util built from the given parameters. Unlike ReadPropagationChannel, it
        /// writes nothing to the ini when there is no content.
        /// </summary>
        public static string ReadMasterPropagationChannel(ChannelParams channelParamObj)
        {
            string Outdata = string.Empty;
            string sdata = string.Empty;
            try
            {
                HttpConnect httpcall = new HttpConnect(channelParamObj.AppPath, channelParamObj.ExePath);
                Util objUtil = new Util(channelParamObj.AppPath, channelParamObj.ExePath);
                if (RemoteUtil.RunOldAPI)
                {
                    httpcall.HttpWebManagePost(channelParamObj.ServerIP + ":" + channelParamObj.PortNo, "/" + WebManageConstants.OLDSUB,
                        "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(channelParamObj.UsernameforChannel + "_master_prop_serv") + "&seq=1&ps=1&st=" + channelParamObj.TokenServerTime.Token
                        , objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref Outdata);
                }
                else
                {
                    httpcall.HttpWebManagePost(channelParamObj.ServerIP + ":" + channelParamObj.PortNo, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.SUB)
                        + "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(channelParamObj.UsernameforChannel + "_master_prop_serv") + "&" + WebManageConstants.SEQ + "=1&" + WebManageConstants.PS + "=1&" + WebManageConstants.CON + "=1&" + WebManageConstants.ST + "=" + channelParamObj.TokenServerTime.Token
                        , string.Empty, objUtil.GetProxyStatus(), "GET", ref Outdata);
                }

                string outdata = Util.GetJsonAttribValue(WebManageConstants.TYPE, Outdata);
                if (!string.IsNullOrEmpty(outdata) && outdata != WebManageConstants.NOOP)
                {
                    sdata = Util.GetJsonAttribValue(WebManageConstants.CONTENT, Outdata);
                    sdata = Util.DecryptContent(sdata);
                }
            }
            catch (Exception)
            {

            }
            return sdata;
        }

        /// <summary>
        /// Disabling stops channels but keeps the monitor and timers. The list clear then runs
        /// StopAllChannels again through ItemsCleared. Enabling reopens the websocket; in HTTP mode
        /// the running monitor loop resumes on its next pass because it reads the flag each time.
        /// </summary>
        public void DisableEnableRemoteManage(bool enable)
        {
            try
            {
                isRemoteManageEnabled = enable;
                if (!enable)
                {
                    StopAllChannels(false);
                    connectedbrowserlist.Clear();
                }
                else
                {
                    if (IsWebsock)
                    {
                        StartWebsockChannel();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
