/*
 * Checks a user's two-factor settings with a remote service and verifies a submitted code.
 * Check2FAEnable posts to the sendOTP script and parses the reply. It stores the two-factor type
 * in curr_status and a masked email or phone in MailId. Validate2FAEnable later posts the code and
 * a type to the verifyOTP script. Each request runs on its own thread through RunWithTimeout with
 * a two-minute limit. The worker hands its reply back through the shared strOutVal field, which
 * the caller reads only after the join. Both public methods turn every timeout, exception or
 * unexpected reply into false.
 */
using IDComponent.Connect;
using IDComponent.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows;

namespace TalmeLin.Utility
{
    public class TwoFAServerCallHelper
    {
        /// <summary>
        /// Response body written by the worker thread through ExecutePost's out parameter. The
        /// public methods reset it to empty before each request, so a post that returns nothing is
        /// not mistaken for the previous reply.
        /// </summary>
        private string strOutVal;
        /// <summary>
        /// When true, the sendOTP request also carries twofatype=email.
        /// </summary>
        public bool isResendMail;
        /// <summary>
        /// Code sent to verifyOTP. Validate2FAEnable stores it before starting the worker thread
        /// that reads it.
        /// </summary>
        string _verficationCode = string.Empty;
        /// <summary>
        /// Holds the masked contact shown to the user: either an email or the "phono" number,
        /// despite the name. Check2FAEnable clears it and the masking helpers append to it.
        /// </summary>
        public string MailId = string.Empty;
        /// <summary>
        /// Two-factor type code. Check2FAEnable sets it from the server's "status" value ("1", "2"
        /// or "3"), and the verify request sends it as twofatype.
        /// </summary>
        public string curr_status = "1";
        /// <summary>
        /// Set to true when the server reports two-factor enabled with status "0". Nothing in this
        /// class resets it.
        /// </summary>
        public bool errormessage;
        /// <summary>
        /// Body of the verify request; runs on the worker thread. Username and password are each
        /// encrypted with Util.AESEncrypt and then URL-encoded before being placed in the form
        /// body.
        /// </summary>
        private void GetServerinfoForValidationCode()
        {

            HttpConnect objConnect = new HttpConnect(CurrentUserData.AppPath, CurrentUserData.ExePath);
            string servername = "www.backupvendor.example";
            byte[] skey = null;
            string scriptname = "/brivedor/twofa/v1/verifyOTP?";
            string userName = HttpUtility.UrlEncode(Util.AESEncrypt(Encoding.UTF8.GetBytes(CurrentUserData.Username), Encoding.UTF8.GetBytes("AES_KEY_PLACEHLD"), out skey));
            string passWord = HttpUtility.UrlEncode(Util.AESEncrypt(Encoding.UTF8.GetBytes(CurrentUserData.Password), Encoding.UTF8.GetBytes("AES_KEY_PLACEHLD"), out skey));
            string twofatype = GetCurrentStatusType();

            string data = string.Format("username={0}&password={1}&twofatype={2}&otp={3}", userName, passWord, twofatype, _verficationCode);
            // The reply lands in the strOutVal field, not a local, because this method runs on
            // another thread and cannot return a value to the caller.
            objConnect.ExecutePost(servername, scriptname, data, false, "POST", out strOutVal, "application/x-www-form-urlencoded");
        }

        /// <summary>
        /// Get 2fa type from options page
        /// </summary>
        /// <returns></returns>
        private string GetCurrentStatusType()
        {
            return curr_status;
        }

        /// <summary>
        /// Verify 2FA enable or not.
        /// </summary>
        /// <returns></returns>
        public bool Validate2FAEnable(string verificationCode, string status = "1")
        {
            _verficationCode = verificationCode;
            // The default "1" replaces whatever Check2FAEnable stored, so a caller verifying a
            // type other than "1" must pass that type here.
            curr_status = status;
            Util objUtil = new Util(CurrentUserData.AppPath, CurrentUserData.ExePath);
            try
            {
                Dictionary<string, string> dicResponse = new Dictionary<string, string>();
                strOutVal = string.Empty;
                // On timeout strOutVal is not read at all, even if the worker wrote part of a
                // reply.
                if (!RunWithTimeout(GetServerinfoForValidationCode, TimeSpan.FromMinutes(2)))
                {
                    objUtil.Write_Trace("Time out error from script otp ");
                    return false;
                }

                if (!string.IsNullOrEmpty(strOutVal))
                {
                    objUtil.Write_Trace("Successfully got script call otp ");
                    // The reply is logged only in the form produced by Util.EncryptString.
                    objUtil.Write_Trace(Util.EncryptString(strOutVal));

                    dicResponse = ParseParameters(strOutVal);

                    if (dicResponse == null)
                    {
                        return false;
                    }

                    string errorValue;
                    // A missing "error" key or the value "1" fails. Any other value, including
                    // "2", counts as success here.
                    if (!dicResponse.TryGetValue("error", out errorValue) || errorValue == "1")
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                objUtil.Write_Trace("Exception in Validate2FAEnable ");

                // Validation is treated as failed when an exception occurs.
                return false;
            }
        }

        /// <summary>
        /// Forcibly calling script / server call with timeout.
        /// </summary>
        /// <param name="threadStart">Script / server call</param>
        /// <param name="timeout">Timeout</param>
        /// <returns></returns>
        private bool RunWithTimeout(ThreadStart threadStart, TimeSpan timeout)
        {
            Thread thread = new Thread(threadStart);
            thread.Start();
            bool isTimedOut = thread.Join(timeout);

            if (!isTimedOut)
            {
                thread.Abort();
            }

            return isTimedOut;
        }

        /// <summary>
        /// Body of the sendOTP request; runs on the worker thread. It always sends first=true, and
        /// adds twofatype=email only for a resend.
        /// </summary>
        private void GetVerificationCodeServerinfo()
        {
            HttpConnect objConnect = new HttpConnect(CurrentUserData.AppPath, CurrentUserData.ExePath);
            string servername = "www.backupvendor.example";
            byte[] skey = null;
            string scriptname = "/brivedor/twofa/v1/sendOTP?";
            string userName = HttpUtility.UrlEncode(Util.AESEncrypt(Encoding.UTF8.GetBytes(CurrentUserData.Username), Encoding.UTF8.GetBytes("AES_KEY_PLACEHLD"), out skey));
            string passWord = HttpUtility.UrlEncode(Util.AESEncrypt(Encoding.UTF8.GetBytes(CurrentUserData.Password), Encoding.UTF8.GetBytes("AES_KEY_PLACEHLD"), out skey));

            string data = string.Empty;
            if (isResendMail)
                data = string.Format("username={0}&password={1}&first=true&twofatype={2}", userName, passWord, "email");
            else
                data = string.Format("username={0}&password={1}&first=true", userName, passWord);
            objConnect.ExecutePost(servername, scriptname, data, false, "POST", out strOutVal, "application/x-www-form-urlencoded");
        }

        /// <summary>
        /// Parses the flat JSON-like reply without a JSON library. It splits on commas, strips
        /// braces, splits each piece on colons and removes surrounding quotes from the value, so a
        /// value containing a comma or colon is cut there. Keys are matched by substring in the
        /// fixed order error, email, status, enabled, phono, and only the first match is stored.
        /// Unmatched pieces are ignored. Any exception returns null, such as a second key that also
        /// contains "error" (duplicate Add) or a matched piece without a colon. Example:
        /// {"error":"0","status":"1"} gives error=0 and status=1.
        /// </summary>
        private Dictionary<string, string> ParseParameters(string strOutVal)
        {
            try
            {

                Dictionary<string, string> response_values = new Dictionary<string, string>();
                foreach (string param in strOutVal.Split(','))
                {
                    string[] kvp = param.TrimStart('{').TrimEnd('}').Split(':');
                    if (kvp.Count() > 1 && !string.IsNullOrEmpty(kvp[1]))
                    {
                        // Quotes are trimmed only when a value part exists after the colon.
                        kvp[1] = kvp[1].TrimStart('"').TrimEnd('"');
                    }

                    if (kvp[0].Contains("error"))
                        response_values.Add("error", kvp[1]);
                    else if (kvp[0].Contains("email"))
                        response_values.Add("email", kvp[1]);
                    else if (kvp[0].Contains("status"))
                        response_values.Add("status", kvp[1]);
                    else if (kvp[0].Contains("enabled"))
                        response_values.Add("enabled", kvp[1]);
                    else if (kvp[0].Contains("phono"))
                        response_values.Add("phono", kvp[1]);
                }

                return response_values;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void RegisteredMailId(Dictionary<string, string> response)
        {
            string[] email = response["email"].Split('@');
            //Masked mail id
            for (int i = 0; i < email[0].Length; i++)
            {
                MailId = MailId + "*";
            }

            MailId = MailId + "@" + email[1].TrimEnd('"');
        }

        /// <summary>
        /// Keeps the first three and last three characters of "phono" and stars the middle.
        /// Example: "1234567890" becomes "123****890". With fewer than six characters the two ends
        /// overlap, so "12345" gives "123345". Fewer than three characters throws, and the caller
        /// catches it.
        /// </summary>
        private void RegisteredMobileId(Dictionary<string, string> response)
        {
            string MobId = response["phono"];
            for (int i = 0; i < 3; i++)
            {
                MailId += MobId[i].ToString();
            }

            for (int i = 3; i < MobId.Length - 3; i++)
            {
                MailId += "*";
            }

            for (int i = MobId.Length - 3; i < MobId.Length; i++)
            {
                MailId += MobId[i].ToString();
            }
        }

        /// <summary>
        /// Returns true only when the reply has error other than "1" or "2", enabled "true", and
        /// status "1", "2" or "3". On success curr_status and MailId are set for the later verify
        /// step. Reading a key that is missing throws KeyNotFoundException, which the catch turns
        /// into false. For example, a reply with no "enabled" entry returns false.
        /// </summary>
        public bool Check2FAEnable()
        {
            Dictionary<string, string> dicResponse = new Dictionary<string, string>();
            Util objUtil = new Util(CurrentUserData.AppPath, CurrentUserData.ExePath);
            try
            {
                strOutVal = string.Empty;
                if (!RunWithTimeout(GetVerificationCodeServerinfo, TimeSpan.FromMinutes(2)))
                {
                    objUtil.Write_Trace("Error in ScriptCall otp ");
                    return false;
                }

                if (!string.IsNullOrEmpty(strOutVal))
                {
                    objUtil.Write_Trace("Successfully got script call otp ");
                    objUtil.Write_Trace(Util.EncryptString(strOutVal));
                    dicResponse = ParseParameters(strOutVal);

                    if (dicResponse == null)
                    {
                        return false;
                    }

                    // Cleared only after a successful parse, just before the masking helpers
                    // append to it.
                    MailId = string.Empty;
                    if (dicResponse["error"] == "1")
                    {
                        return false;
                    }

                    if (dicResponse["error"] == "2")
                    {
                        return false;
                    }

                    if (dicResponse["enabled"] == "true")
                    {
                        string status_twofa = dicResponse["status"];

                        // Status "0" sets errormessage so callers can tell "enabled but not set
                        // up" apart from other failures.
                        if (dicResponse["status"] == "0")
                        {
                            errormessage = true;
                            return false;
                        }

                        if (status_twofa == "1")
                        {
                            curr_status = status_twofa;
                            // Status "1" with no "email" key still returns true and leaves MailId
                            // empty; an email key with an empty value fails.
                            if (dicResponse.Keys.Contains("email"))
                            {
                                if (string.IsNullOrEmpty(dicResponse["email"]))
                                {
                                    return false;
                                }

                                curr_status = status_twofa;
                                RegisteredMailId(dicResponse);
                            }
                        }
                        else if (status_twofa == "3")
                        {
                            curr_status = status_twofa;
                            // Type "3" masks the phone number; a missing "phono" key throws and is
                            // caught as failure.
                            RegisteredMobileId(dicResponse);
                        }
                        else if (status_twofa == "2")
                        {
                            // Type "2" succeeds without any masked contact.
                            curr_status = status_twofa;
                        }
                        else
                        {
                            return false;
                        }

                        return true;
                    }
                }

                // Reached when the reply is empty or enabled is anything other than "true".
                return false;
            }
            catch (Exception)
            {
                objUtil.Write_Trace("Exception in Check2FAEnable");
                // The reply is written to the trace as received, to help diagnose the parse or key
                // failure.
                objUtil.Write_Trace(strOutVal);
                return false;
            }
        }
    }
}
