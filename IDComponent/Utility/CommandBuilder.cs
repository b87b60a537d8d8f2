using System;
using System.Reflection;
using System.Text;

namespace IDComponent.Utility
{
    /// <summary>
    /// Turns the parameters of a backup or restore into the command text that the GUI sends to the
    /// service with ApplicationCommand: one "name=value" line for each field of StructParams, in
    /// declaration order (booleans as 1/0).
    /// </summary>
    public class CommandBuilder
    {
        private GlobalType.StructParams stParams;

        public CommandBuilder(GlobalType.StructParams stParams)
        {
            this.stParams = stParams;
        }

        public override string ToString()
        {
            StringBuilder sbCommand = new StringBuilder();
            foreach (FieldInfo field in typeof(GlobalType.StructParams).GetFields())
            {
                object value = field.GetValue(stParams);
                string sValue = (value is bool) ? (((bool)value) ? "1" : "0") : Convert.ToString(value);
                sbCommand.Append(field.Name).Append('=').Append((sValue ?? string.Empty).Replace("\r", " ").Replace("\n", " ")).Append('\n');
            }
            return sbCommand.ToString();
        }

        /// <summary>The parameters back from the command text (the service's side).</summary>
        public static GlobalType.StructParams Parse(string command)
        {
            object stParams = new GlobalType.StructParams();
            foreach (string line in (command ?? string.Empty).Split('\n'))
            {
                int pos = line.IndexOf('=');
                FieldInfo field = pos > 0 ? typeof(GlobalType.StructParams).GetField(line.Substring(0, pos)) : null;
                if (field == null)
                    continue;
                string sValue = line.Substring(pos + 1);
                field.SetValue(stParams, field.FieldType == typeof(bool) ? (sValue == "1") : Convert.ChangeType(sValue, field.FieldType));
            }
            return (GlobalType.StructParams)stParams;
        }
    }
}
