/*
 * View model for a single notification, built on the confirmation dialog base. Initialization
 * records the severity and content, sets an auto-close time for informational and success
 * notifications, and stamps the creation time. Closing uses two commands. RequestCloseCommand only
 * sets TimeToClose to zero. CloseInstantlyCommand runs Close, which first closes the base dialog
 * and then asks the notification service to close the notification named by DesiredViewName.
 */
using System;
using System.Linq;
using System.Windows;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Notifications;

[Export(typeof(NotificationViewModel), IsSingleton = false)]
public class NotificationViewModel : ConfirmationDialogViewModelBase, ILoggable
{
    protected readonly Lazy<INotificationService> notificationService;
    private readonly Lazy<ILogging<NotificationViewModel>> logging;
    /// <summary>
    /// Null when no optional logger was injected.
    /// </summary>
    public ILogging Logging => logging?.Value;

    [ImportingConstructor]
    public NotificationViewModel(
        Lazy<INotificationService> notificationService, 
        IViewModelSupport viewModelSupport, 
        [Instance(IsOptional = true)] 
        Lazy<ILogging<NotificationViewModel>> logging = null) : base(viewModelSupport)
    {
        this.logging = logging;

        this.notificationService = notificationService;
    }

    public DateTime CreationDate
    {
        get => GetBackingValue<DateTime>();
        set => SetBackingValue(value);
    }

    public IUICommand RequestCloseCommand
    {
        get => GetBackingValue<UICommand>();
        set => SetBackingValue(value);
    }

    public IUICommand CloseInstantlyCommand
    {
        get => GetBackingValue<UICommand>();
        set => SetBackingValue(value);
    }

    public Duration? TimeToClose
    {
        get => GetBackingValue<Duration?>();
        set => SetBackingValue(value);
    }

    /// <summary>
    /// First command whose Id is not "Cancel", the Id given to RequestCloseCommand; null when no
    /// other command exists.
    /// </summary>
    public IUICommand ButtonCommand => Commands.FirstOrDefault(x => x.Id != "Cancel");

    /// <summary>
    /// Uses only the severity, the content key and the content resolver; the header, topmost,
    /// default key command and banner arguments are ignored. Severity and content are assigned
    /// first because the auto-close step reads them.
    /// </summary>
    protected override void InitializeConfirmationContent(string headerResourceKey, string contentResourceKey, Severity severity, Func<string> headerStringResolver, Func<string> contentStringResolver, bool isTopmost, string defaultKeyCommandOnClose, IInlineBanner inlineBanner, IInlineBanner bottomInlineBanner)
    {
        this.Log().Debug("InitializeConfirmationContent");
        Severity = severity;
        ContentKey = contentResourceKey;
        ContentResolver = contentStringResolver;
        InitializeAutomaticCloseIfNeeded();
        InitializeCreationDate();
    }

    protected override void AddCommands()
    {
        RequestCloseCommand = new UICommand(RequestClose) { Id ="Cancel" };
        CloseInstantlyCommand = new UICommand(Close);
    }

    private void InitializeAutomaticCloseIfNeeded()
    {
        // Other severities do not set TimeToClose here.
        if (Severity == Severity.Information || Severity == Severity.Success)
        {
            // Allows 80 ms per character of string content, clamped between 8000 and 20000 ms. For
            // example, 50 characters give 4000, which is raised to 8000; 150 give 12000; 300 give
            // 24000, which is cut to 20000. Null or non-string content counts as length 0, giving
            // 8000.
            var timeSpan = TimeSpan.FromMilliseconds(Math.Min(Math.Max(((Content as string)?.Length ?? 0) * 80, 8000), 20000));
            timeSpan = timeSpan.Add(TimeSpan.FromMilliseconds(300)); // give the inactive state a chance to run
            TimeToClose = new Duration(timeSpan);
        }
    }

    private void InitializeCreationDate()
    {
        // Local time, not UTC.
        CreationDate = DateTime.Now;
    }

    protected override void Close()
    {
        base.Close();
        this.Log().Debug("Request to close notification: " + DesiredViewName);
        // DesiredViewName is the key the service uses to find the notification to close.
        notificationService.Value.CloseNotification(DesiredViewName);
    }

    private void RequestClose()
    {
        // Does not close directly; it only sets a zero duration for whatever observes TimeToClose.
        TimeToClose = new Duration(TimeSpan.Zero);
    }
}
