/*
 * Implemented by messages that render themselves as a log string.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs;

public interface ILogMessage
{
    string ToLogString();
}
