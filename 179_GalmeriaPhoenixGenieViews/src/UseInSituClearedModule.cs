using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using System;
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieViews;

/// <summary>
/// Module to manage <c>UseInSituClearedModule</c>.
/// </summary>
[Export(typeof (IPhoenixModule), IsSingleton = true)]
public class UseInSituClearedModule : Module
{
    /// <summary>
    /// Object used to interact with user.
    /// </summary>
    private readonly Lazy<IConfirmationService> confirmationService;

    /// <summary>
    /// Initializes a new instance of the <see cref="UseInSituClearedModule"/> class.
    /// </summary>
    /// <param name="confirmationService">The confirmation service.</param>
    /// <param name="moduleSupport">The inherited <c>Module</c> argument.</param>
    [ImportingConstructor]
    public UseInSituClearedModule(Lazy<IConfirmationService> confirmationService, IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
        this.confirmationService = confirmationService;
    }

    /// <summary>
    /// Initialize this object.
    /// </summary>
    public override void Initialize()
    {
        // The handler is registered on the UI thread because it publishes a close event and opens
        // a confirmation dialog, both of which touch UI.
        SubscribeToEvent<UseInSituAudiogramClearedEvent>(OnUseInSituAudiogramCleared, EventThread.UiObject);
    }

    /// <summary>
    /// Handles the use in situ audiogram cleared event: forces the entertainment to close
    /// and then shows an error that the In Situ audiogram can not be used.
    /// </summary>
    /// <param name="obj">Event arguments.</param>
    private void OnUseInSituAudiogramCleared(UseInSituAudiogramClearedEvent obj)
    {
        // The waiting screen is closed first so the error dialog is not left behind it or shown
        // while it still waits for a result.
        PublishEvent(new ForceCloseEntertainmentEvent());

        // The only choice is "Ok" with an empty action, so the dialog just informs and dismissing
        // it changes nothing.
        var d = new Dictionary<string, Action>
        {
            { "Ok", () => { } },
        };

        // Title and message are resource keys rather than display text, and the names must match
        // the resource entries exactly.
        const string title = "String.Confirmation.UseInSituAudiogramMissmatch.Title";
        const string message = "String.Confirmation.UseInSituAudiogramMissmatch.Message";

        confirmationService.Value.RequestConfirmation(d, title, message, true);
    }
}
