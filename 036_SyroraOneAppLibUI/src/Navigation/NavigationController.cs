/*
 * Wraps the MAUI INavigation stack so that each push, pop, insert and removal also fires the
 * view-model lifecycle calls through INavigationAwareNotifier, in a set order: BeforeNavigatedFrom
 * on the page being left, BeforeRemovedFromStack on the page going away, HandleInputParameter on
 * the page about to show, then OnNavigatedTo once the stack has changed. Pages are stamped with a
 * NavigationTag on push or insert, and pops and bulk removals act only on pages carrying the tag
 * they are given.
 */
using System.Reactive;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;

namespace Syrora.OneApp.Lib.UI.Navigation;

internal sealed class NavigationController : INavigationController
{
    private readonly INavigationAwareNotifier notifier;
    private readonly INavigation mauiNavigation;

    public NavigationController(INavigation navigation, INavigationAwareNotifier navigationAwareNotifier)
    {
        mauiNavigation = navigation;
        notifier = navigationAwareNotifier;
    }

    public IReadOnlyList<Page> NavigationStack => mauiNavigation.NavigationStack;

    public Task PopAsync(NavigationTag tag, bool animated = true)
    {
        return PopAsync<Unit>(default, tag, animated);
    }

    public async Task PopAsync<T>(T parameter, NavigationTag tag, bool animated = true)
    {
        var topPage = NavigationStack.LastOrDefault();
        // On an empty stack topPage is null, the tag comparison fails, and nothing happens; the
        // same holds when the top page carries a different tag.
        if (!tag.Equals(topPage?.GetNavigationTag()))
        {
            return;
        }
        
        notifier.CallBeforeNavigatedFrom(topPage);
        notifier.CallBeforeRemovedFromStack(topPage);

        // Picks the page just below the top, which receives the parameter before the pop makes it
        // visible.
        var nextPage = NavigationStack
            .Reverse() 
            .Skip(1)
            .Take(1).FirstOrDefault();

        notifier.CallHandleInputParameter(nextPage, parameter);
        
        await mauiNavigation.PopAsync(animated);
        // Reads the stack again after the pop, so the page that is now on top is notified.
        notifier.CallOnNavigatedTo(NavigationStack[^1]);
    }

    public Task PushAsync(Page page, NavigationTag tag, bool animated = true)
    {
        return PushAsync(page, default(Unit), tag, animated);
    }

    public async Task PushAsync<T>(Page page, T parameter, NavigationTag tag, bool animated = true)
    {
        if (NavigationStack.Count > 0)
        {
            notifier.CallBeforeNavigatedFrom(NavigationStack[^1]);
        }

        // The tag is attached before the push so GetNavigationTag already works on the new page.
        page.AddModuleTag(tag);
        notifier.CallHandleInputParameter(page, parameter);
        await mauiNavigation.PushAsync(page, animated);
        notifier.CallOnNavigatedTo(page);
    }

    public void RemoveAfter(Type type, NavigationTag tag)
    {
        RemovePagesFromNavigationStack(type, tag);
    }

    public void SubstitutePage(Page page, Page old, NavigationTag tag)
    {
        // Inserting before removing means that, if old is the top page, RemovePage sees the new
        // page on top and sends it OnNavigatedTo.
        InsertPageBefore(page, old, tag);
        RemovePage(old);
    }

    public void InsertPageBefore(Page page, Page before, NavigationTag tag)
    {
        page.AddModuleTag(tag);
        mauiNavigation.InsertPageBefore(page, before);
    }

    public async Task RemoveAllNavigationPagesAsync(NavigationTag tag, bool animated = true)
    {
        var pagesToRemove = NavigationStack.GetTaggedPages(tag);
        if (pagesToRemove.Count == 0)
        {
            return;
        }

        // Every tagged page except the last is removed without animation; the last one is popped
        // with animation only when it is on top.
        foreach (var page in pagesToRemove.SkipLast(1))
        {
            RemovePage(page);
        }

        var lastPageToRemove = pagesToRemove[^1];
        if (NavigationStack[^1] == lastPageToRemove)
        {
            await PopAsync(tag, animated);
        }
        else
        {
            RemovePage(lastPageToRemove);
        }
    }

    public async Task ClearNavigationStackAsync()
    {
        if (NavigationStack.Count > 0)
        {
            // Despite its name, this is the top page; all pages below it go first, and it is
            // popped afterwards only if it has a tag, otherwise it stays.
            var firstPage = NavigationStack[^1];
            var pagesToRemove = new List<Page>(NavigationStack.SkipLast(1));
            foreach (var page in pagesToRemove)
            {
                RemovePage(page);
            }

            var firstPageTag = firstPage.GetNavigationTag();
            if (firstPageTag is not null)
            {
                await PopAsync(firstPageTag, animated: false);
            }
        }
    }

    private void RemovePage(Page page)
    {
        // Only removing the top page changes what is visible, so only then are the from and to
        // notifications sent.
        var topPage = NavigationStack[^1];
        if (topPage == page)
        {
            notifier.CallBeforeNavigatedFrom(topPage);
        }

        notifier.CallBeforeRemovedFromStack(page);

        mauiNavigation.RemovePage(page);

        if (topPage == page)
        {
            notifier.CallOnNavigatedTo(NavigationStack[^1]);
        }
    }

    private void RemovePagesFromNavigationStack(Type type, NavigationTag tag)
    {
        var taggedPages = NavigationStack.GetTaggedPages(tag);
        // Example: tagged pages A, B, C, D with D on top and type B leaves C; D is kept because it
        // is the top page. If no page has the given type, nothing is removed.
        var isLastTaggedPageIsTopPage = Equals(NavigationStack.LastOrDefault(), taggedPages.LastOrDefault());
        var filteredPages = taggedPages
            .SkipWhile(x => x.GetType() != type)
            .Skip(1)
            .SkipLast(isLastTaggedPageIsTopPage ? 1 : 0);

        // Copies the sequence first because RemovePage changes the stack it is built from.
        foreach (var page in new List<Page>(filteredPages))
        {
            RemovePage(page);
        }
    }
}
