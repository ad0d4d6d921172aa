/*
 * Declares a control whose bindable title, instruction text and Lottie animation source feed its
 * XAML layout, which the constructor loads.
 */
using Bindables.Maui;
using Microsoft.Maui.Controls;
using SkiaSharp.Extended.UI.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls;

public sealed partial class LowBatteryInstruction
{
    [BindableProperty(typeof(string))]
    public static readonly BindableProperty TitleProperty;

    [BindableProperty(typeof(string))]
    public static readonly BindableProperty InstructionProperty;

    [BindableProperty(typeof(SKLottieImageSource))]
    public static readonly BindableProperty AnimationProperty;

    public LowBatteryInstruction()
    {
        // Loads the paired XAML; elements named in that markup stay null until this runs.
        InitializeComponent();
    }
}
