/*
 * Indicator entry in a hierarchical UI list, initialized with optional side-coupling data, with
 * explicit event subscribe and unsubscribe and a label.
 */
namespace Galmeria.Phoenix.CommonUI.Support.Indicators
{
  public interface IIndicatorDataItem : IHierarchicalUIData, IUIDataItem
  {
    void Initialize(SideCouplingData sideCouplingData = null);     
    void SubscribeToEvents();
    void UnsubscribeFromEvents();
    string IndicatorLabel();
  }
}
