using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Discovery of instruments on the medium and tracking of those detected, keyed by port.
/// </summary>
internal interface IInstrumentDiscovery
{
    /// <summary>
    ///     Used in conjunction with instrument discovery.
    /// </summary>
    /// <returns>
    ///     Medium parameters involved in the instrument discovery
    /// </returns>
    Task<MediumParameters> RetrieveMediumParameterAsync();

    Task RemoveDetectedInstrumentAsync(string port);
    Task AddOrUpdateDetectedInstrumentAsync(string port, InstrumentDetails instrument);

    /// <summary>
    /// Known BLE ports can be passed in; the token stops scanning early.
    /// </summary>
    Task StartPortScanningAsync(IPortScanningCallback scanningCallback, PortScanMode scanMode,
        ScanningType scanningType, CancellationToken token = default, string[]? knownBlePorts = null);

    Task StopPortScanningAsync();
}
