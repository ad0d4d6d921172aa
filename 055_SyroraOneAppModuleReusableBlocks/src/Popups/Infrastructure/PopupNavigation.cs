/*
 * Holds the single navigation tag shared by popup openers and the dismissing flow.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Popups.Infrastructure;

public static class PopupNavigation
{
    public static readonly NavigationTag Tag = new(nameof(PopupNavigation));
}
