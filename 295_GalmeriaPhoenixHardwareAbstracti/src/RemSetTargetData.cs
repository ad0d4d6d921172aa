/*
 * Audiograms and target curves sent by IRemModuleLauncher.SendTargetDataToRem. Here sides are
 * strings, unlike the StrictSide used in RemTarget.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

public class RemSetTargetData
{
    public List<RemRequestAudiogram> Audiograms { get; set; }
    public List<RemRequestTarget> Targets { get; set; }
    public string Rationale { get; set; }
    public string TargetType { get; set; }
}

public class RemRequestTarget
{
    public string Side { get; set; }
    /// <summary>
    /// One curve per side and level pair.
    /// </summary>
    public int Level { get; set; }
    public Spectrum Curve { get; set; }
}

public class RemRequestAudiogram
{
    public string Side { get; set; }
    public Spectrum AC { get; set; }
    public Spectrum BC { get; set; }
    public Spectrum UCL { get; set; }
    public Spectrum HLSPLConversion { get; set; }
}
