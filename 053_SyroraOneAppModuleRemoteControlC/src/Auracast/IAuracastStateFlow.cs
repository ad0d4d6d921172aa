/*
 * Contract for a cleanable Auracast state flow that can start and go back.
 */
using Syrora.OneApp.Module.RemoteControl.Core.Common;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public interface IAuracastStateFlow : ICleanableFlow
{
    Task StartAsync();
    Task GoBackAsync();
}
