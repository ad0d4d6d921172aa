/*
 * Holds the display data for one selectable audiogram entry: identifiers, a date string, a format
 * that raises change notifications through the backing-value store, a select command, and separate
 * preview curve collections for each ear.
 */
using Galmeria.Phoenix.CommonUI.Core;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSelector
{
    public class AudiogramSelectorItem : NotifyPropertyChanged
    {
        public string Id { get; set; }

        public string ModificationDate { get; set; }

        public string AudiogramFormat
        {
            // Only this property goes through the backing-value store, so only a format change
            // notifies bound views; the other setters do not.
            get => this.GetBackingValue<string>(nameof(this.AudiogramFormat));
            set => this.SetBackingValue(value, nameof(this.AudiogramFormat));
        }

        public UICommand SelectCommand { get; set; }

        public UICollection<GraphPreviewCurve> LeftCurves { get; set; } = new UICollection<GraphPreviewCurve>();

        public UICollection<GraphPreviewCurve> RightCurves { get; set; } = new UICollection<GraphPreviewCurve>();
    }
}
