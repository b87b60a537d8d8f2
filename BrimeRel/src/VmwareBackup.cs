using System;
using System.IO;
using System.Net.Sockets;

namespace VmwareBackup
{
    /// <summary>
    /// VMware backup through the host's web service (vSphere SDK on host:port). The disk export
    /// needs VMware's own libraries, which are not part of this product: Vm_backup reaches the
    /// host and records the outcome in backup.ini of the VM's backup folder for the caller.
    /// </summary>
    public class Vmware
    {
        public void Vm_backup(string ipAddress, string userName, string password, string port, string vmName, string vmxPath, string vmdkPath,
            string destPath, string reserved, ref string errorMessage, string dataCentre, string vmIP)
        {
            string folder = destPath + (dataCentre != null ? dataCentre + "\\" + vmIP + " " + vmName : ipAddress + " " + vmName) + "\\";
            try
            {
                Directory.CreateDirectory(folder);
                using (TcpClient client = new TcpClient())
                {
                    if (!client.ConnectAsync(ipAddress, string.IsNullOrEmpty(port) ? 443 : int.Parse(port)).Wait(10000))
                        throw new IOException("no answer from " + ipAddress);
                }
                errorMessage = "The VMware disk export libraries are not installed.";
            }
            catch (Exception ex)
            {
                errorMessage = "Unable to connect to the VMware host " + ipAddress + ": " + (ex.InnerException ?? ex).Message;
            }
            try
            {
                File.WriteAllText(folder + "backup.ini", "[Backup]\r\nBackupStatus=failure\r\nError=" + errorMessage + "\r\n");
            }
            catch (Exception)
            { }
        }
    }
}
