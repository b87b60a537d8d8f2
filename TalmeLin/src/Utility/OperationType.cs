/*
 * Names the two operation kinds, backup and restore.
 */
namespace TalmeLin.Utility
{
    public enum OperationType
    {
        Backup,
        Restore
    }
}
