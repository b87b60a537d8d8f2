using System;

namespace BrimeRel
{
    /// <summary>
    /// Class to hold information for the file changes to display to user
    /// </summary>
    public class CDPNotificationInfo
    {
        /// <summary>
        ///  Changed path name
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Action for the change file
        /// </summary>
        public CDPChangeType Action { get; set; }

        /// <summary>
        /// String representation of the object mainly for serialization purposes
        /// </summary>
        public override string ToString()
        {
            // Joins the name and the numeric value of Action with ">>", e.g. "C:\a.txt>>2"; a file
            // name that itself contains ">>" cannot be split back apart cleanly.
            return FileName + ">>" + (int)Action;
        }
    }
    /// <summary>
    /// Event data that carries one file-change notification to subscribers.
    /// </summary>
    public class CDPNotificationEvent : EventArgs
    {
        public CDPNotificationInfo CDPNotification { get; set; }
    }
}
