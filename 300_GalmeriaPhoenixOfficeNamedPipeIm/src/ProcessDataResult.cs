/*
 * Two-valued result telling a processing loop whether to keep running or stop.
 */
namespace Galmeria.Phoenix.Office.NamedPipeImcProxy;

public enum ProcessDataResult
{
	ContinueRunning,
	StopLoop,
}
