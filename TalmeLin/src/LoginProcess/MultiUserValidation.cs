/*
 * Asks the server which accounts are tied to an email address typed as the login name, and decides
 * whether login may go on. CheckIfMultiuserAccont passes to ConnectServerForMultiUserAccount,
 * which posts the address and hands the raw reply text to CheckForMultiUsers. That method sorts
 * the reply by its prefixes and substrings. A true result lets login continue; false means login
 * stops after an error message or a list of account names has been sent out. Failures go to the
 * trace log, and in the connect step they turn into true.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using Client.Utility;
using IDComponent.Connect;
using TalmeLin.Utility;
using System.Web;

namespace TalmeLin.LoginProcess
{
    public class MultiUserValidation
    {
        /// <summary>
        /// Set to true in CheckForMultiUsers once a list of active accounts has been sent to the
        /// LoginBase object.
        /// </summary>
        private bool skipMultiAccountCheck = false;
        #region LoginBaseclassObj
        LoginBase loginBaseobj = null;
        IDComponent.Utility.Util objUtil = null;
        #endregion

        #region Events
        // Delegate of occures when Login Failed
        public delegate void LoginErrorHandler(string errorMessage);
        // Notify the 'LoginFailure' message 
        public event LoginErrorHandler LoginErrorMessageReceived;

        public delegate void MuliUserAccountHandler(ObservableCollection<string> multiUserList, string notification);
        public event MuliUserAccountHandler MultiUserAccountsReceived;
        #endregion

        /// <summary>
        /// Keeps the login object for error and account-list callbacks, and shares its utility
        /// object for trace output.
        /// </summary>
        public MultiUserValidation(LoginBase login)
        {
            loginBaseobj = login;
            objUtil = login.objUtil;
        }

        #region Multi Users
        /// <summary>
        /// Returns true when login can go on with the name as typed. Returns false when
        /// CheckForMultiUsers has already reported an error or offered an account list.
        /// </summary>
        public bool CheckIfMultiuserAccont(string userName, HttpConnect objHttps, GlobalOperation GlobalOP)
        {
            return ConnectServerForMultiUserAccount(userName, objHttps, GlobalOP);
        }

        /// <summary>
        /// Names without '@' skip the server call and return true at once. An exception from the
        /// post or from parsing is logged and also yields true, so a failed lookup does not block
        /// login.
        /// </summary>
        private bool ConnectServerForMultiUserAccount(string userName, HttpConnect objHttps, GlobalOperation GlobalOp)
        {
            try
            {
                // Check multi users with entered email address
                if (userName.Contains('@'))
                {
                    string strMailUserName = string.Empty;
                    bool isProxy = GlobalOp.GetProxyStatus();
                    objHttps.IsAutoLogin = false;
                    // The trimmed, URL-encoded address is appended to the CGIParam resource and
                    // posted as a form body to the ServerName host at CGIPath, using the current
                    // proxy setting; the reply text lands in strMailUserName.
                    objHttps.ExecutePost(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ServerName"), IDComponent.AppResource.ResourceDictionary.Resources.GetResource("CGIPath"),
                        IDComponent.AppResource.ResourceDictionary.Resources.GetResource("CGIParam") + HttpUtility.UrlEncode(userName.Trim()), isProxy, "POST", out strMailUserName, "application/x-www-form-urlencoded");

                    return CheckForMultiUsers(userName, strMailUserName);
                }
            }
            catch (Exception Ex)
            {
                objUtil.Write_Trace("Error in MultiUserValidation.ConnectServerForMultiUserAccount: " + Ex.Message.ToString());
            }
            return true;
        }

        /// <summary>
        /// Classifies the lookup reply. The checks that end early run on the raw text, and the rest
        /// run after line breaks are flattened. Any text left in strErrorMsg is reported through
        /// LoginBase at the end, even when an exception was caught on the way.
        /// </summary>
        private bool CheckForMultiUsers(string userName, string strMailUserName)
        {
            string strErrorMsg = string.Empty;
            try
            {
                //Check For invalid email id
                if (string.IsNullOrEmpty(strMailUserName))
                {
                    // An empty reply lets login continue unchanged.
                    return true;
                }
                if( strMailUserName.ToLower().Contains("sendfailure"))
                {
                    // A reply that contains sendfailure, in any case, also lets login continue.
                    return true;
                }
                if (strMailUserName.ToLower().Contains("invalid characters in email")) 
                {
                    // This case is raised through this class's own LoginErrorMessageReceived
                    // event, not through LoginBase, and only when a handler is attached.
                    if (LoginErrorMessageReceived != null)
                        LoginErrorMessageReceived("Email address contains invalid characters.");
                    return false;
                }

                // CR and LF become spaces and the ends are trimmed before the prefix checks below,
                // so a reply that starts with a line break still matches them.
                strMailUserName = strMailUserName.Replace("\n", " ").Trim();
                strMailUserName = strMailUserName.Replace("\r", " ").Trim();

                if (strMailUserName.ToLower().StartsWith("an unknown error occured"))
                {
                    loginBaseobj.OnLoginErrorMessageReceived(LocalizationUtility.GetLocalizedMessage("MSG_NO_CONNECTION"));
                    return false;
                }
                // An 'error: ' prefix, or the words 'not found' or 'too many rows' anywhere in the
                // reply, selects an error message. 'not found' is tested first, so a reply with
                // both phrases gets the no-account message.
                if (strMailUserName.ToLower().StartsWith("error: ") || strMailUserName.Trim().ToLower().Contains("not found") || strMailUserName.Trim().ToLower().Contains("too many rows"))
                {
                    if (strMailUserName.Trim().ToLower().Contains("not found"))
                    {
                        strMailUserName = string.Empty;
                        strErrorMsg = "Unable to connect to server. Ensure that you have an  account associated with this email address.";
                    }
                    else if (strMailUserName.Trim().ToLower().Contains("too many rows"))
                    {
                        strMailUserName = string.Empty;
                        strErrorMsg = "There are multiple accounts associated with this email address. Enter the specific username associated with this email address to login.";
                    }
                    else
                    {
                        // Any other 'error: ' reply gets the multiple-accounts message as well.
                        strErrorMsg = "There are multiple accounts associated with this email address. Enter the specific username associated with this email address to login.";
                    }
                }
                else if ((!string.IsNullOrEmpty(strMailUserName) && strMailUserName.ToLower().StartsWith("success:")) && (UserDetails.IDRIVEAPPLICATION == (int)Client.BriveDorApplicationIdentifier.OnlineBackup || UserDetails.IDRIVEAPPLICATION == (int)Client.BriveDorApplicationIdentifier.Classic_Backup) || (!string.IsNullOrEmpty(strMailUserName) && (UserDetails.IDRIVEAPPLICATION == (int)Client.BriveDorApplicationIdentifier.BackCon360 || UserDetails.IDRIVEAPPLICATION == (int)Client.BriveDorApplicationIdentifier.BriveDorForPC)))
                {
                    // This is reached for a "Success:" reply on OnlineBackup or Classic_Backup, or
                    // for any non-empty reply on BackCon360 or BriveDorForPC. Removing the prefix
                    // is case-sensitive.
                    strMailUserName = strMailUserName.Replace("Success:", "");
                    strMailUserName = strMailUserName.Trim();
                    // Account entries are split on CR, LF and spaces, and empty pieces are
                    // dropped. Example: 'Success: alice:Active bob:Cancel carol:Active' gives
                    // three tokens; the filter keeps alice:Active and carol:Active, and removing
                    // ':Active' yields alice and carol.
                    string[] separator = new string[] { "\r", "\n", " " };
                    List<string> sList = strMailUserName.Split(separator, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (sList.Count > 1 && !strMailUserName.ToLower().Contains("invalid characters in email"))
                    {
                        // The filter tests lowercased tokens by substring, but the later Replace
                        // is case-sensitive, so a token such as 'dave:ACTIVE' is kept and listed
                        // unchanged.
                        sList = sList.Where(x => (x.ToLowerInvariant().Contains("active"))).ToList();
                        // If no token passes the filter, nothing is sent and the method falls
                        // through to the final check, which returns true.
                        if (sList.Any())
                        {
                            sList = sList.Select(x => x.Replace(":Active", "")).ToList();
                            ObservableCollection<string> multiUserList = new ObservableCollection<string>();
                            foreach (string userItem in sList)
                            {
                                multiUserList.Add(userItem);
                            }
							// The names and a localized notification go to LoginBase, and false
							// then stops this login attempt.
							loginBaseobj.OnMultiAccRecieved(multiUserList, LocalizationUtility.GetLocalizedMessage("MSG_MULTIPLE_ACCT_ASS_EMAIL"));
                            skipMultiAccountCheck = true;
                            return false;
                        }
                    }
                    else if (strMailUserName.ToLower().Contains(":active"))
                    {
                        userName = strMailUserName.ToLower().Replace(":active", "");
                    }
                    else if (strMailUserName.ToLower().Contains(":cancel"))
                    {
                        // A reply containing ':cancel' leaves non-empty text in strErrorMsg, so
                        // the final step passes it to LoginBase and returns false.
                        strErrorMsg = "5";
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in MultiUserValidation.CheckForMultiUsers: " + ex.Message.ToString());
            }

            if (!string.IsNullOrEmpty(strErrorMsg))
            {
                loginBaseobj.OnLoginErrorMessageReceived(strErrorMsg);
                return false;
            }

            return true;
        }

        #endregion
    }
}
