/*
 * Gets and sets a nullable on/off double-tap state wrapped in HiData, and reports whether it is
 * supported; only setting takes a cancellation token.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration;

public interface IDoubleTapManager
{
    Task<HiData<bool?>> GetState();

    Task<bool> SetState(HiData<bool?> value, CancellationToken token);

    bool IsSupported();
}
