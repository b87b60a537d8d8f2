using System;
using System.IO;
using System.Reflection;
using IDComponent.Connect;
using IDComponent.Utility;

namespace RemoteManagement.RemoteManageUtil
{
    /// <summary>
    /// Key/value storage on the notify server for the polling mode: a persistent channel (ps=1)
    /// per key, holding the encrypted content last written. Process-wide singleton.
    /// </summary>
    public class PersistentStorageReadWrite
    {
        private static readonly object lockinstance = new object();
        private static PersistentStorageReadWrite instance;
        private HttpConnect httpcall;
        private Util objUtil;

        PersistentStorageReadWrite()
        {
            string exepath = Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);
            httpcall = new HttpConnect(Util.GetLocalPath(), exepath);
            objUtil = new Util(Util.GetLocalPath(), exepath);
        }

        public static PersistentStorageReadWrite Instance
        {
            get
            {
                lock (lockinstance)
                {
                    if (instance == null)
                        instance = new PersistentStorageReadWrite();
                    return instance;
                }
            }
        }

        /// <summary>Stores data under key; true when the server took it.</summary>
        public bool Write(string serverip, string portno, string key, string data, string token)
        {
            try
            {
                string reply = NotifyCall.Call(httpcall, objUtil, serverip + ":" + portno, NotifyCall.PUSH, key, data ?? string.Empty, "&" + WebManageConstants.PS + "=1", token);
                if (NotifyCall.IsAuthFailed(reply) || string.IsNullOrEmpty(Util.GetJsonAttribValue(WebManageConstants.TYPE, reply)))
                {
                    RemoteLog.Write_Trace("PersistentStorage write failed for " + key + " : " + reply);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("PersistentStorage Write: " + ex.Message);
                return false;
            }
        }

        /// <summary>Stores the log list under key, as Write does.</summary>
        public bool WriteLog(string serverip, string portno, string key, string data, string token)
        {
            return Write(serverip, portno, key, data, token);
        }

        /// <summary>Stores the remote-manage status (disable/block item) under key, as Write does.</summary>
        public bool WriteRemoteManageStatus(string serverip, string portno, string key, string data, string token)
        {
            return Write(serverip, portno, key, data, token);
        }

        /// <summary>The content stored under key; empty when there is none.</summary>
        public string Read(string serverip, string portno, string key, string token)
        {
            try
            {
                return NotifyCall.Content(NotifyCall.Call(httpcall, objUtil, serverip + ":" + portno, NotifyCall.SUB, key, null, "&" + WebManageConstants.SEQ + "=1&" + WebManageConstants.PS + "=1", token));
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("PersistentStorage Read: " + ex.Message);
                return string.Empty;
            }
        }
    }
}
