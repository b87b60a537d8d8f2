/*
 * Overwrites a backup set's content file, whose path is the one from GetBackupsetFilename with the
 * suffix _bkpdata.txt, creating its folder first.
 */
using System;
using System.IO;
using System.Text;

namespace IDComponent.Utility
{
    public partial class Util
    {
        /// <summary>Replaces the set's paths (its _bkpdata.txt, one path a line) with content.</summary>
        public bool WriteBackupSetContent(string backupSetName, string userName, string content)
        {
            try
            {
                string file = GetBackupsetFilename(backupSetName, userName, true) + "_bkpdata.txt";
                CreateDirStructure(Path.GetDirectoryName(file));
                // Null content writes an empty file; the text is UTF-16 with a byte order mark.
                File.WriteAllText(file, content ?? string.Empty, Encoding.Unicode);
                return true;
            }
            catch (Exception ex)
            {
                Write_Trace("Error in Util.WriteBackupSetContent: " + ex.Message);
                return false;
            }
        }
    }
}
