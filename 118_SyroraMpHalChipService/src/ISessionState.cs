/*
 * Combines discovery, connection, command, recovery, bonding and reconnection roles; it is
 * initialized on a medium key and exposes an inner state.
 */
namespace Syrora.MpHal.ChipService;

internal interface ISessionState : IInstrumentDiscovery, IInstrumentTransitions, IInstrumentOperations,
    IInstrumentSettingsRecovery, IBondedDevices, IBleReconnectionStrategy
{
    Task InitializeAsync(string mediumConnectionString, MediumKey mediumKey, SessionTransitionMode transitionMode,
        CancellationToken cancellationToken);

    Task ReleaseAssignedMediumAsync();

    ISessionState InnerSessionState { get; }
}
