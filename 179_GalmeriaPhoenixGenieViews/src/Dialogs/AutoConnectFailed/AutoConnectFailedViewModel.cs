/*
 * Backs an information-level confirmation dialog that is shown when automatic connection to the
 * last communication device fails. Initialize loads the programming device strategy configuration
 * and then fills MessageLines with a header, a blank line and a medium-specific error line. That
 * last line is a localized template filled with the localized name of the last device's medium. Ok
 * closes the dialog with true. The Ok action and its availability are virtual so that subclasses
 * can change them.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using static Galmeria.Phoenix.Configuration.FeatureToggles.FeatureName;

namespace Galmeria.Phoenix.GenieViews.Dialogs.AutoConnectFailed;

[Export(typeof(AutoConnectFailedViewModel), IsSingleton = false)]
public class AutoConnectFailedViewModel : ConfirmationDialogViewModelBase
{
    private readonly Lazy<ICommunicationDevicesProvider> communicationDevicesProvider;
    private readonly Lazy<IConfigurationManagerSupport> configurationManagerSupport;
    private ProgrammingDeviceStrategyConfiguration programmingDeviceStrategyConfiguration;

    /// <summary>
    /// Get-only and created once; SetMessageLines appends to it, so the lines would accumulate if
    /// Initialize ran again.
    /// </summary>
    public UICollection<UIDataItem> MessageLines { get; } = new();

    [ImportingConstructor]
    public AutoConnectFailedViewModel(
        IViewModelSupport viewModelSupport,
        Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
        Lazy<IConfigurationManagerSupport> configurationManagerSupport)
        : base(viewModelSupport)
    {
        this.communicationDevicesProvider = communicationDevicesProvider;
        this.configurationManagerSupport = configurationManagerSupport;
        Severity = Severity.Information;
    }
        
    protected virtual bool CanExecuteOk()
    {
        return true;
    }

    public override void Initialize()
    {
        base.Initialize();
        programmingDeviceStrategyConfiguration = configurationManagerSupport.Value.LoadConfigurationDocument<ProgrammingDeviceStrategyConfiguration>("ProgrammingDeviceStrategyConfiguration", "CommonUI");
        SetMessageLines();
    }

    private void SetMessageLines()
    {
        MessageLines.AddRange(new[]
        {
            new Message
            {
                LabelKey = "String.ConnectDetect.Message.AutoConnectFailed.Header",
                Level = Message.LogLevel.Error
            },
            Message.Empty
        });

        // Both the medium and IsWireless come from LastCommunicationDevice, which must be set when
        // the dialog initializes.
        var medium = communicationDevicesProvider.Value.LastCommunicationDevice.Medium;

        var mediumName = communicationDevicesProvider.Value.LastCommunicationDevice.IsWireless
            ? "WirelessMedium"
            : "WiredMedium";

        String messageText = null;

        // Wired devices always use the plain key. Wireless devices use the key with the
        // "ZENTATRA." segment only when the feature is enabled, for example
        // "String.ConnectDetect.Message.AutoConnectFailed.ZENTATRA.WirelessMedium.Format(MediumName)".
        if (mediumName == "WiredMedium")
        {
            messageText = GetLocalizedString($"String.ConnectDetect.Message.AutoConnectFailed.{mediumName}.Format(MediumName)");
        }
        else
        {
            messageText = IsFeatureEnabled(FeatureNFE)
                ? GetLocalizedString($"String.ConnectDetect.Message.AutoConnectFailed.ZENTATRA.{mediumName}.Format(MediumName)")
                : GetLocalizedString($"String.ConnectDetect.Message.AutoConnectFailed.{mediumName}.Format(MediumName)");
        }

        var mediumResource = GetLocalizedString($"String.CommunicationMedium.{medium}");
        // string.Format puts the localized medium name into the template's {0}; a template without
        // a placeholder is returned unchanged.
        var mediumMessage = string.Format(messageText, mediumResource);
        MessageLines.Add(new Message { Label = mediumMessage, Level = Message.LogLevel.Error });
    }
    protected override void AddCommands()
    {
        base.AddCommands();

        // Ok is always enabled unless a subclass overrides CanExecuteOk.
        Commands.Add(new UICommand(OkAction, CanExecuteOk)
        {
            Id = "Ok",
            LabelKey = "String.Common.Command.Ok.Label"
        });
    }
        
    protected virtual void OkAction()
    {
        DialogResult = true;
    }
}
