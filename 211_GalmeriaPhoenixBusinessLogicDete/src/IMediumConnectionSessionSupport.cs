// using Galmeria.Phoenix.BusinessLogic.Logging;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

/// <summary>
/// Session helpers: new medium connection ids, a connection string for each fitting session and
/// medium, and the fitting software version.
/// </summary>
internal interface IMediumConnectionSessionSupport
{
    string GenerateMediumConnectionId();

    string CreateConnectionString(string fittingSessionId, CommunicationMedium medium);

    Version GetFittingSoftwareVersion(string fittingSessionId);
}
