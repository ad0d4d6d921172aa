/*
 * Drives the consent screen. Agreeing grants remote-assistance consent and moves the consent flow
 * forward, disagreeing rejects consent and goes back, and a separate command opens the privacy
 * notice. The agree path first hands the grant step to the no-internet popup facade, and a grant
 * that does not return Granted starts the service-not-available popup instead of proceeding. Agree
 * and disagree each publish their own executing flag, so the view can show progress for each
 * button.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.RemoteAssistance.Core.Consents;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows.Consent;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding;

public sealed class ConsentViewModel : OneAppViewModel, IContainBackButton, IContainAlertBar
{
    private readonly IConsentFlow _consentFlow;
    private readonly IRemoteAssistanceConsentFacade _consentFacade;
    private readonly INoInternetPopupFacade _noInternetPopupFacade;
    private readonly IServiceNotAvailablePopupFacade _serviceNotAvailablePopupFacade;

    /// <summary>
    /// Both flags are fed by WithIsExecutingProperty in the constructor and are true only while the
    /// matching command runs.
    /// </summary>
    [ObservableAsProperty] public bool IsAgreeCommandExecuting { get; private set; }
    [ObservableAsProperty] public bool IsDisagreeCommandExecuting { get; private set; }
    [Reactive] public string PrivacyData { get; set; }

    public ConsentViewModel(IConsentFlow consentFlow,
        IRemoteAssistanceConsentFacade consentFacade, INoInternetPopupFacade noInternetPopupFacade,
        ILocalizer localizer, IServiceNotAvailablePopupFacade serviceNotAvailablePopupFacade,
        IAlertBarViewModelBuilder alertBarViewModelBuilder)
    {
        _consentFlow = consentFlow;
        _consentFacade = consentFacade;
        _noInternetPopupFacade = noInternetPopupFacade;
        _serviceNotAvailablePopupFacade = serviceNotAvailablePopupFacade;
        
        // The localized paragraph is used as a format string, with the localized privacy-notice
        // label as its only argument. A placeholder index above 0 in that paragraph would make
        // string.Format throw.
        PrivacyData = string.Format(localizer.GetString("RemoteAssistance_Consent_Paragraph_3"),
            localizer.GetString("Common_PrivacyNotice"));

        AgreeCommand = ReactiveCommand
                      .CreateFromTask(RunGrantConsentCheckAsync)
                      .WithExecutionBlocker(this)
                      .WithIsExecutingProperty(this, vm => vm.IsAgreeCommandExecuting);

        DisagreeCommand = ReactiveCommand
                         .CreateFromTask(RejectConsentAndProceedAsync)
                         .WithExecutionBlocker(this)
                         .WithIsExecutingProperty(this, vm => vm.IsDisagreeCommandExecuting);

        OpenPrivacyNoticeCommand = ReactiveCommand
                  .CreateFromTask(consentFlow.ShowPrivacyNoticeAsync)
                  .WithExecutionBlocker(this);

        GoBackCommand = ReactiveCommand.CreateFromTask(_consentFlow.GoBackAsync);
        
        AlertBarViewModel = alertBarViewModelBuilder.Build();
    }

    public ICommand AgreeCommand { get; }
    public ICommand DisagreeCommand { get; }
    public ICommand GoBackCommand { get; }
    public ICommand OpenPrivacyNoticeCommand { get; }
    public IAlertBarViewModel AlertBarViewModel { get; }

    private Task RunGrantConsentCheckAsync() =>
        _noInternetPopupFacade.RunIfInternetAvailable(GrantConsentAndProceedAsync);

    private async Task GrantConsentAndProceedAsync()
    {
        var isConsentGranted = await _consentFacade.GrantAsync();

        // Only ConsentStatus.Granted proceeds through the consent flow. Every other status falls
        // to the default branch and shows the service-not-available popup.
        switch (isConsentGranted)
        {
            case ConsentStatus.Granted:
                await _consentFlow.ProceedAsync();
                break;
            default:
                await _serviceNotAvailablePopupFacade.Start();
                break;
        }
    }

    private async Task RejectConsentAndProceedAsync()
    {
        // The rejection is awaited before navigating back, so if RejectAsync throws, the back
        // navigation is never reached.
        await _consentFacade.RejectAsync();
        await _consentFlow.GoBackAsync();
    }
}
