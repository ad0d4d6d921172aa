/*
 * Holds the values a task pane's template binds to: title text, a title template, factory data for
 * an embedded control, a sequence of items and a style for those items. The class has no behaviour
 * of its own beyond storing these.
 */
namespace Galmeria.Phoenix.GenieCustomControls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    
    using Galmeria.Phoenix.CommonUI;

    public class TaskPaneControl : Control
    {
        /// <summary>
        /// Every property here is registered with empty PropertyMetadata, so each defaults to null
        /// and has no change callback.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title",
            typeof(string),
            typeof(TaskPaneControl),
            new PropertyMetadata());
        
        public static readonly DependencyProperty TitleTemplateProperty =
            DependencyProperty.Register(
                "TitleTemplate",
                typeof(DataTemplate),
                typeof(TaskPaneControl),
                new PropertyMetadata());
        
        public static readonly DependencyProperty EmbeddedControlProperty =
            DependencyProperty.Register(
                "EmbeddedControl",
                typeof(ControlFactoryData),
                typeof(TaskPaneControl),
                new PropertyMetadata());
        
        /// <summary>
        /// The control takes no action when the sequence is replaced or its contents change. Only
        /// bindings in the template see the new value.
        /// </summary>
        public static readonly DependencyProperty TaskPaneItemsProperty =
            DependencyProperty.Register(
                "TaskPaneItems",
                typeof(IEnumerable<UIDataItem>),
                typeof(TaskPaneControl),
                new PropertyMetadata());
        
        public static readonly DependencyProperty TaskPaneItemsStyleProperty =
            DependencyProperty.Register("TaskPaneItemsStyle", typeof(Style), typeof(TaskPaneControl), new PropertyMetadata());

        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue. Bindings, styles and XAML set the
        /// dependency property directly and skip this setter, so logic added here would not run for
        /// them.
        /// </summary>
        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        public DataTemplate TitleTemplate
        {
            get
            {
                return (DataTemplate)GetValue(TitleTemplateProperty);
            }
            set
            {
                SetValue(TitleTemplateProperty, value);
            }
        }
        public ControlFactoryData EmbeddedControl
        {
            get
            {
                return (ControlFactoryData)GetValue(EmbeddedControlProperty);
            }
            set
            {
                SetValue(EmbeddedControlProperty, value);
            }
        }
        public IEnumerable<UIDataItem> TaskPaneItems
        {
            get
            {
                return (IEnumerable<UIDataItem>)GetValue(TaskPaneItemsProperty);
            }
            set
            {
                SetValue(TaskPaneItemsProperty, value);
            }
        }

        public Style TaskPaneItemsStyle
        {
            get
            {
                return (Style)GetValue(TaskPaneItemsStyleProperty);
            }
            set
            {
                SetValue(TaskPaneItemsStyleProperty, value);
            }
        }
    }
}
