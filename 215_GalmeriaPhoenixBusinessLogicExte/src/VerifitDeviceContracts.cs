using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// Gives the speech intelligibility index measurements of a fitting session (written from its implementers,
    /// 214's ClfsManager and AutoFitManager, and its caller, the SII table view model).
    /// </summary>
    [ServiceContract]
    public interface ISiiDataProvider
    {
        [OperationContract]
        SiiMeasurement[] GetSiiMeasurements(string fittingSessionId);
    }

    /// <summary>
    /// An input level: its key (the level id, or "Mpo") and whether an automatic measurement must include it.
    /// </summary>
    [DataContract]
    public class Level
    {
        [DataMember] public string Key { get; set; }

        [DataMember] public string LocalizedName { get; set; }

        [DataMember] public bool IsMandatory { get; set; }
    }
}

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// The measurement device's models (names from their callers).
    /// </summary>
    [DataContract]
    public enum DeviceModel
    {
        [EnumMember] NotSet,
        [EnumMember] Undefined,
        [EnumMember] Unknown,
        [EnumMember] Verifit1,
        [EnumMember] Verifit2,
        [EnumMember] HA2,
    }

    /// <summary>
    /// Address and max SPL limit of the measurement device to connect.
    /// </summary>
    [DataContract]
    public class VerifitDeviceConfiguration
    {
        [DataMember] public string Address { get; set; }

        [DataMember] public int MaxSPL { get; set; }
    }

    /// <summary>
    /// The connected device's model and the ventings it supports.
    /// </summary>
    [DataContract]
    public class DeviceInfo
    {
        [DataMember] public DeviceModel Model { get; set; }

        [DataMember] public SupportedVentings SupportedVentings { get; set; }
    }

    /// <summary>
    /// A rationale the device offers: its key (the device rationale id) and display name.
    /// </summary>
    [DataContract]
    public class Rationale
    {
        [DataMember] public string Key { get; set; }

        [DataMember] public string LocalizedName { get; set; }
    }

    /// <summary>
    /// A stimulus the device offers: its key (the device stimulus id) and display name.
    /// </summary>
    [DataContract]
    public class Stimulus
    {
        [DataMember] public string Key { get; set; }

        [DataMember] public string LocalizedName { get; set; }
    }

    /// <summary>
    /// The stimuli the device offers for one measurement method.
    /// </summary>
    [DataContract]
    public class MeasurementStimuli
    {
        [DataMember] public MeasurementMethod MeasurementMethod { get; set; }

        [DataMember] public Stimulus[] Stimulus { get; set; }
    }

    /// <summary>
    /// The device setup chosen in the fitting application.
    /// </summary>
    [DataContract]
    public class VerifitConfiguration
    {
        [DataMember] public MeasurementMethod MeasurementMethod { get; set; }

        [DataMember] public Rationale Rationale { get; set; }

        [DataMember] public Stimulus Stimulus { get; set; }

        [DataMember] public RECDSource RECDSource { get; set; }
    }

    /// <summary>
    /// What to measure: the sides, the input levels, automatic or manual, and turbo mode.
    /// </summary>
    [DataContract]
    public class MeasurementConfiguration
    {
        [DataMember] public StrictSide[] Sides { get; set; }

        [DataMember] public Level[] InputLevels { get; set; }

        [DataMember] public MeasurementType MeasurementType { get; set; }

        [DataMember] public bool TurboMode { get; set; }

        /// <summary>
        /// A copy with its own side and level arrays.
        /// </summary>
        public MeasurementConfiguration Copy()
        {
            return new MeasurementConfiguration
            {
                Sides = Sides?.ToArray(),
                InputLevels = InputLevels?.ToArray(),
                MeasurementType = MeasurementType,
                TurboMode = TurboMode,
            };
        }
    }
}
