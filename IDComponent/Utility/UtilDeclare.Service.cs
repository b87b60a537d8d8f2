using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace IDComponent.Utility
{
    /// <summary>
    /// The kernel32 file search used by the service's remote file tree, in managed code: a handle
    /// walks the entries of one folder, each filling a WIN32_FIND_DATA.
    /// </summary>
    public partial class UtilDeclare
    {
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        private const uint INVALID_FILE_ATTRIBUTES = 0xFFFFFFFF;
        private static readonly Dictionary<IntPtr, IEnumerator<FileSystemInfo>> findHandles = new Dictionary<IntPtr, IEnumerator<FileSystemInfo>>();
        private static int lastFindHandle;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WIN32_FIND_DATA
        {
            public FileAttributes dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        /// <summary>
        /// Opens a search for "folder\pattern" (a "\\?\" prefix and a trailing NUL allowed) and fills
        /// data with the first entry; INVALID_HANDLE_VALUE when the folder is missing or nothing matches.
        /// </summary>
        public static IntPtr FindFirstFile(string lpFileName, ref WIN32_FIND_DATA lpFindFileData)
        {
            try
            {
                string search = lpFileName.TrimEnd('\0');
                if (search.StartsWith(@"\\?\"))
                    search = search.Substring(4);
                int split = search.LastIndexOfAny(new char[] { '\\', '/' });
                IEnumerator<FileSystemInfo> entries = new DirectoryInfo(split < 0 ? "." : search.Substring(0, split + 1)).EnumerateFileSystemInfos(search.Substring(split + 1)).GetEnumerator();
                if (!entries.MoveNext())
                    return INVALID_HANDLE_VALUE;
                Fill(entries.Current, ref lpFindFileData);
                lock (findHandles)
                {
                    IntPtr handle = new IntPtr(++lastFindHandle);
                    findHandles[handle] = entries;
                    return handle;
                }
            }
            catch (Exception)
            {
                return INVALID_HANDLE_VALUE;
            }
        }

        /// <summary>Fills data with the search's next entry; false when there is none.</summary>
        public static bool FindNextFile(IntPtr hFindFile, ref WIN32_FIND_DATA lpFindFileData)
        {
            IEnumerator<FileSystemInfo> entries;
            lock (findHandles)
                if (!findHandles.TryGetValue(hFindFile, out entries))
                    return false;
            if (!entries.MoveNext())
                return false;
            Fill(entries.Current, ref lpFindFileData);
            return true;
        }

        public static bool FindClose(IntPtr hFindFile)
        {
            IEnumerator<FileSystemInfo> entries;
            lock (findHandles)
            {
                if (!findHandles.TryGetValue(hFindFile, out entries))
                    return false;
                findHandles.Remove(hFindFile);
            }
            entries.Dispose();
            return true;
        }

        /// <summary>The Win32 attribute bits of a file or folder; INVALID_FILE_ATTRIBUTES when it is not there.</summary>
        public static uint GetFileAttributes(string lpFileName)
        {
            try
            {
                return (uint)File.GetAttributes(lpFileName);
            }
            catch (Exception)
            {
                return INVALID_FILE_ATTRIBUTES;
            }
        }

        private static void Fill(FileSystemInfo entry, ref WIN32_FIND_DATA data)
        {
            data.dwFileAttributes = entry.Attributes;
            data.cFileName = entry.Name;
        }
    }
}
