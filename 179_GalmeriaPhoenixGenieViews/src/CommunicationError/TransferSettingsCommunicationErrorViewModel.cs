/*
 * Adapts the shared communication error dialog to a failed settings transfer. The constructor
 * passes its dependencies straight to the base, with null as the final argument, and sets the
 * retry button's label to the reconnect text. The general label comes from a transfer-specific
 * resource. CreateMessages ignores the error code, so every code shows the same reconnect and
 * no-connection lines at error level.
 */
using System;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.CommunicationError;

[Export(typeof(TransferSettingsCommunicationErrorViewModel), IsSingleton = false)]
public class TransferSettingsCommunicationErrorViewModel : CommunicationErrorViewModel
{
    [ImportingConstructor]
    public TransferSettingsCommunicationErrorViewModel(
        Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
        Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
        IViewModelSupport viewModelSupport,
        Lazy<ISelectionSupport> selectionSupport,
        Lazy<IConnectManager> connectManager,
        Lazy<ITelririaProgrammerManager> telririaProgrammerManager) : base(
        communicationDevicesProvider,
        remoteAssistanceStatus,
        viewModelSupport,
        selectionSupport,
        connectManager,
        telririaProgrammerManager, null)
    {
        RetryResourceKey = "String.Common.Command.Reconnect.Label";
    }

    protected override string CreateGeneralErrorLabel() => 
        GetLocalizedString("String.CommunicationError.Message.TransferSettings.General");

    /// <summary>
    /// The code parameter is unused here; a new two-element array is built on each call.
    /// </summary>
    protected override Message[] CreateMessages(CommunicationErrorCode code) => 
        new[]
        {
            new Message { LabelKey = "String.CommunicationError.Message.TransferSettings.Reconnect", Level = Message.LogLevel.Error },
            new Message { LabelKey = "String.CommunicationError.Message.TransferSettings.NoConnection", Level = Message.LogLevel.Error }
        };
}
