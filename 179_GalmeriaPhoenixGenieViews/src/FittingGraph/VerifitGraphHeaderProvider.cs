/*
 * Supplies the real-ear header for Verifit measurements. The external rationale comes from the
 * "Clfs"/"Rationale" preference instead of a session-based manager. It refreshes when that
 * preference changes, besides the base subscriptions.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;

using IProgramManager = Galmeria.Phoenix.BusinessLogic.ProgramManager.IProgramManager;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class VerifitGraphHeaderProvider : REMGraphHeaderProvider
    {
        private readonly Lazy<IPreferenceManager> preferenceManager;
        /// <summary>
        /// Identifies the preference holding the Verifit rationale. It is used both for reading the
        /// value and for filtering change events.
        /// </summary>
        private readonly PreferencePath externalRationalePath = new PreferencePath()
        {
            Category = "Clfs",
            Element = "Rationale"
        };

        public VerifitGraphHeaderProvider(Lazy<IEventAggregator> eventAggregator, 
            Lazy<IProgramManager> programManager, 
            Lazy<ISelectionSupport> selectionSupport, 
            Lazy<IPreferenceManager> preferenceManager) : base(eventAggregator, programManager, selectionSupport)
        {
            this.preferenceManager = preferenceManager;
        }

        public override void Initialize()
        {
            base.Initialize();

            EventAggregator.Subscribe<PreferenceChangedEvent>(OnPreferenceChanged);
        }

        public override void Uninitialize()
        {
            base.Uninitialize();

            EventAggregator.Unsubscribe<PreferenceChangedEvent>(OnPreferenceChanged);
        }

        protected override string GetExternalRationaleLabel(string sessionId)
        {
            // If the preference or its localized name is missing, the result is null and the base
            // shows its default header.
            var verifitRationaleLocalizedName = preferenceManager.Value.GetPreference<Rationale>(externalRationalePath)?.LocalizedName;
            return verifitRationaleLocalizedName;
        }

        protected override string GetHeaderFormat()
        {
            return "String.Verifit.Format(FittingRationale.VerifitRationale)".GetString();
        }

        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            // Other preference changes are ignored, so unrelated settings do not cause header
            // refreshes.
            if (e.Path.Equals(externalRationalePath))
                RaiseHeaderUpdateSuggestedEvent();
        }
    }
}
