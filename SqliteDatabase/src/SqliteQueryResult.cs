using System.Collections.Generic;

namespace SqliteDatabase
{
    /*
     * The rows of one query, read as text, with a current row.
     * A result made with the plain constructor has no rows (EOF).
     */
    public class SqliteQueryResult
    {
        private List<string[]> mRows;
        private int mCurrentRow;

        public SqliteQueryResult()
        {
        }

        internal SqliteQueryResult(int fieldsCount, List<string[]> rows)
        {
            FieldsCount = fieldsCount;
            mRows = rows;
        }

        /*
         * Number of columns of the query
         */
        public int FieldsCount { get; private set; }

        /*
         * True when there is no current row
         */
        public bool EOF()
        {
            return mRows == null || mCurrentRow >= mRows.Count;
        }

        public void NextRow()
        {
            if (!EOF())
            {
                mCurrentRow++;
            }
        }

        /*
         * Value of a column (0-based) of the current row, as SQLite's text
         */
        public string GetFieldValue(int column)
        {
            if (EOF())
            {
                throw new SqliteException("no current row");
            }
            return mRows[mCurrentRow][column];
        }

        /*
         * Releases the rows; safe to call more than once
         */
        public void FinalizeStmt()
        {
            mRows = null;
            mCurrentRow = 0;
        }
    }
}
