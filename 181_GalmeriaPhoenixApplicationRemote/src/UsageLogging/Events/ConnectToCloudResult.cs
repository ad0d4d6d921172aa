/*
 * Success and Failure are aliases of Ok and Error, sharing the values 0 and 1.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.UsageLogging.Events;

public enum ConnectToCloudResult
{
    Ok,
    Error,
    Success = Ok,
    Failure = Error
}
