/*
 * Runs a blocking loop that, on every pass, registers each signed-in profile user with
 * ManageDBWrapper and merges that user's waiting journals under strLocalPath. The caller needs to
 * give this loop its own thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IDComponent.LDB;
using IDComponent.Utility;

namespace BrimeRel
{
    /// <summary>Keeps the local backup catalogue (LDB) of each signed-in account merged: every 5 minutes
    /// the waiting change journals are merged into the master catalogue.</summary>
    internal class MonitorLDB
    {
        /// <summary>
        /// 5 × 60 × 1000 = 300000 ms between passes.
        /// </summary>
        private const int MERGEINTERVAL = 5 * 60 * 1000;
        private string strLocalPath, strExePath;
        private Util objUtil;

        public MonitorLDB(string localPath, string exePath)
        {
            strLocalPath = localPath;
            strExePath = exePath;
            objUtil = new Util(localPath, exePath);
        }

        public void MonitorForLDBMerge(string guid)
        {
            // Loops for as long as guid is "brimerel", compared without case; any other value
            // returns at once.
            while (guid.ToLowerInvariant() == "brimerel")
            {
                foreach (KeyValuePair<string, string> user in objUtil.GetLoggedInProfileUsers())
                {
                    try
                    {
                        // The user is registered with AddDBManager on every pass, before the
                        // merge, even if the user was already handled on an earlier pass.
                        ManageDBWrapper.Instance.AddDBManager(user.Key, user.Value);
                        if (!ManageDBWrapper.Instance.MergeJournals(strLocalPath, user.Value, 0))
                            objUtil.Write_Trace("MonitorLDB: merge of the catalogue of " + user.Value + " failed.");
                    }
                    catch (Exception ex)
                    {
                        // Each user has their own try block, so a failure for one user is traced
                        // and the loop goes on with the others.
                        objUtil.Write_Trace("Error in MonitorLDB.MonitorForLDBMerge: " + ex.Message);
                    }
                }
                // The sleep comes after the pass, so the first merge runs as soon as the method is
                // called.
                Thread.Sleep(MERGEINTERVAL);
            }
        }
    }
}
