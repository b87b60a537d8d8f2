using System;
using IDComponent.Utility;

namespace AdvanceBackup.Oracle
{
    /// <summary>The Oracle Server page of the advanced backup control.</summary>
    public class OracleServerControl : WorkloadPage
    {

        public OracleServerControl()
            : base("Oracle Server", "Oracle databases", BackupSetType.Oracle)
        {
        }
    }
}
