namespace IDComponent.MFTEnumeration
{
    /// <summary>How a backup set changed (BackupSetContentChanged).</summary>
    public enum BackupSetChangeType
    {
        CONTENT_UPDATED,
        DEFAULT_BACKUPSET_ADDED
    }

    /// <summary>Who asked for a backup set to be enumerated.</summary>
    public enum EnumRequestSource
    {
        CONSOLE,
        BACKUP_TRIGGER,
        ABSTRACT_MODEL
    }
}
