using System;
using System.Threading;
using System.Web;
using IDComponent.Connect;
using IDComponent.Utility;
using RemoteManagement.Channels;
using RemoteManagement.RemoteManageUtil;

namespace BrimeRel.RemoteManage
{
    public delegate void MasterPropagationDataReceivedHandler(string username, string data, bool IsMemoryCall);

    /// <summary>
    /// The admin (master) account's policy channel: polls "&lt;user&gt;_master_prop_serv" and
    /// raises MasterPropagationDataReceived; reports this machine's backup status and alive time
    /// to the admin on "&lt;user&gt;&lt;uuid&gt;&lt;profile&gt;_master_prop_client".
    /// </summary>
    internal class MasterPropagationChannel
    {
        private const int POLLINTERVAL = 60000;
        private ChannelParams channelParams;
        private bool isMemoryCall;

        public event MasterPropagationDataReceivedHandler MasterPropagationDataReceived;

        /// <summary>Set to end the polling thread.</summary>
        public bool Stop { get; set; }

        public string UserName
        {
            get { return channelParams.Username; }
        }

        public string ServerIP
        {
            get { return channelParams.ServerIP; }
        }

        public MasterPropagationChannel(ChannelParams channelParams, bool isMemoryCall)
        {
            this.channelParams = channelParams;
            this.isMemoryCall = isMemoryCall;
        }

        public string ReadMasterPropagationChannel()
        {
            return ConnectedChannels.ReadMasterPropagationChannel(channelParams);
        }

        public void StartPollingThread()
        {
            new Thread(Poll) { IsBackground = true, Name = "MasterPropagationChannel" }.Start();
        }

        private void Poll()
        {
            while (!Stop)
            {
                try
                {
                    string data = ReadMasterPropagationChannel();
                    if (!string.IsNullOrEmpty(data) && MasterPropagationDataReceived != null)
                        MasterPropagationDataReceived(channelParams.Username, data, isMemoryCall);
                }
                catch (Exception ex)
                {
                    RemoteLog.Write_Trace("MasterPropagationChannel: " + ex.Message);
                }
                Thread.Sleep(POLLINTERVAL);
            }
        }

        /// <summary>Reports the last backup status ("0" ok, "1" failed, "3" running) of the profile.</summary>
        public void UpdateBkpStatustoAdmin(string profilename, string status)
        {
            Push(profilename, string.Format("<item bkpstatus=\"{0}\" time=\"{1}\"/>", status, channelParams.TokenServerTime.GetServerTime()));
        }

        /// <summary>Reports that the machine is alive; removed marks the device as removed.</summary>
        public void UpdateAliveTimetoAdmin(bool removed)
        {
            Push(channelParams.ProfileName, string.Format("<item alivetime=\"{0}\" removed=\"{1}\"/>", channelParams.TokenServerTime.GetServerTime(), removed ? "1" : "0"));
        }

        private void Push(string profilename, string content)
        {
            try
            {
                HttpConnect httpcall = new HttpConnect(channelParams.AppPath, channelParams.ExePath);
                Util objUtil = new Util(channelParams.AppPath, channelParams.ExePath);
                string cname = channelParams.UsernameforChannel + channelParams.SytemUUID + profilename + "_master_prop_client";
                string outdata = string.Empty;
                if (RemoteUtil.RunOldAPI)
                {
                    httpcall.HttpWebManagePost(channelParams.ServerIP + ":" + channelParams.PortNo, "/" + WebManageConstants.OLDPUSH,
                        "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(cname) + "&" + WebManageConstants.CONTENT + "=" + Util.EncryptContent(content) + "&st=" + channelParams.TokenServerTime.Token,
                        objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref outdata);
                }
                else
                {
                    httpcall.HttpWebManagePost(channelParams.ServerIP + ":" + channelParams.PortNo, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.PUSH)
                        + "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(cname) + "&" + WebManageConstants.CONTENT + "=" + Util.EncryptContent(content) + "&" + WebManageConstants.CON + "=1&" + WebManageConstants.ST + "=" + channelParams.TokenServerTime.Token,
                        string.Empty, objUtil.GetProxyStatus(), "GET", ref outdata);
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("MasterPropagationChannel.Push: " + ex.Message);
            }
        }
    }
}
