using System;
using IDComponent.Utility;

namespace AdvanceBackup.SQLServer
{
    /// <summary>The MS SQL Server page of the advanced backup control.</summary>
    public class SQLServerControl : WorkloadPage
    {
        public event EventHandler<Util.StatusEventArgs> StopServicePolling;

        public SQLServerControl()
            : base("MS SQL Server", "SQL Server databases", BackupSetType.SQL)
        {
        }
    }
}
