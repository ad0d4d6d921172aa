/*
 * Contract for running a page's navigation callbacks: arrival, departure, input parameter delivery
 * and removal from the stack.
 */
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.Navigation;

public interface INavigationAwareNotifier
{
    void CallOnNavigatedTo(Element page);

    void CallBeforeNavigatedFrom(Element page);

    void CallHandleInputParameter<T>(Page page, T parameter);

    void CallBeforeRemovedFromStack(Page page);
}
