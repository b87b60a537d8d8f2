namespace IDComponent.Utility
{
    /// <summary>One computer (device bucket) of the account, as listed for restore and adoption.</summary>
    public class ComboBoxItemDeviceID
    {
        public string DeviceID { get; set; }
        public string NickName { get; set; }
        public string ServerRoot { get; set; }
        public string OperatingSystem { get; set; }
        public string BucketCreationTime { get; set; }
        public string IpAddress { get; set; }
        public string Location { get; set; }
        public string UID { get; set; }
        public bool IsDesktopBucket { get; set; }
    }
}
