/*
 * Lets the user pick the TV's connector and then shows the matching connection screen.
 * ConnectToTvSetViewModel builds one command per connector at construction, and each command asks
 * the shared flow to go to that connector's solution. The connector screens derive from
 * VideoTutorialViewModel, which holds an optional tutorial link and a command that opens it in the
 * browser. The four sealed subclasses only forward their dependencies.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Syrora.OneApp.Module.Contracts.Troubleshooting;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.ConnectToTv;

/// <summary>
/// Connect the TV adapter to the TV set: one entry per connector the TV has.
/// </summary>
public sealed class ConnectToTvSetViewModel : TroubleshootingStepViewModel
{
    public ConnectToTvSetViewModel(ITroubleshootingFlow flow) : base(flow)
    {
        // Each lambda passes a fixed solution value, so the four commands differ only in their
        // target. While a navigation task runs, ReactiveCommand reports CanExecute as false, so a
        // second tap does not start another navigation.
        ToslinkCommand = ReactiveCommand.CreateFromTask(() => flow.GoToSolutionAsync(TroubleshootingSolution.ConnectTvaToslink));
        RcaCommand = ReactiveCommand.CreateFromTask(() => flow.GoToSolutionAsync(TroubleshootingSolution.ConnectTvaRca));
        ScartCommand = ReactiveCommand.CreateFromTask(() => flow.GoToSolutionAsync(TroubleshootingSolution.ConnectTvaScart));
        MiniJackCommand = ReactiveCommand.CreateFromTask(() => flow.GoToSolutionAsync(TroubleshootingSolution.ConnectTvaMiniJack));
    }

    public ICommand ToslinkCommand { get; }
    public ICommand RcaCommand { get; }
    public ICommand ScartCommand { get; }
    public ICommand MiniJackCommand { get; }
}

/// <summary>
/// A TV adapter screen with an optional video tutorial: the tutorial button is shown while a link is set and opens
/// it in the browser.
/// </summary>
public abstract class VideoTutorialViewModel : TroubleshootingStepViewModel
{
    private Uri? _videoLink;

    protected VideoTutorialViewModel(ITroubleshootingFlow flow, IWebBrowser webBrowser) : base(flow)
    {
        // The link is read when the command runs, not when it is built, so a link set later is
        // used. With no link the command completes at once and opens nothing.
        OpenVideoLinkCommand = ReactiveCommand.CreateFromTask(
            () => VideoLink == null ? Task.CompletedTask : webBrowser.OpenLinkAsync(VideoLink.ToString()));
    }

    public Uri? VideoLink
    {
        get => _videoLink;
        // Raises PropertyChanged only when the new Uri differs, so views bound to the link update
        // when it is set or cleared.
        set => this.RaiseAndSetIfChanged(ref _videoLink, value);
    }

    public ICommand OpenVideoLinkCommand { get; }
}

public sealed class ConnectTvaToslinkViewModel : VideoTutorialViewModel
{
    public ConnectTvaToslinkViewModel(ITroubleshootingFlow flow, IWebBrowser webBrowser) : base(flow, webBrowser) { }
}

public sealed class ConnectTvaRcaViewModel : VideoTutorialViewModel
{
    public ConnectTvaRcaViewModel(ITroubleshootingFlow flow, IWebBrowser webBrowser) : base(flow, webBrowser) { }
}

public sealed class ConnectTvaScartViewModel : VideoTutorialViewModel
{
    public ConnectTvaScartViewModel(ITroubleshootingFlow flow, IWebBrowser webBrowser) : base(flow, webBrowser) { }
}

public sealed class ConnectTvaMiniJackViewModel : VideoTutorialViewModel
{
    public ConnectTvaMiniJackViewModel(ITroubleshootingFlow flow, IWebBrowser webBrowser) : base(flow, webBrowser) { }
}
