using IDComponent.AppResource;

namespace IDComponent.Utility
{
    public partial class UtilDedup
    {
        /// <summary>True when the account last signed in on this computer (app INI UserName) is a dedup account.</summary>
        public bool IsDedupUser
        {
            get
            {
                string sUser = string.Empty;
                new Util(Util.GetLocalPath(), string.Empty).ReadUserProfile(Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\", ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI"), ResourceDictionary.Resources.GetResource("ELMERAIDRIVE"), "UserName", ref sUser);
                return IsDedupServerUser(sUser);
            }
        }
    }
}
