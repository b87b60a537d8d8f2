using System;

namespace IDComponent.Utility
{
    /// <summary>
    /// Structures handed between the GUI, the engine runner and the service. Partial: other parts
    /// add their own nested types.
    /// </summary>
    public partial class GlobalType
    {
        /// <summary>Paging and kind of a search, folder or version listing.</summary>
        public struct SearchMethods
        {
            public long nStartVal;
            public long nMaxLimit;
            public bool search;
            public bool Trash;
            public bool Snapshot;
            public bool Limit;
            public bool delete;
        }

        /// <summary>Details of a rename job; no job of this client renames yet.</summary>
        public struct RenameDetail
        {
        }

        /// <summary>Which engine operation a job runs, set by EVSOperations.InitializeOpStruct.</summary>
        public struct OperationTypes
        {
            public bool getquota;
            public bool getquotasize;
            public bool getdbtype;
            public bool getdevicelist;
            public bool authlist;
            public bool search;
            public bool versions;
        }

        /// <summary>Date range of a snapshot restore.</summary>
        public struct SnapshotDetail
        {
            public DateTime startDate;
            public DateTime endDate;
        }

        /// <summary>
        /// Everything the service needs to run a backup or restore; sent as text made by
        /// CommandBuilder.
        /// </summary>
        public struct StructParams
        {
            public string sUsername;
            public string sPassword;
            public string sPvtKey;
            public string deviceId;
            public string DeviceName;
            public string sSourcePath;
            public string sDestination;
            public int nRetryCnt;
            public string sCLUTempPath;
            public string sCLUCloseFile;
            public string sOpType;
            public string OpName;
            public bool bProxy;
            public string sAppDataPath;
            public string sExePath;
            public string sVSSTemp;
            public string sBWFile;
            public short nAppID;
            public string sPortablePath;
            public string sSessionFile;
            public bool bRsync;
            public bool bRsyncEncStorage;
            public string sPortNum;
            public string sBksetFile;
            public string sBksetName;
            public string sCuttoffTime;
            public string sRestoreVersion;
            public bool bIsLocalBackup;
            public bool IsMappedDriveBackup;
            public bool IsImpersonationRequired;
            public string sProfileUser;
            public bool isTrashRestore;
            public bool IsSnapshotRestore;
            public bool org_loc_restore;
            public bool IsDedupServer;
            public bool IsDedupUser;
            public bool bMultiEngine;
            public bool bNoMirrorTrf;
            public string sNoMirrorPath;
            public string StartDate;
            public string EndDate;
        }
    }
}
