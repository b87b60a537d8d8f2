/*
 * Posts bucket-creation or adoption requests to the user's quota server, signing in with the
 * stored password and optional private key. The attribute-style reply is parsed into a BucketInfo,
 * and failure text is mapped to a BucketCreationError. CreateNewBucket_API and AdoptPC build only
 * their own form parameters and share CallBucketAPI. On success, the device id and server root are
 * written back to the user's server INI. The constructor reads resource names, so
 * ResourceDictionary must be loaded before an instance is made.
 */
using System;
using System.Net;
using IDComponent.AppResource;
using IDComponent.Connect;
using IDComponent.Utility;

namespace IDComponent.BackupRestore
{
    /// <summary>
    /// Outcome of creating or adopting a device bucket. The adopt-PC home screen names the same
    /// outcomes with its own words; those names are aliases of the values the other screens use.
    /// </summary>
    public enum BucketCreationError
    {
        SUCCESS,
        ALREADY_EXISTS,
        ENCRYPTION_VERIFICATION_FAILED,
        NETWORK_ISSUES,
        OTHERS,
        PVT_KEY_FAILED,

        /// <summary>
        /// Each alias has the same numeric value as the member it is set to, so the two compare
        /// equal and cannot both be case labels in one switch.
        /// </summary>
        BucketCreationFailed = SUCCESS,
        Success = ALREADY_EXISTS,
        EncryptionKeyVerificationFailed = ENCRYPTION_VERIFICATION_FAILED,
        APIConnctionFailed = NETWORK_ISSUES,
        UnconfirmedPayment = OTHERS
    }

    /// <summary>One device bucket of the account, as the cloud reports it.</summary>
    public class BucketInfo
    {
        public string NickName { get; set; }
        public string ServerRoot { get; set; }
        public string DeviceId { get; set; }
        public string OS { get; set; }
        public string CreationTime { get; set; }
        public string IPAddress { get; set; }
        public string Location { get; set; }
        public string UID { get; set; }
    }

    /// <summary>
    /// Creates a device bucket for this computer, or adopts an existing one, through the cloud's
    /// /evs/createBucket and /evs/adoptBucket calls. The reply is one element whose message
    /// attribute is SUCCESS or ERROR (then desc says why). On success the device id ("5c0b" + id +
    /// "4b5z") and server root are stored as DeviceId and ServerRoot in the user's server INI.
    /// </summary>
    public class BucketManagement
    {
        private string localPath = string.Empty;
        private string exePath = string.Empty;
        private Util objUtil;
        private string IBCOMMON, IBWINSERVERINI, ELMERAIDRIVE;

        /// <summary>
        /// Paths and INI names are read once here; localPath comes from Util.GetLocalPath and
        /// exePath is the AppDomain base directory.
        /// </summary>
        public BucketManagement(string winUser)
        {
            localPath = Util.GetLocalPath();
            exePath = AppDomain.CurrentDomain.BaseDirectory;
            objUtil = new Util(localPath, exePath);
            IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
        }

        public bool CreateNewBucket_API(string userName, string nickName, string os, string profileName, out BucketInfo bucketInfo, out BucketCreationError error)
        {
            // Runs outside any try, so a null nickName throws here. Every parameter starts with
            // '&' because CallBucketAPI appends them after uid and pwd, and each is URL-encoded so
            // that '&' or '=' in a name cannot split the form.
            string sParams = "&nick_name=" + WebUtility.UrlEncode(nickName.Trim()) + "&os=" + WebUtility.UrlEncode(os) + "&profile=" + WebUtility.UrlEncode(profileName);
            return CallBucketAPI(userName, "/evs/createBucket?", sParams, out bucketInfo, out error);
        }

        public bool AdoptPC(string userName, string deviceId, string serverRoot, string compName, string os, string profileName, out BucketInfo bucketInfo, out BucketCreationError error)
        {
            // The stored device id carries the wrapper that CallBucketAPI adds, so it is stripped
            // before the server sees it.
            string sParams = "&device_id=" + WebUtility.UrlEncode(StripDeviceId(deviceId)) + "&server_root=" + WebUtility.UrlEncode(serverRoot) +
                             "&nick_name=" + WebUtility.UrlEncode(compName) + "&os=" + WebUtility.UrlEncode(os) + "&profile=" + WebUtility.UrlEncode(profileName);
            return CallBucketAPI(userName, "/evs/adoptBucket?", sParams, out bucketInfo, out error);
        }

        private bool CallBucketAPI(string userName, string apiPath, string sParams, out BucketInfo bucketInfo, out BucketCreationError error)
        {
            // Both outs are set first so every return path, including the catch, leaves them
            // assigned: an empty BucketInfo and OTHERS unless a later step changes them.
            bucketInfo = new BucketInfo();
            error = BucketCreationError.OTHERS;
            try
            {
                // With localPath "C:\Data\", IBCOMMON "Common" and user "alice", this gives
                // "C:\Data\Common\alice\".
                string userDir = localPath + IBCOMMON + "\\" + userName.Trim() + "\\";
                string sPassword = string.Empty, sPvtKey = string.Empty, sServer = string.Empty, sResponse = string.Empty;
                objUtil.Read_File(userDir, userName.Trim() + ".txt", ref sPassword);
                sPassword = Util.DecryptPwd(sPassword);
                objUtil.Read_File(userDir, ResourceDictionary.Resources.GetResource("PvtKeyFile"), ref sPvtKey);
                sPvtKey = Util.DecryptPwd(sPvtKey);
                objUtil.ReadServerProfile(localPath + IBCOMMON + "\\", IBWINSERVERINI, ELMERAIDRIVE, "QUOTASERVER", userName.Trim(), sPassword, ref sServer);

                string sBody = "uid=" + WebUtility.UrlEncode(userName.Trim()) + "&pwd=" + WebUtility.UrlEncode(sPassword) + sParams;
                // The key is sent only when the key file gave a non-empty value after decryption.
                if (!string.IsNullOrEmpty(sPvtKey))
                    sBody += "&pvtkey=" + WebUtility.UrlEncode(sPvtKey);

                HttpConnect objConnect = new HttpConnect(localPath, exePath);
                // No proxy is used; a transport failure, a non-200 answer and an empty body all
                // count as NETWORK_ISSUES.
                if (!objConnect.ExecutePost(sServer, apiPath, sBody, false, "POST", out sResponse, "application/x-www-form-urlencoded") || string.IsNullOrEmpty(sResponse))
                {
                    error = BucketCreationError.NETWORK_ISSUES;
                    return false;
                }

                // Anything other than exactly SUCCESS, including a missing message attribute, is a
                // failure.
                if (Util.GetAttributeValue("message=\"", sResponse) != "SUCCESS")
                {
                    // desc is lowercased so matching ignores case; the first matching phrase wins,
                    // and text matching none leaves OTHERS.
                    string sDesc = Util.GetAttributeValue("desc=\"", sResponse).ToLowerInvariant();
                    if (sDesc.Contains("already exists"))
                        error = BucketCreationError.ALREADY_EXISTS;
                    else if (sDesc.Contains("encryption verification failed"))
                        error = BucketCreationError.ENCRYPTION_VERIFICATION_FAILED;
                    else if (sDesc.Contains("private encryption key"))
                        error = BucketCreationError.PVT_KEY_FAILED;
                    objUtil.Write_Trace("BucketManagement " + apiPath + " failed: " + sDesc);
                    return false;
                }

                bucketInfo.DeviceId = Util.GetAttributeValue("device_id=\"", sResponse);
                bucketInfo.ServerRoot = Util.GetAttributeValue("server_root=\"", sResponse);
                bucketInfo.NickName = Util.GetAttributeValue("nick_name=\"", sResponse);
                bucketInfo.OS = Util.GetAttributeValue("os=\"", sResponse);
                bucketInfo.CreationTime = Util.GetAttributeValue("bucket_ctime=\"", sResponse);
                bucketInfo.IPAddress = Util.GetAttributeValue("ip=\"", sResponse);
                bucketInfo.Location = Util.GetAttributeValue("loc=\"", sResponse);
                bucketInfo.UID = Util.GetAttributeValue("uid=\"", sResponse);

                // The id is wrapped before storing, so "abc" is saved as "5c0babc4b5z";
                // StripDeviceId undoes this for AdoptPC.
                objUtil.WriteUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "DeviceId", "5c0b" + bucketInfo.DeviceId + "4b5z");
                objUtil.WriteUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "ServerRoot", bucketInfo.ServerRoot);
                // SUCCESS is set only after both writes; a failed write goes to the catch and
                // returns false with OTHERS, even though the server call succeeded.
                error = BucketCreationError.SUCCESS;
                return true;
            }
            catch (Exception ex)
            {
                // bucketInfo may already be partly filled when this runs.
                objUtil.Write_Trace("Error in BucketManagement " + apiPath + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>"5c0b" + id + "4b5z" back to id; other values are kept.</summary>
        private static string StripDeviceId(string deviceId)
        {
            // Length over 8 needs at least one character between the wrappers: "5c0bXYZ4b5z" (11
            // chars) gives Substring(4, 3) = "XYZ", while "5c0b4b5z" is returned unchanged.
            if (!string.IsNullOrEmpty(deviceId) && deviceId.Length > 8 && deviceId.StartsWith("5c0b") && deviceId.EndsWith("4b5z"))
                return deviceId.Substring(4, deviceId.Length - 8);
            return deviceId;
        }
    }

    /// <summary>Totals of the backup that runs.</summary>
    public class Backup
    {
        public long TotBackedupSize;
    }
}
