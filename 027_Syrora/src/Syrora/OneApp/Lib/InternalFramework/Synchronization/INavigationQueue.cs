namespace Syrora.OneApp.Lib.InternalFramework.Synchronization;

/// <summary>
/// The queue navigation and popups run on, one at a time and in order.
/// </summary>
public interface INavigationQueue
{
    public Task ExecuteAsync(Func<Task> action);

    public Task<T> ExecuteAsync<T>(Func<Task<T>> function);
}
