namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Galmeria.Phoenix.BusinessLogic.DeviceSimulation;
    using Galmeria.Phoenix.HalDataTypes;

    /// <summary>
    /// Interface for simulating output signals from the Mhaxx DSP.
    /// </summary>
    public interface IDeviceSimulationManager
    {
        /// <summary>
        /// Simulates the device output given a set of acoustic inlet sound pressures.
        /// </summary>
        /// <param name="inlets">Microphone inlets containing pressure measurements.</param>
        /// <param name="signalType">Whether the output signal is accumulated or continuous.</param>
        /// <param name="program">The program name.</param>
        /// <param name="deviceData">Device data model.</param>
        /// <returns>A set of spectra with corresponding units.</returns>
        SpectrumWithUnit[] SimulateAcousticInputs(
            Inlets[] inlets,
            SpectrumSignalType signalType,
            string program,
            DeviceData deviceData);

        /// <summary>
        /// Simulates soft gain.
        /// This is used for calculations in REMFit, which contains automatic gain controls.
        /// </summary>
        /// <param name="frequencies">Analysis frequencies to simulate.</param>
        /// <param name="program">The program name.</param>
        /// <param name="deviceData">Device data model.</param>
        /// <returns>An array of spectra.</returns>
        double[][] SimulateSoftGain(double[] frequencies, string program, DeviceData deviceData);

        /// <summary>
        /// Simulates the device output corresponding to a tinnitus noiser.
        /// </summary>
        /// <param name="frequencies">Analysis frequencies.</param>
        /// <param name="program">The program name.</param>
        /// <param name="deviceData">Device data model.</param>
        /// <returns>A set of spectra with corresponding units.</returns>
        SpectrumWithUnit SimulateTinnitus(double[] frequencies, string program, DeviceData deviceData);

        /// <summary>
        /// Simulates the device output for a set of selected programs corresponding to a tinnitus noiser.
        /// </summary>
        /// <param name="frequencies">Analysis frequencies.</param>
        /// <param name="programs">The program names.</param>
        /// <param name="deviceData">Device data model.</param>
        /// <returns>A set of spectra with corresponding units.</returns>
        SpectrumWithUnit[] SimulateTinnitusForSelectedPrograms(
            double[] frequencies,
            string[] programs,
            DeviceData deviceData);

        /// <summary>
        /// Simulates the device output given a set of coil inputs.
        /// </summary>
        /// <param name="telecoilInputs">Coil inputs [program][inlet][voltage measurements] in V RMS.</param>
        /// <param name="signalType">Whether the output signal is accumulated or continuous.</param>
        /// <param name="program">The program name.</param>
        /// <param name="deviceData">Device data model.</param>
        /// <returns>An array of spectra.</returns>
        SpectrumWithUnit[] SimulateTelecoil(
            double[][][] telecoilInputs,
            SpectrumSignalType signalType,
            string program,
            DeviceData deviceData);

        /// <summary>
        /// Simulates the device output given a set of acoustic inlet sound pressures.
        /// </summary>
        /// <param name="frequencies">Analysis frequencies.</param>
        /// <param name="program">The program name.</param>
        /// <param name="deviceData">Device data model.</param>
        /// <returns>A set of spectra with corresponding units.</returns>
        SpectrumWithUnit[] SimulateZeroAcousticInputs(
            double[] frequencies,
            string program,
            DeviceData deviceData);
    }
}
