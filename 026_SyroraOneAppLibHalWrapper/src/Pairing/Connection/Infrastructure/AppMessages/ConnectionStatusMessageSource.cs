/*
 * Turns each session state into at most one status message covering both sides. The base selector
 * maps the left and right connection status to nullable flags and builds a message only when at
 * least one side is true. The five sealed sources differ only in the message type they build, the
 * status type they target and the StatusPredicate that narrows that type.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.AppMessages;

public abstract partial class ConnectionStatusMessageSource<TMessage, TConnectionStatus>
    : HIsStatusMessageSource<TMessage>
    where TMessage : HisStatusMessage
    where TConnectionStatus : ConnectionStatus
{
    /// <summary>
    /// Subclasses build their concrete message from the two side flags; null flags are passed
    /// through unchanged, so each side in the message can be true, false or unknown.
    /// </summary>
    protected abstract TMessage CreateMessage(bool? left, bool? right);

    protected ConnectionStatusMessageSource(ISessionStateTracker sessionStateTracker)
        : base(sessionStateTracker) { }

    /// <summary>
    /// Example: left false and right null gives no message, while left null and right true gives
    /// CreateMessage(null, true).
    /// </summary>
    protected override TMessage Selector(ISessionState state)
    {
        var left = GetMessageStatus(state.LeftConnectionStatus);
        var right = GetMessageStatus(state.RightConnectionStatus);

        // Null counts the same as false here, so a message is produced only if at least one side
        // is definitely true.
        if ((left == null || !left.Value) &&
            (right == null || !right.Value))
        {
            // Yields default instead of a message when neither side matches.
            return default!;
        }

        return CreateMessage(left, right);
    }

    /// <summary>
    /// The default accepts every status of the target type. The disconnected source keeps it, while
    /// the other sources override it to split one shared status type into several messages.
    /// </summary>
    protected virtual Func<TConnectionStatus, bool> StatusPredicate => _ => true;
}

public sealed class HIsDisconnectedMessageSource
    : ConnectionStatusMessageSource<HIsDisconnectedMessage, DisconnectedStatus>
{
    public HIsDisconnectedMessageSource(ISessionStateTracker sessionStateTracker)
        : base(sessionStateTracker) { }

    protected override HIsDisconnectedMessage CreateMessage(bool? left, bool? right)
        => new(left, right);
}

public sealed class HIsChargingMessageSource
    : ConnectionStatusMessageSource<HIsChargingMessage, InChargerStatus>
{
    public HIsChargingMessageSource(ISessionStateTracker sessionStateTracker)
        : base(sessionStateTracker) { }

    /// <summary>
    /// The charging and charged sources share InChargerStatus and are told apart only by
    /// ChargingDone: false means still charging, true means charged.
    /// </summary>
    protected override Func<InChargerStatus, bool> StatusPredicate
        => status => !status.ChargingDone;

    protected override HIsChargingMessage CreateMessage(bool? left, bool? right)
        => new(left, right);
}

public sealed class HIsChargedMessageSource
    : ConnectionStatusMessageSource<HIsChargedMessage, InChargerStatus>
{
    public HIsChargedMessageSource(ISessionStateTracker sessionStateTracker)
        : base(sessionStateTracker) { }

    protected override Func<InChargerStatus, bool> StatusPredicate
        => status => status.ChargingDone;

    protected override HIsChargedMessage CreateMessage(bool? left, bool? right)
        => new(left, right);
}

public sealed class HIsConnectingMessageSource
    : ConnectionStatusMessageSource<HIsConnectingMessage, ConnectingStatus>
{
    public HIsConnectingMessageSource(ISessionStateTracker sessionStateTracker)
        : base(sessionStateTracker) { }

    /// <summary>
    /// The connecting and detecting sources share ConnectingStatus and differ only in which
    /// ConnectingProgress value they accept.
    /// </summary>
    protected override Func<ConnectingStatus, bool> StatusPredicate
        => status => status.Progress == ConnectingProgress.Connecting;

    protected override HIsConnectingMessage CreateMessage(bool? left, bool? right)
        => new(left, right);
}

public sealed class HIsDetectingMessageSource
    : ConnectionStatusMessageSource<HIsDetectingMessage, ConnectingStatus>
{
    public HIsDetectingMessageSource(ISessionStateTracker sessionStateTracker)
        : base(sessionStateTracker) { }

    protected override Func<ConnectingStatus, bool> StatusPredicate
        => status => status.Progress == ConnectingProgress.Detecting;

    protected override HIsDetectingMessage CreateMessage(bool? left, bool? right)
        => new(left, right);
}
