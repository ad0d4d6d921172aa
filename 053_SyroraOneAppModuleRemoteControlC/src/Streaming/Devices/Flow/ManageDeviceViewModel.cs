using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

/// <summary>
/// The sheet renaming one streaming device: the name is cut to the limit, save keeps it and closes the sheet.
/// </summary>
public sealed class ManageDeviceViewModel : ReactiveObject, INavigationAware<StreamingDevice>
{
    public const int MaximumNameLength = 20;

    public ManageDeviceViewModel(BottomSheetFlow flow)
    {
        SaveNameCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            if (Device != null && !string.IsNullOrWhiteSpace(DeviceName))
            {
                Device = Device with { Name = DeviceName.Trim() };
            }

            await flow.GoBackAsync();
        });
    }

    public int CharactersLimit => MaximumNameLength;

    [Reactive]
    public StreamingDevice Device { get; private set; }

    private string _deviceName;

    public string DeviceName
    {
        get => _deviceName;
        set => this.RaiseAndSetIfChanged(ref _deviceName, value is { Length: > MaximumNameLength } ? value[..MaximumNameLength] : value);
    }

    public ICommand SaveNameCommand { get; }

    public void HandleInputParameter(StreamingDevice param)
    {
        Device = param;
        DeviceName = param?.Name;
    }
}
