namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// The UI condition "DemoFlexForceUpdateRequested": enabled while a forced update of the demo instruments is requested.
/// </summary>
public interface IDemoFlexForceUpdateRequestedCondition : IUIConditionContainer
{
}
