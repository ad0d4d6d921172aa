/*
 * Generic service contract for a firmware upgrade session: detect over a medium, start the session
 * for connected or detected instruments, upgrade the chosen sides, then close. It also offers
 * calls to retry registration and to push a demo-flex package. T1 types the session id and TRet
 * the result of the first four operations; the rest take a string id and return void.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade {
    [ServiceContract]
    public interface IHiFirmwareUpgradeManagerBase<T1, TRet> : IRemappableService 
    {
        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        TRet DetectInUpgradeSession(T1 upgradeSessionId, string detectId, UpgradeCommunicationMedium medium, string applicationVersion);

        /// <summary>
        /// Connected variant: takes simulated sides and a connection-lost flag, but no serials and
        /// no cancellation token.
        /// </summary>
        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        [SynchroniseQueue]
        TRet StartUpgradeSessionForConnected(
            string fittingSessionId, 
            T1 upgradeSessionId, 
            string detectId, 
            UpgradeScope scope, 
            bool isMediumHighSpeed, 
            UpdateMode preferredUpdateMode, 
            bool shouldHandleConnectionLost, 
            bool allowDevelopmentPackages, 
            StrictSide[] simulatedSides);

        /// <summary>
        /// Detected variant: takes serial numbers per side and a cancellation token instead.
        /// </summary>
        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        [SynchroniseQueue]
        TRet StartUpgradeSessionForDetected(
            string fittingSessionId,
            T1 upgradeSessionId,
            string detectId,
            UpgradeScope scope,
            bool isMediumHighSpeed,
            UpdateMode preferredUpdateMode,
            Sideable<string> serials,
            bool allowDevelopmentPackages,
            System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// The decision maker lets the implementation ask the caller, asynchronously, whether to go
        /// on after a bonding-list backup fails.
        /// </summary>
        [OperationContract(IsOneWay = true, AsyncPattern = true)]
        TRet Upgrade(T1 upgradeSessionId, string detectId, IReadOnlyCollection<StrictSide> sidesToUpdate, UpgradeFlowDecisionMaker upgradeFlowDecisionMaker);

        [OperationContract(IsOneWay = true)]
        [SynchroniseQueue]
        void CloseUpgradeSession(string upgradeSessionId, string fittingSessionId, string detectId);

        [OperationContract(IsOneWay = true)]
        void RetryRegisterUpgrade(string queueContext, string upgradeSessionId);

        [OperationContract(IsOneWay = true)]
        void PushDemoFlexPackageToSession(string upgradeSessionId, string internalInstrumentModel);
    }
}
