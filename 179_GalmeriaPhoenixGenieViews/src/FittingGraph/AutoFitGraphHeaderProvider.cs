/*
 * Supplies the real-ear header used for auto-fit. It fills the two hooks of REMGraphHeaderProvider
 * with the selected auto-fit rationale label and an auto-fit format string. The front-end flag
 * given at construction chooses which set of localization keys that format comes from. It also
 * listens for auto-fit rationale changes, in addition to the base subscriptions, so the header
 * refreshes when that selection changes.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class AutoFitGraphHeaderProvider : REMGraphHeaderProvider
    {
        private readonly Lazy<IAutoFitManager> autoFitManager;
        /// <summary>
        /// Fixed at construction; it decides the key prefix for every header this instance formats.
        /// </summary>
        private readonly bool isGenieNewFrontEndEnabled;

        /// <summary>
        /// Prefixes localization keys so the new front end resolves its own strings, e.g.
        /// "String.ZENTATRA.AutoFit..." instead of "String.AutoFit...".
        /// </summary>
        private string ZentatraStringPrefix => isGenieNewFrontEndEnabled ? "ZENTATRA." : string.Empty;

        /// <summary>
        /// Has no importing attribute, so whoever creates it passes the front-end flag explicitly.
        /// </summary>
        public AutoFitGraphHeaderProvider(Lazy<IEventAggregator> eventAggregator, Lazy<BusinessLogic.ProgramManager.IProgramManager> programManager, Lazy<ISelectionSupport> selectionSupport, Lazy<IAutoFitManager> autoFitManager, bool isGenieNewFrontEndEnabled) : base(eventAggregator, programManager, selectionSupport)
        {
            this.autoFitManager = autoFitManager;
            this.isGenieNewFrontEndEnabled = isGenieNewFrontEndEnabled;
        }

        public override void Initialize()
        {
            base.Initialize();

            EventAggregator.Subscribe<AutoFitRationaleChangedEvent>(OnAutoFitRationaleChanged);
        }

        public override void Uninitialize()
        {
            base.Uninitialize();

            EventAggregator.Unsubscribe<AutoFitRationaleChangedEvent>(OnAutoFitRationaleChanged);
        }

        protected override string GetExternalRationaleLabel(string sessionId)
        {
            var autoFitRationale = autoFitManager.Value.GetSelectedRationale(sessionId);
            // A null rationale or an empty name gives null. The base class then drops to its
            // default single-rationale header instead of this class's two-rationale format.
            return string.IsNullOrEmpty(autoFitRationale?.Name) ? null : $"String.Common.Rationale.{autoFitRationale.Name}".GetString();
        }

        protected override string GetHeaderFormat()
        {
            // The localized result is used by the base as a composite format, with the program's
            // rationale as {0} and the auto-fit label as {1}.
            return $"String.{ZentatraStringPrefix}AutoFit.Format(FittingRationale.AutoFitRationale)".GetString();
        }

        private void OnAutoFitRationaleChanged(AutoFitRationaleChangedEvent e)
        {
            RaiseHeaderUpdateSuggestedEvent();
        }
    }
}
