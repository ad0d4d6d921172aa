// Stand-in for BarcodeScanning.Native.Maui (not served): a camera view with no camera; it never reports a detection.
using Microsoft.Maui.Controls;

namespace BarcodeScanning;

/// <summary>
/// Only QRCode is defined, and All equals QRCode, whereas the library defines many symbologies
/// (such as Code 128 and EAN-13) and its All covers them all.
/// </summary>
[Flags]
public enum BarcodeFormats
{
    None = 0,
    QRCode = 1,
    All = QRCode
}

public enum CameraFacing
{
    Back,
    Front
}

public sealed class BarcodeResult
{
    public BarcodeResult(string rawValue, BarcodeFormats barcodeFormat)
    {
        RawValue = rawValue;
        BarcodeFormat = barcodeFormat;
    }

    public string RawValue { get; }

    public BarcodeFormats BarcodeFormat { get; }
}

public sealed class OnDetectionFinishedEventArg : EventArgs
{
    public HashSet<BarcodeResult> BarcodeResults { get; init; } = new();
}

/// <summary>The camera preview that scans for barcodes; without a camera it stays empty and detects nothing.</summary>
public class CameraView : View
{
    public static readonly BindableProperty CameraEnabledProperty =
        BindableProperty.Create(nameof(CameraEnabled), typeof(bool), typeof(CameraView), false);

    public static readonly BindableProperty BarcodeSymbologiesProperty =
        BindableProperty.Create(nameof(BarcodeSymbologies), typeof(BarcodeFormats), typeof(CameraView), BarcodeFormats.All);

    public static readonly BindableProperty CameraFacingProperty =
        BindableProperty.Create(nameof(CameraFacing), typeof(CameraFacing), typeof(CameraView), CameraFacing.Back);

    public static readonly BindableProperty TapToFocusEnabledProperty =
        BindableProperty.Create(nameof(TapToFocusEnabled), typeof(bool), typeof(CameraView), false);

    public static readonly BindableProperty VibrationOnDetectedProperty =
        BindableProperty.Create(nameof(VibrationOnDetected), typeof(bool), typeof(CameraView), false);

#pragma warning disable CS0067 // no camera: no frame is ever scanned
    public event EventHandler<OnDetectionFinishedEventArg>? OnDetectionFinished;
#pragma warning restore CS0067

    public bool CameraEnabled
    {
        get => (bool)GetValue(CameraEnabledProperty);
        set => SetValue(CameraEnabledProperty, value);
    }

    public BarcodeFormats BarcodeSymbologies
    {
        get => (BarcodeFormats)GetValue(BarcodeSymbologiesProperty);
        set => SetValue(BarcodeSymbologiesProperty, value);
    }

    public CameraFacing CameraFacing
    {
        get => (CameraFacing)GetValue(CameraFacingProperty);
        set => SetValue(CameraFacingProperty, value);
    }

    public bool TapToFocusEnabled
    {
        get => (bool)GetValue(TapToFocusEnabledProperty);
        set => SetValue(TapToFocusEnabledProperty, value);
    }

    public bool VibrationOnDetected
    {
        get => (bool)GetValue(VibrationOnDetectedProperty);
        set => SetValue(VibrationOnDetectedProperty, value);
    }

}
