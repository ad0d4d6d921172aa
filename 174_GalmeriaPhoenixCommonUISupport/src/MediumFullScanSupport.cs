/*
 * Runs a medium detection scan under its own session and turns the detection events for that
 * session into plain .NET events for UI callers. Initialize subscribes to the five detection
 * events and opens the private session, so it must run before Start. Start asks the detection
 * manager to detect under that session, also passing the current fitting session id. Each handler
 * ignores events whose FittingSessionId is not this scan's id. The mediums list is shared state:
 * it is cleared on start and grows with each detected medium, and IsDetecting follows the started,
 * completed, error and aborted events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(new[] { typeof(IMediumFullScanSupport), typeof(IPhoenixModule) }, IsSingleton = true)]
    internal sealed class MediumFullScanSupport : Module, IMediumFullScanSupport
    {
        // Dependencies are held as Lazy and resolved only on first use, not at construction.
        private readonly Lazy<ICommunicationMediumDetectionManager> detectionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<ISessionManager> sessionManager;
        // Each instance gets its own id built from a fresh GUID in "d" format, so scans from
        // different instances do not share a session.
        internal readonly string MediumFullScanSessionId = "/MediumFullScan/" + Guid.NewGuid().ToString("d") + "/";
        // Mediums found since the last started event for this session, in the order they arrived.
        private readonly List<ProgrammingMediumDevice> mediums = new List<ProgrammingMediumDevice>();

        [ImportingConstructor]
        public MediumFullScanSupport(IModuleSupport moduleSupport,
            Lazy<ICommunicationMediumDetectionManager> detectionManager,
            Lazy<ISessionManager> sessionManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISortingService> sortingService)
            : base(moduleSupport)
        {
            this.detectionManager = detectionManager;
            this.sessionManager = sessionManager;
            this.fittingSupport = fittingSupport;
            this.sortingService = sortingService;
        }

        public override void Initialize()
        {
            SubscribeToEvent<MediumDetectionStartedEvent>(OnMediumDetectionStarted);
            SubscribeToEvent<MediumDetectedEvent>(OnMediumDetected);
            SubscribeToEvent<MediumDetectionCompletedEvent>(OnMediumDetectionCompleted);
            SubscribeToEvent<MediumDetectionAbortedEvent>(OnMediumDetectionAborted);
            SubscribeToEvent<MediumDetectionErrorEvent>(OnMediumDetectionError);

            // The private session is opened only here, so Start and Abort depend on Initialize
            // having run first.
            sessionManager.Value.OpenSession(MediumFullScanSessionId);
        }

        public void Start()
        {
            // IsDetecting becomes true only when the started event for this session arrives, not
            // when Detect is called.
            if (!IsDetecting)
            {
                detectionManager.Value.Detect(MediumFullScanSessionId, fittingSupport.Value.SessionId);
            }
        }

        public void Abort()
        {
            // Abort is sent even when no scan is running, and the flag is not changed here; the
            // aborted event handler clears it.
            detectionManager.Value.Abort(MediumFullScanSessionId);
        }

        // Set only by the event handlers below.
        public bool IsDetecting { get; private set; }

        public event EventHandler DetectionStarted;

        public event EventHandler<MediumDetectionErrorInfo> DetectionError;

        public event EventHandler<ProgrammingMediumDevice[]> MediumDetected;

        public event EventHandler DetectionAborted;

        public event EventHandler<ProgrammingMediumDevice[]> DetectionCompleted;

        private void OnMediumDetectionStarted(MediumDetectionStartedEvent obj)
        {
            if (obj.FittingSessionId != MediumFullScanSessionId)
            {
                return;
            }

            // Clearing here keeps mediums from an earlier scan out of this scan's results.
            mediums.Clear();
            IsDetecting = true;
            DetectionStarted?.Invoke(this, EventArgs.Empty);
        }

        private void OnMediumDetected(MediumDetectedEvent obj)
        {
            if (obj.FittingSessionId != MediumFullScanSessionId)
            {
                return;
            }

            mediums.Add(obj.ProgrammingMediumDevice);
            // The whole list is sorted again each time a medium arrives, so subscribers always get
            // a complete sorted snapshot rather than just the new device. Both selectors use the
            // medium's name as a string.
            var sorted = sortingService.Value.Sort("ProgrammingDevice.SelectionPriority",
                    mediums,
                    medium => medium.CommunicationMediumDescription.Medium.ToString(),
                    medium => medium.CommunicationMediumDescription.Medium.ToString())
                .ToArray();
            MediumDetected?.Invoke(this, sorted);
        }

        private void OnMediumDetectionCompleted(MediumDetectionCompletedEvent obj)
        {
            if (obj.FittingSessionId != MediumFullScanSessionId)
            {
                return;
            }

            IsDetecting = false;
            // The completed event passes the mediums in arrival order, unlike MediumDetected,
            // which passes the sorted order.
            DetectionCompleted?.Invoke(this, mediums.ToArray());
        }

        private void OnMediumDetectionError(MediumDetectionErrorEvent obj)
        {
            if (obj.FittingSessionId != MediumFullScanSessionId)
            {
                return;
            }

            IsDetecting = false;
            DetectionError?.Invoke(this, obj.ErrorInfo);
        }

        private void OnMediumDetectionAborted(MediumDetectionAbortedEvent obj)
        {
            if (obj.FittingSessionId != MediumFullScanSessionId)
            {
                return;
            }

            IsDetecting = false;
            DetectionAborted?.Invoke(this, EventArgs.Empty);
        }
    }
}
