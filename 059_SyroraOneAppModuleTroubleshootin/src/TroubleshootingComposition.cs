using DryIoc;
using Syrora.OneApp.Module.Troubleshooting.Core;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.Troubleshooting.UI.Views;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.ConnectToTv;
using Syrora.OneApp.Module.Troubleshooting.UI.Views.ConnectToTv;
using Syrora.OneApp.Module.Troubleshooting.Core.IssueTracking.DeadBrother;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Module.Troubleshooting.UI.IssueTracking.DeadBrother;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;
using Syrora.OneApp.Module.Troubleshooting.UI.BottomSheet;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.BottomSheet;

namespace Syrora.OneApp.Module.Troubleshooting.UI;

public static class TroubleshootingComposition
{
    public static void Configure(IRegistrator registrator)
    {
        TroubleshootingCoreComposition.Configure(registrator);

        registrator.RegisterPage<RootTroubleshootingPage, RootTroubleshootingViewModel>();
        registrator.RegisterPage<RestartHearingAidsPage, RestartHearingAidsViewModel>();
        registrator.RegisterPage<UnpairHearingAidsPage, UnpairHearingAidsViewModel>();
        registrator.RegisterPage<TryWithoutHearingAidsPage, TryWithoutHearingAidsViewModel>();
        registrator.RegisterPage<TroubleshootingSolutionsGroupPage, TroubleshootingSolutionsGroupViewModel>();
        registrator.RegisterPage<ClearBluetoothCachePage, ClearBluetoothCacheViewModel>();
        registrator.RegisterPage<CheckTheBatteriesPage, CheckTheBatteriesViewModel>();
        registrator.RegisterPage<TurnBluetoothOffAndOnPage, TurnBluetoothOffAndOnViewModel>();
        registrator.RegisterPage<Follow3RulesPage, Follow3RulesViewModel>();
        registrator.RegisterPage<RestartMobileDevicePage, RestartMobileDeviceViewModel>();
        registrator.RegisterPage<CheckForMobileDeviceUpdatesPage, CheckForMobileDeviceUpdatesViewModel>();
        registrator.RegisterPage<TurnOffBluetoothInAllNearbyDevicesPage, TurnOffBluetoothInAllNearbyDevicesViewModel>();
        registrator.RegisterPage<TurnOffBluetoothInOtherNearbyPhonesPage, TurnOffBluetoothInOtherNearbyPhonesViewModel>();
        registrator.RegisterPage<PlaySoundPage, PlaySoundViewModel>();
        registrator.RegisterPage<TurnOffWiFiPage, TurnOffWiFiViewModel>();
        registrator.RegisterPage<ConnectToTvSetPage, ConnectToTvSetViewModel>();
        registrator.RegisterPage<ConnectTvaMiniJackPage, ConnectTvaMiniJackViewModel>();
        registrator.RegisterPage<ConnectTvaRcaPage, ConnectTvaRcaViewModel>();
        registrator.RegisterPage<ConnectTvaScartPage, ConnectTvaScartViewModel>();
        registrator.RegisterPage<ConnectTvaToslinkPage, ConnectTvaToslinkViewModel>();
        registrator.RegisterPage<CloseAppPage, CloseAppViewModel>();
        registrator.RegisterPage<DisablePhoneSystemSoundsPage, DisablePhoneSystemSoundsViewModel>();
        registrator.RegisterPage<PairTvaWithHearingAidsPage, PairTvaWithHearingAidsViewModel>();
        registrator.RegisterPage<PairTvaWithHearingAidsAgainPage, PairTvaWithHearingAidsAgainViewModel>();
        registrator.RegisterPage<PutTvaCloserToHearingAidsPage, PutTvaCloserToHearingAidsViewModel>();
        registrator.RegisterPage<PutSilentModePage, PutSilentModeViewModel>();
        registrator.RegisterPage<ContactHcpPage, ContactHcpViewModel>();
        registrator.RegisterPage<BatteryHowToHandleNewPage, BatteryHowToHandleNewViewModel>();
        registrator.RegisterPage<BatteryHowToExtendLifePage, BatteryHowToExtendLifeViewModel>();
        registrator.RegisterPage<BatteryHowToImproveReadingsPage, BatteryHowToImproveReadingsViewModel>();
        registrator.RegisterPage<Use1HearingAidPage, Use1HearingAidViewModel>();
        registrator.RegisterPage<HearingAidsDisconnectedPage, HearingAidsDisconnectedViewModel>();
        registrator.RegisterPage<PairAgainHearingAidsToDeviceBottomSheet, PairAgainHearingAidsToDeviceBottomSheetViewModel>();
        registrator.RegisterPage<ConnectivityBottomSheet, ConnectivityBottomSheetViewModel>();
        registrator.RegisterPage<RepetitiveDisconnectionsBottomSheet, RepetitiveDisconnectionsBottomSheetViewModel>();
        registrator.RegisterPage<OneHearingAidDisconnectedBottomSheet, OneHearingAidDisconnectedBottomSheetViewModel>();
        registrator.RegisterPage<ReconnectHearingAidsPage, ReconnectHearingAidsViewModel>();
        registrator.RegisterPage<RemovePairingsWithOtherDevicesPage, RemovePairingsWithOtherDevicesViewModel>();
        registrator.RegisterPage<RemoveOtherBluetoothConnectionsPage, RemoveOtherBluetoothConnectionsViewModel>();
        registrator.RegisterNotification<InRangeButNotConnectedNotification, InRangeButNotConnectedNotificationModel>();

        RegisterPlatformDependencies(registrator);
    }

    private static void RegisterPlatformDependencies(IRegistrator registrator)
    {
#if ANDROID
registrator.RegisterPage<Views.Android.PairAgainHearingAidsToDevicePage, Core.ViewModels.PairAgainHearingAids.Android.PairAgainHearingAidsToDeviceViewModel>();
registrator.RegisterPage<Views.Android.RestartTheAppPage, RestartTheAppViewModel>();
#endif
    }
}
