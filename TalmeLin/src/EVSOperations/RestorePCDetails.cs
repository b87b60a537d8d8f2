/*
 * Builds the list of backup devices a user can restore from, and only on a dedup server.
 * GetDeviceList picks the source from the tree type given to the constructor. The online path runs
 * a getdevicelist operation through ExecuteThread, using per-call argument, output and error
 * files, then parses device-bucket lines from the output file. Every other tree type reads local
 * backup entries from a dbpaths.xml file under the portable drive. Both paths log errors through
 * the shared Util instance instead of throwing. CallBackResult packs an operation and an item path
 * as IAsyncResult state.
 */
using IDComponent.AppResource;
using IDComponent.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace TalmeLin.EVSOperations
{
    /// <summary>
    /// Resolves restore devices for one tree type. It keeps a Util instance, built from the current
    /// user's app path, exe path and profile name, for file access and trace logging.
    /// </summary>
    public class RestorePCDetails
    {
        /// <summary>
        /// Instance variable for Util class
        /// </summary>
        private Util objUtil;
        /// <summary>
        /// Set once at construction. Only OnlineTreeview sends GetDeviceList to the server query;
        /// every other value reads the local dbpaths.xml.
        /// </summary>
        private AuthListType RestoreTreeType;
        public bool isSucess;
        #region Global

        private string AppPath = string.Empty;
        private string ExePath = string.Empty;
        private string ProfileName = string.Empty;
        private string IBWINSERVERINI = string.Empty;
        private string IBWINIDRIVEINI = string.Empty;
        private string ELMERAIDRIVE = string.Empty;
        private string IBCOMMON = string.Empty;

        #endregion Global

        #region Constructor

        /// <summary>
        /// Copies the current user's paths and profile name once, so an existing instance does not
        /// see a later change of user. The other values come from resource lookups by key, and
        /// IBCOMMON is set as a literal.
        /// </summary>
        public RestorePCDetails(AuthListType authListType)
        {
            AppPath = Utility.CurrentUserData.AppPath;
            ExePath = Utility.CurrentUserData.ExePath;
            ProfileName = Utility.CurrentUserData.ProfileName;
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            IBCOMMON = "IBCOMMON";
            objUtil = new Util(AppPath, ExePath, ProfileName);
            RestoreTreeType = authListType;
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Returns an empty collection when the machine is not a dedup server. The online path can
        /// also return null when the server operation fails, so callers must handle both cases.
        /// </summary>
        public async Task<System.Collections.ObjectModel.ObservableCollection<ComboBoxItemDeviceID>> GetDeviceList()
        {
            if (RestoreTreeType == AuthListType.OnlineTreeview)
            {
                return await GetOnlineDevicelist();
            }
            else
            {
                return await GetLocalDevicelist();
            }

        }

        /// <summary>
        /// Builds the dbpaths.xml path from the portable drive, the ELMERAIDRIVE resource, a Local
        /// folder and the username, converts it to a Windows path and parses it. If building the
        /// path throws, the error is traced and the empty list is returned.
        /// </summary>
        private async Task<System.Collections.ObjectModel.ObservableCollection<ComboBoxItemDeviceID>> GetLocalDevicelist()
        {
            System.Collections.ObjectModel.ObservableCollection<ComboBoxItemDeviceID> localDeviceIDNodes = new System.Collections.ObjectModel.ObservableCollection<ComboBoxItemDeviceID>();
            try
            {

                if (UtilDedup.Instance.IsDedupServer)
                {
                    // To read dedup Path from XML for local backup devices
                    ReadOutputFileContentforLocalBkp(Util.ConvertToWinPath(objUtil.GetPortableDrive(AppPath, false) + ELMERAIDRIVE + "Local\\" + Utility.CurrentUserData.Username + "\\dbpaths.xml"), ref localDeviceIDNodes);
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in RestorePCDetails.GetLocalDevicelist: " + ex.Message.ToString());
            }
            return localDeviceIDNodes;
        }

        // To read dedup Path from XML for local backup devices
        public void ReadOutputFileContentforLocalBkp(string path, ref System.Collections.ObjectModel.ObservableCollection<ComboBoxItemDeviceID> deviceIDList)
        {
            // Reads the file line by line and treats each line containing dbpathinfo as a complete
            // XML element. Each such line adds one device from its deviceid, nickname and
            // serverroot attributes. Entries are appended to the caller's collection, which is
            // never cleared.
            try
            {
                using (StreamReader readFile = new StreamReader(path))
                {
                    // Once the reader is open, the path parameter is reused to hold each line.
                    while ((path = readFile.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(path) && path.Contains("dbpathinfo"))
                        {
                            try
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.LoadXml(path);
                                // The raw deviceid is wrapped between the fixed prefix 5c0b and
                                // suffix 4b5z, the same wrapping the online list uses.
                                string deviceID = "5c0b" + doc.SelectSingleNode("dbpathinfo").Attributes.GetNamedItem("deviceid").Value + "4b5z";
                                string nickname = doc.SelectSingleNode("dbpathinfo").Attributes.GetNamedItem("nickname").Value;
                                string serverRoot = doc.SelectSingleNode("dbpathinfo").Attributes.GetNamedItem("serverroot").Value;
                                deviceIDList.Add(new ComboBoxItemDeviceID()
                                {
                                    DeviceID = deviceID,
                                    NickName = nickname,
                                    ServerRoot = serverRoot
                                });
                            }
                            catch (Exception ex)
                            {
                                // A malformed line or a missing attribute skips only that line,
                                // and reading continues with the next one.
                                objUtil.Write_Trace("Error in RestorePCDetails.ReadOutputFileContentforLocalBkp: " + ex.Message.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers a missing or unreadable file and leaves the collection as it was.
                objUtil.Write_Trace("Error in RestorePCDetails.ReadOutputFileContentforLocalBkp: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Runs the getdevicelist operation on a worker thread and parses its output file. It
        /// returns null when the operation reports an error, an empty collection on a non-dedup
        /// server, and whatever was already added if an exception occurs.
        /// </summary>
        private async Task<System.Collections.ObjectModel.ObservableCollection<ComboBoxItemDeviceID>> GetOnlineDevicelist()
        {
            var deviceIDNodes = new System.Collections.ObjectModel.ObservableCollection<ComboBoxItemDeviceID>();
            if (UtilDedup.Instance.IsDedupServer)
            {
                Client.Utility.GlobalOperation GlobalOp = new Client.Utility.GlobalOperation();
                Client.ClientEVSOperations.ExecuteThread executeThread = new Client.ClientEVSOperations.ExecuteThread();
                IDComponent.Utility.GlobalType.SearchMethods strucSearch = new IDComponent.Utility.GlobalType.SearchMethods();
                IDComponent.Utility.GlobalType.RenameDetail strucRename = new IDComponent.Utility.GlobalType.RenameDetail();
                try
                {
                    // Credentials and paths are taken from the current user at call time and reach
                    // ExecuteThread inside GlobalOp.
                    GlobalOp.sUsername = TalmeLin.Utility.CurrentUserData.Username;
                    GlobalOp.sPassword = TalmeLin.Utility.CurrentUserData.Password;
                    GlobalOp.sPvtKey = TalmeLin.Utility.CurrentUserData.PrivateKey;
                    GlobalOp.sAppPath = TalmeLin.Utility.CurrentUserData.AppPath;
                    GlobalOp.sEXEPath = TalmeLin.Utility.CurrentUserData.ExePath;
                    GlobalOp.OpType = "getdevicelist";
                    // A new GUID makes the argument, output and error file names unique per call,
                    // so concurrent requests do not overwrite each other's files.
                    // VerifyAndReassignFileName returns the final name through output.
                    string id = System.Guid.NewGuid().ToString();
                    string output = string.Empty;
                    objUtil.VerifyAndReassignFileName(GlobalOp.sAppPath, "DeviceList_Args_" + id, ".txt", out output);
                    GlobalOp.sArgsFile = output;
                    objUtil.VerifyAndReassignFileName(GlobalOp.sAppPath, "Outfile_DeviceList_" + id, ".txt", out output);
                    GlobalOp.sOutputLog = output;
                    output = "";
                    objUtil.VerifyAndReassignFileName(GlobalOp.sAppPath, "ErrorFile_Devicelist_" + id, ".txt", out output);
                    GlobalOp.sErrorLog = output;
                    output = "";
                    // Unlike the other files, the terminate file name depends only on the current
                    // user, so all calls for that user share it.
                    objUtil.VerifyAndReassignFileName(GlobalOp.sAppPath, "devicelist_term_" + IDComponent.Utility.Util.CurrentUser(GlobalOp.sAppPath), ".txt", out output);
                    GlobalOp.sTerminateFile = output;

                    GlobalOp.nTotRetryCount = 4;
                    GlobalOp.pWinProcess = Process.GetCurrentProcess();
                    // When the output file is read back, this temp folder is prefixed with
                    // sAppPath.
                    GlobalOp.sLocalTemp = IDComponent.Utility.Util.CurrentUser(AppPath) + "\\IDTEMP";
                    GlobalOp.nPortable = Client.Utility.UserDetails.IDRIVEAPPLICATION;
                    // Writes 0 into the terminate file before the operation starts.
                    WriteTerminateFile(GlobalOp.sTerminateFile, "0");
                    GlobalOp.bIsLocalBackup = false;
                    GlobalOp.nTotRetryCount = 4;
                    GlobalOp.sDestPath = "//";
                    string itemPath = string.Empty;
                    CallBackResult cbResult = new CallBackResult(GlobalOp, itemPath);
                    cbResult.IsSuccess = true;
                    // Task.Run moves the whole async call off the calling thread, and the await
                    // resumes here with its TaskResults.
                    var objResult = await Task.Run(async () =>
                    {
                        return await executeThread.ThreadInterfaceAsync(GlobalOp, strucSearch, strucRename, false, null);
                    });
                    // Success needs both the executed flag and an empty error string; anything
                    // else takes the failure branch.
                    if (objResult.isExecuted && string.IsNullOrEmpty(objResult.errors))
                    {
                        string tempOutput = string.Empty;
                        // Reads the file named by executeThread.sOutData, which the operation
                        // sets, from the temp folder into tempOutput.
                        if (!objUtil.ReadUTF8file(GlobalOp.sAppPath + GlobalOp.sLocalTemp + "\\", executeThread.sOutData, ref tempOutput, 0))
                        {
                            deviceIDNodes = null;
                        }
                        // Splitting on both CR and LF with empty entries removed handles CRLF and
                        // LF line endings alike.
                        string[] lines = tempOutput.Split(new string[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string line in lines)
                        {
                            // Only self-closing tag lines are parsed. Attribute values are found
                            // by searching for the name followed by an equals sign and a quote,
                            // not with an XML parser.
                            if (line.StartsWith("<") && line.EndsWith("/>"))
                            {
                                string bucketType = Util.GetAttributeValue("bucket_type=\"", line);
                                if (bucketType == "D")//bucket type value as 'D' denotes device bucket
                                {
                                    string deviceid_encry = Util.GetAttributeValue("device_id=\"", line);
                                    // For device_id="abc" the stored DeviceID is "5c0babc4b5z",
                                    // the same form as local entries.
                                    string deviceID = "5c0b" + deviceid_encry + "4b5z";
                                    deviceIDNodes.Add(new ComboBoxItemDeviceID()
                                    {
                                        ServerRoot = Util.GetAttributeValue("server_root=\"", line),
                                        DeviceID = deviceID,
                                        NickName = Util.GetAttributeValue("nick_name=\"", line),
                                        OperatingSystem = Util.GetAttributeValue("os=\"", line),
                                        BucketCreationTime = Util.GetAttributeValue("bucket_ctime=\"", line),
                                        IpAddress = Util.GetAttributeValue("ip=\"", line),
                                        Location = Util.GetAttributeValue("loc=\"", line),
                                        UID = Util.GetAttributeValue("uid=\"", line),
                                        IsDesktopBucket = true
                                    });
                                }
                            }
                        }
                    }
                    else
                    {
                        // The error is lowercased before the comparison, so this message in any
                        // casing sets the flag that marks private key authentication as failed.
                        if (objResult.errors.ToLowerInvariant() == "encryption verification failed")
                        {
                            TalmeLin.ViewModelServices.ViewModelService.Instance.IsPrivateKeyAuthenticationFailed = true;
                        }
                        // Null, rather than an empty collection, marks a failed request for the
                        // caller.
                        deviceIDNodes = null;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only traced, and the method still returns the current
                    // collection.
                    objUtil.Write_Trace("Error in RestorePCDetails.GetOnlineDevicelist: " + ex.Message.ToString());
                }
            }
            return deviceIDNodes;
        }
        /// <summary>
        /// Method to create terminate file
        /// </summary>
        /// <param name="file">File name</param>
        public void WriteTerminateFile(string file, string data)
        {
            // A fresh GlobalOperation supplies the log, exe and app paths here, instead of the
            // caller's instance or this object's fields.
            Client.Utility.GlobalOperation GlobalOp = new Client.Utility.GlobalOperation();
            Util fileUtil = new Util(GlobalOp.sLogPath, GlobalOp.sEXEPath);
            try
            {
                fileUtil.WriteintoUTF8file(GlobalOp.sAppPath, file, data, true);
            }
            catch (Exception ex)
            {
                // Write failures are traced through the instance Util, not the one created for
                // writing.
                objUtil.Write_Trace("Error in RestorePCDetails.WriteTerminateFile: " + ex.Message.ToString());
            }
        }
        #endregion Public Methods
    }
    /// <summary>
    /// A minimal IAsyncResult that carries a GlobalOperation and an item path. Only AsyncState and
    /// IsSuccess can be read; the wait handle and completion members throw NotSupportedException.
    /// </summary>
    public class CallBackResult : IAsyncResult
    {
        private Client.Utility.GlobalOperation _globalOp;
        public bool IsSuccess { get; set; }
        private string _itemPath;
        public CallBackResult(Client.Utility.GlobalOperation globalOp, string itemPath)
        {
            _globalOp = globalOp;
            _itemPath = itemPath;
        }
        public object AsyncState
        {
            get
            {
                // Each read builds a new list with the operation first and the item path second,
                // and callers unpack it by position.
                List<object> outPut = new List<object>();
                outPut.Add(_globalOp);
                outPut.Add(_itemPath);
                return outPut;
            }

        }

        public System.Threading.WaitHandle AsyncWaitHandle
        {
            get { throw new NotSupportedException(); }
        }

        public bool CompletedSynchronously
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsCompleted
        {
            get { throw new NotSupportedException(); }
        }
    }
}
