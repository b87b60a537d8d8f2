/*
 * Starts a program in a signed-in user's desktop session, or impersonates that user, using the
 * token of a running explorer process whose account name matches. GetUserToken finds and
 * duplicates that token, and LaunchAsUser and ImpersonateAsUser each close it after use. When the
 * native libraries or entry points are missing, LaunchAsUser falls back to Process.Start, but only
 * when the current process already runs as that user. ImpersonateAsUser returns a do-nothing
 * IDisposable whenever impersonation can't be done, so callers can always dispose the result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace IDComponent.Impersonation
{
    /// <summary>
    /// Runs work as the signed-in user from the service: a program started in the user's session
    /// (LaunchAsUser) or code run under the user's token (ImpersonateAsUser). The user's token is
    /// taken from that user's explorer process. Where those Windows calls don't exist, a program
    /// of the service's own user is started directly and code runs as the service's user.
    /// </summary>
    public static class ImpersonationUtil
    {
        /// <summary>
        /// The same access mask is used for opening and for duplicating the token; an explorer
        /// process whose token can't be opened with it is skipped.
        /// </summary>
        private const uint TOKEN_ALL = 0x000F01FF;
        /// <summary>
        /// With impersonation level 2 and token type 1, DuplicateTokenEx yields a primary token,
        /// which CreateProcessAsUser requires.
        /// </summary>
        private const int SecurityImpersonation = 2;
        private const int TokenPrimary = 1;
        /// <summary>
        /// This is passed together with a null environment block, so the child gets the caller's
        /// environment.
        /// </summary>
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;

        /// <summary>
        /// Marshalled sequentially, so the field order and sizes must match the native startup
        /// structure; cb has to hold its size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved, lpDesktop, lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess, hThread;
            public int dwProcessId, dwThreadId;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr token, uint access, IntPtr attributes, int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string application, string commandLine, IntPtr processAttributes, IntPtr threadAttributes,
            bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>Primary token of the explorer process of that user, IntPtr.Zero when none.</summary>
        private static IntPtr GetUserToken(string userName)
        {
            // The first explorer process whose account matches decides the result.
            foreach (Process explorer in Process.GetProcessesByName("explorer"))
            {
                IntPtr token;
                if (!OpenProcessToken(explorer.Handle, TOKEN_ALL, out token))
                    continue;
                string name = new WindowsIdentity(token).Name;
                // Only the part after the last backslash is compared, ignoring case, so
                // "DOMAIN\alice" matches "alice"; a name without a backslash is compared whole.
                if (string.Equals(name.Substring(name.LastIndexOf('\\') + 1), userName, StringComparison.OrdinalIgnoreCase))
                {
                    IntPtr primary;
                    // The opened token is closed either way; if duplication fails, the search ends
                    // with Zero rather than trying other explorer processes.
                    bool ok = DuplicateTokenEx(token, TOKEN_ALL, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out primary);
                    CloseHandle(token);
                    return ok ? primary : IntPtr.Zero;
                }
                CloseHandle(token);
            }
            return IntPtr.Zero;
        }

        /// <summary>Starts commandLine in the desktop session of userName; false when it could not be started.</summary>
        public static bool LaunchAsUser(string userName, string commandLine)
        {
            try
            {
                IntPtr token = GetUserToken(userName);
                if (token == IntPtr.Zero)
                    return false;
                try
                {
                    STARTUPINFO si = new STARTUPINFO();
                    si.cb = Marshal.SizeOf(si);
                    // Puts the program on the interactive desktop instead of the service's
                    // desktop.
                    si.lpDesktop = @"winsta0\default";
                    PROCESS_INFORMATION pi;
                    if (!CreateProcessAsUser(token, null, commandLine, IntPtr.Zero, IntPtr.Zero, false, CREATE_UNICODE_ENVIRONMENT, IntPtr.Zero, null, ref si, out pi))
                        return false;
                    // The new process keeps running after both handles are closed; the caller
                    // can't wait on it.
                    CloseHandle(pi.hThread);
                    CloseHandle(pi.hProcess);
                    return true;
                }
                finally
                {
                    CloseHandle(token);
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                if (!string.Equals(Environment.UserName, userName, StringComparison.OrdinalIgnoreCase))
                    return false;
                // A trailing quote splits the line at the quote opening the last quoted part, so
                // `C:\a.exe "x"` gives file `C:\a.exe` and args `"x"`. Otherwise the split falls
                // after ".exe ", so `C:\app.exe /s` gives split 6+4=10, file `C:\app.exe` and args
                // `/s`. A missing ".exe " gives -1+4=3, which is not above 4, so the whole line
                // becomes the file.
                int split = commandLine.EndsWith("\"") ? commandLine.LastIndexOf('"', commandLine.Length - 2) : commandLine.IndexOf(".exe ", StringComparison.OrdinalIgnoreCase) + 4;
                string file = split > 4 ? commandLine.Substring(0, split).Trim() : commandLine;
                string args = split > 4 ? commandLine.Substring(split).Trim() : string.Empty;
                Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
                return true;
            }
        }

        /// <summary>Runs the caller as the user of that profile until the result is disposed.</summary>
        public static IDisposable ImpersonateAsUser(string profileName)
        {
            // Any exception here also yields the no-op result, so callers can't tell whether
            // impersonation took place.
            try
            {
                IntPtr token = GetUserToken(profileName);
                if (token != IntPtr.Zero)
                {
                    try
                    {
                        // Disposing the returned context reverts to the caller's identity; the
                        // token is closed in the finally block once Impersonate has returned.
                        return WindowsIdentity.Impersonate(token);
                    }
                    finally
                    {
                        CloseHandle(token);
                    }
                }
            }
            catch (Exception)
            { }
            return new NoImpersonation();
        }

        private class NoImpersonation : IDisposable
        {
            public void Dispose()
            { }
        }
    }
}
