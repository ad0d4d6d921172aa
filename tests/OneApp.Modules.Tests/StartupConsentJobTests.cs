/*
 * Finds the anonymous-data consent among the toggle consents that the startup composition
 * registers, and wraps it. It then runs the consent's update command with true and then false,
 * polling after each step until the wrapper's granted state follows.
 */
using System.Reactive.Threading.Tasks;
using DryIoc;
using Syrora.OneApp.Lib.UI.Core.ViewModels.ToggleConsent;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;

namespace OneApp.Modules.Tests;

public sealed class StartupConsentJobTests
{
    /// <summary>The anonymous-data switch of the consent settings, granted and then withdrawn as the switch sends it.</summary>
    [Fact]
    public async Task WithdrawnAnonymousDataConsentsToggleReadsOff()
    {
        using var host = new AppHost();
        host.StartServices();
        Syrora.OneApp.Module.Startup.Core.StartupCoreComposition.Configure(host.Container);
        var toggle = new ToggleConsentWrapper(host.Container.ResolveMany<IToggleConsent>()
            .Single(t => t.OrderingKey == ToggleConsentsOrderingIds.AnonymousDataConsentOrderId));
        var command = (ReactiveUI.ReactiveCommand<bool, System.Reactive.Unit>)toggle.UpdateConsentCommand;
        _ = toggle.IsGranted;

        await command.Execute(true).ToTask();
        await Until(() => toggle.IsGranted == true);
        await command.Execute(false).ToTask();
        // IsGranted is nullable, so this waits only for a value to be present and leaves the check
        // that it is false to the assertion.
        await Until(() => toggle.IsGranted is not null);

        Assert.False(toggle.IsGranted);
    }

    private static async Task Until(Func<bool> condition)
    {
        // Polls at most 250 times at 20 ms, about five seconds, and returns without failing if the
        // condition never holds, so the assertions that follow report the timeout.
        for (var attempt = 0; attempt < 250 && !condition(); attempt++)
            await Task.Delay(20);
    }
}
