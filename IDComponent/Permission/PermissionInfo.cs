using System;
using System.Security.Principal;

namespace IDComponent.Permission
{
    /// <summary>Rights of a Windows profile on this computer.</summary>
    public class PermissionInfo
    {
        private string profileName;

        public PermissionInfo(string profileName)
        {
            this.profileName = profileName;
        }

        /// <summary>True when the profile runs this program as a member of the Administrators group.</summary>
        public bool HasAdminRights()
        {
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                if (!identity.Name.EndsWith(profileName, StringComparison.OrdinalIgnoreCase))
                    return false;
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
