/*
 * Plain property bags of strings: one holds a browser's ID, stage and time, the other a device's
 * IDs, profile and selected option.
 */
namespace RemoteManagement.RemoteManageUtil
{
    public class AdoptedBrowserInfo
    {
        public string BrowserID { get; set; }
        public string Stage { get; set; }
        public string Time { get; set; }
    }

    public class AdoptedDeviceInfo
    {
        public string DeviceID { get; set; }
        public string MacID { get; set; }
        public string Profile { get; set; }
        public string SelectedOption { get; set; }    
    }
}
