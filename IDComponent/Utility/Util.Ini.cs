namespace IDComponent.Utility
{
    /// <summary>
    /// ReadFromIni / WriteIntoIni: the names some callers use for the INI profile access of
    /// ReadUserProfile / WriteUserProfile (Util.Profile.cs), same files and format.
    /// </summary>
    public partial class Util
    {
        /// <summary>Reads key from section of dirPath + iniFile; value is left as it is when the key is missing.</summary>
        public void ReadFromIni(string dirPath, string iniFile, string section, string key, ref string value)
        {
            ReadUserProfile(dirPath, iniFile, section, key, ref value);
        }

        /// <summary>Sets key in section of dirPath + iniFile, creating the folder, file and section as needed.</summary>
        public void WriteIntoIni(string dirPath, string iniFile, string section, string key, string value)
        {
            WriteUserProfile(dirPath, iniFile, section, key, value);
        }
    }
}
