namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;

/// <summary>
/// Which side a WatchHearingAidProgram is present on: one side or both.
/// </summary>
public enum WatchProgramPresence
{
	Left,
	Right,
	Both
}
