/*
 * Builds the entries of a remote file-browser tree for a user profile, either as newline-separated
 * XML item elements (GetChildrens) or as a JSON array of nodes (GetChildren). Both entry points
 * impersonate the profile's user and branch on the parent value: "root" and "lroot" produce drive
 * lists, with the JSON variant putting the five special folders first, and any other value is
 * treated as a folder path and enumerated through the Win32 FindFirstFile/FindNextFile wrappers,
 * capped at 4000 entries. The XML "lroot" branch also sends removable and network drives to
 * FillNetworkDriveList, which checks them against the connected Wi-Fi's shared folders and gateway
 * and may disconnect mappings. Errors are swallowed throughout: string results fall back to empty,
 * JSON results to null.
 */
using IDComponent.Impersonation;
using IDComponent.Utility;
using IDComponent.Wifi;
using NetworkResourceEnumerator;
using Newtonsoft.Json.Linq;
using RemoteManagement.RemoteManageUtil;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Text;

namespace BrimeRel.RemoteManage
{
    /// <summary>
    /// Stateless helper; every member is static, and the only shared data is the read-only list of
    /// special-folder keys.
    /// </summary>
    class TreeviewProcess
    {
        /// <summary>
        /// The order of these keys sets the order of the special-folder nodes at the top of "root"
        /// and "lroot". Each key must match a case in GetSpecialFoldersPath, otherwise its path
        /// comes back empty.
        /// </summary>
        private static List<string> defaultfolderslst = new List<string>() { "Desktop", "Documents", "Music", "Pictures", "Videos" };

        public static string GetChildrens(string parent, string profileName)
        {
            // Used only for the IsRemovableDrive checks below.
            Util objUtil = new Util("", "");

            string entries = string.Empty;

            try
            {
                // All enumeration runs inside this using block, so the impersonation object is
                // disposed when the block exits, including when an exception is caught below.
                using (ImpersonationUtil.ImpersonateAsUser(Util.GetUpdatedProfileName(profileName)))
                {
                    if (parent == "root")
                    {
                        // "root" lists only fixed drives that IsRemovableDrive does not flag, each
                        // as a drive item named by its root, for example "C:\".
                        foreach (string drive in DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed && !objUtil.IsRemovableDrive(x.Name)).Select(k => k.Name).ToList())
                        {
                            string strdrive = string.Format("<item type=\"drive\" name=\"{0}\"/>", drive);
                            entries = entries + strdrive + System.Environment.NewLine;
                        }                        
                    }
                    else if (parent == "lroot")
                    {
                        List<string> ntwklist = new List<string>();
                        foreach (string drive in System.Environment.GetLogicalDrives())
                        {
                            DriveInfo info = new DriveInfo(drive);
                            // Removable and network drives are not written here. They are
                            // collected and handed to FillNetworkDriveList, which decides whether
                            // and how each one is listed.
                            if (objUtil.IsRemovableDrive(drive) || info.DriveType == DriveType.Network)
                            {
                                ntwklist.Add(drive);
                                continue;
                            }
                            string strdrive = string.Format("<item type=\"drive\" name=\"{0}\"/>",drive);
                            entries = entries + strdrive + System.Environment.NewLine;
                        }
                        // The network entries come after all local drives, and
                        // FillNetworkDriveList puts no line break between its own items.
                        entries += FillNetworkDriveList(ntwklist);
                    }
                    else
                        entries = GetLocalFolderContents(parent);
                }

            }
            catch (System.Exception)
            {
            }

            // When nothing was produced, whether from an empty listing or an exception before any
            // entry, the caller still gets one item element with empty type and name.
            if (string.IsNullOrEmpty(entries))
                entries = "<item type=\"\" name=\"\"/>";
            return entries.ToString();
        }

       
        /// <summary>
        /// JSON counterpart of GetChildrens. Unlike it, "lroot" drops removable and network drives
        /// entirely, and both drive branches start with the special folders. The result is null
        /// when an exception occurs.
        /// </summary>
        public static JArray GetChildren(string parent, string profileName)
        {
            Util objUtil = new Util("", "");

            JArray jsondata = null;
            List<TreeViewStructureForSpecialFolders> objList = new List<TreeViewStructureForSpecialFolders>();
            try
            {
                using (ImpersonationUtil.ImpersonateAsUser(Util.GetUpdatedProfileName(profileName)))
                {
                    if (parent == "root")
                    {
                        // Adding the special folders at the beginning of the root ie. Desktop,Documents,Music, pictures, videos
                        foreach (string str in defaultfolderslst)
                        {
                            string specialpath = GetSpecialFoldersPath(str);

                            // In "root", displayname is taken from the folder's own name on disk,
                            // while the "lroot" branch below uses the list key itself.
                            objList.Add(new TreeViewStructureForSpecialFolders()
                            {
                                children = true,
                                path = specialpath,
                                parent = parent,
                                type = "folder",
                                displayname = new DirectoryInfo(specialpath).Name,
                                isDefault = true
                            });
                        }
                        
                        // Drive nodes follow the special folders and leave displayname and
                        // isDefault at their defaults.
                        foreach (string drive in DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Fixed && !objUtil.IsRemovableDrive(x.Name)).Select(k => k.Name).ToList())
                        {
                            objList.Add(new TreeViewStructureForSpecialFolders()
                            {
                                children = true,
                                path = drive,
                                parent = parent,
                                type = "drive"
                            });
                        }

                        jsondata = JArray.FromObject(objList);
                    }
                    else if (parent == "lroot")
                    {
                        foreach (string str in defaultfolderslst)
                        {
                            string specialpath = GetSpecialFoldersPath(str);

                            objList.Add(new TreeViewStructureForSpecialFolders()
                            {
                                children = true,
                                path = specialpath,
                                parent = parent,
                                type = "folder",
                                displayname = str,
                                isDefault = true
                            });
                        }

                        foreach (string drive in System.Environment.GetLogicalDrives())
                        {
                            DriveInfo info = new DriveInfo(drive);
                            // Only drives that are neither removable nor network get a node. There
                            // is no network-drive pass in this branch.
                            if (!objUtil.IsRemovableDrive(drive) && info.DriveType != DriveType.Network)
                            {
                                objList.Add(new TreeViewStructureForSpecialFolders()
                                {
                                    children = true,
                                    path = drive,
                                    parent = parent,
                                    type = "drive"
                                });
                            }
                        }

                        jsondata = JArray.FromObject(objList);
                    }
                    else
                        jsondata = GetJsonLocalFolderContents(parent);
                }

            }
            catch (System.Exception)
            {
            }

            return jsondata;
        }


        /// <summary>
        /// Returns one item element per kept drive, with type "w" for a drive matched to the
        /// connected Wi-Fi and type "n" otherwise. Any exception discards all entries built so far
        /// and returns an empty string.
        /// </summary>
        private static string FillNetworkDriveList(List<string> ntwklist)
        {
            string strentries = string.Empty;
            WifiDetails wifidetails = null;
            try
            {
                wifidetails = WifiManager.Instance.GetConnectedWifiDetails();
                foreach (string drive in ntwklist)
                {
                    string name = string.Empty;
                    string type = string.Empty;
                    // Strips the last two characters of the root, so "Z:\" becomes the bare letter
                    // "Z".
                    string ukey = drive.Substring(0, drive.Length - 2);
                    DriveInfo info = new DriveInfo(ukey);
                    // The share checks run only when a Wi-Fi connection with a non-empty SSID is
                    // reported. Otherwise every drive falls through and is listed as "n".
                    if (wifidetails != null && !string.IsNullOrEmpty(wifidetails.SSID))
                    {
                        string driveSharepath = NetResourceEnum.GetNetworkSharePathofDrive(drive);
                        if (!string.IsNullOrEmpty((from strshare in Enumerable.Cast<string>((wifidetails.SharedFolders)) where driveSharepath.Trim('\\').Equals(strshare.Trim('\\'), StringComparison.InvariantCultureIgnoreCase) select drive).FirstOrDefault()))
                        {
                            // For a matched share, the existence of this file under the local path
                            // decides the outcome: with the file present, the drive is labelled
                            // with the SSID; without it, the mapping is removed and the drive is
                            // left out.
                            if (File.Exists(Util.GetLocalPath() + "\\IBCOMMON\\WifiDetails.txt"))
                            {
                                name = wifidetails.SSID;
                            }
                            else
                            {
                                NetResourceEnum obj = new NetResourceEnum();
                                // Disconnects using the bare letter, for example "Z", then closes
                                // the share connection before skipping to the next drive.
                                obj.DisconnectMappedDrive(ukey);
                                obj.CloseSharedPathConnection(driveSharepath);
                                continue;
                            }
                        }
                        else
                        {
                            string[] shrelst = driveSharepath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                            if (shrelst.Length > 0 && shrelst[0] == wifidetails.GatewayIP)
                            {
                                NetResourceEnum obj = new NetResourceEnum();
                                // This branch passes info.Name, which for DriveInfo("Z") is the
                                // root "Z:\", not the bare letter.
                                obj.DisconnectMappedDrive(info.Name);
                                obj.CloseSharedPathConnection(driveSharepath);
                                continue;
                            }
                        }
                    }

                    // A name is set only by the SSID branch above. Such a drive shows as, for
                    // example, "HomeNet [Z]". Every other kept drive shows its full root.
                    if (!string.IsNullOrEmpty(name))
                    {
                        name = string.Format("{0} [{1}]", name, ukey);
                        type = "w";
                    }
                    else
                    {
                        name = drive;
                        type = "n";
                    }
                    strentries = strentries + string.Format("<item type=\"" + type + "\" name=\"{0}\"/>", name);
                }
                return strentries;
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// JSON twin of FillNetworkDriveList with the same keep, skip and disconnect rules. Each
        /// kept drive becomes a node whose path is the drive root, and an exception yields null.
        /// </summary>
        private static JArray FillJsonNetworkDriveList(List<string> ntwklist, string parent)
        {
            List<TreeViewStructure> objList = new List<TreeViewStructure>();
            WifiDetails wifidetails = null;
            try
            {
                wifidetails = WifiManager.Instance.GetConnectedWifiDetails();
                foreach (string drive in ntwklist)
                {
                    string name = string.Empty;
                    string type = string.Empty;
                    string ukey = drive.Substring(0, drive.Length - 2);
                    DriveInfo info = new DriveInfo(ukey);
                    if (wifidetails != null && !string.IsNullOrEmpty(wifidetails.SSID))
                    {
                        string driveSharepath = NetResourceEnum.GetNetworkSharePathofDrive(drive);
                        if (!string.IsNullOrEmpty((from strshare in Enumerable.Cast<string>((wifidetails.SharedFolders)) where driveSharepath.Trim('\\').Equals(strshare.Trim('\\'), StringComparison.InvariantCultureIgnoreCase) select drive).FirstOrDefault()))
                        {
                            if (File.Exists(Util.GetLocalPath() + "\\IBCOMMON\\WifiDetails.txt"))
                            {
                                name = wifidetails.SSID;
                            }
                            else
                            {
                                NetResourceEnum obj = new NetResourceEnum();
                                obj.DisconnectMappedDrive(ukey);
                                obj.CloseSharedPathConnection(driveSharepath);
                                continue;
                            }
                        }
                        else
                        {
                            string[] shrelst = driveSharepath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                            if (shrelst.Length > 0 && shrelst[0] == wifidetails.GatewayIP)
                            {
                                NetResourceEnum obj = new NetResourceEnum();
                                obj.DisconnectMappedDrive(info.Name);
                                obj.CloseSharedPathConnection(driveSharepath);
                                continue;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(name))
                    {
                        name = string.Format("{0} [{1}]", name, ukey);
                        type = "w";
                    }
                    else
                    {
                        name = drive;
                        type = "n";
                    }
                    objList.Add(new TreeViewStructure()
                    {
                        children = true,
                        path = drive,
                        parent = parent,
                        type = type
                    });
                }
                return JArray.FromObject(objList);
            }
            catch (Exception)
            {
            }
            return null;
        }


        /// <summary>
        /// Lists the immediate children of a folder as item lines, using "d" for directories and
        /// "f" for everything else. Returns an empty string if an exception escapes.
        /// </summary>
        private static string GetLocalFolderContents(string parentpath)
        {
            IntPtr handle = new IntPtr(-1);
            string name = "";
            UtilDeclare.WIN32_FIND_DATA data = new UtilDeclare.WIN32_FIND_DATA();
            bool next = false;
            string filename = "";
            string filterType = "";
            string filterReference = "\\\\?\\";
            StringBuilder objBuilder = new StringBuilder();
            int count = 0;
            try
            {
                string csPath = parentpath;
                // A bare drive letter such as "C" becomes "C:\".
                if (csPath.Length == 1)
                    csPath += ":\\";
                // Ensures a trailing backslash so the wildcard and child names can be appended
                // directly, for example "C:\Data" becomes "C:\Data\".
                if (!csPath.EndsWith("\\"))
                    csPath += "\\";

                filterType = csPath + "*.*" + '\u0000';
                // Patterns longer than 240 characters get the "\\?\" extended-length prefix so the
                // Win32 call is not limited by MAX_PATH. A 250-character folder is searched as
                // "\\?\" plus its pattern.
                if (filterType.Length > 240)
                    handle = UtilDeclare.FindFirstFile(filterReference + filterType, ref data);
                else
                    handle = UtilDeclare.FindFirstFile(filterType, ref data);

                if (handle != UtilDeclare.INVALID_HANDLE_VALUE)
                {
                    do
                    {
                        // The "." and ".." entries that FindFirstFile returns are skipped but
                        // still advance the search below.
                        name = data.cFileName.Trim();
                        if (name != "." && name != "..")
                        {
                            data.cFileName = data.cFileName.Trim();
                            if (string.IsNullOrEmpty(data.cFileName))
                            {
                                // In a do-while, continue jumps straight to the loop condition, so
                                // the result fetched here decides whether enumeration goes on.
                                // Skipped names do not raise count.
                                next = UtilDeclare.FindNextFile(handle, ref data);
                                continue;
                            }

                            filename = data.cFileName;
                            // Entries for which GetFileAttributes on the full child path returns
                            // 22 are left out of the listing.
                            if (UtilDeclare.GetFileAttributes(csPath + filename) != 22)
                            {
                                if ((data.dwFileAttributes & FileAttributes.Directory) != 0)
                                {
                                    // SecurityElement.Escape replaces XML-special characters, so a
                                    // folder named "A&B" is written as "A&amp;B" and the attribute
                                    // stays well-formed.
                                    string item = string.Format("<item type=\"d\" name=\"{0}\"/>", SecurityElement.Escape(data.cFileName));
                                    objBuilder.AppendLine(item);
                                    count++;
                                }
                                else
                                {
                                    string item = string.Format("<item type=\"f\" name=\"{0}\"/>", SecurityElement.Escape(data.cFileName));
                                    objBuilder.AppendLine(item);
                                    count++;
                                }
                            }
                        }

                        next = UtilDeclare.FindNextFile(handle, ref data);
                    }
                    while (next && count < 4000);
                }

                // The search handle is released only on this normal path.
                if (handle != UtilDeclare.INVALID_HANDLE_VALUE)
                {
                    UtilDeclare.FindClose(handle);
                }
                return objBuilder.ToString();
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// JSON twin of GetLocalFolderContents. path holds only the entry name, not the
        /// full path, and parent holds the requested folder; it returns null on error.
        /// </summary>
        private static JArray GetJsonLocalFolderContents(string parentpath)
        {
            IntPtr handle = new IntPtr(-1);
            string name = "";
            UtilDeclare.WIN32_FIND_DATA data = new UtilDeclare.WIN32_FIND_DATA();
            bool next = false;
            string filename = "";
            string filterType = "";
            string filterReference = "\\\\?\\";
            List<TreeViewStructure> objList = new List<TreeViewStructure>();
            int count = 0;
            try
            {
                string csPath = parentpath;
                if (csPath.Length == 1)
                    csPath += ":\\";
                if (!csPath.EndsWith("\\"))
                    csPath += "\\";

                filterType = csPath + "*.*" + '\u0000';
                if (filterType.Length > 240)
                    handle = UtilDeclare.FindFirstFile(filterReference + filterType, ref data);
                else
                    handle = UtilDeclare.FindFirstFile(filterType, ref data);

                if (handle != UtilDeclare.INVALID_HANDLE_VALUE)
                {
                    do
                    {
                        name = data.cFileName.Trim();
                        if (name != "." && name != "..")
                        {
                            data.cFileName = data.cFileName.Trim();
                            if (string.IsNullOrEmpty(data.cFileName))
                            {
                                next = UtilDeclare.FindNextFile(handle, ref data);
                                continue;
                            }

                            filename = data.cFileName;
                            // Same exclusion rule as the XML listing: an attribute value of 22
                            // drops the entry.
                            if (UtilDeclare.GetFileAttributes(csPath + filename) != 22)
                            {
                                if ((data.dwFileAttributes & FileAttributes.Directory) != 0)
                                {
                                    string item = data.cFileName;
                                    objList.Add(new TreeViewStructure()
                                    {
                                        children = true,
                                        path = item,
                                        parent = parentpath,
                                        type = "folder"
                                    });
                                    // Folders are marked as expandable with children true, while
                                    // files set children false.
                                    count++;
                                }
                                else
                                {
                                    string item = data.cFileName;
                                    objList.Add(new TreeViewStructure()
                                    {
                                        children = false,
                                        path = item,
                                        parent = parentpath,
                                        type = "file"
                                    });
                                    count++;
                                }
                            }
                        }

                        next = UtilDeclare.FindNextFile(handle, ref data);
                    }
                    while (next && count < 4000);
                }

                if (handle != UtilDeclare.INVALID_HANDLE_VALUE)
                {
                    UtilDeclare.FindClose(handle);
                }
                return JArray.FromObject(objList);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps a special-folder key to that folder's path with a trailing backslash. An unknown
        /// key returns an empty string.
        /// </summary>
        private static string GetSpecialFoldersPath(string str)
        {
            string returnval = string.Empty;

            try
            {
                switch (str)
                {
                    case "Desktop":
                        returnval = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\";
                        break;
                    case "Documents":
                        // SpecialFolder.Personal is the user's Documents folder.
                        returnval = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\";
                        break;
                    case "Music":
                        returnval = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic) + "\\";
                        break;
                    case "Pictures":
                        returnval = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "\\";
                        break;
                    case "Videos":
                        returnval = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) + "\\";
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced, and the caller receives the empty string.
                RemoteLog.Write_Trace("GetSpecialFoldersPath: " + ex.Message);
            }
            return returnval;
        }

    }
}
