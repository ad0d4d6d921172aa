/*
 * Holds a header string with a non-generic item list; the sequence constructor copies the items
 * into a new List<object>, while the default constructor leaves Items null.
 */
using System.Collections;
using System.Collections.Generic;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    public class HeaderedList
    {
        public string Header { get; set; }

        public IList Items { get; set; }

        public HeaderedList()
        {
        }

        public HeaderedList(IEnumerable<object> itemsInList)
        {
            var list = new List<object>();
            list.AddRange(itemsInList);
            Items = list;
        }
    }
}
