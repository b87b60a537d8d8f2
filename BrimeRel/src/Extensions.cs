/*
 * Adds two extension helpers. One finds the account that runs a process by opening the process's
 * access token through Win32. The other checks whether a path lies under a folder by comparing the
 * text of the two paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace BrimeRel
{
    /// <summary>Extension methods the service calls on processes and paths.</summary>
    internal static class Extensions
    {
        /// <summary>
        /// WindowsIdentity makes its own copy of the token, so the token has to be opened with
        /// duplicate rights as well as query rights.
        /// </summary>
        private const uint TOKEN_QUERY = 0x0008;
        private const uint TOKEN_DUPLICATE = 0x0002;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>The identity of the account that owns the process (Windows token).</summary>
        public static WindowsIdentity WindowsIdentity(this Process process)
        {
            IntPtr token = IntPtr.Zero;
            try
            {
                // Returns null when the token cannot be opened, for example when the caller lacks
                // rights on the process.
                if (!OpenProcessToken(process.Handle, TOKEN_QUERY | TOKEN_DUPLICATE, out token))
                    return null;
                return new WindowsIdentity(token);
            }
            finally
            {
                // The handle opened here is always closed. The returned identity keeps working
                // after that because it holds its own duplicate of the token.
                if (token != IntPtr.Zero)
                    CloseHandle(token);
            }
        }

        /// <summary>True when path lies inside the folder baseDirPath (compared without case).</summary>
        public static bool IsSubPathOf(this string path, string baseDirPath)
        {
            // Slashes are normalised and a trailing backslash is added to the base, so "C:/Data/x"
            // counts as under "c:\data", while "C:\database" does not match "C:\data". Relative
            // segments such as ".." are not resolved.
            string normalizedPath = path.Replace('/', '\\');
            string normalizedBase = baseDirPath.Replace('/', '\\');
            if (!normalizedBase.EndsWith("\\"))
                normalizedBase += "\\";
            return normalizedPath.StartsWith(normalizedBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
