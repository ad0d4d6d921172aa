/*
 * A mini banner: a UI data item with an id and a settable severity.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IMiniBanner : IUIDataItem, IIdProvider
    {
        Severity Severity { get; set; }
    }
}
