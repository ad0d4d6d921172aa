/*
 * Reports RemoteAssistanceNotSupported, stopping detection, when the connection uses a remote
 * assistance medium and the instrument's configuration does not report remote fitting as available
 * in the variability model. Non-remote media and missing instruments pass without a conflict. Each
 * remote case evaluated is logged with its side and the variant found.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;

using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectedInstruments;
using Syrora.MpConfig;

internal class RemoteAssistanceConflict : IDetectionConflict, ILoggable
{
    private readonly MediumConnectionSession mediumConnection;
    private readonly PhoenixCompleteInstrument phoenixInstrument;
    private readonly IQueryVariabilityModel variabilityModel;
    private readonly StrictSide side;

    /// <summary>
    /// The variant looked up under this name must equal the expected value exactly; any other
    /// value, null included, is a conflict.
    /// </summary>
    private const string RemoteAssistanceFvmName = "FVM.RemoteFitting";
    private const string RemoteAssistanceFvmExpectedValue = "FVM.RemoteFitting.Available";

    public RemoteAssistanceConflict(
        MediumConnectionSession mediumConnection,
        StrictSide side,
        PhoenixCompleteInstrument phoenixInstrument,
        IQueryVariabilityModel variabilityModel,
        ILogging logging)
    {
        this.mediumConnection = mediumConnection;
        this.phoenixInstrument = phoenixInstrument;
        this.variabilityModel = variabilityModel;
        this.side = side;
        this.Logging = logging;
    }

    public bool ConflictExists(out IEnumerable<ConnectConflictType> conflictTypes)
    {
        conflictTypes = new List<ConnectConflictType>() { ConnectConflictType.RemoteAssistanceNotSupported };

        // A blank connection string cannot mark a remote medium, so no check is made.
        if (this.phoenixInstrument == null || string.IsNullOrWhiteSpace(mediumConnection.MediumConnectionString))
        {
            return false;
        }

        // string.Contains is ordinal here, so the marker must match in case.
        var isRemoteAssistanceMedium = mediumConnection.MediumConnectionString.Contains("RemoteAssistance");
        if (!isRemoteAssistanceMedium)
        {
            return false;
        }

        var remoteAssistanceFvm = this.variabilityModel.GetVariant(phoenixInstrument.HipcConfiguration.ToHearingDeviceConfiguration(), RemoteAssistanceFvmName);
        var remoteAssistanceFvmHasExpectedValue = remoteAssistanceFvm == RemoteAssistanceFvmExpectedValue;

        // Logged before returning, so both outcomes are traced.
        this.Logging.Log().Info($"{nameof(RemoteAssistanceConflict)} isRemoteAssistanceMedium: {isRemoteAssistanceMedium}, " +
            $"side: {side}, {RemoteAssistanceFvmName}: {remoteAssistanceFvm}");

        return !remoteAssistanceFvmHasExpectedValue;
    }

    public bool ShouldProceed => false;

    public ILogging Logging { get; private set; }
}
