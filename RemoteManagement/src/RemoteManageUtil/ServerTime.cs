/*
 * Keeps an estimate of the server's clock on the client. StartServerTime logs in with the user's
 * stored password, receives a scrambled time token, unscrambles it into seconds since the Unix
 * epoch and stores a UTC time. A timer then adds one minute every 60 seconds. Token scrambles the
 * current estimate again for sending back, and GetServerTime returns it as a number.
 * StartServerTime must succeed before either one means anything, and stop ends the ticking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IDComponent.Utility;
using IDComponent.Connect;

namespace RemoteManagement.RemoteManageUtil
{
    using System.Threading;
    using System.Web;

    public class ServerTime
    {
        private HttpConnect httpcall;
        private Util objUtil;
        private string AppPath = string.Empty;
        private string ExePath = string.Empty;
        private string APPID = string.Empty;
        private string username = string.Empty;
        private string IBCOMMON = string.Empty;
        private string tokenjsp = string.Empty;
        private string admintokenjsp = string.Empty;
        private System.Threading.Timer timer_servertime;
        /// <summary>
        /// Written by StartServerTime and by the timer callback on a thread-pool thread, and read
        /// by Token and GetServerTime; because it moves in whole-minute steps, it can trail the
        /// real server time by up to a minute.
        /// </summary>
        private DateTime serverdatetime;

        public ServerTime(string apppath, string exepath, string username)
        {
            this.AppPath = apppath;
            this.ExePath = exepath;
            this.username = username;
            this.APPID = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("Id");
            this.IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            this.tokenjsp = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("Gettoken");
            this.admintokenjsp = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("GetAdmintoken");
            this.httpcall = new HttpConnect(AppPath, ExePath);
            this.objUtil = new Util(AppPath, ExePath);
        }

        private void timer_servertime_Elapsed(Object state)
        {
            try
            {
                serverdatetime = serverdatetime.AddMinutes(1);
            }
            catch (Exception EX)
            {
                RemoteManagement.RemoteManageUtil.RemoteLog.Write_Trace("Exception in Timer, " + EX.Message);
            }
        }

        /// <summary>
        /// Passes the Util.DatetimeToLong value of the estimate through EncryptTime, so the caller
        /// gets the same scrambled form that the server sends.
        /// </summary>
        public string Token
        {
            get
            {
                return EncryptTime(Convert.ToInt64(Util.DatetimeToLong(serverdatetime)));
            }
        }

        /// <summary>
        /// Returns the Util.DatetimeToLong value as decimal text, or an empty string if the
        /// conversion throws.
        /// </summary>
        public string GetServerTime()
        {
            try
            {
                long lServertime = Convert.ToInt64(Util.DatetimeToLong(serverdatetime));
                return (lServertime.ToString());
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Disposing and clearing the timer lets the next StartServerTime create a new one; until
        /// then the last estimate can still be read, but it no longer advances.
        /// </summary>
        public void stop()
        {
            if (timer_servertime != null)
            {
                timer_servertime.Dispose();
                timer_servertime = null;
            }
        }

        /// <summary>
        /// Passes an empty parent name, so GetServerToken calls the ordinary token page.
        /// </summary>
        public bool StartServerTime(string serverIP, string portno, bool IsWebsock = false)
        {
            return StartServerTime(serverIP, portno, string.Empty, IsWebsock);
        }

        public bool StartServerTime(string serverIP, string portno, string parentname, bool IsWebsock = false)
        {
            try
            {
                string servertoken = GetServerToken(serverIP, portno, parentname, IsWebsock);

                if (string.IsNullOrEmpty(servertoken))
                    return false;

                long unittimeMilli = Convert.ToInt64(servertoken);
                // The unscrambled token is added as whole seconds to the Unix epoch, which gives a
                // UTC time.
                this.serverdatetime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unittimeMilli);

                // Only the first successful start creates the timer, and later calls only
                // overwrite the estimate, so timers never stack. An empty token or any exception
                // returns false and leaves the earlier estimate in place.
                if (timer_servertime == null)
                {
                    RemoteManagement.RemoteManageUtil.RemoteLog.Write_Trace("Timer is Initializing...");
                    AutoResetEvent autoResetTimer = new AutoResetEvent(false);
                    timer_servertime = new System.Threading.Timer(
                                    new TimerCallback(timer_servertime_Elapsed),
                                    autoResetTimer, 60000, 60000);
                }

                return true;
            }
            catch (Exception ex)
            {
                RemoteManagement.RemoteManageUtil.RemoteLog.Write_Trace("StartServerTime: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the unscrambled ten-digit time string. It is empty when the password is missing,
        /// when the reply is empty or reports an invalid login, or when an exception occurs before
        /// the token is read.
        /// </summary>
        private string GetServerToken(string serverIP, string portno, string parentusername, bool IsWebsock)
        {
            string pwd = string.Empty;
            string outParam = string.Empty;
            string rm_string = string.Empty;

            try
            {
                #region " GetPassword"

                // Reads the file in the IBCOMMON folder under AppPath, in a subfolder named after
                // the trimmed username and with the username plus .txt as its name, as UTF-16. If
                // that fails, it waits 5 seconds and tries once more; if the second read also
                // fails, pwd stays empty.
                try
                {
                    pwd = File.ReadAllText(this.AppPath + IBCOMMON + @"\" + username.Trim() + @"\" + username.Trim() + ".txt", Encoding.Unicode);
                }
                catch (System.Exception)
                {
                    Thread.Sleep(5000);
                    try
                    {
                        pwd = File.ReadAllText(this.AppPath + IBCOMMON + @"\" + username.Trim() + @"\" + username.Trim() + ".txt", Encoding.Unicode);
                    }
                    catch (System.Exception PwdEx)
                    {
                        RemoteManagement.RemoteManageUtil.RemoteLog.Write_Trace("GetServerToken read: " + PwdEx.Message);
                    }
                }

                // The stored text goes through Util.DecryptPwd, and an empty result ends the call
                // before any network request.
                pwd = Util.DecryptPwd(pwd);
                #endregion
                if (string.IsNullOrEmpty(pwd))
                {
                    RemoteManagement.RemoteManageUtil.RemoteLog.Write_Trace("GetServerToken pwd is null");
                    return (string.Empty);
                }

                string tomcatservername = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("TomcatServerName");
                // With a parent name, the admin token page is called and the parent is sent too;
                // otherwise the plain token page gets only uid and pwd. Every value is URL-encoded
                // into a form-encoded POST body.
                if (string.IsNullOrEmpty(parentusername))
                {
                    httpcall.ExecutePost(tomcatservername, tokenjsp + "?", "uid=" + HttpUtility.UrlEncode(username) + "&pwd=" + HttpUtility.UrlEncode(pwd), objUtil.GetProxyStatus(), "POST", out outParam, "application/x-www-form-urlencoded");
                }
                else
                {
                    httpcall.ExecutePost(tomcatservername, admintokenjsp + "?", "parent=" + HttpUtility.UrlEncode(parentusername) + "&uid=" + HttpUtility.UrlEncode(username) + "&pwd=" + HttpUtility.UrlEncode(pwd), objUtil.GetProxyStatus(), "POST", out outParam, "application/x-www-form-urlencoded");
                }

                // Strips leading and trailing CR and LF, so a reply made only of line breaks
                // counts as empty.
                outParam = outParam.TrimStart(new char[] { '\n', '\r' }).TrimEnd(new char[] { '\n', '\r' });
                if (string.IsNullOrEmpty(outParam))
                {
                    RemoteManagement.RemoteManageUtil.RemoteLog.Write_Trace("GetServerToken outparam is null");
                    return (string.Empty);
                }

                // The match ignores case, and an invalid login is only logged, which leaves
                // rm_string empty.
                if (outParam.ToLowerInvariant().Contains("invalid login"))
                {
                    RemoteManagement.RemoteManageUtil.RemoteLog.Write_Trace("GetServerToken in invalid");
                }
                else
                {
                    // The token field of the JSON reply must parse as a long before DecryptTime
                    // unscrambles it.
                    rm_string = Util.GetJsonAttribValue("token", outParam);
                    RemoteManagement.RemoteManageUtil.RemoteLog.Write_Trace("Rm_string : " + rm_string);
                    rm_string = DecryptTime(long.Parse(rm_string));
                }
            }
            catch (Exception ex)
            {
                RemoteManagement.RemoteManageUtil.RemoteLog.Write_Trace("Exception in GetServerToken : " + ex.Message);
            }
            return rm_string;
        }

        /// <summary>
        /// Undoes EncryptTime. The number is written as sixteen zero-padded digits in four
        /// dash-separated groups, each group has its halves swapped back, and only the first ten
        /// digits are kept. For example, 3412785600900000 gives 3412, 7856, 0090 and 0000, which
        /// become 1234, 5678, 9000 and 0000, so the result is 1234567890.
        /// </summary>
        private string DecryptTime(long input)
        {
            string[] arrT = input.ToString("0000-0000-0000-0000").Split(new char[] { '-' });
            string[] arrOT = new string[4];
            for (int i = 0; i < arrT.Length; i++)
            {
                arrOT[i] = decrypt(arrT[i]);
            }

            return String.Join("", arrOT).Remove(10);
        }

        /// <summary>
        /// Pads the digits with zeros on the right to sixteen places, then swaps the halves of each
        /// group of four. For example, 1234567890 becomes 1234567890000000, then 3412, 7856, 0090
        /// and 0000, joined as 3412785600900000.
        /// </summary>
        private string EncryptTime(long input)
        {
            long temp = long.Parse(input.ToString().PadRight(16, '0'));
            string[] arrT = temp.ToString("0000-0000-0000-0000").Split(new char[] { '-' });
            string[] arrOT = new string[4];
            for (int i = 0; i < arrT.Length; i++)
            {
                arrOT[i] = encrypt(arrT[i]);
            }

            return String.Join("", arrOT);
        }

        /// <summary>
        /// Reversing each two-character half and then the whole group amounts to swapping the two
        /// halves, so 1234 becomes 3412.
        /// </summary>
        private string encrypt(string strtime)
        {
            string reversetime = string.Empty;
            char[] arrTRight = strtime.Substring(0, 2).ToCharArray();
            Array.Reverse(arrTRight);
            char[] arrTLeft = strtime.Substring(2, 2).ToCharArray();
            Array.Reverse(arrTLeft);
            string sTemp = new string(arrTRight) + new string(arrTLeft);
            char[] arrrev = sTemp.ToCharArray();
            Array.Reverse(arrrev);
            reversetime = new string(arrrev);

            return reversetime;
        }

        /// <summary>
        /// Has the same net effect as encrypt and swaps the two halves back, so 3412 becomes 1234
        /// again.
        /// </summary>
        private string decrypt(string strtime)
        {
            string reversetime = string.Empty;
            char[] arrrev = strtime.ToCharArray();
            Array.Reverse(arrrev);
            string sTemp = new string(arrrev);
            char[] arrTLeft = sTemp.Substring(0, 2).ToCharArray();
            Array.Reverse(arrTLeft);
            char[] arrTRight = sTemp.Substring(2, 2).ToCharArray();
            Array.Reverse(arrTRight);
            reversetime = new string(arrTLeft) + new string(arrTRight);

            return reversetime;
        }
    }
}
