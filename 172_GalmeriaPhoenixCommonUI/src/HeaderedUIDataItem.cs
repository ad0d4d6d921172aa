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
        public string Header
        {
            get => getHeader != null ? getHeader() : string.IsNullOrEmpty(HeaderKey) ? null : HeaderKey.GetString(Locale);
            // A fixed header text, as Label takes one (179's UsageLoggingViewModel sets the resolved text)
            set { getHeader = value == null ? null : () => value; RaisePropertyChanged(nameof(Header)); }
        }

        private Func<string> getHeader;

        /// <summary>
        /// Label, description and header resolved when read (179's AutoFitLaunchViewModel: the feedback status per side).
        /// </summary>
        public void SetResourceDelegates(Func<string> labelResolver, Func<object> descriptionResolver, Func<string> headerResolver)
        {
            SetResourceDelegates(labelResolver, descriptionResolver);
            getHeader = headerResolver;
            RaisePropertyChanged(nameof(Header));
        }
    }
}
