/*
 * Two JSON shapes: logchannel, whose setting RemoteUtil.DeserializeContent reads from log content,
 * and ServerWriteResponse, whose backup set map starts empty.
 */
using System.Collections.Generic;
using IDComponent.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RemoteManagement.RemoteManageUtil
{
    public class logchannel
    {
        public string setting { get; set; }
    }

    public class ServerWriteResponse
    {
        public object content { get; set; }
        Dictionary<string, string> backupsetDetails = new Dictionary<string, string>();
        public Dictionary<string, string> BackupsetDetails { get { return backupsetDetails; } set { backupsetDetails = value; } }
    }
}
