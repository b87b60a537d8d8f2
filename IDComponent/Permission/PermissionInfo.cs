/*
 * Holds the name and SID of the account named by a profile, and answers whether that user is a
 * local administrator. UpdateUser writes the group SIDs of a live identity to a per-profile file.
 * HasAdminRights checks the current token when the process runs as that user, and otherwise falls
 * back to that file.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.Permission
{
    /// <summary>
    /// The account of a Windows profile and the groups it belongs to. UpdateUser keeps the
    /// groups of the signed-in user in IBCOMMON\profile\UserGroups.txt for the service.
    /// </summary>
    public class PermissionInfo
    {
        public const string GROUPSFILE = "UserGroups.txt";
        /// <summary>
        /// The well-known SID of the built-in Administrators group, matched against the SID lines
        /// written by UpdateUser.
        /// </summary>
        private const string ADMINSID = "S-1-5-32-544";
        private string profileName;

        public UserDetail UserDetailInfo { get; private set; }

        public PermissionInfo(string profileName)
        {
            // A null profile name becomes empty, so the name-based paths and comparisons never get
            // null.
            this.profileName = profileName ?? string.Empty;
            UserDetailInfo = new UserDetail { Name = this.profileName, SID = string.Empty };
            try
            {
                // If the name can't be translated, the SID stays empty.
                UserDetailInfo.SID = ((SecurityIdentifier)new NTAccount(this.profileName).Translate(typeof(SecurityIdentifier))).Value;
            }
            catch (Exception)
            { }
        }

        /// <summary>Takes name, SID and groups from the user's identity and saves the groups.</summary>
        public void UpdateUser(WindowsIdentity identity)
        {
            // The domain part is removed, keeping only the name after the last backslash.
            UserDetailInfo.Name = identity.Name.Substring(identity.Name.LastIndexOf('\\') + 1);
            if (identity.User != null)
                UserDetailInfo.SID = identity.User.Value;
            // Stored as SID strings, one per line, which is the form HasAdminRights compares with
            // ADMINSID.
            string[] groups = identity.Groups == null ? new string[0] : identity.Groups.Select(g => g.Value).ToArray();
            // The folder comes from the constructor's profile name, not from the identity's name.
            string dir = Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\" + Util.StripSpecialChars(profileName) + @"\";
            Util.CreateDirStructure(dir);
            File.WriteAllLines(dir + GROUPSFILE, groups, Encoding.Unicode);
        }

        /// <summary>True when the profile's user is in the local Administrators group.</summary>
        public bool HasAdminRights()
        {
            try
            {
                WindowsIdentity current = WindowsIdentity.GetCurrent();
                // Only a process running as the profile's own user can check the live token; any
                // other caller depends on UpdateUser having saved the groups.
                if (string.Equals(current.Name.Substring(current.Name.LastIndexOf('\\') + 1), profileName, StringComparison.OrdinalIgnoreCase))
                    return new WindowsPrincipal(current).IsInRole(WindowsBuiltInRole.Administrator);
                string file = Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\" + Util.StripSpecialChars(profileName) + @"\" + GROUPSFILE;
                return File.Exists(file) && File.ReadAllLines(file, Encoding.Unicode).Contains(ADMINSID);
            }
            catch (Exception)
            {
                // Any failure counts as no admin rights.
                return false;
            }
        }
    }

    public class UserDetail
    {
        public string Name { get; set; }
        public string SID { get; set; }
    }
}
