/*
 * Declares how remote control is started, stopped and asynchronously deactivated for a given port
 * string.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Activation;

public interface IRemoteControlActivator
{
    void Start();
    void Stop();
    Task DeactivateAsync(string hiPort);
}
