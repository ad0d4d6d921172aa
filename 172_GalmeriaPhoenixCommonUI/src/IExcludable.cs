/*
 * Marks an item as excluded or not through a settable flag.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IExcludable
    {
        bool IsExcluded { get; set; }
    }
}
