/*
 * Shows a bottom sheet bound to a SoundBoosterViewModel and times its opening under one
 * measurement key. The start of the appearing animation records a step, and its end finishes the
 * measurement. Both calls use the null-conditional operator, so they do nothing when
 * ContinueMeasurement returns null.
 */
using CommunityToolkit.Maui.Behaviors;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Converters;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.RemoteControl.UI.SoundBooster;

public partial class SoundBoosterBottomSheet : OneAppBottomSheetPopup
{
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    private SoundBoosterBottomSheet(SoundBoosterViewModel viewModel, IPerformanceMeasurementService performanceMeasurementService) : base(viewModel)
    {
        _performanceMeasurementService = performanceMeasurementService;
        InitializeComponent();
    }

    /// <summary>
    /// Resolves the measurement service from the running application's services, so
    /// Application.Current must be set when this is constructed.
    /// </summary>
    public SoundBoosterBottomSheet(SoundBoosterViewModel viewModel) : this(viewModel, Application.Current.ResolveService<IPerformanceMeasurementService>())
    {
    }

    protected override void OnAppearingAnimationBegin()
    {
        // The step is recorded before the base handler runs.
        _performanceMeasurementService
            .ContinueMeasurement("UX.RemoteControl.Toolbox.SpeechBooster")?
            .RecordStep("Bottom sheet appearing animation started");
        base.OnAppearingAnimationBegin();
    }

    protected override void OnAppearingAnimationEnd()
    {
        // The base handler runs first, so its work is included in the measured time before Finish
        // closes the measurement.
        base.OnAppearingAnimationEnd();
        _performanceMeasurementService
                .ContinueMeasurement("UX.RemoteControl.Toolbox.SpeechBooster")?
                .Finish();
    }

}
