/*
 * Computes real-ear measurement curves for one side of a session, dispatching on the requested
 * curve type to tube calibration, unaided, aided, speechmapping or target data taken from the
 * auto-fit engine. Measured gain and output are derived through the acoustical model from each
 * auto-fit curve's input, output and gain. For every kind except REM targets, results are built
 * per signal definition, so callers can line results up with their definitions; lookups that find
 * nothing give an empty list, or a placeholder curve for a missing stimulus. The unaided gain is
 * computed once and written back onto the auto-fit curve.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Registered as an ICurveCalculator with IsSingleton set, so all fields below are set once in
    /// the constructor and only read afterwards.
    /// </summary>
    [Export(typeof(ICurveCalculator), IsSingleton = true)]
    class RemResponseCalculator : ICurveCalculator, ILoggable
    {
        #region Private Fields
        /// <summary>
        /// Turns measured input, output and unaided gain into gain or output curves.
        /// </summary>
        private readonly IAcousticalTransformation acousticalModel;
        /// <summary>
        /// Source of every curve used here: tube calibration, unaided, aided, speechmapping and REM
        /// target data.
        /// </summary>
        private readonly IAutoFitEngine autofitEngine;
        /// <summary>
        /// Read once from the factory at construction.
        /// </summary>
        private readonly IResponseEngineConfiguration configuration;
        /// <summary>
        /// Matches speechmapping curves to signal definitions by stimulus in ValidateCurveNumber.
        /// </summary>
        private readonly DoubleComparer doubleComparer;
        #endregion Private Fields

        #region Properties
        public string Name => "RemResponseCalculator";

        /// <summary>
        /// Gets the curve types.
        /// </summary>
        /// <value>The types of curve.</value>
        public CurveType[] CurveTypes { get; } = new[]
        {
            CurveType.TubeCalibration,
            CurveType.UnaidedResponse,
            CurveType.AidedResponsePreTargetMatching,
            CurveType.AidedResponsePreTargetMatchingWithSpeechmapping,
            CurveType.AidedResponsePostTargetMatching,
            CurveType.SolutionData,
            CurveType.SpeechmappingSoft,
            CurveType.SpeechmappingAverage,
            CurveType.SpeechmappingLoud,
            CurveType.SpeechmappingVeryLoud,
            CurveType.SpeechmappingMpo,
            CurveType.SpeechmappingOwn,
            CurveType.RemTarget,
            CurveType.RemTargetWithDemandingInputs,
        };

        /// <summary>
        /// The meta type of the request picks gain or output curves in the unaided and aided paths.
        /// </summary>
        public ResponseMetaType[] ResponseMetaTypes { get; } = new[] { ResponseMetaType.Gain, ResponseMetaType.Output };

        /// <summary>
        /// Gets the simulation environment types.
        /// </summary>
        /// <value>The simulation environment types.</value>
        public SimulationEnvironmentType[] SimulationEnvironmentTypes { get; } = new[] { SimulationEnvironmentType.Insitu };
        #endregion Properties

        [ImportingConstructor]
        public RemResponseCalculator(
            IAcousticalTransformation acousticalModel,
            IAutoFitEngine autofitEngine,
            ResponseEngineConfigurationFactory configurationFactory,
            [Instance(IsOptional = true)] ILogging<RemResponseCalculator> logging = null)
        {
            this.acousticalModel = acousticalModel;
            this.autofitEngine = autofitEngine;
            // The factory's configuration is read once here and not again later.
            this.configuration = configurationFactory.Configuration;
            this.doubleComparer = new DoubleComparer();
            // Logging is optional and stays null when no logger is supplied.
            Logging = logging;
        }

        /// <summary>
        /// Each case covers exactly the types listed in CurveTypes (14 in all); any other curve
        /// type throws ArgumentException.
        /// </summary>
        public List<AcousticalCurve> CalculateCurve(SessionData session, CurveSpecificData simData, CurveCalculatorInjectedFunctions fcns)
        {
            List<AcousticalCurve> curves;
            switch (simData.CurveType)
            {
                case CurveType.TubeCalibration:
                    curves = CalculateTubeCalibration(session, simData);
                    break;
                case CurveType.UnaidedResponse:
                    curves = CalculateUnaidedResponse(session, simData);
                    break;
                case CurveType.AidedResponsePreTargetMatching:
                case CurveType.AidedResponsePreTargetMatchingWithSpeechmapping:
                case CurveType.AidedResponsePostTargetMatching:
                case CurveType.SolutionData:
                    curves = CalculateAidedResponse(session, simData);
                    break;
                case CurveType.SpeechmappingSoft:
                case CurveType.SpeechmappingAverage:
                case CurveType.SpeechmappingLoud:
                case CurveType.SpeechmappingVeryLoud:
                case CurveType.SpeechmappingMpo:
                case CurveType.SpeechmappingOwn:
                    curves = CalculateAidedResponseWithSpeechmapping(session, simData);
                    break;
                case CurveType.RemTarget:
                case CurveType.RemTargetWithDemandingInputs:
                    curves = GetRemTargets(session, simData);
                    break;
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid curve type {0}", simData.CurveType));
            }
            return curves;
        }

        #region ILoggable friendly implementation
        public ILogging Logging { get; private set; }
        #endregion ILoggable friendly implementation

        #region Private helper functions to calculate different curve types
        /// <summary>
        /// Uses only the session's own unaided curve, passing true as onlyAutoFitSession. Each
        /// signal definition adds whatever the acoustical model returns, so results line up with
        /// definitions only if each call yields one curve.
        /// </summary>
        private List<AcousticalCurve> CalculateUnaidedResponse(SessionData session, CurveSpecificData simData)
        {
            AutoFitCurve curve = CalculateUnaidedGain(session, simData.Side, simData.SimulationEnvironment, true);
            if (curve == null)
            {
                // No unaided measurement in the session gives an empty list rather than an error.
                return new List<AcousticalCurve>();
            }

            List<AcousticalCurve> curves = new List<AcousticalCurve>(simData.SignalDefinitions.Count);

            foreach (var def in simData.SignalDefinitions)
            {
                // The gain result does not depend on the definition: each pass recomputes the same
                // measured gain from the one unaided curve.
                if (simData.ResponseMetaType == ResponseMetaType.Gain)
                {
                    curves.AddRange(acousticalModel.CalculateGainMeasured(simData.SimulationEnvironment, session.ClientData.ClinicalPatient.ToClinicalPatientData(), new[] { curve.RemInput }, new[] { curve.RemGain }, null, simData.GainResultName));

                }
                else
                {
                    // Output is only available for the stimulus that was actually measured; a
                    // definition with a different stimuli type or stimulus throws, naming both the
                    // requested and the available stimulus.
                    if (curve?.RemInput?.OriginMainSignalDefinition == null ||
                         curve.RemInput.OriginMainSignalDefinition.StimuliType != def.StimuliType ||
                        curve.RemInput.OriginMainSignalDefinition.Stimulus != def.Stimulus)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid stimulus '{0}/{1}' only '{2}/{3}' measurement available", def.StimuliType, def.Stimulus, curve?.RemInput?.OriginMainSignalDefinition?.StimuliType, curve?.RemInput?.OriginMainSignalDefinition?.Stimulus));
                    }
                    curves.AddRange(acousticalModel.CalculateOutputMeasured(simData.SimulationEnvironment, session.ClientData.ClinicalPatient.ToClinicalPatientData(), new[] { curve.RemInput }, new[] { curve.RemOutput }, null, simData.OutputResultName));
                }
            }
            return curves;
        }

        private List<AcousticalCurve> CalculateAidedResponseWithSpeechmapping(SessionData session, CurveSpecificData simData)
        {
            // All requested stimuli go into one auto-fit query, and the results are paired with
            // definitions afterwards.
            AutoFitAidedCurveType autofitAidedCurveType = ConvertCurveTypeToAutoFitAidedCurveType(simData.CurveType);
            var stimuli = simData.SignalDefinitions.Select(l => l.Stimulus);
            AutoFitCurveDefinition autofitCurveDef = new AutoFitCurveDefinition(simData.Side, stimuli, autofitAidedCurveType);
            AutoFitCurve[] speechmappingCurves = autofitEngine.GetAidedSpeechmappingCurves(session, autofitCurveDef);
            if (speechmappingCurves == null || !speechmappingCurves.Any())
            {
                Logging.Debug("No aided curve {0} for curve type {1} available!", ConvertCurveTypeToAutoFitAidedCurveType(simData.CurveType), simData.CurveType);
                return new List<AcousticalCurve>();
            }
            // Null or empty engine results return before this point, so pairing always has at
            // least one candidate curve.
            return ValidateCurveNumber(simData.SignalDefinitions, speechmappingCurves);
        }

        /// <summary>
        /// Returns exactly one entry per signal definition, in the same order, taking the RemOutput
        /// of the first speechmapping curve whose origin stimulus equals the definition's under
        /// doubleComparer.
        /// </summary>
        private List<AcousticalCurve> ValidateCurveNumber(IReadOnlyList<SignalDefinition> signalDefinitions, AutoFitCurve[] speechmappingCurves)
        {
            var curves = new List<AcousticalCurve>(signalDefinitions.Count);

            foreach (var signalDefinition in signalDefinitions)
            {
                var curveGain = speechmappingCurves.FirstOrDefault(s => doubleComparer.Equals(s.RemInput.OriginMainSignalDefinition.Stimulus,signalDefinition.Stimulus));
                // A stimulus with no matching curve gets an empty AcousticalCurve, which keeps
                // positions aligned: with definitions for stimuli 50, 65 and 80 and curves only
                // for 50 and 80, the result is [curve50, empty, curve80].
                curves.Add(curveGain == null ? new AcousticalCurve() : curveGain.RemOutput);
            }

            return curves;
        }

        private List<AcousticalCurve> CalculateAidedResponse(SessionData session, CurveSpecificData simData)
        {
            var autofitCurves = GetAidedResponseCurves(session, simData);

            // No aided data at all gives an empty list, without placeholders.
            if (!autofitCurves.Any())
            {
                return new List<AcousticalCurve>();
            }
            
            var curves = new List<AcousticalCurve>(simData.SignalDefinitions.Count);

            foreach (var def in simData.SignalDefinitions)
            {
                // Needs an exact match on both stimuli type and stimulus, and skips curves with no
                // input or origin definition. For SolutionData the gain curves come before the
                // preamp-gain curves, so a match in both picks the gain curve.
                var autofitAided = autofitCurves.FirstOrDefault(c => 
                    c.RemInput != null &&
                    c.RemInput.OriginMainSignalDefinition != null &&
                    c.RemInput.OriginMainSignalDefinition.StimuliType == def.StimuliType &&
                    c.RemInput.OriginMainSignalDefinition.Stimulus == def.Stimulus);

                // Called even when no curve matched (autofitAided null), so that definition gets a
                // placeholder curve.
                GenerateRemAidedCurves(session, simData, curves, autofitAided);
            }
            return curves;
        }

        private IEnumerable<AutoFitCurve> GetAidedResponseCurves(SessionData session, CurveSpecificData simData)
        {
            var stimuli = simData.SignalDefinitions.Select(l => l.Stimulus);
            IEnumerable<AutoFitCurve> autofitCurves;

            // SolutionData is served from both pre-target-matching gain and preamp-gain curves.
            if (simData.CurveType == CurveType.SolutionData)
            {
                var autofitDem = new AutoFitCurveDefinition(simData.Side, stimuli, AutoFitAidedCurveType.PreTargetMatchingGain);
                var autofitDemInputs = new AutoFitCurveDefinition(simData.Side, stimuli, AutoFitAidedCurveType.PreTargetMatchingPreampGain);

                AutoFitCurve[] autofitDemCurves = autofitEngine.GetAidedInsertionGainCurves(session, autofitDem);
                AutoFitCurve[] autofitDemInputsCurves = autofitEngine.GetAidedInsertionGainCurves(session, autofitDemInputs);

                // When one query returns null the other result is used alone, and when both are
                // null autofitCurves becomes null and the check below returns an empty list;
                // otherwise both arrays are joined, gain curves first.
                autofitCurves = autofitDemCurves == null || autofitDemInputsCurves==null 
                    ?autofitDemInputsCurves??autofitDemCurves
                    : autofitDemCurves.Concat(autofitDemInputsCurves);

                if (autofitCurves == null || !autofitCurves.Any())
                {
                    // These two conversions give PreTargetMatchingGain and
                    // PreTargetMatchingPreampGain, the two types queried above.
                    Logging.Debug("No aided curve {0} or {1} for curve type {2} available!", ConvertCurveTypeToAutoFitAidedCurveType(CurveType.AidedResponsePreTargetMatchingWithSpeechmapping), ConvertCurveTypeToAutoFitAidedCurveType(CurveType.AidedResponsePreTargetMatching), CurveType.SolutionData);
                    return new List<AutoFitCurve>();
                }
            }
            else
            {
                // Each aided curve type maps to its own auto-fit type through
                // ConvertCurveTypeToAutoFitAidedCurveType.
                AutoFitAidedCurveType autofitAidedCurveType = ConvertCurveTypeToAutoFitAidedCurveType(simData.CurveType);
                AutoFitCurveDefinition autofitCurveDef = new AutoFitCurveDefinition(simData.Side, stimuli, autofitAidedCurveType);
                autofitCurves = autofitEngine.GetAidedInsertionGainCurves(session, autofitCurveDef);

                if (autofitCurves == null || !autofitCurves.Any())
                {
                    Logging.Debug("No aided curve {0} for curve type {1} available!", ConvertCurveTypeToAutoFitAidedCurveType(simData.CurveType), simData.CurveType);
                    return new List<AutoFitCurve>();
                }
            }

            return autofitCurves;
        }

        /// <summary>
        /// Generate the rem output curve from the aided autofit curve (or an empty curve when no aided curve is available)
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="simData">The simulation data.</param>
        /// <param name="curves">The curves.</param>
        /// <param name="autofitAided">The autofit aided.</param>
        private void GenerateRemAidedCurves(SessionData session, CurveSpecificData simData, List<AcousticalCurve> curves, AutoFitCurve autofitAided = null)
        {
            // Here the unaided curve may come from any source, not only the session
            // (onlyAutoFitSession is false), unlike the unaided response path.
            AutoFitCurve curve = CalculateUnaidedGain(session, simData.Side, simData.SimulationEnvironment, false);
            // With aided data but no unaided curve nothing is added, so that definition has no
            // entry and the list ends up shorter than the signal definitions. Without aided data
            // the unaided curve is not needed, since only the placeholder is built.
            if (autofitAided != null && curve == null)
            {
                return;
            }

            // The gain result combines aided input, unaided gain and aided output; a missing aided
            // curve gives an empty REIG transfer function in decibels.
            if (simData.ResponseMetaType == ResponseMetaType.Gain)
            {
                curves.AddRange(autofitAided == null
                    ? new[]
                    {
                        new AcousticalTransferFunction
                        {
                            EnvironmentType = simData.SimulationEnvironment.EnvironmentType,
                            Values = new PhaseSpectrum(),
                            InputName = AcousticalSignalName.InsituStimulus,
                            Name = AcousticalTransferFunctionName.Gain,
                            IsLinear = false,
                            OutputName = AcousticalSignalName.RealEarInsertionGainForTargetMatching,
                            Unit = AcousticalUnit.Decibel
                        }
                    }
                    : acousticalModel.CalculateGainMeasured(simData.SimulationEnvironment, session.ClientData.ClinicalPatient.ToClinicalPatientData(), new[] { autofitAided.RemInput }, new[] { curve.RemGain }, new[] { autofitAided.RemOutput }, simData.GainResultName));
            }
            else
            {
                // The output placeholder is an empty signal in dB SPL; otherwise the model gets
                // aided input, the unaided RemGain and aided output.
                curves.AddRange(autofitAided == null
                    ? new[]
                    {
                        new AcousticalSignal
                        {
                            EnvironmentType = simData.SimulationEnvironment.EnvironmentType,
                            Values = new PhaseSpectrum(),
                            Name = AcousticalSignalName.RealEarInsertionGainForTargetMatching,
                            Unit = AcousticalUnit.DecibelSpl
                        }
                    }
                    : acousticalModel.CalculateOutputMeasured(simData.SimulationEnvironment, session.ClientData.ClinicalPatient.ToClinicalPatientData(), new[] { autofitAided.RemInput }, new[] { curve.RemGain }, new[] { autofitAided.RemOutput }, simData.OutputResultName));
            }
        }

        private List<AcousticalCurve> CalculateTubeCalibration(SessionData session, CurveSpecificData simData)
        {
            // Tube calibration is per side only, so one curve serves every signal definition.
            List<AcousticalCurve> curves = CalculateTubeCalibration(session, simData.Side);
            if (simData.SignalDefinitions.Count > 1)
            {
                // Repeats the same curve so the count matches the definitions: 3 definitions give
                // a list of 3 references to one calibration curve. With zero or one definition the
                // single-curve list is returned unchanged.
                curves = Enumerable.Repeat(curves.Single(), simData.SignalDefinitions.Count).ToList();
            }
            return curves;
        }

        private List<AcousticalCurve> CalculateTubeCalibration(SessionData session, StrictSide side)
        {
            // The engine's result is wrapped as returned, even when it is null.
            return new List<AcousticalCurve>() { autofitEngine.GetTubeCalibration(session, side) };
        }

        /// <summary>
        /// Returns an unaided curve whose RemGain is filled in, or null when the chosen source has
        /// no unaided curve; onlyAutoFitSession picks the session-only source over the general one.
        /// </summary>
        private AutoFitCurve CalculateUnaidedGain(SessionData session, StrictSide side, SimulationEnvironment env, bool onlyAutoFitSession)
        {
            AutoFitCurve curve;

            if (onlyAutoFitSession)
            {
                curve = autofitEngine.GetSessionUnaidedCurve(session, side);
            }
            else
            {
                curve = autofitEngine.GetUnaidedCurve(session, side);
            }

            if (curve == null)
            {
                return null;
            }

            // A gain already on the curve is reused without recomputing.
            if (curve.RemGain != null)
            {
                return curve;
            }

            //calculate gain!
            var remInput = curve.RemInput;
            var remOutput = curve.RemOutput;

            // The gain is derived from the curve's own measured input and output, and element 0 of
            // the model's result is stored on the curve, so a curve passed through here once
            // already has RemGain set.
            curve.RemGain = acousticalModel.CalculateGainMeasured(env, session.ClientData.ClinicalPatient.ToClinicalPatientData(), new[] { remInput }, new[] { remOutput }, null, AcousticalTransferFunctionName.RealEarUnaidedGain)[0];

            return curve;
        }

        private List<AcousticalCurve> GetRemTargets(SessionData session, CurveSpecificData simData)
        {
            // Each definition's stimulus is cast to int for the engine query; null results and
            // results without RemOutput are dropped, so the list length need not match the
            // definitions.
            var curves = simData.SignalDefinitions
                .SelectMany(a => autofitEngine.GetRemTargets(session, simData.Side, (int)a.Stimulus))
                .Where(a => a?.RemOutput != null)
                .Select(a => a.RemOutput).ToList<AcousticalCurve>();

            if (!curves.Any())
            {
                // An empty result is only logged and returned as an empty list.
                Logging.Debug("No Rem Target curve {0} for curve type {1} available!", ConvertCurveTypeToAutoFitAidedCurveType(simData.CurveType), simData.CurveType);
            }
            return curves;
        }

        /// <summary>
        /// Both REM target types map to RemTarget, and any type without a mapping (tube
        /// calibration, unaided, solution data) gives None. Note the cross-over: the plain
        /// pre-target-matching type maps to preamp gain, while the speechmapping variant maps to
        /// gain.
        /// </summary>
        private static AutoFitAidedCurveType ConvertCurveTypeToAutoFitAidedCurveType(CurveType curveType)
        {
            switch (curveType)
            {
                case CurveType.AidedResponsePreTargetMatching:
                    return AutoFitAidedCurveType.PreTargetMatchingPreampGain;
                case CurveType.AidedResponsePreTargetMatchingWithSpeechmapping:
                    return AutoFitAidedCurveType.PreTargetMatchingGain;
                case CurveType.AidedResponsePostTargetMatching:
                    return AutoFitAidedCurveType.PostTargetMatchingGain;
                case CurveType.SpeechmappingOwn:
                    return AutoFitAidedCurveType.SpeechmappingOwn;
                case CurveType.SpeechmappingVeryLoud:
                    return AutoFitAidedCurveType.SpeechmappingVeryLoud;
                case CurveType.SpeechmappingLoud:
                    return AutoFitAidedCurveType.SpeechmappingLoud;
                case CurveType.SpeechmappingAverage:
                    return AutoFitAidedCurveType.SpeechmappingMedium;
                case CurveType.SpeechmappingSoft:
                    return AutoFitAidedCurveType.SpeechmappingSoft;
                case CurveType.SpeechmappingMpo:
                    return AutoFitAidedCurveType.SpeechmappingMpo;
                case CurveType.RemTarget:
                case CurveType.RemTargetWithDemandingInputs:
                    return AutoFitAidedCurveType.RemTarget;
                default:
                    return AutoFitAidedCurveType.None;
            }
        }
        #endregion Private helper functions to calculate different curve types
    }
}
