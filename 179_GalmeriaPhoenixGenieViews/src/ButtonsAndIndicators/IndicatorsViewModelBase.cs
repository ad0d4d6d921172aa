/*
 * Builds one tree per side, left and right: a root holding one section per entry a subclass
 * supplies, each section holding indicator commands. Initialize creates the side coupling first,
 * then the trees, then initializes every indicator with that coupling and derives section and side
 * availability. An instrument-settings requery for the current fitting session re-runs that
 * initialization. Sections sharing an Id across sides mirror their expanded state. Cleanup
 * uninitializes the coupling and cancels the token handed to every demo toggle command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Indicators;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators;

public abstract class IndicatorsViewModelBase : PhoenixViewModelBase
{
    private readonly SideCouplingData.Factory sideCouplingDataFactory;
    private readonly IndicatorToggleCommandWithDemo.Factory indicatorToggleCommandWithDemoFactory;
    private readonly IndicatorOptionCommand.Factory indicatorOptionCommandFactory;

    /// <summary>
    /// Shared by all demo toggle commands this instance creates, so cancelling it on cleanup
    /// reaches every one of them.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
    /// <summary>
    /// Makes the cancel-and-dispose run at most once if cleanup is called more than once.
    /// </summary>
    private bool cancellationTokenSourceDisposed;
    /// <summary>
    /// Enumerated once per side in CreateIndicators, so each entry yields one section on the left
    /// and one on the right.
    /// </summary>
    protected abstract IEnumerable<IndicatorSection> TrimmerConstants { get; }
    public ObservableSideable<HierarchicalUIData> Indicators { get; } = new ObservableSideable<HierarchicalUIData>();
    protected Lazy<ISelectionSupport> SelectionSupport { get; }
    protected Lazy<IFittingSupport> FittingSupport { get; }
    protected Lazy<ISpokenNotificationManager> SpokenNotificationManager { get; }
    public SideCouplingData? SideCoupling { get; private set; }
    /// <summary>
    /// Read each time the coupling's predicate runs, because the lambda captures this instance
    /// rather than a copy of the value.
    /// </summary>
    public PushButtonUseCase PushButtonContext { get; set; }

    protected IndicatorsViewModelBase(
        IViewModelSupport viewModelSupport,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<ISpokenNotificationManager> spokenNotificationManager,
        SideCouplingData.Factory sideCouplingDataFactory,
        IndicatorToggleCommandWithDemo.Factory indicatorToggleCommandWithDemoFactory,
        IndicatorOptionCommand.Factory indicatorOptionCommandFactory)
        : base(viewModelSupport)
    {
        this.sideCouplingDataFactory = sideCouplingDataFactory;
        SelectionSupport = selectionSupport;
        FittingSupport = fittingSupport;
        SpokenNotificationManager = spokenNotificationManager;
        this.indicatorToggleCommandWithDemoFactory = indicatorToggleCommandWithDemoFactory;
        this.indicatorOptionCommandFactory = indicatorOptionCommandFactory;
    }

    public override void Initialize()
    {
        // Keeps an existing coupling on re-initialization. It must exist before
        // InitializeIndicators, which passes it to every indicator.
        SideCoupling = SideCoupling ?? sideCouplingDataFactory(IsSideCouplingAvailable, SideCouplingContext.Global, () => PushButtonContext == PushButtonUseCase.EndFitting);
        CreateIndicators();
        InitializeIndicators();

        // Runs after the trees exist and their availability is set, so any use of the availability
        // callback from here on sees the section flags computed above.
        SideCoupling.Initialize();

        base.Initialize();
    }

    public override void CleanupAfterClosing()
    {
        SideCoupling.Uninitialize();

        base.CleanupAfterClosing();
        // Cancel comes before Dispose, so commands holding the token see the cancellation.
        if (!cancellationTokenSourceDisposed)
        {
            cancellationTokenSourceDisposed = true;
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
        }
    }

    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();

        foreach (var side in Sides)
        {
            SubscribeToTrimmerEvents(Indicators[side]);
        }
    }

    /// <summary>
    /// Walks only two levels, side root to sections to indicators; items nested deeper are not
    /// reached.
    /// </summary>
    protected void SubscribeToTrimmerEvents(HierarchicalUIData indicatorsSection)
    {
        foreach (var section in indicatorsSection.Items.OfType<HierarchicalUIData>())
        {
            SubscribeToTrimmerEvents(section.Items);
        }
    }

    protected void SubscribeToTrimmerEvents(IEnumerable<UIDataItem> indicators)
    {
        foreach (var indicator in indicators.OfType<IIndicatorDataItem>())
        {
            indicator.SubscribeToEvents();
        }
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();

        foreach (var side in Sides)
        {
            UnsubscribeFromTrimmerEvents(Indicators[side]);
        }
    }

    protected void UnsubscribeFromTrimmerEvents(HierarchicalUIData indicatorsSection)
    {
        foreach (var section in indicatorsSection.Items.OfType<HierarchicalUIData>())
        {
            UnsubscribeFromTrimmerEvents(section.Items);
        }
    }

    protected void UnsubscribeFromTrimmerEvents(IEnumerable<UIDataItem> indicators)
    {
        foreach (var indicator in indicators.OfType<IIndicatorDataItem>())
        {
            indicator.UnsubscribeFromEvents();
        }
    }

    protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
    {
        base.OnInstrumentSettingsRequerySuggested(eventData);

        // Requeries from another fitting session are ignored.
        if (eventData.FittingSessionId == FittingSupport.Value.SessionId)
        {
            InitializeIndicators();
        }
    }

    /// <summary>
    /// A new array on each access, always in the order left then right.
    /// </summary>
    protected StrictSide[] Sides => new[] { StrictSide.Left, StrictSide.Right };

    protected bool IsAnySectionAvailable(StrictSide side)
    {
        // Each root item is cast to HierarchicalUIData, which holds for the sections
        // CreateIndicators adds; an empty root gives false.
        return Indicators[side].Items.Any(section => ((HierarchicalUIData)section).IsAvailable);
    }

    /// <summary>
    /// True only for a binaural selection where both sides have at least one available section.
    /// Example: left has one available section, right has none, so the right pass sets the result
    /// to false.
    /// </summary>
    private bool IsSideCouplingAvailable()
    {
        if (SelectionSupport.Value.IsMonaural)
        {
            return false;
        }

        var result = true;
        foreach (var side in Sides)
        {
            if (!IsAnySectionAvailable(side))
            {
                result = false;
            }
        }

        return result;
    }

    protected void CreateIndicators()
    {
        foreach (var side in Sides)
        {
            Indicators[side] = CreateIndicators(side);
        }
    }

    protected void InitializeIndicators()
    {
        foreach (var side in Sides)
        {
            InitializeIndicators(Indicators[side]);
            // Side availability is read after the loop above has set each section's flag.
            Indicators[side].IsAvailable = IsAnySectionAvailable(side);
        }

        SpokenNotificationUtilities.SetupUnevenAvailability(Indicators);
    }

    protected void InitializeIndicators(HierarchicalUIData indicatorsData)
    {
        foreach (var section in indicatorsData.Items.OfType<HierarchicalUIData>())
        {
            var isAvailable = InitializeIndicators(section.Items);

            section.IsAvailable = isAvailable;
        }
    }

    /// <summary>
    /// The |= does not short-circuit, so every indicator is initialized even after one is found
    /// available; an empty sequence returns false.
    /// </summary>
    protected bool InitializeIndicators(IEnumerable<UIDataItem> indicators)
    {
        var isAnyIndicatorAvailable = false;
        foreach (var indicator in indicators.OfType<IIndicatorDataItem>())
        {
            indicator.Initialize(SideCoupling);
            isAnyIndicatorAvailable |= indicator.IsAvailable;
        }

        return isAnyIndicatorAvailable;
    }

    /// <summary>
    /// Each side gets its own section objects, but Ids are built only from group and section names,
    /// so matching sections on both sides share an Id.
    /// </summary>
    private HierarchicalUIData CreateIndicators(StrictSide side)
    {
        var indicators = new HierarchicalUIData();

        foreach (var trimmerConstant in TrimmerConstants)
        {
            var section = CreateSection(trimmerConstant, side);
            indicators.Items.Add(section);
        }

        return indicators;
    }

    /// <summary>
    /// The inequality check stops the recursion: setting the other side's IsExpanded fires its
    /// handler, which calls back here, finds the values equal and stops. SingleOrDefault throws if
    /// the other side has two sections with this Id.
    /// </summary>
    private void SetIsExpandedOnSide(StrictSide side, GroupedHierarchicalUIData section, bool isExpanded)
    {
        var sectionOnOtherSide = Indicators[side.Flip()].Items
            .OfType<GroupedHierarchicalUIData>()
            .SingleOrDefault(item => item.Id == section.Id);
        if (sectionOnOtherSide != null && sectionOnOtherSide.IsExpanded != isExpanded)
        {
            sectionOnOtherSide.IsExpanded = isExpanded;
            section.BringIntoView = sectionOnOtherSide.BringIntoView = true;
        }
    }

    protected GroupedHierarchicalUIData CreateSection(IndicatorSection sectionData, StrictSide side)
    {
        // Example: GroupName "G" and SectionName "S" give Id "G.S" and LabelKey
        // "String.G.S.Header".
        var section = new GroupedHierarchicalUIData()
        {
            Id = $"{sectionData.GroupName}.{sectionData.SectionName}",
            LabelKey = $"String.{sectionData.GroupName}.{sectionData.SectionName}.Header",
            DescriptionKey = sectionData.Description
        };

        section.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(GroupedHierarchicalUIData.IsExpanded))
            {
                SetIsExpandedOnSide(side, section, section.IsExpanded);
            }
        };

        foreach (var indicator in sectionData.Items)
        {
            // An indicator with no demo Ids gets a plain option command with simple undo/redo; any
            // demo Id gives a toggle command that can play a demonstration.
            if (!indicator.DemoIdByType.Any())
            {
                var command = indicatorOptionCommandFactory(side, indicator.TrimmerName, sectionData.UnitName, sectionData.GroupName, indicator.SectionName);
                command.UseSimpleUndoRedo();
                section.Items.Add(command);
            }
            else
            {
                // Only the section named "CallControlOnOff" shows a tooltip when disabled.
                var shouldShowDisabledTooltip = sectionData.SectionName == "CallControlOnOff";
                var command = indicatorToggleCommandWithDemoFactory(side, indicator.DemoIdByType, indicator.TrimmerName, sectionData.UnitName, sectionData.GroupName, indicator.SectionName, cancellationTokenSource.Token, indicator.DescriptionKey, shouldShowDisabledTooltip, true);
                if (Beeps.AudibleIndicatorConstants.ShouldUseInfoIcon(indicator.DescriptionKey))
                {
                    command.UseInfoIcon();
                }

                section.Items.Add(command);
            }
        }

        return section;
    }
}
