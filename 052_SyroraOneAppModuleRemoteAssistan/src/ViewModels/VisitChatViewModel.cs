/*
 * Drives the visit's text chat page: it shows the messenger's chat history, mirrors the left and
 * right indicator statuses from the indicators manager, and sends the typed text. The unsent text
 * lives in the messenger's Draft while the page is away: OnNavigatedTo loads it into MessageText
 * and BeforeNavigatedFrom writes it back. Sending also goes through Draft before the box is
 * cleared.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.Chat;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsStatus;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows;
using Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.HiIndicators;
using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

public class VisitChatViewModel : OneAppViewModel, INavigationAware, IContainBackButton
{
    private readonly ITextChatMessenger _textChatMessenger;
    private readonly Subject<Unit> _unfocusEditorObservable;
    private readonly ObservableAsPropertyHelper<HIStatusIndicatorMode> _leftIndicatorStatus;
    private readonly ObservableAsPropertyHelper<HIStatusIndicatorMode> _rightIndicatorStatus;

    private bool _disposed;
    
    public VisitChatViewModel(IVisitFlow visitFlow, 
                              ITextChatMessenger textChatMessenger,
                              IHiIndicatorsManager hiIndicatorsManager)
    {
        MessageText = string.Empty;
        _textChatMessenger = textChatMessenger;

        GoBackCommand = ReactiveCommand.CreateFromTask(visitFlow.GoBackAsync);
        SendMessageCommand = ReactiveCommand.CreateFromTask(SendMessageAsync);

        Messages = _textChatMessenger.ChatHistory;
        _unfocusEditorObservable = new();

        // ToPropertyEx backs the generated LeftIndicatorStatus and RightIndicatorStatus getters
        // with these helpers, which are disposed in Dispose to end their subscriptions.
        _leftIndicatorStatus = hiIndicatorsManager
                               .LeftStatus
                               .ToPropertyEx(this, viewModel => viewModel.LeftIndicatorStatus);

        _rightIndicatorStatus = hiIndicatorsManager
                                .RightStatus
                                .ToPropertyEx(this, viewModel => viewModel.RightIndicatorStatus);
    }

    public IObservable<Unit> UnfocusEditorObservable => _unfocusEditorObservable;
    public IObservableCollection<ChatMessage> Messages { get; }
    [Reactive] public string MessageText { get; set; }

    [ObservableAsProperty] public HIStatusIndicatorMode LeftIndicatorStatus { get; }
    [ObservableAsProperty] public HIStatusIndicatorMode RightIndicatorStatus { get; }

    public ICommand SendMessageCommand { get; }
    public ICommand GoBackCommand { get; }

    public void OnNavigatedTo()
    {
        MessageText = _textChatMessenger.Draft;
    }
    
    public void BeforeNavigatedFrom()
    {
        // Signals the view to drop editor focus before the draft is saved; in this class the
        // subject is pushed only here.
        _unfocusEditorObservable.OnNext(Unit.Default);
        _textChatMessenger.Draft = MessageText;
    }
    
    private async Task SendMessageAsync()
    {
        // Null or empty text does nothing: no draft is written and nothing is sent.
        if (string.IsNullOrEmpty(MessageText)) return;
        
        // The messenger sends its Draft rather than taking the text as an argument, so the draft
        // must be set before SendDraftMessage. The box is cleared only after sending completes, so
        // an exception leaves the text in place.
        _textChatMessenger.Draft = MessageText;
        await _textChatMessenger.SendDraftMessage();
        MessageText = string.Empty;
    }
    
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        
        // base.Dispose runs on every call, but this guard makes the subject and property helpers
        // get released once, and only when disposing is true.
        if (_disposed) return;
        if (disposing)
        {
            _unfocusEditorObservable.Dispose();
            _rightIndicatorStatus.Dispose();
            _leftIndicatorStatus.Dispose();
        }
        
        _disposed = true;
    }
}
