/*
 * Forwards every spoken-notification query and command to an inner implementation that is resolved
 * lazily on first use, and after each successful language, offset-level, notification-type or
 * demo-start call, records a usage event. Read calls and data setup pass straight through with no
 * logging. Events are built only when the usage logger reports it is initialized; otherwise they
 * are dropped. A second class lists the fully qualified names and versions of the
 * spoken-notification events for the usage logging service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngineInterface;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    /// <summary>
    /// Exported as a singleton under both interfaces with the instance name "Implementation". The
    /// inner service is imported under the different name "ImplementationForWrapping".
    /// </summary>
    [Galmeria.Phoenix.Composition.Export("Implementation", typeof(ISpokenNotificationManagerBase<string, Task>), typeof(ISpokenNotificationManager), IsSingleton = true)]
    public class SpokenNotificationManagerWrapper : ISpokenNotificationManager, ILoggable
    {
        /// <summary>
        /// Yields null when the optional logging import was not supplied, because the constructor
        /// then stores a null Lazy.
        /// </summary>
        public ILogging Logging => logging?.Value;

        private readonly Lazy<ApplicationService.UsageLoggingService.IApplicationUsageLogging> usageLogging;
        /// <summary>
        /// Every public member goes through service.Value, so the inner implementation is created
        /// by the first call, not at construction.
        /// </summary>
        private readonly Lazy<ISpokenNotificationManagerBase<string, Task>> service;
        private readonly Lazy<ILogging<SpokenNotificationManagerWrapper>> logging;

        /// <summary>
        /// Only stores the three Lazy handles. No dependency is resolved here, so constructing the
        /// wrapper stays cheap.
        /// </summary>
        [ImportingConstructor]
        public SpokenNotificationManagerWrapper(
        [Instance("ImplementationForWrapping")] Lazy<ISpokenNotificationManagerBase<string, Task>> service,
        Lazy<ApplicationService.UsageLoggingService.IApplicationUsageLogging> applicationUsageLogging,
        [Instance(IsOptional = true)] Lazy<ILogging<SpokenNotificationManagerWrapper>> logging = null)
        {
            this.service = service;
            usageLogging = applicationUsageLogging;
            this.logging = logging;
        }

        public IEnumerable<string> GetSupportedLanguages() => service.Value.GetSupportedLanguages();

        public string GetSelectedLanguage(string sessionId, StrictSide side)
            => service.Value.GetSelectedLanguage(sessionId, side);

        public async Task SetLanguage(string sessionId, StrictSide side, string selectedLanguage)
        {
            await service.Value.SetLanguage(sessionId, side, selectedLanguage);
            // Runs only after the awaited call completes. If the inner SetLanguage throws, the
            // exception propagates and no event is recorded. The side is logged as its ToString
            // text.
            LogLanguageChangeEvent(selectedLanguage, side.ToString());
        }

        public IEnumerable<string> GetSupportedOffsetLevels(StrictSide side) => service.Value.GetSupportedOffsetLevels(side);

        public async Task SetOffsetLevel(string sessionId, StrictSide side, string selectedLevel, bool isSideCouplingOn)
        {
            await service.Value.SetOffsetLevel(sessionId, side, selectedLevel, isSideCouplingOn);
            // isSideCouplingOn reaches the inner service, but the event records only the side that
            // was passed in, not any coupled side.
            LogOffsetLevelChangeEvent(selectedLevel, side.ToString());
        }

        public string GetSelectedOffsetLevel(string sessionId, StrictSide side)
            => service.Value.GetSelectedOffsetLevel(sessionId, side);

        public bool IsSpokenNotificationUtlAvailable(string sessionId, StrictSide side)
            => service.Value.IsSpokenNotificationUtlAvailable(sessionId, side);

        public bool IsSpokenNotificationUtlAvailable(string sessionId, StrictSide side, string notificationName)
            => service.Value.IsSpokenNotificationUtlAvailable(sessionId, side, notificationName);

        public bool IsSpokenNotificationAvailable(string sessionId, StrictSide side)
            => service.Value.IsSpokenNotificationAvailable(sessionId, side);

        /// <summary>
        /// Returns the inner task without awaiting it, so no usage event is raised for data setup.
        /// </summary>
        public Task SetupSpokenNotificationsData(string sessionId, StrictSide side)
            => service.Value.SetupSpokenNotificationsData(sessionId, side);

        public NotificationType GetNotificationType(string sessionId, StrictSide side)
            => service.Value.GetNotificationType(sessionId, side);

        public async Task SetNotificationType(string sessionId, StrictSide side, NotificationType notificationType, bool isSideCouplingOn)
        {
            await service.Value.SetNotificationType(sessionId, side, notificationType, isSideCouplingOn);
            LogSpokenNotificationTypeChangeEvent(notificationType.ToString(), side.ToString());
        }

        public async Task StartSpokenDemo(string sessionId, StrictSide side, string notificationName, CancellationToken cancellationToken)
        {
            await service.Value.StartSpokenDemo(sessionId, side, notificationName, cancellationToken);
            // If the token cancels and the inner call throws, this line is skipped and no demo
            // event is logged.
            LogSpokenNotificationStartDemoEvent(notificationName, side.ToString());
        }

        /// <summary>
        /// The event is wrapped in a factory so that it is constructed only after TrackEvent has
        /// confirmed the logger is initialized.
        /// </summary>
        private void LogSpokenNotificationStartDemoEvent(string notificationName, string side) => TrackEvent(
            () => new SpokenNotificationStartDemoEvent(notificationName, side));

        private void LogSpokenNotificationTypeChangeEvent(string notificationType, string side) => TrackEvent(
            () => new SpokenNotificationTypeChangeEvent(notificationType, side));

        private void LogOffsetLevelChangeEvent(string selectedOffsetLevel, string side) => TrackEvent(
            () => new SpokenNotificationOffsetLevelChangeEvent(selectedOffsetLevel, side));

        private void LogLanguageChangeEvent(string selectedLanguage, string side) => TrackEvent(
            () => new SpokenNotificationLanguageChangeEvent(selectedLanguage, side));

        private void TrackEvent(Func<ApplicationService.UsageLoggingService.UsageLoggingEventBase> eventFactory)
        {
            // The using block disposes the sensor on both the early return and the normal path, so
            // time spent in the check is measured too.
            using (this.Log().CreatePerformanceSensor("UsageLogging:SpokenNotificationChangesEvent"))
            {
                // An uninitialized logger means the event is discarded, not queued for later.
                if (!usageLogging.Value.IsInitialized)
                {
                    return;
                }

                usageLogging.Value.TrackEvent(eventFactory.Invoke());
            }
        }
    }

    [Galmeria.Phoenix.Composition.Export(typeof(Galmeria.Phoenix.ApplicationService.UsageLoggingService.IListKnownGodzillaEvents))]
    public class GodzillaEventListProvider : Galmeria.Phoenix.ApplicationService.UsageLoggingService.IListKnownGodzillaEvents
    {
        /// <summary>
        /// An iterator, so the sequence is rebuilt on each enumeration. Each name is the namespace
        /// plus the event class name, for example
        /// "Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager.SpokenNotificationLanguageChangeEvent",
        /// and each is paired with version 1.0.0.0. The list includes the two package-upload
        /// events, which the wrapper above never raises.
        /// </summary>
        public IEnumerable<(string, Version)> GetWhitelistedEvents()
        {
            yield return ($"Galmeria.Phoenix.BusinessLogic.{nameof(Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager)}.{nameof(SpokenNotificationLanguageChangeEvent)}", new Version(1, 0, 0, 0));
            yield return ($"Galmeria.Phoenix.BusinessLogic.{nameof(Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager)}.{nameof(SpokenNotificationOffsetLevelChangeEvent)}", new Version(1, 0, 0, 0));
            yield return ($"Galmeria.Phoenix.BusinessLogic.{nameof(Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager)}.{nameof(SpokenNotificationPackageUploadFailEvent)}", new Version(1, 0, 0, 0));
            yield return ($"Galmeria.Phoenix.BusinessLogic.{nameof(Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager)}.{nameof(SpokenNotificationPackageUploadSuccessEvent)}", new Version(1, 0, 0, 0));
            yield return ($"Galmeria.Phoenix.BusinessLogic.{nameof(Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager)}.{nameof(SpokenNotificationStartDemoEvent)}", new Version(1, 0, 0, 0));
            yield return ($"Galmeria.Phoenix.BusinessLogic.{nameof(Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager)}.{nameof(SpokenNotificationTypeChangeEvent)}", new Version(1, 0, 0, 0));
        }
    }
}
