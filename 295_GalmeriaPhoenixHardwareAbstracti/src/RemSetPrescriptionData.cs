/*
 * Prescription choices sent to a module by IRemModuleLauncher.SendPrescriptionDataToRem.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

public class RemSetPrescriptionData
{
    public string[] SupportedRationales { get; set; }
    public int[] SupportedLevels { get; set; }
    public string[] SupportedTargetTypes { get; set; }
}
