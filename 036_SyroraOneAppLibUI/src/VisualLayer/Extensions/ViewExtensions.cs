/*
 * Walks up Parent links from the element's parent, skipping the element itself, and returns the
 * nearest ancestor of type T, or default if the chain ends.
 */
using Microsoft.Maui;

namespace Syrora.OneApp.Lib.UI.VisualLayer.Extensions;

public static class ViewExtensions
{
    public static T? FindParentOfType<T>(this IElement element)
        where T : IElement
    {
        var currentParent = element.Parent;

        while (currentParent != null)
        {
            if (currentParent is T foundElement)
                return foundElement;

            currentParent = currentParent.Parent;
        }

        return default;
    }
}
