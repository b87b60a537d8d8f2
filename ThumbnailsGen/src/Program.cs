/*
 * Parses the command-line arguments and configures the static ThumbnailGenerator state, then runs
 * it. The arguments are a list file of image pairs, a destination root, an optional integer passed
 * to LoadResources and an optional dedup flag. Every setting must be assigned before
 * ThumbnailCreation is called, because the generator reads them only through its static
 * properties.
 */
using IDComponent.AppResource;
using IDComponent.Utility;
using System;
using System.IO;
using System.Windows.Forms;

namespace ThumbnailsGen
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                if (args.Length > 0)
                {
                    string _srcImageFilePath = args[0].Trim();
                    string _destRootDirPath = args[1].Trim();
                    // The flag is read from the fourth argument; when it is absent the
                    // non-dedup layout is used.
                    string _isDedupServer = args.Length > 3 ? args[3].Trim() : bool.FalseString;

                    int _guid = 0;

                    if (args.Length > 2)
                    {
                        // A missing or non-numeric third argument leaves _guid at 0, and that 0 is
                        // passed to LoadResources.
                        int.TryParse(args[2], out _guid);
                    }

                    // A quoted destination loses its surrounding quotes. The trailing backslash
                    // added next lets later code append relative paths directly.
                    if (_destRootDirPath.StartsWith("\""))
                    {
                        _destRootDirPath = _destRootDirPath.Trim(new char[] { '"' });
                    }
                    _destRootDirPath = _destRootDirPath + @"\";

                    // When the list file does not exist, nothing runs and the exit code stays 0.
                    if (File.Exists(_srcImageFilePath))
                    {
                        string productId = ResourceDictionary.Resources.GetResource("Id");
                        ResourceDictionary.Resources.LoadResources(_guid);

                        ThumbnailGenerator.ApplicationPath = Application.StartupPath + @"\";
                        ThumbnailGenerator.LocalPath = Util.GetLocalPath();

                        ThumbnailGenerator.SourcePath = _srcImageFilePath;
                        ThumbnailGenerator.DestDirPath = _destRootDirPath;
                        // bool.Parse throws on anything other than true or false (in any case),
                        // and the catch below turns that into exit code 1.
                        ThumbnailGenerator.IsDedupServer = bool.Parse(_isDedupServer);
                        
                        ThumbnailGenerator.ObjUtil = new Util(ThumbnailGenerator.LocalPath, ThumbnailGenerator.ApplicationPath);
                        ThumbnailGenerator.ThumbnailCreation();
                    }
                }
            }
            catch (Exception Ex)
            {
                // ObjUtil is null for any failure before it is assigned, so such errors are
                // written to standard error instead.
                if (ThumbnailGenerator.ObjUtil != null)
                    ThumbnailGenerator.ObjUtil.Write_Trace("Error in ThumbnailCreation - Main(). Reason: " + Ex.Message);
                else
                    Console.Error.WriteLine("Error in ThumbnailCreation - Main(). Reason: " + Ex.Message);
                Environment.ExitCode = 1;
            }
        }
    }
}
