using System;
using IDComponent.TCP;

namespace TalmeLin.TCP
{
    /// <summary>
    /// The tray's own link to the service, made by CreateClient; raises the progress of running
    /// jobs.
    /// </summary>
    public class TCPTrayClientOperations
    {
        private static readonly object instanceLock = new object();
        private static TCPTrayClientOperations instance;
        private TCPClient client;

        public event EventHandler<ProgressResponse> BackupProgressResponseReceived;

        public static TCPTrayClientOperations Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new TCPTrayClientOperations();
                    return instance;
                }
            }
        }

        /// <summary>Connects to the service once; later calls keep the existing link.</summary>
        public void CreateClient()
        {
            lock (instanceLock)
            {
                if (client != null)
                    return;
                client = new TCPClient();
                client.MessageReceived += Client_MessageReceived;
            }
            client.StartListening();
        }

        /// <summary>Sends through the tray's link, making it first when needed.</summary>
        public void SendMessage(TCPMessage message)
        {
            CreateClient();
            client.SendMessage(message);
        }

        private void Client_MessageReceived(object sender, TCPMessage message)
        {
            if (message is ProgressResponse)
                BackupProgressResponseReceived?.Invoke(this, (ProgressResponse)message);
        }
    }
}
