/*
 * Wraps a nested barcode scanner as a bindable view: CameraEnabled changes are pushed down to the
 * nested scanner, and each finished detection marks the camera initialized and passes the first
 * barcode's raw value to the bound command.
 */
namespace Syrora.OneApp.Module.RemoteControl.UI.Auracast;

using System.Linq;
using System.Windows.Input;
using BarcodeScanning;
using Bindables.Maui;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Microsoft.Maui.Controls;

public sealed partial class BarcodeScanner : ContentView
{
    [BindableProperty(typeof(ICommand))]
    public static readonly BindableProperty OnBarcodeDetectedCommandProperty;

    [BindableProperty(typeof(bool), OnPropertyChanged = nameof(OnCameraEnabledPropertyChanged))]
    public static readonly BindableProperty CameraEnabledProperty;

    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty CameraInitializedProperty;

    public BarcodeScanner()
    {
        this.InitializeComponent();
    }

    private void NestedScanner_OnDetectionFinished(object? sender, OnDetectionFinishedEventArg e)
    {
        // Set on every detection callback, even one with no barcodes.
        this.CameraInitialized = true;
        var barcodes = e.BarcodeResults;

        // A null or empty result set runs no command.
        if (barcodes is { Count: > 0 })
        {
            this.OnBarcodeDetectedCommand.SafeExecute(e.BarcodeResults.First().RawValue);
        }
    }

    private static void OnCameraEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Without a BarcodeScanner and a bool value, nothing is forwarded.
        if (bindable is BarcodeScanner barcodeScanner && newValue is bool cameraEnabled)
        {
            barcodeScanner.NestedScanner.CameraEnabled = cameraEnabled;
        }
    }
}
