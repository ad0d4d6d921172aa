/*
 * Status message with the HIsDisconnected id, carrying nullable left and right flags that take
 * part in equality.
 */
namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class HIsDisconnectedMessage : HisStatusMessage
{
    public HIsDisconnectedMessage(bool? left, bool? right) : base(left, right)
    {
    }

    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.HIsDisconnected;
}
