using System;
using IDComponent.AppResource;
using Microsoft.Win32;

namespace IDComponent.Utility
{
    public static partial class DeleteComputerUtil
    {
        /// <summary>
        /// Marks the computer as deleted from the remote console for the user's profile (the
        /// _RMDelete value IsComputerDeleted reads); false when it could not be written.
        /// </summary>
        public static bool DeleteComputer(string username, string profilename)
        {
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                try
                {
                    using (RegistryKey key = root.CreateSubKey(@"SOFTWARE\" + ResourceDictionary.Resources.GetResource("IDREGPATH") + @"\" + username))
                    {
                        key.SetValue(profilename + "_RMDelete", "1");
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
