/*
 * Status message for the activated state, with nullable left and right flags; equality covers the
 * id and both flags.
 */
namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class HIsActivatedMessage : HisStatusMessage
{
    public HIsActivatedMessage(bool? left, bool? right) : base(left, right)
    {
    }

    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.HIsActivated;
}
