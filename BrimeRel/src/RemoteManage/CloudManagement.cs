/*
 * Runs the remote-management side of the client as one shared instance. For each logged-in profile
 * it reads account keys from INI files and builds ChannelParams. It then starts a
 * ConnectedChannels object and, for non-websocket accounts, a MasterPropagationChannel that all
 * profiles of the same user share. Local events (TCP messages from the backup engine, backup-set
 * statistics, network, power and an hourly timer) become XML strings or JSON tokens, chosen per
 * profile by ConnectedChannels.IsWebsock, and are packed into SendDataDetails. Every outgoing item
 * is enqueued by SendData(SendDataDetails) and drained by a single background loop, started in the
 * constructor, which hands it to the channel registered under its profile name; in the other
 * direction, channel events call back into the handlers here, which answer requests, build server
 * snapshots or pass edits to RequestProcess.
 */
using IDComponent;
using IDComponent.AppResource;
using IDComponent.Impersonation;
using IDComponent.MFTEnumeration;
using IDComponent.TCP;
using IDComponent.Utility;
using static IDComponent.Utility.GlobalType;
using IDComponent.Utility.NetworkManager;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RemoteManagement.Channels;
using RemoteManagement.RemoteManageUtil;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace BrimeRel.RemoteManage
{
    /// <summary>
    /// The constructor is private and the class is reached only through Instance, so the event
    /// subscriptions, the hourly timer and the send loop exist once per process.
    /// </summary>
    class CloudManagement
    {
        /// <summary>
        /// Shared helper built without a profile and used for reads and writes of the common INI
        /// files; methods that need profile-specific behaviour create their own Util with the
        /// profile name instead.
        /// </summary>
        Util objUtil;
        #region singleton
        /// <summary>
        /// Filled on the first read of Instance; the constructor then runs its subscriptions and
        /// starts the send loop, so the first access does more than create the object.
        /// </summary>
        static CloudManagement instance;
        public static CloudManagement Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CloudManagement();
                }
                return instance;
            }
        }

        #endregion

        #region constructor and destructor
        /// <summary>
        /// The order of setup matters. Paths and resource names come first because the INI reads
        /// below build paths from them. The RemoteUtil flags are set before any channel can be
        /// created. The dictionaries are created before the event subscriptions, so no handler sees
        /// a null collection.
        /// </summary>
        private CloudManagement()
        {
            APPPATH = string.Empty; EXEPATH = string.Empty; IBACKUPIDRIVE = string.Empty;
            IBCOMMON = string.Empty; SCHDATAFILE = string.Empty; IBWINIDRIVEINI = string.Empty;
            // IBACKUPID is appended to lower-cased usernames to form channel usernames whenever
            // APPID is not "1" (see GetChannelParams and GetMasterChannelParams).
            IBWINSERVERINI = string.Empty; APPID = string.Empty; IBACKUPID = "_YOUR_APP_ID";
            lastprogressTime = DateTime.MinValue;
            APPPATH = Util.GetLocalPath();
            // The executable folder comes from the entry assembly, so it is the host process's
            // folder, not the folder of this library.
            EXEPATH = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            objUtil = new Util(APPPATH, EXEPATH);
            IBACKUPIDRIVE = ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
            IBCOMMON = ResourceDictionary.Resources.GetResource("IBCOMMON");
            SCHDATAFILE = ResourceDictionary.Resources.GetResource("schDataFile");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            APPID = ResourceDictionary.Resources.GetResource("Id");
            lockobj = new object();
            lockgetparams = new object();

            string enableOldApi = string.Empty;
            // RMENC is read from the shared IBWINIDRIVEINI file under the IBACKUPIDRIVE section,
            // the same place EnableHttps is read from below.
            objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "RMENC", ref enableOldApi);
            // RunOldAPI becomes true only for the exact value "0"; an empty or any other value
            // leaves it false at this point.
            RemoteUtil.RunOldAPI = (!string.IsNullOrEmpty(enableOldApi) && enableOldApi == "0");

            string enableHttps = string.Empty;
            objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "EnableHttps", ref enableHttps);
            // An absent EnableHttps counts as enabled: empty or "1" selects HTTPS and also forces
            // RunOldAPI on, overriding the RMENC result. For example, RMENC "1" with EnableHttps
            // empty still ends with both flags true.
            if (string.IsNullOrEmpty(enableHttps) || enableHttps == "1")
            {
                RemoteUtil.UseHttps = true;
                RemoteUtil.RunOldAPI = true;
            }
            else
            {
                RemoteUtil.UseHttps = false;
            }

            // The endpoint switch in WebManageConstants is applied once here, after both keys have
            // been read; CheckForNotifyIPChange repeats the same check every hour.
            if(RemoteUtil.RunOldAPI)
            {
                WebManageConstants.ConvertToOldAPI();
            }

            // Keyed by profile name. A profile present here has running channels, and most
            // handlers index this dictionary directly, so they throw for profiles that were never
            // started or were stopped.
            profileChannelList = new Dictionary<string, ConnectedChannels>();
            propagationChannels = new Dictionary<string, PropagationChannel>();
            masterPropagationChannels = new Dictionary<string, MasterPropagationChannel>();
            userProfileMapping = new Dictionary<string, List<string>>();

            // Messages the local TCP server receives and those it sends are handled separately.
            // Received ones are requests such as scheduler or settings changes; sent ones carry
            // progress, commands and backup results.
            TCPIP.Instance.MessageReceived += Instance_MessageReceived;
            TCPIP.Instance.ServerMessageSent += Instance_ServerMessageSent;
            // Backup-set statistics arrive two ways: the total-stats event starts a thread for
            // SendStats, while the enumeration-completed event calls SendStats directly with
            // sendtoDB set.
            ServerOperationsManager.Instance.BackupSetTotalStatsReceived += Instance_BackupSetTotalStatsReceived;
            EnumerationStatistics.Instance.OnBackupsetEnumerationCompleted += Instance_OnBackupsetEnumerationCompleted;

            System.Threading.AutoResetEvent autoresetevent = new AutoResetEvent(false);
            // With System.Threading.Timer, the first CheckForNotifyIPChange runs 30000 ms after
            // construction and then every 3600000 ms, that is hourly, on a thread-pool thread.
            _timer = new Timer(CheckForNotifyIPChange, autoresetevent, 30000, 3600000);
            // Any network availability change triggers GetAllPropagatedData, which itself checks
            // NetworkManager.IsAvailable before doing anything.
            NetworkManager.AvailabilityChanged += ConnectionStatusChanged;

            // Starts the parameterless SendData loop, which never returns. It is the only consumer
            // of SendataQueue, so items queued by the other overload are delivered only by this
            // loop.
            Task.Factory.StartNew(SendData);
            // Resuming from sleep re-pulls propagated data, the same as a network change does.
            SystemEvents.PowerModeChanged += OnPowerChange;
        }

        #endregion
        
        #region member variables
        /// <summary>
        /// Placeholder written into size and count when statistics for a path are not yet known.
        /// </summary>
        const string SCANNING_TXT = "scanning";
        /// <summary>
        /// Written into both size and count for a backup-set entry that ends in a backslash and no
        /// longer exists on disk.
        /// </summary>
        private const string FOLDER_MISSING = "folder missing";
        /// <summary>
        /// Written into both size and count for a backup-set entry without a trailing backslash
        /// whose file no longer exists.
        /// </summary>
        private const string FILE_MISSING = "file missing";
        /// <summary>
        /// Resource-derived names filled in the constructor. Per-user and per-profile paths are
        /// built as APPPATH + IBCOMMON + "\" + user or profile name + "\".
        /// </summary>
        string APPPATH, EXEPATH, IBACKUPIDRIVE;
        string IBCOMMON, SCHDATAFILE, IBWINIDRIVEINI;
        string IBWINSERVERINI, APPID, IBACKUPID;
        /// <summary>
        /// Per-profile INI under APPPATH + IBCOMMON + profile name. Its keys (status, bkpstatus,
        /// logdata, settingsdata, schdata, backupset, bkpnames) act as change flags that the Get*
        /// methods read, act on and, in most cases, clear.
        /// </summary>
        const string WEBMANAGEINI = "remotemanage.ini";
        Dictionary<string, ConnectedChannels> profileChannelList;
        /// <summary>
        /// Keyed by lower-cased username; holds one channel per user while at least one browser is
        /// connected (see connectedchannel_BrowserCollectionChanged).
        /// </summary>
        Dictionary<string, PropagationChannel> propagationChannels;
        /// <summary>
        /// Keyed by profile name. Several keys can point to the same MasterPropagationChannel
        /// instance when one master username spans several profiles.
        /// </summary>
        Dictionary<string, MasterPropagationChannel> masterPropagationChannels;
        /// <summary>
        /// Maps a master username to the profiles that share its MasterPropagationChannel. Later
        /// profiles reuse the channel instance of the first profile in the list, and the channel is
        /// stopped only when the list empties.
        /// </summary>
        Dictionary<string, List<string>> userProfileMapping;
        /// <summary>
        /// lockobj guards the check-then-add in StartChannelsforProfile and the thread start in the
        /// stats handler. lockgetparams makes GetChannelParams calls run one at a time, so two
        /// callers do not build parameters and start server-time lookups at once.
        /// </summary>
        object lockobj, lockgetparams;
        Timer _timer;
        /// <summary>
        /// Created signaled, so the first WaitOne in the send loop returns at once; the loop then
        /// checks the queue itself.
        /// </summary>
        readonly AutoResetEvent SendDataProcessStartSignal = new AutoResetEvent(true);
        /// <summary>
        /// Every Enqueue and Dequeue takes a lock on the queue object, because producers run on
        /// event and task threads while a single loop consumes.
        /// </summary>
        Queue<SendDataDetails> SendataQueue = new Queue<SendDataDetails>();
        /// <summary>
        /// Time of the last queued progress item. DateTime.MinValue lets the next progress item
        /// pass the 5-second throttle in SendData.
        /// </summary>
        DateTime lastprogressTime;

        bool resetProgressTime;
        /// <summary>
        /// Toggled between 0 and 1 in SendProgress each time a remote backup starts. It is sent as
        /// gid with backup progress and stop messages, so consecutive runs carry different ids.
        /// </summary>
        int BackupID;
        /// <summary>
        /// Used as gid for local and remote restore progress and for restore stop messages.
        /// </summary>
        int RestoreID;
        /// <summary>
        /// Toggled between 0 and 1 when a non-remote backup starts, and used as the gid of the stop
        /// message for scheduled backups.
        /// </summary>
        int SchBkpID;

        #endregion
        #region power
        /// <summary>
        /// Only PowerModes.Resume is acted on; suspend and status-change notifications fall through
        /// the switch.
        /// </summary>
        void OnPowerChange(object s, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    GetAllPropagatedData();
                    break;
            }
        }

        #endregion
        /// <summary>
        /// Statistics written at the end of an enumeration are sent with sendtoDB true, so
        /// SendStats also fills datatowrite. Exceptions are logged here.
        /// </summary>
        void Instance_OnBackupsetEnumerationCompleted(string username, string profilename, string backupsetname, string filename)
        {
            RemoteLog.Write_Trace("OnBackupsetEnumerationCompleted, in SendStats.");
            try
            {
                SendStats(filename, username, backupsetname, profilename, true);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Instance_OnBackupsetEnumerationCompleted: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs SendStats on a new thread so the raising component is not held for the one-second
        /// wait and the file parsing. The lock covers only creating and starting the thread, not
        /// the work, and errors inside SendStats are caught there rather than here.
        /// </summary>
        void Instance_BackupSetTotalStatsReceived(string fileName, string userName, string backupsetName, string profileName)
        {
            string data = String.Empty;

            try
            {
                lock (lockobj)
                {
                    Thread th = new Thread(() =>
                    {
                        SendStats(fileName, userName, backupsetName, profileName);
                      
                    });
                    // The thread is started and not joined; several statistics events can
                    // therefore have SendStats running in parallel.
                    th.Start();
                }
            }
            catch (Exception)
            {
                RemoteLog.Write_Trace("[FileCountAndSize] : Exception in Instance_BackupSetTotalStatsReceived, xml file name : " + fileName);
            }
        }

        /// <summary>
        /// Sends per-path sizes and file counts of one backup set to a websocket profile; other
        /// profiles and unknown profile names return at once. The XML file supplies item elements
        /// with path, size and filecount attributes. The .txt file of the same name lists the set's
        /// paths one per line, and output follows that order.
        /// </summary>
        private void SendStats(string fileName, string userName, string backupsetName, string profileName, bool sendtoDB = false)
        {
            try
            {
                // The profile check comes before the one-second wait, so unknown or XML-channel
                // profiles cost nothing.
                if (!profileChannelList.ContainsKey(profileName) || !profileChannelList[profileName].IsWebsock)               
                    return;

                Thread.Sleep(1000);

                RemoteLog.Write_Trace("Backupset Statistics received, in SendStats.");
                var doc = XDocument.Load(fileName);
                // Only direct item children of the root are read; an empty list ends the method
                // below without sending anything.
                var items = doc.Root.Elements("item").ToList();

                object datatowrite = null;
                List<BackupsetStats> lstBkpSetSize = new List<BackupsetStats>();
                if (items.Count() > 0)
                {
                    #region jsonString
                    // The companion path replaces every "xml" in the file name with "txt", so
                    // stats.xml becomes stats.txt. Each of its lines becomes one BackupsetStats
                    // through AppendSizeAndCount.
                    lstBkpSetSize = File.ReadAllLines(fileName.Replace("xml", "txt")).Select(x => AppendSizeAndCount(x, items)).ToList();

                    // The list is kept as well as the JArray, because the sendtoDB branch
                    // serializes the list again.
                    datatowrite = JArray.FromObject(lstBkpSetSize);
                    #endregion
                }
                else
                {
                    return;
                }

                SendDataDetails sDetails = new SendDataDetails();
                // A set name containing "default" in any case, such as "Default BackupSet_PC1",
                // goes to the defaultbackupset channel; every other name goes to localbackupset.
                // datatosend below carries the set name along with the data.
                sDetails.channeltype = profileChannelList[profileName].IsWebsock ?
                    (backupsetName.ToLowerInvariant().Contains("default") ? ChannelType.defaultbackupset : ChannelType.localbackupset) : ChannelType.backupset;
                sDetails.profilename = profileName;
                sDetails.username = userName;
                sDetails.datatosend = backupsetName;
                sDetails.JObjectContent = datatowrite;
                if (sendtoDB)
                {
                    // GetBackupsetJsonFormat receives a one-entry dictionary from the set name to
                    // the serialized stats list.
                    sDetails.datatowrite = RemoteUtil.GetBackupsetJsonFormat(new Dictionary<string, string> { { backupsetName, JsonConvert.SerializeObject(lstBkpSetSize) } });
                }
                SendData(sDetails);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("[FileCountAndSizeParsing] : Exception in SendStats. \n" + ex.Message);
            }
        }

        #region backupset file and folder count and size
        /// <summary>
        /// Builds the stats for one path line by finding the first XML item whose path attribute
        /// equals it exactly, comparing case-sensitively; a trailing backslash marks a folder. A
        /// matched entry that no longer exists gets the missing markers. An existing one takes size
        /// and filecount from the attributes, and an empty attribute is reported as scanning. An
        /// unmatched entry is marked file missing only when it has no trailing backslash and is not
        /// an existing file; otherwise it reports scanning.
        /// </summary>
        BackupsetStats AppendSizeAndCount(string bkpset, List<XElement> items)
        {
            BackupsetStats bkpStats = new BackupsetStats();
            try
            {
                foreach (var item in items)
                {
                    // A missing path attribute reads as null through the explicit string cast and
                    // so never equals a line.
                    string fname = (string)item.Attribute("path");
                    if (bkpset == fname)
                    {
                        // name holds the size attribute and date holds the filecount attribute.
                        var name = (string)item.Attribute("size");
                        var date = (string)item.Attribute("filecount");
                        if (fname.EndsWith("\\") && !Directory.Exists(fname))
                        {
                            return new BackupsetStats
                            {
                                path = fname,
                                size = FOLDER_MISSING,
                                count = FOLDER_MISSING
                            };
                        }
                        else if (!fname.EndsWith("\\") && !File.Exists(fname))
                        {
                            return new BackupsetStats
                            {
                                path = fname,
                                size = FILE_MISSING,
                                count = FILE_MISSING
                            };
                        }
                        return new BackupsetStats
                        {
                            path = fname,
                            size = string.IsNullOrEmpty(name) ? SCANNING_TXT : name.ToLowerInvariant() == "0" ? (Directory.Exists(fname) || File.Exists(fname) ? name :
                                (File.GetAttributes(fname).HasFlag(FileAttributes.Directory) ? FOLDER_MISSING : FILE_MISSING)) : name,
                            count = string.IsNullOrEmpty(date) ? SCANNING_TXT : date.ToLowerInvariant() == "0" ? (Directory.Exists(fname) || File.Exists(fname) ? date :
                                (File.GetAttributes(fname).HasFlag(FileAttributes.Directory) ? FOLDER_MISSING : FILE_MISSING)) : date
                        };
                    }
                }

                // No item matched. An unmatched folder path, or an unmatched file that still
                // exists, reports scanning; only an absent file is marked missing. For example,
                // "D:\gone.txt" with no item and no file gives file missing, while "D:\gone\"
                // gives scanning.
                if (!bkpset.EndsWith("\\") && !File.Exists(bkpset))
                {
                    return new BackupsetStats
                    {
                        path = bkpset,
                        size = FILE_MISSING,
                        count = FILE_MISSING
                    };
                }
                return new BackupsetStats
                {
                    path = bkpset,
                    size = SCANNING_TXT,
                    count = SCANNING_TXT
                };
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("[FileCountAndSizeParsing] : Exception in AppendSizeAndCount. " + ex.Message);
            }
            // Reached only after an exception; the returned object has path, size and count left
            // unset.
            return bkpStats;
        }
        #endregion

        #region network connection changed events

        //Network connection changed
        void ConnectionStatusChanged(object sender, NetworkConnectionStatusChangedArgs e)
        {
            // Ignores the event arguments; availability is read again inside GetAllPropagatedData.
            GetAllPropagatedData();
        }

        //network avaliable for onlinebackup. get all propagation data from server.
        void GetAllPropagatedData()
        {
            // Nothing is pulled while the network is down; the next availability change or a
            // resume calls in again.
            if (NetworkManager.IsAvailable)
            {
                RemoteLog.Write_Trace("Network is available.");
                // Waits five seconds after availability is reported before contacting servers.
                System.Threading.Thread.Sleep(5000);
                // Keys are profile names and values are usernames, as the
                // GetChannelParams(username, profilename) call below shows.
                foreach (var user in objUtil.GetLoggedInProfileUsers())
                {
                    Util objutil = new Util(APPPATH, EXEPATH, user.Key);
                    // When APPID is "4", users whose ACCTYPE is "ibwin" are skipped.
                    // StartWebManagement, CheckForNotifyIPChange and LoginChanged apply the same
                    // filter.
                    if (APPID == "4")
                    {
                        string accType = string.Empty;
                        objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + user.Value.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCTYPE", ref accType);
                        if (accType.ToLowerInvariant() == "ibwin")
                        {
                            RemoteLog.Write_Trace(user.Value + " old user");
                            continue;
                        }
                    }
                    // GetChannelParams is used here only for its Username and ProfileName, but it
                    // also performs the server-time lookup. A null result, from a missing notify
                    // server or a failed time lookup, skips the refresh for this profile.
                    var newChannel = GetChannelParams(user.Value.ToLowerInvariant(), user.Key);
                    // The running channel is matched by profile name, ignoring case. If none is
                    // running, the value passed is null and UpdatefromPropagationChannel ends
                    // inside its own catch.
                    if (newChannel != null)
                        UpdatefromPropagationChannel(newChannel.Username, user.Key, profileChannelList.Where(x => x.Key.ToLowerInvariant() == newChannel.ProfileName.ToLowerInvariant()).FirstOrDefault().Value);
                    // GetMasterChannelParams returns null for websocket accounts and excluded
                    // plans, so only users with master parameters get the master data refresh. The
                    // channel is again found by profile name, ignoring case.
                    var masterChannel = GetMasterChannelParams(user.Value.ToLowerInvariant(), user.Key);
                    if (masterChannel != null)
                        UpdatefromMasterPropagationChannel(masterChannel.Username, masterPropagationChannels.Where(x => x.Key.ToLowerInvariant() == masterChannel.ProfileName.ToLowerInvariant()).FirstOrDefault().Value);
                }
            }
            else
            {
                RemoteLog.Write_Trace("Network is not available");
            }
        }
        #endregion

        #region notifyip change
        /// <summary>
        /// Hourly check for each logged-in profile. Accounts whose AdoptLogout is "1" are left
        /// alone. ACCSTATUS "C" or "E" stops the profile's connected channels, and other accounts
        /// get CheckandRestartChannels so they follow a changed notify server. The HTTPS setting is
        /// then read again, so a change made while running restarts the profile on the other
        /// protocol.
        /// </summary>
        private void CheckForNotifyIPChange(Object state)
        {
            foreach (var user in objUtil.GetLoggedInProfileUsers())
            {
                string adoptLogout = string.Empty;
                // Read with the shared objUtil, while ACCSTATUS below is read with a Util built
                // for the profile.
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + user.Value + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "AdoptLogout",ref adoptLogout);
                if (adoptLogout == "1")
                    continue;

                Util objutil = new Util(APPPATH, EXEPATH, user.Key);
                string status = string.Empty;
                objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + user.Value + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCSTATUS", ref status);
                // Only the connected channels are stopped here; a master propagation channel for
                // the profile keeps running.
                if (status == "C" || status == "E")
                {
                    Stop(user.Key);
                }
                else
                {
                    if (APPID == "4")
                    {
                        string accType = string.Empty;
                        objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + user.Value.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCTYPE", ref accType);
                        if (accType.ToLowerInvariant() == "ibwin")
                        {
                            RemoteLog.Write_Trace(user.Value + " old user");
                            continue;
                        }
                    }
                    CheckandRestartChannels(user.Value, user.Key);
                }
                // The old value is kept so that a switch between HTTP and HTTPS can be detected
                // after EnableHttps is read again with the same rule as in the constructor.
                var prevValue = RemoteUtil.UseHttps;
                string enableHttps = string.Empty;
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "EnableHttps", ref enableHttps);
                // This method only ever raises RunOldAPI and never lowers it.
                if (string.IsNullOrEmpty(enableHttps) || enableHttps == "1")
                {
                    RemoteUtil.UseHttps = true;
                    RemoteUtil.RunOldAPI = true;
                }
                else
                {
                    RemoteUtil.UseHttps = false;
                }

                if (RemoteUtil.RunOldAPI)
                {
                    WebManageConstants.ConvertToOldAPI();
                }

                // Stop followed by Start rebuilds the channel parameters, which pick the _HTTPS or
                // plain notify-server key from RemoteUtil.UseHttps.
                if (prevValue != RemoteUtil.UseHttps)
                {
                    RemoteLog.Write_Trace("Shifting to http: " + RemoteUtil.UseHttps);
                    Stop(user.Key);
                    Start(user.Value, user.Key, false);
                }
            }
        }
        #endregion

        #region TCPIP Events
        /// <summary>
        /// Reacts to messages the local TCP server has sent. Progress responses become throttled
        /// progress items; backup and restore results become log, status and stop items; commands
        /// go to SendProgress; scheduler commands go to SchedulerFormat. Any failure, including a
        /// profile missing from profileChannelList, is logged and the rest of the handling is
        /// dropped.
        /// </summary>
        private void Instance_ServerMessageSent(object sender, MessageEventArgs e)
        {
            string data = string.Empty;
            object datatowrite = null, jsondatatowrite = null;

            try
            {
                if (e.Message.Type == MessageType.TCPResponse)
                {
                    ProgressResponse progress = e.Message as ProgressResponse;

                    if (progress.OpType == OpType.Default || progress.OpType == OpType.Remote || 
                        progress.OpType == OpType.Local || progress.OpType == OpType.RestoreRemote)
                    {
                        // Everything before the payload is cut off: from the first "<item" when
                        // present, otherwise from the first "{". If neither occurs, IndexOf gives
                        // -1 and Remove throws into the catch.
                        data = e.Message.Contents.Contains("<item") ? e.Message.Contents.Remove(0, e.Message.Contents.IndexOf("<item")) : e.Message.Contents.Remove(0, e.Message.Contents.IndexOf("{"));
                        if (profileChannelList[e.Message.ProfileName].IsWebsock)
                        {
                            IDictionary<string, string> temp = new Dictionary<string, string>();
                            // Both file-list preparation notices are reported with desc
                            // MSG_PREP_FILE_LIST; for MSG_ADV the set name is sent empty.
                            if (data.Contains("MSG_PREP_FILE_LIST"))
                            {
                                temp.Add("desc", "MSG_PREP_FILE_LIST");
                                temp.Add("username", Util.GetAttributeValue("username=\"", data));
                                temp.Add("bkpSetName", Util.GetAttributeValue("bkpSetName=\"", data));
                            }
                            else if (data.Contains("MSG_ADV"))
                            {
                                temp.Add("desc", "MSG_PREP_FILE_LIST");
                                temp.Add("username", Util.GetAttributeValue("username=\"", data));
                                temp.Add("bkpSetName", "");
                            }
                            else
                                temp = progress.JObjectContent;

                            // prgtype encodes the operation: Default 1, Remote 2, Local 3,
                            // RestoreRemote 4. Backups take BackupID as gid and restores take
                            // RestoreID.
                            if (progress.OpType == OpType.Remote)
                            {
                                temp.Add("prgtype", "2");
                                temp.Add("gid", BackupID.ToString());
                            }
                            else if (progress.OpType == OpType.Default)
                            {
                                temp.Add("prgtype", "1");
                                temp.Add("gid", BackupID.ToString());
                            }
                            else if (progress.OpType == OpType.Local)
                            {
                                temp.Add("prgtype", "3");
                                temp.Add("gid", RestoreID.ToString());
                            }
                            else if (progress.OpType == OpType.RestoreRemote)
                            {
                                temp.Add("prgtype", "4");
                                temp.Add("gid", RestoreID.ToString());
                            }

                            jsondatatowrite = JObject.FromObject(temp);
                        }
                        else
                        {
                            // The XML item is reopened by cutting at the last "/>" and closed
                            // again after the added attributes. For example, a Remote item ending
                            // p="5" followed by /> becomes p="5" prgtype="2" gid="1" followed by
                            // /> when BackupID is 1.
                            data = data.Remove(data.LastIndexOf("/>"));
                            if (progress.OpType == OpType.Remote)
                            {
                                data += " prgtype=\"2\" gid=\"" + BackupID + "\"/>";
                            }
                            else if (progress.OpType == OpType.Default)
                            {
                                data += " prgtype=\"1\" gid=\"" + BackupID + "\"/>";
                            }
                            else if (progress.OpType == OpType.Local)
                            {
                                data += " prgtype=\"3\" gid=\"" + RestoreID + "\"/>";
                            }
                            else if (progress.OpType == OpType.RestoreRemote)
                            {
                                data += " prgtype=\"4\" gid=\"" + RestoreID + "\"/>";
                            }
                        }
                        // Progress is dropped when no browser is connected; IsBrowserConnected
                        // also returns false for unknown profiles.
                        if (IsBrowserConnected(e.Message.ProfileName))
                        {
                            SendDataDetails sendData = new SendDataDetails();
                            sendData.profilename = e.Message.ProfileName;
                            sendData.channeltype = ChannelType.progress;
                            if (profileChannelList[e.Message.ProfileName].IsWebsock)
                            {
                                sendData.JObjectContent = jsondatatowrite;
                            }
                            else
                            {
                                sendData.datatosend = data;
                            }
                            // isProgress makes SendData apply its 5-second throttle, so most
                            // progress updates never reach the queue.
                            sendData.isProgress = true;
                            SendData(sendData);
                        }
                    }
                }
                else if (e.Message.Type == MessageType.TCPMessage && e.Message is BackupRestoreResult)
                {
                    BackupRestoreResult backupresult = e.Message as BackupRestoreResult;
                    // CDP results end the handling here; no log, status or stop item is sent for
                    // them.
                    if (backupresult.IsCDP)
                        return;

                    LogviewProcess logview = new LogviewProcess(APPPATH, EXEPATH);
                    SendDataDetails sendData = new SendDataDetails();
                    sendData.profilename = backupresult.ProfileName;
                    sendData.username = backupresult.UserName;
                    sendData.channeltype = ChannelType.log;
                    if (profileChannelList[e.Message.ProfileName].IsWebsock)
                    {
                        // 30 is the day count, the same parameter the log request fills from its
                        // noofdays attribute. Websocket profiles get the JSON log array, and
                        // datatowrite wraps that array's text as the single logdata entry.
                        sendData.JObjectContent = logview.ReadLatestJsonLogs(backupresult.UserName, 30);
                        sendData.datatowrite = JArray.FromObject(new List<Dictionary<string, string>>()
                        {
                            new Dictionary<string, string>()
                            {
                                { "logdata", ((JArray)sendData.JObjectContent).ToString() }
                            }
                        });
                    }
                    else
                    {
                        sendData.datatowrite = logview.ReadLatestLogs(backupresult.UserName, 30);
                    }
                    SendData(sendData);

                    Thread.Sleep(50);
                    // Only backup, schbackup and restore results, compared ignoring case, produce
                    // a status and a stop message; other OpType values end after the log item.
                    if (backupresult.OpType.ToLowerInvariant() == "backup" || backupresult.OpType.ToLowerInvariant() == "schbackup" || backupresult.OpType.ToLowerInvariant() == "restore")
                    {
                        // Server time may be empty when the channel is missing or the lookup
                        // fails; the formats below then fall back to the local clock through
                        // Util.DatetimeToLong.
                        string time = GetserverTime(backupresult.ProfileName);
                        string status = string.Empty;

                        string lastBackupStatus = string.Empty;
                        objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + backupresult.UserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "LastBackupStatus", ref lastBackupStatus);
                        // A stored LastBackupStatus of at least three characters wins, and its
                        // first character is the status, so "1_x" gives "1". Otherwise the status
                        // is "0" only when Errors is empty and Result is true, and "1" in every
                        // other case.
                        if (!string.IsNullOrEmpty(lastBackupStatus) && lastBackupStatus.Length >= 3)
                        {
                            status = lastBackupStatus[0].ToString();
                        }   
                        else
                        {
                            status = (string.IsNullOrEmpty(backupresult.Errors) && backupresult.Result) ? "0" : "1";
                        }
                        if (profileChannelList[e.Message.ProfileName].IsWebsock)
                        {
                            var temp = new Dictionary<string, string>();
                            // lbs falls back to the local clock, while la below keeps the raw
                            // server time even when that is empty.
                            string lbstime = string.IsNullOrEmpty(time) ? Util.DatetimeToLong(DateTime.Now).ToString() : time;
                            // lbs joins time, status and a local-backup flag with underscores. A
                            // successful local backup at server time 12345 gives "12345_0_1".
                            temp.Add("lbs", lbstime + "_" + status + "_" + (backupresult.IsLocalBackup ? "1" : "0"));
                            temp.Add("la", time);
                            jsondatatowrite = JObject.FromObject(temp);
                            datatowrite = JArray.FromObject(new List<Dictionary<string, string>>() { temp });
                            try
                            {
                                // The JArray is turned into text only for logging; if that fails,
                                // the same values are logged as a plain string.
                                RemoteLog.Write_Trace("[BackupRestoreResult] : " + (JArray)datatowrite);
                            }
                            catch(Exception ex)
                            {
                                RemoteLog.Write_Trace("[BackupRestoreResult] ex: " + ex.Message);
                                RemoteLog.Write_Trace("[BackupRestoreResult] : " + lbstime + "_" + status + "_" + (backupresult.IsLocalBackup ? "1" : "0"));
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(time))
                            {
                                // The XML form reports inprogress "0", the finished state, and the
                                // timestamp.
                                data = string.Format("<item inprogress=\"0\" status=\"{0}\" time=\"{1}\"/>", status, time);
                            }
                            else
                            {
                                data = string.Format("<item inprogress=\"0\" status=\"{0}\" time=\"{1}\"/>", status, Util.DatetimeToLong(DateTime.Now));
                            }
                            RemoteLog.Write_Trace("[BackupRestoreResult] : " + data);
                        }
                        try
                        {
                            // Reports the status to the master channel. Profiles without a master
                            // channel, such as websocket ones, throw KeyNotFoundException here,
                            // and the empty catch ignores it.
                            masterPropagationChannels[backupresult.ProfileName].UpdateBkpStatustoAdmin(backupresult.ProfileName, status);
                        }
                        catch
                        {

                        }
                        // Restores send no backupstatus item. For websocket profiles the status
                        // goes both as the JSON object and as a one-element array.
                        if (backupresult.OpType.ToLowerInvariant() != "restore")
                        {
                            SendDataDetails backupstatus = new SendDataDetails();
                            backupstatus.profilename = e.Message.ProfileName;
                            backupstatus.channeltype = ChannelType.backupstatus;
                            if (profileChannelList[e.Message.ProfileName].IsWebsock)
                            {
                                backupstatus.JObjectContent = jsondatatowrite;
                                // datatowrite is the one-element array built above, while
                                // JObjectContent is the bare object.
                                backupstatus.datatowrite = datatowrite;
                            }
                            else
                            {
                                backupstatus.datatowrite = data;
                            }
                            SendData(backupstatus);
                        }
                        // typeOfOperation and referenceId say which run the stop refers to:
                        // schbackup gives 2 with SchBkpID, backup 1 with BackupID, restore 3 with
                        // RestoreID. These numbers differ from the prgtype numbers used for
                        // progress.
                        int typeOfOperation = 1; int referenceId = 0;
                        if (backupresult.OpType.ToLowerInvariant() == "schbackup")
                        {
                            typeOfOperation = 2;
                            referenceId = SchBkpID;
                        }
                        else if (backupresult.OpType.ToLowerInvariant() == "backup")
                        {
                            typeOfOperation = 1;
                            referenceId = BackupID;
                        }
                        else if (backupresult.OpType.ToLowerInvariant() == "restore")
                        {
                            typeOfOperation = 3;
                            referenceId = RestoreID;
                        }
                        Thread.Sleep(50);
                        var datatostop = string.Empty;
                        if (profileChannelList[e.Message.ProfileName].IsWebsock)
                        {
                            var temp = new Dictionary<string, string>();
                            // The stop notice travels on the progress channel with desc "?stop"
                            // and the run's type and gid.
                            temp.Add("desc", "?stop");
                            temp.Add("prgtype", typeOfOperation.ToString());
                            temp.Add("gid", referenceId.ToString());
                            jsondatatowrite = JObject.FromObject(temp);
                        }
                        else
                        {
                            datatostop = string.Format("<item desc=\"?stop\" prgtype=\"{0}\" gid=\"{1}\"/>", typeOfOperation.ToString(), referenceId);
                        }
                        // Queued without isProgress, so the stop is not subject to the 5-second
                        // throttle that applies to progress items.
                        SendDataDetails backupstop = new SendDataDetails();
                        backupstop.profilename = e.Message.ProfileName;
                        backupstop.channeltype = ChannelType.progress;
                        if (profileChannelList[e.Message.ProfileName].IsWebsock)
                        {
                            backupstop.JObjectContent = jsondatatowrite;
                        }
                        else
                        {
                            backupstop.datatosend = datatostop;
                        }
                        SendData(backupstop);
                    }
                }
                else if (e.Message.Type == MessageType.TCPCommand && e.Message is TCPCommand)
                {
                    TCPCommand command = e.Message as TCPCommand;
                    // Commands the server itself sent go to the same SendProgress used for
                    // received commands.
                    SendProgress(command, e.Message);
                }
                else if (e.Message is RemoteManageSchCommand)
                {
                    // Scheduler commands are formatted whether the local TCP server received them
                    // or sent them.
                    SchedulerFormat(e.Message);
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Instance_ServerMessageSent: " + ex.Message);
            }
        }

        #region get old machine data
        /// <summary>
        /// Handles an adoption request by copying the old machine's stored data into the current
        /// profile. For XML-channel profiles, each of four stored channels is read, rewritten for
        /// the new profile and fed through connectedchannel_DataReceived as if it came from the
        /// server. Websocket profiles read the JSON database instead. SendAdoptionDetails is called
        /// at the end even when IsOldDataRequired is false; any exception, including a current
        /// profile without channels, ends the method silently.
        /// </summary>
        private void GetOldMachineData(TCPMessage message)
        {
            try
            {
                RemoteManageAdoptionRequestCommand details = message as RemoteManageAdoptionRequestCommand;
                RemoteLog.Write_Trace("RemoteManageAdoptionRequestCommand received.");
                // Without the IsOldDataRequired flag nothing is copied, and only the adoption
                // details are sent.
                if (details.IsOldDataRequired)
                {
                    // Only XML-channel profiles copy stored text channel by channel; websocket
                    // profiles take the else branch below.
                    if (!profileChannelList[details.CurrentProfName].IsWebsock)
                    {
                        var channelsArr = new ChannelType[] { ChannelType.defaultbackupset, ChannelType.localbackupset, ChannelType.scheduler, ChannelType.settings };
                        foreach (var channel in channelsArr)
                        {
                            // PersistantStorageRead fetches what the server stored for the old
                            // profile and machine id under this channel; empty content skips the
                            // channel.
                            string channelContent = profileChannelList[details.CurrentProfName].PersistantStorageRead(details.OldMachineProfile, details.OldMacID, channel);
                            if (!string.IsNullOrEmpty(channelContent))
                            {
                                RemoteLog.Write_Trace("[CONTENT] : " + channelContent);
                                string writeContent = channelContent;
                                if ((channel == ChannelType.defaultbackupset || channel == ChannelType.localbackupset))
                                {
                                    // Backup-set content may be compressed; if decompression fails
                                    // or yields nothing, the raw text is used.
                                    bool status = Util.DecompressString(channelContent, ref writeContent);
                                    RemoteLog.Write_Trace("[AFTER-COMPRESSION] : " + writeContent);
                                    if (string.IsNullOrEmpty(writeContent) || !status)
                                    {
                                        writeContent = channelContent;
                                    }

                                    List<string> defaultContent = new List<string>();
                                    // The target is the current profile's Default or Local set,
                                    // for example "LocalBackupSet_" + "NEWPC". Its existing
                                    // entries are loaded first so the merge below keeps them.
                                    string bkpSetName = channel == ChannelType.defaultbackupset ? "Default BackupSet_" : "LocalBackupSet_";
                                    bkpSetName+=details.CurrentProfName;
                                    objUtil.GetBackupSetContent(bkpSetName, details.UserName, ref defaultContent);
                                    // Old content is split on Environment.NewLine only; lines
                                    // separated by a bare "\n" stay joined.
                                    defaultContent.AddRange(writeContent.Split(new string[] { Environment.NewLine }, StringSplitOptions.None));
                                    // Entries from both machines are merged and duplicates removed
                                    // ignoring case, keeping the first spelling seen, which is the
                                    // current machine's.
                                    defaultContent = defaultContent.Distinct(StringComparer.InvariantCultureIgnoreCase).ToList();

                                    List<string> prepareBkpset = new List<string>();
                                    // Content starting with "/" is kept as it is; any other
                                    // content is pruned and ordered by PrepareBackupset.
                                    if (!writeContent.StartsWith("/"))
                                    {
                                        prepareBkpset = PrepareBackupset(defaultContent);
                                    }
                                    else
                                    {
                                        prepareBkpset = defaultContent;
                                    }

                                    // With no paths left, writeContent keeps the text set above
                                    // and gets no set-name header.
                                    if (prepareBkpset.Count > 0)
                                    {
                                        writeContent = String.Join(Environment.NewLine, prepareBkpset.Distinct(StringComparer.InvariantCultureIgnoreCase)); ;
                                        // The first line names the target set, URL-decoded, ahead
                                        // of the path list.
                                        writeContent = "<backupsetname=\"" + HttpUtility.UrlDecode(bkpSetName) + "\"/>" + Environment.NewLine + writeContent;
                                    }
                                    RemoteLog.Write_Trace("[AFTER-BKPSETPARSING] : " + writeContent);
                                }
                                else if (channel == ChannelType.scheduler)
                                {
                                    writeContent = string.Empty;
                                    // Each scheduler line is kept, rewritten or dropped. Lines
                                    // without bksetname are kept unchanged, lines for the old
                                    // profile's Default or Local set are rewritten, and all other
                                    // lines are dropped.
                                    foreach (var line in channelContent.Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                                    {
                                        string data = string.Empty;

                                        string bksetname = Util.GetAttributeValue("bksetname=\"", line);
                                        if (string.IsNullOrEmpty(bksetname))
                                        {
                                            // data is still empty here, so the original line is
                                            // what gets appended.
                                            writeContent += (string.IsNullOrEmpty(data) ? line : data) + Environment.NewLine;
                                            continue;
                                        }

                                        if (bksetname.StartsWith("Default") || bksetname.StartsWith("Local"))
                                        {
                                            if (bksetname.Contains(details.OldMachineProfile))
                                            {
                                                // Both ProfileUser and bksetname are rewritten. With
                                                // old profile OLDPC and current NEWPC, bksetname
                                                // "Default BackupSet_OLDPC" becomes "Default
                                                // BackupSet_NEWPC" and ProfileUser "OLDPC" becomes
                                                // "NEWPC".
                                                var temp1 = "ProfileUser=\"" + details.OldMachineProfile + "\"";
                                                var temp2 = "ProfileUser=\"" + details.CurrentProfName + "\"";
                                                data = line.Replace(temp1, temp2);

                                                var oldtempbksetname = "bksetname=\"" + bksetname + "\"";
                                                var newtempbksetname = bksetname.StartsWith("Default") ? "Default BackupSet_" : "LocalBackupSet_";
                                                newtempbksetname = "bksetname=\"" + newtempbksetname + details.CurrentProfName + "\"";
                                                writeContent += (data.Replace(oldtempbksetname, newtempbksetname)) + Environment.NewLine;
                                            }
                                        }
                                    }
                                }
                                else if (channel == ChannelType.settings)
                                {
                                    // The txt_mpc value from the old machine is replaced by this
                                    // machine's computer name for the user.
                                    string mpcData = Util.GetAttributeValue("txt_mpc=\"", channelContent);
                                    var oldtemptxtmpc = "txt_mpc=\"" + mpcData + "\"";
                                    var machinename = objUtil.GetCompName(details.UserName);
                                    var newtemptxtmpc = "txt_mpc=\"" + machinename + "\"";
                                    writeContent = writeContent.Replace(oldtemptxtmpc, newtemptxtmpc);

                                    // Exclusion lists stored with pipes are split into lines, the
                                    // same as for settings read locally.
                                    writeContent = ParseExcludedData(writeContent);
                                }
                                RemoteLog.Write_Trace("Transferring channel : " + channel + ", data : " + writeContent);
                                WebManageDataDetails webDetails = new WebManageDataDetails();
                                webDetails.Username = details.UserName;
                                webDetails.ProfileName = details.CurrentProfName;
                                // The default and local set channels are both delivered with the
                                // generic backupset type.
                                webDetails.DataType = (channel == ChannelType.defaultbackupset || channel == ChannelType.localbackupset) ? ChannelType.backupset : channel;
                                webDetails.Data = writeContent;
                                connectedchannel_DataReceived(webDetails);
                            }
                        }
                        // Marks in RemoteUtil that propagated data was applied; this is set only
                        // on the XML path.
                        RemoteUtil.IsDataPropagated = true;
                    }
                    else
                    {
                        // Websocket profiles read every table for the old profile and machine id
                        // with IsPropData false, which makes ParseJsonMachinePropData rename sets
                        // for this profile.
                        GetMachineWebsockDataFromJsonDB(details.UserName, details.CurrentProfName, details.OldMachineProfile, details.OldMacID, false);
                    }
                }
                // Runs whether or not old data was copied.
                profileChannelList[details.CurrentProfName].SendAdoptionDetails(details.OldMachineProfile, details.OldMacID, details.OldDeviceID);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Converts a schedule time to MM-dd-yyyy H:mm:ss by trying three exact formats in turn:
        /// the target format itself, year-first with a zzz offset, and year-first without one. With
        /// the offset form, ParseExact applies the offset and converts the result to local time
        /// before reformatting. An hour of 09 comes out as 9 because of the H specifier. If no
        /// format parses, the input is returned unchanged.
        /// </summary>
        string ParseSchTimeFormat(string nxtTrfValue)
        {
            string SchTime = string.Empty;

            try
            {
                SchTime = DateTime.ParseExact(nxtTrfValue, "MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture).ToString("MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture);
            }
            catch
            { }

            if (string.IsNullOrEmpty(SchTime))
            {
                try
                {
                    SchTime = DateTime.ParseExact(nxtTrfValue, "yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture).ToString("MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture);
                }
                catch
                { }
            }

            if (string.IsNullOrEmpty(SchTime))
            {
                try
                {
                    SchTime = DateTime.ParseExact(nxtTrfValue, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).ToString("MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture);
                }
                catch
                { }
            }

            if (!string.IsNullOrEmpty(SchTime))
            {
                return SchTime;
            }

            return nxtTrfValue;
        }

        /// <summary>
        /// Reduces a backup-set list to top-level entries. After sorting, every entry for which
        /// IsSubPathOf(item) holds against another entry is removed; then folders, marked by a
        /// trailing backslash, are placed before files. The first line sorts the caller's list in
        /// place.
        /// </summary>
        List<string> PrepareBackupset(List<string> bkpContent)
        {
            bkpContent.Sort();
            List<string> res = new List<string>();
            List<string> removefromList = new List<string>();
            List<string> folderList = new List<string>();
            List<string> fileList = new List<string>();

            try
            {
                // foreach keeps walking the list it started with. Reassigning bkpContent only
                // narrows what the next Where and the final split see, and removefromList keeps
                // growing across passes.
                foreach (var item in bkpContent)
                {
                    removefromList.AddRange(bkpContent.Where(x => x.IsSubPathOf(item) && x != item));
                    bkpContent = bkpContent.Except(removefromList).ToList();
                }
                // The remaining entries are split by trailing backslash; for example "D:\c.txt"
                // and "C:\A\" come out as "C:\A\" then "D:\c.txt".
                folderList.AddRange(bkpContent.Where(a => a.EndsWith("\\")));
                fileList.AddRange(bkpContent.Except(folderList));
                res.AddRange(folderList);
                res.AddRange(fileList);
                return res;
            }
            catch (Exception)
            {
                RemoteLog.Write_Trace("Exception occured in PrepareBackupset");
                return res;
            }
            finally
            {
                // Clearing the helper lists in finally does not affect res, which holds its own
                // references to the strings.
                removefromList.Clear();
                folderList.Clear();
                fileList.Clear();
            }
        }

        #endregion

        /// <summary>
        /// Dispatches requests the local TCP server receives. Branches are tested in the order
        /// written, and the first matching type wins. Login changes, adoption, nickname updates and
        /// stop requests run on tasks, so this handler returns without waiting for channel
        /// restarts. Exceptions from any branch, including those from missing profiles, are logged
        /// and swallowed.
        /// </summary>
        private void Instance_MessageReceived(object sender, TCPMessage message)
        {
            try
            {
                if (message is RemoteManageSchCommand)
                {
                    SchedulerFormat(message);
                    try
                    {
                        // Refreshes the alive time only for profiles with a master channel; the
                        // check avoids a missing key, and the catch covers the call itself.
                        if (masterPropagationChannels.Keys.Contains(message.ProfileName))
                            masterPropagationChannels[message.ProfileName].UpdateAliveTimetoAdmin(false);
                    }
                    catch
                    { }
                }
                else if (message is RemoteManageBkpSetCommand || message is BackupSetChangedFromContextMenu)
                {
                    BackupsetFormat(message);
                }
                else if (message is RemoteManageSettingsCommand)
                {
                    var command = message as RemoteManageSettingsCommand;
                    // Settings are sent to the command's profile; then every logged-in profile of
                    // the same user, compared ignoring case, gets a settingschanged notice.
                    SettingsFormat(command.UserName, command.ProfileName);
                    foreach (var user in objUtil.GetLoggedInProfileUsers())
                    {
                        if (user.Value.ToLowerInvariant() == command.UserName.ToLowerInvariant())
                        {
                            SendDataDetails details = new SendDataDetails();
                            details.profilename = user.Key;
                            details.username = command.UserName;
                            details.channeltype = ChannelType.settingschanged;
                            SendData(details);
                        }
                    }
                }
                else if (message is RemoteManageLogCommand)
                {
                    LogviewFormat(message);
                }
                else if (message is RemoteManageStatusCommand)
                {
                    var command = message as RemoteManageStatusCommand;
                    SendDataDetails details = new SendDataDetails();
                    details.profilename = command.ProfileName;
                    details.channeltype = ChannelType.startstop;
                    // The status payload for the reply: JSON dk and blc fields for websocket
                    // profiles, an XML disable and block item for the others.
                    if (profileChannelList[message.ProfileName].IsWebsock)
                    {
                        details.JObjectContent = GetJsonstatusContent(command.UserName, command.ProfileName, true);
                        details.datatowrite = new JArray(details.JObjectContent);
                    }
                    else
                    {
                        details.datatowrite = GetstatusContent(command.UserName, command.ProfileName, true);
                    }

                    // Contents "0" calls DisableEnableRemoteManage(true) and then sends the
                    // status; any other value sends the status first and then calls it with false.
                    if (command.Contents == "0")
                    {
                        profileChannelList[command.ProfileName].DisableEnableRemoteManage(true);
                        SendData(details);
                    }
                    else
                    {
                        string data = string.Empty;
                        if (!profileChannelList[message.ProfileName].IsWebsock)
                        {
                            SendData(details);
                            details.datatosend = "<item disable=\"1\"/>";
                        }
                        SendData(details);
                        profileChannelList[command.ProfileName].DisableEnableRemoteManage(false);
                    }
                    try
                    {
                        masterPropagationChannels[command.ProfileName].UpdateAliveTimetoAdmin(false);
                    }
                    catch
                    { }
                }
                else if (message is RemoteManagBkpsetNameCommand)
                {
                    BkpsetNamesFormat(message);
                }
                else if (message.Type == MessageType.TCPCommand && message is LoginCommand)
                {
                    // Login handling runs on a task because it stops and restarts channels and
                    // waits on server lookups.
                    Task.Factory.StartNew(() =>
                    {
                        LoginChangedForBriveDor(message);
                    });
                }
                else if(message is RemoteManagArchiveCleanupCommand) // other propagation applicable for all machines. This one is id only so handled here directly
                {
                    // The raw contents are used for both payloads. For websocket profiles,
                    // datatowrite is replaced by a one-element array holding the command's
                    // dictionary.
                    RemoteManagArchiveCleanupCommand archcommand = message as RemoteManagArchiveCleanupCommand;
                    SendDataDetails details = new SendDataDetails();
                    details.profilename = archcommand.ProfileName;
                    details.channeltype = ChannelType.archivecleanup;
                    details.datatosend = message.Contents;
                    details.datatowrite = message.Contents;
                    if (profileChannelList[message.ProfileName].IsWebsock)
                    {
                        details.JObjectContent = archcommand.JObjectContent;
                        details.datatowrite = JArray.FromObject(new List<IDictionary<string, string>>() { archcommand.JObjectContent });
                    }
                    SendData(details);
                }
                else if (message.Type == MessageType.TCPCommand && message is TCPCommand)
                {
                    TCPCommand command = message as TCPCommand;
                    // Every TCPCommand first goes to SendProgress, which acts only on the
                    // ProgressOff family; the Command checks below then add their own handling.
                    SendProgress(command, message);
                    if (command.Command == Commands.Account)
                    {
                        // Non-empty account contents are forwarded as a startstop item, rebuilt
                        // from the INI values for websocket profiles. Empty contents ask the
                        // channel to re-register and fetch a new token.
                        if (!string.IsNullOrEmpty(command.Contents))
                        {
                            SendDataDetails details = new SendDataDetails();
                            details.profilename = command.ProfileName;
                            details.channeltype = ChannelType.startstop;
                            if (!profileChannelList[command.ProfileName].IsWebsock)
                            {
                                details.datatosend = command.Contents;
                                details.datatowrite = command.Contents;
                            }
                            else
                            {
                                details.JObjectContent = GetJsonstatusContent(profileChannelList[command.ProfileName].Username, command.ProfileName, true);
                                details.datatowrite = new JArray(details.JObjectContent);
                            }
                            SendData(details);
                        }
                        else
                        {
                            profileChannelList[command.ProfileName].ReRegisterandGetNewToken();
                        }
                        try
                        {
                            masterPropagationChannels[command.ProfileName].UpdateAliveTimetoAdmin(false);
                        }
                        catch
                        { }
                    }
                    else if (command.Command == Commands.BackupsetNames)
                    {
                        BackupsetFormat(message);
                    }
                    else if (command.Command == Commands.RemoveDevice)
                    {
                        try
                        {
                            // RemoveDevice is the only case here that passes true to
                            // UpdateAliveTimetoAdmin; the other callers pass false.
                            masterPropagationChannels[command.ProfileName].UpdateAliveTimetoAdmin(true);
                        }
                        catch
                        { }
                    }
                }
                else if (message is RemoteManageAdoptionRequestCommand)
                {
                    Task.Factory.StartNew(() =>
                    {
                        AdoptNewMachine(message);
                    });
                }
                else if (message is UpdateNickName)
                {
                    Task.Factory.StartNew(() =>
                    {
                        NickNameUpdate(message);
                    });
                }
                else if (message is RemoteManageStopCommand)
                {
                    Task.Factory.StartNew(() =>
                    {
                        StopRMDuringAdopt(message);
                    });
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Instance_MesssageReceived: " + ex.Message);
            }
        }

        /// <summary>
        /// A stop request during adoption reuses the adoption handler, which stops both the
        /// connected and the master channels for the profile.
        /// </summary>
        private void StopRMDuringAdopt(TCPMessage message)
        {
            try
            {
                RemoteManageStopCommand details = message as RemoteManageStopCommand;
                RemoteLog.Write_Trace("RM stopped due to adopt log off");
                NewChannel_AdoptMachineReceived(details.UserName, details.ProfileName);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("StopRMDuringAdopt: " + ex.Message);
            }
        }

        /// <summary>
        /// Starts connected channels when the profile has none. StartMasterPropChannel is called
        /// only for profiles already in masterPropagationChannels, where it returns after checking
        /// the user mapping.
        /// </summary>
        private void NickNameUpdate(TCPMessage message)
        {
            try
            {
                UpdateNickName details = message as UpdateNickName;
                if (details != null)
                {
                    if (!profileChannelList.ContainsKey(details.ProfileName))
                    {
                        Start(details.UserName, details.ProfileName, false);
                    }
                    if (masterPropagationChannels.ContainsKey(details.ProfileName))
                    {
                        StartMasterPropChannel(details.UserName, details.ProfileName);
                    }
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("NickNameUpdate: " + ex.Message);
            }
        }

        /// <summary>
        /// Old data is copied first. A profile without channels makes GetOldMachineData stop at its
        /// first lookup, and the profile is only then started below. A master channel is added only
        /// for XML-channel profiles that lack one.
        /// </summary>
        private void AdoptNewMachine(TCPMessage message)
        {
            try
            {
                GetOldMachineData(message);
                RemoteManageAdoptionRequestCommand details = message as RemoteManageAdoptionRequestCommand;
                if (!profileChannelList.ContainsKey(details.CurrentProfName))
                {
                    Start(details.UserName, details.CurrentProfName, false);
                }
                if (!profileChannelList[details.CurrentProfName].IsWebsock && !masterPropagationChannels.ContainsKey(details.CurrentProfName))
                {
                    StartMasterPropChannel(details.UserName, details.CurrentProfName);
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("AdoptNewMachine: " + ex.Message);
            }
        }

        /// <summary>
        /// Acts on ProgressOff and ProgressOffRemote commands whose Contents is "1". It resets the
        /// progress throttle, toggles the run id and sends an in-progress backupstatus item. The
        /// websocket lbs uses status digit 3, for example "12345_3_0" at server time 12345.
        /// </summary>
        private void SendProgress(TCPCommand command, TCPMessage message)
        {
            try
            {
                if (command.Command == Commands.ProgressOff || command.Command == Commands.ProgressOffRemote)
                {
                    if (command.Contents == "1")
                    {
                        string time = GetserverTime(command.ProfileName);
                        string data = string.Empty;
                        JObject jsondata = null;
                        // Setting MinValue lets the first progress item of the new run through the
                        // 5-second throttle.
                        lastprogressTime = DateTime.MinValue;
                        if (profileChannelList[message.ProfileName].IsWebsock)
                        {
                            var temp = new Dictionary<string, string>();
                            string k;
                            k = string.IsNullOrEmpty(time) ? Util.DatetimeToLong(DateTime.Now).ToString() : time;
                            // The trailing 0 is the local-backup flag, always off for this notice.
                            temp.Add("lbs", k + "_3_0");
                            temp.Add("la", time);
                            jsondata = JObject.FromObject(temp);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(time))
                            {
                                data = string.Format("<item inprogress=\"1\" status=\"0\" time=\"{0}\"/>", time);
                            }
                            else
                            {
                                data = string.Format("<item inprogress=\"1\" status=\"0\" time=\"{0}\"/>", Util.DatetimeToLong(DateTime.Now));
                            }
                        }
                        // Remote runs toggle BackupID and others toggle SchBkpID, for example from
                        // 0 to 1, and back to 0 at the next start.
                        if (command.Command == Commands.ProgressOffRemote)
                        {
                            if (BackupID == 0)
                            {
                                BackupID = 1;
                            }
                            else
                            {
                                BackupID = 0;
                            }
                        }
                        else
                        {
                            if (SchBkpID == 0)
                            {
                                SchBkpID = 1;
                            }
                            else
                            {
                                SchBkpID = 0;
                            }
                        }
                        SendDataDetails backupstart = new SendDataDetails();
                        backupstart.profilename = message.ProfileName;
                        backupstart.channeltype = ChannelType.backupstatus;
                        if (profileChannelList[message.ProfileName].IsWebsock)
                        {
                            backupstart.JObjectContent = jsondata;
                            backupstart.datatowrite = new JArray(jsondata);
                        }
                        else
                        {
                            backupstart.datatowrite = data;
                        }
                        SendData(backupstart);
                    }
                    else if (command.Command == Commands.ProgressOffRestore)
                    {
                        if (RestoreID == 0)
                        {
                            RestoreID = 1;
                        }
                        else
                        {
                            RestoreID = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("SendProgress: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends an in-progress backupstatus item for a profile and is hooked to
        /// RequestProcess.BackupStatusEvent. Server time is fetched only in the websocket branch,
        /// so the XML item always carries the local clock from Util.DatetimeToLong.
        /// </summary>
        public void SendBackupStatus(WebManageDataDetails webManageData)
        {
            try
            {
                string time = string.Empty;
                string data = string.Empty;
                SendDataDetails sendData = new SendDataDetails();
                sendData.profilename = webManageData.ProfileName;
                sendData.channeltype = ChannelType.backupstatus;
                sendData.username = webManageData.Username;
                if (profileChannelList[webManageData.ProfileName].IsWebsock)
                {
                    time = GetserverTime(webManageData.ProfileName);
                    JObject jsondata = null;
                    var temp = new Dictionary<string, string>();
                    string k;
                    k = string.IsNullOrEmpty(time) ? Util.DatetimeToLong(DateTime.Now).ToString() : time;
                    temp.Add("lbs", k + "_3_0");
                    temp.Add("la", time);
                    jsondata = JObject.FromObject(temp);
                    sendData.JObjectContent = jsondata;
                    sendData.datatowrite = new JArray(jsondata);
                }
                else
                {
                    if (!string.IsNullOrEmpty(time))
                    {
                        data = string.Format("<item inprogress=\"1\" status=\"0\" time=\"{0}\"/>", time);
                    }
                    else
                    {
                        data = string.Format("<item inprogress=\"1\" status=\"0\" time=\"{0}\"/>", Util.DatetimeToLong(DateTime.Now));
                    }
                    sendData.datatowrite = data;
                }
                SendData(sendData);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("SendBackupStatus: " + ex.Message);
            }
        }

        /// <summary>
        /// Tells a change of logged-in user from a repeat login; message.Contents holds the new
        /// username. A different user, compared ignoring case, gets a full LoginChanged restart.
        /// For the same user, an ACCSTATUS_&lt;user&gt; value of "stop" restarts the channels and
        /// clears the marker; that value is written by connectedchannel_UpdateServerRequest when
        /// the account status stopped the channels. Otherwise CheckandRestartChannels follows any
        /// notify-server change.
        /// </summary>
        private void LoginChangedForBriveDor(TCPMessage message)
        {
            try
            {
                LoginCommand command = message as LoginCommand;
                if (command.PreviousUser.ToLowerInvariant() != message.Contents.ToLowerInvariant())
                {
                    LoginChanged(message.ProfileName, message.Contents);
                }
                else
                {
                    string stopStatus = string.Empty;
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + message.Contents + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCSTATUS_" + message.Contents, ref stopStatus);
                    if (stopStatus == "stop")
                    {
                        if (!profileChannelList.ContainsKey(message.ProfileName) || profileChannelList[message.ProfileName] == null)
                        {
                            Start(message.Contents, message.ProfileName, false);
                        }
                        // The marker is cleared even when the restart above produced no channel.
                        objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + message.Contents + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCSTATUS_" + message.Contents, string.Empty);
                    }
                    else
                    {
                        CheckandRestartChannels(message.Contents, message.ProfileName);
                    }
                    // Master data is refreshed only for users already mapped to a master channel,
                    // and not when an adminall file exists in the user's folder.
                    if (masterPropagationChannels.Keys.Contains(message.ProfileName) && userProfileMapping.Keys.Contains(message.Contents))
                    {
                        if (!Util.FileExists(APPPATH + IBCOMMON + "\\" + message.Contents + "\\adminall"))
                        {
                            UpdatefromMasterPropagationChannel(message.Contents, masterPropagationChannels[message.ProfileName]);
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("LoginChangedForBriveDor: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends backup-set names only when GetBkpsetnames returns something; with forceupdate
        /// true, as passed here, that depends only on sets existing.
        /// </summary>
        private void BkpsetNamesFormat(TCPMessage message)
        {
            try
            {
                RemoteManagBkpsetNameCommand command = message as RemoteManagBkpsetNameCommand;
                SendDataDetails sendData = new SendDataDetails();
                sendData.channeltype = ChannelType.bkpsetnames;
                sendData.profilename = command.ProfileName;
                sendData.username = command.UserName;
                // The channel kind picks a JSON array or XML lines as the format.
                string datatowrite = GetBkpsetnames(command.UserName, command.ProfileName, true, profileChannelList[command.ProfileName].IsWebsock);
                if (!string.IsNullOrEmpty(datatowrite))
                {
                    sendData.datatowrite = datatowrite;
                    SendData(sendData);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The same log payload as the one sent after a backup result: 30 days of entries, as a
        /// JSON array for websocket profiles and as text otherwise.
        /// </summary>
        private void LogviewFormat(TCPMessage message)
        {
            try
            {
                RemoteManageLogCommand command = message as RemoteManageLogCommand;
                SendDataDetails sendData = new SendDataDetails();
                LogviewProcess logview = new LogviewProcess(APPPATH, EXEPATH);
                sendData.channeltype = ChannelType.log;
                sendData.profilename = command.ProfileName;
                sendData.username = command.UserName;
                if (profileChannelList[message.ProfileName].IsWebsock)
                {
                    sendData.JObjectContent = logview.ReadLatestJsonLogs(command.UserName, 30);
                    sendData.datatowrite = JArray.FromObject(new List<Dictionary<string, string>>()
                    {
                        new Dictionary<string, string>()
                        {
                            { "logdata", ((JArray)sendData.JObjectContent).ToString() }
                        }
                    });
                }
                else
                {
                    sendData.datatowrite = logview.ReadLatestLogs(command.UserName, 30);
                }
                SendData(sendData);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Has no try block, so failures reach the catch in Instance_MessageReceived.
        /// </summary>
        private void SettingsFormat(string username, string profilename)
        {
            SendDataDetails sendData = new SendDataDetails();
            SettingsReadWrite settings = new SettingsReadWrite(APPPATH, EXEPATH);
            sendData.channeltype = ChannelType.settings;
            sendData.profilename = profilename;
            sendData.username = username;
            if (profileChannelList[profilename].IsWebsock)
            {
                // Websocket profiles get the INI values as JSON, wrapped in a one-element array
                // for datatowrite; the others get the XML text from ReadAllINIvalue.
                sendData.JObjectContent = settings.ConvertAllINIvalueToJson(username, profilename);
                sendData.datatowrite = new JArray(sendData.JObjectContent);
            }
            else
            {
                sendData.datatowrite = settings.ReadAllINIvalue(username, profilename);
            }
            SendData(sendData);
        }

        private void BackupsetFormat(TCPMessage message)
        {
            try
            {
                List<string> bkpSetArr = new List<string>();
                if (message is RemoteManageBkpSetCommand)
                {
                    RemoteManageBkpSetCommand command = message as RemoteManageBkpSetCommand;
                    RemoteLog.Write_Trace("RemoteManageBkpSetCommand recieved, " + command.UserName + "::" + command.ProfileName + "::" + command.BackupSetName + "::" + command.Contents);
                    SendBackupData(command.UserName, command.ProfileName, command.BackupSetName);
                }
                else if (message is BackupSetChangedFromContextMenu)
                {
                    BackupSetChangedFromContextMenu command = message as BackupSetChangedFromContextMenu;
                    RemoteLog.Write_Trace("BackupSetChangedFromContextMenu recieved, " + command.UserName + "::" + command.ProfileName + "::" + command.BackupSetName + "::" + command.Contents);
                    SendBackupData(command.UserName, command.ProfileName, command.BackupSetName);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sends one backup set's paths. Websocket profiles get a JSON list of path entries on the
        /// default or local channel chosen by the set name. XML profiles get the paths joined by
        /// newlines on the backupset channel. datatosend carries the set name in both cases.
        /// </summary>
        private void SendBackupData(string userName, string profName, string backupsetName)
        {
            try
            {
                RemoteLog.Write_Trace("value recieved, " + userName + "::" + profName + "::" + backupsetName);
                List<string> bkpSetArr = new List<string>();
                SendDataDetails queueData = new SendDataDetails();
                queueData.channeltype = profileChannelList[profName].IsWebsock ? 
                    (backupsetName.ToLowerInvariant().Contains("default") ? ChannelType.defaultbackupset : ChannelType.localbackupset) : ChannelType.backupset;
                queueData.profilename = profName;
                queueData.username = userName;
                objUtil.ReadBackupSetContent(backupsetName, userName, ref bkpSetArr);
                queueData.datatosend = backupsetName;
                if (profileChannelList[profName].IsWebsock)
                {
                    // ConvertToJson returns null for an empty set; JObjectContent is then null and
                    // the serialized value in datatowrite is the JSON literal null.
                    queueData.JObjectContent = ConvertToJson(bkpSetArr);
                    queueData.datatowrite = RemoteUtil.GetBackupsetJsonFormat(new Dictionary<string, string> { { backupsetName, JsonConvert.SerializeObject(queueData.JObjectContent) } }); 
                }
                else
                {
                    queueData.datatowrite = String.Join(Environment.NewLine, bkpSetArr.ToArray());
                }
                SendData(queueData);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sends the user's whole schedule for the profile, rebuilt from the schedule file with
        /// forceupdate, whenever a scheduler command is seen; datatosend carries the command's own
        /// SchContent. Commands whose Contents is "SchCmdtoMainUI" are skipped.
        /// </summary>
        private void SchedulerFormat(TCPMessage message)
        {
            try
            {
                RemoteManageSchCommand command = message as RemoteManageSchCommand;
                if (command.Contents == "SchCmdtoMainUI")
                {
                    return;
                }
                SendDataDetails sendData = new SendDataDetails();
                sendData.channeltype = ChannelType.scheduler;
                sendData.profilename = command.ProfileName;
                sendData.username = command.UserName;
                var data = command.SchContent;
                sendData.datatosend = data;
                if (profileChannelList[message.ProfileName].IsWebsock)
                {
                    // For websocket profiles the same JArray serves as both the written and the
                    // sent content.
                    sendData.datatowrite = sendData.JObjectContent = GetJsonScheduleData(command.UserName, command.ProfileName, true);
                }
                else
                {
                    sendData.datatowrite = GetScheduleData(command.UserName, command.ProfileName, true);
                }
                SendData(sendData);

                // Websocket profiles also get a schedulerdelete item naming the deleted set when
                // the command carries one.
                if (profileChannelList[message.ProfileName].IsWebsock && !string.IsNullOrEmpty(command.DeleteSchBkpset))
                {
                    SendDataDetails sendData2 = new SendDataDetails();
                    sendData2.channeltype = ChannelType.schedulerdelete;
                    sendData2.profilename = command.ProfileName;
                    sendData2.username = command.UserName;
                    sendData2.datatowrite = JArray.FromObject(new List<Dictionary<string, string>>()
                    {
                        new Dictionary<string, string>()
                        {
                            { "bksetname", command.DeleteSchBkpset }
                        }
                    });
                    SendData(sendData2);
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        /// <summary>
        /// Returns false when the profile has no channels or the query throws.
        /// </summary>
        private bool IsBrowserConnected(string profilename)
        {
            try
            {
                return profileChannelList[profilename].IsBrowserConnected();
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string when the profile has no channels or the lookup throws; callers
        /// then use the local clock.
        /// </summary>
        private string GetserverTime(string profilename)
        {
            try
            {
                return profileChannelList[profilename].GetServerTime();
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Stops all connected channels of the profile and removes it from profileChannelList,
        /// which is what later lets Start create new ones. An unknown profile throws
        /// KeyNotFoundException into the empty catch, so nothing happens for it. Master channels
        /// are not touched.
        /// </summary>
        public void Stop(string profilename)
        {
            try
            {
                // If StopAllChannels throws, the entry stays in the dictionary and later starts
                // for the profile are declined.
                profileChannelList[profilename].StopAllChannels(true);
                profileChannelList.Remove(profilename);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds parameters and starts channels. Nothing happens when GetChannelParams returns
        /// null, and StartChannelsforProfile itself declines profiles that are already running.
        /// </summary>
        private void Start(string username, string profilename, bool forceEnable)
        {
            try
            {
                var newChannel = GetChannelParams(username.ToLowerInvariant(), profilename);
                if (newChannel != null)
                {
                    StartChannelsforProfile(newChannel, forceEnable);
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Restarts channels whose notify server address changed. For users with a master channel,
        /// a sub-account's parent notify address is compared with the master channel's ServerIP,
        /// and the master channel is restarted when they differ. The profile's own notify address
        /// is then compared with the running channel's address, restarting on a change. A profile
        /// with no running channels gets a full LoginChanged unless the master channel was just
        /// restarted.
        /// </summary>
        private void CheckandRestartChannels(string username, string profilename)
        {
            string notifyip = string.Empty;
            try
            {
                bool isparentnotifychanged = false;
                if (userProfileMapping.Keys.Contains(username))
                {
                    string isSubAcc = "";
                    // SUBACC counts only when it reads "true", ignoring case.
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "SUBACC", ref isSubAcc);
                    if (!string.IsNullOrEmpty(isSubAcc) && isSubAcc.ToLowerInvariant() == "true")
                    {
                        string parentnotifyip = string.Empty;
                        objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, RemoteUtil.UseHttps ? "PARENTNOTIFYSERVERIP_RM_HTTPS" : "PARENTNOTIFYSERVERIP_RM", ref parentnotifyip);
                        if (string.IsNullOrEmpty(parentnotifyip))
                        {
                            RemoteLog.Write_Trace("CheckandRestartChannels: Parent Notify server for " + username + " is empty.");
                        }
                        // notifyip holds the parent address only for sub-accounts. For other users
                        // it stays empty, and the master comparison below is skipped.
                        notifyip = parentnotifyip;
                    }
                    try
                    {
                        // Looking up a profile without a master channel throws; the inner catch
                        // limits that failure to this step.
                        var MasterNotifyIP = masterPropagationChannels[profilename].ServerIP;
                        if (!string.IsNullOrEmpty(notifyip) && MasterNotifyIP != notifyip)
                        {
                            // All profiles sharing the user's master channel are rebuilt together,
                            // not just this one.
                            RestartMasterPropChannel(username, profilename);
                            RemoteLog.Write_Trace("Master channel restarted, prevIP : " + MasterNotifyIP + "currentIP : " + notifyip);
                            isparentnotifychanged = true;
                        }
                    }
                    catch { }
                }
                if (profileChannelList.Keys.Contains(profilename))
                {
                    // The key name follows RemoteUtil.UseHttps. An empty address leaves the
                    // running channels as they are and skips the LoginChanged branch too.
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, RemoteUtil.UseHttps ? "NOTIFYSERVERIP_RM_HTTPS" : "NOTIFYSERVERIP_RM", ref notifyip);
                    if (string.IsNullOrEmpty(notifyip))
                    {
                        return;
                    }
                    string prevIP = profileChannelList[profilename].GetServerIPAddress();
                    // Only a non-empty address that differs from the running one restarts the
                    // channels.
                    if (!string.IsNullOrEmpty(notifyip) && prevIP != notifyip)
                    {
                        Stop(profilename);
                        // Waits two seconds between stopping and starting the channels.
                        System.Threading.Thread.Sleep(2000);
                        RemoteLog.Write_Trace("propagation channel restarted, prevIP : " + prevIP + "currentIP : " + notifyip);
                        Start(username, profilename, false);
                    }
                }
                else if (!isparentnotifychanged)
                {
                    // Reached when the profile has no running channels; LoginChanged also stops
                    // and restarts its master channel.
                    LoginChanged(profilename, username);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Builds the connection parameters for a user's connected channels. Returns null when no
        /// notify server is configured or the server-time lookup fails. WSSENABLED "1" selects
        /// websocket channels. The channel username is the lower-cased username, plus IBACKUPID
        /// unless APPID is "1", so "Alice" under APPID "1" gives "alice"; websocket sub-accounts
        /// use their MAINACCOUNT instead. An exception after the notify check returns the partly
        /// filled object rather than null.
        /// </summary>
        private ChannelParams GetChannelParams(string username, string profilename)
        {
            lock (lockgetparams)
            {
                ChannelParams channelParams = new ChannelParams();
                #region GetServerTimeOffset
                // Each call creates a new ServerTime for the user, which is stored as
                // TokenServerTime once its lookup succeeds.
                ServerTime timeUtility = new ServerTime(APPPATH, EXEPATH, username);
                #endregion
                string notifyip = string.Empty;
                try
                {
                    channelParams.AppPath = APPPATH;
                    channelParams.ExePath = EXEPATH;
                    // Upper-case machine name, the same form the deletecomputer check compares
                    // against.
                    channelParams.MachineName = Environment.MachineName.ToUpper();
                    channelParams.ProfileName = profilename;
                    // The key name depends on RemoteUtil.UseHttps, so switching protocols can
                    // change the server address.
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, RemoteUtil.UseHttps ? "NOTIFYSERVERIP_RM_HTTPS" : "NOTIFYSERVERIP_RM", ref notifyip);
                    if (string.IsNullOrEmpty(notifyip))
                    {
                        RemoteLog.Write_Trace("GetChannelParams: Notify server for " + username + " is empty.");
                        return null;
                    }
                    string wssEnabled = string.Empty;
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WSSENABLED", ref wssEnabled);
                    // Only "1" enables websockets; an empty or any other value means XML channels.
                    channelParams.IsWebSock = (!string.IsNullOrEmpty(wssEnabled) && wssEnabled == "1");
                    bool isWebSock = channelParams.IsWebSock;
                    channelParams.ServerIP = notifyip;

                    // Server time must be reachable before channels start; a failed lookup returns
                    // null, so no channel is created.
                    if (!timeUtility.StartServerTime(channelParams.ServerIP, channelParams.PortNo, channelParams.IsWebSock))
                    {
                        return null;
                    }
                    channelParams.TokenServerTime = timeUtility;
                    channelParams.SytemUUID = objUtil.GetUUID(true);
                    
                    channelParams.Username = username;
                    // APPID "1" uses the bare lower-case name; every other APPID gets the
                    // IBACKUPID suffix.
                    if (APPID == "1")
                        channelParams.UsernameforChannel = username.ToLowerInvariant();
                    else
                        channelParams.UsernameforChannel = username.ToLowerInvariant() + IBACKUPID;
                    channelParams.PortNo = "443";
                    if (isWebSock)
                    {
                        string isSubAcc = "";
                        objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "SUBACC", ref isSubAcc);
                        if (!string.IsNullOrEmpty(isSubAcc) && isSubAcc.ToLowerInvariant() == "true")
                        {
                            // isSubAcc is reused to hold the MAINACCOUNT value.
                            objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "MAINACCOUNT", ref isSubAcc);
                            if (APPID == "1")
                                channelParams.UsernameforChannel = isSubAcc.ToLowerInvariant();
                            else
                                channelParams.UsernameforChannel = isSubAcc.ToLowerInvariant() + IBACKUPID;
                        }

                    }
                }
                catch (Exception ex)
                {

                }

                return channelParams;
            }
        }

        /// <summary>
        /// Stops both the connected and the master channels of the profile, then starts them again
        /// for the new user. When APPID is "4" and the new user's ACCTYPE is "ibwin", the profile
        /// is left stopped. A null from GetChannelParams skips only the connected channels; the
        /// master channel is still attempted.
        /// </summary>
        public void LoginChanged(string profilename, string newusername)
        {
            try
            {
                // Stopping first clears the profile from both dictionaries, so the starts below
                // are not declined as duplicates.
                Stop(profilename);
                StopMasterPropChannel(profilename);
                Util objutil = new Util(APPPATH, EXEPATH, profilename);
                if (APPID == "4")
                {
                    string accType = string.Empty;
                    objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + newusername.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCTYPE", ref accType);
                    if (accType.ToLowerInvariant() == "ibwin")
                    {
                        RemoteLog.Write_Trace(newusername + " old user");
                        return;
                    }
                }
                var newChannel = GetChannelParams(newusername.ToLowerInvariant(), profilename);
                if (newChannel != null)
                {
                    StartChannelsforProfile(newChannel, false);
                }
                // Starting the master channel does nothing unless APPID is "1".
                StartMasterPropChannel(newusername, profilename);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("LoginChanged: " + newusername + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Public entry point that starts channels for every logged-in profile. It logs the profile
        /// names first, then applies the same APPID "4" filter and starts the connected and master
        /// channels for each profile. An exception ends the loop for the remaining profiles.
        /// </summary>
        public void StartWebManagement()
        {
            try
            {
                Dictionary<string, string> dbr_protectedset = objUtil.GetLoggedInProfileUsers();

                string strdata = "Active ProfileNames : " + Environment.NewLine;
                foreach (var user in dbr_protectedset)
                {
                    strdata += "ProfileName : " + user.Key + Environment.NewLine;
                }
                RemoteLog.Write_Trace(strdata);

                foreach (var user in dbr_protectedset)
                {
                    Util objutil = new Util(APPPATH, EXEPATH, user.Key);
                    if (APPID == "4")
                    {
                        string accType = string.Empty;
                        objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + user.Value.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCTYPE", ref accType);
                        if (accType.ToLowerInvariant() == "ibwin")
                        {
                            RemoteLog.Write_Trace(user.Value + " old user");
                            continue;
                        }
                    }
                    var newChannel = GetChannelParams(user.Value.ToLowerInvariant(), user.Key);
                    if (newChannel != null)
                        StartChannelsforProfile(newChannel, false);
                    // The username is lower-cased here before it becomes the key of
                    // userProfileMapping.
                    StartMasterPropChannel(user.Value.ToLowerInvariant(), user.Key);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Starts or joins the master propagation channel for a profile; only APPID "1" uses master
        /// channels. When the master username is already mapped, a new profile is added to the
        /// mapping and pointed at the same instance as profiles[0], without a second poller.
        /// Otherwise one channel is created, its stored data applied and polling started. For user
        /// bob on profiles P1 and P2 the result is userProfileMapping["bob"] = [P1, P2], with both
        /// keys referring to one channel.
        /// </summary>
        private void StartMasterPropChannel(string username, string profilename)
        {
            try
            {

                // For all other APPID values nothing happens and no mapping is created.
                if (APPID != "1")
                {
                    return;
                }
                ChannelParams masterChannelParams = GetMasterChannelParams(username, profilename);
                if (masterChannelParams == null)
                {
                    RemoteLog.Write_Trace("masterChannelParams is null for " + username + "::" + profilename);
                    return;
                }

                // The mapping is keyed by masterChannelParams.Username, the username as passed in,
                // not the channel username.
                if (userProfileMapping.Keys.Contains(masterChannelParams.Username))
                {
                    List<string> profiles = userProfileMapping[masterChannelParams.Username];
                    if (!profiles.Contains(masterChannelParams.ProfileName))
                    {
                        // Shares the first mapped profile's instance instead of starting another
                        // poller.
                        masterPropagationChannels.Add(masterChannelParams.ProfileName, masterPropagationChannels[profiles[0]]);
                        profiles.Add(masterChannelParams.ProfileName);
                        userProfileMapping[masterChannelParams.Username] = profiles;
                    }
                    RemoteLog.Write_Trace("Already in userProfileMapping " + username + "::" + profilename);
                    return;
                }
                // The mapping entry is created before the channel so that later profiles of the
                // same user join this channel.
                userProfileMapping[masterChannelParams.Username] = new List<string> { masterChannelParams.ProfileName };
                // UpdatefromMasterPropagationChannel runs before the data event is subscribed, so
                // the stored data is applied once directly and later updates arrive through the
                // event.
                MasterPropagationChannel masterpropagationchannel = new MasterPropagationChannel(masterChannelParams, false);
                if (masterpropagationchannel != null)
                {
                    masterPropagationChannels.Add(masterChannelParams.ProfileName, masterpropagationchannel);
                    UpdatefromMasterPropagationChannel(masterChannelParams.Username, masterpropagationchannel);
                    masterpropagationchannel.MasterPropagationDataReceived += masterpropchannel_MasterPropagationDataReceived;
                    // Polling starts only after the handler is attached.
                    masterpropagationchannel.StartPollingThread();
                }
                RemoteLog.Write_Trace("Master Propagation started for " + masterChannelParams.Username);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds parameters for the master propagation channel. Returns null for websocket
        /// accounts, missing notify addresses, excluded plans and failed time lookups. Sub-accounts
        /// connect to the parent notify server as their MAINACCOUNT. Other accounts connect to
        /// their own notify server as themselves, unless PLAN is "personal", or "unpaid" with no
        /// PLAN_SPECIAL. An exception returns the partly filled object.
        /// </summary>
        private ChannelParams GetMasterChannelParams(string username, string profilename)
        {
            string WssEnabled = string.Empty;
            objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "WSSENABLED", ref WssEnabled);
            if (!string.IsNullOrEmpty(WssEnabled) && WssEnabled == "1")
            {
                return null;
            }

            ChannelParams masterChannelParams = new ChannelParams();
            string notifyip = string.Empty;
            string Master_Username = string.Empty;

            #region getservertime
            ServerTime timeUtility = new ServerTime(APPPATH, EXEPATH, username);
            #endregion
            try
            {
                masterChannelParams.AppPath = APPPATH;
                masterChannelParams.ExePath = EXEPATH;
                masterChannelParams.MachineName = Environment.MachineName.ToUpper();
                masterChannelParams.PortNo = "443";
                masterChannelParams.ProfileName = profilename;
                string isSubAcc = "";
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "SUBACC", ref isSubAcc);
                if (!string.IsNullOrEmpty(isSubAcc) && isSubAcc.ToLowerInvariant() == "true")
                {
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "MAINACCOUNT", ref isSubAcc);
                    if (APPID == "1")
                        masterChannelParams.UsernameforChannel = isSubAcc.ToLowerInvariant();
                    else
                        masterChannelParams.UsernameforChannel = isSubAcc.ToLowerInvariant() + IBACKUPID;
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, RemoteUtil.UseHttps ? "PARENTNOTIFYSERVERIP_RM_HTTPS" : "PARENTNOTIFYSERVERIP_RM", ref notifyip);
                    if (string.IsNullOrEmpty(notifyip))
                    {
                        RemoteLog.Write_Trace("GetMasterChannelParams: Parent Notify server for " + username + " is empty.");
                        return null;
                    }
                    masterChannelParams.ServerIP = notifyip;
                    // Master_Username is the channel username with IBACKUPID removed and is filled
                    // only for sub-accounts; for other accounts StartServerTime receives it empty.
                    Master_Username = masterChannelParams.UsernameforChannel.Replace(IBACKUPID, string.Empty);
                }
                else
                {
                    string Plan = string.Empty, Plan_special = string.Empty;
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "PLAN", ref Plan);
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "PLAN_SPECIAL", ref Plan_special);
                    // PLAN is compared ignoring case, so "Unpaid" with an empty PLAN_SPECIAL is
                    // excluded too, while "unpaid" with any PLAN_SPECIAL value goes ahead.
                    if ((Plan.ToLowerInvariant() == "unpaid" && string.IsNullOrEmpty(Plan_special)) || Plan.ToLowerInvariant() == "personal")
                    {
                        return null;
                    }
                    string notifyip_exe = string.Empty;
                    // Unlike GetChannelParams, the username is used as given here, without
                    // lower-casing.
                    if (APPID == "1")
                        masterChannelParams.UsernameforChannel = username;
                    else
                        masterChannelParams.UsernameforChannel = username + IBACKUPID;
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, RemoteUtil.UseHttps ? "NOTIFYSERVERIP_RM_HTTPS" : "NOTIFYSERVERIP_RM", ref notifyip_exe);
                    if (string.IsNullOrEmpty(notifyip_exe))
                    {
                        RemoteLog.Write_Trace("GetMasterChannelParams: Notify server for " + username + " is empty.");
                        return null;
                    }
                    masterChannelParams.ServerIP = notifyip_exe;
                }

                // This overload of StartServerTime takes the master username and false in place of
                // the websocket flag used for connected channels.
                if (!timeUtility.StartServerTime(masterChannelParams.ServerIP, masterChannelParams.PortNo, Master_Username, false))
                {
                    RemoteLog.Write_Trace("GetMasterChannelParams server time is null");
                    return null;
                }
                masterChannelParams.TokenServerTime = timeUtility;
                masterChannelParams.SytemUUID = objUtil.GetUUID(true);
                masterChannelParams.Username = username;
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("GetMasterChannelParams:" + ex.Message);
            }
            return masterChannelParams; ;

        }

        /// <summary>
        /// Rebuilds the shared master channel for all profiles of a user. The old instance is
        /// stopped and every profile entry and the mapping are removed. After two seconds, one new
        /// channel is created and registered under each profile in the saved list. A username
        /// missing from userProfileMapping throws at the first lookup, and the empty catch ends the
        /// restart.
        /// </summary>
        private void RestartMasterPropChannel(string username, string profilename)
        {
            List<string> profiles = new List<string>();
            try
            {
                profiles = userProfileMapping[username];
                if (profiles.Contains(profilename))
                {
                    // Setting Stop on one entry stops the instance that every profile of the user
                    // refers to.
                    masterPropagationChannels[profilename].Stop = true;
                    foreach (string profile in profiles)
                    {
                        masterPropagationChannels.Remove(profile);
                    }
                    userProfileMapping.Remove(username);
                }
                // Waits two seconds between stopping the old poller and creating the new one.
                Thread.Sleep(2000);

                if (profiles.Count > 0)
                {
                    // Parameters are rebuilt from this profile's settings and then shared by every
                    // profile in the saved list.
                    ChannelParams masterChannelParams = GetMasterChannelParams(username.ToLowerInvariant(), profilename);
                    userProfileMapping[masterChannelParams.Username] = profiles;
                    MasterPropagationChannel masterpropagationchannel = new MasterPropagationChannel(masterChannelParams, false);
                    foreach (string profile in profiles)
                    {
                        masterPropagationChannels.Add(profile, masterpropagationchannel);
                    }
                    masterpropagationchannel.MasterPropagationDataReceived += masterpropchannel_MasterPropagationDataReceived;
                    masterpropagationchannel.StartPollingThread();
                    RemoteLog.Write_Trace("Master Propagation restarted for " + masterChannelParams.Username);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each update gets a new RequestProcess with websocket handling off; IsMemoryCall is
        /// passed through unchanged.
        /// </summary>
        private void masterpropchannel_MasterPropagationDataReceived(string username, string data, bool IsMemoryCall)
        {
            try
            {
                RequestProcess requestProcess = new RequestProcess(APPPATH, EXEPATH, false);
                requestProcess.ParaseMasterPropagationData(username, data, IsMemoryCall);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("masterpropchannel_MasterPropagationDataReceived: " + ex.Message);
            }
        }

        /// <summary>
        /// Detaches one profile from its master channel. The shared channel is stopped and the
        /// mapping removed only when the last profile leaves. For [P1, P2], stopping P1 leaves
        /// [P2], and StartMasterPropChannel then reuses P2's entry as profiles[0]; stopping P2 as
        /// well sets Stop. Nothing is removed when the channel's UserName is not a mapping key.
        /// </summary>
        public void StopMasterPropChannel(string profilename)
        {
            try
            {
                if (masterPropagationChannels.ContainsKey(profilename))
                {
                    MasterPropagationChannel masterPropagationChannel = masterPropagationChannels[profilename];
                    if (userProfileMapping.Keys.Contains(masterPropagationChannel.UserName))
                    {
                        List<string> profiles = userProfileMapping[masterPropagationChannel.UserName];
                        // The list is shared with userProfileMapping, so removing here updates the
                        // mapping directly.
                        profiles.Remove(profilename);
                        if (profiles.Count <= 0)
                        {
                            masterPropagationChannels[profilename].Stop = true;
                            userProfileMapping.Remove(masterPropagationChannel.UserName);
                        }
                        masterPropagationChannels.Remove(profilename);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Stops the user's master channel for all its profiles at once and returns the list of
        /// profiles it removed, so a caller can rebuild the channel; an unknown username returns an
        /// empty list.
        /// </summary>
        public List<string> StopMasterPropChannelforUsername(string username, string profilename)
        {
            List<string> profiles = new List<string>();
            try
            {
                profiles = userProfileMapping[username];
                if (profiles.Contains(profilename))
                {
                    masterPropagationChannels[profilename].Stop = true;
                    foreach (string profile in profiles)
                    {
                        masterPropagationChannels.Remove(profile);
                    }
                    userProfileMapping.Remove(username);
                }
                return profiles;
            }
            catch
            {
                return profiles;
            }
        }

        /// <summary>
        /// Starts one propagation channel per user when browsers appear and stops it when they are
        /// cleared. Keys are lower-cased usernames, so a second notice for the same user is ignored
        /// and a clear for an unknown user does nothing. The channel polls serverIPPort with the
        /// given server-time token.
        /// </summary>
        private void connectedchannel_BrowserCollectionChanged(string username, string usernameforchannel, string serverIPPort, ServerTime servertoken, bool IsBrowserCleared)
        {
            try
            {
                if (!IsBrowserCleared)
                {
                    if (!propagationChannels.Keys.Contains(username.ToLowerInvariant()))
                    {
                        // The channel gets both the lower-cased account name and the channel
                        // username, which can differ by the IBACKUPID suffix or a main-account
                        // name.
                        PropagationChannel proapagationChannel = new PropagationChannel(username.ToLowerInvariant(), usernameforchannel, APPPATH, EXEPATH);
                        proapagationChannel.PropagationDataReceived += propchannel_PropagationDataReceived;
                        proapagationChannel.StartPollingThread(serverIPPort, servertoken);
                        propagationChannels.Add(username.ToLowerInvariant(), proapagationChannel);
                        RemoteLog.Write_Trace("Propagation started for " + username);
                    }
                }
                else
                {
                    if (propagationChannels.Keys.Contains(username.ToLowerInvariant()))
                    {
                        // Stop is set on the instance before it leaves the dictionary, so a later
                        // start creates a fresh channel.
                        propagationChannels[username.ToLowerInvariant()].Stop = true;
                        propagationChannels.Remove(username.ToLowerInvariant());
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Parses each propagated payload with a new RequestProcess. Unlike the other handlers it
        /// rethrows, so failures reach the PropagationChannel that raised the event.
        /// </summary>
        private void propchannel_PropagationDataReceived(string username, string data, bool forceupdate)
        {
            try
            {
                RequestProcess requestProcess = new RequestProcess(APPPATH, EXEPATH, false);
                requestProcess.ParasePropagationData(username, data, forceupdate);
            }
            catch (Exception ex)
            {

                throw;
            }
           
        }
        /// <summary>
        /// Builds the snapshot a connected channel writes to the server, one entry per ChannelType,
        /// limited to the requested channel unless it is all. Each part is added only when its
        /// change flag in remotemanage.ini is set or forceupdate is true. ACCSTATUS "C", "E" or "M"
        /// stops the profile, writes "stop" under ACCSTATUS_&lt;user&gt; for
        /// LoginChangedForBriveDor to find, and returns an empty dictionary. Any exception returns
        /// the entries gathered so far.
        /// </summary>
        private Dictionary<ChannelType, ServerWriteResponse> connectedchannel_UpdateServerRequest(string username, string profilename, bool forceupdate, bool IsWebSock, ChannelType channel = ChannelType.all)
        {
            Dictionary<ChannelType, ServerWriteResponse> response = new Dictionary<ChannelType, ServerWriteResponse>();

            string accstatus = string.Empty;
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCSTATUS", ref accstatus);
                if (accstatus == "C" || accstatus == "E" || accstatus == "M")
                {
                    Stop(profilename);
                    // The marker is written to the user's server INI, where
                    // LoginChangedForBriveDor reads it on the next login of the same user.
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ACCSTATUS_" + username, "stop");
                    return response;
                }

                if (channel == ChannelType.all || channel == ChannelType.backupstatus)
                {
                    object backupsetMsg = GetBackupStatus(username, profilename, forceupdate, IsWebSock);
                    if (backupsetMsg != null)
                    {
                        // Websocket profiles always get the status wrapped as [{"lbs": value}],
                        // even when the value is empty; XML profiles skip an empty string.
                        if (IsWebSock)
                        {
                            backupsetMsg = JArray.FromObject(new List<Dictionary<string, string>>() { new Dictionary<string, string>()
                            {
                                { "lbs", (string)backupsetMsg }
                            } });
                        }
                        if (IsWebSock || (!IsWebSock && !string.IsNullOrEmpty(backupsetMsg.ToString())))
                            response.Add(ChannelType.backupstatus, new ServerWriteResponse { BackupsetDetails = null, content = backupsetMsg });
                    }
                }

                if (channel == ChannelType.all || channel == ChannelType.backupset)
                {
                    Dictionary<string, string> content = IsWebSock ? GetJsonBackupsetData(username, profilename, forceupdate) : GetBackupsetData(username, profilename, forceupdate);
                    // Sets are added when any were found or the update is forced, even if none
                    // were found; with bool operands the single | evaluates both sides and decides
                    // like ||.
                    if (content.Count > 0 | forceupdate)
                        response.Add(ChannelType.backupset, new ServerWriteResponse { BackupsetDetails = content, content = string.Empty });
                }

                if (channel == ChannelType.all || channel == ChannelType.scheduler)
                {
                    object schData = IsWebSock ? GetJsonScheduleData(username, profilename, forceupdate) : GetScheduleData(username, profilename, forceupdate);
                    // XML data is a string and never null, so emptiness decides; websocket data is
                    // null unless schdata was flagged or the update was forced.
                    if (schData != null | forceupdate)
                    {
                        if (IsWebSock || (!IsWebSock && !string.IsNullOrEmpty(schData.ToString())))
                            response.Add(ChannelType.scheduler, new ServerWriteResponse { BackupsetDetails = null, content = schData });
                    }
                }

                if (channel == ChannelType.all || channel == ChannelType.settings)
                {
                    object settingdata = IsWebSock ? GetJsonSettingsContent(username, profilename, forceupdate) : GetSettingsContent(username, profilename, forceupdate);
                    if (settingdata != null | forceupdate)
                    {
                        // Websocket settings are wrapped in a one-element JArray.
                        if (IsWebSock)
                            settingdata = new JArray(settingdata);
                        if (IsWebSock || (!IsWebSock && !string.IsNullOrEmpty(settingdata.ToString())))
                            response.Add(ChannelType.settings, new ServerWriteResponse { BackupsetDetails = null, content = settingdata });
                    }
                }

                if (channel == ChannelType.all || channel == ChannelType.log)
                {
                    object logcontent = string.Empty;
                    var bFormatData = IsWebSock ? GetJsonLogContent(username, profilename, forceupdate, ref logcontent) : GetLogContent(username, profilename, forceupdate, ref logcontent);
                    if (bFormatData | forceupdate)
                    {
                        // XML logs go in as text; websocket logs go in as one object whose logdata
                        // field holds the JSON array as text.
                        if (!IsWebSock && !string.IsNullOrEmpty(logcontent.ToString()))
                            response.Add(ChannelType.log, new ServerWriteResponse { BackupsetDetails = null, content = logcontent });
                        else if (IsWebSock && logcontent != null)
                        {
                            object datatowrite = JArray.FromObject(new List<Dictionary<string, string>>()
                            {
                                new Dictionary<string, string>()
                                {
                                    { "logdata", ((JArray)logcontent).ToString() }
                                }
                            });
                            response.Add(ChannelType.log, new ServerWriteResponse { BackupsetDetails = null, content = datatowrite });
                        }
                    }
                }

                if (channel == ChannelType.all || channel == ChannelType.bkpsetnames)
                {
                    // Names are added only when non-empty, whether or not the update is forced.
                    string bkpNames = GetBkpsetnames(username, profilename, forceupdate, IsWebSock);
                    if (!string.IsNullOrEmpty(bkpNames))
                        response.Add(ChannelType.bkpsetnames, new ServerWriteResponse { BackupsetDetails = null, content = bkpNames });
                }

                if (channel == ChannelType.all || channel == ChannelType.archivecleanup)
                {
                    object archcleanupdata = GetArchiveCleanupContent(username, profilename, forceupdate, IsWebSock);
                    // Archive cleanup values are read on every call but included only on a forced
                    // update, as a one-element JArray for websocket profiles.
                    if (forceupdate)
                        response.Add(ChannelType.archivecleanup, new ServerWriteResponse { BackupsetDetails = null, content = IsWebSock ? new JArray(archcleanupdata) : archcleanupdata});
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("connectedchannel_UpdateServerRequest Error: " + ex.Message);
            }
            return response;
        }

        /// <summary>
        /// Reads AUTOSYNC, AutoSyncDays and AutoSyncPercent from the user's server INI and returns
        /// them as a JObject or as an XML item with arch_cleanup_checked, freq_days and
        /// freq_percent. Returns null if reading throws.
        /// </summary>
        object GetArchiveCleanupContent(string username, string profilename, bool forceupdate, bool Iswebsock)
        {
            object archCleanContent = null;
            try
            {
                string autosync = string.Empty, daysValue = string.Empty, percentValue = string.Empty;
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "AUTOSYNC", ref autosync);
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "AutoSyncDays", ref daysValue);
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "AutoSyncPercent", ref percentValue);
                if (Iswebsock)
                {
                    var temp = new Dictionary<string, string>();
                    temp.Add("arch_cleanup_checked", autosync);
                    temp.Add("freq_days", daysValue);
                    temp.Add("freq_percent", percentValue);
                    archCleanContent = JObject.FromObject(temp);
                }
                else
                {
                    archCleanContent = string.Format("<item arch_cleanup_checked=\"{0}\" freq_days=\"{1}\" freq_percent=\"{2}\"/>", autosync, daysValue, percentValue);
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("GetArchiveCleanupContent: " + ex.Message);
            }
            return archCleanContent;

        }

        /// <summary>
        /// Answers string requests from XML-style channels; Util.GetAttributeValue scans the
        /// request text for attributes. Treeview, log and restore channels are served; other
        /// channel types, and any failure, return an empty string.
        /// </summary>
        private string connectedchannel_WebsockRequestReceived(WebsockRequest requestcontent)
        {
            string data = string.Empty;
            try
            {
                if (requestcontent.channeltype == ChannelType.treeview)
                {
                    #region Backupset
                    // A request without a name attribute gets an empty reply.
                    string sPath = Util.GetAttributeValue("name=\"", requestcontent.request);
                    if (!string.IsNullOrEmpty(sPath))
                    {
                        // Without a type attribute the children of the local path come from
                        // TreeviewProcess; with one, they are listed from the user's local backup.
                        if (string.IsNullOrEmpty(Util.GetAttributeValue("type=\"", requestcontent.request)))
                        {
                            data = TreeviewProcess.GetChildrens(sPath, requestcontent.profilename);
                        }
                        else
                        {
                            data = objUtil.GetRemoteTreeLocalBackupChilds(requestcontent.username, requestcontent.profilename, sPath);
                        }
                    }
                    #endregion
                }
                else if (requestcontent.channeltype == ChannelType.log)
                {
                    #region Logview
                    LogviewProcess logview = new LogviewProcess(APPPATH, EXEPATH);
                    // The log channel carries several commands, tested in this order: noofdays for
                    // recent logs, setting for the backup info item, cmd for actions, and
                    // otherwise a log-file request unless the text starts with the ip item.
                    string noofdays = Util.GetAttributeValue("noofdays=\"", requestcontent.request);
                    if (!string.IsNullOrEmpty(noofdays))
                    {
                        // A non-numeric noofdays makes Convert.ToInt32 throw, and the method
                        // returns an empty string.
                        data = logview.ReadLatestLogs(requestcontent.username, Convert.ToInt32(noofdays));
                    }
                    else if (!string.IsNullOrEmpty(Util.GetAttributeValue("setting=\"", requestcontent.request)))
                    {
                        // The setting attribute's value is passed as the username argument of
                        // GetBackupsettings.
                        data = GetBackupsettings(Util.GetAttributeValue("setting=\"", requestcontent.request), requestcontent.profilename);
                    }
                    else if (!string.IsNullOrEmpty(Util.GetAttributeValue("cmd=\"", requestcontent.request)))
                    {
                        string cmdAction = Util.GetAttributeValue("cmd=\"", requestcontent.request);
                        if (cmdAction.ToLowerInvariant() == "senderr")
                        {
                            data = SendErrorReport(requestcontent.username, requestcontent.profilename, requestcontent.request);
                        }
                        else if (cmdAction.ToLowerInvariant() == "setdrive")
                        {
                            data = SetLocalBackupDrive(requestcontent.username, requestcontent.profilename, Util.GetAttributeValue("drive=\"", requestcontent.request));
                        }
                        else if (cmdAction.ToLowerInvariant() == "getlsize")
                        {
                            data = GetLocalBackupSize(requestcontent.username, requestcontent.profilename);
                        }
                        else if (cmdAction.ToLowerInvariant() == "logdelete")
                        {
                            data = logview.LogDelete(requestcontent.profilename, requestcontent.request);
                        }
                        else if (cmdAction.ToLowerInvariant() == "getsystime")
                        {
                            // The local time is formatted with the current culture's default
                            // pattern.
                            data = "<item systime=\"" + DateTime.Now.ToString() + "\"/>";
                        }
                    }
                    else if (!requestcontent.request.StartsWith("<item ip"))
                    {
                        // Requests starting with the ip item match no command here and get an
                        // empty reply.
                        data = logview.ReadLogfile(requestcontent.request, requestcontent.profilename);
                    }
                    #endregion
                }
                else if (requestcontent.channeltype == ChannelType.restore)
                {
                    #region Restore
                    RestoreProcess restore = new RestoreProcess(APPPATH, EXEPATH);
                    // Restore requests are handled entirely by RestoreProcess, which is told
                    // whether the profile uses websockets.
                    data = restore.ProcessRestoreRequest(requestcontent, profileChannelList[requestcontent.profilename].IsWebsock);
                    #endregion
                }
            }
            catch (Exception ex)
            {

            }
            return data;
        }

        /// <summary>
        /// Reads the local backup size from lsize.txt in the user's data. Websocket profiles get
        /// the bare number and the others an lsize item. On failure the result is "0" without the
        /// item wrapper.
        /// </summary>
        private string GetLocalBackupSize(string username, string profilename)
        {
            string lsize = "0";
            try
            {
                var size = objUtil.GetLocalBkpSetSize(username, "lsize.txt").ToString();
                lsize = profileChannelList[profilename].IsWebsock ? size : string.Format("<item lsize=\"{0}\"/>", size);
            }
            catch
            { }
            return lsize;
        }

        /// <summary>
        /// Records the chosen local backup drive in the shared INI and notifies the backup engine.
        /// A value with brackets, such as "Backup [E]", is taken as a mapped entry: the drive
        /// letter is the character after the last '[', and the full text is stored with type
        /// WifiMap. Otherwise the first character names the drive, and its DriveType picks the
        /// label. The success reply is returned even when a step fails; for example, an empty drive
        /// throws at parsedrive[0].
        /// </summary>
        private string SetLocalBackupDrive(string username, string profilename, string drive)
        {
            try
            {
                string parsedrive = drive;
                if (drive.Contains('[') && drive.Contains(']'))
                {
                    // Takes exactly one character after the last '[', so "Backup [E]" gives "E".
                    parsedrive = drive.Substring(drive.LastIndexOf('[') + 1, 1);
                    // In C# "\b" is the backspace escape, so the stored value is the name, a
                    // backspace character, then the type.
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableNameAndType", drive + "\bWifiMap");
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableType", "WifiMap");
                }
                else
                {
                    // DriveInfo is queried while impersonating the profile user, so the drive type
                    // is resolved in that user's context.
                    using (ImpersonationUtil.ImpersonateAsUser(profilename))
                    {
                        DriveInfo drives = new DriveInfo(parsedrive[0].ToString());
                        string name = "";
                        // Fixed and CD-ROM drives are labelled Local Disk, network drives
                        // NetworkDrive, removable drives RemovableDisk, and other types get an
                        // empty label. A removable drive E stores "RemovableDisk [E]", a
                        // backspace, then Default.
                        switch (drives.DriveType)
                        {
                            case DriveType.Fixed:
                            case DriveType.CDRom:
                                name = "Local Disk";
                                break;
                            case DriveType.Network:
                                name = "NetworkDrive";
                                break;
                            case DriveType.Removable:
                                name = "RemovableDisk";
                                break;
                            default:
                                break;
                        }
                        objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableNameAndType", name + " [" + parsedrive[0].ToString() + "]\bDefault");
                        objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableType", "Default");
                    }
                }
                // PortableDrive always keeps a single letter, whichever branch ran.
                objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableDrive", parsedrive[0].ToString());
                TCPServer tcpserver = TCPIP.Instance;
                // The engine learns of the change through a profile-specific
                // RemoteManageBkpSetCommand that carries the drive value.
                RemoteManageBkpSetCommand command = new RemoteManageBkpSetCommand(username, string.Empty, profilename, drive) { ProfileName = profilename };
                command.IsProfileSpecific = true;
                tcpserver.SendMessage(command);
            }
            catch (Exception ex)
            {

            }

            // The reply does not depend on whether the settings were written.
            return profileChannelList[profilename].IsWebsock ? "success" : "<item cmd=\"ok\"/>";
        }

        /// <summary>
        /// Applies data that arrives from the server or is copied from an old machine. Each call
        /// builds a RequestProcess for the profile's channel kind and hooks its events, so the
        /// profile must be in profileChannelList. Startstop data is either an install command or a
        /// status. deletecomputer removes this computer when all identifiers match. Every other
        /// type goes to ParseRequest.
        /// </summary>
        private void connectedchannel_DataReceived(WebManageDataDetails datadetails)
        {
            try
            {
                string previnstalltime = string.Empty;
                string curinstalltime = string.Empty;
                // An unknown profile throws here, before anything is applied.
                RequestProcess requestProcess = new RequestProcess(APPPATH, EXEPATH, profileChannelList[datadetails.ProfileName].IsWebsock);
                requestProcess.RemotemanageStatusChanged += requestprocess_RemotemanageStatusChanged;
                requestProcess.BackupStatusEvent += SendBackupStatus;
                if (datadetails.DataType == ChannelType.startstop)
                {
                    string cmd = string.Empty;
                    if (profileChannelList[datadetails.ProfileName].IsWebsock)
                    {
                        // Propagated websocket data carries no cmd, so it always takes the status
                        // branch below.
                        if (!datadetails.IsPropData)
                        {
                            var temp = RemoteUtil.ConvertFromJObject(datadetails.content);
                            cmd = temp.Keys.Contains("cmd") ? temp["cmd"] : string.Empty;
                        }
                    }
                    else
                    {
                        cmd = Util.GetAttributeValue("cmd=\"", datadetails.Data);
                    }

                    if (cmd.ToLowerInvariant() == "install")
                    {
                        RemoteLog.Write_Trace("Inside cmd.ToLowerInvariant() == install,  datadetails.DataType : " + datadetails.DataType + "\nTrace : \n" + Environment.StackTrace);
                        // The previous install time is read from the profile's remotemanage.ini,
                        // section config, key install_<user>.
                        objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + datadetails.ProfileName + "\\", WEBMANAGEINI, "config", "install_" + datadetails.Username, ref previnstalltime);
                        if (!string.IsNullOrEmpty(previnstalltime) && !string.IsNullOrEmpty(curinstalltime))
                        {
                            if ((Int64.Parse(curinstalltime) - Int64.Parse(previnstalltime)) <= 0)
                            {
                                requestProcess.RemotemanageStatusChanged -= requestprocess_RemotemanageStatusChanged;
                                return;
                            }
                        }

                        objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + datadetails.ProfileName + "\\", WEBMANAGEINI, "config", "install_" + datadetails.Username, curinstalltime);
                        requestProcess.ReinstallDesktopApp(datadetails.ProfileName, false);
                    }
                    else
                    {
                        // A status reporting that no browser is connected disables remote
                        // management for the profile; a true result changes nothing here.
                        var browserconnected = profileChannelList[datadetails.ProfileName].IsWebsock ? requestProcess.ParseJsonStatus(datadetails) : requestProcess.ParseStatus(datadetails);
                        if (!browserconnected)
                        {
                            profileChannelList[datadetails.ProfileName].DisableEnableRemoteManage(browserconnected);
                        }
                    }
                }
                else if (datadetails.DataType == ChannelType.deletecomputer)
                {
                    RemoteLog.Write_Trace("Delete Computer WebSockRequest Received");
                    // Only the first object of the JSON list is used; a missing pname, mid, hname
                    // or cname key throws into the catch.
                    var deltedComputerData = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(datadetails.content.ToString()).FirstOrDefault();
                    if (deltedComputerData != null)
                    {
                        objUtil.Write_Trace("deletedComputerData[pname] ==  : " + deltedComputerData["pname"]+"=="+datadetails.ProfileName);
                        objUtil.Write_Trace("deletedComputerData[mid] ==  : " + deltedComputerData["mid"] + "==" + objUtil.GetUUID(true));
                        objUtil.Write_Trace("deletedComputerData[hname] ==  : " + deltedComputerData["hname"] + "==" + System.Environment.MachineName.ToUpper());
                        objUtil.Write_Trace("deletedComputerData[cname] ==  : " + deltedComputerData["cname"] + "==" + datadetails.Username);
                        
                        // Deletion requires a websocket profile and a match on profile name,
                        // system UUID, upper-case machine name and username, so a notice meant for
                        // another computer is ignored.
                        if (profileChannelList[datadetails.ProfileName].IsWebsock && deltedComputerData["pname"] == datadetails.ProfileName &&
                            deltedComputerData["mid"] == objUtil.GetUUID(true) && deltedComputerData["hname"] == System.Environment.MachineName.ToUpper() &&
                            deltedComputerData["cname"] == datadetails.Username)
                        {
                            if(DeleteComputerUtil.DeleteComputer(datadetails.Username, datadetails.ProfileName))
                            {
                                RemoteLog.Write_Trace("Computer With ProfileName : " + datadetails.ProfileName + " Removed Successfully! Stopping Remote Manage!");
                                // After a successful delete, remote management is disabled and the
                                // profile leaves profileChannelList, so queued items for it are
                                // logged as missing by the send loop.
                                profileChannelList[datadetails.ProfileName].DisableEnableRemoteManage(false);
                                if (profileChannelList.ContainsKey(datadetails.ProfileName))
                                {
                                    profileChannelList.Remove(datadetails.ProfileName);
                                }                                
                            }
                        }
                    }
                }
                else
                {
                    requestProcess.ParseRequest(datadetails);
                }
                // Unhooks the status event so this RequestProcess no longer calls back into this
                // instance.
                requestProcess.RemotemanageStatusChanged -= requestprocess_RemotemanageStatusChanged;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Profiles without a master channel throw KeyNotFoundException here, which is ignored.
        /// </summary>
        private void requestprocess_RemotemanageStatusChanged(string profilename)
        {
            try
            {
                masterPropagationChannels[profilename].UpdateAliveTimetoAdmin(false);
            }
            catch
            { }
        }

        /// <summary>
        /// Builds the XML status item when the profile's status flag is set or the update is
        /// forced; otherwise returns an empty string. disable is "0" only when RemoteManage is "1"
        /// and "1" for any other value, including empty. block is RemoteLogout, defaulting to "0".
        /// </summary>
        private string GetstatusContent(string username, string profilename, bool forceupdate)
        {
            string xml = string.Empty;
            string rm = string.Empty, block = string.Empty;
            string accessStatus = string.Empty;
            Util objutil = new Util(APPPATH, EXEPATH, profilename);
            try
            {
                // The status flag is read but not cleared here.
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "status", ref accessStatus);
                if (!string.IsNullOrEmpty(accessStatus) | forceupdate)
                {
                    objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "RemoteManage", ref rm);
                    objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "RemoteLogout", ref block);
                    xml = string.Format("<item disable=\"{0}\" block=\"{1}\"/>", (rm == "1" ? "0" : "1"), (string.IsNullOrEmpty(block) ? "0" : block));
                }
            }
            catch (Exception ex)
            {

            }
            return xml;
        }

        /// <summary>
        /// Returns a pending backup status or an empty string. A non-empty bkpstatus entry in
        /// remotemanage.ini is returned and then cleared, so each message is reported once.
        /// Otherwise, a forced websocket request while ISBACKUPRUNNING is "1" reports the last
        /// backup status and resets the running flag to "0".
        /// </summary>
        private string GetBackupStatus(string username, string profilename, bool forceupdate, bool Iswebsock)
        {
            string status = string.Empty;
            string msg = string.Empty;
            string isBkpRunnning = string.Empty;
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "bkpstatus", ref msg);
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "ISBACKUPRUNNING", ref isBkpRunnning);
                if (!string.IsNullOrEmpty(msg))
                {
                    // Clearing right after reading keeps the next snapshot from sending the same
                    // status again.
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "bkpstatus", string.Empty);
                    status = msg;
                }
                else if (forceupdate && Iswebsock && isBkpRunnning.Equals("1"))
                {
                    status = new Util(APPPATH, EXEPATH, profilename).LastBackuStatus(username, Iswebsock);
                    // Resetting ISBACKUPRUNNING means only the first forced snapshot after a run
                    // takes this branch.
                    objUtil.WriteUserServerProfile("ISBACKUPRUNNING", "0", username);
                }
            }
            catch (Exception ex)
            {

            }
            return status;
        }

        /// <summary>
        /// Returns true, with the last 30 days of logs as text, when the logdata flag is "1" or the
        /// update is forced, clearing the flag first. Otherwise returns false and leaves logcontent
        /// unchanged.
        /// </summary>
        private bool GetLogContent(string username, string profilename, bool forceupdate, ref object logcontent)
        {
            string log_flag = string.Empty;
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "logdata", ref log_flag);
                if (log_flag == "1" | forceupdate)
                {
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "logdata", string.Empty);
                    LogviewProcess logview = new LogviewProcess(APPPATH, EXEPATH);
                    logcontent = logview.ReadLatestLogs(username, 30);
                    return true;
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns the XML settings when settingsdata is "1" or the update is forced, clearing the
        /// flag; otherwise an empty string. Exclusion lists in the result are split into lines.
        /// </summary>
        private object GetSettingsContent(string username, string profilename, bool forceupdate)
        {
            string data = string.Empty;
            string setdata = string.Empty;
            try
            {
                // Runs on every call, before the flag is checked.
                objUtil.UpdateCDPBackwardCompatability(username);
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "settingsdata", ref setdata);
                if (setdata == "1" | forceupdate)
                {
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "settingsdata", string.Empty);
                    SettingsReadWrite settings = new SettingsReadWrite(APPPATH, EXEPATH);
                    data = settings.ReadAllINIvalue(username, profilename);
                    data = ParseExcludedData(data);
                }
            }
            catch (Exception ex)
            {

            }
            return data;
        }

        /// <summary>
        /// Turns the pipe-separated exclusion lists in the settings text into newline-separated
        /// ones; lst_fullexclude "a|b" becomes a, a newline, then b. An attribute without a pipe is
        /// left alone, and an exception returns the text as changed so far.
        /// </summary>
        private string ParseExcludedData(string setcontent)
        {
            try
            {
                if (setcontent.Contains("lst_fullexclude"))
                {
                    string fullex = Util.GetAttributeValue("lst_fullexclude=\"", setcontent);
                    if (!string.IsNullOrEmpty(fullex) && fullex.Contains("|"))
                    {
                        string oldtemp = "lst_fullexclude=\"" + fullex + "\"";
                        string newfullex = fullex.Replace("|", Environment.NewLine);
                        string newtemp = "lst_fullexclude=\"" + newfullex + "\"";
                        setcontent = setcontent.Replace(oldtemp, newtemp);
                    }
                }
                if (setcontent.Contains("lst_partexclude"))
                {
                    string partex = Util.GetAttributeValue("lst_partexclude=\"", setcontent);
                    if (!string.IsNullOrEmpty(partex) && partex.Contains("|"))
                    {
                        string oldtemp = "lst_partexclude=\"" + partex + "\"";
                        string newpartex = partex.Replace("|", Environment.NewLine);
                        string newtemp = "lst_partexclude=\"" + newpartex + "\"";
                        setcontent = setcontent.Replace(oldtemp, newtemp);
                    }
                }
            }
            catch
            {
                RemoteLog.Write_Trace("Exception in ParseExcludedData");
            }
            return setcontent;
        }

        /// <summary>
        /// Builds the XML schedule when schdata is "1" or the update is forced. Every line of the
        /// shared schedule file whose uname and ProfileUser match, ignoring case, becomes one
        /// output item, followed by a final item with desknoti and misssch, both defaulting to "1".
        /// A forced call with no matching schedule still returns that final item.
        /// </summary>
        private string GetScheduleData(string username, string profilename, bool forceupdate)
        {
            string data = string.Empty;
            string setdata = string.Empty;
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "schdata", ref setdata);
                if (setdata == "1" | forceupdate)
                {
                    string dbrProtSch = string.Empty;
                    // The schedule file is shared by all users and profiles under IBCOMMON, so the
                    // loop below filters it.
                    objUtil.Read_File(APPPATH + @"\" + IBCOMMON + @"\", SCHDATAFILE, ref dbrProtSch);
                    // Splitting on either "\n" or "\r" with empty entries removed makes each CRLF
                    // a single line break.
                    string[] schArr = dbrProtSch.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var sch in schArr)
                    {
                        if (Util.GetAttributeValue("uname=\"", sch).ToLowerInvariant() == username.ToLowerInvariant() && Util.GetAttributeValue("ProfileUser=\"", sch).ToLowerInvariant() == profilename.ToLowerInvariant())
                        {
                            string output = string.Empty;
                            Scheduledval scheduledval = new Scheduledval();
                            Util.LoadSchedulerStructure(sch, ref scheduledval);
                            Util.BuildRemoteManageXMLOutput(scheduledval, ref output);
                            data = data + output + Environment.NewLine;
                        }
                    }
                    string missedbackup = string.Empty, desktopnotify = string.Empty;
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "MISSEDBACKUP", ref missedbackup);
                    objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "desktopnotify", ref desktopnotify);
                    if (string.IsNullOrEmpty(missedbackup))
                    {
                        missedbackup = "1";
                    }
                    if (string.IsNullOrEmpty(desktopnotify))
                    {
                        desktopnotify = "1";
                    }
                    data = data + string.Format("<item desknoti=\"{0}\" misssch=\"{1}\"/>", desktopnotify, missedbackup);
                    // The schdata flag is cleared only after the output is built.
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "schdata", string.Empty);
                }
            }
            catch (Exception ex)
            {

            }
            return data;
        }

        #region Jsondata
        /// <summary>
        /// Maps set names to their contents joined by newlines. Names listed in the backupset entry
        /// of remotemanage.ini are separated by "&lt;&lt;" (for example "SetA&lt;&lt;SetB"); they
        /// are read and the entry cleared. With no entry, a forced call reads every set that
        /// ReadXMLBackupset returns for 0 and for 8, per profile when APPID is "4". A repeated name
        /// makes Dictionary.Add throw, and the entries gathered so far are returned.
        /// </summary>
        private Dictionary<string, string> GetBackupsetData(string username, string profilename, bool forceupdate)
        {
            string bkpSetArr = string.Empty;
            Dictionary<string, string> lst = new Dictionary<string, string>();
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "backupset", ref bkpSetArr);
                if (!string.IsNullOrEmpty(bkpSetArr))
                {
                    var bkplist = bkpSetArr.Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries);
                    if (bkplist.Length > 0)
                    {
                        foreach (var bkpSet in bkplist)
                        {
                            List<string> backupContent = new List<string>();
                            objUtil.ReadBackupSetContent(bkpSet, username, ref backupContent);
                            string bkpContent = String.Join(Environment.NewLine, backupContent.ToArray());
                            lst.Add(bkpSet, bkpContent);
                        }
                    }

                    // Cleared even when every listed name was empty.
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "backupset", string.Empty);
                }
                else if (forceupdate)
                {
                    List<string> lstString = new List<string>();
                    if (APPID != "4")
                    {
                        objUtil.ReadXMLBackupset(username, ref lstString, 0);
                        objUtil.ReadXMLBackupset(username, ref lstString, 8);
                    }
                    else
                    {
                        objUtil.ReadXMLBackupsetWithProfile(username, ref lstString, 0, Util.StripSpecialChars(profilename));
                        objUtil.ReadXMLBackupsetWithProfile(username, ref lstString, 8, Util.StripSpecialChars(profilename));
                    }
                    foreach (var bkpSet in lstString)
                    {
                        List<string> backupContent = new List<string>();
                        objUtil.ReadBackupSetContent(bkpSet, username, ref backupContent);
                        string bkpContent = String.Join(Environment.NewLine, backupContent.ToArray());
                        lst.Add(bkpSet, bkpContent);
                    }
                }
            }
            catch { }
            return lst;
        }

        /// <summary>
        /// Maps each set to a JSON array of its paths with size and count set to scanning; an empty
        /// set maps to an empty string, not "[]".
        /// </summary>
        private Dictionary<string, string> GetBackupsetContents(string username, List<string> bkpSets)
        {
            Dictionary<string, string> jsonBackupSetContents = new Dictionary<string, string>();
            foreach (var bkpSet in bkpSets)
            {
                List<string> backupContent = new List<string>();
                objUtil.ReadBackupSetContent(bkpSet, username, ref backupContent);
                var arrBkpSetSize = backupContent.Select(x => new BackupsetStats { path = x, size = SCANNING_TXT, count = SCANNING_TXT });
                string content = arrBkpSetSize.Count() > 0 ? JsonConvert.SerializeObject(arrBkpSetSize) : string.Empty;
                jsonBackupSetContents.Add(bkpSet, content);
            }
            return jsonBackupSetContents;
        }

        /// <summary>
        /// Returns the names ReadXMLBackupsetWithProfile gives for 0 when the bkpnames flag is "1"
        /// or the update is forced, clearing the flag. Websocket profiles get a JSON array of
        /// bkpsetname objects and the others one XML item per line; the result is an empty string
        /// when there are no names.
        /// </summary>
        private string GetBkpsetnames(string username, string profilename, bool forceupdate, bool Iswebsock)
        {
            string msg = string.Empty;
            List<string> lstString = new List<string>();
            string data = string.Empty;
            List<IDictionary<string, string>> datalst = new List<IDictionary<string, string>>();
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "bkpnames", ref msg);
                if (msg == "1" | forceupdate)
                {
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "bkpnames", string.Empty);
                    // The profile name goes through Util.StripSpecialChars before the lookup, as
                    // in GetBackupsetData.
                    objUtil.ReadXMLBackupsetWithProfile(username, ref lstString, 0, Util.StripSpecialChars(profilename));
                    if (lstString.Count() > 0)
                    {
                        foreach (var d in lstString)
                        {
                            if (Iswebsock)
                            {
                                IDictionary<string, string> temp = new Dictionary<string, string>();
                                temp.Add("bkpsetname", d);
                                datalst.Add(temp);
                            }
                            else
                                data = data + "<item bkpsetname=\"" + d + "\"/>" + Environment.NewLine;
                        }
                        if (Iswebsock)
                            data = JsonConvert.SerializeObject(datalst);

                    }
                }
            }
            catch { }
            return data;
        }

        /// <summary>
        /// Sends an error report on a separate thread when an email address is given, and always
        /// answers with success. Fields come from the JSON keys email, cno, tno and msg or the XML
        /// attributes of the same names.
        /// </summary>
        private string SendErrorReport(string username, string profilename, object content)
        {
            try
            {
                string email = string.Empty;
                string contactno = string.Empty;
                string ticketno = string.Empty;
                string msg = string.Empty;
                string subject = string.Empty;

                if (profileChannelList[profilename].IsWebsock)
                {
                    var data = RemoteUtil.ConvertFromJObject(content);
                    email = data["email"];
                    contactno = data["cno"];
                    ticketno = data["tno"];
                    msg = data["msg"];
                }
                else
                {
                    string data = (string)content;
                    email = Util.GetAttributeValue("email=\"", data);
                    contactno = Util.GetAttributeValue("cno=\"", data);
                    ticketno = Util.GetAttributeValue("tno=\"", data);
                    msg = Util.GetAttributeValue("msg=\"", data);
                }

                // A ticket number is trimmed and appended to the subject, so tno "123" gives the
                // IBACKUPIDRIVE text followed by " Windows error report [#123]".
                if (string.IsNullOrEmpty(ticketno))
                {
                    subject = IBACKUPIDRIVE + " Windows error report";
                }
                else
                {
                    subject = IBACKUPIDRIVE + " Windows error report [#" + ticketno.Trim() + "]";
                }

                if (!string.IsNullOrEmpty(email))
                {
                    // The reply does not wait for the report to be sent, and a failure on that
                    // thread does not change it.
                    new Thread(() => { objUtil.SendErrorReport(username, email, contactno, subject, msg); }).Start();
                }
            }
            catch { }

            return profileChannelList[profilename].IsWebsock ? "success" : "<item cmd=\"ok\"/>";
        }

        /// <summary>
        /// Builds one XML item with the local IP (only when one is found), the app version, bkploc
        /// from GetCompName, the drive from PortableDrive (empty when unset) and nxtsch. nxtsch is
        /// "Immediate" for an immediate backup, the next scheduled time otherwise, or "No Event".
        /// </summary>
        private string GetBackupsettings(string username, string profilename)
        {
            StringBuilder sbdata = new StringBuilder();
            string portableDrive = string.Empty;
            Util objutil = new Util(APPPATH, EXEPATH, profilename);
            try
            {
                sbdata.Append("<item ");
                if (!string.IsNullOrEmpty(Util.GetLocalIPAddress()))
                {
                    sbdata.Append("ip=\"" + Util.GetLocalIPAddress() + "\" ");
                }
                sbdata.Append("version=\"" + Util.GetAppVersion() + "\" ");
                sbdata.Append("bkploc=\"" + objUtil.GetCompName(username) + "\" ");
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableDrive", ref portableDrive);
                if (!string.IsNullOrEmpty(portableDrive))
                {
                    sbdata.Append("drive=\"" + portableDrive + "\" ");
                }
                else
                {
                    sbdata.Append("drive=\"" + string.Empty + "\" ");
                }
                bool isImmediateBackup = false;
                // The profile-specific Util supplies the scheduler data, while the other fields
                // come from the shared one.
                var nxt_schtime = objutil.GetImmediateSchedulerData(username, ref isImmediateBackup);
                if (nxt_schtime != null)
                {
                    sbdata.Append("nxtsch=\"" + (isImmediateBackup ? "Immediate" : nxt_schtime.ToString()) + "\"/>");
                }
                else
                {
                    sbdata.Append("nxtsch=\"" + "No Event" + "\"/>");
                }
            }
            catch (Exception ex)
            {

            }
            return sbdata.ToString();
        }

        /// <summary>
        /// Returns stats for one backup set as a JArray, or null. The profilename parameter
        /// receives the set name from connectedchannel_JsonWebsocketContentRequested and is passed
        /// on to GetStatisticsFileName.
        /// </summary>
        private JArray GetJsonBackupsetDetails(WebsockRequest request, string profilename)
        {
            JArray temp = null;
            try
            {
                var bkpnames = objUtil.GetStatisticsFileName(request.username, profilename);
                string jsondata = string.Empty;
                if (bkpnames != null && bkpnames.Count > 0)
                {
                    foreach (var d in bkpnames)
                    {
                        // Only the first listed file that exists is used; the break below ends the
                        // search whatever it produced.
                        if(File.Exists(APPPATH + IBCOMMON + "\\" + request.username.Trim() + "\\" + d.Value))
                        {
                            if(d.Value.EndsWith("xml"))
                            {
                                XDocument doc = XDocument.Load(APPPATH + IBCOMMON + "\\" + request.username.Trim() + "\\" + d.Value);
                                var items = doc.Root.Elements("item").ToList();
                                if (items.Count() > 0)
                                {
                                    // XML statistics are paired with the .txt path list of the
                                    // same name, as in SendStats.
                                    var arrBkpSetSize = File.ReadAllLines(APPPATH + IBCOMMON + "\\" + request.username.Trim() + "\\" + d.Value.Replace("xml", "txt")).Select(x => AppendSizeAndCount(x, items)).ToArray();
                                    temp = arrBkpSetSize.Count() > 0 ? JArray.FromObject(arrBkpSetSize) : null;
                                }
                                else
                                    temp = null;
                            }
                            else
                            {
                                // Files other than XML are read as plain path lists with empty
                                // size and count.
                                var arrBkpSetSize = File.ReadAllLines(APPPATH + IBCOMMON + "\\" + request.username.Trim() + "\\" + d.Value).Select(x => new BackupsetStats { path = x, count = "", size = "" }).ToArray();
                                temp = arrBkpSetSize.Count() > 0 ? JArray.FromObject(arrBkpSetSize) : null;
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Exception occured in GetJsonBackupsetDetails, " + ex.Message);
            }
            return temp;
        }

        /// <summary>
        /// Returns the websocket status object when the status flag is set or the update is forced.
        /// dk is "0" when RemoteManage is "1" or empty and "1" otherwise; blc is RemoteLogout,
        /// defaulting to "0". XML profiles and unflagged calls get null.
        /// </summary>
        private JObject GetJsonstatusContent(string username, string profilename, bool forceupdate)
        {
            JObject jsondata = null;
            string rm = string.Empty, block = string.Empty;
            string accessStatus = string.Empty;
            Util objutil = new Util(APPPATH, EXEPATH, profilename);
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "status", ref accessStatus);
                if (!string.IsNullOrEmpty(accessStatus) | forceupdate)
                {
                    objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "RemoteManage", ref rm);
                    objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + username + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "RemoteLogout", ref block);
                    rm = (rm == "1" || string.IsNullOrEmpty(rm) ? "0" : "1");
                    block = string.IsNullOrEmpty(block) ? "0" : block;
                    if (profileChannelList[profilename].IsWebsock)
                    {
                        var temp = new Dictionary<string, string>();
                        temp.Add("dk", rm);
                        temp.Add("blc", block);
                        jsondata = JObject.FromObject(temp);
                    }
                    else
                    {
                        jsondata = null;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return jsondata;
        }

        /// <summary>
        /// JSON counterpart of GetLogContent, with the same flag handling and the last 30 days as a
        /// JSON array.
        /// </summary>
        private bool GetJsonLogContent(string username, string profilename, bool forceupdate, ref object logcontent)
        {
            string log_flag = string.Empty;
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "logdata", ref log_flag);
                if (log_flag == "1" | forceupdate)
                {
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "logdata", string.Empty);
                    LogviewProcess logview = new LogviewProcess(APPPATH, EXEPATH);
                    logcontent = logview.ReadLatestJsonLogs(username, 30);
                    return true;
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Returns the settings JObject when settingsdata is "1" or the update is forced, clearing
        /// the flag; otherwise null. Unlike the XML version, exclusion lists are not reformatted.
        /// </summary>
        private object GetJsonSettingsContent(string username, string profilename, bool forceupdate)
        {
            JObject jsondata = null;
            string setdata = string.Empty;
            try
            {
                objUtil.UpdateCDPBackwardCompatability(username);
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "settingsdata", ref setdata);
                if (setdata == "1" | forceupdate)
                {
                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "settingsdata", string.Empty);
                    SettingsReadWrite settings = new SettingsReadWrite(APPPATH, EXEPATH);
                    // UpdateCDPBackwardCompatability has already run above, so the JSON reflects
                    // the updated INI.
                    jsondata = settings.ConvertAllINIvalueToJson(username, profilename);
                }
            }
            catch (Exception ex)
            {

            }
            return jsondata;
        }

        /// <summary>
        /// Returns a JArray with one object per matching schedule line, each also carrying desknoti
        /// and misssch, both defaulting to "1". A forced call with no match gives an empty array
        /// and an unflagged call gives null. The schdata flag is read but not cleared here.
        /// </summary>
        private object GetJsonScheduleData(string username, string profilename, bool forceupdate)
        {
            string data = string.Empty;
            List<IDictionary<string, string>> Lstdata = new List<IDictionary<string, string>>();
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "schdata", ref data);
                if (data == "1" | forceupdate)
                {
                    string dbrProtSch = string.Empty;
                    objUtil.Read_File(APPPATH + @"\" + IBCOMMON + @"\", SCHDATAFILE, ref dbrProtSch);
                    // Same line splitting and uname/ProfileUser filter as GetScheduleData.
                    string[] schArr = dbrProtSch.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var sch in schArr)
                    {
                        if (Util.GetAttributeValue("uname=\"", sch).ToLowerInvariant() == username.ToLowerInvariant() && Util.GetAttributeValue("ProfileUser=\"", sch).ToLowerInvariant() == profilename.ToLowerInvariant())
                        {
                            IDictionary<string, string> output = new Dictionary<string, string>();
                            string missedbackup = string.Empty, desktopnotify = string.Empty;
                            objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "MISSEDBACKUP", ref missedbackup);
                            objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "desktopnotify", ref desktopnotify);
                            if (string.IsNullOrEmpty(missedbackup))
                            {
                                missedbackup = "1";
                            }
                            if (string.IsNullOrEmpty(desktopnotify))
                            {
                                desktopnotify = "1";
                            }
                            Util.LoadJsonSchedulerStructure(sch, ref output);
                            output.Add("desknoti", desktopnotify);
                            output.Add("misssch", missedbackup);
                            Lstdata.Add(output);
                        }
                    }
                    return JArray.FromObject(Lstdata);
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Error occured in GetJsonScheduleData, message : " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Also filters schedule lines by bksetname, compared exactly and case-sensitively, in
        /// addition to uname and ProfileUser.
        /// </summary>
        private JObject GetJsonScheduleDataByBkpsetname(string username, string profilename, bool forceupdate, string bkpsetname)
        {
            string data = string.Empty;
            List<IDictionary<string, string>> Lstdata = new List<IDictionary<string, string>>();
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "schdata", ref data);
                if (data == "1" | forceupdate)
                {
                    string dbrProtSch = string.Empty;
                    objUtil.Read_File(APPPATH + @"\" + IBCOMMON + @"\", SCHDATAFILE, ref dbrProtSch);
                    string[] schArr = dbrProtSch.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var sch in schArr)
                    {
                        if (Util.GetAttributeValue("bksetname=\"", sch) == bkpsetname && Util.GetAttributeValue("uname=\"", sch).ToLowerInvariant() == username.ToLowerInvariant() && Util.GetAttributeValue("ProfileUser=\"", sch).ToLowerInvariant() == profilename.ToLowerInvariant())
                        {
                            IDictionary<string, string> output = new Dictionary<string, string>();
                            string missedbackup = string.Empty, desktopnotify = string.Empty;
                            objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "MISSEDBACKUP", ref missedbackup);
                            objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "desktopnotify", ref desktopnotify);
                            if (string.IsNullOrEmpty(missedbackup))
                            {
                                missedbackup = "1";
                            }
                            if (string.IsNullOrEmpty(desktopnotify))
                            {
                                desktopnotify = "1";
                            }
                            Util.LoadJsonSchedulerStructure(sch, ref output);
                            output.Add("desknoti", desktopnotify);
                            output.Add("misssch", missedbackup);
                            Lstdata.Add(output);
                        }
                    }
                    return JObject.FromObject(Lstdata);
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Error occured in GetJsonScheduleData, message : " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Websocket version of GetBackupsetData. Set names that were flagged get placeholder
        /// stats. A forced call lists all sets, waits two seconds and uses real statistics only
        /// when there is one statistics file per set and every file yields items; each set then
        /// maps to its compressed JSON stats. Otherwise all sets fall back to scanning
        /// placeholders; for example, two sets with one stats file missing give placeholders for
        /// both.
        /// </summary>
        private Dictionary<string, string> GetJsonBackupsetData(string username, string profilename, bool forceupdate)
        {
            string bkpSetArr = string.Empty;
            Dictionary<string, string> lst = new Dictionary<string, string>();
            try
            {
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "backupset", ref bkpSetArr);
                if (!string.IsNullOrEmpty(bkpSetArr))
                {
                    // Same "<<" separated list as in GetBackupsetData.
                    var bkplist = bkpSetArr.Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries);
                    if (bkplist.Length > 0)
                        lst = GetBackupsetContents(username, bkplist.ToList());

                    objUtil.WriteUserProfile(APPPATH + IBCOMMON + "\\" + profilename + "\\", WEBMANAGEINI, IBACKUPIDRIVE, "backupset", string.Empty);
                }
                else if (forceupdate)
                {
                    List<string> lstString = new List<string>();
                    if (APPID != "4")
                    {
                        objUtil.ReadXMLBackupset(username, ref lstString, 0);
                        objUtil.ReadXMLBackupset(username, ref lstString, 8);
                    }
                    else
                    {
                        objUtil.ReadXMLBackupsetWithProfile(username, ref lstString, 0, Util.StripSpecialChars(profilename));
                        objUtil.ReadXMLBackupsetWithProfile(username, ref lstString, 8, Util.StripSpecialChars(profilename));
                    }
                    // Waits two seconds before the statistics files are listed.
                    Thread.Sleep(2000);
                    var bkpNamesToFileNames = objUtil.GetStatisticsFileNames(username);
                    string compressedStats = string.Empty;
                    // Statistics are used only as a complete set: the counts must match here, and
                    // the check after the loop discards a partial result.
                    if (bkpNamesToFileNames != null && bkpNamesToFileNames.Count == lstString.Count)
                    {
                        foreach(var item in bkpNamesToFileNames)
                        {
                            if(File.Exists(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\" + item.Value))
                            {
                                XDocument doc = XDocument.Load(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\" + item.Value);
                                var items = doc.Root.Elements("item").ToList();
                                if (items.Count() > 0)
                                {
                                    var arrBkpSetSize = File.ReadAllLines(APPPATH + IBCOMMON + "\\" + username.Trim() + "\\" + item.Value.Replace("xml", "txt")).Select(x => AppendSizeAndCount(x, items)).ToArray();
                                    compressedStats = JsonConvert.SerializeObject(arrBkpSetSize);
                                    // Keys come from the statistics-file mapping, and the values
                                    // are compressed, unlike the plain JSON placeholders.
                                    lst.Add(item.Key, Util.CompressString(compressedStats));
                                }
                            }    
                        }
                        if (lst.Count < lstString.Count)
                        {
                            lst.Clear();
                            lst = GetBackupsetContents(username, lstString);
                        }
                    }
                    else
                        lst = GetBackupsetContents(username, lstString);
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Exception in GetBackupsetData \n" + ex.Message + "\n" + ex.StackTrace);
            }
            return lst;
        }

        private Dictionary<string, JObject> GetJsonBackupsetContents(string username, List<string> bkpSets)
        {
            Dictionary<string, JObject> jsonBackupSetContents = new Dictionary<string, JObject>();
            foreach (var bkpSet in bkpSets)
            {
                List<string> backupContent = new List<string>();
                objUtil.ReadBackupSetContent(bkpSet, username, ref backupContent);
                var arrBkpSetSize = backupContent.Select(x => new BackupsetStats { path = x });
                jsonBackupSetContents.Add(bkpSet, JObject.FromObject(arrBkpSetSize));
            }
            return jsonBackupSetContents;
        }

        /// <summary>
        /// JSON form of GetBackupsettings with the keys ip, version, bkploc, drive and nxtsch; on
        /// an exception the keys gathered so far are returned.
        /// </summary>
        private JObject GetJsonBackupsettings(string username, string profilename)
        {
            string portableDrive = string.Empty;
            Util objutil = new Util(APPPATH, EXEPATH, profilename);
            IDictionary<string, string> data = new Dictionary<string, string>();
            try
            {

                if (!string.IsNullOrEmpty(Util.GetLocalIPAddress()))
                {
                    data.Add("ip", Util.GetLocalIPAddress());
                }
                data.Add("version", Util.GetAppVersion());
                data.Add("bkploc", objUtil.GetCompName(username));
                objUtil.ReadUserProfile(APPPATH + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "PortableDrive", ref portableDrive);
                if (!string.IsNullOrEmpty(portableDrive))
                {
                    data.Add("drive", portableDrive);
                }
                else
                {
                    data.Add("drive", string.Empty);
                }
                bool isImmediateBackup = false;
                var nxt_schtime = objutil.GetImmediateSchedulerData(username, ref isImmediateBackup);
                if (nxt_schtime != null)
                {
                    data.Add("nxtsch", (isImmediateBackup ? "Immediate" : nxt_schtime.ToString()));
                }
                else
                {
                    data.Add("nxtsch", "No Event");
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Exception occured in GetJsonBackupsettings, message : " + ex.Message);
            }
            return JObject.FromObject(data);
        }
        #endregion
        #region Connected Channels and masterpropagation channel
        /// <summary>
        /// Creates and registers the connected channels for a profile under lockobj. Returns null
        /// when the profile is already registered or construction throws. A RemoteManage value of
        /// "0" creates the channels disabled; any other value, including empty, creates them
        /// enabled.
        /// </summary>
        private ConnectedChannels StartChannelsforProfile(ChannelParams channelparams, bool forceenable)
        {
            string rmstatus = string.Empty;
            try
            {
                Util objutil = new Util(APPPATH, EXEPATH, channelparams.ProfileName);
                lock (lockobj)
                {
                    if (profileChannelList.Keys.Contains(channelparams.ProfileName))
                    {
                        return null;
                    }
                    // RemoteManage is read from the user's server INI with the trimmed username.
                    objutil.ReadUserProfile(APPPATH + IBCOMMON + "\\" + channelparams.Username.Trim() + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "RemoteManage", ref rmstatus);
                    ConnectedChannels connectedChannel = new ConnectedChannels(channelparams, rmstatus == "0" ? false : true);
                    if (connectedChannel != null)
                    {
                        // The profile is added before the stored data is applied, because
                        // UpdatefromPropagationChannel on the websocket path looks the profile up
                        // in this dictionary.
                        profileChannelList.Add(channelparams.ProfileName, connectedChannel);
                        connectedChannel.DataReceived += connectedchannel_DataReceived;
                        connectedChannel.WebsockRequestReceived += connectedchannel_WebsockRequestReceived;
                        connectedChannel.UpdateServerRequest += connectedchannel_UpdateServerRequest;
                        connectedChannel.BrowserCollectionChanged += connectedchannel_BrowserCollectionChanged;
                        connectedChannel.AdoptMachineReceived += NewChannel_AdoptMachineReceived;
                        connectedChannel.WebsocketJsonRequestReceived += connectedchannel_JsonWebsocketContentRequested;
                        connectedChannel.WebsockPolicyPropagationDataReceived += connectedchannel_WebsockPolicyPropagationDataReceived;
                        connectedChannel.ForceEnable = forceenable;
                        // With the events hooked, stored propagation data is applied; then the
                        // channel is asked to update persistent storage for all channel types.
                        UpdatefromPropagationChannel(channelparams.Username, channelparams.ProfileName, connectedChannel);
                        connectedChannel.UpdatePersistentStorage(true, ChannelType.all);
                    }
                    return connectedChannel;
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("StartChannelsforProfile: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Stops both the connected and the master channels when adoption moves this profile. They
        /// stay stopped until Start or LoginChanged runs for the profile.
        /// </summary>
        private void NewChannel_AdoptMachineReceived(string username, string profilename)
        {
            try
            {
                RemoteLog.Write_Trace("Channels are stopped due to adoption. " + username + " ::: " + profilename);
                Stop(profilename);
                StopMasterPropChannel(profilename);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("NewChannel_AdoptMachineReceived: " + ex.Message);
            }
        }

        /// <summary>
        /// Applies stored propagation data for a newly started or refreshed channel. XML channels
        /// read their propagation channel and hand the text to RequestProcess. Websocket channels
        /// read all database tables with IsPropData true. A null channel throws into the empty
        /// catch.
        /// </summary>
        private void UpdatefromPropagationChannel(string username, string profilename, ConnectedChannels channel)
        {
            string channelData = string.Empty;
            try
            {
                if (!channel.IsWebsock)
                {
                    // Empty stored text is skipped.
                    channelData = channel.ReadPropagationChannel();
                    if (!string.IsNullOrEmpty(channelData))
                    {
                        RequestProcess requestProcess = new RequestProcess(APPPATH, EXEPATH, channel.IsWebsock);
                        requestProcess.ParasePropagationData(username, channelData, false);
                    }
                }
                else
                {
                    // Empty old-profile and machine-id arguments make the database read target
                    // this profile's own data.
                    GetMachineWebsockDataFromJsonDB(username, profilename, string.Empty, string.Empty, true);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Applies the master channel's current data once through a new RequestProcess; empty data
        /// is ignored and failures are swallowed.
        /// </summary>
        private void UpdatefromMasterPropagationChannel(string username, MasterPropagationChannel masterpropchannel)
        {
            string data = string.Empty;
            try
            {
                data = masterpropchannel.ReadMasterPropagationChannel();
                if (!string.IsNullOrEmpty(data))
                {
                    RequestProcess requestProcess = new RequestProcess(APPPATH, EXEPATH, false);
                    requestProcess.ParaseMasterPropagationData(username, data, false);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Producer side of the send queue, callable from any thread. Progress items pass only when
        /// at least 5 seconds have elapsed since the last queued one; items at 0 s, 3 s and 5.2 s
        /// queue the first and the third. Every call signals the loop, even when a progress item
        /// was dropped.
        /// </summary>
        public void SendData(SendDataDetails data)
        {
            try
            {
                if (data.isProgress)
                {
                    // lastprogressTime is updated only when a progress item is queued, so dropped
                    // items do not extend the wait.
                    if (DateTime.Now.Subtract(lastprogressTime).TotalSeconds >= 5.0)
                    {
                        lock (SendataQueue) SendataQueue.Enqueue(data);
                        lastprogressTime = DateTime.Now;
                    }
                }
                else
                {
                    lock (SendataQueue) SendataQueue.Enqueue(data);
                }
                // Signals after the item is queued, so the loop finds it on waking.
                SendDataProcessStartSignal.Set();
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Failed to send data : " + ex.Message);
            }
        }

        /// <summary>
        /// Consumer loop started by the constructor on a task; it never exits. Items leave in FIFO
        /// order, 100 ms apart, to the channel registered under their profile name, and items for
        /// unknown profiles are logged and discarded. When the queue is empty the loop waits for
        /// the signal. Because it checks Count again after every wake-up, several Set calls that
        /// merge into one signal still drain all items.
        /// </summary>
        private void SendData()
        {
            try
            {
                while (true)
                {
                    try
                    {
                        // A failed send is logged by the inner catch and the loop carries on with
                        // the next item.
                        if (SendataQueue.Count > 0)
                        {
                            SendDataDetails data;
                            lock (SendataQueue) data = SendataQueue.Dequeue();
                            if (profileChannelList.ContainsKey(data.profilename))
                                profileChannelList[data.profilename].SendData(data);
                            else
                                RemoteLog.Write_Trace("Profile name missing : " + data.profilename);

                            // Waits 100 ms between consecutive sends.
                            Thread.Sleep(100);
                        }
                        else
                        {
                            // AutoResetEvent lets exactly one wait through per Set and then
                            // resets.
                            SendDataProcessStartSignal.WaitOne();
                        }
                    }
                    catch (Exception ex)
                    {
                        RemoteLog.Write_Trace("Failed to send data : " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("Failed to send data : " + ex.Message);
            }
        }

        /// <summary>
        /// Policy data pushed over a websocket is applied as propagated data, so set names and
        /// profile fields are kept as sent.
        /// </summary>
        private void connectedchannel_WebsockPolicyPropagationDataReceived(string username, string profilename, object content)
        {
                try
                {
                    ParseJsonMachinePropData(username, profilename, content, true);
                }
                catch (Exception ex)
                {
                    RemoteLog.Write_Trace("connectedchannel_WebsockPolicyPropagationDataReceived: " + ex.Message);
                }
        }

        /// <summary>
        /// Reads every stored table for the profile, or for an old profile and machine id during
        /// adoption, and applies it through ParseJsonMachinePropData. A null or non-JObject result
        /// is logged and nothing is applied. The profile must be in profileChannelList.
        /// </summary>
        private void GetMachineWebsockDataFromJsonDB(string username, string profilename, string OldMachineProfile, string OldMacID, bool IsPropData)
        {
            try
            {
                object dbResult = profileChannelList[profilename].WebsockDBReadAllTables(OldMachineProfile, OldMacID, IsPropData);

                if (dbResult == null)
                {
                    RemoteLog.Write_Trace("GetOldMachineWebsockDataFromJsonDB is empty ::" + OldMachineProfile + "::" + OldMacID);
                    return;
                }
                else if (!(dbResult is JObject))
                {
                    RemoteLog.Write_Trace("GetOldMachineWebsockDataFromJsonDB val is + " + dbResult.ToString() + "::" + OldMachineProfile + "::" + OldMacID);
                    return;
                }
                ParseJsonMachinePropData(username, profilename, dbResult, IsPropData);
            }
            catch(Exception ex)
            {
                RemoteLog.Write_Trace("GetOldMachineWebsockDataFromJsonDB: " + ex.Message);
            }
        }

        /// <summary>
        /// Applies stored JSON tables by key: backupset, scheduler, settings and config, compared
        /// ignoring case. With IsPropData false (adoption), set names are renamed to this profile's
        /// Default or Local set and merged with the existing content; with true they are passed on
        /// as sent. Backup sets are applied one at a time on this thread, while scheduler, settings
        /// and config updates are started on tasks.
        /// </summary>
        private void ParseJsonMachinePropData(string username, string profilename, object content, bool IsPropData)
        {
            try
            {
                // Unknown keys are ignored.
                foreach (KeyValuePair<string, JToken> item in ((JObject)content))
                {
                    if (item.Key.ToLowerInvariant() == "backupset")
                    {
                        foreach (var val in (item.Value as JArray))
                        {
                            try
                            {
                                List<string> defaultContent = new List<string>();
                                WebManageDataDetails webDetails = new WebManageDataDetails();
                                webDetails.Username = username;
                                webDetails.ProfileName = profilename;
                                webDetails.DataType = ChannelType.backupset;

                                if (!IsPropData)
                                {
                                    RemoteLog.Write_Trace(("Transferring bkpset channel : ") + val["bkpsetname"] + ", data : " + val["bkpcontent"]);
                                    try
                                    {
                                        // The old set is mapped by prefix: a name starting with
                                        // "default" in any case targets "Default BackupSet_" +
                                        // profile, and anything else targets "LocalBackupSet_" +
                                        // profile. The current entries are loaded so the old paths
                                        // are merged into them.
                                        webDetails.Data = (val["bkpsetname"].ToString().ToLowerInvariant().StartsWith("default") ? "Default BackupSet_" : "LocalBackupSet_") + profilename;
                                        objUtil.GetBackupSetContent(webDetails.Data, username, ref defaultContent);
                                        // bkpcontent holds serialized BackupsetStats; only the
                                        // path of each entry is kept.
                                        var writeContent = JsonConvert.DeserializeObject<BackupsetStats[]>(JArray.Parse(val["bkpcontent"].ToString()).ToString()).Select(x=>x.path).ToList();

                                        RemoteLog.Write_Trace("[BEFORE-BKPSETPARSING] : " + String.Join(Environment.NewLine, writeContent));
                                        defaultContent.AddRange(writeContent);
                                        // Duplicates are removed ignoring case, and the current
                                        // machine's spelling is kept.
                                        defaultContent = defaultContent.Distinct(StringComparer.InvariantCultureIgnoreCase).ToList();
                                        RemoteLog.Write_Trace("[AFTER-BKPSETPARSING] : " + String.Join(Environment.NewLine, defaultContent));
                                        
                                        // ConvertToJson gives null when both lists are empty.
                                        webDetails.content = ConvertToJson(defaultContent);
                                    }
                                    catch(Exception ex)
                                    {
                                        RemoteLog.Write_Trace("ParseJsonMachinePropData bkpset: " + ex.Message);
                                        // A malformed item is logged and skipped, and the
                                        // remaining sets are still applied.
                                        continue;
                                    }
                                }
                                else
                                {
                                    // Propagated sets whose names end in "_mac" or "_linux" are
                                    // skipped; the others are passed on as a one-element JArray
                                    // holding the item.
                                    if (val["bkpsetname"].ToString().ToLowerInvariant().EndsWith("_mac") || val["bkpsetname"].ToString().ToLowerInvariant().EndsWith("_linux"))
                                    {
                                        continue;
                                    }
                                    RemoteLog.Write_Trace(("Transferring bkpset channel : ") + val["bkpsetname"] + ", data : " + val["bkpcontent"]);
                                    
                                    webDetails.Data = val["bkpsetname"].ToString();
                                    webDetails.content = new JArray(val);
                                }
                                webDetails.IsPropData = IsPropData;
                                connectedchannel_DataReceived(webDetails);
                            }
                            catch (Exception ex)
                            {
                                RemoteLog.Write_Trace("Backupset in ParseJsonMachinePropData" + val.ToString() + ex.Message);
                                continue;
                            }
                        }
                    }
                    else if (item.Key.ToLowerInvariant() == "scheduler")
                    {
                        // All schedule objects are collected into one array and applied in a
                        // single update.
                        JArray scheduledata = new JArray();
                        foreach (JObject val in (item.Value as JArray))
                        {
                            RemoteLog.Write_Trace("Transferring sch channel : " + val.ToString());
                            JObject updatedschedule;
                            if (!IsPropData)
                            {
                                // Adoption edits the scheduler objects in place, pointing
                                // bksetname at this profile's Default or Local set and profileuser
                                // at the profile.
                                updatedschedule = val;
                                updatedschedule["bksetname"] = string.Concat(updatedschedule["bksetname"].ToString().ToLowerInvariant().StartsWith("default") ? 
                                                               "Default BackupSet_" : "LocalBackupSet_", profilename);
                                updatedschedule["profileuser"] = profilename;
                            }
                            else
                            {
                                updatedschedule = val;
                            }
                            scheduledata.Add(updatedschedule);
                        }
                        WebManageDataDetails webDetails = new WebManageDataDetails();
                        webDetails.Username = username;
                        webDetails.ProfileName = profilename;
                        webDetails.DataType = ChannelType.scheduler;
                        webDetails.content = scheduledata;
                        webDetails.IsPropData = IsPropData;
                        // Runs on a task, so the scheduler update may finish after the method
                        // returns and in any order relative to settings and config.
                        Task.Factory.StartNew(() =>
                        {
                            connectedchannel_DataReceived(webDetails);
                        });
                    }
                    else if (item.Key.ToLowerInvariant() == "settings")
                    {
                        WebManageDataDetails webDetails = new WebManageDataDetails();
                        webDetails.Username = username;
                        webDetails.ProfileName = profilename;
                        webDetails.DataType = ChannelType.settings;
                        webDetails.IsPropData = IsPropData;
                        if (IsPropData)
                        {
                            // Propagated settings are passed as the whole array in one update;
                            // adoption sends each non-empty object separately.
                            webDetails.content = item.Value as JArray;
                            Task.Factory.StartNew(() =>
                            {
                                connectedchannel_DataReceived(webDetails);
                            });
                        }
                        else
                        {
                            foreach (JObject val in (item.Value as JArray))
                            {
                                RemoteLog.Write_Trace("Transferring settings channel: " + val.ToString());
                                string machinename = objUtil.GetCompName(username);
                                if (val.Count > 0)
                                {
                                    webDetails.content = val;
                                    Task.Factory.StartNew(() =>
                                    {
                                        connectedchannel_DataReceived(webDetails);
                                    });
                                }
                            }
                        }
                    }
                    else if (item.Key.ToLowerInvariant() == "config")
                    {
                        WebManageDataDetails webDetails = new WebManageDataDetails();
                        webDetails.Username = username;
                        webDetails.ProfileName = profilename;
                        webDetails.DataType = ChannelType.archivecleanup;
                        webDetails.IsPropData = IsPropData;
                        // Propagated config is sent three times with the same array: as archive
                        // cleanup, as lock info and as startstop data. The startstop copy reaches
                        // the status parser because propagated data carries no cmd.
                        if (IsPropData)
                        {
                            webDetails.content = item.Value as JArray;
                            Task.Factory.StartNew(() =>
                            {
                                connectedchannel_DataReceived(webDetails);
                            });

                            WebManageDataDetails lockwebDetails = new WebManageDataDetails();
                            lockwebDetails.Username = username;
                            lockwebDetails.ProfileName = profilename;
                            lockwebDetails.DataType = ChannelType.lockinfo;
                            lockwebDetails.IsPropData = IsPropData;
                            lockwebDetails.content = item.Value as JArray;
                            Task.Factory.StartNew(() => {
                                connectedchannel_DataReceived(lockwebDetails);
                            });

                            WebManageDataDetails installDetails = new WebManageDataDetails();
                            installDetails.Username = username;
                            installDetails.ProfileName = profilename;
                            installDetails.DataType = ChannelType.startstop;
                            installDetails.IsPropData = IsPropData;
                            installDetails.content = item.Value as JArray;
                            Task.Factory.StartNew(() => {
                                connectedchannel_DataReceived(installDetails);
                            });
                        }
                        else
                        {
                            // During adoption each config object is dispatched as its own
                            // archive-cleanup update.
                            foreach (JObject val in (item.Value as JArray))
                            {
                                RemoteLog.Write_Trace("Transferring config channel: " + val.ToString());
                                webDetails.content = val;
                                Task.Factory.StartNew(() =>
                                {
                                    connectedchannel_DataReceived(webDetails);
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("ParseJsonMachinePropData: " + ex.Message);
            }
        }

        /// <summary>
        /// Wraps paths as BackupsetStats with only path set; an empty list yields null rather than
        /// an empty array.
        /// </summary>
        private JArray ConvertToJson(List<string> bkpsetcontent)
        {
            try
            {
                List<BackupsetStats> data = bkpsetcontent.Select(x => new BackupsetStats { path = x }).ToList();
                return data.Count() > 0 ? JArray.FromObject(data) : null;
            }
            catch(Exception ex)
            {
                RemoteLog.Write_Trace("Exception occured in ConvertToJson, message " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Answers JSON requests from websocket channels with a pair of the channel type to reply
        /// on and the payload. Data requests are answered on their data channel, for example
        /// getscheduler on scheduler and getdefaultbkpset on defaultbackupset, with forceupdate
        /// true so flags do not hold back the reply. Unknown types and failures return the default
        /// pair, whose value is null.
        /// </summary>
        private KeyValuePair<ChannelType, object> connectedchannel_JsonWebsocketContentRequested(WebsockRequest requestcontent)
        {
            KeyValuePair<ChannelType, object> response = new KeyValuePair<ChannelType, object>();
            try
            {
                // The request's JSON is converted once into key and value pairs that the cases
                // below index by name.
                var arrJsonRequest = RemoteUtil.ConvertFromJObject(requestcontent.JObjectContent);
                LogviewProcess logview = new LogviewProcess(APPPATH, EXEPATH);
                switch (requestcontent.channeltype)
                {
                    case ChannelType.treeview:
                        // A treeview request without a name gets the default pair.
                        if (!string.IsNullOrEmpty(arrJsonRequest["name"]))
                        {
                            response = new KeyValuePair<ChannelType, object>(ChannelType.treeview, TreeviewProcess.GetChildren(arrJsonRequest["name"], requestcontent.profilename));
                        }
                        break;
                    case ChannelType.restore:
                    // All restore-related request types share RestoreProcess, which receives the
                    // whole request.
                    case ChannelType.getstatus:
                    case ChannelType.csgetfilter:
                    case ChannelType.getadvfilter:
                    case ChannelType.validatecs:
                        RestoreProcess restore = new RestoreProcess(APPPATH, EXEPATH);
                        response = new KeyValuePair<ChannelType, object>(requestcontent.channeltype, restore.ProcessJsonRestoreRequest(requestcontent));
                        break;
                    case ChannelType.info:
                        // The setting value is passed to GetJsonBackupsettings as its username
                        // argument.
                        string setting = arrJsonRequest["setting"].ToString();
                        if (!string.IsNullOrEmpty(setting))
                        {
                            response = new KeyValuePair<ChannelType, object>(requestcontent.channeltype, GetJsonBackupsettings(setting, requestcontent.profilename));
                        }
                        break;
                    case ChannelType.getdefaultbkpset:
                        // Without a name the profile's default set is used, for example "Default
                        // BackupSet_PC1"; the name is passed on to GetJsonBackupsetDetails.
                        string name = string.Empty;
                        if (!string.IsNullOrEmpty(arrJsonRequest["name"]))
                            name = arrJsonRequest["name"];
                        else
                            name = "Default BackupSet_" + requestcontent.profilename;
                        response = new KeyValuePair<ChannelType, object>(ChannelType.defaultbackupset, GetJsonBackupsetDetails(requestcontent, name));
                        break;
                    case ChannelType.getlocalbkpset:
                        string name1 = string.Empty;
                        if (!string.IsNullOrEmpty(arrJsonRequest["name"]))
                            name1 = arrJsonRequest["name"];
                        else
                            name1 = "LocalBackupSet_" + requestcontent.profilename;
                        response = new KeyValuePair<ChannelType, object>(ChannelType.localbackupset, GetJsonBackupsetDetails(requestcontent, name1));
                        break;
                    case ChannelType.getarchivecleanup:
                        // Archive cleanup is read with forceupdate true; the websocket flag
                        // decides between the JObject and the XML form.
                        response = new KeyValuePair<ChannelType, object>(ChannelType.archivecleanup, GetArchiveCleanupContent(requestcontent.username, requestcontent.profilename, true, profileChannelList[requestcontent.profilename].IsWebsock));
                        break;
                    case ChannelType.getscheduler:
                        response = new KeyValuePair<ChannelType, object>(ChannelType.scheduler, GetJsonScheduleData(requestcontent.username, requestcontent.profilename, true));
                        break;
                    case ChannelType.getsettings:
                        response = new KeyValuePair<ChannelType, object>(ChannelType.settings, GetJsonSettingsContent(requestcontent.username, requestcontent.profilename, true));
                        break;
                    case ChannelType.getlog:
                        object content = null;
                        // The flag result is ignored; the content is always loaded because
                        // forceupdate is true.
                        GetJsonLogContent(requestcontent.username, requestcontent.profilename, true, ref content);
                        response = new KeyValuePair<ChannelType, object>(ChannelType.log, content);
                        break;
                    case ChannelType.logdetail:
                        // Log detail and log delete requests receive the request's JSON as it
                        // arrived.
                        string data = logview.ReadJsonLogfile(requestcontent.JObjectContent, requestcontent.profilename);
                        response = new KeyValuePair<ChannelType, object>(ChannelType.logdetail, data);
                        break;
                    case ChannelType.logdelete:
                        string logdata = logview.LogJsonDelete(requestcontent.profilename, requestcontent.JObjectContent);
                        response = new KeyValuePair<ChannelType, object>(ChannelType.logdelete, logdata);
                        break;
                    case ChannelType.errorreport:
                        response = new KeyValuePair<ChannelType, object>(ChannelType.errorreport, SendErrorReport(requestcontent.username, requestcontent.profilename, requestcontent.JObjectContent));
                        break;
                    case ChannelType.setdrive:
                        var temp = RemoteUtil.ConvertFromJObject(requestcontent.JObjectContent);
                        response = new KeyValuePair<ChannelType, object>(ChannelType.setdrive, SetLocalBackupDrive(requestcontent.username, requestcontent.profilename, temp["drive"]));
                        break;
                    case ChannelType.bkplocsize:
                        response = new KeyValuePair<ChannelType, object>(ChannelType.bkplocsize, GetLocalBackupSize(requestcontent.username, requestcontent.profilename));
                        break;
                    case ChannelType.systime:
                        // The current local time is returned as a DateTime object, and formatting
                        // is left to the channel.
                        response = new KeyValuePair<ChannelType, object>(ChannelType.systime, DateTime.Now);
                        break;
                }
            }
            catch(Exception ex)
            {
                RemoteLog.Write_Trace("Error occured in connectedchannel_WebsocketRequestReceived, message : " + ex.Message);
            }
            return response;
        }
        #endregion
    }
}
