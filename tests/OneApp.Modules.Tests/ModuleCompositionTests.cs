using System.Collections.Concurrent;
using System.Reflection;
using DryIoc;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;

namespace OneApp.Modules.Tests;

public sealed class ModuleCompositionTests
{
    /// <summary>
    /// Screens of the firmware update flow that read the running flow's update data when they are created (the flow
    /// navigates to them only once it has it).
    /// </summary>
    private static readonly Type[] NeedRunningFlow =
    {
        typeof(Syrora.OneApp.Module.WFU.Core.ViewModels.BatteryLowViewModel),
        typeof(Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateSuccessViewModel),
        typeof(Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateInProgressViewModel),
        typeof(Syrora.OneApp.Module.WFU.Core.ViewModels.UpdateAvailableViewModel),
    };

    /// <summary>
    /// Account screens that need the running app when created: the profile's page actions read the MAUI application's
    /// services, and the sign-up screens read Lib.UI's translation resources (not embedded in this build).
    /// </summary>
    private static readonly Type[] NeedRunningApp =
    {
        typeof(Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels.MyProfileViewModel),
        typeof(Syrora.OneApp.Module.Authentication.Core.Flows.MyProfile.ViewModels.MyProfileSignedInViewModel),
        typeof(Syrora.OneApp.Module.Authentication.Core.Flows.SignUp.ViewModels.CreateAccountViewModel),
        typeof(Syrora.OneApp.Module.Authentication.Core.Flows.SendEmail.ViewModels.SendEmailViewModel),
    };

    /// <summary>
    /// Services only the Android platform registers (location): absent services.
    /// </summary>
    private static readonly Type[] NotBuildableHere =
    {
        typeof(Syrora.OneApp.Lib.MobileDevice.Contracts.Location.ILocationInfo),
    };

    [Fact]
    public void ModuleUiCompositionsRegisterViewModelsThatResolveFromTheContainer()
    {
        using var host = new AppHost(withModuleUi: true);
        // The phone's services, its Bluetooth and the HAL wrapper over the instrument stand-in, as the app composes them.
        _ = new HearingAidsOnThePhone(host);
        Syrora.OneApp.Lib.UI.UiComposition.Configure(host.Container);
        Syrora.OneApp.Module.Startup.UI.StartupComposition.Configure(host.Container);
        Syrora.OneApp.Module.AboutTheApp.UI.AboutTheAppComposition.Configure(host.Container);
        Syrora.OneApp.Module.ReusableBlocks.UI.ReusableBlocksComposition.Configure(host.Container);
        Syrora.OneApp.Module.WFU.UI.Composition.WfuComposition.Configure(host.Container);
        Syrora.OneApp.Module.PairingFlow.UI.PairingFlowComposition.Configure(host.Container);
        Syrora.OneApp.Module.InAppNotifications.UI.Composition.InAppNotificationsComposition.Configure(host.Container);
        Syrora.OneApp.Module.Authentication.UI.AuthenticationComposition.Configure(host.Container);
        // The hearing aids core: it registers the facade the other modules start (045's pages have their own test,
        // HearingAidsUiCompositionTests).
        Syrora.OneApp.Module.HearingAids.Core.HearingAidsCoreComposition.Configure(host.Container);
        Syrora.OneApp.Module.Troubleshooting.UI.TroubleshootingComposition.Configure(host.Container);
        Syrora.OneApp.Module.HearingFitness.Core.HearingFitnessCoreComposition.Configure(host.Container);
        foreach (var service in NotBuildableHere)
            host.Container.RegisterInstance(service, AbsentService.Create(service), IfAlreadyRegistered.Replace);

        var viewModels = ((ConcurrentDictionary<Type, Type>)typeof(RegistratorViewExtensions)
            .GetField("ViewViewModelMappings", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Keys;
        var failures = new List<string>();
        var resolved = 0;
        foreach (var viewModel in viewModels.Except(NeedRunningFlow).Except(NeedRunningApp))
        {
            try
            {
                host.Container.Resolve(viewModel);
                resolved++;
            }
            catch (Exception e)
            {
                failures.Add(viewModel.Name + ": " + e.GetBaseException().Message.Split('\n')[0]);
            }
        }

        Assert.True(failures.Count == 0, string.Join("\n", failures));
        Assert.Equal(viewModels.Count - NeedRunningFlow.Length - NeedRunningApp.Length, resolved);
    }
}
