/*
 * Picks one of four item templates for a ComboBox, depending on whether the item is rendered in
 * the closed selection box or in the dropdown list, and on whether it is the configured TagValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace Syrora.SoundStudio.UI.Pages.Scenes.Editor.BackgroundSelector
{
    public class ComboBoxItemTemplateSelector: DataTemplateSelector
    {
        public DataTemplate SelectedItemTemplate { get; set; }
        public DataTemplate SelectedTagItemTemplate { get; set; }

        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate TagItemTemplate { get; set; }

        public object TagValue { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // For the selection box, the container's templated parent is the ComboBox itself. For
            // dropdown entries it is not a ComboBox, so the cast gives null.
            var parentComboBox = (container as FrameworkElement)?.TemplatedParent as ComboBox;
            // The object == operator compares references, so a boxed value equal to TagValue but
            // held in a different box does not count as the tag item.
            var isTagItem = item == TagValue;
            if (parentComboBox != null)
            {
                return isTagItem ? SelectedTagItemTemplate : SelectedItemTemplate;
            }
            return isTagItem ? TagItemTemplate : ItemTemplate;
        }
    }
}
