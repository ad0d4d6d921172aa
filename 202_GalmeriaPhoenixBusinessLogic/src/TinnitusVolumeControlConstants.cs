/*
 * Holds fixed lower/upper bound pairs for tinnitus volume control; each reduced range is half of
 * its full counterpart, 7.5 against 15 and 5 against 10.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    public static class TinnitusVolumeControlConstants
    {
        /// <summary>
        /// Each getter returns the same array instance every time, so a caller that writes into it
        /// changes the value seen by all callers.
        /// </summary>
        public static double[] MinimumReducedRange { get; } = new double[] { -7.5, 0 };
        public static double[] MaximumReducedRange { get; } = new double[] { 0, 7.5 };
        public static double[] MinimumRange { get; } = new double[] { -15, 0 };
        public static double[] MaximumRange { get; } = new double[] { 0, 15 };
        public static double[] MinimumReducedStepRange { get; } = new double[] { -5, 0 };
        public static double[] MaximumReducedStepRange { get; } = new double[] { 0, 5 };
        public static double[] MinimumStepRange { get; } = new double[] { -10, 0 };
        public static double[] MaximumStepRange { get; } = new double[] { 0, 10 };
    }
}
