/*
 * Plain data shapes that carry requests and results between the remote-management classes, plus
 * two extension helpers for reading untyped objects that are string-keyed dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RemoteManagement.RemoteManageUtil
{
    public class SendDataDetails
    {
        public string profilename { get; set; }
        public string username { get; set; }
        public ChannelType channeltype { get; set; }
        public string datatosend { get; set; }
        public object datatowrite { get; set; }
        public object JObjectContent { get; set; }
        public bool isProgress { get; set; }
    }

    public class WebsockRequest
    {
        public ChannelType channeltype { get; set; }
        public string profilename { get; set; }
        public string username { get; set; }
        public string request { get; set; }
        public Object JObjectContent { get; set; }
    }

    /// <summary>
    /// In-memory form of a database request built by DBReadWrite. The token travels as a WebSocket
    /// cookie and is not copied into DBJsonFormat.
    /// </summary>
    class DBReadWriteRequest
    {
        public string endpoint { get; set; }
        public DBChannelType channeltype { get; set; }
        public DBTableNames table { get; set; }
        public DBOperationType operation { get; set; }
        public string cname { get; set; }
        public string aname { get; set; }
        public string pname { get; set; }
        public string mid { get; set; }
        public object content { get; set; }
        public string token { get; set; }
    }
    class ContentDetails
    {
        public string cname { get; set; }
        public string aname { get; set; }
        public string pname { get; set; }
        public string mid { get; set; }
    }
    /// <summary>
    /// Serialized form of a request. Channel type and table are stored as enum names, so
    /// DBChannelType.insert becomes insert.
    /// </summary>
    class DBJsonFormat
    {
        public string channeltype { get; set; }
        public string table { get; set; }
        public string cname { get; set; }
        public string aname { get; set; }
        public string pname { get; set; }
        public string mid { get; set; }
        public object content { get; set; }
        public string operation { get; set; }
    }
    /// <summary>
    /// A new DBResult has Status false and Data null, which is what DBReadWrite returns when a
    /// request throws.
    /// </summary>
    public class DBResult
    {
        [DefaultValue(false)]
        public bool Status { get; set; }
        public object Data { get; set; }
    }

    public static class JavaScriptSerializerObjectExtensions
    {

        /// <summary>
        /// Returns null when obj is not an IDictionary&lt;string, object&gt; or lacks the key, so a
        /// missing key and a stored null look the same.
        /// </summary>
        public static object JsonPropertyValue(this object obj, string key)
        {
            try
            {
                var objDictionary = obj as IDictionary<string, object>;
                if (objDictionary == null)
                    return null;

                object value;
                if (!objDictionary.TryGetValue(key, out value))
                    return null;

                return value;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns obj itself when it is a Dictionary&lt;string, object&gt;, and null otherwise.
        /// Nothing is copied.
        /// </summary>
        public static IDictionary<string, object> JsonPropertyNames(this object obj)
        {
            try
            {
                var objDictionary = obj as Dictionary<string, object>;
                if (objDictionary == null)
                    return null;

                return objDictionary;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    class JsonFormatter
    {
    }
}
