/*
 * Extension predicates that group SmartSpeakerState values into a working category and into side
 * and fitting-level error categories.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    public static class SmartSpeakerStateExtensions
    {
        /// <summary>
        /// Every state except Missing, Faulty and Incompatible passes, so error states such as
        /// SideError still count as attached and working.
        /// </summary>
        public static bool IsSmartSpeakerAttachedAndWorking(this SmartSpeakerState state)
        {
            return state != SmartSpeakerState.Missing
                && state != SmartSpeakerState.Faulty
                && state != SmartSpeakerState.Incompatible;
        }

        public static bool HasSideError(this SmartSpeakerState state)
        {
            return state == SmartSpeakerState.SideError || state == SmartSpeakerState.FittingLevelAndSideError;
        }

        /// <summary>
        /// FittingLevelAndSideError satisfies both this check and HasSideError.
        /// </summary>
        public static bool HasFittingLevelError(this SmartSpeakerState state)
        {
            return state == SmartSpeakerState.FittingLevelError || state == SmartSpeakerState.FittingLevelAndSideError;
        }
    }
}
