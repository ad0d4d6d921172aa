using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;

namespace Galmeria.Phoenix.Application.RemoteAssistance.ConnectErrorMessageBuilder;

/// <summary>
/// Turns a failed cloud operation result into the text shown to the user.
/// </summary>
public interface IRemoteAssistanceConnectErrorMessageBuilder
{
    /// <summary>
    ///     Method to get the RA Connection Error Message for a generic Dialog (15737)
    /// </summary>
    /// <param name="resultCode">Result code of the failed operation</param>
    /// <param name="isForCommunicator">flag to separate RA1 and RA2 messages in CATS scripts</param>
    string Build(RemoteAssistanceCloudOperationResult resultCode, bool isForCommunicator);
}
