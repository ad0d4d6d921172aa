/*
 * Registers the communication error dialogs and an "OpenCommunicationError" command that shows
 * them. It also tracks which errors were raised while the dialog was up. Running the command may
 * log usage for Telriria programmer connections, picks the dialog variant by whether a transfer
 * settings wizard is active, and then records the error by its code. UI-thread handlers clear
 * those records when "CommunicationErrorView" is deactivated. When that view is activated, they
 * may reinitialize its view model with a more specific recorded error. The prioritizer is the only
 * state that the command and the handlers share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.CommunicationError
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class CommunicationErrorModule : Module, ILoggable
    {
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
        private readonly Lazy<ITelririaProgrammerManager> telririaProgrammerManager;
        /// <summary>
        /// Null when the optional logging import is not supplied, because the backing Lazy defaults
        /// to null.
        /// </summary>
        public ILogging Logging => logging?.Value;
        private readonly Lazy<ILogging<CommunicationErrorModule>> logging;
        /// <summary>
        /// Lives as long as the module, which is exported as a singleton, so recorded errors
        /// persist across command runs until the error view is deactivated.
        /// </summary>
        private readonly CommunicationErrorsPrioritizer communicationErrorsPrioritizer = new();

        [ImportingConstructor]
        public CommunicationErrorModule(Lazy<IViewController> viewController, IModuleSupport moduleSupport, Lazy<IUsageLogger> usageLogger, Lazy<ICommunicationDevicesProvider> communicationDevicesProvider, Lazy<ITelririaProgrammerManager> telririaProgrammerManager, [Instance(IsOptional = true)] Lazy<ILogging<CommunicationErrorModule>> logging = null)
            : base(moduleSupport)
        {
            this.viewController = viewController;
            this.usageLogger = usageLogger;
            this.communicationDevicesProvider = communicationDevicesProvider;
            this.telririaProgrammerManager = telririaProgrammerManager;
            this.logging = logging;
        }

        /// <inheritdoc />
        public override void Initialize()
        {
            // Both branches register the same two view names in the same region, so callers of
            // ActivateView need not know which view class the toggle selected.
            if (IsFeatureEnabled(FeatureName.RF_FineTuningTool))
            {
                RegisterViewFactory<CommunicationErrorView, CommunicationErrorViewModel>("CommunicationErrorView", "ModalDialogRegion");
                RegisterViewFactory<CommunicationErrorView, TransferSettingsCommunicationErrorViewModel>("CommunicationErrorInTransferSettingsView", "ModalDialogRegion");
            }
            else
            {
                RegisterViewFactory<CommunicationErrorOldView, CommunicationErrorViewModel>("CommunicationErrorView", "ModalDialogRegion");
                RegisterViewFactory<CommunicationErrorOldView, TransferSettingsCommunicationErrorViewModel>("CommunicationErrorInTransferSettingsView", "ModalDialogRegion");
            }
            
            RegisterCommand(GetOpenCommunicationErrorCommand());

            // Both handlers react only to "CommunicationErrorView"; the transfer-settings variant
            // neither clears nor reinitializes anything.
            SubscribeToEvent<AfterNewViewActivated>(OnNewViewActivated, EventThread.UIThread);
            SubscribeToEvent<ViewDeactivatedEvent>(OnViewDeactivatedEvent, EventThread.UIThread);
        }

        private void OnViewDeactivatedEvent(ViewDeactivatedEvent obj)
        {
            if (obj.ViewName == "CommunicationErrorView")
            {
                // Ends the set of errors tied to the dialog that was showing, so the next dialog
                // starts prioritizing from an empty collection.
                communicationErrorsPrioritizer.Clear();
            }
        }

        private void OnNewViewActivated(AfterNewViewActivated obj)
        {
            if (obj.ViewName == "CommunicationErrorView")
            {
                communicationErrorsPrioritizer.ReinitializeViewModelIfNeeded(obj.View.ViewModel);
            }
        }

        private IPhoenixCommand GetOpenCommunicationErrorCommand()
        {
            return new UICommand<CommunicationErrorData>(OpenCommunicationErrorCommandExecute) { Id = "OpenCommunicationError" };
        }

        private void OpenCommunicationErrorCommandExecute(CommunicationErrorData data)
        {
            var communicationDevice = communicationDevicesProvider.Value.SelectedCommunicationDevice;
            
            // Only Telriria programmer connections are usage-logged, for example a remote
            // programmer as "TelririaProgrammer-OffSite"; a null selected device skips logging.
            if (communicationDevice?.Medium == BusinessLogic.CommunicationMedium.TelririaProgrammer)
            {
                var environmentType = telririaProgrammerManager.Value.IsRemote() ? "OffSite" : "OnSite";
                
                usageLogger.Value.LogCommunicationError($"TelririaProgrammer-{environmentType}", data);
            }

            // Either wizard entry point sends the error to the transfer-settings variant, which is
            // not error-logged here.
            if (viewController.Value.IsInActiveViews("TransferSettingsWizardViewFromTools") || viewController.Value.IsInActiveViews("TransferSettingsWizardViewFromDetectConnect"))
            {
                viewController.Value.ActivateView("CommunicationErrorInTransferSettingsView", applicationState: null, state: data);
            }
            else
            {
                this.Log().Error($"Opening error view because of {data.ErrorInfo?.ErrorCode}");

                viewController.Value.ActivateView("CommunicationErrorView", applicationState: null, state: data);
            }

            // Recorded in both branches and after the view is activated, though only activation of
            // "CommunicationErrorView" reads the collection.
            communicationErrorsPrioritizer.Add(data);
        }
        
        /// <summary>
        /// Keeps the first data seen for each error code and decides whether a more specific
        /// recorded error should replace what the dialog shows.
        /// </summary>
        private class CommunicationErrorsPrioritizer
        {
            private readonly object lockObject = new();
            private readonly Dictionary<CommunicationErrorCode, CommunicationErrorData> communicationErrors = new();

            public void Add(CommunicationErrorData data)
            {
                lock (lockObject)
                {
                    // Null data or a missing ErrorInfo is ignored, and a repeated code keeps its
                    // first data instead of throwing on the duplicate key.
                    if (data?.ErrorInfo != null && !communicationErrors.ContainsKey(data.ErrorInfo.ErrorCode))
                    {
                        communicationErrors.Add(data.ErrorInfo.ErrorCode, data);
                    }
                }
            }

            public void Clear()
            {
                lock (lockObject)
                {
                    communicationErrors.Clear();
                }
            }

            public void ReinitializeViewModelIfNeeded(IViewModel viewModel)
            {
                if (TryFindCommunicationErrorData(out CommunicationErrorData communicationErrorData))
                {
                    // Initialize runs outside the lock, and the locale passed is null when the
                    // view model is not a PhoenixViewModelBase.
                    viewModel.Initialize(communicationErrorData, (viewModel as PhoenixViewModelBase)?.Locale); // IViewModel takes the locale too: the one it has
                }
            }

            private bool TryFindCommunicationErrorData(out CommunicationErrorData communicationErrorData)
            {
                lock (lockObject)
                {
                    // Applies only when the first enumerated key is CannotFindOutRemoteTarget. For
                    // example, if that code is followed by
                    // ProgrammerNotAvailableOnInternetFromRemote, the remote error is chosen. The
                    // site error wins when both are present.
                    if (communicationErrors.Keys.Any() && communicationErrors.Keys.First() == CommunicationErrorCode.CannotFindOutRemoteTarget)
                    {
                        if (communicationErrors.TryGetValue(CommunicationErrorCode.ProgrammerNotAvailableOnInternetAtSite, out CommunicationErrorData communicationErrorDataSite))
                        {
                            communicationErrorData = communicationErrorDataSite;

                            return true;
                        }
                        else if (communicationErrors.TryGetValue(CommunicationErrorCode.ProgrammerNotAvailableOnInternetFromRemote, out CommunicationErrorData communicationErrorDataRemote))
                        {
                            communicationErrorData = communicationErrorDataRemote;

                            return true;
                        }
                    }
                }

                // Any other combination, including an empty collection, leaves the view model
                // unchanged.
                communicationErrorData = null;

                return false;
            }
        }
    }
}
