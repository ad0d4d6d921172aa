/*
 * Produces in-situ audiometry limit curves for one side. CalculateCurve checks for a clinical
 * patient and curve data, generates input signals, logs them, and dispatches by curve type. Both
 * lower-limit types use CalculateLowerBounds, while the safety-margin target and the upper limit
 * use CalculateUpperBounds; only the upper limit is capped at the engine's safety level. Each
 * helper builds one dB curve tagged Aided from the engine's bounds and copies it once per input
 * signal. The injected CollectCalculatedResults then combines the signals and curves into the
 * returned list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{

    /// <summary>
    /// Gives lower and upper limit for IAS.
    /// </summary>
    [Galmeria.Phoenix.Composition.Export(typeof(ICurveCalculator), IsSingleton = true)]
    internal class InSituAudiometryBoundsCalculator : ICurveCalculator, ILoggable
    {
        /// <summary>
        /// Lazy, so the engine is created on the first Value access inside a bounds helper, not at
        /// construction.
        /// </summary>
        private readonly System.Lazy<IInSituAudiometryEngine> inSituAudiometryEngine;
        private const string SensorName = nameof(InSituAudiometryBoundsCalculator);

        public string Name => SensorName;

        public CurveType[] CurveTypes { get; } = new CurveType[]
        {
            CurveType.IASLowerLimit,
            CurveType.IASLowerLimitNonCorrected,
            CurveType.IASSafetyMarginTarget,
            CurveType.IASUpperLimit,
        };

        public ResponseMetaType[] ResponseMetaTypes { get; } = new ResponseMetaType[] { ResponseMetaType.Output };

        public SimulationEnvironmentType[] SimulationEnvironmentTypes { get; } = new SimulationEnvironmentType[] { SimulationEnvironmentType.Insitu };

        [Galmeria.Phoenix.Composition.ImportingConstructor]
        public InSituAudiometryBoundsCalculator(
            System.Lazy<IInSituAudiometryEngine> inSituAudiometryEngine,
            [Galmeria.Phoenix.Composition.Instance(IsOptional = true)] ILogging<InSituAudiometryBoundsCalculator>? logging = null)
        {
            this.inSituAudiometryEngine = inSituAudiometryEngine;
            Logging = logging;
        }

        public List<AcousticalCurve> CalculateCurve(SessionData session, CurveSpecificData simData, CurveCalculatorInjectedFunctions functions)
        {
            // Checked before simData, so a missing client or clinical patient is reported first as
            // ArgumentException.
            if (session.ClientData?.ClinicalPatient == null)
            {
                throw new ArgumentException("Invalid clinical patient");
            }
            if (simData == null)
            {
                throw new ArgumentNullException(nameof(simData));
            }
 
            // Input signals are generated before dispatch because both helpers size their output
            // by this list.
            var inputSignals = functions.GenerateInputSignals(simData);

            this.Log().Sensor(inputSignals, SensorName);

            List<AcousticalCurve> output = null;
            switch (simData.CurveType)
            {
                case CurveType.IASLowerLimit:
                // Both lower-limit types produce identical curves here.
                case CurveType.IASLowerLimitNonCorrected:
                    output = CalculateLowerBounds(session, simData, inputSignals);
                    break;

                case CurveType.IASSafetyMarginTarget:
                    // false keeps the engine's upper limit untruncated for the safety-margin
                    // target.
                    output = CalculateUpperBounds(session, simData, inputSignals, false);
                    break;

                case CurveType.IASUpperLimit:
                    output = CalculateUpperBounds(session, simData, inputSignals, true);
                    break;
                default:
                    throw new ArgumentException("Invalid curve type");
            }


            return functions.CollectCalculatedResults(simData, inputSignals, output);
        }

        private List<AcousticalCurve> CalculateUpperBounds(SessionData session, CurveSpecificData simData, List<InputSignal> inputSignals, bool truncateValues)
        {
            var inSituAudiometryBounds = inSituAudiometryEngine.Value.GetInSituAudiometryBounds(session, simData.Side);

            var safetyLevel = inSituAudiometryEngine.Value.GetInSituAudiometrySafetyLevel();

            var values = inSituAudiometryBounds?.UpperLimit;
            // Upper limits of 100 and 120 with a safety level of 110 become 100 and 110. Null
            // bounds leave the values null and skip the Select.
            if (truncateValues)
            {
                values = values?.Select(v => Math.Min(v, safetyLevel)).ToArray();
            }

            var basicCurve = new AcousticalCurve
            {
                EnvironmentType = SimulationEnvironmentType.Aided,
                Unit = AcousticalUnit.dB,
                Values = new PhaseSpectrum
                {
                    Frequencies = inSituAudiometryBounds?.Frequencies,
                    Values = values,
                },
            };
            // Calls Copy once per input signal, so three signals give three curves.
            var result = inputSignals.Select((signal) => basicCurve.Copy()).ToList();
            return result;
        }

        private List<AcousticalCurve> CalculateLowerBounds(SessionData session, CurveSpecificData simData, List<InputSignal> inputSignals)
        {
            // Same structure as the upper-bound path, but using LowerLimit and no safety level.
            var inSituAudiometryBounds = inSituAudiometryEngine.Value.GetInSituAudiometryBounds(session, simData.Side);

            var basicCurve = new AcousticalCurve
            {
                EnvironmentType = SimulationEnvironmentType.Aided,
                Unit = AcousticalUnit.dB,
                Values = new PhaseSpectrum
                {
                    Frequencies = inSituAudiometryBounds?.Frequencies,
                    Values = inSituAudiometryBounds?.LowerLimit,
                },
            };
            var result = inputSignals.Select((signal) => basicCurve.Copy()).ToList();
            return result;
        }

        public ApplicationService.LoggingService.ILogging? Logging { get; private set; }
    }
}
