/*
 * Step view model for the wireless programmer. It shows a header with the formatted peer id, fixed
 * content lines, and a single preferred Continue command. Continue invokes the callback passed
 * through the factory delegate, so the caller decides what happens next. The header is set in
 * Initialize, so it stays null until Initialize has run. The content lines are built once for each
 * instance by the property initializer.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;

[Export(new[] { typeof(TelririaProgrammerStepViewModel), typeof(ITelririaProgrammerStepViewModel) }, IsSingleton = false)]
public class TelririaProgrammerStepViewModel : PhoenixViewModelBase, ITelririaProgrammerStepViewModel
{
    private readonly Action continueCallback;

    private readonly ITelririaProgrammerManager telririaProgrammerManager;

    private IUICommand? continueCommand;

    [ImportingConstructor]
    public TelririaProgrammerStepViewModel(Action continueCallback, ITelririaProgrammerManager telririaProgrammerManager,
        IViewModelSupport viewModelSupport) : base(viewModelSupport)
    {
        this.continueCallback = continueCallback;
        this.telririaProgrammerManager = telririaProgrammerManager;
    }

    public override void Initialize()
    {
        base.Initialize();

        // The localized format string receives the formatted peer id as its only argument.
        string headerLabel = string.Format(GetLocalizedString("String.ConnectDetect.Wireless.TelririaProgrammer.PeerId.Format(PeerId)"),
            telririaProgrammerManager.GetFormattedPeerId());

        HeaderMessageLine = new Message { Label = headerLabel };
    }

    protected override void AddCommands()
    {
        base.AddCommands();
        // Continue is always executable and always available, and it is marked as the preferred
        // command.
        continueCommand = new UICommand(ExecuteContinue, CanExecuteContinue, IsContinueAvailable) { Id = "Continue", LabelKey = "String.ConnectDetect.Continue.Label", IsPreferred = true };
        Commands.Add(continueCommand);
    }

    private void ExecuteContinue()
    {
        continueCallback();
    }

    private bool CanExecuteContinue()
    {
        return true;
    }

    private bool IsContinueAvailable()
    {
        return true;
    }

    // Message.Empty entries separate the three groups. The two middle lines use Level 2 and the
    // outer lines use Level 1.
    private static IEnumerable<Message> GetContentMessages()
    {
        return [
            new Message { LabelKey = "String.ConnectDetect.Wireless.TelririaProgrammer.Message.1", Level = 1 },
            Message.Empty,
            new Message { LabelKey = "String.ConnectDetect.Wireless.TelririaProgrammer.Message.2.1", Level = 2 },
            new Message { LabelKey = "String.ConnectDetect.Wireless.TelririaProgrammer.Message.2.2", Level = 2 },
            Message.Empty,
            new Message { LabelKey = "String.ConnectDetect.Wireless.TelririaProgrammer.Message.3", Level = 1 }
        ];
    }

    UICollection<IUICommand> IOneWindowStepViewModel.Commands => Commands;

    public ReadOnlySideable<bool> CanChangeSelection { get; } = new();

    public bool CanCancel => true;

    public bool CanPreviewSelectedInstruments => false;

    public bool DisplaySelectedInstrumentDetails => false;

    public bool CanChangeFittingLevel => false;

    public bool CanDisplayNotifications => false;

    public IReadOnlyCollection<string> NotificationsFilter { get; } = Array.Empty<string>();

    public bool ShallUpdateDemoFlexUpdateButtonDescription => false;

    public string? FooterLabel => null;

    public sealed override string HelpId => "Help.7_Detection";

    // The setter is private, and this property is assigned only in Initialize.
    public Message? HeaderMessageLine { get; private set; }

    public IEnumerable<Message> ContentMessageLines { get; } = GetContentMessages();

    public string? MessageIconKey => null;

    [ImportingFactory]
    public delegate ITelririaProgrammerStepViewModel Factory(Action continueCallback);
}
