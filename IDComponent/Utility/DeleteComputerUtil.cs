/*
 * IsComputerDeleted tries HKLM, then HKCU; the first hive whose key holds "1" gives true, while a
 * missing key or value, another value or a registry error moves on to the next hive, and false
 * follows if neither matches.
 */
using System;
using IDComponent.AppResource;
using Microsoft.Win32;

namespace IDComponent.Utility
{
    /// <summary>
    /// The "computer deleted from the remote console" marker: registry value
    /// SOFTWARE\&lt;IDREGPATH&gt;\&lt;user&gt;\&lt;profile&gt;_RMDelete, "1" while the deletion stands.
    /// </summary>
    public static partial class DeleteComputerUtil
    {
        public static bool IsComputerDeleted(string username, string profilename)
        {
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                try
                {
                    using (RegistryKey key = root.OpenSubKey(@"SOFTWARE\" + ResourceDictionary.Resources.GetResource("IDREGPATH") + @"\" + username))
                    {
                        // Convert.ToString turns a missing value (null) into an empty string.
                        if (key != null && Convert.ToString(key.GetValue(profilename + "_RMDelete")) == "1")
                            return true;
                    }
                }
                catch (Exception)
                { }
            }
            return false;
        }
    }
}
