/*
 * Carries out probe guide operations for a session by fetching the session from storage, calling
 * its API wrapper and reporting outcomes through the device callback. Every public method logs its
 * call and runs inside a performance sensor named after the method. The fetched session is a copy
 * from storage, and these methods only read it. The class is registered under the instance name
 * ProbeGuideImplementation, which ProbeGuideWrapper imports and forwards to.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using System;
    using ApplicationService.LoggingService;
    using Phoenix.Composition;

    [Export("ProbeGuideImplementation", typeof(IProbeGuide), IsSingleton = true)]
    public class ProbeGuideImplementation : IProbeGuide, ILoggable
    {
        private const string PerformanceSensorName = nameof(ClfsDeviceManager);

        /// <summary>
        /// Optional and lazy. Logging returns null when no logger was injected, and the value is
        /// created on first use.
        /// </summary>
        private readonly Lazy<ILogging<ProbeGuideImplementation>> logging;
        private readonly IRemSessionStorage<ClfsSession> sessionStorage;
        private readonly IDeviceCallback deviceCallback;

        public ILogging Logging => this.logging?.Value;

        [ImportingConstructor]
        internal ProbeGuideImplementation(
            IRemSessionStorage<ClfsSession> sessionStorage,
            IDeviceCallback deviceCallback,
            [Instance(IsOptional = true)] Lazy<ILogging<ProbeGuideImplementation>> logging = null)
        {
            this.logging = logging;
            this.sessionStorage = sessionStorage;
            this.deviceCallback = deviceCallback;
        }

        public bool IsProbeGuideAvailable(string clfsSessionId)
        {
            this.Log().Info(FormattableString.Invariant($"{nameof(this.IsProbeGuideAvailable)} with clfs session id: {clfsSessionId}"));

            // The sensor is disposed when the using block exits, so its span covers both the
            // storage lookup and the API call.
            using (this.Sensor(nameof(this.IsProbeGuideAvailable)))
            {
                var result = this.sessionStorage.GetSession(clfsSessionId).ApiWrapper.IsProbeGuideAvailable();
                this.Log().Info(FormattableString.Invariant($"{nameof(this.IsProbeGuideAvailable)}, is available: {result}"));
                return result;
            }
        }

        public void OpenProbeGuide(string clfsSessionId, StrictSide side)
        {
            this.Log().Info(FormattableString.Invariant($"{nameof(this.OpenProbeGuide)} with clfs session id: {clfsSessionId}"));

            using (this.Sensor(nameof(this.OpenProbeGuide)))
            {
                // ProbeGuideOpened is raised only when the API wrapper reports success; on false
                // nothing is reported.
                if (this.sessionStorage.GetSession(clfsSessionId).ApiWrapper.OpenProbeGuide(side))
                {
                    this.deviceCallback.ProbeGuideOpened(clfsSessionId);
                }
            }
        }

        public void CloseProbeGuide(string clfsSessionId)
        {
            this.Log().Info(FormattableString.Invariant($"{nameof(this.CloseProbeGuide)} with clfs session id: {clfsSessionId}"));

            using (this.Sensor(nameof(this.CloseProbeGuide)))
            {
                // Try to close ProbeGuide even if the clfs session is gone.
                if (this.sessionStorage.GetSession(clfsSessionId)?.ApiWrapper.CloseProbeGuide() ?? true)
                {
                    // Reached when the API wrapper returns true, or when no session was found,
                    // since the missing case falls back to true.
                    this.deviceCallback.ProbeGuideClosed(clfsSessionId);
                }
            }
        }

        public void StartProbeGuideMeasurement(string clfsSessionId, StrictSide side)
        {
            this.Log().Info(FormattableString.Invariant($"{nameof(this.StartProbeGuideMeasurement)} with clfs session id: {clfsSessionId}"));

            using (this.Sensor(nameof(this.StartProbeGuideMeasurement)))
            {
                var session = this.sessionStorage.GetSession(clfsSessionId);
                // A missing session ends the call without any callback.
                if (session == null)
                {
                    return;
                }

                if (session.ApiWrapper.StartProbeGuideMeasurement(side))
                {
                    // Only the started side is set to true, and the other keeps its default.
                    // Starting Left, for example, reports Left as true and leaves Right untouched.
                    var results = new Sideable<bool>();
                    results.Assign(side, true);
                    this.deviceCallback.ProbeGuideMeasurementStatusChanged(clfsSessionId, results);
                }
            }
        }

        public void StopProbeGuideMeasurement(string clfsSessionId)
        {
            this.Log().Info(FormattableString.Invariant($"{nameof(this.StopProbeGuideMeasurement)} with clfs session id: {clfsSessionId}"));

            using (this.Sensor(nameof(this.StopProbeGuideMeasurement)))
            {
                // Two status notifications bracket the stop: true before the API call and false
                // after it, so listeners can show the stop as in progress.
                this.deviceCallback.StopProbeGuideMeasurementStatusChanged(clfsSessionId, true);

                if (this.sessionStorage.GetSession(clfsSessionId).ApiWrapper.StopProbeGuideMeasurement())
                {
                    // On success both sides are reported as no longer measuring.
                    var results = new Sideable<bool> { Left = false, Right = false };
                    this.deviceCallback.ProbeGuideMeasurementStatusChanged(clfsSessionId, results);
                }

                this.deviceCallback.StopProbeGuideMeasurementStatusChanged(clfsSessionId, false);
            }
        }

        private IDisposable Sensor(string name)
        {
            // All sensors share the category name ClfsDeviceManager, taken from the namespace, and
            // differ only by the method name passed in.
            return this.Log().CreatePerformanceSensor(PerformanceSensorName, name);
        }
    }
}
