/*
 * A button built on ButtonBase whose content is a single Label, with text-related bindable
 * properties copied onto that label when they change. The constructor creates the label and
 * assigns it both as ButtonContent for the base class and as the visible Content. Text and
 * TextTransform both go through UpdateText, so the shown string is recomputed whenever either of
 * them changes.
 */
using System.Globalization;
using Bindables.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Controls
{
    public sealed partial class OneAppButton : ButtonBase
    {
        #region Bindable Properties
        [BindableProperty(typeof(string))]
        public static readonly BindableProperty TextProperty;
        
        [BindableProperty(typeof(double))]
        public static readonly BindableProperty FontSizeProperty;
        
        [BindableProperty(typeof(TextTransform))]
        public static readonly BindableProperty TextTransformProperty;
        
        [BindableProperty(typeof(TextDecorations))]
        public static readonly BindableProperty TextDecorationsProperty;

        [BindableProperty(typeof(Color))]
        public static readonly BindableProperty TextColorProperty;
        #endregion

        #region Internal Controls
        private Label ButtonLabel { get; }
        #endregion

        #region ButtonBase Abstract Override
        protected override View ButtonContent { get; }
        #endregion

        public OneAppButton()
        {
            // ButtonContent and Content refer to the same label instance.
            ButtonContent = ButtonLabel = CreateLabel();
            Content = ButtonLabel;
        }

        #region OnPropertyChanged Override
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch(propertyName)
            {
                // Either change recomputes the shown text, so setting the transform before or
                // after the text gives the same result.
                case nameof(Text):
                case nameof(TextTransform):
                    UpdateText();
                    break;

                case nameof(FontSize):
                    ButtonLabel.FontSize = FontSize;
                    break;

                case nameof(TextDecorations):
                    ButtonLabel.TextDecorations = TextDecorations;
                    break;
                    
                case nameof(TextColor):
                    ButtonLabel.TextColor = TextColor;
                    break;
            }
        }
        #endregion

        private void UpdateText()
        {
            var label = ButtonLabel;
            // Only Uppercase is handled here, using the current culture's casing; any other
            // transform shows Text as given. For example, "save" with Uppercase shows "SAVE", and
            // a null Text shows an empty string.
            label.Text = (TextTransform == TextTransform.Uppercase ? Text?.ToUpper(CultureInfo.CurrentCulture) : Text) ?? string.Empty;
        }

        /// <summary>
        /// The font family and the horizontal margin come from application resources. Tail
        /// truncation cuts off text that is too long for the button's width.
        /// </summary>
        private Label CreateLabel()
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = Application.Current.GetResource<string>("PrimaryBrandFontBold"),
                Margin = new Thickness(Application.Current.GetResource<double>("Spacing_s"), 0)
            };

            return label;
        }
    }
}
