using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IDComponent.Utility
{
    /// <summary>Unix-time, JSON and XML-attribute helpers for server replies.</summary>
    public partial class Util
    {
        private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Unix seconds of the time; a local or unspecified time is taken as local time.</summary>
        public static long DatetimeToLong(DateTime time)
        {
            return (long)(time.ToUniversalTime() - unixEpoch).TotalSeconds;
        }

        /// <summary>The UTC time of unix seconds given as text; null when the text is not a number.</summary>
        public static DateTime? LongtoDatetime(string unixSeconds)
        {
            long seconds;
            if (!long.TryParse((unixSeconds ?? string.Empty).Trim(), out seconds))
                return null;
            return unixEpoch.AddSeconds(seconds);
        }

        /// <summary>
        /// The value of the top-level key of a JSON object as text (objects and arrays as compact
        /// JSON); empty when the text is not a JSON object or has no such key.
        /// </summary>
        public static string GetJsonAttribValue(string key, string json)
        {
            try
            {
                JObject obj = JObject.Parse(json);
                JToken token = obj[key];
                if (token == null || token.Type == JTokenType.Null)
                    return string.Empty;
                return token.Type == JTokenType.Object || token.Type == JTokenType.Array ? token.ToString(Formatting.None) : token.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The text after prefix (such as uname=") up to the next double quote; empty when the
        /// prefix is not found.
        /// </summary>
        public static string GetAttributeValue(string prefix, string text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(prefix))
                return string.Empty;
            int start = text.IndexOf(prefix, StringComparison.Ordinal);
            if (start < 0)
                return string.Empty;
            start += prefix.Length;
            int end = text.IndexOf('"', start);
            return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
        }
    }
}
