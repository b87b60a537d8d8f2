/*
 * Loads the version list for one path by running a "versions" operation and filling a shared
 * ObservableCollection with the parsed records. The constructor stores the collection, path and
 * globals; cont_VersisonHistory then sets up a GlobalOperation with its own argument, output,
 * error and terminate files. For some application modes or local backups it first rewrites the
 * path, and may run a search on a worker thread to find the real source path. It then awaits
 * ThreadInterfaceAsync and, on success, raises IsVersionLoadCompleted, reads the output file and
 * rebuilds the collection from its self-closing XML lines. Otherwise it raises the error event;
 * exceptions are only written to the trace.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Management;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows;
using System.Threading;
using System.Windows.Controls;

using TalmeLin.Models;
using IDComponent.Utility;
using IDComponent.LDB;
using BriveDorMessageBox;
using Client.Utility;

namespace Client.ClientEVSOperations
{
    public class VersionHistory
    {
        #region delegateCalls
        public delegate void IsVersionLoadComplete(string val);  //EVS Delegate
        /// <summary>
        /// Raised with m_VersionPath, which by then may have had its '/' characters replaced by
        /// '\'; it fires before the collection is cleared and refilled.
        /// </summary>
        public event IsVersionLoadComplete IsVersionLoadCompleted;//Variable to call delegate

        public delegate void IsVersionLoadCompleteWitherror();  //EVS Delegate
        /// <summary>
        /// Raised when the operation did not execute or reported error text; exceptions caught in
        /// cont_VersisonHistory do not raise it.
        /// </summary>
        public event IsVersionLoadCompleteWitherror IsVersionLoadCompletedWitherror;//Variable to call delegate
        #endregion

        #region globalVariables

        /// <summary>
        /// Holds the caller's collection object, so Clear and Add here change what the caller sees.
        /// </summary>
        private ObservableCollection<VersionClass> _versions;

        private string m_VersionPath = "";

        IDComponent.Utility.EVSGlobals objGlobal;
        #endregion

        #region Constructor
        /// <summary>
        /// Shared out target for every VerifyAndReassignFileName call; each result is copied into
        /// m_GlobalOp before the next call overwrites it.
        /// </summary>
        string sVerificationCheck = "";
        public VersionHistory(ref ObservableCollection<VersionClass> VersionCollection,
            string path, EVSGlobals objGlobalParam)
        {
            objGlobal = objGlobalParam;
            _versions = VersionCollection;
            m_VersionPath = path;
        }
        #endregion

        #region continueVersionHistory
        public async void cont_VersisonHistory(bool bIsLocalBkp, string deviceID, bool isTrash)
        {
            GlobalType.SearchMethods strucSearch = new GlobalType.SearchMethods();
            GlobalType.RenameDetail strucRename = new GlobalType.RenameDetail();
            string sUploadSpeed = "";
            GlobalOperation m_GlobalOp = new GlobalOperation();
            Util objUtil = new Util(m_GlobalOp.sLogPath, m_GlobalOp.sEXEPath);
            AttributeDetails m_XMLAttribs = new AttributeDetails();
            Parser xmlparser = new Parser();
            string topFolder, sDestPath = "";
            int nPos = -1;
            EVSLDBOPerations objLDBOper = null;
            Thread m_Thread;
            ExecuteThread m_threadExecute = new ExecuteThread();
            try
            {
                m_GlobalOp.OpType = "versions";
                // Each working file name goes through VerifyAndReassignFileName, and the name it
                // returns is what the operation uses.
                objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "Version_args", ".txt", out sVerificationCheck);
                m_GlobalOp.sArgsFile = sVerificationCheck;
                m_GlobalOp.deviceID = deviceID;
                objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "OutputFile_Version", ".txt", out sVerificationCheck);
                m_GlobalOp.sOutputLog = sVerificationCheck;
                objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "ErrortFile_Version", ".txt", out sVerificationCheck);
                m_GlobalOp.sErrorLog = sVerificationCheck;
                // Assigned before the slash replacement below, so unless the search later replaces
                // it, sSourcePath keeps the path as it was passed in.
                m_GlobalOp.sSourcePath = m_VersionPath;
                objUtil.VerifyAndReassignFileName(m_GlobalOp.sAppPath, "version_term_" + Util.CurrentUser(m_GlobalOp.sAppPath), ".txt", out sVerificationCheck);
                m_GlobalOp.sTerminateFile = sVerificationCheck;
                m_GlobalOp.nTotRetryCount = 4;
                if (isTrash)
                {
                    strucSearch.Trash = isTrash;
                }
                // This branch runs only when IDRIVEAPPLICATION is 2 or 3, or for a local backup.
                if ((UserDetails.IDRIVEAPPLICATION == 2 || UserDetails.IDRIVEAPPLICATION == 3)
                    || (bIsLocalBkp))
                {
                    //Unsupported character and white space
                    //Appended Drive letter into local backup path and replacing / -> \ 
                    m_VersionPath = m_VersionPath.Replace('/', '\\');
                    // The search starts at index 1 so a leading '\' is skipped. For "\Docs\a.txt",
                    // nPos is 5 and topFolder is "Docs"; for "Docs" there is no later '\', so the
                    // whole trimmed path is used.
                    nPos = m_VersionPath.IndexOf('\\', 1);
                    if (nPos > 0)
                    {
                        topFolder = m_VersionPath.Substring(0, nPos).Trim('\\');
                    }
                    else
                    {
                        topFolder = m_VersionPath.Trim('\\');
                    }
                    //Unsupported character and white space
                    //Appended Drive letter into local backup path and replacing ions / -> \ 
                    m_GlobalOp.sDestPath = objUtil.GetPortablePath(m_GlobalOp.sAppPath) + m_GlobalOp.sUsername + "\\" + topFolder + "\\";
                    m_GlobalOp.nPortable = UserDetails.IDRIVEAPPLICATION;
                    objUtil.ReadUserProfile(m_GlobalOp.sAppPath + m_GlobalOp.sUsername + "\\", "", "", "ENCPATH", ref sDestPath);
                    // The search below runs only when the ENCPATH profile value is empty or equals
                    // "1".
                    if (string.IsNullOrEmpty(sDestPath) || sDestPath.Equals("1"))
                    {
                        nPos = -1;
                        objLDBOper = PortableEVSLDBOPerations.GetPortableLDBObject(m_GlobalOp.sAppPath, m_GlobalOp.sEXEPath, Util.CurrentUser(m_GlobalOp.sAppPath),
                                                            objUtil.GetPortableDrive(objUtil.APPDATA_PATH, false));
                        strucSearch.delete = true;
                        strucSearch.nMaxLimit = 3;
                        // Splits the path at its last '\'. For "\Docs\a.txt", sUploadSpeed becomes
                        // "a.txt" and sDestPath becomes "\Docs\" before ConvertToUnixPath.
                        nPos = m_VersionPath.LastIndexOf("\\");
                        if (nPos >= 0)
                        {
                            sUploadSpeed = m_VersionPath.Substring(nPos + 1);
                            sDestPath = m_VersionPath.Substring(0, nPos + 1);
                            sDestPath = Util.ConvertToUnixPath(sDestPath);
                        }
                        // The search argument wraps the name in a double quote and then a single
                        // quote on each side.
                        m_Thread = new Thread(() =>
                        {
                            objLDBOper.DB_GetDatabaseOperations(m_GlobalOp.sAppPath, m_GlobalOp.sUsername, sDestPath, "search_term.txt", m_GlobalOp.sLocalTemp,
                                             m_GlobalOp.sAppPath + m_GlobalOp.sLocalTemp + "\\" + "OutFile_Search.txt", "\"'" + sUploadSpeed + "'\"",
                                             "search",
                                             m_GlobalOp.sPortablePath, strucSearch, "");
                        });
                        m_Thread.Start();
                        // Polls every 2 ms and pumps Windows Forms messages until the search
                        // thread ends, so the result file is complete before it is read.
                        while (m_Thread.IsAlive)
                        {
                            System.Threading.Thread.Sleep(2);
                            System.Windows.Forms.Application.DoEvents();
                        }
                        objUtil.Read_File(m_GlobalOp.sAppPath + Util.CurrentUser(m_GlobalOp.sAppPath) + "\\IDTEMP\\", "OutFile_Search.txt", ref sUploadSpeed);
                        // Deletes the search result right after reading it, so a later run cannot
                        // pick up a stale result.
                        File.Delete(m_GlobalOp.sAppPath + Util.CurrentUser(m_GlobalOp.sAppPath) + "\\IDTEMP\\OutFile_Search.txt");
                        m_GlobalOp.sPortablePath = objUtil.GetPortablePath(m_GlobalOp.sAppPath) + m_GlobalOp.sUsername + "\\";
                        // The first character of the search result is dropped before it is joined
                        // to the portable path; an empty result leaves sSourcePath unchanged.
                        if (!string.IsNullOrEmpty(sUploadSpeed))
                            m_GlobalOp.sSourcePath = m_GlobalOp.sPortablePath + sUploadSpeed.Substring(1);
                        // Resets the delete flag and limit so the versions call below does not
                        // receive search-only settings; Trash stays as set earlier.
                        sUploadSpeed = string.Empty;
                        strucSearch.delete = false;
                        strucSearch.nMaxLimit = 0;
                    }
                    m_GlobalOp.bIsLocalBackup = bIsLocalBkp;
                }

                // The operation runs on the thread pool; the code after await reads its output and
                // changes the collection.
                TaskResults res = await Task.Run(() =>
                {
                    return m_threadExecute.ThreadInterfaceAsync(m_GlobalOp, strucSearch, strucRename, false, null);
                });
                // Success needs both an executed result and empty error text; on failure the
                // collection is left as it was.
                if (res.isExecuted && string.IsNullOrEmpty(res.errors))
                {
                    IsVersionLoadCompleted(m_VersionPath);
                    string strData = "";
                    // Reads the output file named by sOutData from the local temp folder; an empty
                    // read leaves the collection cleared but empty.
                    objUtil.ReadUTF8file(m_GlobalOp.sAppPath + "\\" + m_GlobalOp.sLocalTemp + "\\", m_threadExecute.sOutData, ref strData, 0);
                    ClearItemsFromListView();
                    if (strData != "")
                    {
                        AddtoListView(strData, xmlparser, m_XMLAttribs, m_GlobalOp);
                    }
                }
                else
                {
                    IsVersionLoadCompletedWitherror();
                }
            }
            catch (Exception e)
            {
                objUtil.Write_Trace("Error in VersionHistory.cont_VersisonHistory: " + e.Message.ToString());
            }
        }

        #region Add to list view
        /// <summary>
        /// Returns false when the data has fewer than two split entries or when parsing or adding
        /// throws. In that case records added before the failure stay in the collection.
        /// </summary>
        private bool AddtoListView(string strData, Parser xmlparser, AttributeDetails m_XMLAttribs, GlobalOperation m_GlobalOp)
        {
            string[] sCheckData = null;
            string sLocalData = "";
            try
            {
                // Splitting on both '\n' and '\r' turns each CRLF into an empty entry, which the
                // check below skips. A single line with no line break gives length 1, so nothing
                // is added.
                sCheckData = strData.Split('\n', '\r');
                if (sCheckData.Length >= 2)
                {
                    for (int nC = 0; nC < sCheckData.Length; nC++)
                    {
                        if (sCheckData[nC] != "")
                        {
                            sLocalData = sCheckData[nC];
                            // Only lines that start with '<' and end with "/>" are parsed; other
                            // output lines are ignored.
                            if (sLocalData.StartsWith("<") && sLocalData.EndsWith("/>"))
                            {
                                // The same AttributeDetails object is refilled for each line, and
                                // its values are copied into a new VersionClass straight away.
                                xmlparser.XMLParser(m_GlobalOp, sLocalData, ref m_XMLAttribs);
                                AddingItemsToListView(m_XMLAttribs);
                            }
                        }
                    }
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                Write_Trace("AddtoListView: " + e.Message);
                return false;
            }
        }


        public void ClearItemsFromListView()
        {
            _versions.Clear();
        }

        public void AddingItemsToListView(AttributeDetails arrItem)
        {
            // If the version conversion throws, the exception reaches AddtoListView's catch, which
            // ends the loop for all remaining lines.
            _versions.Add(new VersionClass()
            {
                Version = Convert.ToInt32(arrItem.fVersion),
                Size = FormatSize(arrItem.fSize),
                dttime = arrItem.fMod_Time
            }); ;

        }

        #region FormatSize
        /// <summary>
        /// Converts the byte count to int64 text, parses it and formats it; any failure is traced
        /// and returns "0" instead of throwing.
        /// </summary>
        private string FormatSize(string bytes)
        {
            string sFormattedsize = "0";
            try
            {
                GlobalOperation m_GlobalOp = new GlobalOperation();
                sFormattedsize = Util.FormatSize(long.Parse(Util.ConvertToType("int64", bytes))).ToString();
                return sFormattedsize;
            }
            catch (Exception ex)
            {
                Write_Trace("Error in VersionHistory.FormatSize: " + ex.Message.ToString());
                return "0";
            }
        }
        #endregion

        #endregion

        #endregion

        #region Write_Trace

        /// <summary>
        /// Writes information to Trace
        /// </summary>
        /// <param name="str">The information to be written</param>
        public void Write_Trace(string str)
        {
            // A new GlobalOperation and Util are built for each call, and any exception is
            // swallowed so that tracing never fails its caller.
            try
            {
                GlobalOperation m_GlobalOp = new GlobalOperation();
                Util objUtil = new Util(m_GlobalOp.sLogPath, m_GlobalOp.sEXEPath);
                objUtil.Write_Trace(str);
            }
            catch (Exception) { };
        }
        #endregion
    }
}
