/*
 * A grid that draws a line between left and right icons, with its length set from the RSSI value.
 * The change handler reacts only to Rssi changes: it scales the free width by an RSSI fraction,
 * snaps it to whole line-height steps and updates the line.
 */
using System.ComponentModel;
using Microsoft.Maui.Devices;
using Bindables.Maui;
using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Layouts;
using CommunityToolkit.Maui;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using ReactiveUI.Maui;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids;

public partial class SignalStrengthView : Grid
{
    [BindableProperty(typeof(int?))]
    public static readonly BindableProperty RssiProperty;

    [BindableProperty(typeof(bool))]
    public static readonly BindableProperty IsConnectedProperty;

    [BindableProperty(typeof(string), DefaultValueField = null)]
    public static readonly BindableProperty LeftIconProperty;

    [BindableProperty(typeof(string), DefaultValueField = null)]
    public static readonly BindableProperty RightIconProperty;

    /// <summary>
    /// RssiRange is -30 - (-100) = 70.
    /// </summary>
    private const int MaximumSignificantRssiLevel = -30;
    private const int MinimumSignificantRssiLevel = -100;
    private const int RssiRange = MaximumSignificantRssiLevel - MinimumSignificantRssiLevel;

    private double? _lineOffset;

    public SignalStrengthView()
    {
        InitializeComponent();
    }

    private void LineModification(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Rssi))
        {
            // Skips the update until layout has given every part a positive width, Rssi is set and
            // IsConnected is true; later size or IsConnected changes alone do not redraw.
            if (Rssi == null || Width <= 0 || leftArrow.Width <= 0 || leftIcon.Width <= 0 || rightArrow.Width <= 0 ||
                rightIcon.Width <= 0 || !IsConnected)
                return;

            var totalWidth = Width - leftArrow.Width - leftIcon.Width - rightArrow.Width - rightIcon.Width -
                             leftIcon.Margin.Right - rightIcon.Margin.Left;

            var lineLength = totalWidth * GetRssiPercent(Rssi.Value);
            lineLength = AlignToRanges(lineLength, line.Height);
            // Computed once and cached: 0 on Android, otherwise minus half the line height.
            _lineOffset ??= DeviceInfo.Platform == DevicePlatform.Android ? 0 : -(line.Height / 2);

            line.X1 = _lineOffset.Value;
            line.X2 = lineLength;
            line.WidthRequest = lineLength;
        }
    }

    /// <summary>
    /// Rounds to the nearest step count and adds one if even, so the count is odd: 50 with step 4
    /// gives 12.5, rounded to 12, raised to 13, returning 52; 0 gives one step.
    /// </summary>
    private static double AlignToRanges(double lineLength, double stepWidth)
    {
        var lineSteps = (int)Math.Round(lineLength / stepWidth);
        var lineStepsEven = lineSteps % 2 == 1 ? lineSteps : lineSteps + 1;

        return lineStepsEven * stepWidth;
    }

    /// <summary>
    /// Clamps to [-100, -30] and maps -30 to 0 and -100 to 1, so a stronger signal gives a shorter
    /// line: -65 becomes 35/70 = 0.5.
    /// </summary>
    private static double GetRssiPercent(int rawRssi)
    {
        var clampedRssi = Math.Clamp(rawRssi, MinimumSignificantRssiLevel, MaximumSignificantRssiLevel);
        clampedRssi = -clampedRssi + MaximumSignificantRssiLevel; //make positive range
        return (double)clampedRssi / RssiRange; //calculate rssi level percent;
    }
}
