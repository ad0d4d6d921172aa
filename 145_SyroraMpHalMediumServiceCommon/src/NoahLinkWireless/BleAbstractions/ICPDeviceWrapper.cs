namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

/// <summary>
/// One wireless programmer device, used for scanning, LEDs and creating device wrappers.
/// </summary>
public interface ICPDeviceWrapper : IDisposable
{
    bool IsMediumAvailable { get; set; }
    bool IsScanning { get; }
    IEnumeratedDeviceWrapper EnumeratedDevice { get; }
    string SerialNumber { get; }

    Task SetLedsAsync(LedPatternWrapper currentLedPatternLeft, LedPatternWrapper currentLedPatternRight);


    // WARNING: Discovered devices events are ordered, so we can't simply subscribe to the event
    // instead we subscribe to "OnScannedDevicesUpdates" and then process the event sequentially
    event AsyncEventHandler<ScannedDeviceUpdateEventArgsWrapper> OnScannedDevicesUpdates;

    Task InitializeAsync();
    Task StopScanningAsync();
    /// <summary>
    /// With once true, scanning runs a single period and does not repeat.
    /// </summary>
    Task StartScanningAsync(bool once, TimeSpan period);
    Task<IBleDeviceWrapper> CreateDeviceAsync(IDeviceIdentity bleDeviceIdentity);
    /// <summary>
    /// Keeps only the identities this programmer can handle.
    /// </summary>
    IDeviceIdentity[] FilterSupportedIdentities(IDeviceIdentity[] deviceIdentities);
}
