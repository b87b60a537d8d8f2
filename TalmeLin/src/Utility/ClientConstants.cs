/*
 * Keeps the names of shared files, folders and registry locations. A few are fixed literals. The
 * rest are static strings that start empty and are filled from the application's resource
 * dictionary once, on first use.
 */
using IDComponent.AppResource;

namespace TalmeLin.Utility
{
    public static class ClientConstants
    {
        #region File & Folders names

        public const string IBCOMMON = "IBCOMMON";

        public static string IBWINSERVERINI = string.Empty;

        public static string IBWINIDRIVEINI = string.Empty;

        public static string IBACKUPIDRIVE = string.Empty;

        public static string ELMERAIDRIVE = string.Empty;

        public static string PVTKEY = string.Empty;

        public static string OPENFILEPATH = string.Empty;

        public const string IBLOCAL_PATH_FILE_NAME = "IBLocalAppPath.txt";

        public const string IBLOCALSERVICE_PATH_FILE_NAME = "IBLocalService.txt";

        public const string APPGUID = "104ed8f7-62d4-451b-bc19-fdf5b5c4fd75";

        public static string IDREGPATH = string.Empty;

        /// <summary>
        /// Only this assembly can reassign the schedule file name; other callers read the default
        /// unless internal code changes it.
        /// </summary>
        public static string SCHDATAFILE { get; internal set; } = "schedule.json";
        #endregion

        /// <summary>
        /// Runs once, before any static field or property is first read, so each resource-backed
        /// name holds its looked-up value by the time it is used. Const members are inlined at
        /// compile time and do not trigger it.
        /// </summary>
        static ClientConstants()
        {
            IBWINSERVERINI = ResourceDictionary.Resources.GetResource("IBWINSERVERINI");
            IBWINIDRIVEINI = ResourceDictionary.Resources.GetResource("IBWINIDRIVEINI");
            IBACKUPIDRIVE = ResourceDictionary.Resources.GetResource("IBACKUPIDRIVE");
            ELMERAIDRIVE = ResourceDictionary.Resources.GetResource("ELMERAIDRIVE");
            PVTKEY = ResourceDictionary.Resources.GetResource("PvtKeyFile");
            IDREGPATH = ResourceDictionary.Resources.GetResource("IDREGPATH");
            OPENFILEPATH = ResourceDictionary.Resources.GetResource("openfilepath");
        }
    }
}
