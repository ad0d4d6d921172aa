/*
 * Produces unaided curves for the Unaided_SWN and eMAT curve types. Input signals are generated
 * and logged, then copied directly into hearing-instrument output signals, so no device processing
 * is applied. The acoustical transformation turns them into output under the Unaided signal name,
 * and CollectCalculatedResults builds the returned list.
 */
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine;

[Export(typeof(ICurveCalculator), IsSingleton = true)]
[method: ImportingConstructor]
internal class UnaidedCurveCalculator(IAcousticalTransformation acousticalTransformation, [Instance(IsOptional = true)] ILogging<UnaidedCurveCalculator>? logging = null) : ICurveCalculator, ILoggable
{
    private readonly IAcousticalTransformation acousticalTransformation = acousticalTransformation;

    private const string SensorName = "UnaidedCurveCalculator";

    public string Name => SensorName;

    public CurveType[] CurveTypes { get; } = new CurveType[] { CurveType.Unaided_SWN, CurveType.eMAT };
    public ResponseMetaType[] ResponseMetaTypes { get; } = [ResponseMetaType.Output];
    public SimulationEnvironmentType[] SimulationEnvironmentTypes { get; } = new SimulationEnvironmentType[] { SimulationEnvironmentType.Core };

    public List<AcousticalCurve> CalculateCurve(SessionData session, CurveSpecificData simData, CurveCalculatorInjectedFunctions fcns)
    {
        // Only the patient is validated here; simData is passed straight to the injected
        // functions.
        if (session.ClientData is null || session.ClientData.ClinicalPatient is null)
        {
            throw new ArgumentException("Invalid clinical patient");
        }

        var inputSignals = fcns.GenerateInputSignals(simData);
        // The input is logged before the copy, so the log shows exactly what is used as both input
        // and output.
        this.Log().Sensor(inputSignals, SensorName);

        // Each output mirrors its input, which models the signal reaching the sensor without an
        // instrument.
        HearingInstrumentOutputSignal[] hiOut = CopyInputIntoOutput(inputSignals);

        var sideSpecificResults = this.acousticalTransformation
            .CalculateOutput(simData.SimulationEnvironment, session.ClientData.ClinicalPatient.ToClinicalPatientData(), inputSignals.ToArray(), hiOut, AcousticalSignalName.Unaided).Cast<AcousticalCurve>().ToList();

        return fcns.CollectCalculatedResults.Invoke(simData, inputSignals, sideSpecificResults);
    }

    public ILogging? Logging { get; private set; } = logging;

    /// <summary>
    /// Builds one output per input, in the same order, by assigning the input's fields directly.
    /// MainSignal must be non-null, since the output's environment type, unit, values and name are
    /// all read from it; OtherSignal is carried only inside InputSignal.
    /// </summary>
    private static HearingInstrumentOutputSignal[] CopyInputIntoOutput(List<InputSignal> inputSignals)
    {
        HearingInstrumentOutputSignal[] hiOut = new HearingInstrumentOutputSignal[inputSignals.Count];
        for (int i = 0; i < inputSignals.Count; i++)
        {
            hiOut[i] = new HearingInstrumentOutputSignal();
            hiOut[i].InputSignal = new HearingInstrumentInputSignal();
            hiOut[i].InputSignal.MainSignal = inputSignals[i].MainSignal;
            hiOut[i].InputSignal.MainSource = inputSignals[i].MainSource;
            hiOut[i].InputSignal.OriginMainSignalDefinition = inputSignals[i].OriginMainSignalDefinition;
            hiOut[i].InputSignal.OriginOtherSignalDefinition = inputSignals[i].OriginOtherSignalDefinition;
            hiOut[i].InputSignal.OtherSignal = inputSignals[i].OtherSignal;
            hiOut[i].InputSignal.OtherSource = inputSignals[i].OtherSource;
            hiOut[i].EnvironmentType = inputSignals[i].MainSignal.EnvironmentType;
            hiOut[i].Unit = inputSignals[i].MainSignal.Unit;
            hiOut[i].Values = inputSignals[i].MainSignal.Values;
            hiOut[i].Name = inputSignals[i].MainSignal.Name;
        }

        return hiOut;
    }
}
