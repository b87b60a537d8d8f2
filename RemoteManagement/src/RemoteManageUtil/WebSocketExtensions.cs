namespace RemoteManagement.RemoteManageUtil
{
    internal static class WebSocketExtensions
    {
        /// <summary>
        /// Sets the ping interval in seconds. Stock WebSocket4Net 0.15 arms its ping timer with
        /// AutoSendPingInterval when the handshake completes, so the new interval holds from the
        /// next connection on.
        /// </summary>
        public static void ChangeAutoSendPingInterval(this WebSocket4Net.WebSocket websocket, int interval)
        {
            websocket.AutoSendPingInterval = interval;
        }
    }
}
