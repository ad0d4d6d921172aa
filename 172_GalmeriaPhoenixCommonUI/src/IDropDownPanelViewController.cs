/*
 * Controls a drop-down panel: which view it shows (optionally with a state object, or the default
 * view), and whether the panel is expanded, collapsed or toggled.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IDropDownPanelViewController
    {
        string ActiveViewName { get; }

        void ActivateView(string viewName);

        void ActivateView(string viewName, object state);

        void ShowDefaultView();

        void CloseView();

        bool IsDropDownPanelExpanded { get; }

        void ExpandDropDownPanel();

        void CollapseDropDownPanel();

        void ToggleDropDownPanel();
    }
}
