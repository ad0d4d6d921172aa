/*
 * Shows the "app no longer available" screen once the killswitch capability reports the
 * application as deactivated. It waits until no uninterruptible process is running. The check
 * happens a single time after Start, on the main thread, and passes the capability's redirect URL
 * to the screen.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Startup.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.Startup.Core.Killswitch;

public class KillswitchExecutor : IAppStartService, IDisposable
{
    /// <summary>
    /// Navigation tag attached to the killswitch navigation.
    /// </summary>
    private const string KillswitchNavigationTag = "KILLSWITCHTAG";

    private readonly IKillswitchCapabilityProvider killswitchCapabilityProvider;
    private readonly IUninterruptibleProcessController uninterruptibleProcessController;
    private readonly INavigationServiceTerminator navigationServiceTerminator;
    private IDisposable? _subscription;

    public KillswitchExecutor(
        IKillswitchCapabilityProvider killswitchCapabilityProvider,
        IUninterruptibleProcessController uninterruptibleProcessController,
        INavigationServiceTerminator navigationServiceTerminator)
    {
        this.killswitchCapabilityProvider = killswitchCapabilityProvider;
        this.uninterruptibleProcessController = uninterruptibleProcessController;
        this.navigationServiceTerminator = navigationServiceTerminator;
    }

    public void Start()
    {
        // CombineLatest emits only after both streams have produced a value, and then on each
        // later value of either one. For example, if deactivation arrives while a process runs,
        // nothing happens until the running flag turns false.
        _subscription = killswitchCapabilityProvider.KillswitchCapability
            .CombineLatest(uninterruptibleProcessController.AnyProcessRunningStream, (dto, isProcessRunning) => (dto, isProcessRunning))
            .Where(x => x.dto.ApplicationDeactivated && !x.isProcessRunning)
            .Select(x => x.dto)
            .FirstAsync()
            .ObserveOn(RxApp.MainThreadScheduler)
            .DoAsync(dto => ShowAppNoLongerAvailableAsync(dto.RedirectUrl))
            .Subscribe();
    }

    public void Dispose()
    {
        _subscription?.Dispose();
    }

    private Task ShowAppNoLongerAvailableAsync(string redirectUrl)
    {
        // The redirect URL becomes the navigation parameter for AppNoLongerAvailableViewModel,
        // sent together with the killswitch tag.
        return navigationServiceTerminator.NavigateToAndTerminateFurtherNavigations<AppNoLongerAvailableViewModel, string>(
            new NavigationTag(KillswitchNavigationTag),
            redirectUrl
        );
    }
}
