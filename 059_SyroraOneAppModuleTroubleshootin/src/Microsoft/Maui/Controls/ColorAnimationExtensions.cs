using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls;

#nullable enable

/// <summary>
/// Allows to animate a <see cref="TimePicker"/>'s <see cref="TimePicker.TextColor"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ColorAnimationExtensions_TimePicker
{
	/// <summary>
	/// Animates a <see cref="TimePicker"/>'s <see cref="TimePicker.TextColor"/> to a specified <see cref="Color"/>.
	/// </summary>
	/// <param name="element">Element that should be animated.</param>
	/// <param name="color">Text color that the <see cref="Element"/> should's <see cref="TimePicker.TextColor"/> should animate to. If the input <see cref="Element"/>'s <see cref="TimePicker.TextColor"/> is <see langword="null"/>, it will be animated from its current <see cref="Color.Red"/>, <see cref="Color.Green"/>, <see cref="Color.Blue"/>, <see cref="Color.Alpha"/> values to the <paramref name="color"/>'s corresponding values.</param>
	/// <param name="rate">The rate of the animation in milliseconds. A higher value will result in a less smooth but more performant animation.</param>
	/// <param name="length">The length of the TextColorTo animation in milliseconds.</param>
	/// <param name="easing">The <see cref="Microsoft.Maui.Easing"/> function for the TextColorTo animation. If <see langword="null"/>, uses the default <see cref="Easing.Linear"/>.</param>
	/// <param name="token">A <see cref="CancellationToken"/> that can be used to cancel the generated animation.</param>
	/// <returns>A <see cref="Task{TResult}"/> which will result in <see langword="true" /> if the animation completed or <see langword="false" /> if it was interrupted.</returns>
	/// <exception cref="ArgumentNullException"><paramref name="element"/> or <paramref name="color"/> are <see langword="null"/>.</exception>
	/// <exception cref="ArgumentException"><paramref name="element"/> must implement <see cref="ITextStyle"/>.</exception>
	public static Task<bool> TextColorTo(this TimePicker element, Color color, uint rate = 16u, uint length = 250u, Easing? easing = null, CancellationToken token = default)
	{
		ArgumentNullException.ThrowIfNull(element);
		ArgumentNullException.ThrowIfNull(color);

		if (element is not ITextStyle)
		{
			throw new ArgumentException("Element must implement ITextStyle", nameof(element));
		}

		element.TextColor ??= Colors.Transparent;

		var animationCompletionSource = new TaskCompletionSource<bool>();

		try
		{
			var animation = new Animation();

			animation.Add(0, 1, element.AnimateTextColorRed(color.Red));
			animation.Add(0, 1, element.AnimateTextColorGreen(color.Green));
			animation.Add(0, 1, element.AnimateTextColorBlue(color.Blue));
			animation.Add(0, 1, element.AnimateTextColorAlpha(color.Alpha));

			animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
		}
		catch (ArgumentException ae)
		{
			Trace.WriteLine($"{ae.GetType().Name} thrown in {typeof(ColorAnimationExtensions_TimePicker).FullName}: {ae.Message}");

			animationCompletionSource.SetResult(false);
		}

		return animationCompletionSource.Task.WaitAsync(token);
	}

	internal static Animation AnimateTextColorRed(this TimePicker element, float targetRed)
	{
		return new Animation(v =>
		{
			element.TextColor = element.TextColor.WithRed(v);
		}, element.TextColor.Red, targetRed);
	}

	internal static Animation AnimateTextColorGreen(this TimePicker element, float targetGreen)
	{
		return new Animation(v =>
		{
			element.TextColor = element.TextColor.WithGreen(v);
		}, element.TextColor.Green, targetGreen);
	}

	internal static Animation AnimateTextColorBlue(this TimePicker element, float targetBlue)
	{
		return new Animation(v =>
		{
			element.TextColor = element.TextColor.WithBlue(v);
		}, element.TextColor.Blue, targetBlue);
	}

	internal static Animation AnimateTextColorAlpha(this TimePicker element, float targetAlpha)
	{
		return new Animation(v =>
		{
			element.TextColor = element.TextColor.WithAlpha((float)v);
		}, element.TextColor.Alpha, targetAlpha);
	}
}

/// <summary>
/// Allows to animate a <see cref="SearchBar"/>'s <see cref="SearchBar.TextColor"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ColorAnimationExtensions_SearchBar
{
	/// <summary>
	/// Animates a <see cref="SearchBar"/>'s <see cref="SearchBar.TextColor"/> to a specified <see cref="Color"/>.
	/// </summary>
	/// <param name="element">Element that should be animated.</param>
	/// <param name="color">Text color that the <see cref="Element"/> should's <see cref="SearchBar.TextColor"/> should animate to. If the input <see cref="Element"/>'s <see cref="SearchBar.TextColor"/> is <see langword="null"/>, it will be animated from its current <see cref="Color.Red"/>, <see cref="Color.Green"/>, <see cref="Color.Blue"/>, <see cref="Color.Alpha"/> values to the <paramref name="color"/>'s corresponding values.</param>
	/// <param name="rate">The rate of the animation in milliseconds. A higher value will result in a less smooth but more performant animation.</param>
	/// <param name="length">The length of the TextColorTo animation in milliseconds.</param>
	/// <param name="easing">The <see cref="Microsoft.Maui.Easing"/> function for the TextColorTo animation. If <see langword="null"/>, uses the default <see cref="Easing.Linear"/>.</param>
	/// <param name="token">A <see cref="CancellationToken"/> that can be used to cancel the generated animation.</param>
	/// <returns>A <see cref="Task{TResult}"/> which will result in <see langword="true" /> if the animation completed or <see langword="false" /> if it was interrupted.</returns>
	/// <exception cref="ArgumentNullException"><paramref name="element"/> or <paramref name="color"/> are <see langword="null"/>.</exception>
	/// <exception cref="ArgumentException"><paramref name="element"/> must implement <see cref="ITextStyle"/>.</exception>
	public static Task<bool> TextColorTo(this SearchBar element, Color color, uint rate = 16u, uint length = 250u, Easing? easing = null, CancellationToken token = default)
	{
		ArgumentNullException.ThrowIfNull(element);
		ArgumentNullException.ThrowIfNull(color);

		if (element is not ITextStyle)
		{
			throw new ArgumentException("Element must implement ITextStyle", nameof(element));
		}

		element.TextColor ??= Colors.Transparent;

		var animationCompletionSource = new TaskCompletionSource<bool>();

		try
		{
			var animation = new Animation();

			animation.Add(0, 1, element.AnimateTextColorRed(color.Red));
			animation.Add(0, 1, element.AnimateTextColorGreen(color.Green));
			animation.Add(0, 1, element.AnimateTextColorBlue(color.Blue));
			animation.Add(0, 1, element.AnimateTextColorAlpha(color.Alpha));

			animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
		}
		catch (ArgumentException ae)
		{
			Trace.WriteLine($"{ae.GetType().Name} thrown in {typeof(ColorAnimationExtensions_SearchBar).FullName}: {ae.Message}");

			animationCompletionSource.SetResult(false);
		}

		return animationCompletionSource.Task.WaitAsync(token);
	}

	internal static Animation AnimateTextColorRed(this SearchBar element, float targetRed)
	{
		return new Animation(v =>
		{
			element.TextColor = element.TextColor.WithRed(v);
		}, element.TextColor.Red, targetRed);
	}

	internal static Animation AnimateTextColorGreen(this SearchBar element, float targetGreen)
	{
		return new Animation(v =>
		{
			element.TextColor = element.TextColor.WithGreen(v);
		}, element.TextColor.Green, targetGreen);
	}

	internal static Animation AnimateTextColorBlue(this SearchBar element, float targetBlue)
	{
		return new Animation(v =>
		{
			element.TextColor = element.TextColor.WithBlue(v);
		}, element.TextColor.Blue, targetBlue);
	}

	internal static Animation AnimateTextColorAlpha(this SearchBar element, float targetAlpha)
	{
		return new Animation(v =>
		{
			element.TextColor = element.TextColor.WithAlpha((float)v);
		}, element.TextColor.Alpha, targetAlpha);
	}
}

#nullable restore
