using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NetworkResourceEnumerator
{
    /// <summary>Mapped network drives through the Windows networking API (mpr.dll).</summary>
    public class NetResourceEnum
    {
        private const int NO_ERROR = 0;
        private const int CONNECT_UPDATE_PROFILE = 0x1;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>The share ("\\host\share") a drive such as "Z:\" is mapped to; empty when none.</summary>
        public static string GetNetworkSharePathofDrive(string drive)
        {
            try
            {
                StringBuilder remote = new StringBuilder(260);
                int length = remote.Capacity;
                if (WNetGetConnection(drive.TrimEnd('\\'), remote, ref length) == NO_ERROR)
                    return remote.ToString();
            }
            catch (Exception)
            { }
            return string.Empty;
        }

        /// <summary>Removes the mapping of a drive letter ("Z" or "Z:\"), even with open files.</summary>
        public bool DisconnectMappedDrive(string drive)
        {
            string name = drive.Substring(0, 1) + ":";
            return WNetCancelConnection2(name, CONNECT_UPDATE_PROFILE, true) == NO_ERROR;
        }

        /// <summary>Closes the connection to a share that no drive letter names.</summary>
        public bool CloseSharedPathConnection(string sharePath)
        {
            return WNetCancelConnection2(sharePath, 0, true) == NO_ERROR;
        }
    }
}
