using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;

namespace Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

/// <summary>
/// The state of the phone used as remote microphone.
/// </summary>
public sealed record RemoteMicState(PhoneMicState State);
