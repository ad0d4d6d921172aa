using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Galmeria.Phoenix.CommonUI.Reports
{
    /// <summary>
    /// An items control of a report whose items may be split over several printed pages: the paginator takes its
    /// children one by one (<see cref="GetDetachedChildren"/>) and stacks them into the pages.
    /// </summary>
    public class PaginationItemsControl : ItemsControl
    {
        /// <summary>
        /// The elements showing the items, released from this control so a page can hold them: an element item is
        /// given as it is, any other item in a <see cref="ContentPresenter"/> with this control's item template.
        /// Each is given the report's locale and report type.
        /// </summary>
        public IEnumerable<FrameworkElement> GetDetachedChildren(string locale, ReportType reportType)
        {
            var items = Items.Cast<object>().ToList();

            // The element items are this control's children until it lets them go.
            if (ItemsSource != null)
            {
                ItemsSource = null;
            }
            else
            {
                Items.Clear();
            }

            var children = new List<FrameworkElement>();
            foreach (var item in items)
            {
                var child = item as FrameworkElement ?? new ContentPresenter
                {
                    Content = item,
                    ContentTemplate = ItemTemplate,
                    ContentTemplateSelector = ItemTemplateSelector
                };

                child.SetValue(PhoenixStringExtension.LocaleProperty, locale);
                child.SetValue(ReportExtensions.ReportTypeProperty, reportType);
                children.Add(child);
            }

            return children;
        }
    }
}
