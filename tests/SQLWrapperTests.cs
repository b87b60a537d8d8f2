using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Ionic.Zip;
using SQLWrapperdll;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The jobs of SQLDetails that run without SQL Server, the helper exe or the kernel32 INI
    /// functions: the .linc zip helpers, the folder cleanup and the cancel check. Paths are built
    /// with backslashes as the backup and restore methods build them.
    /// </summary>
    public class SQLWrapperTests
    {
        /// <summary>A SQLDetails whose trace/cancel folder is apploc, as getlocalapp would set it.</summary>
        private static SQLDetails NewDetails(string apploc)
        {
            Directory.CreateDirectory(Path.Combine(apploc, "IBCOMMON"));
            SQLDetails sql = new SQLDetails();
            Field("sApploc").SetValue(sql, apploc);
            return sql;
        }

        private static FieldInfo Field(string name)
        {
            return typeof(SQLDetails).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        private static string[] Entries(string zip)
        {
            using (ZipFile z = ZipFile.Read(zip))
                return z.Select(e => e.FileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void Zipfile_AddsAtRootDeletesSourceAndReplacesSqldbIni()
        {
            string dir = TestPaths.NewTempDir();
            SQLDetails sql = NewDetails(dir);
            string linc = dir + "\\db.linc";
            File.WriteAllText(dir + "\\Sqldb.ini", "[Backup]\r\nCount=1\r\n");
            File.WriteAllText(dir + "\\[db]_1.dmp", "diff");

            Assert.True(sql.zipfile(linc, dir + "\\[db]_1.dmp"));
            Assert.True(sql.zipfile(linc, dir + "\\Sqldb.ini"));
            Assert.Equal(new[] { "Sqldb.ini", "[db]_1.dmp" }, Entries(linc));
            Assert.False(File.Exists(dir + "\\[db]_1.dmp"));
            Assert.True(File.Exists(dir + "\\Sqldb.ini"));

            // Re-adding Sqldb.ini replaces the entry; a new log joins beside it.
            File.WriteAllText(dir + "\\Sqldb.ini", "[Backup]\r\nCount=2\r\n");
            File.WriteAllText(dir + "\\[db]_1.log", "log");
            Assert.True(sql.zipfile(linc, dir + "\\Sqldb.ini"));
            Assert.True(sql.zipfile(linc, dir + "\\[db]_1.log"));
            Assert.Equal(new[] { "Sqldb.ini", "[db]_1.dmp", "[db]_1.log" }, Entries(linc));

            string filelist = "";
            string outdir = dir + "\\out";
            sql.unzipfile(linc, outdir, ref filelist);
            Assert.Equal("[Backup]\r\nCount=2\r\n", File.ReadAllText(outdir + "\\Sqldb.ini"));

            // A missing source makes no zip.
            Assert.False(sql.zipfile(dir + "\\none.linc", dir + "\\missing.dmp"));
            Assert.False(File.Exists(dir + "\\none.linc"));
        }

        [Fact]
        public void RestoreSteps_UnzipAllOrOneLogThenDeleteAllButSqldbIni()
        {
            string dir = TestPaths.NewTempDir();
            SQLDetails sql = NewDetails(dir);
            string linc = dir + "\\db.linc";
            using (ZipFile z = new ZipFile())
            {
                z.AddEntry("Sqldb.ini", "[Backup]\r\nCount=3\r\n");
                z.AddEntry("[db]_1.dmp", "diff");
                z.AddEntry("[db]_1.log", "log1");
                z.AddEntry("[db]_2.log", "log2");
                z.AddEntry("../outside.txt", "x");
                z.Save(linc);
            }
            Assert.True(sql.checkincrementalfile(3, linc));
            Assert.False(sql.checkincrementalfile(2, linc));
            Assert.False(sql.checkincrementalfile(3, dir + "\\missing.linc"));

            // A diff set: everything inside the restore folder is extracted and listed.
            string dest = dir + "\\restore\\db";
            string filelist = "";
            sql.unzipfile(linc, dest, ref filelist);
            Assert.Equal("#Sqldb.ini#[db]_1.dmp#[db]_1.log#[db]_2.log", filelist);
            Assert.Equal("log2", File.ReadAllText(dest + "\\[db]_2.log"));
            Assert.False(File.Exists(dir + "\\restore\\outside.txt"));
            sql.Deleteunzipfiles(dest, filelist);
            Assert.Equal(new[] { "Sqldb.ini" }, Directory.GetFiles(dest).Select(Path.GetFileName).ToArray());

            // An inc set: one log at a time, by its exact name.
            sql.unzipfile_specific(linc, dest, "[db]_2");
            sql.unzipfile_specific(linc, dest, "[DB]_1");
            Assert.Equal(new[] { "Sqldb.ini", "[db]_2.log" }, Directory.GetFiles(dest).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray());
        }

        [Fact]
        public void DeleteBackupsetfolder_RemovesTheTreeButNeverAShortPath()
        {
            string dir = TestPaths.NewTempDir();
            string set = dir + "\\srv\\db";
            Directory.CreateDirectory(set + "\\sub");
            File.WriteAllText(set + "\\sub\\[db].dmp", "full");
            File.SetAttributes(set + "\\sub\\[db].dmp", FileAttributes.ReadOnly);
            SQLDetails.DeleteBackupsetfolder(set);
            Assert.False(Directory.Exists(set));
            Assert.True(Directory.Exists(dir + "\\srv"));

            string cwd = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = dir;
                Directory.CreateDirectory("ab");
                SQLDetails.DeleteBackupsetfolder("ab");
                Assert.True(Directory.Exists(Path.Combine(dir, "ab")));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void ExecuteShell_KillsTheHelperWhenSchTermSaysThree()
        {
            string dir = TestPaths.NewTempDir();
            Directory.CreateDirectory(Path.Combine(dir, "IBCOMMON"));
            SQLDetails sql = new SQLDetails();
            // The entry points set the folder from getlocalapp, which reads IBLocalAppPath.txt
            // beside the DLL (written in UTF-16 by the service).
            string pointer = Path.Combine(Path.GetDirectoryName(typeof(SQLDetails).Assembly.Location), "IBLocalAppPath.txt");
            try
            {
                File.WriteAllText(pointer, dir + "\r\n", System.Text.Encoding.Unicode);
                Field("sApploc").SetValue(sql, sql.getlocalapp());
            }
            finally
            {
                File.Delete(pointer);
            }
            Assert.Equal(Path.GetDirectoryName(pointer), sql.getlocalapp());

            File.WriteAllText(dir + "\\sch_term.txt", "0\r\n");
            Stopwatch sw = Stopwatch.StartNew();
            sql.ExecuteShellforSQLExchange("sleep", "1");
            Assert.False((bool)Field("nchkcancel").GetValue(sql));
            Assert.True(sw.Elapsed.TotalSeconds >= 1);

            File.WriteAllText(dir + "\\sch_term.txt", "3\r\n");
            sw.Restart();
            sql.ExecuteShellforSQLExchange("sleep", "30");
            Assert.True(sw.Elapsed.TotalSeconds < 10);
            Assert.True((bool)Field("nchkcancel").GetValue(sql));
            Assert.Contains("Cancelled by user true", File.ReadAllText(dir + "\\IBCOMMON\\SQLtrace.txt"));

            // During a restore a cancel is never reported.
            Field("nrestore").SetValue(sql, true);
            Assert.False(sql.Checkforcancel());
        }
    }
}
