/*
 * Serializable per-side volume control settings: a reserve gain and its type as text, plus HCP
 * minimum and maximum volume limits; the factory fills ReserveGainType from the unit's Type field.
 */
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

using System.Runtime.Serialization;

[DataContract]
public class VolumeControlGlobal
{
    /// <summary>
    /// Leaves both strings null and both limits 0.0 until they are set.
    /// </summary>
    public VolumeControlGlobal()
    {
    }

    public VolumeControlGlobal(
         string reserveGain,
         string reserveGainType,
         double volumeControlMaxLimitHCP,
         double volumeControlMinLimitHCP)
    {
        ReserveGain = reserveGain;
        ReserveGainType = reserveGainType;
        VolumeControlMaxLimitHCP = volumeControlMaxLimitHCP;
        VolumeControlMinLimitHCP = volumeControlMinLimitHCP;
    }

    public VolumeControlGlobal Copy()
    {
        // Strings are immutable and the limits are values, so this field-by-field copy shares
        // nothing mutable.
        return new VolumeControlGlobal(
            ReserveGain,
            ReserveGainType,
            VolumeControlMaxLimitHCP,
            VolumeControlMinLimitHCP);
    }

    [DataMember]
    public string ReserveGain { get; set; }

    [DataMember]
    public string ReserveGainType { get; set; }

    [DataMember]
    public double VolumeControlMinLimitHCP { get; set; }

    [DataMember]
    public double VolumeControlMaxLimitHCP { get; set; }
}
