using System.Collections.Generic;

using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Interface for upgrade executor.
    /// </summary>
    internal interface IUpgradeExecutor
    {
        /// <summary>
        /// Runs the available update upgrade.
        /// </summary>
        /// <param name="upgradeSession">The upgrade session.</param>
        /// <param name="detectId">The detect identifier.</param>
        /// <param name="sidesToUpdate">The sides to update.</param>
        void RunUpgrade(HiUpgradeSession upgradeSession, string detectId, IReadOnlyCollection<StrictSide> sidesToUpdate);
    }
}
