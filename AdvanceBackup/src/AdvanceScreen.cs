namespace AdvanceBackup
{
    /// <summary>The screen the control shows: home, or a workload page in backup or restore mode.</summary>
    public enum AdvanceScreen
    {
        Home,
        SQLBackup,
        SQLRestore,
        ExchangeBackup,
        ExchangeRestore,
        OracleBackup,
        OracleRestore,
        ExchBrickBackup,
        ExchBrickRestore,
        SharePointBackup,
        SharePointRestore,
        SysStateBackup,
        SysStateRestore,
        HyperVBackup,
        HyperVRestore,
        VMWareBackup,
        VMWareRestore,
        Office365Backup,
        Office365Restore
    }

    /// <summary>The panels ShowControl brings to front.</summary>
    public enum ControlNames
    {
        HomeScreen,
        SQLServerControl,
        ExchangeServerControl,
        BrickControl,
        OracleServerControl,
        SharePointControl,
        SystemStateControl,
        HyperVControl,
        VMwareControl,
        Office365Control
    }
}
