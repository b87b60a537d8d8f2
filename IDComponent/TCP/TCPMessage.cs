using System;

namespace IDComponent.TCP
{
    /// <summary>Kind of a message on the local link between the service and its clients.</summary>
    public enum MessageType
    {
        TCPMessage,
        TCPCommand,
        TCPResponse,
        /// <summary>The service tests a BackupRestoreResult as TCPMessage, the GUI as Result: one kind.</summary>
        Result = TCPMessage
    }

    public delegate void MessageReceivedEventHandler(object sender, TCPMessage message);

    public class MessageEventArgs : EventArgs
    {
        public TCPMessage Message { get; set; }
    }

    /// <summary>
    /// Base of every message exchanged between the service (TCPServer) and its clients (TCPClient).
    /// ProfileName is the Windows profile the message is about; a client fills in its own profile
    /// when it is left empty. A client's profile is the ProfileName of the first message it sends
    /// after connecting. The server delivers a message that IsProfileSpecific and names a profile
    /// only to the clients of that profile, and every other message to all clients.
    /// </summary>
    public class TCPMessage
    {
        public MessageType Type { get; set; }
        public string Contents { get; set; }
        public string ProfileName { get; set; }
        public bool IsProfileSpecific { get; set; }

        public TCPMessage()
        {
            Type = MessageType.TCPMessage;
            Contents = string.Empty;
            ProfileName = string.Empty;
        }
    }
}
