using System;
using System.Globalization;
using IDComponent.AppResource;

namespace IDComponent.Utility
{
    /// <summary>
    /// Account settings of the GUI: the per-user server INI (IBCOMMON\&lt;user&gt;\ + IBWINSERVERINI,
    /// section ELMERAIDRIVE) and text-to-number conversion of its values.
    /// </summary>
    public partial class Util
    {
        /// <summary>Reads key of the user's server INI below dirPath (dirPath + user + "\" + iniFile).</summary>
        public void ReadServerProfile(string dirPath, string iniFile, string section, string key, string username, string password, ref string value)
        {
            ReadUserProfile(dirPath + username.Trim() + @"\", iniFile, section, key, ref value);
        }

        /// <summary>
        /// The value in canonical text form for the type ("int16", "int32", "int64", "double"),
        /// or "0" when it is empty, not a number or out of range.
        /// </summary>
        public static string ConvertToType(string type, string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value) || value.Trim().Length == 0)
                    return "0";
                value = value.Trim();
                switch (type.ToLowerInvariant())
                {
                    case "int16":
                        return Convert.ToInt16(value, CultureInfo.InvariantCulture).ToString();
                    case "int32":
                        return Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString();
                    case "int64":
                        long lValue;
                        if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue))
                            return lValue.ToString();
                        return Convert.ToInt64(Convert.ToDouble(value, CultureInfo.InvariantCulture)).ToString();
                    case "double":
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    default:
                        return "0";
                }
            }
            catch (Exception)
            {
                return "0";
            }
        }
    }
}
