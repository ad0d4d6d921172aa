/*
 * Holds the items shown in a save-and-exit instrument summary. Every property reads and writes
 * through the base class's backing-value store instead of its own field.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.SaveAndExit;

public class InstrumentSummaryInfo : UIDataItem
{
    public UIDataItem InstrumentNameInfo
    {
        get => GetBackingValue<UIDataItem>();
        set => SetBackingValue(value);
    }

    /// <summary>
    /// The grouped properties are hierarchical so each can hold a header with nested entries,
    /// unlike the single items InstrumentNameInfo and InstrumentSummaryDescriptions.
    /// </summary>
    public HierarchicalUIData EssentialHIInfo
    {
        get => GetBackingValue<HierarchicalUIData>();
        set => SetBackingValue(value);
    }

    public HierarchicalUIData ProgramsGroup
    {
        get => GetBackingValue<HierarchicalUIData>();
        set => SetBackingValue(value);
    }

    public HierarchicalUIData FeaturesGroup
    {
        get => GetBackingValue<HierarchicalUIData>();
        set => SetBackingValue(value);
    }

    public HierarchicalUIData TinnitusFeaturesGroup
    {
        get => GetBackingValue<HierarchicalUIData>();
        set => SetBackingValue(value);
    }

    public HierarchicalUIData FeedbackRiskGroup
    {
        get => GetBackingValue<HierarchicalUIData>();
        set => SetBackingValue(value);
    }

    public UIDataItem InstrumentSummaryDescriptions
    {
        get => GetBackingValue<UIDataItem>();
        set => SetBackingValue(value);
    }
    public bool IsDemoFlexInstrument
    {
        get => GetBackingValue<bool>();
        set => SetBackingValue(value);
    }
}
