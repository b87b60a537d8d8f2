/*
 * Runs two kinds of backup for this partial class: SQL Server databases through SQLDetails from
 * SQLWrapperdll, and virtual machines through VmwareBackup.Vmware. StartSQLBackup unpacks a
 * delimited argument string and may swap a UNC destination for a mapped network drive found in map
 * data. When "select all" is set, it replaces the requested databases with the server's live list
 * and saves that list back to the backup set through SaveSQLServerBackupSet. It then backs up each
 * database in turn, writing status to a per-database Sqldb.ini and the session log, and reads a
 * termination file after each one. DoVMwareBackup runs the VM backup, then checks the result on
 * disk for a .vmdk file, lingering .lck folders and the backup.ini status before logging a message
 * chosen by error text. Both methods share objUtil, strLocalPath and IBCOMMON from the rest of the
 * class and report through trace, session-log and status files.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Text;
using System.Net;
using System.Management;
using System.Xml.XPath;
using IDComponent;
using IDComponent.Utility;
using SQLWrapperdll;

namespace BrimeRel
{
    internal partial class AdvMonitor
    {
        /// <summary>
        /// Returns true only when the loop stopped because the termination file read "3" after a
        /// database; a run that reaches the end of the list returns false, as does any early exit
        /// or exception. The status file named by strAdmStatus receives "3" or "1" only when the
        /// loop is reached.
        /// </summary>
        public bool StartSQLBackup(string sCmdArgs, string termfile, string strAdmStatus, string sSessionFile)
        {
            // Declared outside the try so the finally block can still see the mapped drive and the
            // destination and release the drive on every exit path.
            string drive = string.Empty;
            string destpath = string.Empty;
            try
            {
                string servername = string.Empty;
                string username = string.Empty;
                string password = string.Empty;
                string backupSetName = string.Empty;
                string backuptype = string.Empty;
                string dbname = string.Empty;
                string userName = string.Empty;
                string reSynch = string.Empty;
                string compname = string.Empty;
                string dirpath = string.Empty;
                bool bret = false;
                bool bflag = false;
                SQLDetails objSQL = new SQLDetails();

                // sCmdArgs holds two sections split by "||": nine '\b'-separated settings, then
                // the database names. Because empty sections are dropped, an argument with no
                // database section leaves one element, and arrDetails[1] throws into the outer
                // catch, which returns false.
                string[] arrDetails = sCmdArgs.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);

                // Empty entries are kept here so each setting stays at its fixed index; fewer than
                // nine fields throws IndexOutOfRangeException, which the outer catch handles.
                string[] arrBasicReq = arrDetails[0].Split(new char[] { '\b' });
                List<string> dblist = arrDetails[1].Split(new char[] { '\b' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                servername = arrBasicReq[0].ToString();
                username = arrBasicReq[1].ToString();
                password = arrBasicReq[2].ToString();
                destpath = arrBasicReq[3].ToString();
                backuptype = arrBasicReq[4].ToString();
                compname = arrBasicReq[5].ToString();
                dbname = arrBasicReq[6].ToString();
                backupSetName = arrBasicReq[7].ToString();
                userName = arrBasicReq[8].ToString();
                // Builds the per-server folder name by turning both kinds of slash into spaces,
                // e.g. "HOST\SQLEXPRESS" becomes "HOST SQLEXPRESS"; it is used later as a folder
                // under destpath.
                dirpath = servername.Replace(@"\", " ");
                dirpath = dirpath.Replace("/", " ");

                if (objSQL == null)
                {
                    objUtil.Write_Trace("SQL backup - Error in AdvMonitor.GetCommandInfoandLunch: Cannot initialize object.");
                    return false;
                }
                string strTimeStampFile = string.Empty;

                // Reuses the caller's session log when one is given so several jobs can share it;
                // otherwise a new timestamp file is created and used.
                if (string.IsNullOrEmpty(sSessionFile))
                {
                    Util.CreateTimeStampFile(ref strTimeStampFile);
                }
                else
                {
                    strTimeStampFile = sSessionFile;
                }

                objUtil.Write_Log(strTimeStampFile, "[HEADER:]", 0);
                string strMapFile = objUtil.APPDATA_PATH + IBCOMMON + @"\MapIMDet.txt";

                // A UNC destination must be reached through a mapped drive letter. compname is the
                // UNC prefix that is later replaced inside destpath, so it must match destpath's
                // text exactly, because string.Replace is case-sensitive.
                if (destpath.StartsWith(@"\\"))
                {
                    bool bFile = false;
                    bool bFile1 = false;
                    // Trailing backslashes are removed so the name matches the form stored in the
                    // map data.
                    string strPath1 = compname.TrimEnd(new char[] { '\\' });
                    MapDriveUNCInfo objUncPathInfo = objUtil.ReadMapInformation(string.Empty, strPath1);
                    if (string.IsNullOrEmpty(objUncPathInfo.UNCPath))
                    {
                        //If the machine name is missing in the MAP file, read the alternate name of the machine (IP address to host name and vice versa)
                        string sStoreName = objUtil.ToggleIPAddressHostName(strPath1);

                        objUncPathInfo = objUtil.ReadMapInformation(string.Empty, sStoreName);
                    }

                    // The first map source counts as found once it yields a drive letter. bFile is
                    // set before net use runs, so a net use failure returns here instead of
                    // falling through to the second source.
                    if (objUncPathInfo != null && !string.IsNullOrEmpty(objUncPathInfo.DriveLetter))
                    {
                        bFile = true;
                        string username1 = string.Empty;
                        string password1 = string.Empty;
                        List<string> lstNetCmdOutput = new List<string>();
                        // CheckNetUseCommand sets drive through the ref argument. map_perm.txt
                        // receives a code on failure: "3" for a net use error, "2" for missing map
                        // data and "1" for no write access.
                        if (!objUtil.CheckNetUseCommand(strPath1, objUncPathInfo.UserName, objUncPathInfo.Password, ref lstNetCmdOutput, ref drive, ""))
                        {
                            string sFinalErrorMsg = objUtil.GetErrorByPriority(lstNetCmdOutput);
                            string strmsg = "Unable to continue SQL backup. Reason: Unable to connect to network drive : " + drive + " Error: " + sFinalErrorMsg;
                            objUtil.Write_Trace(strmsg + " Because of Net Use error.");
                            objUtil.Write_Log(strTimeStampFile, strmsg, 2);
                            System.IO.File.WriteAllText(objUtil.APPDATA_PATH + IBCOMMON + @"\map_perm.txt", "3");
                            return false;
                        }
                        // Example: with destpath "\\host\share\SQL", compname "\\host\share" and
                        // drive "Z:", destpath becomes "Z:\SQL\". The trailing backslash is made
                        // exactly one.
                        destpath = destpath.Replace(compname, drive);
                        destpath = destpath.TrimEnd(new char[] { '\\' }) + "\\";
                    }

                    // The second source is the list from GetMapDriveDetails, searched only when
                    // the first source gave no drive letter.
                    if (!bFile)
                    {
                        objUtil.Write_Trace("[DoSQLImageBackup] : Did not find map data in First file. Trying in second file.");
                        List<MapDetails> lstMapDetails = objUtil.GetMapDriveDetails();
                        string sCompName = compname.TrimEnd(new char[] { '\\' });
                        foreach (MapDetails objMapDetail in lstMapDetails)
                        {
                            string sComp = objMapDetail.RemotePath;
                            sComp = sComp.TrimEnd(new char[] { '\\' });
                            // Each entry is first compared with the name as given; only on a
                            // mismatch is the IP/host-name form tried. Both comparisons ignore
                            // case.
                            string sCompToVerify = sCompName;
                            //Check IP address
                            if (sCompToVerify.ToLowerInvariant() != sComp.ToLowerInvariant())
                            {
                                //Compare the Host name or the IP address based on the stored value
                                sCompToVerify = objUtil.ToggleIPAddressHostName(sCompName);
                            }
                            if (sCompToVerify.ToLowerInvariant() == sComp.ToLowerInvariant())
                            {
                                bFile1 = true;
                                string username1 = string.Empty;
                                string password1 = string.Empty;
                                List<string> lstNetCmdOutput1 = new List<string>();
                                if (!objUtil.CheckNetUseCommand(sCompName, objMapDetail.UserName, objMapDetail.Password, ref lstNetCmdOutput1, ref drive, ""))
                                {
                                    string sFinalErrorMsg = objUtil.GetErrorByPriority(lstNetCmdOutput1);
                                    string strmsg = "Unable to continue SQL backup. Reason: Unable to connect to network drive : " + drive + " Error: " + sFinalErrorMsg;
                                    objUtil.Write_Trace(strmsg + " Because of Net Use error.");
                                    objUtil.Write_Log(strTimeStampFile, strmsg, 2);
                                    System.IO.File.WriteAllText(objUtil.APPDATA_PATH + IBCOMMON + @"\map_perm.txt", "3");
                                    return false;
                                }
                                destpath = destpath.Replace(compname, drive);
                                destpath = destpath.TrimEnd(new char[] { '\\' }) + "\\";
                            }
                        }
                    }

                    // Neither source had an entry for this machine, so there is no credential with
                    // which to map the share.
                    if (!bFile && !bFile1)
                    {
                        string strmsg = "Unable to continue SQL backup. Reason: Unable to connect to network drive : " + compname;
                        objUtil.Write_Trace(strmsg + " Because Mapped drive details file not found.");
                        objUtil.Write_Log(strTimeStampFile, strmsg, 2);
                        System.IO.File.WriteAllText(objUtil.APPDATA_PATH + IBCOMMON + @"\map_perm.txt", "2");
                        return false;
                    }

                    // The directory is created if needed and then checked again, because creation
                    // can appear to succeed without leaving a usable folder. Each failure is
                    // written to both the session log and the trace.
                    if (!Directory.Exists(destpath))
                    {
                        try
                        {
                            Directory.CreateDirectory(destpath);
                        }
                        catch (Exception ex)
                        {
                            objUtil.Write_Log(strTimeStampFile, "SQL Backup: Error while creating the directory: " + destpath + @"\" + " Reason: " + ex.Message.ToString(), 2);
                            objUtil.Write_Trace("AdvMonitor.StartSQLBackup - Error in CreateDirectory:  " + destpath + " Reason: " + ex.ToString());
                            return false;
                        }
                    }

                    if (!Directory.Exists(destpath))
                    {
                        objUtil.Write_Log(strTimeStampFile, "SQL Backup: Unable to create the directory: " + destpath, 2);
                        objUtil.Write_Trace("AdvMonitor.StartSQLBackup: SQL Backup: Unable to create the directory: " + destpath);
                        return false;
                    }
                    // Write access is checked before any database work so a permission problem
                    // fails the whole job with one clear message.
                    if (!objUtil.ChkforWriteAccess_Folder(destpath))
                    {
                        objUtil.Write_Log(strTimeStampFile, "SQL Backup: Unable to continue backup. Reason: Permission denied to the path: " + destpath, 2);
                        objUtil.Write_Trace("AdvMonitor.StartSQLBackup: SQL Backup: Unable to continue backup. Reason: Permission denied to the path: " + destpath);
                        System.IO.File.WriteAllText(objUtil.APPDATA_PATH + IBCOMMON + @"\map_perm.txt", "1");
                        return false;
                    }
                }

                // Every destination, local or mapped, is turned into its short path, and the
                // trailing backslash is removed because later paths append @"\" themselves.
                // GetLongPath is used only to show readable paths in messages.
                destpath = Util.GetShortPath(destpath).TrimEnd(new char[] { '\\' });

                // "Select all" overrides the database names from the arguments. If the live list
                // is empty or the query throws, the names from the arguments are kept and the
                // backup still runs.
                if (dbname.Trim().ToLower().Equals(Constants.SELECTALLTRUE))
                {
                    try
                    {
                        List<string> defaultlst = new List<string>();
                        objUtil.Write_Trace("AdvMonitor.StartSQLBackup: Select all check box is checked. Getting database list and do the backup of all databases.");
                        defaultlst = GetSQLDatabaseList(servername, username, password);
                        if (defaultlst.Count > 0)
                        {
                            // tempdb is dropped by an exact, case-sensitive match, and the
                            // filtered list is saved so the stored backup set lists the databases
                            // actually backed up.
                            dblist = defaultlst.Where(item => item != "tempdb").ToList();
                            SaveSQLServerBackupSet(backupSetName, userName, dblist);
                        }
                        else
                        {
                            objUtil.Write_Trace("SQLBackup: Select all checked and cannot get database list.");
                        }
                    }
                    catch (Exception ex)
                    {
                        objUtil.Write_Trace("Error in AdvMonitor.StartSQLBackup - Check for select all: " + ex.Message.ToString());
                    }
                }

                // Status files live at destpath\dirpath\database\Sqldb.ini, e.g. "Z:\SQL\HOST
                // SQLEXPRESS\db1\Sqldb.ini". BackupStatus is cleared before the call so that an
                // interrupted run does not leave an earlier "Success" in place.
                foreach (string s in dblist)
                {
                    objUtil.Write_Log(strTimeStampFile, "Started backup of database '" + s + "' to '" + Util.GetLongPath(destpath) + "' ", 6);
                    objUtil.Write_Trace("StartSQLBackup - Parameters: servername: " + servername + " username: " + username + " password: **** database: " + s + " backuppath: " + Util.GetLongPath(destpath) + " backuptype: " + backuptype);
                    objUtil.WriteUserProfile(destpath + @"\" + dirpath + @"\" + s + @"\", "Sqldb.ini", "Backup", "BackupStatus", string.Empty);
                    objUtil.Write_Trace("Before calling objSQL.SQLDBbackup() function from SQLWrapperdll for the database: " + s);
                    // The outcome comes back through bflag, which the following lines turn into
                    // the "Success"/"Failure" status and a log level of 1 or 2.
                    objSQL.SQLDBbackup(servername, username, password, s, destpath, backuptype, ref bflag);
                    objUtil.Write_Trace("After calling objSQL.SQLDBbackup() function from SQLWrapperdll for the database: " + s);
                    Thread.Sleep(100);
                    objUtil.WriteUserProfile(destpath + @"\" + dirpath + @"\" + s + @"\", "Sqldb.ini", "Backup", "BackupStatus", bflag ? "Success" : "Failure");
                    if (bflag)
                    {
                        objUtil.Write_Trace("Completed SQL backup of database: " + s + " BackupPath: " + Util.GetLongPath(destpath));
                        objUtil.Write_Log(strTimeStampFile, "Completed SQL backup of database: " + s + " BackupPath: " + Util.GetLongPath(destpath), 1);
                    }
                    else
                    {
                        objUtil.Write_Trace("SQL Backup failed for - database: " + s + " BackupPath: " + Util.GetLongPath(destpath));
                        objUtil.Write_Log(strTimeStampFile, "SQL Backup failed for - database: " + s + " BackupPath: " + Util.GetLongPath(destpath), 2);
                    }
                    // The termination file is read after each database, so a cancel takes effect
                    // between databases: the current one has already finished and the rest are
                    // skipped.
                    objUtil.ReadUTF8file(strLocalPath, termfile, ref reSynch, -1);
                    if (reSynch.Trim() == "3")
                    {
                        bret = true;
                        break;
                    }
                }
                Thread.Sleep(100);
                // The status file is written in Unicode: "3" marks a cancelled run and "1" a run
                // that went through the whole list.
                if (bret)
                {
                    objUtil.WriteFile(strLocalPath + IBCOMMON + @"\", strAdmStatus, "3", Encoding.Unicode);
                }
                else
                {
                    objUtil.WriteFile(strLocalPath + IBCOMMON + @"\", strAdmStatus, "1", Encoding.Unicode);
                }
                return bret;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in StartSQLBackup: " + ex.Message.ToString());
                return false;
            }
            finally
            {
                // Runs after every return, including the early failures. After a successful
                // mapping destpath no longer starts with "\\", so the non-empty drive is what
                // triggers the disconnect.
                if (destpath.StartsWith(@"\\") || !string.IsNullOrEmpty(drive))
                {
                    string unusedCompName = string.Empty;
                    objUtil.CheckNetUse_Delete(drive, ref unusedCompName, "");
                }
            }
        }

        /// <summary>
        /// Rewrites a SQL backup set with a new database list while keeping its stored settings.
        /// The hashtable is read before WriteBackupSetXML runs, and the text file is written only
        /// if that call succeeds. The file has one key=value per line (Server, Username, Password
        /// encrypted with Util.EncryptPwd, LocalPath, BackupType, SelectAll), followed by one
        /// database name per line.
        /// </summary>
        private void SaveSQLServerBackupSet(string backupSetName, string appUserName, List<string> databases)
        {
            try
            {
                Hashtable htSQLInfo = objUtil.GetSQLBackupsetContent(appUserName, backupSetName);
                if (objUtil.WriteBackupSetXML(backupSetName, appUserName, BackupSetType.SQL))
                {
                    string sBackupsetData = string.Format("Server={0}", htSQLInfo["Server"]);
                    // A missing Username or Password key makes ToString throw. The catch below
                    // only traces it, so the data file is not written.
                    sBackupsetData = string.Format("{0}\r\n{1}", sBackupsetData, "Username=" + htSQLInfo["Username"].ToString());
                    sBackupsetData = string.Format("{0}\r\n{1}", sBackupsetData, "Password=" + Util.EncryptPwd(htSQLInfo["Password"].ToString()));
                    sBackupsetData = string.Format("{0}\r\n{1}", sBackupsetData, "LocalPath=" + htSQLInfo["LocalPath"]);
                    sBackupsetData = string.Format("{0}\r\n{1}", sBackupsetData, "BackupType=" + htSQLInfo["BackupType"]);
                    sBackupsetData = string.Format("{0}\r\n{1}", sBackupsetData, "SelectAll=" + htSQLInfo["SelectAll"]);
                    sBackupsetData = string.Format("{0}\r\n{1}", sBackupsetData, string.Join(Environment.NewLine, databases.ToArray()));

                    string szsqlfileName = objUtil.GetBackupsetFilename(backupSetName, appUserName, false);
                    // Writes to strLocalPath\IBCOMMON\appUserName\ with the file name from
                    // GetBackupsetFilename plus "_bkpdata.txt", in Unicode.
                    if (!(objUtil.WriteFile(string.Format(@"{0}\{1}\{2}\", strLocalPath, "IBCOMMON", appUserName), szsqlfileName + "_bkpdata.txt", sBackupsetData, System.Text.Encoding.Unicode)))
                    {
                        objUtil.Write_Trace("[SaveSQLServerBackupSet]: Error while writing SQL backup set");
                    }
                }
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace(objUtil.FormatExceptionData(ex));
            }
        }

        /// <summary>
        /// Nothing is returned, so the outcome shows only in the trace and the session log. A run
        /// counts as successful only when backup.ini reports "success", a .vmdk file is present and
        /// no .lck folder stayed behind.
        /// </summary>
        public void DoVMwareBackup(string sIPAddress, string sUsername, string sPassword, string sPort, string vmname, string vmxpath,
                                  string vmdkpath, string sDestPath, string sDataCentre, string sVMIP, string sLoginType, string sSessionlog, string termfile)
        {
            string szErrMsg = string.Empty;
            string szlastpath = string.Empty;
            bool bIsFileExists = false;
            bool bIsLockFolder = false;
            string szLoginType = string.Empty;
            List<string> lstFolders = new List<string>();
            try
            {
                objUtil.Write_Trace("Entered AdvMonitor.DoVMwareBackup()");
                objUtil.Write_Trace("AdvMonitor.DoVMwareBackup() SecurityProtocol: " + ServicePointManager.SecurityProtocol);
                // TLS 1.2 is made available before the VMware connection. If it is missing, the
                // process-wide protocol set is replaced by exactly Tls, Tls11 and Tls12, so any
                // other flag set before is dropped.
                if (!ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12))
                {
                    objUtil.Write_Trace("AdvMonitor.DoVMwareBackup(): Security Protocol does not have TLS2 protocol enabled. Adding Tls2");
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    objUtil.Write_Trace("AdvMonitor.DoVMwareBackup() SecurityProtocol updated: " + ServicePointManager.SecurityProtocol);
                }

                VmwareBackup.Vmware vmx = new VmwareBackup.Vmware();

                if (vmx == null)
                {
                    objUtil.Write_Trace("Error in AdvanceBackupInterface.DoVMwareBackup: Cannot initialize object.");
                    return;
                }
                objUtil.Write_Trace("VMWare Backup: Before calling objVMware.Vm_backup");
                // vCenter logins pass the datacenter and VM IP, while any other login type is
                // treated as a direct ESXi host and passes nulls for both. The match is trimmed
                // and ignores case.
                if (sLoginType.Trim().ToLowerInvariant() == "vcenter")
                {
                    vmx.Vm_backup(sIPAddress, sUsername, sPassword, sPort, vmname, vmxpath, vmdkpath, sDestPath, string.Empty, ref szErrMsg, sDataCentre, sVMIP);
                    szLoginType = "vCenter";
                }
                else
                {
                    vmx.Vm_backup(sIPAddress, sUsername, sPassword, sPort, vmname, vmxpath, vmdkpath, sDestPath, string.Empty, ref szErrMsg, null, null);
                    szLoginType = "ESXi";
                }
                objUtil.Write_Trace("VMWare Backup: After calling objVMware.Vm_backup");

                // Waits five seconds before checking the output folder for the backup's files.
                Thread.Sleep(5000);
                // sDestPath is joined without a separator, so it must end with a backslash.
                // Example for ESXi: "D:\Bk\" with host "esx1" and VM "web01" gives "D:\Bk\esx1
                // web01\". vCenter adds a datacenter folder and uses the VM IP in place of the
                // host.
                if (sLoginType.Trim().ToLowerInvariant() == "vcenter")
                {
                    szlastpath = sDestPath + sDataCentre + @"\" + sVMIP + " " + vmname + @"\";
                }
                else
                {
                    szlastpath = sDestPath + sIPAddress + " " + vmname + @"\";
                }
                if (Directory.Exists(szlastpath))
                {
                    // Any listed path ending in ".vmdk", in any case, counts as proof that a disk
                    // image was written.
                    objUtil.GetListofFolders(szlastpath, true, ref lstFolders);
                    foreach (string s in lstFolders)
                    {
                        if (s.ToLowerInvariant().EndsWith(".vmdk"))
                        {
                            bIsFileExists = true;
                            break;
                        }
                    }
                }
                if (Directory.Exists(szlastpath))
                {
                    // A .lck folder is checked three times with five-second waits, so a lock
                    // released within about ten seconds is tolerated. A lock that stays makes the
                    // whole VM folder get deleted and the backup count as failed. Only the first
                    // lasting lock is handled, because of the break.
                    string[] lstDirectories = Directory.GetDirectories(szlastpath);
                    foreach (string sdir in lstDirectories)
                    {
                        if (sdir.ToLowerInvariant().TrimEnd(new char[] { '\\' }).EndsWith(".lck"))
                        {
                            Thread.Sleep(5000);
                            if (Directory.Exists(sdir))
                            {
                                Thread.Sleep(5000);
                                if (Directory.Exists(sdir))
                                {
                                    objUtil.Write_Trace("VMware Backup: Backup completed incorrectly, because .lck directory exists for vmname: " + vmname + " sDestPath: " + sDestPath + ". Hence deleted folder: " + szlastpath);

                                    string sLogStatus = string.Empty;
                                    objUtil.ReadUTF8file(strLocalPath, termfile, ref sLogStatus, -1);

                                    // A "3" in the termination file means the user cancelled, so
                                    // the session log records a cancellation as well as the
                                    // failure reported below.
                                    if (sLogStatus.Trim() == "3")
                                    {
                                        objUtil.Write_Log(sSessionlog, "VMware Backup: Backup cancelled for vmname: " + vmname + " IP address: " + sIPAddress + " Login type: " + szLoginType + " sDestPath: " + sDestPath, 6);
                                    }

                                    Util.DeleteBackupsetfolder(szlastpath);
                                    bIsLockFolder = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                string szEndStatus = string.Empty;
                bool bRetStatus = false;
                // BackupStatus is read from the section named after the VM in backup.ini inside
                // the VM folder and compared without regard to case.
                objUtil.ReadUserProfile(szlastpath, "backup.ini", vmname, "BackupStatus", ref szEndStatus);
                if (szEndStatus.ToLowerInvariant() == "success")
                {
                    if (bIsFileExists && !bIsLockFolder)
                    {
                        bRetStatus = true;
                        objUtil.Write_Trace("Completed VMware backup of vmname: " + vmname + " sDestPath: " + sDestPath);
                        objUtil.Write_Log(sSessionlog, "Completed VMware backup of VM Name: " + vmname + " IP address: " + sIPAddress + " Login type: " + szLoginType + " Destination Path: " + sDestPath, 6);
                    }
                }
                // The error text is matched in lowercase against known phrases, and the first
                // match wins, so order matters. An empty message is only replaced by the generic
                // text, which reaches the trace line below but writes no session-log entry. Some
                // branches add the reason to the log and others leave it out.
                if (!bRetStatus)
                {
                    if (string.IsNullOrEmpty(szErrMsg.Trim()))
                    {
                        szErrMsg = "Unable to perform Backup for vmware, Please check the configuration and network connectivity";
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("snapshot failure"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress + " Login type: " + szLoginType + " Destination Path: " + sDestPath + "\nReason: " + szErrMsg, 2);
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("incremental changes for 6.5/6.7 failure"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress + " Login type: " + szLoginType + " Destination Path: " + sDestPath, 2);
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("incremental changes for 6.0,5.5  failure"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress +" Login type: " + szLoginType + " Destination Path: " + sDestPath, 2);
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("full backup failure"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress + " Login type: " + szLoginType + " Destination Path: " + sDestPath, 2);
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("vmware machine not found"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress +" Login type: " + szLoginType +" Destination Path: " + sDestPath + "\nReason: " + szErrMsg, 2);
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("unable to connect to the remote server"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address " + sIPAddress + " Login type " + szLoginType + " Destination Path: " + sDestPath + "\nReason: " + szErrMsg, 2);
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("unable to perform incremental backup for vmware"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress +" Login type: " + szLoginType +" Destination Path: " + sDestPath + "\nReason: " + szErrMsg, 2);
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("unable to perform full backup for vmware"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress +" Login type: " + szLoginType +" Destination Path: " + sDestPath + "\nReason: " + szErrMsg, 2);
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("snapshot creation failed, please check the license of vmware for creation of snapshot"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress +" Login type: " + szLoginType + " Destination Path: " + sDestPath + "\nReason: " + szErrMsg, 2);
                    }
                    else if (szErrMsg.ToLowerInvariant().Contains("snapshot creation failed, please check configuration settings of vmware"))
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress + " Login type: " + szLoginType + " Destination Path: " + sDestPath + "\nReason: " + szErrMsg, 2);
                    }
                    else if(szErrMsg.ToLowerInvariant().Contains("other snapshots found"))
                    {
                        // The raw text is replaced by instructions for deleting the existing
                        // snapshots, since the backup cannot go ahead while they exist.
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress + " Login type: " + szLoginType + " Destination Path: " + sDestPath + "\nReason: Snapshotd found for the backup, Please delete the snapshot (select VM > Snapshot > Snapshot Manager > delete all) to perform the CBT enabled backup", 2);
                    }
                    else
                    {
                        objUtil.Write_Log(sSessionlog, "VMware Backup failed for - VM Name: " + vmname + " IP address: " + sIPAddress + " Login type: " + szLoginType + " Destination Path: " + sDestPath + "\nReason: Unable to perform Backup for vmware, Please check the configuration and network connectivity", 2);
                    }
                    // Every failure traces the raw or generic error text, whichever branch logged
                    // it.
                    objUtil.Write_Trace("VMware Backup failed for - vmname: " + vmname + " sDestPath: " + sDestPath + "vmdk file not found. \nReason: " + szErrMsg);
                }
                objUtil.Write_Trace("Exited AdvMonitor.DoVMwareBackup()");
            }
            catch (Exception ex)
            {
                // Exceptions go only to the trace; the session log gets no entry for them.
                objUtil.Write_Trace("Error in AdvMonitor.DoVMwareBackup(). Reason: " + ex.ToString());
            }
        }
    }
}
