/*
 * Backs the remote-assistance welcome screen, mapping back, start-visit, learn-more, sign-in and
 * create-account actions onto the before-the-visit flow. Sign-in and create-account each publish a
 * loading flag while their command runs. The login state is not looked up here: the screen
 * receives an observable of it as its navigation parameter and mirrors it into IsUserLogged.
 */
using System;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

public sealed class WelcomeScreenViewModel : OneAppViewModel, INavigationAware<IObservable<bool>>,
    IContainBackButton, IContainAlertBar
{
    [ObservableAsProperty] public bool IsUserLogged { get; private set; }
    public IAlertBarViewModel AlertBarViewModel { get; }
    public ICommand GoBackCommand { get; }
    public ICommand GoToVisitCommand { get; }
    public ICommand CreateAccountCommand { get; }
    public ICommand SignInCommand { get; }
    public ICommand LearnMoreCommand { get; }
    [ObservableAsProperty] public bool IsSignInLoading { get; }
    [ObservableAsProperty] public bool IsSignUpLoading { get; }

    public WelcomeScreenViewModel(IBeforeTheVisitFlow beforeTheVisitFlow, IAlertBarViewModelBuilder alertBarViewModelBuilder)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(beforeTheVisitFlow.GoBackAsync).WithExecutionBlocker(this);
        GoToVisitCommand = ReactiveCommand.CreateFromTask(beforeTheVisitFlow.GoNextAsync).WithExecutionBlocker(this);
        LearnMoreCommand =
                ReactiveCommand.CreateFromTask(() =>
                    beforeTheVisitFlow.OpenTopicAsync(BeforeTheVisitTopic.LearnMore)).WithExecutionBlocker(this);
        // IsSignInLoading follows this command's executing state; create-account uses
        // IsSignUpLoading the same way.
        SignInCommand =
            ReactiveCommand.CreateFromTask(() => beforeTheVisitFlow.OpenTopicAsync(BeforeTheVisitTopic.SignIn))
              .WithIsExecutingProperty(this, x => x.IsSignInLoading)
              .WithExecutionBlocker(this);

        CreateAccountCommand =
            ReactiveCommand.CreateFromTask(() => beforeTheVisitFlow.OpenTopicAsync(BeforeTheVisitTopic.CreateAccount))
               .WithIsExecutingProperty(this, x => x.IsSignUpLoading)
               .WithExecutionBlocker(this);
               
        AlertBarViewModel = alertBarViewModelBuilder.Build();
    }

    public void HandleInputParameter(IObservable<bool> isUserLoggedIn)
    {
        // ToPropertyEx delivers each value on the main-thread scheduler before setting
        // IsUserLogged, so change notifications reach the view on the UI thread. The returned
        // subscription is kept in Subscriptions. Until the first value arrives, the property stays
        // false.
        var sub = isUserLoggedIn.ToPropertyEx(this, vm => vm.IsUserLogged, scheduler: RxApp.MainThreadScheduler);
        Subscriptions.Add(sub); 
    }
}
