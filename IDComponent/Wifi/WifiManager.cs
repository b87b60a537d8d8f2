/*
 * Reads the current SSID from netsh output and the default gateway. The shares saved in
 * WifiDetails.txt are attached only when the file was written for that same network. Every failure
 * is swallowed, and the fields filled before it are kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IDComponent.AppResource;
using IDComponent.Utility;

namespace IDComponent.Wifi
{
    /// <summary>
    /// The Wi-Fi network the machine is on (netsh, Windows) with the shares saved for it in
    /// IBCOMMON\WifiDetails.txt (first line the SSID, then one share a line).
    /// </summary>
    public class WifiManager
    {
        private static readonly WifiManager instance = new WifiManager();

        public static WifiManager Instance
        {
            get { return instance; }
        }

        /// <summary>The connected network; SSID is empty when there is none or it can't be read.</summary>
        public WifiDetails GetConnectedWifiDetails()
        {
            // Fields start non-null, so callers get empty values rather than null even when a step
            // throws.
            WifiDetails details = new WifiDetails { SSID = string.Empty, SharedFolders = new List<string>(), GatewayIP = string.Empty };
            try
            {
                details.GatewayIP = Util.GetDefaultGateway();
                ProcessStartInfo psi = new ProcessStartInfo("netsh", "wlan show interfaces") { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true };
                using (Process p = Process.Start(psi))
                {
                    string output = p.StandardOutput.ReadToEnd();
                    // The output is read to its end before the wait, which is capped at five
                    // seconds.
                    p.WaitForExit(5000);
                    // Prefers a line where SSID is followed directly by another character, such as
                    // "SSID:Home". Otherwise it takes the first line starting with "SSID ". A line
                    // starting with BSSID never matches.
                    string line = output.Split('\n').Select(x => x.Trim()).FirstOrDefault(x => x.StartsWith("SSID") && !x.StartsWith("SSID "));
                    line = line ?? output.Split('\n').Select(x => x.Trim()).FirstOrDefault(x => x.StartsWith("SSID "));
                    if (line != null && line.Contains(':'))
                        details.SSID = line.Substring(line.IndexOf(':') + 1).Trim();
                }
                string file = Util.GetLocalPath() + ResourceDictionary.Resources.GetResource("IBCOMMON") + @"\WifiDetails.txt";
                if (File.Exists(file))
                {
                    string[] lines = File.ReadAllLines(file);
                    // Shares count only when the trimmed first line equals the SSID; blank share
                    // lines are dropped.
                    if (lines.Length > 0 && lines[0].Trim() == details.SSID)
                        details.SharedFolders.AddRange(lines.Skip(1).Where(x => x.Trim().Length > 0));
                }
            }
            catch (Exception)
            { }
            return details;
        }
    }

    public class WifiDetails
    {
        public string SSID { get; set; }
        public List<string> SharedFolders { get; set; }
        public string GatewayIP { get; set; }
    }
}
