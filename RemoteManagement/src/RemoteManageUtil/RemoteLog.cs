/*
 * Appends timestamped trace lines to one shared text file. A static constructor picks the folder
 * once per process, and every write is serialized through a single static lock.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
namespace RemoteManagement.RemoteManageUtil
{
    using IDComponent.AppResource;
    using System.Windows.Forms;
    public class RemoteLog
    {
        private static object lockObj = new object();
        private static string path = string.Empty;

        static RemoteLog()
        {
            // Systems with a major version above 5 use the per-user local application data folder
            // under the resource-named subfolder, while older ones use the executable's folder;
            // the IBCOMMON folder must already exist, because opening the file never creates it.
            if (Environment.OSVersion.Version.Major > 5)
                path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ResourceDictionary.Resources.GetResource("ELMERAIDRIVE") + @"\IBCOMMON\";
            else
                path = Application.StartupPath + @"\IBCOMMON\";
        }

        public static void Write_Trace(string message)
        {
            StreamWriter MyWriter = null;

            try
            {
                lock (lockObj)
                {
                    // Each call opens the file in append mode, writes one UTF-16 line such as
                    // "[MM/dd/yyyy H:mm:ss] - message" and closes it. Any failure, such as a
                    // missing folder or a locked file, is swallowed, so the line is lost and
                    // callers never see an exception.
                    using (MyWriter = new StreamWriter(new FileStream(path + "Remote_Trace.txt", FileMode.Append, FileAccess.Write, FileShare.Write), Encoding.Unicode))
                    {
                        MyWriter.WriteLine(string.Format("[{0}] - {1}", DateTime.Now.ToString("MM/dd/yyyy H:mm:ss"), message));
                        MyWriter.Close();
                        MyWriter.Dispose();
                        MyWriter = null;
                    }
                }

            }
            catch (Exception)
            { }
            finally
            {
                if (MyWriter != null)
                {
                    MyWriter.Close();
                    MyWriter.Dispose();
                }
            }
        }
    }
}
