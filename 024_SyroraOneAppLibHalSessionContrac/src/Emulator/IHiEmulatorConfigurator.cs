/*
 * Configures an emulator from a cloud session id and exposes a session id property.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.Emulator
{
    public interface IHiEmulatorConfigurator
    {
        string CloudSessionId { get; }
        void SetupEmulator(string cloudSessionId);
    }
}
