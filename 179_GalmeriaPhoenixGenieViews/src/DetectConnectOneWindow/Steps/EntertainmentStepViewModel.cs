/*
 * Step view model shown while connecting. It supplies a fixed connecting message key and reports
 * every capability as off, except previewing the selected instruments. It has no commands of its
 * own beyond those from the base class. It is exported as non-singleton, so each call to the
 * parameterless factory delegate produces a fresh instance.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps;

[Export(new[] { typeof(EntertainmentStepViewModel), typeof(IEntertainmentStepViewModel) }, IsSingleton = false)]
public class EntertainmentStepViewModel : PhoenixViewModelBase, IEntertainmentStepViewModel
{
    [ImportingConstructor]
    public EntertainmentStepViewModel(IViewModelSupport viewModelSupport) : base(viewModelSupport)
    {
    }

    UICollection<IUICommand> IOneWindowStepViewModel.Commands => Commands;

    public string? MessageKey => "String.ConnectDetect.Connecting.Message";

    public ReadOnlySideable<bool> CanChangeSelection { get; } = new();

    public bool CanCancel => false;

    public bool CanPreviewSelectedInstruments => true;

    public bool DisplaySelectedInstrumentDetails => false;

    public bool CanChangeFittingLevel => false;

    public bool CanDisplayNotifications => false;

    public IReadOnlyCollection<string> NotificationsFilter { get; } = Array.Empty<string>();

    public bool ShallUpdateDemoFlexUpdateButtonDescription => false;

    public string? FooterLabel => null;

    [ImportingFactory]
    public delegate IEntertainmentStepViewModel Factory();
}
