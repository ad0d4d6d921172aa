/*
 * Tags a type with a navigation tag, keeping only the tag's string value.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Lib.UI.Navigation.Attributes;

public sealed class ModuleTagAttribute : Attribute
{
    public ModuleTagAttribute(NavigationTag tag)
    {
        Tag = tag.Value;
    }

    public string Tag { get; }
}
