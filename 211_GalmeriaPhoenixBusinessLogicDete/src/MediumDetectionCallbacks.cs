/*
 * Receives medium detection callbacks for one detection session and turns them into fitting engine
 * events. The stored MediumDetectionStatus is consulted so that each outcome matches the current
 * state. DetectStatusChanged moves the state to Detecting on InProgress and back to Idle on
 * Completed. It reports Completed as aborted when Abort has set Aborting. MediumDetected drops
 * results while aborting and filters out mediums that are unrecognized or hidden by the feature
 * toggle. Error IDs are mapped to MediumDetectionErrorCode values.
 */
using Phoenix.Serialize;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;
// using Galmeria.Phoenix.BusinessLogic.Migration;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    internal class MediumDetectionCallbacks : IMediumDetectionCallbacks, ILoggable
    {
        private readonly IFittingEngineEventBroker _fittingEngineEventBroker;
        public ILogging Logging { get; private set; }
        /// <summary>
        /// This key must be present in MediumErrorCodeMapping, because DetectError falls back to it
        /// for unknown IDs.
        /// </summary>
        private readonly string _defaultError = "MediumUndefinedError";
        /// <summary>
        /// Keys are the error ID strings as received from the HAL, and lookups are case-sensitive.
        /// </summary>
        private static readonly Dictionary<string, MediumDetectionErrorCode> MediumErrorCodeMapping = new Dictionary< string, MediumDetectionErrorCode >
        {
            {"MediumUndefinedError", MediumDetectionErrorCode.MediumUndefinedError },
            {"MediumOutdatedDriver", MediumDetectionErrorCode.MediumOutdatedDriver },
            {"MediumDetectionError", MediumDetectionErrorCode.MediumDetectionError },
            {"MediumNotAccessible", MediumDetectionErrorCode.MediumNotAccessible },
            {"AlretraMediumBondingError", MediumDetectionErrorCode.AlretraMediumBondingError },
        };
        private readonly ISessionStorage _sessionStorage;
        private readonly IQueryFeatureTogglesConfiguration _featureTogglesConfiguration;

        public MediumDetectionCallbacks(IFittingEngineEventBroker fittingEngineEventBroker, ISessionStorage sessionStorage, ILoggerFactory loggerFactory, IQueryFeatureTogglesConfiguration featureTogglesConfiguration)
        {
            _fittingEngineEventBroker = fittingEngineEventBroker;
            Logging = loggerFactory?.CreateLogger<MediumDetectionCallbacks>();
            _sessionStorage = sessionStorage;
            _featureTogglesConfiguration = featureTogglesConfiguration;
        }

        public void DetectError(string mediumDetectionSessionId, string errorId, string message)
        {
            Logging?.Debug($"Got an error= {errorId} message= {message}");
            // An unknown ID is replaced by the default. For example, "UsbFailure" is not a key, so
            // it becomes "MediumUndefinedError" and maps to
            // MediumDetectionErrorCode.MediumUndefinedError. A null errorId makes ContainsKey
            // throw ArgumentNullException.
            if (!MediumErrorCodeMapping.ContainsKey(errorId))
            {
                errorId = _defaultError;
            }

            var mediumDetectionErrorInfo = new MediumDetectionErrorInfo
            {
                ErrorCode = MediumErrorCodeMapping[errorId],
                ErrorMessage = message
            };

            OnMediumDetectionError(mediumDetectionSessionId, mediumDetectionErrorInfo);
        }
        public void DetectStatusChanged(string mediumDetectionSessionId, MediumDetectStatus status)
        {
            // The status is read, changed and committed within one write session, so it cannot
            // interleave with Detect or Abort.
            using (var session = _sessionStorage.GetSessionForWrite(mediumDetectionSessionId))
            {
                MediumDetectionStatus detectionStatus = null;
                if (!string.IsNullOrEmpty(session.Session.CommunicationMediumDetectionData))
                {
                    detectionStatus = session.Session.CommunicationMediumDetectionData.FromXmlString<MediumDetectionStatus>();
                }
                // Without stored state the call does nothing: no event is raised and nothing is
                // committed.
                if (detectionStatus == null)
                {
                    return;
                }
                switch (status)
                {
                    // This is reached from Detect itself, after Detect has written Idle.
                    case MediumDetectStatus.InProgress:
                        Logging?.Debug("Medium detection started");
                        OnMediumDetectionStarted(mediumDetectionSessionId);
                        detectionStatus.DetectionStatus = DetectionStatus.Detecting;
                        break;
                    case MediumDetectStatus.Completed:
                        // Aborting takes priority here, so an abort pending when the scan finishes
                        // is reported as aborted and not as completed.
                        if (detectionStatus.DetectionStatus == DetectionStatus.Aborting)
                        {
                            Logging?.Debug("Medium detection aborted");
                            OnMediumDetectionAborted(mediumDetectionSessionId);
                        }
                        else
                        {
                            Logging?.Debug("Medium detection completed");
                            //When aborting only detection stopped is sent
                            OnMediumDetectionCompleted(mediumDetectionSessionId);
                        }
                        // Both outcomes return the state to Idle, which lets Detect start again
                        // and lets Abort report immediately.
                        detectionStatus.DetectionStatus = DetectionStatus.Idle;
                        break;
                }

                // Any status other than InProgress or Completed raises no event and leaves the
                // value unchanged, but it is still written back and committed.
                session.Session.CommunicationMediumDetectionData = detectionStatus.ToXmlString();
                session.Commit();
            }
        }
        public void MediumDetected(string mediumDetectionSessionId, ProgrammingMedium programmingMedium)
        {
            // A read session is enough here, because this method only checks the state and never
            // changes it.
            var session = _sessionStorage.GetSessionForRead(mediumDetectionSessionId);
            if (!string.IsNullOrEmpty(session.CommunicationMediumDetectionData))
            {
                MediumDetectionStatus detectionStatus;
                detectionStatus = session.CommunicationMediumDetectionData.FromXmlString<MediumDetectionStatus>();
                // Mediums found after an abort was requested are dropped without logging.
                if (detectionStatus.DetectionStatus == DetectionStatus.Aborting)
                {
                    return;
                }
            }
            else
            {
                // A medium arriving with no stored state cannot belong to a detection started by
                // Detect, so it is logged as an error and ignored.
                Logging?.Error("Unexpected medium detection for mediumDetectionSessionId={0}", mediumDetectionSessionId);
                return;
            }
            programmingMedium.LogMedium("medium detected", Logging);

            var programmingMediumDevice = programmingMedium.ToProgrammingMediumDevice();

            if (programmingMediumDevice == null)
            {
                Logging?.Warn($"Medium not identified= {programmingMedium.MediumType}");
                return;
            }

            // This is the same ALRETRA filter that MediumAvailabilityCallbacks applies, so
            // detection and monitoring hide the same mediums.
            if (!_featureTogglesConfiguration.IsEnabled(FeatureName.AlretraBondingSupported) &&
                programmingMediumDevice?.CommunicationMediumDescription.Medium == CommunicationMedium.ALRETRA)
            {
                //The OTA adapter is not supported, hence not returned to phoenix
                return;
            }

            OnMediumDetected(mediumDetectionSessionId, programmingMediumDevice);
        }
        private void OnMediumDetectionStarted(string mediumDetectionSessionId)
        {
            _fittingEngineEventBroker?.MediumDetectionStarted(mediumDetectionSessionId);
        }
        private void OnMediumDetectionAborted(string mediumDetectionSessionId)
        {
            _fittingEngineEventBroker?.MediumDetectionAborted(mediumDetectionSessionId);
        }
        private void OnMediumDetectionCompleted(string mediumDetectionSessionId)
        {
            _fittingEngineEventBroker?.MediumDetectionCompleted(mediumDetectionSessionId);
        }
        private void OnMediumDetected(string mediumDetectionSessionId, ProgrammingMediumDevice programmingMediumDevice)
        {
            _fittingEngineEventBroker?.MediumDetected(mediumDetectionSessionId, programmingMediumDevice.ToXmlString());
        }
        private void OnMediumDetectionError(string mediumDetectionSessionId, MediumDetectionErrorInfo mediumDetectionErrorInfo)
        {
            _fittingEngineEventBroker?.MediumDetectionError(mediumDetectionSessionId, mediumDetectionErrorInfo.ToXmlString());
        }

    }
}
