using System;
using System.Collections.Generic;
using System.IO;
using IDComponent.Utility;

namespace IDComponent.MFTEnumeration
{
    /// <summary>File count and size of one entry of a backup set.</summary>
    public class Statistics
    {
        public string Path { get; set; }
        public long Count { get; set; }
        public long Size { get; set; }
    }

    /// <summary>
    /// Counts the files of a backup set: every entry of the set's content (a file, or a folder
    /// with all files below it) is enumerated on the disk.
    /// </summary>
    public partial class EnumerationStatistics
    {
        private static readonly EnumerationStatistics instance = new EnumerationStatistics();

        public static EnumerationStatistics Instance
        {
            get { return instance; }
        }

        private EnumerationStatistics()
        {
        }

        /// <summary>One entry per item of the set; isFailed is set when the set can't be read.</summary>
        public List<Statistics> GetStatistics(string userName, string backupSetName, out bool isFailed)
        {
            List<Statistics> statistics = new List<Statistics>();
            isFailed = false;
            try
            {
                List<string> content = new List<string>();
                new Util(Util.GetLocalPath(), AppDomain.CurrentDomain.BaseDirectory).ReadBackupSetContent(backupSetName, userName, ref content);
                foreach (string item in content)
                {
                    Statistics stat = new Statistics() { Path = item };
                    if (File.Exists(item))
                    {
                        stat.Count = 1;
                        stat.Size = new FileInfo(item).Length;
                    }
                    else if (Directory.Exists(item))
                    {
                        foreach (string file in Directory.GetFiles(item, "*", SearchOption.AllDirectories))
                        {
                            stat.Count++;
                            stat.Size += new FileInfo(file).Length;
                        }
                    }
                    statistics.Add(stat);
                }
            }
            catch (Exception)
            {
                isFailed = true;
            }
            return statistics;
        }

        /// <summary>The set's totals as "filecount" and "size"; empty when the set can't be read.</summary>
        public Dictionary<string, string> GetTotalStatistics(string userName, string backupSetName, out bool isFailed)
        {
            Dictionary<string, string> totals = new Dictionary<string, string>();
            List<Statistics> statistics = GetStatistics(userName, backupSetName, out isFailed);
            if (isFailed)
                return totals;
            long count = 0, size = 0;
            foreach (Statistics stat in statistics)
            {
                count += stat.Count;
                size += stat.Size;
            }
            totals["filecount"] = count.ToString();
            totals["size"] = size.ToString();
            return totals;
        }
    }
}
