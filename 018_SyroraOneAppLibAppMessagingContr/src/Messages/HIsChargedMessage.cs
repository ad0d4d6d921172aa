/*
 * Status message for the charged state, holding nullable left and right flags.
 */
namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class HIsChargedMessage : HisStatusMessage
{
    public HIsChargedMessage(bool? left, bool? right) : base(left, right)
    { }

    public override AppMessageId Id => AppMessageId.HIsCharged;
}
