/*
 * Turns hearing-aids navigation requests into navigation-service calls or hands them to the
 * find-my-hearing-aids and pairing flows. Several entry points branch on anyHiPaired: when it is
 * false, the user goes to an unpaired screen or to the pairing flow instead of the requested page.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.HearingAids;
using Syrora.OneApp.Module.Contracts.PairingFlow;
using Syrora.OneApp.Module.HearingAids.Core.HearingAids;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Flows;
using Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

namespace Syrora.OneApp.Module.HearingAids.Core.Navigation;

public sealed class HearingAidsFacade : IHearingAidsFacade, IEntryPointNavigationFlow
{
   private readonly INavigationService _navigationService;
   /// <summary>
   /// Every navigation call from this facade passes this one tag, so pushes, GoBack and
   /// RemovePagesAsync all act under the same tag.
   /// </summary>
   private readonly NavigationTag _tag = new("HearingAidsFacade");
   private readonly IFindMyHearingAidsFlow _findMyHearingAidsFlow;
   private readonly IPairingFlowFacade _pairingFlowFacade;

   public HearingAidsFacade(INavigationService navigationService
                          , IFindMyHearingAidsFlow findMyHearingAidsFlow
                           ,IPairingFlowFacade pairingFlowFacade)
   {
      _navigationService = navigationService;
      _findMyHearingAidsFlow = findMyHearingAidsFlow;
      _pairingFlowFacade = pairingFlowFacade;
   }

   /// <summary>
   /// Start has no setup work and returns an already completed task.
   /// </summary>
   public Task Start()
   {
      return Task.CompletedTask;
   }

   public Task GoBack()
   {
      return _navigationService.GoBackAsync(_tag);
   }

   public Task GoBackFromFmha()
   {
      return _findMyHearingAidsFlow.GoBackAsync();
   }
   
   public bool IsFindMyHearingAidsSupported()
   {
      return _findMyHearingAidsFlow.IsSupported();
   }
   
   public Task GoToFindMyHearingAids(bool anyHiPaired)
   {
      return _findMyHearingAidsFlow.StartAsync(anyHiPaired);
   }

   /// <summary>
   /// When nothing is paired, the user goes straight into the full pairing flow rather than to the
   /// pair-new screen.
   /// </summary>
   public Task GoToPairNewHearingAids(bool anyHiPaired)
   {
      if (!anyHiPaired)
      {
         return GoToPairingFlow();
      }
      
      return _navigationService.NavigateToAsync<PairNewHearingAidsViewModel>(_tag);
   }

   /// <summary>
   /// The unpaired screen is given a source value naming this entry point; the battery settings
   /// method below opens the same screen with a different source.
   /// </summary>
   public Task GoToHearingAidDetails(bool anyHiPaired)
   {
      if (!anyHiPaired)
      {
         return _navigationService.NavigateToAsync<UnpairedHearingAidsViewModel, UnpairedHearingAidsSource>(_tag, UnpairedHearingAidsSource.HearingAidsDetails);
      }

      return _navigationService.NavigateToAsync<HearingAidsDetailsViewModel>(_tag);
   }

   public Task GoToHearingAidTapControlSettings()
   {
      return _navigationService.NavigateToAsync<HearingAidsTapControlViewModel>(_tag);
   }

   public Task GoToHearingAidSettings()
   {
      return _navigationService.NavigateToAsync<HearingAidsSettingsViewModel>(_tag);
   }

   public Task GoToBatteryNotificationSettings(bool anyHiPaired)
   {
      if (!anyHiPaired)
      {
         return _navigationService.NavigateToAsync<UnpairedHearingAidsViewModel, UnpairedHearingAidsSource>(_tag, UnpairedHearingAidsSource.BatteryNotificationSettings);
      }

      return _navigationService.NavigateToAsync<BatteryNotificationSettingsViewModel>(_tag);
   }
   
   /// <summary>
   /// The whole pairing flow is awaited before any pages are removed, so cleanup runs only after
   /// Start's task completes; the optional callbacks are passed through unchanged.
   /// </summary>
   public async Task GoToPairingFlow(PairingFlowCallbacks? pairingFlowCallbacks = null)
   {
      await _pairingFlowFacade.Start(pairingFlowCallbacks);
      
      //We don't need the Pairing dialogs or Lite VM when come back to the app so just remove the pages.
      await _navigationService.RemovePagesAsync(_tag);
   }
}
