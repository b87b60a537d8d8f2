
/*
 * Holds shared view-model contracts: an enum of JSON change kinds for files and schedules, and
 * parameterless delegates used as signals. It also has a handler that receives a view model whose
 * window should open, and a struct with a mapped drive's letter, share path, credentials and
 * authentication value. LoadTree is the only signal delegate that returns a result, a bool.
 */
namespace TalmeLin.ViewModels
{
    public enum JsonOperationType
    {
        NewFile,
        NewSchedule,
        Update,
        DeleteSchedule,
        DeleteFile
    }
    public delegate void DefaultEventHandler();
    /// <summary>
    /// to get signal for loading windows for a view model
    /// </summary>
    public delegate void LaunchWindowHandler(TalmeLin.BaseViewModels.BaseViewModel viewModel);

    public delegate bool LoadTree();
    public delegate void ShowExcludeTree();
    public delegate void SaveTreeContents();
    public delegate void ShowBckTree();
    public delegate void HideBackTree();
    public delegate void GoBack();
    public delegate void ModifyBackupSetOpen();
    public delegate void SchedulerOpen();
    public delegate void SendQuotaUpdate();
    public delegate void DeleteSchModel();

    public delegate void ShowPvtEncViewHandler();

    /// <summary>
    /// bucket and file details
    /// </summary>
    public struct MapDetails
    {
        public string driveletter;
        public string sharepath;
        public string username;
        public string Password;
        public int authenticate;
    }
}
