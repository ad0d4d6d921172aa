/*
 * Builds selectable UI data from an enum type: the base constructor creates one item per enum
 * value passing the optional filter, gives it an id from the value's invariant ToString, a default
 * label key and graphic key, then sorts the items under an "Enum.<type name>" key when a sorting
 * service is given and adds them. The derived class selects the first resulting item and maps
 * SelectedValue to and from item ids, so ids and enum names must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A full hierarchical data structure for an enum where the id of each item is derived from the ToString method
    /// </summary>
    public class EnumHierarchicalUIData<T> : EnumHierarchicalUIDataBase<T>
            where T : struct, IConvertible
    {
        public EnumHierarchicalUIData(Lazy<ISortingService> sortingService, Func<T, UIDataItem> newItemFunc, Func<T, bool> filter = null, Func<T, string> labelKeyResolver = null, Func<T, string> descriptionKeyResolver = null, Func<T, string> graphicKeyResolver = null) 
            : base(sortingService, newItemFunc, filter, labelKeyResolver, descriptionKeyResolver, graphicKeyResolver)
        {
            // First throws when the filter leaves no values, so at least one value must pass it.
            SelectedItem = Items.First();
        }

        /// <summary>
        /// Gets or sets the selected item
        /// </summary>
        [LanguageChangeAware]
        public T SelectedValue
        {
            get => (T)Enum.Parse(typeof(T), this.SelectedItem.Id);
            set
            {
                // Single throws if the value was filtered out, since then no item has its id.
                this.SelectedItem = this.Items.Single(i => i.Id == value.ToString(CultureInfo.InvariantCulture));
                this.RaisePropertyChanged(nameof(this.SelectedValue), nameof(this.SelectedValue));
            }
        }
    }

    /// <summary>
    /// A base hierarchical data structure for an enum where the id, label key, description key and graphic key of each item are filled
    /// </summary>
    public abstract class EnumHierarchicalUIDataBase<T> : HierarchicalUIData where T : struct, IConvertible
    {
        protected EnumHierarchicalUIDataBase(Lazy<ISortingService> sortingService, Func<T, UIDataItem> newItemFunc, Func<T, bool> filter = null, Func<T, string> labelKeyResolver = null, Func<T, string> descriptionKeyResolver = null, Func<T, string> graphicKeyResolver = null)
        {
            Type enumType = typeof(T);
            IEnumerable<T> unsordedItems = ((T[])Enum.GetValues(enumType)).Cast<T>();
            // Select is deferred: newItemFunc runs only when the sorting service or AddRange
            // enumerates the sequence.
            var rawItems = (filter != null ? unsordedItems.Where(filter) : unsordedItems).Select(item =>
            {
                string id = item.ToString(CultureInfo.InvariantCulture);
                UIDataItem uiItem = newItemFunc(item);
                uiItem.Id = id;
                // For value Red of an enum named Color with no resolver, this gives
                // String.Common.Color.Red.Label.
                uiItem.LabelKey = labelKeyResolver != null ? labelKeyResolver(item) : string.Format(CultureInfo.InvariantCulture, "String.Common.{0}.{1}.Label", enumType.Name, id);
                uiItem.DescriptionKey = descriptionKeyResolver?.Invoke(item);
                // Without a resolver the graphic key is just the id, e.g. Red.
                uiItem.GraphicKey = graphicKeyResolver != null ? graphicKeyResolver(item) : id;
                return uiItem;
            });
            IEnumerable<UIDataItem> items;
            if (sortingService != null)
            {                
                string key = string.Format(CultureInfo.InvariantCulture, "Enum.{0}", enumType.Name);
                items = sortingService.Value.Sort(key, rawItems, item => item.Id, item => item.Label);
            }
            else
            {
                items = rawItems;
            }
            Items.AddRange(items);
        }
    }
}
