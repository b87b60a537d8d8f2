using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Win32;

namespace IDComponent.Utility
{
    /// <summary>Machine id, operating system, application version, addresses and registry writes.</summary>
    public partial class Util
    {
        /// <summary>
        /// The id of this machine: Windows' MachineGuid, or the systemd/dbus machine id elsewhere.
        /// With upperCase set it is given in capitals without dashes.
        /// </summary>
        public string GetUUID(bool upperCase)
        {
            string uuid = string.Empty;
            try
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    if (key != null)
                        uuid = Convert.ToString(key.GetValue("MachineGuid"));
                }
            }
            catch (Exception)
            { }
            try
            {
                foreach (string file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                {
                    if (string.IsNullOrEmpty(uuid) && File.Exists(file))
                        uuid = File.ReadAllText(file).Trim();
                }
            }
            catch (Exception ex)
            {
                Write_Trace("GetUUID: " + ex.Message);
            }
            if (string.IsNullOrEmpty(uuid))
                uuid = Environment.MachineName;
            return upperCase ? uuid.Replace("-", string.Empty).ToUpperInvariant() : uuid;
        }

        public static string GetOperatingSystem()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>File version of the running program.</summary>
        public static string GetAppVersion()
        {
            try
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>Build date of the running program, MM/dd/yyyy.</summary>
        public static string GetReleaseDate()
        {
            try
            {
                Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                return File.GetLastWriteTime(assembly.Location).ToString("MM/dd/yyyy");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static NetworkInterface[] UpInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback).ToArray();
        }

        /// <summary>First IPv4 address of an active network interface; empty when there is none.</summary>
        public static string GetLocalIPAddress()
        {
            try
            {
                foreach (NetworkInterface nic in UpInterfaces())
                {
                    UnicastIPAddressInformation address = nic.GetIPProperties().UnicastAddresses.FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork);
                    if (address != null)
                        return address.Address.ToString();
                }
            }
            catch (Exception)
            { }
            return string.Empty;
        }

        /// <summary>First IPv4 default gateway of an active network interface; empty when there is none.</summary>
        public static string GetDefaultGateway()
        {
            try
            {
                foreach (NetworkInterface nic in UpInterfaces())
                {
                    GatewayIPAddressInformation gateway = nic.GetIPProperties().GatewayAddresses.FirstOrDefault(g => g.Address.AddressFamily == AddressFamily.InterNetwork);
                    if (gateway != null)
                        return gateway.Address.ToString();
                }
            }
            catch (Exception)
            { }
            return string.Empty;
        }

        /// <summary>
        /// Writes name=value under hive ("HKEY_LOCAL_MACHINE" or "HKEY_CURRENT_USER") and key;
        /// kind names a RegistryValueKind such as "String". False when the write fails.
        /// </summary>
        public static bool WriteIntoRegistry(string hive, string key, string name, string value, string kind)
        {
            try
            {
                RegistryKey root = hive == "HKEY_LOCAL_MACHINE" ? Registry.LocalMachine : Registry.CurrentUser;
                using (RegistryKey subKey = root.CreateSubKey(key.TrimEnd('\\')))
                {
                    subKey.SetValue(name, value, (RegistryValueKind)Enum.Parse(typeof(RegistryValueKind), kind, true));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
