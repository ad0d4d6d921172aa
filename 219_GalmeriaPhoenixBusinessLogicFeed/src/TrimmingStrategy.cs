/*
 * Trimming choices; SameFitting is an alias with the same underlying value.
 */
namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    public enum TrimmingStrategy
    {
        ReduceGainTrimToOriginalGain,
        SameFitting = ReduceGainTrimToOriginalGain,
    }
}
