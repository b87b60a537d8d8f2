/*
 * Base for tray helpers: holds the static install and data paths shared by every helper, a
 * per-instance Util, and a per-instance string cache that subclasses fill and read.
 */
using IDComponent.Utility;
using System.Collections.Generic;
using System.IO;

namespace TalmeLin.Utility.TrayUtility
{
    public abstract class TrayHelper
    {
        /// <summary>
        /// Static, so one SetLocalPath call sets the path for all helpers.
        /// </summary>
        public static string LOCALPATH = "";
        public static string FILEPATHNAME = "";

        public Util objUtil;

        public static void SetLocalPath()
        {
            FileReadWrite objFileWrite = new FileReadWrite();
            objFileWrite.GetLocalandAppDataPath(ref LOCALPATH, ref FILEPATHNAME);
            // The fallback path ends with "\\", matching how subclasses append IBCOMMON.
            if (LOCALPATH == "")
            {
                // Fall back to the directory of the running assembly.
                LOCALPATH = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\";
            }
        }

        public Dictionary<string, string> IniParams = new Dictionary<string, string>();
        /// <summary>
        /// Inserts the key or replaces its value, so repeated loads keep one entry per key.
        /// </summary>
        public void AddToIniParams(string Key, string value)
        {
            try
            {
                if (IniParams.ContainsKey(Key))
                {
                    IniParams[Key] = value;
                }
                else
                {
                    IniParams.Add(Key, value);
                }
            }
            catch (System.Exception ex)
            {
                objUtil.Write_Trace("Error in AddToIniParams: " + ex.Message);
            }
        }
    }
}
