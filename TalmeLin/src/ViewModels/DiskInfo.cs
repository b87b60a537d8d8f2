/*
 * Builds a list mapping each logical drive to the media type and interface type of the physical
 * disk it sits on, using WMI association queries. Callers reach one shared instance through
 * Instance, call GetStoredDiskInfo to fill the public info list, and then read that list.
 */
using System.Collections.Generic;
using System.Management;

namespace TalmeLin.ViewModels
{
    public sealed class DiskInformation
    {

        /// <summary>
        /// Lock object for the double-checked creation in Instance.
        /// </summary>
        private static readonly object padlock = new object();
        private static DiskInformation instance = null;

        public List<PartitionDiskInfo> info = new List<PartitionDiskInfo>();

        public static DiskInformation Instance
        {
            get
            {
                // The outer null check skips locking once the instance exists; the inner check
                // stops two threads that both saw null from creating two instances.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new DiskInformation();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Walks from each physical drive to its partitions and then to their logical disks. Each
        /// logical disk adds one entry: its lowercased drive ID, such as 'c:', paired with the
        /// lowercased MediaType and InterfaceType of its physical drive. A disk holding C: and D:
        /// therefore gives two entries with the same type values. Entries are appended, so calling
        /// again adds every drive a second time.
        /// </summary>
        public void GetStoredDiskInfo()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select DeviceID, MediaType,InterfaceType from Win32_DiskDrive");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                foreach (ManagementObject partition in
                    new ManagementObjectSearcher("associators of {Win32_DiskDrive.DeviceID='" + queryObj["DeviceID"] +
                                                 "'} where AssocClass = Win32_DiskDriveToDiskPartition").Get())
                {
                    if (partition != null)
                    {
                        foreach (ManagementObject disk in
                                new ManagementObjectSearcher("associators of {Win32_DiskPartition.DeviceID='" +
                                                             partition["DeviceID"] +
                                                             "'} where AssocClass= Win32_LogicalDiskToPartition")
                                        .Get())
                        {
                            if (disk != null)
                            {
                                // Looks the logical disk up again by its Name and takes DeviceID
                                // from the first match only.
                                var devices = new ManagementObjectSearcher("select DeviceID from Win32_LogicalDisk where Name='" +
                                        disk["Name"] + "'").Get().GetEnumerator();
                                devices.MoveNext();
                                var queryObj1 = devices.Current;

                                PartitionDiskInfo DiskInfo = new PartitionDiskInfo();

                                DiskInfo.DeviceID = queryObj1["DeviceID"].ToString().ToLowerInvariant();
                                DiskInfo.MediaType = queryObj["MediaType"].ToString().ToLowerInvariant();
                                DiskInfo.InterfaceType = queryObj["InterfaceType"].ToString().ToLowerInvariant();
                                info.Add(DiskInfo);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holder for one drive's lowercased ID, media type and interface type.
    /// </summary>
    public class PartitionDiskInfo
    {
        private string deviceID;
        private string mediaType;
        private string interfaceType;

        public string DeviceID
        {
            get { return deviceID; }
            set { deviceID = value; }
        }
        public string MediaType
        {
            get { return mediaType; }
            set { mediaType = value; }
        }
        public string InterfaceType
        {
            get { return interfaceType; }
            set { interfaceType = value; }
        }
    }
}
