/*
 * One error held in a MessageResponse's Exceptions instead of being thrown: its text and its kind,
 * which is always Error.
 */
namespace Utility.Comunication
{
    public enum ResponseKind
    {
        Error
    }

    public class MessageResponseException
    {
        public MessageResponseException(string description, ResponseKind kind)
        {
            Description = description;
            Kind = kind;
        }

        public string Description { get; set; }
        public ResponseKind Kind { get; set; }
    }
}
