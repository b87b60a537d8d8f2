using System;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.Deduplication.Indexing
{
    /// <summary>
    /// Keeps the dedup file index position of a user: FindLastIndexAndSave starts a fresh index
    /// (FileIndexNumber 0, stamped with the time) when the user has none stored.
    /// </summary>
    public class LastIndexFinder
    {
        public void FindLastIndexAndSave(string userName)
        {
            Util objUtil = new Util(Util.GetLocalPath(), AppDomain.CurrentDomain.BaseDirectory);
            string userDir = Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + "\\" + userName + "\\";
            string IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            string ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            string sIndex = string.Empty;
            objUtil.ReadUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "FileIndexNumber", ref sIndex);
            if (string.IsNullOrEmpty(sIndex))
            {
                objUtil.WriteUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "FileIndexNumber", "0");
                objUtil.WriteUserProfile(userDir, IBWINSERVERINI, ELMERAIDRIVE, "ServerDBRecreationTime", Util.DatetimeToLong(DateTime.Now).ToString());
            }
        }
    }
}
