/*
 * Shows a bullet next to a block of text, using a control template whose parts are found by name.
 * Text can arrive from three sources: the Text property, the FormattedText property, or the
 * TextBlockExtensions.FormattedText attached property. Each change is stored in the shared text
 * field, and if the template TextBlock exists it is also rendered at once. OnApplyTemplate finds
 * the decorator and TextBlock, then replays the current bullet template and the stored text, so
 * values set before the template exists are not lost. After that point, every later change is
 * pushed straight into the template parts.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Galmeria.Phoenix.CommonUI
{
    [TemplatePart(Name = "PART_textBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_bulletDecorator", Type = typeof(BulletDecorator))]
    public class BulletedTextBlock : Control
    {
        /// <summary>
        /// Both part references stay null until OnApplyTemplate finds them, and every method that
        /// uses them checks for null first, so early property changes only update stored state.
        /// </summary>
        private BulletDecorator bulletDecorator;
        private TextBlock textBlock;
        /// <summary>
        /// Holds whichever text source changed last; OnApplyTemplate replays it and a
        /// HyperlinkCommand change re-renders it.
        /// </summary>
        private string text;

        #region BulletTemplate Property

        [Bindable(true)]
        [Category("Common")]
        [Description("Defines the object that will be used as the bullet in the BulletedTextBlock.")]
        [DefaultValue (null)]
        public ControlTemplate BulletTemplate
        {
            get { return (ControlTemplate)GetValue(BulletTemplateProperty); }
            set { SetValue(BulletTemplateProperty, value); }
        }

        /// <summary>
        /// Runs on every BulletTemplate change; before the template is applied it has no effect,
        /// and OnApplyTemplate later applies the current value.
        /// </summary>
        private static void BulletTemplateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BulletedTextBlock bulletedTextBlock = (BulletedTextBlock)d;
            bulletedTextBlock.ApplyBulletTemplate(e.NewValue as ControlTemplate);
        }

        public static readonly DependencyProperty BulletTemplateProperty =
            DependencyProperty.Register("BulletTemplate", typeof(ControlTemplate), typeof(BulletedTextBlock),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, BulletTemplateChangedCallback));

        #endregion

        #region TextStyle Property

        [Bindable(true)]
        [Category("Common")]
        [Description("Defines the style that will be used for text in BulletedTextBlock.")]
        [DefaultValue(null)]
        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register("TextStyle", typeof(Style), typeof(BulletedTextBlock),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        #endregion

        #region Text Property

        [Bindable(true)]
        [Category("Common")]
        [Description("A string containing the text contents of the text block.")]
        [DefaultValue(null)]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Plain text is assigned straight to TextBlock.Text without parsing, but it is also stored
        /// in text, so a later template application renders it through ApplyFormattedText.
        /// </summary>
        private static void TextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BulletedTextBlock bulletedTextBlock = (BulletedTextBlock)d;
            bulletedTextBlock.text = (string)e.NewValue;
            if (bulletedTextBlock.textBlock != null)
            {
                bulletedTextBlock.textBlock.Text = bulletedTextBlock.text;
            }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BulletedTextBlock),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, TextChangedCallback));

        #endregion

        #region FormattedText Property

        [Bindable(true)]
        [Category("Common")]
        [Description("A string containing the text contents of the text block, which may include formatting information like <Bold> or <Italic>.")]
        [DefaultValue(null)]
        public string FormattedText
        {
            get { return (string)GetValue(FormattedTextProperty); }
            set { SetValue(FormattedTextProperty, value); }
        }

        /// <summary>
        /// Runs when the attached FormattedText value on this control changes; it reads that value
        /// back from this control and replaces the stored text before rendering.
        /// </summary>
        private void FormattedTextAttachedPropertyChanged(object sender, EventArgs eventArgs)
        {
            var tb = (BulletedTextBlock)sender;
            tb.text = TextBlockExtensions.GetFormattedText(tb);
            tb.ApplyFormattedText(tb.text);
        }

        /// <summary>
        /// Formatted text replaces the stored text, including any plain Text set earlier, and is
        /// parsed at once if the TextBlock exists.
        /// </summary>
        private static void FormattedTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BulletedTextBlock bulletedTextBlock = (BulletedTextBlock)d;
            bulletedTextBlock.text = (string)e.NewValue;
            bulletedTextBlock.ApplyFormattedText(bulletedTextBlock.text);
        }

        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.Register("FormattedText", typeof(string), typeof(BulletedTextBlock),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, FormattedTextChangedCallback));
        #endregion

        #region HyperlinkCommand Property

        [Bindable(true)]
        [Category("Common")]
        [Description("UICommand to be assigned when we use a formatted text with [hyperlink] tags.")]
        [DefaultValue(null)]
        public UICommand HyperlinkCommand
        {
            get { return (UICommand)GetValue(HyperlinkCommandProperty); }
            set { SetValue(HyperlinkCommandProperty, value); }
        }

        /// <summary>
        /// Re-renders the stored text so any hyperlinks it contains are rebuilt with the new
        /// command; the hyperlinks already built keep the old one until this runs.
        /// </summary>
        private static void HyperlinkCommandChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BulletedTextBlock bulletedTextBlock = (BulletedTextBlock)d;
            bulletedTextBlock.ApplyFormattedText(bulletedTextBlock.text);
        }

        public static readonly DependencyProperty HyperlinkCommandProperty =
            DependencyProperty.Register("HyperlinkCommand", typeof(UICommand), typeof(BulletedTextBlock),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, HyperlinkCommandChangedCallback));
        #endregion

        #region BulletVisibility Property

        [Bindable(true)]
        [Category("Common")]
        [Description("Visibility of bullet point.")]
        [DefaultValue(Visibility.Visible)]
        public Visibility BulletVisibility
        {
            get { return (Visibility)GetValue(BulletVisibilityProperty); }
            set { SetValue(BulletVisibilityProperty, value); }
        }

        public static readonly DependencyProperty BulletVisibilityProperty =
            DependencyProperty.Register("BulletVisibility", typeof(Visibility), typeof(BulletedTextBlock), new PropertyMetadata(Visibility.Visible));

        #endregion

        public BulletedTextBlock()
        {
            // These need to go where I can get the control's Dispatcher.
            Loaded += (sender, args) => {
                // Each Loaded adds a value-changed handler and each Unloaded removes it, so the
                // pairing stays balanced when the control is unloaded and reloaded. Without the
                // removal, the descriptor would keep this control referenced after it leaves the
                // tree.
                var propertyDescriptor = DependencyPropertyDescriptor.FromProperty(TextBlockExtensions.FormattedTextProperty, typeof(TextBlockExtensions));
                propertyDescriptor?.AddValueChanged(this, FormattedTextAttachedPropertyChanged);
            };
            Unloaded += (sender, args) => {
                var propertyDescriptor = DependencyPropertyDescriptor.FromProperty(TextBlockExtensions.FormattedTextProperty, typeof(TextBlockExtensions));
                propertyDescriptor?.RemoveValueChanged(this, FormattedTextAttachedPropertyChanged);
            };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindName returns null if the template lacks the part, and the as cast gives null for
            // a wrong type; either way that feature stays inactive without throwing.
            bulletDecorator = Template.FindName("PART_bulletDecorator", this) as BulletDecorator;
            ApplyBulletTemplate(BulletTemplate);
            textBlock = Template.FindName("PART_textBlock", this) as TextBlock;
            // Passes the stored text to ApplyFormattedText, whichever property supplied it, now
            // that the TextBlock is known.
            ApplyFormattedText(text);
        }

        private void ApplyBulletTemplate(ControlTemplate template)
        {
            // Each call creates a fresh Control to act as the bullet, so the old bullet is simply
            // replaced; a null template gives a bullet control with no visual tree.
            if (bulletDecorator != null)
            {
                // Bullet is set to a control using the template assigned to the BulletTemplate property.
                // This control will be the one that is used as the bullet in the BulletDecorator.
                Control bullet = new Control();
                bullet.Template = template;
                bulletDecorator.Bullet = bullet;
            }
        }

        private void ApplyFormattedText(string textWithFormattingInfo)
        {
            if (textBlock != null)
            {
                // Clearing first makes each call replace the content rather than append to it;
                // null text therefore leaves the TextBlock empty.
                textBlock.Inlines.Clear();
                if (textWithFormattingInfo != null)
                {
                    // Traverse receives this control, the markup string and the current
                    // HyperlinkCommand, and its result is added as the TextBlock's only inline.
                    textBlock.Inlines.Add(TextBlockExtensions.Traverse(this, textWithFormattingInfo, HyperlinkCommand));
                }
            }
        }

    }
}
