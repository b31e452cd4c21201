using System.Collections.Generic;

namespace Utility.Comunication
{
    /// <summary>
    /// The answer of an operation: its Result and the errors met on the way, which are returned
    /// here instead of thrown.
    /// </summary>
    public class MessageResponse<T>
    {
        public MessageResponse()
        {
            Exceptions = new List<MessageResponseException>();
        }

        public T Result { get; set; }
        public List<MessageResponseException> Exceptions { get; set; }

        public bool HasErrors()
        {
            return Exceptions.Count > 0;
        }
    }
}
