using System;

namespace Santorini
{
    /// <summary>
    /// A room message: its code, its JSON body as a string, whether the server sent it, and the server's timestamp.
    /// </summary>
    [Serializable]
    public class ReceiveMessageBean
    {
        public ReceiveMessageType code;
        public string body;
        public bool fromserver;
        public long timestamp;
    }
}
