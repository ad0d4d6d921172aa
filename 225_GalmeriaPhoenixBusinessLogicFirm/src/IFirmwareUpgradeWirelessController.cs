/*
 * Extends the general upgrade controller with price-point operations, so a wireless controller
 * also serves the base check and release-details calls.
 */
using System.Threading;

using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Interface for wireless upgrade controller
    /// </summary>
    internal interface IFirmwareUpgradeWirelessController : IFirmwareUpgradeController
    {
        /// <summary>
        /// Handles an array of price points for one instrument and side, and takes a second session
        /// id beside the upgrade session id; void and cancellable.
        /// </summary>
        void CheckAvailablePricePointsPackages(
            string hiUpgradeSessionId,
            string sessionIdToNotify,
            InstrumentInfo instrument,
            PricePointInfo[] pricePointsInfo,
            StrictSide side,
            bool allowDevelopmentPackages,
            CancellationToken cancellationToken);

        /// <summary>
        /// Works on a single price point rather than an array; it is also void and cancellable.
        /// </summary>
        void RetrieveUpdatePackageData(
            string upgradeSessionId,
            StrictSide side,
            PricePointDetails pricePoint,
            CancellationToken cancellationToken);
    }
}
