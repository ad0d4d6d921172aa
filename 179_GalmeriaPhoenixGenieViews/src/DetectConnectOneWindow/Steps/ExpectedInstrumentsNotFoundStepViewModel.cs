/*
 * Step view model for the case where the expected instruments were not found. It reuses the
 * auto-connect-failed view model and adapts its messages and commands to the one-window step
 * interface. The inherited OK command is never executable. Instead, a Detect Again command logs
 * the click, clears the detected instruments and asks the command wrapper to retry, and it is
 * enabled only while the view model is not busy. Cancel publishes a failed completion event for
 * the active fitting session. The header is taken from the first message line and the content from
 * the lines after the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Dialogs.AutoConnectFailed;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;

[Export(new[] { typeof(ExpectedInstrumentsNotFoundStepViewModel), typeof(IExpectedInstrumentsNotFoundStepViewModel) }, IsSingleton = false)]
public class ExpectedInstrumentsNotFoundStepViewModel : AutoConnectFailedViewModel, IExpectedInstrumentsNotFoundStepViewModel
{
    private readonly IDetectConnectUsageLogger detectConnectUsageLogger;

    private readonly Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper;

    private readonly Lazy<IKnowDetectedInstruments> knowDetectedInstruments;

    [ImportingConstructor]
    public ExpectedInstrumentsNotFoundStepViewModel(DetectConnectUsageLogger.Factory detectConnectUsageLoggerFactory, IViewModelSupport viewModelSupport,
        Lazy<ICommunicationDevicesProvider> communicationDevicesProvider, Lazy<IConfigurationManagerSupport> configurationManagerSupport,
        Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper, Lazy<IKnowDetectedInstruments> knowDetectedInstruments) : base(
        viewModelSupport, communicationDevicesProvider, configurationManagerSupport)
    {
        // Usage logging is attributed to the one-window view name, not to this class.
        detectConnectUsageLogger = detectConnectUsageLoggerFactory(nameof(DetectConnectOneWindowView));
        this.detectConnectCommandWrapper = detectConnectCommandWrapper;
        this.knowDetectedInstruments = knowDetectedInstruments;
        // Neither side can change selection in this step.
        CanChangeSelection = new ReadOnlySideable<bool>(false, false);
    }

    public void Cancel()
    {
        // Success is false, so anything listening for this event sees the flow end unsuccessfully.
        PublishEvent(new UiConnectFlowCompletedEvent { FittingSessionId = ActiveFittingSessionId, Success = false });
    }

    bool IOneWindowStepViewModel.CanCancel => true;

    protected override bool CanExecuteOk()
    {
        // Because OK never runs here, Detect Again and Cancel are the only ways to move on from
        // this step.
        return false;
    }


    protected override void AddCommands()
    {
        base.AddCommands();
        Commands.Add(new UICommand(ExecuteDetectAgain, CanExecuteDetectAgain)
        {
            Id = "Detect",
            LabelKey = "String.ConnectDetect.DetectAgain.Label"
        });
    }

    private void ExecuteDetectAgain()
    {
        detectConnectUsageLogger.LogButtonClicked("Detect");
        // The list is cleared before the retry starts, so the new detection does not start with
        // the previous results.
        knowDetectedInstruments.Value.ClearDetectedInstruments();
        detectConnectCommandWrapper.Value.ExecuteRetry();
    }

    private bool CanExecuteDetectAgain()
    {
        return !IsBusy();
    }

    UICollection<IUICommand> IOneWindowStepViewModel.Commands => Commands;

    public ReadOnlySideable<bool> CanChangeSelection { get; }

    public bool CanPreviewSelectedInstruments => false;

    public bool DisplaySelectedInstrumentDetails => false;

    public bool CanChangeFittingLevel => false;

    public bool CanDisplayNotifications => false;

    public IReadOnlyCollection<string> NotificationsFilter { get; } = Array.Empty<string>();

    public bool ShallUpdateDemoFlexUpdateButtonDescription => false;

    public sealed override string HelpId => "Help.7_Detection";

    public Message? HeaderMessageLine => MessageLines.FirstOrDefault() as Message;

    // The first two lines are skipped, and lines that are not Message are filtered out, which is
    // why the null-forgiving operator is used. For example, [H, X, A, B] gives [A, B].
    public IEnumerable<Message> ContentMessageLines => MessageLines.Skip(2).Select((x) => x as Message).Where(x => x != null)!;

    public string? FooterLabel => null;

    public string? MessageIconKey => null;

    [ImportingFactory]
    public delegate IExpectedInstrumentsNotFoundStepViewModel Factory();
}
