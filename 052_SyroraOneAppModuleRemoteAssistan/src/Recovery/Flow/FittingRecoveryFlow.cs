/*
 * Shows the fitting recovery page under its own navigation tag and clears that page later. The
 * recovery view model calls ClearFlowAsync from both its success and leave commands.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.Navigation;
using Syrora.OneApp.Module.RemoteAssistance.Core.Recovery.ViewModel;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Recovery.Flow
{
    public class FittingRecoveryFlow : IFittingRecoveryFlow
    {
        private readonly INavigationService _navigationService;
        
        public FittingRecoveryFlow(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        
        public Task StartAsync()
        {
            return _navigationService.NavigateToAsync<FittingRecoveryViewModel>(NavigationTags.RecoveryTag, animated: true);
        }

        public Task ClearFlowAsync()
        {
            // Removes every page pushed under the recovery tag, which returns the user to where
            // they were before recovery started.
            return _navigationService.RemovePagesAsync(NavigationTags.RecoveryTag);
        }
    }
}
