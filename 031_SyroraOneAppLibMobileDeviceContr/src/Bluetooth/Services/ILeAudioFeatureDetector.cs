/*
 * Read-only flags that report LE Audio and two-way audio availability.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;

public interface ILeAudioFeatureDetector
{
    bool IsLeAudioAvailable { get; }

    bool IsTwoWayAudioAvailable { get; }
}
