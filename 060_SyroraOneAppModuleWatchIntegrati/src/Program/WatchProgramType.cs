/*
 * Lists the watch program kinds with explicit numeric values 0 to 2.
 */
namespace Syrora.OneApp.Module.WatchIntegration.Core.Program;

public enum WatchProgramType
{
	General=0,
	Tinnitus=1,
	Streaming=2,
}
