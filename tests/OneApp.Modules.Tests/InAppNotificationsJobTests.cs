/*
 * Runs the in-app notifications module end to end against a local marketing message server. The
 * cloud capability points the module at that server with its API key. Two messages are published,
 * one expiring in a week and one that expired a day ago. The module's facade opens the list page,
 * and a notification-id deep link is offered to every registered deep-link action so one of them
 * opens the details page. The test then checks the server's query log, and checks that a refresh
 * with the server gone keeps the listed message.
 */
using System.Reactive.Linq;
using System.Text.Json.Nodes;
using DryIoc;
using ReactiveUI;
using OneAppCloudServices;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Deeplink.Parameter;
using Syrora.OneApp.Module.Contracts.InAppNotifications;
using Syrora.OneApp.Module.InAppNotifications.Core.Composition;
using Syrora.OneApp.Module.InAppNotifications.Core.ViewModels;

namespace OneApp.Modules.Tests;

public sealed class InAppNotificationsJobTests
{
    [Fact]
    public async Task MessagesAreListedAndANotificationDeepLinkOpensItsDetails()
    {
        using var host = new AppHost();
        using var messageService = new MarketingMessageServer(AppHost.FreePort(), "message-key");
        host.Cloud.SetCapability("InAppNotifications",
            "{\"api_key\":\"message-key\",\"notification_api_url\":\"" + messageService.BaseAddress + "\"}");
        var id = Guid.NewGuid();
        // Only the unexpired message is expected in the list; the other is past its expiry time.
        messageService.Publish(Message(id, "Spring offer", DateTime.UtcNow.AddDays(7)), Message(Guid.NewGuid(), "Old offer", DateTime.UtcNow.AddDays(-1)));
        // The in-app notifications module as the app composes it (094 with its core): its pages on the app's navigation.
        Syrora.OneApp.Module.InAppNotifications.UI.Composition.InAppNotificationsComposition.Configure(host.Container);
        // The HAL wrapper (026) over the instrument stand-in (no aid paired).
        _ = new HearingAidsOnThePhone(host);
        host.StartServices();

        await host.Resolve<IInAppNotificationsFacade>().Start();
        var list = Assert.IsType<InAppNotificationsViewModel>(host.CurrentViewModel);
        // Waits for the first non-empty list instead of reading it at once, since the messages
        // arrive asynchronously from the server; the timeout turns a hung fetch into a failure.
        var shown = await list.WhenAnyValue(vm => vm.Notifications).FirstAsync(n => n.Count > 0).Timeout(TimeSpan.FromSeconds(30));
        var handled = false;
        // Every deep-link action is tried and the results are ORed, so the test passes whichever
        // action claims the notification-id parameter.
        foreach (var action in host.Container.ResolveMany<IDeepLinkAction>())
            handled |= await action.ExecuteIfApplicable(NotificationIdDeepLinkParameter.TryCreate(DeepLinkExecutionType.HotRun, id, null));

        Assert.Equal("Spring offer", Assert.Single(shown).Title);
        Assert.True(handled);
        Assert.Equal(id, Assert.IsType<InAppNotificationDetailsViewModel>(host.CurrentViewModel).Notification!.Id);
        // By this point the server has been queried twice, and the first query carries a brand
        // parameter.
        Assert.Equal(2, messageService.Queries.Count);
        Assert.Contains("brand=", messageService.Queries.First());

        // The list opened again (with the cached ETag) while the message service does not answer: the messages had are kept.
        messageService.Dispose();
        await list.RefreshCommand.Execute().Timeout(TimeSpan.FromSeconds(30));
        Assert.Equal("Spring offer", Assert.Single(list.Notifications).Title);
    }

    /// <summary>
    /// Builds one message in the JSON shape the server publishes; the timestamps are written in
    /// round-trip "O" format, and the broadcast date lies two days in the past.
    /// </summary>
    private static JsonObject Message(Guid id, string title, DateTime expiry) => new()
    {
        ["id"] = id.ToString(),
        ["type"] = 0,
        ["header"] = title,
        ["contentDescription"] = title + " for your hearing aids",
        ["content"] = "Details of the " + title,
        ["link"] = "https://127.0.0.1/offer",
        ["linkLabel"] = "Read more",
        ["expiryTimeUtc"] = expiry.ToString("O"),
        ["lastModifiedAtUtc"] = DateTime.UtcNow.ToString("O"),
        ["broadcastDateUtc"] = DateTime.UtcNow.AddDays(-2).ToString("O"),
    };
}
