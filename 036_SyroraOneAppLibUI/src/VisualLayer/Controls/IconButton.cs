/*
 * Shows an image source through a tinted image as the button's content. The image is kept at half
 * the button's requested size, and Source and TintColor are copied onto it as they change.
 */
using Bindables.Maui;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls
{
    public sealed partial class IconButton : ButtonBase
    {
        [BindableProperty(typeof(Microsoft.Maui.Controls.ImageSource))] public static readonly BindableProperty SourceProperty;
        [BindableProperty(typeof(Microsoft.Maui.Graphics.Color))] public static readonly BindableProperty TintColorProperty;

        private TintedImage ButtonIcon { get; }

        public IconButton()
        {
            // The image is both the initial Content and ButtonContent, so the base class restores
            // this same instance when loading ends.
            Content = ButtonIcon = CreateImage();
            ButtonContent = ButtonIcon;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(Source):
                    this.ButtonIcon.Source = Source;
                    break;
                case nameof(TintColor):
                    this.ButtonIcon.TintColor = TintColor;
                    break;
                case nameof(WidthRequest):
                    // The icon takes half the requested size, e.g. WidthRequest 48 gives an icon
                    // width of 24.
                    ButtonIcon.WidthRequest = WidthRequest / 2;
                    break;
                case nameof(HeightRequest):
                    ButtonIcon.HeightRequest = HeightRequest / 2;
                    break;
            }
        }

        private TintedImage CreateImage()
        {
            // Built in the constructor, so Source and TintColor hold their defaults here, with
            // Transparent used for a null tint; later values arrive through OnPropertyChanged.
            return new TintedImage
            {
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill,
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill,
                Source = this.Source,
                TintColor = this.TintColor ?? Microsoft.Maui.Graphics.Colors.Transparent
            };
        }

        protected override Microsoft.Maui.Controls.View ButtonContent { get; }
    }
}
