namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A UI data item with a header text given by a resource key, resolved in the item's locale.
    /// </summary>
    public class HeaderedUIDataItem : UIDataItem
    {
        public string HeaderKey
        {
            get => GetBackingValue<string>();
            set
            {
                SetBackingValue(value);
                RaisePropertyChanged(nameof(Header));
            }
        }

        [LanguageChangeAware]
        public string Header => string.IsNullOrEmpty(HeaderKey) ? null : HeaderKey.GetString(Locale);
    }
}
