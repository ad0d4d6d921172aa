/*
 * Exposes one read-write flag, IsClosing, on an implementing object.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews
{
    public interface IIsClosingAware
    {
        bool IsClosing { get; set; }
    }
}
