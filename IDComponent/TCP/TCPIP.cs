/*
 * Creates one TCPServer on the first read of Instance and returns that same object afterwards; the
 * lock makes racing first reads share it. Nothing here calls Start.
 */
using IDComponent.TCP;

namespace IDComponent
{
    /// <summary>The service's single TCP server, on the TCPPORT resource value.</summary>
    public static class TCPIP
    {
        private static readonly object instanceLock = new object();
        private static TCPServer instance;

        public static TCPServer Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (instance == null)
                        instance = new TCPServer();
                    return instance;
                }
            }
        }
    }
}
