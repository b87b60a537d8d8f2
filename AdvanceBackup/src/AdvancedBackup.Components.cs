/*
 * Gathers the file names of the workload engine programs as public constants on the AdvancedBackup
 * partial class. The other parts of the class, and its hosts, then share one spelling of each
 * name.
 */
namespace AdvanceBackup
{
    public partial class AdvancedBackup
    {
        #region Component files

        // The engine programs of the workloads, looked for beside the host program before a page
        // opens (CheckForAdvanceComponents).
        public const string IB_ID_SQLBACKUPEXE = "id_sqlbackup.exe";
        public const string IB_ID_SQLDBLISTEXE = "id_sqldblist.exe";
        public const string IB_ID_SHAREPOINTEXE = "id_sharepoint.exe";
        /// <summary>
        /// The Exchange engine has several separate program files, and each one has its own
        /// constant.
        /// </summary>
        public const string IB_ID_EXCHBKP64EXE = "id_exchbkp64.exe";
        public const string IB_ID_EXCHBKP2010EXE = "id_exchbkp2010.exe";
        public const string IB_ID_EXCHBKP2013EXE = "id_exchbkp2013.exe";
        public const string IB_ID_EXCHBKPEXE = "id_exchbkp.exe";
        public const string IB_ID_EXCHBRICKEXE = "id_exchbrick.exe";
        public const string ELMERA_BRIVEDOR_REGEXE = "id_brivedorreg.exe";
        public const string IB_ID_SYSTEMBKPEXE = "id_systembkp.exe";

        #endregion
    }
}
