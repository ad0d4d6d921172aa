/*
 * Wires the pairing flow into a DryIoc registrator. Configure first hands the registrator to the
 * core pairing flow composition, then registers the shared pages and then the platform pages. Each
 * RegisterPage call pairs a view type with its view model type. Configure is the only public entry
 * point.
 */
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Module.PairingFlow.Core;
// using Syrora.OneApp.Module.PairingFlow.Core.Context.Flow; (no such namespace; nothing used from it)
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;
using Syrora.OneApp.Module.PairingFlow.UI.Views;

namespace Syrora.OneApp.Module.PairingFlow.UI;

public static class PairingFlowComposition
{
    public static void Configure(DryIoc.IRegistrator registrator)
    {
        PairingFlowCoreComposition.Configure(registrator);

        RegisterSharedViews(registrator);

        RegisterPlatformViews(registrator);
    }

    /// <summary>
    /// Registers the four shared pairing screens with their view models.
    /// </summary>
    private static void RegisterSharedViews(DryIoc.IRegistrator registrator)
    {
        registrator.RegisterPage<PairWithHearingAidsPage, PairWithHearingAidsViewModel>();
        registrator.RegisterPage<CheckTheBatteriesPage, CheckTheBatteriesViewModel>();
        registrator.RegisterPage<RestartHearingAidsPage, RestartHearingAidsViewModel>();
        registrator.RegisterPage<UnsupportedHearingAidsPage, UnsupportedHearingAidsViewModel>();
    }

    /// <summary>
    /// Registers the five platform screens with their view models, in the same way as the shared
    /// ones.
    /// </summary>
    private static void RegisterPlatformViews(DryIoc.IRegistrator registrator)
    {
        registrator.RegisterPage<DetectingHearingAidsPage, DetectingHearingAidsViewModel>();
        registrator.RegisterPage<ConfirmHearingAidsPage, ConfirmHearingAidsViewModel>();
        // A bottom sheet is registered through the same RegisterPage call as the full pages.
        registrator.RegisterPage<CompanionNotFoundBottomSheet, CompanionNotFoundViewModel>();
        registrator.RegisterPage<SelectHearingAidsPage, SelectHearingAidsViewModel>();
        registrator.RegisterPage<ConnectingToHearingAidsPage, ConnectingToHearingAidsViewModel>();
    }
}
