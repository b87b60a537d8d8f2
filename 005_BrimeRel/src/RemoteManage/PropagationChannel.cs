using System;
using System.Threading;
using System.Web;
using IDComponent.Connect;
using IDComponent.Utility;
using RemoteManagement.RemoteManageUtil;

namespace BrimeRel.RemoteManage
{
    public delegate void PropagationDataReceivedHandler(string username, string data, bool forceupdate);

    /// <summary>
    /// While a web console is connected, polls the user's "&lt;user&gt;_prop_serv" channel on the
    /// notify server and raises PropagationDataReceived with each decrypted content.
    /// </summary>
    internal class PropagationChannel
    {
        private const int POLLINTERVAL = 10000;
        private string username, usernameforchannel, APPPATH, EXEPATH;

        public event PropagationDataReceivedHandler PropagationDataReceived;

        /// <summary>Set to end the polling thread.</summary>
        public bool Stop { get; set; }

        public PropagationChannel(string username, string usernameforchannel, string appPath, string exePath)
        {
            this.username = username;
            this.usernameforchannel = usernameforchannel;
            APPPATH = appPath;
            EXEPATH = exePath;
        }

        public void StartPollingThread(string serverIPPort, ServerTime servertoken)
        {
            new Thread(() => Poll(serverIPPort, servertoken)) { IsBackground = true, Name = "PropagationChannel" }.Start();
        }

        private void Poll(string serverIPPort, ServerTime servertoken)
        {
            HttpConnect httpcall = new HttpConnect(APPPATH, EXEPATH);
            Util objUtil = new Util(APPPATH, EXEPATH);
            while (!Stop)
            {
                try
                {
                    string outdata = string.Empty;
                    if (RemoteUtil.RunOldAPI)
                    {
                        httpcall.HttpWebManagePost(serverIPPort, "/" + WebManageConstants.OLDSUB,
                            "?" + WebManageConstants.CNAME + "=" + HttpUtility.UrlEncode(usernameforchannel + "_prop_serv") + "&seq=1&ps=1&st=" + servertoken.Token,
                            objUtil.GetProxyStatus(), RemoteUtil.UseHttps ? "POST" : "GET", ref outdata);
                    }
                    else
                    {
                        httpcall.HttpWebManagePost(serverIPPort, "/" + WebManageConstants.ENTRYPOINT + "?" + WebManageConstants.API_ID + "=" + RemoteUtil.GetAPICommand(WebManageConstants.SUB)
                            + "&" + WebManageConstants.CNAME + "=" + Util.EncryptContent(usernameforchannel + "_prop_serv") + "&" + WebManageConstants.SEQ + "=1&" + WebManageConstants.PS + "=1&" + WebManageConstants.CON + "=1&" + WebManageConstants.ST + "=" + servertoken.Token,
                            string.Empty, objUtil.GetProxyStatus(), "GET", ref outdata);
                    }
                    string type = Util.GetJsonAttribValue(WebManageConstants.TYPE, outdata);
                    if (!string.IsNullOrEmpty(type) && type != WebManageConstants.NOOP)
                    {
                        string data = Util.DecryptContent(Util.GetJsonAttribValue(WebManageConstants.CONTENT, outdata));
                        if (!string.IsNullOrEmpty(data) && PropagationDataReceived != null)
                            PropagationDataReceived(username, data, false);
                    }
                }
                catch (Exception ex)
                {
                    RemoteLog.Write_Trace("PropagationChannel: " + ex.Message);
                }
                Thread.Sleep(POLLINTERVAL);
            }
        }
    }
}
