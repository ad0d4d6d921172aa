/*
 * Supplies extra telemetry key-value pairs. The dictionary is filled once in the constructor: on
 * Android it gets an ASHASupport entry holding the hearing instruments tracker's report of system
 * streaming support, written as "True" or "False". Later changes in that support are not reflected
 * in the entry.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Telemetry;

using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Telemetry;
using Syrora.OneApp.Lib.MobileDevice.Contracts;

internal sealed class TelemetryDataProvider : ITelemetryDataProvider
{
    private readonly IHearingInstrumentsStateTracker _hearingInstrumentsStateTracker;
    private readonly IDeviceInfo _deviceInfo;
    private const string AshaSupportKey = "ASHASupport";

    public TelemetryDataProvider(IHearingInstrumentsStateTracker hearingInstrumentsStateTracker,
        IDeviceInfo deviceInfo)
    {
        _hearingInstrumentsStateTracker = hearingInstrumentsStateTracker;
        _deviceInfo = deviceInfo;
        AdditionalTelemetryData = new();
        // Must run after both dependencies and the dictionary have been assigned.
        InitializeTelemetryData();
    }

    public Dictionary<string, string> AdditionalTelemetryData { get; }

    private void InitializeTelemetryData()
    {
        // On any other platform the dictionary stays empty.
        if (_deviceInfo.GetPlatform() == Platform.Android)
        {
            bool isAshaSupported = IsAshaSupported();
            AdditionalTelemetryData.Add(AshaSupportKey, isAshaSupported.ToString());
        }
    }

    private bool IsAshaSupported()
    {
        return _hearingInstrumentsStateTracker.IsHiStreamingSupportedBySystem;
    }
}
