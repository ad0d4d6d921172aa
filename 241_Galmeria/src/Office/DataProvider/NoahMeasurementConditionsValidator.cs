// using Galmeria.Office.OfficeConnection.NoahSoftware;
using static Galmeria.Office.DataProvider.NoahConditions;

namespace Galmeria.Office.DataProvider
{
    /// <summary>
    /// Noah 4 data conditions validator.
    /// </summary>
    public static class NoahMeasurementConditionsValidator
    {
        /// <summary>
        /// Validates audiogram condition
        /// </summary>
        /// <param name="conditions">measurement condition</param>
        /// <returns>measurement validation</returns>
        public static bool HasValidConditions(NoahAudiogramMeasurementDetails conditions)
        {
            // A measurement passes if at least one of the two outputs is in range; both must fail
            // to reject it.
            if (!HasValidSignalOutput(conditions.SignalOutput1) && !HasValidSignalOutput(conditions.SignalOutput2))
            {
                return false;
            }

            // As with outputs, only one of the two signal types has to be recognised.
            if (!HasValidSignalType(conditions.Signal1) && !HasValidSignalType(conditions.Signal2))
            {
                return false;
            }

            // The ear side comes from the first signal output, so a valid second output with an
            // unknown first output still fails here.
            if (!HasValidEarSide(conditions))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates ear side for the condition.
        /// </summary>
        /// <param name="conditions">measurement conditions</param>
        /// <returns>earside validation</returns>
        private static bool HasValidEarSide(NoahAudiogramMeasurementDetails conditions)
        {
            // Binaural counts as a valid side; only Undefined is rejected.
            return conditions.MeasuredEar != EarSide.Undefined;
        }

        /// <summary>
        /// Checks if signal type is valid
        /// </summary>
        /// <param name="signal">measurement signal</param>
        /// <returns>signal type validation</returns>
        private static bool HasValidSignalType(SignalType signal)
        {
            switch (signal)
            {
                case SignalType.Tone:
                case SignalType.Warble:
                case SignalType.NoSignal:
                case SignalType.NarrowBandNoise:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks if the signal output is binaural.
        /// </summary>
        /// <param name="signal">The signal.</param>
        /// <returns>stim output</returns>
        public static bool IsBinaural(SignalOutput signal)
        {
            switch (signal)
            {
                case SignalOutput.AirConductionBin:
                case SignalOutput.BoneConductionBin:
                case SignalOutput.FreeFieldBin:
                case SignalOutput.InsertPhonesBin:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks if the signal output is valid.
        /// </summary>
        /// <param name="signal">signal output</param>
        /// <returns>signal output</returns>
        private static bool HasValidSignalOutput(SignalOutput signal)
        {
            // This is a range check on the underlying enum values, so it relies on all left, right
            // and binaural outputs being declared between AirConductionLeft and InsertPhonesBin in
            // that order.
            if (signal >= SignalOutput.AirConductionLeft
                && signal <= SignalOutput.InsertPhonesBin)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if HI condition is valid
        /// </summary>
        /// <param name="condition">HI condition</param>
        /// <returns>HI condition</returns>
        private static bool HasValidHearingInstrumentCondition(HearingInstrumentCondition condition)
        {
            // Hearing instrument conditions are not part of HasValidConditions, so any stored
            // condition value is accepted there.
            return condition == HearingInstrumentCondition.Unaided ||
                   condition == HearingInstrumentCondition.Aided1 ||
                   condition == HearingInstrumentCondition.Aided2 ||
                   condition == HearingInstrumentCondition.NoCondition ||
                   condition == HearingInstrumentCondition.Induldata ||
                   condition == HearingInstrumentCondition.User1 ||
                   condition == HearingInstrumentCondition.User2 ||
                   condition == HearingInstrumentCondition.User3;
        }
    }
}
