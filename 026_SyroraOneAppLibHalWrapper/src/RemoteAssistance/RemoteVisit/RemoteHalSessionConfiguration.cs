/*
 * Builds the HAL session configuration string for a remote visit by appending the assistance id
 * and an end-user participant entry to the base configuration. For example, base "A=1;" and id "x"
 * give "A=1;remoteAssistanceId=x;Participant=EndUser;".
 */
using Syrora.OneApp.Lib.Hal.RemoteAssistance.Contracts.RemoteVisit;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteAssistance.RemoteVisit;

internal sealed class RemoteHalSessionConfiguration : IRemoteHalSessionConfiguration
{
    private readonly IHalSessionConfiguration _halSessionConfiguration;

    public RemoteHalSessionConfiguration(IHalSessionConfiguration halSessionConfiguration)
    {
        _halSessionConfiguration = halSessionConfiguration;
    }

    public string RemoteSessionConfiguration(RemoteSessionId remoteSessionId)
        => $"{_halSessionConfiguration.Configuration}remoteAssistanceId={remoteSessionId.Identifier};Participant=EndUser;";
}
