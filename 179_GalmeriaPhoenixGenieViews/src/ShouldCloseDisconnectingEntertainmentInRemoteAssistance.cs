using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
// using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.Resolvers;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews;

/// <summary>
/// Implements IShouldClose interface applicable when the disconnection Entertainment
/// is started from Remote Assistance
/// </summary>
public class ShouldCloseDisconnectingEntertainmentInRemoteAssistance : ShouldCloseEntertainment
{
    private readonly IRemoteAssistanceStatus remoteAssistanceStatus;

    /// <summary>
    /// Constructor for ShouldCloseDisconnectingEntertainmentInRemoteAssistance
    /// </summary>
    /// <param name="remoteAssistanceStatus">An object with info about Remote Assistance status</param>
    /// <param name="eventAggregator">An event aggregator to subscribe and receive ConnectionStatusChanged event</param>
    /// <param name="provideFittingSession">An object that provides the session id</param>
    /// <param name="uiSynchronizationContext">An object for the synchronization context in ui thread</param>
    /// <param name="connectManager">An object that can provide the ConnectInfo against session id</param>
    /// <param name="detectedInstruments">Instruments that have been detected in the current session.</param>
    /// <param name="selectedInstrumentsCommunicationChannels">Communication channels to the instruments that will have control shared.</param>
    /// <param name="closeOnConnectionStatuses">A varying number of connection statuses to force application to close on</param>
    public ShouldCloseDisconnectingEntertainmentInRemoteAssistance(
        IRemoteAssistanceStatus remoteAssistanceStatus,
        IEventAggregator eventAggregator,
        IProvideFittingSession provideFittingSession,
        IUiSynchronizationContext uiSynchronizationContext,
        IConnectManager connectManager,
        IList<DetectInformation> detectedInstruments,
        string[] selectedInstrumentsCommunicationChannels,
        params InstrumentConnectionStatus[] closeOnConnectionStatuses)
        : base(uiSynchronizationContext, eventAggregator, provideFittingSession, connectManager, closeOnConnectionStatuses)
    {
        this.remoteAssistanceStatus = remoteAssistanceStatus;
        // A null channel list means the factory got no connection infos, so the partial-instrument
        // check is skipped rather than matching against nothing.
        if (IsRemoteAssistanceModeOn() && selectedInstrumentsCommunicationChannels is not null)
        {
            // Closing is decided once at construction: the screen may close straight away unless
            // one of the selected channels belongs to a detected partial instrument. With no
            // selected channels, ShouldClose keeps its default of false and only the base rules
            // apply.
            ShouldClose = !detectedInstruments
                .Where(d => selectedInstrumentsCommunicationChannels.Contains(d.CommunicationChannel))
                .Any(d => d.IsPartialPhoenixInstrument);
        }
    }

    /// <summary>
    /// Overrides the default SideShouldClose. The additional checks are done for remote assistance mode.
    /// </summary>
    /// <param name="connectInfo">The connectInfo object filled with the sides to be handled</param>
    /// <param name="side">current side</param>
    /// <returns>A boolean value to determine whether the application should close</returns>
    protected override bool SideShouldClose(Sideable<ConnectInfo> connectInfo, StrictSide side)
    {
        // The base rule is tried first. The remote-assistance rule can only add a reason to close
        // a side and never vetoes one the base already accepted.
        return base.SideShouldClose(connectInfo, side) || this.ShouldCloseInRemoteAssistanceMode(connectInfo, side);
    }

    private bool ShouldCloseInRemoteAssistanceMode(Sideable<ConnectInfo> connectInfo, StrictSide side)
    {
        // A side that is absent from the connect info never counts as closable here. This differs
        // from the base, which treats an absent side as done.
        if (!IsRemoteAssistanceModeOn() || !connectInfo.HasSide(side))
        {
            return false;
        }

        // Both conditions must hold. An Incompatible status caused by anything other than the
        // remote-assistance selection conflict leaves the decision to the base rule.
        var shouldClose = connectInfo.IsInStatus(side, InstrumentConnectionStatus.Incompatible)
                          && connectInfo.HasConflict(side, ConnectConflictType.SelectedNHSInRemoteAssistanceMode);

        this.Logger().Debug(
            $"{nameof(this.ShouldCloseInRemoteAssistanceMode)} ShouldCloseConnectionEntertainment ShouldClose: {ShouldClose} side={side} shouldClose for this side{shouldClose}");
        return shouldClose;
    }

    /// <summary>
    /// Any status other than IsOff counts as on, so intermediate remote-assistance states are
    /// treated as active.
    /// </summary>
    private bool IsRemoteAssistanceModeOn() => !this.remoteAssistanceStatus.IsOff;
}
