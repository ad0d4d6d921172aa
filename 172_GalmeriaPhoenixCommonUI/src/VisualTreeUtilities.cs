/*
 * Extension methods that walk WPF trees from a starting element. Parent searches climb until the
 * first element of the requested type and return null at the root. Child searches run depth-first
 * and lazily, so a caller that stops after the first match walks no further; FindVisualChild
 * relies on this. Name searches filter the typed descendants by FrameworkElement.Name.
 * LogicalTreeUtilities does the same upward climb through the logical tree instead.
 */
using System.Windows;
using System.Windows.Media;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Searches of the visual tree: the nearest ancestor or descendant of a type, all descendants of a type or name.
    /// </summary>
    public static class VisualTreeUtilities
    {
        /// <summary>
        /// The element itself is never tested, because the search starts at its parent; asking for
        /// the element's own type finds an ancestor, not the element.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            var current = GetParent(element);
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }

                current = GetParent(current);
            }

            return null;
        }

        public static T FindVisualChild<T>(this DependencyObject element) where T : DependencyObject
        {
            return FindVisualChildren<T>(element).FirstOrDefault();
        }

        /// <summary>
        /// Pre-order walk: a matching child is yielded before its descendants, and siblings come in
        /// index order. A null element yields nothing. Each level nests one more iterator.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element == null)
            {
                yield break;
            }

            var count = VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T found)
                {
                    yield return found;
                }

                // The walk continues below a match, so nested T elements are all returned.
                foreach (var descendant in FindVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The element's visual children of type T: all descendants when recursive, else its direct children only.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject element, bool recursive) where T : DependencyObject
        {
            if (recursive)
            {
                return FindVisualChildren<T>(element);
            }

            // The non-recursive path tests only the direct children, by index.
            return element == null
                ? Enumerable.Empty<T>()
                : Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element)).Select(i => VisualTreeHelper.GetChild(element, i)).OfType<T>();
        }

        public static IEnumerable<FrameworkElement> FindVisualChildren(this DependencyObject element, string name)
        {
            return FindVisualChildren<FrameworkElement>(element, name);
        }

        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject element, string name) where T : FrameworkElement
        {
            // The result can hold several elements that share the name, in walk order.
            return FindVisualChildren<T>(element).Where(child => child.Name == name);
        }

        // Content elements (e.g. Run) are not in the visual tree: their logical parent is used.
        private static DependencyObject GetParent(DependencyObject element)
        {
            // Only Visual and Visual3D are accepted by VisualTreeHelper.GetParent, which throws
            // for other objects.
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                return VisualTreeHelper.GetParent(element);
            }

            return element is FrameworkContentElement contentElement ? contentElement.Parent : null;
        }
    }

    /// <summary>
    /// Searches of the logical tree.
    /// </summary>
    public static class LogicalTreeUtilities
    {
        public static T FindLogicalParent<T>(this DependencyObject element) where T : DependencyObject
        {
            // A null element returns null instead of reaching LogicalTreeHelper; as in the visual
            // search, the element itself is skipped.
            var current = element == null ? null : LogicalTreeHelper.GetParent(element);
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }

                current = LogicalTreeHelper.GetParent(current);
            }

            return null;
        }
    }
}
