/*
 * Expands each speechmapping curve type id into the UI curve types shown for it, as an iterator.
 * Because the method uses yield return, nothing runs until the sequence is first enumerated, and
 * that includes the exception for an unknown id.
 */
using System;
using System.Collections.Generic;
// using Galmeria.Phoenix.BusinessLogic.SpeechmappingManager;

namespace Galmeria.Phoenix.CommonUI.Support.Preferences
{
    public static class SpeechmappingCurveIdConverter
    {
        /// <summary>
        /// Converts a <see cref="SpeechmappingCurveTypeId"/> to its corresponding <see cref="UiCurveType" />.
        /// </summary>
        public static IEnumerable<UiCurveType> ToCurveTypes(this SpeechmappingCurveTypeId id)
        {
            switch (id)
            {
                case SpeechmappingCurveTypeId.InitialMeasurement:
                    yield return UiCurveType.InitialLtass;
                    break;
                // Verification LTASS also brings the measured external MPO curve along.
                case SpeechmappingCurveTypeId.VerificationLtass:
                    yield return UiCurveType.VerificationLtass;
                    yield return UiCurveType.ExternalMpoMeasured;
                    break;
                case SpeechmappingCurveTypeId.Percentile:
                    yield return UiCurveType.VerificationPercentile30;
                    yield return UiCurveType.VerificationPercentile99;
                    yield return UiCurveType.VerificationSpeechBanana;
                    break;
                // The mean-70 and WDRC targets are shown as the target curves.
                case SpeechmappingCurveTypeId.Target:
                // All three target ids yield the same four curves in the same order, so callers
                // cannot tell them apart.
                case SpeechmappingCurveTypeId.TargetMean70:
                case SpeechmappingCurveTypeId.TargetWdrc:
                    yield return UiCurveType.ExternalTarget;
                    yield return UiCurveType.ExternalMpoTarget;
                    yield return UiCurveType.TargetResponse;
                    yield return UiCurveType.MpoTarget;
                    break;
                // An id with no mapping throws ArgumentOutOfRangeException on enumeration,
                // carrying the offending value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(id), id, null);
            }
        }
    }
}
