using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// View of one report: its content is the report body, split into printed pages by the report paginator, which
    /// puts the header, sub-header and footer templates and the <see cref="PhoenixViewBase.Title"/> on every page.
    /// </summary>
    public class PhoenixReportView : PhoenixViewBase
    {
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register(nameof(HeaderTemplate), typeof(ControlTemplate), typeof(PhoenixReportView), new PropertyMetadata(null));

        public static readonly DependencyProperty SubHeaderTemplateProperty =
            DependencyProperty.Register(nameof(SubHeaderTemplate), typeof(ControlTemplate), typeof(PhoenixReportView), new PropertyMetadata(null));

        public static readonly DependencyProperty FooterTemplateProperty =
            DependencyProperty.Register(nameof(FooterTemplate), typeof(ControlTemplate), typeof(PhoenixReportView), new PropertyMetadata(null));

        /// <summary>
        /// String key of the page number text in the footer (page number and total pages as format arguments).
        /// </summary>
        public static readonly DependencyProperty FooterPageNoFormatKeyProperty =
            DependencyProperty.Register(nameof(FooterPageNoFormatKey), typeof(string), typeof(PhoenixReportView), new PropertyMetadata(null));

        /// <summary>
        /// Header printed at the top of every page.
        /// </summary>
        public ControlTemplate HeaderTemplate
        {
            get => (ControlTemplate)GetValue(HeaderTemplateProperty);
            set => SetValue(HeaderTemplateProperty, value);
        }

        /// <summary>
        /// Printed below the header on every page.
        /// </summary>
        public ControlTemplate SubHeaderTemplate
        {
            get => (ControlTemplate)GetValue(SubHeaderTemplateProperty);
            set => SetValue(SubHeaderTemplateProperty, value);
        }

        /// <summary>
        /// Footer printed at the bottom of every page.
        /// </summary>
        public ControlTemplate FooterTemplate
        {
            get => (ControlTemplate)GetValue(FooterTemplateProperty);
            set => SetValue(FooterTemplateProperty, value);
        }

        public string FooterPageNoFormatKey
        {
            get => (string)GetValue(FooterPageNoFormatKeyProperty);
            set => SetValue(FooterPageNoFormatKeyProperty, value);
        }
    }
}
