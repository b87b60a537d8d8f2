using System;
using System.IO;
using System.Reflection;

namespace IDComponent.Utility
{
    public partial class FileReadWrite
    {
        /// <summary>
        /// The per-user data folder (Util.GetLocalPath()) and the folder of the running program,
        /// each ending in a backslash; either is left empty when it can't be found.
        /// </summary>
        public void GetLocalandAppDataPath(ref string localPath, ref string appPath)
        {
            try
            {
                localPath = Util.GetLocalPath();
                Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                appPath = Path.GetDirectoryName(entry.Location) + @"\";
            }
            catch (Exception)
            { }
        }
    }
}
