namespace IxteZo.AdvanceBackupModel
{
    /// <summary>
    /// The model of this screen; the class that implements it declares no members yet.
    /// </summary>
    interface IAdvanceBackupModel
    {
    }
}
