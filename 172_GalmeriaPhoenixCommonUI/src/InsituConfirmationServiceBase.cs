/*
 * Shows the in-situ audiometry warning either as a notification banner, which subclasses supply by
 * overriding RequestNotification, or as a warning confirmation with a single Ok command. The
 * confirmation's caption and message are resolved from fixed string keys when the dialog is
 * rendered. A flag keeps another confirmation from being requested while one request is still
 * running.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI;

public abstract class InsituConfirmationServiceBase : IInsituConfirmationService
{
    private const string ConfirmationCaptionKey = "String.Audiogram.Confirmation.UsingInSituAudiometry.Caption";
    private const string ConfirmationContentKey = "String.Audiogram.Confirmation.UsingInSituAudiometry.Message";

    protected abstract bool UseNotificationBanners { get; }

    public void RequestConfirmation(bool blockingDialog)
    {
        if (this.UseNotificationBanners)
        {
            // Banners are always queued on the dispatcher, whatever blockingDialog says, and the
            // flag is not consulted for them.
            this.Dispatcher.InvokeAsync(this.RequestNotification, System.Windows.Threading.DispatcherPriority.Normal);
        }
        else if (!this.InSituWarningOnScreen)
        {
            if (blockingDialog)
            {
                this.RequestConfirmation();
            }
            else
            {
                // Non-blocking requests are queued at Normal priority, so the caller returns
                // before the dialog is requested.
                this.ConfirmationAsyncOnUiThread();
            }
        }
    }

    #region private interface

    private IConfirmationService ConfirmationService { get; }

    private IPhoenixStringResolver PhoenixStringResolver { get; }

    private IDispatcher Dispatcher { get; }

    private bool InSituWarningOnScreen { get; set; }

    protected InsituConfirmationServiceBase(IConfirmationService confirmationService, IPhoenixStringResolver phoenixStringResolver, IDispatcher dispatcher)
    {
        this.ConfirmationService = confirmationService;
        this.PhoenixStringResolver = phoenixStringResolver;
        this.InSituWarningOnScreen = false;
        this.Dispatcher = dispatcher;
    }

    private void ConfirmationAsyncOnUiThread()
    {
        this.Dispatcher.InvokeAsync(this.RequestConfirmation, System.Windows.Threading.DispatcherPriority.Normal);
    }

    private void RequestConfirmation()
    {
        // The flag stays set for the duration of the service call and is cleared once that call
        // returns.
        this.InSituWarningOnScreen = true;
        this.ConfirmationService.RequestConfirmation(new Dictionary<string, Action>()
        {
            ["Ok"] = () => { }
        },
                                 () => this.PhoenixStringResolver.GetString(ConfirmationCaptionKey),
                                 () => this.PhoenixStringResolver.GetString(ConfirmationContentKey),
                                 Severity.Warning);
        this.InSituWarningOnScreen = false;
    }

    /// <summary>
    /// Does nothing unless a subclass overrides it.
    /// </summary>
    protected virtual void RequestNotification()
    {

    }

    #endregion
}
