/*
 * View model for the aided AutoFit step, hosting an automatic panel and a manual panel and keeping
 * their active state in line with its own. Initialize first links the configurator, which supplies
 * settings such as SupportsSiiTable, then builds the header command and reads the graph title for
 * the current REM procedure. Setting IsActive updates target gain, unmutes the session, calls the
 * base UpdatePanel and raises IsActiveChanged. UpdatePanelsStatus activates the selected panel,
 * deactivates the other one and copies the selected panel's InputLevels. Leaving the step toward a
 * named target, or cleaning up after closing, closes the left and right floating graphs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.AutoFit;
using Galmeria.Phoenix.GenieViews.Dialogs.AutoFit;
using Galmeria.Phoenix.GenieViews.FittingGraph;
using Prism;
using IEventAggregator = Prism.Events.IEventAggregator;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepAided
{
    [Export(typeof(AutoFitStepAidedViewModel), IsSingleton = false)]
    public class AutoFitStepAidedViewModel : ViewCollectionViewModelBase, IAutoFitCapabilityStatusChangedAware, IActiveAware, IStepNavigationAware, IIsClosingAware, IViewModelConfigurable, IAutoFitAidedStepConfigurable, IAutoFitGraphPresenter, IStepPropertiesResolver
    {
        #region Fields

        private readonly Lazy<IAutoFitManager> autoFitManager;
        private readonly Lazy<IAutoFitDataManager> autoFitDataManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IMuteSupport> muteSupport;
        private readonly Lazy<ICommandCatalog> commandCatalog;
        private readonly Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager;
        private readonly Lazy<IAutoFitStepNumberResolver> stepNumberResolver;
        private readonly Lazy<IAutoFitUsageLogging> usageLogging;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IGraphSelectorManager> graphSelectorManager;
        private readonly Lazy<IAutoFitRemProcedureProvider> remProcedureProvider;
        /// <summary>
        /// Panel names passed to LoadPanels. "AidedManualView" is also the name MouseWheelCommand
        /// checks against.
        /// </summary>
        private static readonly string[] DesiredViews = new[] { "AidedAutomaticView", "AidedManualView" };
        /// <summary>
        /// Starts with an empty delegate, so the setter of IsActive can raise the event without a
        /// null check.
        /// </summary>
        public event EventHandler IsActiveChanged = delegate { };
        private readonly Lazy<IViewModelConfigurator<IAutoFitAidedStepConfigurable>> configurator;
        #endregion

        [ImportingConstructor]
        public AutoFitStepAidedViewModel(Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<IAutoFitDataManager> autoFitDataManager,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
            Lazy<IViewModelConfigurator<IAutoFitAidedStepConfigurable>> configurator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IMuteSupport> muteSupport,
            IViewModelSupport viewModelSupport,
            Lazy<IAutoFitStepNumberResolver> stepNumberResolver, 
            Lazy<IAutoFitUsageLogging> usageLogging,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IGraphSelectorManager> graphSelectorManager,
            Lazy<IAutoFitRemProcedureProvider> remProcedureProvider)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            this.autoFitManager = autoFitManager;
            this.autoFitDataManager = autoFitDataManager;
            this.autoFitPreferenceManager = autoFitPreferenceManager;
            this.configurator = configurator;
            this.fittingSupport = fittingSupport;
            this.muteSupport = muteSupport;
            // Taken from the view model support object rather than injected separately.
            commandCatalog = viewModelSupport.CommandCatalog;
            this.stepNumberResolver = stepNumberResolver;
            this.usageLogging = usageLogging;
            this.preferenceManager = preferenceManager;
            this.graphSelectorManager = graphSelectorManager;
            this.remProcedureProvider = remProcedureProvider;
        }

        public ICommand MouseWheelCommand { get; private set; }
        public IUICommand HeaderCommand { get; private set; }
        public ICommand ShowSiiTableCommand { get; private set; }

        public UICollection<UICommand> InputLevels
        {
            get => GetBackingValue<UICollection<UICommand>>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// Recomputed on every read; change notification for it is raised in UpdatePanelsStatus.
        /// </summary>
        public bool CanShowFittingBandsResolution => autoFitPreferenceManager.Value.IsManualTabSelected();

        #region Graph Type Display

        /// <summary>
        ///     Gets or sets the graph type.
        /// </summary>
        /// <value>The graph type.</value>
        public string GraphType
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        /// <summary>
        ///     Gets a value indicating whether the step shows the graph type.
        /// </summary>
        public bool ShowGraphType
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        #endregion

        public override void Initialize()
        {
            // The configurator is linked before base.Initialize runs, so the rest of
            // initialization works with the linked configuration.
            configurator.Value.Link(this);

            base.Initialize();

            // Clicking the header does nothing. Its enabled state is evaluated each time by asking
            // whether the CloseAutoFit command can execute.
            HeaderCommand = new AutoFitHeaderCommand(
                () => { },
                stepNumberResolver.Value,
                AutoFitStep.Aided,
                () => GetCommand("CloseAutoFit").CanExecute(null));

            // The graph title is computed once here and is not refreshed later in this class.
            UpdateGraphTypeData();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Wheel deltas are forwarded only while the manual panel is selected, and the delta is
            // passed unchanged: a wheel delta of 120 publishes a MouseWheelEvent with Delta 120.
            MouseWheelCommand = new RelayCommand<MouseWheelEventArgs>(
                eventArgs =>
                {
                    if (SelectedPanel.Name == "AidedManualView")
                    {
                        PublishEvent(new MouseWheelEvent {Delta = eventArgs.Delta});
                    }
                });

            // Wraps the catalog's OpenAutoFitSiiTable command. Its availability follows
            // SupportsSiiTable, read each time it is evaluated.
            ShowSiiTableCommand = new UICommand(GetCommand("OpenAutoFitSiiTable"), () => SupportsSiiTable)
                                             {
                                                 Id = "ShowSiiTable",
                                                 LabelKey = "String.Verifit.SiiTable.Label",
                                                 DescriptionKey = "String.Verifit.SiiTable.Description"
                                             };
        }

        protected override IList<PhoenixViewBase> LoadPanels()
        {
            return LoadPanelsByName(DesiredViews);
        }

        protected override void UpdatePanelsStatus()
        {
            // Until a panel is selected there is nothing to switch, and InputLevels keeps its
            // previous value.
            if (SelectedPanel == null)
            {
                return;
            }
            // Single requires exactly one panel other than the selected one and throws otherwise,
            // so this branch depends on LoadPanels producing two panels.
            if (IsActive)
            {
                ((IActiveAware) Panels.Single(panel => panel != SelectedPanel).ViewModel).IsActive = false;
                ((IActiveAware) Panels.Single(panel => panel == SelectedPanel).ViewModel).IsActive = true;

                LogAutoFitStepChanged();
            }
            else
            {
                ((IActiveAware) Panels.Single(panel => panel == SelectedPanel).ViewModel).IsActive = false;

                // On deactivation, every panel's WasActivated flag is cleared. Each panel view
                // model must implement IWasActiveAware, or the cast throws.
                Panels.ForEach(panel => ((IWasActiveAware) panel.ViewModel).WasActivated = false);
            }

            // The as-cast makes InputLevels null when the selected panel's view model is not an
            // AutoFitAidedStepViewModelBase.
            InputLevels = (SelectedPanel.ViewModel as AutoFitAidedStepViewModelBase)?.InputLevels;
            RaisePropertyChanged(nameof(CanShowFittingBandsResolution));
        }

        public bool IsActive
        {
            get => GetBackingValue<bool>();
            set
            {
                // The value is stored first, so the IsActive check below and the handlers of
                // IsActiveChanged read the new value.
                SetBackingValue(value);
                if (IsActive)
                {
                    // Only activation touches gain and mute: the target gain is updated for the
                    // current session and mute is switched off. Deactivation leaves the mute state
                    // as it is.
                    autoFitManager.Value.UpdateTargetGain(fittingSupport.Value.SessionId);
                    muteSupport.Value.SetMuteState(fittingSupport.Value.SessionId, false);
                }

                UpdatePanel();
                IsActiveChanged(this, EventArgs.Empty);
            }
        }

        public void OnStepEnter(string previousStepName)
        {
            // The preference input levels are converted to double for the graph selector; for
            // example, levels 50, 65 and 80 become 50.0, 65.0 and 80.0.
            IEnumerable<double> inputLevelsAsDouble = autoFitPreferenceManager.Value.GetInputLevels().Select(i => (double)i);
            autoFitPreferenceManager.Value.SetGraphSelectorInputLevels(inputLevelsAsDouble.ToArray());
        }

        public void OnStepExit(string targetStepName)
        {
            // A null target step name returns early and leaves both floating graphs open.
            if (targetStepName == null)
            {
                return;
            }
            AutoFitHelper.CloseFloatingGraph(LeftGraphName, commandCatalog.Value);
            AutoFitHelper.CloseFloatingGraph(RightGraphName, commandCatalog.Value);
        }
        
        public void ResolveProperties()
        {
            HeaderCommand.Refresh();
        }

        public void CapabilityStatusChanged(AutoFitCapabilityChangedEvent e)
        {
            // The capability change is forwarded only to panel view models that implement
            // IAutoFitCapabilityStatusChangedAware; the others are skipped.
            Panels.Select(panel => panel.ViewModel)
                  .OfType<IAutoFitCapabilityStatusChangedAware>()
                  .ForEach(p => p.CapabilityStatusChanged(e));
        }

        public bool IsClosing { get; set; }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // The same two graphs are closed here as on step exit, after the base cleanup has run.
            AutoFitHelper.CloseFloatingGraph(LeftGraphName, commandCatalog.Value);
            AutoFitHelper.CloseFloatingGraph(RightGraphName, commandCatalog.Value);
        }

        #region IAutoFitGraphPresenter

        public GraphName LeftGraphName
        {
            get => GetBackingValue<AutoFitGraphName>();
            set => SetBackingValue(value);
        }

        public GraphName RightGraphName
        {
            get => GetBackingValue<AutoFitGraphName>();
            set => SetBackingValue(value);
        }

        /// <summary>
        ///     Gets or sets the graph selector.
        /// </summary>
        /// <value>The graph selector.</value>
        public GraphSelectorName GraphSelectorName
        {
            get => GetBackingValue<GraphSelectorName>();
            set => SetBackingValue(value);
        }

        #endregion IAutoFitGraphPresenter

        #region IAutoFitAidedStepConfigurable

        public bool SupportsSiiTable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        #endregion IAutoFitAidedStepConfigurable

        public IViewModelConfigurator Configurator => configurator.Value;
        
        private void LogAutoFitStepChanged()
        {
            // SelectedPanel is cast to FrameworkElement to read its Name. A null panel or a null
            // name is not logged.
            var name = ((FrameworkElement)SelectedPanel)?.Name;
            if (name != null)
            {
                usageLogging.Value.LogAutoFitStepChanged(name);
            }
        }
        
        private void UpdateGraphTypeData()
        {
            // The REM procedure drives both the graph configuration id and whether the graph type
            // is shown.
            RemProcedure remProcedure = remProcedureProvider.Value.GetRemProcedure();
            var autoFitGraphConfigurationId = AutoFitGraphSelectorName.GetConfigurationId(remProcedure);

            var factory = new AutoFitGraphConfigurationFactory(
                graphSelectorManager,
                preferenceManager,
                autoFitGraphConfigurationId,
                AutoFitStep.Aided,
                remProcedure,
                isPrint: false);

            // The graph title key is read from the configuration that the factory creates, using a
            // null argument.
            var config = factory.Create(null);
            GraphType = config.GraphTitleKey;
            // The graph type is shown only when the REM procedure is RECD; for every other
            // procedure ShowGraphType is false.
            ShowGraphType = remProcedure == RemProcedure.RECD;
        }
    }
}
