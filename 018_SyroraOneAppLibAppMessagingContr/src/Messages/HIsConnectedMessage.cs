/*
 * Status message for the connected state, carrying nullable left and right flags that count toward
 * equality.
 */
namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class HIsConnectedMessage : HisStatusMessage
{
    public HIsConnectedMessage(bool? left, bool? right) : base(left, right)
    {
    }

    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.HIsConnected;
}
