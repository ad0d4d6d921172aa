/*
 * In-situ audiometry view model with CROS awareness. It builds the left and right side data
 * through its factory, and both sides share one sound level safety limit. When the session is a
 * CROS receiver, it shows a warning banner under the static CROSToken. After each connection
 * update it either closes that warning or closes all notifications and builds them again. CROS
 * reception is always read for the session in IFittingSupport.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.GenieViews.FittingGraph;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;

namespace Galmeria.Phoenix.GenieViews.InSituAudiometry
{
    [Export(
        new[] { typeof(InSituAudiometryGenieViewModel) },
        IsSingleton = false
    )]
    public class InSituAudiometryGenieViewModel : InSituAudiometryViewModel

    {
        // Created once per process and shared by every instance. It is the notification id for the
        // CROS warning, so any instance can close that warning.
        public static readonly Guid CROSToken = Guid.NewGuid();
        
        // Kept here as well as passed to the base, because AssignAudiometrySideData calls it
        // directly.
        private readonly InSituAudiometrySideData.Factory sideDataFactory;
        
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ICROSSupport> crosSupport;


        protected override bool UseNotificationBanners
        {
            get { return true; }
        }
        
        // Unlike the other dependencies, logging is unwrapped with .Value before it reaches the
        // base. That resolves it during construction, and null is passed when it is absent.
        [ImportingConstructor]
        public InSituAudiometryGenieViewModel(
            // Factories
            InSituAudiometrySideData.Factory sideDataFactory,

            // Managers
            Lazy<IOfficeLoggingDataManager> officeLoggingDataManager,
            Lazy<IBatteryManager> batteryManager,
            Lazy<IConnectManager> connectManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<INotificationService> notificationService,
            Lazy<IResponseManager> responseManager,
            Lazy<IAutoFitManager> autoFitManager,
            Lazy<INavigationManager> navigationManager,
            Lazy<IInSituAudiometryManager> inSituAudiometryManager,

            // Support
            Lazy<IInSituExitGuard> inSituExitGuard,
            Lazy<ISortingService> sortingService,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISettingsReprescriber> settingsReprescriber,
            Lazy<IReprescriptionModule> represcriptionModule,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IUsageLoggingCommon> usageLogging,
            Lazy<IHighlightedAreaCurveCache> selectedRangeCache,
            IViewModelSupport viewModelSupport,
            Lazy<IQueryFeatureTogglesConfiguration> featureToggles,
            Lazy<ICROSSupport> crosSupport,
            Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
            Lazy<INonMatchingInstrumentsConnectionConflictHandler> nonMatchingInstrumentsConnectionConflictHandler,
            IInSituNoiseLevelIndicator inSituNoiseLevelIndicator,
            AudiogramDataProvider.Factory audiogramDataProviderFactory,

            // Logging
            [Instance(IsOptional = true)] Lazy<ILogging<InSituAudiometryGenieViewModel>> logging = null
        )
            : base(
                sideDataFactory,
                officeLoggingDataManager,
                batteryManager,
                connectManager,
                preferenceManager,
                clinicalDataManager,
                confirmationService,
                notificationService,
                responseManager,
                autoFitManager,
                navigationManager,
                inSituAudiometryManager,
                inSituExitGuard,
                sortingService,
                selectionSupport,
                fittingSupport,
                settingsReprescriber,
                represcriptionModule,
                remoteAssistanceStatus,
                usageLogging,
                selectedRangeCache,
                smartSpeakerModuleEventHandler,
                nonMatchingInstrumentsConnectionConflictHandler,
                featureToggles, 
                viewModelSupport,
                inSituNoiseLevelIndicator,
                audiogramDataProviderFactory,
                logging == null ? null : logging.Value
                )
        {
            this.sideDataFactory = sideDataFactory;
            this.fittingSupport = fittingSupport;
            this.crosSupport = crosSupport;
        }

        // The base update runs first. For a session that is not a receiver, only the CROS warning
        // is closed and the method returns, so the other notifications are not rebuilt.
        protected override void UpdateStateOnConnection()
        {
            base.UpdateStateOnConnection();

            // Close the notifications if the selected session is not CROS Receiver
            if (!IsCrosReceiver())
            {
                NotificationService.Value.CloseNotifications(CROSToken);
                return;
            }

            // For a receiver, every notification in AllTokens is closed before
            // InitializeNotifications runs.
            NotificationService.Value.CloseNotifications(AllTokens.ToArray());
            InitializeNotifications();
        }

        protected override void AssignAudiometrySideData()
        {
            // OrThrow throws when no safety limit is available. In that case neither side is
            // assigned.
            var safetyLimit = InSituAudiometryManager.Value.GetSoundLevelSafetyLimit().OrThrow();

            // The same AudiometrySource and safety limit go to both sides, and only the side
            // differs. The cast throws if the factory returns a type other than CommonIsaSideData.
            Sides.Left =
                (CommonIsaSideData)sideDataFactory(StrictSide.Left, AudiometrySource, safetyLimit);
            Sides.Right =
                (CommonIsaSideData)sideDataFactory(StrictSide.Right, AudiometrySource, safetyLimit);
        }

        protected override IEnumerable<Guid> AdditionalWarnings()
        {
            // Passes the IsCrosReceiver method as the condition along with the warning text key,
            // the CROSToken id and Warning severity.
            DisplayNotification(
                IsCrosReceiver,
                "String.InSituAudiometry.CROS.Warning",
                CROSToken,
                Severity.Warning);
            // The returned sequence holds only CROSToken, the id this override uses for its
            // warning.
            return new Guid[]
            {
                CROSToken
            };
        }

        private bool IsCrosReceiver()
        {
            return crosSupport.Value.GetCROSReception(fittingSupport.Value.SessionId);
        }
    }
}
