using Syrora.SoundStudio.Localization;
using ReactiveUI;

namespace Syrora.SoundStudio.UI.Windows.WelcomeScreen
{
    /// <summary>
    /// Marries a piece of text with a <see cref="double"/> indicating
    /// from where the top of the text should be placed.
    /// </summary>
    public sealed class SlideAnnotationVm : ReactiveObject
    {
        /// <summary>
        /// The offset and text are fixed at construction. Neither raises change notifications.
        /// </summary>
        public SlideAnnotationVm(double topOffset, ILocalized<string> text)
        {
            TopOffset = topOffset;
            Text = text;
        }

        public double TopOffset { get; }

        public ILocalized<string> Text { get; }
    }
}
