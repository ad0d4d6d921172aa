/*
 * Program category stored on each WatchHearingAidProgram and included in its equality.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;

public enum WatchProgramCategory
{
	General,
	TelevisionStreamer,
	GenericStreamer
}
