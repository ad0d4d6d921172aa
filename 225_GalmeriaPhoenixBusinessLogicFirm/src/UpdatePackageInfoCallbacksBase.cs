/*
 * Turns the data engine's status callback for an update-package request into either a "not
 * available" notification or a call to a subclass-specific handler. The constructor fixes the
 * instrument selection and the notification sink for the lifetime of the object, and the status
 * method reads them when the response arrives. Subclasses supply only HandleResponsePayload, which
 * receives the stored selection and the payload already cast to FirmwareUpdatePackage.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
// using Galmeria.Phoenix.CloudServices;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// This class handles the callback from data engine 
    /// </summary>
    abstract class UpdatePackageInfoCallbacksBase<T> : IUpdatePackageInfoCallbacks<T>, ILoggable
    {
        public ILogging Logging { get; private set; }

        protected NotificationCallbacks NotificationCallbacks { get; } 

        private InstrumentSelectionData InstrumentSelection { get; } 

        protected UpdatePackageInfoCallbacksBase(InstrumentSelectionData instrumentSelection, NotificationCallbacks notificationCallbacks, ILogging logging)
        {
            // Both dependencies are required and a null throws at construction, so the later
            // callback can use them without checks; logging, by contrast, is stored even when
            // null.
            NotificationCallbacks = notificationCallbacks ??
                                    throw new ArgumentNullException(nameof(notificationCallbacks),
                                        $"Cannot create {nameof(UpdatePackageInfoCallbacksBase<T>)} if {nameof(NotificationCallbacks)} is null");

            InstrumentSelection = instrumentSelection ??
                                  throw new ArgumentNullException(nameof(instrumentSelection),
                                      $"Cannot create {nameof(UpdatePackageInfoCallbacksBase<T>)} if {nameof(InstrumentSelectionData)} is null");

            Logging = logging;
        }

        public void GetAvailableUpdatePackageInfoRequestStatusChanged(CloudResponseStatus status, T responsePayload)
        {
            this.Log().Debug($"Getting update package status changed to: {status}");

            // Any status other than Success, such as NoResponse, ends the request with a
            // not-available notification, and the payload is ignored.
            if (status != CloudResponseStatus.Success)
            {
                NotificationCallbacks.FirmwareUpgradeIsNotAvailable();
                return;
            }

            // The double cast through object converts the generic T to FirmwareUpdatePackage; a
            // payload of another type throws InvalidCastException at runtime, while a null payload
            // passes through as null.
            HandleResponsePayload(InstrumentSelection, (FirmwareUpdatePackage)(object)responsePayload);
        }

        protected abstract void HandleResponsePayload(InstrumentSelectionData instrument, FirmwareUpdatePackage responsePayload);
    }
}
