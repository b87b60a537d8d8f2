using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SqliteDatabase
{
    public enum LOOKUP_TYPE
    {
        LOOKUP_TABLE,
        LOOKUP_RECORD
    }

    /*
     * SQLite result codes used by the callers
     */
    public enum IB_SQLITE
    {
        NO_ERROR = 0,
        SQLITE_CONSTRAINT = 19
    }

    /*
     * One connection to one SQLite file.
     * Errors are reported through return values and LastError, not thrown.
     */
    public class CSSqliteDatabase
    {
        // Milliseconds a connection waits for a lock held by another connection (journal and
        // master are often open twice at the same time).
        const int BUSY_TIMEOUT_MS = 30000;

        private SqliteConnection mConnection;

        /*
         * Text of the last error; callers test and clear it
         */
        public string LastError { get; set; }

        /*
         * Storage for the caller's "transaction open" flag
         */
        public int Initialised { get; set; }

        /*
         * Opens (and creates when missing) the database file. Returns 0 on success.
         */
        public int OpenDataBase(string dbPath)
        {
            try
            {
                CloseDataBase();
                // The callers build Windows paths; the native library does not see MONO_IOMAP.
                if (Path.DirectorySeparatorChar == '/')
                {
                    dbPath = dbPath.Replace('\\', '/');
                }
                SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
                builder.DataSource = dbPath;
                builder.Mode = SqliteOpenMode.ReadWriteCreate;
                // No pooling: files are deleted and moved over after close.
                builder.Pooling = false;
                mConnection = new SqliteConnection(builder.ToString());
                mConnection.Open();
                ExecuteDML("PRAGMA busy_timeout = " + BUSY_TIMEOUT_MS + ";");
                return 0;
            }
            catch (Microsoft.Data.Sqlite.SqliteException exp)
            {
                LastError = exp.Message;
                mConnection = null;
                return exp.SqliteErrorCode;
            }
            catch (Exception exp)
            {
                LastError = exp.Message;
                mConnection = null;
                return -1;
            }
        }

        /*
         * Closes the connection; safe when never opened or already closed. Returns 0 or -1.
         */
        public int CloseDataBase()
        {
            if (mConnection == null)
            {
                return 0;
            }
            try
            {
                mConnection.Close();
                mConnection.Dispose();
                return 0;
            }
            catch (Exception exp)
            {
                LastError = exp.Message;
                return -1;
            }
            finally
            {
                mConnection = null;
            }
        }

        /*
         * Runs one or more ';'-separated statements; rows they return are ignored
         */
        public DBResult ExecuteDML(string sql)
        {
            if (mConnection == null)
            {
                LastError = "database is not open";
                return new DBResult(-1, LastError, false);
            }
            try
            {
                using (SqliteCommand command = mConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
                return new DBResult((int)IB_SQLITE.NO_ERROR, string.Empty, true);
            }
            catch (Microsoft.Data.Sqlite.SqliteException exp)
            {
                LastError = exp.Message;
                return new DBResult(exp.SqliteErrorCode, exp.Message, false);
            }
            catch (Exception exp)
            {
                LastError = exp.Message;
                return new DBResult(-1, exp.Message, false);
            }
        }

        /*
         * Runs a query and returns its rows as text, standing on the first row.
         * The rows are read at once, so the result holds no statement open on the connection.
         * On an error the result is empty (EOF) and LastError is set.
         */
        public SqliteQueryResult ExecuteQuery(string sql)
        {
            if (mConnection == null)
            {
                LastError = "database is not open";
                return new SqliteQueryResult();
            }
            try
            {
                List<string[]> rows = new List<string[]>();
                using (SqliteCommand command = mConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        int fields = reader.FieldCount;
                        while (reader.Read())
                        {
                            string[] row = new string[fields];
                            for (int i = 0; i < fields; i++)
                            {
                                // GetString gives SQLite's own text of the value (e.g. "-2", "5.0").
                                row[i] = reader.IsDBNull(i) ? string.Empty : reader.GetString(i);
                            }
                            rows.Add(row);
                        }
                        return new SqliteQueryResult(fields, rows);
                    }
                }
            }
            catch (Exception exp)
            {
                LastError = exp.Message;
                return new SqliteQueryResult();
            }
        }

        /*
         * First column of the first row as a number; -1 on an error
         */
        public long ExecuteScalar(string sql)
        {
            if (mConnection == null)
            {
                LastError = "database is not open";
                return -1;
            }
            try
            {
                using (SqliteCommand command = mConnection.CreateCommand())
                {
                    command.CommandText = sql;
                    object value = command.ExecuteScalar();
                    if (value == null || value is DBNull)
                    {
                        return 0;
                    }
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception exp)
            {
                LastError = exp.Message;
                return -1;
            }
        }

        /*
         * Compiles a statement with positional '?' parameters, bound from 1
         */
        public SqliteStatement CompileStatement(string sql)
        {
            if (mConnection == null)
            {
                LastError = "database is not open";
                throw new SqliteException(LastError);
            }
            try
            {
                return new SqliteStatement(mConnection, sql);
            }
            catch (Exception exp)
            {
                LastError = exp.Message;
                throw new SqliteException(exp.Message);
            }
        }

        /*
         * LOOKUP_TABLE: 0 when the table is missing, 1 when it exists.
         * LOOKUP_RECORD: -1 when the table has no rows (or cannot be read), 1 otherwise.
         */
        public int TableExists(string tableName, LOOKUP_TYPE lookupType)
        {
            if (mConnection == null)
            {
                LastError = "database is not open";
                return lookupType == LOOKUP_TYPE.LOOKUP_TABLE ? 0 : -1;
            }
            try
            {
                using (SqliteCommand command = mConnection.CreateCommand())
                {
                    if (lookupType == LOOKUP_TYPE.LOOKUP_TABLE)
                    {
                        command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = $name;";
                        command.Parameters.AddWithValue("$name", tableName);
                        return Convert.ToInt64(command.ExecuteScalar()) > 0 ? 1 : 0;
                    }
                    command.CommandText = "SELECT 1 FROM \"" + tableName.Replace("\"", "\"\"") + "\" LIMIT 1;";
                    return command.ExecuteScalar() == null ? -1 : 1;
                }
            }
            catch (Exception exp)
            {
                LastError = exp.Message;
                return lookupType == LOOKUP_TYPE.LOOKUP_TABLE ? 0 : -1;
            }
        }
    }
}
