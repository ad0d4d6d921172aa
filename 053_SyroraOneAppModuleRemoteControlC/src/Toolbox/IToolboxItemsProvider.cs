/*
 * Internal lookup that returns the toolbox item for a feature type.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

internal interface IToolboxItemsProvider
{
	ToolboxItem GetToolboxItem(FeatureType type);
}
