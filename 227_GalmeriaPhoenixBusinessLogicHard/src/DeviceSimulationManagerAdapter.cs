/*
 * Forwards each simulation request to the HAL device simulation manager. Device data, inlets and
 * signal type are converted to HAL types on the way in, and spectra are converted back to
 * business-logic types on the way out. It keeps no state beyond the injected manager, so calls are
 * independent and can come in any order.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DeviceSimulation;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [Export("HalManagerAdapter", typeof (IDeviceSimulationManager), IsSingleton = true)]
    internal class DeviceSimulationManagerAdapter : IDeviceSimulationManager
    {
        private readonly Syrora.MpHal.DeviceSimulationManager.IDeviceSimulationManager deviceSimulationManager;

        [ImportingConstructor]
        public DeviceSimulationManagerAdapter(Syrora.MpHal.DeviceSimulationManager.IDeviceSimulationManager deviceSimulationManager)
        {
            this.deviceSimulationManager = deviceSimulationManager;
        }

        public BusinessLogic.DeviceSimulation.SpectrumWithUnit[] SimulateAcousticInputs(Inlets[] inlets, SpectrumSignalType signalType, string program, DeviceData deviceData)
        {
            // A null inlets array or null device data is passed on as null rather than converted.
            // The signal type is read through .Value, so it has no null path. Each returned
            // spectrum keeps its position, and a null entry stays null.
            return deviceSimulationManager.SimulateAcousticInputs(inlets?.Select(x => x.ToHalType()).ToArray(), signalType.ToHalType().Value, program, deviceData?.ToHalType())
                .Select(x => x?.ToPhoenixType())
                .ToArray();
        }

        public double[][] SimulateSoftGain(double[] frequencies, string program, DeviceData deviceData)
        {
            // Gain curves come back as plain double arrays, so the result needs no conversion.
            return deviceSimulationManager.SimulateSoftGain(frequencies, program, deviceData?.ToHalType());
        }

        public BusinessLogic.DeviceSimulation.SpectrumWithUnit[] SimulateTelecoil(double[][][] telecoilInputs, SpectrumSignalType signalType, string program, DeviceData deviceData)
        {
            // Telecoil inputs are already plain arrays and go to the HAL unchanged. Only the
            // signal type, device data and resulting spectra are converted.
            return deviceSimulationManager.SimulateTelecoil(telecoilInputs, signalType.ToHalType().Value, program, deviceData?.ToHalType())
                .Select(x => x?.ToPhoenixType())
                .ToArray();
        }

        public BusinessLogic.DeviceSimulation.SpectrumWithUnit SimulateTinnitus(double[] frequencies, string program, DeviceData deviceData)
        {
            var spectrumWithUnit = deviceSimulationManager.SimulateTinnitus(frequencies, program, deviceData?.ToHalType());

            // A null spectrum from the HAL is returned as null rather than as an empty result.
            return spectrumWithUnit?.ToPhoenixType();
        }

        public BusinessLogic.DeviceSimulation.SpectrumWithUnit[] SimulateTinnitusForSelectedPrograms(double[] frequencies, string[] programs, DeviceData deviceData)
        {
            // Program names pass through as strings. The result holds one converted spectrum per
            // HAL entry, in the same order.
            return deviceSimulationManager.SimulateTinnitusForSelectedPrograms(frequencies, programs, deviceData?.ToHalType())
                .Select(x => x?.ToPhoenixType())
                .ToArray();
        }

        public BusinessLogic.DeviceSimulation.SpectrumWithUnit[] SimulateZeroAcousticInputs(double[] frequencies, string program, DeviceData deviceData)
        {
            return deviceSimulationManager.SimulateZeroAcousticInputs(frequencies, program, deviceData?.ToHalType())
                .Select(x => x?.ToPhoenixType())
                .ToArray();
        }
    }
}
