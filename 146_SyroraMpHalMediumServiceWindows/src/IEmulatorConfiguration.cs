/*
 * Reports whether emulators exist and how long detection may wait.
 */
namespace Syrora.MpHal.MediumService.Windows;

public interface IEmulatorConfiguration
{
    bool HasEmulatorsInstalled { get; }
    TimeSpan MaxTimeToDetectEmulatorMedium { get; }
}
