using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// A message shown as a banner inside a view or dialog: its text (label key), severity and where its indicator
    /// sits.
    /// </summary>
    public class InlineBanner : UIDataItem, IInlineBanner
    {
        public Severity Severity
        {
            get => GetBackingValue<Severity>();
            set => SetBackingValue(value);
        }

        public NotificationIndicatorAlignment IndicatorAlignment
        {
            get => GetBackingValue<NotificationIndicatorAlignment>();
            set => SetBackingValue(value);
        }
    }
}
