using System;
using IDComponent.Utility;

namespace AdvanceBackup.SharePoint
{
    /// <summary>The MS SharePoint Server page of the advanced backup control.</summary>
    public class SharePointControl : WorkloadPage
    {

        public SharePointControl()
            : base("MS SharePoint Server", "SharePoint sites", BackupSetType.SharePoint)
        {
        }
    }
}
