using System;

namespace CatanIsland
{
    /// <summary>
    /// A room message: the code, its JSON body as a string, whether the server sent it, and when.
    /// </summary>
    [Serializable]
    public class MessageBean
    {
        public int code;
        public string body;
        public bool fromserver;
        public long timestamp;
    }
}
