/*
 * View model for an advanced noise-suppression screen, built on a base noise-suppression view
 * model. It adds a sensor-fused automatics toggle, a transition slider with left/right navigation
 * items and a command that resets the slider to its prescribed position, the text content of
 * several infoboxes, and ring and center scale values for an easy and a difficult environment
 * circle. Initialize builds the navigation items and an empty item list, then runs Setup only when
 * the feature is available. Setup runs again on requery and program-manager events for the active
 * fitting session. Trimmer changes from any session refresh the reset command and recompute both
 * circles with the animation flag on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieCustomControls;
using Galmeria.Phoenix.GenieViews.NoiseSuppression;
using Galmeria.Phoenix.GenieViews.NoiseSuppressionControls;

namespace Galmeria.Phoenix.GenieViews.NoiseSuppressionAdvancedNext;

/// <summary>
/// Registered for composition under its own concrete type, so consumers import this class directly
/// rather than the base view model.
/// </summary>
[Export(typeof(NoiseSuppressionAdvancedNextGen7ViewModel))]
public class NoiseSuppressionAdvancedNextGen7ViewModel : NoiseSuppressionAdvancedNextViewModel
{
    /// <summary>
    /// Ring scale per selected position in the simple or complex noise-reduction list; with four
    /// entries, only positions 0 to 3 produce a value.
    /// </summary>
    private static readonly double[] ScalingFactorCircleRings = { 1, 0.8, 0.65, 0.35 };
    /// <summary>
    /// Center scale, indexed the same way as the rings; it differs from the ring factor only at
    /// position 3 (0.5 against 0.35).
    /// </summary>
    private static readonly double[] ScalingFactorCircleCenter = { 1, 0.8, 0.65, 0.5 };

    /// <summary>
    /// Applied only to the easy circle, so it is drawn smaller than the difficult circle at the
    /// same position: position 1 gives 0.85 * 0.8 = 0.68.
    /// </summary>
    private const double ScaleCompensationFactorCircleEasyEnvironment = 0.85;

    /// <summary>
    /// Kept here as well as passed to the base, because this class reads prescribed trimmers and
    /// instrument sides itself; each Lazy is resolved on first .Value.
    /// </summary>
    private readonly Lazy<ITrimmerManager> trimmerManager;
    private readonly Lazy<ISelectionSupport> selectionSupport;
    /// <summary>
    /// One toggle per view model; its initialization and event subscriptions are driven from this
    /// class's overrides.
    /// </summary>
    private readonly SensorFusedAutomaticsToggle sensorFusedAutomaticsToggle;

    /// <summary>
    /// Exposes the toggle's command so the view can bind to it; InitializeInfoboxes clears its
    /// description key.
    /// </summary>
    public UICommand SfaManagementCommand => sensorFusedAutomaticsToggle.ToggleCommand;
    /// <summary>
    /// A plain auto-property, so Setup raises the change notification for it by hand after
    /// assigning it.
    /// </summary>
    public bool TwoMicrophonesAvailable { get; set; }

    /// <inheritdoc />
    [ImportingConstructor]
    public NoiseSuppressionAdvancedNextGen7ViewModel(
        IViewModelSupport viewModelSupport,
        Lazy<ITrimmerManager> trimmerManager,
        Lazy<IUndoRedoManager> undoRedoManager,
        Lazy<IProgramManager> programManager,
        Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
        Lazy<ISortingService> sortingService,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<IProgramInfoProvider> programInfoProvider,
        Lazy<INoiseSuppressionSupport> noiseSuppressionSupport,
        Lazy<INoiseSuppressionControlsFactory> noiseSuppressionControlsFactory,
        SensorFusedAutomaticsToggle.Factory sensorFusedAutomaticsToggleFactory)
        : base(viewModelSupport, trimmerManager, undoRedoManager, programManager, instrumentSelectionManager, sortingService, selectionSupport, programInfoProvider, noiseSuppressionSupport, noiseSuppressionControlsFactory)
    {
        // The constructor only stores dependencies; all data loading waits for Initialize and
        // Setup.
        this.trimmerManager = trimmerManager;
        this.selectionSupport = selectionSupport;
        this.sensorFusedAutomaticsToggle = sensorFusedAutomaticsToggleFactory("String.NoiseSuppression");
    }

    public override string HelpId => "Help.18B_Fitting_MoreSoundIntelligence";

    /// <inheritdoc />
    protected override bool CreateNoiseReductionTransitionItemsTooltips => true;

    /// <inheritdoc />
    protected override bool IsNoiseSuppressionAdvancedNext => true;

    /// <summary>
    /// Base initialization runs first so that IsAvailable and the base controls are ready before
    /// this class reads them.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        // Both circles are marked available before the availability check, so these flags are true
        // even when Setup is skipped.
        ScalingForNeuralNoiseSuppressionEasyAvailable = true;
        ScalingForNeuralNoiseSuppressionDifficultAvailable = true;

        // Navigation items are created on every Initialize, independent of availability, so the
        // view always has both slider ends to bind to.
        NavigationRight = new SideGroupItem { ItemDock = SideGroup.Right };
        NavigationLeft = new SideGroupItem { ItemDock = SideGroup.Left };

        // Fixed automation ids let UI automation locate the two slider navigation buttons.
        AutomationProperties.SetAutomationId(NavigationRight, "TransitionSlider.MoveRight");
        AutomationProperties.SetAutomationId(NavigationLeft, "TransitionSlider.MoveLeft");

        // Initialize an empty collection that we then populate with the items from the hierarchical UI data.
        Items = new UICollection<SideGroupItem>();

        // When the feature is unavailable, the view keeps the empty Items collection and default
        // scaling values.
        if (!IsAvailable)
        {
            return;
        }

        Setup();
    }

    /// <summary>
    /// Can run many times. Each run replaces SetToDefaultCommand and Items with new instances and
    /// recomputes the prescribed index, the circle scales and the microphone flag. Scaling is
    /// updated without animation here, so values set from a fresh load jump rather than animate.
    /// </summary>
    private void Setup()
    {
        // Must run before the scaling updates only in the sense that both read base controls; it
        // also refreshes the new command once the prescribed index is known.
        this.InitializeNoiseSuppressionNext();

        this.InitializeTransitionItems();

        UpdateScalingForNeuralNoiseSuppressionEasy();
        UpdateScalingForNeuralNoiseSuppressionDifficult();

        // Instrument data is read per side; only the strict sides are checked.
        var instruments = this.selectionSupport.Value.Instruments.ToSideable;

        // True when at least one checked side has an instrument with more than one microphone;
        // with no checked sides Any yields false.
        this.TwoMicrophonesAvailable =
            instruments.StrictSides().Any(side => !InstrumentFeatures.HasSingleMicrophone(instruments.Value(side)));

        this.RaisePropertyChanged(nameof(this.TwoMicrophonesAvailable));
    }

    /// <summary>
    /// Base subscriptions are made first, then the toggle's, so both stay active together;
    /// UnsubscribeFromEvents removes both in the same order.
    /// </summary>
    protected override void SubscribeToEvents()
    {
        base.SubscribeToEvents();
        this.sensorFusedAutomaticsToggle.SubscribeToEvents();
    }

    protected override void UnsubscribeFromEvents()
    {
        base.UnsubscribeFromEvents();
        this.sensorFusedAutomaticsToggle.UnsubscribeFromEvents();
    }

    protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
    {
        base.OnInstrumentSettingsRequerySuggested(eventData);

        // Events for other fitting sessions are ignored, so one session's requery does not rebuild
        // another's view.
        if (eventData?.FittingSessionId == this.ActiveFittingSessionId)
        {
            this.Setup();
            this.RefreshCommands();
        }
    }

    protected override void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
    {
        base.OnProgramManagerStateChanged(e);

        // Same session filter as the requery handler; a matching state change rebuilds everything
        // through Setup.
        if (e.FittingSessionId == this.ActiveFittingSessionId)
        {
            this.Setup();
        }
    }

    /// <summary>
    /// Not filtered by session. A trimmer change can move the transition index away from or back to
    /// the prescribed one, so the reset command is requeried, and both circles are recomputed with
    /// animation enabled.
    /// </summary>
    protected override void OnTrimmerChanged(TrimmerChangedEvent e)
    {
        base.OnTrimmerChanged(e);

        this.RefreshCommands();

        this.UpdateScalingForNeuralNoiseSuppressionEasy(true);
        this.UpdateScalingForNeuralNoiseSuppressionDifficult(true);
    }

    /// <summary>
    /// Base controls are built first, because InitializeInfoboxes edits their alternative items and
    /// description keys.
    /// </summary>
    protected override void InitializeNoiseSuppression()
    {
        base.InitializeNoiseSuppression();
        this.sensorFusedAutomaticsToggle.Initialize();
        this.InitializeInfoboxes();
    }

    /// <summary>
    /// Each transition entry is wrapped in a SideGroupItem; assigning a new collection rather than
    /// editing the old one makes the Items property report the change.
    /// </summary>
    private void InitializeTransitionItems()
    {
        var items = new UICollection<SideGroupItem>();
        foreach (var item in this.NoiseReductionTransition.Items)
        {
            items.Add(new SideGroupItem { Content = item });
        }

        this.Items = items;
    }

    /// <summary>
    /// Existing infobox objects are kept when present so the view's bindings to them stay valid;
    /// every list is cleared before it is refilled, so repeated calls do not duplicate entries.
    /// </summary>
    private void InitializeInfoboxes()
    {
        // Initialization
        this.EnvironmentInfobox = this.EnvironmentInfobox ?? new HierarchicalUIData();
        this.SFAInfobox = this.SFAInfobox ?? new HierarchicalUIData();
        this.DirectionalityInfobox = this.DirectionalityInfobox ?? new HierarchicalUIData();

        // Overwriting & Conversion
        this.EnvironmentInfobox.Items.Clear();
        // The environment infobox shows two description-only entries.
        this.EnvironmentInfobox.Items.AddRange(new List<UIDataItem>
        {
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.Environment.Infobox.Description.1" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.Environment.Infobox.Description.2" }
        });

        this.OmniDirectionalityPatterns.AlternativeItems.Clear();
        // Replaces the omni-directionality alternative items with two headed entries and one
        // trailing description.
        this.OmniDirectionalityPatterns.AlternativeItems.AddRange(new List<UIDataItem>
        {
            new() { LabelKey = "String.NoiseSuppression.AdvancedNext.VirtualOuterEar.Infobox.Heading.1", DescriptionKey = "String.NoiseSuppression.AdvancedNext.VirtualOuterEar.Infobox.Description.1" },
            new() { LabelKey = "String.NoiseSuppression.AdvancedNext.VirtualOuterEar.Infobox.Heading.2", DescriptionKey = "String.NoiseSuppression.AdvancedNext.VirtualOuterEar.Infobox.Description.2" },

            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.VirtualOuterEar.Infobox.Description.3" }
        });


        this.SFAInfobox.Items.Clear();
        // The sensor infobox mixes text entries with one graphic entry; its last three entries
        // share the Id "DottedTemplate".
        this.SFAInfobox.Items.AddRange(new List<UIDataItem>
        {
            new() { LabelKey = "String.NoiseSuppression.AdvancedNext.SensorTechnology.Infobox.Heading.1", DescriptionKey = "String.NoiseSuppression.AdvancedNext.SensorTechnology.Infobox.Description.1" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.SensorTechnology.Infobox.Description.2" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.SensorTechnology.Infobox.Description.3" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.SensorTechnology.Infobox.Description.4" },
            new() { GraphicKey = "SensorTechnologyInfobox.Image" },
            new() { LabelKey = "String.NoiseSuppression.AdvancedNext.SensorTechnology.Infobox.Heading.5", DescriptionKey = "String.NoiseSuppression.AdvancedNext.SensorTechnology.Infobox.Description.5", Id = "DottedTemplate" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.SensorTechnology.Infobox.Description.6", Id = "DottedTemplate" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.SensorTechnology.Infobox.Description.7", Id = "DottedTemplate" }
        });

        this.DirectionalityInfobox.Items.Clear();
        this.DirectionalityInfobox.Items.AddRange(new List<UIDataItem>
        {
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.Directionality.Infobox.Description.1" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.Directionality.Infobox.Description.2" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.Directionality.Infobox.Description.3" }
        });

        this.DynamicTargetLossCompensation.AlternativeItems.Clear();
        // Replaces the dynamic target loss compensation alternative items with four entries, two
        // of them headed.
        this.DynamicTargetLossCompensation.AlternativeItems.AddRange(new List<UIDataItem>()
        {
            new() { LabelKey = "String.NoiseSuppression.AdvancedNext.SoundEnhancer.Infobox.Heading.1", DescriptionKey = "String.NoiseSuppression.AdvancedNext.SoundEnhancer.Infobox.Description.1" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.SoundEnhancer.Infobox.Description.2" },
            new() { LabelKey = "String.NoiseSuppression.AdvancedNext.SoundEnhancer.Infobox.Heading.3", DescriptionKey = "String.NoiseSuppression.AdvancedNext.SoundEnhancer.Infobox.Description.3" },
            new() { DescriptionKey = "String.NoiseSuppression.AdvancedNext.SoundEnhancer.Infobox.Description.4" }
        });

        // The simple and complex noise-reduction controls get one shared description key.
        this.NoiseReductionComplex.DescriptionKey = this.NoiseReductionSimple.DescriptionKey = "String.NoiseSuppression.AdvancedNextGen7.NoiseReductionAttenuation.Description";

        // Description keys are cleared on these five controls, including the toggle command.
        this.OmniDirectionalityPatterns.DescriptionKey = null;
        this.BeamFormerPattern.DescriptionKey = null;
        this.DynamicTargetLossCompensation.DescriptionKey = null;
        this.NoiseManagement.ToggleCommand.DescriptionKey = null;
        this.SfaManagementCommand.DescriptionKey = null;
    }

    public HierarchicalUIData EnvironmentInfobox { get => this.GetBackingValue<HierarchicalUIData>(); set => this.SetBackingValue(value); }
    public HierarchicalUIData SFAInfobox { get => this.GetBackingValue<HierarchicalUIData>(); set => this.SetBackingValue(value); }
    public HierarchicalUIData DirectionalityInfobox { get => this.GetBackingValue<HierarchicalUIData>(); set => this.SetBackingValue(value); }
    
    public UICollection<SideGroupItem> Items { get => this.GetBackingValue<UICollection<SideGroupItem>>(); set => this.SetBackingValue(value); }
    public SideGroupItem NavigationRight { get => this.GetBackingValue<SideGroupItem>(); set => this.SetBackingValue(value); }
    public SideGroupItem NavigationLeft { get => this.GetBackingValue<SideGroupItem>(); set => this.SetBackingValue(value); }

    /// <summary>
    /// Backed property with change notification; nothing in this class sets it, so its value comes
    /// only from the view or the base.
    /// </summary>
    public bool IsSoundConfigurationExpanded { get => this.GetBackingValue<bool>(); set => this.SetBackingValue(value); }

    // **********************************************************
    // * Transition Slider
    // **********************************************************

    public UICommand SetToDefaultCommand { get => this.GetBackingValue<UICommand>(); private set => this.SetBackingValue(value); }
    /// <summary>
    /// Starts at 0 and is only overwritten when a transition item matches the prescribed value;
    /// without a match it keeps its previous value.
    /// </summary>
    private int PrescribedTransitionIndex { get => this.GetBackingValue<int>(); set => this.SetBackingValue(value); }
    private bool IsTransitionIndexDifferentThanPrescribed
        => PrescribedTransitionIndex != TransitionIndex;

    private void RefreshCommands()
    {
        this.SetToDefaultCommand?.Refresh();
    }

    /// <summary>
    /// A new command is created each time; its enabled state depends on PrescribedTransitionIndex,
    /// so it is refreshed after that index is set.
    /// </summary>
    private void InitializeNoiseSuppressionNext()
    {
        this.SetToDefaultCommand = new UICommand(this.ExecuteSetTransitionToDefault, this.CanSetTransitionToDefault);

        // A binaural path for the normal program slot, so the prescribed value applies to both
        // sides together.
        var path = TrimmerPath.CreateBinaural(SystemPart.HearingInstrument, ProgramSlot.Normal, "NoiseSuppression", "BeamFormerAndNoiseReductionTransition");

        var prescribedTrimmers = this.trimmerManager.Value.GetPrescribedTrimmers(this.ActiveFittingSessionId, new[] { path });
        // First requires at least one prescribed trimmer; an empty result throws.
        var prescribedValue = prescribedTrimmers.First().Value;

        // The first transition item whose Id ends with the prescribed value wins. For example, a
        // value of "3" matches an Id such as "Transition.3".
        var prescribedItem = this.NoiseReductionTransition.Items
            .Select((item, index) => new { item, index })
            .FirstOrDefault(pair => pair.item.Id.EndsWith(prescribedValue));

        if (prescribedItem != null)
        {
            this.PrescribedTransitionIndex = prescribedItem.index;
        }

        this.RefreshCommands();
    }

    /// <summary>
    /// The reset is offered only when the slider is away from its prescribed position and the
    /// transition control is enabled.
    /// </summary>
    private bool CanSetTransitionToDefault()
    {
        return this.IsTransitionIndexDifferentThanPrescribed && this.NoiseReductionTransition.IsEnabled;
    }

    private void ExecuteSetTransitionToDefault()
    {
        // Writes the base TransitionIndex, which is expected to carry the change to the slider and
        // its trimmer.
        this.TransitionIndex = this.PrescribedTransitionIndex;
    }

    // **********************************************************
    // * Scaling rings environments
    // **********************************************************

    public double? ScalingForNeuralNoiseSuppressionEasy { get => this.GetBackingValue<double?>(); set => this.SetBackingValue(value); }
    public double? ScalingForNeuralNoiseSuppressionCenterEasy { get => this.GetBackingValue<double?>(); set => this.SetBackingValue(value); }
    public bool ScalingForNeuralNoiseSuppressionEasyAvailable { get => this.GetBackingValue<bool>(); set => this.SetBackingValue(value); }
    public bool ScalingForNeuralNoiseSuppressionEasyEnabled { get => this.GetBackingValue<bool>(); set => this.SetBackingValue(value); }

    /// <summary>
    /// The Enabled flag carries whether the change should animate: false from Setup, true from
    /// trimmer changes. IndexOf returns -1 when nothing is selected, and positions past the table
    /// leave both scales at their old values. Position 2, for example, gives 0.85 * 0.65 = 0.5525
    /// for both ring and center.
    /// </summary>
    private void UpdateScalingForNeuralNoiseSuppressionEasy(bool isAnimationEnabled = false)
    {
        ScalingForNeuralNoiseSuppressionEasyEnabled = isAnimationEnabled;

        var index = this.NoiseReductionSimple.Items.IndexOf(this.NoiseReductionSimple.SelectedItem);
        if (index >= 0 && index < ScalingFactorCircleRings.Length)
        {
            this.ScalingForNeuralNoiseSuppressionEasy = ScaleCompensationFactorCircleEasyEnvironment * ScalingFactorCircleRings[index];
            this.ScalingForNeuralNoiseSuppressionCenterEasy = ScaleCompensationFactorCircleEasyEnvironment * ScalingFactorCircleCenter[index];
        }
    }

    public double? ScalingForNeuralNoiseSuppressionDifficult { get => this.GetBackingValue<double?>(); set => this.SetBackingValue(value); }
    public double? ScalingForNeuralNoiseSuppressionCenterDifficult { get => this.GetBackingValue<double?>(); set => this.SetBackingValue(value); }
    public bool ScalingForNeuralNoiseSuppressionDifficultAvailable { get => this.GetBackingValue<bool>(); set => this.SetBackingValue(value); }
    public bool ScalingForNeuralNoiseSuppressionDifficultEnabled { get => this.GetBackingValue<bool>(); set => this.SetBackingValue(value); }

    /// <summary>
    /// Same lookup as the easy circle, but from the complex list and without compensation: position
    /// 3 gives ring 0.35 and center 0.5.
    /// </summary>
    private void UpdateScalingForNeuralNoiseSuppressionDifficult(bool isAnimationEnabled = false)
    {
        ScalingForNeuralNoiseSuppressionDifficultEnabled = isAnimationEnabled;

        var index = this.NoiseReductionComplex.Items.IndexOf(this.NoiseReductionComplex.SelectedItem);
        if (index >= 0 && index < ScalingFactorCircleRings.Length)
        {
            this.ScalingForNeuralNoiseSuppressionDifficult = ScalingFactorCircleRings[index];
            this.ScalingForNeuralNoiseSuppressionCenterDifficult = ScalingFactorCircleCenter[index];
        }
    }
}
