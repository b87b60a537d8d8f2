/*
 * Holds the result type and exception of the database layer, plus an INI writer.
 * WritePrivateProfileString reads the whole file into a list of lines, finds the section and key,
 * edits the list and rewrites the file in one call.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SqliteDatabase
{
    /*
     * Result of a database call
     */
    public class DBResult
    {
        public DBResult(int errorCode, string message, bool isSuccess)
            : this(errorCode, message, isSuccess, null)
        {
        }

        public DBResult(int errorCode, string message, bool isSuccess, SqliteQueryResult result)
        {
            IsSuccess = isSuccess;
            Result = result;
        }

        public bool IsSuccess { get; private set; }

        public SqliteQueryResult Result { get; private set; }
    }

    public class SqliteException : Exception
    {
        public SqliteException(string message)
            : base(message)
        {
        }
    }

    public static class SqliteDefinitions
    {
        /*
         * Writes key=value into [section] of an INI file (the Windows format, CRLF lines),
         * creating the file, section or key when missing. Returns non-zero on success and 0
         * on failure, as the Windows call does.
         */
        public static int WritePrivateProfileString(string section, string key, string value, string fileName)
        {
            try
            {
                List<string> lines = new List<string>();
                if (File.Exists(fileName))
                {
                    lines.AddRange(File.ReadAllLines(fileName));
                }

                int sectionLine = -1;
                // insertAt ends one past the last non-blank line of the matched section, so a new
                // key goes before any blank lines that precede the next header: for [A], x=1,
                // blank, [B] it ends at 2, just after x=1.
                int insertAt = -1;
                bool replaced = false;
                for (int i = 0; i < lines.Count; i++)
                {
                    string line = lines[i].Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        // A second header after the match ends the search, so only the first
                        // matching section is examined and any later duplicate is left alone.
                        if (sectionLine != -1)
                        {
                            break;
                        }
                        // Section names match ignoring case and the spaces inside the brackets, so
                        // [ Proxy ] matches proxy.
                        if (string.Compare(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            sectionLine = i;
                            insertAt = i + 1;
                        }
                        continue;
                    }
                    if (sectionLine == -1 || line.Length == 0)
                    {
                        continue;
                    }
                    insertAt = i + 1;
                    int equals = line.IndexOf('=');
                    // A line with no '=', or with '=' at index 0, never matches but still moves
                    // insertAt; keys match ignoring case and surrounding spaces.
                    if (equals > 0 && string.Compare(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Only the first matching line changes, rewritten with the caller's
                        // spelling of the key and no spaces.
                        lines[i] = key + "=" + value;
                        replaced = true;
                        break;
                    }
                }

                if (sectionLine == -1)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                else if (!replaced)
                {
                    lines.Insert(insertAt, key + "=" + value);
                }
                // Every line is written back joined by CRLF with a final CRLF, whatever line
                // endings the file had.
                File.WriteAllText(fileName, string.Join("\r\n", lines) + "\r\n");
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
