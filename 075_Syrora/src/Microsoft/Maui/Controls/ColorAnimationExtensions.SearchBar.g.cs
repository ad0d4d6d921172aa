#pragma warning disable
namespace Microsoft.Maui.Controls;

using System;
using System.Threading.Tasks;
using System.Diagnostics;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;

/// <summary>
/// Extension methods to animate the text color of a <see cref="SearchBar"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCodeAttribute("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ColorAnimationExtensions_SearchBar
{
    /// <summary>
    ///  Animate Text Color from <paramref name="element"/>'s <see cref="InputView.TextColor"/> to <paramref name="color"/>
    /// </summary>
    /// <param name="element"><see cref="SearchBar"/> to animate</param>
    /// <param name="color">Target Text Color</param>
    /// <param name="rate">Time in milliseconds to wait even steps, default is 16</param>
    /// <param name="length">Duration of the animation in milliseconds, default is 250</param>
    /// <param name="easing">Easing of the animation</param>
    /// <param name="token">Token to stop waiting for the animation</param>
    public static Task<bool> TextColorTo(this SearchBar element, Color color, uint rate = 16, uint length = 250, Easing easing = null, System.Threading.CancellationToken token = default)
    {
        System.ArgumentNullException.ThrowIfNull(element);
        System.ArgumentNullException.ThrowIfNull(color);

        if (element is not ITextStyle)
        {
            throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
        }

        var textElement = (element as SearchBar)!;

        textElement.TextColor ??= Colors.Transparent;

        var animationCompletionSource = new TaskCompletionSource<bool>();

        try
        {
            var animation = new Animation();
            animation.Add(0d, 1d, CreateRedAnimation(element, color.Red));
            animation.Add(0d, 1d, CreateGreenAnimation(element, color.Green));
            animation.Add(0d, 1d, CreateBlueAnimation(element, color.Blue));
            animation.Add(0d, 1d, CreateAlphaAnimation(element, color.Alpha));
            animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
        }
        catch (ArgumentException argumentException)
        {
            // https://github.com/dotnet/maui/blob/c79f88c5a4c615e5337ce59ddaaad5bfce044e81/src/Controls/src/Core/Animations/Animation.cs#L357-L370
            // https://github.com/dotnet/maui/blob/c79f88c5a4c615e5337ce59ddaaad5bfce044e81/src/Controls/src/Core/Extensions/VisualElementExtensions.cs#L335-L371
            Trace.WriteLine($"{argumentException.GetType().Name} thrown in {typeof(ColorAnimationExtensions_SearchBar).FullName}: {argumentException.Message}");
            animationCompletionSource.SetResult(false);
        }

        return animationCompletionSource.Task.WaitAsync(token);
    }

    internal static Animation CreateRedAnimation(SearchBar element, float targetRed)
        => new(callback: v => element.TextColor = element.TextColor.WithRed(v), start: element.TextColor.Red, end: targetRed);

    internal static Animation CreateGreenAnimation(SearchBar element, float targetGreen)
        => new(callback: v => element.TextColor = element.TextColor.WithGreen(v), start: element.TextColor.Green, end: targetGreen);

    internal static Animation CreateBlueAnimation(SearchBar element, float targetBlue)
        => new(callback: v => element.TextColor = element.TextColor.WithBlue(v), start: element.TextColor.Blue, end: targetBlue);

    internal static Animation CreateAlphaAnimation(SearchBar element, float targetAlpha)
        => new(callback: v => element.TextColor = element.TextColor.WithAlpha((float)v), start: element.TextColor.Alpha, end: targetAlpha);
}
