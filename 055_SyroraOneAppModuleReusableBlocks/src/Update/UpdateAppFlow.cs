/*
 * Opens the update-app page when the alert bar's update-recommended message is acted on, and
 * removes the pages under its tag on back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Update;

public class UpdateAppFlow : IUpdateAppFlow, IAlertBarInteractionSource
{
    private readonly INavigationService _navigationService;
    private readonly NavigationTag _tag = new(nameof(UpdateAppFlow));

    public UpdateAppFlow(INavigationService navigationService)
    {
        _navigationService = navigationService;
        // Maps the single update-recommended message id to Start, which is private and reachable
        // only through this dictionary.
        Interactions = new Dictionary<AppMessageId, Func<Task>>
        {
            { AppMessageId.AlertBar_UpdateAppRecommended, Start }
        };
    }

    public IReadOnlyDictionary<AppMessageId, Func<Task>> Interactions { get; }
    
    private Task Start()
    {
        return _navigationService.NavigateToAsync<UpdateAppViewModel>(_tag);
    }
    
    public Task GoBackAsync()
    {
        // Uses the same tag that Start navigated with.
        return _navigationService.RemovePagesAsync(_tag);
    }


}
