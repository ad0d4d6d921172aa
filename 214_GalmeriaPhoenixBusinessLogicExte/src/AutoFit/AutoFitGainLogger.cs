/*
 * Exported as a singleton, it writes one side's AutoFit gain data to the sensor log. LogEndMap
 * reads the hearing instrument's gain map straight from the session configuration, while
 * LogSimulatedGain has the AutoFit calculator compute the simulated gain at input level 65 and
 * logs that curve.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    [Export(typeof(IAutoFitGainLogger), IsSingleton = true)]
    internal class AutoFitGainLogger : IAutoFitGainLogger, ILoggable
    {
        private readonly Lazy<IAutoFitCalculator> autoFitCalculator;
        private Lazy<ILogging<AutoFitGainLogger>> logging;

        [ImportingConstructor]
        public AutoFitGainLogger(
            Lazy<IAutoFitCalculator> autoFitCalculator,
            [Instance(IsOptional = true)] Lazy<ILogging<AutoFitGainLogger>> logging = null)
        {
            this.autoFitCalculator = autoFitCalculator;
            this.logging = logging;
        }

        public void LogEndMap(SessionData sessionData, StrictSide side, string additionalInfo)
        {
            // Takes the first program unit group for the side, which must hold exactly one unit
            // named Gain with exactly one double matrix named Map; Single throws if either is
            // missing or repeated.
            double[][] gain = sessionData.HISystemConfiguration
                .HIProdRegs.Value(side)
                .ProgramUnits[0]
                .ProgramUnits.Single(unit => unit.Name == "Gain")
                .MatrixDouble.Single(field => field.Name == "Map")
                .Value;

            this.Log().Sensor(gain, 
                nameof(AutoFitManager),
                FormattableString.Invariant($"{nameof(AutoFitManager)} - {nameof(IAutoFitCalculator.CalculateCorrection)}: Gain (Map) {additionalInfo} side: {side} "));
        }

        public void LogSimulatedGain(SessionData sessionData, StrictSide side, string additionalInfo = "")
        {
            PhaseSpectrum response = autoFitCalculator.Value.CalculateSimulatedGain(sessionData, side, 65);

            this.Log().Sensor(response,
                nameof(AutoFitManager),
                FormattableString.Invariant($"{nameof(AutoFitManager)} - {nameof(IAutoFitCalculator.CalculateCorrection)}: Simulated IG {additionalInfo} ({65}) side: {side} smoothed for UI: {false} "));
        }

        /// <summary>
        /// Null when no logger was imported, since that import is optional; the Lazy is resolved
        /// only on first read.
        /// </summary>
        public ILogging Logging => logging?.Value;
    }
}
