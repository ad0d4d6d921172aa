/*
 * Holds the settable name of the view its owner wants shown.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IDesiredViewName
    {
        string DesiredViewName { get; set; }
    }
}
