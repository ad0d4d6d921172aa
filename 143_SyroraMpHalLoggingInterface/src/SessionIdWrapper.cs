/*
 * Boxes a session id so LoggingScope can tell it apart from a port string.
 */
namespace Syrora.MpHal.LoggingInterface
{
    public class SessionIdWrapper
    {
        public string Id { get; }

        public SessionIdWrapper(string sessionId)
        {
            Id = sessionId;
        }
    }
}
