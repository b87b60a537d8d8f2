/*
 * Holds one process-wide view model that tracks whether the scheduler is visible. It notifies
 * data-binding listeners through RaisePropertyChanged and other subscribers through
 * SchedulerVisibleStatusReceived.
 */
namespace TalmeLin.ViewModelServices
{
    using TalmeLin.BaseViewModels;

    public sealed class BackupViewModelService : BaseViewModel
    {
        private static readonly object padlock = new object();
        private static BackupViewModelService instance = null;

        private BackupViewModelService()
        {
        }

        public static BackupViewModelService Instance
        {
            get
            {
                // The outer check skips the lock once the instance exists; the inner check stops a
                // thread that waited on the lock from creating a second instance.
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new BackupViewModelService();
                        }
                    }
                }
                return instance;
            }
        }

        public event SchedulerVisibilityHandler SchedulerVisibleStatusReceived;
        public delegate void SchedulerVisibilityHandler(bool status);

        private bool isSchedulerVisible = false;
        public bool IsSchedulerVisible
        {
            get { return isSchedulerVisible; }
            set
            {
                // Assigning the value already held raises nothing at all.
                if(isSchedulerVisible != value)
                {
                    isSchedulerVisible = value;
                    // SchedulerVisibleStatusReceived fires only when visibility turns on, so its
                    // argument is always true; hiding raises only PropertyChanged.
                    if(value == true)
                    {
                        SchedulerVisibleStatusReceived?.Invoke(this.IsSchedulerVisible);
                    }
                    this.RaisePropertyChanged(nameof(IsSchedulerVisible));
                }
            }
        }
    }
}
