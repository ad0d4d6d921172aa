using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Enums;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Lib.UI.VisualLayer.Styles;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;

public partial class StreamingDevicesBottomSheet : OneAppBottomSheetPopup
{
}
