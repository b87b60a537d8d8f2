using System;
using System.Collections.Generic;
using System.IO;

namespace BriveDor.DiskImageBackup
{
    /// <summary>
    /// Disk facts for the entire-computer (disk image) backup of one user and profile.
    /// </summary>
    public class RestoreUtil
    {
        private string userName;
        private string profileName;

        public RestoreUtil(string userName, string profileName)
        {
            this.userName = userName;
            this.profileName = profileName;
        }

        /// <summary>The fixed disks of this computer that are ready.</summary>
        public List<DriveInfo> GetInternalDisks()
        {
            List<DriveInfo> disks = new List<DriveInfo>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed && drive.IsReady)
                    disks.Add(drive);
            }
            return disks;
        }

        /// <summary>The names of the given disks, for example "C:" (a trailing separator is dropped).</summary>
        public List<string> get_Alldrives(List<DriveInfo> disks)
        {
            List<string> names = new List<string>();
            foreach (DriveInfo disk in disks)
            {
                string name = disk.Name.TrimEnd('\\', '/');
                names.Add(name.Length == 0 ? disk.Name : name);
            }
            return names;
        }
    }
}
