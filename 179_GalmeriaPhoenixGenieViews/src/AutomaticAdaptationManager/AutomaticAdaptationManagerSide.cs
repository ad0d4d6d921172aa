/*
 * Holds the display state of one side for the automatic adaptation manager: duration, mode, start
 * and end steps, availability, progress and remaining days. Most members are plain settable
 * properties, so whoever creates the object fills them. The command and collection properties are
 * kept in the base class backing store through GetBackingValue and SetBackingValue.
 * CurrentDuration, CurrentMode, CurrentStep and CurrentEndStep are plain auto-properties that
 * bypass that store.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutomaticAdaptationManager
{
  public class AutomaticAdaptationManagerSide : PhoenixViewModelBase
  {
    public AutomaticAdaptationManagerSide(StrictSide side, IViewModelSupport viewModelSupport)
      : base(viewModelSupport)
    {
      // The side is fixed at construction as its ToString text, and the private setter keeps it
      // from changing afterwards.
      this.Side = side.ToString();
    }

    public string Side { get; private set; }

    public string CurrentDuration { get; set; }

    public string CurrentMode { get; set; }

    public string CurrentStep { get; set; }

    public string CurrentEndStep { get; set; }

    public UICommand SelectAdaptationModeCommand
    {
      get
      {
        return this.GetBackingValue<UICommand>();
      }
      set
      {
        this.SetBackingValue<UICommand>(value);
      }
    }

    public ExtendedHierarchicalUIData StartSteps
    {
      get
      {
        return this.GetBackingValue<ExtendedHierarchicalUIData>();
      }
      set
      {
        this.SetBackingValue<ExtendedHierarchicalUIData>(value);
      }
    }

    public ExtendedHierarchicalUIData EndSteps
    {
      get
      {
        return this.GetBackingValue<ExtendedHierarchicalUIData>();
      }
      set
      {
        this.SetBackingValue<ExtendedHierarchicalUIData>(value);
      }
    }

    public HierarchicalUIData AvailableDurations
    {
      get
      {
        return this.GetBackingValue<HierarchicalUIData>();
      }
      set
      {
        this.SetBackingValue<HierarchicalUIData>(value);
      }
    }

    public bool IsAvailable
    {
      get
      {
        return this.GetBackingValue<bool>();
      }
      set
      {
        this.SetBackingValue<bool>(value);
      }
    }

    /// <summary>
    /// The property is get-only and created once per instance, so callers update the contents of
    /// this item rather than replacing it.
    /// </summary>
    public UIDataItem RemainingDays { get; } = new UIDataItem();

    public double Progress
    {
      get
      {
        return this.GetBackingValue<double>();
      }
      set
      {
        this.SetBackingValue<double>(value);
      }
    }
  }
}
