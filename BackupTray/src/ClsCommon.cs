using System;
using Microsoft.Win32;

namespace BackupTray
{
    public static class ClsCommon
    {
        /// <summary>
        /// The proxy set in the Internet Options of the current user (HKCU Internet Settings):
        /// true with server and port filled when a proxy is enabled there. ProxyServer is either
        /// "host:port" or a per-protocol list such as "http=host:port;https=host:port", where the
        /// http entry is taken.
        /// </summary>
        public static bool GetProxyFromIE(ref string server, ref string port)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
                {
                    if (key == null || Convert.ToInt32(key.GetValue("ProxyEnable", 0)) != 1)
                    {
                        return false;
                    }
                    string proxy = Convert.ToString(key.GetValue("ProxyServer", string.Empty));
                    if (proxy.Contains("="))
                    {
                        string chosen = string.Empty;
                        foreach (string entry in proxy.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (entry.Trim().StartsWith("http=", StringComparison.OrdinalIgnoreCase))
                            {
                                chosen = entry.Trim().Substring(5);
                            }
                        }
                        proxy = chosen;
                    }
                    int pos = proxy.LastIndexOf(':');
                    if (pos <= 0)
                    {
                        return false;
                    }
                    server = proxy.Substring(0, pos);
                    port = proxy.Substring(pos + 1);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
