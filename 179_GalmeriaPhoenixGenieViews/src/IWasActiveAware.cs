/*
 * Exposes one read-write flag, WasActivated, for implementing objects.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IWasActiveAware
    {
        bool WasActivated { get; set; }
    }
}
