/*
 * An inline banner: a UI data item with an id, a severity and an indicator alignment.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IInlineBanner : IUIDataItem, IIdProvider
    {
        Severity Severity { get; set; }

        NotificationIndicatorAlignment IndicatorAlignment { get; set; }
    }
}
