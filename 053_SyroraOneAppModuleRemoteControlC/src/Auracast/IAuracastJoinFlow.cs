/*
 * Contract for a cleanable Auracast join flow: start, go back, and open the QR scanner,
 * invalid-code page or join page for a chosen source.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Module.RemoteControl.Core.Common;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public interface IAuracastJoinFlow : ICleanableFlow
{
    Task StartAsync();
    Task GoBackAsync();
    Task OpenQrCodeScannerAsync();
    Task OpenInvalidCodePageAsync();
    Task OpenJoinPageAsync(AuracastSource auracastSource);
}
