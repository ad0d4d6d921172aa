/*
 * Top-level driver for the wireless medium. It scans for instruments in a chosen mode over given
 * identities and raises InstrumentDetected. It opens and closes devices per controller id, and
 * ForceCloseDeviceAsync closes one without an id. It sets left and right LED patterns and reports
 * programming device information, resolved identities and the device serial number.
 * FirstEnumeratedDevice may be null.
 */
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless;

public interface INoahLinkWirelessDriverFacade : IDisposable
{
    event EventHandler<InstrumentDetectedEventArgs>? InstrumentDetected;

    IEnumeratedDeviceWrapper? FirstEnumeratedDevice { get; }

    Task StartScanningAsync(InstrumentScanMode scanMode, IDeviceIdentity[] deviceIdentities, int period, CancellationToken cancellationToken);

    void StopScanning();

    Task OpenDeviceAsync(Guid controllerId, MediumConnection mediumConnection, int detectionTimeout);

    Task CloseDeviceAsync(Guid controllerId, bool isMediumAvailable = true);

    Task ForceCloseDeviceAsync(bool isMediumAvailable);

    bool IsCPDeviceInitialized { get; set; }

    ProgrammingDeviceInformation ProgrammingDeviceInformation { get; }

    Dictionary<string, long> ResolvedIdentities { get; }

    Task SetLedPatternsAsync(LedPatternWrapper currentLedPatternLeft, LedPatternWrapper currentLedPatternRight);

    string CpDeviceSerialNumber { get; }
}
