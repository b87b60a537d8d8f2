namespace BackupTray
{
    /// <summary>The pages of the preferences window.</summary>
    public enum PrefTabOption
    {
        General,
        Proxy
    }
}
