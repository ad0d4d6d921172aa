/*
 * Coachmark coordinator: it prepares an initial window or a callout by id, tries to show one for a
 * request and reports success as a bool, and closes each kind.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface ICoachmarkCenter
    {
        void InitializeInitialWindow(string initialWindowId);

        void InitializeCallout(string calloutId);

        bool TryShowInitialWindow(ICoachmarkRequest calloutRequest);

        bool TryShowCallout(ICoachmarkRequest calloutRequest);

        void CloseInitialWindow();

        void CloseCallout();
    }
}
