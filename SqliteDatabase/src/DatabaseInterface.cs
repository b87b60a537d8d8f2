/*
 * Keeps a file catalogue in SQLite. Change records (insert, update, thumbnail, delete and rename)
 * go into a journal database with a FILE_TABLE_TEMP table, and are later merged into a master
 * database. In the master, ibfolder holds quoted folder paths and ibfile holds quoted file names
 * tied to a folder DIRID. InitializeDataBase or InitializeLocalDB opens one of the two on
 * mDBWrapper, and the record methods share that connection, its Initialised flag and the cached
 * statements, so a batch is one call with 1 per row and then one call with 2 to commit.
 * CleanupDataBase finds journal files and merges each through MergeTempDBandMasterDB and
 * UpdateMasterDataBaseWorker, which replay inserts and updates, then thumbnails, renames and
 * deletes. Listing, search, size and lookup methods read the master through mDBWrapper and the
 * shared cursor mQueryObj, while ReCreateDataBase rebuilds the catalogue from a portable folder
 * and Migrate copies an older FILE_TABLE into the new tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace SqliteDatabase
{
    /*
     * Structure for file details
     * Eg: Modified time, size, filename
     */
    public class FileDetails
    {
        /// <summary>
        /// Backing fields for the three properties below; the accessors store and return values as
        /// given, with no range or null checks, and fileName starts empty.
        /// </summary>
        long lastModifiedTime;
        long fileSize;
        string fileName = string.Empty;

        /*
         * The last modified time of the file
         */
        public long LastModifiedTime
        {
            get
            {
                return this.lastModifiedTime;
            }
            set
            {
                this.lastModifiedTime = value;
            }
        }
        /*
         * The Filename along with complete path
         */
        public string FileName
        {
            set
            {
                this.fileName = value;
            }
            get
            {
                return this.fileName;
            }
        }
        /*
        * FileSize of the file/folder
        */
        public long FileSize
        {
            get
            {
                return this.fileSize;
            }
            set
            {
                this.fileSize = value;
            }
        }
    }

    /// <summary>
    /// Each instance holds one connection in mDBWrapper, the shared cursor mQueryObj and two cached
    /// insert statements, with no locking around them, so calls that touch them run one at a time;
    /// the static fields below are shared by every instance in the process.
    /// </summary>
    public class DatabaseInterface
    {
        /**
         * Constructor
         * Initialises the DB name and path
         */
        public DatabaseInterface(string dbPath, string dbName, string sAppPath)
        {
            // The connection object is created unopened; InitializeDataBase, InitializeLocalDB or
            // OpenDatabase must open it before the record, listing, search or Migrate methods,
            // which all use mDBWrapper.
            this.mDBWrapper = new CSSqliteDatabase();
            this.mQueryObj = new SqliteQueryResult();
            this.strDatatbasePath = dbPath;
            this.strDatatbaseName = dbName;
            // File name that GetIBWinPath appends, after a backslash, to the folder it reads from
            // the registry.
            IBLOCAL_PATH_FILE_NAME = "IBLocalAppPath.txt";
            // Folder used by WriteTrace; it is joined to the trace file name with no separator
            // added, so a value ending in a backslash puts the trace inside that folder.
            strAppPath = sAppPath;           
        }
        /// <summary>
        /// The fields marked static are shared by every instance of this class.
        /// </summary>
        private static int nResultInitDB = -1;

        /// <summary>
        /// FILE_OR_FOLDER of the rename or delete row being replayed by UpdateMasterDataBaseWorker;
        /// 0 takes the file path and any other value the folder path.
        /// </summary>
        private static int flagUpdtMstr;
        /// <summary>
        /// Open result, then close result, of the last journal handled by MergeTempDBandMasterDB; 0
        /// means success.
        /// </summary>
        public static int nResultMergeMstrDB = -1;
        /// <summary>
        /// Status from the last bind helper called during a merge; a value of 1 is added to
        /// lInsertedFileCount.
        /// </summary>
        private static int nResultUpdtMstr;
        /// <summary>
        /// Set to 1 when a merge starts, raised by two for each file row bound through BindPathToDB
        /// or InsertInToDatabase, and set back to 0 when the merge ends normally.
        /// </summary>
        private static long timevalue = 0;
        /// <summary>
        /// Counts delete rows across merges; the delete pass sleeps 1 ms each time it reaches a
        /// multiple of 10 and then resets it to 0.
        /// </summary>
        private static int nLoopCntUpdtMstr = 0;
        /// <summary>
        /// Running total of operations reported as done by the bind helpers across all merges in
        /// the process; nothing in this class resets it.
        /// </summary>
        static long lInsertedFileCount = 0;
        /// <summary>
        /// Milliseconds MergeTempDBandMasterDB sleeps after closing a journal.
        /// </summary>
        const int MAX_SLEEP_CNT = 10;
        /*
         * Database name
         */
        public string DatabaseName
        {
            set
            {
                this.strDatatbaseName = value;
            }
            get
            {
                return this.strDatatbaseName;
            }
        }
        /// <summary>
        /// Example: DataBasePath "C:/db/" and DatabaseName "user" give "C:/db/user.ibds". The parts
        /// are joined with no separator, so DataBasePath must end in one. GetFolderSize and
        /// FindFirstSyncItem only test this path for existence; their queries run on mDBWrapper.
        /// </summary>
        public string DatabaseFile
        {
            get
            {
                return string.Format(@"{0}{1}{2}", DataBasePath, DatabaseName, @"." + "ibds");
            }
        }
        /*
        * Database Path
        */
        public string DataBasePath
        {
            get
            {
                return this.strDatatbasePath;
            }
            set
            {
                strDatatbasePath = value;
            }
        }

        /// <summary>
        /// Migrate reads this after every row; setting it to true from another thread commits the
        /// current transaction and stops before the next page is read.
        /// </summary>
        public bool StopMigration { get; set; }

        /// <summary>
        /// Connection used by the record methods, the listing and search queries and Migrate; the
        /// merge, recreate and CGI listing code open their own connections instead.
        /// </summary>
        private CSSqliteDatabase mDBWrapper;
        /// <summary>
        /// Shared cursor: FindFirstItem and FindFirstSyncItem leave it open for FindNextItem and
        /// FindNextSyncItem, while FindLevelItem, GetFolderSize and ProcessSearchResults replace
        /// it, so an enumeration must not be interleaved with those calls.
        /// </summary>
        private SqliteQueryResult mQueryObj;

        /// <summary>
        /// Insert statement cached across InsertRecord and DeleteRecord calls while a transaction
        /// is open; RenameRecord compiles its own into this field and finalizes it.
        /// </summary>
        private SqliteStatement mStatement;
        /// <summary>
        /// Separate cached insert statement for UpdateRecord; it shares mDBWrapper.Initialised with
        /// mStatement, so whichever method begins the transaction sets the flag for both.
        /// </summary>
        private SqliteStatement mStatement_update;
        /*
         * Private variables
         */
        private string strDatatbasePath;
        private string strDatatbaseName;
        private string IBLOCAL_PATH_FILE_NAME = string.Empty;
        /// <summary>
        /// Scratch for the XML-escaped name FindLevelItem builds for each row.
        /// </summary>
        string strFinalRec;
        /// <summary>
        /// Scratch for the file_ver value FindLevelItem writes for each file row.
        /// </summary>
        string strFinalDelRec;
        string strAppPath;

        #region Database
        /*
         * Opens the master database (isListingCGI == 1) and creates its tables if required,
         * otherwise creates a temp database with the FILE_TABLE_TEMP table
         * if fails returns false
         */
        public bool InitializeDataBase(string appName, string masterDBPath, string mainDBName, int isListingCGI, ref int errorCode)
        {
            string strSql = string.Empty;
            string strTbCrt = string.Empty;
            string logInfo = string.Empty;
            try
            {
                // 1 opens masterDBPath + mainDBName as the master, joined with no separator; any
                // other value creates or reopens a journal database in masterDBPath whose name
                // comes from the clock.
                if (isListingCGI == 1)
                {
                    strSql = string.Format(@"{0}{1}", masterDBPath, mainDBName);
                    // nResultInitDB is static, so this result also replaces the value seen by
                    // other instances; 0 means the file opened.
                    nResultInitDB = mDBWrapper.OpenDataBase(strSql);
                    if (nResultInitDB != 0)
                    {
                        logInfo = string.Format("[ERROR] Unable to open mdb: error string: {0} db path = {1}",
                                                 mDBWrapper.LastError, strSql);
                        WriteTrace(logInfo);
                    }

                    // Tables are only created when ibfolder is missing. A failure here is logged,
                    // but the method still returns true and errorCode still ends at 0.
                    if (nResultInitDB == 0)
                    {
                        if (!CreateUserDB(strSql, mDBWrapper))
                        {
                            logInfo = string.Format("[ERROR] Unable to open mdb: error string: {0} db path = {1}",
                                                     mDBWrapper.LastError, strSql);
                            WriteTrace(logInfo);
                        }
                    }

                    if (nResultInitDB == 0)
                    {
                        // case_sensitive_like makes every LIKE in later queries case sensitive.
                        // ProcessSearchResults turns it off only for a search.
                        mDBWrapper.ExecuteDML("PRAGMA case_sensitive_like = 1;");
                        // Sets the page cache of this connection to a single page, which keeps
                        // memory low during long scans at the cost of more reads.
                        mDBWrapper.ExecuteDML("pragma cache_size = 1;");
                    }
                }
                else
                {
                    strSql = null;
                    string tempDBName = string.Empty;
                    // 2 names the journal ".templdb"; CleanupDataBase only merges files with
                    // ".ibt" in their name, so it does not pick these journals up.
                    if (isListingCGI == 2)
                    {
                        // In a .NET custom format, "ms" is minute followed by second. Names
                        // therefore repeat within the same second, and a file that already exists
                        // is reopened with its table kept.
                        tempDBName = DateTime.Now.ToString("H_m_s_ms") + ".templdb";
                    }
                    else
                    {
                        // Example: at 9:05:03 the name is "9_5_3_53.ibt", since "ms" adds the
                        // minute and second again after the seconds.
                        tempDBName = DateTime.Now.ToString("H_m_s_ms") + ".ibt";
                    }
                    // masterDBPath is joined to the name with no separator, so it must end in one.
                    strSql = masterDBPath + tempDBName;
                    nResultInitDB = mDBWrapper.OpenDataBase(strSql);
                    {
                        // The open's error text is logged and then cleared, so a later LastError
                        // reflects only the calls made after this point.
                        if (!string.IsNullOrEmpty(mDBWrapper.LastError))
                        {
                            WriteTrace("After Execute DML: " + mDBWrapper.LastError);
                            mDBWrapper.LastError = string.Empty;
                        }
                    }

                    // An open failure is logged only; the method still returns true.
                    if (nResultInitDB != 0)
                    {
                        logInfo = string.Format("[ERROR] Unable to open ibt: error string: {0}",
                                                 mDBWrapper.LastError);
                        WriteTrace(logInfo);
                    }
                    else
                    {

                        // A result of 0 is taken as a missing table. The twelve columns created
                        // below are the ones the inserts bind, in order: 0 FILEPATH, 1 FILE_LMD, 2
                        // FILE_SIZE, 3 ENC_METHOD, 4 ENC_PSWD, 5 FILE_OR_FOLDER, 6 OPERATION_TYPE,
                        // 7 BKSET_LMD, 8 SYNC_DATE, 9 BACKUP_STATUS, 10 BKSET_NAME, 11 THUMB. The
                        // merge reads them by these indexes.
                        if (mDBWrapper.TableExists("FILE_TABLE_TEMP", LOOKUP_TYPE.LOOKUP_TABLE) == 0)
                        {
                            // WAL is set before the table is created, in a new file only.
                            mDBWrapper.ExecuteDML("PRAGMA journal_mode = WAL;");
                            // FILEPATH is the primary key, so a journal holds at most one row per
                            // quoted path; a second insert, update, delete or rename row for the
                            // same path in the same journal fails with a constraint error.
                            strTbCrt =
                                   string.Format(@"CREATE TABLE FILE_TABLE_TEMP(FILEPATH char(1024)primary key," +
                                   "FILE_LMD char(1024),FILE_SIZE __int64, ENC_METHOD char(3), ENC_PSWD char(300),FILE_OR_FOLDER integer DEFAULT 0,OPERATION_TYPE char(32)," +
                                   "BKSET_LMD char(50), SYNC_DATE char(50),BACKUP_STATUS integer DEFAULT 0,BKSET_NAME char(50),THUMB integer DEFAULT 0);");
                            DBResult Res = mDBWrapper.ExecuteDML(strTbCrt);
                            if (!Res.IsSuccess)
                            {
                                logInfo = string.Format(@"[ERROR] Unable to create file tb: error string: {0} for db path: {1}",
                                                         mDBWrapper.LastError, strSql);
                                WriteTrace(logInfo);
                            }
                        }
                        else
                        {
                            mDBWrapper.TableExists("FILE_TABLE_TEMP", LOOKUP_TYPE.LOOKUP_RECORD);
                            nResultInitDB = 0;
                        }

                        if (nResultInitDB == 0)
                        {
                            mDBWrapper.ExecuteDML("PRAGMA case_sensitive_like = 1;");
                            mDBWrapper.ExecuteDML("pragma cache_size = 1;");
                        }
                    }
                }
                // errorCode ends at 0 on every path that reaches here, including an open failure.
                if (errorCode != 0)
                    errorCode = 0;
                strSql = string.Empty;
                strTbCrt = string.Empty;
                logInfo = string.Empty;
                return true;
            }
            catch (SqliteException exp)
            {
                // Only SqliteException is caught; any other exception type reaches the caller
                // without the trace line.
                errorCode = 1;
                WriteTrace("[Failed]Error in InitializeDataBase. Reason: " + exp.Message);
                strSql = string.Empty;
                strTbCrt = string.Empty;
                logInfo = string.Empty;
                return false;
            }
        }
        /// <summary>
        /// Same as InitializeDataBase, but the master path also checks for ibfile, and the temp
        /// database is always ".ibt". nErrorCode is 0 after the normal path and 1 after an
        /// exception.
        /// </summary>
        public bool InitializeLocalDB(string szUserName, string szAppName, string szMasterDBPath, string szMainDBName, int bListingCGI, ref int nErrorCode)
        {
            string strSql, strTbCrt, strOutput;
            int nResult = -1;           
            try
            {
                // A nonzero errorCode on entry is set to 1 while the work runs; the end of the try
                // sets it back to 0.
                if (nErrorCode != 0)
                    nErrorCode = 1;

                strOutput = "[Info] Path of DB folder inside InitializeDB =" + szMasterDBPath;
                WriteTrace(strOutput);
                // 1 opens the master file szMasterDBPath + szMainDBName, joined with no separator;
                // any other value creates a clock-named journal in that folder.
                if (bListingCGI == 1)
                {
                    strSql = szMasterDBPath + szMainDBName;

                    nResult = mDBWrapper.OpenDataBase(strSql);
                    if (nResult != 0)
                    {
                        strOutput = "[ERROR] Unable to open mdb: error string: " + mDBWrapper.LastError;
                        WriteTrace(strOutput);
                    }
                    else
                    {
                        if (mDBWrapper.TableExists("ibfile", LOOKUP_TYPE.LOOKUP_TABLE) != 0)
                        {
                            /*
                             * Table exists.
                             */
                            nResult = mDBWrapper.TableExists("ibfile", LOOKUP_TYPE.LOOKUP_RECORD);
                            nResult = 0;
                        }

                        if (nResult == 0)
                        {
                            mDBWrapper.ExecuteDML("PRAGMA case_sensitive_like = 1;");
                        }
                    }

                    if (nResult == 0)
                    {
                        /*
                         * Create the tables if they don't exist.
                         */
                        if (!CreateUserDB(strSql, mDBWrapper))
                        {
                            strOutput = "[ERROR] Unable to open mdb: error string: " + mDBWrapper.LastError;
                            WriteTrace(strOutput);
                        }
                    }
                    else
                    {
                        strOutput = "[ERROR] Unable to open mdb: error string: " + mDBWrapper.LastError;
                        WriteTrace(strOutput);
                    }
                }
                else
                {
                    // Same clock-based name as InitializeDataBase, always ending in ".ibt", so
                    // CleanupDataBase will merge this journal.
                    string tempDBName = string.Format(DateTime.Now.ToString("H_m_s_ms")) + ".ibt";
                    strSql = szMasterDBPath + tempDBName;

                    nResult = mDBWrapper.OpenDataBase(strSql);
                    if (nResult != 0)
                    {
                        strOutput = "[ERROR] Unable to open ibt: error string: " + mDBWrapper.LastError + "Path: " + strSql;
                        WriteTrace(strOutput);
                    }
                    else
                    {
                        // Unlike InitializeDataBase, this path declares FILE_OR_FOLDER and
                        // BACKUP_STATUS as bool with no default and sets no journal mode first;
                        // the twelve columns are in the same order.
                        if (mDBWrapper.TableExists("FILE_TABLE_TEMP", LOOKUP_TYPE.LOOKUP_TABLE) == 0)
                        {
                            strTbCrt =
                                   "CREATE TABLE FILE_TABLE_TEMP(FILEPATH char(1024)primary key," +
                                   "FILE_LMD char(1024),FILE_SIZE __int64, ENC_METHOD char(3), ENC_PSWD char(300),FILE_OR_FOLDER bool,OPERATION_TYPE char(32)," +
                                   "BKSET_LMD char(50), SYNC_DATE char(50),BACKUP_STATUS bool,BKSET_NAME char(50),THUMB integer DEFAULT 0);";
                            DBResult Res = mDBWrapper.ExecuteDML(strTbCrt);
                            if (!Res.IsSuccess)
                            {
                                strOutput = "[ERROR] Unable to create file tb: error string: " + mDBWrapper.LastError;
                                WriteTrace(strOutput);
                            }
                        }
                        else
                        {
                            mDBWrapper.TableExists("FILE_TABLE_TEMP", LOOKUP_TYPE.LOOKUP_RECORD);
                            nResult = 0;
                        }

                        if (nResult == 0)
                        {
                            mDBWrapper.ExecuteDML("PRAGMA case_sensitive_like = 1;");
                        }
                    }
                }
                if (nErrorCode != 0)
                    nErrorCode = 0;
                return true;
            }
            catch (Exception exp)
            {
                // Unlike InitializeDataBase, this catches every exception type.
                nErrorCode = 1;
                WriteTrace("[Failed]Error in InitializeDataBase. Reason: " + exp.Message);
                return false;
            }
        }
        /*
         * Insert the file details record in the temp database
         * File name along with complete path
         * Last Modified time
         * File size
        */
        public bool InsertRecord(string fileName, string lastModifiedDate, string size, string encryptMethod, string encryptPwd, int fileVersion, int bListingCGI, int nTrnBgnCommt, string strBKSetLmd, string strSyncDate, int bStatus, string strBKSetName, int nInstype, int thumb_status, ref int nErrorCode)
        {
            try
            {
                // errorCode is cleared on entry and only set to 1 by the catch.
                if (nErrorCode != 0)
                    nErrorCode = 0;
                // Empty encryption values are stored as "NA".
                if (encryptMethod.Length == 0)
                {
                    encryptMethod = "NA";
                }
                if (encryptPwd.Length == 0)
                {
                    encryptPwd = "NA";
                }
                // 1 adds one row inside a transaction, 2 finalizes the statement and commits; any
                // other value does nothing and returns true.
                if (nTrnBgnCommt == 1)
                {
                    // mDBWrapper.Initialised is shared with DeleteRecord, UpdateRecord and
                    // RenameRecord. 1 means a transaction is already open on this connection.
                    if (mDBWrapper.Initialised == 0 || mStatement == null)
                    {
                        /*
                         * Transaction began is false
                         * Begin transaction
                        */
                        mDBWrapper.ExecuteDML("begin exclusive transaction;");
                        // The statement is compiled once per transaction and reused for every row
                        // until a call with 2 finalizes it; the exclusive transaction stays open
                        // between calls.
                        mStatement = mDBWrapper.CompileStatement("INSERT INTO FILE_TABLE_TEMP VALUES(?,?,?,?,?,?,?,?,?,?,?,?);");
                        mDBWrapper.Initialised = 1;
                    }

                    /*
                     * Bind the data to be inserted to statement
                    */
                    string tempstring = fileName;
                    // Every stored path is wrapped in single quotes, e.g. "'/D/a.txt'". The merge
                    // and lookup code split it with that in mind.
                    tempstring = "'" + tempstring + "'";
                    mStatement.Bind(1, tempstring);
                    mStatement.Bind(2, lastModifiedDate);
                    // size is bound as text here, while UpdateRecord binds a parsed 64-bit number.
                    mStatement.Bind(3, size);
                    mStatement.Bind(4, encryptMethod);
                    mStatement.Bind(5, encryptPwd);
                    mStatement.Bind(6, fileVersion);
                    // Only 1, 2 and 3 bind OPERATION_TYPE. The merge replays INSERT and UPDATE
                    // rows in its first pass and THUMBUP rows in its second.
                    if (nInstype == 1)
                    {
                        mStatement.Bind(7, "INSERT");
                    }
                    else if (nInstype == 2)
                    {
                        mStatement.Bind(7, "UPDATE");
                    }
                    else if (nInstype == 3)
                    {
                        mStatement.Bind(7, "THUMBUP");
                    }

                    mStatement.Bind(8, strBKSetLmd);
                    mStatement.Bind(9, strSyncDate);
                    // BACKUP_STATUS comes from bStatus; BKSET_LMD, SYNC_DATE and BKSET_NAME are
                    // later copied to the master as given.
                    mStatement.Bind(10, bStatus);
                    mStatement.Bind(11, strBKSetName);
                    mStatement.Bind(12, thumb_status);
                    mStatement.ExecuteDML();
                    // Reset readies the same statement for the next row in this transaction.
                    mStatement.Reset();
                    mDBWrapper.Initialised = 1;
                    // These only clear the local parameter copies; the caller's strings are not
                    // affected.
                    fileName = string.Empty;
                    lastModifiedDate = string.Empty;
                    size = string.Empty;
                    encryptMethod = string.Empty;
                    encryptPwd = string.Empty;
                    strBKSetLmd = string.Empty;
                    strSyncDate = string.Empty;
                    strBKSetName = string.Empty;
                    tempstring = string.Empty;
                }
                else if (nTrnBgnCommt == 2)
                {
                    /*
                    * Transaction began is true
                    * commit the data to DB
                    */
                    if (mStatement != null)
                    {
                        // The statement is finalized before the commit. mStatement keeps the
                        // finalized object, and the next call with 1 sees Initialised at 0 and
                        // compiles a new one.
                        mStatement.FinalizeStatement();
                    }
                    mDBWrapper.ExecuteDML("commit transaction;");
                    // Clearing the flag makes the next row from InsertRecord, DeleteRecord or
                    // UpdateRecord begin a new transaction.
                    mDBWrapper.Initialised = 0;
                    fileName = string.Empty;
                    lastModifiedDate = string.Empty;
                    size = string.Empty;
                    encryptMethod = string.Empty;
                    encryptPwd = string.Empty;
                    strBKSetLmd = string.Empty;
                    strSyncDate = string.Empty;
                    strBKSetName = string.Empty;
                }
                return true;
            }
            catch (Exception exp)
            {
                nErrorCode = 1;
                WriteTrace("[Failed]Error in InsertRecord. Reason: " + exp.Message);
                return false;
            }
        }

        /*
         * Record when we are deleting any file/folder
        */
        public bool DeleteRecord(string szItemPath, bool bFileFlag, int nTrnBgnCommt, int cdp, ref int nErrorCode)
        {
            string query = null;
            int FileOrFolder = 0;

            try
            {
                if (nErrorCode != 0)
                    nErrorCode = 0;
                // bFileFlag true stores FILE_OR_FOLDER 1, which the merge's delete pass treats as
                // a folder and removes by prefix; false removes one file.
                if (bFileFlag == true)
                {
                    FileOrFolder = 1;
                }
                else
                {
                    FileOrFolder = 0;
                }

                if (nTrnBgnCommt == 1)
                {
                    // A null connection or statement is only logged; the next use throws, and the
                    // catch returns false with errorCode 1.
                    if (mDBWrapper == null)
                    {
                        WriteTrace("DeleteRecord.. mDBWrapper is null");
                    }

                    // Only the flag is tested, so inside a transaction begun by InsertRecord this
                    // reuses the mStatement that InsertRecord compiled.
                    if (mDBWrapper.Initialised == 0)
                    {
                        query = null;
                        mDBWrapper.ExecuteDML("begin exclusive transaction;");
                        {
                            if (!string.IsNullOrEmpty(mDBWrapper.LastError))
                            {
                                WriteTrace("Beginning Exclusive Transaction: " + mDBWrapper.LastError);
                                mDBWrapper.LastError = string.Empty;
                            }
                        }
                        query = string.Format(@"INSERT INTO FILE_TABLE_TEMP VALUES(?,?,?,?,?,?,?,?,?,?,?,?);");
                        mStatement = mDBWrapper.CompileStatement(query);
                        mDBWrapper.Initialised = 1;
                    }

                    if (mStatement == null)
                    {
                        WriteTrace("DeleteRecord.. mStatement is null");
                    }
                    // The path is stored quoted, as InsertRecord does, so the merge can split it
                    // the same way.
                    szItemPath = "'" + szItemPath + "'";
                    mStatement.Bind(1, szItemPath);
                    // FILE_LMD, the encryption columns, BKSET_LMD, SYNC_DATE and BKSET_NAME get
                    // "NA", FILE_SIZE and THUMB get 0, and BACKUP_STATUS repeats the
                    // FILE_OR_FOLDER value.
                    mStatement.Bind(2, "NA");
                    mStatement.Bind(3, 0);
                    mStatement.Bind(4, "NA");
                    mStatement.Bind(5, "NA");
                    mStatement.Bind(6, FileOrFolder);
                    mStatement.Bind(7, "DELETE");
                    mStatement.Bind(8, "NA");
                    mStatement.Bind(9, "NA");
                    mStatement.Bind(10, FileOrFolder);
                    mStatement.Bind(11, "NA");
                    mStatement.Bind(12, 0);
                    mStatement.ExecuteDML();
                    mStatement.Reset();
                }
                else if (nTrnBgnCommt == 2)
                {
                    if (mDBWrapper == null)
                    {
                        WriteTrace("DeleteRecord Committing.. mDBWrapper is null");
                    }

                    if (mStatement == null)
                    {
                        WriteTrace("DeleteRecord Committing.. mStatement is null");
                    }
                    // Here the statement is finalized and the flag cleared before the commit
                    // rather than after it.
                    mStatement.FinalizeStatement();
                    mDBWrapper.Initialised = 0;
                    mDBWrapper.ExecuteDML("commit transaction;");
                    {
                        if (!string.IsNullOrEmpty(mDBWrapper.LastError))
                        {
                            WriteTrace("After Execute DML: " + mDBWrapper.LastError);
                            mDBWrapper.LastError = string.Empty;
                        }
                    }
                }
                if (nErrorCode != 0)
                    nErrorCode = 1; 
                return true;
            }
            catch (Exception exp)
            {
                nErrorCode = 1;
                WriteTrace("[Failed]Error in DeleteRecord. Reason: " + exp.Message);
                return false;
            }
        }

        /// <summary>
        /// Records one RENAME in its own transaction: FILEPATH gets the old path and FILE_LMD the
        /// new one. fileFlag true marks a folder, and both paths then get a trailing '/' so the
        /// merge can match folder name prefixes.
        /// </summary>
        public bool RenameRecord(string destinationItemPath, string sourceItemPath, bool fileFlag, ref int errorCode)
        {
            string query = null;
            int fileOrFolder = 0;

            try
            {
                // errorCode is cleared on entry and only set to 1 by the catch.
                if (errorCode != 0)
                    errorCode = 0;

                // Example: a folder rename from "/D/old" to "/D/new" stores FILEPATH "'/D/old/'"
                // and FILE_LMD "'/D/new/'"; the merge later trims the closing quotes to turn them
                // into prefixes.
                if (fileFlag)
                {
                    fileOrFolder = 1;
                    if (!sourceItemPath.EndsWith("/"))
                    {
                        sourceItemPath = sourceItemPath + "/";
                    }
                    if (!destinationItemPath.EndsWith("/"))
                    {
                        destinationItemPath = destinationItemPath + "/";
                    }
                }
                else
                {
                    fileOrFolder = 0;
                }

                destinationItemPath = "'" + destinationItemPath + "'";
                sourceItemPath = "'" + sourceItemPath + "'";

                // It begins and commits its own transaction, replaces mStatement and clears
                // Initialised, so it does not join a batch left open by InsertRecord or
                // DeleteRecord.
                mDBWrapper.ExecuteDML("begin exclusive transaction;");

                query = string.Format(@"INSERT INTO FILE_TABLE_TEMP VALUES(?,?,?,?,?,?,?,?,?,?,?,?);");
                mStatement = mDBWrapper.CompileStatement(query);

                // FILEPATH, the primary key, holds the old path, so two renames of the same source
                // in one journal collide.
                mStatement.Bind(1, sourceItemPath);
                mStatement.Bind(2, destinationItemPath);
                mStatement.Bind(3, 0);
                mStatement.Bind(4, "NA");
                mStatement.Bind(5, "NA");
                mStatement.Bind(6, fileOrFolder);
                mStatement.Bind(7, "RENAME");
                mStatement.Bind(8, "NA");
                mStatement.Bind(9, "NA");
                mStatement.Bind(10, fileOrFolder);
                mStatement.Bind(11, "NA");
                mStatement.Bind(12, 0);
                mStatement.ExecuteDML();
                mStatement.Reset();
                // The flag is cleared here because this transaction ends in this call.
                mDBWrapper.Initialised = 0;

                mStatement.FinalizeStatement();
                mDBWrapper.ExecuteDML("commit transaction;");
                return true;
            }
            catch (Exception exp)
            {
                errorCode = 1;
                WriteTrace("[Failed]Error in Renamerecord. Reason: " + exp.Message);
                return false;
            }
        }
        /*
         * Function records the updated file details (file name, last modified time and size) in the temp database
        */
        public bool UpdateRecord(string itemPath, string lastModifiedDate, string size, int fileVersion, int transcationBgnCommt, string backupsetLastModDate, string syncDate, int status, string backupsetName, ref int errorCode)
        {
            string query = string.Empty;
            try
            {
                if (errorCode != 0)
                    errorCode = 0;

                // 1 adds one UPDATE row, 2 finalizes mStatement_update and commits; other values
                // do nothing and return true.
                if (transcationBgnCommt == 1)
                {
                    // Compiles its own statement the first time in a transaction, or when none is
                    // cached yet.
                    if (mDBWrapper.Initialised == 0 || mStatement_update == null)
                    {
                        mDBWrapper.ExecuteDML("begin exclusive transaction;");

                        query = string.Format(@"INSERT INTO FILE_TABLE_TEMP VALUES(?,?,?,?,?,?,?,?,?,?,?,?);");
                        mStatement_update = mDBWrapper.CompileStatement(query);
                        mDBWrapper.Initialised = 1;
                    }

                    /*
                    * Bind the values to the statement
                    */
                    itemPath = "'" + itemPath + "'";
                    mStatement_update.Bind(1, itemPath);
                    mStatement_update.Bind(2, lastModifiedDate);
                    // Convert.ToInt64 throws for text that is not a whole number, e.g. "12.5", and
                    // the catch then returns false with errorCode 1 with the transaction still
                    // open; a null size becomes 0.
                    long fileSize = Convert.ToInt64(size);
                    mStatement_update.Bind(3, fileSize);
                    // The encryption columns are "NA" for every update row.
                    mStatement_update.Bind(4, "NA");
                    mStatement_update.Bind(5, "NA");
                    mStatement_update.Bind(6, fileVersion);
                    mStatement_update.Bind(7, "UPDATE");
                    mStatement_update.Bind(8, backupsetLastModDate);
                    mStatement_update.Bind(9, syncDate);
                    mStatement_update.Bind(10, status);
                    mStatement_update.Bind(11, backupsetName);
                    // THUMB is bound as the text "0".
                    mStatement_update.Bind(12, "0");
                    mStatement_update.ExecuteDML();
                    mStatement_update.Reset();
                    itemPath = string.Empty;
                    lastModifiedDate = string.Empty;
                    size = string.Empty;
                    backupsetLastModDate = string.Empty;
                    syncDate = string.Empty;
                    backupsetName = string.Empty;
                }
                else if (transcationBgnCommt == 2)
                {
                    if (mStatement_update != null)
                    {
                        mStatement_update.FinalizeStatement();
                    }
                    // The commit covers every row this connection added since the begin, including
                    // rows from the other record methods that shared the transaction.
                    mDBWrapper.ExecuteDML("commit transaction;");
                    mDBWrapper.Initialised = 0;
                    itemPath = string.Empty;
                    lastModifiedDate = string.Empty;
                    size = string.Empty;
                    backupsetLastModDate = string.Empty;
                    syncDate = string.Empty;
                    backupsetName = string.Empty;
                }
                return true;
            }
            catch (Exception exp)
            {
                errorCode = 1;
                WriteTrace("[Failed]Error in UpdateRecord. Reason: " + exp.Message);
                return false;
            }
        }
        /*
         * Function used to close the database
         */
        public bool UnInitializeDatabase()
        {
            try
            {
                // Unlike CloseDatabase, the shared cursor is not finalized before closing.
                mDBWrapper.CloseDataBase();
                // Pauses 2 ms after closing.
                Thread.Sleep(2);
                return true;
            }
            catch (Exception exp)
            {
                WriteTrace("[Failed]Error in UnInitializeDatabase. Reason: " + exp.Message);
                return false;
            }
        }

        /// <summary>
        /// A path ending in '/' is checked as a directory, otherwise as a file. A missing path
        /// returns false without opening.
        /// </summary>
        public bool OpenDatabase(string masterDBPath, string mainDBName)
        {
            string strSql = string.Empty;
            string logInfo = string.Empty;
            bool exists = false;
            try
            {
                // No separator is added between the folder and the name.
                strSql = string.Format(@"{0}{1}", masterDBPath, mainDBName);
                logInfo = string.Format("[Info]OpenDB path: {0} ", strSql);
                WriteTrace(logInfo);
                if (strSql.Trim().EndsWith("/"))
                {
                    exists = Directory.Exists(strSql);
                }
                else
                {
                    exists = File.Exists(strSql);
                }

                // A missing path returns here before any open; the finally block writes the
                // message.
                if (!exists)
                {
                    logInfo = string.Format("[ERROR][ db does not exit ");
                    return false;
                }

                // Shares the static nResultInitDB with InitializeDataBase.
                nResultInitDB = mDBWrapper.OpenDataBase(strSql);
                if (nResultInitDB != 0)
                {
                    logInfo = string.Format("[ERROR] Unable to open master db: error string: {0}",
                                             mDBWrapper.LastError);
                    return false;
                }

                return true;
            }
            catch (Exception exp)
            {
                logInfo = "[Failed]Error in OpenDatabase. Reason: " + exp.Message;
                return false;
            }
            finally
            {
                // Every exit writes its last message here, so the error branches above only set
                // logInfo.
                if (!string.IsNullOrEmpty(logInfo))
                {
                    WriteTrace(logInfo);
                }

            }
        }

        /// <summary>
        /// Receives one XML &lt;item&gt; line for each folder or file that FindLevelItem lists.
        /// </summary>
        public delegate void AuthListOutputHandler(string authlist);
        /// <summary>
        /// FindLevelItem raises it once per row read; with no subscriber the rows are still read
        /// and then dropped.
        /// </summary>
        public event AuthListOutputHandler AuthListOutputReceived;
        /*
         * Gets the first record path from the master database
        */
        public bool FindFirstItem(string relativePath, string searchPattern, int isValaidLDB, ref string itemPath, ref string lastModifiedDate, ref string size, ref bool fileFlag)
        {
            string strSql = string.Empty;
            string folderName = string.Empty;
            try
            {
                // Example: "/D/docs" becomes "'/D/docs%", a LIKE prefix that matches the stored
                // folder "'/D/docs/'" and every folder below it; with case_sensitive_like on, case
                // must match.
                relativePath = "'" + relativePath + "%";
                // 0 lists files under relativePath and leaves out rows dated '0000/00/00
                // 00:00:00'; any other value lists every file in the catalogue, marked rows
                // included.
                if (isValaidLDB == 0)
                {
                    strSql = @"SELECT ibfile.*,ibfolder.NAME FROM ibfile inner join ibfolder on ibfile.DIRID = ibfolder.DIRID " +
                               "WHERE ibfolder.NAME like \"" + EscapeSqlText(relativePath) + "\" and ibfile.FILE_LMD <> '0000/00/00 00:00:00' order by ibfolder.NAME;";
                }
                else
                {
                    strSql = @"SELECT ibfile.*,ibfolder.NAME FROM ibfile inner join ibfolder on ibfile.DIRID = ibfolder.DIRID order by ibfolder.NAME;";
                }

                // The query runs between a begin and a commit, and the cursor stays in mQueryObj
                // after the commit for FindNextItem.
                mDBWrapper.ExecuteDML("begin exclusive transaction;");
                mQueryObj = mDBWrapper.ExecuteQuery(strSql);
                mDBWrapper.ExecuteDML("commit transaction;");

                if (!mQueryObj.EOF())
                {
                    // Column 12 is ibfolder.NAME, column 2 the file name and column 5
                    // FILE_OR_FOLDER. Example: "'/D/docs/'" plus "'a.txt'" gives
                    // "'/D/docs/a.txt'", with one quote at each end.
                    folderName = mQueryObj.GetFieldValue(12);
                    folderName = folderName.Substring(0, folderName.Length - 1);
                    itemPath = mQueryObj.GetFieldValue(2);
                    itemPath = folderName + itemPath.Substring(1);
                    lastModifiedDate = string.Copy(mQueryObj.GetFieldValue(3));
                    size = string.Copy(mQueryObj.GetFieldValue(4));
                    // Column 5 is FILE_OR_FOLDER; 0 gives false and any other number true. Text
                    // that is not a number throws and ends in the catch.
                    if (Convert.ToInt32(mQueryObj.GetFieldValue(5)) == 0)
                    {
                        fileFlag = false;
                    }
                    else
                    {
                        fileFlag = true;
                    }
                    // Moves past the row just returned, so FindNextItem starts at the second row.
                    mQueryObj.NextRow();
                }
                else
                {
                    WriteTrace("[Info]Record is not present FindFirstItem");
                    // Only the no-row case finalizes the cursor here; after a hit it stays open
                    // until FindNextItem reaches the end or CloseDatabase runs.
                    mQueryObj.FinalizeStmt();
                    return false;
                }
                return true;
            }
            catch (Exception exp)
            {
                WriteTrace("[Failed]Error in FindFirstItem. Reason: " + exp.Message);
                mQueryObj.FinalizeStmt();
                return false;
            }
        }

        /*
         * function lists the folders and files of one level and raises AuthListOutputReceived for every item
        */
        public bool FindLevelItem(string relativePath, string outputPath, string rootPath, ref int errorCode)
        {
            string strSql = null;
            string dirname = null;
            string filename = null;
            string lastMofifiedDate = null;
            string itemPath = null;
            string resItem = null;
            string dLevelList = string.Empty;
            string fLevelList = string.Empty;
            // knt 1 is the folder pass and knt 2 the file pass; the loop runs each once.
            int knt = 1;
            // Set to 1 by any row read in either pass; still 0 at the end means nothing was
            // listed, and the method returns false with errorCode 1.
            int xmlCnt = 0;
            List<SqliteQueryResult> mQueryList;
            System.IO.StreamWriter sw = null;

            try
            {
                if (errorCode != 0)
                    errorCode = 0;
                // The subfolder list comes from the disk under rootPath + relativePath, not from
                // the catalogue; each entry is then looked up in ibfolder to get its date.
                GetLevelList(relativePath, out dLevelList, fLevelList, rootPath);
                if (dLevelList != null)
                {
                    // Backslashes become '/' and doubled slashes collapse to one, so the entries
                    // compare with the stored folder form.
                    dLevelList = dLevelList.Replace("\\", "/");
                    dLevelList = dLevelList.Replace("//", "/");
                }
                // Example: "C:\\docs" becomes "/C/docs/" and then "'/C/docs/'", the stored folder
                // form.
                relativePath = relativePath.Replace(":", "").Replace("\\", "/").Replace("//", "/");

                if (!relativePath.StartsWith("/"))
                    relativePath = "/" + relativePath;

                if (!relativePath.EndsWith("/"))
                    relativePath = relativePath + "/";

                relativePath = "'" + relativePath + "'";

                string[] dLevStrings = null;

                if (!string.IsNullOrEmpty(dLevelList))
                {
                    // Pulls out each double-quoted entry built by GetLevelList, keeping doubled
                    // quotes, e.g. "\"'/C/docs/sub/'\"".
                    dLevStrings = Regex.Matches(dLevelList, "\"(?:[^\"]|\"\")*\"")
                                       .Cast<Match>()
                                       .Select(m => m.Value)
                                       .ToArray();
                }

                while (knt <= 2)
                {
                    mQueryList = new List<SqliteQueryResult>();
                    //Get folder
                    if (knt == 1 && dLevStrings != null && dLevStrings.Length != 0)
                    {
                        // One query runs per subfolder found on disk; a subfolder with no
                        // catalogue row, or only a marked one, adds an empty cursor.
                        foreach (string v in dLevStrings)
                        {
                            // A name that contains '%' is matched with '=' so that the '%' is not
                            // taken as a wildcard.
                            if (v.Contains("%"))
                            {
                                // v already carries its double quotes and escaping, e.g. NAME =
                                // ("'/C/docs/sub/'").
                                strSql = string.Format(@"SELECT * FROM ibfolder WHERE NAME = ({0}) AND FILE_LMD <> '0000/00/00 00:00:00';", v);
                            }
                            else
                            {
                                strSql = string.Format(@"SELECT * FROM ibfolder WHERE NAME like ({0}) AND FILE_LMD <> '0000/00/00 00:00:00';", v);
                            }

                            // Each query runs in its own begin and commit on mDBWrapper; the
                            // cursors are read after those commits.
                            mDBWrapper.ExecuteDML("begin exclusive transaction;");
                            mQueryList.Add(mDBWrapper.ExecuteQuery(strSql));
                            mDBWrapper.ExecuteDML("commit transaction;");
                        }
                    }
                    //get files
                    else if (knt == 2)
                    {
                        // The file pass looks up the one folder row for relativePath and lists
                        // only the files directly in it.
                        if (relativePath.Contains("%"))
                        {
                            strSql = string.Format(@"SELECT * FROM ibfile where DIRID= (select ibfolder.dirid from ibfolder where NAME = ""{0}"") AND FILE_LMD <> '0000/00/00 00:00:00';", EscapeSqlText(relativePath));
                        }
                        else
                        {
                            strSql = string.Format(@"SELECT * FROM ibfile where DIRID= (select ibfolder.dirid from ibfolder where NAME like ""{0}"") AND FILE_LMD <> '0000/00/00 00:00:00';", EscapeSqlText(relativePath));
                        }

                        mDBWrapper.ExecuteDML("begin exclusive transaction;");
                        mQueryList.Add(mDBWrapper.ExecuteQuery(strSql));
                        mDBWrapper.ExecuteDML("commit transaction;");

                    }
                    // Each cursor becomes the shared mQueryObj in turn, is read to its end and is
                    // finalized.
                    foreach (SqliteQueryResult result in mQueryList)
                    {
                        mQueryObj = result;
                        while (!mQueryObj.EOF())
                        {
                            xmlCnt = 1;
                            if (knt == 1)
                            {
                                // ibfolder columns: 1 NAME, 2 FILE_LMD, 3 FILE_SIZE.
                                dirname = string.Copy(mQueryObj.GetFieldValue(1));
                                lastMofifiedDate = string.Copy(mQueryObj.GetFieldValue(2));
                                resItem = mQueryObj.GetFieldValue(3);
                                // Stored names end in a quote, so this branch only catches a name
                                // stored without one, and itemPath is then null.
                                if (dirname.Trim().EndsWith("/"))
                                {
                                    itemPath = null;
                                }
                                else
                                {
                                    // Takes the last path part from a quoted folder name. Example:
                                    // "'/D/docs/sub/'" has its last '/' at index 12 and the one
                                    // before it at 8, which gives Substring(9, 3) = "sub".
                                    int lastIndxOf = dirname.LastIndexOf('/');
                                    int prevIndexOf = (dirname.Substring(0, lastIndxOf - 1)).LastIndexOf('/');
                                    lastIndxOf -= prevIndexOf;
                                    if (lastIndxOf != -1 && prevIndexOf != -1)
                                    {
                                        itemPath = string.Format(@"{0}", dirname.Substring(prevIndexOf + 1, lastIndxOf - 1));
                                    }
                                }
                            }
                            else if (knt == 2)
                            {
                                // ibfile columns: 2 NAME, 3 FILE_LMD, 4 FILE_SIZE, 5
                                // FILE_OR_FOLDER.
                                filename = string.Copy(mQueryObj.GetFieldValue(2));
                                lastMofifiedDate = string.Copy(mQueryObj.GetFieldValue(3));
                                resItem = mQueryObj.GetFieldValue(4);
                                // The file_ver attribute is column 5, FILE_OR_FOLDER.
                                strFinalDelRec = string.Copy(mQueryObj.GetFieldValue(5));
                                // Drops the quote at each end: "'a.txt'" becomes "a.txt".
                                itemPath = string.Format(@"{0}", filename.Substring(1, filename.Length - 2));
                            }

                            strFinalRec = string.Empty;
                            ReplaceItemsForXML(itemPath, out strFinalRec);

                            if (knt == 1)
                            {
                                // Folder items always report size 0, whatever FILE_SIZE holds.
                                resItem = "<item restype=\"D\" size=\"" + "0" + "\" mod_time=\"" + lastMofifiedDate + "\" fname=\"" + strFinalRec + "\"/>";
                            }
                            else if (knt == 2)
                            {
                                resItem = "<item restype=\"F\" size=\"" + resItem + "\" mod_time=\"" + lastMofifiedDate + "\" fname=\"" + strFinalRec + "\" file_ver=\"" + strFinalDelRec + "\"/>";
                            }
                            if (AuthListOutputReceived != null && !string.IsNullOrEmpty(resItem))
                            {
                                AuthListOutputReceived(resItem);
                            }
                            mQueryObj.NextRow();
                        }

                        // Each cursor is finalized once it has been read; the last one stays in
                        // mQueryObj.
                        mQueryObj.FinalizeStmt();
                    }
                    knt++;
                }
                if (xmlCnt == 0)
                {
                    errorCode = 1;
                    WriteTrace("[Info]Record is not present FindFirstLevelItem");
                    mQueryObj.FinalizeStmt();
                    return false;
                }
                if (errorCode != 0)
                    errorCode = 1;

                return true;
            }
            catch (Exception exp)
            {
                errorCode = 1;
                if (sw != null)
                {
                    sw.Close();
                }
                WriteTrace("[Failed]Error in FindLevelItem. Reason: " + exp.Message);
                mQueryObj.FinalizeStmt();
                return false;
            }
        }

        /*
        * Function is used to get the next record of the query started by FindFirstItem
       */
        public bool FindNextItem(ref string szItemPath, ref string szLastModifiedDate, ref string szSize, ref bool bFileFlag, ref string szHashValue, ref int nErrorCode)
        {
            string folderName = string.Empty;
            int len = 0;
            try
            {
                // A nonzero errorCode on entry is set to 1; it goes back to success below only
                // after a row with a path was read.
                if (nErrorCode != 0)
                    nErrorCode = 1;

                // Reads the cursor left by FindFirstItem, one row per call, and builds the path in
                // the same way.
                if (!mQueryObj.EOF())
                {
                    FileDetails objFileInfo = new FileDetails();
                    folderName = mQueryObj.GetFieldValue(12);
                    folderName = folderName.Substring(0, folderName.Length - 1);
                    szItemPath = mQueryObj.GetFieldValue(2);
                    szItemPath = folderName + szItemPath.Substring(1);
                    len = szItemPath.Length;
                    szLastModifiedDate = string.Copy(mQueryObj.GetFieldValue(3));
                    szSize = string.Copy(mQueryObj.GetFieldValue(4));
                    if (Convert.ToInt32(mQueryObj.GetFieldValue(5)) == 0)
                    {
                        bFileFlag = false;
                    }
                    else
                    {
                        bFileFlag = true;
                    }

                    Convert.ToInt64(mQueryObj.GetFieldValue(10));
                    mQueryObj.NextRow();
                }
                else
                {
                    if (nErrorCode == 0)
                        nErrorCode = 1;
                    // At the end of the rows the cursor is finalized, so a new FindFirstItem is
                    // needed to start again.
                    mQueryObj.FinalizeStmt();
                    return false;
                }
                // nErrorCode is set back to success only when a path was read.
                if (len > 0)
                    nErrorCode = (int)IB_SQLITE.NO_ERROR;
                return true;
            }
            catch (Exception exp)
            {
                nErrorCode = 1;
                mQueryObj.FinalizeStmt();
                WriteTrace("[Failed]Error in FindNextItem. Reason: " + exp.Message);
                return false;
            }
        }
        /*
         * Closes the database handle
         */
        public bool CloseDatabase()
        {
            try
            {
                // The cursor is finalized first, so no query is left open on the connection being
                // closed.
                mQueryObj.FinalizeStmt();
                mDBWrapper.CloseDataBase();
                Thread.Sleep(2);
                return true;
            }
            catch (Exception exp)
            {
                WriteTrace("[Failed]Error in CloseDatabase. Reason: " + exp.Message);
                return false;
            }
        }
        #endregion

        #region MasterDB

        /*
         * Function extracts data from temp database and sorts and inserts it in MasterDb
         */
        public bool UpdateMasterDataBaseWorker(string masterDBPath, string mainDBName, int cdp, CSSqliteDatabase m_DBWrapper)
        {
            string strSql = string.Empty;
            string logInfo = string.Empty;
            string query = string.Empty;
            string strTemp = string.Empty;
            string strChkTemp = string.Empty;
            string strDesTemp = string.Empty;
            string srcname = string.Empty;
            string destname = string.Empty;
            string retSrc = string.Empty;
            bool mergestarted = false;
            long nCount = 0;
            bool retVar = true;
            CSSqliteDatabase m_dbMaster = null;
            SqliteQueryResult m_QueryObjRs = null;

            SqliteStatement stmtFileIns = null;
            SqliteStatement stmtDirIns = null;
            SqliteStatement stmtDirUp = null;
            SqliteStatement stmtFileUp = null;
            SqliteStatement stmtFileUpJour = null;

            try
            {
                // The master gets its own connection here. m_DBWrapper is the open journal passed
                // in by MergeTempDBandMasterDB, and mDBWrapper is not used.
                m_dbMaster = new CSSqliteDatabase();
                // The master path is masterDBPath + mainDBName with no separator.
                strTemp = string.Format(@"{0}{1}", masterDBPath, mainDBName);
                timevalue = 1;

                nResultUpdtMstr = m_dbMaster.OpenDataBase(strTemp);
                // An open failure is logged and marks retVar false; the passes still run, and the
                // method returns false at the end.
                if (nResultUpdtMstr != 0)
                {
                    strSql = string.Format("[ERROR] Unable to open mdb: error string: {0} for path {1}",
                                       m_dbMaster.LastError, strTemp);
                    WriteTrace(strSql);
                    retVar = false;
                }
                // The tables are created only when ibfile is missing. CreateUserDB itself checks
                // for ibfolder.
                if (m_dbMaster.TableExists("ibfile", LOOKUP_TYPE.LOOKUP_TABLE) == 0)
                {
                    if (!CreateUserDB(strTemp, m_dbMaster))
                    {
                        strSql = string.Format("[ERROR] Unable to open mdb: error string: {0} for path {1}", m_dbMaster.LastError, strTemp);
                        WriteTrace(strSql);
                        m_dbMaster.CloseDataBase();
                        retVar = false;
                        return false;
                    }
                }

                // case_sensitive_like makes the LIKE matches used for renames and deletes case
                // sensitive.
                m_dbMaster.ExecuteDML("PRAGMA case_sensitive_like = 1;");
                m_dbMaster.ExecuteDML("pragma cache_size = 1;");

                //Code to add the new and updated nodes into the MasterDB
                m_QueryObjRs = m_DBWrapper.ExecuteQuery("SELECT * FROM FILE_TABLE_TEMP WHERE (OPERATION_TYPE like 'INSERT' OR OPERATION_TYPE like 'UPDATE') " +
                                                         "ORDER BY FILEPATH ASC;");

                // The insert and update pass runs in one exclusive transaction on the master and
                // is committed whole after the last row; an exception skips the commit below.
                m_dbMaster.ExecuteDML("begin exclusive transaction;");

                while (!m_QueryObjRs.EOF())
                {
                    // The statements are compiled once, on the first row, inside the exclusive
                    // transaction. With no rows, nothing is compiled and the commit is empty.
                    if (!mergestarted)
                    {
                        query = null;
                        query = string.Format(@"INSERT INTO ibfolder (NAME, FILE_LMD, FILE_SIZE) VALUES(?,?,?)");
                        stmtDirIns = m_dbMaster.CompileStatement(query);

                        query = null;
                        query = string.Format(@"UPDATE ibfolder SET FILE_LMD=?,FILE_SIZE=? WHERE NAME=?");
                        stmtDirUp = m_dbMaster.CompileStatement(query);

                        query = null;
                        query = string.Format(@"INSERT INTO ibfile (DIRID, NAME, FILE_LMD, FILE_SIZE, FILE_OR_FOLDER, BKSET_LMD, SYNC_DATE, BACKUP_STATUS, BKSET_NAME, CHECKSUM,THUMB) VALUES((select DIRID from ibfolder where NAME=?),?,?,?,?,?,?,?,?,?,?)");
                        stmtFileIns = m_dbMaster.CompileStatement(query);

                        query = null;
                        query = string.Format(@"UPDATE ibfile SET FILE_LMD=?,FILE_SIZE=?,BKSET_LMD=?,SYNC_DATE=?,BACKUP_STATUS=?,BKSET_NAME=?,THUMB=? WHERE NAME=? AND DIRID=(select DIRID  from ibfolder where NAME=?)");
                        stmtFileUp = m_dbMaster.CompileStatement(query);

                        query = null;
                        query = string.Format(@"UPDATE ibfile SET FILE_LMD=?,FILE_SIZE=?,FILE_OR_FOLDER=?,BKSET_LMD=?,SYNC_DATE=?,BACKUP_STATUS=?,BKSET_NAME=?,THUMB=? WHERE NAME=? AND DIRID=(select DIRID  from ibfolder where NAME=?)");
                        stmtFileUpJour = m_dbMaster.CompileStatement(query);

                        mergestarted = true;
                    }

                    // Column 0 is the quoted FILEPATH, e.g. "'/D/docs/a.txt'".
                    strTemp = m_QueryObjRs.GetFieldValue(0);

                    // Column 5 is FILE_OR_FOLDER; a value of "-2" selects the nine-parameter
                    // update.
                    string journalInfo = m_QueryObjRs.GetFieldValue(5);

                    strChkTemp = strTemp;
                    // A path ending in '/' is a folder and is its own folder key. For a file, the
                    // key is everything before the last '/'.
                    if (!strChkTemp.Trim().EndsWith("/"))
                    {
                        int lastIndxOf = strChkTemp.LastIndexOf('/');
                        if (lastIndxOf != -1)
                        {
                            strChkTemp = strChkTemp.Substring(0, lastIndxOf);
                        }
                    }

                    SqliteStatement stmtExec = null;
                    int isSameDir = 1;

                    // This must match the "-2" test in BindPathToDB. That test decides whether
                    // FILE_OR_FOLDER is bound, and so how many parameters the chosen update takes.
                    if (string.Compare(journalInfo, "-2") == 0)
                    {
                        stmtExec = stmtFileUp;
                    }
                    else
                    {
                        stmtExec = stmtFileUpJour;
                    }

                    // Rows are read ordered by FILEPATH, so items in the same folder come one
                    // after another. Only a change of folder makes BindDataToMainDB write the
                    // folder chain again. The first row always counts as a change, because
                    // strDesTemp starts empty.
                    if (string.Compare(strDesTemp, strChkTemp) == 0)
                    {
                        isSameDir = 0;
                    }
                    else
                    {
                        strDesTemp = strChkTemp;
                        isSameDir = 1;
                    }

                    // Writes the folder chain only when isSameDir is 1, and then the file row.
                    nResultUpdtMstr = BindDataToMainDB(m_QueryObjRs, stmtDirIns, stmtDirUp, stmtFileIns, stmtExec, isSameDir, strTemp, m_dbMaster);
                    if (nResultUpdtMstr == 1)
                    {
                        // Counts rows for which the binder returned 1. It is static and never
                        // reset.
                        lInsertedFileCount += nResultUpdtMstr;
                    }

                    nCount++;
                    // Sleeps 1 ms after every 10 rows to give up the CPU during a long merge.
                    if ((nCount % 10) == 0)
                    {
                        Thread.Sleep(1);
                        nCount = 0;
                    }
                    m_QueryObjRs.NextRow();

                }// while loop

                // Statements exist only if at least one row was read.
                if (mergestarted)
                {
                    if (stmtDirIns != null)
                    {
                        stmtDirIns.FinalizeStatement();
                    }

                    if (stmtDirUp != null)
                    {
                        stmtDirUp.FinalizeStatement();
                    }

                    if (stmtFileIns != null)
                    {
                        stmtFileIns.FinalizeStatement();
                    }

                    if (stmtFileUp != null)
                    {
                        stmtFileUp.FinalizeStatement();
                    }

                    if (stmtFileUpJour != null)
                    {
                        stmtFileUpJour.FinalizeStatement();
                    }
                }
                // Commits the first pass, even when it had no rows.
                m_dbMaster.ExecuteDML("commit transaction;");

                if (m_QueryObjRs != null)
                {
                    m_QueryObjRs.FinalizeStmt();
                }

                // Cleared so that the next pass compiles its own statements on its first row.
                mergestarted = false;
                nCount = 0;

                //Code to update the thumbnail information in the MasterDB
                m_QueryObjRs = m_DBWrapper.ExecuteQuery("SELECT * FROM FILE_TABLE_TEMP WHERE OPERATION_TYPE='THUMBUP' " +
                                                         "ORDER BY FILEPATH ASC;");

                // The thumbnail pass has its own exclusive transaction.
                m_dbMaster.ExecuteDML("begin exclusive transaction;");
                while (!m_QueryObjRs.EOF())
                {
                    if (!mergestarted)
                    {
                        query = null;
                        // Parameters: THUMB, quoted file name, quoted folder. Both names are
                        // matched with LIKE, so an '_' or '%' inside a stored name acts as a
                        // wildcard here.
                        query = string.Format(@"UPDATE ibfile SET THUMB=? WHERE NAME like ? AND DIRID=(select DIRID  from ibfolder where NAME like ?)");
                        stmtFileUp = m_dbMaster.CompileStatement(query);

                        mergestarted = true;
                    }

                    // Column 0 is passed as the path to split into file name and folder.
                    nResultUpdtMstr = BindThumbInfoToMainDB(m_QueryObjRs, stmtFileUp, m_QueryObjRs.GetFieldValue(0));
                    if (nResultUpdtMstr == 1)
                    {
                        lInsertedFileCount += nResultUpdtMstr;
                    }

                    nCount++;
                    if ((nCount % 10) == 0)
                    {
                        Thread.Sleep(1);
                        nCount = 0;
                    }

                    m_QueryObjRs.NextRow();

                }
                if (mergestarted && stmtFileUp != null)
                {
                    stmtFileUp.FinalizeStatement();
                }
                m_dbMaster.ExecuteDML("commit transaction;");

                if (m_QueryObjRs != null)
                {
                    m_QueryObjRs.FinalizeStmt();
                }

                mergestarted = false;
                nCount = 0;

                //Code to rename the nodes in the MasterDB
                m_QueryObjRs = m_DBWrapper.ExecuteQuery("SELECT FILEPATH,FILE_LMD, FILE_OR_FOLDER,ENC_METHOD,ENC_PSWD,BKSET_LMD,SYNC_DATE from FILE_TABLE_TEMP " +
                                                         "WHERE OPERATION_TYPE like 'RENAME';");

                // The rename pass runs in its own exclusive transaction, with rows in journal
                // order rather than sorted.
                m_dbMaster.ExecuteDML("begin  exclusive transaction;");

                while (!m_QueryObjRs.EOF())
                {
                    // Column 2 of this select is FILE_OR_FOLDER, read before the statements are
                    // compiled.
                    flagUpdtMstr = Convert.ToInt32(m_QueryObjRs.GetFieldValue(2));
                    if (!mergestarted)
                    {
                        // Both statements are compiled: FILE_OR_FOLDER 0 renames a file row and any
                        // other value renames folder names, and one journal can hold both.
                        query = string.Format(@"UPDATE ibfile SET NAME=? WHERE NAME = ? AND DIRID=(select DIRID  from ibfolder where NAME = ?)");
                        stmtFileUp = m_dbMaster.CompileStatement(query);
                        query = string.Format(@"UPDATE ibfolder SET NAME = REPLACE(NAME,?,?) WHERE NAME LIKE ?");
                        stmtDirIns = m_dbMaster.CompileStatement(query);
                        mergestarted = true;
                    }

                    // Column 0 is the old quoted path and column 1 the new one, as RenameRecord
                    // stored them.
                    srcname = m_QueryObjRs.GetFieldValue(0);
                    destname = m_QueryObjRs.GetFieldValue(1);
                    if (flagUpdtMstr == 0)
                    {
                        retSrc = null;
                        string retDes = null;
                        string retDestName = null;
                        retSrc = srcname;
                        // Example: old "'/D/a.txt'" gives retDes "'a.txt'" and retSrc "'/D/'". New
                        // "'/D/b.txt'" gives retDestName "'b.txt'". The file keeps its DIRID and
                        // only NAME changes.
                        if (!retSrc.Trim().EndsWith("/"))
                        {
                            int lastIndxOf = retSrc.LastIndexOf('/');
                            if (lastIndxOf != -1)
                            {
                                retDes = "'" + retSrc.Substring(lastIndxOf + 1);
                                retSrc = retSrc.Substring(0, lastIndxOf + 1) + "'";
                            }
                        }
                        // After the split retSrc ends in a quote, so this test passes whenever the
                        // old path had a '/'; retDestName keeps the new name's closing quote, e.g.
                        // "'b.txt'".
                        if (!retSrc.Trim().EndsWith("/"))
                        {
                            int lastIndxOf = destname.LastIndexOf('/');
                            if (lastIndxOf != -1)
                            {
                                retDestName = "'" + destname.Substring(lastIndxOf + 1);
                            }
                        }
                        // Arguments in order: old name, new name, statement, old folder.
                        nResultUpdtMstr = RenameInMainDB(retDes, retDestName, stmtFileUp, retSrc);
                        if (nResultUpdtMstr == 1)
                        {
                            lInsertedFileCount += nResultUpdtMstr;
                        }
                    }
                    else
                    {
                        // Drops the closing quote so that the value is a prefix. Example:
                        // "'/D/old/'" becomes "'/D/old/", which also matches the names of every
                        // subfolder under it.
                        srcname = srcname.TrimEnd(new char[] { '\'' });
                        destname = destname.TrimEnd(new char[] { '\'' });
                        nResultUpdtMstr = RenameFolderInMainDB(srcname, destname, stmtDirIns);
                        if (nResultUpdtMstr > 0)
                        {
                            lInsertedFileCount += nResultUpdtMstr;
                        }
                    }
                    nCount++;
                    if ((nCount % 10) == 0)
                    {
                        Thread.Sleep(1);
                        nCount = 0;
                    }
                    m_QueryObjRs.NextRow();

                }// while loop
                if (mergestarted)
                {
                    if (stmtFileUp != null)
                    {
                        stmtFileUp.FinalizeStatement();
                    }
                    if (stmtDirIns != null)
                    {
                        stmtDirIns.FinalizeStatement();
                    }
                }
                // The rename pass is committed before the delete pass reads its rows.
                m_dbMaster.ExecuteDML("commit transaction;");
                mergestarted = false;
                if (m_QueryObjRs != null)
                {
                    m_QueryObjRs.FinalizeStmt();
                }
                nCount = 0;

                //Code to delete the nodes from the MasterDB
                m_QueryObjRs = m_DBWrapper.ExecuteQuery("SELECT FILEPATH,FILE_OR_FOLDER FROM FILE_TABLE_TEMP " +
                                                         "WHERE OPERATION_TYPE like 'DELETE';");

                // The delete pass runs last, after the renames, in its own exclusive transaction.
                // Column 0 is the quoted path and column 1 FILE_OR_FOLDER.
                m_dbMaster.ExecuteDML("begin exclusive transaction;");
                while (!m_QueryObjRs.EOF())
                {
                    // In a DELETE row, FILE_OR_FOLDER is 1 for a folder (DeleteRecord with
                    // bFileFlag true) and 0 for a file.
                    flagUpdtMstr = Convert.ToInt32(m_QueryObjRs.GetFieldValue(1));
                    if (!mergestarted)
                    {
                        // Parameters: file name and exact folder name.
                        query = string.Format(@"DELETE FROM ibfile where NAME=? and DIRID IN (SELECT DIRID from ibfolder where NAME = ?)");
                        stmtFileUp = m_dbMaster.CompileStatement(query);

                        // Removes the files under a folder prefix. This runs before the folder
                        // delete, whose NOT IN test needs the files to be gone first.
                        query = string.Format(@"DELETE FROM ibfile where DIRID IN (SELECT DIRID from ibfolder where NAME like ?)");
                        stmtFileIns = m_dbMaster.CompileStatement(query);

                        // Removes only folder rows under the prefix that no ibfile row references
                        // any more.
                        query = string.Format(@"DELETE FROM ibfolder WHERE DIRID IN (SELECT DIRID from ibfolder where NAME like ?) AND DIRID NOT IN (SELECT distinct(DIRID) from ibfile)");
                        stmtDirIns = m_dbMaster.CompileStatement(query);

                        mergestarted = true;
                    }

                    srcname = m_QueryObjRs.GetFieldValue(0);

                    if (flagUpdtMstr == 0)
                    {
                        // A file delete binds the name and the exact folder; stmtDirIns is passed
                        // but only used for folders.
                        DeleteRecordsFromDB(srcname, stmtFileUp, stmtDirIns, flagUpdtMstr);

                    }
                    else
                    {
                        // A folder delete removes the files under the prefix first, then the
                        // folder rows left without files.
                        DeleteRecordsFromDB(srcname, stmtFileIns, stmtDirIns, flagUpdtMstr);
                    }
                    // This counter is static, so its count carries over between merges.
                    if ((++nLoopCntUpdtMstr % 10) == 0)
                    {
                        Thread.Sleep(1);
                        nLoopCntUpdtMstr = 0;
                    }
                    m_QueryObjRs.NextRow();

                }// while loop

                if (mergestarted)
                {
                    if (stmtFileUp != null)
                    {
                        stmtFileUp.FinalizeStatement();
                    }

                    if (stmtDirIns != null)
                    {
                        stmtDirIns.FinalizeStatement();
                    }

                    if (stmtFileIns != null)
                    {
                        stmtFileIns.FinalizeStatement();
                    }
                }
                m_dbMaster.ExecuteDML("commit transaction;");
                if (m_QueryObjRs != null)
                {
                    m_QueryObjRs.FinalizeStmt();
                }
                Thread.Sleep(2);
                // timevalue goes back to 0 only on this normal path.
                timevalue = 0;

                return retVar;

            }
            catch (Exception exp)
            {
                WriteTrace("[Failed]Error in UpdateMasterDataBaseWorker. Reason: " + exp.Message);
                retVar = false;
                return retVar;
            }
            finally
            {
                // The last cursor is finalized again here on every exit.
                if (m_QueryObjRs != null)
                {
                    m_QueryObjRs.FinalizeStmt();
                }

                // The master connection is closed on every exit, including after an exception that
                // skipped a commit.
                m_dbMaster.CloseDataBase();
                m_dbMaster = null;
                strSql = string.Empty;
                logInfo = string.Empty;
                query = string.Empty;
                strTemp = string.Empty;
                strChkTemp = string.Empty;
                strDesTemp = string.Empty;
                srcname = string.Empty;
                destname = string.Empty;
                retSrc = string.Empty;
          
            }
         
        }

        /*
         * Function is used to clean temp database and update the files in master DB
         */
        public bool CleanupDataBase(string userName, string szMasterDBPath, string szMainDBName, int cdp)
        {
            string tempDB = string.Empty;
            string logInfo = string.Empty;
            long lFileCount = 0;

            try
            {
                logInfo = "[Info] Cleanup operation started ";
                logInfo = logInfo + Environment.NewLine + string.Format("[Info] CleanupDB Root folder path = {0}", szMasterDBPath); 
                logInfo = logInfo + Environment.NewLine + string.Format(@"[Info]CleanupDB Searching path = {0}", szMasterDBPath);
                WriteTrace(logInfo);
                // Only files directly in szMasterDBPath are scanned; subfolders are not searched.
                DirectoryInfo dirInfo = new DirectoryInfo(szMasterDBPath);
                if (dirInfo.Exists)
                {
                    foreach (System.IO.FileInfo foundFile in dirInfo.GetFiles())
                    {
                        // A file is merged when ".ibt" appears anywhere in its name, e.g.
                        // "9_5_3_53.ibt"; ".templdb" journals do not match.
                        if (string.Compare(foundFile.Name, ".") != 0 &&
                             string.Compare(foundFile.Name, "..") != 0 &&
                            foundFile.Name.IndexOf(".ibt") != -1)
                        {
                            // szMasterDBPath must end with a separator, since the name is appended
                            // directly.
                            tempDB = string.Format(@"{0}{1}", szMasterDBPath, foundFile.Name);
                            // Each journal is merged on its own; a return of 0 means the merge
                            // worked and the journal closed cleanly.
                            int ret = MergeTempDBandMasterDB(tempDB, userName, szMasterDBPath, szMainDBName, cdp);
                            try
                            {
                                // A journal that was not merged stays for the next cleanup.
                                if (ret == 0 && File.Exists(tempDB))
                                    File.Delete(tempDB);
                            }
                            catch
                            {
                            }
                            // Counted whether or not the merge succeeded.
                            lFileCount++;
                            continue;
                        }
                    }
                }

                logInfo = string.Format(@"[Info] Total number of files found for cleanup {0}", lFileCount);
                WriteTrace(logInfo);
                logInfo = "[Info] Cleanup operation completed";
                WriteTrace(logInfo);
                // true only means that at least one journal was found, not that every merge
                // worked.
                if (lFileCount > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception exp)
            {

                WriteTrace("[Failed]Error in cleanupDataBase. Reason: " + exp.Message);
                return false;
            }
            finally
            {
                tempDB = string.Empty;
                logInfo = string.Empty;
            }
        }
        #endregion

        #region
        /// <summary>
        /// Sums FILE_SIZE over all of ibfile. A negative total is stored and returned as 0.
        /// </summary>
        public long GetUsedQuota(string masterDBPath, string mainDBName, string rootPath, ref int errorCode)
        {
            string lError = string.Empty;
            string localINIpath = string.Empty;
            string query = string.Empty;
            long lQuotaUsed = 0;
            DBResult mResult = null;
            CSSqliteDatabase m_ibdlDBWrapper = null;

            try
            {
                query = "SELECT TOTAL(FILE_SIZE) FROM ibfile;";
                // A non-empty rootPath is logged as a sub-account and an empty one as the main
                // account; both read the same total through mDBWrapper.
                if (rootPath.Length >= 1)
                {
                    // ExecuteSqliteQuery only checks that mainDBName exists; the query runs on
                    // mDBWrapper, which must already be open on the master.
                    mResult = ExecuteSqliteQuery(mainDBName, query, true);
                    // TOTAL returns a float as text, parsed with the invariant culture and
                    // truncated, e.g. "1536.0" gives 1536. A null result throws, and the catch
                    // returns the value held so far.
                    lQuotaUsed = (long)double.Parse(mResult.Result.GetFieldValue(0), System.Globalization.CultureInfo.InvariantCulture);
                    lError = string.Format("[Info] Used quota in Sub-Account: {0}", lQuotaUsed);
                    WriteTrace(lError);
                }
                else
                {
                    m_ibdlDBWrapper = new CSSqliteDatabase();
                    lQuotaUsed = m_ibdlDBWrapper.ExecuteScalar("SELECT TOTAL(FILE_SIZE) FROM ibfile;");
                    mResult = ExecuteSqliteQuery(mainDBName, query, true);
                    lQuotaUsed = (long)double.Parse(mResult.Result.GetFieldValue(0), System.Globalization.CultureInfo.InvariantCulture);
                    lError = string.Format("[Info] Used quota in Main Account: {0}", lQuotaUsed);
                    WriteTrace(lError);
                }

                if (lQuotaUsed < 0)
                {
                    lQuotaUsed = 0;
                }

                // The total is written under section LDB, key Quota; both outcomes return
                // lQuotaUsed.
                if (SqliteDefinitions.WritePrivateProfileString("LDB", "Quota", lQuotaUsed.ToString(), localINIpath) != 0)
                {
                    WriteTrace("[Info] WritePrivateProfileString Failed in GetUsedQuota");
                    return lQuotaUsed;
                }

                return lQuotaUsed;
            }
            catch (Exception exp)
            {
                WriteTrace("[Failed]Error in GetUsedQuota. Reason: " + exp.Message);
                return lQuotaUsed;
            }
            finally
            {
                // The cursor from ExecuteSqliteQuery is finalized here on every exit.
                if (mResult != null && mResult.Result != null)
                {
                    mResult.Result.FinalizeStmt();
                }

                if (m_ibdlDBWrapper != null)
                {
                    m_ibdlDBWrapper.CloseDataBase();
                }
            }
        }
        #endregion

        /// <summary>
        /// Totals FILE_SIZE and counts files in the folder and every subfolder, through LIKE
        /// "'path/%". Marker-dated rows are left out. TOTAL gives "0.0" rather than NULL for no
        /// rows. Empty results are reported as "0". The values are also written as two
        /// "&lt;item&gt;" lines when outputPath is given.
        /// </summary>
        public DBResult GetFolderSize(string folderPath, string outputPath, out string dFolderSize, out string dFileCount,ref int errorCode)
        {
            string query = string.Empty;
            string folderSizeVar = string.Empty;
            string fileCountVar = string.Empty;
            string strFinalSize = string.Empty;
            System.IO.FileStream UHTP_fp_db_output = null;
            DBResult result = null;
            

            try
            {
                if (errorCode != 0)
                    errorCode = 0;

                if (!folderPath.EndsWith("/"))
                {
                    folderPath = folderPath + "/";
                }
                // Example: "/D/docs" becomes "/D/docs/", and the pattern is LIKE "'/D/docs/%",
                // which covers the folder and every folder below it.
                query = string.Format(@"SELECT TOTAL(ibfile.FILE_SIZE), count(*) FROM ibfile where ibfile.dirid IN (select ibfolder.dirid from ibfolder where ibfolder.name LIKE "
                                 + "\"'{0}{1}" + "\") AND ibfile.FILE_LMD <> '0000/00/00 00:00:00';", EscapeSqlText(folderPath), '%');
                // DatabaseFile is only tested for existence; the query runs on mDBWrapper.
                result = ExecuteSqliteQuery(DatabaseFile, query, false);
                if (result != null)
                {
                    // The result cursor replaces the shared mQueryObj.
                    mQueryObj = result.Result;
                }
                if (mQueryObj != null)
                {
                    if (!mQueryObj.EOF())
                    {
                        // Example values: "2048.0" for the size and "3" for the count.
                        folderSizeVar = string.Copy(mQueryObj.GetFieldValue(0));
                        fileCountVar = string.Copy(mQueryObj.GetFieldValue(1));
                    }
                }

                mQueryObj.FinalizeStmt();
                if (string.IsNullOrEmpty(folderSizeVar))
                {
                    folderSizeVar = "0";
                }
                if (string.IsNullOrEmpty(fileCountVar))
                {
                    fileCountVar = "0";
                }

                dFolderSize = folderSizeVar;
                dFileCount = fileCountVar;

                if (!string.IsNullOrEmpty(outputPath))
                {
                    // OpenOrCreate does not truncate, so the two lines overwrite the start of an
                    // existing file.
                    UHTP_fp_db_output = new System.IO.FileStream(outputPath, System.IO.FileMode.OpenOrCreate,
                                                                System.IO.FileAccess.ReadWrite);
                    if (UHTP_fp_db_output != null)
                    {
                        strFinalSize = string.Format("<item folder_size=\"{0} Bytes\"/>\n", folderSizeVar);
                        strFinalSize = strFinalSize + string.Format("<item files_count=\"{0}\"/>\n", fileCountVar);
                        // The byte count passed is the string length, which matches the UTF-8
                        // length for ASCII text.
                        UHTP_fp_db_output.Write(Encoding.UTF8.GetBytes(strFinalSize), 0, strFinalSize.Length);
                    }
                }

                return result;
            }
            catch (Exception exp)
            {
                // On an exception the outputs are "0", errorCode is 1 and a failed DBResult
                // carries the message.
                result = new DBResult(1, exp.Message, false);
                WriteTrace("[Failed]Error in GetFolderSize. Reason: " + exp.Message);
                mQueryObj.FinalizeStmt();
                dFolderSize = "0";
                dFileCount = "0";
                errorCode = 1;
                return result;
            }
            finally
            {
                if (result != null && result.Result != null)
                {
                    result.Result.FinalizeStmt();
                }

                if (UHTP_fp_db_output != null)
                {
                    UHTP_fp_db_output.Close();
                }
            }
        }

        /// <summary>
        /// Copies FILE_LMD, FILE_SIZE, FILE_OR_FOLDER, BKSET_LMD and SYNC_DATE from source rows
        /// with backup or sync data into the destination rows that have the same FILEID. An
        /// existing but empty source table returns true without work.
        /// </summary>
        public bool UpdateDatabaseWithCGIListing(string sourceDBPathName, string destinationDBPathName, string rootPath, ref int errorCode)
        {
            /*
             * Copies the backup and sync information of the source ldb records
             * into the destination ldb
             */

            string query = string.Empty;
            string strSQL = string.Empty;
            int cnt = 0;
            string logInfo = string.Empty;
            string updateQuery = string.Empty;
            CSSqliteDatabase m_iL2LDBWrapper = null;
            CSSqliteDatabase m_iL2LLongPathDBWrapper = null;
            SqliteQueryResult result = null;
            try
            {
                // A path ending in '/' is checked as a folder and any other path as a file.
                if (!(sourceDBPathName.Trim().EndsWith("/") ? Directory.Exists(sourceDBPathName) : File.Exists(sourceDBPathName)))
                {
                    // -1001 is only stored when the caller passed a nonzero errorCode; otherwise
                    // errorCode stays as given.
                    if (errorCode != 0)
                        errorCode = -1001;
                    logInfo = string.Format(@"[ERROR]..db does not exist");
                    WriteTrace(logInfo);
                    return false;
                }

                m_iL2LDBWrapper = new CSSqliteDatabase();
                // The source opens on its own connection; the error text logged on failure comes
                // from mDBWrapper.
                if (m_iL2LDBWrapper.OpenDataBase(sourceDBPathName) != 0)
                {
                    logInfo = string.Format(@"[ERROR] Unable to open source mdb: error string: {0}", mDBWrapper.LastError);
                    WriteTrace(logInfo);
                    return false;
                }

                // With no ibfile table the tables are created; the query then finds no rows and
                // nothing is copied.
                if (m_iL2LDBWrapper.TableExists("ibfile", LOOKUP_TYPE.LOOKUP_TABLE) == 0)
                {
                    if (!CreateUserDB(sourceDBPathName, m_iL2LDBWrapper))
                    {
                        logInfo = string.Format(@"[ERROR] Unable to create file tb: error string: {0}", m_iL2LDBWrapper.LastError);
                        WriteTrace(logInfo);
                        m_iL2LDBWrapper.CloseDataBase();
                        return false;
                    }
                }
                else if (m_iL2LDBWrapper.TableExists("ibfile", LOOKUP_TYPE.LOOKUP_RECORD) == -1)
                {
                    m_iL2LDBWrapper.CloseDataBase();
                    return true;
                }

                // "NA" is the placeholder that InsertInToDatabase and DeleteRecord store in these
                // columns, so only rows with a real backup or sync date are copied.
                query = "SELECT * FROM ibfile WHERE BKSET_LMD <> 'NA' OR SYNC_DATE <> 'NA';";

                m_iL2LDBWrapper.ExecuteDML("begin exclusive transaction;");
                // The cursor is used after the commit, across the whole copy loop.
                result = m_iL2LDBWrapper.ExecuteQuery(query);
                m_iL2LDBWrapper.ExecuteDML("commit transaction;;");


                /*
                 * Copying the records to the destination ldb
                 */
                m_iL2LLongPathDBWrapper = new CSSqliteDatabase();
                // The destination opens on a second connection; the error text logged on failure
                // comes from mDBWrapper.
                if (m_iL2LLongPathDBWrapper.OpenDataBase(destinationDBPathName) != 0)
                {
                    logInfo = string.Format(@"[ERROR] Unable to open destination mdb: error string: {0}", mDBWrapper.LastError);
                    WriteTrace(logInfo);
                    return false;
                }


                while (!result.EOF())
                {
                    // Source columns: 0 FILEID, 3 FILE_LMD, 4 FILE_SIZE, 5 FILE_OR_FOLDER, 6
                    // BKSET_LMD, 7 SYNC_DATE. Rows are matched on FILEID alone, not on names, and
                    // each value is escaped for a single-quoted literal.
                    if (result.GetFieldValue(0).IndexOf("'") == -1)
                    {
                        updateQuery = string.Format("UPDATE ibfile SET FILE_LMD ='{0}',FILE_SIZE = '{1}',FILE_OR_FOLDER = '{2}',BKSET_LMD = '{3}',SYNC_DATE = '{4}'  WHERE fileid = '{5}';", EscapeSqlLiteral(result.GetFieldValue(3)),
                            EscapeSqlLiteral(result.GetFieldValue(4)), EscapeSqlLiteral(result.GetFieldValue(5)), EscapeSqlLiteral(result.GetFieldValue(6)), EscapeSqlLiteral(result.GetFieldValue(7)), EscapeSqlLiteral(result.GetFieldValue(0)));
                    }
                    else
                    {
                        updateQuery = string.Format("UPDATE ibfile SET FILE_LMD ='{0}',FILE_SIZE = '{1}',FILE_OR_FOLDER = '{2}',BKSET_LMD = '{3}',SYNC_DATE = '{4}'  WHERE fileid = '{5}';", EscapeSqlLiteral(result.GetFieldValue(3)),
                            EscapeSqlLiteral(result.GetFieldValue(4)), EscapeSqlLiteral(result.GetFieldValue(5)), EscapeSqlLiteral(result.GetFieldValue(6)), EscapeSqlLiteral(result.GetFieldValue(7)), EscapeSqlLiteral(result.GetFieldValue(0)));
                    }


                    strSQL += updateQuery;
                    cnt++;

                    // 2000 UPDATE statements are joined into one string and run in a single
                    // transaction. The remainder is flushed after the loop.
                    if (cnt == 2000)
                    {
                        m_iL2LLongPathDBWrapper.ExecuteDML("begin exclusive transaction;");
                        m_iL2LLongPathDBWrapper.ExecuteDML(strSQL);
                        m_iL2LLongPathDBWrapper.ExecuteDML("commit transaction;");
                        strSQL = string.Empty;
                        cnt = 0;
                    }

                    result.NextRow();
                }

                // Flushes the last partial batch, e.g. 4500 rows give two batches of 2000 and a
                // final 500.
                if (strSQL.Length > 0)
                {
                    m_iL2LLongPathDBWrapper.ExecuteDML("begin exclusive transaction;");
                    m_iL2LLongPathDBWrapper.ExecuteDML(strSQL);
                    m_iL2LLongPathDBWrapper.ExecuteDML("commit transaction;");
                    cnt = 0;
                }
                return true;
            }
            catch (Exception exp)
            {
                WriteTrace("[Failed]Error in UpdateDatabaseWithCGIListing. Reason: " + exp.Message);
                return false;
            }
            finally
            {
                if (result != null)
                {
                    result.FinalizeStmt();
                }
                // Both connections are closed on every exit; a close result of -1 is only logged.
                if (m_iL2LDBWrapper != null)
                {
                    if (m_iL2LDBWrapper.CloseDataBase() == -1)
                        WriteTrace("[ERROR] ..UpdateDatabaseWithCGIListing.. db doesn't closed");
                }
                if (m_iL2LLongPathDBWrapper != null)
                {
                    if (m_iL2LLongPathDBWrapper.CloseDataBase() == -1)
                        WriteTrace("[ERROR] ..UpdateDatabaseWithCGIListing.. db doesn't closed");
                }
                Thread.Sleep(2);
            }

        }

        /// <summary>
        /// Starts a cursor over files whose folder name matches sRelativePath plus sSearchPattern,
        /// with '*' turned into '%', ordered by FILEID; FindNextSyncItem reads the rest. Example:
        /// "/D/" and "*" give LIKE "'/D/%'", which covers "/D/" and every folder below it.
        /// </summary>
        public bool FindFirstSyncItem(string sRelativePath, string sSearchPattern,
                                       ref string itemPath, ref string sSize,
                                       ref string lastModifiedDate, ref string syncDate, ref int errorCode)
        {
            string query = string.Empty;
            try
            {
                sSearchPattern = sSearchPattern.Replace('*', '%');
                query = string.Format(@"SELECT ibfile.*,ibfolder.name, ibfolder.dirid FROM ibfile inner join " + "ibfolder on ibfile.dirid = ibfolder.dirid WHERE ibfile.dirid " + "in (select dirid from ibfolder where name like " + "\"'{0}{1}'\") AND BKSET_LMD <> '%' order by 1;", EscapeSqlText(sRelativePath), EscapeSqlText(sSearchPattern));

                DBResult result = ExecuteSqliteQuery(DatabaseFile, query, true);
                mQueryObj = result.Result;
                if (!mQueryObj.EOF())
                {
                    // Example: folder "'/D/'" and name "'a.txt'" join as "'/D/" + "a.txt'", and
                    // the outer quotes are then removed to give "/D/a.txt".
                    itemPath = mQueryObj.GetFieldValue(12).Remove(mQueryObj.GetFieldValue(12).Length - 1) + mQueryObj.GetFieldValue(2).Remove(0, 1);
                    itemPath = itemPath.Remove(itemPath.Length - 1).Remove(0, 1);
                    sSize = mQueryObj.GetFieldValue(4);
                    lastModifiedDate = mQueryObj.GetFieldValue(3);
                    // Column 7 of ibfile is SYNC_DATE.
                    syncDate = mQueryObj.GetFieldValue(7);

                    mQueryObj.NextRow();
                }
                else
                {
                    // errorCode becomes 1 here only when the caller passed a nonzero value.
                    if (errorCode != 0)
                        errorCode = 1;  
                    WriteTrace("[ElmeRa Info ]Record is not present FindFirstItem");
                    mQueryObj.FinalizeStmt();
                    return false;
                }
                return true;
            }
            catch (Exception exp)
            {
                errorCode = 1;
                WriteTrace("[Failed]Error in FindFirstItem. Reason: " + exp.Message);
                mQueryObj.FinalizeStmt();
                return false;
            }
        }

        /// <summary>
        /// Reads the cursor left in mQueryObj by FindFirstSyncItem, one row per call; any method
        /// that replaces mQueryObj in between breaks the sequence.
        /// </summary>
        public bool FindNextSyncItem(ref string itemPath, ref string sSize, ref string sLastModifiedDate, ref string syncDate, ref int errorCode)
        {
            try
            {
                if (errorCode != 0)
                    errorCode = 0;

                if (!mQueryObj.EOF())
                {
                    itemPath = mQueryObj.GetFieldValue(12).Remove(mQueryObj.GetFieldValue(12).Length - 1) + mQueryObj.GetFieldValue(2).Remove(0, 1);
                    itemPath = itemPath.Remove(itemPath.Length - 1).Remove(0, 1);
                    sSize = mQueryObj.GetFieldValue(4);
                    sLastModifiedDate = mQueryObj.GetFieldValue(3);
                    syncDate = mQueryObj.GetFieldValue(7);

                    mQueryObj.NextRow();
                }
                else
                {
                    // At the end of the rows errorCode is 1 and the cursor is finalized.
                    errorCode = 1;
                    mQueryObj.FinalizeStmt();
                    return false;
                }
                return true;
            }
            catch (Exception exp)
            {
                errorCode = 1;
                WriteTrace("[Failed]Error in FindNextSyncItem. Reason: " + exp.Message);
                mQueryObj.FinalizeStmt();
                return false;
            }
        }

        #region Helper Functions

        /// <summary>
        /// Opens its own connection, runs the statement in a transaction, and always closes the
        /// connection. It returns no rows.
        /// </summary>
        private DBResult ExecuteSqliteScalar(string dataBase, string query, bool checkForTable)
        {
            string logInfo = string.Empty;
            int errorCode = (int)IB_SQLITE.NO_ERROR;
            bool bSuccess = true;

            CSSqliteDatabase m_ibdlDBWrapper = null;
            try
            {
                m_ibdlDBWrapper = new CSSqliteDatabase();

                // A missing file is logged and clears bSuccess, but the open below is still tried.
                if (dataBase.Trim().EndsWith("/") ? !Directory.Exists(dataBase) : !File.Exists(dataBase))
                {
                    if (errorCode != 0)
                        errorCode = -1001;
                    logInfo = string.Format(@"[ERROR]..ExecuteSqliteQuery.. db does not exist");
                    WriteTrace(logInfo);
                    bSuccess = false;
                }

                if (m_ibdlDBWrapper.OpenDataBase(dataBase) != 0)
                {
                    logInfo = string.Format(@"[ERROR]..ExecuteSqliteQuery .. Unable to open master db: error string: {0}", m_ibdlDBWrapper.LastError);
                    WriteTrace(logInfo);
                    bSuccess = false;
                }
                if (checkForTable)
                {
                    if (m_ibdlDBWrapper.TableExists("ibfile", LOOKUP_TYPE.LOOKUP_TABLE) == 0)
                    {
                        if (errorCode != 0)
                            errorCode = -1002;
                        mDBWrapper.ExecuteDML("PRAGMA journal_mode = WAL;");
                        m_ibdlDBWrapper.CloseDataBase();
                        bSuccess = true;
                    }
                }
                /*
                 * Begin transaction
                */
                m_ibdlDBWrapper.ExecuteDML("begin exclusive transaction;");
                m_ibdlDBWrapper.ExecuteDML(query);
                m_ibdlDBWrapper.ExecuteDML("commit transaction;");
            }
            catch (Exception exp)
            {
                errorCode = 1;
                WriteTrace("[Failed]Error in ExecuteSqliteQuery. Reason: " + exp.Message);
                bSuccess = false;
            }
            finally
            {
                if (m_ibdlDBWrapper != null)
                {
                    if (m_ibdlDBWrapper.CloseDataBase() != 0)
                        WriteTrace("[ERROR] ..ExecuteSqliteQuery.. db doesn't closed");
                }
            }

            // No cursor is returned, only the status code, the message and the success flag.
            return new DBResult(errorCode, logInfo, bSuccess, null);
        }

        /// <summary>
        /// The path is only checked for existence; the query runs on the connection already held in
        /// mDBWrapper. It returns null when an exception is caught.
        /// </summary>
        private DBResult ExecuteSqliteQuery(string dataBase, string query, bool checkForTable)
        {
            string logInfo = string.Empty;
            int errorCode = (int)IB_SQLITE.NO_ERROR;
            bool bSuccess = true;
            SqliteQueryResult queryObj = null;
            DBResult result = null;
            try
            {

                // A missing file is logged and marks bSuccess false, but the query still runs on
                // mDBWrapper and the cursor is returned with that flag.
                if (dataBase.Trim().EndsWith("/") ? !Directory.Exists(dataBase) : !File.Exists(dataBase))
                {
                    if (errorCode != 0)
                        errorCode = -1001;
                    logInfo = string.Format(@"[ERROR]..ExecuteSqliteQuery.. db does not exist");
                    WriteTrace(logInfo);
                    bSuccess = false;
                }


                /*
                 * Begin transaction
                */
                mDBWrapper.ExecuteDML("begin exclusive transaction;");
                // The caller owns the returned cursor and must finalize it; it is read after the
                // commit.
                queryObj = mDBWrapper.ExecuteQuery(query);
                mDBWrapper.ExecuteDML("commit transaction;");
                result = new DBResult(errorCode, logInfo, bSuccess, queryObj);
            }
            catch (Exception exp)
            {
                errorCode = 1;
                WriteTrace("[Failed]Error in ExecuteSqliteQuery. Reason: " + exp.Message);
                bSuccess = false;
            }
            return result;
        }

        /// <summary>
        /// For values placed inside "..." SQL literals. Example: a"b becomes a""b. null stays null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// For values placed inside '...' SQL literals. Example: it's becomes it''s.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Reads the folder from the registry "Path" value, then the first line of
        /// IBLocalAppPath.txt in that folder. Any failure, or an empty line, returns false.
        /// </summary>
        private bool GetIBWinPath(ref string appPath)
        {
            string iblocalpath = string.Empty;
            StreamReader file = null;

            try
            {
                // Reads the Path value of a fixed key under HKEY_CURRENT_USER; a missing key makes
                // GetValue throw, which returns false.
                RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\IDRIVEW\\");
                iblocalpath = (String)key.GetValue("Path");

                if (key != null)
                {
                    key.Close();
                }

                if (iblocalpath == "")
                    return false;

                // The folder and IBLOCAL_PATH_FILE_NAME are joined with a backslash.
                iblocalpath = iblocalpath + "\\" + IBLOCAL_PATH_FILE_NAME;
                using (file = new StreamReader(iblocalpath))
                {
                    // Only the first line is kept. An empty file gives null, which passes the
                    // empty check, and string.Copy then throws, so the method returns false.
                    iblocalpath = file.ReadLine();
                }

                if (iblocalpath == "")
                    return false;

                appPath = string.Copy(iblocalpath);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }
        }

        /*
          * Function deletes the file when it grows beyond the size limit
         */
        private void GetFileSize_LDB(string lpszPath)
        {
            try
            {
                FileInfo fiFile = new FileInfo(lpszPath);
                UInt32 uiFileSize;

                if (fiFile == null)
                {
                    return;
                }

                // When the file is missing, Length throws and the outer catch returns, so the
                // first trace write creates it. A file of 4 GiB or more overflows the conversion
                // and is also left alone.
                uiFileSize = Convert.ToUInt32(fiFile.Length);
                // 204800 bytes is 200 KiB; a larger trace file is deleted so that WriteTrace
                // starts a new one.
                if (uiFileSize > 204800u)
                {
                    try
                    {
                        System.IO.File.Delete(lpszPath);
                    }
                    catch
                    {
                        return;
                    }
                }
                return;
            }
            catch (Exception)
            {
            }
        }


        /*
        * Function to create user DB
        */
        private bool CreateUserDB(string szMasterDBpath_temp, CSSqliteDatabase m_DBWrapper)
        {
            string strSql = string.Empty;
            string logInfo = string.Empty;
            DBResult QueryStat;

            try
            {
                // Tables are only built when ibfolder is missing; an existing ibfolder returns
                // true without checking ibfile.
                if (m_DBWrapper.TableExists("ibfolder", LOOKUP_TYPE.LOOKUP_TABLE) == 0)
                {

                    logInfo = string.Format(@"[Info] DB path for open db = {0}", szMasterDBpath_temp);
                    WriteTrace(logInfo);
                    // journal_mode is set before the first table is created.
                    m_DBWrapper.ExecuteDML("PRAGMA journal_mode = WAL;");
                    // NAME is unique, so inserting a known folder fails with a constraint error
                    // that the callers either turn into an update or leave as is.
                    strSql = string.Format("CREATE table if not exists ibfolder (DIRID integer primary key autoincrement, NAME char(1024) not null," +
                                           "FILE_LMD char(256),FILE_SIZE __int64,LEVEL_NO integer DEFAULT 0," +
                                           "constraint U_Name UNIQUE(NAME));");
                    QueryStat = m_DBWrapper.ExecuteDML(strSql);
                    if (QueryStat.IsSuccess)
                    {
                        strSql = string.Format("CREATE index ibfolder_indx ON ibfolder (NAME);");
                        QueryStat = m_DBWrapper.ExecuteDML(strSql);
                        if (QueryStat.IsSuccess)
                        {
                            // DIRID is NOT NULL and (DIRID, NAME) is unique. A file insert whose
                            // folder sub-select finds nothing also fails with a constraint error
                            // in SQLite, so the update fallback then runs and changes no rows.
                            strSql = string.Format("CREATE table if not exists ibfile (FILEID integer primary key autoincrement, DIRID integer not null, NAME char(1024) not null," +
                                                  "FILE_LMD char(256),FILE_SIZE __int64,FILE_OR_FOLDER integer DEFAULT 0,BKSET_LMD char(50), SYNC_DATE char(50),BACKUP_STATUS integer DEFAULT 0,BKSET_NAME char(50),CHECKSUM  char(256),THUMB integer DEFAULT 0," +
                                                  "foreign key (DIRID) references ibfolder (DIRID),UNIQUE(DIRID, NAME));");
                            QueryStat = m_DBWrapper.ExecuteDML(strSql);
                            if (QueryStat.IsSuccess)
                            {
                                strSql = string.Format("CREATE index ibfile_indx ON ibfile (NAME);");
                                QueryStat = m_DBWrapper.ExecuteDML(strSql);
                            }
                        }
                    }

                    // QueryStat holds the first failing step, since each later step only runs
                    // after a success.
                    if (!QueryStat.IsSuccess)
                    {
                        logInfo = string.Format(@"[ERROR] Unable to create file db(CreateUserDB-1): error string: {0}",
                                                 m_DBWrapper.LastError);
                        WriteTrace(logInfo);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception exp)
            {
                logInfo = string.Format(@"[ERROR] Unable to create file db(CreateUserDB): error string: {0} ", m_DBWrapper.LastError); ;
                WriteTrace(logInfo + exp.Message);
                return false;
            }
            finally
            {
                strSql = string.Empty;
                logInfo = string.Empty;
            }
        }

        /// <summary>
        /// Inserts one folder row wrapped in quotes, with the row's FILE_LMD and a size of 0. Only
        /// when mergeOp is false is a UNIQUE(NAME) violation turned into an update.
        /// </summary>
        private int BindPathToDB(string folderPath, SqliteQueryResult m_QueryObjRs, SqliteStatement stmtDirIns, SqliteStatement stmtDirUp, bool mergeOp)
        {
            int nQueryStat = 0;

            // The folder name is stored with a quote at each end, e.g. "/D/" becomes "'/D/'";
            // column 1 of the journal row gives its FILE_LMD.
            stmtDirIns.Bind(1, "'" + folderPath + "'");
            stmtDirIns.Bind(2, m_QueryObjRs.GetFieldValue(1));
            stmtDirIns.Bind(3, 0);
            nQueryStat = stmtDirIns.ExecuteDML();
            stmtDirIns.Reset();
            // Any other failure code is returned unchanged.
            if (nQueryStat == (int)IB_SQLITE.SQLITE_CONSTRAINT && !mergeOp)
            {
                //if node already exist, update the node attributes
                stmtDirUp.Bind(1, m_QueryObjRs.GetFieldValue(1));
                stmtDirUp.Bind(2, 0);
                stmtDirUp.Bind(3, folderPath);
                nQueryStat = stmtDirUp.ExecuteDML();
                stmtDirUp.Reset();
            }
            return nQueryStat;
        }

        /// <summary>
        /// Binds one FILE_TABLE_TEMP row to the ibfile insert, and falls back to the update when
        /// UNIQUE(DIRID, NAME) rejects it. Temp columns: 0 FILEPATH, 1 FILE_LMD, 2 FILE_SIZE, 5
        /// FILE_OR_FOLDER, 7 BKSET_LMD, 8 SYNC_DATE, 9 BACKUP_STATUS, 10 BKSET_NAME, 11 THUMB.
        /// </summary>
        private int BindPathToDB(string fileName, string dirPath, SqliteQueryResult m_QueryObjRs, SqliteStatement stmtFileIns, SqliteStatement stmtFileUp, int dirid)
        {
            long bkStatus = 0;
            int nQueryStat = 0;
            int fieldIndx = 6;
            try
            {
                // Parameter 1 is the quoted folder path that the sub-select turns into DIRID, e.g.
                // "'/D/docs/'".
                stmtFileIns.Bind(1, dirPath);
                timevalue++;
                stmtFileIns.Bind(2, fileName);
                timevalue++;
                stmtFileIns.Bind(3, m_QueryObjRs.GetFieldValue(1));
                // FILE_SIZE is bound as the journal's text.
                stmtFileIns.Bind(4, m_QueryObjRs.GetFieldValue(2));
                // A FILE_OR_FOLDER value of "-2" is stored as 1 on insert.
                if (string.Compare(m_QueryObjRs.GetFieldValue(5), "-2") != 0)
                {
                    stmtFileIns.Bind(5, m_QueryObjRs.GetFieldValue(5));
                }
                else
                {
                    stmtFileIns.Bind(5, 1);
                }

                // A full 12-column temp row skips OPERATION_TYPE at index 6, so parameters 6 to 9
                // read columns 7 to 10. CHECKSUM then gets 0 and THUMB gets column 11. A row with
                // 11 or fewer fields reads from index 6 on and writes "0" to THUMB.
                if (m_QueryObjRs.FieldsCount > 11)
                {
                    fieldIndx++;
                }
                stmtFileIns.Bind(6, m_QueryObjRs.GetFieldValue(fieldIndx++));
                stmtFileIns.Bind(7, m_QueryObjRs.GetFieldValue(fieldIndx++));
                stmtFileIns.Bind(8, m_QueryObjRs.GetFieldValue(fieldIndx++));
                stmtFileIns.Bind(9, m_QueryObjRs.GetFieldValue(fieldIndx++));
                if (m_QueryObjRs.FieldsCount > 11)
                {
                    // CHECKSUM gets 0 from bkStatus.
                    stmtFileIns.Bind(10, bkStatus);
                    stmtFileIns.Bind(11, m_QueryObjRs.GetFieldValue(fieldIndx++));
                }
                else
                {
                    stmtFileIns.Bind(10, m_QueryObjRs.GetFieldValue(fieldIndx++));
                    stmtFileIns.Bind(11, "0");
                }
                
                nQueryStat = stmtFileIns.ExecuteDML();
                stmtFileIns.Reset();
                // -2 from the insert is passed straight back without trying the update.
                if (nQueryStat == -2)
                {
                    return -2;
                }

                fieldIndx = 1;
                // The update statement must match the "-2" test the caller used to pick it.
                // Without "-2" there are 10 parameters, FILE_OR_FOLDER included (stmtFileUpJour).
                // With "-2" there are 9 (stmtFileUp). A mismatch shifts every later parameter by
                // one.
                if (nQueryStat == (int)IB_SQLITE.SQLITE_CONSTRAINT)
                {
                    stmtFileUp.Bind(fieldIndx, m_QueryObjRs.GetFieldValue(1));
                    fieldIndx++;
                    stmtFileUp.Bind(fieldIndx, m_QueryObjRs.GetFieldValue(2));
                    fieldIndx++;
                    if (string.Compare(m_QueryObjRs.GetFieldValue(5), "-2") != 0)
                    {
                        stmtFileUp.Bind(fieldIndx, m_QueryObjRs.GetFieldValue(5));
                        fieldIndx++;
                    }
                    stmtFileUp.Bind(fieldIndx, m_QueryObjRs.GetFieldValue(7));
                    fieldIndx++;
                    stmtFileUp.Bind(fieldIndx, m_QueryObjRs.GetFieldValue(8));
                    fieldIndx++;
                    stmtFileUp.Bind(fieldIndx, m_QueryObjRs.GetFieldValue(9));
                    fieldIndx++;
                    stmtFileUp.Bind(fieldIndx, m_QueryObjRs.GetFieldValue(10));
                    fieldIndx++;
                    stmtFileUp.Bind(fieldIndx, m_QueryObjRs.GetFieldValue(11));
                    fieldIndx++;
                    stmtFileUp.Bind(fieldIndx, fileName);
                    fieldIndx++;
                    stmtFileUp.Bind(fieldIndx, dirPath);

                    // The update's status replaces the constraint code and is returned.
                    nQueryStat = stmtFileUp.ExecuteDML();
                    stmtFileUp.Reset();
                }
                return nQueryStat;
            }
            catch (Exception)
            {
                // An exception returns the last status reached, 0 if no step ran.
                return nQueryStat;
            }
        }

        /// <summary>
        /// Splits a FILE_TABLE_TEMP path into its folder chain and file name, then writes them to
        /// the master tables. Example: tempstring "'/D/docs/a.txt'" gives sName "'a.txt'" (the
        /// closing quote comes from the stored value), sFullPath "'/D/docs/'" and sDBValue
        /// "'/D/docs". Splitting that on '/' gives "'", "D" and "docs". These build the folder
        /// names "/", "/D/" and "/D/docs/", and each is stored wrapped in quotes. The caller passes
        /// skip_dirmerge as 0 or 1, so the branch for 2 and above is not reached from the merge
        /// loop.
        /// </summary>
        private int BindDataToMainDB(SqliteQueryResult m_QueryObjRs, SqliteStatement stmtDirIns, SqliteStatement stmtDirUp, SqliteStatement stmtFileIns, SqliteStatement stmtFileUp, int skip_dirmerge, string tempstring, CSSqliteDatabase m_dbMaster)
        {
            string sDBValue=string.Empty;
            int lastIdxOf;
            string[] xSplit;
            int nCount,nQueryStat=0;
            string sDirPath = string.Empty;
            string sName = string.Empty;
            string sFullPath = string.Empty;
            try
            {
                sDBValue = tempstring;

                // Stored paths end in a quote, so a split always happens. A folder entry such as
                // "'/D/docs/'" gives sName "''" and folder "'/D/docs/'", so it also produces an
                // ibfile row named "''" in that folder.
                if (!sDBValue.Trim().EndsWith("/"))
                {
                    lastIdxOf = sDBValue.LastIndexOf('/');
                    if (lastIdxOf != -1)
                    {
                        sName = "'" + sDBValue.Substring(lastIdxOf + 1);
                        // With a value of 2 or more, the name gets another closing quote and the
                        // folder path always begins with "'/", even when the stored value does not
                        // start with '/'.
                        if (skip_dirmerge >= 2)
                        {
                            sName += "'";
                            sFullPath = "'";
                            if (sDBValue[0] != '/')
                            {
                                sFullPath += "/";
                            }
                        }
                        sFullPath = sFullPath + sDBValue.Substring(0, lastIdxOf) + "/'";
                        sDBValue = sDBValue.Substring(0, lastIdxOf);
                    }
                }

                // With 0, the caller has already handled the folder chain for the previous row in
                // the same folder, so only the file row is written.
                if (skip_dirmerge >= 1)
                {
                    // Each split piece extends sDirPath by one level.
                    xSplit = sDBValue.Split(new char[] { '/' });
                    for (nCount = 0; nCount < xSplit.Length; nCount++)
                    {
                        string part = xSplit[nCount];
                        // The first split piece is the lone opening quote. It stands for the root
                        // folder "/".
                        if (sDirPath == string.Empty && string.Compare(part, "'") == 0)
                        {
                            sDirPath = "/";
                        }
                        else
                        {
                            sDirPath = sDirPath + part + "/";
                        }

                        // The root row "/" is only written for an item directly under the root.
                        // Example: "'/a.txt'" gives Substring(2) = "a.txt'", which has no '/', so
                        // "'/'" is inserted. For "'/D/a.txt'" the root is skipped.
                        if (sDirPath.CompareTo("/") != 0 || !tempstring.Substring(2).Contains("/"))
                        {
                            // mergeOp is true, so a folder that already exists keeps its row and
                            // attributes. The insert only has to make sure that a DIRID exists
                            // before the file insert looks it up by NAME.
                            BindPathToDB(sDirPath, m_QueryObjRs, stmtDirIns, stmtDirUp, true);
                        }
                    }
                }
                // dirid is not used by the callee; the folder is found by the quoted folder path
                // through the sub-select.
                nQueryStat = BindPathToDB(sName, sFullPath, m_QueryObjRs, stmtFileIns, stmtFileUp, -1);

                return nQueryStat;
            }
            catch (Exception exp)
            {
                WriteTrace("[Failed]Error in BindDataToMainDB. Reason: " + exp.Message);
                // An exception returns 0, so the caller does not count the row.
                return 0;
            }
            finally
            {
                sDBValue = string.Empty;
                sName = string.Empty;
                sDirPath = string.Empty;
                sFullPath = string.Empty;
            }
        }

        /// <summary>
        /// Example: srcname "'/D/old/" and destname "'/D/new/" turn "'/D/old/x/'" into
        /// "'/D/new/x/'". REPLACE changes every occurrence of srcname inside NAME, not only the
        /// leading one.
        /// </summary>
        private int RenameFolderInMainDB(string srcname, string destname, SqliteStatement stmtDirUp)
        {
            string strTmpUnixPath = string.Empty;
            // The pattern is srcname plus '%', e.g. "'/D/old/%".
            strTmpUnixPath = string.Format("{0}{1}", srcname, '%');
            //UPDATE ibfolder SET NAME = REPLACE(NAME,?,?) WHERE NAME LIKE ?
            stmtDirUp.Bind(1, srcname);
            stmtDirUp.Bind(2, destname);
            stmtDirUp.Bind(3, strTmpUnixPath);
            int nQueryStat = stmtDirUp.ExecuteDML();
            stmtDirUp.Reset();
            return nQueryStat;
        }

        /// <summary>
        /// Parameter order follows the SQL: new name, old name, folder. An empty folder falls back
        /// to sourceName plus '%'.
        /// </summary>
        private int RenameInMainDB(string sourceName, string destinationName, SqliteStatement updateStatement, string directoryPath)
        {
            //UPDATE ibfile SET NAME=? WHERE NAME =? AND DIRID=(select DIRID  from ibfolder where NAME = ?)
            if (string.IsNullOrEmpty(directoryPath.Trim()))
            {
                directoryPath = string.Format("{0}{1}", sourceName, '%');
            }
            updateStatement.Bind(1, destinationName);
            updateStatement.Bind(2, sourceName);
            updateStatement.Bind(3, directoryPath);
            int nQueryStat = updateStatement.ExecuteDML();
            updateStatement.Reset();
            return nQueryStat;
        }

        /// <summary>
        /// Builds a comma-separated list of the subfolders on disk, each in the stored form and
        /// escaped for a double-quoted SQL literal. Example: "\"'/C/docs/sub/'\"". On an error the
        /// list is empty and the result is false.
        /// </summary>
        private bool GetLevelList(string strRelativePath, out string strDirOut, string strFileOut, string strRootPath)
        {
            string strLine = string.Empty;
            string strItem = string.Empty;
            string strTempPath = string.Empty;

            try
            {
                strDirOut = string.Empty;
                // rootPath and strRelativePath are joined with no separator; strRelativePath must
                // end with one, since each child path is strRelativePath + name + "/".
                DirectoryInfo dir = new DirectoryInfo(string.Format(@"{0}{1}", strRootPath, strRelativePath));
                DirectoryInfo[] direcs = dir.GetDirectories();
                foreach (DirectoryInfo dirLv2 in direcs)
                {
                    if (string.Compare(dirLv2.Name, ".") != 0 &&
                         string.Compare(dirLv2.Name, "..") != 0)
                    {
                        strTempPath = strRelativePath + dirLv2.Name + "/";
                        if (strDirOut != string.Empty)
                        {
                            strDirOut = strDirOut + ",";
                        }
                        strDirOut = strDirOut + "\"'" + EscapeSqlText(strTempPath) + "'\"";
                    }
                }
            }
            catch (Exception exp)
            {
                strDirOut = string.Empty;
                WriteTrace("[Failed]Error in get_level_list. Reason: " + exp.Message);
                return false;
            }
            finally
            {
                strLine = string.Empty;
                strItem = string.Empty;
                strTempPath = string.Empty;
            }
            return true;
        }

        /// <summary>
        /// Builds the same list as GetLevelList, but double quotes in the names are not escaped.
        /// </summary>
        private bool GetLevelList_Backup(string strRelativePath, out string strDirOut, string strFileOut, string strRootPath)
        {
            string strLine = string.Empty;
            string strItem = string.Empty;
            string strTempPath = string.Empty;

            try
            {
                strDirOut = string.Empty;
                DirectoryInfo dir = new DirectoryInfo(string.Format(@"{0}{1}", strRootPath, strRelativePath));

                DirectoryInfo[] direcs = dir.GetDirectories();
                foreach (DirectoryInfo dirLv2 in direcs)
                {
                    if (string.Compare(dirLv2.Name, ".") != 0 &&
                         string.Compare(dirLv2.Name, "..") != 0)
                    {
                        strTempPath = strRelativePath + dirLv2.Name + "/";
                        if (strDirOut != string.Empty)
                        {
                            strDirOut = strDirOut + ",";
                        }
                        strDirOut = strDirOut + "\"'" + strTempPath + "'\"";
                    }
                }
            }
            catch (Exception exp)
            {
                strDirOut = string.Empty;
                WriteTrace("[Failed]Error in get_level_list. Reason: " + exp.Message);
                return false;
            }
            finally
            {
                strLine = string.Empty;
                strItem = string.Empty;
                strTempPath = string.Empty;
            }
            return true;
        }
        /// <summary>
        /// Deletes one temp DELETE entry from the master. Example file: "'/D/a.txt'" gives filename
        /// "'a.txt'" and folder "'/D/'". Example folder: "'/D/sub/'" does not end in '/' because of
        /// the quote, so it is cut to "'/D/sub/". The '%' appended to that matches the folder and
        /// all of its subfolders.
        /// </summary>
        private int DeleteRecordsFromDB(string srcname, SqliteStatement stmtFileDel, SqliteStatement stmtDirDel, int flag)
        {
            int DelStatus = 0;
            string strTmpUnixPath = string.Empty;
            string filename = string.Empty;
            try
            {
                strTmpUnixPath = srcname;
                if (!strTmpUnixPath.Trim().EndsWith("/"))
                {
                    int lastIndxOf = strTmpUnixPath.LastIndexOf('/');
                    if (lastIndxOf != -1)
                    {
                        filename = "'" + strTmpUnixPath.Substring(lastIndxOf + 1);
                        strTmpUnixPath = strTmpUnixPath.Substring(0, lastIndxOf + 1);
                    }
                }

                // Folder entries bind the prefix to both statements; file entries bind the name
                // and the exact folder.
                if (flag != 0)
                {
                    strTmpUnixPath += "%";
                    //DELETE FROM ibfile where DIRID IN (SELECT DIRID from ibfolder where NAME like ?)
                    stmtFileDel.Bind(1, strTmpUnixPath);
                    // DelStatus is the file delete's status; the folder delete's status is not
                    // returned.
                    DelStatus = stmtFileDel.ExecuteDML();

                    //DELETE FROM ibfolder WHERE DIRID IN (SELECT DIRID from ibfolder where NAME like ?) AND DIRID NOT IN (SELECT distinct(DIRID) from ibfile)
                    stmtDirDel.Bind(1, strTmpUnixPath);
                    stmtDirDel.ExecuteDML();
                    stmtDirDel.Reset();
                }
                else
                {
                    //DELETE FROM ibfile where NAME=? and DIRID IN (SELECT DIRID from ibfolder where NAME = ?)
                    strTmpUnixPath += "'";
                    stmtFileDel.Bind(1, filename);
                    stmtFileDel.Bind(2, strTmpUnixPath);
                    DelStatus = stmtFileDel.ExecuteDML();
                }

                stmtFileDel.Reset();
                return DelStatus;
            }
            catch
            {
                // An exception returns 0.
                return 0;
            }
            finally
            {
                strTmpUnixPath = string.Empty;
                filename = string.Empty;
            }
        }

        /// <summary>
        /// Escapes the five XML special characters. '&amp;' goes first, so the entities added later
        /// are not escaped again.
        /// </summary>
        private void ReplaceItemsForXML(string source, out string outStr)
        {
            outStr = source;
            outStr = outStr.Replace("&", "&amp;");
            outStr = outStr.Replace("<", "&lt;");
            outStr = outStr.Replace(">", "&gt;");
            outStr = outStr.Replace("'", "&apos;");
            outStr = outStr.Replace("\"", "&quot;");
        }

        /// <summary>
        /// Marks files under a folder prefix with the '0000/00/00 00:00:00' date. Listings,
        /// searches and size totals leave those rows out.
        /// </summary>
        private int BindDelFolderSubchild(string srcname, SqliteStatement stmtFileUp)
        {
            string query = string.Empty;
            string tmpSrc = string.Empty;
            string tmpCheck = string.Empty;

            tmpSrc = srcname;
            // Example: "'/D/sub/'" has its last quote at index 8; Substring(0, 7) gives "'/D/sub",
            // dropping the quote and the '/' before it, and the pattern becomes "'/D/sub%".
            int index = tmpSrc.LastIndexOf('\'');
            if (index != -1)
            {
                tmpSrc = tmpSrc.Substring(0, index - 1);
            }
            tmpCheck = string.Format("{0}{1}", tmpSrc, '%');

            // Seven parameters are bound, the last being the LIKE pattern, so the statement passed
            // in must take exactly that layout; FILE_SIZE and BACKUP_STATUS become 0 and the text
            // columns "NA".
            stmtFileUp.Bind(1, "0000/00/00 00:00:00");
            stmtFileUp.Bind(2, 0);
            stmtFileUp.Bind(3, "NA");
            stmtFileUp.Bind(4, "NA");
            stmtFileUp.Bind(5, 0);
            stmtFileUp.Bind(6, "NA");
            stmtFileUp.Bind(7, tmpCheck);
            int nQueryStat = stmtFileUp.ExecuteDML();
            stmtFileUp.Reset();
            return nQueryStat;
        }

        /// <summary>
        /// The parameter order of these four statements is what InsertInToDatabase binds.
        /// </summary>
        private bool InitialiseStmtHandles(ref SqliteStatement stmtFileIns, ref SqliteStatement stmtDirIns, CSSqliteDatabase dbMaster, ref SqliteStatement stmtDirUp, ref SqliteStatement stmtFileUp)
        {
            string strTbCrt = string.Empty;
            // Folder insert parameters: NAME, FILE_LMD, FILE_SIZE.
            strTbCrt = string.Format(@"INSERT INTO ibfolder (NAME, FILE_LMD, FILE_SIZE) VALUES(?,?,?)");
            stmtDirIns = dbMaster.CompileStatement(strTbCrt);
            strTbCrt = string.Format(@"INSERT INTO ibfile (DIRID, NAME, FILE_LMD, FILE_SIZE, FILE_OR_FOLDER, BKSET_LMD, SYNC_DATE, BACKUP_STATUS, BKSET_NAME, CHECKSUM,THUMB) VALUES((select DIRID from ibfolder where NAME=?),?,?,?,?,?,?,?,?,?,?)");
            stmtFileIns = dbMaster.CompileStatement(strTbCrt);
            strTbCrt = string.Format(@"UPDATE ibfolder SET FILE_LMD=?,FILE_SIZE=? WHERE NAME=?");
            stmtDirUp = dbMaster.CompileStatement(strTbCrt);
            // Nine parameters, the same layout as the merge's stmtFileUp, without FILE_OR_FOLDER.
            strTbCrt = string.Format(@"UPDATE ibfile SET FILE_LMD=?,FILE_SIZE=?,BKSET_LMD=?,SYNC_DATE=?,BACKUP_STATUS=?,BKSET_NAME=?,THUMB=? WHERE NAME=? AND DIRID=(select DIRID  from ibfolder where NAME=?)");
            stmtFileUp = dbMaster.CompileStatement(strTbCrt);
            return true;
        }

        /// <summary>
        /// Walks the portable backup folder recursively and fills the catalogue through the given
        /// statements. A caller must have an open transaction. Before each file, the first line of
        /// the file at filepath is read, and "2" stops the walk of that folder.
        /// </summary>
        private bool EnumAndCreateDB(string PortableRoot, string userName, string szDatabaseDirPath, string szPortablePath, string szMainDBName,
                                            SqliteStatement stmtFileIns, SqliteStatement stmtDirIns, SqliteStatement stmtDirUp, SqliteStatement stmtFileUp, string filepath)
        {
            string strSql = string.Empty;
            string currentFPath;
            string strTempPath = string.Empty;
            int loopcount = 0;
            string extensn = string.Empty;
            string extn_name = string.Empty;
            string lst_modtime = null;
            try
            {

                strSql = szPortablePath;
                // szPortablePath is the folder being walked and must end with a backslash, since
                // names are appended to it directly.
                DirectoryInfo dir = new DirectoryInfo(szPortablePath);
                FileInfo[] fileBasenames = dir.GetFiles();
                string VERSION_NO = string.Empty;
                if (fileBasenames == null)
                {
                    Marshal.GetLastWin32Error();
                }

                DirectoryInfo[] direcStrings = dir.GetDirectories();
                foreach (FileInfo foundFile in fileBasenames)
                {
                    // loopcount stays 0, so every file passes this test, sleeps 1 ms and rereads
                    // the stop file before it is handled.
                    if (string.Compare(foundFile.Name, ".") != 0 && string.Compare(foundFile.Name, "..") != 0 && (loopcount % 100) == 0)
                    {
                        Thread.Sleep(1);
                        loopcount = 0;
                        string usrSID;
                        // The stop file is reopened for every file; if it cannot be read, the
                        // exception ends this folder's walk through the catch.
                        using (StreamReader reader = new StreamReader(filepath))
                        {
                            usrSID = reader.ReadLine();
                        }
                        // "2" ends the file loop only; the subfolder loop below still runs.
                        if (usrSID != string.Empty && string.Compare(usrSID, "2") == 0)
                        {
                            break;
                        }
                        else
                        {
                            strSql = foundFile.Name;//NOTE: contains the name rather than the path
                            strTempPath = string.Format(@"{0}{1}", szPortablePath, strSql);
                            // The user's ".ver" entry is never catalogued.
                            currentFPath = string.Format(@"{0}{1}{2}{3}{4}", szPortablePath, userName, ".", "ver", "");
                            //This is the path of the '.ver' file
                            if (string.Compare(currentFPath, strTempPath) != 0)
                            {
                                int extnindx;
                                // The extension is taken from the first '.', so "a.b.ibd" gives
                                // ".b.ibd" and is not excluded.
                                extnindx = strSql.IndexOf('.');
                                if (extnindx != -1)
                                {
                                    extensn = strSql.Substring(extnindx);
                                }
                                // Database files, checksum companions, ".ibvn" files and
                                // thumbnails are left out.
                                if (extensn.CompareTo(".ib") != 0 && extensn.CompareTo(".ibd") != 0 && extensn.CompareTo(".ibds") != 0 && extensn.CompareTo(".ibds_temp") != 0
                                    && extensn.IndexOf(".chk") == -1 && extensn.IndexOf(".ibvn") == -1 && (!IsThumbnailFile(strTempPath)))
                                {
                                    extnindx = strSql.IndexOf(".chk");
                                    if (extnindx != -1)
                                    {
                                        extn_name = strSql.Substring(extnindx);
                                    }
                                    // The modification time written is the last access time,
                                    // formatted yyyy/MM/dd HH:mm:ss.
                                    lst_modtime = foundFile.LastAccessTime.ToString(@"yyyy/MM/dd HH:mm:ss");
                                    if (extn_name == string.Empty)
                                    {
                                        // A file without a ".chk" part gets its access time,
                                        // formatted above, as its date.
                                        FillFileInfoToDB(PortableRoot, strTempPath, userName, stmtFileIns, stmtFileUp, stmtDirIns, stmtDirUp, lst_modtime);
                                    }
                                    else if (extn_name != string.Empty && string.Compare(extn_name, ".chk") == 0)
                                    {
                                        VERSION_NO = foundFile.LastWriteTime.ToString();
                                        FillFileInfoToDB(PortableRoot, strTempPath, userName, stmtFileIns, stmtFileUp, stmtDirIns, stmtDirUp, VERSION_NO);
                                    }
                                }
                            }
                        }
                        continue;
                    }
                }



                // Subfolders are walked after all files of this folder.
                foreach (DirectoryInfo foundDirs in direcStrings)
                {
                    // LDBNEW folders are never entered. The user's ".ver" folder, and LDBNEW and
                    // IBCOMMON at the portable root, are not catalogued.
                    if (string.Compare(foundDirs.Name, ".") != 0 &&
                         string.Compare(foundDirs.Name, "..") != 0 && string.Compare(foundDirs.Name, "LDBNEW") != 0)
                    {
                        strSql = foundDirs.Name;//NOTE: contains the name rather than the path
                        // Subfolder paths end in a backslash, so the recursion can append names
                        // directly.
                        strTempPath = szPortablePath + strSql + '\\';
                        currentFPath = szPortablePath + userName + "." + "ver" + "\\";
                        if ((string.Compare(strTempPath, currentFPath) != 0) && (string.Compare(strTempPath, PortableRoot + "LDBNEW") != 0) && (string.Compare(strTempPath, PortableRoot + "IBCOMMON") != 0))
                        {
                            string modTime = foundDirs.LastWriteTime.ToString("yyyy/MM/dd HH:mm:ss");
                            // Example: PortableRoot "E:\port\" and folder "E:\port\D\docs\" give
                            // "D\docs\", which ConvertToUnixPath turns into "/D/docs/".
                            string strPath = strTempPath.Substring(PortableRoot.Length);
                            strPath = ConvertToUnixPath(strPath);
                            // The folder row is written before recursing, so files below it find
                            // their DIRID.
                            InsertInToDatabase(strPath, modTime, 0, stmtDirIns, stmtDirUp, string.Empty, false, -1);
                            // The recursion passes the same statements and stop file; its return
                            // value is not checked, so a failure below does not stop this level.
                            EnumAndCreateDB(PortableRoot, userName, szDatabaseDirPath, strTempPath, szMainDBName, stmtFileIns, stmtDirIns, stmtDirUp, stmtFileUp, filepath);
                        }
                    }
                }
                return true;
            }
            catch (Exception exp)
            {
                WriteTrace("[Failed]Error in Enum_and_create_db. Reason: " + exp.Message);
                return false;
            }
        }
        //To Update thumbnails in master db
        private int BindThumbInfoToMainDB(SqliteQueryResult m_QueryObjRs, SqliteStatement stmtFileUp, string tempstring)
        {
            string name = string.Empty;
            string dirpath = string.Empty;
            string sDBValue = string.Empty;
            int lastIdxOf;
            try
            {
                sDBValue = tempstring;

                // Example: "'/D/pic.jpg'" gives name "'pic.jpg'" and folder "'/D/'".
                if (!sDBValue.Trim().EndsWith("/"))
                {
                    lastIdxOf = sDBValue.LastIndexOf('/');
                    if (lastIdxOf != -1)
                    {
                        name = "'" + sDBValue.Substring(lastIdxOf + 1);
                        dirpath = sDBValue.Substring(0, lastIdxOf + 1);
                        dirpath = dirpath + "'";
                    }
                }
                return BindThumbAttrToDB(name, dirpath, m_QueryObjRs, stmtFileUp);
            }
            catch
            {
                return 0;
            }
            finally
            {
                sDBValue = string.Empty;
                name = string.Empty;
                dirpath = string.Empty;
            }
        }

        /// <summary>
        /// THUMB comes from temp column 11.
        /// </summary>
        private int BindThumbAttrToDB(string name, string dirpath, SqliteQueryResult m_QueryObjRs, SqliteStatement stmtFileUp)
        {
            //Bind attributes for Thumb UPDATE
            stmtFileUp.Bind(1, m_QueryObjRs.GetFieldValue(11));
            stmtFileUp.Bind(2, name);
            stmtFileUp.Bind(3, dirpath);

            int nQueryStat = stmtFileUp.ExecuteDML();
            stmtFileUp.Reset();
            return nQueryStat;
        }

        /// <summary>
        /// Works in two modes. When dirpath is empty or "'/'", it writes a folder row through the
        /// folder statements. Otherwise it writes a file row through the file statements. "\\"
        /// stands for the root folder and is turned into "'/'".
        /// </summary>
        private int InsertInToDatabase(string name, string modtime, Int64 size, SqliteStatement insertStatement, SqliteStatement updateStatement, string dirpath, bool thumb, int versionNum)
        {
            long nBkStatus = 0;
            int nQueryStat = 0;
            if (string.IsNullOrEmpty(dirpath) || dirpath.Equals("'/'"))
            {
                // For the root, the row name is dirpath itself, because name then holds the file
                // name.
                if (dirpath.Equals("'/'"))
                {
                    insertStatement.Bind(1, dirpath);
                }
                else
                {
                    // Folder mode: e.g. "/D/docs/" is stored as "'/D/docs/'", with size 0.
                    insertStatement.Bind(1, "'" + name + "'");
                }
                insertStatement.Bind(2, modtime);
                insertStatement.Bind(3, 0);
                nQueryStat = insertStatement.ExecuteDML();
                insertStatement.Reset();
                // An existing row is updated instead. Both modes rely on the UNIQUE constraints
                // from CreateUserDB.
                if (nQueryStat == (int)IB_SQLITE.SQLITE_CONSTRAINT)
                {
                    updateStatement.Bind(1, modtime);
                    updateStatement.Bind(2, 0);
                    updateStatement.Bind(3, name);
                    nQueryStat = updateStatement.ExecuteDML();
                    updateStatement.Reset();
                }
            }
            else
            {
                if (dirpath.Equals("\\"))
                {
                    dirpath="'/'";
                }
                // File mode parameters: quoted folder for the DIRID sub-select, quoted name, date,
                // size, then versionNum in FILE_OR_FOLDER, which listings report as file_ver.
                insertStatement.Bind(1, dirpath);
                timevalue++;
                insertStatement.Bind(2, name);
                timevalue++;
                insertStatement.Bind(3, modtime);
                insertStatement.Bind(4, size);
                insertStatement.Bind(5, versionNum);
                insertStatement.Bind(6, "NA");
                insertStatement.Bind(7, "NA");
                // BACKUP_STATUS is 1, CHECKSUM 0 and THUMB comes from thumb.
                insertStatement.Bind(8, 1);
                //For Default Backup Set
                insertStatement.Bind(9, "Default BackupSet");
                insertStatement.Bind(10, nBkStatus);
                insertStatement.Bind(11, thumb == true ? 1 : 0);

                nQueryStat = insertStatement.ExecuteDML();
                insertStatement.Reset();
                if (nQueryStat == (int)IB_SQLITE.SQLITE_CONSTRAINT)
                {
                    // The update uses the nine-parameter layout from InitialiseStmtHandles and
                    // sets THUMB to 0.
                    updateStatement.Bind(1, modtime);
                    updateStatement.Bind(2, size);
                    updateStatement.Bind(3, "NA");
                    updateStatement.Bind(4, "NA");
                    updateStatement.Bind(5, 1);
                    updateStatement.Bind(6, "Default BackupSet");
                    updateStatement.Bind(7, 0);
                    updateStatement.Bind(8, name);
                    updateStatement.Bind(9, dirpath);
                    nQueryStat = updateStatement.ExecuteDML();
                    updateStatement.Reset();
                }
            }
            return nQueryStat;
        }

        /// <summary>
        /// Adds one file from the portable backup folder to the new catalogue. The size comes from
        /// the "_.chk" companion header when that file exists, and otherwise from a trailer at the
        /// end of the file. The version comes from a marker at a fixed header offset; without the
        /// marker it is 1. Returns 1 once the file is handled and 0 when it is skipped.
        /// </summary>
        private int FillFileInfoToDB(string PortableRoot, string local_fname, string usrname, SqliteStatement stmtFileIns, SqliteStatement stmtFileUp, SqliteStatement stmtDirIns, SqliteStatement stmtDirUp, string ftLastWriteTime)
        {
            string src_str = string.Empty;
            string localchksum_file = string.Empty;
            int rettype = 0;
            int ret_idx = -1;
            FileStream localfp_chk = null;
            FileStream localfp_enc = null;
            Int64 entry_size = -1;
            Int64 totalsize = 0;
            Int64 nVerNo = 0;
            long lFilesize = 0;
            int Val = -1;

            string curr_dest = string.Empty;
            string usrkey = string.Empty;
            string insfilename = string.Empty;

            try
            {
                // A missing file is skipped with 0.
                if (!new FileInfo(local_fname).Exists)
                {
                    return 0;
                }

                // The companion is the file name plus "_.chk".
                localchksum_file = string.Format(@"{0}{1}", local_fname, "_.chk");
                if (System.IO.File.Exists(localchksum_file))
                {
                    localfp_chk = new FileStream(localchksum_file, FileMode.Open, FileAccess.Read);
                }

                if (System.IO.File.Exists(local_fname))
                {
                    localfp_enc = new FileStream(local_fname, FileMode.Open, FileAccess.Read);
                }
                // Without a companion, the size is read from a trailer in the data file itself.
                if (localfp_chk == null)
                {
                    //Finally check localfp_enc
                    localfp_enc = new FileStream(local_fname, FileMode.Open, FileAccess.Read);
                    if (localfp_enc == null)
                    {
                        return 0;
                    }

                    //When .chk is not available check actual file for the header
                    if (localfp_enc == null)
                    {
                        return 0;
                    }
                    // The trailer is the last 29 bytes: the 9-character marker, 10 size digits and
                    // 10 more. Example: a 1000-byte file is read from offset 971, and a file
                    // shorter than 29 bytes is skipped.
                    lFilesize = localfp_enc.Length - ("IB_SMALL:".Length + 20);
                    if (lFilesize < 0)
                    {
                        return 0;
                    }
                    ret_idx = ("IB_SMALL:".Length + 10) + 10;
                    var bytearry = new byte[ret_idx];
                    if (localfp_enc.Seek(lFilesize, SeekOrigin.Begin) == lFilesize && localfp_enc.Read(bytearry, 0, ret_idx) > 0)
                    {
                        // Encoding.Default decodes the trailer bytes.
                        string strSize = System.Text.Encoding.Default.GetString(bytearry);

                        if (strSize.Contains("IB_SMALL:"))
                        {
                            // The 10 characters after the marker must be digits; otherwise the
                            // parse throws and the catch skips the file.
                            long.Parse(strSize.Substring("IB_SMALL:".Length, 10));
                            entry_size = Convert.ToInt64(strSize.Substring("IB_SMALL:".Length, 10));
                        }
                    }
                    // A file without a readable size marker is skipped.
                    if (entry_size < 0)
                    {
                        return 0;
                    }
                    // The version marker sits after the header and a fixed block. For a
                    // 5-character user name: 7 + 5 + 20 + 20 + 3 = 55, plus 32 * 5 + 8 = 168,
                    // gives offset 223, and 9 bytes are read.
                    lFilesize = "IB_HEAD".Length + usrname.Length + 20 + 20 + 3;
                    lFilesize = lFilesize + (32 * 5) + 8;
                    ret_idx = ":IBVER".Length + 3;
                    bytearry = new byte[ret_idx];

                    if (localfp_enc.Seek(lFilesize, SeekOrigin.Begin) == lFilesize && localfp_enc.Read(bytearry, 0, ret_idx) == ret_idx)
                    {
                        string strTmpver = Encoding.UTF8.GetString(bytearry);
                        if (!strTmpver.Contains(":IBVER"))
                        {
                            nVerNo = 1;
                        }
                        else
                        {
                            // The 3 characters after the marker are parsed, e.g. "012" gives 12; a
                            // read shorter than 9 bytes leaves nVerNo at 0.
                            nVerNo = long.Parse(strTmpver.Substring(":IBVER".Length));
                        }
                    }
                    rettype = 1;
                }
                else
                {
                    Val = 0;
                    // With a companion, its first header bytes are read: 55 for a 5-character user
                    // name.
                    ret_idx = "IB_HEAD".Length + usrname.Length + 20 + 20 + 3;
                    var bytearry = new byte[ret_idx];
                    if (localfp_chk != null && localfp_chk.Read(bytearry, 0, ret_idx) == ret_idx)
                    {
                        src_str = Encoding.UTF8.GetString(bytearry);
                        // Tokens are split on ':'. Token 2 is the file size and token 3 the size
                        // check value.
                        if (src_str.Contains("IB_HEAD") && GetHeaderDetailsForPortable(src_str, usrkey, ref entry_size, ref totalsize))
                        {
                            Val = 1;
                        }
                    }
                    if (Val == 0)
                    {
                        return 0;
                    }
                    rettype = 1;
                    lFilesize = "IB_HEAD".Length + usrname.Length + 20 + 20 + 3;
                    lFilesize = lFilesize + (32 * 5) + 8;
                    ret_idx = ":IBVER".Length + 3;
                    bytearry = new byte[ret_idx];

                    // The version still comes from the data file, at the same offset as above.
                    if (localfp_enc.Seek(lFilesize, SeekOrigin.Begin) == lFilesize && localfp_enc.Read(bytearry, 0, ret_idx) == ret_idx)
                    {
                        string strTmpver = Encoding.UTF8.GetString(bytearry);
                        if (!strTmpver.Contains(":IBVER"))
                        {
                            nVerNo = 1;
                        }
                        else
                        {
                            nVerNo = long.Parse(strTmpver.Substring(":IBVER".Length));
                        }
                    }
                    rettype = 1;
                }

                if (rettype == 1)
                {
                    bool is_thumb = false;
                    // Only image files are checked for thumbnail companions.
                    if (IsImageFile(local_fname))
                    {
                        is_thumb = IsThumbExists(local_fname);
                    }

                    // The path is made relative to the portable root, keeping its leading
                    // separator. It is then split into the quoted file name and the quoted folder
                    // path. Example: "\\D\\docs\\a.txt" becomes "/D/docs/a.txt", giving "'a.txt'"
                    // and "'/D/docs/'".
                    string temp_path = local_fname.Substring(PortableRoot.Length - 1);
                    string currDest = ConvertToUnixPath(temp_path);
                    if (!currDest.Trim().EndsWith("/"))
                    {
                        int lastIdxOf = currDest.LastIndexOf('/');
                        if (lastIdxOf != -1)
                        {
                            insfilename = "'" + currDest.Substring(lastIdxOf + 1) + "'";
                            curr_dest = currDest.Substring(0, lastIdxOf);
                            curr_dest = "'" + curr_dest + "/'";
                        }
                    }

                    /* Handle items directly in the root folder */
                    if (curr_dest.Equals("'/'"))
                    {
                        // A root item first writes the root folder row "'/'" through the folder
                        // statements; "\" then makes InsertInToDatabase use "'/'" as the folder in
                        // file mode.
                        InsertInToDatabase(insfilename, ftLastWriteTime, entry_size, stmtDirIns, stmtDirUp, curr_dest, is_thumb, Convert.ToInt32(nVerNo));
                        curr_dest = "\\";
                    }
                    InsertInToDatabase(insfilename, ftLastWriteTime, entry_size, stmtFileIns, stmtFileUp, curr_dest, is_thumb, Convert.ToInt32(nVerNo));
                }

                if (localfp_enc != null)
                {
                    localfp_enc.Close();
                    localfp_enc = null;
                }

                if (localfp_chk != null)
                {
                    localfp_chk.Close();
                    localfp_chk = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (localfp_enc != null)
                {
                    localfp_enc.Close();
                    localfp_enc.Dispose();
                    localfp_enc = null;
                }

                if (localfp_chk != null)
                {
                    localfp_chk.Close();
                    localfp_chk.Dispose();
                    localfp_chk = null;
                }
            }
            // Any exception, including a bad size or version field, is swallowed, and the value of
            // rettype reached so far is returned.
            return rettype;
        }

        /// <summary>
        /// Splits the header on ':' and parses tokens 2 and 3, e.g. "IB_HEAD:u:1024:2048" gives
        /// 1024 and 2048. Fewer than four tokens or non-numeric values throw to the caller;
        /// otherwise it returns true.
        /// </summary>
        public bool GetHeaderDetailsForPortable(string headerLine, string written_username, ref long filesize, ref long size_chk)
        {
            string[] tokens = headerLine.Split(new char[] { ':' });
            written_username = tokens[1];
            string fileSizeText = tokens[2];
            string checkSizeText = tokens[3];

            filesize = long.Parse(fileSizeText);
            size_chk = Convert.ToInt64(checkSizeText);
            return true;
        }

        /// <summary>
        /// True when the name ends exactly in one of the four thumbnail suffixes.
        /// </summary>
        private bool IsThumbnailFile(string fname)
        {
            string extnsn = string.Empty;
            // Example: "a.jpg_THSML" gives "_THSML" from its index, six characters long, so it
            // matches; "a_THSMLx" is seven long and does not. The first occurrence of each suffix
            // is used.
            int extnindx = fname.IndexOf("_THINT");
            if (extnindx != -1)
            {
                extnsn = fname.Substring(extnindx);
            }
            if (extnsn != "" && (extnsn.Length == "_THINT".Length))
            {
                return true;
            }

            extnindx = fname.IndexOf("_THSML");
            if (extnindx != -1)
            {
                extnsn = fname.Substring(extnindx);
            }
            if (extnsn != "" && (extnsn.Length == "_THSML".Length))
            {
                return true;
            }

            extnindx = fname.IndexOf("_THTIN");
            if (extnindx != -1)
            {
                extnsn = fname.Substring(extnindx);
            }
            if (extnsn != "" && (extnsn.Length == "_THTIN".Length))
            {
                return true;
            }

            extnindx = fname.IndexOf("_THVID");
            if (extnindx != -1)
            {
                extnsn = fname.Substring(extnindx);
            }
            if (extnsn != "" && (extnsn.Length == "_THVID".Length))
            {
                return true;
            }

            return false;
        }

        private bool IsImageFile(string fname)
        {
            string extnsn = string.Empty;
            // The extension is whatever follows the last '.', compared without regard to case; a
            // name with no '.' is not an image.
            var extnindx = fname.LastIndexOf('.');
            if (extnindx != -1)
            {
                extnsn = fname.Substring(extnindx + 1);
            }
            if (extnsn != string.Empty)
            {
                if (string.Compare(extnsn, "wmf", true) == 0 ||
                     string.Compare(extnsn, "emf", true) == 0 ||
                     string.Compare(extnsn, "jfif", true) == 0 ||
                     string.Compare(extnsn, "jpe", true) == 0 ||
                     string.Compare(extnsn, "jpeg", true) == 0 ||
                     string.Compare(extnsn, "png", true) == 0 ||
                     string.Compare(extnsn, "jpg", true) == 0 ||
                     string.Compare(extnsn, "bmp", true) == 0 ||
                     string.Compare(extnsn, "dib", true) == 0 ||
                     string.Compare(extnsn, "rle", true) == 0 ||
                     string.Compare(extnsn, "tif", true) == 0 ||
                     string.Compare(extnsn, "tiff", true) == 0 ||
                     string.Compare(extnsn, "gif", true) == 0)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// True when any one of the four thumbnail companions exists next to the file.
        /// </summary>
        public bool IsThumbExists(string fname)
        {
            string thumbname = string.Empty;
            FileInfo fileattr;

            // The suffix is appended to the full name, e.g. "a.jpg" is checked as "a.jpg_THINT".
            thumbname = string.Format(@"{0}{1}", fname, "_THINT");
            fileattr = new FileInfo(thumbname);
            if (fileattr.Exists)
            {
                return true;
            }
            thumbname = string.Format(@"{0}{1}", fname, "_THSML");
            fileattr = new FileInfo(thumbname);
            if (fileattr.Exists)
            {
                return true;
            }
            thumbname = string.Format(@"{0}{1}", fname, "_THTIN");
            fileattr = new FileInfo(thumbname);
            if (fileattr.Exists)
            {
                return true;
            }
            thumbname = string.Format(@"{0}{1}", fname, "_THVID");
            fileattr = new FileInfo(thumbname);
            if (fileattr.Exists)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Appends a line stamped day/month/year to TraceLdb.txt: under IBCOMMON when strAppPath
        /// exists, otherwise directly after strAppPath. Always returns 1, and failures are ignored.
        /// </summary>
        private int WriteTrace(string traceMessage)
        {
            string traceStr = string.Empty;
            string locPath = string.Empty;
            string cmdTrace = string.Empty;
            try
            {
                // The stamp is day, month and year, then hours, minutes and seconds, each padded
                // to two digits; the year keeps all four.
                traceStr = string.Format("[{0:D2}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2}] ", DateTime.Now.Day,
                DateTime.Now.Month, DateTime.Now.Year, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                traceStr = string.Format("{0} {1} \n", traceStr, traceMessage);
                locPath = strAppPath;
                // A strAppPath ending in a backslash that exists as a folder puts the trace in its
                // IBCOMMON subfolder; otherwise the file name is appended directly.
                if (locPath.Trim().EndsWith("\\"))
                {
                    if (Directory.Exists(strAppPath))
                    {
                        cmdTrace = string.Format(@"{0}IBCOMMON\TraceLdb.txt", strAppPath);
                    }
                    else
                    {
                        cmdTrace = string.Format(@"{0}TraceLdb.txt", strAppPath);
                    }
                }
                else
                {
                    if (File.Exists(strAppPath))
                    {
                        cmdTrace = string.Format(@"{0}IBCOMMON\TraceLdb.txt", strAppPath);
                    }
                    else
                    {
                        cmdTrace = string.Format(@"{0}TraceLdb.txt", strAppPath);
                    }
                }
                // The size check runs before each write, so the file starts over once it passes
                // 200 KiB.
                GetFileSize_LDB(cmdTrace);
                // Opens in append mode with UTF-8 and closes after one line.
                var sw = new StreamWriter(cmdTrace, true, System.Text.Encoding.UTF8);
                sw.WriteLine(traceStr);
                sw.Close();
                return 1;
            }
            catch (Exception)
            {
                // Failures are swallowed, so logging does not break the caller.
                return 1;
            }
            finally
            {
                traceStr = string.Empty;
                locPath = string.Empty;
                cmdTrace = string.Empty;
            }
        }
        #endregion

        #region Structure
        /// <summary>
        /// Opens one temp database, merges it, and returns the close result, or -1 when the merge
        /// failed. An existing but empty FILE_TABLE_TEMP returns 0 without touching the master.
        /// </summary>
        public int MergeTempDBandMasterDB(string tempDBPath, string userName, string masterDBPath, string mainDBName, int isCDPActive)
        {
            string logInfo = string.Empty;
            CSSqliteDatabase m_DBWrapper=null;
            m_DBWrapper = new CSSqliteDatabase();

            try
            {
                // Static, so this result is visible to other instances.
                nResultMergeMstrDB = m_DBWrapper.OpenDataBase(tempDBPath);
                m_DBWrapper.ExecuteDML("pragma cache_size = 1;");

                // Checked before the open result: an existing table with no records returns 0,
                // which lets CleanupDataBase delete the empty journal.
                if (m_DBWrapper.TableExists("FILE_TABLE_TEMP", LOOKUP_TYPE.LOOKUP_TABLE) != 0 &&
                    m_DBWrapper.TableExists("FILE_TABLE_TEMP", LOOKUP_TYPE.LOOKUP_RECORD) == -1)
                {
                    m_DBWrapper.CloseDataBase();
                    return 0;
                }

                if (nResultMergeMstrDB != 0)
                {
                    logInfo = string.Format("[ERROR] Unable to open mdb: error string: {0}", m_DBWrapper.LastError);
                    WriteTrace(logInfo);
                    return nResultMergeMstrDB;
                }

                // The open journal connection is handed to the worker, which opens the master
                // itself.
                bool merged = UpdateMasterDataBaseWorker(masterDBPath, mainDBName, isCDPActive, m_DBWrapper);
                nResultMergeMstrDB = m_DBWrapper.CloseDataBase();
                Thread.Sleep(MAX_SLEEP_CNT);
                // 0 from a merge and a clean close lets CleanupDataBase delete the journal; -1 or
                // a nonzero close keeps it for the next run.
                return merged ? nResultMergeMstrDB : -1;
            }
            catch (Exception exp)
            {
                // On an exception the journal is closed and that close result is returned.
                mQueryObj.FinalizeStmt();
                nResultMergeMstrDB = m_DBWrapper.CloseDataBase();
                WriteTrace("[Failed]Error in MergeTempDBandMasterDB. Reason: " + exp.Message);
                return nResultMergeMstrDB;
            }
            finally
            {
                logInfo = string.Empty;
                m_DBWrapper = null;
            }
        }

        /// <summary>
        /// Rebuilds the catalogue from the portable folder into "&lt;name&gt;_temp" and then moves
        /// it over the main database file. Until then the existing catalogue stays in place. A
        /// leftover _temp file is deleted first; if that fails, nothing is rebuilt.
        /// </summary>
        public bool ReCreateDataBase(string userName, string databaseDirPath, string portableAppPath, 
                                      string mainDBName, string filePath, ref int errorCode)
        {
            string strSql = string.Empty;
            string strSql1 = string.Empty;
            string strSql2 = string.Empty;
            string logInfo = string.Empty;

            SqliteStatement stmtFileIns = null;
            SqliteStatement stmtFileUp = null;
            SqliteStatement stmtDirIns = null;
            SqliteStatement stmtDirUp = null;

            CSSqliteDatabase m_AppDBWrapper = null;

            try
            {
                WriteTrace("[Info] Recreate operation started ");

                m_AppDBWrapper = new CSSqliteDatabase();

                // No separator is added between databaseDirPath and mainDBName.
                strSql1 = string.Format(@"{0}{1}", databaseDirPath, mainDBName);
                strSql2 = strSql1;
                // Example: "C:/db/user.ibds" is rebuilt as "C:/db/user.ibds_temp", an extension
                // that EnumAndCreateDB leaves out of the catalogue.
                strSql = string.Format(@"{0}_temp", strSql1);

                if (new FileInfo(strSql).Exists)
                {
                    try
                    {
                        File.Delete(strSql);
                    }
                    catch
                    {
                        logInfo = string.Format(@"[ERROR] Unable to delete old db : {0}", strSql);
                        WriteTrace(logInfo);
                        return false;
                    }
                }

                if (m_AppDBWrapper.OpenDataBase(strSql) != 0)
                {
                    logInfo = string.Format(@"[ERROR] Unable to open mdb during recreate: error string: {0}",
                                             m_AppDBWrapper.LastError);
                    WriteTrace(logInfo);
                    try
                    {
                        File.Delete(strSql);
                    }
                    catch
                    {
                    }
                    return false;
                }

                if (m_AppDBWrapper.TableExists("ibfolder", LOOKUP_TYPE.LOOKUP_TABLE) == 0)
                {
                    if (!CreateUserDB(strSql, m_AppDBWrapper))
                    {
                        logInfo = string.Format(@"[ERROR] Unable to open mdb: error string: {0}", mDBWrapper.LastError);
                        WriteTrace(logInfo);
                        m_AppDBWrapper.CloseDataBase();
                        try
                        {
                            File.Delete(strSql);
                        }
                        catch
                        {
                        }
                        return false;
                    }
                }

                // The four statements are compiled on the new file before the transaction begins.
                InitialiseStmtHandles(ref stmtFileIns, ref stmtDirIns, m_AppDBWrapper, ref stmtDirUp, ref stmtFileUp);
                // The whole walk runs in one exclusive transaction, committed after the statements
                // are finalised.
                m_AppDBWrapper.ExecuteDML("begin exclusive transaction;");
                // The walk starts with portableAppPath as both root and current folder; its return
                // value is not checked.
                EnumAndCreateDB(portableAppPath, userName, databaseDirPath, portableAppPath, mainDBName, stmtFileIns, stmtDirIns, stmtDirUp,
                                 stmtFileUp, filePath);
                // Statements are finalized before the commit and the close.
                stmtFileIns.FinalizeStatement();
                stmtDirIns.FinalizeStatement();
                stmtDirUp.FinalizeStatement();
                stmtFileUp.FinalizeStatement();
                m_AppDBWrapper.ExecuteDML("commit transaction;");
                m_AppDBWrapper.CloseDataBase();

                // With an old catalogue present, it is deleted and the new file moved into its
                // place.
                if (new FileInfo(strSql2).Exists)
                {
                    try
                    {
                        try
                        {
                            // The old file must be gone before File.Move, which fails when the
                            // target exists.
                            File.Delete(strSql2);
                        }
                        catch
                        {
                        }

                        if (!File.Exists(strSql2))
                        {
                            File.Move(strSql, strSql2);
                        }
                        else
                        {
                            // Raised when the old file is still present, so the new file stays
                            // under its _temp name.
                            throw new IOException("Unable to delete old db : " + strSql2);
                        }
                    }
                    catch (Exception exp)
                    {
                        try
                        {
                            WriteTrace("[Error] Recreate operation failed " + exp.Message);
                            errorCode = 1;
                        }
                        catch (Exception exp1)
                        {
                            WriteTrace("[Error] Recreate operation failed. Reason: " + exp1.Message);
                            errorCode = 1;
                        }
                        return false;
                    }
                    // This path leaves errorCode as the caller passed it and writes no completion
                    // line.
                    return true;
                }
                else
                {
                    // With no old catalogue, the new file is simply moved into place.
                    try
                    {
                        File.Move(strSql, strSql2);
                        WriteTrace("[Info] Recreate operation completed ");
                        errorCode = (int)IB_SQLITE.NO_ERROR;
                    }
                    catch (Exception exp)
                    {
                        WriteTrace("[Error] Recreate operation failed " + exp.Message);
                        errorCode = 1;
                    }
                }
                // Also reached after a failed move, which only sets errorCode to 1.
                return true;
            }
            catch (Exception exp)
            {
                errorCode = 1;
                WriteTrace("[Failed]Error in ReCreateDataBase. Reason: " + exp.Message);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Tells whether the part of folder s1 that is not shared with the previous folder s2
        /// contains the pattern, ignoring case. Both values are in stored quoted form. Example: s1
        /// "'/d/a/x/'", s2 "'/d/a/'" and pattern "x" give the remainder "x/", so the result is
        /// true. Any exception gives false.
        /// </summary>
        public bool ScanSubfolderName(string s1, string s2, string pattern)
        {
            int len_s1 = 0;
            int len_s2 = 0;
            int k = 0;
            string str_s1 = string.Empty;
            string str_s2 = string.Empty;
            string str_pattern = string.Empty;

            try
            {
                str_s1 = s1.ToLowerInvariant();
                str_s2 = s2.ToLowerInvariant();
                str_pattern = pattern.ToLowerInvariant();

                // Strips the outer quotes: "'/d/a/x/'" becomes "/d/a/x/".
                str_s1 = str_s1.Substring(1, str_s1.Length - 2);

                // For the first folder of a search s2 is empty, the prefix test below matches at
                // length 0, and the whole of s1 is searched.
                if (str_s2.Length > 0)
                {
                    str_s2 = str_s2.Substring(1, str_s2.Length - 2);
                }

                len_s1 = str_s1.Length;
                len_s2 = str_s2.Length;

                if (len_s1 > len_s2)
                {
                    if (str_s2.CompareTo(str_s1.Substring(0, len_s2)) == 0)
                    {
                        return (str_s1.Substring(len_s2, len_s1 - len_s2).Contains(str_pattern));
                    }
                    // s2 is not a prefix of s1, so the search for the shared prefix starts at half
                    // of s2's length.
                    len_s2 /= 2;
                }
                else
                {
                    len_s2 = len_s1;
                }

                // Binary search for the length of the prefix that s1 and s2 share.
                k = 0;
                // Example: s1 "/d/a/y/" and s2 "/d/b/" try lengths 2, 4 and 3 and find the shared
                // prefix "/d/", so k ends at 3.
                while ((len_s1 - k) > 1)
                {
                    if ((str_s1.Substring(0, len_s2)).CompareTo(str_s2.Substring(0, len_s2)) == 0)
                    {
                        k = len_s2;
                    }
                    else
                    {
                        len_s1 = len_s2;
                    }
                    len_s2 = ((k + len_s1) / 2) > str_s2.Length ? str_s2.Length : ((k + len_s1) / 2);
                }
                // Steps back one character, so the remainder starts at the '/' that ends the
                // shared part; in the example it is "/a/y/", which contains "y", giving true.
                len_s2--;
                if (!str_s1.Substring(len_s2, str_s1.Length - len_s2).Contains(str_pattern))
                {
                    str_s1 = str_s1.Substring(len_s2, len_s1 - len_s2);

                    return ((str_s1.CompareTo(str_s2.Substring(len_s2, str_s2.Length - len_s2)) != 0) && (str_s1.Contains(str_pattern)));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes search matches as XML "&lt;item&gt;" lines to outputPath. When directoryList is
        /// 1, folders come first, paged by OFFSET from rowIndex. Files follow, using the rest of
        /// the sizeLimit budget, by ibfile.rowid greater than rowIndex, so the ref_id values let a
        /// caller resume. Example pattern: "*.doc" becomes "%.doc%".
        /// </summary>
        public bool ProcessSearchResults(string sAppPath, string relativePath, string searchPattern, string rowIndex, string sTermFile, string outputPath, string sizeLimit, int directoryList, ref int errorCode)
        {
            string query = string.Empty;
            string finalFolderPath = string.Empty;
            string finalFilePath = string.Empty;
            string strItemList = string.Empty;
            string tmpstr2 = string.Empty;
            string tmpStrSize = string.Empty;
            string tmpStrTime = string.Empty;
            string tmpStrSrcname = string.Empty;
            string tmpStrFileName = string.Empty;
            string strCount = string.Empty;
            string tmpFolderName = string.Empty;
            string strpattern = searchPattern;
            // These parses run before the try block, so a sizeLimit or rowIndex that is not a
            // whole number throws to the caller.
            string strlimit = int.Parse(sizeLimit).ToString();
            int idircnt = 0;
            long offcnt = 0;
            // ioffcnt is the item budget for the whole call, shared by folders and files.
            int ioffcnt = int.Parse(sizeLimit);
            int transflag = 0;
            int currentOffSet = int.Parse(rowIndex);
            int fileVerNum = 0;
            StreamWriter sw = null;

            try
            {
                errorCode = 1;
                strpattern = strpattern.Replace('*', '%');
                strpattern = strpattern.Replace('?', '_');
                // An empty pattern throws here and ends in the catch, which returns true.
                if (strpattern[0] != '%')
                {
                    strpattern = "%" + strpattern;
                }

                if (strpattern[strpattern.Length - 1] != '%')
                {
                    strpattern = strpattern + "%";
                }
                // Search ignores case; the usual case-sensitive LIKE is restored after both
                // passes.
                mDBWrapper.ExecuteDML("PRAGMA case_sensitive_like =0;");

                if (directoryList == 1)
                {
                    // Pages of strlimit folders are read from OFFSET currentOffSet until the
                    // budget is spent or a page comes back empty.
                    while (offcnt < ioffcnt)
                    {
                        // Example: relativePath "/D/" and pattern "%doc%" give LIKE "'/D/%doc%",
                        // which matches the pattern anywhere in a folder path below "/D/".
                        query = "SELECT NAME,FILE_SIZE,FILE_LMD,rowid FROM ibfolder where NAME LIKE \"'" + EscapeSqlText(relativePath) + EscapeSqlText(strpattern) + "\" ORDER BY NAME LIMIT " + strlimit + " OFFSET " + currentOffSet.ToString();
                        mDBWrapper.ExecuteDML("begin exclusive transaction;");
                        mQueryObj = mDBWrapper.ExecuteQuery(query);
                        mDBWrapper.ExecuteDML("commit transaction;");

                        // The offset moves on by a full page even when rows were skipped.
                        currentOffSet = currentOffSet + ioffcnt;
                        WriteTrace(query);

                        if (mQueryObj.EOF())
                        {
                            mQueryObj.FinalizeStmt();
                            break;
                        }

                        // The output is opened for append, so earlier content is kept.
                        sw = new StreamWriter(outputPath, true, System.Text.Encoding.UTF8);
                        while (!mQueryObj.EOF() && offcnt < ioffcnt)
                        {
                            //Check for the cancel operation so that the search is terminated immediately.
                            if ((offcnt % 100) == 0)
                            {
                                // Every 100 listed folders the stop file is read; a '3' ends the
                                // folder pass and uses up the budget, which also skips the file
                                // pass.
                                if (verifyForLDBOperCancel(sAppPath, '3', sTermFile))
                                {
                                    offcnt = ioffcnt;
                                    break;
                                }
                            }
                            // transflag is set by any row read, including rows skipped below.
                            transflag = 1;
                            tmpStrSrcname = mQueryObj.GetFieldValue(0);
                            tmpStrSize = mQueryObj.GetFieldValue(1);
                            tmpStrTime = mQueryObj.GetFieldValue(2);
                            strCount = mQueryObj.GetFieldValue(3);

                            if (idircnt < int.Parse(mQueryObj.GetFieldValue(3)))
                            {
                                idircnt = int.Parse(mQueryObj.GetFieldValue(3));
                            }

                            // A folder is only listed when the part that differs from the previous
                            // listed folder contains the pattern. This stops every subfolder of a
                            // match from being listed again.
                            if (transflag != 0 && searchPattern.CompareTo("*") != 0 && !ScanSubfolderName(tmpStrSrcname, tmpFolderName, searchPattern))
                            {
                                mQueryObj.NextRow();
                                continue;
                            }

                            tmpFolderName = tmpStrSrcname;
                            offcnt++;
                            // Strips the quotes for the output.
                            tmpstr2 = tmpStrSrcname.Substring(1, tmpStrSrcname.Length - 2);
                            ReplaceItemsForXML(tmpstr2, out finalFolderPath);
                            // ref_id carries the folder's rowid.
                            strItemList = "<item restype=\"D\" size=\"" + tmpStrSize + "\" mod_time=\"" + tmpStrTime + "\" ref_id=\"" + strCount + "\" fname=\"" + finalFolderPath + "\"/>\n";
                            if (sw != null)
                            {
                                sw.WriteLine(strItemList);
                            }
                            mQueryObj.NextRow();
                        }
                        mQueryObj.FinalizeStmt();
                        sw.Close();
                        continue;
                    }
                }

                // Example: sizeLimit 100 with 30 folders listed leaves 70 files.
                ioffcnt -= (int)offcnt;
                // From here idircnt is the last file rowid seen, starting at rowIndex, the rowid
                // to resume after.
                idircnt = int.Parse(rowIndex);
                while (ioffcnt > 0)
                {
                    // Files whose name matches the pattern in any folder under relativePath,
                    // marked rows left out, in rowid order after idircnt.
                    query = "SELECT ibfolder.NAME, ibfile.NAME, ibfile.FILE_SIZE, ibfile.FILE_LMD, ibfile.rowid, ibfile.FILE_OR_FOLDER FROM ibfolder INNER JOIN " + "ibfile on ibfile.DIRID = ibfolder.DIRID where " + "(ibfile.NAME LIKE \"" + EscapeSqlText(strpattern) + "\" AND ibfolder.DIRID IN (select DIRID from ibfolder  WHERE NAME LIKE \"'" + EscapeSqlText(relativePath) + "%\")) AND ibfile.FILE_LMD <> '0000/00/00 00:00:00' AND ibfile.rowid >" +
                                             idircnt + " ORDER BY ibfile.rowid LIMIT " + strlimit;
                    mDBWrapper.ExecuteDML("begin exclusive transaction;");
                    mQueryObj = mDBWrapper.ExecuteQuery(query);
                    mDBWrapper.ExecuteDML("commit transaction;");
                    WriteTrace(query);
                    if (mQueryObj.EOF())
                    {
                        mQueryObj.FinalizeStmt();
                        break;
                    }

                    sw = new StreamWriter(outputPath, true, System.Text.Encoding.UTF8);
                    while (!mQueryObj.EOF() && ioffcnt > 0)
                    {
                        //Check for the cancel operation so that the search is terminated immediately.
                        if ((ioffcnt-- % 100) == 0)
                        {
                            if (verifyForLDBOperCancel(sAppPath, '3', sTermFile))
                            {
                                ioffcnt = 0;
                                break;
                            }
                        }

                        transflag = 1;
                        tmpStrSrcname = mQueryObj.GetFieldValue(0);
                        // Entries under backup_restore_logs_do_not_delete are never listed.
                        if (tmpStrSrcname.Contains("backup_restore_logs_do_not_delete"))
                        {
                            mQueryObj.NextRow();
                            continue;
                        }
                        tmpStrFileName = mQueryObj.GetFieldValue(1);//filename
                        tmpStrSize = mQueryObj.GetFieldValue(2);//filesize
                        tmpStrTime = mQueryObj.GetFieldValue(3);//modified time
                        strCount = mQueryObj.GetFieldValue(4);//rowid
                        fileVerNum = int.Parse(mQueryObj.GetFieldValue(5));//fileversion
                        // idircnt rises to the largest rowid seen, so the next page starts after
                        // it.
                        if (idircnt < int.Parse(mQueryObj.GetFieldValue(4)))
                        {
                            idircnt = int.Parse(mQueryObj.GetFieldValue(4));
                        }

                        if (idircnt < int.Parse(strCount))
                        {
                            idircnt = int.Parse(strCount);
                        }

                        // Joins the folder and the file and removes the quotes and the leading
                        // '/'. Example: "'/D/'" and "'a.txt'" give "D/a.txt".
                        tmpstr2 = tmpStrSrcname.Substring(1, tmpStrSrcname.Length - 2) + tmpStrFileName.Substring(1, tmpStrFileName.Length - 2);
                        tmpFolderName = tmpstr2.Substring(1, tmpstr2.Length - 1);
                        ReplaceItemsForXML(tmpFolderName, out finalFilePath);
                        // file_ver comes from FILE_OR_FOLDER.
                        strItemList = "<item restype=\"F\" size=\"" + tmpStrSize + "\" mod_time=\"" + tmpStrTime + "\" ref_id=\"" + strCount + "\" fname=\"" + finalFilePath + "\" file_ver=\"" + fileVerNum + "\"/>\n";

                        sw.WriteLine(strItemList);
                        mQueryObj.NextRow();
                    }
                    mQueryObj.FinalizeStmt();
                    sw.Close();
                    continue;
                }
                // Restores case-sensitive LIKE for the other queries on this connection.
                mDBWrapper.ExecuteDML("PRAGMA case_sensitive_like =1;");
                // Returns true when nothing was read and false when rows were read; the catch also
                // returns true.
                if (transflag == 0)
                {
                    WriteTrace("[Info]In ProcessSearchResults no result found");
                    mQueryObj.FinalizeStmt();
                    return true;
                }
                return false;
            }
            catch (Exception exp)
            {
                WriteTrace("[Failed]Error in ProcessSearchResults. Reason: " + exp.Message);
                mQueryObj.FinalizeStmt();
                return true;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        #region Findfile
        /// <summary>
        /// Looks up one file by its full path. Example: "/D/docs/a.txt" is matched as folder
        /// "'/D/docs/'" and name "'a.txt'". A path whose only '/' is the first character is
        /// rejected.
        /// </summary>
        public bool Findfile(string FileName, ref string itemPath, ref string sSize, ref string lastModifiedDate, ref string syncDate)
        {
            string query = string.Empty;
            string dirFile = string.Empty;
            int lastIdxOf = -1;

            SqliteQueryResult foundQueryObj = null;
            try
            {
                lastIdxOf = FileName.LastIndexOf('/');
                // A name with no '/' is rejected as well.
                if (lastIdxOf > 0)
                {
                    dirFile = "'" + FileName.Substring(0, lastIdxOf + 1) + "'";
                    FileName = "'" + FileName.Substring(lastIdxOf + 1) + "'";
                    // Both names are matched with '=', so the full name, case included, must match
                    // exactly.
                    query = "SELECT ibfolder.NAME, ibfile.NAME, ibfile.FILE_SIZE, ibfile.FILE_LMD, " + "ibfile.SYNC_DATE FROM ibfolder INNER JOIN ibfile on ibfile.DIRID = " + "ibfolder.DIRID where (ibfile.NAME = \"" + EscapeSqlText(FileName) + "\" AND " + "ibfolder.DIRID IN (select DIRID from ibfolder  WHERE NAME = \"" + EscapeSqlText(dirFile) + "\")) " + "AND ibfile.FILE_LMD <> '0000/00/00 00:00:00';";
                    mDBWrapper.ExecuteDML("begin exclusive transaction;");
                    foundQueryObj = mDBWrapper.ExecuteQuery(query);
                    mDBWrapper.ExecuteDML("commit transaction;");
                    if (foundQueryObj.EOF())
                    {
                        return false;
                    }

                    // Example: "'/D/docs/'" and "'a.txt'" give "/D/docs/a.txt" once the outer
                    // quotes are removed.
                    itemPath = foundQueryObj.GetFieldValue(0).Remove(foundQueryObj.GetFieldValue(0).Length - 1) + foundQueryObj.GetFieldValue(1).Remove(0, 1);
                    itemPath = itemPath.Remove(itemPath.Length - 1).Remove(0, 1);
                    sSize = foundQueryObj.GetFieldValue(2);
                    lastModifiedDate = foundQueryObj.GetFieldValue(3);
                    syncDate = foundQueryObj.GetFieldValue(4);
                }
                else
                {
                    WriteTrace("Incorrect File Name: " + FileName);
                    return false;
                }

                return true;
            }
            catch (Exception exp)
            {
                WriteTrace("Error in Findfile. Reason: " + exp.Message);
                return false;
            }
            finally
            {
                if (foundQueryObj != null)
                {
                    foundQueryObj.FinalizeStmt();
                }
            }
        }
        #endregion

        /// <summary>
        /// True when the first character of sFilePath+sTermFile equals CompareStatusVal. A missing
        /// file means false.
        /// </summary>
        public bool verifyForLDBOperCancel(string sFilePath, char CompareStatusVal, string sTermFile)
        {
            var fopenflag = false;
            StreamReader sr = null;
            try
            {
                // No separator is added between sFilePath and sTermFile.
                sr = new StreamReader(sFilePath + sTermFile);
                // Only the first character is read; an empty file gives -1, which as ushort is
                // 65535 and matches no status character.
                var bStatusVal = (ushort)sr.Read();
                sr.Close();
                if (bStatusVal == CompareStatusVal)
                {
                    fopenflag = true;
                }
                return fopenflag;
            }
            catch (Exception exp)
            {
                WriteTrace("[Info] Error in verifyForLDBOperCancel: " + exp.Message);
                return fopenflag;
            }
            finally
            {
                // file close is handled in the end to make sure, file gets closed in any case
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }


        #region Helper Memebers
        //Converts a Windows path to Unix path including UNC path.
        private string ConvertToUnixPath(string sFilePath)
        {
            //'\' is replaced with /
            //":" is replaced with "/"
            //"//" is replaced with "/"
            try
            {
                // A UNC path keeps its leading double backslash and only the rest turns to '/',
                // e.g. "\\srv\share\a" becomes "\\srv/share/a".
                if (sFilePath.StartsWith(@"\\"))
                {
                    sFilePath = sFilePath.Substring(2);
                    sFilePath = sFilePath.Replace('\\', '/');
                    sFilePath = @"\\" + sFilePath;
                }
                else
                {
                    // Example: "C:\docs\a.txt" becomes "C/\docs\a.txt", then "C//docs/a.txt", then
                    // "C/docs/a.txt", and finally "/C/docs/a.txt".
                    sFilePath = sFilePath.Replace(':', '/');
                    sFilePath = sFilePath.Replace('\\', '/');
                    sFilePath = sFilePath.Replace("//", "/");
                    sFilePath = sFilePath.Replace("////", "/");
                    sFilePath = sFilePath.Replace(@"\\", "/");
                    if (!sFilePath.StartsWith("/"))
                    {
                        sFilePath = "/" + sFilePath;
                    }
                }
                return sFilePath;
            }
            catch
            {
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Raised once at the end of each Migrate call that reads at least one row, with the
        /// updated offset.
        /// </summary>
        public event MigrationProgressHandler MigrationProgressChanged;

        public delegate void MigrationProgressHandler(int progress);
        /// <summary>
        /// Copies one page of at most 5000 FILE_TABLE rows per query into ibfolder and ibfile,
        /// committing after each page. offset moves on by one per row, so a later call resumes
        /// where this one stopped. StopMigration ends the run after the current row. A missing
        /// FILE_TABLE returns true.
        /// </summary>
        public bool Migrate(string oldDBPath,  string CompName, ref int offset)
        {
            CSSqliteDatabase m_ldbDBWrapper = null;
            SqliteStatement stmtDirIns = null;
            SqliteStatement stmtFileIns = null;
            SqliteQueryResult result = null;
            bool bBeginTransaction = false;
            /*
             * Paths that don't start with '/' are prefixed with CompName/
            */
            string query = string.Empty;
            string selQuery = string.Empty;
            string DirPath = string.Empty;
            string prevDirPath = string.Empty;
            string queryDir = string.Empty;
            string FileName = string.Empty;
            string queryFile = string.Empty;
            int LastIndx = -1;

            try
            {
                m_ldbDBWrapper = new CSSqliteDatabase();
                // The old database opens on its own connection; inserts go to mDBWrapper, which
                // must be open on the new master.
                m_ldbDBWrapper.OpenDataBase(oldDBPath);

                /*
                 * Table FILE_TABLE is the table which holds the records to migrate in the old DB
                 */
                if (m_ldbDBWrapper.TableExists("FILE_TABLE", LOOKUP_TYPE.LOOKUP_TABLE) == 0)
                {
                    m_ldbDBWrapper.CloseDataBase();
                    return true;
                }

                // Pages of 5000 rows ordered by FILEPATH, starting at offset.
                selQuery = "SELECT * from FILE_TABLE ORDER BY FILEPATH LIMIT 5000 OFFSET ";
                query = selQuery + offset + ";";
                result = m_ldbDBWrapper.ExecuteQuery(query);
                // An empty page returns true without touching the master or raising the event.
                if (result.EOF())
                {
                    return true;
                }

                mDBWrapper.ExecuteDML("begin exclusive transaction");
                while (!result.EOF())
                {
                    // offset counts every row read, so it is the resume point even when the run
                    // stops early.
                    offset++;
                    if (!bBeginTransaction)
                    {
                        /*
                         * Statements to insert in to ibfile and ibfolder tables
                         */
                        queryDir = "INSERT INTO ibfolder (NAME, FILE_LMD, FILE_SIZE) VALUES(?,?,?)";
                        stmtDirIns = mDBWrapper.CompileStatement(queryDir);
                        queryFile = "INSERT INTO ibfile (DIRID, NAME, FILE_LMD, FILE_SIZE, FILE_OR_FOLDER, BKSET_LMD, SYNC_DATE, BACKUP_STATUS, BKSET_NAME, CHECKSUM,THUMB) " +
                                    "VALUES((select DIRID from ibfolder where NAME = ?),?,?,?,?,?,?,?,?,?,?)";
                        stmtFileIns = mDBWrapper.CompileStatement(queryFile);

                        bBeginTransaction = true;
                    }
                    
                    // Column 0 is the old FILEPATH.
                    FileName = result.GetFieldValue(0);
                    // Relative paths are placed under CompName.
                    if (!FileName.StartsWith("/"))
                    {
                        FileName = CompName + "/" + FileName;
                    }

                    // Normalises the path: a drive's ":\" and every backslash become '/'.
                    FileName = FileName.Replace("''''", "'");
                    FileName = FileName.Replace("\\\\", "/");
                    FileName = FileName.Replace(":\\", "/");
                    FileName = FileName.Replace('\\', '/');

                    /*
                     * Spliting the Path and File name
                     * DirPath is stored in ibfolder table, FileName in ibfile with refID to DirPath
                     * eg: /D/folder1/folder2/files/test.doc
                     * DirPath contains /D/folder1/folder2/files and FileName contains test.doc
                    */
                    LastIndx = FileName.LastIndexOf("/");
                    // Example: "/D/docs/a.txt" gives DirPath "/D/docs/", trimmed to "D/docs/", and
                    // FileName "'a.txt'".
                    if (LastIndx >= 0)
                    {
                        DirPath = FileName.Substring(0, LastIndx + 1);
                    }

                    DirPath = DirPath.TrimStart(new char[] { '\'' });
                    DirPath = DirPath.TrimStart(new char[] { '/' });
                    DirPath = DirPath.TrimEnd(new char[] { '\'' });
                    FileName = "'" + FileName.Substring(LastIndx + 1);

                    if (!FileName.EndsWith("'"))
                    {
                        FileName = FileName + "'";
                    }

                    /*
                     * Since most of the files are in create sequence, the same folder is not inserted again and again
                     */
                    if (!DirPath.Equals(prevDirPath))
                    {
                        prevDirPath = DirPath;
                        // Adds a row for each level of the folder.
                        InsertIntoFolderTable(result, DirPath, stmtDirIns);
                    }

                    /*
                     * Insert record in ibfile table 
                     */
                    DirPath = "'/" + DirPath + "'";
                    // The file row uses the quoted folder, e.g. "'/D/docs/'", for its DIRID
                    // lookup.
                    InsertIntoFileTable(result, FileName, DirPath, stmtFileIns);

                    result.NextRow();
                    // At the end of a page, or when stopped, the transaction is committed.
                    if (result.EOF() == true || StopMigration == true)
                    {
                        result.FinalizeStmt();
                        mDBWrapper.ExecuteDML("commit transaction");
                        if (StopMigration != true)
                        {
                            // The next page is read from the advanced offset.
                            result = m_ldbDBWrapper.ExecuteQuery(selQuery + offset + ";");
                        }
                        else
                        {
                            stmtFileIns.Reset();
                            stmtDirIns.Reset();
                            break;
                        }

                        Thread.Sleep(2);
                    }

                }

                if (result != null)
                {
                    result.FinalizeStmt();
                }

                if (stmtFileIns != null)
                {
                    stmtFileIns.FinalizeStatement();
                }

                if (stmtDirIns != null)
                {
                    stmtDirIns.FinalizeStatement();
                }

                m_ldbDBWrapper.CloseDataBase();
                // The progress event reports the offset reached.
                if (MigrationProgressChanged != null)
                {
                    MigrationProgressChanged(offset);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        //Insert the record into ibfile table
        private bool InsertIntoFileTable(SqliteQueryResult queryResult, string FilePath, string DirPath, SqliteStatement insertStatement)
        {
            bool thumb = false;

            try
            {
                // Parameters follow the ibfile insert: quoted folder for DIRID, quoted name, then
                // FILE_LMD and FILE_SIZE from the old columns 1 and 2.
                insertStatement.Bind(1, DirPath);
                insertStatement.Bind(2, FilePath);
                insertStatement.Bind(3, queryResult.GetFieldValue(1));
                insertStatement.Bind(4, queryResult.GetFieldValue(2));
                insertStatement.Bind(5, "1"); //file or folder
                insertStatement.Bind(6, "NA"); //backup last mod date
                insertStatement.Bind(7, "NA"); //sync date
                insertStatement.Bind(8, 1); //BACKUP STATUS
                insertStatement.Bind(9, "Default BackupSet");  //BKSET_NAME
                insertStatement.Bind(10, "0"); // CHECKSUM
                insertStatement.Bind(11, thumb == true ? 1 : 0); //Thumb
                // There is no update fallback here; a row that already exists fails the constraint
                // and keeps its old values.
                insertStatement.ExecuteDML();
                insertStatement.Reset();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        //Insert the record into ibfolder table
        private bool InsertIntoFolderTable(SqliteQueryResult queryResult, string DirPath, SqliteStatement insertStatement)
        {
            string[] tmpDirArr = null;

            try
            {
                // Example: "D/docs/" splits into "D", "docs" and ""; the empty piece is skipped.
                tmpDirArr = DirPath.Split(new char[] { '/' });
                if (tmpDirArr != null)
                {
                    /*
                    * Every level of the folder path gets its own row
                    */
                    DirPath = "'/";
                    foreach (string part in tmpDirArr)
                    {                        
                        if (!string.IsNullOrEmpty(part))
                        {
                            // Each level drops the closing quote, adds the next name and closes
                            // again: "'/" gives "'/D/'" and then "'/D/docs/'".
                            DirPath = DirPath.TrimEnd(new char[] { '\'' });
                            DirPath = DirPath + part + "/'";
                            insertStatement.Bind(1, DirPath);
                            // Every level gets the date and size from the current row; a level
                            // that already exists fails the NAME constraint and keeps its row.
                            insertStatement.Bind(2, queryResult.GetFieldValue(1));
                            insertStatement.Bind(3, queryResult.GetFieldValue(2));
                            insertStatement.ExecuteDML();
                            insertStatement.Reset();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
