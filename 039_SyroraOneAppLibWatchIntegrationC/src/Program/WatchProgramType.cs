namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;

/// <summary>
/// Three program kinds, with implicit integer values from zero in declared order.
/// </summary>
public enum WatchProgramType
{
	General,
	Tinnitus,
	Streaming
}
