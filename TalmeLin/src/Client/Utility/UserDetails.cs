using System;
using IDComponent.AppResource;
using TalmeLin.Utility;

namespace Client.Utility
{
    /// <summary>
    /// Account facts shared by the whole GUI: the application kind (resource "Id"), whether the
    /// account uses the optimized database, and one object with the account's storage kind.
    /// </summary>
    public class UserDetails
    {
        private static UserDetails userDetails;
        private static readonly object lockObj = new object();

        public bool bIsRsyncUser;
        public bool bPrivateCloud;
        public bool bRsyncEncStorage;
        public string sProfilename = string.Empty;
        public string sUsername = string.Empty;
        public string sSyncUsername = string.Empty;
        public string sSyncPassword = string.Empty;

        public static bool IsOptimizedDB;

        /// <summary>1 to 4, see BriveDorApplicationIdentifier; 0 when the resource is missing.</summary>
        public static int IDRIVEAPPLICATION
        {
            get
            {
                int nId;
                int.TryParse(ResourceDictionary.Resources.GetResource("Id"), out nId);
                return nId;
            }
        }

        /// <summary>The one shared object; its user and profile follow the signed-in user.</summary>
        public static UserDetails GetUserDetailsObj()
        {
            lock (lockObj)
            {
                if (userDetails == null)
                    userDetails = new UserDetails();
                userDetails.sUsername = CurrentUserData.Username;
                userDetails.sProfilename = CurrentUserData.ProfileName;
                return userDetails;
            }
        }
    }
}
