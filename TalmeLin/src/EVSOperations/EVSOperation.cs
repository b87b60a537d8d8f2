/*
 * Runs external account operations through ExecuteThread and turns their output files into client
 * state. Each run fills a fresh GlobalOperation with an operation type, retry count and argument,
 * terminate, output and error file names, then reads the result from the user's IDTEMP folder.
 * EVSDBStatus runs "getdbtype" twice over: once to set UserDetails.IsOptimizedDB and the
 * IsOptimizedDB profile key, once to decide the IS_FAST_RESTORE_SEARCH key. Search runs "search"
 * one page at a time, parses item lines into TreeDetails, raises OnsearchTaskCompletedEvent and
 * returns the list. Exceptions are caught and traced, not thrown to callers.
 */
using Client.Utility;
using IDComponent;
using IDComponent.Utility;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text;
using System.Threading.Tasks;
using Client;
using Client.ClientEVSOperations;
using TalmeLin.Utility;
using TalmeLin.ViewModelServices;
using static IDComponent.Utility.GlobalType;
using CommonResource = IDComponent.AppResource.ResourceDictionary;
namespace TalmeLin.EVSOperations
{
    /// <summary>
    /// Queries the account's database type and writes the results into per-user profile INI entries
    /// and shared flags, so callers read UserDetails or the profile afterwards rather than a return
    /// value.
    /// </summary>
    internal class EVSDBStatus
    {
        string strResourceValue = "";
        /// <summary>
        /// Filled by reference from ThreadInterface when a run fails, and shared by both update
        /// methods on the same instance.
        /// </summary>
        string sVerificationCheck = "";
        private delegate void changeLabel();
        private delegate void valueDelegate();

        /// <summary>
        /// INI file and section names are resolved once per instance from the resource dictionary
        /// and reused for every profile read and write below.
        /// </summary>
        string IBWINSERVERINI = "";
        string IBWINIDRIVEINI = "";
        string ELMERAIDRIVE = "";
        string IBCOMMON = "";
        public EVSDBStatus()
        {
            IBWINSERVERINI = CommonResource.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = CommonResource.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = CommonResource.Resources.GetResource("ELMERAIDRIVE");
            IBCOMMON = CommonResource.Resources.GetResource("IBCOMMON");
        }

       
        /// <summary>
        /// Runs "getdbtype" and sets UserDetails.IsOptimizedDB plus the IsOptimizedDB profile key
        /// from whether the output mentions a new DB; on failure it records the verification
        /// message instead.
        /// </summary>
        public void UpdateDBStatus()
        {
            // Cleared first so that any failed run, empty output or exception leaves the flag
            // false rather than holding an earlier result.
            UserDetails.IsOptimizedDB = false;
            SearchMethods strucSearch = new SearchMethods();
            RenameDetail strucRename = new RenameDetail();
            GlobalOperation m_GlobalOp = new GlobalOperation();
            Parser OpParser = new Parser();

            Util objUtil = new Util(m_GlobalOp.sLogPath, m_GlobalOp.sEXEPath);
            ExecuteThread m_threadExecute = new ExecuteThread();
  
            m_GlobalOp.OpType = "getdbtype";
            string dStr_Filename = "";
            // The file name returned through the out parameter is what the operation uses, so each
            // name is taken from the call, not from the base name passed in.
            objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "DBType_Args", ".txt", out dStr_Filename);
            m_GlobalOp.sArgsFile = dStr_Filename;
            m_GlobalOp.nTotRetryCount = 4;
            m_GlobalOp.pWinProcess = Process.GetCurrentProcess();
            dStr_Filename = "";
            // The terminate file name carries the current user, which keeps one user's run apart
            // from another's.
            objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "DBType_term_"+Util.CurrentUser(m_GlobalOp.sAppPath), ".txt", out dStr_Filename);
            m_GlobalOp.sTerminateFile = dStr_Filename;
            // This temp folder is relative to sAppPath, and the output is read below from
            // sAppPath\<user>\IDTEMP\.
            m_GlobalOp.sLocalTemp = Util.CurrentUser(m_GlobalOp.sAppPath) + @"\IDTEMP";
            dStr_Filename = "";
            objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "OutputFile_DBType", ".txt", out dStr_Filename);
            m_GlobalOp.sOutputLog = dStr_Filename;
            dStr_Filename = "";
            objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "ErrorFile_DBType", ".txt", out dStr_Filename);
            m_GlobalOp.sErrorLog = dStr_Filename;
            try
            {
                #region This is to start execution with specifed parameters
                // A true result means the operation ran and its output file named by sOutData can
                // be read; a false result may leave a message in sVerificationCheck.
                if (m_threadExecute.ThreadInterface(m_GlobalOp, strucSearch, strucRename, ref sVerificationCheck))
                {
                    string datastream = "";
                    AttributeDetails attribs = new AttributeDetails();
                    if (objUtil.ReadUTF8file(m_GlobalOp.sAppPath + @"\" + m_GlobalOp.sLocalTemp + @"\", m_threadExecute.sOutData, ref datastream, 0))
                    {
                        // Empty output leaves both the flag and the profile key unchanged from the
                        // reset above.
                        if (datastream != "")
                        {
                            bool isNewDB = IsNewDB(m_GlobalOp, objUtil, datastream, ref attribs);
                            UserDetails.IsOptimizedDB = isNewDB;
                            // Stored under the per-user folder as "1" or "0", which is the form
                            // the profile key takes.
                            objUtil.WriteUserProfile(Util.GetLocalPath() + IBCOMMON + @"\" + m_GlobalOp.sUsername + @"\", IBWINSERVERINI, ELMERAIDRIVE, "IsOptimizedDB", (isNewDB) ? "1" : "0");
                        }
                    }
                }
                else if (sVerificationCheck != "")
                {
                    Write_Trace(sVerificationCheck);
                    // Compared case-insensitively, so any casing of this message marks private key
                    // authentication as failed for the view model.
                    if (sVerificationCheck.ToLowerInvariant() == "encryption verification failed")
                    {
                        ViewModelService.Instance.IsPrivateKeyAuthenticationFailed = true;
                    }
                    strResourceValue = LocalizationUtility.GetLocalizationString("MSG_CALC_QUOTA");
                    // Falls back to English text when the localization lookup returns nothing.
                    strResourceValue = string.IsNullOrEmpty(strResourceValue) ? "Click to calculate used quota" : strResourceValue;
                }
                #endregion This is to start execution with specifed parameters

            }
            catch (Exception ex)
            {
                Write_Trace("UpdateDBStatus: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs "getdbtype" and decides whether fast restore search is allowed for this user,
        /// comparing the query result against a size limit kept in the profile.
        /// </summary>
        public void UpdateFastRestoreStatus()
        {
            GlobalOperation m_GlobalOp = new GlobalOperation();
            Util objUtil = new Util(m_GlobalOp.sLogPath, m_GlobalOp.sEXEPath);
            try
            {
                string sLimit = string.Empty;
                long limit = 0;
                // The limit is read from the shared IBCOMMON folder under sLogPath, not from the
                // per-user folder that the result is later written to.
                objUtil.ReadUserProfile(m_GlobalOp.sLogPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "FAST_RESTORE_DB_SIZE", ref sLimit);
                if (string.IsNullOrWhiteSpace(sLimit))
                {
                    // With no stored value the default is 1024 * 1024 * 1024 = 1073741824, and it
                    // is written back so later calls read the same number.
                    sLimit = (1024L * 1024L * 1024L).ToString();//1GB
                    objUtil.WriteUserProfile(m_GlobalOp.sLogPath + IBCOMMON + @"\", IBWINIDRIVEINI, ELMERAIDRIVE, "FAST_RESTORE_DB_SIZE", sLimit);
                }
                // A stored value that is not a whole number makes Parse throw; the catch below
                // then traces it and no profile key is written.
                limit = long.Parse(sLimit);

                SearchMethods strucSearch = new SearchMethods();
                RenameDetail strucRename = new RenameDetail();
                Parser OpParser = new Parser();
                ExecuteThread m_threadExecute = new ExecuteThread();
                m_GlobalOp.OpType = "getdbtype";
                string dStr_Filename = "";
                objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "DBType_Args", ".txt", out dStr_Filename);
                m_GlobalOp.sArgsFile = dStr_Filename;
                m_GlobalOp.nTotRetryCount = 4;
                m_GlobalOp.pWinProcess = Process.GetCurrentProcess();
                dStr_Filename = "";
                objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "DBType_term_" + Util.CurrentUser(m_GlobalOp.sAppPath), ".txt", out dStr_Filename);
                m_GlobalOp.sTerminateFile = dStr_Filename;
                m_GlobalOp.sLocalTemp = Util.CurrentUser(m_GlobalOp.sAppPath) + @"\IDTEMP";
                dStr_Filename = "";
                objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "OutputFile_DBType", ".txt", out dStr_Filename);
                m_GlobalOp.sOutputLog = dStr_Filename;
                dStr_Filename = "";
                objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "ErrorFile_DBType", ".txt", out dStr_Filename);
                m_GlobalOp.sErrorLog = dStr_Filename;
                #region This is to start execution with specifed parameters
                if (m_threadExecute.ThreadInterface(m_GlobalOp, strucSearch, strucRename, ref sVerificationCheck))
                {
                    string datastream = "";
                    string keyword = "connection established";
                    // Keeps the last line that is not blank and not the "connection established"
                    // banner; for lines "connection established", "52428800", "" the result is
                    // "52428800", stored untrimmed.
                    foreach(String s in File.ReadLines(m_GlobalOp.sAppPath + @"\" + m_GlobalOp.sLocalTemp + @"\" + m_threadExecute.sOutData))
                    {
                        if (!string.IsNullOrWhiteSpace(s.Trim()) && s.Trim().ToLowerInvariant() != keyword)
                        {
                            datastream = s;
                        }
                    }
                    if (datastream != "")
                    {
                        objUtil.Write_Trace("FastRestore Query Result : " + datastream);
                        // The decision itself, including how the result compares with limit, is
                        // made inside IsFastRestoreSearchSupported.
                        bool isEnabled = objUtil.IsFastRestoreSearchSupported(m_GlobalOp.sUsername, datastream, limit);
                        objUtil.Write_Trace("isFastRestore Search Enabled = " + isEnabled);
                        objUtil.WriteUserProfile(Util.GetLocalPath() + IBCOMMON + @"\" + m_GlobalOp.sUsername + @"\", IBWINSERVERINI, ELMERAIDRIVE, "IS_FAST_RESTORE_SEARCH", (isEnabled) ? "1" : "0");
                    }
                }
                #endregion This is to start execution with specifed parameters

            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in UpdateFastRestoreStatus() : " + ex);
            }
        }


        /// <summary>
        /// Looks for "new db" in the lowercased output with IndexOf; the other parameters are not
        /// read here.
        /// </summary>
        private bool IsNewDB(GlobalOperation m_GlobalOp, Util objUtil, string str, ref AttributeDetails attribs)
        {            
            try
            {
                if (str.ToLower().IndexOf("new db") > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception is traced and the method falls through to return false.
                Write_Trace("XMLParsing: " + ex.Message);
            }
            return false;
        }


        /// <summary>
        /// Builds a new GlobalOperation and Util on each call to reach the log path, and swallows
        /// every exception so a tracing error never escapes into the caller.
        /// </summary>
        public void Write_Trace(string str)
        {
            try
            {
                GlobalOperation m_GlobalOp = new GlobalOperation();
                Util objUtil = new Util(m_GlobalOp.sLogPath, m_GlobalOp.sEXEPath);
                objUtil.Write_Trace(str);
            }
            catch
            {
                
            }
        }
    }


    #region EXECUTE SEARCH OPERATION
    /// <summary>
    /// Fetches one page of server, local or trash items for the current user and hands it back both
    /// as an event argument and as the task result.
    /// </summary>
    internal class Search
    {
        #region private variables
        /// <summary>
        /// Paths and profile name are copied from CurrentUserData when the object is constructed,
        /// not when a search runs.
        /// </summary>
        string AppPath = string.Empty, ExePath = string.Empty, ProfileName = string.Empty;
        string IBCOMMON = string.Empty, IBWINIDRIVEINI = string.Empty, IBWINSERVERINI = string.Empty, ELMERAIDRIVE = string.Empty;
        Util objUtil = null;
        string strResourceValue = string.Empty;

        /// <summary>
        /// Read only when the server uses dedup, to choose which device identifier the search
        /// sends.
        /// </summary>
        IDComponent.Utility.ComboBoxItemDeviceID deviceID = null;
        SearchType searchType;
        #endregion private variables

        #region custom events
        /// <summary>
        /// Raised only after a successful run, with the same list that cont_Search returns.
        /// </summary>
        public delegate void SearchTaskCompleted(System.Collections.Generic.List< Aga.Controls.Tree.TreeDetails> details);
        public event SearchTaskCompleted OnsearchTaskCompletedEvent;
        #endregion custom events

        #region constructor


        public Search(SearchType searchtype, IDComponent.Utility.ComboBoxItemDeviceID deviceid)
        {
            AppPath = CurrentUserData.AppPath;
            ExePath = CurrentUserData.ExePath;
            ProfileName = CurrentUserData.ProfileName;
            // Unlike the INI names below, this folder name is a literal and not a resource lookup.
            IBCOMMON = "IBCOMMON";
            IBWINSERVERINI = CommonResource.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = CommonResource.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = CommonResource.Resources.GetResource("ELMERAIDRIVE");
            objUtil = new Util(AppPath, ExePath);
            searchType = searchtype;
            deviceID = deviceid;
        }
        #endregion constructor



        /// <summary>
        /// startindex is the paging offset and each page asks for at most 1000 items, so a caller
        /// moves on by passing the previous offset plus the page size.
        /// </summary>
        public async Task<System.Collections.Generic.List<Aga.Controls.Tree.TreeDetails>> cont_Search(long startindex)
        {
            SearchMethods strucSearch = new SearchMethods();
            RenameDetail strucRename = new RenameDetail();
            Parser OpParser = new Parser();
            string filepath = string.Empty;
            System.Collections.Generic.List<Aga.Controls.Tree.TreeDetails> searchitems = new System.Collections.Generic.List<Aga.Controls.Tree.TreeDetails>();
            try
            {

                ExecuteThread m_threadExecute = new ExecuteThread();
                GlobalOperation m_GlobalOp = new GlobalOperation();
                m_GlobalOp.sUsername = CurrentUserData.Username;
                m_GlobalOp.sPassword = CurrentUserData.Password;
                m_GlobalOp.sPvtKey = CurrentUserData.PrivateKey;
                m_GlobalOp.sAppPath = CurrentUserData.AppPath;
                m_GlobalOp.sEXEPath = CurrentUserData.ExePath;
                m_GlobalOp.OpType = "search";
                strucSearch.nStartVal = startindex;
                strucSearch.nMaxLimit = 1000;
                // Server and Local both set the search flag and Trash sets the trash flag; any
                // other SearchType leaves both false.
                strucSearch.search = (searchType == SearchType.Server || searchType == SearchType.Local);
                strucSearch.Trash = (searchType == SearchType.Trash);
                strucSearch.Limit = true;
                objUtil.VerifyAndReassignFileName(CurrentUserData.AppPath, "Search_Args", ".txt", out filepath);
                m_GlobalOp.sArgsFile = filepath;
                filepath = "";
                objUtil.VerifyAndReassignFileName(CurrentUserData.AppPath, "OutputFile_Search", ".txt", out filepath);
                m_GlobalOp.sOutputLog = filepath;
                filepath = "";
                objUtil.VerifyAndReassignFileName(CurrentUserData.AppPath, "ErrortFile_Search", ".txt", out filepath);
                m_GlobalOp.sErrorLog = filepath;
                filepath = "";
                objUtil.VerifyAndReassignFileName(CurrentUserData.AppPath, "search_term_" + Util.CurrentUser(CurrentUserData.AppPath), ".txt", out filepath);
                m_GlobalOp.sTerminateFile = filepath;
                m_GlobalOp.sLocalTemp = Util.CurrentUser(m_GlobalOp.sAppPath) + @"\IDTEMP";
                // On a dedup server a Local search sends the device's server root, and every other
                // type sends its device ID.
                if (UtilDedup.Instance.IsDedupServer)
                {
                    if (searchType == SearchType.Local)
                    {
                        m_GlobalOp.deviceID = deviceID.ServerRoot;
                    }
                    else
                    {
                        m_GlobalOp.deviceID = deviceID.DeviceID;
                    }
                }
                // Searches start from the root path.
                m_GlobalOp.sSourcePath = "\\";



                #region This is to start execution with specifed parameters
                // Runs the operation on a thread-pool thread so the awaiting caller is not blocked
                // while it executes.
                var task = await System.Threading.Tasks.Task.Run(() =>
                {
                    return m_threadExecute.ThreadInterfaceAsync(m_GlobalOp, strucSearch, strucRename);
                });

                // Items are parsed only when the run reports it executed and returned no error
                // text; otherwise the empty list is returned and the event is not raised.
                if (task.isExecuted & string.IsNullOrEmpty(task.errors))
                {
                    // The output log is read line by line as UTF-8.
                    foreach (var line in System.IO.File.ReadLines(CurrentUserData.AppPath + m_GlobalOp.sLocalTemp + "\\" + m_GlobalOp.sOutputLog, System.Text.Encoding.UTF8))
                    {
                        // Only self-closing tag lines count as items; FullPath and Name both take
                        // the fname attribute, so a line with fname="a.txt" gives "a.txt" for
                        // each.
                        if (line.StartsWith("<") && line.EndsWith("/>"))
                        {
                            searchitems.Add(new Aga.Controls.Tree.TreeDetails()
                            {
                                FullPath = Util.GetAttributeValue("fname=\"", line),
                                Name = Util.GetAttributeValue("fname=\"", line),
                                Version = Util.GetAttributeValue("file_ver=\"", line),
                                ModifiedDate = Util.GetAttributeValue("mod_time=\"", line),
                                Size = Util.GetAttributeValue("size=\"", line)
                            });
                        }
                    }
                    OnsearchTaskCompletedEvent?.Invoke(searchitems);
                }
                #endregion This is to start execution with specifed parameters
            }
            catch (Exception ex)
            {
                // The exception is traced and not rethrown, so the caller gets whatever items were
                // added before the failure.
                objUtil.Write_Trace("Error in Search.cont_Search: " + ex.Message.ToString());
            }
            return searchitems;
        }
    }
    #endregion EXECUTE SEARCH OPERATION
}
