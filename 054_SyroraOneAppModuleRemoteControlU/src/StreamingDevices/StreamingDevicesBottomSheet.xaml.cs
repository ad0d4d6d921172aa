// using CommunityToolkit.Maui.Views;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Microsoft.Maui.Controls;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.UI.StreamingDevices;

[SuppressMessage("Style", "SPRCMP001")]
public partial class StreamingDevicesBottomSheet : OneAppBottomSheetPopup
{
    /// <summary>
    /// Resolved once at construction and used by both animation hooks to extend and then close the
    /// timing named "UX.RemoteControl.Toolbox.StreamingDevices".
    /// </summary>
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    private StreamingDevicesBottomSheet(
        StreamingDevicesViewModel viewModel,
        IPerformanceMeasurementService performanceMeasurementService) : base(viewModel)
    {
        _performanceMeasurementService = performanceMeasurementService;

        InitializeComponent();
        // Runs after InitializeComponent because StreamingDevicesList only exists once the markup
        // is loaded.
        StreamingDevicesList.ItemTemplate = new DataTemplate(CreateStreamingDeviceItem);

        viewModel.WhenAnyValue(x => x.IsLoading);
    }

    /// <summary>
    /// Pulls the measurement service from the current application's services, so
    /// Application.Current must be set when this sheet is created.
    /// </summary>
    public StreamingDevicesBottomSheet(StreamingDevicesViewModel viewModel)
        : this(viewModel, Application.Current.ResolveService<IPerformanceMeasurementService>())
    {
    }

    protected override void OnAppearingAnimationBegin()
    {
        // The null-conditional call skips recording when ContinueMeasurement returns null.
        _performanceMeasurementService
            .ContinueMeasurement("UX.RemoteControl.Toolbox.StreamingDevices")?
            .RecordStep("Bottom sheet appearing animation started");
        base.OnAppearingAnimationBegin();
    }

    protected override void OnAppearingAnimationEnd()
    {
        base.OnAppearingAnimationEnd();
        // Finishing after the base call means the measured span covers the whole appearing
        // animation.
        _performanceMeasurementService.ContinueMeasurement("UX.RemoteControl.Toolbox.StreamingDevices")?.Finish();
    }
}
