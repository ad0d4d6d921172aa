/*
 * Contract for objects that supply a TimerSetup and receive a TimerElapsed callback.
 */
namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
	public interface ITimerManagerClient
	{
		TimerSetup TimerSetup { get; }

		void TimerElapsed();
	}
}
