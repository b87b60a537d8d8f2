using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using IDComponent.Utility;

namespace BrimeRel
{
    /// <summary>
    /// Helpers of the service host: the module path, the user data path the service works on and
    /// the event log.
    /// </summary>
    internal class ServiceUtil
    {
        /// <summary>Full path of the service module.</summary>
        public string GetWindowModuleFileName()
        {
            try
            {
                return Assembly.GetExecutingAssembly().Location;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gives the exe folder (ending in a separator) and the local data path of the product.
        /// The local path stays empty while the data folder has not been made yet, so the caller
        /// falls back to the path saved beside the exe.
        /// </summary>
        public void GetLocalandAppDataPath(ref string localPath, ref string exePath)
        {
            try
            {
                string module = GetWindowModuleFileName();
                exePath = Path.GetDirectoryName(module) + Path.DirectorySeparatorChar;
                string path = Util.GetLocalPath();
                if (Directory.Exists(path))
                    localPath = path;
            }
            catch (Exception)
            {
                localPath = string.Empty;
            }
        }

        /// <summary>Writes an error entry under the service's name; failures are ignored.</summary>
        public void WriteEntryToEventLog(string message)
        {
            try
            {
                string source = IDComponent.AppResource.ResourceDictionary.Resources.GetResource("ServiceName");
                if (!EventLog.SourceExists(source))
                    EventLog.CreateEventSource(source, "Application");
                EventLog.WriteEntry(source, message, EventLogEntryType.Error);
            }
            catch (Exception)
            {
            }
        }
    }
}
