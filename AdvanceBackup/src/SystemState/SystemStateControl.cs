using System;
using IDComponent.Utility;

namespace AdvanceBackup.SystemState
{
    /// <summary>The System State page of the advanced backup control.</summary>
    public class SystemStateControl : WorkloadPage
    {

        public SystemStateControl()
            : base("System State", "System State components", BackupSetType.SysState)
        {
        }
    }
}
