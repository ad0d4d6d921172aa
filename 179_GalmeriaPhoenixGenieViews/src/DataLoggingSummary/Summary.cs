/*
 * Holds the parts of a data logging summary: two headered usage items, a collection of advice
 * items and the volume control data. Each part is kept in the base class's backing store, and
 * setting it goes through SetBackingValue for change notification.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
// using Galmeria.Phoenix.CommonUI.Controls;

namespace Galmeria.Phoenix.GenieViews.DataLoggingSummary
{
    public class Summary : NotifyPropertyChanged
    {
        public HeaderedUIDataItem WearingUsage
        {
            get { return GetBackingValue<HeaderedUIDataItem>(); }
            set { SetBackingValue(value); }
        }

        public HeaderedUIDataItem Usage
        {
            get { return GetBackingValue<HeaderedUIDataItem>(); }
            set { SetBackingValue(value); }
        }

        public UICollection<UIDataItem> Advices
        {
            get { return GetBackingValue<UICollection<UIDataItem>>(); }
            set { SetBackingValue(value); }
        }

        public HierarchicalUIData VolumeControl
        {
            get { return GetBackingValue<HierarchicalUIData>(); }
            set { SetBackingValue(value); }
        }
    }
}
