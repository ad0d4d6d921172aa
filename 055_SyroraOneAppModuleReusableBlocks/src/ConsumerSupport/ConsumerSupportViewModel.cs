/*
 * Holds the support address handed over by navigation and runs the mail command through the flow,
 * turning its result into the compose-failure flag.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.ConsumerSupport;

public sealed class ConsumerSupportViewModel : ReactiveObject, IContainBackButton, INavigationAware<string>
{
    private readonly IConsumerSupportFlow _flow;
    private string _email = string.Empty;
    private bool _isEmailCannotCompose;

    public ConsumerSupportViewModel(IConsumerSupportFlow flow)
    {
        _flow = flow;
        OpenEmailCommand = ReactiveCommand.CreateFromTask(OpenEmailAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand OpenEmailCommand { get; }

    public ICommand GoBackCommand { get; }

    /// <summary>
    /// Set when the phone could not open a mail composer; the view then shows the address to write to.
    /// </summary>
    public bool IsEmailCannotCompose
    {
        get => _isEmailCannotCompose;
        private set => this.RaiseAndSetIfChanged(ref _isEmailCannotCompose, value);
    }

    public string Email => _email;

    public void HandleInputParameter(string param)
    {
        // A null parameter becomes an empty address. Email is a plain getter, so the change is
        // announced by hand.
        _email = param ?? string.Empty;
        this.RaisePropertyChanged(nameof(Email));
    }

    private async Task OpenEmailAsync()
    {
        // Each successful compose resets the flag to false; it is set when the flow returns false,
        // e.g. on a phone without mail.
        IsEmailCannotCompose = !await _flow.ComposeSupportMailAsync(_email);
    }
}
