/*
 * A back button whose label and indicator image both take their colour from one bindable Color
 * value. The constructor loads the markup and hands its content stack to the base button as its
 * content. Later changes to Color are copied onto the label text and the image tint.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.DarkModeSupport;
using Syrora.OneApp.Lib.UI.Translations;
using Microsoft.Maui.Controls;
using Bindables.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Page
{
    public sealed partial class BackButton : ButtonBase
    {
        [BindableProperty(typeof(Microsoft.Maui.Graphics.Color))]
        public static readonly BindableProperty ColorProperty;

        public BackButton()
        {
            InitializeComponent();

            // Must come after InitializeComponent, because ContentStack is only set once the
            // markup is loaded.
            ButtonContent = ContentStack;
        }

        protected override View? ButtonContent { get; }

        protected override void OnPropertyChanged(string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Color):
                    // A null Color is ignored, so clearing it leaves the label and tint at their
                    // last colour.
                    if (Color != null)
                    {
                        LabelContent.TextColor = Color;
                        ImageIndicator.TintColor = Color;
                    }
                    break;
            }
        }
    }
}
