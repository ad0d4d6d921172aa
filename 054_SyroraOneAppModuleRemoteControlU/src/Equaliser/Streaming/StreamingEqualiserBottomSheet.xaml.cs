/*
 * Presents the streaming equaliser view model in a bottom sheet and reports its opening to a
 * performance measurement keyed by a fixed name. The start of the appearing animation records a
 * step and its end finishes the measurement.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser.Streaming;

public partial class StreamingEqualiserBottomSheet : OneAppBottomSheetPopup
{
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    /// <summary>
    /// Initializes a new instance of the <see cref="StreamingEqualiserBottomSheet"/> class.
    /// </summary>
    private StreamingEqualiserBottomSheet(StreamingEqualiserViewModel viewModel,
                                          IPerformanceMeasurementService performanceMeasurementService)
        : base(viewModel)
    {
        // The public constructor resolves this service from the running application and passes it
        // here.
        _performanceMeasurementService = performanceMeasurementService;
        InitializeComponent();
    }

    /// <inheritdoc cref="StreamingEqualiserBottomSheet"/>
    public StreamingEqualiserBottomSheet(StreamingEqualiserViewModel viewModel)
        : this(viewModel, Application.Current!.ResolveService<IPerformanceMeasurementService>())
    {
    }

    protected override void OnAppearingAnimationBegin()
    {
        // The null-conditional skips recording when ContinueMeasurement returns null. The step is
        // recorded before the base call runs.
        _performanceMeasurementService.ContinueMeasurement("UX.RemoteControl.Toolbox.StreamingEqualizer")
                                      ?.RecordStep("Bottom sheet appearing animation started", SensorExecutionMode.Background);
        base.OnAppearingAnimationBegin();
    }

    protected override void OnAppearingAnimationEnd()
    {
        base.OnAppearingAnimationEnd();
        // Finish follows the base call, so the end handling is measured; the key must match the
        // one used when the animation begins.
        _performanceMeasurementService.ContinueMeasurement("UX.RemoteControl.Toolbox.StreamingEqualizer")?.Finish();
    }
}
