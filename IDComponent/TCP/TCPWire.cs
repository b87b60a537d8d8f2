/*
 * Gives both ends one JSON encoding for TCPMessage and its subclasses. Serialize names the
 * declared type as TCPMessage, so the "$type" name is written exactly when the object is a
 * subclass, and Deserialize rebuilds that subclass. MessageBinder refuses any named type outside
 * the allowed set, and Formatting.None keeps each message on one line, which the line-based
 * reading of both ends relies on.
 */
using System;
using System.Net.Sockets;
using System.Text;
using IDComponent.AppResource;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace IDComponent.TCP
{
    /// <summary>
    /// The wire format of the local link: each message is one line of UTF-8 JSON that names its
    /// class ("$type"), so both ends rebuild the same TCPMessage subclass. Only IDComponent
    /// types and generic collections of plain values may be named. The port is the resource
    /// table's TCPPORT value; both ends use the loopback address only.
    /// </summary>
    internal static class TCPWire
    {
        public const string PORTKEY = "TCPPORT";

        internal static readonly Encoding LineEncoding = new UTF8Encoding(false);

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new MessageBinder(),
            Converters = { new StringEnumConverter() },
            Formatting = Formatting.None
        };

        /// <summary>
        /// A missing or non-numeric TCPPORT value makes TryParse fail and leaves port at 0.
        /// </summary>
        public static int ConfiguredPort()
        {
            int port;
            int.TryParse(ResourceDictionary.Resources.GetResource(PORTKEY), out port);
            return port;
        }

        public static string Serialize(TCPMessage message)
        {
            return JsonConvert.SerializeObject(message, typeof(TCPMessage), settings);
        }

        public static TCPMessage Deserialize(string line)
        {
            // A refused type makes the binder throw JsonSerializationException; ReadClient catches
            // that and skips the line.
            return JsonConvert.DeserializeObject<TCPMessage>(line, settings);
        }

        /// <summary>
        /// Null is ignored and close errors are swallowed, so TCPServer can close a connection more
        /// than once.
        /// </summary>
        public static void Close(TcpClient client)
        {
            try
            {
                if (client != null)
                    client.Close();
            }
            catch (Exception)
            { }
        }

        private class MessageBinder : ISerializationBinder
        {
            private readonly DefaultSerializationBinder binder = new DefaultSerializationBinder();

            public Type BindToType(string assemblyName, string typeName)
            {
                Type type = binder.BindToType(assemblyName, typeName);
                // Checked for every named type in the JSON, nested ones included, after the
                // default binder resolves the name.
                if (!IsAllowed(type))
                    throw new JsonSerializationException("Type not allowed on the TCP link: " + typeName);
                return type;
            }

            public void BindToName(Type serializedType, out string assemblyName, out string typeName)
            {
                binder.BindToName(serializedType, out assemblyName, out typeName);
            }

            /// <summary>
            /// Example: List&lt;string&gt; passes, being generic in System.Collections.Generic with
            /// a string argument; Dictionary&lt;string, object&gt; fails on object; string[] fails,
            /// since arrays are not generic types.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.Assembly == typeof(TCPWire).Assembly)
                    return true;
                if (type.IsPrimitive || type == typeof(string))
                    return true;
                if (!type.IsGenericType || type.Namespace != "System.Collections.Generic")
                    return false;
                foreach (Type arg in type.GetGenericArguments())
                {
                    if (!IsAllowed(arg))
                        return false;
                }
                return true;
            }
        }
    }
}
