/*
 * Routes backup traffic between the GUI and the service through the process-wide TCP client
 * wrapper. One lazily created instance subscribes to the wrapper's MessageReceived when first
 * requested. Incoming messages are matched by type and re-raised as typed events; outgoing ones
 * pass straight to the wrapper.
 */
using System;
using IDComponent.TCP;

namespace TalmeLin.TCP
{
    /// <summary>Totals of a backup set while the service enumerates it.</summary>
    public class UpdateStatsToMainUIEventArgs : EventArgs
    {
        public string BackupSetName { get; set; }
        public long FileCount { get; set; }
        public long Size { get; set; }
    }

    /// <summary>
    /// The GUI's link to the service: sends through the program's one TCP client and turns the
    /// service's backup messages into typed events.
    /// </summary>
    public class TCPClientOperations
    {
        private static readonly object instanceLock = new object();
        private static TCPClientOperations instance;

        public event EventHandler<ProgressResponse> BackupProgressResponseReceived;
        public event EventHandler<BackupRestoreResult> BackupCompletedMessageReceived;
        public event EventHandler<BackupEnumerationStats> BackupsetStatsReceived;
        public event EventHandler<UpdateStatsToMainUIEventArgs> EnumerationStatsReceived;

        public static TCPClientOperations Instance
        {
            get
            {
                // The lock ensures concurrent first calls create one instance, and so one
                // subscription to the wrapper; a second would raise every event twice.
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new TCPClientOperations();
                    return instance;
                }
            }
        }

        private TCPClientOperations()
        {
            TCPClientWrapper.Instance.MessageReceived += Client_MessageReceived;
        }

        public void SendMessage(TCPMessage message)
        {
            TCPClientWrapper.Instance.SendMessage(message);
        }

        private void Client_MessageReceived(object sender, TCPMessage message)
        {
            try
            {
                // Messages of any other type are dropped silently.
                if (message is ProgressResponse)
                    BackupProgressResponseReceived?.Invoke(this, (ProgressResponse)message);
                else if (message is BackupRestoreResult)
                    BackupCompletedMessageReceived?.Invoke(this, (BackupRestoreResult)message);
                else if (message is BackupEnumerationStats)
                    BackupsetStatsReceived?.Invoke(this, (BackupEnumerationStats)message);
            }
            catch (Exception ex)
            {
                // A subscriber's exception stops here: it is logged, not passed back to the
                // wrapper, and later subscribers of the same event miss that message.
                TCPServer.WriteLog("TCPClientOperations: " + ex.Message);
            }
        }
    }
}
