/*
 * Wraps the framework's network availability check and its change notice in one static class. The
 * static constructor subscribes once, on first use of the class, and each change is passed on
 * through AvailabilityChanged with a null sender and the new state.
 */
using System;
using System.Net.NetworkInformation;

namespace IDComponent.Utility.NetworkManager
{
    public class NetworkConnectionStatusChangedArgs : EventArgs
    {
        public bool IsAvailable { get; set; }
    }

    /// <summary>Tells whether a network is available and raises AvailabilityChanged when that changes.</summary>
    public static class NetworkManager
    {
        public static event EventHandler<NetworkConnectionStatusChangedArgs> AvailabilityChanged;

        static NetworkManager()
        {
            try
            {
                // If subscribing throws, the failure is ignored: AvailabilityChanged then never
                // fires, while IsAvailable still answers.
                NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            }
            catch (Exception)
            { }
        }

        public static bool IsAvailable
        {
            get
            {
                try
                {
                    return NetworkInterface.GetIsNetworkAvailable();
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        private static void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // Copied to a local so that an unsubscribe between the null check and the call can't
            // leave it null.
            EventHandler<NetworkConnectionStatusChangedArgs> handler = AvailabilityChanged;
            if (handler != null)
                handler(null, new NetworkConnectionStatusChangedArgs { IsAvailable = e.IsAvailable });
        }
    }
}
