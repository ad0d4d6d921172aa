/*
 * Asynchronously supplies a password string for an Auracast source, looked up by name.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public interface IAuracastPasswordProvider
{
    Task<string> GetPasswordAsync(string sourceName);
}
