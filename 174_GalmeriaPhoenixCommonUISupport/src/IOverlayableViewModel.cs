/*
 * Tells whether the view model allows the drop-down panel to be shown.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IOverlayableViewModel
{
    bool AllowToShowDropDownPanel { get; }
}
