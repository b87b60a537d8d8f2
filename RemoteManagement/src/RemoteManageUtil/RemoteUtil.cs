/*
 * Static helpers shared by the remote-management code. They look up lock positions in a per-user
 * lock string, build status and alert summaries from profile settings and the schedule data file,
 * and apply the Base64-wrapped JSON framing used on the channels. The static constructor loads
 * resource names and the lock map once, and the other methods build paths and keys from them. Most
 * helpers catch exceptions, log some of them, and return a fallback value instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using IDComponent.AppResource;
using IDComponent.Utility;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Timers;

namespace RemoteManagement.RemoteManageUtil
{
    public class RemoteUtil
    {
        /// <summary>
        /// Folder and file names taken from resources, filled once by the static constructor and
        /// joined to APPPATH to reach the profile and schedule files.
        /// </summary>
        private static string IBCOMMON = string.Empty;
        private static string IBWINSERVERINI = string.Empty;
        private static string IBWINIDRIVEINI = string.Empty;
        private static string ELMERAIDRIVE = string.Empty;
        private static string SCHDATAFILE = string.Empty;
        private static Dictionary<string, int> lockBitInfo;
        public static Dictionary<string, int> LockBitInfo { get { return lockBitInfo; } }
        private static bool _IsOldAPI = false;
        public static bool RunOldAPI { get { return _IsOldAPI; } set { _IsOldAPI = value; } }
        private static bool _isWebSock = false;
        public static bool UseHttps { get; set; }
        private static bool _IsDataPropagated = false;
        public static bool IsDataPropagated
        {
            get { return _IsDataPropagated; }
            set { _IsDataPropagated = value; }
        }
        static RemoteUtil()
        {
            IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            SCHDATAFILE = ResourceDictionary.Resources.GetResource("schDataFile");

            // Maps a settings key to a character index in the lock string; the value is a
            // position, not a bit mask. Keys can share a position: chk_autopause and the three
            // slide_ keys all read index 6, so they lock together.
            lockBitInfo = new Dictionary<string, int>();
            lockBitInfo.Add("chk_cdp", 0);
            lockBitInfo.Add("cmb_cdp", 0);
            lockBitInfo.Add("cmb_7dayalert", 1);
            lockBitInfo.Add("chk_7dayalert", 1);
            lockBitInfo.Add("chk_pwroff", 2);
            lockBitInfo.Add("chk_wake", 3);
            lockBitInfo.Add("chk_asksave", 4);
            lockBitInfo.Add("chk_update", 5);
            lockBitInfo.Add("chk_autopause", 6);
            lockBitInfo.Add("slide_pcuse", 6);
            lockBitInfo.Add("slide_pcnotuse", 6);
            lockBitInfo.Add("slide_throttle", 6);
            lockBitInfo.Add("lst_fullexclude", 9);
            lockBitInfo.Add("lst_partexclude", 9);
            lockBitInfo.Add("Default BackupSet", 7);
            lockBitInfo.Add("LocalBackupSet", 8);
            //Daily
            lockBitInfo.Add("dnxttrftime", 10);
            lockBitInfo.Add("dfreq", 11);
            lockBitInfo.Add("dcutoff", 12);
            lockBitInfo.Add("demail", 13);
            lockBitInfo.Add("dmailnoti", 13);
            //Leaving
            lockBitInfo.Add("lnxttrftime", 16);
            lockBitInfo.Add("lfreq", 17);
            lockBitInfo.Add("lcutoff", 18);
            lockBitInfo.Add("lemail", 19);
            lockBitInfo.Add("lmailnoti", 19);
            //for both
            lockBitInfo.Add("desknoti", 14);
            lockBitInfo.Add("misssch", 15);
            lockBitInfo.Add("notify_missing", 29);
            lockBitInfo.Add("chk_multiupld", 30);
            lockBitInfo.Add("check_opnbkp", 34);
        }
        /// <summary>
        /// Pads lockVal with '0' characters until the key's index exists. Example: lockVal 101 with
        /// chk_wake (index 3) has length 3 &lt;= 3, so 3 - 3 + 1 = 1 zero is added, giving 1010. A
        /// string that is already long enough comes back unchanged, and a key not in the map throws
        /// KeyNotFoundException.
        /// </summary>
        public static string CheckLockBitIndex(string lockVal, string key)
        {
            StringBuilder str = new StringBuilder(lockVal);
            if (str.Length <= LockBitInfo[key])
            {
                int iLength = LockBitInfo[key] - str.Length;
                str.Append('0', iLength + 1);
            }
            return str.ToString();
        }

        /// <summary>
        /// Returns one element picked uniformly at random, using a new Random on every call.
        /// </summary>
        public static string GetAPICommand(string[] randomArray)
        {
            try
            {
                Random rand = new Random();
                int randIndex = rand.Next(0, randomArray.Length);
                return randomArray[randIndex];
            }
            catch { return randomArray[0]; }
        }

        /// <summary>
        /// Only the code 1000 means no restart. Every other value, including 0, returns true.
        /// </summary>
        public static bool IsRestartRequired(int code)
        {
            try
            {
                if (code.ToString() == "1000")
                    return false;
                else
                    return true;
            }
            catch { return true; }
        }

        /// <summary>
        /// True only when the key is in the map and the user's lock string has '1' at the key's
        /// index. An unknown key gives false. A lock string too short for the index, or any failure
        /// reading settings, is caught and also gives false, so it counts as unlocked.
        /// </summary>
        public static bool IsLocked(string APPPATH, string EXEPATH, string username, string key)
        {
            try
            {
                Util objUtil = new Util(APPPATH, EXEPATH);
                string lockVal = objUtil.GetRemoteManageLockSettings(username);
                if (LockBitInfo.ContainsKey(key))
                {
                    if (lockVal[LockBitInfo[key]] == '1')
                        return true;
                    else
                        return false;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The name is lower-cased before Enum.Parse, so it matches only ChannelType members
        /// spelled in lower case. An unknown name throws ArgumentException.
        /// </summary>
        public static ChannelType GetChannelType(string type)
        {
            return (ChannelType)Enum.Parse(typeof(ChannelType), type.ToLowerInvariant());
        }

        /// <summary>
        /// Combines two profile values into a status code. Trace: RemoteManage 0 gives 1, and
        /// RemoteLogout 1 then overrides it with 2. So 0 with 1 ends as 2, 1 with 1 ends as 3, and
        /// 1 with anything but 1 stays 0. An exception keeps whatever value was set so far.
        /// </summary>
        public static string GetAccStatus(string APPPATH, string EXEPATH, string username, string profilename)
        {
            string logclean = string.Empty;
            string LastBkpStatus = string.Empty;
            string bAccStatus = "0";
            Util objUtil = new Util(APPPATH, EXEPATH, profilename);
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, ELMERAIDRIVE, "RemoteManage", ref LastBkpStatus);
                if (LastBkpStatus == "0")
                    bAccStatus = "1";
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, ELMERAIDRIVE, "RemoteLogout", ref logclean);
                if (logclean == "1")
                    bAccStatus = "2";
                if (LastBkpStatus == "1" && logclean == "1")
                    bAccStatus = "3";
            }
            catch { }
            return bAccStatus;
        }

        /// <summary>
        /// Builds one XML item line per alert. The type 1 item appears whenever LastBackupStatus is
        /// non-empty: its errcode is the backup error code when the first character is '1', and 0
        /// otherwise. Type 2 items with codes 201, 202 and 203 are added when desktopnotify is 0,
        /// MISSEDBACKUP is 0, and the user's schedule email value is no event. An exception keeps
        /// the items built so far.
        /// </summary>
        public static string GetAlerts(string APPPATH, string EXEPATH, string username, string profilename)
        {
            string xmlContent = string.Empty;
            Util objUtil = new Util(APPPATH, EXEPATH, profilename);
            string xmlTemplate = "<item type=\"{0}\" errcode=\"{1}\"/>" + Environment.NewLine;
            try
            {
                string sAlertStatus = string.Empty;
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, ELMERAIDRIVE, "LastBackupStatus", ref sAlertStatus);
                if (!string.IsNullOrEmpty(sAlertStatus))
                {
                    if (sAlertStatus[0] == '1')
                    {
                        int errCode = objUtil.GetBackupError(username);
                        xmlContent += string.Format(xmlTemplate, "1", errCode.ToString());
                    }
                    else
                    {
                        xmlContent += string.Format(xmlTemplate, "1", "0");
                    }
                }

                string sStatus = string.Empty;
                // desktopnotify and MISSEDBACKUP are read from IBWINIDRIVEINI directly under
                // IBCOMMON, not from the per-user folder used for LastBackupStatus.
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "desktopnotify", ref sStatus);
                if (sStatus == "0")
                {
                    xmlContent += string.Format(xmlTemplate, "2", "201");
                }

                sStatus = string.Empty;
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "MISSEDBACKUP", ref sStatus);
                if (sStatus == "0")
                {
                    xmlContent += string.Format(xmlTemplate, "2", "202");
                }

                sStatus = string.Empty;
                if (GetSchParameters(APPPATH, EXEPATH, username, "email") == "no event")
                {
                    xmlContent += string.Format(xmlTemplate, "2", "203");
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("GetAlerts: " + ex.Message);
            }
            return xmlContent;
        }

        /// <summary>
        /// Same checks, in the same order, as GetAlerts. Each alert becomes a dictionary with type
        /// and errcode, and the list is serialized as a JSON array, which is [] when there are no
        /// alerts.
        /// </summary>
        public static string GetAlertsInJson(string APPPATH, string EXEPATH, string username, string profilename)
        {
            Util objUtil = new Util(APPPATH, EXEPATH, profilename);
            List<Dictionary<string, string>> alertDictionary = new List<Dictionary<string, string>>();

            try
            {
                string sAlertStatus = string.Empty;
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, ELMERAIDRIVE, "LastBackupStatus", ref sAlertStatus);
                if (!string.IsNullOrEmpty(sAlertStatus))
                {
                    if (sAlertStatus[0] == '1')
                    {
                        int errCode = objUtil.GetBackupError(username);
                        alertDictionary.Add(new Dictionary<string, string> { { "type", "1" }, { "errcode", errCode.ToString() } });
                    }
                    else
                    {
                        alertDictionary.Add(new Dictionary<string, string> { { "type", "1" }, { "errcode", "0" } });
                    }
                }

                string sStatus = string.Empty;
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "desktopnotify", ref sStatus);
                if (sStatus == "0")
                {
                    alertDictionary.Add(new Dictionary<string, string> { { "type", "2" }, { "errcode", "201" } });
                }

                sStatus = string.Empty;
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, ELMERAIDRIVE, "MISSEDBACKUP", ref sStatus);
                if (sStatus == "0")
                {
                    alertDictionary.Add(new Dictionary<string, string> { { "type", "2" }, { "errcode", "202" } });
                }

                sStatus = string.Empty;
                if (GetSchParameters(APPPATH, EXEPATH, username, "email") == "no event")
                {
                    alertDictionary.Add(new Dictionary<string, string> { { "type", "2" }, { "errcode", "203" } });
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("GetAlerts: " + ex.Message);
            }
            return JsonConvert.SerializeObject(alertDictionary);
        }

        /// <summary>
        /// Returns the attribute from the first &lt;item line whose uname matches username. The
        /// default no event comes back when the file is empty, has fewer than two non-empty lines,
        /// has no matching item, or cannot be read.
        /// </summary>
        private static string GetSchParameters(string apppath, string exepath, string username, string attribute)
        {
            string sMisMailNotification = "no event";
            string content = string.Empty;
            Util objUtil = new Util(apppath, exepath);
            try
            {
                objUtil.Read_File(apppath + "\\" + IBCOMMON + "\\", SCHDATAFILE, ref content);
                if (string.IsNullOrEmpty(content))
                    return sMisMailNotification;

                // Splits on each character of Environment.NewLine and drops empty entries, so a
                // two-character line break leaves no blank lines.
                string[] itemContents = content.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (itemContents.Length > 1)
                {
                    foreach (string item in itemContents)
                    {
                        if (item.StartsWith("<item"))
                        {
                            if (Util.GetAttributeValue("uname=\"", item) == username)
                            {
                                sMisMailNotification = Util.GetAttributeValue(attribute + "=\"", item);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("GetSchParameters: " + ex.Message);
            }
            return sMisMailNotification;
        }

        /// <summary>
        /// Wraps msg with its channel name and bid in WriteChannelDetails, serializes that to JSON
        /// and Base64-encodes the text. An empty or null bid is sent as dummy. On failure the error
        /// is logged and an empty string is returned.
        /// </summary>
        public static string ParseDataToWrite(object msg, ChannelType ctype, string bid)
        {
            string e = string.Empty;
            try
            {
                e = Util.ConvertToBase64(JsonConvert.SerializeObject(new WriteChannelDetails { channeltype = ctype.ToString(), content = msg, bid = string.IsNullOrEmpty(bid) ? "dummy" : bid }));
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Exception occured in ParseWriteData, " + ex.Message + ", content : " + msg + ", channel : " + ctype);
            }
            return e;
        }

        /// <summary>
        /// Reverses the write framing: trims the text, Base64-decodes it and deserializes it into
        /// ReadChannelDetails. Returns null on any failure, so reading a field of the result then
        /// throws NullReferenceException.
        /// </summary>
        public static ReadChannelDetails ParseReadData(string recvdData)
        {
            ReadChannelDetails readChannelDetails = null;
            try
            {
                readChannelDetails = JsonConvert.DeserializeObject<ReadChannelDetails>(Util.ConvertFromBase64(recvdData.Trim()));
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Exception occured in ParseReadData, " + ex.Message + ", content : " + recvdData);
            }
            return readChannelDetails;
        }

        /// <summary>
        /// Handles only log channel content, returning its setting field. Any other type, or
        /// content that cannot be parsed, gives an empty string.
        /// </summary>
        public static string DeserializeContent(string origStr, ChannelType type)
        {
            string cont = string.Empty;
            try
            {
                if (type == ChannelType.log)
                {
                    cont = JsonConvert.DeserializeObject<logchannel>(origStr).setting;
                }
            }
            catch { RemoteLog.Write_Trace("Exception occured in DeserializeContent"); }

            return cont;
        }

        public static string ConvertToJson(IDictionary<string, string> settings)
        {
            try
            {
                return JsonConvert.SerializeObject(settings);
            }
            catch (Exception ex) { RemoteLog.Write_Trace("Exception occured in ConvertToJson"); }
            return string.Empty;
        }

        /// <summary>
        /// Returns an empty dictionary instead of throwing when jsonStr cannot be parsed.
        /// </summary>
        public static IDictionary<string, string> ConvertFromJson(string jsonStr)
        {
            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonStr);
            }
            catch (Exception ex) { RemoteLog.Write_Trace("Exception occured in ConvertToJson"); }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// When the argument is not a JObject, the as-cast yields null and the call throws; the
        /// catch then returns an empty dictionary.
        /// </summary>
        public static Dictionary<string, string> ConvertFromJObject(object jsonStr)
        {
            try
            {
                return (jsonStr as JObject).ToObject<Dictionary<string, string>>();
            }
            catch (Exception ex) { RemoteLog.Write_Trace("Exception occured in ConvertToJson"); }
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Turns each map entry into an object with bkpsetname and bkpcontent. Example:
        /// {"Docs":"x"} becomes [{"bkpsetname":"Docs","bkpcontent":"x"}]. On failure an empty
        /// JArray is returned.
        /// </summary>
        public static object GetBackupsetJsonFormat(Dictionary<string, string> BackupsetDetails)
        {
            List<Dictionary<string, string>> lstDict = new List<Dictionary<string, string>>();

            JArray backupsetJArray = new JArray();
            try
            {
                foreach (KeyValuePair<string, string> item in BackupsetDetails)
                {
                    Dictionary<string, string> aux = new Dictionary<string, string>();
                    aux.Add("bkpsetname", item.Key);
                    aux.Add("bkpcontent", item.Value);
                    lstDict.Add(aux);
                }

                backupsetJArray = JArray.FromObject(lstDict);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("GetBackupsetJsonFormat: " + ex.Message);
            }
            return backupsetJArray;
        }
    }

    /// <summary>
    /// Shape of a decoded incoming channel message. channeltype is read as a ChannelType, so
    /// DBWebsock can test it for timeout, and content stays untyped.
    /// </summary>
    public class ReadChannelDetails
    {
        public ChannelType channeltype { get; set; }
        public object content { get; set; }
        public string bid { get; set; }
        public string grp { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Outgoing counterpart built by ParseDataToWrite, with the channel type written as its name
    /// string.
    /// </summary>
    public class WriteChannelDetails
    {
        public string channeltype { get; set; }
        public object content { get; set; }
        public string bid { get; set; }
    }

    public class ConnectedChannelList
    {
        public string path { get; set; }
        public string gid { get; set; }
    }

    public class TreeViewStructure
    {
        public bool children { get; set; }
        public string path { get; set; }
        public string type { get; set; }
        public string parent { get; set; }
        public bool isDefault { get; set; }
    }
    /// <summary>
    /// Same fields as TreeViewStructure plus displayname.
    /// </summary>
    public class TreeViewStructureForSpecialFolders
    {
        public bool children { get; set; }
        public string path { get; set; }
        public string type { get; set; }
        public string parent { get; set; }
        public string displayname { get; set; }
        public bool isDefault { get; set; }
    }
}
