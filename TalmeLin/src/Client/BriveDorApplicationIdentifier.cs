namespace Client
{
    /// <summary>The application kinds, as numbered by the resource "Id".</summary>
    public enum BriveDorApplicationIdentifier
    {
        OnlineBackup = 1,
        Classic_Backup = 2,
        BackCon360 = 3,
        BriveDorForPC = 4
    }
}
