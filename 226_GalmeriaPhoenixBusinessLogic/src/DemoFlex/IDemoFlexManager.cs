/*
 * Service contract for the demo-flex features. It offers price point queries keyed either by
 * fitting session and side or by session and serial number, and one-way package checks and package
 * data retrieval that take a cancellation token. It also covers cache invalidation, listing,
 * setting and reading trial periods, demo-instrument checks and per-side demo counters. Query
 * operations return values directly, while the IsOneWay operations return void.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    [ServiceContract]
    public interface IDemoFlexManager
    {
        /// <summary>
        /// Gets available pricepoints in order of preferrance
        /// </summary>
        [OperationContract]
        [SkipQueue]
        PricePointDetails[] GetAvailablePricePoints(string fittingSessionId, StrictSide side);

        /// <summary>
        /// Same query, keyed by a session and serial number rather than a fitting session and side.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        PricePointDetails[] GetAvailablePricePoints(string sessionId, string serialNumber);

        /// <summary>
        /// Being one-way, this gives the caller no reply, so any outcome has to reach it another
        /// way; the token lets the work be cancelled.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void CheckAvailablePricePointsPackages(
            string upgradeSessionId,
            string fittingSessionIdToNotify,
            StrictSide side,
            UpdateMode preferredUpdateMode,
            bool allowDevelopmentPackages,
            CancellationToken cancellationToken);

        /// <summary>
        /// Serial-number variant of the check; unlike the first overload it takes no fitting
        /// session to notify.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void CheckAvailablePricePointsPackages(
            string upgradeSessionId,
            StrictSide side,
            string serialNumber,
            UpdateMode preferredUpdateMode,
            bool allowDevelopmentPackages,
            CancellationToken cancellationToken);

        /// <summary>
        /// Takes one PricePointDetails, the element type GetAvailablePricePoints returns, so an
        /// entry from that array can be passed here.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RetrieveUpdatePackageData(
            string upgradeSessionId,
            StrictSide side,
            string serialNumber,
            UpdateMode preferredUpdateMode,
            PricePointDetails pricePoint,
            CancellationToken cancellationToken);

        [OperationContract(IsOneWay = true)]
        void InvalidatePricePointPackageCache(
            string hiUpgradeSessionId,
            string fittingSessionId,
            StrictSide side);

        [OperationContract]
        [SkipQueue]
        IEnumerable<TrialPeriod> GetAvailableTrialPeriods();

        /// <summary>
        /// Being one-way, the call returns once the message is sent, without waiting for the period
        /// to be stored.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetTrialPeriod(string fittingSessionId, StrictSide side, TrialPeriod period);

        [OperationContract]
        [SkipQueue]
        TrialPeriod? GetTrialPeriod(string fittingSessionId, StrictSide side);

        /// <summary>
        /// This query and the FromHi variant both return int?, so callers must handle null as well
        /// as a count.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        int? GetRemainingTrialPeriod(string fittingSessionId, StrictSide side);

        [OperationContract]
        [SkipQueue]
        int? GetRemainingTrialPeriodFromHi(string fittingSessionId, StrictSide side);

        [OperationContract]
        [SkipQueue]
        bool IsDemoFlexInstrument(string sessionId, string serialNumber);

        [OperationContract]
        [SkipQueue]
        bool IsDemoFlexInstrument(string fittingSessionId, StrictSide side);

        /// <summary>
        /// Takes no side and returns one Sideable value for the whole fitting session.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        Sideable<int?> GetDemoCounters(string fittingSessionId);
    }
}
