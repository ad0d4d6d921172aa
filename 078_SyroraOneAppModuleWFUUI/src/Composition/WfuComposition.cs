/*
 * Registers the WFU module's UI with a DryIoc registrator. The core module's registrations are
 * added first. Then the update-available notification view is paired with its core model type, and
 * each WFU page or bottom sheet is paired with the view model it binds to. One Configure call
 * registers the whole module.
 */
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Module.WFU.Core.Composition;
using Syrora.OneApp.Module.WFU.Core.ViewModels;
using Syrora.OneApp.Module.WFU.UI.UpdateAvailability;
using Syrora.OneApp.Module.WFU.UI.Views;
using DryIoc;

namespace Syrora.OneApp.Module.WFU.UI.Composition;

public static class WfuComposition
{
    public static void Configure(IRegistrator registrator)
    {
        // Core setup runs before any UI pairing, so the view models and services named below are
        // registered by the core module, not here.
        WfuCoreComposition.Configure(registrator);
        // The notification view is tied to the model type it renders. That model lives in the core
        // project, which is why it is fully qualified.
        registrator.RegisterNotification<UpdateAvailableNotification, Core.UpdateAvailability.Notifications.UpdateAvailableNotificationModel>();
        registrator.RegisterPage<BatteryLowPage, BatteryLowViewModel>();
        registrator.RegisterPage<BeforeYouStartPage, BeforeYouStartViewModel>();
        registrator.RegisterPage<BetaWarningPage, BetaWarningViewModel>();
        // Bottom sheets go through the same RegisterPage call as full-screen pages, so they are
        // paired with view models the same way.
        registrator.RegisterPage<BluetoothPermissionBottomSheet, BluetoothPermissionViewModel>();
        registrator.RegisterPage<ConnectHisBottomSheet, ConnectHisViewModel>();
        // These two pages sit in a UI sub-namespace that is not imported, and their view models
        // sit in a core sub-namespace, so both sides are qualified.
        registrator.RegisterPage<UpdatePreparation.UpdatePreparationPage, Core.UpdatePreparation.UpdatePreparationViewModel>();
        registrator.RegisterPage<UpdatePreparation.UpdatePreparationFailedPage, Core.UpdatePreparation.UpdatePreparationFailedViewModel>();
        registrator.RegisterPage<ConsentPage, Core.Consent.ConsentViewModel>();
        registrator.RegisterPage<ConsentBottomSheet, Core.Consent.ConsentBottomSheetViewModel>();
        registrator.RegisterPage<HIMutedWarningBottomSheet, HIMutedWarningViewModel>();
        registrator.RegisterPage<TurnBluetoothOnBottomSheet, TurnBluetoothOnViewModel>();
        registrator.RegisterPage<UpdateAvailablePage, UpdateAvailableViewModel>();
        registrator.RegisterPage<UpdateInProgressPage, UpdateInProgressViewModel>();
        registrator.RegisterPage<UpdateFailedPage, UpdateFailedViewModel>();
        registrator.RegisterPage<UpdateNotAvailablePage, UpdateNotAvailableViewModel>();
        registrator.RegisterPage<UpdateNotPossiblePage, UpdateNotPossibleViewModel>();
        registrator.RegisterPage<UpdateSuccessPage, UpdateSuccessViewModel>();
        registrator.RegisterPage<UncompletedUpdatePage, UncompletedUpdateViewModel>();
        registrator.RegisterPage<RestartHearingAidsPage, RestartHearingAidsViewModel>();
    }
}
