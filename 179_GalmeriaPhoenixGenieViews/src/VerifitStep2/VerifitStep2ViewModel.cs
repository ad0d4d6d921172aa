/*
 * Drives the second Verifit step, a container for the automatic and manual measurement panels.
 * Activation turns subscription to audiogram and trimmer events on and off, passes the active flag
 * down to the selected panel, and logs each panel change. Entering the step sends configuration to
 * the Verifit through commands looked up by Id, using the forced variant when the measurement
 * result lacks the Avg65 target. While connected, an audiogram change for the current session also
 * forces a resend. Gain or MPO trimmer changes on the user program add the affected sides to the
 * state manager's sides-to-apply list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.FittingGraph;
using Galmeria.Phoenix.GenieViews.Verifit;

namespace Galmeria.Phoenix.GenieViews.VerifitStep2
{
    [Export(typeof(VerifitStep2ViewModel), IsSingleton = false)]
    public class VerifitStep2ViewModel : ViewCollectionViewModelBase, IActiveAware, IStepNavigationAware, IIsClosingAware, IRefreshable
    {
        /// <summary>
        /// Names of the panels this container loads in LoadPanels.
        /// </summary>
        private static readonly string[] DesiredViews = new string[]
        {
            "VerifitAutomaticView",
            "VerifitManualView"
        };

        /// <summary>
        /// Dependencies are resolved through .Value only when a handler or command first needs
        /// them.
        /// </summary>
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IVerifitStateManager> stateManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IVerifitSupport> verifitSupport;
        private readonly Lazy<IVerifitUsageLogging> usageLogging;
        private readonly Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IGraphSelectorManager> graphSelectorManager;

        /// <summary>
        /// Starts with an empty handler, so the IsActive setter can raise it without a null check.
        /// </summary>
        public event EventHandler IsActiveChanged = (a, b) => { };
        [ImportingConstructor]
        public VerifitStep2ViewModel(
            Lazy<IViewFactoryCatalog> viewFactoryCatalog,
            Lazy<IViewController> viewController,
            Lazy<IClfsManager> clfsManager,
            Lazy<IVerifitStateManager> stateManager,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IVerifitSupport> verifitSupport,
            Lazy<IVerifitUsageLogging> usageLogging,
            Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IGraphSelectorManager> graphSelectorManager)
            : base(viewFactoryCatalog, viewModelSupport)
        {
            this.viewController = viewController;
            this.clfsManager = clfsManager;
            this.stateManager = stateManager;
            this.fittingSupport = fittingSupport;
            this.verifitSupport = verifitSupport;
            this.usageLogging = usageLogging;
            this.autoFitPreferenceManager = autoFitPreferenceManager;
            this.preferenceManager = preferenceManager;
            this.graphSelectorManager = graphSelectorManager;
            // The header command does nothing when run; it carries the step label and graphic, and
            // its enablement follows CanEnterIntoStep2.
            HeaderCommand = new UICommand(() => { }, CanEnterIntoStep2) { LabelKey = "String.Verifit.Step2", GraphicKey = "Step2" };
        }

        private bool CanEnterIntoStep2()
        {
            // Entry into this step is blocked while the Verifit is measuring or connecting.
            return !verifitSupport.Value.IsMeasuringOrConnecting;
        }

        public bool CanShowFittingBandsResolution => autoFitPreferenceManager.Value.IsManualTabSelected();

        public GraphName LeftGraphName { get => GetBackingValue<GraphName>(); set => SetBackingValue(value); }
        public GraphName RightGraphName { get => GetBackingValue<GraphName>(); set => SetBackingValue(value); }
        public IUICommand HeaderCommand { get => GetBackingValue<IUICommand>(); set => SetBackingValue(value); }

        public UICollection<UICommand> InputLevels { get => GetBackingValue<UICollection<UICommand>>(); private set => SetBackingValue(value); }

        public IUICommand ShowSiiTableCommand { get; private set; }

        public string GraphType
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public override void Initialize()
        {
            base.Initialize();
            // UpdateGraphTypeData runs only here, so GraphType reflects the preferences as they
            // were at initialization.
            UpdateGraphTypeData();
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // Until this runs, ShowSiiTableCommand is null, which is why CanExecuteShowSiiTable
            // checks for null.
            ShowSiiTableCommand = new UICommand(ExecuteShowSiiTable, CanExecuteShowSiiTable) { Id = "ShowSiiTable", LabelKey = "String.Verifit.SiiTable.Label", DescriptionKey = "String.Verifit.SiiTable.Description" };
        }

        protected override void SubscribeToEvents()
        {
            // Subscriptions are made only while the step is active, so an inactive instance does
            // not receive audiogram or trimmer events.
            if (IsActive)
            {
                base.SubscribeToEvents();
                SubscribeToEvent<AudiogramChangedEvent>(OnAudiogramChanged);
                SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            // OnDeactivate runs after IsActive is already false, so a step that was activated
            // also runs this body and releases its handlers.
            if (IsActive || WasActivated)
            {
                base.UnsubscribeFromEvents();
                UnsubscribeFromEvent<AudiogramChangedEvent>(OnAudiogramChanged);
                UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            }
        }

        protected override IList<PhoenixViewBase> LoadPanels()
        {
            return LoadPanelsByName(DesiredViews);
        }

        protected override void UpdatePanelsStatus()
        {
            // Nothing is synced until a panel is selected, and InputLevels keeps its previous
            // value in that case.
            if (SelectedPanel == null)
            {
                return;
            }

            if (IsActive)
            {
                // Only the selected panel's view model becomes active; every panel view model must
                // implement IActiveAware, and Single requires SelectedPanel to be in Panels
                // exactly once.
                Panels.Where(panel => panel != SelectedPanel).ForEach(panel => ((IActiveAware)panel.ViewModel).IsActive = false);
                ((IActiveAware)Panels.Single(panel => panel == SelectedPanel).ViewModel).IsActive = true;
                LogVerifitStepChanged();
            }
            else
            {
                ((IActiveAware)Panels.Single(panel => panel == SelectedPanel).ViewModel).IsActive = false;
                // On deactivation every panel's WasActivated flag is cleared, which requires each
                // panel view model to implement IWasActiveAware.
                Panels.ForEach(panel => ((IWasActiveAware)panel.ViewModel).WasActivated = false);
            }

            // InputLevels becomes null when the selected panel's view model is not a
            // VerifitMeasurementStepViewModelBase.
            this.InputLevels = (SelectedPanel.ViewModel as VerifitMeasurementStepViewModelBase)?.InputLevels;

            // Whether the manual tab is selected can change with the selection, so bindings are
            // told to re-read this property.
            RaisePropertyChanged(nameof(CanShowFittingBandsResolution));
        }

        public override string HelpId
        {
            get
            {
                return "Help.59B_REMAutoFit_with_VerifitLINK_2Measure";
            }
        }

        public bool IsActive
        {
            get => GetBackingValue<bool>();
            set
            {
                // The value is stored first because OnActivate leads to SubscribeToEvents, which
                // reads IsActive.
                SetBackingValue(value);
                if (IsActive)
                {
                    OnActivate();
                }
                else if (WasActivated)
                {
                    // Setting false on a step that was never activated skips unsubscribing.
                    OnDeactivate();
                }

                // The panel update and the change event run after every assignment, even when the
                // value did not change.
                UpdatePanel();
                IsActiveChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// OnActivate sets this to true and nothing in this class clears it, so after one
        /// activation UnsubscribeFromEvents always passes its guard.
        /// </summary>
        public bool WasActivated { get; set; }

        private void OnDeactivate() => UnsubscribeFromEvents();

        private void OnActivate()
        {
            // Set before subscribing, so that a later false assignment knows to unsubscribe.
            WasActivated = true;
            SubscribeToEvents();
        }

        public void OnStepEnter(string previousStepName)
        {
            // If the session's measurement result already contains the Avg65 target, the normal
            // send command runs; otherwise the forced command runs.
            if (clfsManager.Value.GetMeasurementResult(fittingSupport.Value.SessionId).ContainsTarget("Avg65"))
            {
                ((ICommand)GetCommand("SendConfigurationToVerifit")).Execute(null);

            }
            else
            {
                ((ICommand)GetCommand("ForceSendConfigurationToVerifit")).Execute(null);

            }
        }

        public void OnStepExit(string targetStepName)
        {
            // A null target skips closing the floating ClfsGraph windows.
            if (targetStepName == null)
            {
                return;
            }

            verifitSupport.Value.CloseFloatingGraphs("ClfsGraph");
        }

        public bool IsClosing { get; set; }

        public void Refresh()
        {
            // Only TabPanelViewBase panels whose view model implements IRefreshable are refreshed;
            // afterwards the SII command re-evaluates its state.
            Panels.OfType<TabPanelViewBase>().ForEach(subPanel => (subPanel.ViewModel as IRefreshable)?.Refresh());
            ((IUIDataItem)ShowSiiTableCommand).Refresh();
        }

        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            // Trimmer changes are ignored while the view is closing.
            if (!IsClosing)
            {
                var l_sidesToApply = new List<StrictSide>();
                // Each path is split into its section, parameter, program slot and side parts. A
                // path qualifies only if it edits Gain, CollapsedGain, MPO or CollapsedMPO in the
                // Gain section on the User program slot.
                for (int i = 0; i < e.TrimmerPath.Length; i++)
                {
                    string trimmerPath = e.TrimmerPath[i];
                    string trimmerDisplayBehavior = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.TrimmerSectionName);
                    string changedParameterName = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.TrimmerParameterName);
                    string programSlotName = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.ProgramSlot);

                    if ("Gain" == trimmerDisplayBehavior &&
                        (changedParameterName == "Gain"
                            || changedParameterName == "CollapsedGain"
                            || changedParameterName == "MPO"
                            || changedParameterName == "CollapsedMPO")
                        && programSlotName == ProgramSlot.User.ToString())
                    {
                        string structSideString = TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.StrictSide);
                        StrictSide side;
                        // Side strings that fail to parse are skipped and repeated sides are
                        // collapsed, so two qualifying paths for Left yield one Left entry.
                        if (Enum.TryParse(structSideString, out side) && !l_sidesToApply.Contains(side))
                        {
                            l_sidesToApply.Add(side);
                        }
                    }
                }

                if (l_sidesToApply.Count > 0)
                {
                    // Starts from a copy of the current sides, so existing entries are kept and
                    // only new sides are appended.
                    var l_tempSidesToApply = stateManager.Value.State.SidesToApply.ToList();
                    foreach (StrictSide side in l_sidesToApply)
                    {
                        // A new side is added only when the CLFS manager reports that its gain can
                        // be discarded for the session id carried by the event.
                        if (!l_tempSidesToApply.Contains(side) && clfsManager.Value.CanDiscardGain(e.FittingSessionId, side))
                        {
                            l_tempSidesToApply.Add(side);
                        }
                    }
                    // The list is written back whenever at least one qualifying side was found,
                    // even if every such side was already present.
                    stateManager.Value.SetSidesToApply(l_tempSidesToApply);
                }
            }
        }

        private void ExecuteShowSiiTable()
        {
            viewController.Value.ActivateView("VerifitSiiTableView");
        }

        private bool CanExecuteShowSiiTable()
        {
            // Also false while measuring or connecting, the same rule the header command uses.
            return ShowSiiTableCommand != null && !verifitSupport.Value.IsMeasuringOrConnecting;
        }

        private void OnAudiogramChanged(AudiogramChangedEvent e)
        {
            // Events for other fitting sessions, or that arrive while disconnected, are ignored;
            // here Execute receives true, whereas step entry passes null.
            if (e.FittingSessionId == fittingSupport.Value.SessionId && verifitSupport.Value.IsConnected)
            {
                ((ICommand)GetCommand("ForceSendConfigurationToVerifit")).Execute(true);
            }
        }

        private void LogVerifitStepChanged()
        {
            // Nothing is logged when no panel is selected or the panel has no name.
            if (SelectedPanel?.Name != null)
            {
                usageLogging.Value.LogVerifitStepChanged(SelectedPanel.Name);
            }
        }

        private void UpdateGraphTypeData()
        {
            // The factory receives the lazy preference and graph-selector managers and a null
            // argument; only the title key of the resulting configuration is kept.
            var graphConfiguration = new ClfsConfigurationFactory(preferenceManager, graphSelectorManager).Create(null);
            GraphType = graphConfiguration.GraphTitleKey;
        }
    }
}
