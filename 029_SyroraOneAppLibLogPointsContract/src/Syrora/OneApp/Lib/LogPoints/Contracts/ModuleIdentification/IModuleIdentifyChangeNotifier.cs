/*
 * Contract for reporting that the active feature key and events group key changed.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;

public interface IModuleIdentifyChangeNotifier
{
    void NotifyModuleIdentifyChange(string featureKey, string eventsGroupKey);
}
