/*
 * Calibration result for one side, with an optional measurement date and the calibration spectrum.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RemCalibration
{
    [DataMember]
    public StrictSide Side { get; set; }

    /// <summary>
    /// Null when no measurement date is known.
    /// </summary>
    [DataMember]
    public DateTime? MeasurementDate { get; set; }

    [DataMember]
    public Spectrum CalibrationSpectrum { get; set; }
}
