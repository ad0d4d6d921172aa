/*
 * Contract for clearing the whole navigation stack asynchronously.
 */
namespace Syrora.OneApp.Lib.UI.Core.Navigation;

public interface INavigationServiceCleaner
{
    Task ClearNavigationStack();
}
