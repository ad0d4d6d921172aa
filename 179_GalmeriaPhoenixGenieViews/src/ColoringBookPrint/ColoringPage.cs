/*
 * Bindable key and selection flag of a coloring page; the print path sets only Key, leaving
 * IsSelected false.
 */
namespace Galmeria.Phoenix.GenieViews.ColoringBookPrint
{
    using CommonUI.Core;

    public class ColoringPage : NotifyPropertyChanged
    {
        public string Key
        {
            get => this.GetBackingValue<string>();
            set => this.SetBackingValue(value);
        }

        public bool IsSelected
        {
            get => this.GetBackingValue<bool>();
            set => this.SetBackingValue(value);
        }
    }
}
