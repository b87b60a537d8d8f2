using System;
using IDComponent.Utility;

namespace AdvanceBackup.VMWare
{
    /// <summary>The VMware page of the advanced backup control.</summary>
    public class VMwareControl : WorkloadPage
    {
        public event EventHandler<Util.StatusEventArgs> StopServicePolling;

        /// <summary>Outcome of the last restore: whether any machine failed, and the folder restored to.</summary>
        public bool AnyOneRestoreFail { get; set; }

        public string strRestoreFolder { get; set; }

        public VMwareControl()
            : base("VMware", "ESXi virtual machines", BackupSetType.VMWare)
        {
        }
    }
}
