/*
 * Holds one consent's in-memory status with two running measures: time since the value became
 * known, and time since the last refresh attempt. With no refresh measure, the refresh age falls
 * back to the known-value age. For example, a value known 10 minutes ago with no attempt reports
 * 10 minutes for both.
 */
using Syrora.OneApp.Lib.User.Consent.Cache.TimeMeasure;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Cache
{
    internal sealed class ConsentCachedVolatileData : IConsentCachedData
    {
        private readonly ITimeMeasureFactory _timeMeasureFactory;
        private readonly ITimeMeasure _lastKnown;
        private ITimeMeasure _lastRefreshTry;

        public ConsentCachedVolatileData(ConsentStatus consentStatus, ITimeMeasureFactory timesMeasureFactory,
            ITimeMeasure lastKnown, ITimeMeasure lastRefreshTry = null)
        {
            _timeMeasureFactory = timesMeasureFactory;
            _lastKnown = lastKnown;
            _lastRefreshTry = lastRefreshTry;
            LastKnownValue = consentStatus;
        }

        public ConsentStatus LastKnownValue { get; private set; }

        public TimeSpan TimeFromKnownValue => _lastKnown.Elapsed;
        public TimeSpan TimeFromLastRefreshAttempt => _lastRefreshTry?.Elapsed ?? TimeFromKnownValue;

        public void UpdateKnownValue(ConsentStatus knownValue)
        {
            LastKnownValue = knownValue;
            _lastKnown.Restart();
            // Clearing the refresh measure makes refresh age follow known age again.
            _lastRefreshTry = null;
        }

        public void RestartTimeFromLastRefreshAttempt()
        {
            // Created lazily on the first restart.
            _lastRefreshTry ??= _timeMeasureFactory.StartNew();
            _lastRefreshTry.Restart();
        }
    }
}
