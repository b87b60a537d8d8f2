// Stand-in for the engine's account queries that the WPF GUI (TalmeLin) runs, over the online backups
// this stand-in keeps (the user's folder under EngineStoreRoot):
//   getquota      <quota message="SUCCESS" totalquota="" usedquota=""/>  (total: resource EngineQuotaBytes)
//   getquotafrom  <quota message="SUCCESS" quota_used="BYTES blocks" files_count=""/>
//   getdbtype     <item message="SUCCESS" dbtype="new db" size=""/>
//   getdevicelist the lines of the user's devices.txt in the store (one <item bucket_type="D" .../> each)
//   authlist      <item restype="D|F" fname="" size="" mod_time="" file_ver="1"/> for each entry of the
//                 folder given as source ("/a/b/")
//   search        <item restype="F" fname="/path" size="" mod_time="" file_ver="1" refid=""/> for each
//                 file whose name matches the pattern at the end of source (all when it ends in "/"),
//                 paged by start and limit
//   versions      <item restype="F" fname="" size="" mod_time="" file_ver="1" refid="1"/> for the file source
//   lastindex     FileIndexNumber=COUNT and ServerDBRecreationTime=UNIXTIME lines: the number of files
//                 kept for the user and the time the user's store was made (the service's dedup index)
// Each output starts with the engine's "connection established" line. Times are
// "yyyy/MM/dd HH:mm:ss". A missing folder or file is written to the error file.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using IDComponent.AppResource;

namespace EngineStandIn
{
    internal partial class Program
    {
        private static readonly string[] listings = { "getquota", "getquotafrom", "getdbtype", "getdevicelist", "authlist", "search", "versions", "lastindex" };

        private static bool IsListing(string optype)
        {
            return listings.Contains(optype.ToLowerInvariant());
        }

        private static int RunListing(string optype)
        {
            string store = ToLocalFolder("/");
            StringBuilder output = new StringBuilder("connection established" + Environment.NewLine);
            long used = Directory.Exists(store) ? Directory.GetFiles(store, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
            int count = Directory.Exists(store) ? Directory.GetFiles(store, "*", SearchOption.AllDirectories).Length : 0;
            switch (optype.ToLowerInvariant())
            {
                case "getquota":
                    output.AppendLine("<quota message=\"SUCCESS\" totalquota=\"" + ResourceDictionary.Resources.GetResource("EngineQuotaBytes") + "\" usedquota=\"" + used + "\"/>");
                    break;
                case "getquotafrom":
                    output.AppendLine("<quota message=\"SUCCESS\" quota_used=\"" + used + " blocks\" files_count=\"" + count + "\"/>");
                    break;
                case "getdbtype":
                    output.AppendLine("<item message=\"SUCCESS\" dbtype=\"new db\" size=\"" + used + "\"/>");
                    break;
                case "getdevicelist":
                    string devices = Path.Combine(store, "devices.txt");
                    if (File.Exists(devices))
                        output.Append(File.ReadAllText(devices, Encoding.UTF8));
                    break;
                case "authlist":
                    string folder = Path.Combine(store, Native(Arg("source")).Trim('/'));
                    if (!Directory.Exists(folder))
                    {
                        WriteError(Arg("source") + ": no such folder");
                        return 1;
                    }
                    foreach (string dir in Directory.GetDirectories(folder))
                        output.AppendLine("<item restype=\"D\" fname=\"" + Xml(Path.GetFileName(dir)) + "\" size=\"\" mod_time=\"" + Time(Directory.GetLastWriteTime(dir)) + "\" file_ver=\"\"/>");
                    foreach (string file in Directory.GetFiles(folder))
                        output.AppendLine(Entry(file, Path.GetFileName(file), "1"));
                    break;
                case "search":
                    string source = Arg("source").Replace('\\', '/');
                    string name = source.Substring(source.LastIndexOf('/') + 1);
                    Regex pattern = new Regex("^" + Regex.Escape(name.Length == 0 ? "*" : name).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                    long start, limit;
                    long.TryParse(Arg("start"), out start);
                    long.TryParse(Arg("limit"), out limit);
                    var found = (Directory.Exists(store) ? Directory.GetFiles(store, "*", SearchOption.AllDirectories) : new string[0])
                        .Where(f => Path.GetFileName(f) != "devices.txt" && pattern.IsMatch(Path.GetFileName(f))).OrderBy(f => f, StringComparer.Ordinal).Skip((int)start);
                    if (limit > 0)
                        found = found.Take((int)limit);
                    long refid = start;
                    foreach (string file in found)
                        output.AppendLine(Entry(file, "/" + file.Substring(store.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/'), (++refid).ToString()));
                    break;
                case "versions":
                    string stored = Path.Combine(store, Native(Arg("source")).Trim('/'));
                    if (!File.Exists(stored))
                    {
                        WriteError(Arg("source") + ": no such file");
                        return 1;
                    }
                    output.AppendLine(Entry(stored, Path.GetFileName(stored), "1"));
                    break;
                case "lastindex":
                    output.AppendLine("FileIndexNumber=" + count);
                    output.AppendLine("ServerDBRecreationTime=" + IDComponent.Utility.Util.DatetimeToLong(Directory.Exists(store) ? Directory.GetCreationTime(store) : DateTime.Now));
                    break;
            }
            File.WriteAllText(Native(Arg("outputlog")), output.ToString(), Encoding.UTF8);
            return 0;
        }

        private static string Entry(string file, string name, string refid)
        {
            FileInfo info = new FileInfo(file);
            return "<item restype=\"F\" fname=\"" + Xml(name) + "\" size=\"" + info.Length + "\" mod_time=\"" + Time(info.LastWriteTime) + "\" file_ver=\"1\" refid=\"" + refid + "\"/>";
        }

        private static string Time(DateTime time)
        {
            return time.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
