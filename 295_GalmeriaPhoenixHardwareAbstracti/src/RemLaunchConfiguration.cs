/*
 * Start-up settings for a REM module, including the display modes. It is passed to Connect and to
 * ShowModule.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

using System.Runtime.Serialization;

[DataContract]
public class RemLaunchConfiguration
{
    [DataMember]
    public bool IsStandalone { get; set; }
    [DataMember]
    public string RemModuleId { get; set; }
    [DataMember]
    public Spectrum MaxSoundLevel { get; set; }
    [DataMember]
    public IEnumerable<StrictSide> Sides { get; set; }

    /// <summary>
    /// Has no [DataMember], so it does not cross WCF and arrives as RealEar (0).
    /// </summary>
    public MeasurementEnvironment MeasurementEnvironment { get; set; }        
}

public enum RemShowMode
{
    NoUI,
    FullUI,
    /// <summary>
    /// Alias of FullUI, so UI equals 1.
    /// </summary>
    UI = FullUI,
    Patient = 2
}
