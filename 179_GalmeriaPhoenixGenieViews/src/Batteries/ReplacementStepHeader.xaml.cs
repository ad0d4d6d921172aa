/*
 * A WPF ContentControl for a replacement step header that exposes three bindable dependency
 * properties: a header control template, a step postfix string and header text. All three default
 * to null, and InitializeComponent loads the control's markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.Batteries
{
    /// <summary>
    /// Interaction logic for ReplacementStepHeader.xaml
    /// </summary>
    public partial class ReplacementStepHeader: ContentControl
    {
        public ReplacementStepHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The CLR wrappers only forward to GetValue and SetValue, so bindings and styles that set
        /// the dependency property skip them.
        /// </summary>
        public ControlTemplate HeaderTemplate
        {
            get => (ControlTemplate)GetValue(HeaderTemplateProperty);
            set => SetValue(HeaderTemplateProperty, value);
        }

        public string StepPostFix
        {
            get => (string)GetValue(StepPostFixProperty);
            set => SetValue(StepPostFixProperty, value);
        }

        public string HeaderText
        {
            get => (string)GetValue(HeaderTextProperty);
            set => SetValue(HeaderTextProperty, value);
        }

        /// <summary>
        /// The registration names come from nameof, so renaming a property keeps the name and its
        /// wrapper in step.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register(nameof(HeaderTemplate), typeof(ControlTemplate), typeof(ReplacementStepHeader),
                new PropertyMetadata(null));

        public static readonly DependencyProperty StepPostFixProperty =
            DependencyProperty.Register(nameof(StepPostFix), typeof(string), typeof(ReplacementStepHeader),
                new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(ReplacementStepHeader),
                new PropertyMetadata(null));
    }
}
