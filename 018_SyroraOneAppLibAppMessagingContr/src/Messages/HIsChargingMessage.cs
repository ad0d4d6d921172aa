/*
 * Status message for the charging state, holding nullable left and right flags.
 */
namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class HIsChargingMessage : HisStatusMessage
{
    public HIsChargingMessage(bool? left, bool? right) : base(left, right)
    { }

    public override AppMessageId Id => AppMessageId.HIsCharging;
}
