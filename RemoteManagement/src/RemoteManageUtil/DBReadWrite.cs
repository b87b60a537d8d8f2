/*
 * Sends database requests to the server over a WebSocket, with retries, through one shared
 * instance. The public ProcessRequest maps a ChannelType to a table and packs the content details
 * into a DBReadWriteRequest. The private overload serializes that to JSON, Base64-encodes it and
 * hands it to a fresh DBWebsock on each attempt. When a reply carries 4009 and a handler is
 * subscribed to UpdateWebsockServerToken, the token is replaced from that handler before the next
 * attempt. Exceptions are caught and returned as a DBResult with Status false.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Reflection;
using IDComponent.Connect;
using IDComponent.Utility;
using Newtonsoft.Json;

namespace RemoteManagement.RemoteManageUtil
{
    class DBReadWrite
    {
        string APPPATH = string.Empty;
        string EXEPATH = string.Empty;
        string IBCOMMON = string.Empty;
        string IBWINSERVERINI = string.Empty;
        string IBWINIDRIVEINI = string.Empty;
        string ELMERAIDRIVE = string.Empty;

        private readonly AutoResetEvent RequsetProcessStartSignal;
        private Queue<DBReadWriteRequest> qReadWriteRequest;
        Util objUtil;

        /// <summary>
        /// Subscribers return the token to use next. With no subscriber, a 4009 reply is retried
        /// with the same token.
        /// </summary>
        public event websockservertokenupdate UpdateWebsockServerToken;

        public delegate string websockservertokenupdate(UpdateServerTimeisCalledFrom updateServerTimeisCalledFrom);

        /// <summary>
        /// Private, so Instance is the only way to get an object. EXEPATH is given a trailing
        /// backslash before Util is built from it.
        /// </summary>
        DBReadWrite()
        {
            APPPATH = Util.GetLocalPath();
            EXEPATH = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            if (!EXEPATH.EndsWith("\\"))
                EXEPATH += "\\";

            this.qReadWriteRequest = new Queue<DBReadWriteRequest>();
            this.RequsetProcessStartSignal = new AutoResetEvent(true);
            objUtil = new Util(APPPATH, EXEPATH);
        }

        static object lockinstance = new object();

        private static DBReadWrite instance;

        /// <summary>
        /// Creates the single instance lazily with double-checked locking. The outer null test
        /// skips the lock once the instance exists. The inner test stops two threads that both saw
        /// null from creating two instances.
        /// </summary>
        public static DBReadWrite Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockinstance)
                    {
                        if (instance == null)
                        {
                            instance = new DBReadWrite();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Copies the content details, token and DB channel type into a request, then picks the
        /// table from channelType. Several channel types share a table: backupstatus, startstop,
        /// register and adoption all go to userinformation. Any exception returns an empty
        /// DBResult, with Status false and Data null.
        /// </summary>
        public DBResult ProcessRequest(string ip, string portno, string dbpath, ContentDetails contentdetails, object content, ChannelType channelType, string token, DBChannelType dBChannelType = DBChannelType.insert)
        {
            DBReadWriteRequest drrequest = new DBReadWriteRequest();
            try
            {
                drrequest.channeltype = dBChannelType;
                drrequest.cname = contentdetails.cname;
                drrequest.aname = contentdetails.aname;
                drrequest.pname = contentdetails.pname;
                drrequest.mid = contentdetails.mid;
                drrequest.content = content;
                drrequest.token = token;

                switch (channelType)
                {
                    case ChannelType.backupstatus:
                    case ChannelType.startstop:
                    case ChannelType.register:
                        {
                            drrequest.table = DBTableNames.userinformation;
                            break;
                        }
                    case ChannelType.backupset:
                    case ChannelType.defaultbackupset:
                    case ChannelType.localbackupset:
                        {
                            drrequest.table = DBTableNames.backupset;
                            break;
                        }

                    case ChannelType.scheduler:
                    case ChannelType.schedulerdelete:
                        {
                            drrequest.table = DBTableNames.scheduler;
                            break;
                        }

                    case ChannelType.settings:
                        {
                            drrequest.table = DBTableNames.settings;
                            break;
                        }

                    case ChannelType.log:
                        {
                            drrequest.table = DBTableNames.logs;
                            break;
                        }

                    case ChannelType.archivecleanup:
                        {
                            drrequest.table = DBTableNames.config;
                            break;
                        }

                    case ChannelType.adoption:
                        {
                            drrequest.table = DBTableNames.userinformation;
                            break;
                        }

                    case ChannelType.all:
                        {
                            drrequest.table = DBTableNames.all;
                            break;
                        }
                    // An unlisted channel type is only logged. The request still goes out, with
                    // table left at the enum's default value.
                    default:
                        {
                            RemoteLog.Write_Trace("ProcessRequest no type found :" + channelType.ToString());
                            break;
                        }
                }

                return ProcessRequest(ip, portno, dbpath, drrequest);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("ProcessRequestDB with content: " + ex.Message);
                return new DBResult();
            }
        }

        /// <summary>
        /// Sends the request in up to three attempts and returns the last DBResult. The 5-second
        /// wait follows every failed attempt, including the last. Example: three failures run
        /// attempt 1, wait, attempt 2, wait, attempt 3, wait, then return the failure after 15
        /// seconds of sleeping.
        /// </summary>
        private DBResult ProcessRequest(string ip, string portno, string dbpath, DBReadWriteRequest request)
        {
            int iRecover = 3;
            try
            {
                DBResult dbResult;
                DBJsonFormat objDBJsonFormat = new DBJsonFormat
                {
                    channeltype = request.channeltype.ToString(),
                    table = request.table.ToString(),
                    cname = request.cname,
                    aname = request.aname,
                    pname = request.pname,
                    mid = request.mid,
                    content = request.content,
                };

                // Only inserts get an operation: custom when the table is all, pkey otherwise.
                // Other channel types serialize operation as null.
                if (request.channeltype == DBChannelType.insert)
                {
                    objDBJsonFormat.operation = (request.table == DBTableNames.all) ? DBOperationType.custom.ToString() : DBOperationType.pkey.ToString();
                }

                string request_json = JsonConvert.SerializeObject(objDBJsonFormat);

                // The GUID ties together this request's log lines, including the Before and After
                // lines written around a token refresh.
                string requestIdentifier = Guid.NewGuid().ToString();
                RemoteLog.Write_Trace("DB request: " + requestIdentifier + "   ::   " + Util.EncryptContent(request_json));

                UpdateServerTimeisCalledFrom updateServerTimeisCalledFrom = UpdateServerTimeisCalledFrom.DBWebsock;
                do
                {
                    // A new DBWebsock on each attempt, because each one holds its own signal and
                    // result for a single exchange.
                    DBWebsock objWebsock = new DBWebsock();
                    dbResult = objWebsock.StartWebsock("wss://" + ip + ":" + portno + "/" + WebManageConstants.EVSNOTIFY_WS + WebManageConstants.EVSNOTIFYDB + dbpath, Util.ConvertToBase64(request_json), request.token);
                    updateServerTimeisCalledFrom = UpdateServerTimeisCalledFrom.DBWebsock;

                    // The refresh does not check Status. It runs whenever Data is the string 4009
                    // and a handler exists, and the new token is used on the next attempt.
                    if (dbResult.Data != null && dbResult.Data.ToString() == "4009" && UpdateWebsockServerToken != null)
                    {
                        RemoteLog.Write_Trace("Before : " + requestIdentifier);
                        request.token = UpdateWebsockServerToken(updateServerTimeisCalledFrom);
                        RemoteLog.Write_Trace("After : " + requestIdentifier);
                    }

                    iRecover--;
                    if (!dbResult.Status)
                    {
                        RemoteLog.Write_Trace("DBRetry " + iRecover);
                        Thread.Sleep(5000);
                    }
                }
                while (dbResult.Status == false && iRecover > 0);

                RemoteLog.Write_Trace("DB response is " + dbResult.Status.ToString() + " and value is " + dbResult.Data);
                return dbResult;
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("ProcessRequestDB: " + ex.Message);
                return new DBResult();
            }
        }
    }
}
