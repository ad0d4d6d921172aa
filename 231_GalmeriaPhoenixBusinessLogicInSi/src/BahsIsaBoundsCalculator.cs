/*
 * Computes per-frequency upper and lower in-situ audiometry bounds for the BAHS device type,
 * exported as a singleton IIsaBoundsCalculator. The upper bound starts from a 90 dB pure-tone
 * input at the standard frequencies and passes it through a fixed chain of max-stimulus-level
 * functions. That chain runs from device input, through device output and limiting, then
 * conversion to in-situ output and to dB HL. The lower bound asks the min-stimulus-level functions
 * for Program3 output noise, converts it and truncates it against the configured MinThreshold.
 * Both results are resampled to the instrument's available frequencies, and both use the same
 * free-field simulation environment.
 */
using System;

using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.Configuration;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine;

using Syrora.AudiologyService;

/// <summary>
/// Because the export is a singleton, one instance serves every session; the class keeps only
/// injected references and no per-call state.
/// </summary>
[Export("HIPC.HearingDeviceType.BAHS", typeof(IIsaBoundsCalculator), IsSingleton = true)]
public sealed class BahsIsaBoundsCalculator : IIsaBoundsCalculator
{
    private readonly IInSituMaxStimulusLevelFunctions inSituMaxStimulusLevelFunctions;
    /// <summary>
    /// The configuration is resolved lazily, on the first .Value access inside a calculation rather
    /// than at construction.
    /// </summary>
    private readonly Lazy<IInSituAudiometryConfiguration> configuration;
    private readonly IInSituMinStimulusLevelFunctions inSituMinStimulusLevelFunctions;

    [ImportingConstructor]
    public BahsIsaBoundsCalculator(Lazy<IInSituAudiometryConfiguration> configuration, IInSituMaxStimulusLevelFunctions inSituMaxStimulusLevelFunctions, IInSituMinStimulusLevelFunctions inSituMinStimulusLevelFunctions)
    {
        this.inSituMaxStimulusLevelFunctions = inSituMaxStimulusLevelFunctions;
        this.inSituMinStimulusLevelFunctions = inSituMinStimulusLevelFunctions;
        this.configuration = configuration;
    }

    public double[] CalculateUpperBound(SessionData session, StrictSide side)
    {
        // The input is defined on the standard frequency set; it is only mapped to the
        // instrument's own frequency set at the last step.
        InputSignal deviceInputSignal = inSituMaxStimulusLevelFunctions.GetPureTone90dBDeviceInputSignal(configuration.Value.GetStandardFrequencies());

        // This assumes the session has an instrument selection; the ! only silences the nullable
        // warning and adds no check.
        var signal = inSituMaxStimulusLevelFunctions.CalculateDeviceInput(GetSimulationEnvironment(session.InstrumentSelection!.Value(side), side),
                                                                          session.ClientData.ClinicalPatient.ToClinicalPatientData(),
                                                                          deviceInputSignal);

        var simOutput = inSituMaxStimulusLevelFunctions.GetDeviceOutputFromFdsm(signal, session, side);
        // Each step consumes the previous step's output, so the order matters: limiting happens on
        // the skull-simulator output, before the in-situ and dB HL conversions.
        var limitedSimOutput = inSituMaxStimulusLevelFunctions.LimitMfoSkullSimToBcISAMaxHL(simOutput, session, side);
        var outputSkullSim = inSituMaxStimulusLevelFunctions.ConvertOutputSkullSimToOutputInSitu(GetSimulationEnvironment(session.InstrumentSelection!.Value(side), side),
                                                                                                 limitedSimOutput,
                                                                                                 session.ClientData.ClinicalPatient.ToClinicalPatientData());
        var convertedOutput = this.inSituMaxStimulusLevelFunctions.ConvertdBuNTodBHL(outputSkullSim, session, side);

        var frequencies = configuration.Value.GetAvailableFrequencies(session.InstrumentSelection!.Value(side).InstrumentKey);

        // Resampling to the frequencies from GetAvailableFrequencies makes the returned array
        // follow the instrument's frequency set, not the standard one used for the input.
        return convertedOutput.Values.ToFrequencies(frequencies).Values;
    }

    public double[] CalculateLowerBound(SessionData session, StrictSide side)
    {
        var instrument = session.InstrumentSelection!.Value(side);
        var patient = session.ClientData.ClinicalPatient;

        var availableFrequencies = configuration.Value.GetAvailableFrequencies(instrument.InstrumentKey);
        
        var simulationEnvironment = GetSimulationEnvironment(instrument, side);
        var minThreshold = configuration.Value.MinThreshold;

        // The noise is computed on Program3, while the environment's fitting rationale comes from
        // Program1.
        var outputNoise = inSituMinStimulusLevelFunctions.CalculateOutputNoise(session, side, ProgramSlot.Program3, simulationEnvironment);
        var convertedOutputNoise = inSituMinStimulusLevelFunctions.ConvertToInsituAidedBcInternal(patient.ToClinicalPatientData(), simulationEnvironment, outputNoise)
                                                                  .Values.ToFrequencies(availableFrequencies).Values;

        // MinThreshold is applied only after resampling, so the truncation works on the
        // available-frequency values.
        var convertedOutputNoise2 = inSituMinStimulusLevelFunctions.TruncateValues(convertedOutputNoise, minThreshold);

        return convertedOutputNoise2;
    }

    /// <summary>
    /// Free is the environment type used by both bounds here; a fresh object is returned on every
    /// call, so callers never share or alter one another's environment.
    /// </summary>
    private SimulationEnvironment GetSimulationEnvironment(InstrumentSelectionData instrument, StrictSide side) => new()
                                                                                                                   {
                                                                                                                       EnvironmentType = SimulationEnvironmentType.Free,
                                                                                                                       TemporaryClosedVent = false,
                                                                                                                       InstrumentKey = instrument.InstrumentKey,
                                                                                                                       FittingRationaleName = instrument.Programs[ProgramId.Program1].RationaleName,
                                                                                                                       Side = side,
                                                                                                                       AcousticsVerified = instrument.AcousticsVerified,
                                                                                                                   };
}
