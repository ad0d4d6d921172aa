/*
 * Computes per-frequency upper and lower in-situ audiometry bounds for the HI device type by
 * running device simulation on flat input spectra. The upper bound builds a 90 dB SPL input and
 * simulates a copy of the session whose Program3 gain has been raised through the trimmer engine.
 * On that copy, the tinnitus microphone mute is set off and the adaptation manager mode is forced
 * to Manual. The simulated output is then converted to ear-input pressure and, in a Booth
 * environment, to hearing level. The lower bound simulates a 0 dB SPL input and subtracts the
 * configured maximum ambient noise. It converts the result and floors every value at MinThreshold.
 * Each intermediate value is logged as a sensor under one shared name.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.Configuration;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine;

using Syrora.AudiologyService;
using System;
using System.Linq;

/// <summary>
/// Registered as a singleton under the HI key; apart from the injected lazies and Logging, the
/// class holds no state between calls.
/// </summary>
[Export("HIPC.HearingDeviceType.HI", typeof(IIsaBoundsCalculator), IsSingleton = true)]
public sealed class DefaultIsaBoundsCalculator : IIsaBoundsCalculator, ILoggable
{
    /// <summary>
    /// nameof on the namespace yields its last identifier, so the constant is
    /// "InSituAudiometryEngineBoundsCalculator".
    /// </summary>
    private const string SensorName = nameof(InSituAudiometryEngine) + "BoundsCalculator";
    private readonly Lazy<IInSituAudiometryConfiguration> configuration;
    private readonly Lazy<IAcousticalTransformation> acousticalTransformation;
    private readonly Lazy<IDeviceSimulationManagerFacade> deviceSimulation;
    private readonly Lazy<ITrimmerEngine> trimmerEngine;

    /// <summary>
    /// The logger is an optional import defaulting to null, so this property can hold null when no
    /// logger is exported.
    /// </summary>
    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public DefaultIsaBoundsCalculator(Lazy<IAcousticalTransformation> acousticalTransformation,
                                      Lazy<IDeviceSimulationManagerFacade> deviceSimulation,
                                      Lazy<IInSituAudiometryConfiguration> configuration,
                                      Lazy<ITrimmerEngine> trimmerEngine,
                                      [Instance(IsOptional = true)] ILogging<DefaultIsaBoundsCalculator> logging = null)
    {
        this.acousticalTransformation = acousticalTransformation;
        this.deviceSimulation = deviceSimulation;
        this.configuration = configuration;
        this.trimmerEngine = trimmerEngine;
        Logging = logging!;
    }

    public double[] CalculateUpperBound(SessionData session, StrictSide side)
    {
        var instrument = session.InstrumentSelection!.Value(side);
        var patient = session.ClientData.ClinicalPatient.ToClinicalPatientData();

        var simulationEnvironment = GetSimulationEnvironment(instrument, side);

        // The 90.0 becomes the level at every standard frequency of the flat input spectrum.
        var inputSignal = GetInputSignal(simulationEnvironment, patient, 90.0);
        this.Log().Sensor(inputSignal, SensorName);

        var upperBoundSimulationSession = GetUpperBoundSimulationSession(session, side);
        // The simulation runs on the modified copy from GetUpperBoundSimulationSession, not on the
        // caller's session. Cast throws if an element is not an AcousticalSignal, and Single
        // throws unless exactly one result comes back.
        var result = deviceSimulation.Value.Simulate(upperBoundSimulationSession, [inputSignal], side, ProgramSlot.Program3).Cast<AcousticalSignal>().Single();
        this.Log().Sensor(result, SensorName);

        // Output HSoft at EIP -> Pa
        var pa = acousticalTransformation.Value.ConvertOutput(simulationEnvironment, patient, [null!], [result], AcousticalSignalName.EarInputPressure).Single();
        this.Log().Sensor(pa, SensorName);

        // Pa->dBHL
        simulationEnvironment.EnvironmentType = SimulationEnvironmentType.Booth;
        var hl = acousticalTransformation.Value.ConvertHearingLoss(simulationEnvironment, session.ClientData.ClinicalPatient.ToClinicalPatientData(), [pa]).Single();
        this.Log().Sensor(hl, SensorName);

        var frequencies = configuration.Value.GetAvailableFrequencies(instrument.InstrumentKey);
        // The hearing levels are resampled to the instrument's available frequencies before being
        // returned.
        var clampedHl = hl.Values.ToFrequencies(frequencies).Values;
        this.Log().Sensor(clampedHl, SensorName);

        return clampedHl;
    }

    public double[] CalculateLowerBound(SessionData session, StrictSide side)
    {
        InstrumentSelectionData instrument = session.InstrumentSelection!.Value(side);

        var patient = session.ClientData.ClinicalPatient.ToClinicalPatientData();

        var frequencies = configuration.Value.GetAvailableFrequencies(instrument.InstrumentKey);

        var simulationEnvironment = GetSimulationEnvironment(instrument, side);

        // A level of 0.0 gives a flat 0 dB SPL input, in contrast to the 90 dB used for the upper
        // bound.
        var inputSignal = GetInputSignal(simulationEnvironment, patient, 0.0);
        this.Log().Sensor(inputSignal, SensorName);

        // Unlike the upper bound, this simulation uses the caller's session unchanged, with no
        // trimmer edits.
        var result = deviceSimulation.Value.SimulateInSituLowerBounds(session, inputSignal, side, ProgramSlot.Program3);
        this.Log().Sensor(result, SensorName);

        var noiseMaxLimit = GetMaxAmbientNoise(session.InstrumentSelection.Value(side).InstrumentKey);
        // The cast to AcousticalSignal selects that type's subtraction with an
        // AcousticalTransferFunction, and it throws if the simulation returned another type.
        var dBHLNoise = (AcousticalSignal)result - noiseMaxLimit;
        // The difference is re-labelled as a hearing-level output signal with no input signal, so
        // it can be passed to ConvertOutput like a simulated output.
        var dBHLNoiseSignal = new HearingInstrumentOutputSignal
                              {
                                  EnvironmentType = SimulationEnvironmentType.Ear,
                                  InputSignal = null,
                                  Name = AcousticalSignalName.HearingLevel,
                                  Unit = AcousticalUnit.DbHl,
                                  Values = dBHLNoise.Values,
                              };

        // Output HSoft at EIP -> Pa
        var pa = acousticalTransformation.Value.ConvertOutput(simulationEnvironment, patient, [null!], [dBHLNoiseSignal], AcousticalSignalName.EarInputPressure);
        this.Log().Sensor(pa, SensorName);

        var hearingLossInHL = pa[0].Values.ToFrequencies(frequencies).Values;
        var minThreshold = configuration.Value.MinThreshold;

        // Each value is floored at MinThreshold. For example, with MinThreshold of -10, the values
        // [-15, 5] become [-10, 5]. A NaN value stays NaN, because Math.Max returns NaN.
        hearingLossInHL = hearingLossInHL.Select(hearingLevel => Math.Max(hearingLevel, minThreshold)).ToArray();
        this.Log().Sensor(hearingLossInHL, SensorName);

        return hearingLossInHL;
    }

    /// <summary>
    /// Ear is the starting environment type here; CalculateUpperBound later switches its own copy
    /// to Booth. A new object per call keeps that mutation local to one calculation.
    /// </summary>
    private SimulationEnvironment GetSimulationEnvironment(InstrumentSelectionData instrument, StrictSide side) => new()
                                                                                                                   {
                                                                                                                       EnvironmentType = SimulationEnvironmentType.Ear,
                                                                                                                       TemporaryClosedVent = false,
                                                                                                                       InstrumentKey = instrument.InstrumentKey,
                                                                                                                       FittingRationaleName = instrument.Programs[ProgramId.Program1].RationaleName,
                                                                                                                       Side = side,
                                                                                                                       AcousticsVerified = instrument.AcousticsVerified,
                                                                                                                   };

    /// <summary>
    /// The configured noise array is paired with the standard frequencies without any length check,
    /// so the two are assumed to line up one to one.
    /// </summary>
    private AcousticalTransferFunction GetMaxAmbientNoise(HipcConfiguration instrumentKey)
    {
        var standardFrequencies = configuration.Value.GetStandardFrequencies();
        var maxSystemNoise = configuration.Value.GetAudiometryMaxAmbientNoise<double[]>(instrumentKey);

        var maxNoisePhaseSpectrum = new PhaseSpectrum
                                    {
                                        Values = maxSystemNoise,
                                        Frequencies = standardFrequencies
                                    };

        // The noise is marked as a linear transfer function in dB SPL in the Ear environment,
        // which is the operand subtracted from the lower-bound simulation result.
        var maxNoiseLevelLinear = new AcousticalTransferFunction
                                  {
                                      EnvironmentType = SimulationEnvironmentType.Ear,
                                      IsLinear = true,
                                      Unit = AcousticalUnit.Dbspl,
                                      Values = maxNoisePhaseSpectrum
                                  };
        return maxNoiseLevelLinear;
    }

    private HearingInstrumentInputSignal GetInputSignal(SimulationEnvironment environment, ClinicalPatientData patient, double level)
    {
        var simulationInputSignalDefinition = new SignalDefinition
                                              {
                                                  FreeFieldAngle = FreeFieldAngle.Zero,
                                                  StimuliType = StimuliType.Ofc,
                                                  Stimulus = level,
                                              };

        // The spectrum repeats the requested level once per standard frequency. For example, a
        // level of 90.0 with three standard frequencies gives [90, 90, 90].
        var frequencies = configuration.Value.GetStandardFrequencies();
        var ambientNoise = new AcousticalSignal
                           {
                               EnvironmentType = SimulationEnvironmentType.Ear,
                               Name = AcousticalSignalName.Input,
                               Unit = AcousticalUnit.Dbspl,
                               Values = new PhaseSpectrum
                                        {
                                            Frequencies = frequencies,
                                            Values = Enumerable.Repeat(simulationInputSignalDefinition.Stimulus, frequencies.Length).ToArray()
                                        },
                           };

        // Only a main source is set; OtherSource None means no second signal is combined into the
        // input.
        var simulationInputSignal = new InputSignal
                                    {
                                        MainSource = InputSource.Main,
                                        OriginMainSignalDefinition = simulationInputSignalDefinition,
                                        MainSignal = ambientNoise,
                                        OtherSource = InputSource.None,
                                    };

        // Single throws unless the transformation yields exactly one input signal for the one
        // definition given.
        return acousticalTransformation.Value.CalculateHIInputSignal(environment, patient, [simulationInputSignal], AcousticalSignalName.EarInputPressure).Single();
    }

    private SessionData GetUpperBoundSimulationSession(SessionData session, StrictSide side)
    {
        // simulate with max gain with program 3.
        var simSession = session.Copy();

        // Programs are unlinked and read-only rules ignored for every trimmer action below, which
        // all run against simSession.
        var trimmerParameter = new TrimmerParameter(simSession)
                               {
                                   AreProgramsLinked = false,
                                   IgnoreReadOnlyRules = true
                               };

        // These product registers are read from the trimmer parameter before the actions run; the
        // Mode change at the end edits this same object.
        var hIProdRegs = trimmerParameter.HISystemConfiguration.HIProdRegs.Value(side);

        var matrixLocator = new TrimmerLocator(SystemPart.Device, side, ProgramSlot.Program3, "Gain", "Gain");
        // Single throws unless the engine returns exactly one gain matrix for the Program3
        // locator.
        var matrix = trimmerEngine.Value.GetMatrixTrimmers(trimmerParameter, [matrixLocator]).Single();
        var matrixTrimmerAction = new MatrixTrimmerAction
                                  {
                                      Locator = matrixLocator,
                                      Levels = matrix.Levels,
                                      Frequencies = matrix.Frequencies,
                                      CrossoverFrequencies = matrix.CrossoverFrequencies,
                                      Delta = matrix.Levels.Length.Create(matrix.Frequencies.Length, 200.0)
                                  };
        trimmerEngine.Value.Execute(trimmerParameter, [matrixTrimmerAction]);

        // The Patient part is addressed with a null side, and only Program3's Tinnitus
        // MuteMicrophone trimmer is set to "Off".
        var tinnitusMuteLocator = new TrimmerLocator(SystemPart.Patient, null!, ProgramSlot.Program3, "Tinnitus", "MuteMicrophone");
        var tinnitusAction = new TrimmerAction { Locator = tinnitusMuteLocator, Value = "Off" };
        trimmerEngine.Value.Execute(trimmerParameter, [tinnitusAction]);

        // The name matches are ordinal and case-sensitive. If either the AdaptationManagerGlobal
        // unit or its Mode entry is absent, manager is null and the mode is left as it is.
        var manager = hIProdRegs.GeneralUnits.FirstOrDefault(e => e.Name.Equals("AdaptationManagerGlobal"))?.StringValue.FirstOrDefault(e => e.Name.Equals("Mode"));
        if (manager is not null)
        {
            manager.Value = "Manual";
        }

        return simSession;
    }
}
