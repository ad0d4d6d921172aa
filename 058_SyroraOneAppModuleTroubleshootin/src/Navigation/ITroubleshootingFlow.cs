using System;
using System.Threading.Tasks;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core.Models;

namespace Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

public interface ITroubleshootingFlow : ITroubleshootingFacade
{
    /// <summary>Closes every troubleshooting page and tells the caller nothing was done.</summary>
    Task GoBackToAsync();

    /// <summary>Back one page; from the first page the same as <see cref="GoBackToAsync"/>.</summary>
    Task GoBackAsync();

    /// <summary>Opens the screen of one solution.</summary>
    Task GoToSolutionAsync(TroubleshootingSolution solution);

    /// <summary>Opens the solutions of one issue.</summary>
    Task GoToGroupAsync(TroubleshootingSolutionsGroup group);

    /// <summary>Closes every troubleshooting page and runs the caller's callback for the outcome, if it gave one.</summary>
    Task FinishAsync(Func<TroubleshootingNotifications, Func<Task>?> outcome);
}
