/*
 * List item for one instrument style, identified by a non-empty StyleId from which its label key
 * is built. Equality and hashing use only StyleId, so two items with the same id count as the same
 * item in comparisons and hashed collections. It also carries an optional hierarchical tooltip,
 * assigned by the caller.
 */
namespace Galmeria.Phoenix.GenieViews.InstrumentSelection
{
    using CommonUI;
    using System;

    public class StyleItem : ListCompactDataItem
    {
        public StyleItem(string styleId)
        {
            // Null or empty ids are rejected because the id builds the label key and supplies the
            // hash code.
            if (string.IsNullOrEmpty(styleId))
            {
                throw new InvalidOperationException("Style Id can not be empty");
            }

            this.StyleId = styleId;
            // For example, the id "Abc" gives the label key "String.Abc".
            this.LabelKey = "String." + styleId;
            this.IsEnabled = true;
        }

        [LanguageChangeAware]
        public string StyleId
        {
            get { return this.GetBackingValue<string>(); }
            set { this.SetBackingValue(value); }
        }

        public HierarchicalUIData ToolTip
        {
            get { return this.GetBackingValue<HierarchicalUIData>(); }
            set { this.SetBackingValue(value); }
        }

        public override bool Equals(object obj)
        {
            StyleItem styleItem = obj as StyleItem;
            if (styleItem == null)
            {
                return false;
            }
            else
            {
                // Only StyleId is compared; tooltip, label and enabled state do not affect
                // equality.
                return styleItem.StyleId == this.StyleId;
            }
        }

        public override int GetHashCode()
        {
            // Kept in line with Equals: equal StyleIds give equal hash codes. The constructor
            // check ensures StyleId is non-null when the item is first built.
            return this.StyleId.GetHashCode();
        }
    }
}
