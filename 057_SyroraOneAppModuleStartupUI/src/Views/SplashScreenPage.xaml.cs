/*
 * Records performance steps for the connectivity sensor as navigation enters and leaves this page,
 * which the steps label the white screen. Each handler looks up the running measurement by sensor
 * name and id, records a one-off step, and then calls the base handler.
 */
namespace Syrora.OneApp.Module.Startup.UI.Views;

using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Sensors;
using Microsoft.Maui.Controls;

public sealed partial class SplashScreenPage : ContentPage
{
    private readonly IPerformanceMeasurementService _performanceMeasurementService;

    public SplashScreenPage(
        IPerformanceMeasurementService performanceMeasurementService)
    {
        _performanceMeasurementService = performanceMeasurementService;

        // The service field is assigned before the XAML content loads, so it is already set when
        // any navigation override runs.
        this.InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        // The null-conditional call skips the step when ContinueMeasurement returns null, and
        // navigation continues either way.
        _performanceMeasurementService
            .ContinueMeasurement(
                ConnectivityPerformanceSensor.SensorName,
                ConnectivityPerformanceSensor.SensorId)?
            .RecordStep("Entering White screen", SensorExecutionMode.OneOff);

        base.OnNavigatedTo(args);
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        // As on entry, the exit step is recorded before base.OnNavigatedFrom runs.
        _performanceMeasurementService
            .ContinueMeasurement(
                ConnectivityPerformanceSensor.SensorName,
                ConnectivityPerformanceSensor.SensorId)?
            .RecordStep("Exiting White screen", SensorExecutionMode.OneOff);

        base.OnNavigatedFrom(args);
    }
}
