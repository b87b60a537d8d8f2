using System;
using IDComponent.Utility;

namespace AdvanceBackup.HyperV
{
    /// <summary>The Hyper-V page of the advanced backup control.</summary>
    public class HyperVControl : WorkloadPage
    {
        public event EventHandler<Util.StatusEventArgs> StopServicePolling;

        /// <summary>Outcome of the last restore: success flag, the configuration restored, the error text.</summary>
        public bool bRestoreSuccess { get; set; }

        public string sConfig { get; set; }

        public string strRestoreErrorMsg { get; set; }

        public HyperVControl()
            : base("Hyper-V", "Hyper-V virtual machines", BackupSetType.HyperV)
        {
        }
    }
}
