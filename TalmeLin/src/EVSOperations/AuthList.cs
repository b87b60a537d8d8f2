/*
 * Lists the contents of one folder (remote, trash, snapshot or local backup) into a tree view.
 * GetAuthlistData picks a command-line tool or a REST call, and both report each listed entry as
 * an XML line to one shared handler. That handler parses each line into a folder or file entry and
 * buffers it in two lists. When the listing finishes, or every 5000 entries, the buffers are
 * sorted and handed to the expanded TreeList node on the UI thread, then emptied. GetAuthlistData
 * must run on the UI thread, because it captures the SynchronizationContext that later pushes
 * results there.
 */
using Aga.Controls.Tree;
using Client.ClientEVSOperations;
using Client.Utility;
using IDComponent;
using IDComponent.AppResource;
using IDComponent.Connect;
using IDComponent.Utility;
using TalmeLin.ViewModelServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using static TalmeLin.EVSOperations.AuthList;

namespace TalmeLin.EVSOperations
{
    internal class AuthList
    {
        /// <summary>
        /// Built in the constructor from the current user's paths and profile; used for profile
        /// reads, temp file names, the proxy flag and trace logging.
        /// </summary>
        Util objUtil;

        string AppPath = string.Empty;
        string ExePath = string.Empty;
        string ProfileName = string.Empty;
        string IBWINSERVERINI = string.Empty;
        string IBWINIDRIVEINI = string.Empty;
        string IBACKUPIDRIVE = string.Empty;
        string IBCOMMON = string.Empty;
        /// <summary>
        /// Folder being listed, set by GetAuthlistData; every child's FullPath is built as this
        /// prefix plus the child's name, so folders get a trailing "/" to serve as the next prefix.
        /// </summary>
        string parentPath = string.Empty;

        /// <summary>
        /// Folder and file buffers filled by the output handler; after AddTreeItemstoTree the
        /// folder list also holds the sorted files appended behind the folders.
        /// </summary>
        List<TreeDetails> lstfolderitems;
        public List<TreeDetails> lstfileitems;
        /// <summary>
        /// Entries parsed since the last flush; it returns to zero only when it reaches 5000.
        /// </summary>
        int itemCount;

        /// <summary>
        /// Job description for the command-line run; the output handler also passes it to the XML
        /// parser with OpType "authlist".
        /// </summary>
        GlobalOperation m_GlobalOp;

        ComboBoxItemDeviceID deviceID;
        TreeList _treeList;
        /// <summary>
        /// Node whose children are set from the listing results.
        /// </summary>
        TreeNode ExpandedNode;

        public event AuthlistCompletedHandler AuthlistCompleted;
        public delegate void AuthlistCompletedHandler();

        /// <summary>
        /// Captured in GetAuthlistData and used with Send to run tree updates on that thread; if it
        /// was captured as null, Send throws and AddTreeItemstoTree only traces the error.
        /// </summary>
        SynchronizationContext uiContext;

        AuthListType authListType;
        public Dictionary<string, string> lst_SyncUnsel;
        /// <summary>
        /// Set to true only on the REST path, where the output handler converts modification times
        /// from Pacific time to local time.
        /// </summary>
        bool IsDateConvertionRequired = true;
        /// <summary>
        /// Must be set before a snapshot listing on a dedup server, since its StartDate and EndDate
        /// go into the query.
        /// </summary>
        public EVSSnapshot snapShotDetails;
        public event TreeClearEvent TreeClearEventRaise;
        public delegate void TreeClearEvent();

        HttpConnect httpConnect;
        /// <summary>
        /// Its token is handed to each REST request; ClearAll cancels it and swaps in a new source
        /// for the next request.
        /// </summary>
        CancellationTokenSource tokenSource = new CancellationTokenSource();
        /// <summary>
        /// Holds only the REST task; the command-line path keeps its task in a local variable of
        /// the same name.
        /// </summary>
        Task<bool> authlistTask;

        public AuthList(ComboBoxItemDeviceID deviceID, TreeList treeList, TreeNode treeNode)
        {
            AppPath = Utility.CurrentUserData.AppPath;
            ExePath = Utility.CurrentUserData.ExePath;
            ProfileName = Utility.CurrentUserData.ProfileName;

            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBACKUPIDRIVE = ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
            // Literal folder name under AppPath where the profile INI files are read.
            IBCOMMON = "IBCOMMON";

            objUtil = new Util(AppPath, ExePath, ProfileName);
                     
            lstfileitems = new List<TreeDetails>();
            lstfolderitems = new List<TreeDetails>();
            m_GlobalOp = new GlobalOperation();

            this.deviceID = deviceID;
            this.ExpandedNode = treeNode;

            this._treeList = treeList;

            this.lst_SyncUnsel = new Dictionary<string, string>();
        }

        /// <summary>
        /// Cancels the current token when the REST task is Running or RanToCompletion, then
        /// replaces the source so the next listing starts uncancelled. Any other status leaves it
        /// alone, and it returns at once if no REST listing has started.
        /// </summary>
        public void ClearAll()
        {
            try
            {
                if (authlistTask == null)
                    return;

                if(authlistTask.Status.Equals(TaskStatus.Running))
                {
                    tokenSource.Cancel();
                    tokenSource = new CancellationTokenSource();
                }

                if (authlistTask.Status.Equals(TaskStatus.RanToCompletion))
                {
                    tokenSource.Cancel();
                    tokenSource = new CancellationTokenSource();
                }    
            }
            catch(Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.ClearAll: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Contains no await, so it runs synchronously to the point where a background task starts.
        /// Callers learn of the result only through AuthlistCompleted.
        /// </summary>
        public async void GetAuthlistData(AuthListType authListType, string sourcepath)
        {
            this.authListType = authListType;
            string outprefValue = string.Empty;
            try
            {
                // Captured here, so this call has to come from the UI thread for the later tree
                // updates to land there.
                uiContext = SynchronizationContext.Current;

                parentPath = sourcepath;

                objUtil.ReadUserProfile(AppPath + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "UseCLU", ref outprefValue);
                // A UseCLU value of "1" or a local-backup view selects the command-line tool,
                // whose times are used as reported. Any other value, including an empty one,
                // selects the REST call, whose times get converted.
                if (outprefValue == "1" || authListType == AuthListType.LocalTreeview)
                {
                    IsDateConvertionRequired = false;
                    GetAuthlistFromCLU(authListType);
                }
                else
                {
                    IsDateConvertionRequired = true;
                    GetAuthlistFromScriptCall(authListType);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.GetAuthlistData: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Builds the browse query, runs it on the thread pool, and lets HttpConnect raise
        /// AuthListOutputReceived for each entry line, which feeds the same handler as the
        /// command-line path.
        /// </summary>
        private void GetAuthlistFromScriptCall(AuthListType authListType)
        {
            httpConnect = new HttpConnect(AppPath, ExePath);

            // A new HttpConnect is created per call, so the handler is attached only to this
            // request's instance.
            httpConnect.AuthListOutputReceived += new HttpConnect.AuthListOutputHandler(m_threadExecute_AuthListOutputReceived);
            Util.UpdateModuleString(string.Empty);
            string outServerValue = string.Empty;
            string sUsername = Utility.CurrentUserData.Username.Trim();
            string sPassword = Utility.CurrentUserData.Password.Trim();
            try
            {
                // Reads the server host into outServerValue, which later becomes the REST target.
                objUtil.ReadServerProfile(AppPath + IBCOMMON + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "QUOTASERVER", Utility.CurrentUserData.Username.Trim(), Utility.CurrentUserData.Password.Trim(), ref outServerValue);

                string CGIPath = "/evs/browseFolder?";
                // Each value is URL-encoded so characters such as "&" or spaces in credentials or
                // paths don't break the query.
                string sParameter = sParameter = "uid=" + System.Web.HttpUtility.UrlEncode(sUsername.Trim()) + "&pwd=" + System.Web.HttpUtility.UrlEncode(sPassword.Trim());
                if (!string.IsNullOrEmpty(Utility.CurrentUserData.PrivateKey))
                {
                    sParameter = sParameter + "&pvtkey=" + System.Web.HttpUtility.UrlEncode(Utility.CurrentUserData.PrivateKey);
                }

                sParameter = sParameter + "&p=" + System.Web.HttpUtility.UrlEncode(parentPath);

                if (UtilDedup.Instance.IsDedupServer)
                {
                    if (deviceID != null)
                    {
                        // Drops the first four and last four characters of the device ID; a
                        // 12-character ID keeps only characters 5 to 8.
                        sParameter = sParameter + "&device_id=" + deviceID.DeviceID.Substring(0, deviceID.DeviceID.Length - 4).Substring(4);
                        if (authListType == AuthListType.TrashTreeview)
                            sParameter += "&trash=yes";
                        else if (authListType == AuthListType.SnaphotTreeview)
                        {
                            CGIPath = "/evs/snapshot?";
                            // Switching to the snapshot endpoint adds the window bounds as
                            // DatetimeToLong values, each followed by a fixed suffix.
                            sParameter += "&start_date=" + Util.DatetimeToLong(snapShotDetails.StartDate) + "000123&end_date=" + Util.DatetimeToLong(snapShotDetails.EndDate) + "000123";
                        }
                    }
                }
                else
                {
                    // Without a dedup server, the device ID and snapshot settings are not sent;
                    // only the trash flag is.
                    if (authListType == AuthListType.TrashTreeview)
                        sParameter += "&trash=yes";
                }

                bool bProxyStatus = false;

                bProxyStatus = objUtil.GetProxyStatus();

                // Taken before the task starts; ClearAll cancels this source before replacing it,
                // so the running request still sees the cancellation.
                CancellationToken token = tokenSource.Token;

                authlistTask = Task.Run<bool>(() =>
                {
                    return httpConnect.ExecuteRESTAPI(outServerValue.Trim(), CGIPath, sParameter, bProxyStatus, Util.StripSpecialChars(Util.GetCurrentProfilename()), token);

                }, token);

                // The continuation runs on a pool thread, whatever the task's outcome.
                authlistTask.ContinueWith(x =>
                {
                    AuthListCompleted(x.Result, authListType);
                });

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.GetAuthlistFromScriptCall: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// On failure it only raises the event. On success it compares the view model's current
        /// list type with the type this listing started with; if they differ, the buffered entries
        /// are dropped, so a stale listing never fills a tree that has switched views.
        /// </summary>
        private void AuthListCompleted(bool IsSuccess, AuthListType authlist)
        {
            try
            {
                if (!IsSuccess)
                {
                    AuthlistCompleted?.Invoke();
                    objUtil.Write_Trace("AuthListCompleted SCritp call failed");
                }
                else
                {
                    objUtil.Write_Trace("AuthListCompleted SCritp call Sucess");
                    if (ViewModelService.Instance.authlistType != authListType)
                    {
                        lstfolderitems.Clear();
                        lstfileitems.Clear();
                        AuthlistCompleted?.Invoke();
                        return;
                    }

                    AddTreeItemstoTree();
                    AuthlistCompleted?.Invoke();

                }
                // The buffers are emptied after every outcome, so the next listing starts empty.
                lstfolderitems.Clear();
                lstfileitems.Clear();
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.AuthListCompleted: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// An empty list is ignored, leaving the node's existing children unchanged.
        /// </summary>
        public void SetChildren(List<TreeDetails> children)
        {
            try
            {
                if (children.Count > 0)
                {
                    _treeList.SetChildren(ExpandedNode, children);
                }
            }
            catch(Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.SetChildren: " + ex.Message.ToString());
            }
        }
       
        /// <summary>
        /// Sorts folders and files by Name separately, then puts files after folders. For example,
        /// folders b and a with files c and a give a, b, a, c. Send blocks the worker thread until
        /// the UI thread has applied them.
        /// </summary>
        private void AddTreeItemstoTree()
        {
            try
            {
                lstfolderitems = lstfolderitems.OrderBy(x => x.Name).ToList();
                lstfileitems = lstfileitems.OrderBy(x => x.Name).ToList();

                lstfolderitems.AddRange(lstfileitems);

                // Only the selective-sync view passes the unselected-item map along.
                if (this.authListType.Equals(AuthListType.SelectiveSyncTreeview))
                {
                    uiContext.Send(delegate (object x)
                    {
                        SetChildren(lstfolderitems, lst_SyncUnsel);
                    }, null);
                }
                else
                {
                    uiContext.Send(delegate (object x)
                    {
                        SetChildren(lstfolderitems);
                    }, null);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.AddTreeItemstoTree: " + ex.Message.ToString());
            }
        }
        private void SetChildren(List<TreeDetails> lstfolderitems, Dictionary<string, string> lst_SyncUnsel)
        {
            try
            {
                if (lstfolderitems.Count > 0)
                {
                    _treeList.SetChildren(ExpandedNode, lstfolderitems, lst_SyncUnsel);
                }
            }   
            catch(Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.SetChildren: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Fills a GlobalOperation job and runs the command-line tool through ExecuteThread on the
        /// thread pool. Output lines reach the shared handler, and completion goes to the
        /// TaskResults overload.
        /// </summary>
        private void GetAuthlistFromCLU(AuthListType authListType)
        {
            IDComponent.Utility.GlobalType.SearchMethods strucSearch = new IDComponent.Utility.GlobalType.SearchMethods();
            IDComponent.Utility.GlobalType.RenameDetail strucRename = new IDComponent.Utility.GlobalType.RenameDetail();

            Parser m_parser = new Client.Utility.Parser();

            try
            {
                Client.ClientEVSOperations.ExecuteThread m_threadExecute = new Client.ClientEVSOperations.ExecuteThread();
                m_threadExecute.AuthListOutputReceived += new Client.ClientEVSOperations.ExecuteThread.AuthListOutputHandler(m_threadExecute_AuthListOutputReceived);

                m_GlobalOp = new GlobalOperation();

                m_GlobalOp.sUsername = Utility.CurrentUserData.Username;
                m_GlobalOp.sPassword = Utility.CurrentUserData.Password;
                m_GlobalOp.sPvtKey = Utility.CurrentUserData.PrivateKey;
                m_GlobalOp.OpType = "authlist";
                m_GlobalOp.deviceID = deviceID.DeviceID;
                m_GlobalOp.sAppPath = AppPath;
                m_GlobalOp.sEXEPath = ExePath;
                if (authListType == AuthListType.LocalTreeview)
                {
                    m_GlobalOp.bIsLocalBackup = true;
                    // Local backups are read from the portable path plus the user's folder, with
                    // the server root in place of the device ID and the listed folder as
                    // destination.
                    m_GlobalOp.sPortablePath = objUtil.GetPortablePath(AppPath) + Utility.CurrentUserData.Username + "\\";
                    m_GlobalOp.deviceID = deviceID.ServerRoot;
                    m_GlobalOp.sDestPath = parentPath;
                }
                Util.UpdateModuleString(parentPath);
                string path = string.Empty;
                // Each helper file (arguments, terminate signal, output and error logs) gets its
                // name from VerifyAndReassignFileName under AppPath.
                objUtil.VerifyAndReassignFileName(AppPath, "Authlist_Args", ".txt", out path);
                m_GlobalOp.sArgsFile = path;
                m_GlobalOp.nTotRetryCount = 4;
                m_GlobalOp.pWinProcess = Process.GetCurrentProcess();
                path = "";
                objUtil.VerifyAndReassignFileName(AppPath, "Authlist_term_" + Util.CurrentUser(AppPath), ".txt", out path);
                m_GlobalOp.sTerminateFile = path;
                m_GlobalOp.sLocalTemp = Util.CurrentUser(AppPath) + "\\IDTEMP";
                path = "";
                objUtil.VerifyAndReassignFileName(AppPath, "OutputFile_Authlist", ".txt", out path);
                m_GlobalOp.sOutputLog = path;
                path = "";
                objUtil.VerifyAndReassignFileName(AppPath, "ErrorFile_Authlist", ".txt", out path);
                m_GlobalOp.sErrorLog = path;

                // Kept in a local, so ClearAll cannot cancel it; the tool gets no cancellation
                // token.
                var authlistTask = Task<TaskResults>.Run(() => { return m_threadExecute.ThreadInterfaceAsync(m_GlobalOp, strucSearch, strucRename, false); });

                authlistTask.ContinueWith(TaskResults => { AuthListCompleted(authlistTask.Result); });

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.GetAuthlistFromCLU: " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Success depends only on an empty errors string. Unlike the REST completion, it adds
        /// results without checking the view model's current list type.
        /// </summary>
        private void AuthListCompleted(TaskResults sVerificationCheck)
        {
            try
            {
                // When the command-line tool reports errors, nothing is added to the tree, but
                // AuthlistCompleted is still raised and the buffers are emptied.
                if (!string.IsNullOrEmpty(sVerificationCheck.errors))
                {
                    objUtil.Write_Trace("AuthListCompleted sverify: " + sVerificationCheck.errors);
                    lstfolderitems.Clear();
                    lstfileitems.Clear();
                    AuthlistCompleted?.Invoke();
                }
                else
                {
                    AddTreeItemstoTree();
                    AuthlistCompleted?.Invoke();

                    lstfolderitems.Clear();
                    lstfileitems.Clear();
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.AuthListCompleted: " + ex.Message.ToString());
            }

        }
        /// <summary>
        /// Runs on a worker thread once per output line from either source. Only lines that start
        /// with "&lt;" and end with "/&gt;", a single self-closing element, are parsed; all other
        /// lines are skipped.
        /// </summary>
        private void m_threadExecute_AuthListOutputReceived(string authlist)
        {
            Client.Utility.Parser obj = new Client.Utility.Parser();
            Client.Utility.GlobalOperation m_GlobalOperation = new Client.Utility.GlobalOperation();

            Client.Utility.AttributeDetails xmlAttribute = new Client.Utility.AttributeDetails();
            m_GlobalOp.OpType = "authlist";
            objUtil.Write_Trace("AuthListRecieved");
            try
            {
                if (authlist.StartsWith("<") && authlist.EndsWith("/>"))
                {
                    obj.XMLParser(m_GlobalOp, authlist, ref xmlAttribute);

                    // The time is parsed with the current culture and converted from Pacific to
                    // local time; with a UTC local zone in winter, 10:00:00 becomes 18:00:00. If
                    // parsing or conversion fails, the original string is kept.
                    if (!string.IsNullOrEmpty(xmlAttribute.fMod_Time) && IsDateConvertionRequired)
                    {
                        try
                        {
                            TimeZoneInfo TimeZonePST = TimeZoneInfo.FindSystemTimeZoneById("Pacific Standard Time");
                            // Clears cached zone data so the local zone is looked up fresh from
                            // the current system settings.
                            TimeZoneInfo.ClearCachedData();
                            TimeZoneInfo localTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneInfo.Local.Id);
                            DateTime tmpSourceTime = DateTime.Parse(xmlAttribute.fMod_Time);
                            DateTime tmpDestinationTime = TimeZoneInfo.ConvertTime(tmpSourceTime, TimeZonePST, localTimeZone);
                            xmlAttribute.fMod_Time = tmpDestinationTime.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                        }
                        catch(Exception ex)
                        {
                            objUtil.Write_Trace("Error in AuthList.m_threadExecute_AuthListOutputReceived: " + ex.Message.ToString());
                        }
                    }

                    // A resource type of "D" marks a folder; any other value is treated as a file.
                    if (xmlAttribute.frestype == "D")
                    {
                        this.lstfolderitems.Add(new TreeDetails()
                        {
                            Name = xmlAttribute.fName,
                            Version = string.Empty,
                            Size = string.Empty,
                            FullPath = parentPath + xmlAttribute.fName + "/",
                            ResType = TreeDetails.ResourceType.Folder,
                            ModifiedDate = xmlAttribute.fMod_Time
                        });
                    }
                    else
                    {
                        this.lstfileitems.Add(new TreeDetails()
                        {
                            Name = xmlAttribute.fName,
                            Version = xmlAttribute.fVersion,
                            Size = Util.FormatSize(Convert.ToInt64(Util.ConvertToType("int64", xmlAttribute.fSize))),
                            FullPath = parentPath + xmlAttribute.fName,
                            ResType = TreeDetails.ResourceType.File,
                            ModifiedDate = xmlAttribute.fMod_Time
                        });
                    }

                    itemCount++;
                    // Flushes every 5000 entries; 12,000 entries give two flushes of 5000 here and
                    // the remaining 2000 at completion. Sorting applies only within each batch.
                    if (itemCount >= 5000)
                    {
                        itemCount = 0;
                        AddTreeItemstoTree();
                        lstfolderitems.Clear();
                        lstfileitems.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in AuthList.m_threadExecute_AuthListOutputReceived: " + ex.Message.ToString());
            }
        }

    }
}
