/*
 * Runs periodic package update checks on a System.Threading.Timer and reports installation results
 * as usage-logging events. Start creates the timer on its first call and reschedules it on later
 * calls. Stop keeps the timer but halts it, so Start can resume it. InstallPackagesAndLogResults
 * awaits an installer function. It tracks a query-failed event if the query reported an error, and
 * then one installation event for each relevant package result. Dispose releases the timer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using Syrora.MpConfig.Core;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.Phoenix.Application.Bootstrapper
{
    /// <summary>
    /// Class that will check for new packages during the sessionLifetime of the application
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    /// <seealso cref="Galmeria.Phoenix.ApplicationService.LoggingService.ILoggable" />
    [Export(typeof(PcsBackgroundChecker), IsSingleton = true)]
    public sealed partial class PcsBackgroundChecker : IDisposable, ILoggable
    {
        private readonly IReleasePackageUpdater releasePackageUpdater;
        private readonly IHiidPackageUpdater hiidpackageUpdater;
        /// <summary>
        /// Created lazily by the first Start call and reused after that; it remains null until
        /// then.
        /// </summary>
        private Timer pcsUpdateTimer;
        /// <summary>
        /// Optional; when it is null the installer still runs, but no events are tracked.
        /// </summary>
        private readonly IApplicationUsageLogging usageLogger;
        private readonly Lazy<ILogging<PcsBackgroundChecker>> logging;
        private readonly IPcsConfigurationProvider pcsConfigurationProvider;

        /// <inheritdoc />
        public ILogging Logging => logging?.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="PcsBackgroundChecker"/> class.
        /// </summary>
        /// <param name="pcsConfigurationProvider">The pcs configuration provider.</param>
        /// <param name="releasePackageUpdater">The release package updater.</param>
        /// <param name="hiidpackageUpdater">The hiidpackage updater.</param>
        /// <param name="logging">The logging.</param>
        /// <param name="usageLogger">The usage logger.</param>
        [ImportingConstructor]
        public PcsBackgroundChecker(
            IPcsConfigurationProvider pcsConfigurationProvider,
            IReleasePackageUpdater releasePackageUpdater,
            IHiidPackageUpdater hiidpackageUpdater,
            [Instance(IsOptional = true)]
            Lazy<ILogging<PcsBackgroundChecker>> logging = null,
            [Instance(IsOptional = true)]
            IApplicationUsageLogging usageLogger = null)
        {
            this.pcsConfigurationProvider = pcsConfigurationProvider;
            this.releasePackageUpdater = releasePackageUpdater;
            this.hiidpackageUpdater = hiidpackageUpdater;
            this.usageLogger = usageLogger;
            this.logging = logging;
        }

        /// <summary>
        /// Starts checking for Updates.
        /// </summary>
        /// <param name="updateInterval">The update interval.</param>
        /// <param name="delay">The delay.</param>
        public void Start(TimeSpan updateInterval, TimeSpan delay)
        {
            // An existing timer is rescheduled with Change instead of being replaced. Repeated
            // Start calls therefore never leave two timers firing.
            if (pcsUpdateTimer != null)
            {
                pcsUpdateTimer.Change(delay, updateInterval);
            }
            else
            {
                // Callbacks run on thread-pool threads after delay and then every updateInterval.
                // They can overlap if one check takes longer than the interval.
                pcsUpdateTimer = new Timer(_ =>
                {
                    CheckForUpdates();
                }, null, delay, updateInterval);
            }
        }

        /// <summary>
        /// Stops checking for updates.
        /// </summary>
        public void Stop()
        {
            // Infinite due time and period disable the timer without disposing it. Before the
            // first Start this does nothing.
            pcsUpdateTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public async Task InstallPackagesAndLogResults<T>(Func<Task<PackageUpdaterResult<PackageResult[],T>>> packageInstallationFunction) where T : PcsQueryInformation
        {
            // The installer runs first; everything after this line only logs what it reports.
            var packageResults = await packageInstallationFunction();
            
            var queryError = packageResults.AdditionalInformation.QueryErrorInformation;

            // A query error is tracked as its own event, and package results are still processed
            // afterwards.
            if (queryError != null)
            {
                var configurationQueryFailedEvent = new PcsConfigurationQueryFailedEvent()
                {
                    QueryInformation =
                        new UsageLoggingConfigurationQueryInformation(packageResults.AdditionalInformation),
                    QueryErrorInformation = new UsageLoggingErrorInformation(queryError)
                };
                usageLogger?.TrackEvent(configurationQueryFailedEvent);
            }
            
            
            // Results whose status is NotFound are skipped unless the package was installed
            // anyway. For example, from {installed, NotFound}, {not installed, NotFound} and {not
            // installed, another status}, the first and third are logged. This query is lazy and
            // is evaluated by the foreach below.
            var packageResultLoggingEvents = packageResults.Result
                .Where(x => x.PackageInstalled || x.Status != PackageAvailabilityStatus.NotFound)
                .Select(result => new PcsPackageInstallationEvent
                {
                    QueryInformation =
                        new UsageLoggingConfigurationQueryInformation(packageResults.AdditionalInformation),
                    Package = result.Package,
                    PackageErrorInformation = result.PackageErrorInformation != null
                        ? new UsageLoggingErrorInformation(result.PackageErrorInformation)
                        : null
                });

            foreach (var loggingEvent in packageResultLoggingEvents)
            {
                usageLogger?.TrackEvent(loggingEvent);
            }
        }
        public void Dispose()
        {
            // The field is not cleared, so the disposed timer is still referenced after this.
            pcsUpdateTimer?.Dispose();
        }
    }
}
