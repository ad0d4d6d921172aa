/*
 * Builds in code a templated control whose toggle button and popup both bind two-way to IsOpen, so
 * the button's checked state, the popup's open state and the IsOpen property stay one value. The
 * static constructor makes this template the default for every Evoker. A click outside closes the
 * popup, and that change reaches the button through IsOpen.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Galmeria.Phoenix.GenieCustomControls
{
    /// <summary>
    /// A button showing its <see cref="HeaderedContentControl.Header"/> that evokes an <see cref="EvokerPopup"/> with the
    /// header and its <see cref="ContentControl.Content"/> (the message) while <see cref="IsOpen"/>: clicking the
    /// button opens it, clicking elsewhere closes it.
    /// </summary>
    [TemplatePart(Name = ButtonPart, Type = typeof(ToggleButton))]
    [TemplatePart(Name = PopupPart, Type = typeof(EvokerPopup))]
    public class Evoker : HeaderedContentControl
    {
        private const string ButtonPart = "PART_Button";
        private const string PopupPart = "PART_Popup";

        /// <summary>
        /// With BindsTwoWayByDefault, an outside binding to IsOpen writes back when the user opens
        /// or closes the popup, without needing Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Evoker),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static Evoker()
        {
            // Overriding the default value of Template gives each Evoker this template unless a
            // style or local value sets another; CreateDefaultTemplate runs once, when the type is
            // first initialized.
            TemplateProperty.OverrideMetadata(typeof(Evoker), new FrameworkPropertyMetadata(CreateDefaultTemplate()));
        }

        /// <summary>
        /// Whether the popup with the message is open.
        /// </summary>
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// The button (face: the header) over the popup (the header and the content), both following IsOpen.
        /// </summary>
        private static ControlTemplate CreateDefaultTemplate()
        {
            var root = new FrameworkElementFactory(typeof(Grid));

            var button = new FrameworkElementFactory(typeof(ToggleButton), ButtonPart);
            button.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            // TemplatedParent points the binding at the Evoker that owns the template; TwoWay lets
            // a click on the button write the new state into IsOpen.
            button.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IsOpen))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            });
            root.AppendChild(button);

            var popup = new FrameworkElementFactory(typeof(EvokerPopup), PopupPart);
            // With StaysOpen false the popup closes on a click outside itself; the two-way binding
            // below then sets IsOpen to false, which unchecks the button.
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsOpen))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay
            });

            // The border and padding frame the header and the content inside the popup.
            var border = new FrameworkElementFactory(typeof(Border));
            // SystemColors brushes follow the system's colour settings, not the application's
            // resources.
            border.SetValue(Border.BackgroundProperty, SystemColors.InfoBrush);
            border.SetValue(Border.BorderBrushProperty, SystemColors.ActiveBorderBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.PaddingProperty, new Thickness(8));

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            // The header is shown twice: as the button's face and again above the content in the
            // popup.
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            header.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(HeaderTemplateProperty));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ContentProperty));
            content.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(ContentTemplateProperty));
            panel.AppendChild(header);
            panel.AppendChild(content);
            border.AppendChild(panel);
            popup.AppendChild(border);
            root.AppendChild(popup);

            var template = new ControlTemplate(typeof(Evoker)) { VisualTree = root };
            // Sealing the template makes it unchangeable, so every Evoker can share it; no factory
            // may be changed after this call.
            template.Seal();
            return template;
        }
    }
}
