using System;
using System.Collections.Generic;
using System.IO;
using Client.ClientEVSOperations;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace TalmeLin.Utility
{
    /// <summary>
    /// The signed-in user and the folders of this installation. The user name is set at login;
    /// password and private key are read from the encrypted files that login writes under
    /// IBCOMMON\&lt;user&gt;\, so every part of the GUI sees the same values.
    /// </summary>
    public static class CurrentUserData
    {
        private static string username = string.Empty;
        private static readonly Dictionary<OperationType, ExecuteThread> runningJobs = new Dictionary<OperationType, ExecuteThread>();

        /// <summary>The per-user data folder, ending in a backslash.</summary>
        public static string AppPath
        {
            get { return Util.GetLocalPath(); }
        }

        /// <summary>The folder of the running program, ending in a backslash.</summary>
        public static string ExePath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + "\\"; }
        }

        /// <summary>The Windows profile this GUI runs for, in the form used in folder names.</summary>
        public static string ProfileName
        {
            get { return Util.StripSpecialChars(Util.GetCurrentProfilename()); }
        }

        /// <summary>The signed-in account; when unset, the last login stored in the INI file.</summary>
        public static string Username
        {
            get
            {
                if (string.IsNullOrEmpty(username))
                {
                    string sUser = string.Empty;
                    new Util(AppPath, ExePath).ReadUserProfile(AppPath + "IBCOMMON\\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "UserName", ref sUser);
                    return sUser.Trim();
                }
                return username;
            }
            set { username = value; }
        }

        /// <summary>The account password, decrypted from IBCOMMON\&lt;user&gt;\&lt;user&gt;.txt.</summary>
        public static string Password
        {
            get { return ReadEncryptedFile(Username + ".txt"); }
        }

        /// <summary>The private encryption key, decrypted from the key file of the user.</summary>
        public static string PrivateKey
        {
            get { return ReadEncryptedFile(ResourceDictionary.Resources.GetResource("PvtKeyFile")); }
        }

        public static string DeviceId { get; set; }

        /// <summary>Keeps the job that runs the given operation, so it can be stopped later.</summary>
        public static void SetDictionary(OperationType operationType, ExecuteThread executeThread)
        {
            lock (runningJobs)
            {
                runningJobs[operationType] = executeThread;
            }
        }

        private static string ReadEncryptedFile(string fileName)
        {
            string sValue = string.Empty;
            try
            {
                string user = Username;
                if (string.IsNullOrEmpty(user) || !File.Exists(AppPath + "IBCOMMON\\" + user + "\\" + fileName))
                    return string.Empty;
                new Util(AppPath, ExePath).Read_File(AppPath + "IBCOMMON\\" + user + "\\", fileName, ref sValue);
                return Util.DecryptPwd(sValue);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
