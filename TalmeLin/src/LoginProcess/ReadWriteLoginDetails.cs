using System;
using IDComponent.AppResource;
using IDComponent.Utility;
using TalmeLin.Utility;

namespace TalmeLin.LoginProcess
{
    /// <summary>
    /// The INI entries a login writes for the signed-in user: the first-login marker, the
    /// enumeration kind, the logged-in state and the stored device.
    /// </summary>
    public class ReadWriteLoginDetails
    {
        private Util objUtil;
        private string commonDir, userDir, IBWINIDRIVEINI, IBWINSERVERINI, ELMERAIDRIVE;

        public ReadWriteLoginDetails()
        {
            objUtil = new Util(CurrentUserData.AppPath, CurrentUserData.ExePath);
            commonDir = CurrentUserData.AppPath + "IBCOMMON\\";
            userDir = commonDir + CurrentUserData.Username + "\\";
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
        }

        /// <summary>On the user's first login here, records the application version as FirstLogin.</summary>
        public void DoFirstLogin()
        {
            string sFirst = string.Empty;
            objUtil.ReadUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "FirstLogin", ref sFirst);
            if (string.IsNullOrEmpty(sFirst))
                objUtil.WriteUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "FirstLogin", Util.GetAppVersion());
        }

        /// <summary>Dedup accounts enumerate the backup set through the MFT index (1), others by walking folders (0).</summary>
        public void SetEnumerationType()
        {
            objUtil.WriteUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "EnumerationType", UtilDedup.Instance.IsDedupServer ? "1" : "0");
        }

        /// <summary>Marks the user as signed in once the login steps are done.</summary>
        public void InifileWritings()
        {
            objUtil.WriteUserProfile(commonDir, IBWINIDRIVEINI, ELMERAIDRIVE, "UserName", CurrentUserData.Username);
            objUtil.WriteUserProfile(commonDir, IBWINIDRIVEINI, ELMERAIDRIVE, "LOGGEDIN", "1");
        }

        /// <summary>The device id and server root stored for the user (empty when none is stored).</summary>
        public void ReWriteDeviceId(ref string deviceId, ref string serverRoot)
        {
            objUtil.ReadUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "DeviceId", ref deviceId);
            objUtil.ReadUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "ServerRoot", ref serverRoot);
        }
    }
}
