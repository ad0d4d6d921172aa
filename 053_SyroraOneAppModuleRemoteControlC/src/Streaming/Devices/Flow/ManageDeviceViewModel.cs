/*
 * Backs the rename sheet for a single streaming device. Navigation hands over the device through
 * HandleInputParameter, which stores it and prefills the editable name. Saving forces validation,
 * then stops if there is no device or the name breaks a rule. Otherwise it stores the trimmed name
 * under the device's MAC address string. Only after that save completes does it notify the refresh
 * notifier and close the sheet.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Validation;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using Syrora.OneApp.Module.RemoteControl.Core.Common.ValidationRules;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

/// <summary>
/// The sheet renaming one streaming device: a valid name (not empty, within the limit) is saved for the device's
/// address, the devices list is told to show it, and the sheet closes.
/// </summary>
public sealed class ManageDeviceViewModel : ReactiveObject, INavigationAware<StreamingDevice>
{
    /// <summary>
    /// Feeds the max-length rule and, through CharactersLimit, the view.
    /// </summary>
    public const int MaximumNameLength = 20;

    public ManageDeviceViewModel(BottomSheetFlow flow, IStreamingService streamingService,
        IStreamingDevicesNameRefreshNotifier nameRefreshNotifier, ILocalizer localizer)
    {
        DeviceName = new ValidatableObject<string>()
            .AddRule(new NotEmptyRule(localizer.GetString("RemoteControl_ManageDeviceBottomSheet_EmptyValidationError")))
            .AddRule(new MaxLengthRule(MaximumNameLength, localizer.GetString("RemoteControl_ManageDeviceBottomSheet_MaxLengthValidationError")));
        SaveNameCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            DeviceName.ForceValidation();
            if (Device == null || !DeviceName.IsValid)
            {
                return;
            }

            // The rules checked the untrimmed value; only the stored name is trimmed.
            await streamingService.SaveDeviceNameAsync(DeviceName.Value.Trim(), Device.MacAddress.ToString());
            nameRefreshNotifier.NotifyStreamingDeviceNameChanged();
            await flow.GoBackAsync();
        });
    }

    public int CharactersLimit => MaximumNameLength;

    [Reactive]
    public StreamingDevice Device { get; private set; }

    public ValidatableObject<string> DeviceName { get; }

    public ICommand SaveNameCommand { get; }

    public void HandleInputParameter(StreamingDevice param)
    {
        Device = param;
        // A null parameter leaves Device null, so any save returns early.
        DeviceName.Value = param?.Name;
    }
}
