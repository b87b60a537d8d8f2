namespace IDComponent.Utility
{
    /// <summary>A network location saved with the drive letter it is mapped to (MapIMDet.txt).</summary>
    public class MapDriveUNCInfo
    {
        public string UNCPath { get; set; }
        public string DriveLetter { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>A network location saved with its credentials (MapDetails.txt).</summary>
    public class MapDetails
    {
        public string RemotePath { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public static class Constants
    {
        /// <summary>Database name that stands for "all databases" of an SQL backup set.</summary>
        public const string SELECTALLTRUE = "selectall_true";
    }
}
