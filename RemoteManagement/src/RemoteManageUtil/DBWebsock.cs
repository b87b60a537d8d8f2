/*
 * Runs one request/response exchange over a WebSocket and blocks the caller until it ends.
 * StartWebsock opens the socket with the token as the st cookie, and the Opened handler sends the
 * prepared content. The message, close and error handlers fill the shared DBResult and set
 * RequsetUpdateFinishedSignal. That releases StartWebsock, which disposes the socket and returns
 * the result. The signal and result are never reset, which is why DBReadWrite creates a new object
 * for each attempt.
 */
using System;
using System.Collections.Generic;
using WebSocket4Net;
using System.Threading;
using Newtonsoft.Json;
using IDComponent.Utility;
using System.Security.Authentication;
using SuperSocket.ClientEngine;

namespace RemoteManagement.RemoteManageUtil
{
    class DBWebsock
    {
        string contenttosend = string.Empty;

        /// <summary>
        /// Starts unset, so WaitOne in StartWebsock blocks until a handler calls Set.
        /// </summary>
        private readonly AutoResetEvent RequsetUpdateFinishedSignal;
        WebSocket4Net.WebSocket websocket;
        DBResult dbResult;

        public DBWebsock()
        {
            this.RequsetUpdateFinishedSignal = new AutoResetEvent(false);
            dbResult = new DBResult();
        }

        public DBResult StartWebsock(string endpoint, string content, string token)
        {
            try
            {
                contenttosend = content;
                var cookies = new List<KeyValuePair<string, string>>();
                cookies.Add(new KeyValuePair<string, string>("client", WebManageConstants.GID_WIN));
                cookies.Add(new KeyValuePair<string, string>("st", token));

                // Accepts TLS 1.0, 1.1 or 1.2 for the wss connection.
                this.websocket = new WebSocket4Net.WebSocket(endpoint, string.Empty, null, cookies, null, "https://www.remote-portal.example", WebSocketVersion.None, null, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, 0);

                this.websocket.Opened += new EventHandler(Websocket_Opened);
                this.websocket.MessageReceived += new EventHandler<WebSocket4Net.MessageReceivedEventArgs>(Websocket_MessageReceived);
                this.websocket.Closed += new EventHandler(Websocket_Closed);
                this.websocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(Websocket_Error);
                this.websocket.EnableAutoSendPing = true;
                this.websocket.AutoSendPingInterval = 10;
                this.websocket.Open();

                RemoteLog.Write_Trace("DB url : " + Util.EncryptContent(endpoint + "st = " + token));
                // Waits with no timeout. Only a non-timeout message, a close or an error sets the
                // signal.
                RequsetUpdateFinishedSignal.WaitOne();
                this.websocket.Dispose();

            }
            catch (Exception ex)
            {
                // After a failure the socket is closed with the reason ?stop, which
                // Websocket_Closed recognises and does not log. Any error raised while closing is
                // swallowed.
                RemoteLog.Write_Trace("Exception occured in StartWebsock " + ex.Message);
                dbResult.Status = false;
                if (websocket != null)
                {
                    try
                    {
                        websocket.Close("?stop");
                        websocket.Dispose();
                    }
                    catch { }
                }
            }
            finally
            {
                websocket = null;
            }

            return dbResult;
        }

        private void Websocket_Opened(object sender, EventArgs e)
        {
            try
            {
                websocket.Send(contenttosend);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("DB_Websocket_Opened: " + ex.Message);
            }
        }

        /// <summary>
        /// A timeout channel message carries a number in its content. When that number is at least
        /// 4, the ping interval becomes three less (for example, 30 gives 27), and the request is
        /// sent again instead of finishing. Any other message is the answer: it is Base64-decoded
        /// into Data with Status true. A message ParseReadData cannot read yields null, so the
        /// access throws, is logged, and the wait goes on.
        /// </summary>
        private void Websocket_MessageReceived(object sender, WebSocket4Net.MessageReceivedEventArgs e)
        {
            try
            {
                ReadChannelDetails readChannelDetails = RemoteUtil.ParseReadData(e.Message);
                if (readChannelDetails.channeltype == ChannelType.timeout)
                {
                    int iPingInterval = Convert.ToInt16(readChannelDetails.content);
                    if (iPingInterval >= 4)
                    {
                        websocket.AutoSendPingInterval = (iPingInterval - 3);
                        websocket.ChangeAutoSendPingInterval(websocket.AutoSendPingInterval);
                    }
                    websocket.Send(contenttosend);
                }
                else
                {
                    dbResult.Status = true;
                    dbResult.Data = Util.ConvertFromBase64(e.Message);
                    RequsetUpdateFinishedSignal.Set();
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("DB_Websocket_MessageReceived: " + ex.Message);
            }
        }

        /// <summary>
        /// Always sets the signal, so a close before any answer releases StartWebsock with Status
        /// still false. An authentication-failure reason or close code 4009 stores the close code
        /// as Data (code 4009 gives the string 4009), which DBReadWrite uses to refresh the token.
        /// </summary>
        private void Websocket_Closed(object sender, EventArgs e)
        {
            try
            {
                if(e is ClosedEventArgs)
                {
                    ClosedEventArgs objCloseArgs = e as ClosedEventArgs;
                    if (objCloseArgs.Reason.ToLowerInvariant() != "?stop")
                        RemoteLog.Write_Trace("DB_Closed with reason: " + objCloseArgs.Reason);

                    if (objCloseArgs.Reason.ToLowerInvariant().Trim() == "user authentication failed" || objCloseArgs.Code == 4009)
                    {
                        dbResult.Status = false;
                        dbResult.Data = objCloseArgs.Code.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("DB_Websocket_Closed: " + ex.Message);
            }
            finally
            {
                RequsetUpdateFinishedSignal.Set();
            }
        }

        /// <summary>
        /// Marks the exchange failed and releases the waiting caller. Data keeps whatever was
        /// already stored.
        /// </summary>
        private void Websocket_Error(object sender, ErrorEventArgs e)
        {
            try
            {
                dbResult.Status = false;
                RemoteLog.Write_Trace("Received DB_Error: " + e.Exception.Message);
            }
            catch (Exception ex)
            {
                RemoteLog.Write_Trace("DB_Websocket_Error: " + ex.Message);
            }
            finally
            {
                RequsetUpdateFinishedSignal.Set();
            }
        }

    }
}
