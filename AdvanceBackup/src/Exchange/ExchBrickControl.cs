using System;
using IDComponent.Utility;

namespace AdvanceBackup.Exchange
{
    /// <summary>The Exchange Brick Level page of the advanced backup control.</summary>
    public class ExchBrickControl : WorkloadPage
    {

        public ExchBrickControl()
            : base("Exchange Brick Level", "Exchange mailboxes", BackupSetType.ExchBrick)
        {
        }
    }
}
