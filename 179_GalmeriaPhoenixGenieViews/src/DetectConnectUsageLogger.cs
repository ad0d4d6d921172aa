/*
 * Forwards detect/connect screen events to the usage logger, tagging each one with the view name
 * supplied when the instance was created. The detected instruments are read from the detection
 * source at the moment of logging, and both collaborators are resolved lazily on first use. The
 * nested Factory delegate lets a caller create a separate logger for each view name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(IDetectConnectUsageLogger), IsSingleton = false)]
    public class DetectConnectUsageLogger : IDetectConnectUsageLogger
    {
        private readonly string viewName;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<IKnowDetectedInstruments> knowDetectedInstruments;
        /// <summary>
        /// Reads DetectedInstruments again on every access, so each log call reports the collection
        /// as it stands at that moment.
        /// </summary>
        private IReadOnlyNotifiableObservableCollection<Utils.InstrumentData> Instruments => this.knowDetectedInstruments.Value.DetectedInstruments;

        [ImportingConstructor]
        public DetectConnectUsageLogger(string viewName, Lazy<IUsageLogger> usageLogger, Lazy<IKnowDetectedInstruments> knowDetectedInstruments)
        {
            this.viewName = viewName;
            this.usageLogger = usageLogger;
            this.knowDetectedInstruments = knowDetectedInstruments;
        }

        public void LogDetectedInstrumentsDisplayed()
        {
            // Either side may have no selected instrument; the null-conditional then passes a null
            // instance id instead of throwing.
            string? instanceId0 = this.Instruments.GetSelectedInstrument(StrictSide.Left)?.InstanceGuid.ToString();
            string? instanceId1 = Instruments.GetSelectedInstrument(StrictSide.Right)?.InstanceGuid.ToString();
            this.usageLogger.Value.DetectedInstrumentsDisplayed(this.Instruments.Count, viewName, instanceId0, instanceId1);
        }

        public void LogButtonClicked(string button)
        {
            // Button clicks are logged with a null third argument.
            this.usageLogger.Value.ButtonClicked(button, viewName, null);
        }

        public void LogNotificationsDisplayed(IEnumerable<ConnectDetectStatus> statuses, StrictSide? side = null)
        {
            // An empty status sequence produces no logger call at all.
            if (statuses.Any())
            {
                // Every warning carries the same side, which is null when the caller did not give
                // one.
                var detectConnectWarnings = statuses.Select(x => new Galmeria.Phoenix.UsageLogging.DetectConnectWarning(x.StatusKey, side));
                this.usageLogger.Value.DetectConnectWarningsDisplayed(detectConnectWarnings, viewName);
            }
        }

        /// <summary>
        /// Factory for IDetectConnectUsageLogger.
        /// </summary>
        /// <param name="viewName">The ViewName for the DetectConnect Usage.</param>
        /// <returns>A new instance of an IDetectConnectUsageLogger based on the injected parameters.</returns>
        [ImportingFactory]
        public delegate IDetectConnectUsageLogger Factory(String viewName);
    }
}
