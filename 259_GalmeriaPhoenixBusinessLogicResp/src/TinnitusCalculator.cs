/*
 * Computes the tinnitus level response for a patient. Input signals are generated from the curve's
 * signal definitions and turned into hearing-instrument input for the simulation environment. The
 * device simulation produces one tinnitus output from the first of those inputs. That output is
 * repeated once per signal definition and turned into sensor output. The sensor output is logged
 * and passed to CollectCalculatedResults. The device simulation manager is Lazy, so it is resolved
 * on the first CalculateCurve call that reaches the simulation step.
 */
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine;

[Export(typeof(ICurveCalculator), IsSingleton = true)]
internal class TinnitusCalculator(Lazy<IDeviceSimulationManagerFacade> deviceSimulationManager, IAcousticalTransformation acousticalTransformation) : ICurveCalculator, ILoggable
{
    /// <summary>
    /// Value is first read in CalculateCurve, after the patient and simData checks pass.
    /// </summary>
    private readonly Lazy<IDeviceSimulationManagerFacade> deviceSimulationManager = deviceSimulationManager;
    private readonly IAcousticalTransformation acousticalTransformation = acousticalTransformation;

    private const string SensorName = "TinnitusCalculator";

    public string Name => SensorName;

    public CurveType[] CurveTypes { get; } = [CurveType.TinnitusLevelResponse];
    public ResponseMetaType[] ResponseMetaTypes { get; } = [ResponseMetaType.Output];
    public SimulationEnvironmentType[] SimulationEnvironmentTypes { get; } = new SimulationEnvironmentType[]
    {
        SimulationEnvironmentType.Testbox711,
        SimulationEnvironmentType.Testbox2cc,
        SimulationEnvironmentType.Kemar711,
        SimulationEnvironmentType.Insitu,
        SimulationEnvironmentType.Kemar711Occluded,
        SimulationEnvironmentType.SkullSimulator,
        SimulationEnvironmentType.InsituAidedBC,
        SimulationEnvironmentType.InsituInternal,
        SimulationEnvironmentType.Field,
    };

    public List<AcousticalCurve> CalculateCurve(SessionData session, CurveSpecificData simData, CurveCalculatorInjectedFunctions fcns)
    {
        // The session is validated before simData, so a call with both invalid reports the patient
        // error.
        if (session.ClientData is null || session.ClientData.ClinicalPatient is null)
        {
            throw new ArgumentException("Invalid clinical patient");
        }

        ClinicalPatient clinicalPatient = session.ClientData.ClinicalPatient;

        if (simData is null)
        {
            throw new ArgumentNullException(nameof(simData));
        }

        // Insert input signals
        foreach (var signalDefinition in simData.SignalDefinitions)
        {
            // This mutates the caller's signal definitions in place, so they keep StimuliType.HI
            // after the call returns.
            signalDefinition.StimuliType = StimuliType.HI; // Ignored, but cannot be 'None'
        }
        List<InputSignal> inputSignals = fcns.GenerateInputSignals.Invoke(simData);

        // Calculate
        var hiInput = Array.Empty<HearingInstrumentInputSignal>();

        // Only hiInput[0] is used below, so an empty result from the transformation throws at the
        // next line.
        hiInput = this.acousticalTransformation.CalculateHIInputSignal(simData.SimulationEnvironment, clinicalPatient.ToClinicalPatientData(), inputSignals.ToArray(), simData.OutputResultName);

        // The simulation runs once, however many signal definitions there are.
        HearingInstrumentOutputSignal deviceOut = this.deviceSimulationManager.Value.SimulateTinnitus(session, hiInput[0], simData.Side, simData.Program);

        // The array is sized to the number of signal definitions; each slot gets its own instance
        // built from the single simulated output.
        HearingInstrumentOutputSignal[] his = new HearingInstrumentOutputSignal[simData.SignalDefinitions.Count()];
        for (int i = 0; i < his.Count(); i++)
        {
            his[i] = new HearingInstrumentOutputSignal(deviceOut);
        }

        List<AcousticalCurve> sideSpecificResults = new List<AcousticalCurve>();

        var sensorOutput = this.acousticalTransformation.CalculateOutput(simData.SimulationEnvironment, clinicalPatient.ToClinicalPatientData(), inputSignals.ToArray(), his, simData.OutputResultName);
        sideSpecificResults.AddRange(sensorOutput);

        // Side is attached only for the log entry; the returned results are built from
        // sideSpecificResults.
        var output = new SideSpecificAcousticalCurve() { Curves = sensorOutput, Side = simData.Side };
        this.Log().Sensor(output, SensorName);

        return fcns.CollectCalculatedResults.Invoke(simData, inputSignals, sideSpecificResults);
    }

    public ILogging? Logging { get; private set; }
}
