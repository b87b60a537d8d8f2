/*
 * Declares a callback type that takes a local path string, and an enum of six change kinds
 * numbered from Unknown at zero.
 */
namespace BrimeRel
{
    using IDComponent;
    using System.ServiceProcess;
    using System.Management;
    using IDComponent.Utility;
    using RemoteManagement.RemoteManageUtil;

    public delegate void SessionChangedDelegate(string localPath);

    public enum CDPChangeType
    {
        Unknown = 0,
        Added = 1,
        Removed = 2,
        Modified = 3,
        OldName = 4,
        NewName = 5
    }
}
