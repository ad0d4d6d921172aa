/*
 * Firmware update contract: a one-way check per fitting session side, release package details,
 * cache invalidation and a duration estimate.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager {
    [ServiceContract]
    public interface IFirmwareUpgradeManager {
        [OperationContract(IsOneWay = true)]
        void CheckForHIFirmwareUpgrade(string hiUpgradeSessionId, string fittingSessionId, StrictSide side, string locale, UpdateMode preferredUpdateMode, bool allowDevelopmentPackages, CancellationToken cancellationToken);
        /// <summary>
        /// Takes fittingSessionId before hiUpgradeSessionId, the reverse order of the other two
        /// operations.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        ReleasePackageDetails GetReleasePackageDetails(string fittingSessionId, string hiUpgradeSessionId, StrictSide side, string locale, UpdateMode preferredUpdateMode);
        [OperationContract(IsOneWay = true)]
        void InvalidateUpdatePackageCache(string hiUpgradeSessionId, string fittingSessionId, StrictSide side);
        /// <summary>
        /// Needs no session: the estimate takes only medium, generation, style, wireless support
        /// and binaural flag.
        /// </summary>
        [OperationContract]
        [SkipQueue]
        TimeSpan GetEstimatedFirmwareUpdateDuration(UpgradeCommunicationMedium medium, Version generation, string style, bool supportsWirelessUpgrade, bool binaural);
    }
}
