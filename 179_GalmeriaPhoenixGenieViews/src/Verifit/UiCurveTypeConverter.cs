/*
 * Translates Verifit measurement data into values the curve display uses. An extension method maps
 * each spectrum type to a curve type, and a second method reduces an array of measurement
 * responses to a single side. Unmapped spectrum types and responses with neither side are logged
 * as warnings rather than thrown, so callers receive Unknown or null and must handle those
 * results.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using System.Linq;

namespace Galmeria.Phoenix.GenieViews.Verifit
{
    public static class UiCurveTypeConverter
    {
        /// <summary>
        /// Each listed spectrum type maps to exactly one curve type, and any other value falls to
        /// the default branch.
        /// </summary>
        public static UiCurveType ToUiCurveType(this VerifitSpectrumType spectrumType)
        {
            switch (spectrumType)
            {
                case VerifitSpectrumType.HearingAid: return UiCurveType.ProgrammedCurve; 
                case VerifitSpectrumType.LTASS: return UiCurveType.LtassCurve;            
                case VerifitSpectrumType.Speech: return UiCurveType.SpeechCurve;
                case VerifitSpectrumType.Noise: return UiCurveType.NoiseCurve;             
                case VerifitSpectrumType.ProgramInputWithNoise: return UiCurveType.ProgrammedCurveWithNoiseCurve;
                case VerifitSpectrumType.ProgramInput: return UiCurveType.ProgrammedCurveWithoutNoise;       
                case VerifitSpectrumType.NoneAidedInputWithNoise: return UiCurveType.UnAidedCurveWithNoiseCurve;
                case VerifitSpectrumType.NoneAidedInput: return UiCurveType.UnAidedCurveWithoutNoise;         
                case VerifitSpectrumType.SymmetryTest:  return UiCurveType.SymmetryCurve;
                case VerifitSpectrumType.Target: return UiCurveType.TargetCurve;           
                case VerifitSpectrumType.PseudoTarget:return UiCurveType.TargetCurveWithPlusMinusTolerance;   
                case VerifitSpectrumType.TargetWithTolerance: return UiCurveType.TargetCurveWithTolerance;
                // A VerifitSpectrumType member with no case here yields Unknown and a logged
                // warning at runtime, not a compile error.
                default:
                    LoggingExtensions.Logger(typeof(UiCurveTypeConverter)).Warn($"Unsupported graph response type: {spectrumType.ToString()}");
                    return UiCurveType.Unknown;
            }
        }

        /// <summary>
        /// Returns Left or Right only when the responses contain that side and not the other, and
        /// returns null otherwise. Passing a null array throws from the LINQ Select call.
        /// </summary>
        public static StrictSide? ToNullableStrictSide(MeasurementResponse[] measurementResponse)
        {
            var sides = measurementResponse.Select(m => m.Side).ToArray();
            var containsLeft = sides.Contains(StrictSide.Left);
            var containsRight = sides.Contains(StrictSide.Right);

            StrictSide? strictSide = null;
            // The checks run in order and the later ones overwrite earlier results. For example,
            // sides {Left, Right, Left} set Left, then Right, and then the combined check resets
            // the result to null.
            if (containsLeft)
            {
                strictSide = StrictSide.Left;
            }
            if (containsRight)
            {
                strictSide = StrictSide.Right;
            }
            if (containsLeft && containsRight)
            {
                strictSide = null;
            }
            // An empty array or one with no Left or Right entries also returns null, but only this
            // case is logged, which separates it from the both-sides null.
            if (!containsLeft && !containsRight)
            {
                LoggingExtensions.Logger(typeof(UiCurveTypeConverter)).Warn("Unsupported value");
            }

            return strictSide;
        }
    }
}
