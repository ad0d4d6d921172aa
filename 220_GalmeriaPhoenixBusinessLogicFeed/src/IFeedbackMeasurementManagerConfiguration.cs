/*
 * Configuration read by the feedback measurement manager: the CanNeverAbort flag, settings per
 * noise rating, and trimmer locator strings per side, one for set measurement and several for the
 * anti-feedback system.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager
{
    internal interface IFeedbackMeasurementManagerConfiguration
    {
        bool CanNeverAbort { get; }

        NoiseRatingConfiguration GetNoiseRatingConfiguration(NoiseRating noiseRating);

        string GetSetMeasurementTrimmerLocatorString(StrictSide side);

        IEnumerable<string> GetAntiFeedbackSystemTrimmerLocatorString(StrictSide side);
    }
}
