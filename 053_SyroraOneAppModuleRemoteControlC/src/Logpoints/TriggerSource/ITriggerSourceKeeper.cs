/*
 * Keeps a settable current value of T that can be reset to Default.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.TriggerSource;

public interface ITriggerSourceKeeper<T>
{
	T Default{ get; }

	T Current { get; set; }

    void ResetToDefault();
}
