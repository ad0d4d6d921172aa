using System;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
//using Syrora.OneApp.Lib.InternalFramework.Async;
using Syrora.OneApp.Lib.Networking.Contracts.ConsumerSupport;
using Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport.VideoInstructions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.AboutTheApp.Core.HelpAndSupport;

/// <summary>
/// Defines the <see cref="HelpAndSupportViewModel" />
/// </summary>
public sealed class HelpAndSupportViewModel : OneAppViewModel, IContainBackButton, IContainAlertBar
{
    /// <summary>
    /// Defines the _consumerSupportEmailFacade
    /// </summary>
    private readonly IConsumerSupportEmailFacade _consumerSupportEmailFacade;

    /// <summary>
    /// Defines the _flow
    /// </summary>
    private readonly IHelpAndSupportFlow _flow;

    /// <summary>
    /// Defines the _marketingDocumentExplorer
    /// </summary>
    private readonly IMarketingDocumentExplorer _marketingDocumentExplorer;

    /// <summary>
    /// Defines the _videoInstructionsFacade
    /// </summary>
    private readonly IVideoInstructionsFacade _videoInstructionsFacade;

    /// <summary>
    /// Initializes a new instance of the <see cref="HelpAndSupportViewModel"/> class.
    /// </summary>
    /// <param name="flow">The <see cref="IHelpAndSupportFlow"/>.</param>
    /// <param name="marketingDocumentExplorer">The <see cref="IMarketingDocumentExplorer"/>.</param>
    /// <param name="consumerSupportEmailFacade">The <see cref="IConsumerSupportEmailFacade"/>.</param>
    /// <param name="alertBarViewModelBuilder">The <see cref="IAlertBarViewModelBuilder"/>.</param>
    /// <param name="videoInstructionsFacade">The <see cref="IVideoInstructionsFacade"/>.</param>
    public HelpAndSupportViewModel(
        IHelpAndSupportFlow flow,
        IMarketingDocumentExplorer marketingDocumentExplorer,
        IConsumerSupportEmailFacade consumerSupportEmailFacade,
        IAlertBarViewModelBuilder alertBarViewModelBuilder,
        IVideoInstructionsFacade videoInstructionsFacade)
    {
        _consumerSupportEmailFacade = consumerSupportEmailFacade;
        _videoInstructionsFacade = videoInstructionsFacade;
        _flow = flow;
        _marketingDocumentExplorer = marketingDocumentExplorer;

        // GoBackCommand has no execution blocker and no busy flag, so back navigation stays
        // available while any of the other commands is running.
        GoBackCommand = ReactiveCommand.Create(flow.GoBackAsync);

        // Each loading command shares WithExecutionBlocker(this), so while one runs the others on
        // this screen are expected to stay disabled, which stops a double tap from opening two
        // documents or popups at once.
        OpenIfuCommand = ReactiveCommand
            .CreateFromTask(OpenIfu)
            .WithIsExecutingProperty(this, vm => vm.IfuLoadingInProgress)
            .WithExecutionBlocker(this);

        GoToConsumerSupportCommand = ReactiveCommand
            .CreateFromTask(GoToConsumerSupportAsync)
            .WithIsExecutingProperty(this, vm => vm.IsConsumerSupportInProgress)
            .WithExecutionBlocker(this);

        // Troubleshooting is a plain navigation and gets no busy property; only the blocker keeps
        // it from overlapping the network-backed commands.
        GoToTroubleshootingCommand = ReactiveCommand
            .CreateFromTask(GoToTroubleshooting)
            .WithExecutionBlocker(this);

        OpenVideoInstructionsCommand = ReactiveCommand
            .CreateFromTask(OpenVideoInstructionsAsync)
            .WithIsExecutingProperty(this, vm => vm.VideoInstructionsLoadingInProgress)
            .WithExecutionBlocker(this);

        // These three lookups start once, when the view model is built, and are not refreshed;
        // until each task completes, the bound property holds its default (false or null), so the
        // video and email entries start hidden.
        videoInstructionsFacade
            .CheckIfVideoInstructionsAreAvailable()
            .ToObservable()
            .ToPropertyEx(this, viewModel => viewModel.VideoInstructionsAvailable);

        // This result is never null in practice, because the facade falls back to a localized
        // label when no label is configured.
        videoInstructionsFacade
            .CheckIfLabelIsAvailable()
            .ToObservable()
            .ToPropertyEx(this, viewModel => viewModel.VideoInstructionsLabel);

        consumerSupportEmailFacade
            .CheckIfConsumerSupportIsAvailable()
            .ToObservable()
            .ToPropertyEx(this, viewModel => viewModel.IsCustomerSupportEmailAvailable);

        AlertBarViewModel = alertBarViewModelBuilder.Build();
    }

    private Task GoToTroubleshooting()
        => _flow.GoToTroubleshooting();
    
    /// <summary>
    /// Gets the AlertBarViewModel.
    /// </summary>
    public IAlertBarViewModel AlertBarViewModel { get; }

    /// <summary>
    /// Gets the GoBackCommand.
    /// </summary>
    public ICommand GoBackCommand { get; }

    /// <summary>
    /// Gets the GoToConsumerSupportCommand.
    /// </summary>
    public ICommand GoToConsumerSupportCommand { get; }

    /// <summary>
    /// Gets the OpenIfuCommand.
    /// </summary>
    public ICommand OpenIfuCommand { get; }

    /// <summary>
    /// Gets the OpenVideoInstructionsCommand.
    /// </summary>
    public ICommand OpenVideoInstructionsCommand { get; }

    /// <summary>
    /// Gets the GoToTroubleshootingCommand.
    /// </summary>
    public ICommand GoToTroubleshootingCommand { get; }

    /// <summary>
    /// Gets a value indicating whether IsCustomerSupportEmailAvailable.
    /// </summary>
    [ObservableAsProperty]
    public bool IsCustomerSupportEmailAvailable { get; }

    /// <summary>
    /// Gets a value indicating whether IfuLoadingInProgress.
    /// </summary>
    [ObservableAsProperty]
    public bool IfuLoadingInProgress { get; }

    /// <summary>
    /// Gets a value indicating whether VideoInstructionsLoadingInProgress.
    /// </summary>
    [ObservableAsProperty]
    public bool VideoInstructionsLoadingInProgress { get; }

    /// <summary>
    /// Gets a value indicating whether VideoInstructionsAvailable.
    /// </summary>
    [ObservableAsProperty]
    public bool VideoInstructionsAvailable { get; }

    /// <summary>
    /// Gets the VideoInstructionsLabel.
    /// </summary>
    [ObservableAsProperty]
    public string? VideoInstructionsLabel { get; }

    /// <summary>
    /// Gets a value indicating whether IsConsumerSupportInProgress.
    /// </summary>
    [ObservableAsProperty]
    public bool IsConsumerSupportInProgress { get; }

    /// <summary>
    /// The GoToConsumerSupportAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    private async Task GoToConsumerSupportAsync()
    {
        // The facade reports its outcome through OperationResult instead of throwing, so the
        // switch below decides which screen or popup follows.
        var consumerSupportFacadeParameter = await _consumerSupportEmailFacade.GetConsumerSupportEmail();

        // Failed is read as no connectivity; any result other than Failed or Succeeded, including
        // a future enum value, falls through to the service-unavailable popup.
        var goToSupportAsync =
            consumerSupportFacadeParameter.OperationResult switch
            {
                OperationResult.NoInternet =>
                    _flow.NotifyNoInternet(),
                OperationResult.Success =>
                    _flow.GoToConsumerSupport(consumerSupportFacadeParameter.ConsumerSupportEmail),
                _ =>
                    _flow.NotifyServiceUnavailable()
            };

        // The chosen task is awaited here so the command, and its IsConsumerSupportInProgress
        // flag, stays busy until the navigation or popup call completes.
        await goToSupportAsync;
    }

    /// <summary>
    /// The OpenIfu.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    private Task OpenIfu() =>
        _marketingDocumentExplorer.Open(
            MarketingDocumentType.InstructionForUse,
            _flow.NotifyNoInternet,
            _flow.NotifyServiceUnavailable);

    /// <summary>
    /// The OpenVideoInstructionsAsync.
    /// </summary>
    /// <returns>The <see cref="Task"/>.</returns>
    private Task OpenVideoInstructionsAsync() =>
        _videoInstructionsFacade.Open(
            _flow.NotifyNoInternet,
            _flow.NotifyServiceUnavailable);
}
