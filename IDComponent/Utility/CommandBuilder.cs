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
    }
}
