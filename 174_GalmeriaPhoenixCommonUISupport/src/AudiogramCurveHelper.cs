using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Adds audiogram markers to curves.
    /// </summary>
    public static class AudiogramCurveHelper
    {
        #region *** Methods ***

        /// <summary>
        /// Adds audiogram markers to the curve.
        /// X, Y and visibility of the of the markers will be set here based on curve points and audiogram.
        /// </summary>
        public static void AddMarkersToAudiogramCurve(Curve curve, BusinessLogic.Audiogram audiogram)
        {
            // Frequencies is indexed in step with MeasurementPointTags, so it must be at least as
            // long.
            for (var i = 0; i < audiogram.MeasurementPointTags.Length; i++)
            {
                if (audiogram.MeasurementPointTags[i] != null)
                {
                    // Picks the curve point nearest in X to this audiogram frequency. It is null
                    // only when the curve has no points.
                    var bestPoint = curve.Points.OrderBy(c => Math.Abs(audiogram.Frequencies[i] - c.X)).FirstOrDefault();
                    // A marker is set only if the nearest point lies within the tolerance.
                    // Frequencies with no close curve point get no marker.
                    if (bestPoint != null && Math.Abs(bestPoint.X - audiogram.Frequencies[i]) < EpsilonByFrequency(bestPoint.X))
                    {
                        bestPoint.MarkerName = audiogram.MeasurementPointTags[i].MeasurementTag.ToString();
                    }
                }
                
            }
        }

        /// <summary>
        /// Adds audiogram markers to the curve.
        /// AudiogramPoint must have a nonnull measurement point tag.
        /// X position is found by mapping the frequencies.
        /// </summary>
        public static void AddMarkersToAudiogramCurve(Curve curve, AudiogramSupport.Audiogram audiogram)
        {
            // Points without a tag are skipped, so only tagged points can overwrite a curve
            // point's marker.
            foreach (var aud in audiogram.Where(p => p.MeasurementPointTag != null))
            {
                
                var bestPoint = curve.Points.OrderBy(c => Math.Abs(aud.Frequency - c.X)).FirstOrDefault();
                if (bestPoint != null && Math.Abs(bestPoint.X - aud.Frequency) < EpsilonByFrequency(bestPoint.X))
                {
                    // If several audiogram points map to the same curve point, the last one wins.
                    bestPoint.MarkerName = aud.MeasurementPointTag;
                }
            }
        }

        /// <summary>
        /// Tolerance in Hz that widens with frequency, with a floor of 5. At 1000 Hz the formula
        /// gives about 4.3, so 5 applies. At 4000 Hz it gives about 25.2, and at 8000 Hz about
        /// 88.5.
        /// </summary>
        private static double EpsilonByFrequency(double frequency) => Math.Max(5, (50.0 / 3) * Math.Pow(10, frequency / 10000) - 50.0 / 3);

        #endregion
    }
}
