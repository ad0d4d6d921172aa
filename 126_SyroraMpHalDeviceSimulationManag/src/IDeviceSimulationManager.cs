/*
 * Declares a WCF service contract for device simulation. Each operation takes a program name (or,
 * in one case, several) and a DeviceData, and returns spectra that carry a unit, except soft gain,
 * which returns a jagged double array.
 */
using System.ServiceModel;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.DeviceSimulationManager;

[ServiceContract]
public interface IDeviceSimulationManager
{
    [OperationContract]
    SpectrumWithUnit[] SimulateAcousticInputs(Inlets[] inlets, SpectrumSignalType signalType, string program,
        DeviceData deviceData);

    [OperationContract]
    double[][] SimulateSoftGain(double[] frequencies, string program, DeviceData deviceData);
    
    [OperationContract]
    SpectrumWithUnit SimulateTinnitus(double[] frequencies, string program, DeviceData deviceData);

    [OperationContract]
    SpectrumWithUnit[] SimulateTinnitusForSelectedPrograms(double[] frequencies, string[] programs, DeviceData deviceData);

    [OperationContract]
    SpectrumWithUnit[] SimulateTelecoil(double[][][] telecoilInputs, SpectrumSignalType signalType, string program, DeviceData deviceData);

    /// <summary>
    /// Unlike SimulateAcousticInputs, this takes only a frequency grid, with no inlet spectra or
    /// signal type.
    /// </summary>
    [OperationContract]
    SpectrumWithUnit[] SimulateZeroAcousticInputs(double[] frequencies, string program, DeviceData deviceData);
}
