using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program;

/// <summary>
/// The program the app shows as active.
/// </summary>
public interface IAppProgramTracker
{
    HearingAidProgram CurrentProgram { get; }
}
