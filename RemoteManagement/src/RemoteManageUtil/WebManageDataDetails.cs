/*
 * Two data carriers with no behavior. One tags a piece of data with a user, a profile and a
 * ChannelType; the other bundles what a channel needs, including paths, the server address,
 * machine identity and a shared ServerTime.
 */
using System.Collections.Concurrent;
using IDComponent.Utility;
using IDComponent.Connect;
using RemoteManagement.Connect;

namespace RemoteManagement.RemoteManageUtil
{ 
    public class WebManageDataDetails
    {
        public string Username { get; set; }
        public string ProfileName { get; set; }
        public ChannelType DataType { get; set; }
        public string Data { get; set; }
        public object content { get; set; }
        public bool IsPropData { get; set; }
    }

    public class ChannelParams
    {
        public string AppPath { get; set; }
        public string ExePath { get; set; }
        public string Username { get; set; }
        public string UsernameforChannel { get; set; }
        public string ProfileName { get; set; }
        public string ServerIP { get; set; }
        public string PortNo { get; set; }
        public string SytemUUID { get; set; }
        public string MachineName { get; set; }
        /// <summary>
        /// The estimate behind this ServerTime's Token only advances after its StartServerTime has
        /// succeeded.
        /// </summary>
        public ServerTime TokenServerTime { get; set; }
        public bool IsWebSock { get; set; }
    }

    
}
