/*
 * Payload of an ErrorOT message; the log string shows name and message but leaves out the stack.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs
{
    public class ErrorOTMessageData : ILogMessage
    {
        public string message { get; set; }

        public string name { get; set; }
        public string stack { get; set; }

        public string ToLogString()
        {
            return $"name: '{this.name}', message: '{this.message}'";
        }
    }
}
