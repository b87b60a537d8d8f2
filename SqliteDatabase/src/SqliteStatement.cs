using System;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqliteDatabase
{
    /*
     * A compiled statement with positional parameters, made by CSSqliteDatabase.CompileStatement
     */
    public class SqliteStatement
    {
        private SqliteCommand mCommand;

        internal SqliteStatement(SqliteConnection connection, string sql)
        {
            // The provider binds by name, so every '?' becomes ?1, ?2, ... in order.
            StringBuilder numbered = new StringBuilder();
            int count = 0;
            foreach (char c in sql)
            {
                numbered.Append(c);
                if (c == '?')
                {
                    numbered.Append(++count);
                }
            }
            mCommand = connection.CreateCommand();
            mCommand.CommandText = numbered.ToString();
            for (int i = 1; i <= count; i++)
            {
                mCommand.Parameters.Add(new SqliteParameter("?" + i, DBNull.Value));
            }
            mCommand.Prepare();
        }

        public void Bind(int index, string value)
        {
            SetParameter(index, value == null ? DBNull.Value : value);
        }

        public void Bind(int index, int value)
        {
            SetParameter(index, value);
        }

        public void Bind(int index, long value)
        {
            SetParameter(index, value);
        }

        /*
         * Runs the statement: the number of changed rows on success, the SQLite result code
         * (e.g. 19 for a constraint) on failure
         */
        public int ExecuteDML()
        {
            if (mCommand == null)
            {
                throw new SqliteException("statement is finalized");
            }
            try
            {
                return mCommand.ExecuteNonQuery();
            }
            catch (Microsoft.Data.Sqlite.SqliteException exp)
            {
                return exp.SqliteErrorCode;
            }
        }

        /*
         * The provider resets the statement after every run and keeps the bindings, as
         * sqlite3_reset does; nothing is left to do here.
         */
        public void Reset()
        {
        }

        /*
         * Frees the statement; safe to call more than once
         */
        public void FinalizeStatement()
        {
            if (mCommand != null)
            {
                mCommand.Dispose();
                mCommand = null;
            }
        }

        private void SetParameter(int index, object value)
        {
            if (mCommand == null)
            {
                throw new SqliteException("statement is finalized");
            }
            mCommand.Parameters[index - 1].Value = value;
        }
    }
}
