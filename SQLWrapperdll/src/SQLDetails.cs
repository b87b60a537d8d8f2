/*
 * Chooses and runs SQL Server backups and restores, one database at a time, while an external
 * helper process does the database work. A scheduled run starts in SQLDBbackup. GetDBdetails
 * records the server's backup history in the root Sqlbackup.ini, and checkstatus compares that
 * history with the set's own Sqldb.ini to pick a full or a continuing backup. DoFullBackup,
 * DoDIffBackup or DoINCBackup then writes SQLcmd.txt, runs the helper, judges the outcome from its
 * output and error files, and folds the results into the zip through zipfile and WriteDBdetails.
 * Restoredatabase works the other way: it inspects the zip and Sqldb.ini, then drives one helper
 * step per file and finishes with recovery. All methods share sApploc, nchkcancel, nrestore and
 * the single SQLcmd.txt under IBCOMMON, so an entry point must call getlocalapp first, and two
 * runs that share that folder must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data.Sql;
using System.Data;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Runtime.InteropServices;
using Ionic.Zip;
namespace SQLWrapperdll
{

    /// <summary>
    /// Drives SQL Server backup and restore by writing a parameter file and running the helper
    /// program next to this assembly. State is kept in two INI files: Sqlbackup.ini in the backup
    /// root, and Sqldb.ini in each server\database folder. The backup set itself is a zip named
    /// &lt;database&gt;.linc.
    /// </summary>
    public class SQLDetails
    {
        /// <summary>
        /// The Win32 INI writer. Passing an empty value stores an empty string; it does not delete
        /// the key.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        /// <summary>
        /// The Win32 INI reader. Callers pass a 1020-character buffer, so longer values come back
        /// cut short. A missing key returns the default, which is always "" here.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal,int size, string filePath);
        /// <summary>
        /// Holds the folder for traces and helper files. It stays "" until a public entry point
        /// calls getlocalapp, so any trace written before that goes to "\IBCOMMON\SQLtrace.txt"
        /// relative to the current drive.
        /// </summary>
        private string sApploc = "";
        /// <summary>
        /// Set when a running helper is killed because a cancel was asked for. The backup methods
        /// read it to decide whether a finished run counts.
        /// </summary>
        private bool nchkcancel;
        /// <summary>
        /// Set for the whole of a restore so that Checkforcancel never reports a cancel and
        /// restores are never killed part way.
        /// </summary>
        private bool nrestore;


        /// <summary>
        /// Records the recovery model and the latest full, differential and log backup times for
        /// every database on the server under "&lt;server&gt;-&gt;&lt;db&gt;" in
        /// &lt;backuppath&gt;Sqlbackup.ini. The backuppath must already end in a separator, because
        /// "Sqlbackup.ini" is appended directly. Returns true only if at least one row was read.
        /// </summary>
        public bool GetDBdetails(string servername, string username, string password, string backuppath)
        {
            // Starts false, and only a row that reaches the INI writes sets it true. The outer
            // catch forces it back to false, so an exception after some sections were written
            // still reports failure, even though those sections stay in Sqlbackup.ini.
            bool bsuccess = false;
            try
            {
               string conn = "";
                // Credentials are put in the string only when both username and password are
                // non-empty. Otherwise Integrated Security=SSPI is used.
                if (username.Length >= 1 && password.Length >= 1)
                {
                    // SQL Server authentication is used here. For example, user "sa" with any
                    // non-empty password takes this branch. A user with an empty password falls to
                    // Windows authentication below, and the user name is then ignored.
                    conn = string.Format("server={0};uid={1};pwd={2}", servername, username, password);
                    // Only the user name goes into the trace. The password does not go into
                    // SQLtrace.txt.
                    writetrace("Connection string with username  " + username, sApploc ); 
                }
                else
                {
                    // With Integrated Security=SSPI, the connection uses the Windows account the
                    // process runs under. That account needs rights to read master.sys.databases
                    // and msdb.dbo.backupset.
                    conn = string.Format("server={0};Integrated Security=SSPI", servername);
                    writetrace("Connection string without user  ", sApploc); 
                }

                // The LEFT OUTER JOIN keeps databases that have no backupset rows. PIVOT turns the
                // backup type codes D (full), I (differential) and L (log) into three columns
                // holding MAX(backup_finish_date), giving one row per database name, state and
                // recovery model. The readers below depend on column positions: 0 name, 1 recovery
                // model, 2 state, 3 full, 4 differential, 5 log. A database that was never backed
                // up gets NULL in columns 3 to 5.
                string sqlcmd = "SELECT  name ,\r\n" +
            "            recovery_model_desc ,\r\n" +
            "            state_desc ,\r\n" +
            "            D AS 'Last Full Backup' ,\r\n" +
            "            I AS 'Last Differential Backup' ,\r\n" +
            "            L AS 'Last log Backup'\r\n" +
            "    FROM    ( SELECT    db.name ,\r\n" +
            "                        db.state_desc ,\r\n" +
            "                        db.recovery_model_desc ,\r\n" +
            "                        type ,\r\n" +
            "                        backup_finish_date\r\n" +
            "              FROM      master.sys.databases db\r\n" +
            "                        LEFT OUTER JOIN msdb.dbo.backupset a ON a.database_name = db.name\r\n" +
            "            ) AS Sourcetable \r\n" +
            "        PIVOT \r\n" +
            "            ( MAX(backup_finish_date) FOR type IN ( D, I, L ) ) AS MostRecentBackup";

                // Open throws for an unreachable server or a refused login. That exception skips
                // every INI write and lands in the outer catch, which records the connection
                // failure instead.
                using (SqlConnection cnn = new SqlConnection(conn))
                {

                    cnn.Open();
                    
                    using (SqlCommand cmd = new SqlCommand(sqlcmd, cnn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            string sFulltime = "";
                            string sDiffTime = "";
                            string sLogTime = "";
                            string name = "";
                            string recoverymodel = "";
                            
                            
                            // One pass covers every database on the server, system and offline
                            // ones included, because the query has no WHERE clause. Each row
                            // becomes one INI section.
                            while (rdr.Read())
                            {
                                // Reset on every row so that a NULL column is stored as "" and
                                // does not carry over the previous database's value.
                                sFulltime = "";
                                sDiffTime = "";
                                sLogTime = "";
                                recoverymodel = "";
                                
                                try
                                {
                                    // Column 0 is sys.databases.name. It becomes the second half
                                    // of the section name, for example "SRV->Sales".
                                    name = rdr.GetString(0);

                                }
                                catch (Exception)
                                {

                                }
                                try
                                {
                                    // Column 1 is recovery_model_desc, which SQL Server reports as
                                    // FULL, BULK_LOGGED or SIMPLE. checkstatus compares it exactly
                                    // with the copy in Sqldb.ini, and separately lower-cases it to
                                    // test for simple.
                                    recoverymodel = rdr.GetString(1);
                                }
                                catch (Exception)
                                {

                                }
                                
                                // Column 3 is the D pivot column, the newest full backup. The time
                                // becomes text in the current culture's format. checkstatus
                                // compares these strings with the ones WriteDBdetails stored, so
                                // both must be produced under the same culture, or every
                                // comparison fails and forces a full backup.
                                try
                                {
                                    // A NULL SqlDateTime throws on .Value. The catch leaves the
                                    // time empty, which is how "never backed up" is recorded.
                                    sFulltime = rdr.GetSqlDateTime(3).Value.ToString(); 
                                }
                                catch (Exception)
                                {
                                    
                                  
                                }
                                try
                                {
                                    sDiffTime = rdr.GetSqlDateTime(4).Value.ToString(); 
                                }
                                catch (Exception)
                                {
                                    
                                   
                                }
                                try
                                {
                                    // Column 5 is the L pivot column, the newest log backup finish
                                    // time. Log backups taken by any tool appear here, not only
                                    // those taken through this class.
                                    sLogTime = rdr.GetSqlDateTime(5).Value.ToString(); 
                                }
                                catch (Exception)
                                {
                                    
                                    
                                }

                                
                                 // Each row overwrites its section, so the INI always reflects the
                                 // last server query. checkstatus later compares these values
                                 // against the copy kept in Sqldb.ini.
                                 WritePrivateProfileString(servername + "->" + name, "Recovery Model", recoverymodel, backuppath + "Sqlbackup.ini");

                                // The key names and the "<server>-><db>" section format must match
                                // what WriteDBdetails writes into Sqldb.ini and what checkstatus
                                // and getdbstatus read back, because checkstatus compares the two
                                // files key by key. Renaming a key in one place breaks that
                                // comparison, and every run then becomes a full backup.
                                WritePrivateProfileString(servername + "->" + name, "Log Backup Time", sLogTime, backuppath + "Sqlbackup.ini");
                                WritePrivateProfileString(servername + "->" + name, "Diff Backup Time", sDiffTime, backuppath + "Sqlbackup.ini");
                                WritePrivateProfileString(servername + "->" + name, "Full Backup Time", sFulltime, backuppath + "Sqlbackup.ini");
                                // Set once per row, so one written row is enough for success, even
                                // when later rows lose values to the swallowed exceptions above.
                                bsuccess = true;
                             
                            }
                  
                        }
                    }

                    cnn.Close();
                }
            }
            catch (Exception ex)
            {
                bsuccess = false;
                // On failure the path is built with an extra separator, and the flag goes under
                // the bare server name section, not under any database.
                WritePrivateProfileString(servername , "Connection", "failure", backuppath + "\\Sqlbackup.ini");
                // The full exception text, including the SQL error message, goes to the trace,
                // because the INI records only the word failure.
                writetrace("Error in GetDBdetails" + ex.ToString(), sApploc);
            }
            return bsuccess;
        }

        /// <summary>
        /// Returns the names of databases whose recovery model is SIMPLE. It returns an empty list
        /// on any connection or query error.
        /// </summary>
        public List<string> Getsimplerecoverymodel(string servername, string username, string password)
        {
            // The trace goes to the IBCOMMON folder under sApploc. Nothing in this method calls
            // getlocalapp, so the caller decides where it lands.
            writetrace("Enetered Getsimplerecoverymodel " , sApploc); 
            // Names already added stay in the list if reading fails part way. After a mid-read
            // error, the caller therefore gets a partial list rather than an empty one.
            List<string> dblist = new List<string>();
            try
            {
                string conn = "";
                // Same credential rule as GetDBdetails: SQL Server authentication needs both a
                // user name and a password that are non-empty.
                if (username.Length >= 1 && password.Length >= 1)
                {
                    conn = string.Format("server={0};uid={1};pwd={2}", servername, username, password);
                    writetrace("Connection string with username  " + username, sApploc); 
                }
                else
                {
                    conn = string.Format("server={0};Integrated Security=SSPI", servername);
                    writetrace("Connection string without user  ", sApploc); 
                }

                // The same pivot query as GetDBdetails. Only columns 0 and 1 are read here, so the
                // backup-time columns are computed and then ignored.
                string sqlcmd = "SELECT  name ,\r\n" +
            "            recovery_model_desc ,\r\n" +
            "            state_desc ,\r\n" +
            "            D AS 'Last Full Backup' ,\r\n" +
            "            I AS 'Last Differential Backup' ,\r\n" +
            "            L AS 'Last log Backup'\r\n" +
            "    FROM    ( SELECT    db.name ,\r\n" +
            "                        db.state_desc ,\r\n" +
            "                        db.recovery_model_desc ,\r\n" +
            "                        type ,\r\n" +
            "                        backup_finish_date\r\n" +
            "              FROM      master.sys.databases db\r\n" +
            "                        LEFT OUTER JOIN msdb.dbo.backupset a ON a.database_name = db.name\r\n" +
            "            ) AS Sourcetable \r\n" +
            "        PIVOT \r\n" +
            "            ( MAX(backup_finish_date) FOR type IN ( D, I, L ) ) AS MostRecentBackup";

                using (SqlConnection cnn = new SqlConnection(conn))
                {

                    cnn.Open();

                    using (SqlCommand cmd = new SqlCommand(sqlcmd, cnn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {

                            string name = "";


                            // Every database row is tested, system databases included, because the
                            // query has no filter.
                            while (rdr.Read())
                            {
                                try
                                {
                                    // If the name read fails, the previous row's name stays in the
                                    // variable and could be added for this row.
                                    name = rdr.GetString(0);

                                }
                                catch (Exception)
                                {

                                }
                                // A NULL recovery model makes GetString throw. The empty catch
                                // then skips the row without adding it.
                                try
                                {
                                    // The comparison is case-insensitive, so "SIMPLE" from
                                    // sys.databases matches.
                                    if (rdr.GetString(1).ToString().ToLower() == "simple")
                                    {
                                        dblist.Add(name);
                                    }

                                }
                                catch (Exception)
                                {

                                }

                            }

                        }
                    }

                    cnn.Close();
                }
            }
            catch (Exception ex)
            {
                writetrace("Error in retriveing recovery model database" + ex.ToString(), sApploc);
            }
            // Returned even after an error. Callers can tell a server with no SIMPLE databases
            // from a failed connection only through the trace.
            return dblist;
        }


        /// <summary>
        /// Writes one database's server-side backup times into its own Sqldb.ini. It also records
        /// the schedule type and increases the backup Count. Returns true only when the database's
        /// row was found and written.
        /// </summary>
        public bool WriteDBdetails(string servername,string database,string username, string password, string backuppath, string schduletype)
        {
            // A database that was dropped or renamed since the backup has no row, so the loop ends
            // without writing. The callers then treat the run as failed: DoFullBackup sets the
            // LastBkp flag and DoDIffBackup returns early.
            bool bsuccess = false;
            try
            {
                string conn = "";
                if (username.Length >= 1 && password.Length >= 1)
                {
                    conn = string.Format("server={0};uid={1};pwd={2}", servername, username, password);
                    writetrace("Connection string with username  " + username, sApploc); 
                }
                else
                {
                    conn = string.Format("server={0};Integrated Security=SSPI", servername);
                    writetrace("Connection string without user  ", sApploc); 
                }

                // The whole server list is fetched and filtered in the loop by an exact,
                // case-sensitive name match, so "sales" does not find a database named "Sales".
                string sqlcmd = "SELECT  name ,\r\n" +
            "            recovery_model_desc ,\r\n" +
            "            state_desc ,\r\n" +
            "            D AS 'Last Full Backup' ,\r\n" +
            "            I AS 'Last Differential Backup' ,\r\n" +
            "            L AS 'Last log Backup'\r\n" +
            "    FROM    ( SELECT    db.name ,\r\n" +
            "                        db.state_desc ,\r\n" +
            "                        db.recovery_model_desc ,\r\n" +
            "                        type ,\r\n" +
            "                        backup_finish_date\r\n" +
            "              FROM      master.sys.databases db\r\n" +
            "                        LEFT OUTER JOIN msdb.dbo.backupset a ON a.database_name = db.name\r\n" +
            "            ) AS Sourcetable \r\n" +
            "        PIVOT \r\n" +
            "            ( MAX(backup_finish_date) FOR type IN ( D, I, L ) ) AS MostRecentBackup";

                using (SqlConnection cnn = new SqlConnection(conn))
                {

                    cnn.Open();
                    
                    using (SqlCommand cmd = new SqlCommand(sqlcmd, cnn))
                    {
                        using (SqlDataReader rdr = cmd.ExecuteReader())
                        {
                            // These are assigned only for the matching row, which leaves the loop
                            // through break. A NULL column therefore keeps its empty starting
                            // value and is stored as "", as in GetDBdetails.
                            string sFulltime = "";
                            string sDiffTime = "";
                            string sLogTime = "";
                            string name = "";
                            string recoverymodel = "";
                            
                            while (rdr.Read())
                            {
                                try
                                {
                                    name = rdr.GetString(0);
                                    // Skips to the next row until the requested database is found.
                                    // The break below means only that one row is handled.
                                    if (name != database)
                                        continue;
                                }
                                catch (Exception)
                                {
                               
                                }
                                try
                                {
                                    recoverymodel = rdr.GetString(1);
                                }
                                catch (Exception)
                                {
                                    
                                } 
                                
                                // The three times use the same columns and the same ToString
                                // formatting as GetDBdetails. If no backup happened in between,
                                // checkstatus later finds identical strings in both files.
                                try
                                {
                                    sFulltime = rdr.GetSqlDateTime(3).Value.ToString();
                                }
                                catch (Exception)
                                {
                                    

                                }
                                try
                                {
                                    sDiffTime = rdr.GetSqlDateTime(4).Value.ToString();
                                }
                                catch (Exception)
                                {
                                    
                                   
                                }
                                try
                                {
                                    sLogTime = rdr.GetSqlDateTime(5).Value.ToString();
                                }
                                catch (Exception)
                                {
                        
                                }


                                // Count is recomputed from the stored value below, so this
                                // starting 1 survives only when the file has no Count.
                                int ncount=1;

                                // 1020 characters is plenty for a Count value. The same buffer
                                // size is used for every INI read in this class.
                                StringBuilder temp = new StringBuilder(1020);
                                string dirpath = "";
                                // A named instance "HOST\INST" is stored in a folder named "HOST
                                // INST", since the backslash would otherwise add a directory
                                // level.
                                if (servername.Contains("\\"))
                                {
                                    dirpath = servername.Replace("\\", " ");

                                }
                                else
                                {
                                    dirpath = servername;
                                }

                                // backuppath here is the backup root without a trailing separator.
                                // For example, root "D:\bk", server "SRV\INST" and database
                                // "Sales" give "D:\bk\SRV INST\Sales\Sqldb.ini". getdbstatus,
                                // checkstatus and the backup methods each build this path on their
                                // own, so the layout must change everywhere at once.
                                string dbiniPath = backuppath + "\\" + dirpath + "\\" + name + "\\Sqldb.ini";
                                if (!File.Exists(dbiniPath))
                                    ncount = 1;
                                // Count is the number of backups in the current set. The first
                                // write to a new or empty Sqldb.ini stores 1, and each later call
                                // adds 1. For example, a stored 3 becomes 4. A value that is not a
                                // number throws, and the outer catch then returns false.
                                GetPrivateProfileString("Backup", "Count", "", temp, 1020, dbiniPath);
                                if (temp.ToString() != "")
                                {
                                    ncount = Convert.ToInt32(temp.ToString());
                                    // With the limit of 15 in checkstatus, a set holds one full
                                    // backup and at most 14 later ones. For example, Count is 15
                                    // after the fourteenth later backup, and the run after that
                                    // starts a new set.
                                    ncount++;
                                }
                                else
                                { 
                                    ncount = 1;
                                }


                                // Written under the same "<server>-><db>" section name that
                                // GetDBdetails uses in Sqlbackup.ini, with the raw server name and
                                // any backslash kept. getdbstatus can therefore read both files
                                // with one section name.
                                WritePrivateProfileString(servername + "->" + name, "Recovery Model", recoverymodel, dbiniPath);
                                WritePrivateProfileString(servername + "->" + name, "Log Backup Time", sLogTime, dbiniPath);
                                WritePrivateProfileString(servername + "->" + name, "Diff Backup Time", sDiffTime, dbiniPath);
                                WritePrivateProfileString(servername + "->" + name, "Full Backup Time", sFulltime, dbiniPath);
                                // BackupType is what checkstatus and checkforrestorediff compare
                                // against, to tell whether the set was built from diff or inc
                                // backups.
                                WritePrivateProfileString("Backup", "BackupType", schduletype , dbiniPath);

                                // Count goes in the "Backup" section, not the database section.
                                // DoINCBackup, checkstatus and Restoredatabase look for it there.
                                WritePrivateProfileString("Backup", "Count", ncount.ToString(), dbiniPath);


                                bsuccess = true;
                                // Only the first matching row is handled. The query gives one row
                                // per database, so nothing is lost by stopping here.
                                break;
                                
                            }
                  
                        }
                    }

                    cnn.Close();
                }
            }
            catch (Exception ex)
            {
                bsuccess = false;
                writetrace("Error in WriteDBdetails " + ex.ToString(), sApploc);
            }
            return bsuccess;
        }

        public void backupdatabase(string servername, string username, string password, string database)
        {
        }

        /// <summary>
        /// Returns true when the first line of &lt;apploc&gt;\sch_term.txt is exactly "3". It
        /// always returns false during a restore, or when the file is missing or unreadable.
        /// </summary>
        public bool Checkforcancel()
        {
            
            // Stays empty when the file is absent, which makes the final comparison false.
            string svalue="";
            try
            {
                if (nrestore)
                {
                    return false;
                }
                // If sApploc is still "", this tests "\sch_term.txt" at the root of the current
                // drive. getlocalapp must have run for cancels to be seen.
                if (File.Exists(sApploc + "\\sch_term.txt"))
                {
                    using (StreamReader sr = new StreamReader(sApploc + "\\sch_term.txt"))
                    {
                        // Only the first line counts. For an empty file ReadLine returns null,
                        // which is not equal to "3", so no cancel is reported. "3 " with a
                        // trailing space is not a match either.
                        svalue = sr.ReadLine();
                        sr.Close();
                    }
                }
                if (svalue == "3")
                {
                    return true;
                }
                return false;

            }
            catch (Exception)
            {

            }
            // Reached only when reading the file throws, for example while another process has it
            // locked. No cancel is reported for this poll, and ExecuteShellforSQLExchange asks
            // again a second later.
            return false;
        }
        /// <summary>
        /// Reads the recovery model, the three backup times and the BackupType stored in the
        /// database's own Sqldb.ini. On error the ref arguments keep their incoming values.
        /// </summary>
        public void getdbstatus(string servername, string databasename, string backuppath, ref string recoverymodel, ref string fullbkptime, ref string diffbkptime, ref string logbkptime,ref string backuptype)
        {

            try
            {
                string dbiniPath = "";
                if (servername.Contains("\\"))
                {
                    string dirpath = servername.Replace("\\", " ");
                    // The folder uses the space form while the INI section keeps the backslash. A
                    // named instance "SRV\INST" is read from folder "SRV INST" but from section
                    // "SRV\INST->Sales".
                    dbiniPath = backuppath + "\\" + dirpath + "\\" + databasename + "\\Sqldb.ini";
                }
                else
                {
                    dbiniPath = backuppath + "\\" + servername + "\\" + databasename + "\\Sqldb.ini";

                }
                
                StringBuilder rmodel = new StringBuilder(1020);
                StringBuilder btimefull = new StringBuilder(1020);

                StringBuilder btimediff = new StringBuilder(1020);

                StringBuilder btimelog = new StringBuilder(1020);
                StringBuilder temp = new StringBuilder(1020);
                
                GetPrivateProfileString(servername + "->" + databasename, "Recovery Model", "", rmodel, 1020, dbiniPath);
                GetPrivateProfileString(servername + "->" + databasename, "Full Backup Time", "", btimefull, 1020, dbiniPath);
                GetPrivateProfileString(servername + "->" + databasename, "Diff Backup Time", "", btimediff, 1020, dbiniPath);
                
                GetPrivateProfileString(servername + "->" + databasename, "Log Backup Time", "", btimelog, 1020, dbiniPath);
                // BackupType sits in the "Backup" section written by WriteDBdetails. It holds the
                // schedule type given at backup time, such as "DIFF" or "INC", and checkstatus
                // compares it ignoring case.
                GetPrivateProfileString("Backup", "BackupType", "", temp, 1020, dbiniPath);
                // The ref arguments are assigned only after all five reads. A missing Sqldb.ini
                // does not throw: every read returns the default "", so all five outputs become
                // empty, and checkstatus reads that as no stored full backup time.
                recoverymodel = rmodel.ToString();
                
                fullbkptime = btimefull.ToString();
                diffbkptime = btimediff.ToString();
                logbkptime = btimelog.ToString();
                backuptype = temp.ToString();
            }
            catch (Exception ex)
            {
                writetrace("Error in getdbstaus " + ex.ToString(), sApploc);
            }

        }





        /// <summary>
        /// Only these four system database names are treated as system databases. The tempdb check
        /// is case-sensitive, unlike the other three.
        /// </summary>
        public bool checksystemdb(string database)
        {
            // For example, "Master" and "MSDB" count as system databases here, but "TempDB" does
            // not, because only tempdb is compared without lower-casing.
            if (database.ToLower() == "master" || database.ToLower() == "model" || database.ToLower() == "msdb" || database.ToString() == "tempdb")
            {
                return true;
            }
            return false;
        
        }
         /// <summary>
         /// Counts the .log entries in the zip and returns true only when there are exactly count-1
         /// of them. For example, a Count of 4 must hold _1 to _3 logs, since the first backup in
         /// the set is the full dmp.
         /// </summary>
         public bool checkincrementalfile(int count,string zipfilepath)
         {
             int filecount=0;
             writetrace ("unzipping the folder for chcking incremental file count" +count.ToString(),sApploc ); 
            try
             {
                 // A missing zip gets one short wait before reading. If it is still absent,
                 // ZipFile.Read throws and the method returns false.
                 if (!File.Exists(zipfilepath))
                     Thread.Sleep(100);
                 // The archive is only opened here. Nothing is extracted; entries are just counted
                 // by name.
                 using (ZipFile zip = ZipFile.Read(zipfilepath))
                 {
                     writetrace ("unzipping the folder for chcking incremental file " + zipfilepath, sApploc); 

                     foreach (ZipEntry e in zip)
                     {

                         try
                         {
                             // Every entry ending in .log counts, in any letter case and in any
                             // folder of the zip, so ".LOG" counts too. Sqldb.ini and the .dmp
                             // entries are ignored.
                             if (e.FileName.ToString().ToLower().EndsWith(".log"))
                             {
                                 writetrace("unzipping the folder for chcking incremental file filename " + e.FileName, sApploc); 
                                 filecount++;
                             }

                         }
                         catch (Exception ex)
                         {
                             writetrace("error in checkincrementalfile in reading" + ex.ToString(), sApploc); 
                         }
                     }
                 }
                 // For example, a Count of 2 expects exactly one log, "[db]_1.log". Having more
                 // logs than expected fails the check just as having fewer does.
                 int tcount = count - 1;
                 if (filecount == tcount)
                 {
                     writetrace("checkincrementalfile in reading returned true ", sApploc); 
                     return true;
                 }
                 writetrace("checkincrementalfile in reading returned false ", sApploc); 

                 return false;
             }
             catch (Exception ex)
             {
                 writetrace("error in checkincrementalfile" + ex.ToString(), sApploc); 
             }
             // Any exception, such as a zip that cannot be read, ends here with false, which
             // checkstatus turns into a full backup.
             return false;
         
         }
        /// <summary>
        /// Check if any change in the set up from last backup
        /// </summary>
        /// <param name="servername"></param>
        /// <param name="databasename"></param>
        /// <param name="backuppath"></param>
        /// <returns></returns>
        public string checkstatus(string servername, string databasename, string backuppath,string bkptype,ref string recoverymodel)
        {

            try
            {

                // Buffers for the server-side values from Sqlbackup.ini. The stored copies from
                // Sqldb.ini come back as strings through getdbstatus below.
                StringBuilder rmodel = new StringBuilder(1020);
                StringBuilder btimefull = new StringBuilder(1020);

                StringBuilder btimediff = new StringBuilder(1020);

                StringBuilder btimelog = new StringBuilder(1020);
                StringBuilder brestart = new StringBuilder(1020);
                StringBuilder bstatus = new StringBuilder(1020);
                string sRmodel = "";
               
                string sFulldbmodifytime = "", sDiffdbmodifytime = "", sLogdbmodifytime = "";
                // btimetype receives the BackupType stored with the set. It is compared below with
                // bkptype, the schedule type of this run.
                string btimetype="";

                // A named instance maps to a folder with a space, as in every other path builder
                // here. INI section names keep the raw server name.
                string servdirpath = servername;
                if (servername.Contains("\\"))
                {
                    servdirpath = servername.Replace("\\", " ");
                    
                }
                // System databases always get a full backup.
                if (checksystemdb(databasename))
                {
                    return "FULLBACKUP";
                }

                // The caller passes the root without a trailing separator, so adding
                // "\\Sqlbackup.ini" reaches the same file that GetDBdetails wrote as backuppath +
                // "\\" + "Sqlbackup.ini". The backup methods set LastBkp to "Failure" whenever a
                // run does not complete.
                GetPrivateProfileString(servername + "->" + databasename, "LastBkp", "", brestart, 1020, backuppath + "\\Sqlbackup.ini");
                // A failed previous run forces a full backup. The flag is cleared here so that the
                // run after it can be incremental again.
                if (brestart.ToString().ToLower() == "failure")
                {
                    // The flag is cleared before the full backup is taken. If that backup also
                    // fails, the backup method writes Failure again, so the next run is full as
                    // well.
                    WritePrivateProfileString(servername + "->" + databasename, "LastBkp", "", backuppath + "\\Sqlbackup.ini"); 
                    writetrace("Resetting LastBkp to empty for " + databasename , sApploc); 
                    return "FULLBACKUP";
                }
              
                // A missing Sqlbackup.ini would have given an empty LastBkp above without an
                // error, so this check still has to run after that read.
                if (!File.Exists(backuppath + "\\Sqlbackup.ini"))
                    return "FULLBACKUP";
                string dbiniPath = backuppath + "\\" + servdirpath + "\\" + databasename + "\\Sqldb.ini";
                if (!File.Exists(dbiniPath))
                {
                    writetrace("Sqldb.ini doest not exists " + dbiniPath, sApploc); 

                    return "FULLBACKUP";
                }
                // The base full backup is named "[db].dmp" with the brackets.
                string dmpfilefile = backuppath + "\\" + servdirpath + "\\" + databasename + "\\[" + databasename + "].dmp";
                // The dmp is kept outside the zip, and Restoredatabase looks for it before any
                // restore step. Without it the set cannot be extended.
                if (!File.Exists(dmpfilefile))
                {
                    writetrace("dmpfilefile doest not exists " + dmpfilefile, sApploc); 

                    return "FULLBACKUP";
                }
                // The zip holds Sqldb.ini plus any differential or logs. Without it, later backups
                // have nothing to be added to.
                string lincpath = backuppath + "\\" + servdirpath + "\\" + databasename + "\\" + databasename + ".linc";
                if (!File.Exists(lincpath))
                {
                    writetrace("lincpath path doest not exists  " + lincpath, sApploc);
                    return "FULLBACKUP";
                }
                StringBuilder bkpcount = new StringBuilder(1020);
                // Count is read from the same Sqldb.ini as the other stored values. It is empty
                // for a set whose WriteDBdetails call never completed.
                GetPrivateProfileString("Backup", "Count", "", bkpcount, 1020, backuppath + "\\" + servdirpath + "\\" + databasename + "\\Sqldb.ini");
               
                string bkpcountstr = bkpcount.ToString();
                // BackupStatus is read from the "<server>-><db>" section of Sqldb.ini. Only the
                // value "failure", in any letter case, matters.
                GetPrivateProfileString(servername + "->" + databasename, "BackupStatus", "", bstatus, 1020, backuppath + "\\" + servdirpath + "\\" + databasename + "\\Sqldb.ini"); 
                if (bstatus.ToString().ToLower() == "failure")
                {
                    writetrace("Last backup failure from sqldb.ini,returning  FULLBACKUP ", sApploc); 
                    return "FULLBACKUP";
                }

                // The set is capped at 15 backups. At that Count a new full backup starts a fresh
                // set.
                if (bkpcountstr == "15") 
                    return "FULLBACKUP";
                // Stays 0 when Count is empty or not a number, because the conversion error is
                // swallowed. With 0, the log chain check below is skipped.
                int ibkpcount = 0;
                if (bkpcountstr.Length>0)
                {
                    try
                    {
                        ibkpcount = Convert.ToInt32(bkpcountstr);
                        // Also catches values that the string test misses, such as "16" or "015".
                        if (ibkpcount >= 15)
                            return "FULLBACKUP";
                    }
                    catch(Exception )
                    {
                    }
                }
                
                // recoverymodel is assigned here so the caller gets the server's current model.
                // The earlier returns leave the caller's value unchanged.
                GetPrivateProfileString(servername + "->" + databasename, "Recovery Model", "", rmodel, 1020, backuppath + "\\Sqlbackup.ini");
                recoverymodel = rmodel.ToString();
                GetPrivateProfileString(servername + "->" + databasename, "Full Backup Time", "", btimefull, 1020, backuppath + "\\Sqlbackup.ini");
                GetPrivateProfileString(servername + "->" + databasename, "Diff Backup Time", "", btimediff, 1020, backuppath + "\\Sqlbackup.ini");

                GetPrivateProfileString(servername + "->" + databasename, "Log Backup Time", "", btimelog, 1020, backuppath + "\\Sqlbackup.ini");
               
                // Server values come from Sqlbackup.ini, which GetDBdetails has just refreshed.
                // The stored values come from Sqldb.ini, which was written after the last
                // successful backup. A difference means some backup was taken outside this tool.
                getdbstatus (servername,databasename ,backuppath,ref sRmodel ,ref sFulldbmodifytime ,ref sDiffdbmodifytime ,ref sLogdbmodifytime,ref btimetype);
                writetrace("Recovery model for database  " + rmodel.ToString(), sApploc); 
                // Fewer than 3 characters means no full backup time was recorded, so there is no
                // base to extend.
                if (btimefull.ToString().Length < 3)
                {
                    return "FULLBACKUP";
                }
                // The stored copy must also hold a full backup time. An empty one means the set
                // was never recorded as complete.
                if (sFulldbmodifytime.ToString().Length < 3)
                {
                    return "FULLBACKUP";

                }
                writetrace("serfullbkptime  " + btimefull.ToString() , sApploc); 
                writetrace("tmpfullbkptime  " + sFulldbmodifytime, sApploc); 
                writetrace("serdiffbkptime  " + btimediff.ToString(), sApploc); 
                writetrace("tmpdiffbkptime  " + sDiffdbmodifytime, sApploc); 
                writetrace("serlogbkptime  " + btimelog.ToString(), sApploc);
                writetrace("tmplogbkptime  " + sLogdbmodifytime, sApploc); 
                // All four values must match as exact strings. A backup taken by another tool
                // changes one of the server-side times. Even the same time written in a different
                // text format counts as a change. Both cases lead to the full backup in the else
                // branch.
                if (rmodel.ToString() == sRmodel && btimefull.ToString() == sFulldbmodifytime && btimediff.ToString() == sDiffdbmodifytime && btimelog.ToString() == sLogdbmodifytime)
                {
                    // A set started under one schedule type is never extended with the other.
                    // Switching between diff and inc forces a new full backup.
                    if (btimetype.ToLower() == bkptype.ToLower())
                    {
                        writetrace("Selected inc/diff backup for database " + databasename, sApploc); 
                        // Before another incremental, the log chain in the zip must be complete,
                        // or a restore would have a gap.
                        if (bkptype.ToLower() == "inc" && ibkpcount >= 2)
                        {
                            
                            // Passes the stored Count, so a Count of 3 needs exactly two logs in
                            // the zip, "[db]_1.log" and "[db]_2.log".
                            if (!  checkincrementalfile(ibkpcount,lincpath))
                            {
                                writetrace("checkincrementalfile " + databasename + " returned false, so selecting the FULLBACKUP", sApploc); 
                                return "FULLBACKUP";
                            }

                        }
                        // SIMPLE recovery has no log backups, so inc becomes a full backup while
                        // diff is still allowed.
                        if (rmodel.ToString().ToLower() == "simple")
                        { if (bkptype.ToLower() == "inc")
                            {
                                writetrace("Recovery modele for the database " + databasename + " is simple, incremental backup is not supported, performing the full backup", sApploc); 
                                return "FULLBACKUP";
                            }
                             writetrace("Recovery modele for the database " + databasename + " is simple, Differential backup is supported, performing the differential backup", sApploc); 

                                
                              return "INCREMENTALDIFF";
                            
                        }
                        // For the FULL or BULK_LOGGED models, both diff and inc continue the set.
                        // SQLDBbackup then runs the one that matches its schedule type.
                        return "INCREMENTALDIFF";
                    }
                    writetrace("Previous backuptype  for database " + databasename + " " + btimetype.ToString().ToLower(), sApploc); 
                    writetrace("Present backuptype  for database " + databasename + " " + bkptype.ToString().ToLower(), sApploc); 

                    writetrace("Selected Full backup for database " + databasename, sApploc); 
                    // For example, a set built with BackupType "DIFF" that meets an "inc" schedule
                    // gets a full backup here, which starts a new set under the new type.
                    return "FULLBACKUP";
                }
                else
                {
                    // Only a change of recovery model is explained in the trace. A changed backup
                    // time leads to the same full backup without its own message.
                    if (rmodel.ToString() != sRmodel)
                    {
                        writetrace("Recovery model is different selecting the Fullbackup" + databasename, sApploc); 
                        writetrace("Recovery model serrecoverymodel::" + rmodel, sApploc); 
                        writetrace("Recovery model tmpservermodel::" + sRmodel, sApploc); 
                    }
                    writetrace("Selected Full backup for database " + databasename, sApploc); 
                    return "FULLBACKUP";

                }

            }
            catch (Exception )
            {
                writetrace("Error in checkstatus", sApploc); 
            }
            // Reached after any exception, such as a failed INI read. A set that could not be
            // checked is then replaced by a full backup instead of being extended.
            return "FULLBACKUP";

        }

        /// <summary>
        /// Runs the helper and polls once a second until it exits. On each poll it checks for a
        /// cancel, and if one is asked for it kills the process and sets nchkcancel.
        /// </summary>
        public void ExecuteShellforSQLExchange(string executablepath, string cmdlineargs)
        {
            // If Process.Start throws, for example because the helper executable is missing, the
            // catch only traces. The caller then finds no output file and treats the run as
            // failed.
            try
            {
                // Standard output is redirected but never read. A helper that writes a lot could
                // block on a full pipe.
                Process p = Process.Start(new ProcessStartInfo(executablepath, cmdlineargs)
                {
                    UseShellExecute = false,
                    ErrorDialog = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,

                });

                writetrace("command line from shell execute ::" + cmdlineargs, sApploc); 
                do
                {
                    // The wait comes before each exit test, so this method always takes at least
                    // one second and returns up to a second after the helper ends. A cancel
                    // request is noticed within about a second.
                    Thread.Sleep(1000);
                    if (Checkforcancel())
                    {
                        try
                        {
                            writetrace("Cancelled by user true", sApploc); 
                            // The flag is set before Kill is tried. Even if Kill throws because
                            // the process has just ended, the backup method still treats this run
                            // as cancelled.
                            nchkcancel = true;
                            p.Kill();

                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                while (!p.HasExited);
            }
            catch (Exception )
            {
                writetrace("Error in ExecuteShellforSQLExchange", sApploc); 
            }



        }
        /// <summary>
        /// Same as ExecuteShellforSQLExchange but with no cancel check, so a restore always runs to
        /// the end.
        /// </summary>
        public void ExecuteShellforSQLExchangerestore(string executablepath, string cmdlineargs)
        {
            try
            {
                Process p = Process.Start(new ProcessStartInfo(executablepath, cmdlineargs)
                {
                    UseShellExecute = false,
                    ErrorDialog = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,

                });
                writetrace("command line from shell execute ::" + cmdlineargs,sApploc); 
                do
                {
                    // No cancel or timeout is checked here. A helper that never exits keeps this
                    // call, and the whole restore, waiting.
                    Thread.Sleep(1000);

                }
                while (!p.HasExited);

            }
            catch (Exception )
            {
                writetrace("Error in ExecuteShellforSQLExchangerestore", sApploc); 
            }



        }




        public void SQLBackup(string servername, string username, string password, string file_dblist, string backuppath)
        {
            try
            {
                List<string> dblist = new List<string>();
                if (File.Exists(file_dblist))
                {

                    string line = "";
                    StreamReader file = new StreamReader(file_dblist);
                    if (file != null)
                    {
                        while ((line = file.ReadLine()) != null)
                        {
                            dblist.Add(line);
                        }
                        file.Close();
                    }
                }
                else
                {
                    return;
                }


                for (int nca = 0; nca < dblist.Count; nca++)
                {
                 

                }

            }
            catch (Exception )
            {
                writetrace("Error in SQLBackup", sApploc); 
            }

        }

        /// <summary>
        /// Extracts only the entry whose name matches filename, ignoring case, and adds "#name" to
        /// filelist for each file extracted.
        /// </summary>
        public void unzipfileini(string source_directory, string restorefolder, string filename,ref string filelist)
        {
            try
            {
                    writetrace("unzipfileini source_directory" + source_directory , sApploc); 
                writetrace("unzipfileini restorefolder" + restorefolder , sApploc); 
    writetrace("unzipfileini filename" + filename , sApploc); 
                 
                // ZipFile.Read throws for a missing or damaged zip. The catch only traces, so
                // checkforrestorediff then finds no Sqldb.ini and returns false.
                using (ZipFile zip = ZipFile.Read(source_directory ))
                {
                    foreach (ZipEntry e in zip)
                    {
                        writetrace("unzipfileini e.FileName" + e.FileName , sApploc); 

                        // The full entry name is compared, folder part included. zipfile always
                        // adds entries at the root, so Sqldb.ini matches as a bare name.
                        if (e.FileName.ToLower() == filename.ToLower())
                        {
                            try
                            {
                                e.Extract(restorefolder, ExtractExistingFileAction.OverwriteSilently);
                                // A name is appended only after its extract succeeded, so
                                // Deleteunzipfiles is never asked to remove a file this method did
                                // not write.
                                filelist = filelist + "#" + e.FileName;
                            }
                            catch (Exception)
                            {


                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                writetrace("Error in unzipfileini", sApploc); 
            }
        }

        /// <summary>
        /// Extracts every entry that resolves inside restorefolder, overwriting existing files.
        /// Each extracted name is appended as "#name" so that Deleteunzipfiles can remove them
        /// later.
        /// </summary>
        public void unzipfile(string source_directory, string restorefolder,ref string filelist)
        {
            try
            {
                // Reads the whole archive. restorefolder receives every file of the set, including
                // the differential dmp, the logs and Sqldb.ini.
                using (ZipFile zip = ZipFile.Read(source_directory))
                {
                    writetrace("unzipping the folder " + source_directory , sApploc); 
                    foreach (ZipEntry e in zip)
                    {
                        try
                        {
                            // Entries whose path, after ".." or a rooted name is resolved, would
                            // land outside the restore folder are skipped rather than extracted.
                            if (!IsEntryInsideFolder(restorefolder, e.FileName))
                            {
                                writetrace("skipping the file outside restore folder " + e.FileName, sApploc);
                                continue;
                            }
                            writetrace("unzipping the file " + e.FileName , sApploc); 
                            // A file of the same name left by an earlier restore is replaced
                            // without notice.
                            e.Extract(restorefolder, ExtractExistingFileAction.OverwriteSilently);
                            // filelist grows as "#name1#name2". An entry that fails to extract is
                            // skipped by the empty catch and never added, so cleanup leaves it
                            // alone.
                            filelist = filelist + "#" + e.FileName;
                        }
                        catch (Exception)
                        {


                        }
                    }
                }
            }
            catch (Exception)
            {
                writetrace("Error in unzipfile" ,sApploc); 
            }
        }
        /// <summary>
        /// A trailing separator is added before the prefix test. Otherwise "C:\restore" would also
        /// accept "C:\restore2\x".
        /// </summary>
        private static bool IsEntryInsideFolder(string folder, string entryName)
        {
            // An empty folder resolves to the current directory. With folder "C:\restore", entry
            // "a/b.log" resolves to "C:\restore\a\b.log" and passes, while "../x.dmp" resolves to
            // "C:\x.dmp" and fails. A rooted "D:\y" makes Path.Combine return "D:\y", which also
            // fails.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath = basePath + Path.DirectorySeparatorChar;
            }
            string targetPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // Case is ignored, as in Windows paths.
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Extracts the single entry named zipfilename + ".log", matched with case, and stops at
        /// the first match.
        /// </summary>
        public void unzipfile_specific(string source_directory, string restorefolder, string zipfilename)
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(source_directory))
                {
                    writetrace("unzipping the folder " + source_directory , sApploc); 
                    foreach (ZipEntry e in zip)
                    {
                        try
                        {
                            // The match is exact and case-sensitive. Restoredatabase passes
                            // "[Sales]_2", so only the entry "[Sales]_2.log" qualifies, and
                            // "[sales]_2.log" would not.
                            if (e.FileName == zipfilename + ".log")
                            {
                                writetrace("unzipping the file " + e.FileName , sApploc); 
                                e.Extract(restorefolder, ExtractExistingFileAction.OverwriteSilently);
                                // Stops after the first extract. If no entry matches, nothing is
                                // written and nothing is reported; Restoredatabase notices by
                                // checking afterwards whether the file exists.
                                break;
                            }
                        }
                        catch (Exception ex)
                        {

                            writetrace("error in unzipping unzipfile_specific" + ex.ToString(), sApploc); 
                        }
                    }
                }
            }
            catch (Exception )
            {
                writetrace("Error in unzipfile_specific", sApploc); 
            }
        }
       
        public void restoretoorginallocation1(string sServerName, string sUsername, string sPassword, string sDatabase, string sDestPath, string mdfpath, string ldfpath, bool bDiffloc)
        {

        }


       

        /// <summary>
        /// Restores a dmp under the new name newdbname into mdfpath/ldfpath through helper command
        /// 12. With "No Recovery", the database is left ready for further restores. strcmdline is
        /// only logged, with the password masked. The helper reads the real values from SQLcmd.txt.
        /// </summary>
        public void restorediffdmpdiff(string sServerName, string sUsername, string sPassword, string sDatabase, string sDestPath, string mdfpath, string ldfpath, string fileneumber, string newdbname, string recovery_option, bool bDiffloc)
        {
            try
            {
                // All restore steps report into the IBCOMMON folder and use the same error file,
                // SQLErrorAttachFile.txt, which Restoredatabase checks between steps.
                string sOutputfilepath = sApploc + "\\IBCOMMON";
                string soutputputlogfile = "SQLOutputLog.txt";
                string sstatusfile = "SQLAttachStatus.txt";
                string sErrorfile = "SQLErrorAttachFile.txt";
                string sTracefile = "SQLAttachTraceFile.txt";
                // The helper comes from the assembly's own folder, not from sApploc. Only the
                // parameter and output files follow IBLocalAppPath.txt.
                string sdecrptyinifilepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\id_sqlbackup.exe";
                writetrace("Restore database with  differential to different location::" , sApploc); 
                // Only the exact text "No Recovery" selects this branch. Any other value,
                // including "no recovery", takes the Recovery branch.
                if (recovery_option == "No Recovery")
                {
                    string scmdtype = "12";
                    string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"*******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + newdbname + "\" \"" + mdfpath + "\\\" \"" + ldfpath + "\\\" \"" + "\" \"No Recovery\"";
                    // The old parameter file is deleted first so that the helper never sees stale
                    // lines from an earlier, longer command.
                    if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                    {
                        try
                        {
                            File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                        }
                        catch (Exception )
                        {

                        }
                    }


                    // Creates or truncates the parameter file. If the IBCOMMON folder does not
                    // exist, the constructor throws, the catch traces, and the helper never runs.
                    System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                    if (file == null)
                        return;
                    writetrace("Entered restore restorediffdmpdiff" , sApploc); 

                    // The helper reads this file by line position. Order and count must stay the
                    // same: type, server, [db], user, password, path, output dir, four file names,
                    // new name, mdf, ldf, file number, recovery, debug, and a blank line.
                    file.WriteLine(scmdtype);
                    file.WriteLine(sServerName);
                    file.WriteLine("[" + sDatabase + "]");
                    file.WriteLine(sUsername);
                    file.WriteLine(sPassword);
                    file.WriteLine(sDestPath);
                    file.WriteLine(sOutputfilepath);
                    file.WriteLine(soutputputlogfile);

                    file.WriteLine(sErrorfile);
                    file.WriteLine(sstatusfile);
                    file.WriteLine(sTracefile);

                    file.WriteLine(newdbname);
                    file.WriteLine(mdfpath);
                    file.WriteLine(ldfpath);
                    // In this branch the file-number line is always blank, whatever fileneumber
                    // holds. Restoredatabase passes "" on this first call and "1" on the Recovery
                    // call, so the differential file is named only in the second step.
                    file.WriteLine("");

                  
                    file.WriteLine("No Recovery");
                    file.WriteLine("No Debug");
                    file.WriteLine("");
                    // The writer must be closed before the helper starts, or the helper could read
                    // a file that is only partly flushed.
                    file.Close();
                    // The path is quoted so that an apploc folder containing spaces still reaches
                    // the helper as one argument.
                    string sArgs = "\"" + sApploc+"\\IBCOMMON\\SQLcmd.txt" + "\"";
                    writetrace("Entered restore diff dmp" + strcmdline, sApploc); 
                    writetrace("Restoredatabase commands  ::" + sArgs, sApploc); 
                   // Blocks until the helper exits. Success or failure shows only afterwards,
                   // through SQLErrorAttachFile.txt.
                   ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);
                }
                else
                {
                    // Same command type as the first branch. The two branches differ only in the
                    // file-number and recovery lines.
                    string scmdtype = "12";
                    string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"*******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + newdbname + "\" \"" + mdfpath + "\\\" \"" + ldfpath + "\\\" \"" + fileneumber + "\" \"Recovery\"";
                    if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                    {
                        try
                        {
                            File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                        }
                        catch (Exception )
                        {

                        }
                    }

                    System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                    if (file == null)
                        return;
                    writetrace("Entered restorediffdmps" , sApploc); 

                    file.WriteLine(scmdtype);
                    file.WriteLine(sServerName);
                    file.WriteLine("[" + sDatabase + "]");
                    file.WriteLine(sUsername);
                    file.WriteLine(sPassword);
                    file.WriteLine(sDestPath);
                    file.WriteLine(sOutputfilepath);
                    file.WriteLine(soutputputlogfile);
                    file.WriteLine(sErrorfile);
                    file.WriteLine(sstatusfile);
                    file.WriteLine(sTracefile);

                    file.WriteLine(newdbname);
                    file.WriteLine(mdfpath);
                    file.WriteLine(ldfpath);
                    // Restoredatabase passes "1" here. That matches "[db]_1.dmp", the name under
                    // which DoDIffBackup stores its differential.
                    file.WriteLine(fileneumber);

                    file.WriteLine("Recovery");
                    file.WriteLine("No Debug");
                    file.WriteLine("");
                    file.Close();
                    string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                    writetrace("Restoredatabase commands  ::" + strcmdline , sApploc); 
                    writetrace("Restoredatabase commands  ::" + sArgs , sApploc); 
                    ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);
                }



            }
            catch (Exception )
            {
                writetrace("Error in restorediffdmpdiff", sApploc); 
            }
        }

        

        /// <summary>
        /// Same layout as restorediffdmpdiff but uses command 9 to restore over the original
        /// database. The mdf/ldf paths are passed unchanged.
        /// </summary>
        public void restorediffdmpsame(string sServerName, string sUsername, string sPassword, string sDatabase, string sDestPath, string mdfpath, string ldfpath,string fileneumber, string newdbname, string recovery_option,bool bDiffloc)
        {
            try
            {
                writetrace("Restore database with  differential to original location::" , sApploc); 
                string sOutputfilepath = sApploc + "\\IBCOMMON";
                string soutputputlogfile = "SQLOutputLog.txt";
                string sstatusfile = "SQLAttachStatus.txt";
                string sErrorfile = "SQLErrorAttachFile.txt";
                string sTracefile = "SQLAttachTraceFile.txt";
                
                string sdecrptyinifilepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\id_sqlbackup.exe";
                if (recovery_option == "No Recovery")
                {
                    //dmp original location
                    string scmdtype = "9";
                    string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + newdbname + "\" \"" + mdfpath + "\" \"" + ldfpath + "\" \"" + "\" \"No Recovery\"";
                    if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                    {
                        try
                        {
                            File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                        }
                        catch (Exception )
                        {

                        }
                    }


                    System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                    if (file == null)
                        return;
                    writetrace("Entered restorediffdmpsmae" , sApploc); 

                    file.WriteLine(scmdtype);
                    file.WriteLine(sServerName);
                    file.WriteLine("[" + sDatabase + "]");
                    file.WriteLine(sUsername);
                    file.WriteLine(sPassword);
                    file.WriteLine(sDestPath);
                    file.WriteLine(sOutputfilepath);
                    file.WriteLine(soutputputlogfile);

                    file.WriteLine(sErrorfile);
                    file.WriteLine(sstatusfile);
                    file.WriteLine(sTracefile);

                    // newdbname is written as received. Restoredatabase passes newdb without
                    // brackets here, but adds the brackets itself when calling restorediffdmpdiff.
                    file.WriteLine(newdbname);
                    file.WriteLine(mdfpath);
                    file.WriteLine(ldfpath);
                    // Blank file number on the No Recovery call, as in restorediffdmpdiff.
                    file.WriteLine("");

                    file.WriteLine("No Recovery");
                    file.WriteLine("No Debug");
                    file.WriteLine("");

                    file.Close();
                    string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                    writetrace("Restoredatabase commands  ::" + strcmdline, sApploc); 
                    writetrace("Restoredatabase commands  ::" + sArgs, sApploc); 
                    ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);
                }
                else
                {
                    //dmp original location

                    string scmdtype = "9";
                    string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"*********\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + newdbname + "\" \"" + mdfpath + "\" \"" + ldfpath + "\" \"" + fileneumber + "\" \"Recovery\"";
                    if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                    {
                        try
                        {
                            File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                        }
                        catch (Exception )
                        {

                        }
                    }


                    System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                    if (file == null)
                        return;

                    file.WriteLine(scmdtype);
                    file.WriteLine(sServerName);
                    file.WriteLine("[" + sDatabase + "]");
                    file.WriteLine(sUsername);
                    file.WriteLine(sPassword);
                    file.WriteLine(sDestPath);
                    file.WriteLine(sOutputfilepath);
                    file.WriteLine(soutputputlogfile);

                    file.WriteLine(sErrorfile);
                    file.WriteLine(sstatusfile);
                    file.WriteLine(sTracefile);

                    file.WriteLine(newdbname);
                    file.WriteLine(mdfpath);
                    file.WriteLine(ldfpath);
                    // Restoredatabase passes "1" on this call, the Recovery step for "[db]_1.dmp".
                    file.WriteLine(fileneumber);
                    
                    file.WriteLine("Recovery");
                    file.WriteLine("No Debug");
                    file.WriteLine("");
                    file.Close();
                    string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                    writetrace("Restoredatabase commands  ::" + strcmdline, sApploc); 
                    writetrace("Restoredatabase commands  ::" + sArgs, sApploc); 
                    ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);
                }



            }
            catch (Exception )
            {
                writetrace("Error in restorediffdmpsame", sApploc); 
            }
        }

        public void restorediffdmp1(string sServerName, string sUsername, string sPassword, string sDatabase, string sDestPath, string mdfpath, string ldfpath, string fileneumber,string recovery_option, bool bDiffloc)
        {


        }

        /// <summary>
        /// Applies one log backup to the original database through command 15. filenumber tells the
        /// helper which "[db]_n.log" to use.
        /// </summary>
        public void restorelogdmpsame(string sServerName, string sUsername, string sPassword, string sDatabase, string sDestPath, string mdfpath, string ldfpath, string filenumber, string newdbname, string recovery_option,bool bDiffloc)
        {
            try
            {
                writetrace("Restore database with  differential to original location::" , sApploc); 
                string sOutputfilepath = sApploc + "\\IBCOMMON";
                string soutputputlogfile = "SQLOutputLog.txt";
                string sstatusfile = "SQLAttachStatus.txt";
                string sErrorfile = "SQLErrorAttachFile.txt";
                string sTracefile = "SQLAttachTraceFile.txt";

                string sdecrptyinifilepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\id_sqlbackup.exe";
                // Both branches write filenumber and differ only in the recovery line.
                // Restoredatabase calls this method only with "No Recovery" and brings the
                // database online afterwards with restorerecovery.
                if (recovery_option == "No Recovery")
                {
                    //dmp original location
                    string scmdtype = "15";
                    string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + newdbname + "\" \"" + mdfpath + "\" \"" + ldfpath + "\" \"" + "\" \"No Recovery\"";
                    if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                    {
                        try
                        {
                            File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                        }
                        catch (Exception )
                        {

                        }
                    }


                    System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                    if (file == null)
                        return;
                    writetrace("Entered restorediffdmpsmae" , sApploc); 
                    file.WriteLine(scmdtype);
                    file.WriteLine(sServerName);
                    file.WriteLine("[" + sDatabase + "]");
                    file.WriteLine(sUsername);
                    file.WriteLine(sPassword);
                    file.WriteLine(sDestPath);
                    file.WriteLine(sOutputfilepath);
                    file.WriteLine(soutputputlogfile);

                    file.WriteLine(sErrorfile);
                    file.WriteLine(sstatusfile);
                    file.WriteLine(sTracefile);

                    file.WriteLine(newdbname);
                    file.WriteLine(mdfpath);
                    file.WriteLine(ldfpath);
                    // filenumber is the log's sequence number as text, for example "2" for
                    // "[Sales]_2.log", which Restoredatabase has just extracted into the set
                    // folder.
                    file.WriteLine(filenumber);

                    
                    file.WriteLine("No Recovery");
                    file.WriteLine("No Debug");
                    file.WriteLine("");
 
                    file.Close();
                    string sArgs="\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                    writetrace("Restoredatabase commands  ::" + strcmdline, sApploc); 
                    writetrace("Restoredatabase commands  ::" + sArgs, sApploc); 
                    ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);
                }
                else
                {
                    //dmp original location

                    string scmdtype = "15";
                    string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + newdbname + "\" \"" + mdfpath + "\" \"" + ldfpath + "\" \"" + "\" \"No Recovery\"";
                    if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                    {
                        try
                        {
                            File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                        }
                        catch (Exception )
                        {

                        }
                    }


                    System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                    if (file == null)
                        return;
                    writetrace("Entered restorediffdmpsmae" , sApploc); 

                    file.WriteLine(scmdtype);
                    file.WriteLine(sServerName);
                    file.WriteLine("[" + sDatabase + "]");
                    file.WriteLine(sUsername);
                    file.WriteLine(sPassword);
                    file.WriteLine(sDestPath);
                    file.WriteLine(sOutputfilepath);
                    file.WriteLine(soutputputlogfile);

                    file.WriteLine(sErrorfile);
                    file.WriteLine(sstatusfile);
                    file.WriteLine(sTracefile);

                    file.WriteLine(newdbname);
                    file.WriteLine(mdfpath);
                    file.WriteLine(ldfpath);
                    file.WriteLine(filenumber);
                    
                    file.WriteLine("Recovery");
                    file.WriteLine("No Debug");
                    file.WriteLine("");
                    file.Close();
                    string sArgs="\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                    writetrace("Restoredatabase commands  ::" + strcmdline , sApploc); 
                    writetrace("Restoredatabase commands  ::" + sArgs, sApploc); 
                    ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);
                }



            }
            catch (Exception )
            {
                writetrace("Error in restorelogdmpsame", sApploc); 
            }
        }

        /// <summary>
        /// Applies one log backup to a database restored under a new name through command 16. The
        /// executable path is quoted here, unlike the other restore methods.
        /// </summary>
        public void restorelogdmpdiff(string sServerName, string sUsername, string sPassword, string sDatabase, string sDestPath, string mdfpath, string ldfpath,string filenumber, string newdbname, string recovery_option, bool bDiffloc)
        {
            try
            {
                writetrace("Restore database with  differential to original location::" , sApploc); 
                string sOutputfilepath = sApploc + "\\IBCOMMON";
                string soutputputlogfile = "SQLOutputLog.txt";
                string sstatusfile = "SQLAttachStatus.txt";
                string sErrorfile = "SQLErrorAttachFile.txt";
                string sTracefile = "SQLAttachTraceFile.txt";

                string sdecrptyinifilepath = "\"" + System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\id_sqlbackup.exe" + "\"";
                if (recovery_option == "No Recovery")
                {
                    //dmp original location
                    string scmdtype = "16";
                    string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + newdbname + "\" \"" + mdfpath + "\" \"" + ldfpath + "\" \"" + "\" \"No Recovery\"";
                    if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                    {
                        try
                        {
                            File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                        }
                        catch (Exception )
                        {

                        }
                    }


                    System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                    if (file == null)
                        return;
                    writetrace("Entered restorediffdmpsmae" , sApploc); 

                    file.WriteLine(scmdtype);
                    file.WriteLine(sServerName);
                    file.WriteLine("[" + sDatabase + "]");
                    file.WriteLine(sUsername);
                    file.WriteLine(sPassword);
                    file.WriteLine(sDestPath);
                    file.WriteLine(sOutputfilepath);
                    file.WriteLine(soutputputlogfile);

                    file.WriteLine(sErrorfile);
                    file.WriteLine(sstatusfile);
                    file.WriteLine(sTracefile);

                    // newdbname arrives from Restoredatabase already in brackets, for example
                    // "[Sales_copy]", and is written unchanged.
                    file.WriteLine(newdbname);
                    file.WriteLine(mdfpath);
                    file.WriteLine(ldfpath);
                    // The file number as text, the same counter Restoredatabase used to extract
                    // "[db]_n.log".
                    file.WriteLine(filenumber);
                    
                    file.WriteLine("No Recovery");
                    file.WriteLine("No Debug");
                    file.WriteLine("");
                    file.Close();
                    string sArgs="\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                    writetrace("Restoredatabase commands  ::" + strcmdline , sApploc); 
                    writetrace("Restoredatabase commands  ::" + sArgs , sApploc); 
                    ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);
                }
                else
                {
                    //dmp original location
                    string scmdtype = "16";
                    string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + newdbname + "\" \"" + mdfpath + "\" \"" + ldfpath + "\" \"" + "\" \"Recovery\"";
                    if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                    {
                        try
                        {
                            File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                        }
                        catch (Exception )
                        {

                        }
                    }


                    System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                    if (file == null)
                        return;
                    writetrace("Entered restorediffdmpsmae" , sApploc); 

                    file.WriteLine(scmdtype);
                    file.WriteLine(sServerName);
                    file.WriteLine("[" + sDatabase + "]");
                    file.WriteLine(sUsername);
                    file.WriteLine(sPassword);
                    file.WriteLine(sDestPath);
                    file.WriteLine(sOutputfilepath);
                    file.WriteLine(soutputputlogfile);

                    file.WriteLine(sErrorfile);
                    file.WriteLine(sstatusfile);
                    file.WriteLine(sTracefile);

                    file.WriteLine(newdbname);
                    file.WriteLine(mdfpath);
                    file.WriteLine(ldfpath);
                    file.WriteLine(filenumber);
                    
                    file.WriteLine("Recovery");
                    file.WriteLine("No Debug");
                    file.WriteLine("");
                    file.Close();
                    string sArgs="\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                    writetrace("Restoredatabase commands  ::" + strcmdline , sApploc); 
                    writetrace("Restoredatabase commands  ::" + sArgs, sApploc); 
                    ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);
                }



            }
            catch (Exception )
            {
                writetrace("Error in restorelogdmpdiff", sApploc); 
            }
        }


        public void restorelogdmp1(string sServerName, string sUsername, string sPassword, string sDatabase, string sDestPath, string mdfpath, string ldfpath, string fileneumber,string recovery_option,bool bDiffloc)
        {

        }

        public void restorefullbackup1(string sServerName, string sUsername, string sPassword, string sDatabase, string sDestPath, string mdfpath, string ldfpath, string fileneumber, string recovery_option,bool bDiffloc)
        {

        }





        /// <summary>
        /// Returns true, meaning restore the full backup only, unless the backup set's .linc zip
        /// holds any .dmp or .log entry. A missing zip, after one retry, also gives true.
        /// </summary>
        public bool checkforfullbkprestore(string backuppath, string database)
        {
            // The default is a full-only restore. A zip with no .dmp or .log entry, or one that
            // cannot be opened, sends Restoredatabase straight to restoredmpdatabase.
            bool brestorefull = true;
            try
            {
                
                // backuppath here is the restore root, which holds one folder per database. For
                // example, "E:\rs" and "Sales" give "E:\rs\Sales\Sales.linc".
                string source_directory = backuppath + "\\" + database + "\\" + database + ".linc";
                writetrace("checking for fullbkprestore extennsion path " + source_directory, sApploc); 
                if (!File.Exists(source_directory))
                {
                    writetrace("retrying for lincpath " + source_directory, sApploc); 
                    // One extra second for a zip that may still be appearing. There is no second
                    // retry.
                    Thread.Sleep(1000);
                }
               
                    if (File.Exists(source_directory))
                    {
                        using (ZipFile zip = ZipFile.Read(source_directory))
                        {
                            foreach (ZipEntry e in zip)
                            {
                                writetrace("checking for fullbkprestore" + e.FileName, sApploc); 
                                // Names of 4 characters or fewer cannot hold a name plus a
                                // 4-character extension, so they are skipped.
                                if (e.FileName.Length > 4)
                                {
                                    // For example, "[Sales]_1.dmp" gives ".dmp" and
                                    // "[Sales]_3.log" gives ".log", while "Sqldb.ini" gives ".ini"
                                    // and is ignored. DoFullBackup keeps the full dmp outside the
                                    // zip, so a set holding only its full backup contains just
                                    // Sqldb.ini and is restored as full only.
                                    string extnsion = e.FileName.Substring(e.FileName.Length - 4);
                                    writetrace("checking for fullbkprestore extennsion" + extnsion, sApploc); 
                                    // A .dmp inside the zip can only be the differential, because
                                    // the full "[db].dmp" is never zipped.
                                    if (extnsion.ToLower() == ".dmp")
                                    {
                                        writetrace("Incremental dmp present" + extnsion, sApploc); 

                                        brestorefull = false;
                                    }
                                    if (extnsion.ToLower() == ".log")
                                    {
                                        writetrace("Incremental dmp present" + extnsion, sApploc);
                                        brestorefull = false;
                                    }
                                }
                            }
                        }
                    }
                
            }
            catch (Exception)
            {
                writetrace("Error in checkforfullbkprestore" , sApploc); 
            }
            return brestorefull;
        }


        public void restoredmptooriginal(string servername, string username, string password, string database, string destinationpath, string mdfpath, string ldfpath, bool bDiffloc)
        {


        }

        /// <summary>
        /// Clears read-only, hidden and archive flags on every folder and file, so that deleting
        /// them is not refused for those attributes. It then deletes the tree. All errors are
        /// swallowed, so callers must check whether the folder still exists.
        /// </summary>
        public static void ForceDeleteDirectory(string path)
        {
            try
            {
                // There is no existence check. A missing path throws on the first attribute
                // access, and the outer catch ends the method silently.
                var directory = new DirectoryInfo(path);

                // An explicit stack walks the tree without recursion, so deep folder nesting
                // cannot overflow the call stack.
                var stack = new Stack<DirectoryInfo>();
                stack.Push(directory);

                while (stack.Count > 0)
                {
                    var dir = stack.Pop();
                    // Folders get the same attribute clearing as files, since a read-only folder
                    // can refuse its own deletion.
                    dir.Attributes = dir.Attributes & ~(FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.Archive);

                    foreach (var subDir in dir.GetDirectories())
                        stack.Push(subDir);

                    foreach (var file in dir.GetFiles())
                    {
                        file.Attributes = file.Attributes & ~(FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.Archive);

                        try
                        {
                            // Files are removed one at a time first. A locked file then keeps only
                            // itself and its parent folders, and the rest of the tree is still
                            // removed.
                            file.Delete();
                        }
                        catch
                        {
                            // Ignore 
                        }
                    }
                }
                try
                {
                    // Removes whatever folders remain once the files are gone. It throws if any
                    // file survived, and that exception is ignored.
                    directory.Delete(true);
                }
                catch
                {
                    // ignored
                }


            }
            catch
            { // ignored
            }
        }

        /// <summary>
        /// Deletes a backup set folder, trying up to 7 times one second apart, which rides out
        /// files the helper still holds open.
        /// </summary>
        public static void DeleteBackupsetfolder(string Folderpath)
        {
            try
            {

                // Paths of 3 characters or fewer, such as "C:\", are refused so that a drive root
                // is never wiped.
                if (Folderpath.Length <= 3)
                {
                    return;
                }
                if (!Directory.Exists(Folderpath))
                {
                    return;
                }


                // The wait comes before each attempt. A folder that deletes at once still costs
                // one second, and a stubborn one about seven seconds in all.
                for (int n = 0; n < 7; n++)
                {
                    try
                    {
                        Thread.Sleep(1000);

                        ForceDeleteDirectory(Folderpath);
                        // Success is judged only by the folder being gone, since
                        // ForceDeleteDirectory reports nothing.
                        if (!Directory.Exists(Folderpath))
                        {
                            break;
                        }
                    }
                    catch
                    {
                        // Ignore 
                    }
                }


            }
            catch
            {
                // ignored
            }


        }

        /// <summary>
        /// Restores a set that holds only the full dmp, with recovery, in one helper call. Command
        /// 2 restores over the original database. Command 5 restores under newdbname into
        /// mdfpath/ldfpath.
        /// </summary>
        public void restoredmpdatabase(string sServerName, string sUsername, string sPassword, string sDatabase, string sDestPath, string mdfpath, string ldfpath, string newdbname, bool bDiffloc)
        {
            try
            {


                string sOutputfilepath = sApploc + "\\IBCOMMON";
                string soutputputlogfile = "SQLOutputLog.txt";
                string sstatusfile = "SQLAttachStatus.txt";
                string sErrorfile = "SQLErrorAttachFile.txt";
                string sTracefile = "SQLAttachTraceFile.txt";

                writetrace("Entered restoredmpdatabase" , sApploc); 
                // Uses the <dest>\<db> subfolder when it exists, and the destination folder itself
                // otherwise.
                if (Directory.Exists(sDestPath + "\\" + sDatabase))
                {
                    // For example, "E:\rs" with database "Sales" becomes "E:\rs\Sales\" when that
                    // folder exists, which is the layout Restoredatabase uses.
                    sDestPath = sDestPath + "\\" + sDatabase + "\\";
                }
                else
                {
                    sDestPath = sDestPath + "\\";

                }
                string sdecrptyinifilepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\id_sqlbackup.exe";
                writetrace("Entered restoredmpdatabase exepath" + sdecrptyinifilepath, sApploc);

          

                    writetrace("Entered reading from text file" , sApploc); 
                    // Restores over the original database, so the new name, data path, log path
                    // and file number lines are left blank.
                    if (!bDiffloc)
                    {
                        // Unlike the other restore methods, this one does not delete an earlier
                        // SQLcmd.txt first. Opening the writer truncates the file anyway.
                        System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                        if (file == null)
                            return;
                        writetrace("Entered restoredmpdatabase false", sApploc); 

                        string scmdtype = "2";
                        file.WriteLine(scmdtype);
                        file.WriteLine(sServerName);
                        file.WriteLine("[" + sDatabase + "]");
                        file.WriteLine(sUsername);
                        file.WriteLine(sPassword);
                        file.WriteLine(sDestPath);
                        file.WriteLine(sOutputfilepath);
                        file.WriteLine(soutputputlogfile);

                        file.WriteLine(sErrorfile);
                        file.WriteLine(sstatusfile);
                        file.WriteLine(sTracefile);

                        file.WriteLine("");
                        file.WriteLine("");
                        file.WriteLine("");
                        file.WriteLine("");

                       
                        // One step with recovery, since a full-only set has no later files to
                        // apply.
                        file.WriteLine("Recovery");
                        file.WriteLine("No Debug");
                        file.WriteLine("");

                        file.Close();
                        string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                        string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"********\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + "\" \"" + "\" \"" + "\" \"" + "\" \"Recovery\"";

                        writetrace("Restoring the Single dmp to original location cmd " + strcmdline , sApploc); 
                        writetrace("Restoring the Single dmp to original location ", sApploc); 
                        writetrace("Restoring the Single dmp to original location cmd " + sArgs, sApploc); 
                        ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);

                    }
                    else if (bDiffloc)
                    {
                        System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                        if (file == null)
                            return;
                        
                        string scmdtype = "5";
                        writetrace("Entered restoredmpdatabase true" , sApploc); 
                        writetrace("Entered restoredmpdatabase false" , sApploc); 
                        file.WriteLine(scmdtype);
                        file.WriteLine(sServerName);
                        file.WriteLine("[" + sDatabase + "]");
                        file.WriteLine(sUsername);
                        file.WriteLine(sPassword);
                        file.WriteLine(sDestPath);
                        file.WriteLine(sOutputfilepath);
                        file.WriteLine(soutputputlogfile);

                        file.WriteLine(sErrorfile);
                        file.WriteLine(sstatusfile);
                        file.WriteLine(sTracefile);

                        // The brackets are added here, so callers pass newdbname bare;
                        // Restoredatabase passes newdb unchanged.
                        file.WriteLine("[" + newdbname + "]");
                        file.WriteLine(mdfpath);
                        file.WriteLine(ldfpath);
                        // Blank file number, since the full dmp is the only file in this restore.
                        file.WriteLine("");
                        file.WriteLine("Recovery");
                        file.WriteLine("No Debug");
                        file.WriteLine("");
                        file.Close();
                        string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                        string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + "[" + newdbname + "]" + "\" \"" + mdfpath + "\\\" \"" + ldfpath + "\\\" \"" + "\" \"Recovery\"";
                        writetrace("Restoring the Single dmp to original location cmd " + strcmdline, sApploc); 
                        writetrace("Restoring the Single dmp to original location cmd " + sArgs, sApploc); 
                        ExecuteShellforSQLExchangerestore(sdecrptyinifilepath, sArgs);


                    }
                   

              
            }
            catch (Exception )
            {
                writetrace("Error in restoredmpdatabase" , sApploc); 
            }

        }
        
        
        /// <summary>
        /// Deletes the files named in a '#'-separated list from the folder. Sqldb.ini is kept
        /// because later restore steps read Count and BackupType from it.
        /// </summary>
        public void Deleteunzipfiles(string destinationfolder,string filelist)
        {
            try
            {
                // '#' has no special meaning in a regular expression, so this is a plain split.
                // For example, "#[Sales]_1.dmp#Sqldb.ini" gives "", "[Sales]_1.dmp" and
                // "Sqldb.ini". The empty first part and Sqldb.ini are skipped, leaving one delete.
                string[] sSplit = Regex.Split(filelist, "#");
                if (sSplit.Length > 0)
                {
                    for (int ncds = 0; ncds < sSplit.Length; ncds++)
                    {
                        if (sSplit[ncds] != "" && sSplit[ncds].ToLower() != "sqldb.ini")
                        {
                            if (File.Exists(destinationfolder + "\\" + sSplit[ncds]))
                            {
                                try
                                {
                                    // Names are relative to destinationfolder, as unzipfile
                                    // appended them. An entry stored with a folder part therefore
                                    // resolves into that subfolder.
                                    File.Delete(destinationfolder + "\\" + sSplit[ncds]);
                                }
                                catch (Exception)
                                {
                                    try
                                    {
                                        // One immediate second attempt, with no wait, for a file
                                        // the helper may just have released.
                                        File.Delete(destinationfolder + "\\" + sSplit[ncds]);
                                    }
                                    catch (Exception ex)
                                    {
                                        writetrace("Error in delete file" + ex.ToString(), sApploc);
                                    }

                                }
                             
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
                writetrace("Error in Deleteunzipfiles" , sApploc); 
            }

        }
        /// <summary>
        /// Runs helper command 18 to bring the database online with recovery, after a series of No
        /// Recovery restores. It uses ExecuteShellforSQLExchange, but nrestore is set during a
        /// restore, so no cancel can kill it.
        /// </summary>
        public void restorerecovery(string servername, string username, string password, string database, string destinationpath, string mdfpath, string ldfpath, string newdb, bool bDiffloc)
        {
            try
            {

                string sOutputfilepath = sApploc + "\\IBCOMMON";
                // These output names differ from the restore steps' names. Errors go to
                // SQLErrorLog.txt rather than SQLErrorAttachFile.txt, so a failed recovery does
                // not appear in the file Restoredatabase checks.
                string soutputputlogfile = "SQLOutput.txt";
                string sstatusfile = "SQLStatusFile.txt";
                string sErrorfile = "SQLErrorLog.txt";
                string sTracefile = "SQLTraceFile.txt";




                string sdecrptyinifilepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\id_sqlbackup.exe";


                string scmdtype = "18";

                string strcmdline = "\"" + scmdtype + "\" \"" + servername + "\" \"[" + database + "]\" \"" + username + "\" \"password\" \"" + destinationpath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + "\" \"" + "\" \"" + "\" \"" + "\" \"Recovery\"";
                System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");


                if (file == null)
                    return;
                writetrace("Entered restorerecovery" , sApploc); 
                file.WriteLine(scmdtype);
                file.WriteLine(servername);
                // The database name is put in brackets here, so callers pass it bare, such as
                // newdb from Restoredatabase.
                file.WriteLine("[" + database + "]");
                file.WriteLine(username);
                file.WriteLine(password);
                // Restoredatabase passes "" for the destination and for the data and log paths. In
                // this step only the server, database and credentials carry information.
                file.WriteLine(destinationpath);
                file.WriteLine(sOutputfilepath);
                file.WriteLine(soutputputlogfile);

                file.WriteLine(sErrorfile);
                file.WriteLine(sstatusfile);
                file.WriteLine(sTracefile);

                // Blank new name, data path, log path and file number, as in the full backup
                // command.
                file.WriteLine("");
                file.WriteLine("");
                file.WriteLine("");
                file.WriteLine("");

              
                file.WriteLine("Recovery");
                file.WriteLine("No Debug");
                file.WriteLine("");
                file.Close();

                string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                writetrace("Restoring the recovery state " , sApploc); 
                writetrace ("Restoring the recovery state " + strcmdline, sApploc); 

                ExecuteShellforSQLExchange(sdecrptyinifilepath, sArgs);

            }
            catch (Exception )
            {
                writetrace("Error in restorerecovery" , sApploc); 
            }

        }
        /// <summary>
        /// Returns true when the set's Sqldb.ini has BackupType "diff". If the INI has not been
        /// extracted yet, it is first pulled out of &lt;database&gt;.linc. "inc", any other value
        /// and errors all give false.
        /// </summary>
        public bool checkforrestorediff(string backuppath, string database)
        {
            bool bdiffforrestore = false;
            try
            {
                writetrace("checkforrestorediff " + backuppath , sApploc); 
                // backuppath here is the set folder itself, for example "E:\rs\Sales".
                // checkforfullbkprestore takes the restore root instead.
                if (File.Exists(backuppath + "\\Sqldb.ini"))
                {


                    StringBuilder type = new StringBuilder(1020);



                    GetPrivateProfileString("Backup", "BackupType", "", type, 1020, backuppath + "\\Sqldb.ini");
            writetrace("checkforrestorediff GetPrivateProfileString" + backuppath , sApploc); 
                        string stype = type.ToString();
                        // Case is ignored, so "DIFF" as written by DoDIffBackup is recognised.
                        if (stype.ToLower() == "diff")
                        {
                            bdiffforrestore = true;
                        }
                        if (stype.ToLower() == "inc")
                        {
                            bdiffforrestore = false;
                        }
                }
                else
                {
                    string strextracted = "";
                    string source_directory = backuppath + "\\" + database + ".linc";
                    // Pulls only Sqldb.ini out of the zip into the set folder. It stays there
                    // afterwards, because Deleteunzipfiles skips that name and Restoredatabase
                    // reads Count from it later.
                    unzipfileini(source_directory, backuppath + "\\", "Sqldb.ini", ref strextracted);
                    writetrace("backuppath" + backuppath + "\\Sqldb.ini" , sApploc); 
                    if (File.Exists(backuppath + "\\Sqldb.ini"))
                    {
                        StringBuilder type = new StringBuilder(1020);
            
             

                        GetPrivateProfileString("Backup", "BackupType", "", type, 1020, backuppath + "\\Sqldb.ini");
                        string stype = type.ToString();
                        if (stype.ToLower() == "diff")
                        {
                            writetrace("type.ToLower()" , sApploc); 

                            bdiffforrestore = true;
                        }
                        if (stype.ToLower() == "inc")
                        {
                            bdiffforrestore = false;
                        }
                    }

                }



            }
            catch (Exception)
            {
                writetrace("Error in checkforrestorediff", sApploc); 
            }
            return bdiffforrestore;
        }

        /// <summary>
        /// Appends a line to the error file. Restoredatabase checks whether that file exists to
        /// stop applying further logs.
        /// </summary>
        public void write_errorfileforunzip(string path)
        {
            try
            {
                // Append mode creates the file when it is missing, so just calling this makes
                // SQLErrorAttachFile.txt exist, which is the signal Restoredatabase looks for.
                System.IO.StreamWriter file = new System.IO.StreamWriter(path,true);
                if (file != null)
                {
                    file.WriteLine("Unable to find the log file from compression");
                  
                    file.Close();
                }
            }
            catch (Exception )
            {
                writetrace("Error in write_errorfileforunzip" , sApploc); 
            }
        }


        /// <summary>
        /// Restores a backup set: the full dmp alone, full plus one differential, or full plus logs
        /// _1 to _(Count-1), then recovery. SQLErrorAttachFile.txt is cleared first, since its
        /// presence after each helper call is the only failure signal between steps.
        /// </summary>
        public void Restoredatabase(string servername, string username, string password, string database, string destinationpath, string mdfpath, string ldfpath, string newdb, bool bDiffloc)
        {
            //only full db will have same name. so exclusively first check for full dmp

            try
            {
                // Cleared so that a flag from an earlier cancelled backup on this instance does
                // not carry over.
                nchkcancel = false;
                // sApploc must be set before the error file path below is built.
                sApploc = getlocalapp();
                // Turns off cancel checks for the whole restore.
                nrestore = true;
                if (File.Exists(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt"))
                {
                    try
                    {
                        File.Delete(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt");
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // One immediate retry. If it also fails, the old file stays, and the
                            // restore behaves as if its first step had failed.
                            File.Delete(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt");
                        }
                        catch (Exception)
                        { 
                        }
                    }

                }
                // Paths shorter than 2 characters, including "", are left as they are, so an empty
                // data or log path reaches the helper as a blank line.
                if (mdfpath.Length >= 2)
                {
                    writetrace("mdfpath " + mdfpath , sApploc); 
                    // The helper is given the data and log folders with a trailing separator.
                    if (!mdfpath.EndsWith("\\"))
                    {
                        mdfpath = mdfpath + "\\";
                    }
                }
                if (ldfpath.Length >= 2)
                {
                    writetrace("mdfpath " + ldfpath , sApploc); 
                    if (!ldfpath.EndsWith("\\"))
                    {
                        ldfpath = ldfpath + "\\";
                    }
                }

           

                writetrace("Entered Restoredatabase" , sApploc); 
                // destinationpath is the restore root, holding one folder per database. In the
                // full-only case the restore ends here after a single helper call.
                if (checkforfullbkprestore(destinationpath,  database ))
                {
                    writetrace("Restoring  FULLBackup" , sApploc);
                    restoredmpdatabase(servername, username, password, database, destinationpath, mdfpath, ldfpath, newdb, bDiffloc);

                    return;
                }

                string exttype = ".linc";
                string dirpath = "";
                
                // For example, "E:\rs" and "Sales" give "E:\rs\Sales\Sales", to which exttype adds
                // ".linc". dirpath is the same folder with a trailing separator.
                string source_directory = destinationpath + "\\" + database  +"\\"+database  ;
                dirpath = destinationpath + "\\" + database + "\\";
                // Passes the set folder, so checkforrestorediff can extract Sqldb.ini into it if
                // it is not there yet.
                bool bdiffforrestore = checkforrestorediff(destinationpath + "\\" + database, database);
                if (bdiffforrestore)
                {
                    string filelist = "";
                    // For a differential set the zip holds Sqldb.ini and "[db]_1.dmp", so the
                    // whole zip is extracted in one go.
                    unzipfile(source_directory + exttype, destinationpath + "\\" + database, ref filelist);
                    if (bDiffloc )
                    {
                        // The full dmp stays on disk beside the zip after the backup, so it is
                        // found here without extraction. If it is absent, nothing is restored and
                        // only the cleanup runs.
                        if (File.Exists(destinationpath + "\\" + database + "\\[" + database + "].dmp"))
                        {
                            string sdestpath = destinationpath + "\\" + database + "\\";
                            // The differential set is restored in two steps: the full dmp with No
                            // Recovery, then the differential (file "1") with recovery. If the
                            // first step failed, the database is only recovered.
                            restorediffdmpdiff(servername, username, password, database, sdestpath, mdfpath, ldfpath, "", "[" + newdb + "]", "No Recovery", bDiffloc);
                            if (!File.Exists(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt"))
                            {
                                restorediffdmpdiff(servername, username, password, database, sdestpath, mdfpath, ldfpath, "1", "[" + newdb + "]", "Recovery", bDiffloc);
                            }
                            else
                            {
                                writetrace("Recovery state restoring" , sApploc); 
                                restorerecovery(servername, username, password, database, "", "", "", "", false);
                            }
                        }
                    }

                    if (!bDiffloc)
                    {
                        if (File.Exists(destinationpath + "\\" + database + "\\[" + database + "].dmp"))
                        {
                            string sdestpath = destinationpath + "\\" + database + "\\";
                            // newdb is passed bare for a same-location restore, unlike the
                            // bracketed name used for a different location.
                            restorediffdmpsame(servername, username, password, database, sdestpath, mdfpath, ldfpath, "", newdb, "No Recovery", bDiffloc);
                            // The differential step runs only when "[db]_1.dmp" was extracted, so
                            // a set holding just the full backup still restores.
                            if (File.Exists(destinationpath + "\\" + database + "\\[" + database + "]_1.dmp"))
                            {
                                if (!File.Exists(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt"))
                                {
                                    restorediffdmpsame(servername, username, password, database, sdestpath, mdfpath, ldfpath, "1", newdb, "Recovery", bDiffloc);
                                }
                                else
                                {
                                    writetrace("Recovery state restoring bDiffloc == false", sApploc); 
                                    restorerecovery(servername, username, password, database, "", "", "", "", false);
                                }
                            }
                        }

                    }

                    // Deletes what unzipfile extracted, except Sqldb.ini. The full "[db].dmp" was
                    // never in the zip, so it stays.
                    Deleteunzipfiles(destinationpath + "\\" + database, filelist);
                   

                   
                }
                else if (!bdiffforrestore)
                {
                    // For an inc set the zip holds the logs. They are not extracted up front but
                    // one per step in the loop below.
                    if (!bDiffloc)
                    {
                        writetrace("Entered Restoring to original location " , sApploc); 
                        if (File.Exists(destinationpath + "\\" + database + "\\[" + database + "].dmp"))
                        {
                            string sdestpath = destinationpath + "\\" + database + "\\";
                            restorediffdmpsame(servername, username, password, database, sdestpath, mdfpath, ldfpath, "", newdb, "No Recovery", bDiffloc);
                            // A failed full restore is only traced here. The error file then
                            // blocks the log loop and the recovery call below.
                            if (File.Exists(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt"))
                            {
                                writetrace("failed to restore the database for " + database, sApploc); 
                            }
                            StringBuilder temp = new StringBuilder(255);
                            // Count comes from the Sqldb.ini that checkforrestorediff found in, or
                            // extracted into, the set folder.
                            GetPrivateProfileString("Backup", "Count", "", temp, 255, destinationpath + "\\" + database + "\\Sqldb.ini");
                            string scount = temp.ToString();
                            sdestpath = destinationpath + "\\" + database + "\\";
                            // Count includes the full backup, so a Count of 4 means logs _1 to _3
                            // are applied in order. A missing or non-numeric Count throws, and the
                            // outer catch ends the restore.
                            int ntotalcount = Convert.ToInt32(scount);
                            if (!File.Exists(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt"))
                            {
                                // A Count of 1 runs the loop zero times and goes straight to
                                // recovery. A Count of 3 applies "_1" and then "_2".
                                for (int nca = 1; nca <= ntotalcount - 1; nca++)
                                {
                                    // Checked before each log, so one failed helper step stops
                                    // every later one, and the break below ends the loop.
                                    if (!File.Exists(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt"))
                                    {


                                        // Logs are taken out of the zip one at a time and deleted
                                        // after use, so only one log sits on disk at any moment.
                                        unzipfile_specific(source_directory + exttype, destinationpath + "\\" + database, "[" + database + "]" + "_" + nca.ToString());
                                        string strlogpath = dirpath + "\\" + "[" + database + "]" + "_" + nca.ToString() + ".log";
                                        if (File.Exists(strlogpath))
                                        {
                                            // nca is passed as text for the file number, matching
                                            // the "_n" in the name just extracted.
                                            restorelogdmpsame(servername, username, password, database, sdestpath, mdfpath, ldfpath, nca.ToString(), newdb, "No Recovery", bDiffloc);
                                            try
                                            {
                                                File.Delete(strlogpath);
                                            }
                                            catch (Exception ex)
                                            {

                                                writetrace("unable to delete the unzip file" + ex.ToString(), sApploc); 
                                            }
                                        
                                        
                                        
                                        }
                                      else
                                        {
                                            // A log missing from the zip is recorded as an error,
                                            // which stops every later log from being applied.
                                            write_errorfileforunzip(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt");
                                        
                                        
                                        }

                                    }
                                    else
                                    {
                                        writetrace("Failed to restore the log for database [" + database + "]" + "_" + nca.ToString() + ".log", sApploc); 
                                        break;

                                    }

                                }

                                // Recovery runs even when the loop stopped at a failed log, which
                                // brings the database online with the logs applied so far. If the
                                // full restore itself failed, this whole block, recovery included,
                                // is skipped.
                                if (newdb.Length >= 1)
                                {
                                    writetrace("Recovery state restoring bDiffloc == false", sApploc); 
                                    restorerecovery(servername, username, password, database, "", "", "", "", false);
                                }
                                else
                                {
                                    writetrace("Recovery state restoring bDiffloc == false  else", sApploc); 

                                    restorerecovery(servername, username, password, database, "", "", "", "", false);
                                }

                            }
                        }
                    }

                    else if (bDiffloc)
                    {
                        if (File.Exists(destinationpath + "\\" + database + "\\[" + database + "].dmp"))
                        {
                            StringBuilder temp = new StringBuilder(255);

                            // In this branch Count is read before the full restore, from the same
                            // Sqldb.ini.
                            GetPrivateProfileString("Backup", "Count", "", temp, 255, destinationpath + "\\" + database + "\\Sqldb.ini");
                            string scount = temp.ToString();
                            string sdestpath = destinationpath + "\\" + database + "\\";
                            writetrace("Entered Restoring to different location " , sApploc); 
                            // The new name gets brackets here, because restorediffdmpdiff and
                            // restorelogdmpdiff write it exactly as given.
                            restorediffdmpdiff(servername, username, password, database, sdestpath, mdfpath, ldfpath, "", "[" + newdb + "]", "No Recovery", bDiffloc);

                            if (File.Exists(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt"))
                            {
                                writetrace("failed to restore the database for " + database, sApploc); 
                            }

                            // If the restore stops here, the new database is left in the No
                            // Recovery state, because restorerecovery is never reached.
                            int ntotalcount = Convert.ToInt32(scount);
                            if (!File.Exists(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt"))
                            {
                                for (int nca = 1; nca <= ntotalcount - 1; nca++)
                                {
                                    if (!File.Exists(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt"))
                                    {


                                        unzipfile_specific(source_directory + exttype, destinationpath + "\\" + database, "[" + database + "]" + "_" + nca.ToString());
                                        string strlogpath = dirpath + "\\" + "[" + database + "]" + "_" + nca.ToString() + ".log";
                                        if (File.Exists(strlogpath))
                                        {
                                            restorelogdmpdiff(servername, username, password, database, sdestpath, mdfpath, ldfpath, nca.ToString(), "[" + newdb + "]", "No Recovery", bDiffloc);
                                          
                                            try
                                            {
                                                File.Delete(strlogpath);
                                            }
                                            catch (Exception ex)
                                            {
                                                writetrace("error in delete of unzipped log" + ex.ToString(), sApploc); 
                                            }

                                        }
                                        else
                                        {
                                            // As in the same-location branch, a missing log writes
                                            // the error file, and the next pass leaves the loop.
                                            write_errorfileforunzip(sApploc + "\\IBCOMMON\\SQLErrorAttachFile.txt");
 

                                        }
                                    }
                                    else
                                    {
                                        writetrace("failed to restore the database for the log" + "[" + database + "]" + "_" + nca.ToString() + ".log", sApploc); 
                                        break;

                                    }

                                }

                                // When a new name was given, recovery runs against that name;
                                // restorerecovery adds the brackets.
                                if (newdb.Length >= 1)
                                {
                                    writetrace("Recovery state restoring newdb.Length >= 1 else", sApploc); 
                                    restorerecovery(servername, username, password, newdb, "", "", "", "", false);
                                }
                                else
                                {
                                    // With no new name, the original database name is recovered.
                                    restorerecovery(servername, username, password, database, "", "", "", "", false);
                                }

                            }


                        }
                    }
                }
            }
            catch (Exception )
            {
                writetrace("Error in Restoredatabase", sApploc); 
            }
        }


        public void Restoredbdiffsame(string servername, string username, string password, string database, string destinationpath, string mdfpath, string ldfpath, string newdb, bool bDiffloc)
        {

        }

        public void ExecuteSQLCommand(string commadline, string executepath)
        {
            



        }

        public void GetSuccessfulldetails(string servername, string database, string username)
        {

        }


        /// <summary>
        /// Removes sDatabase from the backspace-separated BackupDB list under the
        /// "&lt;server&gt;-&gt;&lt;db&gt;" section. It rewrites the list only when the name was
        /// present.
        /// </summary>
        public void removedbfromini(string sServerName, string sDatabase, string bkppath)
        {
            try
            {
                StringBuilder sdiff = new StringBuilder(1020);
                // Reads the list from the "<server>-><db>" section. The backup methods add names
                // to a list under the bare server section instead, so the two keys share the name
                // BackupDB but not the section.
                GetPrivateProfileString(sServerName + "->" + sDatabase, "BackupDB", "", sdiff, 1020, bkppath + "\\Sqlbackup.ini");
                string serbackupdb = sdiff.ToString();
                string sbackupdb = "";
                // Character 8 (backspace) separates list items because it cannot appear in server
                // or database names typed into the INI.
                char delimiter = (char)8;
                bool bfound = false;
                if (serbackupdb.Length > 0)
                {
                    // Character 8 is not a regular-expression metacharacter, so this is a plain
                    // split. Writing \b for character 8, removing "Sales" from "\bA\bSales\bB"
                    // gives "\bA\bB".
                    string[] sSplit = Regex.Split(serbackupdb, delimiter.ToString());
                    if (sSplit.Length > 0)
                    {
                        for (int ncds = 0; ncds < sSplit.Length; ncds++)
                        {


                            if (sSplit[ncds] != "")
                            {

                                if (sSplit[ncds] == sDatabase)
                                {
                                    bfound = true;

                                }
                                else
                                {
                                    // Kept items are rebuilt with a leading separator, so the
                                    // result starts with character 8 unless it is empty.
                                    sbackupdb = sbackupdb + delimiter.ToString() + sSplit[ncds];
                                }
                            }
                        }
                    }


                }
               
                if (bfound)
                {
                    // If the removed name was the only one, an empty string is written and the key
                    // stays present with no value.
                    WritePrivateProfileString(sServerName + "->" + sDatabase, "BackupDB", sbackupdb, bkppath + "\\Sqlbackup.ini");
                }

            }
            catch (Exception)
            {
              
                writetrace("Error in removedbfromini" , sApploc); 
            }


        }


        /// <summary>
        /// Adds the server to the backspace-separated Instance list in the BackupInstance section,
        /// if it is not already there. An empty list is first set to just the name, and then
        /// rewritten with a leading separator by the block below.
        /// </summary>
        public void addservertoini(string sServerName, string sDestPath)
        {
            try
            {
                StringBuilder server = new StringBuilder(1020);
                // The Instance list is one key in the BackupInstance section of the root
                // Sqlbackup.ini, shared by every server backed up to that root.
                GetPrivateProfileString("BackupInstance", "Instance", "", server, 1020, sDestPath + "\\Sqlbackup.ini");
                string serverlist = server.ToString();
                string sservervalue = "";
                bool bfound = false;
                char delimiter = (char)8;
                if (serverlist.Length > 0)
                {
                    string[] sSplit = Regex.Split(serverlist, delimiter.ToString());
                    if (sSplit.Length > 0)
                    {
                        for (int ncds = 0; ncds < sSplit.Length; ncds++)
                        {


                            if (sSplit[ncds] != "")
                            {

                                // The match is exact and case-sensitive, so "srv" and "SRV" would
                                // be kept as two entries.
                                if (sSplit[ncds] == sServerName)
                                {
                                    bfound = true;

                                }
                                else
                                {
                                    sservervalue = sservervalue + delimiter.ToString() + sSplit[ncds];
                                }
                            }
                        }
                    }


                }
                else
                {
                    WritePrivateProfileString("BackupInstance", "Instance", sServerName, sDestPath + "\\Sqlbackup.ini");
                }
                // If the server is already listed, the key is left untouched.
                if (bfound == false)
                {
                    // For example, a stored "\bSRV1" with the new server "SRV2" becomes
                    // "\bSRV1\bSRV2". A first server "SRV1" ends up as "\bSRV1".
                    sservervalue = sservervalue + delimiter.ToString() + sServerName;
                    // Length 1 happens only for an empty server name, and then nothing is written.
                    if (sservervalue.Length > 1)
                    {
                        WritePrivateProfileString("BackupInstance", "Instance", sservervalue, sDestPath + "\\Sqlbackup.ini");
                    }

                }
            }
            catch (Exception )
            {
                writetrace("Error in addservertoini" , sApploc); 
            }
        }
       
        /// <summary>
        /// Returns the folder for traces and helper files. That is the first line of
        /// IBLocalAppPath.txt beside this assembly when the file exists, and the assembly's folder
        /// otherwise. It returns null if that first line is missing.
        /// </summary>
        public string getlocalapp()
        {
            string localapp = "";
            try
            {
                // The assembly's own folder, which is also where the helper executable is looked
                // up.
                string dirpath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                if (File.Exists(dirpath + "\\IBLocalAppPath.txt"))
                {
                    using (StreamReader sr = new StreamReader(dirpath + "\\IBLocalAppPath.txt"))
                    {
                        // The first line is used as read, without trimming, so a trailing space
                        // becomes part of every path built from sApploc.
                        String trackline = sr.ReadLine();
                        sr.Close();
                        localapp = trackline;
                        return localapp;
                    }


                }
                else
                {
                    localapp = dirpath;
                    return localapp;

                }
            }
            catch (Exception)
            {
                writetrace("Error in getlocalapp", sApploc); 
            }
            // Reached only after an exception. localapp then still holds "", and the trace above
            // went to the previous sApploc.
            return localapp;
        }


        /// <summary>
        /// Appends a time-stamped line to &lt;filepath&gt;\IBCOMMON\SQLtrace.txt. Any failure, such
        /// as a missing folder, is silently dropped so that tracing never breaks a backup.
        /// </summary>
        public static void writetrace(string tracecontent, string filepath)
        {
            try
            {
                StreamWriter trace = null;
                // The file is opened and closed on every call, so it is never held open between
                // traces and other processes can read it at any time.
                trace = new StreamWriter(filepath + "\\IBCOMMON\\SQLtrace.txt", true);
                if (trace != null)
                {
                    DateTime dt = DateTime.Now;
                    // The stamp has minute precision and an hour without a leading zero. Several
                    // lines can share one stamp, and their order is then only their position in
                    // the file.
                    string str = dt.ToString("MM/dd/yyyy H:mm");
                    trace.WriteLine(str + " :: " + tracecontent);

                    trace.Close();
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Takes a full backup into &lt;dest&gt;\&lt;server dir&gt;\&lt;db&gt;\"[db].dmp" through
        /// helper command 1. It writes Sqldb.ini and zips it into &lt;db&gt;.linc. The dmp itself
        /// stays outside the zip, where checkstatus and the restores expect it.
        /// </summary>
        public void DoFullBackup(string sServerName, string sDatabase, string sUsername, string sPassword, string sDestPath, string bkpType, ref bool bsuccess)
        {
            try
            {
                // Every backup entry point calls getlocalapp itself, because sApploc decides where
                // SQLcmd.txt, the output files and the trace go.
                sApploc = getlocalapp();
                writetrace("Entered  DoFullBackup SQL Backup for Database:: " + sDatabase, sApploc); 
                writetrace("Entered  DoFullBackup SQL Backup for Database:: " + sDatabase.Length.ToString(), sApploc); 
                string sOutputfilepath = sApploc + "\\IBCOMMON";
                // The helper's output and error file names are set here and passed to it in
                // SQLcmd.txt. The error file is the one read back after the run.
                string soutputputlogfile = "SQLBackupLog.txt";
                string sstatusfile = "SQLStatusFile.txt";
                string sErrorfile = "SQLErrorBackupFile.txt";
                string sTracefile = "SQLTraceFile.txt";
                // The error file left by an earlier run is removed, because a non-empty file after
                // the helper finishes is read as this run's failure.
                if (File.Exists(sApploc + "\\IBCOMMON\\SQLErrorBackupFile.txt"))
                {
                    try
                    {
                        File.Delete(sApploc + "\\IBCOMMON\\SQLErrorBackupFile.txt");
                    }
                    catch (Exception)
                    {
                        writetrace("Error in deleting file SQLErrorBackupFile" + sApploc + "\\IBCOMMON\\SQLErrorBackupFile.txt" , sApploc); 
                    }

                }

                string sdecrptyinifilepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)+"\\id_sqlbackup.exe";
                string scmdtype = "1";
            
                // bkppath keeps the backup root for Sqlbackup.ini and WriteDBdetails. sDestPath is
                // rewritten below to the set folder.
                string  bkppath = sDestPath;
                string dirpath="";

                // Removes the database from the list in its own "<server>-><db>" section before
                // the backup starts.
                removedbfromini(sServerName, sDatabase, sDestPath);
                if (sServerName.Contains("\\"))
                {
                    dirpath = sServerName.Replace("\\", " ");

                }
                else
                {
                    dirpath = sServerName;
                }
                // For example, root "D:\bk", server "SRV\INST" and "Sales" give "D:\bk\SRV
                // INST\Sales\", the folder SQLDBbackup has just emptied and recreated.
                sDestPath = sDestPath + "\\" + dirpath + "\\" + sDatabase + "\\";
                System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                if (file == null)
                    return;
                file.WriteLine(scmdtype);
                file.WriteLine(sServerName);
                file.WriteLine("[" + sDatabase + "]");
                file.WriteLine(sUsername);
                file.WriteLine(sPassword);
                // The set folder is passed to the helper with its trailing separator, and the dmp
                // is expected there as "[db].dmp".
                file.WriteLine(sDestPath);
                file.WriteLine(sOutputfilepath);
                file.WriteLine(soutputputlogfile);

                file.WriteLine(sErrorfile);
                file.WriteLine(sstatusfile);
                file.WriteLine(sTracefile);

                // The new name, data path, log path and file number lines stay blank for a full
                // backup.
                file.WriteLine("");
                file.WriteLine("");
                file.WriteLine("");
                file.WriteLine("");
                file.WriteLine("No Recovery");
                file.WriteLine("No Debug");
                file.WriteLine("");
                file.Close();




                string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + "\" \"" + "\" \"" + "\" \"" + "" + "\" \"No Recovery\"";
                writetrace("SQL commands Full backup:: " + strcmdline, sApploc); 
                writetrace("Entered  DoFullBackup SQL commands:: " + sArgs, sApploc); 
                sdecrptyinifilepath = "\"" + sdecrptyinifilepath + "\"";
                // Uses the cancellable runner. If sch_term.txt asks for a cancel, the helper is
                // killed and nchkcancel makes the checks below fail the run.
                ExecuteShellforSQLExchange(sdecrptyinifilepath, sArgs);
                // SQLcmd.txt holds the password, so it is removed once the helper has exited.
                if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                {
                    try
                    {
                        File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                    }
                    catch (Exception )
                    {

                    }
                }


                // One 12-second wait in case the helper's output is not yet visible. It is a
                // single delay, not a poll.
                if (!File.Exists(sDestPath + "\\[" + sDatabase + "].dmp"))
                {
                    Thread.Sleep(12000);
                }
                bool berroroccur = false;
                writetrace("SQLErrorBackupFile path " + sOutputfilepath + "\\SQLErrorBackupFile.txt" , sApploc); 
                // sOutputfilepath is the same IBCOMMON folder cleared at the start, so only this
                // run's errors are read. An empty error file does not count as a failure; any
                // content does.
                if (File.Exists(sOutputfilepath + "\\SQLErrorBackupFile.txt"))
                {
                    System.IO.StreamReader rfile = new System.IO.StreamReader(sOutputfilepath + "\\SQLErrorBackupFile.txt");

                    if (rfile != null)
                    {
                        if (rfile.ReadToEnd().Length > 0)
                            berroroccur = true;
                        rfile.Close();

                    }
                }
                if (berroroccur)
                {
                    writetrace("Failed perform Backup SQL Backup for Database:: " + sDatabase + "Reason::SQLErrorBackupFile", sApploc); 

                }
                // All three must hold: the dmp exists, there was no cancel, and there is no error
                // text. A dmp that exists alongside error text still counts as a failure.
                if (File.Exists(sDestPath + "\\[" + sDatabase + "].dmp") && !nchkcancel && !berroroccur)
                {
                    writetrace("Successfully  Full Backup SQL Backup for Database:: " + sDatabase, sApploc);
                    // On failure this sets the LastBkp flag but still goes on to zip. That flag
                    // makes the next run a full backup.
                    if (!WriteDBdetails(sServerName,  sDatabase , sUsername, sPassword, bkppath, bkpType))
                    {
                        writetrace("Unable to get dbdetails in WriteDBdetails Dofullbackup" + sDatabase, sApploc); 
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                        // bsuccess is set true here and again at the end. In this method, once the
                        // dmp has succeeded, only a failed zip of Sqldb.ini turns it false.
                        bsuccess = true;
                    }
                    bool bzipsucess = false;
                    // WriteDBdetails creates Sqldb.ini. If that call failed, the file may not
                    // exist, the 12-second wait follows, and the zip step below then fails the
                    // run.
                    if (!File.Exists(sDestPath + "\\Sqldb.ini"))
                    {
                        Thread.Sleep(12000);
                    }
                    if (File.Exists(sDestPath + "\\Sqldb.ini"))
                        bzipsucess = zipfile(sDestPath + "\\" + sDatabase + ".linc", sDestPath + "\\Sqldb.ini");
                    if (!bzipsucess)
                    {

                        writetrace("Unable to get add in Sqldb.ini  Dofullbackup" + sDatabase, sApploc); 
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                        bsuccess = false;
                        return;
                    }
                    if (!File.Exists(sDestPath + "\\" + sDatabase + ".linc"))
                    {
                        Thread.Sleep(12000);
                    }
                    if (File.Exists(sDestPath + "\\" + sDatabase + ".linc"))
                    {
                        
                        try
                        {
                            // The zip's write time is set to now, so the archive shows the time of
                            // the latest backup in its set.
                            File.SetLastWriteTime(sDestPath + "\\" + sDatabase + ".linc", DateTime.Now);
                            writetrace("Setting the datetime ::" + DateTime.Now.ToString(), sApploc); 

                        }
                        catch (Exception ex)
                        {
                            writetrace("Setting the datetime failed" + ex.ToString(), sApploc); 
                        }
                    }
                    // Adds the server to the root's Instance list, so the root lists every server
                    // that has sets under it.
                    addservertoini(sServerName, bkppath);
                    StringBuilder dbbackuplist = new StringBuilder(1020);

                    // The server's BackupDB list sits under the bare server name section.
                    // removedbfromini uses the "<server>-><db>" section instead.
                    GetPrivateProfileString(sServerName, "BackupDB", "", dbbackuplist, 1020, bkppath + "\\Sqlbackup.ini");
                    string dblist = dbbackuplist.ToString();
                    bool bexists = false;
                    char delimiter = (char)8;
                    if (dblist.Length > 0)
                    {
                        // Same backspace-separated list format as removedbfromini and
                        // addservertoini. For example, "\bA" with "Sales" added becomes
                        // "\bA\bSales".
                        string[] sSplit = Regex.Split(dblist, delimiter.ToString());
                        if (sSplit.Length > 0)
                        {
                            for (int ncds = 0; ncds < sSplit.Length; ncds++)
                            {
                                if (sSplit[ncds] != "" && sSplit[ncds] == sDatabase)
                                {
                                    bexists = true;
                                }
                            }
                        }
                    }
                    if (!bexists)
                    {
                        dblist = dblist + delimiter.ToString() + sDatabase;
                    }

                    // Written back every time, even when the name was already present and the
                    // value has not changed.
                    WritePrivateProfileString(sServerName, "BackupDB", dblist, bkppath + "\\Sqlbackup.ini");
                    bsuccess = true;
                }
                else
                {
                    // Both branches write the same LastBkp flag and differ only in the trace, so a
                    // cancelled backup is followed by a full backup just like a failed one.
                    bsuccess = false;
                    if (nchkcancel)
                    {
                        writetrace("Failed to Perform Full Backup SQL Backup for Database due cancel by user:: " + sDatabase, sApploc); 
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                    }
                    else
                    {
                        writetrace("Failed to Perform Full Backup SQL Backup for Database:: " + sDatabase, sApploc); 
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                    }
                }


            }
            catch (Exception ex)
            {
                writetrace("Error in DoFullBackup " + ex.ToString(), sApploc); 
            }

         }

        /// <summary>
        /// Takes a log backup to "[db]_n.log" through helper command 7, adds it to &lt;db&gt;.linc,
        /// then rewrites and re-zips Sqldb.ini. Here n is the stored Count, so with a Count of 1,
        /// the full backup, the first log is _1.
        /// </summary>
        public void DoINCBackup(string sServerName, string sDatabase, string sUsername, string sPassword, string sDestPath, ref bool bsuccess)
        {
            try
            {
                // This trace runs before sApploc is set by getlocalapp in this call.
                writetrace("Entered to Perform incremental Backup SQL Backup for Database:: " + sDatabase, sApploc); 

                sApploc = getlocalapp();
                string sOutputfilepath = sApploc + "\\IBCOMMON";
                string soutputputlogfile = "SQLBackupLog.txt";
                string sstatusfile = "SQLStatusFile.txt";
                string sErrorfile = "SQLErrorBackupFile.txt";
                string sTracefile = "SQLTraceFile.txt";
                string sdecrptyinifilepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)+"\\id_sqlbackup.exe" ;
                // Deleted so that only this run's errors are read after the helper ends.
                if (File.Exists(sApploc + "\\IBCOMMON\\SQLErrorBackupFile.txt"))
                {
                    try
                    {
                        File.Delete(sApploc + "\\IBCOMMON\\SQLErrorBackupFile.txt");
                    }
                    catch (Exception)
                    {
                        writetrace("Error in deleting file SQLErrorBackupFile" + sApploc + "\\IBCOMMON\\SQLErrorBackupFile.txt" , sApploc); 
                    }

                }

                StringBuilder temp = new StringBuilder(1020);
                int ncount = 1;
                // bkppath keeps the root for Sqlbackup.ini and WriteDBdetails, and sDestPath
                // becomes the set folder.
                string bkppath = sDestPath;

                string dirpath = "";
                if (sServerName.Contains("\\"))
                {
                    dirpath = sServerName.Replace("\\", " ");
                    sDestPath = sDestPath + "\\" + dirpath + "\\" + sDatabase + "\\";
                }
                else
                {
                    dirpath = sServerName;
                    sDestPath = sDestPath + "\\" + sServerName + "\\" + sDatabase + "\\";
                }

                // Count comes from the set's own Sqldb.ini, as written by the last WriteDBdetails
                // call.
                GetPrivateProfileString("Backup", "Count", "", temp, 1020, sDestPath + "\\Sqldb.ini");

                int nstartcount = 1;


                if (temp.ToString() != "")
                {
                    // For example, a stored Count of 1 leaves nstartcount 1 and ncount 1, so the
                    // log is "_1". A Count of 3 gives nstartcount 3 and ncount 4, so the log is
                    // "_3". A non-numeric Count throws into the outer catch: no backup is taken
                    // and bsuccess is left unchanged.
                    ncount = Convert.ToInt32(temp.ToString());
                    if (ncount > 1)
                    {
                        nstartcount = ncount;
                    }
                    if (ncount > 1)
                    {
                        ncount = ncount + 1;
                    }

                }
                string scminsidecount = ncount.ToString();


                string scmdtype = "7";

                System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                if (file == null)
                    return;
                file.WriteLine(scmdtype);
                file.WriteLine(sServerName);
                file.WriteLine("[" + sDatabase + "]");
                file.WriteLine(sUsername);
                file.WriteLine(sPassword);
                file.WriteLine(sDestPath);
                file.WriteLine(sOutputfilepath);
                file.WriteLine(soutputputlogfile);

                file.WriteLine(sErrorfile);
                file.WriteLine(sstatusfile);
                file.WriteLine(sTracefile);
                file.WriteLine("");
                file.WriteLine("");
                file.WriteLine("");
                // The log number goes into the file-number line. scminsidecount, which is one
                // higher, is only logged.
                file.WriteLine((nstartcount).ToString() );
                file.WriteLine("No Recovery");
                file.WriteLine("No Debug");
                file.WriteLine("");
                file.Close();



                string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                string strcmdline = "\"" + scmdtype + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\" \"" + "\" \"" + "\" \"" + "\" \"" + scminsidecount + "\" \"No Recovery\"";
                writetrace("Incremental Backup commands :: " + strcmdline, sApploc); 
                // Uses the cancellable runner. A cancel kills the helper and sets nchkcancel,
                // which makes the check below fail the run.
                ExecuteShellforSQLExchange(sdecrptyinifilepath, sArgs);
                // One 12-second wait if the expected "[db]_n.log" is not there yet.
                if (!File.Exists(sDestPath + "\\[" + sDatabase + "]" + "_" + nstartcount.ToString() + ".log"))
                {
                    Thread.Sleep(12000);
                }
                bool berroroccur = false;
                if (File.Exists(sOutputfilepath  + "\\SQLErrorBackupFile.txt"))
                {
                    System.IO.StreamReader rfile = new System.IO.StreamReader(sOutputfilepath  + "\\SQLErrorBackupFile.txt");

                    if (rfile != null)
                    {
                        if (rfile.ReadToEnd().Length > 0)
                            berroroccur = true;
                        rfile.Close();

                    }
                }
                if (berroroccur)
                {
                    writetrace("Failed perform Backup SQL Backup for Database:: " + sDatabase + "Reason::SQLErrorBackupFile", sApploc); 

                }
                // Success needs the log file, no cancel, and an empty error file.
                if (File.Exists(sDestPath + "\\[" + sDatabase + "]" + "_" + nstartcount.ToString() + ".log") && !nchkcancel && !berroroccur)
                {
                    // Trace through one run: with Count 3, log "_3" is added to the zip and
                    // WriteDBdetails raises Count to 4. On the next run, checkincrementalfile(4)
                    // finds the three logs "_1" to "_3" and allows another incremental.
                    writetrace("Successfully completed Incremental Backup for database :: " + sDatabase,sApploc);
                    // zipfile deletes the .log once it is added, so the .linc zip becomes the only
                    // copy of the log chain.
                    if (zipfile(sDestPath + "\\" + sDatabase + ".linc", sDestPath + "\\[" + sDatabase + "]" + "_" + nstartcount.ToString() + ".log"))
                    {
                        // The result is not checked here, so a Sqldb.ini that is not updated is
                        // not treated as a failure for an incremental.
                        WriteDBdetails(sServerName, sDatabase , sUsername, sPassword, bkppath, "INC");
                        StringBuilder sbStatus = new StringBuilder(1020);
                        // Sqldb.ini is already in the zip from the full backup, so zipfile
                        // replaces that entry. This call's result does not affect bsuccess.
                        zipfile(sDestPath + "\\" + sDatabase + ".linc", sDestPath + "\\Sqldb.ini");
                        //database added in master index
                        GetPrivateProfileString(sServerName, "BackupDB", "", sbStatus, 1020, bkppath + "\\Sqlbackup.ini");
                        string dblist = sbStatus.ToString();
                        char delimiter = (char)8;
                        bool bexists = false;
                        if (dblist.Length > 0)
                        {
                            string[] sSplit = Regex.Split(dblist, delimiter.ToString());

                            if (sSplit.Length > 0)
                            {
                                for (int ncds = 0; ncds < sSplit.Length; ncds++)
                                {
                                    if (sSplit[ncds] != "" && sSplit[ncds] == sDatabase)
                                    {
                                        bexists = true;
                                    }
                                }
                            }


                        }

                        if (!bexists)
                        {
                            dblist = dblist + delimiter.ToString() + sDatabase;
                        }

                        // Unlike DoFullBackup and DoDIffBackup, this path does not call
                        // addservertoini.
                        WritePrivateProfileString(sServerName, "BackupDB", dblist, bkppath + "\\Sqlbackup.ini");
                        bsuccess = true;
                    }
                    else
                    {
                        // zipfile deletes the source only after a successful save, so on this path
                        // the log stays in the set folder. LastBkp Failure makes the next run
                        // full.
                        bsuccess = false;
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");

                        writetrace("Failed  to complete differential Backup for database due to zip :: " + sDatabase,sApploc);

                    }
                }
                else
                {
                    bsuccess = false;
                    if (nchkcancel)
                    {
                        writetrace("Failed to perform Incremental Backup for database due cancel by user :: " + sDatabase,sApploc);
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                    }
                    else
                    {
                        writetrace("Failed to perform Incremental Backup for database :: " + sDatabase,sApploc); 
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");

                    }
                }


            }
            catch (Exception ex)
            {
                writetrace("Error in DoINCBackup " + ex.ToString(), sApploc); 
            }


        }

    



        /// <summary>
        /// Adds a file at the zip root, creating the zip if it is missing, and deletes the source
        /// afterwards. Sqldb.ini is never deleted. ParallelDeflateThreshold -1 turns off parallel
        /// deflate, and Zip64 is used only when sizes require it.
        /// </summary>
        public bool zipfile(string zipfilename ,string addfilepath)
        {
            bool bzip = false;
            try
            {


                string sfilename = "";
                int ncount = 0;
                // With no backslash in the path, sfilename stays "". The Sqldb.ini guard then
                // cannot match, so the file is deleted.
                ncount=addfilepath.LastIndexOf("\\");
                // For example, "D:\bk\SRV\Sales\Sqldb.ini" gives sfilename "Sqldb.ini". That name
                // is used both for the delete guard and to find an existing entry to replace.
                if(ncount>0)
                {
                    sfilename=addfilepath.Substring(ncount+1);
                }




                if (!File.Exists(zipfilename))
                {
                    using (ZipFile zip = new ZipFile())
                    {
                        zip.ParallelDeflateThreshold =-1 ;
                        zip.UseZip64WhenSaving = Zip64Option.AsNecessary;

                        if (File.Exists(addfilepath))
                        {
                            // An empty directory-in-archive puts the file at the zip root under
                            // its bare name, which is how every reader in this class looks entries
                            // up.
                            zip.AddFile(addfilepath, "");
                            zip.Save(zipfilename);
                            bzip = true;
                            try
                            {
                                // The guard compares with exact case, so a source named
                                // "SQLDB.INI" would be deleted after zipping.
                                if (sfilename != "Sqldb.ini")
                                {
                                    // The source is removed after the save, so from then on the
                                    // zip holds the only copy of a log or differential.
                                    File.Delete(addfilepath);
                                }
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    if (sfilename != "Sqldb.ini")
                                    {
                                        File.Delete(addfilepath);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    writetrace("Error in deleting the file in zipfile " + ex.ToString(), sApploc); 
                                }
                            }

                 
                          

                        }

                    }
                    // When the zip is new but the file is missing, nothing is saved and false is
                    // returned.
                    return bzip;

                }
                // The existing archive is opened here and saved back to the same file below.
                using (ZipFile zip = ZipFile.Read(zipfilename))
                {
                    if (File.Exists(addfilepath))
                    {
                        try
                        {
                            zip.ParallelDeflateThreshold = -1;
                            zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                            zip.AddFile(addfilepath, "");
                        }
                        catch (Exception )
                        {
                            writetrace("Adding failed removing file" + sfilename, sApploc); 
                            // AddFile throws when an entry of that name already exists, as happens
                            // when Sqldb.ini is re-added. The old entry is replaced.
                            zip.RemoveEntry(sfilename);
                            // The entry is replaced by its bare file name at the root, matching
                            // how it was first added.
                            zip.AddFile(addfilepath, "");
                            writetrace("Successfully Added file " + addfilepath, sApploc); 

                        }
                        // Saves over the archive opened above. An exception here skips the delete,
                        // leaves the source file in place, and the method returns false.
                        zip.Save();
                        bzip = true;
                        
                        try
                        {
                            if (sfilename != "Sqldb.ini")
                            {
                                File.Delete(addfilepath);
                            }

                            

                        }
                        catch (Exception)
                        {
                            try
                            {
                                if (sfilename != "Sqldb.ini")
                                {
                                    File.Delete(addfilepath);
                                }
                            }
                            catch (Exception ex)
                            {
                                writetrace("Error in deleting the file zipfile " + ex.ToString(), sApploc); 
                            }
                        }


                    }



                }
            }
            catch (Exception ex)
            {

                writetrace("Error in zip adding " + ex.ToString(), sApploc); 

            }

            return bzip;
        }
      

        
         /// <summary>
         /// Takes a differential backup to the fixed name "[db]_1.dmp" through helper command 6. A
         /// set therefore holds at most one differential, and each new one replaces the entry in
         /// the zip.
         /// </summary>
         public void DoDIffBackup(string sServerName, string sDatabase, string sUsername, string sPassword, string sDestPath, ref bool bsuccess)
        {
            try
            {


                writetrace("Entered to perform Differential Backup for database :: " + sDatabase, sApploc);
                sApploc = getlocalapp();
                string sOutputfilepath = sApploc + "\\IBCOMMON";
                string soutputputlogfile = "SQLOutput.txt";
                string sstatusfile = "SQLStatusFile.txt";
                string sErrorfile = "SQLErrorBackupFile.txt";
                string sTracefile = "SQLTraceFile.txt";
                string sdecrptyinifilepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)+"\\id_sqlbackup.exe" ;
                if (File.Exists(sApploc + "\\IBCOMMON\\SQLErrorBackupFile.txt"))
                {
                    try
                    {
                        File.Delete(sApploc + "\\IBCOMMON\\SQLErrorBackupFile.txt");
                    }
                    catch (Exception ex)
                    {
                        writetrace("Error in deleting file SQLErrorBackupFile" + sApploc + "\\IBCOMMON\\SQLErrorBackupFile.txt" + ex.ToString(), sApploc); 
                    }

                }
                // scans the database for the count
                StringBuilder temp = new StringBuilder(1020);
                string dirpath = "";

                int ncount = 1;
                // This reads Count from Sqlbackup.ini, but the value is not used afterwards.
                GetPrivateProfileString(sServerName + "->" + sDatabase, "Count", "", temp, 1020, sDestPath + "\\Sqlbackup.ini");
                if (temp.ToString() != "")
                {
                    ncount = Convert.ToInt32(temp.ToString());
                }
                string scmdfile2 = "1";
                string bkppath = sDestPath;
                if (sServerName.Contains("\\"))
                {
                    dirpath = sServerName.Replace("\\", " ");
                    // The set folder uses the same layout as in DoFullBackup, and bkppath keeps
                    // the root.
                    sDestPath = sDestPath + "\\" + dirpath + "\\" + sDatabase + "\\";
                }
                else
                {
                    dirpath = sServerName;
                    sDestPath = sDestPath + "\\" + sServerName + "\\" + sDatabase + "\\";
                }



                scmdfile2 = "6";
                // This delete has no try of its own. A locked SQLcmd.txt ends the method in the
                // outer catch, with no backup taken and bsuccess unchanged.
                if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                {
                    File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                }

                System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc + "\\IBCOMMON\\SQLcmd.txt");

                if (file == null)
                    return;


                file.WriteLine(scmdfile2);
                file.WriteLine(sServerName);
                file.WriteLine("[" + sDatabase + "]");
                file.WriteLine(sUsername);
                file.WriteLine(sPassword);
                file.WriteLine(sDestPath);
                file.WriteLine(sOutputfilepath);
                file.WriteLine(soutputputlogfile);
                file.WriteLine(sErrorfile);
                file.WriteLine(sstatusfile);
                file.WriteLine(sTracefile);
                file.WriteLine("");
                file.WriteLine("");
                file.WriteLine("");
                // The file number is always 1, so every differential is written as "[db]_1.dmp".
                file.WriteLine("1");
                file.WriteLine("No Recovery");
                file.WriteLine("No Debug");
                file.WriteLine("");
                file.Close();

                string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                string strcmdline = "\"" + scmdfile2 + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"*******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\"" + " \"" + "\" \"" + "\" \"" + "\" \"1" + "\" \"No Recovery\"";

                writetrace("Differential Backup for database commands :: " + strcmdline, sApploc); 
                writetrace("Differential Backup for database commands :: " + sArgs, sApploc); 
                // Uses the cancellable runner. A cancel sets nchkcancel, which makes the check
                // below fail the run.
                ExecuteShellforSQLExchange(sdecrptyinifilepath, sArgs);
                if (!File.Exists(sDestPath + "\\[" + sDatabase + "]" + "_1.dmp"))
                {
                    Thread.Sleep(12000);
                }
                bool berroroccur = false;
                if (File.Exists(sOutputfilepath + "\\SQLErrorBackupFile.txt"))
                {
                    System.IO.StreamReader rfile = new System.IO.StreamReader(sOutputfilepath + "\\SQLErrorBackupFile.txt");

                    if (rfile != null)
                    {
                        if (rfile.ReadToEnd().Length > 0)
                            berroroccur = true;
                        rfile.Close();

                    }
                }
                if (berroroccur)
                {
                    writetrace("Failed perform Backup SQL Backup for Database:: " + sDatabase + "Reason::SQLErrorBackupFile", sApploc); 

                }
                // A file present from an earlier run would also pass this test, because the dmp is
                // only removed once it is zipped.
                if (File.Exists(sDestPath + "\\[" + sDatabase + "]" + "_" + "1" + ".dmp") && !nchkcancel && !berroroccur)
                {
                    writetrace("Completed the Differential backup.Started to compress ", sApploc);
                    bool bzip = zipfile(sDestPath + "\\" + sDatabase + ".linc", sDestPath + "\\[" + sDatabase + "]" + "_1.dmp");
                    if (bzip)
                    {
                        writetrace("Successfully completed differential Backup for database :: " + sDatabase, sApploc); 
                        // WriteDBdetails also raises Count, so each differential adds 1 even
                        // though the zip keeps only one differential. After fourteen differentials
                        // Count reaches 15, and checkstatus starts a new set.
                        if (!WriteDBdetails(sServerName, sDatabase,sUsername, sPassword, bkppath, "DIFF"))
                        {
                            // Unlike in DoFullBackup, a failed WriteDBdetails fails the whole
                            // differential run.
                            bsuccess = false;
                            writetrace("Unable to get dbdetails in DoDiffbackup" + sDatabase, sApploc); 
                            WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                            return;
                        }
                        if (!File.Exists(sDestPath + "\\Sqldb.ini"))
                        {
                            Thread.Sleep(12000);
                        }
                        if (File.Exists(sDestPath + "\\Sqldb.ini"))
                            bzip = zipfile(sDestPath + "\\" + sDatabase + ".linc", sDestPath + "\\Sqldb.ini");
                        else
                        {
                            writetrace("Sqldb.ini not found .Path:: " + sDestPath + "\\Sqldb.ini", sApploc); 
                            bzip = false;
                        }
                        if (!bzip)
                        {
                            bsuccess = false;
                            WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                            writetrace("Failed  to complete differential Backup for database due to zip :: " + sDatabase, sApploc); 
                            return;
                        }
                        // Adds the server to the root's Instance list, as DoFullBackup does.
                        addservertoini(sServerName, bkppath);
                        //database added in master index
                        StringBuilder dbbackuplist = new StringBuilder(1020);

                        GetPrivateProfileString(sServerName, "BackupDB", "", dbbackuplist, 1020, bkppath + "\\Sqlbackup.ini");
                        string dblist = dbbackuplist.ToString();
                        bool bexists = false;
                        char delimiter = (char)8;
                        if (dblist.Length > 0)
                        {
                            string[] sSplit = Regex.Split(dblist, delimiter.ToString());
                            if (sSplit.Length > 0)
                            {
                                for (int ncds = 0; ncds < sSplit.Length; ncds++)
                                {
                                    if (sSplit[ncds] != "" && sSplit[ncds] == sDatabase)
                                    {
                                        bexists = true;
                                    }
                                }
                            }
                        }
                        if (!bexists)
                        {
                            dblist = dblist + delimiter.ToString() + sDatabase;
                        }

                        WritePrivateProfileString(sServerName, "BackupDB", dblist, bkppath + "\\Sqlbackup.ini");

                        // Success is set before the timestamp step, so failing to set the zip's
                        // write time does not change the result.
                        bsuccess = true;
                        if (!File.Exists(sDestPath + "\\" + sDatabase + ".linc"))
                        {
                            Thread.Sleep(12000);
                        }
                        if (File.Exists(sDestPath + "\\" + sDatabase + ".linc"))
                        {
                           
                            try
                            {
                                File.SetLastWriteTime(sDestPath + "\\" + sDatabase + ".linc", DateTime.Now);
                                writetrace("Setting the datetime ::" + DateTime.Now.ToString(), sApploc); 

                            }
                            catch (Exception ex)
                            {
                                writetrace("Setting the datetime failed" + ex.ToString(), sApploc); 
                            }
                        }

                    }
                    else
                    {
                        bsuccess = false;
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");

                        writetrace("Failed  to complete differential Backup for database due to zip :: " + sDatabase, sApploc); 
                    }
                }
                else
                {
                    bsuccess = false;
                    if (nchkcancel)
                    {
                        writetrace("Failed  to complete differential Backup for database due cancel by user :: " + sDatabase, sApploc); 
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");

                    }
                    else
                    {
                        writetrace("Failed  to complete differential Backup for database :: " + sDatabase, sApploc); 
                        WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                    }
                }


            }
            catch (Exception ex)
            {
                writetrace("Error in DoDIFFBackup " + ex.ToString(), sApploc); 
            }
        }

         /// <summary>
         /// Uses helper command 7 with the caller's filenumber but checks and zips "[db]_1.dmp". It
         /// records the result as "DIFF", and it never calls getlocalapp.
         /// </summary>
         public void DoLogBackup(string sServerName, string sDatabase, string sUsername, string sPassword, string sDestPath,string filenumber, ref bool bsuccess)
         {
             try
             {


                 // sApploc is used as it stands, so getlocalapp must already have run on this
                 // instance through another entry point.
                 writetrace("Entered to perform Differential Backup for database :: " + sDatabase , sApploc);
                 string sOutputfilepath = sApploc + "\\IBCOMMON";
                 string soutputputlogfile = "SQLOutput.txt";
                 string sstatusfile = "SQLStatusFile.txt";
                 // The error file named here is SQLErrorLog.txt, and it is never read back.
                 // Success depends only on the file check and the cancel flag.
                 string sErrorfile = "SQLErrorLog.txt";
                 string sTracefile = "SQLTraceFile.txt";
                 string sdecrptyinifilepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)+"\\id_sqlbackup.exe" ;
                 // scans the database for the count
                 StringBuilder temp = new StringBuilder(1020);
                 int ncount = 1;
                 GetPrivateProfileString(sServerName + "->" + sDatabase, "Count", "", temp, 1020, sDestPath + "\\Sqlbackup.ini");
                 if (temp.ToString() != "")
                 {
                     ncount = Convert.ToInt32(temp.ToString());
                 }
                 string scmdfile2 = "1";
                 string bkppath = sDestPath;
                 string dirpath = "";
                 if(       sServerName.Contains("\\"))
                 {
                      dirpath = sServerName.Replace("\\", " ");
                       sDestPath =sDestPath+ "\\"  + dirpath + "\\" + sDatabase + "\\";
                 }
                 else
                 {
                     dirpath = sServerName;
                     sDestPath = sDestPath + "\\" + sServerName + "\\" + sDatabase + "\\";
                 }



                 scmdfile2 = "7";
                 if (File.Exists(sApploc + "\\IBCOMMON\\SQLcmd.txt"))
                 {
                     File.Delete(sApploc + "\\IBCOMMON\\SQLcmd.txt");
                 }

                 System.IO.StreamWriter file = new System.IO.StreamWriter(sApploc  + "\\IBCOMMON\\SQLcmd.txt");

                 if (file == null)
                     return;


                 file.WriteLine(scmdfile2);
                 file.WriteLine(sServerName);
                 file.WriteLine("[" + sDatabase + "]");
                 file.WriteLine(sUsername);
                 file.WriteLine(sPassword);
                 file.WriteLine(sDestPath);
                 file.WriteLine(sOutputfilepath);
                 file.WriteLine(soutputputlogfile);
                 file.WriteLine(sErrorfile);
                 file.WriteLine(sstatusfile);
                 file.WriteLine(sTracefile);
                 file.WriteLine("");
                 file.WriteLine("");
                 file.WriteLine("");
                 // The caller's file number is lower-cased and written as given.
                 file.WriteLine(filenumber.ToLower());
                 file.WriteLine("No Recovery");
                 file.WriteLine("No Debug");
                 file.WriteLine("");
                 file.Close();

                 string sArgs = "\"" + sApploc + "\\IBCOMMON\\SQLcmd.txt" + "\"";
                 string strcmdline = "\"" + scmdfile2 + "\" \"" + sServerName + "\" \"[" + sDatabase + "]\" \"" + sUsername + "\" \"*******\" \"" + sDestPath + "\\\" \"" + sOutputfilepath + "\" \"" + soutputputlogfile + "\" \"" + sErrorfile + "\" \"" + sstatusfile + "\" \"" + sTracefile + "\"" + " \"" + "\" \"" + "\" \"" + "\" \"1" + "\" \"No Recovery\"";
                writetrace("Differential Backup for database commands :: " + strcmdline, sApploc); 
                 writetrace("Differential Backup for database commands :: " + sArgs, sApploc); 
                 
                 ExecuteShellforSQLExchange(sdecrptyinifilepath, sArgs);
                 if (!File.Exists(sDestPath + "\\[" + sDatabase + "]" + "_1.dmp"))
                 {
                     Thread.Sleep(12000);
                 }
                 if (File.Exists(sDestPath + "\\[" + sDatabase + "]" + "_1.dmp") && !nchkcancel)
                 {
                     writetrace("Completed the Differential backup.Started to compress ", sApploc); 
                     bool bzip = zipfile(sDestPath + "\\" + sDatabase + ".linc", sDestPath+"\\[" + sDatabase + "]" + "_1.dmp");
                     if (bzip)
                     {
                         writetrace("Successfully completed differential Backup for database :: " + sDatabase, sApploc); 

                         // With BackupType "DIFF", a later "inc" schedule meets a type mismatch in
                         // checkstatus and gets a full backup.
                         if (!WriteDBdetails(sServerName, sDatabase, sUsername, sPassword, bkppath, "DIFF"))
                         {
                             bsuccess = false;
                             writetrace("Unable to get dbdetails in DoDiffbackup" + sDatabase, sApploc); 
                             WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                             return;
                         }

                         if (!File.Exists(sDestPath + "\\Sqldb.ini"))
                         {
                             Thread.Sleep(12000);
                         }
                         if (File.Exists(sDestPath + "\\Sqldb.ini"))
                             bzip = zipfile(sDestPath + "\\" + sDatabase + ".linc", sDestPath + "\\Sqldb.ini");
                         else
                         {
                             writetrace("Sqldb.ini not found .Path:: " + sDestPath + "\\Sqldb.ini", sApploc); 
                             bzip = false;
                         }
                         if (!bzip)
                         {
                             bsuccess = false;
                             WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                             writetrace("Failed  to complete differential Backup for database due to zip :: " + sDatabase, sApploc); 
                             return;
                         }
                         addservertoini(sServerName, bkppath);
                         //database added in master index
                        StringBuilder dbbackuplist = new StringBuilder(1020);

                         GetPrivateProfileString(sServerName, "BackupDB", "", dbbackuplist, 1020, bkppath + "\\Sqlbackup.ini");
                         string dblist = dbbackuplist.ToString();
                         bool bexists = false;
                         char delimiter = (char)8;
                         if (dblist.Length > 0)
                         {
                             string[] sSplit = Regex.Split(dblist, delimiter.ToString());
                             if (sSplit.Length > 0)
                             {
                                 for (int ncds = 0; ncds < sSplit.Length; ncds++)
                                 {
                                     if (sSplit[ncds] != "" && sSplit[ncds] == sDatabase)
                                     {
                                         bexists = true;
                                     }
                                 }
                             }
                         }
                        if (!bexists)
                        {
                            dblist = dblist + delimiter.ToString() + sDatabase;
                        }
                         
                         WritePrivateProfileString(sServerName, "BackupDB", dblist, bkppath + "\\Sqlbackup.ini");

                         bsuccess = true;
                         if (!File.Exists(sDestPath + "\\" + sDatabase + ".linc"))
                         {
                             Thread.Sleep(12000);
                         }
                         if (File.Exists(sDestPath + "\\" + sDatabase + ".linc"))
                         {
                             try
                             {
                                 File.SetLastWriteTime(sDestPath + "\\" + sDatabase + ".linc", DateTime.Now);
                                 writetrace("Setting the datetime ::" + DateTime.Now.ToString(), sApploc); 

                             }
                             catch (Exception ex)
                             {
                                 writetrace("Setting the datetime failed" + ex.ToString(), sApploc); 
                             }
                         }

                     }
                     else
                     {
                         bsuccess = false;
                         WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");

                         writetrace("Failed  to complete differential Backup for database due to zip :: " + sDatabase, sApploc); 
                     }
                 }
                 else
                 {
                     bsuccess = false;
                     if (nchkcancel)
                     {
                         writetrace("Failed  to complete differential Backup for database due cancel by user :: " + sDatabase,  sApploc);
                         WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");

                     }
                     else
                     {
                         writetrace("Failed  to complete differential Backup for database :: " + sDatabase,sApploc);
                         WritePrivateProfileString(sServerName + "->" + sDatabase, "LastBkp", "Failure", bkppath + "\\Sqlbackup.ini");
                     }
                 }


             }
             catch (Exception ex)
             {
                 writetrace("Error in DoLogBackup " + ex.ToString(),  sApploc);
             }
         }
         /// <summary>
         /// Appends each non-empty backslash-separated part of the server name to dirpath with a
         /// leading backslash. For example, "HOST\INST" adds "\HOST\INST".
         /// </summary>
         public void checkdirectory(string sServername,string sDestpath,ref string dirpath)
         {
             try
             {
                 // The C# literal "\\\\" is the regular expression \\, which matches one
                 // backslash. Unlike the space form used elsewhere, this builds nested folders:
                 // for example, dirpath "D:\bk" with "SRV\INST" becomes "D:\bk\SRV\INST".
                 string[] sSplit = Regex.Split(sServername, "\\\\");
                 if (sSplit.Length > 0)
                 {
                     for (int ncds = 0; ncds < sSplit.Length; ncds++)
                     {


                         // Empty parts, which come from a leading or doubled backslash, are
                         // skipped, so only the non-empty parts are added.
                         if (sSplit[ncds] != "")
                         {
                             dirpath = dirpath + "\\" + sSplit[ncds];
                         }
                     }
                 }
             }
             catch (Exception ex)
             {
                 writetrace("Error in checkdirectory " + ex.ToString(),  sApploc);
             }
         
         }
         /// <summary>
         /// Entry point for a scheduled backup. It refreshes the server times, asks checkstatus for
         /// the backup kind, and runs a full backup or the scheduled diff or inc. A failed
         /// GetDBdetails only sets bsuccess false; the run still goes on.
         /// </summary>
         public void SQLDBbackup(string servername, string username, string password, string database, string backuppath, string schduletype, ref bool bsuccess)
         {
             string recoverymodel = "";
             // Cleared so that an earlier restore on this instance does not leave cancel checks
             // switched off.
             nrestore = false;
             // Must come first, because every later step builds its trace and helper paths from
             // sApploc.
             sApploc = getlocalapp();
             nchkcancel = false;
             writetrace("Started SQL Backup for Database:: " + database, sApploc);
             writetrace("Started SQL Backup for Database:: " + database.Length.ToString(), sApploc);
             // GetDBdetails appends "Sqlbackup.ini" directly, hence the added separator. The other
             // methods get the bare root and add "\\" themselves.
             if (!GetDBdetails(servername, username, password, backuppath + "\\"))
             {
                 writetrace("Unable to get DBdetails " + database, sApploc);
                 bsuccess = false;
             }


             string servdirpath = servername;
             if (servername.Contains("\\"))
             {
                 servdirpath = servername.Replace("\\", " ");

             }

             // checkstatus reads the times that GetDBdetails has just written, so the order of
             // these two calls matters.
             string rstatus = checkstatus(servername, database, backuppath,schduletype ,ref recoverymodel);
             if (rstatus.ToLower() == "fullbackup")
             {
                 // The server folder under the root, for example "D:\bk\SRV INST" for "SRV\INST".
                 string sServerfoldpath = backuppath + "\\" + servdirpath;
                 if (Directory.Exists(sServerfoldpath + "\\" + database))
                 {
                     // A full backup starts a new set, so the old folder with its dmp, zip and
                     // Sqldb.ini is removed first. That resets Count to 1.
                     DeleteBackupsetfolder(sServerfoldpath + "\\" + database);
                 }
                 if (!Directory.Exists(sServerfoldpath))
                 {
                     Directory.CreateDirectory(sServerfoldpath);
                 }
                 if (!Directory.Exists(sServerfoldpath + "\\" + database))
                 {
                     // DoFullBackup does not create this folder, and the dmp, Sqldb.ini and zip
                     // all go into it.
                     Directory.CreateDirectory(sServerfoldpath + "\\" + database);
                 }

                 nchkcancel = false;
                 // Passes the root. DoFullBackup builds the set folder itself and records
                 // schduletype as the set's BackupType.
                 DoFullBackup(servername, database , username, password, backuppath, schduletype,ref bsuccess);
                 writetrace("Returned from DoFullBackup", sApploc); 
                 return;
             }

                 // A schedule type other than diff or inc does nothing here and leaves bsuccess
                 // unchanged.
                 if (rstatus.ToLower() != "fullbackup")
                 {
                     // Case is ignored, so "DIFF" and "diff" both select the differential.
                     if (schduletype.ToLower() == "diff")
                     {
                         
                         nchkcancel = false;
                         DoDIffBackup(servername, database, username, password, backuppath, ref bsuccess);
                         writetrace("Returned from DoDIffBackup", sApploc); 
                     }
                     // The two tests are independent, but a schedule type can equal only one of
                     // them, so at most one backup runs.
                     if (schduletype.ToLower() == "inc")
                     {
                         
                         nchkcancel = false;
                         DoINCBackup(servername, database, username, password, backuppath, ref bsuccess);
                         writetrace("Returned from DoIncBackup", sApploc); 
                     }

                 }

        }
            
    }
    }
