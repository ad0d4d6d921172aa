/*
 * Outcome of a cloud send: Success or NotSent.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    internal enum CloudResponseStatus
    {
        Success,
        NotSent
    }
}
