/*
 * Writes auto-fit curve data to the sensor channel of an ILogging instance, under a single feature
 * name. Each extension method first asks whether sensors are enabled for that feature and returns
 * at once if not, so callers can invoke them without building any output. Beyond that constant the
 * methods share no state and need no call order. The curve methods walk the given curves and emit
 * one sensor entry for each output, plus one for the input where available, with a label naming
 * the calling method and the ear side.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine {
    using Galmeria.Phoenix;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using System;
    using System.Collections.Generic;
    using Galmeria.Phoenix.BusinessLogic;
    using System.Collections;

    internal static class AutoFitEngineLoggingHelper {

        private const string AutoFitEngineLoggingFeatureName = "AutoFitEngineImplementation";

        /// <summary>
        /// Logs only the raw values of the spectrum. A null or empty customDescription selects the
        /// generated label; any other text replaces that label entirely.
        /// </summary>
        public static void LogUnaidedGainValues(this ILogging log, string loggedMethod, Spectrum valuesToLog, StrictSide side, string customDescription = "")
        {
            if (!log.IsSensorEnabled(AutoFitEngineLoggingFeatureName))
            {
                return;
            }

            log.Sensor(valuesToLog.Values, AutoFitEngineLoggingFeatureName,
                string.IsNullOrEmpty(customDescription)
                    ? FormattableString.Invariant($"{AutoFitEngineLoggingFeatureName} - {loggedMethod}: Unaided Gain side {side}")
                    : customDescription);
        }

        /// <summary>
        /// The label's smoothing flag is the literal false, not a computed value. Each curve's
        /// RemInput and its OriginMainSignalDefinition are dereferenced without a check, so every
        /// curve passed in must carry them.
        /// </summary>
        public static void LogAutoFitTargets(this ILogging log, string loggedMethod, IEnumerable<AutoFitCurve> curvesToLog, StrictSide side)
        {
            if (!log.IsSensorEnabled(AutoFitEngineLoggingFeatureName))
            {
                return;
            }

            foreach (var curve in curvesToLog)
            {
                log.Sensor(curve.RemOutput.Values,
                    AutoFitEngineLoggingFeatureName,
                    FormattableString.Invariant($"{AutoFitEngineLoggingFeatureName} - {loggedMethod}: Output {curve.AidedCurveType}  side {side} ({curve.RemInput.OriginMainSignalDefinition.Stimulus}) is smoothed for UI: always {false} "));
            }
        }

        /// <summary>
        /// Unlike the other curve methods, this one hands the whole Spectrum objects to the sensor
        /// rather than their Values. A curve whose RemInput is null still gets its output entry.
        /// </summary>
        public static void LogAutoFitCurveSpectrum(this ILogging log, string loggedMethod, IEnumerable<AutoFitCurve> curvesToLog, StrictSide side)
        {
            if (!log.IsSensorEnabled(AutoFitEngineLoggingFeatureName))
            {
                return;
            }

            foreach (var curve in curvesToLog)
            {
                // The flag comes from the output length alone and is reused in the input label.
                // The comparison is strict: a spectrum exactly at the threshold length reports
                // false.
                bool curveInputNeedSmoothing = curve.RemOutput.Values.Values.Length > SmoothingCalculator.SpectrumLengthThresholdForSmoothing();

                log.Sensor(curve.RemOutput,
                    AutoFitEngineLoggingFeatureName,
                    FormattableString.Invariant($"{AutoFitEngineLoggingFeatureName} - {loggedMethod}: Output side {side} smoothed: {curveInputNeedSmoothing} "));
                if (curve.RemInput != null)
                {
                    log.Sensor(curve.RemInput,
                       AutoFitEngineLoggingFeatureName,
                       FormattableString.Invariant($"{AutoFitEngineLoggingFeatureName} - {loggedMethod}: Input side {side} smoothed: {curveInputNeedSmoothing} "));
                }
            }
        }
        public static void LogAutoFitCurvePoints(this ILogging log, string loggedMethod, IEnumerable<AutoFitCurve> curvesToLog, StrictSide side)
        {
            if (!log.IsSensorEnabled(AutoFitEngineLoggingFeatureName))
            {
                return;
            }

            foreach (var curve in curvesToLog)
            {
                
                // Same flag rule as LogAutoFitCurveSpectrum. Here RemInput is dereferenced
                // unguarded, both in the labels and for MainSignal, so a curve without input
                // cannot be logged.
                bool curveInputNeedSmoothing = curve.RemOutput.Values.Values.Length > SmoothingCalculator.SpectrumLengthThresholdForSmoothing();
                log.Sensor(curve.RemOutput.Values,
                    AutoFitEngineLoggingFeatureName,
                    FormattableString.Invariant($"{AutoFitEngineLoggingFeatureName} - {loggedMethod}: Output {curve.AidedCurveType}  side {side} ({curve.RemInput.OriginMainSignalDefinition.Stimulus}) is smoothed fr UI: {curveInputNeedSmoothing} "));

                log.Sensor(curve.RemInput.MainSignal.Values,
                    AutoFitEngineLoggingFeatureName,
                    FormattableString.Invariant($"{AutoFitEngineLoggingFeatureName} - {loggedMethod}: Input {curve.AidedCurveType}  side {side} ({curve.RemInput.OriginMainSignalDefinition.Stimulus}) is smoothed for UI: {curveInputNeedSmoothing} "));

            }

        }
    }
}
