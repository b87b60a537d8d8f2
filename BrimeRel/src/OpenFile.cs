/*
 * Reads the shadow-copy ids left in the id file, asks WMI for the Win32_ShadowCopy with each id
 * and deletes whatever it finds. Only after all ids are done is the id file removed. Any exception
 * stops the whole run and is written to the trace file, and the id file is kept.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using IDComponent.Utility;

namespace BrimeRel
{
    /// <summary>
    /// Open-file backup (VSS). At service start the shadow copies left by an earlier run (their
    /// ids kept in IBCOMMON\VSSShadowIds.txt) are deleted through WMI; the outcome goes to
    /// IBCOMMON\VSSTraceFile.txt. WMI is Windows-only: elsewhere the failure is traced.
    /// </summary>
    internal class OpenFile
    {
        internal const string SHADOWIDFILE = "VSSShadowIds.txt";
        private const string VSSTRACEFILE = "VSSTraceFile.txt";
        private string strLocalPath = string.Empty;
        private string IBCOMMON = string.Empty;
        private Util objUtil;

        public OpenFile(string localPath, string exePath)
        {
            strLocalPath = localPath;
            objUtil = new Util(localPath, exePath);
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
        }

        public void StartVSS()
        {
            string dir = strLocalPath + IBCOMMON + "\\";
            try
            {
                // With no id file there is nothing to clean up, and nothing is traced.
                if (!File.Exists(dir + SHADOWIDFILE))
                    return;
                // Spaces around each id are trimmed and blank lines are dropped, so an empty line
                // never turns into a query.
                string[] ids = File.ReadAllLines(dir + SHADOWIDFILE).Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
                foreach (string id in ids)
                {
                    // Single quotes are removed from the id, so an id cannot end the WQL string
                    // literal early.
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ShadowCopy WHERE ID='" + id.Replace("'", string.Empty) + "'"))
                    {
                        foreach (ManagementObject shadow in searcher.Get())
                            shadow.Delete();
                    }
                    WriteVSSTrace("Stale shadow copy " + id + " deleted.");
                }
                // The file is deleted only after every id has been handled. After an exception it
                // stays, and the next StartVSS goes through all of its ids again.
                Util.DeleteFileEx(dir + SHADOWIDFILE);
            }
            catch (Exception ex)
            {
                WriteVSSTrace("StartVSS: stale shadow copies not deleted: " + ex.Message);
            }
        }

        private void WriteVSSTrace(string message)
        {
            // Each trace line starts with FormatDate in square brackets and is appended to the
            // trace file in UTF-16.
            objUtil.File_WriteAppend(strLocalPath + IBCOMMON + "\\", VSSTRACEFILE, "[" + objUtil.FormatDate() + "] " + message, true, true, 1024 * 1024, System.Text.Encoding.Unicode);
        }
    }
}
