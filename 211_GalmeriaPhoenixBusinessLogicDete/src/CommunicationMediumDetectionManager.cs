/*
 * Coordinates medium detection, aborting it, quick-scan medium listing, firmware upgrades and
 * availability monitoring. The hardware work goes to an IMediumDetectionManager, and results go
 * out through IFittingEngineEventBroker. Detection state is an XML-serialized
 * MediumDetectionStatus kept in the session's CommunicationMediumDetectionData. Detect, Abort and
 * the MediumDetectionCallbacks that Detect creates all read and rewrite that state inside write
 * sessions, moving it between Idle, Detecting and Aborting. Quick scans and upgrades share one
 * medium connection ID per fitting session, which is found or created on demand.
 */
using Phoenix.Serialize;
using System;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;
// using Galmeria.Phoenix.BusinessLogic.Migration;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    /// <summary>
    /// Detect connect manager of the medium with given name
    /// </summary>
    [Export("Implementation", new[] { typeof(ICommunicationMediumDetectionManager) }, IsSingleton = true)]
    public class CommunicationMediumDetectionManager : ICommunicationMediumDetectionManager, ILoggable
    {
        /// <summary>
        ///     The hal medium detection manager
        /// </summary>
        private readonly IMediumDetectionManager _halMediumDetectionManager;

        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <value>
        /// The log.
        /// </value>
        public ILogging Logging { get; private set; }

        private readonly ISessionStorage _sessionStorage;
        private readonly IMediumConnectionStorage _mediumConnectionStorage;

        private readonly IFittingEngineEventBroker _eventBrokerCallback;
        private readonly IActionQueue _actionQueue;
        private readonly IQueryFeatureTogglesConfiguration _featureTogglesConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationMediumDetectionManager"/> class.
        /// </summary>
        /// <param name="halMediumDetectionManager">The hardware abstraction medium detection manager.</param>
        /// <param name="sessionStorage">The session storage.</param>
        /// <param name="mediumConnectionStorage">The medium connection storage.</param>
        /// <param name="eventBrokerCallback">The fitting engine event broker for callbacks</param>
        /// <param name="actionQueue">The action queue</param>
        /// <param name="featureTogglesConfiguration">Feature toggle configurations</param>
        /// <param name="logging">The logger for this component.</param>
        [ImportingConstructor]
        public CommunicationMediumDetectionManager(
            [Instance("ServiceWrapper")]
            IMediumDetectionManager halMediumDetectionManager,
            ISessionStorage sessionStorage,
            IMediumConnectionStorage mediumConnectionStorage,
            IFittingEngineEventBroker eventBrokerCallback,
            IActionQueue actionQueue,
            IQueryFeatureTogglesConfiguration featureTogglesConfiguration,
            [Instance(IsOptional = true)] ILogging<CommunicationMediumDetectionManager> logging = null)
        {
            _halMediumDetectionManager = halMediumDetectionManager;
            _sessionStorage = sessionStorage;
            _mediumConnectionStorage = mediumConnectionStorage;
            _eventBrokerCallback = eventBrokerCallback;
            _actionQueue = actionQueue;
            _featureTogglesConfiguration = featureTogglesConfiguration;
            Logging = logging;
        }

        /// <inheritdoc />
        public void Detect(string mediumDetectionSessionId, string fittingSessionId)
        {
            // The write session is held while the status is checked and reset, so the test and the
            // update are committed together.
            using (var session = _sessionStorage.GetSessionForWrite(mediumDetectionSessionId))
            {
                MediumDetectionStatus status;
                if (!string.IsNullOrEmpty(session.Session.CommunicationMediumDetectionData))
                {
                    status = session.Session.CommunicationMediumDetectionData.FromXmlString<MediumDetectionStatus>();
                    // A detection already marked Detecting is left running and no second scan is
                    // started for this session.
                    if (status.DetectionStatus == DetectionStatus.Detecting)
                    {
                        return;
                    }
                }

                // Any other state, or no stored state, is reset to Idle. The InProgress call
                // further down relies on this: MediumDetectionCallbacks.DetectStatusChanged
                // returns early when the stored data is empty, and would then neither switch to
                // Detecting nor raise the started event.
                status = new MediumDetectionStatus
                {
                    DetectionStatus = DetectionStatus.Idle
                };
                session.Session.CommunicationMediumDetectionData = status.ToXmlString(); 
                session.Commit();
            }

            // A new callback pair is built for each detection. The HAL gets the queuing wrapper,
            // which takes the action queue and hands calls on to detectionCallBack.
            var detectionCallBack = new MediumDetectionCallbacks(
                _eventBrokerCallback,
                _sessionStorage,
                this.Log().CreateLogging<MediumDetectionCallbacks>(),
                _featureTogglesConfiguration);

            var queuingDetectionCallback = new QueuingMediumDetectionCallbacks(
                _actionQueue,
                detectionCallBack,
                this.Log().CreateLogging<QueuingMediumDetectionCallbacks>());

            // This is invoked directly, before the hardware scan starts. It turns the Idle state
            // into Detecting and raises MediumDetectionStarted, so the state is already Detecting
            // when the first HAL callback can arrive.
            detectionCallBack.DetectStatusChanged(mediumDetectionSessionId, MediumDetectStatus.InProgress);

            // All values of MediumHelper.MediumNameMapper are passed as medium names to exclude
            // from the scan.
            var mediumNamesToExclude = MediumHelper.MediumNameMapper.Values.ToArray();
            _halMediumDetectionManager.DetectMediumsAsync(mediumDetectionSessionId, queuingDetectionCallback, DetectionScanMethod.Medium, mediumNamesToExclude);
        }

        /// <inheritdoc />
        public void Abort(string mediumDetectionSessionId)
        {
            // Abort uses the same session record as Detect, so the state written here is what
            // MediumDetected and DetectStatusChanged see later.
            using (var session = _sessionStorage.GetSessionForWrite(mediumDetectionSessionId))
            {
                MediumDetectionStatus status;
                if (!string.IsNullOrEmpty(session.Session.CommunicationMediumDetectionData))
                {
                    status = session.Session.CommunicationMediumDetectionData.FromXmlString<MediumDetectionStatus>();
                    // A repeated abort is ignored while an earlier one is still pending.
                    if (status.DetectionStatus == DetectionStatus.Aborting)
                    {
                        return;
                    }
                    else if (status.DetectionStatus == DetectionStatus.Idle)
                    {
                        //No active medium detection
                        OnMediumDetectionAborted(mediumDetectionSessionId);
                        return;
                    }
                }

                // Detecting, or no stored state at all, becomes Aborting. When the HAL later
                // reports Completed, DetectStatusChanged raises MediumDetectionAborted instead of
                // MediumDetectionCompleted and resets the state to Idle.
                status = new MediumDetectionStatus
                {
                    DetectionStatus = DetectionStatus.Aborting
                };
                session.Session.CommunicationMediumDetectionData = status.ToXmlString();
                session.Commit();
                 // The abort request is issued inside the write session, after the Aborting state
                 // has been committed.
                 _halMediumDetectionManager.AbortDetectionAsync(mediumDetectionSessionId);
            }
        }

        /// <inheritdoc />
        public void RequestAvailableMediums(string fittingSessionId, bool checkUpgrade)
        {
            // A fresh QuickScanImplementation is made for each request. The finally block disposes
            // it even if getting the connection ID or scanning throws.
            var quickscanMediumsImpl = new QuickScanImplementation(
                this.Log().CreateLogging<QuickScanImplementation>(),
                _halMediumDetectionManager,
                _featureTogglesConfiguration);
            try
            {
                var mediumConnectionId = GetOrCreateNewMediumConnectionId(fittingSessionId);
                var mediums = quickscanMediumsImpl.GetAvailableMediums(checkUpgrade, mediumConnectionId);

                if (_eventBrokerCallback != null)
                {
                    // Each medium is serialized to its own XML string. For example, three mediums
                    // become a three-element array, and an empty result is sent as an empty array.
                    var serializedMediums = new string[mediums.Length];
                    for (var i = 0; i < mediums.Length; i++)
                    {
                        serializedMediums[i] = mediums[i].ToXmlString();
                    }

                    _eventBrokerCallback?.RequestAvailableMediumsCompleted(fittingSessionId, serializedMediums);
                }
            }
            finally
            {
                quickscanMediumsImpl.Dispose();
            }
        }
        
        /// <inheritdoc />
        public void UpgradeFirmware( string fittingSessionId, ProgrammingMediumDevice programmingMediumDevice)
        {
            // Upgrades run under the same medium connection ID that quick scans use for this
            // fitting session.
            var mediumConnectionId = GetOrCreateNewMediumConnectionId(fittingSessionId);

            var upgradeCallBack = new MediumUpgradeCallbacks(
                fittingSessionId,
                mediumConnectionId,
                _eventBrokerCallback,
                this.Log().CreateLogging<MediumUpgradeCallbacks>(),
                programmingMediumDevice);

            var programmingMedium = programmingMediumDevice.ToProgrammingMedium();
            // The upgrade is asynchronous. The started notification below goes out once the
            // request has been handed to the HAL.
            _halMediumDetectionManager.UpgradeMediumAsync(mediumConnectionId, upgradeCallBack, programmingMedium);

            upgradeCallBack.UpgradeStarted();
        }

        /// <inheritdoc />
        public void StartMonitoringAvailableMediums(string fittingSessionId)
        {
            // Each monitoring start gets its own callback, bound to this fitting session.
            // Availability changes are reported under that ID.
            var callback = new MediumAvailabilityCallbacks(fittingSessionId, _eventBrokerCallback, _featureTogglesConfiguration, this.Log().CreateLogging<MediumAvailabilityCallbacks>());
            _halMediumDetectionManager.StartMonitoringAvailableMediums(fittingSessionId, callback);
        }
        /// <inheritdoc />
        public void StopMonitoringAvailableMediums(string fittingSessionId)
        {
            _halMediumDetectionManager.StopMonitoringAvailableMediums(fittingSessionId);
        }
        // Returns the connection already stored for the fitting session. Otherwise it stores a new
        // one under a fresh GUID, with empty left and right DeviceDataBackup entries and no
        // detected instruments. It throws InvalidOperationException if the storage refuses to
        // create the entry.
        private string GetOrCreateNewMediumConnectionId(string fittingSessionId)
        {
            if (_mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var mediumSession))
            {
                return mediumSession.MediumConnectionId;
            }

            var newMediumConnectionId = Guid.NewGuid().ToString();
            if (_mediumConnectionStorage.TryGetOrCreateMediumConnectionForWrite(newMediumConnectionId, out var mediumConnectionSessionTransaction))
            {
                // The using block disposes the transaction whether or not Commit succeeds.
                using (mediumConnectionSessionTransaction)
                {
                    mediumConnectionSessionTransaction.Session = new MediumConnectionSession
                    {
                        MediumConnectionId = newMediumConnectionId,
                        FittingSessionId = fittingSessionId,
                        DeviceDataToRevertTo = new Sideable<DeviceDataBackup>{Left = new DeviceDataBackup(), Right = new DeviceDataBackup()},
                        DetectedInstruments = []
                    };
                    mediumConnectionSessionTransaction.Commit();
                    return newMediumConnectionId;
                }
            }
            throw new InvalidOperationException($"Unable to {nameof(_mediumConnectionStorage.TryGetOrCreateMediumConnectionForWrite)} for newly generated ID '{newMediumConnectionId}'");
        }

        private void OnMediumDetectionAborted(string fittingSessionId)
        {
            _eventBrokerCallback?.MediumDetectionAborted(fittingSessionId);
        }
    }
}
