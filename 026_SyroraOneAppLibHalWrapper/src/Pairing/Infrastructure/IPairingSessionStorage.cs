/*
 * Keeps a pairing session id that is generated synchronously, read asynchronously and cleared.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure;

public interface IPairingSessionStorage
{
    public string GeneratePairingSessionId();

    public Task<string> GetPairingSessionId();

    public void Clear();
}
