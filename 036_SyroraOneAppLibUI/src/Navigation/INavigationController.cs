/*
 * Contract for the page navigation stack. Pages can be pushed and popped, optionally with a typed
 * parameter, and the stack can be edited directly by inserting, substituting, removing pages after
 * a given type or clearing it. Every operation except ClearNavigationStackAsync takes a
 * NavigationTag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.Navigation;

public interface INavigationController
{
    IReadOnlyList<Page> NavigationStack { get; }

    Task PopAsync(NavigationTag tag, bool animated = true);

    Task PopAsync<T>(T parameter, NavigationTag tag, bool animated = true);

    void RemoveAfter(Type type, NavigationTag tag);

    void SubstitutePage(Page page, Page old, NavigationTag tag);

    void InsertPageBefore(Page page, Page before, NavigationTag tag);

    Task RemoveAllNavigationPagesAsync(NavigationTag tag, bool animated = true);

    Task ClearNavigationStackAsync();

    Task PushAsync(Page page, NavigationTag tag, bool animated = true);

    Task PushAsync<T>(Page page, T parameter, NavigationTag tag, bool animated = true);
}
