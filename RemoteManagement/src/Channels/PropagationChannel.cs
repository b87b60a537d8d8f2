/*
 * Provides two polling channels that build on ChannelReadWrite and override its Poll.
 * PropagationChannel reads the account's propagation channel. MasterPropagationChannel reads the
 * master account's channel and also pushes status and alive reports to the admin's client channel.
 * Each keeps the last content it raised and fires its event only when non-empty content differs
 * from that. A repeated poll of unchanged data is therefore silent, and content returning to an
 * earlier value after a change is raised again.
 */
using System;
using System.Security;
using IDComponent.Utility;
using RemoteManagement.RemoteManageUtil;

namespace RemoteManagement.Channels
{
    /// <summary>
    /// Watches the account's propagation channel (&lt;channel user&gt;_prop_serv), where the
    /// console puts settings meant for every computer, and raises PropagationDataReceived each
    /// time its content changes.
    /// </summary>
    public class PropagationChannel : ChannelReadWrite
    {
        public delegate void PropagationDataReceivedHandler(string username, string data, bool forceupdate);
        public event PropagationDataReceivedHandler PropagationDataReceived;

        private string username;
        private string usernameforchannel;
        /// <summary>
        /// lastData holds the last content raised, and it is the only state carried between polls.
        /// </summary>
        private string lastData;

        public PropagationChannel(string username, string usernameforchannel, string apppath, string exepath)
            : base(apppath, exepath)
        {
            this.username = username;
            this.usernameforchannel = usernameforchannel;
        }

        /// <summary>
        /// The server address and token are stored in the base fields first, so they are in place
        /// when polling begins.
        /// </summary>
        public void StartPollingThread(string serveripport, ServerTime servertoken)
        {
            serverIPPort = serveripport;
            tokenServerTime = servertoken;
            StartPollingThread();
        }

        protected override void Poll()
        {
            // A subscribe call on "<channel user>_prop_serv" uses the seq and ps query values of
            // 1, and NotifyCall.Content pulls the channel content from the reply.
            string data = NotifyCall.Content(Call(NotifyCall.SUB, usernameforchannel + "_prop_serv", null, "&" + WebManageConstants.SEQ + "=1&" + WebManageConstants.PS + "=1"));
            if (string.IsNullOrEmpty(data) || data == lastData)
                return;
            lastData = data;
            if (PropagationDataReceived != null)
                PropagationDataReceived(username, data, false);
        }
    }

    /// <summary>
    /// Watches the master (admin) account's propagation channel (&lt;channel user&gt;_master_prop_serv)
    /// and reports this computer's backup status and alive time to the admin on
    /// &lt;channel user&gt;_master_prop_client.
    /// </summary>
    public class MasterPropagationChannel : ChannelReadWrite
    {
        public delegate void MasterPropagationDataReceivedHandler(string username, string data, bool IsMemoryCall);
        public event MasterPropagationDataReceivedHandler MasterPropagationDataReceived;

        private ChannelParams channelParam;
        private bool isMemoryCall;
        private string lastData;

        /// <summary>
        /// Unlike PropagationChannel, the server address "ip:port" and the token are taken from the
        /// params here, so polling needs no extra start arguments.
        /// </summary>
        public MasterPropagationChannel(ChannelParams channelparams, bool isMemoryCall)
            : base(channelparams.AppPath, channelparams.ExePath)
        {
            channelParam = channelparams;
            this.isMemoryCall = isMemoryCall;
            serverIPPort = channelparams.ServerIP + ":" + channelparams.PortNo;
            tokenServerTime = channelparams.TokenServerTime;
        }

        public string ServerIP
        {
            get { return channelParam.ServerIP; }
        }

        public string UserName
        {
            get { return channelParam.Username; }
        }

        public string ReadMasterPropagationChannel()
        {
            return ConnectedChannels.ReadMasterPropagationChannel(channelParam);
        }

        protected override void Poll()
        {
            string data = ReadMasterPropagationChannel();
            if (string.IsNullOrEmpty(data) || data == lastData)
                return;
            lastData = data;
            // isMemoryCall is fixed at construction and passed on with every raise.
            if (MasterPropagationDataReceived != null)
                MasterPropagationDataReceived(channelParam.Username, data, isMemoryCall);
        }

        public void UpdateBkpStatustoAdmin(string profilename, string status)
        {
            // The status report carries the system uuid as mid, the profile, the host and the
            // status, stamped with the server time. Only the profile, host and status are escaped.
            SendToAdmin(string.Format(@"<item mid=""{0}"" pname=""{1}"" hname=""{2}"" status=""{3}"" time=""{4}""/>",
                channelParam.SytemUUID, SecurityElement.Escape(profilename), SecurityElement.Escape(channelParam.MachineName), SecurityElement.Escape(status), tokenServerTime.GetServerTime()));
        }

        /// <summary>Tells the admin this computer is alive, or with removed set that it left the account.</summary>
        public void UpdateAliveTimetoAdmin(bool removed)
        {
            // rm is "1" when the computer left the account and "0" for a normal alive report.
            SendToAdmin(string.Format(@"<item mid=""{0}"" pname=""{1}"" hname=""{2}"" alivetime=""{3}"" rm=""{4}""/>",
                channelParam.SytemUUID, SecurityElement.Escape(channelParam.ProfileName), SecurityElement.Escape(channelParam.MachineName), tokenServerTime.GetServerTime(), removed ? "1" : "0"));
        }

        private void SendToAdmin(string content)
        {
            try
            {
                // A push to "<channel user>_master_prop_client" sends the report to the admin. A
                // failure is only logged, so callers of the two report methods never see an
                // exception.
                Call(NotifyCall.PUSH, channelParam.UsernameforChannel + "_master_prop_client", content, string.Empty);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("MasterPropagationChannel: " + ex.Message);
            }
        }
    }
}
