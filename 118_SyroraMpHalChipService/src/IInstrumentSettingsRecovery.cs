/*
 * Checks for stored settings of an instrument and restores them by port.
 */
namespace Syrora.MpHal.ChipService;

internal interface IInstrumentSettingsRecovery
{
    bool HasStoredSettingsForInstrument(InstrumentDetails instrumentDetails,
        bool discardRuntimeMemoryMapVersionCheck = false);

    Task RestoreSettingsAsync(string port);
}
