namespace IDComponent.MFTEnumeration
{
    public delegate void BackupsetEnumerationCompletedHandler(string username, string profilename, string backupsetname, string filename);

    /// <summary>The service listens for finished enumerations of backup sets.</summary>
    public partial class EnumerationStatistics
    {
        public event BackupsetEnumerationCompletedHandler OnBackupsetEnumerationCompleted;

        /// <summary>Tells the listeners that the statistics file of a set was written.</summary>
        public void BackupsetEnumerationCompleted(string username, string profilename, string backupsetname, string filename)
        {
            BackupsetEnumerationCompletedHandler handler = OnBackupsetEnumerationCompleted;
            if (handler != null)
                handler(username, profilename, backupsetname, filename);
        }
    }
}
