/*
 * Picks a WPF DataTemplate for a Sideable<> item according to which of its Left and Right values
 * are set. Because of the ContentProperty attribute, child elements written in XAML are added to
 * Templates as SideToTemplate entries. SelectTemplate turns the item into one of the side strings
 * "Both", "Left", "Right" or "None" and returns the first entry with that Side. When no entry
 * matches, it logs the sides it does have as an error and returns null. Null items, and items that
 * fail the IsSubclassOfRawGeneric check against Sideable<>, also get null.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Galmeria.Phoenix.CommonUI;

[ContentProperty("Templates")]
public class ExistingSideToDataTemplateSelector : DataTemplateSelector
{
    private readonly Collection<SideToTemplate> sideToTemplateList = new Collection<SideToTemplate>();
      
    public Collection<SideToTemplate> Templates
    {
        get { return sideToTemplateList; }
    }
    
    public override DataTemplate? SelectTemplate(object? item, DependencyObject container)
    {
        if (item == null || !item.GetType().IsSubclassOfRawGeneric(typeof(Sideable<>)))
        {
            return null;
        }

        // Left and Right are bound at runtime through dynamic, so a matching type without these
        // members throws RuntimeBinderException here rather than failing to compile.
        var sideableType = item as dynamic;
        string existingSide;
        existingSide = (sideableType.Left != null && sideableType.Right != null)
            ? "Both" : (sideableType.Left != null) ? "Left" : (sideableType.Right != null) ? "Right" : "None"; // the names of 174's Side, which 172 cannot see
        // The match is an exact, case-sensitive string comparison, and if two entries share a Side
        // the first one wins; for example, Left set and Right null gives "Left".
        var template = Templates.FirstOrDefault(sideToTemplateItem => sideToTemplateItem.Side == existingSide);
        
        if (template is null)
        {
            // The message lists every configured side, one per line, so a missing or misspelled
            // Side entry can be spotted in the log.
            string allFoundTemplatesString = string.Format(CultureInfo.InvariantCulture, "Did not find a template for side: {0}. Found templates:", existingSide);
            foreach (var sideToTemplate in Templates)
            {
                allFoundTemplatesString += string.Format(CultureInfo.InvariantCulture, "\n    A template for side: {0}.", sideToTemplate.Side);
            }
            
            this.Logger().Error(allFoundTemplatesString);
            return null;
        }

        return template.DataTemplate;
    }
}

public class SideToTemplate : DependencyObject
{
    /// <summary>
    /// Side must be spelled exactly as one of the four strings built in SelectTemplate, or the
    /// entry is never chosen.
    /// </summary>
    public string Side { get; set; }
    
    public DataTemplate DataTemplate
    {
        get => (DataTemplate)GetValue(DataTemplateProperty);
        set => SetValue(DataTemplateProperty, value);
    }
    
    public static readonly DependencyProperty DataTemplateProperty = DependencyProperty.Register(
            nameof(DataTemplate),
            typeof(DataTemplate),
            typeof(SideToTemplate),
            new PropertyMetadata(default));
}
