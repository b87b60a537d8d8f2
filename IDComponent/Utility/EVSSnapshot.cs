using System;

namespace IDComponent.Utility
{
    /// <summary>Date range of the snapshot shown in a restore tree.</summary>
    public class EVSSnapshot
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
