/*
 * Computes LE Audio support once at construction. It is true only on Android 13 (Tiramisu) or
 * later when the adapter reports the feature as supported, and false with a null adapter. Two-way
 * audio availability always equals this value.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Services;

public sealed class AndroidLeAudioFeatureDetector : ILeAudioFeatureDetector
{
    private readonly BluetoothAdapter? _bluetoothAdapter;

    public AndroidLeAudioFeatureDetector(INativeServiceProvider nativeServiceProvider)
    {
        this._bluetoothAdapter = nativeServiceProvider.BluetoothAdapter;
        this.IsLeAudioAvailable = this.CalculateSupportValue();
    }

    public bool IsLeAudioAvailable { get; }

    public bool IsTwoWayAudioAvailable => this.IsLeAudioAvailable;

    private bool CalculateSupportValue()
    {
        return OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Tiramisu) &&
               this._bluetoothAdapter?.IsLeAudioSupported() == BluetoothStatusCodes.FeatureSupported;
    }
}
