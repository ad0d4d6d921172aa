/*
 * Supplies an int value that overrides the scanning timeout.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless
{
    public interface IScanningTimeoutNLWOverride
    {
        int Value { get; }
    }
}
