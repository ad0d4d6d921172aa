/*
 * Serializable container for simulated sensor input and its context: spectra, phase spectra of the
 * rear and front microphone inlets, signal type, sound incidence, program name and device data.
 * All six properties are marked as data members, so each takes part in data-contract
 * serialization; the array, string and device data members may be null.
 */
using System.Runtime.Serialization;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DeviceSimulation;
using Galmeria.Phoenix.HalDataTypes;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

[DataContract]
internal class DeviceSimulationManagerSensorData
{
	[DataMember]
	public Spectrum[]? Spectrums { get; set; }

	[DataMember]
	public PhaseSpectrum[]? MicRearInlets { get; set; }

	[DataMember]
	public PhaseSpectrum[]? MicFrontInlets { get; set; }

	[DataMember]
	public SpectrumSignalType SignalType { get; set; }

	[DataMember]
	public SoundIncidence SoundIncidence { get; set; }

	[DataMember]
	public string? Program { get; set; }

	[DataMember]
	public DeviceData? DeviceData { get; set; }
}
