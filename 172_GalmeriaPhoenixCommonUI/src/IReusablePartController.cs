/*
 * Activates a named view in a given host with a locale, and closes it.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IReusablePartController
    {
        void ActivateView(string viewName, IHost host, string locale);
        void CloseView(IHost host);
    }
}
