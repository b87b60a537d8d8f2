using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>Scratch folders and the start of the built programs under Mono.</summary>
    internal static class TestPaths
    {
        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bct_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A loopback port that is free now.</summary>
        public static int FreePort()
        {
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static string BinDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>Runs an exe of the build under mono with its local data under home; returns the exit code.</summary>
        public static int RunExe(string exeName, string home, int timeoutMs, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, exeName) + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["XDG_DATA_HOME"] = home;
            using (Process p = Process.Start(psi))
            {
                if (!p.WaitForExit(timeoutMs))
                {
                    p.Kill();
                    throw new TimeoutException(exeName + " did not end");
                }
                return p.ExitCode;
            }
        }
    }
}
