using System;
using IDComponent.Utility;

namespace AdvanceBackup.Exchange
{
    /// <summary>The MS Exchange Server page of the advanced backup control.</summary>
    public class ExchangeServerControl : WorkloadPage
    {

        public ExchangeServerControl()
            : base("MS Exchange Server", "Exchange storage groups or databases", BackupSetType.Exchange)
        {
        }
    }
}
