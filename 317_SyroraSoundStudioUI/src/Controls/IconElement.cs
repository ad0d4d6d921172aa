/*
 * Base class for the icon elements, giving them a Foreground brush that is shared with text
 * elements and inherited down the element tree.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Syrora.SoundStudio.UI.Controls
{
    [ExcludeFromCodeCoverage]
    public class IconElement : FrameworkElement
    {
        /// <summary>
        /// Adding this class as an owner of the text foreground property lets a foreground set on
        /// any ancestor flow into the icon; when unset it falls back to the system control text
        /// brush. It affects measure so that font-based icons rebuild their cached text when it
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty = TextElement.ForegroundProperty.AddOwner(
                                                                            typeof(IconElement),
                                                                            new FrameworkPropertyMetadata(SystemColors.ControlTextBrush,
                                                                                                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                                                    FrameworkPropertyMetadataOptions.AffectsRender |
                                                                                                    FrameworkPropertyMetadataOptions.Inherits));

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
    }
}
