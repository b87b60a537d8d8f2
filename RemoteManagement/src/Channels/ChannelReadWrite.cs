using System;
using System.Threading;
using IDComponent.Connect;
using IDComponent.Utility;
using RemoteManagement.RemoteManageUtil;

namespace RemoteManagement.Channels
{
    /// <summary>
    /// A polling channel of the notify server: a background thread calls Poll every
    /// POLLINTERVAL ms until Stop is set. An auth failure reply renews the token.
    /// </summary>
    public abstract class ChannelReadWrite
    {
        public delegate void WebManageDataReceivedHandler(WebManageDataDetails datadetails);
        public event WebManageDataReceivedHandler DataReceived;

        protected const int POLLINTERVAL = 2000;

        protected HttpConnect httpcall;
        protected Util objUtil;
        protected string serverIPPort = string.Empty;
        protected ServerTime tokenServerTime;
        private Thread pollingThread;

        protected ChannelReadWrite(string apppath, string exepath)
        {
            httpcall = new HttpConnect(apppath, exepath);
            objUtil = new Util(apppath, exepath);
        }

        public bool Stop { get; set; }

        /// <summary>The latest progress text, sent to the console by the progress channel.</summary>
        public string CurrentProgressStatus { get; set; }

        public void StartPollingThread()
        {
            pollingThread = new Thread(PollingLoop) { IsBackground = true };
            pollingThread.Start();
        }

        private void PollingLoop()
        {
            while (!Stop)
            {
                try
                {
                    Poll();
                }
                catch (Exception ex)
                {
                    RemoteLog.Write_Trace(GetType().Name + " poll: " + ex.Message);
                }
                Thread.Sleep(POLLINTERVAL);
            }
        }

        protected abstract void Poll();

        protected string Call(string op, string cname, string content, string extraArgs)
        {
            string reply = NotifyCall.Call(httpcall, objUtil, serverIPPort, op, cname, content, extraArgs, tokenServerTime.Token);
            if (NotifyCall.IsAuthFailed(reply))
            {
                int pos = serverIPPort.LastIndexOf(':');
                RemoteLog.Write_Trace(GetType().Name + " auth failed, renewing the token.");
                tokenServerTime.StartServerTime(serverIPPort.Substring(0, pos), serverIPPort.Substring(pos + 1), false);
            }
            return reply;
        }

        protected void OnDataReceived(WebManageDataDetails datadetails)
        {
            if (DataReceived != null)
                DataReceived(datadetails);
        }
    }

    /// <summary>Base of the three channels a connected console gets: keyed by machine, profile and browser id.</summary>
    public abstract class BrowserChannel : ChannelReadWrite
    {
        protected ChannelParams channelParam;
        protected string browserID;

        protected BrowserChannel(ChannelParams channelparams, string browserid)
            : base(channelparams.AppPath, channelparams.ExePath)
        {
            channelParam = channelparams;
            browserID = browserid;
            serverIPPort = channelparams.ServerIP + ":" + channelparams.PortNo;
            tokenServerTime = channelparams.TokenServerTime;
        }

        /// <summary>&lt;channel user&gt;&lt;UUID&gt;&lt;profile&gt;_&lt;browser id&gt;</summary>
        protected string BrowserChannelName
        {
            get { return channelParam.UsernameforChannel + channelParam.SytemUUID + channelParam.ProfileName + "_" + browserID; }
        }
    }

    /// <summary>Pushes the latest progress text to the console's progress channel when it changes.</summary>
    public class ProgressChannel : BrowserChannel
    {
        private string lastSent;

        public ProgressChannel(ChannelParams channelparams, string browserid)
            : base(channelparams, browserid)
        {
        }

        protected override void Poll()
        {
            string progress = CurrentProgressStatus;
            if (!string.IsNullOrEmpty(progress) && progress != lastSent)
            {
                Call(NotifyCall.PUSH, BrowserChannelName + "_progress", progress, string.Empty);
                lastSent = progress;
            }
        }
    }

    /// <summary>
    /// Takes the console's commands (XML items whose channel attribute names the type) from its
    /// request channel and raises DataReceived for each.
    /// </summary>
    public class RequestReceiverChannel : BrowserChannel
    {
        public RequestReceiverChannel(ChannelParams channelparams, string browserid)
            : base(channelparams, browserid)
        {
        }

        protected override void Poll()
        {
            string data = NotifyCall.Content(Call(NotifyCall.SUB, BrowserChannelName, null, "&" + WebManageConstants.SEQ + "=1"));
            if (string.IsNullOrEmpty(data))
                return;
            OnDataReceived(new WebManageDataDetails
            {
                Username = channelParam.Username,
                ProfileName = channelParam.ProfileName,
                DataType = RemoteUtil.GetChannelType(Util.GetAttributeValue(WebManageConstants.CHANNEL + "=\"", data)),
                Data = data
            });
        }
    }

    /// <summary>
    /// Takes the console's questions from its websock channel, raises WebsockRequestReceived
    /// and sends the answer back on the websockr channel.
    /// </summary>
    public class WebsockChannel : BrowserChannel
    {
        public delegate string WebManageWebsockHandler(string requestcontent);
        public event WebManageWebsockHandler WebsockRequestReceived;

        public WebsockChannel(ChannelParams channelparams, string browserid)
            : base(channelparams, browserid)
        {
        }

        protected override void Poll()
        {
            string request = NotifyCall.Content(Call(NotifyCall.WEBSOCK, BrowserChannelName, null, string.Empty));
            if (string.IsNullOrEmpty(request) || WebsockRequestReceived == null)
                return;
            string answer = WebsockRequestReceived(request);
            Call(NotifyCall.WEBSOCKR, BrowserChannelName, answer ?? string.Empty, string.Empty);
        }
    }
}
