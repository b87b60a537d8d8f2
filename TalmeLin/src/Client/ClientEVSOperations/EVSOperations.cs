/*
 * Drives the external engine for operations such as quota, device lists, folder listings, search
 * and versions. A caller fills an EVSAPIParameters object, optionally setting its operation flags
 * through InitializeOpStruct, then calls either EVS_API_EXECUTE overload. Both overloads hand off
 * to RunEngine, which writes a UTF-8 argument file, starts the engine and waits for it to exit.
 * Results return through the same parameters object: sErrors receives the error file's text or an
 * exception message, and the call returns true only when that text is empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace Client.ClientEVSOperations
{
    /// <summary>
    /// Runs one operation of the command-line engine (resource EngineExe, in the program folder). The
    /// engine gets the path of an argument file of "key=value" lines (optype, username, password,
    /// pvtkey, device_id, devicename, source, dest, portable, local, trash, start, limit, outputlog,
    /// errorlog, terminate); it writes its result
    /// lines (self-closing elements) to the output file and any failure text to the error file,
    /// both under &lt;log path&gt;&lt;sLocalTemp&gt;\, and ends early when its terminate file
    /// (&lt;log path&gt;&lt;sTerminateFile&gt;) holds "3". For a folder listing each output line is also
    /// raised through AuthListOutputReceived; its folder is the one recorded by Util.UpdateModuleString.
    /// </summary>
    public class EVSOperations
    {
        public delegate void AuthListOutputHandler(string authlist);
        public event AuthListOutputHandler AuthListOutputReceived;

        private string m_logPath = string.Empty;
        private string m_exePath = string.Empty;
        private bool m_bRsync;
        private Util objUtil;

        public EVSOperations(string logPath, string exePath, bool bRsync)
        {
            m_logPath = logPath;
            m_exePath = exePath;
            m_bRsync = bRsync;
            objUtil = new Util(logPath, exePath);
        }

        /// <summary>Sets the flag of the named operation ("getquota", "search", ...).</summary>
        public void InitializeOpStruct(string sOpType, ref GlobalType.OperationTypes opStruct)
        {
            // Replaces the whole struct, so flags from an earlier call never carry over; an
            // unrecognised name leaves every flag false.
            opStruct = new GlobalType.OperationTypes();
            switch (sOpType)
            {
                // Both quota names set the same two flags, getquota and getquotasize.
                case "getquota":
                case "getquotafrom":
                    opStruct.getquota = true;
                    opStruct.getquotasize = true;
                    break;
                case "getdbtype":
                    opStruct.getdbtype = true;
                    break;
                case "getdevicelist":
                    opStruct.getdevicelist = true;
                    break;
                case "authlist":
                    opStruct.authlist = true;
                    break;
                case "search":
                    opStruct.search = true;
                    break;
                case "versions":
                    opStruct.versions = true;
                    break;
            }
        }

        public bool EVS_API_EXECUTE(EVSAPIParameters parameters, object param)
        {
            // Takes the device id from objGlobal, or an empty string when objGlobal is null, and
            // the device name from the parameters themselves.
            return RunEngine(parameters, parameters.objGlobal != null ? parameters.objGlobal.DeviceId : string.Empty, parameters.DeviceName);
        }

        public bool EVS_API_EXECUTE(EVSAPIParameters parameters, string sServerRoot, string sDeviceId, string sBucketType, string sDeviceName, object param)
        {
            // Uses the caller's device id and name instead of those held in parameters;
            // sServerRoot and sBucketType are not written to the argument file.
            return RunEngine(parameters, sDeviceId, sDeviceName);
        }

        private bool RunEngine(EVSAPIParameters p, string sDeviceId, string sDeviceName)
        {
            // Plain concatenation, so m_logPath must already end with a separator.
            string tempDir = m_logPath + p.sLocalTemp + "\\";
            try
            {
                Util.CreateDirStructure(tempDir);
                string outputFile = tempDir + p.sOutputLog;
                string errorFile = tempDir + p.sErrorLog;
                string argsFile = tempDir + p.sArgsFile;
                // Clears results from any earlier run, so a leftover error file is not read as
                // this run's failure; File.Delete does not throw when the file is absent.
                File.Delete(outputFile);
                File.Delete(errorFile);

                StringBuilder args = new StringBuilder();
                args.Append("optype=").Append(p.sOpType).Append('\n');
                args.Append("username=").Append(p.sUsername).Append('\n');
                args.Append("password=").Append(p.sPassword).Append('\n');
                args.Append("pvtkey=").Append(p.sPvtKey).Append('\n');
                // The engine receives the id with its wrapper removed, as StripDeviceId describes.
                args.Append("device_id=").Append(StripDeviceId(sDeviceId)).Append('\n');
                args.Append("devicename=").Append(sDeviceName).Append('\n');
                // A folder listing with no source path falls back to the folder stored in
                // Util.ModuleString.
                args.Append("source=").Append(p.strucOptType.authlist && string.IsNullOrEmpty(p.sSourcePath) ? Util.ModuleString : p.sSourcePath).Append('\n');
                args.Append("dest=").Append(p.sDestPath).Append('\n');
                args.Append("portable=").Append(p.objGlobal != null ? p.objGlobal.sPortablePath : string.Empty).Append('\n');
                args.Append("local=").Append(p.bIsLocalBackup ? "1" : "0").Append('\n');
                args.Append("trash=").Append(p.strucSearch.Trash ? "1" : "0").Append('\n');
                args.Append("start=").Append(p.strucSearch.nStartVal).Append('\n');
                // When Limit is off, 0 is sent in place of nMaxLimit.
                args.Append("limit=").Append(p.strucSearch.Limit ? p.strucSearch.nMaxLimit : 0).Append('\n');
                args.Append("outputlog=").Append(outputFile).Append('\n');
                args.Append("errorlog=").Append(errorFile).Append('\n');
                args.Append("terminate=").Append(m_logPath + p.sTerminateFile).Append('\n');
                File.WriteAllText(argsFile, args.ToString(), Encoding.UTF8);

                // The argument file path is quoted so that a path containing spaces reaches the
                // engine as a single argument.
                ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(m_exePath.TrimEnd('\\', '/'), ResourceDictionary.Resources.GetResource("EngineExe")), "\"" + argsFile + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (Process engine = Process.Start(psi))
                {
                    // Blocks the calling thread with no timeout until the engine exits.
                    engine.WaitForExit();
                }

                // Listing lines are raised only when a handler is attached and the engine produced
                // an output file; each line is trimmed before it is raised.
                if (p.strucOptType.authlist && File.Exists(outputFile) && AuthListOutputReceived != null)
                {
                    foreach (string line in File.ReadAllLines(outputFile, Encoding.UTF8))
                        AuthListOutputReceived(line.Trim());
                }
                // Success is judged only by the error file, which must be absent or
                // whitespace-only; the engine's exit code is not consulted.
                p.sErrors = File.Exists(errorFile) ? File.ReadAllText(errorFile, Encoding.UTF8).Trim() : string.Empty;
                return p.sErrors.Length == 0;
            }
            catch (Exception ex)
            {
                // Any exception here, from creating the directory, file I/O or starting the
                // process, is traced and copied into sErrors.
                objUtil.Write_Trace("Error in EVSOperations " + p.sOpType + ": " + ex.Message);
                p.sErrors = ex.Message;
                return false;
            }
        }

        /// <summary>"5c0b" + id + "4b5z" back to the id the engine knows; other values are kept.</summary>
        private static string StripDeviceId(string deviceId)
        {
            // For example, "5c0bABC4b5z" has length 11 and yields Substring(4, 3), which is "ABC".
            // Values of length 8 or less are returned unchanged, and null becomes an empty string.
            if (!string.IsNullOrEmpty(deviceId) && deviceId.Length > 8 && deviceId.StartsWith("5c0b") && deviceId.EndsWith("4b5z"))
                return deviceId.Substring(4, deviceId.Length - 8);
            return deviceId ?? string.Empty;
        }
    }
}
