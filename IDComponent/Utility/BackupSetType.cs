namespace IDComponent.Utility
{
    /// <summary>
    /// Kind of a backup set, stored by name in the user's Backupset.xml. The numbers are the
    /// type filter of Util.ReadXMLBackupset (0 the default online sets, 8 the local ones).
    /// </summary>
    public enum BackupSetType
    {
        DEFAULT = 0,
        Scheduled = 1,
        SQL = 2,
        Exchange = 3,
        SharePoint = 4,
        SysState = 5,
        HyperV = 6,
        VMWare = 7,
        LocalBackupset = 8,
        Recovery = 9,
        GoogleCloud = 10,
        AwsCloud = 11,
        ExchBrick = 12,
        Office365Mailbox = 13,
        Oracle = 14,
        IDMachineBkpSet = 15,
        ENTIRE_MACHINE = 16,
        DESTINATION = 17,
        LocalBackup = 18
    }
}
