/*
 * Builds the set of graph display commands for the configuration named by ConfigurationId and
 * keeps their checked state in step with the selections held by the graph selector manager.
 * Initialize enables the control, builds the commands and then applies the current selection.
 * After that, events drive the updates: a configuration change rebuilds the commands, a selection
 * change reapplies the checked state, and a refresh suggestion refreshes the existing commands. A
 * feature toggle, read on every call, chooses between a flat Options list and a split into
 * PrimaryOptions, ToggleOptions and OtherSettings. A running measurement disables the control.
 */
namespace Galmeria.Phoenix.GenieViews.GraphSelector
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.AutoFit;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    /// <summary>
    /// View model for the graph selector custom control.
    /// </summary>
    [Export(typeof(GraphSelectorViewModel))]
    public class GraphSelectorViewModel : PhoenixViewModelBase, ILoggable
    {
        /// <summary>
        /// A hierarchical option with this id gets its first checked subcommand stored as
        /// SelectedSubcommand. In the split layout it is the only kind of hierarchical option
        /// placed in PrimaryOptions.
        /// </summary>
        private const string CurveTypeId = "CurveType";
        /// <summary>
        /// A toggle option with exactly this id gets a description that changes with its checked
        /// state.
        /// </summary>
        private const string FeedbackCurveId = "FeedbackCurve";
        /// <summary>
        /// Matched with Contains, so any toggle id that includes this text gets the
        /// checked-dependent target description, unless it also includes WithoutTargetIdSuffix.
        /// </summary>
        private const string TargetCurveIdPrefix = "TargetCurve";
        /// <summary>
        /// Takes priority over the prefix test, so an id containing both substrings gets the fixed
        /// target description instead of the checked-dependent one.
        /// </summary>
        private const string WithoutTargetIdSuffix = "WithoutTarget";
        /// <summary>
        /// All dependencies are Lazy, so each service is resolved on its first use of .Value rather
        /// than at construction.
        /// </summary>
        private readonly Lazy<IGraphSelectorManager> graphSelectorManager;
        private readonly Lazy<IEventAggregator> eventAggregator;
        private readonly Lazy<IQueryFeatureTogglesConfiguration> featureToggles;
        private readonly Lazy<ILogging<GraphSelectorViewModel>> logging;
        private readonly Lazy<IIsMeasurementRunningSupport> isMeasurementRunningSupport;
        /// <summary>
        /// Used as both the id and the graphic key of the settings container built in the split
        /// layout. SetSelectedOptionsGraphSelection matches this id to send that container to
        /// SelectGraphSetting instead of SelectOption.
        /// </summary>
        protected const string GraphSettingsId = "GraphSettings";

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphSelectorViewModel"/> class.
        /// </summary>
        /// <param name="graphSelectorManager">The graph selector manager.</param>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="isMeasurementRunningSupport">The Is measurement running support</param>
        /// <param name="logging">The optional logging.</param>
        [ImportingConstructor]
        public GraphSelectorViewModel(
            Lazy<IGraphSelectorManager> graphSelectorManager,
            IViewModelSupport viewModelSupport,
            Lazy<IIsMeasurementRunningSupport> isMeasurementRunningSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<GraphSelectorViewModel>>? logging = null)
            : base(viewModelSupport)
        {
            this.graphSelectorManager = graphSelectorManager;
            // The event aggregator and feature toggles come from the shared view model support,
            // not from their own constructor parameters.
            this.eventAggregator = viewModelSupport.EventAggregator;
            this.featureToggles = viewModelSupport.FeatureToggles;
            this.isMeasurementRunningSupport = isMeasurementRunningSupport;
            // May be null because the import is optional; the Logging property uses ?. so that a
            // missing logger yields null instead of throwing.
            this.logging = logging;
        }

        /// <summary>
        /// Gets the configuration id.
        /// </summary>
        public string ConfigurationId { get; set; }

        /// <summary>
        /// Gets a value indicating whether muting tinnitus is available for the current device.
        /// </summary>
        public bool MuteTinnitusAvailable { get; set; }

        /// <summary>
        /// Gets the options.
        /// </summary>
        public ObservableCollection<IUICommand> Options { get => this.GetBackingValue<ObservableCollection<IUICommand>>(); protected set => this.SetBackingValue(value); }

        /// <summary>
        /// Gets the primary options.
        /// </summary>
        public ObservableCollection<IUICommand> PrimaryOptions { get => this.GetBackingValue<ObservableCollection<IUICommand>>(); protected set => this.SetBackingValue(value); }

        /// <summary>
        /// Gets the toggle options.
        /// </summary>
        public ObservableCollection<IUICommand> ToggleOptions { get => this.GetBackingValue<ObservableCollection<IUICommand>>(); protected set => this.SetBackingValue(value); }

        /// <summary>
        /// Gets the other settings.
        /// </summary>
        public ObservableCollection<IUICommand> OtherSettings { get => this.GetBackingValue<ObservableCollection<IUICommand>>(); protected set => this.SetBackingValue(value); }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        public bool IsEnabled { get => this.GetBackingValue<bool>(); protected set => this.SetBackingValue(value); }

        /// <summary>
        /// Gets the logging object.
        /// </summary>
        public ILogging? Logging => this.logging?.Value;

        /// <summary>
        /// Initialize the view and its model.
        /// </summary>
        public override void Initialize()
        {
            // Base initialization runs before this class sets its own state.
            base.Initialize();

            // Stays true until RunningStateChanged reports a running measurement.
            this.IsEnabled = true;

            // The commands must be built first, because the selection step only walks the
            // collections created here.
            this.InitializeOptions();
            this.SetSelectedOptions();

            // MuteTinnitusAvailable is a plain auto-property that raises no notification of its
            // own. Raising it here lets bindings read a value assigned before Initialize.
            this.RaisePropertyChanged(nameof(this.MuteTinnitusAvailable));
        }

        /// <inheritdoc/>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            this.SubscribeToEvent<GraphConfigurationChangedEvent>(this.OnGraphConfigurationChanged);
            this.SubscribeToEvent<GraphSelectionChangedEvent>(this.OnGraphSelectionChanged);
            this.SubscribeToEvent<GraphSelectorCommandsRefreshSuggestedEvent>(this.OnGraphSelectorCommandsRefresh);

            // The support object is told to subscribe before the handler is attached, so it can
            // start reporting running-state changes.
            this.isMeasurementRunningSupport.Value.SubscribeToEvents();
            this.isMeasurementRunningSupport.Value.RunningStateChanged += this.RunningStateChanged;
        }

        /// <inheritdoc/>
        protected override void UnsubscribeFromEvents()
        {
            this.UnsubscribeFromEvent<GraphConfigurationChangedEvent>(this.OnGraphConfigurationChanged);
            this.UnsubscribeFromEvent<GraphSelectionChangedEvent>(this.OnGraphSelectionChanged);
            this.UnsubscribeFromEvent<GraphSelectorCommandsRefreshSuggestedEvent>(this.OnGraphSelectorCommandsRefresh);

            base.UnsubscribeFromEvents();

            // Mirrors SubscribeToEvents: the support object stops listening, and then this handler
            // is detached.
            this.isMeasurementRunningSupport.Value.UnsubscribeFromEvents();
            this.isMeasurementRunningSupport.Value.RunningStateChanged -= this.RunningStateChanged;
        }

        /// <summary>
        /// This function is called when the graph configuration changed event is received.
        /// </summary>
        /// <param name="changedEvent">The event.</param>
        protected virtual void OnGraphConfigurationChanged(GraphConfigurationChangedEvent changedEvent)
        {
            // The using block times the handler; disposing the sensor ends the measurement.
            using (this.Log().CreatePerformanceSensor("EventHandler", nameof(GraphConfigurationChangedEvent) + "+" + nameof(GraphSelectorViewModel)))
            {
                // Only rebuilds the command collections; it does not reapply the selection.
                this.InitializeOptions();
            }
        }

        /// <summary>
        /// This function is called when the graph selection changed event is received.
        /// </summary>
        /// <param name="changedEvent">The event.</param>
        protected virtual void OnGraphSelectionChanged(GraphSelectionChangedEvent changedEvent)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", nameof(GraphSelectionChangedEvent) + "+" + nameof(GraphSelectorViewModel)))
            {
                this.SetSelectedOptions();
            }
        }

        /// <summary>
        /// Initializes the options.
        /// </summary>
        protected virtual void InitializeOptions()
        {
            // The toggle is read again on every call, so the layout built here follows the
            // toggle's current value.
            if (this.IsNewFrontEndEnabled())
            {
                this.InitializeOptionsGraphSelection();
            }
            else
            {
                this.InitializeOptionsDefault();
            }
        }

        /// <summary>
        /// Hook for derived classes to change the label key shown for a subcommand. It is applied
        /// to subcommands only; top-level commands always use their option's LabelKey.
        /// </summary>
        protected virtual string OptionLabelKeyResolver(GraphSelectorOption selectorOption)
        {
            return selectorOption.LabelKey;
        }

        /// <summary>
        /// Sets the graph selected view selected options
        /// </summary>
        protected virtual void SetSelectedOptions()
        {
            if (this.IsNewFrontEndEnabled())
            {
                this.SetSelectedOptionsGraphSelection();
            }
            else
            {
                this.SetSelectedOptionsDefault();
            }
        }

        protected virtual void OnGraphSelectorCommandsRefresh(GraphSelectorCommandsRefreshSuggestedEvent e)
        {
            if (this.IsNewFrontEndEnabled())
            {
                // Each command is cast to IUIDataItem, so a command that does not implement it
                // throws InvalidCastException. Only top-level entries are refreshed, not the
                // categories nested inside the settings container.
                this.PrimaryOptions.ForEach(c => ((IUIDataItem)c).Refresh());
                this.ToggleOptions.ForEach(c => ((IUIDataItem)c).Refresh());
                this.OtherSettings.ForEach(c => ((IUIDataItem)c).Refresh());
            }
            else
            {
                this.Options.ForEach(c => ((IUIDataItem)c).Refresh());
            }
        }

        protected bool IsNewFrontEndEnabled()
        {
            return this.featureToggles.Value.IsEnabled(FeatureName.NewFrontEnd);
        }

        /// <summary>
        /// The manager returns a map from option id to an array of selected subcommand ids, which
        /// may be null. Commands whose id is missing from the map keep their current checked state.
        /// </summary>
        private void SetSelectedOptionsDefault()
        {
            var manager = this.graphSelectorManager.Value;
            var selectedIds = manager.GetSelectedOptions(this.ConfigurationId);
            foreach (var option in this.Options)
            {
                if (selectedIds.ContainsKey(option.Id))
                {
                    var selectedOption = selectedIds[option.Id];
                    if (option is HierarchicalUICommand subCommands)
                    {
                        foreach (var subcommand in subCommands.Subcommands)
                        {
                            // A subcommand is checked only if its id appears in the array. For
                            // example, with the array {"A","C"} and subcommands A, B and C, A and
                            // C become checked and B becomes unchecked.
                            subcommand.IsChecked = selectedOption.Any(id => id == subcommand.Id);
                        }

                        if (subCommands.Id == CurveTypeId)
                        {
                            // Treats curve type as a single choice: the first checked subcommand
                            // is selected, or null if none are checked.
                            subCommands.SelectedSubcommand = subCommands.Subcommands.FirstOrDefault(x => x.IsChecked);
                        }
                    }
                    else
                    {
                        // For a plain command, any non-null entry in the map counts as selected,
                        // whatever the array contains.
                        option.IsChecked = selectedOption != null;
                    }
                }
            }
        }

        private void SetSelectedOptionsGraphSelection()
        {
            var manager = this.graphSelectorManager.Value;
            var selectedIds = manager.GetSelectedOptions(this.ConfigurationId);

            // Walks the three collections in turn, so every top-level command in the split layout
            // is matched against the same selection map.
            foreach (var commandsList in new[] { this.PrimaryOptions, this.ToggleOptions, this.OtherSettings })
            {
                foreach (var command in commandsList)
                {
                    // The settings container has no selection entry of its own; each of its
                    // categories is looked up by its own id.
                    if (command.Id == GraphSettingsId && command is HierarchicalUICommand hierarchicalUICommand)
                    {
                        this.SelectGraphSetting(hierarchicalUICommand, selectedIds);
                    }
                    else
                    {
                        this.SelectOption(command, selectedIds);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same rules as SetSelectedOptionsDefault. The difference is that a plain
        /// command is also refreshed after its IsChecked changes, and the feedback and target
        /// description delegates read IsChecked.
        /// </summary>
        private void SelectOption(IUICommand command, IDictionary<string, string[]?> selectedIds)
        {
            if (selectedIds.ContainsKey(command.Id))
            {
                var selectedOption = selectedIds[command.Id];
                if (command is HierarchicalUICommand subCommands)
                {
                    foreach (var subcommand in subCommands.Subcommands)
                    {
                        subcommand.IsChecked = selectedOption.Any(id => id == subcommand.Id);
                    }

                    if (subCommands.Id == CurveTypeId)
                    {
                        subCommands.SelectedSubcommand = subCommands.Subcommands.FirstOrDefault(x => x.IsChecked);
                    }
                }
                else
                {
                    command.IsChecked = selectedOption != null;
                    command.Refresh();
                }
            }
        }

        private void SelectGraphSetting(HierarchicalUICommand hierarchicalUICommand, IDictionary<string, string[]?> selectedIds)
        {
            // Cast requires every subcommand of the settings container to be hierarchical.
            // InitializeOptionsGraphSelection only adds HierarchicalUICommand items to it.
            foreach (var subcategory in hierarchicalUICommand.Subcommands.Cast<HierarchicalUICommand>())
            {
                if (selectedIds.ContainsKey(subcategory.Id))
                {
                    var selectedOption = selectedIds[subcategory.Id];
                    foreach (var subcommand in subcategory.Subcommands)
                    {
                        subcommand.IsChecked = selectedOption.Any(id => id == subcommand.Id);
                    }
                }
            }
        }

        private void InitializeOptionsDefault()
        {
            // Possible options are always requested for ProgramSlot.Slot1.
            var options = this.graphSelectorManager.Value.GetPossibleOptions(this.ConfigurationId, ProgramSlot.Slot1);
            var curveOptions = new ObservableCollection<IUICommand>();

            foreach (var option in options)
            {
                // Toggle options become single UICommands. Every other selection mode becomes a
                // HierarchicalUICommand that holds one UICommand per sub-option.
                if (option.SelectionMode == SelectionMode.Toggle)
                {
                    var menuItem = new UICommand(
                        this.GetCommand(option.CommandKey),
                        isAvailable: null)
                    {
                        Id = option.Id,
                        LabelKey = option.LabelKey,
                        DescriptionKey = option.DescriptionKey,
                        GraphicKey = option.GraphicKey
                    };
                    curveOptions.Add(menuItem);
                }
                else
                {
                    var hierarchicalMenuItem = new HierarchicalUICommand(
                        this.GetCommand(option.CommandKey),
                        this.eventAggregator)
                    {
                        Id = option.Id,
                        LabelKey = option.LabelKey,
                        DescriptionKey = option.DescriptionKey,
                        GraphicKey = option.GraphicKey
                    };

                    foreach (var subcommand in option.Options)
                    {
                        hierarchicalMenuItem.Subcommands.Add(new UICommand(
                            this.GetCommand(subcommand.CommandKey),
                            isAvailable: null)
                        {
                            Id = subcommand.Id,
                            LabelKey = this.OptionLabelKeyResolver(subcommand),
                            DescriptionKey = subcommand.DescriptionKey,
                            GraphicKey = subcommand.GraphicKey,
                        });
                    }

                    curveOptions.Add(hierarchicalMenuItem);
                }
            }

            // Replaces the whole collection instead of changing it in place, so the commands from
            // any earlier build are dropped from Options.
            this.Options = curveOptions;
        }

        private void InitializeOptionsGraphSelection()
        {
            var options = this.graphSelectorManager.Value.GetPossibleOptions(this.ConfigurationId, ProgramSlot.Slot1);
            var primaryOptions = new ObservableCollection<IUICommand>();
            var toggleOptions = new ObservableCollection<IUICommand>();
            var otherSettings = new ObservableCollection<IUICommand>();
            // A container with a no-op action and availability that is always true. It collects
            // every hierarchical option except curve type.
            var settingsCommand = new HierarchicalUICommand(() => { }, () => true)
            {
                Id = GraphSettingsId,
                LabelKey = "String.Graph.Settings.Label",
                DescriptionKey = "GraphSettings.Description",
                GraphicKey = GraphSettingsId
            };

            foreach (var option in options)
            {
                if (option.SelectionMode == SelectionMode.Toggle)
                {
                    var menuItem = new UICommand(
                        this.GetCommand(option.CommandKey),
                        isAvailable: null)
                    {
                        Id = option.Id,
                        LabelKey = option.LabelKey,
                        DescriptionKey = option.DescriptionKey,
                        GraphicKey = option.GraphicKey
                    };

                    // The description delegate is chosen by id. Toggle ids that match none of the
                    // three tests keep their static DescriptionKey.
                    if (menuItem.Id == FeedbackCurveId)
                    {
                        this.SetResourceDelegateForFeedbackCurveCommand(menuItem);
                    }
                    else if (menuItem.Id.Contains(TargetCurveIdPrefix) && !menuItem.Id.Contains(WithoutTargetIdSuffix))
                    {
                        this.SetResourceDelegateForTargetCurveCommand(menuItem);
                    }
                    else if (menuItem.Id.Contains(WithoutTargetIdSuffix))
                    {
                        menuItem.SetResourceDescriptionDelegate(() => this.GetLocalizedString("String.Graph.Options.TargetCurve.Description"));
                    }

                    toggleOptions.Add(menuItem);
                }
                else
                {
                    // This method runs only from the branch where the toggle is enabled, so the
                    // IsNewFrontEndEnabled checks below give a null GraphicKey unless the toggle
                    // changes between the two reads.
                    var hierarchicalMenuItem = new HierarchicalUICommand(
                        this.GetCommand(option.CommandKey),
                        this.eventAggregator)
                    {
                        Id = option.Id,
                        LabelKey = option.LabelKey,
                        DescriptionKey = option.DescriptionKey,
                        GraphicKey = this.IsNewFrontEndEnabled() ? null : option.GraphicKey
                    };

                    foreach (var subcommand in option.Options)
                    {
                        // Subcommands here take their GraphicKey from the parent option and get no
                        // DescriptionKey, unlike in the default layout.
                        hierarchicalMenuItem.Subcommands.Add(new UICommand(
                            this.GetCommand(subcommand.CommandKey),
                            isAvailable: null)
                        {
                            Id = subcommand.Id,
                            LabelKey = this.OptionLabelKeyResolver(subcommand),
                            GraphicKey = this.IsNewFrontEndEnabled() ? null : option.GraphicKey
                        });
                    }

                    // Curve type goes to PrimaryOptions; every other hierarchical option is nested
                    // as a category under the settings container.
                    if (hierarchicalMenuItem.Id == CurveTypeId)
                    {
                        primaryOptions.Add(hierarchicalMenuItem);
                    }
                    else
                    {
                        settingsCommand.Subcommands.Add(hierarchicalMenuItem);
                    }
                }
            }

            this.PrimaryOptions = primaryOptions;
            this.ToggleOptions = toggleOptions;
            // The container is published only if at least one category was added, so OtherSettings
            // can be an empty collection.
            if (settingsCommand.Subcommands.Any())
            {
                otherSettings.Add(settingsCommand);
            }

            this.OtherSettings = otherSettings;
        }

        private void SetResourceDelegateForFeedbackCurveCommand(UICommand command)
        {
            // The delegate captures the command and reads IsChecked each time it runs. A checked
            // feedback curve shows the Checked description, and an unchecked one shows the plain
            // description.
            command.SetResourceDescriptionDelegate(() => 
            {
                string resource = command.IsChecked
                    ? "String.Graph.Options.FeedbackCurve.Description.Checked"
                    : "String.Graph.Options.FeedbackCurve.Description";
                return this.GetLocalizedString(resource);
            });
        }

        private void SetResourceDelegateForTargetCurveCommand(UICommand command)
        {
            // Works like the feedback delegate: a checked target curve shows the Hide description,
            // and an unchecked one shows the plain description.
            command.SetResourceDescriptionDelegate(() =>
            {
                string resource = command.IsChecked
                    ? "String.Graph.Options.TargetCurve.Description.Hide"
                    : "String.Graph.Options.TargetCurve.Description";
                return this.GetLocalizedString(resource);
            });
        }

        private void RunningStateChanged(object? sender, EventArgs e)
        {
            // Disables the selector while a measurement is running and enables it again when the
            // measurement stops.
            this.IsEnabled = !this.isMeasurementRunningSupport.Value.IsRunning;
        }
    }
}
