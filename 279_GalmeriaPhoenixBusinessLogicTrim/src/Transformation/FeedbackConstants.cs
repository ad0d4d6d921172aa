/*
 * Keeps the string keys for feedback limit data, and an enum telling whether a limit was predicted
 * or measured.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation
{
	internal static class FeedbackConstants
	{
        public const string FeedBackLimitSource = "LimitHasBeenMeasured";
        public const string FeedbackLimit = "FeedbackLimit";
        public const string GainLimitFor0dbLoopgain = "GainLimitFor0dBLoopgain";
        public const string StrFeedbackMeasurementHIData = "FeedbackMeasurementHiData";

        /// <summary>
        /// Predicted is member zero, so an unset Source is Predicted.
        /// </summary>
        public enum Source
        {
            Predicted,
            Measured
        }
    }
}
