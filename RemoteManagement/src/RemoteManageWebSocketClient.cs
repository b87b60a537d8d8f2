/*
 * Declares a delegate that hands back a response string, and enums naming message channels,
 * database operation kinds, table names, database channel actions and where a server-time update
 * came from.
 */
using WebSocket4Net;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;


namespace RemoteManagement
{
    public delegate void delReturnResponse(string response);
}

namespace RemoteManagement.RemoteManageUtil
{
    /// <summary>
    /// Values follow declaration order from zero, so inserting a member shifts every later value;
    /// for example, all is 0 and scheduler is 1.
    /// </summary>
    public enum ChannelType
    {
        all, scheduler, backupset, settings, treeview, log, backupstatus, restore, progress, startstop, bkpsetnames,
        register, archivecleanup, adoption, defaultbackupset, localbackupset, accstatus, backup, list, connected, 
        closed, getdefaultbkpset, getlocalbkpset, getarchivecleanup, getscheduler, getsettings, getlog, info,
        logdetail, logdelete, errorreport, bkplocsize, setdrive, systime, getpath, setpath, localrestore, restorestop, restoreset,
        update_groups, rename_group, delete_group, lockinfo, heartbeat, policy, timeout, read, schedulerdelete, deletecomputer,
        insert, delete, settingschanged, getstatus, csgetfilter, getadvfilter, validatecs
    }

    public enum DBOperationType
    {
        exact, pkey, custom
    }

    public enum DBTableNames
    {
        all, userinformation, backupset, scheduler, settings, logs, config
    }

    /// <summary>
    /// These names repeat ChannelType members with other values: read is 0 here but 46 in
    /// ChannelType.
    /// </summary>
    public enum DBChannelType
    {
        read,insert,delete
    }

    public enum UpdateServerTimeisCalledFrom
    {
        DBWebsock, DBRestAPI, Websock
    }
}
