/*
 * Turns file-system events on the paths of the CDP backup sets into backups. Watcher callbacks add
 * entries to the shared pending map under lockObj. A 10-second timer moves those entries out and
 * appends them to each profile's change file. A separate blocking loop checks the change files
 * every minute and starts a backup for any profile whose file is non-empty. StartCDPWatcher and
 * InitializeCDPTimer only set things up, while StartCDPBackup never returns for the "brimerel"
 * guid, so it needs a thread of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using IDComponent.Utility;
using IDComponent.Utility.CDP;

namespace BrimeRel
{
    /// <summary>
    /// Continuous data protection: watches the folders of the CDP backup sets, collects the
    /// changed paths (CDPNotificationInfo lines in IBCOMMON\profile\CDPChanges.txt) and starts a
    /// backup of the profile when changes are waiting.
    /// </summary>
    internal class CDPUtil
    {
        internal const string CDPCHANGESFILE = "CDPChanges.txt";
        private const int FLUSHINTERVAL = 10000;   // changes are written every 10 seconds
        private const int BACKUPINTERVAL = 60000;  // a CDP backup is looked for every minute

        /// <summary>
        /// Root of the IBCOMMON tree; the change files live under it, in strLocalPath + IBCOMMON +
        /// "\\" + profile + "\\".
        /// </summary>
        private string strLocalPath = string.Empty;
        private string strExePath = string.Empty;
        private string IBCOMMON = string.Empty;
        private Util objUtil;
        /// <summary>
        /// Keeping the timer in a field holds a reference to it, so the garbage collector does not
        /// collect a System.Threading.Timer that is still running.
        /// </summary>
        private Timer flushTimer;
        private readonly object lockObj = new object();
        /// <summary>
        /// Profile names are compared case-insensitively, so changes reported for "Work" and for
        /// "work" land in the same list and the same change file.
        /// </summary>
        private readonly Dictionary<string, List<CDPNotificationInfo>> pending = new Dictionary<string, List<CDPNotificationInfo>>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Watchers currently running; the list is replaced as a whole, under lockObj, each time
        /// StartCDPWatcher runs.
        /// </summary>
        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        public CDPUtil(string localPath, string exePath)
        {
            strLocalPath = localPath;
            strExePath = exePath;
            objUtil = new Util(localPath, exePath);
            IBCOMMON = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("IBCOMMON");
        }

        /// <summary>Starts the timer that writes the collected changes to each profile's change file.</summary>
        public void InitializeCDPTimer()
        {
            // The first flush comes 10 seconds after this call and the flushes then repeat every
            // 10 seconds on thread-pool threads.
            flushTimer = new Timer(FlushChanges, null, FLUSHINTERVAL, FLUSHINTERVAL);
        }

        /// <summary>Watches every folder of the CDP sets (files are watched through their folder).</summary>
        public void StartCDPWatcher()
        {
            lock (lockObj)
            {
                // Old watchers are disposed before new ones are built, so calling this again after
                // the sets change does not report each event twice.
                foreach (FileSystemWatcher w in watchers)
                    w.Dispose();
                watchers.Clear();
                foreach (CDPBackupset set in CDPBkpsetUtil.Instance.CDPBackupsets.Values)
                {
                    foreach (string path in set.Paths)
                    {
                        // A folder path is watched with its subfolders. A file path is watched
                        // through its parent folder without subfolders, so for C:\Data\a.txt a
                        // change to C:\Data\b.txt is also recorded.
                        string folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
                        // A path that no longer exists is skipped without a trace and stays
                        // unwatched until this method is called again.
                        if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                            continue;
                        // The profile name is read once here, so the handlers keep the name the
                        // set had when the watcher was created.
                        string profile = set.ProfileName;
                        FileSystemWatcher w = new FileSystemWatcher(folder) { IncludeSubdirectories = Directory.Exists(path) };
                        w.Created += (s, e) => AddChange(profile, e.FullPath, CDPChangeType.Added);
                        w.Changed += (s, e) => AddChange(profile, e.FullPath, CDPChangeType.Modified);
                        w.Deleted += (s, e) => AddChange(profile, e.FullPath, CDPChangeType.Removed);
                        // A rename is stored as two entries, first the old full path marked
                        // OldName and then the new one marked NewName.
                        w.Renamed += (s, e) =>
                        {
                            AddChange(profile, e.OldFullPath, CDPChangeType.OldName);
                            AddChange(profile, e.FullPath, CDPChangeType.NewName);
                        };
                        // The watcher raises no events until this flag is set, which happens only
                        // after every handler is attached.
                        w.EnableRaisingEvents = true;
                        watchers.Add(w);
                    }
                }
            }
            objUtil.Write_Trace("CDP watcher started on " + watchers.Count + " folder(s).");
        }

        /// <summary>
        /// Runs on the watcher threads. Repeated events for the same file are not merged: each one
        /// becomes its own entry and later its own line in the change file.
        /// </summary>
        private void AddChange(string profile, string path, CDPChangeType action)
        {
            lock (lockObj)
            {
                if (!pending.ContainsKey(profile))
                    pending[profile] = new List<CDPNotificationInfo>();
                pending[profile].Add(new CDPNotificationInfo { FileName = path, Action = action });
            }
        }

        private void FlushChanges(object state)
        {
            try
            {
                Dictionary<string, List<CDPNotificationInfo>> changes;
                lock (lockObj)
                {
                    // Takes the current lists and empties the map while the lock is held, so the
                    // slow file writes happen outside the lock and do not hold up watcher
                    // callbacks. New events create new lists, so the lists taken here are not
                    // modified while they are being written.
                    changes = pending.ToDictionary(x => x.Key, x => x.Value);
                    pending.Clear();
                }
                foreach (KeyValuePair<string, List<CDPNotificationInfo>> item in changes)
                {
                    // Each profile's entries are written one per line, using
                    // CDPNotificationInfo.ToString, and are appended to that profile's change file
                    // in UTF-16.
                    string text = string.Join(Environment.NewLine, item.Value.Select(x => x.ToString()));
                    objUtil.File_WriteAppend(strLocalPath + IBCOMMON + "\\" + item.Key + "\\", CDPCHANGESFILE, text, true, true, 0, Encoding.Unicode);
                }
            }
            catch (Exception ex)
            {
                // An exception is only traced; the timer keeps running and the next tick flushes
                // whatever has arrived since.
                objUtil.Write_Trace("Error in CDPUtil.FlushChanges: " + ex.Message);
            }
        }

        /// <summary>
        /// Every minute, for each CDP profile with waiting changes, clears the change file and
        /// runs the profile's backup through the scheduler.
        /// </summary>
        public void StartCDPBackup(string guid, IDComponent.Scheduler.SchBackup objSch)
        {
            // The loop runs only while guid equals "brimerel", compared without case. Any other
            // value returns at once. guid never changes inside the loop, so for "brimerel" the
            // calling thread is blocked for good.
            while (guid.ToLowerInvariant() == "brimerel")
            {
                // The thread sleeps before each check, so the first check happens one minute after
                // the call.
                Thread.Sleep(BACKUPINTERVAL);
                try
                {
                    foreach (CDPBackupset set in CDPBkpsetUtil.Instance.CDPBackupsets.Values)
                    {
                        string file = strLocalPath + IBCOMMON + "\\" + set.ProfileName + "\\" + CDPCHANGESFILE;
                        // A missing or zero-length change file means the profile has no waiting
                        // changes, and its backup is skipped for this round.
                        if (!File.Exists(file) || new FileInfo(file).Length == 0)
                            continue;
                        // The change file is deleted before the backup starts, so changes flushed
                        // during the backup go into a new file and trigger the next round.
                        Util.DeleteFileEx(file);
                        objUtil.Write_Trace("CDP backup started for " + set.ProfileName);
                        objSch.ExecuteSchBackup("CDP", set.ProfileName, "backup", 100, true);
                    }
                }
                catch (Exception ex)
                {
                    objUtil.Write_Trace("Error in CDPUtil.StartCDPBackup: " + ex.Message);
                }
            }
        }
    }
}
