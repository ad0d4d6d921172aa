/*
 * A templated control that shows a sound symbol and a mute flag. Icon defaults to
 * SoundSymbol.A0Mute and IsMuted defaults to false. The TemplatePart attribute announces an
 * element named PART_MuteIcon for templates to supply, and the class itself has no code reading
 * either property.
 */
using Syrora.SoundStudio.Model;
using System.Windows;
using System.Windows.Controls;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor
{
    [TemplatePart(Name = MuteIconPartName, Type = typeof(FrameworkElement))]
    public class SoundIconElement : Control
    {
        /// <summary>
        /// Shared by the TemplatePart attribute so the part name is spelled in one place.
        /// </summary>
        public const string MuteIconPartName = "PART_MuteIcon";

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(SoundSymbol), typeof(SoundIconElement), new FrameworkPropertyMetadata(SoundSymbol.A0Mute));

        public static readonly DependencyProperty IsMutedProperty = DependencyProperty.Register(
            "IsMuted", typeof(bool), typeof(SoundIconElement), new FrameworkPropertyMetadata(false));
        public SoundSymbol Icon
        {
            get { return (SoundSymbol)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool IsMuted
        {
            get { return (bool)GetValue(IsMutedProperty); }
            set { SetValue(IsMutedProperty, value); }
        }
    }
}
