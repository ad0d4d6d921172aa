/*
 * Extension method that maps an AutoFitSpectrumType to a CurveType. For some types, the procedure,
 * input level or manual flag picks the curve; unmapped combinations throw
 * ArgumentOutOfRangeException.
 */
using System;

using Galmeria.Phoenix.BusinessLogic.RemData;

namespace Galmeria.Phoenix.BusinessLogic.RemData
{
    public static class AutoFitTypeConverter
    {
        public static CurveType ToCurveType(this AutoFitSpectrumType spectrumType, AutoFitProcedure autoFitProcedure, int inputLevel = 0, bool isManual = false)
        {
            switch(spectrumType)
            {
                case AutoFitSpectrumType.Ac:
                    return CurveType.AcousticGain;
                case AutoFitSpectrumType.Ucl:
                    return CurveType.TargetInsertionGainMaximumOutput;
                // Output depends on the procedure. Speechmapping gives the speech-mapping curve,
                // and the enum's default value gives the recommended curve, or its manual variant
                // when isManual is set. Any other procedure reaches the throwing case below.
                case AutoFitSpectrumType.Output when autoFitProcedure == AutoFitProcedure.Speechmapping:
                    return CurveType.TargetInsertionGainSpeechMapping;
                case AutoFitSpectrumType.Output when autoFitProcedure == default(AutoFitProcedure):
                    return isManual? CurveType.TargetInsertionGainRecommendedManual: CurveType.TargetInsertionGainRecommended;
                case AutoFitSpectrumType.Output:
                    throw new ArgumentOutOfRangeException(nameof(spectrumType));
                // This guarded case must come before the plain TargetOutput label. With inputLevel
                // 90, TargetOutput gives the test-box curve; with the default 0 it falls through
                // to the sound-stage curve shared with TargetInsertionGain.
                case AutoFitSpectrumType.TargetOutput when inputLevel == 90:
                    return CurveType.TargetInsertionGainTestBoxWithCorrection;
                case AutoFitSpectrumType.TargetInsertionGain:
                case AutoFitSpectrumType.TargetOutput:
                    return CurveType.TargetInsertionGainRecommendedSoundStage;
                default:
                    throw new ArgumentOutOfRangeException(nameof(spectrumType),
                        $"Value of {nameof(spectrumType)}={spectrumType} cannot be converted into {nameof(CurveType)}");
            }
        }
    }
}
