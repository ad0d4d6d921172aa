namespace Galmeria.Phoenix.GenieViews.UIConditions;

/// <summary>
/// The UI condition "HcpFamilySelected": enabled once the care professional has chosen an instrument family
/// (FamilySelectionViewModel registers, enables and unregisters it; HcpFamilySelectedCondition is the one export).
/// </summary>
public interface IHcpFamilySelectedCondition : Galmeria.Phoenix.CommonUI.Support.IUIConditionContainer
{
}
