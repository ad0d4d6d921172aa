namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

/// <summary>
/// Indicates that one or more of the hearing instruments
/// have an unfinished fw update as a result of the hearing instrument being
/// disconnected from the app or charger while the fw update was in progress.
/// </summary>
public sealed class FwUpdateUnfinishedMessage : HisStatusMessage
{
    /// <summary>
    /// The flags mark which side has the unfinished update. Because they take part in equality, the
    /// message for the left side alone differs from the message for both sides.
    /// </summary>
    public FwUpdateUnfinishedMessage(bool? left, bool? right) : base(left, right)
    {
    }

    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.FwUpdateUnfinished;
}
