namespace TalmeLin.EVSOperations
{
    /// <summary>
    /// To determine the source as Account/LocalComputer/TrashFolder/Selective sync
    /// </summary>
    public enum AuthListType
    {
        OnlineTreeview = 0,
        LocalTreeview = 1,
        TrashTreeview = 2,
        SnaphotTreeview = 3,
        SelectiveSyncTreeview = 4
    }
}
