/*
 * A bottom sheet popup, bound to a remote microphone view model, that reports its appearing
 * animation to a running performance measurement. The measurement is looked up by key, a step is
 * recorded when the animation starts, and the measurement is finished when it ends.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

namespace Syrora.OneApp.Module.RemoteControl.UI.RemoteMicrophone;

public partial class RemoteMicrophoneBottomSheet : OneAppBottomSheetPopup
{
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    private RemoteMicrophoneBottomSheet(RemoteMicrophoneViewModel viewModel, IPerformanceMeasurementService performanceMeasurementService) : base(viewModel)
    {
        _performanceMeasurementService = performanceMeasurementService;
        InitializeComponent();
    }

    /// <summary>
    /// The public constructor gets the measurement service from the application's registered
    /// services and hands it to the private constructor along with the view model.
    /// </summary>
    public RemoteMicrophoneBottomSheet(RemoteMicrophoneViewModel viewModel)
        : this(viewModel, Application.Current.ResolveService<IPerformanceMeasurementService>())
    {
    }

    protected override void OnAppearingAnimationBegin()
    {
        // This key must match the one used in the end handler so both calls reach the same
        // measurement. The null-conditional call skips recording when nothing comes back for the
        // key.
        _performanceMeasurementService.ContinueMeasurement("UX.RemoteControl.Toolbox.RemoteMic")
                                      ?.RecordStep("Bottom sheet appearing animation started");
        
        base.OnAppearingAnimationBegin();
    }

    protected override void OnAppearingAnimationEnd()
    {
        // The base handler runs before Finish, so the finished measurement also covers the base
        // class's end-of-animation work.
        base.OnAppearingAnimationEnd();
        
        _performanceMeasurementService.ContinueMeasurement("UX.RemoteControl.Toolbox.RemoteMic")
                                      ?.Finish();
    }
}
