/*
 * Holds view data for one side of the incompatible settings dialog: that side's conflicting items,
 * a select command and a Mode string telling the view how to lay them out. Mode is recomputed from
 * the items whenever the collection changes. The select command calls back the owner's action with
 * this side.
 */
using System.Linq;

using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.IncompatibleSettings
{
    public class IncompatibleSettingsSide : PhoenixLanguageAwareBase
    {
        private readonly StrictSide side;

        public StrictSide Side => side;

        public IncompatibleSettingsSide(System.Action<StrictSide> selectSideAction, StrictSide side)
        {
            this.Items = new UICollection<UIDataItem>();
            // Subscribing before any items are added makes every later change refresh Mode; until
            // the first change Mode keeps its backing default.
            this.Items.CollectionChanged += (s, e) => { this.Mode = ToMode(this.Items); };
            this.side = side;

            // For example, Left gives the label key
            // "String.IncompatibleSettings.Command.SelectLeft.Label" and the command id
            // "SelectSide.Left".
            var resource = $"String.IncompatibleSettings.Command.Select{side}.Label";
            this.SelectSideCommand = new UICommand(() => selectSideAction(this.side)) { Id = $"SelectSide.{side}", LabelKey = resource };
        }

        public UICollection<UIDataItem> Items { get; private set; }
        public IUICommand SelectSideCommand { get; }

        /// <summary>
        /// Defines whether the settings on this side are flat or hierarchical
        /// </summary>
        public string Mode
        {
            get
            {
                return GetBackingValue<string>();
            }

            set
            {
                SetBackingValue(value);
            }
        }

        private static string ToMode(UICollection<UIDataItem> items)
        {
            // An empty collection passes All and yields "Hierarchical"; only items that are all
            // hierarchical, some hierarchical or none hierarchical give the three results.
            if (items.All(i => i is HierarchicalUIData))
            {
                return "Hierarchical";
            }

            if (items.Any(i => i is HierarchicalUIData))
            {
                return "Mixed";
            }

            return "Flat";
        }
    }
}
