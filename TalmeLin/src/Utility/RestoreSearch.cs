/*
 * Runs a file search, trash listing or snapshot listing through ExecuteThread and turns the XML
 * lines it outputs into SearchResultModel items in SearchList. The constructor stores the request.
 * cont_Search then sets up a GlobalOperation, resets the cancel files and awaits the request.
 * Depending on the rsync flag, the ReCalculate profile value and the button value, it hands off to
 * one of two readers: AddtoListViewForRSync streams the output file line by line and filters it
 * with SearchPatternMatching, while AddtoListView splits output text that has already been read.
 * Both readers poll the terminate file for the marker "3" and stop when they see it.
 * SetConfigurationSettings separately writes sync profile values and encodes the stored sync
 * credentials.
 */
namespace TalmeLin.Utility
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Timers;
    using Client;
    using Client.ClientEVSOperations;
    using Client.Utility;
    using IDComponent;
    using IDComponent.Connect;
    using IDComponent.Utility;
    using IxteZo;
    using IxteZo.RestoreModel;
    using TalmeLin.ViewModelServices;

    /// <summary>
    /// Each instance describes one search request: the constructor fills the fields, and
    /// cont_Search and the two readers read them.
    /// </summary>
    public class RestoreSearch
    {
        #region private variables
        string strResourceValue;

        #endregion

        #region user defined variables
        /// <summary>
        /// cont_Search and the readers branch on this value. Below 2 sends an rsync user with an
        /// invalid DB straight to the streaming reader, above 0 makes the readers call
        /// SetSearchPages, and 3 makes AddtoListView skip the paging and count updates.
        /// </summary>
        int m_FrwdBckButtton;
        String m_StartPage = "", m_EndPage = "", m_SearchTxt = "";
        String sVerificationCheck = "";
        string m_Path = "";
        /// <summary>
        /// When false, cont_Search always runs a normal search, whatever isSnapShotSearch holds.
        /// </summary>
        bool m_TrashSearch;
        /// <summary>
        /// Read only when m_TrashSearch is true; it then picks a snapshot listing over a trash
        /// listing.
        /// </summary>
        bool isSnapShotSearch;
        EVSGlobals objGlobal;
        /// <summary>
        /// Each reader compares m_ItemCount with nMaxLimit, together with a non-zero button value,
        /// to set m_IsLastPage.
        /// </summary>
        int m_ItemCount, m_PrvItemCount;
        Boolean m_IsLastPage = false;
        bool IsOptimizedDb;

        #endregion

        #region Define properties
        /// <summary>
        /// Each reader call assigns a new collection here, so any code still holding the previous
        /// reference keeps the old results.
        /// </summary>
        public ObservableCollection<SearchResultModel> SearchList { get; set; }
        #endregion
        
        /// <summary>
        /// Filled from the resource dictionary in the constructor; cont_Search uses IBCOMMON,
        /// IBWINIDRIVEINI and IBACKUPIDRIVE to find the ReCalculate profile entry.
        /// </summary>
        string IBWINSERVERINI = string.Empty;
        string IBWINIDRIVEINI = string.Empty;
        string IBACKUPIDRIVE = string.Empty;
        string IBCOMMON = string.Empty;

        /// <summary>
        /// Attached to each result item in CreateSearchObj, so item selection and deselection reach
        /// the caller.
        /// </summary>
        ItemSelectedEventHandler Add;
        ItemSelectedEventHandler Remove;

        /// <summary>
        /// Search 
        /// </summary>
        /// <param name="searchtxt">captures search items</param>
        /// <param name="path">path for search item</param>
        /// <param name="start"></param>
        /// <param name="button">determines backward button</param>
        /// <param name="trashSearch">determines trash item search</param>
        public RestoreSearch(string searchtxt,
            string path,
            String start,
            int button,
            Boolean trashSearch,
            EVSGlobals objGlbParam,
            ItemSelectedEventHandler add,
            ItemSelectedEventHandler remove)
        {
            objGlobal = objGlbParam;
            m_SearchTxt = searchtxt;
            m_Path = path;
            strResourceValue = null;
            m_StartPage = start;
            m_FrwdBckButtton = button;
            m_PrvItemCount = 0;
            IBWINSERVERINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBACKUPIDRIVE = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
            // A fresh GlobalOperation supplies the log path, exe path and username for the
            // optimized-DB check below.
            Client.Utility.GlobalOperation GlobalOp = new Client.Utility.GlobalOperation();
            Util objUtil = new Util(GlobalOp.sLogPath, GlobalOp.sEXEPath);
            // On a dedup server or an optimized DB, trash and snapshot listings are turned off and
            // the trashSearch argument is ignored.
            if (UtilDedup.Instance.IsDedupServer || objUtil.IsOptimizedDB(GlobalOp.sUsername))
            {
                m_TrashSearch = false;
            }
            else
            {
                m_TrashSearch = trashSearch;
            }
            Add = add;
            Remove = remove;
        }//end of Restore search constructor

        /// <summary>
        /// continues the search by checking for the extensions
        /// </summary>
        /// <param name="IsLocalSearch">check first lap search</param>
        public async void cont_Search(bool IsLocalSearch, String start = "0")
        {
            // Everything the request needs is held in this local GlobalOperation and
            // SearchMethods, and the same objects are passed on to the reader that is chosen.
            ExecuteThread threadExecute = new ExecuteThread();
            GlobalOperation GlobalOp = new GlobalOperation();
            GlobalType.SearchMethods strucSearch = new GlobalType.SearchMethods();
            GlobalType.RenameDetail objRename = new GlobalType.RenameDetail();
            Client.Utility.Parser objXmlparser = new Client.Utility.Parser();
            string strRequestid = String.Empty;
            Util objUtil = new Util(GlobalOp.sLogPath, GlobalOp.sEXEPath);
            String line = "";
            string exitVal = string.Empty;
            string sVal = string.Empty;

            bool isValidDB = false;

            DateTime dtCharNow = System.DateTime.Now;
            dtCharNow = dtCharNow.ToLocalTime();

            try
            {
                GlobalOp.OpType = "search";

                // VerifyAndReassignFileName returns the file name through its out parameter.
                // strRequestid is reused for each of the four files and cleared before each call.
                objUtil.VerifyAndReassignFileName(GlobalOp.sAppPath, "Search_Args", ".txt", out strRequestid);
                GlobalOp.sArgsFile = strRequestid;
                GlobalOp.nTotRetryCount = 4;

                if (ViewModelService.Instance.SelectedDeviceInRestore != null)
                {
                    GlobalOp.deviceID = ViewModelService.Instance.SelectedDeviceInRestore.DeviceID;
                }

                // Exactly one of the search, Snapshot and Trash flags is set, and the processing
                // message matches the flag.
                if (!m_TrashSearch)
                {
                    strucSearch.search = true;
                    ShowProcessing(true, LocalizationUtility.GetLocalizedMessage("MSG_SEARCHING"));
                }
                else if (isSnapShotSearch)
                {
                    strucSearch.Snapshot = true;
                    ShowProcessing(true, LocalizationUtility.GetLocalizedMessage("MSG_SNAPSHOT_LIST_GEN"));
                }
                else
                {
                    strucSearch.Trash = true;
                    ShowProcessing(true, LocalizationUtility.GetLocalizedMessage("MSG_TRASH_LIST_GEN"));
                }

                // The page start offset and a limit of 1000 results. The streaming reader also
                // uses nMaxLimit as its cap on matched items.
                strucSearch.nStartVal = Convert.ToInt32(start);
                strucSearch.Limit = true;
                strucSearch.nMaxLimit = 1000L;

                strRequestid = "";
                objUtil.VerifyAndReassignFileName(GlobalOp.sAppPath, "OutputFile_Search", ".txt", out strRequestid);
                GlobalOp.sOutputLog = strRequestid;

                strRequestid = "";
                objUtil.VerifyAndReassignFileName(GlobalOp.sAppPath, "ErrortFile_Search", ".txt", out strRequestid);
                GlobalOp.sErrorLog = strRequestid;

                // For rsync users a missing "/" is inserted, so "/docs" and "a.txt" become
                // "/docs/a.txt". For everyone else the two are joined as they are, so "/docs" and
                // "a.txt" would give "/docsa.txt"; m_Path has to carry its own trailing separator.
                if (UserDetails.GetUserDetailsObj().bIsRsyncUser && !m_Path.EndsWith("/"))
                    GlobalOp.sSourcePath = m_Path + "/" + m_SearchTxt;
                else
                    GlobalOp.sSourcePath = m_Path + m_SearchTxt;

                // A relative folder name; the readers put sAppPath in front of it when building
                // paths to the output.
                GlobalOp.sLocalTemp = Util.CurrentUser(GlobalOp.sAppPath) + "\\IDTEMP";
                strRequestid = "";
                // This request's own terminate file, based on "search_term_" plus the current
                // user.
                objUtil.VerifyAndReassignFileName(GlobalOp.sAppPath, "search_term_" + Util.CurrentUser(GlobalOp.sAppPath), ".txt", out strRequestid);
                GlobalOp.sTerminateFile = strRequestid;

                // Portable settings apply to application values 2 and 3 and to local searches;
                // only a local search also sets bIsLocalBackup.
                if (UserDetails.IDRIVEAPPLICATION == 2 || UserDetails.IDRIVEAPPLICATION == 3 || IsLocalSearch)
                {
                    GlobalOp.nPortable = UserDetails.IDRIVEAPPLICATION;
                    GlobalOp.sPortablePath = objUtil.GetPortablePath(objUtil.APPDATA_PATH) + GlobalOp.sUsername + "\\";
                    if (IsLocalSearch)
                        GlobalOp.bIsLocalBackup = true;
                }

                // Writes "3" to each existing numbered terminate file, starting at 1 and stopping
                // at the first number with no file. The post-increment checks N and writes N
                // before moving on, so if files 1 and 2 exist, both are written and the loop stops
                // at 3.
                int nSearchCount = 1;
                while (File.Exists("search_term_" + Util.CurrentUser(GlobalOp.sAppPath) + nSearchCount.ToString() + ".txt"))
                    WriteTerminateFile("search_term_" + Util.CurrentUser(GlobalOp.sAppPath) + nSearchCount++.ToString() + ".txt", "3");

                // The unnumbered file and this request's file also get "3", so any search still
                // running sees the stop marker. After one second this request's file is set back
                // to "0", so the new search's own cancel checks do not stop it at once.
                WriteTerminateFile("search_term_" + Util.CurrentUser(GlobalOp.sAppPath) + ".txt", "3");
                WriteTerminateFile(GlobalOp.sTerminateFile, "3");
                Thread.Sleep(1000);
                WriteTerminateFile(GlobalOp.sTerminateFile, "0");
                objUtil.ReadUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\", IBWINIDRIVEINI, IBACKUPIDRIVE, "ReCalculate" + "_" + GlobalOp.sUsername, ref sVal);

                // Only a first token of exactly "1" marks the DB as valid. For example, "1<<x"
                // sets isValidDB, while an empty value gives an empty array and leaves it false.
                string[] valDB = sVal.Split(new string[] { "<<" }, StringSplitOptions.RemoveEmptyEntries);
                if (valDB != null && valDB.Length > 0)
                {
                    if (valDB[0].Equals("1"))
                        isValidDB = true;
                }

                // Only rsync users get an SSL executable name; for all others it is cleared.
                if (UserDetails.GetUserDetailsObj().bIsRsyncUser)
                    GlobalOp.sSSLExeName = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("SSLRST");
                else
                    GlobalOp.sSSLExeName = "";

                GlobalOp.OpType = "search";
                TaskResults taskResults = await threadExecute.ThreadInterfaceAsync(GlobalOp, strucSearch, objRename);
                // When this branch is taken, taskResults is not checked and the output file is
                // streamed directly, with the SSL exe name cleared first.
                if (!isValidDB && UserDetails.GetUserDetailsObj().bIsRsyncUser  && m_FrwdBckButtton < 2)
                {
                    GlobalOp.sSSLExeName = "";
                    AddtoListViewForRSync(strData: line, objXmlparser: objXmlparser, GlobalOp: GlobalOp, strucSearch: strucSearch, threadExecute: threadExecute);
                }
                else if (taskResults.isExecuted)
                {
                    // Reached only when the request reports it ran. An rsync user with an invalid
                    // DB still streams in search mode, which here means a button value of 2 or
                    // more.
                    if (!isValidDB && UserDetails.GetUserDetailsObj().bIsRsyncUser && strucSearch.search)
                        AddtoListViewForRSync(strData: line, objXmlparser: objXmlparser, GlobalOp: GlobalOp, strucSearch: strucSearch, threadExecute: threadExecute);
                    else
                    {
                        // Waits five seconds and then reads all of the output file named by
                        // sOutData from the temp folder, along with the current cancel value.
                        Thread.Sleep(5000);
                        bool isOutputRead = objUtil.ReadUTF8file(string.Concat(GlobalOp.sAppPath, "\\", GlobalOp.sLocalTemp, "\\"), threadExecute.sOutData, ref line);
                        objUtil.ReadUTF8file(GlobalOp.sAppPath, GlobalOp.sTerminateFile, ref exitVal);
                        // Results are listed only when the output was read and the search was not
                        // cancelled. A failed read without a cancel just hides the processing
                        // display, and a cancel does nothing more.
                        if (isOutputRead && !exitVal.Equals("3"))
                        {
                            AddtoListView(strData: line, objXmlparser: objXmlparser, GlobalOp: GlobalOp, strucSearch: strucSearch);
                        }
                        else if (!exitVal.Equals("3"))
                        {
                            ShowProcessing(false, "");
                        }
                    }
                }
                // Runs for rsync users on every path that gets here without an exception,
                // including when no list was read.
                if (UserDetails.GetUserDetailsObj().bIsRsyncUser)
                    Util.IsExeRunning(IDComponent.AppResource.ResourceDictionary.Resources.GetResource("SSLRST"), true);
            }
            catch (Exception ex)
            {
                Write_Trace(ex.Message);
                strResourceValue = LocalizationUtility.GetLocalizationString("MSG_TRASH_LIST_GEN");
                strResourceValue = (string.IsNullOrEmpty(strResourceValue)) ? "Generating trash list" : strResourceValue;
                ShowProcessing(false, strResourceValue);
            }
        }//end of continue search

        /// <summary>
        /// Writes the value under sAppPath. Any failure is logged with a "StopWrite" prefix and
        /// swallowed, so the reset sequence in cont_Search carries on even if one file cannot be
        /// written.
        /// </summary>
        public void WriteTerminateFile(string file, string data)
        {
            GlobalOperation GlobalOp = new GlobalOperation();

            Util objUtil = new Util(GlobalOp.sLogPath, GlobalOp.sEXEPath);
            try
            {
                objUtil.WriteintoUTF8file(GlobalOp.sAppPath, file, data, true);
            }
            catch (Exception ex)
            {
                Write_Trace("StopWrite :  " + ex.Message);
            }
        }

        #region  For E2E Search Structure
        /// <summary>
        /// Adds the filtered items to the list view. Function to check valid extensions 
        /// based on searched term.
        /// </summary>
        /// <param name="strData">search string</param>
        /// <param name="objXmlparser">xml file</param>
        private bool AddtoListViewForRSync(string strData,
            Client.Utility.Parser objXmlparser,
            GlobalOperation GlobalOp,
            GlobalType.SearchMethods strucSearch,
            ExecuteThread threadExecute)
        {
            AttributeDetails objAttrib = new AttributeDetails();
            string arrData = "";
            long nStartVal = 25;
            string sVal = string.Empty;
            Boolean isFile = false;

            long srchCount = 0;
            int itratCnt = 1;//for checking the aborted status for every 100 files
            long sLogLength = 0;

            Util objUtil = new Util(GlobalOp.sAppPath, GlobalOp.sEXEPath);

            string strSearchPath = string.Empty;
            SearchList = new ObservableCollection<SearchResultModel>();

            try
            {
                // Built as sAppPath + sLocalTemp + "\\" + sOutputLog, the same output file name
                // that cont_Search registered.
                strSearchPath = GlobalOp.sAppPath + GlobalOp.sLocalTemp + "\\" + GlobalOp.sOutputLog;

                srchCount = strucSearch.nMaxLimit;
                // Overwrites the initial 25 with the page start. ReadUTF8FileLine then moves this
                // offset forward by reference.
                nStartVal = strucSearch.nStartVal;

                // The leading "/" is removed because SearchPatternMatching also drops the first
                // character of each file name before comparing.
                if (GlobalOp.sSourcePath.StartsWith("/"))
                    GlobalOp.sSourcePath = GlobalOp.sSourcePath.Substring(1);
                while (!isFile && srchCount > sLogLength)
                {
                    // sLogLength grows only on matches, so while the match count sits at a
                    // multiple of 100 (0 at the start), the cancel check runs on every line until
                    // the next match.
                    if (sLogLength % 100 == 0)
                    {
                        objUtil.ReadUTF8file(GlobalOp.sAppPath, GlobalOp.sTerminateFile, ref sVal);
                        if (sVal.Equals("3")) // 3 denotes aborted ..cancellation
                            break;

                        Thread.Sleep(10);
                    }
                    // A false return means no line was read: any error-log text is traced and ends
                    // the loop, end of file ends it too, and otherwise the loop keeps polling the
                    // file.
                    if (!objUtil.ReadUTF8FileLine(strSearchPath, ref nStartVal, ref arrData, ref isFile))
                    {
                        objUtil.ReadUTF8file(GlobalOp.sAppPath + Util.CurrentUser(GlobalOp.sAppPath) + "\\IDTEMP\\", GlobalOp.sErrorLog, ref sVal);
                        if (!string.IsNullOrEmpty(sVal))
                        {
                            objUtil.Write_Trace(sVal);
                            break;
                        }
                        if (isFile)
                            break;
                    }
                    else
                    {
                        if (arrData != "")
                        {
                            // Drops any text before the first "<". For example, "12 <f .../>"
                            // becomes "<f .../>". Only single-line, self-closing elements are
                            // parsed.
                            int nXmlPos = arrData.IndexOf('<');
                            if (nXmlPos > 0)
                                arrData = arrData.Substring(nXmlPos);

                            if (arrData.StartsWith("<") && arrData.EndsWith("/>"))
                            {
                                objXmlparser.XMLParser(GlobalOp, arrData, ref objAttrib);
                                // An item is added only if it has a name, matches the pattern and
                                // does not lie under "/backup_restore_logs_do_not_delete/".
                                if (!string.IsNullOrEmpty(objAttrib.fName) && SearchPatternMatching(objAttrib, GlobalOp.sSourcePath, GlobalOp.sUsername) && !objAttrib.fName.Contains("/backup_restore_logs_do_not_delete/"))
                                {
                                    AddingItemsToListView(objAttrib, objUtil);
                                    sLogLength++;
                                }
                            }
                        }
                    }
                    // Every 20 iterations the loop sleeps 2 ms. itratCnt is reset to 0 and the
                    // increment below brings it back to 1.
                    if (itratCnt % 20 == 0)
                    {
                        itratCnt = 0;
                        Thread.Sleep(2); // 2 inorder to display the search list smoothly
                    }
                    itratCnt++;
                }
                m_ItemCount = 0;

                // Returning here still runs the finally block, so the processing display is
                // hidden.
                if (sLogLength == 0) //if no documents are displayed
                    return false;

                if (m_ItemCount < strucSearch.nMaxLimit && m_FrwdBckButtton != 0)
                    m_IsLastPage = true;

                // The reader's final file offset is passed as the refid argument.
                if (m_FrwdBckButtton > 0)
                {
                    SetSearchPages( m_StartPage, "", nStartVal.ToString());
                }
                UpadateSearchCount(strucSearch);
            }
            catch (Exception ex)
            {
                Write_Trace("AddtoListView: " + ex.Message);
                return false;
            }
            finally
            {
                ShowProcessing(false, "");
            }
            return true;
        }// end of AddtoListView

        /// <summary>
        /// Pattern Matching for search, For a search pattern like * and *.* all files
        /// will be returned, if pattern only file name pattern then all the paths matching
        /// the pattern will be returned and if a complete path is passed then all the files
        /// under the give path will be returned
        /// </summary>
        /// <param name="xmlAttrib">Attributes parsed from search output response</param>
        /// <param name="searchPattern">The search pattern to search</param>
        /// <returns></returns>
        private Boolean SearchPatternMatching(AttributeDetails xmlAttrib, string searchPattern, string sUserName)
        {
            // Drops the first character, normally the leading "/", and lowercases the name, so the
            // comparison ignores case.
            string fName = xmlAttrib.fName.Substring(1).ToLowerInvariant();
            string workingDirectory = string.Empty;
            int fIndex = -1;
            if (!string.IsNullOrEmpty(xmlAttrib.fName) && xmlAttrib.frestype.Equals("F") &&
                !fName.Equals("filelist_final.ldb") && !fName.Equals("filelist.ldb"))
            {
                if (searchPattern.Equals("*") || searchPattern.Equals("*.*"))
                {
                    return true;
                }
                else
                {
                    // A pattern with no "/" gives an empty working directory, since LastIndexOf
                    // returns -1 and adding 1 gives 0. It then prefixes every name, so a pattern
                    // that is only a file name matches that name in any folder.
                    if (fName.LastIndexOf("/") >= 0)
                    {
                        //Extract the parent directory of the search pattern.
                        workingDirectory = searchPattern.Substring(0, searchPattern.LastIndexOf("/") + 1);

                        //Parse Snapshot foldres if SnapShot option is selected, 
                        //to get the elements in SnapShot folder.
                        string fienName = Util.ParseSnapShotFoldersIndex("/" + workingDirectory, sUserName);

                        // A non-empty index means a snapshot folder. Its
                        // "BackUp_nightly.<index>_<user>/" part is removed from both the working
                        // directory and the pattern.
                        if (!string.IsNullOrEmpty(fienName))
                        {
                            /*Replace with snapshot folder index*/
                            workingDirectory = workingDirectory.Replace("BackUp_nightly." + fienName + "_" + sUserName + "/", "");
                            searchPattern = searchPattern.Replace("BackUp_nightly." + fienName + "_" + sUserName + "/", "");
                        }

                        workingDirectory = workingDirectory.ToLowerInvariant();
                        if (!fName.StartsWith(workingDirectory))
                        {
                            return false;
                        }
                        //Take the substring after the working directory
                        //to calculate the file(s) location.
                        fName = fName.Substring(fName.LastIndexOf("/"));

                        //Remove the Parent path name from the search pattern,
                        //so that we can find the index of the files present 
                        //only in the subdirectory, if any.
                        searchPattern = searchPattern.Substring(workingDirectory.Length);
                    }

                    //Splitting by * makes us to find the files which match with the specified pattern.
                    //Ex: *123*456* splits into string with values '' '123' '456' ''. This will return
                    //all the files which contains 123 and then 456 each in sequence.
                    foreach (string pattern in searchPattern.Split('*'))
                    {
                        // Pieces are found anywhere, in order, so the match is not anchored at
                        // either end. A leading or trailing "*" gives an empty piece, which
                        // IndexOf finds at 0, so it consumes nothing.
                        if ((fIndex = fName.IndexOf(pattern.ToLowerInvariant())) == -1)
                            return false;
                        fName = fName.Substring(fIndex + pattern.Length);
                    }
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Adds the filtered items to the list view. Function to check valid extensions 
        /// based on searched term.
        /// </summary>
        /// <param name="strData">search string</param>
        /// <param name="objXmlparser">xml file</param>
        private bool AddtoListView(string strData,
            Client.Utility.Parser objXmlparser,
            GlobalOperation GlobalOp,
            GlobalType.SearchMethods strucSearch)
        {
            AttributeDetails objAttrib = new AttributeDetails();
            string[] arrData = null;
            string strLine = "";
            string strRefId = "";
            string sVal = string.Empty;
            Util objUtil = new Util(GlobalOp.sAppPath, GlobalOp.sEXEPath);
            SearchList = new ObservableCollection<SearchResultModel>();
            try
            {
                // Both "\n" and "\r" are separators and empty entries are dropped, so CRLF text
                // gives one entry per line.
                arrData = strData.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
                if ((arrData.Length > 0 && (UserDetails.IDRIVEAPPLICATION == 1 || UserDetails.IDRIVEAPPLICATION == 4)) || (arrData.Length > 0 && (UserDetails.IDRIVEAPPLICATION == 2 || UserDetails.IDRIVEAPPLICATION == 3)))
                {
                    Boolean on_Loop = true;

                    int itemCount = 0;

                    itemCount = arrData.Length;
                    for (long nCount = 0; nCount < itemCount; nCount++)
                    {
                        if (nCount % 100 == 0)
                        {
                            objUtil.ReadUTF8file(GlobalOp.sAppPath, GlobalOp.sTerminateFile, ref sVal);
                            if (sVal.Equals("3")) // 3 denotes aborted ..cancellation
                                break;
                        }
                        if (arrData[nCount] != "")
                        {
                            strLine = arrData[nCount];
                            int nXmlPos = strLine.IndexOf('<');
                            if (nXmlPos > 0)
                                strLine = strLine.Substring(nXmlPos);

                            if (strLine.StartsWith("<") && strLine.EndsWith("/>"))
                            {

                                objXmlparser.XMLParser(GlobalOp, strLine, ref objAttrib);
                                if (objAttrib.fName != "")
                                {
                                    if (on_Loop)
                                    {
                                        on_Loop = false;
                                    }
                                    if (objAttrib.fRefId != null || objAttrib.fRefId != "")
                                    {
                                        // strRefId ends up as the reference id of the last item
                                        // added and is passed to SetSearchPages.
                                        strRefId = objAttrib.fRefId;
                                    }

                                    SearchList.Add(CreateSearchObj(objAttrib));
                                }
                            }
                        }
                    }
                    if (m_ItemCount < strucSearch.nMaxLimit && m_FrwdBckButtton != 0)
                        m_IsLastPage = true;

                    // A button value of 3 skips both the page update and the count update.
                    if (m_FrwdBckButtton != 3)
                    {
                        if (m_FrwdBckButtton > 0)
                        {
                            SetSearchPages(m_StartPage, "", strRefId);
                        }

                        UpadateSearchCount(strucSearch);
                    }
                    return true;
                }//end of if rowview >1
                else
                    return false;
            }//end of try
            catch (Exception ex)
            {
                Write_Trace("AddtoListView: " + ex.Message);
                return false;
            }
            finally
            {
                ShowProcessing(false, "");
            }
        }// end of AddtoListView

        #region CreateSearchObj
        /// <summary>
        /// Create SearchItem Object
        /// </summary>
        /// <param name="XmlAttrib"></param>
        /// <returns></returns>
        private SearchResultModel CreateSearchObj(AttributeDetails XmlAttrib)
        {
            SearchResultModel objListItem = new SearchResultModel
                (
                    XmlAttrib.fName,
                    XmlAttrib.fVersion,
                    XmlAttrib.fSize,
                    XmlAttrib.fMod_Time,
                    XmlAttrib.fRefId
                );
            // Removing each handler before adding it keeps it attached only once on this item.
            objListItem.ItemSelected -= Add;
            objListItem.ItemSelected += Add;
            objListItem.ItemDeSelected -= Remove;
            objListItem.ItemDeSelected += Remove;

            return objListItem;
        }
        #endregion

        /// <summary>
        /// Adds the filtered items to the list view.
        /// </summary>
        /// <param name="arrItem">items array</param>
        public void AddingItemsToListView(AttributeDetails arrItem, Util objUtil)
        {
            try
            {
                if (arrItem.frestype.ToUpper() != "D" && !arrItem.fName.StartsWith("/"))
                {
                    arrItem.fName = "/"+arrItem.fName;
                }
                SearchList.Add(CreateSearchObj(arrItem));
            }
            catch (Exception ex)
            {
                Write_Trace("AddingItemsToListView: " + ex.Message);
            }
        }

        #region useful functions
        private void ShowProcessing(bool show, string str)
        {

        }

        /// <summary>
        /// Sets the search pages.
        /// </summary>
        /// <param name="start">start</param>
        /// <param name="end">end</param>
        /// <param name="refid">ref id</param>
        private void SetSearchPages(string start,
            string end,
            string refid)
        {
        }

        /// <summary>
        /// Updates the search count.
        /// </summary>
        private void UpadateSearchCount(GlobalType.SearchMethods strucSearch)
        {
        }
        #endregion

        /// <summary>
        /// Write Trace
        /// </summary>
        /// <param name="str"></param>
        public void Write_Trace(string str)
        {
            try
            {
                GlobalOperation GlobalOp = new GlobalOperation();
                Util objUtil = new Util(GlobalOp.sLogPath, GlobalOp.sEXEPath);
                objUtil.Write_Trace(str);
            }
            catch
            { }
        }

        #region P/Invoke Requirements

        #region CONST
        /// <summary>
        /// GWL_WNDPROC is the Win32 index for a window procedure in SetWindowLong calls, and 0x4A
        /// is the WM_COPYDATA message.
        /// </summary>
        const int GWL_WNDPROC = (-4);
        const int WM_COPYDATA = 0x4A;
        #endregion

        #region Struct

        /// <summary>
        /// Sequential layout matches the native COPYDATASTRUCT: dwData is a caller-defined value,
        /// cbData is the byte count and lpData points to the data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Builds profile paths as sAppPath + IBCOMMON + "\\" + user + "\\". Here IBCOMMON is the
    /// literal "IBCOMMON", not a resource lookup as in RestoreSearch.
    /// </summary>
    public class SetConfigurationSettings
    {
        /// <summary>
        /// Constructor to set the current username.
        /// </summary>
        /// <param name="sUserName">String object holding the current username.</param>
        public SetConfigurationSettings(string sUserName)
        {
            this.sUserName = sUserName;
            IBCOMMON = "IBCOMMON";
            IBWINSERVERINI = ClientConstants.IBWINSERVERINI;
            IBWINIDRIVEINI = ClientConstants.IBWINIDRIVEINI;
            IBACKUPIDRIVE = ClientConstants.IBACKUPIDRIVE;
            PVT_KEY = ClientConstants.PVTKEY;
        }

        public void SetSyncConfigurationSettings(SyncLoginOutData SyncData, GlobalOperation GlobalOp, Util objUtil)
        {
        }

        /// <summary>
        /// Writes the mapped sync user to the user's server profile and records
        /// whether the user has a sync account.
        /// </summary>
        private void SetSyncGeneralSettings(SyncLoginOutData SyncData, GlobalOperation GlobalOp, Util objUtil, string configFilePath)
        {
            // A mapped user writes SYNCUSER and HasSyncAccount=1 to the "Sync" section and updates
            // the in-memory sync username. Otherwise only HasSyncAccount=0 is written, and the
            // stored SYNCUSER and in-memory name are left as they are.
            if (!string.IsNullOrEmpty(SyncData.strMappedSyncUser))
            {
                objUtil.WriteUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, "Sync", "SYNCUSER", SyncData.strMappedSyncUser);
                objUtil.WriteUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, "Sync", "HasSyncAccount", "1");
                UserDetails.GetUserDetailsObj().sSyncUsername = SyncData.strMappedSyncUser;
            }
            else
            {
                objUtil.WriteUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, "Sync", "HasSyncAccount", "0");
            }
        }

        /// <summary>
        /// Encodes the evs settings like sync username, password and private key, 
        /// that were set using private key and cpl file.
        /// </summary>
        private void EncodeEVSIfSyncEnabled(GlobalOperation GlobalOp, Util objUtil)
        {
            // Does anything only for application value 2 with sync enabled. The files are written
            // to a folder named after the trimmed sync username, in Unicode.
            if (UserDetails.IDRIVEAPPLICATION == 2)     // performing some actions only if user is EVS user
            {
                if (objUtil.IsSyncEnabled(sUserName))
                {
                    objUtil.WriteFile(GlobalOp.sAppPath + IBCOMMON + "\\" + UserDetails.GetUserDetailsObj().sSyncUsername.Trim() + "\\", UserDetails.GetUserDetailsObj().sSyncUsername.Trim() + ".txt", Util.EncryptPwd(UserDetails.GetUserDetailsObj().sSyncPassword), System.Text.Encoding.Unicode);

                    if (CurrentUserData.PrivateKey != "")
                        objUtil.WriteFile(GlobalOp.sAppPath + IBCOMMON + "\\" + UserDetails.GetUserDetailsObj().sSyncUsername.Trim() + "\\", PVT_KEY, Util.EncryptPwd(CurrentUserData.PrivateKey), System.Text.Encoding.Unicode);

                    // The password is encoded whenever both username and password are non-empty.
                    // The key is encoded only when that user's ibwtempenctxt file does not exist.
                    if (UserDetails.GetUserDetailsObj().sSyncUsername != string.Empty && UserDetails.GetUserDetailsObj().sSyncPassword != string.Empty)
                    {
                        Encode_EVS(objUtil, "stringencodepswd");

                        if (!File.Exists(GlobalOp.sAppPath + IBCOMMON + "\\" + UserDetails.GetUserDetailsObj().sSyncUsername.Trim() + "\\ibwtempenctxt"))
                            Encode_EVS(objUtil, "stringencodekey");
                    }
                }
            }
        }

        /// <summary>
        /// Method to fill the config settings and check the data center and user name for evs and rsync.
        /// </summary>
        /// <param name="GlobalOp"> Member object parameter for IDComponent GlobalOp</param>
        /// <param name="objUtil">Member object parameter for IDComponent Util</param>
        /// <param name="configFilePath">String object as the config file path.</param>
        private string SetSyncSettingsIfNotPrivateCloud(GlobalOperation GlobalOp, Util objUtil, string configFilePath)
        {
            try
            {
                string sSetUsername = string.Empty;
                // sSetUsername holds the DATACENTER value. The ToUpper comparison matches
                // "PRIVATECLOUD" in any case, and any other value, including empty, sets
                // bPrivateCloud to false.
                objUtil.ReadUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\" + sUserName + "\\", IBWINSERVERINI, IBACKUPIDRIVE, "DATACENTER", ref sSetUsername);
                if(!string.IsNullOrEmpty(sSetUsername) && sSetUsername.ToUpper() == "PRIVATECLOUD")
                {
                    UserDetails.GetUserDetailsObj().bPrivateCloud = true;
                }
                else
                {
                    UserDetails.GetUserDetailsObj().bPrivateCloud = false;
                }
                //Private cloud does'nt need these configuration settings.
                if (UserDetails.IDRIVEAPPLICATION == 1 && !UserDetails.GetUserDetailsObj().bPrivateCloud)
                {
                    // An empty path falls back to the user's folder plus Util.SyncConfigFile. The
                    // method returns whatever configFilePath holds when the try finishes or fails.
                    if (string.IsNullOrEmpty(configFilePath))
                    {
                        configFilePath = GlobalOp.sAppPath + IBCOMMON + "\\" + sUserName + "\\" + Util.SyncConfigFile(GlobalOp.sAppPath);
                    }
                    string syncPrivateKey = CurrentUserData.PrivateKey;

                    string sProxy = string.Empty;
                    string sProxyUser = string.Empty;
                    string sProPortVal = string.Empty;
                    string ProxyType = string.Empty;

                    objUtil.ReadUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\", IBWINIDRIVEINI, "Proxy", "ProxyType", ref ProxyType);
                    objUtil.ReadUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\", IBWINIDRIVEINI, "Proxy", "ProxyName", ref sProxy);
                    objUtil.ReadUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\", IBWINIDRIVEINI, "Proxy", "ProxyUser", ref sProxyUser);
                    objUtil.ReadUserProfile(GlobalOp.sAppPath + IBCOMMON + "\\", IBWINIDRIVEINI, "Proxy", "ProxyPort", ref sProPortVal);
                    string tempProxy = string.Empty;
                    objUtil.Read_File("LocalPath" + IBCOMMON + "\\", "ibpwtemptxt", ref tempProxy);
                }
                
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Set sync details: " + ex.ToString());
            }
            return configFilePath;
        }

        /// <summary>
        /// Encodes using the USERNAME, PASSWORD and optionally PRIVATE KEY.
        /// </summary>
        /// <param name="objUtil">IDComponent object to Encode EVS using the UserName, Password along with Private key.</param>
        /// <param name="sOptType">Types of the string to encode like PASSWORD or Key.</param>
        private void Encode_EVS(Util objUtil, string sOptType)
        {
            try
            {
                string sEncodedPwd = string.Empty;
                new EVSEncode(UserDetails.GetUserDetailsObj().sUsername, sOptType, objUtil, UserDetails.IDRIVEAPPLICATION, UserDetails.GetUserDetailsObj().bIsRsyncUser).cont_EVSEncode();
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in Encode_EVS, Reason: " + ex.Message);
            }
        }


        #region Members Declared

        /// <summary>
        /// Set once in the constructor and only read afterwards.
        /// </summary>
        string sUserName = string.Empty;
        string IBCOMMON = string.Empty;
        string IBWINSERVERINI = string.Empty;
        string IBWINIDRIVEINI = string.Empty;
        string IBACKUPIDRIVE = string.Empty;
        string PVT_KEY = string.Empty;
        #endregion
    }
}
