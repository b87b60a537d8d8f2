/*
 * Xunit tests that drive DatabaseInterface against a master catalogue (user.ibds) in a fresh
 * temporary folder, together with the journal databases that record changes beside it.
 * NewCatalogue opens a master, has Journal open a second DatabaseInterface on the same folder to
 * record five files, and then merges that journal with CleanupDataBase, so most tests start from
 * the same five-file catalogue. Search runs ProcessSearchResults into search.txt and flattens each
 * XML line into "type|name|size|date|version", sorted ordinally so that output order never
 * matters, and Sorted orders the expected lists the same way. PortableFile writes files in the
 * portable layout used by the rebuild tests, and OpenFiles lists this process's open file handles
 * through /proc/self/fd.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using IDComponent.AppResource;
using IDComponent.Utility;
using SqliteDatabase;
using Xunit;

namespace Tests
{
    /// <summary>The local catalogue (LDB) jobs of DatabaseInterface, run as its callers run them.</summary>
    public class SqliteDatabaseTests
    {
        /// <summary>
        /// The master file name passed to every initialize, cleanup and quota call; journal files
        /// (*.ibt) appear beside it in the same folder.
        /// </summary>
        private const string MainDB = "user.ibds";
        /// <summary>
        /// Timestamps in the same yyyy/MM/dd HH:mm:ss form that the catalogue stores; searches and
        /// lookups are expected to give them back unchanged.
        /// </summary>
        private const string T1 = "2024/01/02 03:04:05";
        private const string T2 = "2024/06/07 08:09:10";

        /// <summary>One journal: open a new .ibt beside the master, record the changes, close it.</summary>
        private static void Journal(string dir, Action<DatabaseInterface> changes)
        {
            int err = 0;
            DatabaseInterface journal = new DatabaseInterface(dir, "user", dir);
            // Mode 0 opens a journal rather than the master; the initialization test shows that
            // this mode leaves an *.ibt file holding FILE_TABLE_TEMP.
            Assert.True(journal.InitializeDataBase("app", dir, MainDB, 0, ref err));
            changes(journal);
            // The journal is closed before returning, so the CleanupDataBase that follows each
            // call to Journal merges a finished journal.
            journal.UnInitializeDatabase();
        }

        private static void Insert(DatabaseInterface j, string path, string lmd, long size, int version, int commit = 1)
        {
            int err = 0;
            // The size goes in as text, and the remaining fields get fixed placeholder values
            // ("NA", 0, 1). The tests later see "NA" as the sync value of files inserted this way.
            Assert.True(j.InsertRecord(path, lmd, size.ToString(), "", "", version, 0, commit, "NA", "NA", 0, "NA", 1, 0, ref err));
            Assert.Equal(0, err);
        }

        /// <summary>An open master holding five files, journalled and merged as the service does.</summary>
        private static DatabaseInterface NewCatalogue(out string dir)
        {
            int err = 0;
            // A trailing slash is added because every path below is built by plain concatenation
            // (dir + name).
            dir = TestPaths.NewTempDir() + "/";
            DatabaseInterface master = new DatabaseInterface(dir, "user", dir);
            Assert.True(master.InitializeDataBase("app", dir, MainDB, 1, ref err));
            Journal(dir, j =>
            {
                Insert(j, "/D/docs/Report.doc", T1, 100, 1);
                Insert(j, "/D/docs/notes.txt", T1, 200, 1);
                Insert(j, "/D/docs/reports/report2.doc", T1, 300, 2);
                Insert(j, "/D/e.txt", T1, 50, 1);
                Insert(j, "/D/gone/g.txt", T1, 70, 1);
                // A record with an empty path and commit 2 closes this batch; later journals end
                // the same way after their updates and deletes. Sizes total 100+200+300+50+70 =
                // 720, the figure the quota test expects; the /D/docs tree alone totals 600 over 3
                // files.
                Insert(j, "", "", 0, 0, 2);
            });
            // Merging must succeed and must use up the journal, so no *.ibt or partly written
            // *.ibt* file may remain.
            Assert.True(master.CleanupDataBase("user", dir, MainDB, 0));
            Assert.Empty(Directory.GetFiles(dir, "*.ibt*"));
            return master;
        }

        /// <summary>Runs a search and returns its items as "type|name|size|date|version".</summary>
        private static List<string> Search(DatabaseInterface db, string dir, string relPath, string pattern, int withFolders)
        {
            int err = 0;
            string output = dir + "search.txt";
            // Any earlier output is deleted, so a search that writes nothing yields an empty list
            // instead of the previous results.
            File.Delete(output);
            // term.txt is the cancel file the search checks; the search test writes "3" into it
            // and then expects no items.
            db.ProcessSearchResults(dir, relPath, pattern, "0", "term.txt", output, "100", withFolders, ref err);
            List<string> items = new List<string>();
            // A missing output file counts as no results.
            foreach (string line in File.Exists(output) ? File.ReadAllLines(output) : new string[0])
            {
                if (line.Trim().Length == 0)
                    continue;
                XElement e = XElement.Parse(line);
                // Folder items have no file_ver, so the attribute cast gives null and string.Join
                // writes it as empty, for example "D|/D/docs/reports/|0|" + T1 + "|". Folder names
                // keep their leading and trailing slashes, while file names have no leading slash.
                items.Add(string.Join("|", (string)e.Attribute("restype"), (string)e.Attribute("fname"), (string)e.Attribute("size"),
                                      (string)e.Attribute("mod_time"), (string)e.Attribute("file_ver")));
            }
            items.Sort(StringComparer.Ordinal);
            return items;
        }

        /// <summary>
        /// Builds an expected list in the same ordinal order that Search returns, so Assert.Equal
        /// compares the lists element by element.
        /// </summary>
        private static List<string> Sorted(params string[] items)
        {
            List<string> list = items.ToList();
            list.Sort(StringComparer.Ordinal);
            return list;
        }

        [Fact]
        public void InitializeDataBase_CreatesMasterTablesAndJournals()
        {
            int err = 0;
            string dir = TestPaths.NewTempDir() + "/";
            DatabaseInterface master = new DatabaseInterface(dir, "user", dir);
            // Mode 1 creates the master, which must hold the ibfolder and ibfile tables checked
            // below.
            Assert.True(master.InitializeDataBase("app", dir, MainDB, 1, ref err));
            Assert.True(new DatabaseInterface(dir, "user", dir).InitializeDataBase("app", dir, MainDB, 0, ref err));
            Assert.True(new DatabaseInterface(dir, "user", dir).InitializeDataBase("app", dir, MainDB, 2, ref err));
            Assert.Equal(0, err);
            Assert.True(new DatabaseInterface(dir, "user", dir).InitializeLocalDB("user", "app", dir, MainDB, 1, ref err));
            Assert.Equal(0, err);
            Directory.CreateDirectory(dir + "folder");
            // Opening a name that is a folder is expected to fail.
            Assert.False(new DatabaseInterface(dir, "user", dir).OpenDatabase(dir, "folder/"));
            // Each array gives a database file followed by the tables it must contain; Single()
            // also asserts that exactly one journal and one *.templdb file were created.
            foreach (string[] db in new[] { new[] { MainDB, "ibfolder", "ibfile" },
                                            new[] { Directory.GetFiles(dir, "*.ibt").Single(), "FILE_TABLE_TEMP" },
                                            new[] { Directory.GetFiles(dir, "*.templdb").Single(), "FILE_TABLE_TEMP" } })
            {
                CSSqliteDatabase check = new CSSqliteDatabase();
                // OpenDataBase gives 0 on success and TableExists gives 1 when the table is
                // present, as asserted here.
                Assert.Equal(0, check.OpenDataBase(Path.Combine(dir, db[0])));
                foreach (string table in db.Skip(1))
                    Assert.Equal(1, check.TableExists(table, LOOKUP_TYPE.LOOKUP_TABLE));
                check.CloseDataBase();
            }
        }

        [Fact]
        public void CleanupDataBase_MergesJournalledInsertUpdateRenameAndDelete()
        {
            string dir;
            DatabaseInterface master = NewCatalogue(out dir);
            Journal(dir, j =>
            {
                int err = 0;
                // Report.doc becomes size 150, version 3, modified at T2; the empty update with
                // commit 2 closes this group of changes.
                Assert.True(j.UpdateRecord("/D/docs/Report.doc", T2, "150", 3, 1, "NA", "NA", 0, "NA", ref err));
                Assert.True(j.UpdateRecord("", "", "0", 0, 2, "", "", 0, "", ref err));
                // RenameRecord takes the new path first: notes.txt becomes notes2.txt, and with
                // the folder flag reports/ becomes archive/, carrying report2.doc with it.
                Assert.True(j.RenameRecord("/D/docs/notes2.txt", "/D/docs/notes.txt", false, ref err));
                Assert.True(j.RenameRecord("/D/docs/archive", "/D/docs/reports", true, ref err));
                Assert.True(j.DeleteRecord("/D/e.txt", false, 1, 0, ref err));
                // With the folder flag, deleting /D/gone/ removes g.txt along with the folder, so
                // g.txt is absent from the merged result.
                Assert.True(j.DeleteRecord("/D/gone/", true, 1, 0, ref err));
                Assert.True(j.DeleteRecord("", false, 2, 0, ref err));
                // report2.doc is inserted again under its old path, with 3 and 1 as the last two
                // arguments instead of Insert's 1 and 0. The merged catalogue is still expected to
                // list it only under archive/, with a THUMB of 1.
                Assert.True(j.InsertRecord("/D/docs/reports/report2.doc", T1, "300", "", "", 2, 0, 1, "NA", "NA", 0, "NA", 3, 1, ref err));
                Insert(j, "/D/new.txt", T2, 10, 1);
                Insert(j, "", "", 0, 0, 2);
                Assert.Equal(0, err);
            });
            Assert.True(master.CleanupDataBase("user", dir, MainDB, 0));
            // Expected after the merge: four files. e.txt and g.txt are gone, Report.doc is
            // updated, two entries are renamed, and new.txt is added.
            Assert.Equal(Sorted("F|D/docs/Report.doc|150|" + T2 + "|3", "F|D/docs/notes2.txt|200|" + T1 + "|1",
                                "F|D/docs/archive/report2.doc|300|" + T1 + "|2", "F|D/new.txt|10|" + T2 + "|1"),
                         Search(master, dir, "/", "*", 0));
            CSSqliteDatabase check = new CSSqliteDatabase();
            Assert.Equal(0, check.OpenDataBase(dir + MainDB));
            // Names are stored wrapped in single quotes, so the SQL literal '''report2.doc'''
            // matches the stored text 'report2.doc' with its quotes.
            Assert.Equal(1, check.ExecuteScalar("SELECT THUMB FROM ibfile WHERE NAME = '''report2.doc''';"));
            check.CloseDataBase();

            // A journal that cannot be merged, here into a damaged master, is kept for the next merge.
            master.CloseDatabase();
            byte[] good = File.ReadAllBytes(dir + MainDB);
            // 4096 bytes of 'x' are not a valid SQLite file, so merging into it fails and the
            // result of that call is not checked.
            File.WriteAllText(dir + MainDB, new string('x', 4096));
            Journal(dir, j => { Insert(j, "/D/later.txt", T2, 5, 1); Insert(j, "", "", 0, 0, 2); });
            new DatabaseInterface(dir, "user", dir).CleanupDataBase("user", dir, MainDB, 0);
            // The failed merge must leave exactly one journal, the one holding later.txt.
            Assert.Single(Directory.GetFiles(dir, "*.ibt"));
            File.WriteAllBytes(dir + MainDB, good);
            // Once the good master is restored, a fresh merge applies the journal that was kept.
            Assert.True(new DatabaseInterface(dir, "user", dir).CleanupDataBase("user", dir, MainDB, 0));
            DatabaseInterface merged = new DatabaseInterface(dir, "user", dir);
            Assert.True(merged.OpenDatabase(dir, MainDB));
            Assert.Contains("F|D/later.txt|5|" + T2 + "|1", Search(merged, dir, "/", "*", 0));
        }

        [Fact]
        public void FindFirstItem_FindNextItem_WalkTheFilesUnderAFolder()
        {
            string dir, path = "", lmd = "", size = "", hash = "";
            bool isFile = false;
            int err = 0;
            DatabaseInterface master = NewCatalogue(out dir);
            List<string> items = new List<string>();
            // The first match is already in the ref arguments when FindFirstItem returns true, so
            // the loop records it before calling FindNextItem.
            Assert.True(master.FindFirstItem("/D/docs/", "*", 0, ref path, ref lmd, ref size, ref isFile));
            do
            {
                Assert.True(isFile);
                items.Add(path + "|" + size + "|" + lmd);
            }
            while (master.FindNextItem(ref path, ref lmd, ref size, ref isFile, ref hash, ref err));
            // The walk is expected to end with err set to 1.
            Assert.Equal(1, err);
            items.Sort(StringComparer.Ordinal);
            // Paths come back quoted. The walk covers the whole tree, so report2.doc in the
            // reports subfolder is included, but e.txt, which sits one level up in /D/, is not.
            Assert.Equal(Sorted("'/D/docs/Report.doc'|100|" + T1, "'/D/docs/notes.txt'|200|" + T1, "'/D/docs/reports/report2.doc'|300|" + T1), items);
            Assert.False(master.FindFirstItem("/X/", "*", 0, ref path, ref lmd, ref size, ref isFile));
        }

        [Fact]
        public void FindLevelItem_RaisesOneItemPerSubfolderAndFile()
        {
            string dir;
            int err = 0;
            DatabaseInterface master = NewCatalogue(out dir);
            string root = dir + "disk";
            // The folder tree is also created on disk under root before listing /D/docs/.
            Directory.CreateDirectory(root + "/D/docs/reports");
            List<string> items = new List<string>();
            // Items arrive one by one through the AuthListOutputReceived event, each as one XML
            // line.
            master.AuthListOutputReceived += item => items.Add(item);
            Assert.True(master.FindLevelItem("/D/docs/", null, root, ref err));
            Assert.Equal(0, err);
            items.Sort(StringComparer.Ordinal);
            // Only one level is expected: a folder item for reports with size 0, plus the two
            // direct files; report2.doc, which lies inside reports, is not listed.
            Assert.Equal(Sorted("<item restype=\"D\" size=\"0\" mod_time=\"" + T1 + "\" fname=\"reports\"/>",
                                "<item restype=\"F\" size=\"100\" mod_time=\"" + T1 + "\" fname=\"Report.doc\" file_ver=\"1\"/>",
                                "<item restype=\"F\" size=\"200\" mod_time=\"" + T1 + "\" fname=\"notes.txt\" file_ver=\"1\"/>"), items);
        }

        [Fact]
        public void ProcessSearchResults_WritesMatchingFoldersAndFiles_AndStopsOnTheCancelFile()
        {
            string dir;
            DatabaseInterface master = NewCatalogue(out dir);
            // The pattern REPORT matches Report.doc, report2.doc and the reports folder regardless
            // of case; withFolders = 1 adds the folder item.
            Assert.Equal(Sorted("D|/D/docs/reports/|0|" + T1 + "|", "F|D/docs/Report.doc|100|" + T1 + "|1", "F|D/docs/reports/report2.doc|300|" + T1 + "|2"),
                         Search(master, dir, "/D/", "REPORT", 1));
            // With the cancel file holding "3", the same search is expected to write no items.
            File.WriteAllText(dir + "term.txt", "3");
            Assert.Empty(Search(master, dir, "/D/", "REPORT", 1));
        }

        [Fact]
        public void Findfile_ReturnsTheCataloguedFile()
        {
            string dir, path = "", size = "", lmd = "", sync = "";
            DatabaseInterface master = NewCatalogue(out dir);
            Assert.True(master.Findfile("/D/docs/reports/report2.doc", ref path, ref size, ref lmd, ref sync));
            // The sync value "NA" comes from the placeholders that Insert writes.
            Assert.Equal(new[] { "/D/docs/reports/report2.doc", "300", T1, "NA" }, new[] { path, size, lmd, sync });
            Assert.False(master.Findfile("/D/docs/missing.doc", ref path, ref size, ref lmd, ref sync));
        }

        [Fact]
        public void GetFolderSize_TotalsTheFolderTree()
        {
            string dir, size, count;
            int err = 0;
            DatabaseInterface master = NewCatalogue(out dir);
            DBResult result = master.GetFolderSize("/D/docs", dir + "size.txt", out size, out count, ref err);
            Assert.True(result.IsSuccess);
            // The size is compared as a number: 100+200+300 over the /D/docs tree. The file below
            // must repeat that same text exactly, with " Bytes" appended.
            Assert.Equal(600, double.Parse(size, System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("3", count);
            Assert.Equal("<item folder_size=\"" + size + " Bytes\"/>\n<item files_count=\"3\"/>\n", File.ReadAllText(dir + "size.txt"));
        }

        [Fact]
        public void GetUsedQuota_SumsEveryFile()
        {
            string dir;
            int err = 0;
            DatabaseInterface master = NewCatalogue(out dir);
            // All five files are counted, 100+200+300+50+70 = 720, whether the third argument is
            // "sub" or empty.
            Assert.Equal(720, master.GetUsedQuota(dir, MainDB, "sub", ref err));
            Assert.Equal(720, master.GetUsedQuota(dir, MainDB, "", ref err));
        }

        [Fact]
        public void UpdateDatabaseWithCGIListing_CopiesBackupAndSyncState()
        {
            string dir, path = "", size = "", lmd = "", sync = "";
            int err = 0;
            NewCatalogue(out dir).CloseDatabase();
            // The copy is taken before the journal below, so it still holds e.txt at size 50 and
            // time T1.
            File.Copy(dir + MainDB, dir + "copy.ibds");
            Journal(dir, j =>
            {
                // e.txt is updated in the master to size 55 at T2, with a sync time and a backup
                // set name.
                Assert.True(j.UpdateRecord("/D/e.txt", T2, "55", 1, 1, T2, "2024/06/08 00:00:00", 1, "Default BackupSet", ref err));
                Assert.True(j.UpdateRecord("", "", "0", 0, 2, "", "", 0, "", ref err));
            });
            Assert.True(new DatabaseInterface(dir, "user", dir).CleanupDataBase("user", dir, MainDB, 0));
            // Copies from the merged master into copy.ibds; the test expects the updated size,
            // time and sync time of e.txt to appear in the copy.
            Assert.True(new DatabaseInterface(dir, "user", dir).UpdateDatabaseWithCGIListing(dir + MainDB, dir + "copy.ibds", "", ref err));
            DatabaseInterface copy = new DatabaseInterface(dir, "copy", dir);
            Assert.True(copy.OpenDatabase(dir, "copy.ibds"));
            Assert.True(copy.Findfile("/D/e.txt", ref path, ref size, ref lmd, ref sync));
            Assert.Equal(new[] { "55", T2, "2024/06/08 00:00:00" }, new[] { size, lmd, sync });
            Assert.True(copy.Findfile("/D/gone/g.txt", ref path, ref size, ref lmd, ref sync));
            // g.txt, which the journal did not change, keeps its original size, T1 and the "NA"
            // sync value.
            Assert.Equal(new[] { "70", T1, "NA" }, new[] { size, lmd, sync });
        }

        /// <summary>A file of the portable layout: version marker in its header, size in a _.chk header or a trailer.</summary>
        private static void PortableFile(string path, int version, long size, bool withChk, DateTime lmd)
        {
            // A 222-byte filler, then the marker and a three-digit version (version 4 gives
            // ":IBVER004"), then 20 more filler bytes.
            byte[] data = Encoding.ASCII.GetBytes(new string('x', 222) + ":IBVER" + version.ToString("000") + new string('x', 20));
            if (!withChk)
                data = data.Concat(Encoding.ASCII.GetBytes("IB_SMALL:" + size.ToString("D10") + "0000000000")).ToArray();
            else
                File.WriteAllText(path + "_.chk", ("IB_HEAD:user:" + size + ":" + size + ":").PadRight(64));
            File.WriteAllBytes(path, data);
            // The last access time is what gets set, and the rebuild test expects exactly this
            // time to appear as the file's modification date.
            File.SetLastAccessTime(path, lmd);
        }

        /// <summary>
        /// libc readlink returns the number of bytes written, without a terminating NUL, or -1 on
        /// failure.
        /// </summary>
        [DllImport("libc")]
        private static extern int readlink(string path, byte[] target, int size);

        /// <summary>The files this process holds open.</summary>
        private static List<string> OpenFiles()
        {
            byte[] target = new byte[4096];
            // Math.Max turns a failed readlink (-1) into an empty string; /proc/self/fd exists
            // only on Linux.
            return Directory.GetFileSystemEntries("/proc/self/fd").Select(fd => Encoding.UTF8.GetString(target, 0, Math.Max(0, readlink(fd, target, target.Length)))).ToList();
        }

        [Fact]
        public void ReCreateDataBase_RebuildsTheCatalogueFromAPortableFolder()
        {
            string dir;
            int err = 0;
            // The old five-file catalogue is closed, and none of its entries is expected after the
            // rebuild.
            NewCatalogue(out dir).CloseDatabase();
            string portable = dir + "portable/";
            Directory.CreateDirectory(portable + "D/docs");
            DateTime t = new DateTime(2023, 3, 4, 5, 6, 7);
            PortableFile(portable + "D/docs/big.bin", 4, 12345, true, t);
            PortableFile(portable + "D/docs/small.txt", 2, 42, false, t.AddDays(1));
            PortableFile(portable + "D/docs/large.bin", 3, 98765432, false, t);
            PortableFile(portable + "D/pic.jpg", 1, 777, true, t);
            // The _THSML thumbnail, user.ver and the _.chk files must not appear as catalogue
            // items.
            File.WriteAllText(portable + "D/pic.jpg_THSML", "thumb");
            File.WriteAllText(portable + "user.ver", "5");
            // Folder write times are set to t, so both folders are expected with date d1.
            Directory.SetLastWriteTime(portable + "D", t);
            Directory.SetLastWriteTime(portable + "D/docs", t);
            File.WriteAllText(dir + "term.txt", "0");

            Assert.True(new DatabaseInterface(dir, "user", dir).ReCreateDataBase("user", dir, portable, MainDB, dir + "term.txt", ref err));
            Assert.Equal(0, err);
            // The rebuild must have released the cancel file it was given.
            Assert.DoesNotContain(dir + "term.txt", OpenFiles());
            DatabaseInterface db = new DatabaseInterface(dir, "user", dir);
            Assert.True(db.OpenDatabase(dir, MainDB));
            string d1 = t.ToString("yyyy/MM/dd HH:mm:ss"), d2 = t.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss");
            // Each size comes from its header or trailer, up to 98765432 in the ten-digit trailer,
            // and each version from its :IBVER marker. small.txt, accessed a day later, reports
            // d2.
            Assert.Equal(Sorted("D|/D/|0|" + d1 + "|", "D|/D/docs/|0|" + d1 + "|", "F|D/docs/big.bin|12345|" + d1 + "|4",
                                "F|D/docs/small.txt|42|" + d2 + "|2", "F|D/docs/large.bin|98765432|" + d1 + "|3", "F|D/pic.jpg|777|" + d1 + "|1"),
                         Search(db, dir, "/", "*", 1));
        }

        [Fact]
        public void RsyncLDB_RebuildsAMissingCatalogueFromThePortableDrive()
        {
            ResourceDictionary.Resources.LoadResources(1);
            string root = TestPaths.NewTempDir() + "/", local = root + "local/", dir = local + "IBCOMMON/user/LDB/";
            Util util = new Util(local, TestPaths.BinDir);
            // The profile entries name the user and the portable drive folder that the rebuild
            // reads from.
            util.WriteUserProfile(local + @"IBCOMMON\", "appsettings.ini", "Brivedor", "AppProfileUser", "winuser");
            util.WriteUserProfile(local + @"IBCOMMON\", "appsettings.ini", "Brivedor", "UserName", "user");
            util.WriteUserProfile(local + @"IBCOMMON\", "appsettings.ini", "Brivedor", "PortableDrive", root + "drive");
            // The drive holds the user's files under a product folder followed by the user name.
            Directory.CreateDirectory(root + "drive/BriveDor/user/D/docs");
            PortableFile(root + "drive/BriveDor/user/D/docs/a.txt", 2, 42, false, new DateTime(2023, 3, 4, 5, 6, 7));

            new BrimeRel.RsyncLDB("BrimeRel", local, TestPaths.BinDir).StartRsyncLDB();
            DatabaseInterface db = new DatabaseInterface(dir, "user", dir);
            // The rebuilt catalogue is opened under the name "user", not MainDB.
            Assert.True(db.OpenDatabase(dir, "user"));
            Assert.Equal(Sorted("F|D/docs/a.txt|42|2023/03/04 05:06:07|2"), Search(db, dir, "/", "*", 0));
        }

        [Fact]
        public void Migrate_CopiesTheOldFileTable()
        {
            int err = 0, offset = 0, progress = -1;
            string dir = TestPaths.NewTempDir() + "/";
            CSSqliteDatabase old = new CSSqliteDatabase();
            Assert.Equal(0, old.OpenDataBase(dir + "old.db"));
            // The old layout is a single FILE_TABLE with one Unix-style path and one Windows-style
            // path.
            Assert.True(old.ExecuteDML("CREATE TABLE FILE_TABLE(FILEPATH char(1024) primary key, FILE_LMD char(256), FILE_SIZE __int64);" +
                                       "INSERT INTO FILE_TABLE VALUES('/D/docs/a.txt', '" + T1 + "', 11), ('C:\\work\\b.txt', '" + T2 + "', 22);").IsSuccess);
            old.CloseDataBase();
            DatabaseInterface master = new DatabaseInterface(dir, "user", dir);
            Assert.True(master.InitializeDataBase("app", dir, MainDB, 1, ref err));
            master.MigrationProgressChanged += p => progress = p;
            Assert.True(master.Migrate(dir + "old.db", "PC1", ref offset));
            // Both rows are migrated, so the offset and the last progress report both reach 2.
            Assert.Equal(2, offset);
            Assert.Equal(2, progress);
            // The Windows path C:\work\b.txt is filed under the given machine name, as
            // PC1/C/work/b.txt, and each row gets version 1.
            Assert.Equal(Sorted("F|D/docs/a.txt|11|" + T1 + "|1", "F|PC1/C/work/b.txt|22|" + T2 + "|1"), Search(master, dir, "/", "*", 0));
        }
    }
}
