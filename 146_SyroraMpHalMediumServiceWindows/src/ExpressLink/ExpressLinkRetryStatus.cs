/*
 * Outcome of an ExpressLink step: done, try again, or failed.
 */
namespace Syrora.MpHal.MediumService.Windows.ExpressLink;

#pragma warning disable CA1027

internal enum ExpressLinkRetryStatus
{
    Success = 0,
    Retry = 1,
    Error = 2
}
