// Stand-in for the product's command-line backup/restore engine, which the scheduler
// (IDComponent.Scheduler.SchBackup) starts for a scheduled job. It does the work locally: a backup
// copies the files and folders listed in the files-from list into the destination folder, a
// restore copies them back from the backup location. It writes the engine's output, error and
// progress files and stops when the terminate file holds "3".
//
//   EngineStandIn.exe ARGSFILE
//
// ARGSFILE holds key=value lines: optype (backup|restore), username, bksetname, filesfrom (one
// path a line, UTF-16 or UTF-8), source (restore: the backup location), dest (backup: the backup
// location; restore: the target folder, empty for the original places), outputlog, errorlog,
// progress, terminate, retry, localbackup. With localbackup=1 the backup location is a folder (a
// local or portable drive); else it is a path in the online account ("/" its root), kept here
// under the folder of the resource EngineStoreRoot (relative: under the local application-data
// folder), in a folder per user. A file is stored under the location at its
// full path without the colon of its drive ("C:\a\b.txt" as "C\a\b.txt").
// Output: one line <item fname="" size="" mod_time="" file_ver=""/> per file copied. Progress: the
// latest <item .../> line as the clients' progress parser reads it, bckstart "1" while the files
// are listed and "0" while they are copied. Errors: one line each.
// Exit code: 0 done, 1 some files failed, 2 bad arguments, 3 stopped by the terminate file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using IDComponent.AppResource;

namespace EngineStandIn
{
    internal partial class Program
    {
        private static Dictionary<string, string> args = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static List<string> errors = new List<string>();

        private static int Main(string[] argv)
        {
            if (argv.Length < 1 || !File.Exists(argv[0]))
            {
                Console.Error.WriteLine("usage: EngineStandIn.exe ARGSFILE");
                return 2;
            }
            foreach (string line in File.ReadAllLines(argv[0]))
            {
                int pos = line.IndexOf('=');
                if (pos > 0)
                    args[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
            }
            if (IsListing(Arg("optype")))
                return RunListing(Arg("optype"));
            bool restore = Arg("optype").Equals("restore", StringComparison.OrdinalIgnoreCase);
            string location = ToLocalFolder(restore ? Arg("source") : Arg("dest"));
            if (location.Length == 0 || !File.Exists(Native(Arg("filesfrom"))))
            {
                WriteError("Missing backup location or files-from list");
                return 2;
            }
            WriteProgress("<item desc=\"MSG_PREP_FILE_LIST\" bckstart=\"1\" username=\"" + Xml(Arg("username")) + "\" bkpSetName=\"" + Xml(Arg("bksetname")) + "\"/>");

            // Every file of the job as (from, to).
            List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();
            foreach (string listed in File.ReadAllLines(Native(Arg("filesfrom"))))
            {
                string path = Native(listed.Trim().TrimEnd('\\', '/'));
                if (path.Length == 0)
                    continue;
                string stored = Path.Combine(location, StoredName(path));
                string target = Arg("dest").Length > 0 ? Path.Combine(Native(Arg("dest")), StoredName(path)) : path;
                AddFiles(files, restore ? stored : path, restore ? target : stored);
            }

            long total = 0, done = 0, count = 0;
            foreach (KeyValuePair<string, string> f in files)
                total += new FileInfo(f.Key).Length;
            Stopwatch watch = Stopwatch.StartNew();
            int retry = 0;
            int.TryParse(Arg("retry"), out retry);

            foreach (KeyValuePair<string, string> f in files)
            {
                if (IsTerminated())
                {
                    WriteError("Operation terminated by user");
                    return 3;
                }
                FileInfo from = new FileInfo(f.Key);
                if (CopyFile(from, f.Value, Math.Min(Math.Max(retry, 1), 5)))
                {
                    count++;
                    done += from.Length;
                    File.AppendAllText(Native(Arg("outputlog")), "<item fname=\"" + Xml(f.Key) + "\" size=\"" + from.Length + "\" mod_time=\"" + from.LastWriteTime.ToString("MM-dd-yyyy H:mm:ss", CultureInfo.InvariantCulture) + "\" file_ver=\"1\"/>" + Environment.NewLine, Encoding.UTF8);
                }
                double seconds = Math.Max(watch.Elapsed.TotalSeconds, 0.001);
                long rate = (long)(done / seconds);
                WriteProgress("<item fname=\"" + Xml(f.Key) + "\" size=\"" + from.Length + "\" file_ver=\"1\" cumsize=\"" + done + "\" totrfsize=\"" + total +
                    "\" totpers=\"" + (total == 0 ? 100 : done * 100 / total) + "\" telapse=\"" + watch.Elapsed.ToString(@"hh\:mm\:ss") +
                    "\" tleft=\"" + TimeSpan.FromSeconds(rate == 0 ? 0 : (total - done) / rate).ToString(@"hh\:mm\:ss") + "\" trfrate=\"" + rate +
                    "\" bckstart=\"0\" type=\"" + (restore ? "3" : "1") + "\" username=\"" + Xml(Arg("username")) + "\" bkpSetName=\"" + Xml(Arg("bksetname")) +
                    "\" backedupFilesCount=\"" + count + "\" remainingFilesCount=\"" + (files.Count - count) + "\"/>");
            }
            return errors.Count == 0 ? 0 : 1;
        }

        private static string Arg(string key)
        {
            string value;
            return args.TryGetValue(key, out value) ? value : string.Empty;
        }

        /// <summary>Paths come with backslashes; turned into this system's separators.</summary>
        private static string Native(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        /// <summary>The folder of a backup location; without localbackup=1 it is a path of the user's online account.</summary>
        private static string ToLocalFolder(string location)
        {
            if (Arg("localbackup") == "1" || location.Length == 0)
                return Native(location);
            ResourceDictionary.Resources.LoadResources(0);
            string root = ResourceDictionary.Resources.GetResource("EngineStoreRoot");
            if (!Path.IsPathRooted(Native(root)))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Native(root));
            return Path.Combine(Native(root), Arg("username"), Native(location.Trim('/')));
        }

        /// <summary>A path as it is kept under a backup location: without the drive's colon and the leading separator.</summary>
        private static string StoredName(string path)
        {
            return path.Replace(":", "").TrimStart('\\', '/');
        }

        private static void AddFiles(List<KeyValuePair<string, string>> files, string from, string to)
        {
            if (File.Exists(from))
                files.Add(new KeyValuePair<string, string>(from, to));
            else if (Directory.Exists(from))
            {
                foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                    files.Add(new KeyValuePair<string, string>(file, Path.Combine(to, file.Substring(from.Length).TrimStart(Path.DirectorySeparatorChar))));
            }
            else
                WriteError(from + ": no such file or folder");
        }

        /// <summary>Copies the file unless the copy there has its size and time already; tries again on failure.</summary>
        private static bool CopyFile(FileInfo from, string to, int tries)
        {
            for (int i = 1; ; i++)
            {
                try
                {
                    FileInfo existing = new FileInfo(to);
                    if (!existing.Exists || existing.Length != from.Length || existing.LastWriteTimeUtc != from.LastWriteTimeUtc)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(to));
                        from.CopyTo(to, true);
                        File.SetLastWriteTimeUtc(to, from.LastWriteTimeUtc);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    if (i >= tries)
                    {
                        WriteError(from.FullName + ": " + ex.Message);
                        return false;
                    }
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>True when the first line of the terminate file is "3".</summary>
        private static bool IsTerminated()
        {
            try
            {
                string file = Native(Arg("terminate"));
                if (file.Length == 0 || !File.Exists(file))
                    return false;
                using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return (reader.ReadLine() ?? string.Empty).Trim() == "3";
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static void WriteProgress(string line)
        {
            if (Arg("progress").Length > 0)
                File.WriteAllText(Native(Arg("progress")), line, Encoding.UTF8);
        }

        private static void WriteError(string message)
        {
            errors.Add(message);
            if (Arg("errorlog").Length > 0)
                File.AppendAllText(Native(Arg("errorlog")), message + Environment.NewLine, Encoding.UTF8);
        }

        private static string Xml(string text)
        {
            return text.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
    }
}
