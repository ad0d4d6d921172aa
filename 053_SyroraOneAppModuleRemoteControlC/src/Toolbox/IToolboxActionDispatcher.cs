/*
 * Contract for signalling a change to a given toolbox item.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

public interface IToolboxActionDispatcher
{
	void TriggerToolboxItemChange(ToolboxItem item);
}
