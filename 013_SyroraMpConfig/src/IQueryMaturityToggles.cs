/*
 * Answers whether an instrument configuration has the named maturity toggle.
 */
namespace Syrora.MpConfig
{
    public interface IQueryMaturityToggles
    {
        bool HasMaturityToggle(HearingDeviceConfiguration instrument, string maturityToggle);
    }
}
