namespace Microsoft.Maui.Controls
{
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using CommunityToolkit.Maui.Core.Extensions;
    using Microsoft.Maui.Graphics;

    /// <summary>
    /// Source Generated Extension methods to animate <see cref="ColorAnimationExtensions_TimePicker.TextColorTo"/> for <see cref="TimePicker"/>.
    /// </summary>
    [GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
    [ExcludeFromCodeCoverage]
    static class ColorAnimationExtensions_TimePicker
    {
        /// <summary>
        /// Animates the TextColor of an <see cref="Element"/> that implements <see cref="ITextStyle"/>.
        /// </summary>
        /// <param name="element">An <see cref="Element"/> with the type <see cref="TimePicker"/>.</param>
        /// <param name="color">Target <see cref="Color"/> to animate to.</param>
        /// <param name="rate">Frame rate of animation in milliseconds. Default is 16 ms.</param>
        /// <param name="length">Length of animation in milliseconds. Default is 250 ms</param>
        /// <param name="easing">Easing function of animation.</param>
        /// <param name="token">An optional cancellation token used to stop the <see cref="TextColorTo"/> operation before it completes. Defaults to <see cref="CancellationToken.None"/>.</param>
        /// <returns>
        /// <see langword="true"/> as returned result from the internal <see cref="TaskCompletionSource{TResult}"/> used to SetResult after the animation completes and <see langword="false"/> on the event of an <see cref="ArgumentException"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">Invalid input for required inputs of <paramref name="element"/> and <paramref name="color"/>.</exception>
        /// <exception cref="ArgumentException">Edge case exception, see exception details for more information.</exception>
        /// <exception cref="TaskCanceledException">The task was cancelled.</exception>
        public static Task<bool> TextColorTo(this TimePicker element, Color color, uint rate = 16, uint length = 250, Easing? easing = null, CancellationToken token = default)
        {
            ArgumentNullException.ThrowIfNull(element);
            ArgumentNullException.ThrowIfNull(color);

            if (element is not ITextStyle)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
            }

            if (element.TextColor is null)
            {
                element.TextColor = Colors.Transparent;
            }

            var animationCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                var parentAnimation = new Animation
                {
                    { 0, 1, RedAnimation(element, color.Red) },
                    { 0, 1, GreenAnimation(element, color.Green) },
                    { 0, 1, BlueAnimation(element, color.Blue) },
                    { 0, 1, AlphaAnimation(element, color.Alpha) }
                };

                parentAnimation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) => animationCompletionSource.SetResult(true));
            }
            catch(ArgumentException ex)
            {
                System.Diagnostics.Trace.WriteLine($"{ex.GetType().Name} thrown in {typeof(ColorAnimationExtensions_TimePicker).FullName}: {ex.Message}");
                animationCompletionSource.SetResult(false);
            }

            return animationCompletionSource.Task.WaitAsync(token);
        }

        internal static Animation RedAnimation(TimePicker element, float targetRed) =>
            new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

        internal static Animation GreenAnimation(TimePicker element, float targetGreen) =>
                new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

        internal static Animation BlueAnimation(TimePicker element, float targetBlue) =>
                new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

        internal static Animation AlphaAnimation(TimePicker element, float targetAlpha) =>
                new(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
    }
}
