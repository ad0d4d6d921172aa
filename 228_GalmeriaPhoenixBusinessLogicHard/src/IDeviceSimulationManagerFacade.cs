namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.ServiceModel;
    using Galmeria.Phoenix.BusinessLogic.DeviceSimulation;
    using Galmeria.Phoenix.HalDataTypes;

    /// <summary>
    /// Interface for simulating output signals from the Mhaxx DSP.
    /// </summary>
    [ServiceContract]
    public interface IDeviceSimulationManagerFacade
    {
        /// <summary>
        /// Simulates the device output given a set of acoustic inlet sound pressures.
        /// </summary>
        /// <param name="sessionData">The current session data.</param>
        /// <param name="inputSignals">Microphone inlets containing pressure measurements and input signal type.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <param name="programSlot">A program slot from which the device output will be simulated.</param>
        /// <returns>Output signal following the order of input signals.</returns>
        [OperationContract]
        HearingInstrumentOutputSignal[] Simulate(
            SessionData sessionData,
            HearingInstrumentInputSignal[] inputSignals,
            Galmeria.Phoenix.StrictSide side,
            ProgramSlot programSlot);

        /// <summary>
        /// Simulates the device output given a set of acoustic inlet sound pressures in a technical program.
        /// </summary>
        /// <param name="sessionData">The current session data.</param>
        /// <param name="inputSignals">Microphone inlets containing pressure measurements and input signal type.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <param name="technicalMode">A supported technical program.</param>
        /// <returns>Output signal following the order of input signals.</returns>
        [OperationContract]
        HearingInstrumentOutputSignal[] SimulateTechnicalProgram(
            SessionData sessionData,
            HearingInstrumentInputSignal[] inputSignals,
            Galmeria.Phoenix.StrictSide side,
            TechnicalMode technicalMode);

        /// <summary>
        /// Simulates the device output corresponding to a tinnitus noiser.
        /// </summary>
        /// <param name="sessionData">The current session data.</param>
        /// <param name="inputSignal">Not used.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <param name="programSlot">A program slot from which the device output will be simulated.</param>
        /// <returns>Output signal following the order of input signals.</returns>
        [OperationContract]
        HearingInstrumentOutputSignal SimulateTinnitus(
            SessionData sessionData,
            HearingInstrumentInputSignal inputSignal,
            Galmeria.Phoenix.StrictSide side,
            ProgramSlot programSlot);

        /// <summary>
        /// Simulates the device output for a set of selected programs corresponding to a tinnitus noiser.
        /// </summary>
        /// <param name="sessionData">The current session data.</param>
        /// <param name="inputSignals">Not used.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <param name="programs">Selected programs.</param>
        /// <returns>Output signal following the order of input signals.</returns>
        [OperationContract]
        HearingInstrumentOutputSignal[] SimulateTinnitusForPrograms(
            SessionData sessionData,
            HearingInstrumentInputSignal[] inputSignals,
            Galmeria.Phoenix.StrictSide side,
            ProgramSlot[] programs);

        /// <summary>
        /// Simulates the device output using a lower input bound.
        /// The device behaviour when new REINVALID data is supplied is tested.
        /// </summary>
        /// <param name="sessionData">The current session data.</param>
        /// <param name="inputSignal">Not used.</param>
        /// <param name="side">Hearing instrument side.</param>
        /// <param name="programSlot">A program slot from which the device output will be simulated.</param>
        /// <returns>Output signal following the order of input signals.</returns>
        [OperationContract]
        HearingInstrumentOutputSignal SimulateInSituLowerBounds(
            SessionData sessionData,
            HearingInstrumentInputSignal inputSignal,
            Galmeria.Phoenix.StrictSide side,
            ProgramSlot programSlot);
    }
}
