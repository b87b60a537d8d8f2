using System;
using IDComponent.Utility;

namespace IDComponent.Log4NetWrapper
{
    /// <summary>The product's log: one time-stamped line a call in the trace file of the local path.</summary>
    public class Logger
    {
        private static readonly Logger instance = new Logger();

        public static Logger Instance
        {
            get { return instance; }
        }

        private Logger()
        {
        }

        public void WriteLog(string message)
        {
            new Util(Util.GetLocalPath(), AppDomain.CurrentDomain.BaseDirectory).Write_Trace(message);
        }
    }
}
