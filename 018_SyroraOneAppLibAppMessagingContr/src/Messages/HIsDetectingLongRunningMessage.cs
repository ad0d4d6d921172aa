/*
 * Status message with the HIsDetectingLongRunning id, distinct from HIsDetecting, carrying
 * nullable left and right flags.
 */
namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

public sealed class HIsDetectingLongRunningMessage : HisStatusMessage
{
    public HIsDetectingLongRunningMessage(bool? left, bool? right) : base(left, right)
    {
    }

    /// <inherit-doc/>
    public override AppMessageId Id => AppMessageId.HIsDetectingLongRunning;
}
