namespace IDComponent.Utility
{
    /// <summary>
    /// State of one engine job: application kind, portable (local backup) path, device, and the
    /// abort/cancel flags a job sets when it is stopped.
    /// </summary>
    public class EVSGlobals
    {
        public int IDRIVEAPPLICATION;
        public string sPortablePath = string.Empty;
        public string DeviceId = string.Empty;
        public string DeviceName = string.Empty;
        public bool OPER_ABORT;
        public bool OPER_CANCEL;
    }
}
