/*
 * Marks pages with a navigation tag by attaching a ModuleTagAttribute to the page's runtime class
 * through TypeDescriptor, then reads it back to filter page lists or rebuild a NavigationTag.
 * Because the attribute sits on the class and not on the instance, all pages of one class report
 * the same tag.
 */
using System.ComponentModel;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Attributes;

namespace Syrora.OneApp.Lib.UI.Navigation.Extensions;

internal static class PageExtensions
{
    public static void AddModuleTag(this Page pageType, NavigationTag tag)
    {
        // A null tag leaves the class untouched, so its pages keep whatever tag they already had.
        if (tag is null)
        {
            return;
        }
        
        TypeDescriptor.AddAttributes(pageType.GetType(), new ModuleTagAttribute(tag));
    }
    
    public static IReadOnlyList<TPage> GetTaggedPages<TPage>(this IReadOnlyList<TPage> pages, NavigationTag tag)
    {
        // The tag is compared as its string value; null entries are skipped, and the result is a
        // new list, so callers may change the stack while walking it.
        return new List<TPage>(pages.Where(page => page is not null && ((string)tag) == GetModuleTagValue(page)));
    }

    public static NavigationTag? GetNavigationTag(this Page page)
    {
        var tagValue = GetModuleTagValue(page);
        if (tagValue is null)
        {
            return null;
        }

        return new NavigationTag(tagValue);
    }

    private static string? GetModuleTagValue<TPage>(this TPage page)
    {
        // The null-forgiving operator relies on callers passing a non-null page.
        var attributeCollection = TypeDescriptor.GetAttributes(page!.GetType());
        var attribute = attributeCollection[typeof(ModuleTagAttribute)];

        return (attribute as ModuleTagAttribute)?.Tag;
    }
}
