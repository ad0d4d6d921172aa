using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.CrossCutting.AudiogramNotification;

/// <inheritdoc/>
[Export(type: typeof(IAudiogramWarningNotificationProvider), IsSingleton = true)]
public class AudiogramWarningNotificationProvider : IAudiogramWarningNotificationProvider
{
    /// <summary>
    /// Dependencies are held as Lazy, so none is resolved until the first notification request,
    /// which keeps this singleton cheap to construct.
    /// </summary>
    private readonly Lazy<INotificationService> notificationService;
    private readonly Lazy<IEventAggregator> eventAggregator;
    private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;
    /// <summary>
    /// Resource key for the banner text, looked up by the notification service rather than here.
    /// </summary>
    private const string NotificationBannersContentKey = "String.Audiogram.Confirmation.UsingInSituAudiometry";

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    /// <param name="notificationService">Notification service used to request audiogram warning notification</param>
    /// <param name="eventAggregator">Event aggregator used to register notification views for audiogram warning</param>
    /// <param name="notificationTokensProvider">Audiogram warning notification token provider service</param>
    [ImportingConstructor]
    public AudiogramWarningNotificationProvider(Lazy<INotificationService> notificationService,
        Lazy<IEventAggregator> eventAggregator,
        Lazy<INotificationTokensProvider> notificationTokensProvider)
    {
        this.notificationService = notificationService;
        this.eventAggregator = eventAggregator;
        this.notificationTokensProvider = notificationTokensProvider;
    }

    /// <inheritdoc/>
    public void RequestAudiogramNotification()
    {
        // The audiogram token ties this banner to the audiogram notification slot; the null first
        // argument and Info severity are passed unchanged on every request.
        notificationService.Value.RequestNotification(null, NotificationBannersContentKey, Severity.Info, notificationTokensProvider.Value.AudiogramToken);
    }
}
