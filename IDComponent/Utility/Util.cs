using System;
using System.IO;
using System.Text;
using IDComponent.AppResource;

namespace IDComponent.Utility
{
    /// <summary>
    /// Shared helpers of the product: local paths, trace log and plain file access.
    /// </summary>
    public partial class Util
    {
        public const string TRACEFILE = "TraceFile.txt";

        private static readonly object traceLock = new object();

        private string m_localPath = string.Empty;
        private string m_appPath = string.Empty;

        public Util(string localPath, string appPath)
        {
            m_localPath = localPath ?? string.Empty;
            m_appPath = appPath ?? string.Empty;
        }

        /// <summary>The per-user data folder of the product, ending in a backslash.</summary>
        public static string GetLocalPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ResourceDictionary.Resources.GetResource("ELMERAIDRIVE") + @"\";
        }

        /// <summary>Appends one time-stamped line to the trace file; safe from several threads.</summary>
        public void Write_Trace(string message)
        {
            try
            {
                string dir = m_localPath + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\";
                lock (traceLock)
                {
                    CreateDirStructure(dir);
                    using (StreamWriter writer = new StreamWriter(new FileStream(dir + TRACEFILE, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.Unicode))
                    {
                        writer.WriteLine(string.Format("[{0}] - {1}", DateTime.Now.ToString("MM/dd/yyyy H:mm:ss"), message));
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>Creates the folder and every missing parent.</summary>
        public static bool CreateDirStructure(string dirPath)
        {
            try
            {
                Directory.CreateDirectory(dirPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the whole file into content, leaving out its first skipLines lines, and deletes
        /// the file afterwards when deleteAfterRead is set. False when the file can't be read.
        /// </summary>
        public static bool FileReadLineAll(string dirPath, string fileName, bool deleteAfterRead, Encoding encoding, int skipLines, ref string content)
        {
            try
            {
                string file = dirPath + fileName;
                if (!File.Exists(file))
                    return false;

                string[] lines = File.ReadAllLines(file, encoding);
                content = string.Join(Environment.NewLine, lines, Math.Min(skipLines, lines.Length), lines.Length - Math.Min(skipLines, lines.Length));
                if (deleteAfterRead)
                    File.Delete(file);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Turns a server path such as "/a/b" into "\a\b".</summary>
        public static string ConvertToWinPath(string path)
        {
            return path.Replace("/", @"\");
        }
    }
}
