/*
 * Base for instrument-selection modules: Initialize registers a command that clears the default
 * family preference and subscribes to detected-instrument events, keeping the latest detection in
 * a field that subclasses read. Events are only handled after Initialize has run, because the
 * subscription happens there.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;

using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;

namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    public abstract class InstrumentSelectionModule<TViewModel> : Module
        where TViewModel : InstrumentSelectionViewModel
    {
        /// <summary>
        /// Wrapped in Lazy so each service is resolved only when the command or event handler first
        /// reads Value, not at construction.
        /// </summary>
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IViewController> viewController;
        /// <summary>
        /// Set on the main thread by the event handler; it is default when detection arrived while
        /// the demo manager view was active.
        /// </summary>
        protected Sideable<InstrumentKey> lastSelectedInstruments;

        protected InstrumentSelectionModule(
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IViewController> viewController,
            IModuleSupport moduleSupport) : base(moduleSupport)
        {
            this.preferenceManager = preferenceManager;
            this.viewController = viewController;
        }

        public override void Initialize()
        {
            // The can-execute check returns true, so the command is always enabled.
            RegisterCommand(new PhoenixCommand(ExecuteCleanupInstrumentStepCommand, (_) => true)
            {
                Id = "CleanupInstrumentStepCommand"
            });
            SubscribeToEvent<ApplyingDetectedInstrumentsEvent>(OnApplyingDetectedInstruments, EventThread.MainThread);
        }

        private void ExecuteCleanupInstrumentStepCommand(object obj)
        {
            preferenceManager.Value.SetPreference<FamilyKey>(InstrumentSelectionPreferencePaths.DefaultFamilyPath, default);
        }

        private void OnApplyingDetectedInstruments(ApplyingDetectedInstrumentsEvent e)
        {
            if (viewController.Value.IsInActiveViews("DemoManagerView"))
            {
                // Detections that arrive during the demo view are dropped rather than remembered.
                lastSelectedInstruments = default;
            }
            else
            {
                lastSelectedInstruments = e.DetectedInstruments;
            }
        }
    }
}
