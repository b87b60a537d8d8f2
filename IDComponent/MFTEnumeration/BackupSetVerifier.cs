using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.MFTEnumeration
{
    /// <summary>Which backup set of which user and profile a request is about.</summary>
    public class EnumReqeuestData
    {
        public string UserName { get; set; }
        public string ProfileName { get; set; }
        public string BackupSetName { get; set; }
    }

    /// <summary>
    /// Checks that the paths selected in a backup set still exist. The missing ones are listed
    /// in IBCOMMON\user\&lt;set&gt;_missing.txt (the file is removed when none is missing).
    /// </summary>
    public class BackupSetVerifier
    {
        private static readonly BackupSetVerifier instance = new BackupSetVerifier();

        public static BackupSetVerifier Instance
        {
            get { return instance; }
        }

        /// <summary>True when every selected path exists; traceAll also traces the paths found.</summary>
        public bool VerifySelection(EnumReqeuestData request, bool traceAll)
        {
            string localPath = Util.GetLocalPath();
            Util objUtil = new Util(localPath, string.Empty, request.ProfileName);
            try
            {
                List<string> content = new List<string>();
                objUtil.ReadBackupSetContent(request.BackupSetName, request.UserName, ref content);
                List<string> missing = content.Where(p => !Directory.Exists(p) && !File.Exists(p)).ToList();
                if (traceAll)
                    objUtil.Write_Trace("VerifySelection " + request.BackupSetName + ": " + (content.Count - missing.Count) + " of " + content.Count + " path(s) found.");
                string dir = localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\" + request.UserName + @"\";
                string file = objUtil.GetBackupsetFilename(request.BackupSetName, request.UserName, false) + "_missing.txt";
                if (missing.Count == 0)
                {
                    Util.DeleteFileEx(dir + file);
                    return true;
                }
                objUtil.Write_Trace("VerifySelection " + request.BackupSetName + ": missing " + string.Join(", ", missing));
                objUtil.WriteFile(dir, file, string.Join(Environment.NewLine, missing), Encoding.Unicode);
                return false;
            }
            catch (Exception ex)
            {
                objUtil.Write_Trace("Error in BackupSetVerifier.VerifySelection: " + ex.Message);
                return false;
            }
        }
    }
}
