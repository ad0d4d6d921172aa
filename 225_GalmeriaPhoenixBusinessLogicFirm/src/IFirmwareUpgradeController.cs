/*
 * Declares the check for an available HI firmware upgrade and the lookup of release package
 * details, both scoped to a fitting session, an HI upgrade session and one side.
 */
using System.Threading;

using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Controller that knows how to react while retrieving packages and executing upgrades.
    /// </summary>
    internal interface IFirmwareUpgradeController
    {
        /// <summary>
        /// Void and cancellable, so the outcome of the check is not returned from this call.
        /// </summary>
        void CheckForHIFirmwareUpgrade(string hiUpgradeSessionId, string fittingSessionId, StrictSide side, string locale, bool allowDevelopmentPackages, CancellationToken cancellationToken);

        /// <summary>
        /// Returns its result directly and takes no cancellation token.
        /// </summary>
        ReleasePackageDetails GetReleasePackageDetails(string fittingSessionId, string hiUpgradeSessionId, StrictSide side, string locale);
    }
}
