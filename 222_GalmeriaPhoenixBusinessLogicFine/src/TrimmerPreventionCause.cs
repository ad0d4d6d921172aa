/*
 * Labels for why a trimmer can or cannot be adjusted.
 */
namespace Galmeria.Phoenix.BusinessLogic.FineTuningAssistant
{
    internal enum TrimmerPreventionCause
    {
        LimitReached,
        FeatureNotSupported,
        FeatureSupported,
        FeatureReadOnly,
        FeatureNotAdjustable,
    }
}
