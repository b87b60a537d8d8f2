using System.Linq;

namespace TalmeLin.EVSOperations
{
    /// <summary>
    /// Picks which store a delete acts on: device bucket or archive cleanup backup sets.
    /// </summary>
    public enum DeleteType
    {
        RestoreDelete, //Delete from Device Bucket
        ArchiveCleanupDelete //Delete from Archive Cleanup Backup Sets
    }
}
