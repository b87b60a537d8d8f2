namespace BrimeRel.RemoteManage
{
    /// <summary>One path of a backup set with its size and file count, as the web console shows it.</summary>
    public class BackupsetStats
    {
        public string path { get; set; }
        public string size { get; set; }
        public string count { get; set; }
    }
}
