using System;
using System.Net;
using System.Net.Sockets;
using IDComponent.TCP;

namespace IDComponent.Utility
{
    /// <summary>Whether the backup service can be reached, and the polling state its clients pass around.</summary>
    public partial class Util
    {
        private const int SERVICEPROBETIMEOUT = 1000;

        /// <summary>
        /// True when the backup service is not running: nothing accepts a connection on the
        /// local link's port (TCPClientWrapper.Instance.Port, the TCPPORT resource value), where
        /// the running service always listens.
        /// </summary>
        public static bool IsServiceStopped()
        {
            try
            {
                using (TcpClient probe = new TcpClient())
                {
                    IAsyncResult result = probe.BeginConnect(IPAddress.Loopback, TCPClientWrapper.Instance.Port, null, null);
                    if (!result.AsyncWaitHandle.WaitOne(SERVICEPROBETIMEOUT) || !probe.Connected)
                        return true;
                    probe.EndConnect(result);
                    return false;
                }
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Raised by a screen waiting on the service: Status "1" asks its host to stop polling the
        /// service while a request is pending, "0" to resume.
        /// </summary>
        public class StatusEventArgs : EventArgs
        {
            public StatusEventArgs(string status)
            {
                Status = status;
            }

            public string Status { get; private set; }
        }
    }
}
