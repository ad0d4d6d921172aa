/*
 * Relays firmware upgrade progress for one medium connection to the fitting engine. Every event
 * carries the fitting session ID and the device XML captured at construction. UpgradeStatusChanged
 * first checks that the reported session is this connection. A mismatch goes through UpgradeError,
 * which reports the upgrade as finished without success, just as Failed does. UpgradeStarted is
 * called by the manager, not by the HAL.
 */
using Phoenix.Serialize;
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;
// using Galmeria.Phoenix.BusinessLogic.Migration;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal class MediumUpgradeCallbacks : IMediumUpgradeCallbacks, ILoggable

    {
        private readonly string _fittingSessionId;
        private readonly string _mediumConnectionId;
        private readonly IFittingEngineEventBroker _fittingEngineEventBroker;
        /// <summary>
        /// Holds only the WrongSession message; any other key would throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<UpgradeErrorType, string> _errorMessages = new Dictionary<UpgradeErrorType, string>
        {
            { UpgradeErrorType.WrongSession, "Mismatch in session ID" },
        };

        public MediumUpgradeCallbacks(string fittingSessionId, string mediumConnectionId, IFittingEngineEventBroker fittingEngineEventBroker, ILogging logger, ProgrammingMediumDevice programmingMediumDevice)
        {
            _fittingSessionId = fittingSessionId;
            _mediumConnectionId = mediumConnectionId;
            _fittingEngineEventBroker = fittingEngineEventBroker;
            // The device is serialized once here and reused unchanged in every event.
            this._programmingMediumDeviceSerialized = programmingMediumDevice.ToXmlString();
            Logging = logger;
        }
        public ILogging Logging { get; private set; }
        /// <summary>
        /// The sessionId and errorId arguments are only logged. The failure is always reported for
        /// the stored fitting session.
        /// </summary>
        public void UpgradeError(string sessionId, string errorId, string message)
        {
            Logging?.Debug($"Got a firmware upgrade error= {errorId} in session: {sessionId}. Message= {message}");
            OnUpgradeError(_fittingSessionId, _programmingMediumDeviceSerialized);
        }
        /// <summary>
        /// This is the serialized form of the device passed to the constructor.
        /// </summary>
        private readonly string _programmingMediumDeviceSerialized;

        public void UpgradeStatusChanged(string mediumSessionId, UpgradeStatus status, int progress)
        {
            // Only callbacks for this upgrade's medium connection ID are accepted. For example, a
            // mismatched ID gives UpgradeError(fittingSessionId, mismatchedId, "Mismatch in
            // session ID"), which reports completion with success false.
            if (_mediumConnectionId != mediumSessionId)
            {
                UpgradeError(_fittingSessionId, mediumSessionId, _errorMessages[UpgradeErrorType.WrongSession]);
                return;
            }

            switch (status)
            {
                case UpgradeStatus.Progress:
                    OnUpgradeProgress(_fittingSessionId, _programmingMediumDeviceSerialized, progress);
                    break;
                case UpgradeStatus.Completed:
                    OnUpgradeCompleted(_fittingSessionId, _programmingMediumDeviceSerialized);
                    break;
                case UpgradeStatus.Failed:
                    OnUpgradeFailed(_fittingSessionId, _programmingMediumDeviceSerialized);
                    break;
                // An UpgradeStatus value outside Progress, Completed and Failed throws
                // ArgumentOutOfRangeException back into the caller.
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }

        }

        private void OnUpgradeCompleted(string sessionId, string mediumDevice)
        {
            _fittingEngineEventBroker?.UpgradeFirmwareCompleted(sessionId, mediumDevice, true);
        }

        private void OnUpgradeFailed(string sessionId, string mediumDevice)
        {
            _fittingEngineEventBroker?.UpgradeFirmwareCompleted(sessionId, mediumDevice, false);
        }

        private void OnUpgradeProgress(string sessionId, string mediumDevice, int progress)
        {
            _fittingEngineEventBroker.UpgradeFirmwareProgress(sessionId, mediumDevice, progress);
        }

        private void OnUpgradeStarted(string sessionId, string mediumDevice)
        {
            _fittingEngineEventBroker.UpgradeFirmwareStarted(sessionId, mediumDevice);
        }

        /// <summary>
        /// An error is reported the same way as Failed: UpgradeFirmwareCompleted with success
        /// false. No separate error event is raised.
        /// </summary>
        private void OnUpgradeError(string sessionId, string mediumDevice)
        {
            _fittingEngineEventBroker.UpgradeFirmwareCompleted(sessionId, mediumDevice, false);
        }
        public void UpgradeStarted()
        {
            OnUpgradeStarted(_fittingSessionId, _programmingMediumDeviceSerialized);
        }
    }
}
